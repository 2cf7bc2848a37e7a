using System;
using System.Collections.Generic;
using System.Linq;

using SkiaSharp;

using Welnora.Graph;

namespace App.Charts.Functions
{
    /// <summary>Represents a vertical line at a threshold value with optional markers and shading.</summary>
    /// <seealso cref="App.Charts.Bars.ShadedLineSeries" />
    internal class ThresholdShadeSeries : App.Charts.Bars.ShadedLineSeries
    {
        private float threshold;
        private Func<float, float, float[]> pointSelector;

        /// <summary>Gets or sets the target value of this vertical line.</summary>
        /// <value>The target value of this vertical line.</value>
        public float Threshold
        {
            get
            {
                return this.threshold;
            }
            set
            {
                this.threshold = value;
            }
        }
        /// <summary>Gets or sets the function that returns the Y values of the ends of this vertical line.</summary>
        /// <value>The function that returns the Y values of the ends.</value>
        public Func<float, float, float[]> PointSelector
        {
            get
            {
                return this.pointSelector;
            }
            set
            {
                this.pointSelector = value;
            }
        }
        /// <summary>Initializes a new instance of the <see cref="ThresholdShadeSeries" /> class with the specified target value.</summary>
        /// <param name="targetValue">The target value of this vertical line segment.</param>
        public ThresholdShadeSeries(float targetValue)
        {
            this.Threshold = targetValue;
        }
        /// <summary>Initializes a new instance of the <see cref="ThresholdShadeSeries" /> class with the specified target value.</summary>
        /// <param name="targetValue">The target value of this vertical line segment.</param>
        /// <param name="yValues">The function that returns the Y values through which this vertical line passes.</param>
        public ThresholdShadeSeries(float targetValue, Func<float, float, float[]> yValues)
        {
            this.Threshold = targetValue;
            this.PointSelector = yValues;
        }
        /// <summary>Initializes a new instance of the <see cref="ThresholdShadeSeries" /> class with the specified target value.</summary>
        /// <param name="targetValue">The target value of this vertical line segment.</param>
        /// <param name="yStartValue">The first target value for the Y direction.</param>
        /// <param name="yEndValue">The second target value for the Y direction.</param>
        public ThresholdShadeSeries(float targetValue, float yStartValue, float yEndValue)
        {
            this.Threshold = targetValue;
            // Fixed ends are captured in a selector that ignores the value axis range it is given.
            this.PointSelector = (x, y) => { return new float[] { yStartValue, yEndValue }; };
        }
        /// <summary>Gets the point segments of this graph.</summary>
        /// <param name="graphOperation">The axis scale.</param>
        /// <returns>An empty list; this graph has no point segments.</returns>
        protected override List<List<SKPoint>> BuildSegments(AiChat.AxisScale graphOperation)
        {
            // No point segments are returned, so inherited drawing that walks segments draws
            // nothing and all output comes from Draw.
            return new List<List<SKPoint>>();
        }
        /// <summary>Draws this graph on the specified plot area.</summary>
        /// <param name="canvas">The canvas of the graph.</param>
        /// <param name="graphDividedFragment">The plot area in which this graph is drawn.</param>
        /// <param name="graphOperation">The horizontal axis.</param>
        /// <param name="graphDividedFragmentToBeOperated">The value axis.</param>
        protected override void Draw(SKCanvas canvas, AiChat.PlotArea graphDividedFragment, App.Charts.Axes.HorizontalAxis graphOperation, App.Charts.Axes.ValueAxisRenderer graphDividedFragmentToBeOperated)
        {
            AiChat.AxisScale graphOperationParameter = graphOperation.GetRange();
            // The tolerance is one line width, so a threshold just outside the horizontal range is
            // still drawn; for example with width 2 and a range from 0 to 10, a threshold of -1.5
            // is drawn and -3 is skipped.
            float noise = -lineWidth;
            if (this.Threshold - graphOperationParameter.Minimum() < noise || graphOperationParameter.Maximum() - this.Threshold < noise)
            {
                return;
            }
            AiChat.AxisScale graphOperationParameterToBeOperated = graphDividedFragmentToBeOperated.GetRange();
            // Without a selector the line spans the whole value axis range.
            float[] yValues = new float[2] { graphOperationParameterToBeOperated.Minimum(), graphOperationParameterToBeOperated.Maximum() };
            if (this.PointSelector != null)
            {
                // The selector receives the value axis minimum and maximum and must return at
                // least two values, because markers, shading and the line read indexes 0 and 1.
                yValues = this.PointSelector(graphOperationParameterToBeOperated.Minimum(), graphOperationParameterToBeOperated.Maximum());
            }
            float x_mapped = this.Threshold * graphDividedFragment.Scale().X + graphDividedFragment.Origin().X;
            for (int i = 0, iMax = yValues.Length; i < iMax; i++)
            {
                // Y values are mapped to canvas space in place, with Y flipped like every other
                // series.
                yValues[i] = graphDividedFragment.Origin().Y - yValues[i] * graphDividedFragment.Scale().Y;
            }
            if (this.ShowMarkers())
            {
                SKPaint markerFillEditor = fillPaint;
                SKPaint markerBorderEditor = hoverPaint;
                for (int k = 0; k < 2; k++)
                {
                    float y_mapped = yValues[k];
                    // The marker square includes the border width, so the check below rejects
                    // markers whose border would stick out of the plot area.
                    float left = x_mapped - (markerSize + markerBorderWidth) / 2f;
                    float top = y_mapped - (markerSize + markerBorderWidth) / 2f;
                    SKRect markerRect = new SKRect(left, top, markerSize + markerBorderWidth + left, markerSize + markerBorderWidth + top);
                    if (graphDividedFragment.Bounds().Contains(markerRect))
                    {
                        // The outer circle with the border paint is drawn first and the smaller
                        // fill circle on top, which leaves a ring of width markerBorderWidth / 2.
                        canvas.DrawCircle(x_mapped, y_mapped, (markerSize + markerBorderWidth) / 2f, markerBorderEditor);
                        canvas.DrawCircle(x_mapped, y_mapped, markerSize / 2f, markerFillEditor);
                    }
                }
            }
            if (!this.ShadeDirection().Equals(GraphShadeDirection.None))
            {
                // The shading is drawn before the line so the line stays on top of it.
                this.DrawShade(canvas, new SKPoint(x_mapped, yValues[0]), new SKPoint(x_mapped, yValues[1]), this.lineColor, graphDividedFragment);
            }
            if (this.ShowLine())
            {
                SKPaint markerEditor = this.CreateLinePaint();
                canvas.DrawLine(new SKPoint(x_mapped, yValues[0]), new SKPoint(x_mapped, yValues[1]), markerEditor);
            }
        }
        /// <summary>Shades the side of the vertical line given by the shade direction.</summary>
        /// <param name="canvas">The canvas of the graph.</param>
        /// <param name="startPoint">The start point.</param>
        /// <param name="endPoint">The end point.</param>
        /// <param name="restColor">The base color of the shade.</param>
        /// <param name="graphDividedFragment">The plot area in which this object is drawn.</param>
        protected void DrawShade(SKCanvas canvas, SKPoint startPoint, SKPoint endPoint, SKColor restColor, AiChat.PlotArea graphDividedFragment)
        {
            SKRect planeRect = graphDividedFragment.Bounds();
            // The ShadeAlpha value is cast to a byte, so a value outside 0 to 255 wraps around
            // instead of being clamped.
            SKColor shadeColor = restColor.WithAlpha((byte)(this.ShadeAlpha()));
            var shadeEditor = new SKPaint() { Color = shadeColor, Style = SKPaintStyle.Fill, IsAntialias = true };
            var path = new SKPath();
            path.MoveTo(startPoint);
            path.LineTo(endPoint);
            // The IsInteractive flag swaps which side LessThan and GreaterThan shade, left or
            // right of the line.
            if (this.ShadeDirection().Equals(GraphShadeDirection.LessThan) && graphDividedFragment.IsInteractive() || this.ShadeDirection().Equals(GraphShadeDirection.GreaterThan) && !graphDividedFragment.IsInteractive())
            {
                // The path runs from the line ends to the top and bottom corners of the plot side;
                // it assumes the start point is the lower end, otherwise the edges cross.
                path.LineTo(planeRect.Left, planeRect.Top);
                path.LineTo(planeRect.Left, planeRect.Bottom);
            }
            else if (this.ShadeDirection().Equals(GraphShadeDirection.GreaterThan) && graphDividedFragment.IsInteractive() || this.ShadeDirection().Equals(GraphShadeDirection.LessThan) && !graphDividedFragment.IsInteractive())
            {
                path.LineTo(planeRect.Right, planeRect.Top);
                path.LineTo(planeRect.Right, planeRect.Bottom);
            }
            else
            {
                // Any other direction adds no shading and draws nothing.
                return;
            }
            path.Close();
            canvas.DrawPath(path, shadeEditor);
        }
    }
}
