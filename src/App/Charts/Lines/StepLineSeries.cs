using System;
using System.Collections.Generic;

using SkiaSharp;

using Welnora.Graph;

namespace App.Charts.Lines
{
    /// <summary>Represents a step line graph in two dimensions.</summary>
    /// <seealso cref="App.Charts.Functions.ScatterSeries" />
    internal class StepLineSeries : App.Charts.Functions.ScatterSeries
    {
        private SKColor stepLineColor;
        private bool connectSteps;
        private float[] dashPattern;
        private SKStrokeCap strokeCap;

        /// <summary>Gets or sets the line color of this graph.</summary>
        /// <value>The line color of this graph.</value>
        /// <seealso cref="SkiaSharp.SKColor" />
        public SKColor LineColor2
        {
            get
            {
                return this.stepLineColor;
            }
            set
            {
                this.stepLineColor = value;
            }
        }
        /// <summary>Gets or sets a value indicating whether the horizontal parts of the steps are drawn.</summary>
        /// <value><see langword="true"/> if the horizontal parts are drawn; otherwise, <see langword="false" />.</value>
        public bool ConnectSteps
        {
            get
            {
                return this.connectSteps;
            }
            set
            {
                this.connectSteps = value;
            }
        }
        /// <summary>Gets or sets the dash pattern of this graph.</summary>
        /// <value>The dash pattern of this graph.</value>
        public float[] DashPattern2
        {
            get
            {
                return this.dashPattern;
            }
            set
            {
                this.dashPattern = value;
            }
        }
        /// <summary>Gets or sets the stroke cap of this graph.</summary>
        /// <value>The stroke cap of this graph.</value>
        /// <seealso cref="SkiaSharp.SKStrokeCap" />
        public SKStrokeCap StrokeCap
        {
            get
            {
                return this.strokeCap;
            }
            set
            {
                this.strokeCap = value;
            }
        }
        /// <summary>Initializes a new instance of the <see cref="StepLineSeries" /> class.</summary>
        public StepLineSeries() : base()
        {
            this.stepLineColor = SKColor.Empty;
            // Horizontal step parts are drawn by default.
            this.connectSteps = true;
            this.strokeCap = SKStrokeCap.Round;
            this.points = new List<SKPoint>();
        }
        /// <summary>Initializes a new instance of the <see cref="StepLineSeries" /> class with the specified points.</summary>
        /// <param name="points">The points that make up this graph.</param>
        /// <seealso cref="SkiaSharp.SKPoint" />
        public StepLineSeries(List<SKPoint> points) : base()
        {
            this.stepLineColor = SKColor.Empty;
            this.connectSteps = true;
            this.strokeCap = SKStrokeCap.Round;
            this.points = points;
        }
        /// <summary>Initializes a new instance of the <see cref="StepLineSeries" /> class with the specified numeral series.</summary>
        /// <param name="numeralSeriesX">The numeral series for X.</param>
        /// <param name="numeralSeriesY">The numeral series for Y.</param>
        public StepLineSeries(IEnumerable<float> numeralSeriesX, IEnumerable<float> numeralSeriesY) : base(numeralSeriesX, numeralSeriesY)
        {
            this.stepLineColor = SKColor.Empty;
            this.connectSteps = true;
            this.strokeCap = SKStrokeCap.Round;
        }
        /// <summary>Initializes a new instance of the <see cref="StepLineSeries" /> class with the specified numeral series.</summary>
        /// <param name="numeralSeriesX">The numeral series for X.</param>
        /// <param name="numeralSeriesY">The numeral series for Y.</param>
        public StepLineSeries(IEnumerable<double> numeralSeriesX, IEnumerable<double> numeralSeriesY) : base(numeralSeriesX, numeralSeriesY)
        {
            this.stepLineColor = SKColor.Empty;
            this.connectSteps = true;
            this.strokeCap = SKStrokeCap.Round;
        }
        /// <summary>Initializes a new instance of the <see cref="StepLineSeries" /> class with the specified numeral series for the Y direction.</summary>
        /// <param name="numeralSeriesY">The numeral series for the Y direction.</param>
        public StepLineSeries(List<float> numeralSeriesY) : base((IEnumerable<float>)numeralSeriesY)
        {
            this.stepLineColor = SKColor.Empty;
            this.connectSteps = true;
            this.strokeCap = SKStrokeCap.Round;
        }
        /// <summary>Draws this graph on the specified plot area.</summary>
        /// <param name="canvas">The canvas of the graph.</param>
        /// <param name="graphDividedFragment">The plot area in which this graph is drawn.</param>
        /// <param name="graphOperation">The horizontal axis.</param>
        /// <param name="graphDividedFragmentToBeOperated">The value axis.</param>
        protected override void Draw(SKCanvas canvas, AiChat.PlotArea graphDividedFragment, App.Charts.Axes.HorizontalAxis graphOperation, App.Charts.Axes.ValueAxisRenderer graphDividedFragmentToBeOperated)
        {
            SKPaint markerEditor = this.CreateLinePaint();
            SKPaint lineEditor = new SKPaint();
            {
                lineEditor.Style = SKPaintStyle.Stroke;
                // SKColor.Empty in LineColor2 means "not set", and the series then falls back to
                // the inherited line color.
                lineEditor.Color = this.LineColor2.Equals(SKColor.Empty) ? lineColor : this.LineColor2;
                lineEditor.StrokeWidth = lineWidth;
                if (this.DashPattern2 != null)
                {
                    // A dash pattern with one entry is doubled into equal on and off lengths,
                    // because a dash effect needs interval pairs; for example { 4 } becomes { 4, 4
                    // }. The doubled array replaces the property value.
                    if (this.DashPattern2.Length == 1)
                    {
                        this.DashPattern2 = new float[] { this.DashPattern2[0], this.DashPattern2[0] };
                    }
                    lineEditor.PathEffect = SKPathEffect.CreateDash(this.DashPattern2, 0);
                }
                // The cap comes from the inherited lineCap, not from the StrokeCap property of
                // this class.
                lineEditor.StrokeCap = lineCap;
            }
            // Points are split into segments by the horizontal axis range, but the step logic
            // below runs through all segments as one point sequence, so a step also joins the end
            // of one segment to the start of the next.
            List<List<SKPoint>> PointSeries = this.BuildSegments(graphOperation.GetRange());
            int count = 0;
            SKPoint previousPoint = new SKPoint();
            SKPoint turnPoint = new SKPoint();
            // Points whose mapped X values differ by at most 0.001 pixels count as one column, so
            // no zero-width step is drawn between them.
            float noise = 0.001f;
            foreach (List<SKPoint> ps in PointSeries)
            {
                foreach (SKPoint p in ps)
                {
                    float x = p.X;
                    float y = p.Y;
                    float x_mapped = x * graphDividedFragment.Scale().X + graphDividedFragment.Origin().X;
                    float y_mapped = graphDividedFragment.Origin().Y - y * graphDividedFragment.Scale().Y;
                    SKPoint point = new SKPoint(x_mapped, y_mapped);
                    if (count > 0)
                    {
                        // On a new X column the vertical part up to the previous point is drawn
                        // first, then the horizontal part at the previous Y to the new X, and the
                        // new turn point is placed at the corner.
                        if (Math.Abs(x_mapped - previousPoint.X) > noise)
                        {
                            // The vertical parts use the marker paint, while the horizontal parts
                            // use the dashed line paint.
                            canvas.DrawLine(turnPoint, previousPoint, markerEditor);
                            point = new SKPoint(x_mapped, previousPoint.Y);
                            if (this.ConnectSteps)
                            {
                                canvas.DrawLine(previousPoint, point, lineEditor);
                            }
                            turnPoint = point;
                            point = new SKPoint(x_mapped, y_mapped);
                        }
                    }
                    else
                    {
                        turnPoint = point;
                    }
                    // The point is stored in mapped canvas coordinates so the next comparison is
                    // in pixels.
                    previousPoint = new SKPoint(x_mapped, y_mapped);
                    count++;
                }
            }
            // With one point nothing is drawn; with more, the last vertical part, from the last
            // turn point, is only drawn here after the loop.
            if (count > 1)
            {
                canvas.DrawLine(turnPoint, previousPoint, markerEditor);
            }
        }
    }
}
