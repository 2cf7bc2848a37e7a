/*
 * Draws a panel shaped as a circle whose bottom-right quarter is squared off, with a recoloured
 * icon in the upper half, the text in the lower half and an outline. Mouse enter and leave flip
 * isHovered and invalidate the control, so each repaint swaps which of NormalColor and HoverColor
 * fills the shape and which draws the icon, text and border. All geometry derives from
 * GetSquareBounds, so the shape, icon and text areas rescale together when the client size
 * changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Controls;

namespace Admissions
{
    class HoverIconPanel : Panel
    {
        private Color normalColor = Color.White;
        private Color hoverColor = ColorTranslator.FromHtml(App.StringTable.vun());
        private int iconMargin = 10;
        private int splitGap = 2;

        private Image iconImage;
        public int BorderWidth = 4;

        private bool isHovered;
        public HoverIconPanel()
        {
            // With user painting and ResizeRedraw, OnPaint draws the whole control and runs again
            // on every resize, and double buffering keeps those repaints from flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }
        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
            isHovered = true;
            Invalidate();
        }
        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            isHovered = false;
            Invalidate();
        }
        private Color GetBackgroundColor()
        {
            if (!isHovered) return HoverColor;
            return NormalColor;
        }
        private Color GetForegroundColor()
        {
            if (!isHovered) return NormalColor;
            return HoverColor;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            DrawControl(g);
        }
        private void DrawControl(Graphics g)
        {
            SolidBrush brush = new SolidBrush(GetBackgroundColor());
            GraphicsPath path = CreateShapePath();


            //draw the main shape
            g.FillPath(brush, path);

            Color foreground = GetForegroundColor();

            Rectangle textBounds = GetLowerBounds();
            if (IconImage != null)
            {
                // The icon goes through ApplyColorOverlay with the current foreground colour on
                // every paint, so a single image serves both hover states.
                g.DrawImage(ImageExtensions.ApplyColorOverlay(IconImage, foreground), GetIconBounds());
            }

            if (!string.IsNullOrEmpty(this.Text))
            {
                // The text is centred horizontally and starts at the top of the lower half, just
                // below the split gap.
                TextRenderer.DrawText(g, this.Text, this.Font, textBounds, foreground, Color.Transparent, TextFormatFlags.HorizontalCenter);
            }

            //now outline the border of the shape with color

            Pen pen = new Pen(foreground, BorderWidth);
            // A centred pen puts half of BorderWidth outside the path, and GetSquareBounds insets
            // by twice BorderWidth to leave room for it.
            pen.Alignment = PenAlignment.Center;
            g.DrawPath(pen, path);
            pen.Dispose();

            //finally clean up
            brush.Dispose();
        }
        private GraphicsPath CreateShapePath()
        {

            Rectangle bounds = GetSquareBounds();
            Point corner = new Point(bounds.Right, bounds.Bottom);
            Point bottomCenter = new Point(bounds.X + bounds.Width / 2, bounds.Bottom);
            Point rightMiddle = new Point(bounds.Right, bounds.Y + bounds.Height / 2);

            GraphicsPath path = new GraphicsPath();
            path.AddLine(bottomCenter, corner);
            path.AddLine(corner, rightMiddle);
            // GDI+ measures angles clockwise, so a -270 sweep from 0 runs from the right middle
            // over the top and the left to the bottom centre. CloseFigure then joins the arc back
            // to where the first line began.
            path.AddArc(bounds, 0, -270);

            path.CloseFigure();
            return path;
        }
        private Rectangle GetIconBounds()
        {
            Rectangle upper = GetUpperBounds();
            // For example, a 72-pixel square gives an upper half of 36, so with IconMargin 10 the
            // icon is 26 square. It is centred horizontally and moved 10 down, which puts its
            // bottom flush with the half's bottom edge.
            int iconSize = upper.Height - IconMargin;
            return new Rectangle(upper.X + (upper.Width - iconSize) / 2, upper.Y + IconMargin, iconSize, iconSize);
        }
        private Rectangle GetUpperBounds()
        {
            Rectangle bounds = GetSquareBounds();
            return new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height / 2);
        }
        private Rectangle GetLowerBounds()
        {
            Rectangle bounds = GetSquareBounds();
            // With a 72-pixel square at top 4 and SplitGap 2, the text area starts at y 42 and is
            // 34 high.
            return new Rectangle(bounds.X, bounds.Y + bounds.Height / 2 + SplitGap, bounds.Width, bounds.Height / 2 - SplitGap);
        }
        private Rectangle GetSquareBounds()
        {

            // For example, a 100 x 80 client with BorderWidth 4 gives size 72, left 14 and top 4.
            // A client narrower or shorter than twice BorderWidth gives a negative size.
            int size = Math.Min(this.ClientSize.Width, this.ClientSize.Height) - BorderWidth * 2;
            int left = (this.ClientSize.Width - size) / 2;
            int top = (this.ClientSize.Height - size) / 2;
            return new Rectangle(left, top, size, size);
        }
        public Image IconImage { get { return iconImage; } set { iconImage = value; } }
        public Color NormalColor { get { return normalColor; } set { normalColor = value; } }
        public Color HoverColor { get { return hoverColor; } set { hoverColor = value; } }
        public int IconMargin { get { return iconMargin; } set { iconMargin = value; } }
        public int SplitGap { get { return splitGap; } set { splitGap = value; } }
    }
}
