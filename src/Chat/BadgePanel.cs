using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Chat
{
    /// <summary>
    /// Numbered grid cell. It shows its count (or its Text when the count is hidden) on the normal
    /// or highlight colour, a border when selected, an optional score band along the bottom, and
    /// one dot per review step in the top-right corner.
    /// </summary>
    public class BadgePanel : Control
    {
        /// <summary>
        /// The score band's height in pixels; the text area shrinks by it while the band is shown.
        /// </summary>
        private const int BandHeight = 6;
        private int count;
        private bool showCount = true;
        private int cornerRadius;
        private Color normalColor = Color.WhiteSmoke;
        private Color highlightColor = Color.LightGreen;
        private Color selectedBorderColor = Color.Blue;
        private Color fillBandColor = Color.SeaGreen;
        private Color emptyBandColor = Color.LightGray;
        private int borderStep;
        private bool isSelected;
        private bool isHighlighted;
        private bool showFillBand;
        private float fillLevel;

        public BadgePanel()
        {
            // With UserPaint and AllPaintingInWmPaint, no background is erased for this control;
            // OnPaint clears the whole area itself.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public void SetCount(int value) { count = value; Invalidate(); }
        public int GetCount() { return count; }
        public void SetShowCount(bool value) { showCount = value; Invalidate(); }
        public void SetCornerRadius(int value) { cornerRadius = value; Invalidate(); }
        public void SetNormalColor(Color value) { normalColor = value; Invalidate(); }
        public void SetHighlightColor(Color value) { highlightColor = value; Invalidate(); }
        public void SetSelectedBorderColor(Color value) { selectedBorderColor = value; Invalidate(); }
        public void SetBorderStep(int value) { borderStep = value; Invalidate(); }
        public void SetIsSelected(bool value) { isSelected = value; Invalidate(); }
        public void SetIsHighlighted(bool value) { isHighlighted = value; Invalidate(); }
        public bool GetIsHighlighted() { return isHighlighted; }
        public void SetShowFillBand(bool value) { showFillBand = value; Invalidate(); }
        public void SetFillLevel(float value) { fillLevel = value; Invalidate(); }
        public void SetFillBandColor(Color value) { fillBandColor = value; Invalidate(); }
        public void SetEmptyBandColor(Color value) { emptyBandColor = value; Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Corners outside the rounded path take the parent's colour, or this control's
            // BackColor when it has no parent.
            g.Clear(Parent != null ? Parent.BackColor : BackColor);
            Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            using (GraphicsPath path = App.Controls.ImageExtensions.CreateRoundedRectPath(bounds, cornerRadius))
            {
                using (Brush back = new SolidBrush(isHighlighted ? highlightColor : normalColor))
                    g.FillPath(back, path);
                if (showFillBand)
                {
                    // The clip is saved and restored so that clipping the band to the rounded path
                    // does not cut the border, dots or text drawn later.
                    Region clip = g.Clip;
                    g.SetClip(path, CombineMode.Intersect);
                    Rectangle band = new Rectangle(0, Height - BandHeight, Width, BandHeight);
                    using (Brush empty = new SolidBrush(emptyBandColor)) g.FillRectangle(empty, band);
                    // fillLevel is clamped to 0..1 and then truncated; Width 50 at level 0.33
                    // fills 16 pixels.
                    int filled = (int)(Width * Math.Max(0f, Math.Min(1f, fillLevel)));
                    using (Brush fill = new SolidBrush(fillBandColor)) g.FillRectangle(fill, new Rectangle(0, band.Top, filled, BandHeight));
                    g.Clip = clip;
                }
                if (isSelected)
                    using (Pen pen = new Pen(selectedBorderColor, 2)) g.DrawPath(pen, path);
            }
            // Dots run right to left from Width - 8, 6 pixels apart; 3 steps put them at Width -
            // 8, Width - 14 and Width - 20. Zero or a negative value draws none.
            for (int i = 0; i < borderStep; i++)
                using (Brush dot = new SolidBrush(selectedBorderColor)) g.FillEllipse(dot, Width - 8 - i * 6, 3, 4, 4);
            // With the count hidden, Text is shown, which is why OnTextChanged repaints.
            string text = showCount ? count.ToString() : Text;
            // The band's height is taken off the text area so the label stays centred above the
            // band.
            TextRenderer.DrawText(g, text, Font, new Rectangle(0, 0, Width, Height - (showFillBand ? BandHeight : 0)), Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }
    }
}
