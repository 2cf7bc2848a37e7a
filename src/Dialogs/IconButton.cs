/*
 * Draws a flat button as a rounded rectangle in a fill color, with its text and a square image
 * scaled to the button height, laid out from TextAlign, ImageAlign and the padding settings.
 * Hover, focus, press and key handlers only set a shade level and invalidate. OnPaint then draws
 * the parent background, and DrawButton fills the shape darkened by that shade, adds an optional
 * border and draws text and image. The layout helpers share one image size rule, so content width,
 * image bounds and text bounds agree, and auto width resizes the button to its content width when
 * enabled and on each text change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using App.Controls;

namespace Dialogs
{
    public class IconButton : Button
    {
        #region 属性相关字段定义

        private int cornerRadius = 10;
        private Color fillColor = Color.DarkOrange;
        private float currentShade;
        private float borderWidth;
        /// <summary>
        /// Hover and press levels are passed to ControlPaint.Dark when painting; any non-zero shade
        /// takes that path, while zero paints the plain fill color.
        /// </summary>
        private float hoverShade = 0.001f;
        private float pressShade = 0.2f;
        private int contentSpacing = 2;
        private int imagePadding = 2;
        private int textPadding = 2;
        private bool reserveImageSpace;
        private bool showBorder = true;
        private bool iconOnly;
        private bool autoWidth;

        public int ImagePadding
        {
            get { return imagePadding; }
            set { imagePadding = value; }
        }

        public int TextPadding
        {
            get
            {
                return textPadding;
            }
            set
            {
                textPadding = value;
            }
        }

        public bool ReserveImageSpace
        {
            get
            {
                return reserveImageSpace;
            }
            set
            {
                reserveImageSpace = value;
            }
        }

        private int GetImageStartX()
        {
            Rectangle rekt = GetContentBounds();
            Int32 imageStartX = rekt.X;
            if ((this.ImageAlign == ContentAlignment.MiddleRight)
                || (this.ImageAlign == ContentAlignment.BottomRight)
                || (this.ImageAlign == ContentAlignment.TopRight))
            {
                imageStartX = rekt.Right - GetImageWidth();
            }
            return imageStartX;
        }

        private int GetImageTop()
        {
            return imagePadding;
        }

        /// <summary>
        /// Images are drawn as squares whose side follows the control height: with Height 30 and
        /// padding 2 the side is 26. Without an image the size is 0, which drops it from the
        /// content width.
        /// </summary>
        private int GetImageWidth()
        {
            if (this.Image == null)
                return 0;
            return this.Height - 2 * imagePadding;
        }
        private int GetImageHeight()
        {
            if (this.Image == null)
                return 0;
            return this.Height - 2 * imagePadding;
        }

        private bool IsImageLeft()
        {
            return ((this.ImageAlign == ContentAlignment.MiddleLeft)
                || (this.ImageAlign == ContentAlignment.BottomLeft)
                || (this.ImageAlign == ContentAlignment.TopLeft));
        }

        private bool IsImageRight()
        {
            return ((this.ImageAlign == ContentAlignment.MiddleRight)
                || (this.ImageAlign == ContentAlignment.BottomRight)
                || (this.ImageAlign == ContentAlignment.TopRight));
        }

        private bool IsImageCenter()
        {
            return ((this.ImageAlign == ContentAlignment.MiddleCenter)
                || (this.ImageAlign == ContentAlignment.BottomCenter)
                || (this.ImageAlign == ContentAlignment.TopCenter));
        }

        private bool IsTextLeft()
        {
            return ((this.TextAlign == ContentAlignment.MiddleLeft)
                || (this.TextAlign == ContentAlignment.BottomLeft)
                || (this.TextAlign == ContentAlignment.TopLeft));
        }

        private bool IsTextRight()
        {
            return ((this.TextAlign == ContentAlignment.MiddleRight)
                || (this.TextAlign == ContentAlignment.BottomRight)
                || (this.TextAlign == ContentAlignment.TopRight));
        }

        private bool IsTextCenter()
        {
            return ((this.TextAlign == ContentAlignment.MiddleCenter)
                || (this.TextAlign == ContentAlignment.BottomCenter)
                || (this.TextAlign == ContentAlignment.TopCenter));
        }

        public int CornerRadius
        {
            get
            {
                return cornerRadius;
            }
            set
            {
                cornerRadius = value;
            }
        }

        public Color FillColor
        {
            get
            {
                return fillColor;
            }
            set
            {
                fillColor = value;
            }
        }

        public void BoldText(bool fBoldTxt)
        {
            // A new Font is built from the current one, so only the style changes while family and
            // size are kept.
            this.Font = new Font(this.Font, fBoldTxt ? FontStyle.Bold : FontStyle.Regular);
        }

        public void ShowBorder(bool show)
        {
            showBorder = show;
            this.Invalidate();
        }

        /// <summary>
        /// An icon-only button draws its image but not its text.
        /// </summary>
        public void SetIconOnly(bool value)
        {
            iconOnly = value;
            this.Invalidate();
        }

        /// <summary>
        /// With auto width the button takes the width of its content whenever its text changes.
        /// </summary>
        public void SetAutoWidth(bool value)
        {
            autoWidth = value;
            // The width is applied immediately here as well, not only on the next text change.
            if (autoWidth) this.Width = GetContentBounds().Width;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (autoWidth) this.Width = GetContentBounds().Width;
        }

        public float BorderWidth
        {
            get
            {
                return borderWidth;
            }
            set
            {
                borderWidth = value;
            }
        }
        #endregion
        /// <summary>
        /// The parent background is painted first so the area outside the rounded corners shows the
        /// parent rather than a plain rectangle.
        /// </summary>
        protected override void OnPaint(PaintEventArgs x)
        {
            Graphics xGraph = x.Graphics;
            ButtonRenderer.DrawParentBackground(xGraph, this.ClientRectangle, this);
            xGraph.SmoothingMode = SmoothingMode.AntiAlias;

            DrawButton(xGraph);
        }
        protected override void OnMouseEnter(EventArgs x)
        {
            ApplyHoverShade();
            base.OnMouseEnter(x);
        }

        protected override void OnGotFocus(EventArgs x)
        {
            ApplyHoverShade();
            base.OnGotFocus(x);
        }

        protected override void OnMouseLeave(EventArgs x)
        {
            ClearShade();
            base.OnMouseLeave(x);
        }

        protected override void OnLostFocus(EventArgs x)
        {
            ClearShade();
            base.OnLostFocus(x);
        }

        protected override void OnMouseDown(MouseEventArgs x)
        {
            ApplyPressShade();
            base.OnMouseDown(x);
        }

        /// <summary>
        /// Only Space and Return give the pressed look, matching the keys handled on key up.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs x)
        {
            if ((x.KeyCode == Keys.Space) || (x.KeyCode == Keys.Return))
            {
                ApplyPressShade();
            }
            base.OnKeyDown(x);
        }

        /// <summary>
        /// Releasing a press returns to the hover shade rather than zero; only leaving or losing
        /// focus clears the shade.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs x)
        {
            ReleaseShade();
            base.OnMouseUp(x);
        }

        protected override void OnKeyUp(KeyEventArgs x)
        {
            if ((x.KeyCode == Keys.Space) || (x.KeyCode == Keys.Return))
            {
                ReleaseShade();
            }
            base.OnKeyUp(x);
        }

        private void ApplyHoverShade()
        {
            currentShade = hoverShade;
            this.Invalidate();
        }

        private void ClearShade()
        {
            currentShade = 0f;
            this.Invalidate();
        }

        private void ApplyPressShade()
        {
            currentShade = pressShade;
            this.Invalidate();
        }

        private void ReleaseShade()
        {
            currentShade = hoverShade;
            this.Invalidate();
        }

        private void DrawButton(Graphics x)
        {
            // Width and height are reduced by one so the right and bottom edges of the border stay
            // inside the client area.
            System.Drawing.Drawing2D.GraphicsPath sGraphPath = ImageExtensions.CreateRoundedRectPath(new Rectangle(this.ClientRectangle.X,
                this.ClientRectangle.Y,
                this.ClientRectangle.Width - 1,
                this.ClientRectangle.Height - 1),
                cornerRadius, true, true, true, true);
            SolidBrush sCenter = (currentShade == 0f) ? new SolidBrush(fillColor) : new SolidBrush(ControlPaint.Dark(fillColor, currentShade));
            Pen sPen = new Pen(ImageExtensions.PickContrastColor(fillColor, Color.LightGray, Color.DarkGray));
            // Inset alignment keeps the pen stroke inside the rounded path.
            sPen.Alignment = PenAlignment.Inset;
            x.FillPath(sCenter, sGraphPath);
            if (showBorder) x.DrawPath(sPen, sGraphPath);
            // Text is drawn before the image, so the image covers the text wherever the two
            // overlap.
            DrawButtonText(x);
            DrawButtonImage(x);

            sGraphPath.Dispose();
            sCenter.Dispose();
            sPen.Dispose();
        }

        /// <summary>
        /// Content width is the measured text width plus spacing when there is text, plus the image
        /// width and spacing again, centred horizontally over the full height. Example: text 50,
        /// spacing 2, image 26 gives 80; on a 120-wide button x is 20, and with auto width the
        /// button becomes 80 wide so x is 0.
        /// </summary>
        private Rectangle GetContentBounds()
        {
            int width = (string.IsNullOrEmpty(this.Text) ? 0 : TextRenderer.MeasureText(this.Text, this.Font).Width + contentSpacing) + GetImageWidth() + contentSpacing;
            int x = (this.Width - width) / 2;
            int y = 0;
            return new Rectangle(x, y, width, this.ClientRectangle.Height);
        }

        /// <summary>
        /// The image sits imagePadding from the left, the same distance from the right when
        /// right-aligned, or centred; its top is always imagePadding. Example with ClientSize.Width
        /// 100, padding 2 and side 26: left 2, right 72, centre 37.
        /// </summary>
        private Rectangle GetImageBounds()
        {
            int x = imagePadding;
            int y = imagePadding;
            if (IsImageRight())
            {
                x = this.ClientSize.Width - x - GetImageWidth();
            }
            else if (IsImageCenter())
            {
                x = (this.ClientSize.Width - GetImageWidth()) / 2;
            }
            return new Rectangle(x, y, GetImageWidth(), GetImageWidth());
        }

        /// <summary>
        /// The local y carries the left edge and x the top, and they are passed to the rectangle in
        /// that order, so the text always starts at the top with full client height. By default it
        /// spans the width less textPadding on each side.
        /// </summary>
        private Rectangle GetTextBounds()
        {
            int x = 0;
            int y = textPadding;
            int height = this.ClientRectangle.Height;
            int width = this.ClientRectangle.Width - y * 2;
            // When space is reserved, the text is moved beside a left or right image; a centred
            // image reserves nothing. Example with padding 2 and a 26-wide image at x 2: a left
            // image ends at 28, so the text starts at 30 and is the client width minus 32 wide.
            if ((this.Image != null) && reserveImageSpace)
            {
                Rectangle rectangle = GetImageBounds();
                if (IsImageLeft())
                {
                    y = rectangle.Right + textPadding;
                    width = this.ClientRectangle.Width - y - textPadding;
                }
                else if (IsImageRight())
                {
                    y = textPadding;
                    width = rectangle.X - y - textPadding;
                }
            }
            return new Rectangle(y, x, width, height);
        }

        private void DrawButtonText(Graphics x)
        {
            if (iconOnly || string.IsNullOrEmpty(this.Text))
            {
                return;
            }
            Rectangle rect = GetTextBounds();
            // Default flags draw left-aligned text; right and centre alignments replace them
            // before vertical centring and the end ellipsis are added.
            TextFormatFlags flags = TextFormatFlags.Default;
            if (IsTextRight())
            {
                flags = TextFormatFlags.Right;
            }
            if (IsTextCenter())
            {
                flags = TextFormatFlags.HorizontalCenter;
            }
            TextRenderer.DrawText(x, this.Text, this.Font, rect, this.ForeColor, Color.Transparent, flags | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        private void DrawButtonImage(Graphics x)
        {
            if (this.Image == null)
            {
                return;
            }
            Rectangle sRect = GetImageBounds();
            Int32 imageY = sRect.Y;
            Int32 imageHeight = sRect.Height;
            Int32 imageX = sRect.X;
            // The resized image is drawn unscaled at the bounds' position and disposed right after
            // drawing.
            Image sImage = ImageExtensions.ResizeImage(this.Image, new Size(imageHeight, imageHeight), true);
            x.DrawImageUnscaled(sImage, imageX, imageY);
            sImage.Dispose();
        }
    }

}
