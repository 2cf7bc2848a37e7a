/*
 * Draws a horizontal line through the vertical middle of the control, with the text centred on it
 * and a gap around the text. OnPaint first paints the parent background so the control looks
 * transparent. DrawLines then draws either one full-width line when Text is empty, or two segments
 * on either side of the measured text.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NiceViews
{
    /// <summary>
    /// Label with lines before and after the Text
    /// </summary>
    public class LineLabel : Control
    {
        [Category("Appearance")]
        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; }
        }

        [Category("Appearance")]
        public int LinePad
        {
            get { return linePadding; }
            set { linePadding = value; }
        }

        [Category("Appearance")]
        public int LineThickness
        {
            get { return lineThickness; }
            set { lineThickness = value; }
        }

        /// <summary>
        /// Draws the label on the panel
        /// </summary>
        /// <param name="pevent"></param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;

            ButtonRenderer.DrawParentBackground(g, ClientRectangle, this);

            // Anti-alias
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            DrawLines(g);
        }

        private void DrawLines(Graphics g)
        {
            // Thickness is capped at the control height, and mid is (Height - thickness) / 2.
            // Example: Height 20 and thickness 4 put the line at y = 8.
            int lbhg = lineThickness < Height ? lineThickness : Height;
            int mid = (Height - lbhg) / 2;

            Pen p = new Pen(new SolidBrush(lineColor), lbhg);

            if (Text.Length == 0)
            {
                g.DrawLine(p, 0, mid, Width, mid);
                return;
            }

            Size textSize = TextRenderer.MeasureText(Text, Font);
            int wd = textSize.Width;

            // The gap is measured from the control centre. Example: Width 200, text 60 wide and
            // padding 4 give gapY = 66 and gapX = 134, so the segments run 0–66 and 134–200.
            int gapX = (Width / 2) + (wd / 2) + linePadding;
            int gapY = (Width / 2) - (wd / 2) - linePadding;

            g.DrawLine(p, 0, mid, gapY, mid);
            g.DrawLine(p, gapX, mid, Width, mid);

            TextRenderer.DrawText(g, Text, Font, ClientRectangle, ForeColor,
                                     TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// The defaults are a light grey line, 4 px of padding on each side of the text and a
        /// thickness of 1.
        /// </summary>
        private Color lineColor = ColorTranslator.FromHtml("#d3d3d3");
        private int linePadding = 4;
        private int lineThickness = 1;
    }
}
