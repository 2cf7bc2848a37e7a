using System;
using System.Collections.Generic;

namespace App.Charts.Bars
{
    /// <summary>
    /// Base class for graphs
    /// </summary>
    abstract class ShadedLineSeries : AiChat.DiagramItem
    {

        /// <summary>
        /// creates an instance with default settings
        /// </summary>
        protected ShadedLineSeries()
        {

        }

        /// <summary>
        /// gets or sets the radius of the point markers
        /// </summary>
        public float MarkerSize()
        {
            return markerSize;
        }

        /// <summary>
        /// gets or sets the radius of the point markers
        /// </summary>
        public void MarkerSize(float value)
        {
            markerSize = value;
        }

        /// <summary>
        /// gets or sets the border size of the point markers
        /// </summary>
        public float MarkerBorderWidth()
        {
            return markerBorderWidth;
        }

        /// <summary>
        /// gets or sets the border size of the point markers
        /// </summary>
        public void MarkerBorderWidth(float value)
        {
            markerBorderWidth = value;
        }

        /// <summary>
        /// gets or sets the fill color of the point markers
        /// </summary>
        public SkiaSharp.SKColor MarkerColor()
        {
            return markerColor;
        }

        /// <summary>
        /// gets or sets the fill color of the point markers
        /// </summary>
        public void MarkerColor(SkiaSharp.SKColor value)
        {
            markerColor = value;

            // fillPaint is also the marker fill used in Draw and DrawItem, so it is kept
            // in step with the colour.
            fillPaint.Color = value;
        }

        /// <summary>
        /// gets or sets the border color of the point markers
        /// </summary>
        public SkiaSharp.SKColor MarkerBorderColor()
        {
            return markerBorderColor;
        }

        /// <summary>
        /// gets or sets the border color of the point markers
        /// </summary>
        public void MarkerBorderColor(SkiaSharp.SKColor value)
        {
            markerBorderColor = value;
            // hoverPaint is the paint used for marker borders, so the border colour is written
            // into it as well.
            hoverPaint.Color = value;
        }

        /// <summary>
        /// gets or sets the line color of the line series
        /// </summary>
        public SkiaSharp.SKColor LineColor()
        {
            return lineColor;
        }

        /// <summary>
        /// gets or sets the line color of the line series
        /// </summary>
        public void LineColor(SkiaSharp.SKColor value)
        {
            lineColor = value;
        }

        /// <summary>
        /// Gets or sets the line width of the line series
        /// </summary>
        public float LineWidth()
        {
            return lineWidth;
        }

        /// <summary>
        /// Gets or sets the line width of the line series
        /// </summary>
        public void LineWidth(float value)
        {
            lineWidth = value;
        }

        /// <summary>
        /// Whether or not the markers are to be displayed for each data point
        /// </summary>
        public bool ShowMarkers()
        {
            return showMarkers;
        }

        /// <summary>
        /// Whether or not the markers are to be displayed for each data point
        /// </summary>
        public void ShowMarkers(bool value)
        {
            showMarkers = value;
        }

        /// <summary>
        /// Whether or not the line is to be displayed
        /// </summary>
        public bool ShowLine()
        {
            return showLine;
        }

        /// <summary>
        /// Whether or not the line is to be displayed
        /// </summary>
        public void ShowLine(bool value)
        {
            showLine = value;
        }

        /// <summary>
        /// Whether or not to enable line 'smoothing'
        /// </summary>
        public bool Smooth()
        {
            return smooth;
        }

        /// <summary>
        /// Whether or not to enable line 'smoothing'
        /// </summary>
        public void Smooth(bool value)
        {
            smooth = value;
        }

        /// <summary>
        /// Whether or not to connect the line across data points with values of NaN or infinity
        /// 
        /// If this is false, the line series is broken into separate segments at such points
        /// </summary>
        public bool ConnectGaps()
        {
            return connectGaps;
        }

        /// <summary>
        /// Whether or not to connect the line across data points with values of NaN or infinity
        /// 
        /// If this is false, the line series is broken into separate segments at such points
        /// </summary>
        public void ConnectGaps(bool value)
        {
            connectGaps = value;
        }

        protected bool smooth;

        /// <summary>
        /// Defines the line dash pattern
        /// </summary>
        /// 
        /// <example>
        /// For a dashed line, you would set this to {4,2}, which means that there would be a dash with a length of 4
        /// followed by a gap with a length of 2.
        /// 
        /// If one value is given, then it will be used to both the line and the gap. Eg, if you set this to {5},
        /// then the result is the same as if you set it to {5,5}.
        /// 
        /// If you want solid lines, then you would leave the value as null, or you could set it to an empty array
        /// </example>
        public float[] DashPattern()
        {
            return dashPattern;
        }

        /// <summary>
        /// Defines the line dash pattern
        /// </summary>
        /// 
        /// <example>
        /// For a dashed line, you would set this to {4,2}, which means that there would be a dash with a length of 4
        /// followed by a gap with a length of 2.
        /// 
        /// If one value is given, then it will be used to both the line and the gap. Eg, if you set this to {5},
        /// then the result is the same as if you set it to {5,5}.
        /// 
        /// If you want solid lines, then you would leave the value as null, or you could set it to an empty array
        /// </example>
        public void DashPattern(float[] value)
        {
            dashPattern = value;
        }

        bool connectGaps;

        protected float[] dashPattern;

        /// <summary>
        /// Whether or not to scale the dash pattern by the average distance between the points of the line
        /// </summary>
        public bool ScaleDashByLength()
        {
            return scaleDashByLength;
        }

        /// <summary>
        /// Whether or not to scale the dash pattern by the average distance between the points of the line
        /// </summary>
        public void ScaleDashByLength(bool value)
        {
            scaleDashByLength = value;
        }

        bool scaleDashByLength;

        /// <summary>
        /// gets or sets how the ends of line segments are to be drawn
        /// </summary>
        public SkiaSharp.SKStrokeCap LineCap()
        {
            return lineCap;
        }

        /// <summary>
        /// gets or sets how the ends of line segments are to be drawn
        /// </summary>
        public void LineCap(SkiaSharp.SKStrokeCap value)
        {
            lineCap = value;
        }
            
        /// <summary>
        /// gets or sets the default level of transparency if GraphShadeDirection is not "None"
        /// </summary>
        public int ShadeAlpha()
        {
            return shadeAlpha;
        }

        /// <summary>
        /// gets or sets the default level of transparency if GraphShadeDirection is not "None"
        /// </summary>
        public void ShadeAlpha(int value)
        {
            shadeAlpha = value;
        }

        /// <summary>
        /// Gets or sets whether or not to shade the area above or below the line series
        /// </summary>
        public Welnora.Graph.GraphShadeDirection ShadeDirection()
        {
            return shadeDirection;
        }

        /// <summary>
        /// Gets or sets whether or not to shade the area above or below the line series
        /// </summary>
        public void ShadeDirection(Welnora.Graph.GraphShadeDirection value)
        {
            shadeDirection = value;
        }

        /// <summary>
        /// paint for drawing lines
        /// </summary>
        protected SkiaSharp.SKPaint CreateLinePaint()
        {
            return CreateLinePaint(1);
        }

        /// <summary>
        /// paint for drawing lines
        /// </summary>
        /// <param name="dashScale">multiple for scaling the dash pattern.</param>
        protected SkiaSharp.SKPaint CreateLinePaint(float dashScale)
        {
            // The shared strokePaint instance is returned, so every call overwrites its width,
            // colour and cap for all users of it.
            SkiaSharp.SKPaint paint = strokePaint;
            paint.StrokeWidth = lineWidth;
            paint.Color = lineColor;

            if (dashPattern != null && dashPattern.Length > 0)
            {
                // The array is at least two long so that a single value can be doubled into dash
                // and gap. For example, {5} becomes {5,5}, and {4,2} with scale 3 becomes {12,6}.
                float[] intervals = new float[Math.Max(dashPattern.Length, 2)];

                for (int i = 0; i < dashPattern.Length; i++)
                    intervals[i] = dashPattern[i] * dashScale;

                if (dashPattern.Length == 1) intervals[1] = dashPattern[0] * dashScale;

                paint.PathEffect = SkiaSharp.SKPathEffect.CreateDash(intervals, 0);
            }

            paint.StrokeCap = lineCap;
            
            return paint;
        }

        protected float markerSize = 4;

        protected float markerBorderWidth = 2;

        protected SkiaSharp.SKColor markerColor = SkiaSharp.SKColors.Blue;

        protected SkiaSharp.SKColor markerBorderColor = SkiaSharp.SKColors.Green;

        protected SkiaSharp.SKColor lineColor = SkiaSharp.SKColors.Blue;

        protected float lineWidth = 2;

        protected bool showMarkers = true;

        protected bool showLine = true;

        protected SkiaSharp.SKStrokeCap lineCap = SkiaSharp.SKStrokeCap.Round;

        int shadeAlpha = 48;

        /// <summary>
        /// line series points. Note that the outer list must match the number of line series, but the inner lists
        /// are merely for convenience. Since NaN and Infinity are have significance within the line series, they
        /// will cause the series to break (unless those values are explicitly set to be included)
        /// 
        /// The inner lists are simply lists of points that are to be concatenated with no breaks
        /// between the last point of one and the first of the next.
        /// </summary>
        abstract protected List<List<SkiaSharp.SKPoint>> BuildSegments(AiChat.AxisScale range);

        Welnora.Graph.GraphShadeDirection shadeDirection = Welnora.Graph.GraphShadeDirection.None;

        /// <summary>
        /// Draws the frame, with the assumption that panning and scaling have already been done
        /// </summary>
        /// <param name="canvas">the canvas for drawing</param>
        /// <param name="plot">the graph frame</param>
        /// <param name="horizontalAxis">the horizontal axis of the graph</param>
        /// <param name="valueAxis">the value axis of the graph</param>
        override protected void Draw(SkiaSharp.SKCanvas canvas, AiChat.PlotArea plot, App.Charts.Axes.HorizontalAxis horizontalAxis, App.Charts.Axes.ValueAxisRenderer valueAxis)
        {
            SkiaSharp.SKPaint fill = fillPaint;
            SkiaSharp.SKPaint border = hoverPaint;
            
            // Points are built for the current horizontal range. Each inner list starts its own
            // drawn segment below.
            List<List<SkiaSharp.SKPoint>> series = BuildSegments(horizontalAxis.GetRange());
            
            List<List<SkiaSharp.SKPoint>> segments = new List<List<SkiaSharp.SKPoint>>();
            
            int pointCount = 0;

            foreach (List<SkiaSharp.SKPoint> part in series)
            {
                segments.Add(new List<SkiaSharp.SKPoint>());

                foreach (SkiaSharp.SKPoint point in part)
                {
                    float valueX = point.X;
                    float valueY = point.Y;

                    // Non-finite points are dropped. When gaps are not connected, a new segment
                    // starts only if the current one has points, so a run of gaps never creates
                    // empty segments.
                    if (float.IsInfinity(valueX) || float.IsNaN(valueX) || float.IsInfinity(valueY) || float.IsNaN(valueY))
                    {
                        if (ConnectGaps() == false && segments[segments.Count - 1].Count > 0)
                        {
                            segments.Add(new List<SkiaSharp.SKPoint>());
                        }
                        
                        continue;
                    }
                        

                    // Screen Y grows downward, so the value is subtracted from the origin.
                    float screenX = valueX * plot.Scale().X + plot.Origin().X;
                    float screenY = plot.Origin().Y - (valueY * plot.Scale().Y);

                    segments[segments.Count - 1].Add(new SkiaSharp.SKPoint(screenX, screenY));

                    pointCount++;
                }
            }

            // Shading is drawn first so the line and the markers paint over it.
            if(ShadeDirection().Equals(Welnora.Graph.GraphShadeDirection.None) == false)
            {
                foreach (List<SkiaSharp.SKPoint> segment in segments)
                {
                    // A region needs at least two points to enclose an area.
                    if (segment.Count <= 1)
                        continue;

                    ShadeArea(canvas, segment, lineColor, plot);
                }
            }

            if (showLine == true && pointCount > 0)
            {
                // The dash scale comes from the first segment only, and the same paint is used for
                // every segment.
                SkiaSharp.SKPaint linePaint = ScaleDashByLength() ? CreateLinePaint(AverageSegmentLength(segments[0])) : CreateLinePaint();
                
                foreach (List<SkiaSharp.SKPoint> segment in segments)
                {
                    if (segment.Count <= 1)
                        continue;

                    if (smooth == true)
                    {
                        // With smoothing on, segments of exactly two points are drawn as a straight line.
                        if (segment.Count > 2)
                        {
                            DrawSmoothCurve(canvas, segment.ToArray(), linePaint);
                        }
                        else canvas.DrawPoints(SkiaSharp.SKPointMode.Polygon, segment.ToArray(), linePaint);
                    }
                    else canvas.DrawPoints(SkiaSharp.SKPointMode.Polygon, segment.ToArray(), linePaint);
                }
            }

            if (showMarkers == true)
            {
                foreach (List<SkiaSharp.SKPoint> segment in segments)
                {
                    foreach (SkiaSharp.SKPoint point in segment)
                    {
                        float centerX = point.X;
                        float centerY = point.Y;

                        // An exception from one marker is swallowed, so the remaining markers
                        // still draw.
                        try
                        {
                            float left = centerX - (markerSize + markerBorderWidth) / 2;
                            float top = centerY - (markerSize + markerBorderWidth) / 2;

                            SkiaSharp.SKRect markerBounds = new SkiaSharp.SKRect(left, top, markerSize + markerBorderWidth + left, markerSize + markerBorderWidth + top);

                            // Markers are drawn only when the whole marker box lies inside the
                            // plot; partly clipped markers are skipped.
                            if (plot.Bounds().Contains(markerBounds))
                            {
                                // The border circle is drawn first and the smaller fill circle on
                                // top of it, leaving a ring whose width is markerBorderWidth / 2.
                                canvas.DrawCircle(centerX, centerY, (markerSize + markerBorderWidth) / 2, border);
                                canvas.DrawCircle(centerX, centerY, markerSize / 2, fill);
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// draws a colored region above or below a ploted series
        /// </summary>
        /// <param name="canvas">canvas</param>
        /// <param name="points">points for the series</param>
        /// <param name="color">color of the region to be drawn</param>
        /// <param name="plot">graph frame</param>
        protected void ShadeArea(SkiaSharp.SKCanvas canvas, List<SkiaSharp.SKPoint> points, SkiaSharp.SKColor color, AiChat.PlotArea plot)
        {
            SkiaSharp.SKRect bounds = plot.Bounds();

            // The byte cast wraps values outside 0..255. The default is 48.
            SkiaSharp.SKColor shadeColor = color.WithAlpha((byte)ShadeAlpha());
            SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint()
            {
                Color = shadeColor,
                Style = SkiaSharp.SKPaintStyle.Fill,
                IsAntialias = true
            };

            SkiaSharp.SKPath path = new SkiaSharp.SKPath();
            // The first point is visited again by the loop below, which adds a zero-length line
            // and does not change the shape.
            path.MoveTo(points[0]);

            foreach (SkiaSharp.SKPoint point in points)
                path.LineTo(point);

            // The side being shaded flips with IsInteractive. An interactive LessThan, or a
            // non-interactive GreaterThan, closes the shape to the bottom edge; the opposite pairs
            // close it to the top edge.
            if (ShadeDirection().Equals(Welnora.Graph.GraphShadeDirection.LessThan) && plot.IsInteractive() == true ||
                ShadeDirection().Equals(Welnora.Graph.GraphShadeDirection.GreaterThan) && plot.IsInteractive() == false)
            {
                path.LineTo(bounds.Right, bounds.Bottom);
                path.LineTo(bounds.Left, bounds.Bottom);
            }
            else if (ShadeDirection().Equals(Welnora.Graph.GraphShadeDirection.GreaterThan) && plot.IsInteractive() == true ||
                ShadeDirection().Equals(Welnora.Graph.GraphShadeDirection.LessThan) && plot.IsInteractive() == false)
            {
                path.LineTo(bounds.Right, bounds.Top);
                path.LineTo(bounds.Left, bounds.Top);
            }
            else
                return;

            // Close joins the left edge back to the first point of the series.
            path.Close();

            canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// smoothly draw some points using quadratic Bezier curves from one point to the next
        /// </summary>
        protected void DrawSmoothCurve(SkiaSharp.SKCanvas canvas, SkiaSharp.SKPoint[] points, SkiaSharp.SKPaint paint)
        {
            // A curve needs at least one control point between its two ends.
            if (points.Length < 3)
                return;

            SkiaSharp.SKPath path = new SkiaSharp.SKPath();
            path.MoveTo(points[0]);

            // Each inner point acts as a control point, and each piece ends at the midpoint to the
            // next point, which keeps joins smooth. For points p0..p3, this gives QuadTo(p1,
            // mid(p1,p2)) then QuadTo(p2, p3). With three points the loop does not run and one
            // QuadTo(p1, p2) is drawn. The curve passes through the first and last points only.
            for (int i = 1; i < points.Length - 2; i++)
            {
                SkiaSharp.SKPoint control = points[i];
                SkiaSharp.SKPoint next = points[i + 1];

                SkiaSharp.SKPoint middle = new SkiaSharp.SKPoint((control.X + next.X) / 2, (control.Y + next.Y) / 2);

                path.QuadTo(control, middle);
            }

            path.QuadTo(points[points.Length - 2], points[points.Length - 1]);

            canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// draws the legend icon (the "handle") for a graph
        /// </summary>
        public override void DrawItem(SkiaSharp.SKCanvas canvas, SkiaSharp.SKRect area)
        {   
            SkiaSharp.SKPaint fill = fillPaint;
            SkiaSharp.SKPaint border = hoverPaint;

            float centerX = area.Left + area.Width / 2;
            float centerY = area.Top + area.Height / 2;

            // In the legend, markers are drawn without the plot-bounds check used in Draw.
            if (showMarkers == true)
            {
                canvas.DrawCircle(centerX, centerY, (markerSize + markerBorderWidth) / 2, border);
                canvas.DrawCircle(centerX, centerY, markerSize / 2, fill);
            }

            SkiaSharp.SKPoint start = new SkiaSharp.SKPoint(area.Left, centerY);
            SkiaSharp.SKPoint end = new SkiaSharp.SKPoint(area.Right, centerY);

            if (showLine == true)
            {
                // With scaling on, the dash is scaled by the full width of the legend line.
                SkiaSharp.SKPaint linePaint = ScaleDashByLength() ? CreateLinePaint(SkiaSharp.SKPoint.Distance(start, end)) : CreateLinePaint();
                canvas.DrawLine(start, end, linePaint);
            }
        }

        /// <summary>
        /// Points at (0,0) are returned only when there are no segments. If every point is
        /// non-finite, float.MaxValue is returned on both axes.
        /// </summary>
        public override SkiaSharp.SKPoint GetMinPoint(AiChat.AxisScale range)
        {
            
            List<List<SkiaSharp.SKPoint>> segments = BuildSegments(range);
            
            if (segments.Count == 0)
                return new SkiaSharp.SKPoint();

            float minX = float.MaxValue;
            float minY = float.MaxValue;

            foreach(List<SkiaSharp.SKPoint> segment in segments)
            {
                foreach(SkiaSharp.SKPoint point in segment)
                {
                    if(!float.IsNaN(point.X) && !float.IsNaN(point.Y) && !float.IsInfinity(point.X) && !float.IsInfinity(point.Y))
                    {
                        minX = Math.Min(minX, point.X);
                        minY = Math.Min(minY, point.Y);
                    }
                }
            }
            
            return new SkiaSharp.SKPoint(minX, minY);
        }

        /// <summary>
        /// Points at (0,0) are returned only when there are no segments. If every point is
        /// non-finite, float.MinValue is returned on both axes.
        /// </summary>
        public override SkiaSharp.SKPoint GetMaxPoint(AiChat.AxisScale range)
        {
            List<List<SkiaSharp.SKPoint>> segments = BuildSegments(range);

            if (segments.Count == 0)
                return new SkiaSharp.SKPoint();

            float maxX = float.MinValue;
            float maxY = float.MinValue;

            foreach (List<SkiaSharp.SKPoint> segment in segments)
            {
                foreach (SkiaSharp.SKPoint point in segment)
                {
                    if (!float.IsNaN(point.X) && !float.IsNaN(point.Y) && !float.IsInfinity(point.X) && !float.IsInfinity(point.Y))
                    {
                        maxX = Math.Max(maxX, point.X);
                        maxY = Math.Max(maxY, point.Y);
                    }
                }
            }

            return new SkiaSharp.SKPoint(maxX, maxY);
        }

        /// <summary>
        /// An empty rectangle is returned only when there are no segments. If every point is
        /// non-finite, the rectangle is inverted, running from MaxValue to MinValue.
        /// </summary>
        public override SkiaSharp.SKRect GetBounds5(AiChat.AxisScale range)
        {
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;

            List<List<SkiaSharp.SKPoint>> segments = BuildSegments(range);

            if (segments.Count == 0)
                return new SkiaSharp.SKRect();

            foreach (List<SkiaSharp.SKPoint> segment in segments)
            {
                foreach (SkiaSharp.SKPoint point in segment)
                {
                    if (!float.IsNaN(point.X) && !float.IsNaN(point.Y) && !float.IsInfinity(point.X) && !float.IsInfinity(point.Y))
                    {
                        minX = Math.Min(minX, point.X);
                        maxX = Math.Max(maxX, point.X);
                        minY = Math.Min(minY, point.Y);
                        maxY = Math.Max(maxY, point.Y);
                    }
                }
            }

            return new SkiaSharp.SKRect(minX, minY, maxX, maxY);
        }

        /// <summary>
        ///compute average distance between points in a set of points
        /// </summary>
        public static float AverageSegmentLength(List<SkiaSharp.SKPoint> points)
        {
            // Zero is returned for fewer than two points. For example, (0,0), (3,4), (3,10) gives
            // (5 + 6) / 2 = 5.5.
            float total = 0;

            if (points.Count <= 1)
                return 0;

            for(int i = 1; i < points.Count; i++)
            {
                float distance = SkiaSharp.SKPoint.Distance(points[i - 1], points[i]);
                
                total += distance;
            }

            return total / (points.Count - 1);
        }
    }
}
