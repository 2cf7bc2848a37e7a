using System;
using System.Drawing;
using System.Windows.Forms;

namespace Chat
{
    /// <summary>
    /// Answer option drawn as a letter box: index 0 shows A, 1 shows B, and so on. The letter
    /// takes the checked or unchecked colour; a tick or a cross can be drawn beside it.
    /// </summary>
    internal class LetteredCheckBox : Control
    {
        private int index;
        private bool isChecked;
        private bool showTick;
        private bool showCross;
        private Color checkedForeColor = Color.Blue;
        private Color uncheckedForeColor = Color.Gray;
        private Color normalBackColor = Color.White;
        private Color hoverBackColor = Color.WhiteSmoke;
        private bool hovered;

        public LetteredCheckBox()
        {
            // All painting happens in OnPaint with no separate background erase; the Clear below
            // covers the whole control.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public void SetIndex(int value) { index = value; Invalidate(); }
        public void SetIsChecked(bool value) { isChecked = value; Invalidate(); }
        public bool GetIsChecked() { return isChecked; }
        public void SetShowTick(bool value) { showTick = value; Invalidate(); }
        public void SetShowCross(bool value) { showCross = value; Invalidate(); }
        public void SetCheckedForeColor(Color value) { checkedForeColor = value; Invalidate(); }
        public void SetUncheckedForeColor(Color value) { uncheckedForeColor = value; Invalidate(); }
        public void SetNormalBackColor(Color value) { normalBackColor = value; Invalidate(); }
        public void SetHoverBackColor(Color value) { hoverBackColor = value; Invalidate(); }

        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); hovered = true; Invalidate(); }

        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); hovered = false; Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Hovering only changes the background colour; the letter and box keep their checked
            // or unchecked colour.
            g.Clear(hovered ? hoverBackColor : normalBackColor);
            Color fore = isChecked ? checkedForeColor : uncheckedForeColor;
            // The box fits the height less 4 and half the width less 4, leaving room for the mark;
            // Height 30 and Width 80 give 26.
            int box = Math.Min(Height - 4, Width / 2 - 4);
            Rectangle boxRect = new Rectangle(2, (Height - box) / 2, box, box);
            // A checked box is drawn with a 2-pixel border, an unchecked one with 1 pixel.
            using (Pen pen = new Pen(fore, isChecked ? 2 : 1)) g.DrawRectangle(pen, boxRect);
            // Counts on from A: 0 gives A and 25 gives Z; higher or negative indexes give the
            // characters that follow or precede it.
            string letter = ((char)('A' + index)).ToString();
            TextRenderer.DrawText(g, letter, Font, boxRect, fore, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            // The mark is a square half the box's size, 6 pixels to its right, starting a quarter
            // of the way down; a box of 26 gives 13x13 at top + 6.
            Rectangle mark = new Rectangle(boxRect.Right + 6, boxRect.Top + box / 4, box / 2, box / 2);
            // Tick and cross are independent; when both are set they are drawn over each other in
            // the same square.
            if (showTick)
                using (Pen pen = new Pen(Color.Green, 2))
                    g.DrawLines(pen, new[] { new Point(mark.Left, mark.Top + mark.Height / 2), new Point(mark.Left + mark.Width / 3, mark.Bottom), new Point(mark.Right, mark.Top) });
            if (showCross)
                using (Pen pen = new Pen(Color.Red, 2))
                {
                    g.DrawLine(pen, mark.Left, mark.Top, mark.Right, mark.Bottom);
                    g.DrawLine(pen, mark.Left, mark.Bottom, mark.Right, mark.Top);
                }
        }
    }
}
