using Lib;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dialogs
{
    /// <summary>
    /// Menu item drawn as an icon followed by its caption on a panel. Hovering shows the selected
    /// colours; a click runs its handler and toggles an activatable item.
    /// </summary>
    class EventSlot : ItemBase
    {
        public EventHandler Handler
        {
            get { return ClickHandler; }
            set { ClickHandler = value; }
        }

        public bool Visible
        {
            get { return GetIsVisible(); }
            set { SetIsVisible(value); }
        }

        public EventSlot(string text, Image icon, int iconSize)
        {
            Caption = text;
            IconSize = iconSize;
            SetIcon(icon);
            HostControl = new Panel { Cursor = Cursors.Hand, Height = 36 };
            HostControl.Paint += OnHostPaint;
            HostControl.MouseEnter += OnHostMouseEnter;
            HostControl.MouseLeave += OnHostMouseLeave;
            HostControl.Click += OnHostClick;
        }

        public void NormalBackColor(Color color)
        {
            SetNormalBack(color);
        }

        public void SelectedBackColor(Color color)
        {
            SetHoverBack(color);
        }

        public void NormalForeColor(Color color)
        {
            SetNormalFore(color);
        }

        public void SelectedForeColor(Color color)
        {
            SetHoverFore(color);
        }

        public void ItemFont(Font font)
        {
            SetCaptionFont(font);
        }

        public void Alignment(ItemAlignment alignment)
        {
            SetAlignment(alignment);
        }

        /// <summary>
        /// The key is the item's tip text.
        /// </summary>
        public void ItemKey(string key)
        {
            SetTipText(key);
        }

        public void ItemHeight(int height)
        {
            HostControl.Height = height;
        }

        /// <summary>
        /// Sizes the host to its content (padding, icon, gap, caption, padding) and repaints.
        /// </summary>
        public void ApplyStyle()
        {
            UpdateColors();
            HostControl.Width = MeasureWidth();
            Repaint();
        }

        protected virtual int MeasureWidth()
        {
            int textWidth = string.IsNullOrEmpty(Caption) ? 0 : TextRenderer.MeasureText(Caption, CaptionFont).Width + TextGap;
            int iconWidth = Icon == null ? 0 : Icon.Width + IconGap;
            return Padding * 2 + IconGap + iconWidth + textWidth;
        }

        public override void Repaint()
        {
            HostControl.Invalidate();
        }

        private void OnHostPaint(object sender, PaintEventArgs e)
        {
            using (Brush brush = CreateFillBrush())
            {
                e.Graphics.FillRectangle(brush, HostControl.ClientRectangle);
            }
            DrawContent(e.Graphics);
        }

        /// <summary>
        /// Icon at the left, caption after it; both centred vertically.
        /// </summary>
        protected virtual void DrawContent(Graphics graphics)
        {
            int left = Padding + IconGap;
            if (Icon != null)
            {
                graphics.DrawImage(Icon, left, (HostControl.Height - Icon.Height) / 2, Icon.Width, Icon.Height);
                left += Icon.Width + IconGap;
            }
            Rectangle textBounds = new Rectangle(left, 0, Math.Max(0, HostControl.Width - left), HostControl.Height);
            TextRenderer.DrawText(graphics, Caption, CaptionFont, textBounds, TextColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }

        private void OnHostMouseEnter(object sender, EventArgs e)
        {
            IsHovered = true;
            UpdateColors();
            Repaint();
        }

        private void OnHostMouseLeave(object sender, EventArgs e)
        {
            IsHovered = false;
            UpdateColors();
            Repaint();
        }

        private void OnHostClick(object sender, EventArgs e)
        {
            // A clickable item runs its handler; being activatable only adds the checked highlight.
            if (!GetCanClick()) return;
            if (GetIsActivatable()) Toggle();
            else ClickHandler.Invoke(this, null);
        }
    }

    /// <summary>
    /// The same menu item with the caption first and the icon at the right.
    /// </summary>
    class RightImageMenuItemControl : EventSlot
    {
        public RightImageMenuItemControl(string text, Image icon, int iconSize) : base(text, icon, iconSize)
        {
        }

        protected override void DrawContent(Graphics graphics)
        {
            int right = HostControl.Width - Padding - IconGap;
            if (Icon != null)
            {
                right -= Icon.Width;
                graphics.DrawImage(Icon, right, (HostControl.Height - Icon.Height) / 2, Icon.Width, Icon.Height);
                right -= IconGap;
            }
            Rectangle textBounds = new Rectangle(Padding, 0, Math.Max(0, right - Padding), HostControl.Height);
            TextRenderer.DrawText(graphics, Caption, CaptionFont, textBounds, TextColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>
    /// Text item that can also work as an on/off switch: its checked state is the switch state,
    /// drawn as a knob on a track after the caption with the on or off caption.
    /// </summary>
    class ListItemControl : EventSlot
    {
        private string onCaption = App.StringTable.GetString3();
        private string offCaption = App.StringTable.GetString3();
        private Color onColor = Color.Green;
        private Color offColor = Color.Gray;
        private Color knobColor = Color.White;
        private bool isSwitch;

        public ListItemControl(string text, int height) : base(text, null, 0)
        {
            HostControl.Height = height;
        }

        public void SetOnCaption(string value)
        {
            onCaption = value;
            isSwitch = true;
        }

        public void SetOffCaption(string value)
        {
            offCaption = value;
            isSwitch = true;
        }

        public bool GetIsOn()
        {
            return IsChecked;
        }

        public void SetIsOn(bool value)
        {
            IsChecked = value;
            isSwitch = true;
            Repaint();
        }

        public void SetOnColor(Color value)
        {
            onColor = value;
        }

        public void SetOffColor(Color value)
        {
            offColor = value;
        }

        public void SetKnobColor(Color value)
        {
            knobColor = value;
        }

        private int TrackWidth()
        {
            return isSwitch ? HostControl.Height : 0;
        }

        protected override int MeasureWidth()
        {
            return base.MeasureWidth() + TrackWidth() + IconGap;
        }

        protected override void DrawContent(Graphics graphics)
        {
            base.DrawContent(graphics);
            if (!isSwitch) return;
            int trackWidth = TrackWidth();
            int trackHeight = HostControl.Height / 2;
            Rectangle track = new Rectangle(HostControl.Width - Padding - trackWidth, (HostControl.Height - trackHeight) / 2, trackWidth, trackHeight);
            using (Brush brush = new SolidBrush(IsChecked ? onColor : offColor))
            {
                graphics.FillRectangle(brush, track);
            }
            // The knob sits at the right end when on and at the left end when off.
            Rectangle knob = new Rectangle(IsChecked ? track.Right - track.Height : track.Left, track.Top, track.Height, track.Height);
            using (Brush brush = new SolidBrush(knobColor))
            {
                graphics.FillEllipse(brush, knob);
            }
            TextRenderer.DrawText(graphics, IsChecked ? onCaption : offCaption, CaptionFont, track, TextColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>
    /// Item hosting an existing control, such as a progress bar, in the item panel.
    /// </summary>
    class HostedControlItem : ItemBase
    {
        public HostedControlItem(Control control)
        {
            HostControl = control;
        }

        public override void Repaint()
        {
            HostControl.Invalidate();
        }
    }
}
