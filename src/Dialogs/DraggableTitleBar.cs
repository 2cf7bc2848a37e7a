/*
 * Draws a rounded modal frame that can move its form and ask to be closed. OnPaint fills the
 * rounded path in the title bar colour, adds an optional border, then lays out the title and close
 * glyph in the top strip. GetCloseBounds gives the glyph square that painting, the press hit test
 * and the cursor change all share. A left press on the glyph raises CloseRequested, and a press
 * elsewhere in the strip starts a drag that OnMouseMove turns into form moves until OnMouseUp.
 * Every setter except SetIsDraggable invalidates.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using App.Controls;

namespace Dialogs
{
    /// <summary>
    /// Panel that paints a modal's rounded frame: the title bar colour over the whole area, a
    /// border, the title (Text) in the top strip and a close glyph at its right. Dragging the top
    /// strip moves the owning form; clicking the glyph raises the close request.
    /// </summary>
    internal class DraggableTitleBar : Panel
    {
        private Color titleBarColor = Color.SteelBlue;
        private int titleBarHeight = 50;
        private int cornerRadius = 20;
        private int closeButtonMargin = 20;
        /// <summary>
        /// Zero, the default, draws no border; a border also needs a colour other than Color.Empty.
        /// </summary>
        private int borderThickness;
        private Color borderColor = Color.Empty;
        private bool hideCloseButton;
        private bool isDraggable = true;
        private event EventHandler CloseRequested;
        private bool dragging;
        private Point dragStart;

        public DraggableTitleBar()
        {
            // ResizeRedraw repaints on every resize, as the glyph position and text width depend
            // on Width.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        public void SetTitleBarColor(Color value)
        {
            titleBarColor = value;
            Invalidate();
        }

        public void SetTitleBarHeight(int value)
        {
            titleBarHeight = value;
            Invalidate();
        }

        public void SetCornerRadius(int value)
        {
            cornerRadius = value;
            Invalidate();
        }

        public void SetCloseButtonMargin(int value)
        {
            closeButtonMargin = value;
            Invalidate();
        }

        public int GetBorderThickness()
        {
            return borderThickness;
        }

        public void SetBorderThickness(int value)
        {
            borderThickness = value;
            Invalidate();
        }

        public Color GetBorderColor()
        {
            return borderColor;
        }

        public void SetBorderColor(Color value)
        {
            borderColor = value;
            Invalidate();
        }

        public void SetHideCloseButton(bool value)
        {
            hideCloseButton = value;
            Invalidate();
        }

        public void SetIsDraggable(bool value)
        {
            // No repaint is needed; the value is read only at the next left press, so a drag
            // already under way goes on.
            isDraggable = value;
        }

        public void AddCloseRequested(EventHandler handler)
        {
            CloseRequested += handler;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        /// <summary>
        /// The close glyph is a square as high as half the title bar, kept closeButtonMargin from
        /// the right edge and centred in the title bar.
        /// </summary>
        private Rectangle GetCloseBounds()
        {
            // Example: title bar 50, margin 20 and width 400 give size 25 and the square (355, 12,
            // 25, 25).
            int size = titleBarHeight / 2;
            return new Rectangle(Width - closeButtonMargin - size, (titleBarHeight - size) / 2, size, size);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
            using (GraphicsPath path = ImageExtensions.CreateRoundedRectPath(bounds, cornerRadius))
            {
                using (SolidBrush brush = new SolidBrush(titleBarColor))
                {
                    graphics.FillPath(brush, path);
                }
                if (borderThickness > 0 && borderColor != Color.Empty)
                {
                    using (Pen pen = new Pen(borderColor, borderThickness))
                    {
                        graphics.DrawPath(pen, path);
                    }
                }
            }
            Rectangle closeBounds = GetCloseBounds();
            // With the glyph shown the text stops at its left edge, else at the margin from the
            // right; with the numbers above, the text runs from x = 20 to 355.
            int textRight = hideCloseButton ? Width - closeButtonMargin : closeBounds.Left;
            // Math.Max keeps the width at zero when the panel is narrower than its margins.
            Rectangle textBounds = new Rectangle(closeButtonMargin, 0, Math.Max(0, textRight - closeButtonMargin), titleBarHeight);
            TextRenderer.DrawText(graphics, Text, Font, textBounds, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (!hideCloseButton)
            {
                using (Pen pen = new Pen(ForeColor, 2))
                {
                    graphics.DrawLine(pen, closeBounds.Left, closeBounds.Top, closeBounds.Right, closeBounds.Bottom);
                    graphics.DrawLine(pen, closeBounds.Left, closeBounds.Bottom, closeBounds.Right, closeBounds.Top);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            // The glyph test comes first, so a press on the glyph, which lies inside the title
            // strip, closes without starting a drag.
            if (!hideCloseButton && GetCloseBounds().Contains(e.Location))
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }
            // Only the title strip starts a drag.
            if (isDraggable && e.Y < titleBarHeight)
            {
                dragging = true;
                dragStart = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Form form = FindForm();
            if (dragging && form != null)
            {
                // e is relative to the panel, which moves with the form, so each move shifts the
                // form by the pointer's offset from dragStart. A press at (100, 20) then a move to
                // (110, 25) moves the form 10 right and 5 down.
                form.Location = new Point(form.Left + e.X - dragStart.X, form.Top + e.Y - dragStart.Y);
            }
            // Runs on every move, dragging or not, so the hand cursor shows only over a visible
            // glyph.
            Cursor = !hideCloseButton && GetCloseBounds().Contains(e.Location) ? Cursors.Hand : Cursors.Default;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release of any button ends the drag.
            dragging = false;
        }
    }
}
