using System;

using SkiaSharp;

using Welnora.Graph;

namespace App.Charts.Axes
{
    /// <summary>Represents a path shape for the graph.</summary>
    /// <seealso cref="AiChat.DiagramItem" />
    internal class PathMarker : AiChat.DiagramItem
    {
        private SKColor fillColor;
        private SKColor strokeColor;
        private float strokeWidth;
        private SKPath path;

        /// <summary>Gets or sets the fill color of this shape.</summary>
        /// <value>The fill color of this shape.</value>
        /// <seealso cref="SkiaSharp.SKColor" />
        public SKColor FillColor
        {
            get
            {
                return this.fillColor;
            }
            set
            {
                fillColor = value;
            }
        }
        /// <summary>Gets or sets the line color of this shape.</summary>
        /// <value>The line color of this shape.</value>
        /// <seealso cref="SkiaSharp.SKColor" />
        public SKColor StrokeColor
        {
            get
            {
                return this.strokeColor;
            }
            set
            {
                this.strokeColor = value;
            }
        }
        /// <summary>Gets or sets the line thickness of this shape.</summary>
        /// <value>The line thickness of this shape.</value>
        public float StrokeWidth
        {
            get
            {
                return this.strokeWidth;
            }
            set
            {
                this.strokeWidth = value;
            }
        }
        /// <summary>Gets or sets the path data of this shape.</summary>
        /// <value>The path data of this shape.</value>
        public SKPath Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }
        /// <summary>Initializes a new instance of the <see cref="PathMarker" /> class.</summary>
        public PathMarker() : base()
        {
            // The default fill color is parsed from a table string, so an unparsable entry fails
            // here at construction rather than at draw time.
            this.fillColor = SKColor.Parse(App.StringTable.vun());
            this.strokeColor = SKColors.Black;
            this.strokeWidth = 1.0f;
            this.path = new SKPath();
        }
        /// <summary>Gets the line paint.</summary>
        /// <returns>The line paint, or <see langword="null"/> when no line is drawn.</returns>
        private SKPaint CreateStrokePaint()
        {
            // A stroke color of SKColor.Empty or a width of zero or less means no outline, and
            // callers must then skip the stroke pass.
            if (this.StrokeColor.Equals(SKColor.Empty) || this.StrokeWidth <= 0.0f)
            {
                return null;
            }
            // The shared stroke paint is changed in place, so its color and width stay as the last
            // shape that drew with it left them.
            SKPaint hires = strokePaint;
            hires.Color = this.StrokeColor;
            hires.StrokeWidth = this.StrokeWidth;
            return hires;
        }
        /// <summary>Draws this shape on the plot area.</summary>
        /// <param name="canvas">The canvas of the graph.</param>
        /// <param name="graphDividedFragment">The plot area in which this shape is drawn.</param>
        /// <param name="graphOperation">The horizontal axis.</param>
        /// <param name="graphDividedFragmentToBeOperated">The value axis.</param>
        protected override void Draw(SKCanvas canvas, AiChat.PlotArea graphDividedFragment, HorizontalAxis graphOperation, ValueAxisRenderer graphDividedFragmentToBeOperated)
        {
            // The shared fill paint is recolored before every draw, so each shape must set its own
            // color and never rely on what an earlier shape left.
            SKPaint fillingEditor = fillPaint;
            fillingEditor.Color = this.FillColor;
            SKPaint strokingEditor = this.CreateStrokePaint();
            // Data space grows upward while canvas space grows downward, hence the negative Y
            // scale; for example with scale (2, 3) and origin (10, 100), the data point (1, 1)
            // maps to (12, 97).
            SKMatrix transformer = SKMatrix.CreateScaleTranslation(graphDividedFragment.Scale().X, -graphDividedFragment.Scale().Y, graphDividedFragment.Origin().X, graphDividedFragment.Origin().Y);
            // The mapping is applied to a copy, so the stored path keeps its data coordinates.
            SKPath transformedPath = new SKPath(this.Path);
            transformedPath.Transform(transformer);
            // The fill is drawn before the outline so the outline stays visible over the fill.
            canvas.DrawPath(transformedPath, fillingEditor);
            if (strokingEditor != null)
            {
                canvas.DrawPath(transformedPath, strokingEditor);
            }
            transformedPath.Dispose();
        }
        /// <summary>Draws this shape.</summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="drawingRectangle">The drawing rectangle.</param>
        public override void DrawItem(SKCanvas canvas, SKRect drawingRectangle)
        {
            SKPaint fillingEditor = fillPaint;
            fillingEditor.Color = this.FillColor;
            SKPaint strokingEditor = this.CreateStrokePaint();
            canvas.DrawRect(drawingRectangle, fillingEditor);
            if (strokingEditor != null)
            {
                canvas.DrawRect(drawingRectangle, strokingEditor);
            }
        }
        /// <summary>Returns the right bottom corner of the bounds of this shape.</summary>
        /// <param name="startPoint">The axis scale.</param>
        /// <returns>The right bottom.</returns>
        public override SKPoint GetMaxPoint(AiChat.AxisScale startPoint)
        {
            // Transforming by the identity matrix leaves the path's points unchanged.
            this.Path.Transform(SKMatrix.Identity);
            SKRect bounds = this.GetBounds5(startPoint);
            return new SKPoint(bounds.Right, bounds.Bottom);
        }
        /// <summary>Returns the left top corner of the bounds of this shape.</summary>
        /// <param name="startPoint">The axis scale.</param>
        /// <returns>The left top.</returns>
        public override SKPoint GetMinPoint(AiChat.AxisScale startPoint)
        {
            this.Path.Transform(SKMatrix.Identity);
            SKRect bounds = this.GetBounds5(startPoint);
            return new SKPoint(bounds.Left, bounds.Top);
        }
        /// <summary>Retrieves the bounding rectangle of this shape.</summary>
        /// <param name="startPoint">The axis scale.</param>
        /// <returns>The bounding rectangle.</returns>
        /// <seealso cref="SkiaSharp.SKRect" />
        public override SKRect GetBounds5(AiChat.AxisScale startPoint)
        {
            this.Path.Transform(SKMatrix.Identity);
            // GetBounds returns false for a path with no points, and the bounds are then
            // SKRect.Empty.
            if (this.Path.GetBounds(out SKRect rect))
            {
                return rect;
            }
            else
            {
                return SKRect.Empty;
            }
        }
    }
}
