/*
 * Owner-drawn button with a rounded, filled shape whose fill darkens as the user interacts with
 * it. Mouse, focus and key events set a darkness amount in edge and invalidate, and OnPaint
 * redraws from it. Leaving or losing focus sets none; hovering, focusing or releasing sets a
 * slight amount; pressing with the mouse, Space or Return sets a stronger one. DrawButton fills
 * and outlines the rounded path, then draws the text and the image. The image is scaled to a
 * square that fits the height minus padding, and AnchorTextToImage lays the text out beside it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace NiceViews
{
    public class RoundButton : Button
    {
        public int Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        public Color FillColor
        {
            get { return fillColor; }
            set { fillColor = value; }
        }

        public int ImagePad
        {
            get { return imagePadding; }
            set { imagePadding = value; }
        }
        public int TextPad
        {
            get { return textPadding; }
            set { textPadding = value; }
        }
        public bool AnchorTextToImage
        {
            get { return anchorTextToImage; }
            set { anchorTextToImage = value; }
        }
        public float EdgeDarkLevel
        {
            get { return edgeDarkLevel; }
            set { edgeDarkLevel = value; }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;

            //
            // SubClassing Window Buttons hides the control's parent background
            // Using ButtonRenderer to draw the parent background.
            //
            ButtonRenderer.DrawParentBackground(g, ClientRectangle, this);

            // Anti-alias
            g.SmoothingMode = SmoothingMode.AntiAlias;
            DrawButton(g);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            EdgeDarkIn();
            base.OnMouseEnter(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            EdgeDarkIn();
            base.OnGotFocus(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            EdgeDarkOut();
            base.OnMouseLeave(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            EdgeDarkOut();
            base.OnLostFocus(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            EdgeDarkPress();
            base.OnMouseDown(mevent);
        }

        protected override void OnKeyDown(KeyEventArgs kevent)
        {
            // Only Space and Return show the pressed shade. Other keys leave it as it was.
            if (kevent.KeyCode == Keys.Space || kevent.KeyCode == Keys.Return)
            {
                EdgeDarkPress();
            }
            base.OnKeyDown(kevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // Releasing returns to the slight hover shade, not to the plain fill.
            EdgeDarkIn();
            base.OnMouseUp(mevent);
        }

        protected override void OnKeyUp(KeyEventArgs kevent)
        {
            if (kevent.KeyCode == Keys.Space || kevent.KeyCode == Keys.Return)
            {
                EdgeDarkIn();
            }
            base.OnKeyUp(kevent);
        }

        /// <summary>
        /// Each shade setter invalidates so OnPaint runs again with the new edge value.
        /// </summary>
        private void EdgeDarkIn()
        {
            edge = normalDark;
            Invalidate();
        }

        private void EdgeDarkOut()
        {
            edge = 0.0f;
            Invalidate();
        }

        private void EdgeDarkPress()
        {
            edge = pressedDark;
            Invalidate();
        }

        private void EdgeDarkHoverOut()
        {
            edge = normalDark;
            Invalidate();
        }
        /* Draw Button Functions */
        private void DrawButton(Graphics g)
        {
            // The rectangle is one pixel narrower and shorter so the outline's right and bottom
            // strokes stay inside the client area. All four corners are rounded by radius.
            GraphicsPath roundRect = CustomGraphics.RoundedRect(new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1), 
                radius, true, true, true, true);

            // An edge of exactly 0 keeps the fill colour as it is. Otherwise ControlPaint.Dark
            // darkens it by edge: 0.001 for hover, focus or release, and 0.2 while pressed.
            SolidBrush brush = edge == 0.0f ? new SolidBrush(fillColor) :
                new SolidBrush(ControlPaint.Dark(fillColor, edge));

            // The outline is LightGray or DarkGray, picked from the fill colour by
            // ForeColorFromBackColor. Inset alignment keeps the stroke inside the path.
            Pen outline = new Pen(CustomGraphics.ForeColorFromBackColor(this.fillColor, Color.LightGray, Color.DarkGray));
            outline.Alignment = PenAlignment.Inset;

            g.FillPath(brush, roundRect);
            g.DrawPath(outline, roundRect);

            // Text is drawn before the image, so the image covers the text wherever they overlap.
            DrawText(g);
            DrawImage(g);

            roundRect.Dispose();
            brush.Dispose();
            outline.Dispose();
        }

        private Rectangle FullLength()
        {
            int width = (string.IsNullOrEmpty(Text) ? 0 : TextRenderer.MeasureText(Text, Font).Width + edgePadding) + ImageWidth + edgePadding;
            int x = (Width - width) / 2;
            int y = 0;
            return new Rectangle(x, y, width, this.ClientRectangle.Height);
        }

        /// <summary>
        /// The image sits imagePadding in from the left by default. Right-aligned images end
        /// imagePadding from the right edge, and centred ones sit in the middle. Vertically it
        /// always starts at imagePadding. Example: width 120, height 30 and padding 2 give a 26×26
        /// image at x = 2, 92 or 47.
        /// </summary>
        private Rectangle ImageRectangle()
        {
            int left = imagePadding;
            int vert = imagePadding;

            if (IsRightImageAlign()) left = this.ClientSize.Width - left - ImageWidth;
            else if (IsCenterImageAlign()) left = (this.ClientSize.Width - ImageWidth) / 2;

            return new Rectangle(left, vert, ImageWidth, ImageHeight);
        }

        private int GetImageX()
        {
            Rectangle bounds = FullLength();
            int imagePosX = bounds.X;
            if (IsRightImageAlign()) imagePosX = bounds.Right - ImageWidth;
            return imagePosX;
        }

        /// <summary>
        /// The image is the height minus padding on both sides, or 0 with no image. ImageHeight
        /// uses the same formula, so the image is always square.
        /// </summary>
        private int ImageWidth
        {
            get
            {
                if (Image == null) return 0;
                return this.Height - 2 * imagePadding;
            }
        }
        private int ImageHeight
        {
            get
            {
                if (Image == null) return 0;
                return this.Height - 2 * imagePadding;
            }
        }

        private bool IsLeftImageAlign()
        {
            return (ImageAlign == ContentAlignment.MiddleLeft ||
                    ImageAlign == ContentAlignment.BottomLeft ||
                    ImageAlign == ContentAlignment.TopLeft);
        }
        private bool IsRightImageAlign()
        {
            return (ImageAlign == ContentAlignment.MiddleRight ||
                    ImageAlign == ContentAlignment.BottomRight ||
                    ImageAlign == ContentAlignment.TopRight);
        }
        private bool IsCenterImageAlign()
        {
            return (ImageAlign == ContentAlignment.MiddleCenter ||
                    ImageAlign == ContentAlignment.BottomCenter ||
                    ImageAlign == ContentAlignment.TopCenter);
        }
        private bool IsLeftTextAlign()
        {
            return (TextAlign == ContentAlignment.MiddleLeft ||
                    TextAlign == ContentAlignment.BottomLeft ||
                    TextAlign == ContentAlignment.TopLeft);
        }
        private bool IsRightTextAlign()
        {
            return (TextAlign == ContentAlignment.MiddleRight ||
                    TextAlign == ContentAlignment.BottomRight ||
                    TextAlign == ContentAlignment.TopRight);
        }

        private bool IsCenterTextAlign()
        {
            return (TextAlign == ContentAlignment.MiddleCenter ||
                    TextAlign == ContentAlignment.BottomCenter ||
                    TextAlign == ContentAlignment.TopCenter);
        }

        /// <summary>
        /// The text area is the full width minus TextPad on both sides. With an anchored image, a
        /// left image moves the start to the image's right edge plus TextPad, and a right image
        /// ends the area TextPad before the image. A centred image leaves the full width. Example:
        /// width 120 and a left image ending at 28 with pad 2 give x = 30 and a width of 88.
        /// </summary>
        private Rectangle TextBounds()
        {
            int x = TextPad, y = 0;

            int textHeight = ClientRectangle.Height;
            int textWidth = ClientRectangle.Width - (TextPad * 2);

            if (Image != null && anchorTextToImage)
            {
                Rectangle bounds = ImageRectangle();
                if (IsLeftImageAlign())
                {
                    x = bounds.Right + TextPad;
                    textWidth = ClientRectangle.Width - x - TextPad;
                }
                else if (IsRightImageAlign())
                {
                    x = TextPad;
                    textWidth = bounds.X - x - TextPad;
                }
            }

            return new Rectangle(x, y, textWidth, textHeight);
        }

        private void DrawImage(Graphics g)
        {
            if (Image == null) return;

            Rectangle imageBounds = ImageRectangle();
            int y = imageBounds.Y;
            int height = imageBounds.Height, x = imageBounds.X;

            // Resized to a height × height square on every paint, then drawn unscaled and disposed
            // right away.
            Image resizedImage = CustomGraphics.ResizeImage(Image, new Size(height, height), true);
            g.DrawImageUnscaled(resizedImage, x, y);
            resizedImage.Dispose();
        }

        private void DrawText(Graphics g)
        {
            if (string.IsNullOrEmpty(Text)) return;
            Rectangle textBounds = TextBounds();

            // Left is the default. The Top, Middle and Bottom variants of an alignment are treated
            // the same, because the text is always centred vertically. EndEllipsis trims text that
            // overflows.
            TextFormatFlags flags = TextFormatFlags.Default;
            if (IsRightTextAlign()) flags = TextFormatFlags.Right;
            if (IsCenterTextAlign()) flags = TextFormatFlags.HorizontalCenter;

            TextRenderer.DrawText(g, Text, Font, textBounds, ForeColor, Color.Transparent, flags | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        int radius = 10;

        Color fillColor = Color.DarkOrange;

        float edge;
        float edgeDarkLevel;
        bool anchorTextToImage;

        /// <summary>
        /// The darkness amounts used for the hover shade and the pressed shade.
        /// </summary>
        float normalDark = 0.001f;
        float pressedDark = 0.2f;
        int edgePadding = 2;
        int imagePadding = 2;
        int textPadding = 2;
    }
}
