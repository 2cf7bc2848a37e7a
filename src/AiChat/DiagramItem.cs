/*
 * Base for items placed on a diagram. Subclasses report their extent for a given axis range, draw
 * themselves into the plot, and draw a small swatch for the legend. DiagramPanel calls Render for
 * each element, and LegendBox uses Text() and DrawItem for each labeled row.
 */
using App.Charts.Axes;
using SkiaSharp;
using App;

namespace AiChat
{
    internal abstract partial class DiagramItem
    {
        #region Properties
        public string Text() { return text; }
        public void Text(string value) { text = value; }
        #endregion

        #region Member variables
        private string text = StringTable.GetString3();
        /// <summary>
        /// These paints are shared with subclasses. fillPaint and hoverPaint start with identical
        /// settings until one of them is changed.
        /// </summary>
        protected SKPaint fillPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColors.Blue,
            IsAntialias = true
        };
        protected SKPaint hoverPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColors.Blue,
            IsAntialias = true
        };
        protected SKPaint strokePaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Green,
            IsAntialias = true
        };
        #endregion

        #region Abstract methods
        public abstract SKPoint GetMinPoint(AxisScale range);

        public abstract SKPoint GetMaxPoint(AxisScale range);

        public abstract SKRect GetBounds5(AxisScale range);

        public abstract void DrawItem(SKCanvas canvas, SKRect bounds);

        protected abstract void Draw(SKCanvas canvas, PlotArea plotArea, HorizontalAxis horizontalAxis, ValueAxisRenderer valueAxis);
        #endregion

        #region Public methods
        /// <summary>
        /// Forwards unchanged to the subclass's protected Draw.
        /// </summary>
        public void Render(SKCanvas canvas, PlotArea plotArea, HorizontalAxis horizontalAxis, ValueAxisRenderer valueAxis)
        {
            this.Draw(canvas, plotArea, horizontalAxis, valueAxis);
        }
        #endregion
    }
}
