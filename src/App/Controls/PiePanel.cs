/*
 * Paints a filled pie wedge of FillColor inside PieBounds, with the control's Text centered over
 * the whole client area. Setting FillColor, StartAngle, SweepAngle or PieBounds invalidates the
 * control. Each paint resolves the bounds first, then draws the wedge, then draws the text on top.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Controls
{
    public class PiePanel : Panel
    {
        private Color fillColor = Color.Gray;
        private float sweepAngle = 45;
        private float startAngle;
        private Rectangle pieBounds;
        private bool pieBoundsDefaulted;
        private ContentAlignment textAlign = ContentAlignment.MiddleCenter;
        /// <summary>
        /// Color.Transparent is ignored, and the previous color is kept.
        /// </summary>
        public Color FillColor { get => fillColor; set {if(value != Color.Transparent) { fillColor = value; Invalidate(); }  } }
        public float StartAngle { get => startAngle; set { startAngle = value; Invalidate(); } }
        public float SweepAngle { get => sweepAngle; set { sweepAngle = value; Invalidate(); } }
        /// <summary>
        /// Setting a value clears the defaulted flag, so EnsureBounds keeps it across resizes.
        /// </summary>
        public Rectangle PieBounds { get => pieBounds; set { pieBounds = value; pieBoundsDefaulted = false; Invalidate(); } }
        public ContentAlignment TextAlign { get => textAlign; set => textAlign = value; }

        /// <summary>
        /// A null color keeps the default gray.
        /// </summary>
        public PiePanel(Color? leftCornerColor = null)
        {
            // Uses double-buffered user painting that repaints on resize, so the wedge is redrawn
            // without flicker when the panel changes size.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Color color = leftCornerColor ?? fillColor;
            FillColor = color;
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            EnsureBounds();
            DrawPie(e.Graphics);
            DrawLabel(e.Graphics);
        }
        private void EnsureBounds()
        {
            // Bounds default to the client rectangle and follow it on every paint until set
            // explicitly. Only a zero width triggers this default.
            if (pieBounds.Width == 0 || pieBoundsDefaulted)
            {
                pieBounds = ClientRectangle;
                pieBoundsDefaulted = true;
            }
        }
        private void DrawPie(Graphics gr)
        {
            SolidBrush bs = new SolidBrush(fillColor);
            Rectangle rc = pieBounds;
            gr.FillPie(bs, rc, startAngle, sweepAngle);
            bs.Dispose();
        }
        private void DrawLabel(Graphics gr)
        {
            // Text is laid out in the full client rectangle, not in PieBounds, and wraps at word
            // breaks.
            if (Text.Length == 0) return;
            Rectangle rc = ClientRectangle;
            TextRenderer.DrawText(gr, Text, Font, rc, ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
