/*
 * A rounded button that cycles through a list of strings. A click advances the selection and wraps
 * to the start, and the selected string is drawn centred over the fill and border.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>
    /// Rounded selector showing one of its items. Each click selects the next item, before the
    /// MouseClick handlers run, so a handler can still put the selection back.
    /// </summary>
    public class MenuButton : Control
    {
        private readonly List<string> items = new List<string>();
        private int selectedIndex;
        private Color fillColor = Color.White;
        private Color borderColor = Color.Gray;
        private int cornerRadius;

        public MenuButton()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public void SetFillColor(Color value) { fillColor = value; Invalidate(); }
        public void SetBorderColor(Color value) { borderColor = value; Invalidate(); }
        public void SetCornerRadius(int value) { cornerRadius = value; Invalidate(); }
        public IList<string> Items() { return items; }
        public int SelectedIndex() { return selectedIndex; }
        /// <summary>
        /// Items() exposes the list for editing, so the index can end up past its end; this check
        /// returns an empty string in that case instead of throwing.
        /// </summary>
        public string SelectedText() { return selectedIndex < items.Count ? items[selectedIndex] : ""; }

        public void SelectItem(int index)
        {
            // An out-of-range index leaves the selection unchanged, including the -1 that IndexOf
            // returns for unknown text, but the control still repaints.
            if (index >= 0 && index < items.Count) selectedIndex = index;
            Invalidate();
        }

        public void SelectItem(string text)
        {
            SelectItem(items.IndexOf(text));
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Example: with three items and index 2, a click selects (2 + 1) % 3 = 0. With no
            // items the selection is left as it is.
            if (items.Count > 0) SelectItem((selectedIndex + 1) % items.Count);
            base.OnMouseClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Width - 1 and Height - 1 keep the one-pixel border inside the client area.
            using (GraphicsPath path = ImageExtensions.CreateRoundedRectanglePath(0, 0, Width - 1, Height - 1, cornerRadius, cornerRadius))
            {
                using (SolidBrush brush = new SolidBrush(fillColor)) e.Graphics.FillPath(brush, path);
                using (Pen pen = new Pen(borderColor)) e.Graphics.DrawPath(pen, path);
            }
            TextRenderer.DrawText(e.Graphics, SelectedText(), Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
