/*
 * Draws a flat button entirely by itself. The mouse overrides keep hovered and pressed flags and
 * invalidate. OnPaint clears to the parent's colour, fills the rounded path with the brush
 * CreateFillBrush picks from those flags and colours, then draws the optional image at the left
 * and the centred text in the remaining width. Every colour and radius setter invalidates, so a
 * change shows on the next paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using App.Controls;

namespace Dialogs
{
    /// <summary>
    /// Button painted in OnPaint as a rounded path. The fill is a vertical gradient from
    /// GradientStart to GradientEnd when both are set, else the fill colour; HoverBackColor and
    /// PressedBackColor replace it while hovered or pressed, when they are set.
    /// </summary>
    internal class ActionButton : Button
    {
        /// <summary>
        /// Used both for the rounded path and for the image inset of cornerRadius / 2 + 4; with the
        /// default 10 the image starts at x = 9.
        /// </summary>
        private int cornerRadius = 10;
        private Color fillColor = Color.DodgerBlue;
        /// <summary>
        /// Color.Empty means unset here: the gradient is used only when both ends are set, and the
        /// hover and pressed colours only when they are set.
        /// </summary>
        private Color gradientStart = Color.Empty;
        private Color gradientEnd = Color.Empty;
        private Color hoverBackColor = Color.Empty;
        private Color pressedBackColor = Color.Empty;
        /// <summary>
        /// Kept by the mouse overrides; when both are true, the pressed colour wins in
        /// CreateFillBrush.
        /// </summary>
        private bool hovered;
        private bool pressed;

        public Color GradientStart
        {
            get { return gradientStart; }
            set { gradientStart = value; Invalidate(); }
        }

        public Color GradientEnd
        {
            get { return gradientEnd; }
            set { gradientEnd = value; Invalidate(); }
        }

        public Color HoverBackColor
        {
            get { return hoverBackColor; }
            set { hoverBackColor = value; Invalidate(); }
        }

        public Color PressedBackColor
        {
            get { return pressedBackColor; }
            set { pressedBackColor = value; Invalidate(); }
        }

        public ActionButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            // UserPaint hands all drawing to OnPaint, and double buffering avoids flicker from the
            // repeated Invalidate calls. SupportsTransparentBackColor must be set before BackColor
            // can be Color.Transparent on the next line.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        public void SetFillColor(Color color)
        {
            fillColor = color;
            Invalidate();
        }

        public void SetCornerRadius(int radius)
        {
            cornerRadius = radius;
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hovered = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hovered = false;
            // Clearing pressed here means a press dragged out of the button does not leave the
            // pressed colour showing.
            pressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The corners outside the rounded path keep this colour, so they blend with the
            // parent's background.
            graphics.Clear(Parent != null ? Parent.BackColor : SystemColors.Control);
            // One pixel less each way so the path's right and bottom edges stay inside the client
            // area.
            Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            using (GraphicsPath path = ImageExtensions.CreateRoundedRectPath(bounds, cornerRadius))
            {
                using (Brush brush = CreateFillBrush(bounds))
                {
                    graphics.FillPath(brush, path);
                }
            }
            int imageWidth = 0;
            if (Image != null)
            {
                // The image sits at the left padding, centred vertically; the text takes the rest.
                int top = (Height - Image.Height) / 2;
                graphics.DrawImage(Image, cornerRadius / 2 + 4, top, Image.Width, Image.Height);
                // Example: a 16-pixel image with radius 10 gives 16 + 5 + 4 = 25, so the text
                // rectangle starts at x = 25 and the text is centred in what is left.
                imageWidth = Image.Width + cornerRadius / 2 + 4;
            }
            Rectangle textBounds = new Rectangle(imageWidth, 0, Width - imageWidth, Height);
            TextRenderer.DrawText(graphics, Text, Font, textBounds, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        /// <summary>
        /// Returns a new brush on each call; OnPaint disposes it.
        /// </summary>
        private Brush CreateFillBrush(Rectangle bounds)
        {
            if (pressed && pressedBackColor != Color.Empty) return new SolidBrush(pressedBackColor);
            if (hovered && hoverBackColor != Color.Empty) return new SolidBrush(hoverBackColor);
            // A zero-height rectangle cannot carry a vertical gradient, so it falls back to the
            // solid fill colour.
            if (gradientStart != Color.Empty && gradientEnd != Color.Empty && bounds.Height > 0)
            {
                return new LinearGradientBrush(bounds, gradientStart, gradientEnd, LinearGradientMode.Vertical);
            }
            return new SolidBrush(fillColor);
        }
    }
}
