/*
 * Draws a series as steps: each point gets a vertical run at its x, and a horizontal run carries
 * the previous point's y across to the next x. The vertical runs use the series line paint. The
 * horizontal runs use a separate connector paint, which can be dashed and is hidden when
 * ShowConnectors is false. Every constructor sets the same defaults; they differ only in where the
 * points come from.
 */
using System.Collections.Generic;

using SkiaSharp;

using Welnora.Graph;
using GameCore;
using System;

namespace App.Charting
{
    partial class StepSeries : PointSeriesBase
    {
        public SKColor LineColor
        {
            get { return lineColor; }
            set { lineColor = value; }
        }
        public bool ShowConnectors
        {
            get { return showConnectors; }
            set { showConnectors = value; }
        }
        public float[] DashIntervals
        {
            get { return dashIntervals; }
            set { dashIntervals = value; }
        }
        public SKStrokeCap LineCap
        {
            get { return lineCap; }
            set { lineCap = value; }
        }



        public StepSeries()
        {
            // SKColor.Empty means the series has no color of its own, and the connectors then use
            // SeriesColor.
            lineColor = SKColor.Empty;
            showConnectors = true;
            lineCap = SKStrokeCap.Round;

            Points = new List<SKPoint>();
        }

        public StepSeries(List<SKPoint> points)
        {
            lineColor = SKColor.Empty;
            showConnectors = true;
            lineCap = SKStrokeCap.Round;

            Points = points;
        }

        public StepSeries(IEnumerable<Single> xs, IEnumerable<Single> ys)
            : base(xs, ys)
        {
            lineColor = SKColor.Empty;
            showConnectors = true;
            lineCap = SKStrokeCap.Round;
        }

        public StepSeries(IEnumerable<Double> xs, IEnumerable<Double> ys)
            : base(xs, ys)
        {
            lineColor = SKColor.Empty;
            showConnectors = true;
            lineCap = SKStrokeCap.Round;
        }

        public StepSeries(List<Single> values)
            : base(values)
        {
            lineColor = SKColor.Empty;
            showConnectors = true;
            lineCap = SKStrokeCap.Round;
        }

        protected override void RenderStep(SKCanvas canvas, PlotArea area, HorizontalAxis xAxis, VerticalAxis yAxis)
        {
            SKPaint linePaint = CreateLinePaint();

            SKPaint connectorPaint = new SKPaint();
            connectorPaint.Style = SKPaintStyle.Stroke;
            connectorPaint.Color = LineColor.Equals(SKColor.Empty) ? SeriesColor : LineColor;
            connectorPaint.StrokeWidth = LineWidth;
            // A single interval is expanded to an equal on/off pair, so [4] draws 4 on and 4 off.
            // The pair is stored back into DashIntervals, so later renders see two entries.
            if (DashIntervals != null)
            {
                if (DashIntervals.Length == 1)
                {
                    DashIntervals = new float[] { DashIntervals[0], DashIntervals[0] };
                }
                connectorPaint.PathEffect = SKPathEffect.CreateDash(DashIntervals, .0f);
            }
            connectorPaint.StrokeCap = LineStrokeCap;

            // previous and start carry over between segments, so the steps join across segment
            // boundaries.
            List<List<SKPoint>> segments = GetVisibleSegments(xAxis.GetRange());
            int count = 0;
            SKPoint previous = new SKPoint(), start = new SKPoint();
            // Screen x values within 0.001 of each other count as the same column, so points that
            // share an x extend one vertical run instead of starting a new step.
            Single tolerance = 0.001f;
            foreach (List<SKPoint> segment in segments)
            {
                foreach (SKPoint point in segment)
                {
                    Single px = point.X, py = point.Y;
                    Single screenX = px * area.GetScale().X + area.GetOrigin().X, screenY = area.GetOrigin().Y - py * area.GetScale().Y;
                    SKPoint current = new SKPoint(screenX, screenY);
                    if (count > 0)
                    {
                        // At a new x, the vertical run from start to previous is drawn first, then
                        // the connector from previous to the corner at the new x and previous y,
                        // and that corner becomes the start of the next run. For points (0,1),
                        // (2,3), (5,2) this gives vertical runs at x 2 and 5 and connectors at y 1
                        // and 3; the first run, at x 0, has zero length.
                        if (Math.Abs(screenX - previous.X) > tolerance)
                        {
                            canvas.DrawLine(start, previous, linePaint);
                            current = new SKPoint(screenX, previous.Y);
                            if (ShowConnectors)
                            {
                                canvas.DrawLine(previous, current, connectorPaint);
                            }
                            start = current;
                        }
                    }
                    else
                    {
                        start = current;
                    }
                    // previous stores the real point, not the corner, so the next vertical run
                    // ends at this point's y.
                    previous = new SKPoint(screenX, screenY);

                    count++;
                }
            }
            // The last vertical run is drawn here; with a single point nothing is drawn.
            if (count > 1)
            {
                canvas.DrawLine(start, previous, linePaint);
            }
        }
    }
}
