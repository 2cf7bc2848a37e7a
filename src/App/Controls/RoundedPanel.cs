/*
 * A panel that paints its own rounded background and optional border in OnPaintBackground, with
 * the corner radius clamped to half the smaller side. While AutoTransparentChildren is set, each
 * child added to the panel is given the current fill colour as its BackColor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>
    /// Panel painted as a rounded rectangle in FillColor, with an optional border. Child controls
    /// take the fill colour as their background while AutoTransparentChildren is set.
    /// </summary>
    public class RoundedPanel : Panel
    {
        private int cornerRadius = 10;
        private Color fillColor = Color.White;
        private int borderWidth = 1;
        private Color borderColor = Color.Silver;
        private bool autoTransparentChildren = true;

        public int CornerRadius { get => cornerRadius; set { cornerRadius = value; Invalidate(); } }
        public Color FillColor { get => fillColor; set { fillColor = value; Invalidate(); } }
        public int BorderWidth { get => borderWidth; set { borderWidth = value; Invalidate(); } }
        public Color BorderColor { get => borderColor; set { borderColor = value; Invalidate(); } }
        public bool AutoTransparentChildren { get => autoTransparentChildren; set => autoTransparentChildren = value; }

        public RoundedPanel()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // The colour is copied only at the moment of adding, so a later FillColor change does
            // not reach children already in the panel.
            if (autoTransparentChildren) e.Control.BackColor = fillColor;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The base call fills the whole rectangle in BackColor first, and that colour is what
            // shows in the corners outside the rounded path.
            base.OnPaintBackground(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // A pen is centred on its path, so the path is inset by half the border width to keep
            // the whole stroke inside the control; a border of 4 gives an inset of 2.
            float inset = borderWidth / 2f;
            // The radius is capped so opposite corners cannot overlap; a 30-pixel-high panel with
            // radius 20 uses 15.
            float radius = Math.Min(cornerRadius, Math.Min(Width, Height) / 2f);
            using (GraphicsPath path = ImageExtensions.CreateRoundedRectanglePath(inset, inset, Width - 2 * inset - 1, Height - 2 * inset - 1, radius, radius))
            {
                using (SolidBrush brush = new SolidBrush(fillColor))
                {
                    e.Graphics.FillPath(brush, path);
                }
                // A border width of zero skips the border, and the fill then uses a zero inset.
                if (borderWidth > 0)
                {
                    using (Pen pen = new Pen(borderColor, borderWidth))
                    {
                        e.Graphics.DrawPath(pen, path);
                    }
                }
            }
        }
    }
}
