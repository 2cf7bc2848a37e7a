/*
 * Moves a BannerLabel horizontally along the bottom edge of a host control by changing its Left.
 * DrawTo lets callers paint it onto a Graphics through a snapshot. ResetWithText puts new text on
 * the banner and parks it one and a half widths left of the host. Scroll shifts it by a step, and
 * IsOffScreen reports when it is not wholly inside the host's width.
 */
using System.Drawing;
using System.Windows.Forms;
using App;
using Admissions;
using App.Navigation;
using ZenteVia;
namespace Chat
{
    internal class Ticker
    {
        public Ticker(Control host, int labelWidth, int labelHeight)
        {
            this.host = host;
            this.labelWidth = labelWidth;
            this.labelHeight = labelHeight;
            this.banner = new BannerLabel();
            this.banner.Width = labelWidth;
            this.banner.Height = labelHeight;
            // Anchors the banner to the host's bottom edge, using the host height at construction.
            this.topY = this.host.Height - labelHeight;
            this.banner.Top = this.topY;
            this.banner.Left = -labelWidth;
            this.banner.Font = FontSet.LargeBoldFont;
            this.banner.ForeColor = Color.White;
            this.banner.Text = StringTable.GetString3();
        }

        public void Scroll(int step)
        {
            this.offsetX += step;
            this.banner.Left = this.offsetX;
        }

        public bool IsOffScreen()
        {
            // The on-screen range is 0 to host width minus label width: an 800-wide host and a
            // 300-wide label give 0 to 500.
            return this.offsetX > this.host.Width - this.labelWidth || this.offsetX < 0;
        }

        public void DrawTo(Graphics graphics)
        {
            this.banner.DrawSnapshot(graphics);
        }

        public void ResetWithText(string text)
        {
            // Starts one and a half label widths left of the origin, −450 for a 300-wide label, so
            // the banner enters from the left as positive steps are scrolled.
            this.offsetX = -this.labelWidth - this.labelWidth / 2;
            this.banner.Text = text;
            this.banner.Left = this.offsetX;
        }

        public int LabelWidth
        {
            get { return this.labelWidth; }
        }

        public int LabelHeight
        {
            get { return this.labelHeight; }
        }

        public int OffsetX
        {
            get { return this.offsetX; }
        }

        public int TopY
        {
            get { return this.topY; }
        }

        public Point Location
        {
            get { return new Point(this.offsetX, this.topY); }
        }

        private Control host;

        private BannerLabel banner;

        private int labelWidth;

        private int labelHeight;

        private int offsetX;

        private int topY;
    }
}
