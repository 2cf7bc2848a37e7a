/*
 * Wraps a lazily created Dialogs.IconButton, painting an SVG path as its image in a chosen color
 * and forwarding its clicks to an Action. The inner button exists only after CreateIcon, Icon() or
 * SetColors has run. The ImagePath and ToolTipText setters store their value and also update the
 * button once it exists. The parsed path is cached in iconPath and fitted to the icon size during
 * rendering.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Controls;
using App;

namespace AiChat
{
    internal class IconButton
    {
        #region Static properties
        /// <summary>
        /// These are read when the inner button is created and on every render, so changing them
        /// affects only later buttons and images.
        /// </summary>
        public static int IconWidth = 20;
        public static int IconHeight = 20;
        public static int IconSpacing = 8;
        /// <summary>
        /// Inset in pixels passed to the inner button's ImagePadding when it is created.
        /// </summary>
        public static int IconBorder = 4;
        #endregion

        #region Properties
        /// <summary>
        /// Clearing iconPath forces the new string to be parsed on the next render. If the button
        /// already exists, its image is redrawn in the button's current ForeColor.
        /// </summary>
        public string ImagePath { get { return imagePath; } set { imagePath = value; iconPath = null; if (button != null) { button.Image = RenderIconImage(button.ForeColor); } } }
        public Dialogs.IconButton Icon() { if (button == null) { CreateIcon(); } return button; }
        public Action OnClick { get { return clickAction; } set { clickAction = value; } }
        public string ToolTipText { get { return toolTipText; } set { toolTipText = value; if (button != null) { toolTip.SetToolTip(button, toolTipText); } } }
        public GraphicsPath IconPath() { return iconPath; }
        #endregion

        #region Member variables
        private string imagePath = StringTable.GetString3();
        private ToolTip toolTip;
        private Dialogs.IconButton button;
        private Action clickAction;
        private string toolTipText = StringTable.GetString3();
        private GraphicsPath iconPath;
        #endregion

        #region Public methods
        public IconButton()
        {
            toolTip = new ToolTip();
        }

        /// <summary>
        /// Replaces any previously created inner button. The click handler and tooltip are attached
        /// to the new one.
        /// </summary>
        public void CreateIcon()
        {
            Dialogs.IconButton iconButton = new Dialogs.IconButton
            {
                Height = IconButton.IconHeight
            };
            iconButton.ImagePadding = IconButton.IconBorder;
            iconButton.Width = IconButton.IconWidth;
            iconButton.Cursor = Cursors.Hand;
            iconButton.ImageAlign = ContentAlignment.MiddleCenter;
            iconButton.BorderWidth = 2;
            this.button = iconButton;
            button.Click += HandleClick;
            toolTip.SetToolTip(button, toolTipText);
        }

        /// <summary>
        /// Creates the button if needed, then redraws the icon in foreColor so the image matches
        /// the new text color.
        /// </summary>
        public void SetColors(Color borderColor, Color foreColor)
        {
            Dialogs.IconButton iconButton = Icon();
            iconButton.FillColor = borderColor;
            iconButton.ForeColor = foreColor;
            iconButton.Image = RenderIconImage(foreColor);
            iconButton.Invalidate();
        }
        #endregion

        #region Private methods
        private void HandleClick(object sender, EventArgs e)
        {
            OnClick?.Invoke();
        }

        /// <summary>
        /// An empty ImagePath yields a blank IconWidth by IconHeight bitmap. Otherwise the path is
        /// scaled uniformly to fit inside a 3-pixel margin and then centered. With the 20x20
        /// defaults the box is 14x14, so a path bounded at (0,0) with size 28x14 gets scale 0.5,
        /// size 14x7 and translation (3, 6.5).
        /// </summary>
        private Bitmap RenderIconImage(Color color)
        {
            Bitmap bitmap = new Bitmap(IconWidth, IconHeight);
            if (iconPath == null)
            {
                if (string.IsNullOrEmpty(ImagePath))
                {
                    return bitmap;
                }

                iconPath = ImageExtensions.ParseSvgPath(ImagePath);
            }

            Graphics graphics = Graphics.FromImage(bitmap);
            System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(color);
            int offsetX = 0;
            int offsetY = 0;
            int marginX = 3;
            int marginY = 3;
            int availableWidth = IconWidth - marginX * 2;
            int availableHeight = IconHeight - marginY * 2;
            RectangleF pathBounds = iconPath.GetBounds();
            Matrix matrix = new Matrix();
            float scaleX = (float)availableWidth / pathBounds.Width;
            float scaleY = (float)availableHeight / pathBounds.Height;
            float scale = Math.Min(scaleX, scaleY);
            float scaledWidth = pathBounds.Width * scale;
            float scaledHeight = pathBounds.Height * scale;
            matrix.Scale(scale, scale);
            float translateX = ((float)offsetX + ((float)IconWidth - scaledWidth) / 2f) - pathBounds.X * scale;
            float translateY = ((float)offsetY + ((float)IconHeight - scaledHeight) / 2f) - pathBounds.Y * scale;
            // Append applies the translation after the scaling, so its offsets are in output
            // pixels.
            matrix.Translate(translateX, translateY, MatrixOrder.Append);
            // Transform rewrites the cached path in place. While the icon size is unchanged, a
            // later call finds it already fitted, computes scale 1 and a zero shift, and draws the
            // same result.
            iconPath.Transform(matrix);
            graphics.FillPath(brush, iconPath);
            brush.Dispose();
            graphics.Dispose();
            return bitmap;
        }
        #endregion
    }
}
