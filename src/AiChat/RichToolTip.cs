/*
 * Owner-draws a tooltip as rows of icon and text taken from its TooltipItem list. OnPopup measures
 * every row against the largest IconSize, takes the widest row and sums the heights with
 * ItemSpacing between them, then adds Padding on each side and sets the tip size. OnDrawTip then
 * fills the background, draws the border and paints the rows top to bottom using the same
 * measurements. maxIconSize is set in OnPopup and read in OnDrawTip, so each draw relies on the
 * popup before it. With no items the tip's own text is drawn instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using App;

namespace AiChat
{
    /// <summary>
    /// 多种样式ToolTip
    /// </summary>
    internal class RichToolTip : ToolTip
    {
        /// <summary>
        /// 数据集
        /// </summary>
        private List<TooltipItem> items = new List<TooltipItem>();

        /// <summary>
        /// 背景颜色
        /// </summary>
        private Color fillColor = Color.White;

        /// <summary>
        /// 边框颜色
        /// </summary>
        private Color borderColor = Color.FromArgb(80, 80, 80);

        /// <summary>
        /// 边框厚度
        /// </summary>
        private int borderWidth = 1;

        /// <summary>
        /// 边框于背景的内间距
        /// </summary>
        private int padding = 4;

        /// <summary>
        /// 选项之间的间距
        /// </summary>
        private int itemSpacing = 2;

        /// <summary>
        /// 图标与文本之间的间距
        /// </summary>
        private int iconGap = 4;

        /// <summary>
        /// 提示偏移
        /// </summary>
        private int tipOffset;

        /// <summary>
        /// 字体
        /// </summary>
        private Font textFont = new Font(StringTable.GetString25(), 9f, FontStyle.Bold);

        /// <summary>
        /// 最大图标尺寸
        /// </summary>
        private int maxIconSize;

        /// <summary>
        /// 数据集
        /// </summary>
        public List<TooltipItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public Color FillColor
        {
            get { return fillColor; }
            set { fillColor = value; }
        }

        /// <summary>
        /// 边框颜色
        /// </summary>
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        /// <summary>
        /// 边框厚度
        /// </summary>
        public int BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; }
        }

        /// <summary>
        /// 边框于背景的内间距
        /// </summary>
        public int Padding
        {
            get { return padding; }
            set { padding = value; }
        }

        /// <summary>
        /// 选项之间的间距
        /// </summary>
        public int ItemSpacing
        {
            get { return itemSpacing; }
            set { itemSpacing = value; }
        }

        /// <summary>
        /// 图标与文本之间的间距
        /// </summary>
        public int IconGap
        {
            get { return iconGap; }
            set { iconGap = value; }
        }

        /// <summary>
        /// 提示偏移
        /// </summary>
        public int TipOffset
        {
            get { return tipOffset; }
            set { tipOffset = value; }
        }

        /// <summary>
        /// 字体
        /// </summary>
        public Font TextFont
        {
            get { return textFont; }
            set { textFont = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RichToolTip()
        {
            // OwnerDraw makes the Draw event fire so OnDrawTip paints the tip; balloon shape,
            // animation and fading are off so the drawn rectangle shows as is.
            OwnerDraw = true;
            IsBalloon = false;
            ShowAlways = false;
            UseAnimation = false;
            UseFading = false;
            // Because ForeColor equals the default white FillColor, the fallback text in OnDrawTip
            // is drawn black.
            ForeColor = Color.White;
            Draw += new DrawToolTipEventHandler(OnDrawTip);
            Popup += new PopupEventHandler(OnPopup);
        }

        /// <summary>
        /// 测量
        /// </summary>
        private void OnPopup(object sender, PopupEventArgs e)
        {
            // Without items, the tip keeps the size the ToolTip measured for its own text.
            if (Items == null || Items.Count == 0)
            {
                return;
            }
            // The widest icon slot among the items; every row reserves it so all text starts in
            // one column, and OnDrawTip reads it from this field.
            maxIconSize = Items.Max((entry) => entry.IconSize);
            var width = 0;
            var height = 0;
            foreach (TooltipItem item in Items)
            {
                Size size = item.MeasureSize(maxIconSize, TextFont, IconGap);
                width = Math.Max(width, size.Width);
                height += size.Height;
            }
            if (Items.Count > 1)
            {
                // Spacing goes only between rows: three 20-pixel rows with spacing 2 give 64.
                height += (Items.Count - 1) * ItemSpacing;
            }
            // Padding is added on both sides, so with padding 4 a 120x64 content block becomes a
            // 128x72 tip.
            var tipWidth = width + Padding * 2;
            var tipHeight = height + Padding * 2;
            e.ToolTipSize = new Size(tipWidth, tipHeight);
        }

        /// <summary>
        /// 重绘
        /// </summary>
        private void OnDrawTip(object sender, DrawToolTipEventArgs e)
        {
            //背景
            using (SolidBrush brush = new SolidBrush(FillColor))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            //边框
            if (BorderWidth > 0)
            {
                using (Pen pen = new Pen(BorderColor, BorderWidth))
                {
                    // Shrinking by one keeps the right and bottom edges of the pen inside
                    // e.Bounds, since DrawRectangle covers one pixel past width and height.
                    Rectangle border = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
                    e.Graphics.DrawRectangle(pen, border);
                }
            }
            //文本集
            if (Items == null || Items.Count == 0)
            {
                // The fallback text is drawn in ForeColor, or in black or white by the brightness of
                // FillColor when ForeColor matches FillColor.
                Color fallbackColor = ForeColor.ToArgb() != FillColor.ToArgb() ? ForeColor : (FillColor.GetBrightness() > 0.5f ? Color.Black : Color.White);
                // The text is centred vertically over the whole tip and cut with an ellipsis when
                // too long, and & is shown as is.
                TextRenderer.DrawText(e.Graphics, e.ToolTipText ?? string.Empty, TextFont, e.Bounds, fallbackColor, TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                return;
            }
            // High-quality bicubic scaling for icons, restored at the end so later drawing with
            // this Graphics is unaffected.
            var previousMode = e.Graphics.InterpolationMode;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            var top = e.Bounds.Y + Padding;
            foreach (TooltipItem item in Items)
            {
                // Each row is measured with the same arguments as in OnPopup, so rows advance by
                // the heights the tip was sized for.
                Size size = item.MeasureSize(maxIconSize, TextFont, IconGap);
                Point location = new Point(e.Bounds.X + Padding, top);
                item.DrawItem(e, location, maxIconSize, IconGap, TextFont, FillColor, ForeColor);
                top += size.Height + ItemSpacing;
            }
            e.Graphics.InterpolationMode = previousMode;
        }

        /// <summary>
        /// 显示提示
        /// </summary>
        public void ShowTip(IWin32Window window, int x, int y)
        {
            // The StringTable string becomes the tooltip text, which is drawn only when there are
            // no items; the tip stays for AutoPopDelay milliseconds at x, y relative to window.
            Show(StringTable.GetString49(), window, x, y, AutoPopDelay);
        }

        /// <summary>
        /// 隐藏提示
        /// </summary>
        public void HideTip(IWin32Window window)
        {
            Hide(window);
        }

        /// <summary>
        /// 设置选项文本颜色
        /// </summary>
        public void ApplyColor(Color color)
        {
            // Overrides each item's own TextColor; passing Color.Empty makes the items fall back
            // to ForeColor again.
            foreach (TooltipItem item in Items)
            {
                item.TextColor = color;
            }
        }

    }
}
