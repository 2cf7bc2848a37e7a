using System;
using System.Drawing;
using System.Windows.Forms;
using Dialogs;

namespace App.Editors
{
    /// <summary>
    /// A menu-bar item drawn on its own panel: the icon, then the caption, on the item's fill colour.
    /// Hovering switches to the hover colours and a click toggles the item, which runs its click
    /// handler.
    /// </summary>
    internal class EventSlot : ItemBase
    {
        public EventSlot(string text, Image icon, int iconSize)
        {
            IconSize = iconSize;
            HostControl = new Panel
            {
                Height = 36,
                Cursor = Cursors.Hand
            };
            HostControl.Paint += OnHostPaint;
            HostControl.MouseEnter += OnHostMouseEnter;
            HostControl.MouseLeave += OnHostMouseLeave;
            HostControl.Click += OnHostClick;
            SetCaption(text);
            SetIcon(icon);
        }

        public void ItemHeight(int height)
        {
            HostControl.Height = height;
        }

        public void ApplyStyle()
        {
            UpdateColors();
            Repaint();
        }

        /// <summary>
        /// Sizes the panel to the icon and caption, then redraws it.
        /// </summary>
        public override void Repaint()
        {
            int width = Padding * 2;
            if (Icon != null)
            {
                width += IconSize;
            }
            if (!string.IsNullOrEmpty(Caption))
            {
                width += (Icon != null ? IconGap : 0) + TextRenderer.MeasureText(Caption, CaptionFont).Width + TextGap;
            }
            HostControl.Width = Math.Max(width, HostControl.Height);
            HostControl.Invalidate();
        }

        /// <summary>
        /// Left of the caption for EventSlot; RightImageMenuItemControl draws it on the right.
        /// </summary>
        protected virtual bool IconOnRight()
        {
            return false;
        }

        private void OnHostPaint(object sender, PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            using (Brush fill = CreateFillBrush())
            {
                graphics.FillRectangle(fill, HostControl.ClientRectangle);
            }
            int height = HostControl.Height;
            int textWidth = string.IsNullOrEmpty(Caption) ? 0 : TextRenderer.MeasureText(Caption, CaptionFont).Width;
            int left = Padding;
            if (Icon != null && !IconOnRight())
            {
                graphics.DrawImage(Icon, left, (height - IconSize) / 2, IconSize, IconSize);
                left += IconSize + IconGap;
            }
            if (textWidth > 0)
            {
                if (Icon == null && HostControl.Width > textWidth)
                {
                    left = (HostControl.Width - textWidth) / 2;
                }
                TextRenderer.DrawText(graphics, Caption, CaptionFont, new Rectangle(left, 0, textWidth + TextGap, height), TextColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                left += textWidth + IconGap;
            }
            if (Icon != null && IconOnRight())
            {
                graphics.DrawImage(Icon, left, (height - IconSize) / 2, IconSize, IconSize);
            }
        }

        private void OnHostMouseEnter(object sender, EventArgs e)
        {
            IsHovered = true;
            UpdateColors();
            HostControl.Invalidate();
        }

        private void OnHostMouseLeave(object sender, EventArgs e)
        {
            IsHovered = false;
            UpdateColors();
            HostControl.Invalidate();
        }

        private void OnHostClick(object sender, EventArgs e)
        {
            if (GetCanClick())
            {
                Toggle();
            }
        }
    }
}
