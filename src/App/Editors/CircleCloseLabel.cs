/*
 * Extends RoundedLabel by drawing a circled cross at its right end. Activated is raised only when
 * a click lands inside that circle's bounds; clicks elsewhere reach only the base handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dialogs;

namespace App.Editors
{
    /// <summary>
    /// A rounded label chip with a close mark in a circle at its right end; clicking the mark raises
    /// Activated.
    /// </summary>
    internal class CircleCloseLabel : RoundedLabel
    {
        public event EventHandler Activated;

        private Rectangle CloseBounds()
        {
            int size = Height / 2;
            // The mark is half the height, centred vertically, with half its size again as a right
            // margin; a height of 24 gives a 12-pixel box at x = Width - 18, y = 6.
            return new Rectangle(Width - size - size / 2, (Height - size) / 2, size, size);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle bounds = CloseBounds();
            using (Pen pen = new Pen(ForeColor, 1.5f))
            {
                e.Graphics.DrawEllipse(pen, bounds);
                // The cross is inset a quarter of the box on each side so its ends sit inside the
                // circle.
                int inset = bounds.Width / 4;
                e.Graphics.DrawLine(pen, bounds.Left + inset, bounds.Top + inset, bounds.Right - inset, bounds.Bottom - inset);
                e.Graphics.DrawLine(pen, bounds.Right - inset, bounds.Top + inset, bounds.Left + inset, bounds.Bottom - inset);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (CloseBounds().Contains(e.Location))
            {
                Activated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
