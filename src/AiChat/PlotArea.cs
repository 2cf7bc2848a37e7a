/*
 * Holds the plot rectangle, origin, scale, fonts and stroke settings used by the panel, legend and
 * items, and hands out SKPaint objects configured from them. Both text-paint getters reuse one
 * SKPaint instance and the stroke getter reuses another. Each paint is refreshed from the current
 * settings on every call.
 */
using SkiaSharp;

namespace AiChat
{
    internal class PlotArea
    {
        #region Properties
        public SKRect Bounds() { return bounds; }
        public void Bounds(SKRect value) { bounds = value; }
        public SKPoint Origin() { return origin; }
        public void Origin(SKPoint value) { origin = value; }
        public SKPoint Scale() { return scale; }
        public void Scale(SKPoint value) { scale = value; }
        public SKColor TextColor() { return textColor; }
        public void TextColor(SKColor value) { textColor = value; }
        public SKTypeface PrimaryTypeface() { return primaryTypeface; }
        public void PrimaryTypeface(SKTypeface value) { primaryTypeface = value; }
        public int PrimaryFontSize() { return primaryFontSize; }
        public void PrimaryFontSize(int value) { primaryFontSize = value; }
        public SKTypeface SecondaryTypeface() { return secondaryTypeface; }
        public void SecondaryTypeface(SKTypeface value) { secondaryTypeface = value; }
        public int SecondaryFontSize() { return secondaryFontSize; }
        public void SecondaryFontSize(int value) { secondaryFontSize = value; }
        public SKColor StrokeColor() { return strokeColor; }
        public void StrokeColor(SKColor value) { strokeColor = value; }
        public int StrokeWidth() { return strokeWidth; }
        public void StrokeWidth(int value) { strokeWidth = value; }
        public bool IsEnabled() { return isEnabled; }
        public void IsEnabled(bool value) { isEnabled = value; }
        public bool IsInteractive() { return isInteractive; }
        public void IsInteractive(bool value) { isInteractive = value; }
        #endregion

        #region Member variables
        private SKRect bounds;
        private SKPoint origin;
        private SKPoint scale;
        private SKColor textColor = SKColors.White;
        /// <summary>
        /// Both typefaces start from the same family name; each setter changes only the paint
        /// returned by its matching getter.
        /// </summary>
        private SKTypeface primaryTypeface = SKTypeface.FromFamilyName(App.StringTable.GetString295(), SKFontStyle.Normal);
        private int primaryFontSize = 12;
        private SKTypeface secondaryTypeface = SKTypeface.FromFamilyName(App.StringTable.GetString295(), SKFontStyle.Normal);
        private int secondaryFontSize = 12;
        private SKColor strokeColor = SKColors.Black;
        private int strokeWidth = 2;
        private bool isEnabled;
        private bool isInteractive = true;
        private SKPaint textPaint;
        private SKPaint strokePaint;
        #endregion

        #region Public methods
        /// <summary>
        /// The paints are created once here and reconfigured by the getters, so callers always
        /// receive these same two instances.
        /// </summary>
        public PlotArea(SKRect bounds, SKPoint origin, SKPoint scale)
        {
            this.bounds = bounds;
            this.origin = origin;
            this.scale = scale;
            textPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            };
            strokePaint = new SKPaint();
        }

        public bool ContainsPoint(SKPoint point)
        {
            return bounds.Contains(point);
        }

        /// <summary>
        /// Multiplies the point by scale before testing the bounds. With scale (2,1), the point
        /// (30,40) maps to (60,40), which lies inside a (0,0,100,100) plot, while (60,40) maps to
        /// (120,40), outside it.
        /// </summary>
        public bool ContainsScaledPoint(SKPoint point)
        {
            SKPoint scaled = new SKPoint(point.X * scale.X, point.Y * scale.Y);
            return bounds.Contains(scaled);
        }

        public SKPaint GetPrimaryTextPaint()
        {
            textPaint.Typeface = PrimaryTypeface();
            textPaint.TextSize = PrimaryFontSize();
            textPaint.Color = textColor;
            return textPaint;
        }

        /// <summary>
        /// Returns the same object as GetPrimaryTextPaint, now set to the secondary font. A paint
        /// held from the primary getter changes too, so fetch it again before drawing with it.
        /// </summary>
        public SKPaint GetSecondaryTextPaint()
        {
            textPaint.Typeface = SecondaryTypeface();
            textPaint.TextSize = SecondaryFontSize();
            textPaint.Color = textColor;
            return textPaint;
        }

        /// <summary>
        /// Converts the integer StrokeWidth to the paint's float width on every call.
        /// </summary>
        public SKPaint GetStrokePaint()
        {
            strokePaint.Style = SKPaintStyle.Stroke;
            strokePaint.Color = StrokeColor();
            strokePaint.StrokeWidth = StrokeWidth();
            return strokePaint;
        }
        #endregion
    }
}
