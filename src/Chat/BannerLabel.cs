/*
 * Paints a right-pointing arrow banner as a custom control. The top half is a TipColor polygon
 * whose right third narrows to a point, and the bottom half holds a BodyColor stem centered under
 * the arrow's body. Text is centered over the body, and a fixed StringTable string is centered
 * over the tip. OnPaint, RenderToImage and DrawSnapshot all go through DrawBanner, so the same
 * picture can go to the screen or to an off-screen bitmap that is copied onto another Graphics.
 */
using System.Drawing;
using System.Windows.Forms;
using App;
namespace Chat
{
    internal class BannerLabel : Control
    {
        /// <summary>
        /// Setting either color invalidates the control so that the next paint uses it.
        /// </summary>
        public Color BodyColor
        {
            get { return this.bodyColor; }
            set
            {
                this.bodyColor = value;
                base.Invalidate();
            }
        }

        public Color TipColor
        {
            get { return this.tipColor; }
            set
            {
                this.tipColor = value;
                base.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            base.OnPaint(args);
            this.DrawBanner(args.Graphics);
        }

        /// <summary>
        /// Shapes are painted before the text so the labels sit on top. Both text centers are at a
        /// quarter of the height, which is the vertical middle of the arrow.
        /// </summary>
        private void DrawBanner(Graphics graphics)
        {
            this.DrawShapes(graphics);
            // For Width 300 and Height 60 this center is ((300-100)/2, 15) = (100, 15); the tip
            // label on the next line centers at (250, 15), midway across the last third.
            this.DrawCenteredText(graphics, new Point((base.Width - base.Width / 3) / 2, base.Height / 4), base.Text);
            this.DrawCenteredText(graphics, new Point(base.Width - base.Width / 6, base.Height / 4), StringTable.GetString22());
        }

        private void DrawShapes(Graphics graphics)
        {
            this.DrawArrow(graphics);
            this.DrawStem(graphics);
        }

        private void DrawArrow(Graphics graphics)
        {
            SolidBrush solidBrush = new SolidBrush(this.tipColor);
            int tipWidth = base.Width / 3;
            int bodyRight = base.Width - tipWidth;
            int arrowHeight = base.Height / 2;
            int middle = arrowHeight / 2;
            // The points run along the top edge to where the tip starts, out to the point at
            // mid-height of the top half, and back along the bottom. With Width 300 and Height 60
            // they are (0,0), (200,0), (300,15), (200,30), (0,30).
            Point[] points = new Point[]
            {
                new Point(0, 0),
                new Point(bodyRight, 0),
                new Point(base.Width, middle),
                new Point(bodyRight, arrowHeight),
                new Point(0, arrowHeight)
            };
            graphics.FillPolygon(solidBrush, points);
            solidBrush.Dispose();
        }

        private void DrawStem(Graphics graphics)
        {
            SolidBrush solidBrush = new SolidBrush(this.bodyColor);
            int stemWidth = base.Width / 5;
            int halfHeight = base.Height / 2;
            // Centers the stem under the body part: Width 300 gives a 60-wide stem at left
            // (300-100-60)/2 = 70, filling y 30 to 60.
            int left = (base.Width - base.Width / 3 - stemWidth) / 2;
            graphics.FillRectangle(solidBrush, new Rectangle(left, halfHeight, stemWidth, halfHeight));
            solidBrush.Dispose();
        }

        private void DrawCenteredText(Graphics graphics, Point center, string text)
        {
            if (text.Length == 0)
            {
                return;
            }
            // Moves the point left and up by half the measured size, truncated to whole pixels: an
            // 80x20 string centered at (100,15) is drawn from (60,5).
            int left = center.X;
            int top = center.Y;
            SizeF sizeF = graphics.MeasureString(text, Font);
            left -= (int)sizeF.Width / 2;
            top -= (int)sizeF.Height / 2;
            SolidBrush solidBrush = new SolidBrush(ForeColor);
            graphics.DrawString(text, Font, solidBrush, new PointF((float)left, (float)top));
            solidBrush.Dispose();
        }

        /// <summary>
        /// Draws the banner into a new bitmap of the control's size without painting the control
        /// itself; the caller owns the returned image.
        /// </summary>
        public Image RenderToImage()
        {
            Bitmap bitmap = new Bitmap(base.Width, base.Height);
            Graphics graphics = Graphics.FromImage(bitmap);
            this.DrawBanner(graphics);
            graphics.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Places the snapshot at the control's Left and Top, which are in its parent's
        /// coordinates, then disposes it.
        /// </summary>
        public void DrawSnapshot(Graphics graphics)
        {
            Image image = this.RenderToImage();
            graphics.DrawImage(image, new Point(base.Left, base.Top));
            image.Dispose();
        }

        private Color bodyColor = Color.Orange;

        private Color tipColor = Color.DarkRed;
    }
}
