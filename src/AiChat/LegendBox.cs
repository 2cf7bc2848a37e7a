/*
 * Draws a legend box over a plot area, with one row for each diagram item that has non-empty text.
 * Each row has a swatch drawn by the item and its label drawn with the plot's primary text paint.
 * MeasureLegend sizes the box from the labels and positions it with AlignRect inside the plot
 * bounds minus padding. DrawLegend fills the box, draws the optional border, then draws the rows.
 */
using System.Collections.Generic;
using SkiaSharp;
using Welnora.SVGraphics;
using Dialogs;

namespace AiChat
{
    internal class LegendBox
    {
        #region Properties
        public SVGContentAlignment Alignment() { return alignment; }
        public void Alignment(SVGContentAlignment value) { alignment = value; }
        public int SwatchWidth() { return swatchWidth; }
        public void SwatchWidth(int value) { swatchWidth = value; }
        public int Padding() { return padding; }
        public void Padding(int value) { padding = value; }
        public SKColor BackgroundColor() { return backgroundColor; }
        /// <summary>
        /// The color and border-width setters also write into fillPaint or strokePaint, which
        /// DrawLegend uses directly.
        /// </summary>
        public void BackgroundColor(SKColor value) { backgroundColor = value; fillPaint.Color = value; }
        public SKColor BorderColor() { return borderColor; }
        public void BorderColor(SKColor value) { borderColor = value; strokePaint.Color = value; }
        public int BorderWidth() { return borderWidth; }
        public void BorderWidth(int value) { borderWidth = value; strokePaint.StrokeWidth = value; }
        public bool IsVisible() { return isVisible; }
        public void IsVisible(bool value) { isVisible = value; }
        #endregion

        #region Member variables
        private SVGContentAlignment alignment = SVGContentAlignment.TopRight;
        private int swatchWidth = 20;
        private int padding = 8;
        protected SKColor backgroundColor = SKColors.White;
        protected SKColor borderColor = SKColors.Black;
        protected int borderWidth = 1;
        /// <summary>
        /// False by default, so nothing is drawn until IsVisible(true) is called.
        /// </summary>
        private bool isVisible;
        private int textOffset = 4;
        protected SKPaint fillPaint = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColors.White
        };
        protected SKPaint strokePaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Black,
            StrokeWidth = 1f
        };
        #endregion

        #region Protected methods
        protected int TextOffset() { return textOffset; }
        protected void TextOffset(int value) { textOffset = value; }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns without drawing when the legend is hidden, when items is empty, or when no item
        /// has text.
        /// </summary>
        public void DrawLegend(List<DiagramItem> items, SKCanvas canvas, PlotArea plotArea)
        {
            if (IsVisible() && items.Count != 0)
            {
                int labeledCount = 0;
                foreach (DiagramItem item in items)
                {
                    if (!string.IsNullOrEmpty(item.Text()))
                    {
                        labeledCount++;
                    }
                }

                if (labeledCount == 0)
                {
                    return;
                }

                SKRect legendRect = this.MeasureLegend(items, plotArea);
                SKPaint fill = fillPaint;
                canvas.DrawRect(legendRect, fill);
                // SKColor.Empty disables the border. The half-width inset uses integer division,
                // so with the default width 1 the offset is 0 and the rectangle shrinks by 1 on
                // the right and bottom.
                if (!BorderColor().Equals(SKColor.Empty))
                {
                    SKPaint stroke = strokePaint;
                    canvas.DrawRect(legendRect.Left + BorderWidth() / 2, legendRect.Top + BorderWidth() / 2, legendRect.Width - BorderWidth(), legendRect.Height - BorderWidth(), stroke);
                }

                // Rows start one padding below the box top. Text starts after the swatch column
                // plus the TextOffset gap, and its baseline sits one text height below the row
                // top.
                float rowTop = legendRect.Top + Padding();
                float textLeft = legendRect.Left + Padding() + SwatchWidth() + TextOffset();
                float swatchLeft = legendRect.Left + Padding();
                SKPaint textPaint = plotArea.GetPrimaryTextPaint();
                foreach (DiagramItem entry in items)
                {
                    string text = entry.Text();
                    // Unlabeled items are skipped here exactly as in MeasureLegend, so the drawn
                    // rows fill the measured height.
                    if (!string.IsNullOrEmpty(text))
                    {
                        SKSize textSize = SvgHelpers.MeasureTextSize(text, plotArea.GetPrimaryTextPaint());
                        SKPoint textPosition = new SKPoint(textLeft, rowTop + textSize.Height);
                        canvas.DrawText(text, textPosition.X, textPosition.Y, textPaint);
                        SKRect swatchRect = new SKRect(swatchLeft, rowTop, SwatchWidth() + swatchLeft, textSize.Height + rowTop);
                        entry.DrawItem(canvas, swatchRect);
                        // Advances by the row height plus padding, matching the per-row height
                        // MeasureLegend adds.
                        rowTop += textSize.Height + Padding();
                    }
                }
            }
        }

        /// <summary>
        /// Width is padding, plus swatch, plus the widest label with TextOffset, plus two paddings.
        /// Height is one padding plus each label's height and padding. With the defaults, a widest
        /// label of 50 and two rows 12 high give width 8+20+54+16 = 98 and height 8+20+20 = 48.
        /// </summary>
        public SKRect MeasureLegend(List<DiagramItem> items, PlotArea plotArea)
        {
            float left = 0f;
            float top = 0f;
            float width = 0f;
            float height = Padding();
            foreach (DiagramItem item in items)
            {
                string text = item.Text();
                if (!string.IsNullOrEmpty(text))
                {
                    SKSize textSize = SvgHelpers.MeasureTextSize(text, plotArea.GetPrimaryTextPaint());
                    width = System.Math.Max(width, textSize.Width + TextOffset());
                    height += textSize.Height + Padding();
                }
            }

            width = Padding() + SwatchWidth() + width + 2 * Padding();
            // For a 400-wide plot at left 0 with TopRight alignment, the container is 384 wide and
            // the spare width is 286. The box left is then 8+0+286 = 294 and its right is 392.
            SKRect aligned = AlignRect(width, height, plotArea.Bounds().Width - Padding() * 2, plotArea.Bounds().Height - Padding() * 2, this.Alignment());
            left = Padding() + plotArea.Bounds().Left + aligned.Left;
            top = Padding() + plotArea.Bounds().Top + aligned.Top;
            return new SKRect(left, top, width + left, height + top);
        }

        /// <summary>
        /// Non-positive container sizes fall back to the rectangle's own size, which gives zero
        /// spare space. A rectangle larger than its container gets negative spare, so right or
        /// bottom alignment moves it left or up. Any alignment not listed leaves both offsets at 0.
        /// </summary>
        public static SKRect AlignRect(float width, float height, float containerWidth, float containerHeight, SVGContentAlignment alignment)
        {
            float rectWidth = width;
            float rectHeight = height;
            containerWidth = containerWidth <= 0f ? rectWidth : containerWidth;
            containerHeight = containerHeight <= 0f ? rectHeight : containerHeight;
            float spareWidth = containerWidth - rectWidth;
            float spareHeight = containerHeight - rectHeight;
            float offsetX = 0f;
            float offsetY = 0f;
            switch (alignment)
            {
                case SVGContentAlignment.TopLeft:
                    offsetX = 0f;
                    offsetY = 0f;
                    break;
                case SVGContentAlignment.TopCenter:
                    // Center cases use half the spare space, so a spare width of 286 gives an
                    // offset of 143.
                    offsetX = spareWidth / 2f;
                    break;
                case SVGContentAlignment.TopRight:
                    offsetX = spareWidth;
                    break;
                case SVGContentAlignment.MiddleLeft:
                    offsetY = spareHeight / 2f;
                    break;
                case SVGContentAlignment.MiddleCenter:
                    offsetX = spareWidth / 2f;
                    offsetY = spareHeight / 2f;
                    break;
                case SVGContentAlignment.MiddleRight:
                    offsetX = spareWidth;
                    offsetY = spareHeight / 2f;
                    break;
                case SVGContentAlignment.BottomLeft:
                    offsetY = spareHeight;
                    break;
                case SVGContentAlignment.BottomCenter:
                    offsetX = spareWidth / 2f;
                    offsetY = spareHeight;
                    break;
                case SVGContentAlignment.BottomRight:
                    offsetX = spareWidth;
                    offsetY = spareHeight;
                    break;
            }

            return new SKRect(offsetX, offsetY, rectWidth + offsetX, rectHeight + offsetY);
        }
        #endregion
    }
}
