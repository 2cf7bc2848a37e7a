/*
 * Draws each data point as a vertical stem from the bottom of the plot area up to its value, with
 * an optional circle on top made of an outline disc and a smaller fill disc. The constructors pass
 * all data to PointSeriesBase. DrawPoints reads the points back through
 * CalculateXAndYAxisCoordinatesForChart and converts them from chart units to screen pixels.
 * DrawInRect draws one sample lollipop that does not depend on the data.
 */
using System.Collections.Generic;
using GameCore;
using SkiaSharp;

namespace App.Charting
{
    internal class LollipopSeries : PointSeriesBase
    {

        public LollipopSeries()
        {
        }

        public LollipopSeries(List<SKPoint> points) : base(points)
        {
        }

        public LollipopSeries(IEnumerable<float> yValues, IEnumerable<float> xValues) : base(yValues, xValues)
        {
        }

        public LollipopSeries(IEnumerable<double> yValues, IEnumerable<double> xValues) : base(yValues, xValues)
        {
        }

        public LollipopSeries(IEnumerable<float> yValues) : base(yValues)
        {
        }

        public LollipopSeries(Dictionary<double, int> valuesToFrequency) : base(valuesToFrequency)
        {

        }

        protected override void DrawPoints(SKCanvas canvas, PlotArea plotArea, HorizontalAxis horizontalAxis, VerticalAxis verticalAxis)
        {
            SKPaint stroke = fillPaint;
            SKPaint stroke2 = outlinePaint;
            SKPaint outlineBarPaint = CreateOutlinePaint();
            // Points come grouped in lists for the horizontal axis range, and every group is drawn
            // the same way.
            var coordinates = CalculateXAndYAxisCoordinatesForChart(horizontalAxis.Range);

            foreach (List<SKPoint> pts in coordinates)
            {
                foreach (SKPoint pt in pts)
                {
                    float x = pt.X;
                    float y = pt.Y;
                    // X maps to pixels by the unit width plus the left offset, and y by
                    // subtracting from the bottom edge because screen y grows downward; y3 is that
                    // bottom edge, where each stem starts.
                    float x2 = x * plotArea.UnitSize.X + plotArea.DrawingSizes.X;
                    float y2 = plotArea.DrawingSizes.Y - y * plotArea.UnitSize.Y;
                    float y3 = plotArea.DrawingSizes.Y;

                    // Draw the vertical line
                    canvas.DrawLine(x2, y3, x2, y2, outlineBarPaint);

                    if (DrawCircle)
                    {
                        // The larger outline disc is drawn first, so the fill disc on top leaves a
                        // ring: radius 6 and outline 2 give radii 4 and 3.
                        canvas.DrawCircle(x2, y2, (CircleRadius + OutlineCircle) / 2f, stroke2);
                        canvas.DrawCircle(x2, y2, CircleRadius / 2f, stroke);
                    }
                }
            }
        }

        public override void DrawInRect(SKCanvas canvas, SKRect rect)
        {
            SKPaint fill = fillPaint;
            SKPaint stroke = outlinePaint;
            SKPaint linePaint = CreateOutlinePaint();

            float halfWidth = rect.Left + rect.Width / 2;
            float halfHeight = rect.Top + rect.Height / 2;
            // The stem spans from CircleRadius / 2 below the top of rect to its bottom, at the
            // horizontal centre.
            SKPoint pt1 = new SKPoint(halfWidth, rect.Top + CircleRadius / 2);
            SKPoint pt2 = new SKPoint(halfWidth, rect.Bottom);

            // Draw the vertical line from half the circle radius below the top
            // to the bottom of the rectangle
            canvas.DrawLine(pt1, pt2, linePaint);

            // Draw a circle at the centre of the rectangle
            if (DrawCircle)
            {
                // The disc sizes are the same as in DrawPoints, centred in rect.
                canvas.DrawCircle(halfWidth, halfHeight, (CircleRadius + OutlineCircle) / 2f, stroke);
                canvas.DrawCircle(halfWidth, halfHeight, CircleRadius / 2f, fill);
            }
        }
    }
}
