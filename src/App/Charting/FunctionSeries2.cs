/*
 * Draws a vertical segment at a fixed data x across a chart. RenderSeries takes the segment's y
 * ends either from ValueFunction, given the visible y range, or from the whole y range, and maps
 * them to screen coordinates. It then draws end markers, an optional shade towards a plot edge and
 * finally the line, so the line sits on top. CreateSegments contributes no sampled points, and all
 * drawing happens in RenderSeries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SkiaSharp;

using Welnora.Graph;
using GameCore;

namespace App.Charting
{
    partial class FunctionSeries2 : SampledSeriesBase
    {
        public Single XValue
        {
            get { return xValue; }
            set { xValue = value; }
        }
        /// <summary>
        /// Called with the visible y minimum and maximum. The first two returned values become the
        /// segment's ends, so the function must return at least two.
        /// </summary>
        public Func<Single, Single, Single[]> ValueFunction
        {
            get { return valueFunction; }
            set { valueFunction = value; }
        }

        public FunctionSeries2(Single x)
        {
            XValue = x;
        }

        public FunctionSeries2(Single x, Func<Single, Single, Single[]> function)
        {
            XValue = x;
            ValueFunction = function;
        }

        /// <summary>
        /// The ends stay at low and high whatever the visible range is.
        /// </summary>
        public FunctionSeries2(Single x, Single low, Single high)
        {
            XValue = x;
            ValueFunction = (min, max) => new Single[] { low, high };
        }

        protected override List<List<SKPoint>> CreateSegments(AxisRange range)
        {
            return new List<List<SKPoint>>();
        }
        protected override void RenderSeries(SKCanvas canvas, PlotArea area, HorizontalAxis xAxis, VerticalAxis yAxis)
        {
            AxisRange xRange = xAxis.GetRange();
            // The segment is skipped only when XValue lies more than LineWidth outside the x
            // range: with range 0..10 and width 2, x = -1 still draws and x = -3 does not.
            Single margin = -LineWidth;
            if (XValue - xRange.GetMin() < margin || xRange.GetMax() - XValue < margin)
            {
                return;
            }

            AxisRange yRange = yAxis.GetRange();
            Single[] ys = new Single[] { yRange.GetMin(), yRange.GetMax() };
            if (ValueFunction != null)
            {
                ys = ValueFunction(yRange.GetMin(), yRange.GetMax());
            }

            // Data to screen: x is scaled and shifted by the origin, and y is subtracted from the
            // origin so larger values sit higher. With scale (10,10) and origin (50,200), x = 2
            // maps to 70 and y = 3 maps to 170.
            Single screenX = XValue * area.GetScale().X + area.GetOrigin().X;
            int count = ys.Length;
            {
                for (int i = 0; i < count; i++)
                {
                    ys[i] = area.GetOrigin().Y - ys[i] * area.GetScale().Y;
                }
            }

            // Only the first two ends get markers. Each marker is drawn only when its whole
            // square, outline included, lies inside the plot bounds. The outer circle goes first
            // and the fill on top, so MarkerSize 8 with outline 2 gives radii 5 and 4.
            if (ShowMarkers())
            {
                SKPaint innerPaint = FillPaint, outerPaint = MarkerOutlinePaint;
                for (int i = 0; i < 2; i++)
                {
                    float screenY = ys[i];
                    float left = screenX - (MarkerSize + MarkerOutlineWidth) / 2, top = screenY - (MarkerSize + MarkerOutlineWidth) / 2;
                    SKRect markerRect = new SKRect(left, top, MarkerSize + MarkerOutlineWidth + left, MarkerSize + MarkerOutlineWidth + top);
                    if (area.GetBounds().Contains(markerRect))
                    {
                        canvas.DrawCircle(screenX, screenY, (MarkerSize + MarkerOutlineWidth) / 2, outerPaint);
                        canvas.DrawCircle(screenX, screenY, MarkerSize / 2, innerPaint);
                    }
                }
            }

            // The shade is painted before the line so the line is not covered.
            if (!ShadeDirection().Equals(GraphShadeDirection.None))
            {
                FillShade(canvas, new SKPoint(screenX, ys[0]), new SKPoint(screenX, ys[1]), SeriesColor, area);
            }

            if (ShowLine())
            {
                SKPaint linePaint = CreateLinePaint();
                canvas.DrawLine(new SKPoint(screenX, ys[0]), new SKPoint(screenX, ys[1]), linePaint);
            }
        }

        /// <summary>
        /// Fills the polygon from the segment's two ends to the top and bottom corners of the left
        /// or right plot edge. When the area runs left to right, LessThan shades left and
        /// GreaterThan shades right, and the sides swap otherwise; any other direction returns
        /// without drawing.
        /// </summary>
        protected void FillShade(SKCanvas canvas, SKPoint from, SKPoint to, SKColor color, PlotArea area)
        {
            SKRect bounds = area.GetBounds();
            SKColor shadeColor = color.WithAlpha((byte)ShadeAlpha());
            SKPaint paint = new SKPaint { Color = shadeColor, Style = SKPaintStyle.Fill, IsAntialias = true };

            SKPath path = new SKPath();
            path.MoveTo(from);
            path.LineTo(to);
            if ((ShadeDirection().Equals(GraphShadeDirection.LessThan) && area.IsLeftToRight()) ||
                    (ShadeDirection().Equals(GraphShadeDirection.GreaterThan) && !area.IsLeftToRight()))
            {
                path.LineTo(bounds.Left, bounds.Top);
                path.LineTo(bounds.Left, bounds.Bottom);
            }
            else if ((ShadeDirection().Equals(GraphShadeDirection.GreaterThan) && area.IsLeftToRight()) ||
                    (ShadeDirection().Equals(GraphShadeDirection.LessThan) && !area.IsLeftToRight()))
            {
                path.LineTo(bounds.Right, bounds.Top);
                path.LineTo(bounds.Right, bounds.Bottom);
            }
            else
            {
                return;
            }
            path.Close();

            canvas.DrawPath(path, paint);
        }
    }
}
