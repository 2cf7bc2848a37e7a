/*
 * Draws a rounded tile in a fill colour, with an optional image fitted and centred in an upper
 * band and the control's Text wrapped and centred in the band below. Every setter and any Text
 * change invalidate the control, and ResizeRedraw repaints on resize. As a result OnPaint always
 * recomputes the layout from the current size.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>
    /// Rounded tile with an image in its upper part and its Text centred below. The image takes
    /// the given percentage of the height inside the padding.
    /// </summary>
    public class ImageTile : Control
    {
        private int cornerRadius;
        private int paddingSize;
        private int imagePercent = 50;
        private Image image;
        private Color tileColor = Color.Gray;

        public ImageTile()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public void SetCornerRadius(int value) { cornerRadius = value; Invalidate(); }
        public void SetPaddingSize(int value) { paddingSize = value; Invalidate(); }
        public void SetImagePercent(int value) { imagePercent = value; Invalidate(); }
        public void SetImage(Image value) { image = value; Invalidate(); }
        public void SetTileColor(Color value) { tileColor = value; Invalidate(); }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            // The base control does not paint Text here; OnPaint draws it, so a change must
            // request the repaint itself.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            using (GraphicsPath path = ImageExtensions.CreateRoundedRectanglePath(0, 0, Width - 1, Height - 1, cornerRadius, cornerRadius))
            using (SolidBrush brush = new SolidBrush(tileColor))
            {
                e.Graphics.FillPath(brush, path);
            }
            int innerWidth = Width - 2 * paddingSize;
            int innerHeight = Height - 2 * paddingSize;
            // Example: Height 100, padding 10 and the default 50 percent give an inner height of
            // 80 and an image band of 40, which leaves 40 for the text; integer division rounds
            // down.
            int imageHeight = innerHeight * imagePercent / 100;
            // With no image, or a band or inner width of zero or less because the padding is too
            // large, no image is drawn, but the text box still starts below the reserved band.
            if (image != null && imageHeight > 0 && innerWidth > 0)
            {
                Size size = ImageExtensions.ComputeScaledSize(image, new Size(innerWidth, imageHeight));
                // The scaled image is centred inside the padded band both horizontally and
                // vertically.
                e.Graphics.DrawImage(image, paddingSize + (innerWidth - size.Width) / 2, paddingSize + (imageHeight - size.Height) / 2, size.Width, size.Height);
            }
            Rectangle textBox = new Rectangle(paddingSize, paddingSize + imageHeight, innerWidth, innerHeight - imageHeight);
            TextRenderer.DrawText(e.Graphics, Text, Font, textBox, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
