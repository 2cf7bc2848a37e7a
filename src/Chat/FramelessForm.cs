using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Chat
{
    /// <summary>
    /// Borderless window with a self-drawn header. Header controls are placed in a left, centre or
    /// right slot; the header drags the window, and the gutter is the border drawn around it.
    /// </summary>
    internal class FramelessForm : Form
    {
        private const int HeaderHeight = 36;
        private const int SlotSpacing = 4;
        private readonly Panel header;
        private readonly List<Control> leftControls = new List<Control>();
        private readonly List<Control> centerControls = new List<Control>();
        private readonly List<Control> rightControls = new List<Control>();
        private int gutter;
        private Color borderColor = Color.Gray;
        private Point dragStart;

        public FramelessForm()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.header = new Panel { Height = HeaderHeight };
            this.header.MouseDown += Header_MouseDown;
            this.header.MouseMove += Header_MouseMove;
            this.Controls.Add(this.header);
        }

        public void Gutter(int value)
        {
            this.gutter = value;
            // The gutter moves and narrows the header, so the header is laid out again.
            LayoutHeader();
            Invalidate();
        }

        public void BorderColor(Color value)
        {
            this.borderColor = value;
            Invalidate();
        }

        public void AddControl(Control control, HorizontalAlignment alignment)
        {
            if (alignment == HorizontalAlignment.Left) leftControls.Add(control);
            else if (alignment == HorizontalAlignment.Right) rightControls.Add(control);
            else centerControls.Add(control);
            this.header.Controls.Add(control);
            LayoutHeader();
        }

        /// <summary>
        /// The area below the header and inside the gutter, in client coordinates.
        /// </summary>
        public Rectangle GetClientArea()
        {
            // Sizes are clamped at zero so a form smaller than the gutters and header gives an
            // empty area, not a negative size.
            return new Rectangle(gutter, gutter + HeaderHeight, Math.Max(0, ClientSize.Width - 2 * gutter), Math.Max(0, ClientSize.Height - 2 * gutter - HeaderHeight));
        }

        private void LayoutHeader()
        {
            this.header.SetBounds(gutter, gutter, Math.Max(0, ClientSize.Width - 2 * gutter), HeaderHeight);
            // The left slot packs controls left to right in the order they were added.
            int left = SlotSpacing;
            foreach (Control control in leftControls)
            {
                // Each control is centred vertically; one taller than the header gets a negative
                // top.
                control.Location = new Point(left, (HeaderHeight - control.Height) / 2);
                left += control.Width + SlotSpacing;
            }
            // The right slot puts the first added control rightmost; with header width 300 and
            // widths 40 then 30, they land at x 256 and 222.
            int right = this.header.Width - SlotSpacing;
            foreach (Control control in rightControls)
            {
                right -= control.Width;
                control.Location = new Point(right, (HeaderHeight - control.Height) / 2);
                right -= SlotSpacing;
            }
            int centerWidth = 0;
            // The total includes a trailing gap, so the centre group sits SlotSpacing / 2 left of
            // true centre.
            foreach (Control control in centerControls) centerWidth += control.Width + SlotSpacing;
            int center = (this.header.Width - centerWidth) / 2;
            foreach (Control control in centerControls)
            {
                control.Location = new Point(center, (HeaderHeight - control.Height) / 2);
                center += control.Width + SlotSpacing;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutHeader();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A gutter of zero or less draws no border.
            if (gutter <= 0) return;
            using (Pen pen = new Pen(borderColor, gutter))
            {
                // The pen is centred on the rectangle; insetting by half its width keeps the
                // stroke inside; a gutter of 6 gives inset 3.
                float inset = gutter / 2f;
                e.Graphics.DrawRectangle(pen, inset, inset, ClientSize.Width - gutter, ClientSize.Height - gutter);
            }
        }

        private void Header_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) dragStart = e.Location;
        }

        private void Header_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            // The header moves with the form, so the header-relative press point stays valid, and
            // the grabbed point stays under the cursor.
            this.Location = new Point(this.Left + e.X - dragStart.X, this.Top + e.Y - dragStart.Y);
        }
    }
}
