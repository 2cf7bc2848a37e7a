/*
 * Describes one tooltip row: an optional icon and a single line of text, whose font and colour
 * fall back to the values RichToolTip passes in. MeasureSize and DrawItem compute the same line
 * height, the larger of IconSize and the font height. Both reserve maxIconSize plus gap before the
 * text, so rows with different icons line up. FitRectangle scales the icon into its IconSize
 * square while keeping its aspect ratio.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using App;

namespace AiChat
{
    /// <summary>
    /// ToolTip选项
    /// </summary>
    internal class TooltipItem
    {
        /// <summary>
        /// 字体
        /// </summary>
        private Font itemFont;

        /// <summary>
        /// 文本颜色
        /// </summary>
        private Color textColor = Color.Empty;

        /// <summary>
        /// 文本
        /// </summary>
        private string text = StringTable.GetString3();

        /// <summary>
        /// 图标
        /// </summary>
        private Image icon;

        /// <summary>
        /// 图标尺寸
        /// </summary>
        private int iconSize = 16;

        /// <summary>
        /// 文本格式
        /// </summary>
        private static readonly TextFormatFlags textFlags = TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter;

        /// <summary>
        /// 字体
        /// </summary>
        public Font ItemFont
        {
            get { return itemFont; }
            set { itemFont = value; }
        }

        /// <summary>
        /// 文本颜色
        /// </summary>
        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        /// <summary>
        /// 文本
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public Image Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        /// <summary>
        /// 图标尺寸
        /// </summary>
        public int IconSize
        {
            get { return iconSize; }
            set { iconSize = value; }
        }

        /// <summary>
        /// 测量
        /// </summary>
        public Size MeasureSize(int maxIconSize, Font defaultFont, int gap)
        {
            Font font = ItemFont ?? defaultFont;
            int fontHeight = font.Height;
            // IconSize 16 with a 13-pixel font gives a 16-pixel row; a 20-pixel font gives 20.
            var lineHeight = Math.Max(IconSize, fontHeight);
            // Empty or null Text is measured with the StringTable string so the row keeps a width;
            // the width limit is unbounded and the text is kept to one line.
            Size textSize = TextRenderer.MeasureText(string.IsNullOrEmpty(Text) ? StringTable.GetString49() : Text, font, new Size(int.MaxValue, lineHeight), textFlags | TextFormatFlags.SingleLine);
            // Icon column, gap, then text: 16 + 4 + 80 gives 100.
            return new Size(maxIconSize + gap + textSize.Width, lineHeight);
        }

        /// <summary>
        /// 重绘
        /// </summary>
        public void DrawItem(DrawToolTipEventArgs e, Point location, int maxIconSize, int gap, Font defaultFont, Color backColor, Color foreColor)
        {
            //  字体
            Font font = ItemFont ?? defaultFont;
            //  颜色
            Color color = TextColor.IsEmpty ? foreColor : TextColor;
            var lineHeight = Math.Max(IconSize, font.Height);
            // The icon square is centred vertically in the row: line height 20 and IconSize 16
            // start it 2 pixels down.
            Rectangle iconBounds = new Rectangle(location.X, location.Y + (lineHeight - IconSize) / 2, IconSize, IconSize);
            //图标
            if (Icon != null)
            {
                Rectangle imageBounds = FitRectangle(Icon.Width, Icon.Height, iconBounds);
                e.Graphics.DrawImage(Icon, imageBounds);
            }
            //文本
            var textLeft = location.X + maxIconSize + gap;
            // Text runs from after the icon column to 8 pixels short of the tip's right edge,
            // clamped to zero width.
            var textWidth = e.Bounds.Right - textLeft - 8;
            if (textWidth < 0)
            {
                textWidth = 0;
            }
            Rectangle textBounds = new Rectangle(textLeft, location.Y, textWidth, lineHeight);
            // backColor fills the text rectangle behind the text, matching the tip fill passed in.
            TextRenderer.DrawText(e.Graphics, Text ?? string.Empty, font, textBounds, color, backColor, textFlags | TextFormatFlags.SingleLine);
        }

        /// <summary>
        /// 计算合适的坐标
        /// </summary>
        private static Rectangle FitRectangle(int imageWidth, int imageHeight, Rectangle bounds)
        {
            // Non-positive sizes return bounds unchanged, which also keeps the division below from
            // hitting zero.
            if (imageWidth <= 0 || imageHeight <= 0 || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return bounds;
            }
            // The tighter axis sets one uniform scale: a 32x16 image in a 16x16 box scales by 0.5
            // to 16x8 and is centred 4 pixels down.
            var scale = Math.Min((double)bounds.Width / imageWidth, (double)bounds.Height / imageHeight);
            // Rounding is held to at least one pixel per side.
            var width = Math.Max(1, (int)Math.Round(imageWidth * scale));
            var height = Math.Max(1, (int)Math.Round(imageHeight * scale));
            var left = bounds.X + (bounds.Width - width) / 2;
            var top = bounds.Y + (bounds.Height - height) / 2;
            return new Rectangle(left, top, width, height);
        }

    }
}
