/*
 * Draws a series as vertical stems: each point from the inherited BuildSegments output is joined
 * to the origin's Y by a line, with an optional two-layer marker at its tip, and points are not
 * connected to each other. DrawItem draws the matching legend symbol inside a given rectangle.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using SkiaSharp;
using AiChat;
using App.Charts.Axes;
using App.Charts.Functions;

namespace App.Charts.Lines
{
    /// <summary>
    /// 垂直方向折线图形
    /// </summary>
    internal class LineSeries : ScatterSeries
    {
        public LineSeries()
        {

        }

        public LineSeries(List<SKPoint> data) : base(data)
        {

        }

        public LineSeries(IEnumerable<float> xs, IEnumerable<float> ys) : base(xs, ys)
        {

        }

        public LineSeries(IEnumerable<double> xs, IEnumerable<double> ys) : base(xs, ys)
        {

        }

        public LineSeries(IEnumerable<float> ys) : base(ys)
        {

        }

        public LineSeries(Dictionary<double, int> data) : base(data)
        {
        }

        protected override void Draw(SKCanvas g, PlotArea plot, HorizontalAxis xAxis, ValueAxisRenderer yAxis)
        {
            var linePaint = CreateLinePaint();
            var markPaint1 = fillPaint;
            var markPaint2 = hoverPaint;
            // Segments are built over the horizontal axis's current range.
            var lines = BuildSegments(xAxis.GetRange());

            foreach (List<SKPoint> line in lines)
            {
                foreach (SKPoint pt in line)
                {
                    float x = pt.X, y = pt.Y;
                    float x1 = (x * plot.Scale().X) + plot.Origin().X;
                    // Point (3, 4) with Scale (50, 20) and Origin (100, 300) gives a stem from
                    // (250, 300) up to (250, 220).
                    float y1 = (plot.Origin().Y) - (y * plot.Scale().Y);
                    float y2 = plot.Origin().Y;
                    g.DrawLine(x1, y2, x1, y1, linePaint);
                    if (showMarkers)
                    {
                        // The wider hoverPaint circle is drawn first so the fill circle covers its
                        // center, leaving a ring markerBorderWidth / 2 pixels wide.
                        g.DrawCircle(x1, y1, (markerSize + markerBorderWidth) / 2F, markPaint2);
                        g.DrawCircle(x1, y1, markerSize / 2F, markPaint1);
                    }
                }
            }
        }

        public override void DrawItem(SKCanvas g, SKRect rect)
        {
            var linePaint = CreateLinePaint();
            var markPaint1 = fillPaint;
            var markPaint2 = hoverPaint;
            float x = rect.Left + rect.Width / 2, y = rect.Top + rect.Height / 2;
            // The legend stem runs from half a marker below the top edge down to the bottom,
            // passing through the marker drawn at the center.
            var pt1 = new SKPoint(x, rect.Top + markerSize / 2F);
            var pt2 = new SKPoint(x, rect.Bottom);
            g.DrawLine(pt1, pt2, linePaint);
            if (showMarkers)
            {
                g.DrawCircle(x, y, (markerSize + markerBorderWidth) / 2F, markPaint2);
                g.DrawCircle(x, y, markerSize / 2F, markPaint1);
            }
        }
    }
}
