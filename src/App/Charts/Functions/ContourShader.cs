/*
 * Plots the curve where the two-argument Function equals zero, using quadtree subdivision and a
 * marching-squares lookup. Draw chooses depth limits from the plot's pixel count and splits the
 * visible axis ranges into cells. It turns cells whose corner values change sign into screen-space
 * line segments, strokes them, and can shade one side of the curve by stitching those segments
 * into polylines. GetBounds5 walks a similar subdivision over a region derived from the scale and
 * collects the extent of sign-changing cells. SubdivideCell reads currentMinDepth and
 * currentMaxDepth, which Draw sets before it recurses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnora.Graph;
using SkiaSharp;
using App.Charts.Bars;
using App.Charts.Axes;
using AiChat;

namespace App.Charts.Functions
{
    internal class ContourShader : ShadedLineSeries
    {
        /// <summary>
        /// Working depth limits read by SubdivideCell; Draw recomputes both from the plot size and
        /// from MinDepth and MaxDepth on every call.
        /// </summary>
        private int currentMinDepth = 6;
        private int currentMaxDepth = 8;

        /// <summary>
        /// Only the sign at cell corners decides where the curve runs, and the values themselves
        /// are used to interpolate crossing points along cell edges.
        /// </summary>
        public Func<float, float, float> Function { get; set; }

        public int MinDepth { get; set; } = 6;

        public int MaxDepth { get; set; } = 8;

        public ContourShader()
        {
        }
        public ContourShader(Func<float, float, float> function)
        {
            Function = function;
        }
        /// <summary>
        /// Returns no segments; the curve is produced by this class's own Draw override.
        /// </summary>
        protected override List<List<SKPoint>> BuildSegments(AxisScale scale)
        {
            return new List<List<SKPoint>>();
        }
        public override SKRect GetBounds5(AxisScale scale)
        {
            // The array is laid out as minX, minY, maxX, maxY, and starts with large positive
            // minimums and large negative maximums so the first recorded cell replaces all four.
            var bounds = new float[4] { 8.5070587E+37f, 8.5070587E+37f, -8.5070587E+37f, -8.5070587E+37f };
            var min = scale.Minimum();
            var max = scale.Maximum();
            // The y extent is five times the larger absolute scale end; a scale of -2 to 3 gives
            // 15, so x runs from -2 to 3 and y from -15 to 15.
            var extent = 5f * Math.Max(Math.Abs(scale.Maximum()), Math.Abs(scale.Minimum()));
            var bottom = -extent;
            // Large regions get one full quadtree pass with depths 4 to 7; smaller ones get two
            // staggered passes with depths 6 to 8.
            if (extent > 100f)
            {
                ExpandCellBounds(min, bottom, max - min, extent - bottom, 0, 4, 7, bounds);
            }
            else
            {
                ExpandCellBoundsStaggered(min, bottom, max - min, extent - bottom, true, 0, 6, 8, bounds);
                ExpandCellBoundsStaggered(min, bottom, max - min, extent - bottom, false, 0, 6, 8, bounds);
            }

            // If minY still holds its starting value, no sign change was found; if it is zero
            // height, the box is degenerate. In either case the result falls back to the scale's x
            // range with y from -10 to 10.
            if (bounds[1] > 5.6713724E+37f || bounds[1] == bounds[3])
            {
                bounds = new float[4] { min, -10f, max, 10f };
            }

            return new SKRect(bounds[0], bounds[1], bounds[2], bounds[3]);
        }
        protected override void Draw(SKCanvas canvas, PlotArea plotArea, HorizontalAxis horizontalAxis, ValueAxisRenderer valueAxis)
        {
            if (Function == null)
            {
                return;
            }

            var linePaint = CreateLinePaint();
            // The maximum depth is log base 4 of the plot's pixel area, rounded, with a floor of
            // 5. For example, 640 by 480 gives 307200 pixels, about 9.11, so 9; capping at
            // MaxDepth 8 gives 8, and the minimum depth becomes min(16 / 3 = 5, 6) = 5.
            currentMaxDepth = Math.Max(5, Convert.ToInt32(Math.Round(Math.Log(plotArea.Bounds().Width * plotArea.Bounds().Height) / Math.Log(4.0))));
            currentMaxDepth = Math.Min(MaxDepth, currentMaxDepth);
            currentMinDepth = Math.Min((currentMaxDepth * 2) / 3, MinDepth);
            var xRange = horizontalAxis.GetRange();
            var yRange = valueAxis.GetRange();
            var xMin = xRange.Minimum();
            var xMax = xRange.Maximum();
            var yMin = yRange.Minimum();
            var yMax = yRange.Maximum();
            // Each entry is one two-point segment already in screen coordinates.
            var segments = new List<SKPoint[]>();
            SubdivideCell(xMin, yMin, xMax - xMin, yMax - yMin, 0, segments, plotArea);
            var linePath = new SKPath();
            // Segments are added as separate moves and lines, so the stroked curve does not depend
            // on their order.
            foreach (var segment in segments)
            {
                linePath.MoveTo(segment[0]);
                linePath.LineTo(segment[1]);
            }

            // Shading is painted before the line so the stroke stays on top.
            if (!ShadeDirection().Equals(GraphShadeDirection.None))
            {
                DrawShading(canvas, segments, plotArea);
            }

            canvas.DrawPath(linePath, linePaint);
        }
        private void DrawShading(SKCanvas canvas, List<SKPoint[]> segments, PlotArea plotArea)
        {
            // ConnectSegments snaps and re-sorts the entries of this list in place; linePath was
            // built before this call, so the stroked curve keeps the unsnapped points.
            var polylines = ConnectSegments(segments);
            var shadePath = new SKPath();
            foreach (var polyline in polylines)
            {
                if (polyline.Count > 1)
                {
                    shadePath.MoveTo(polyline[0]);
                    for (var index = 1; index < polyline.Count; index++)
                    {
                        shadePath.LineTo(polyline[index]);
                    }

                    // A polyline whose ends are within 6 pixels is closed so it fills as a region.
                    if (SKPoint.Distance(polyline[0], polyline.Last()) < 6f)
                    {
                        shadePath.Close();
                    }
                }
            }

            // The inherited line colour is reused for the fill with the alpha from ShadeAlpha.
            var color = lineColor.WithAlpha((byte)ShadeAlpha());
            var shadePaint = new SKPaint
            {
                Color = color,
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            };
            // The direction and interactivity together decide which side is filled. For LessThan
            // while interactive, or GreaterThan while not, the regions enclosed by the curve are
            // filled. The opposite pairings fill the complement, and any other direction fills
            // nothing.
            if ((ShadeDirection().Equals(GraphShadeDirection.LessThan) && plotArea.IsInteractive()) || (ShadeDirection().Equals(GraphShadeDirection.GreaterThan) && !plotArea.IsInteractive()))
            {
                shadePath.FillType = SKPathFillType.Winding;
                canvas.DrawPath(shadePath, shadePaint);
            }
            else if ((ShadeDirection().Equals(GraphShadeDirection.GreaterThan) && plotArea.IsInteractive()) || (ShadeDirection().Equals(GraphShadeDirection.LessThan) && !plotArea.IsInteractive()))
            {
                var areaPath = new SKPath();
                areaPath.AddRect(plotArea.Bounds());
                areaPath.AddPath(shadePath);
                // EvenOdd makes areas covered by both the plot rectangle and the curve's regions
                // cancel, so only the plot area outside the curve is painted.
                areaPath.FillType = SKPathFillType.EvenOdd;
                canvas.DrawPath(areaPath, shadePaint);
            }
        }
        /// <summary>
        /// Quadrants are returned in the order top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        protected SKRect[] SplitRect(SKRect rect)
        {
            var left = rect.Left;
            var top = rect.Top;
            var right = rect.Right;
            var bottom = rect.Bottom;
            var midX = rect.MidX;
            var midY = rect.MidY;
            var topLeft = new SKRect(left, top, midX, midY);
            var topRight = new SKRect(midX, top, right, midY);
            var bottomLeft = new SKRect(left, midY, midX, bottom);
            var bottomRight = new SKRect(midX, midY, right, bottom);
            return new SKRect[4] { topLeft, topRight, bottomLeft, bottomRight };
        }
        /// <summary>
        /// Applies the same corner classification as SampleCell without building an array: a
        /// negative value sets a corner's bit, and zero counts as non-negative.
        /// </summary>
        protected bool CellCrossesZero(float left, float top, float width, float height)
        {
            var right = left + width;
            var bottom = top + height;
            var value0 = Function(left, top);
            var value1 = Function(right, top);
            var value2 = Function(right, bottom);
            var value3 = Function(left, bottom);
            var caseIndex = 0;
            if (value0 < 0f)
            {
                caseIndex |= 1;
            }

            if (value1 < 0f)
            {
                caseIndex |= 2;
            }

            if (value2 < 0f)
            {
                caseIndex |= 4;
            }

            if (value3 < 0f)
            {
                caseIndex |= 8;
            }

            // Case 0 means all corners are non-negative and 15 means all are negative; anything in
            // between means the curve crosses the cell.
            return caseIndex > 0 && caseIndex < 15;
        }
        /// <summary>
        /// Returns the four corner values plus the case index stored as a float at position 4. The
        /// bits are 1 for (left, top), 2 for (right, top), 4 for (right, bottom) and 8 for (left,
        /// bottom), so only (left, top) negative yields 1.
        /// </summary>
        protected float[] SampleCell(float left, float top, float width, float height)
        {
            var right = left + width;
            var bottom = top + height;
            var value0 = Function(left, top);
            var value1 = Function(right, top);
            var value2 = Function(right, bottom);
            var value3 = Function(left, bottom);
            var caseIndex = 0;
            if (value0 < 0f)
            {
                caseIndex |= 1;
            }

            if (value1 < 0f)
            {
                caseIndex |= 2;
            }

            if (value2 < 0f)
            {
                caseIndex |= 4;
            }

            if (value3 < 0f)
            {
                caseIndex |= 8;
            }

            return new float[5] { value0, value1, value2, value3, caseIndex };
        }
        /// <summary>
        /// Above currentMinDepth, cells are split unconditionally, so features smaller than a
        /// coarse cell are not skipped. Past that depth only sign-changing cells keep splitting,
        /// and they emit segments at currentMaxDepth. For example, a minimum depth of 5 always
        /// samples 4^5 = 1024 cells.
        /// </summary>
        protected void SubdivideCell(float left, float top, float width, float height, int depth, List<SKPoint[]> segments, PlotArea plotArea)
        {
            if (depth < currentMinDepth)
            {
                // The four children are (left, top), (left + w, top), (left, top + h) and (left +
                // w, top + h), using the halved sizes.
                width /= 2f;
                height /= 2f;
                SubdivideCell(left, top, width, height, depth + 1, segments, plotArea);
                SubdivideCell(left + width, top, width, height, depth + 1, segments, plotArea);
                SubdivideCell(left, top + height, width, height, depth + 1, segments, plotArea);
                SubdivideCell(left + width, top + height, width, height, depth + 1, segments, plotArea);
                return;
            }

            var samples = SampleCell(left, top, width, height);
            var caseIndex = (int)samples[4];
            // Cells past the minimum depth whose corners all share a sign are dropped with no
            // further work.
            if (caseIndex > 0 && caseIndex < 15)
            {
                if (depth >= currentMaxDepth)
                {
                    EmitCellSegments(left, top, width, height, samples, segments, plotArea);
                    return;
                }

                width /= 2f;
                height /= 2f;
                SubdivideCell(left, top, width, height, depth + 1, segments, plotArea);
                SubdivideCell(left + width, top, width, height, depth + 1, segments, plotArea);
                SubdivideCell(left, top + height, width, height, depth + 1, segments, plotArea);
                SubdivideCell(left + width, top + height, width, height, depth + 1, segments, plotArea);
            }
        }
        /// <summary>
        /// Follows the same traversal as SubdivideCell with explicit depth limits. Instead of
        /// producing segments, it widens bounds to cover every sign-changing cell reached at
        /// maxDepth, and it returns the same array it mutated.
        /// </summary>
        protected float[] ExpandCellBounds(float left, float top, float width, float height, int depth, int minDepth, int maxDepth, float[] bounds)
        {
            if (depth < minDepth)
            {
                width /= 2f;
                height /= 2f;
                ExpandCellBounds(left, top, width, height, depth + 1, minDepth, maxDepth, bounds);
                ExpandCellBounds(left + width, top, width, height, depth + 1, minDepth, maxDepth, bounds);
                ExpandCellBounds(left, top + height, width, height, depth + 1, minDepth, maxDepth, bounds);
                ExpandCellBounds(left + width, top + height, width, height, depth + 1, minDepth, maxDepth, bounds);
            }
            else
            {
                var samples = SampleCell(left, top, width, height);
                var caseIndex = (int)samples[4];
                if (caseIndex > 0 && caseIndex < 15)
                {
                    if (depth >= maxDepth)
                    {
                        var minX = Math.Min(left, bounds[0]);
                        var minY = Math.Min(top, bounds[1]);
                        var maxX = Math.Max(left + width, bounds[2]);
                        var maxY = Math.Max(top + height, bounds[3]);
                        bounds[0] = minX;
                        bounds[1] = minY;
                        bounds[2] = maxX;
                        bounds[3] = maxY;
                    }
                    else
                    {
                        width /= 2f;
                        height /= 2f;
                        ExpandCellBounds(left, top, width, height, depth + 1, minDepth, maxDepth, bounds);
                        ExpandCellBounds(left + width, top, width, height, depth + 1, minDepth, maxDepth, bounds);
                        ExpandCellBounds(left, top + height, width, height, depth + 1, minDepth, maxDepth, bounds);
                        ExpandCellBounds(left + width, top + height, width, height, depth + 1, minDepth, maxDepth, bounds);
                    }
                }
            }

            return bounds;
        }
        /// <summary>
        /// Visits only two of the four children per level, along one diagonal. leftFirst true takes
        /// (left, top) and (left + w, top + h); false takes (left + w, top) and (left, top + h). At
        /// minimum depth 6 this reaches 2^6 = 64 of the 4096 cells, and GetBounds5 runs both
        /// orientations.
        /// </summary>
        protected float[] ExpandCellBoundsStaggered(float left, float top, float width, float height, bool leftFirst, int depth, int minDepth, int maxDepth, float[] bounds)
        {
            if (depth < minDepth)
            {
                height /= 2f;
                width /= 2f;
                ExpandCellBoundsStaggered(left + (leftFirst ? 0f : width), top, width, height, leftFirst, depth + 1, minDepth, maxDepth, bounds);
                ExpandCellBoundsStaggered(left + (leftFirst ? width : 0f), top + height, width, height, leftFirst, depth + 1, minDepth, maxDepth, bounds);
            }
            else
            {
                var caseIndex = (int)SampleCell(left, top, width, height)[4];
                if (caseIndex > 0 && caseIndex < 15)
                {
                    if (depth >= maxDepth)
                    {
                        var minX = Math.Min(left, bounds[0]);
                        var minY = Math.Min(top, bounds[1]);
                        var maxX = Math.Max(left + width, bounds[2]);
                        var maxY = Math.Max(top + height, bounds[3]);
                        bounds[0] = minX;
                        bounds[1] = minY;
                        bounds[2] = maxX;
                        bounds[3] = maxY;
                    }
                    else
                    {
                        height /= 2f;
                        width /= 2f;
                        ExpandCellBoundsStaggered(left + (leftFirst ? 0f : width), top, width, height, leftFirst, depth + 1, minDepth, maxDepth, bounds);
                        ExpandCellBoundsStaggered(left + (leftFirst ? width : 0f), top + height, width, height, leftFirst, depth + 1, minDepth, maxDepth, bounds);
                    }
                }
            }

            return bounds;
        }
        /// <summary>
        /// Corners with the same classification lie on the same side of the curve, so each case k
        /// and its complement 15 - k draw the same segment. Crossing points on each edge come from
        /// InterpolateEdge.
        /// </summary>
        protected void EmitCellSegments(float left, float top, float width, float height, float[] samples, List<SKPoint[]> segments, PlotArea plotArea)
        {
            var right = left + width;
            var bottom = top + height;
            var value0 = samples[0];
            var value1 = samples[1];
            var value2 = samples[2];
            var value3 = samples[3];
            var caseIndex = (int)samples[4];
            // topX and bottomX are x positions on the top and bottom edges, while leftY and rightY
            // are y positions on the left and right edges.
            var topX = InterpolateEdge(left, right, value0, value1);
            var bottomX = InterpolateEdge(left, right, value3, value2);
            var leftY = InterpolateEdge(top, bottom, value0, value3);
            var rightY = InterpolateEdge(top, bottom, value1, value2);
            switch (caseIndex)
            {
                case 1:
                case 14:
                    segments.Add(new SKPoint[2]
                    {
                        ToScreen(plotArea, left, leftY),
                        ToScreen(plotArea, topX, top)
                    });
                    break;
                case 2:
                case 13:
                    segments.Add(new SKPoint[2]
                    {
                        ToScreen(plotArea, topX, top),
                        ToScreen(plotArea, right, rightY)
                    });
                    break;
                case 3:
                case 12:
                    segments.Add(new SKPoint[2]
                    {
                        ToScreen(plotArea, right, rightY),
                        ToScreen(plotArea, left, leftY)
                    });
                    break;
                case 4:
                case 11:
                    segments.Add(new SKPoint[2]
                    {
                        ToScreen(plotArea, right, rightY),
                        ToScreen(plotArea, bottomX, bottom)
                    });
                    break;
                // Saddle cases 5 and 10 emit two segments, and each one cuts off one of the two
                // non-negative corners.
                case 5:
                    AddSaddleSegments(segments, plotArea, bottomX, bottom, left, leftY, topX, top, right, rightY);
                    break;
                case 6:
                case 9:
                    segments.Add(new SKPoint[2]
                    {
                        ToScreen(plotArea, bottomX, bottom),
                        ToScreen(plotArea, topX, top)
                    });
                    break;
                case 7:
                case 8:
                    segments.Add(new SKPoint[2]
                    {
                        ToScreen(plotArea, bottomX, bottom),
                        ToScreen(plotArea, left, leftY)
                    });
                    break;
                case 10:
                    AddSaddleSegments(segments, plotArea, left, leftY, topX, top, right, rightY, bottomX, bottom);
                    break;
            }
        }
        /// <summary>
        /// Finds where the straight line through (start, startValue) and (end, endValue) reaches
        /// zero. With start 0, end 1 and values -1 and 3, delta is 4 and the result is 1 - 3 / 4 =
        /// 0.25. If delta is zero, infinite or NaN, the edge midpoint is used instead.
        /// </summary>
        protected float InterpolateEdge(float start, float end, float startValue, float endValue)
        {
            var delta = endValue - startValue;
            if (float.IsInfinity(delta) || float.IsNaN(delta) || delta == 0f)
            {
                return (start + end) / 2f;
            }

            return end - endValue * (end - start) / delta;
        }
        private void AddSaddleSegments(List<SKPoint[]> segments, PlotArea plotArea, float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            segments.Add(new SKPoint[2]
            {
                ToScreen(plotArea, x1, y1),
                ToScreen(plotArea, x2, y2)
            });
            segments.Add(new SKPoint[2]
            {
                ToScreen(plotArea, x3, y3),
                ToScreen(plotArea, x4, y4)
            });
        }
        /// <summary>
        /// Maps data coordinates to the screen with y flipped because screen y grows downward. A
        /// scale of (50, 50) and origin (100, 200) map the point (1, 2) to (150, 100).
        /// </summary>
        private SKPoint ToScreen(PlotArea plotArea, float x, float y)
        {
            var screenX = x * plotArea.Scale().X + plotArea.Origin().X;
            var screenY = plotArea.Origin().Y - y * plotArea.Scale().Y;
            return new SKPoint(screenX, screenY);
        }
        /// <summary>
        /// Draws the border circle first and the smaller fill circle over it, and only when the
        /// whole marker square lies inside the plot bounds.
        /// </summary>
        protected void DrawMarkers(float x, float y, SKCanvas canvas, PlotArea plotArea)
        {
            if (!showMarkers)
            {
                return;
            }

            var markerFill = fillPaint;
            var markerBorder = hoverPaint;
            var cX = x - ((markerSize + markerBorderWidth) / 2f);
            var cY = y - ((markerSize + markerBorderWidth) / 2f);
            var rect = new SKRect(cX, cY, markerSize + markerBorderWidth + cX, markerSize + markerBorderWidth + cY);
            if (plotArea.Bounds().Contains(rect))
            {
                canvas.DrawCircle(x, y, (markerSize + markerBorderWidth) / 2f, markerBorder);
                canvas.DrawCircle(x, y, markerSize / 2f, markerFill);
            }
        }
        /// <summary>
        /// Joins segments that share endpoints. Coordinates are truncated toward zero to even
        /// integers, so 7.9 becomes 6 and -3.5 becomes -2, which makes endpoints from neighbouring
        /// cells compare equal as dictionary keys. The segments are then sorted by the x of their
        /// first point. An adjacency map is built from them, and each connected group of points
        /// becomes one polyline.
        /// </summary>
        private static List<List<SKPoint>> ConnectSegments(List<SKPoint[]> segments)
        {
            for (var i = 0; i < segments.Count; i++)
            {
                var snapped = new SKPoint[segments[i].Length];
                for (var j = 0; j < segments[i].Length; j++)
                {
                    var point = segments[i][j];
                    snapped[j] = new SKPoint(2 * ((int)point.X / 2), 2 * ((int)point.Y / 2));
                }

                // The caller's list entries are replaced with the snapped copies.
                segments[i] = snapped;
            }

            segments.Sort((first, second) => first[0].X.CompareTo(second[0].X));
            var polylines = new List<List<SKPoint>>();
            var neighbours = new Dictionary<SKPoint, List<SKPoint>>();
            foreach (var segment in segments)
            {
                if (!neighbours.ContainsKey(segment[0]))
                {
                    neighbours[segment[0]] = new List<SKPoint>();
                }

                if (!neighbours.ContainsKey(segment[1]))
                {
                    neighbours[segment[1]] = new List<SKPoint>();
                }

                neighbours[segment[0]].Add(segment[1]);
                neighbours[segment[1]].Add(segment[0]);
            }

            var visited = new HashSet<SKPoint>();
            foreach (var key in neighbours.Keys)
            {
                if (!visited.Contains(key))
                {
                    var polyline = new List<SKPoint>();
                    CollectConnected(key, neighbours, visited, polyline);
                    polylines.Add(polyline);
                }
            }

            return polylines;
        }
        /// <summary>
        /// A recursive depth-first walk: points are appended in visiting order, and the recursion
        /// depth grows with the size of a connected group.
        /// </summary>
        private static void CollectConnected(SKPoint point, Dictionary<SKPoint, List<SKPoint>> neighbours, HashSet<SKPoint> visited, List<SKPoint> polyline)
        {
            visited.Add(point);
            polyline.Add(point);
            foreach (var neighbour in neighbours[point])
            {
                if (!visited.Contains(neighbour))
                {
                    CollectConnected(neighbour, neighbours, visited, polyline);
                }
            }
        }
    }
}
