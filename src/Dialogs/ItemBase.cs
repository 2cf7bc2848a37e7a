/*
 * Holds the state and colours shared by clickable items drawn on a host control: caption, icon,
 * hover and checked flags, tooltip and spacing values. Subclasses supply HostControl and Repaint.
 * UpdateColors turns the flags and colour settings into FillColor and TextColor, which
 * CreateFillBrush and CreateTextBrush hand to the painting code. Toggle flips the checked state,
 * calls the click handler, recomputes the colours and repaints. A change of alignment asks the
 * owning layout panel to refresh its items.
 */
using Lib;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dialogs
{
    abstract class ItemBase
    {
        /// <summary>
        /// Set by subclasses. SetIsVisible, SetTipText and SetIsEnabled use it directly, so it must
        /// be assigned before any of them is called.
        /// </summary>
        protected Control HostControl;

        /// <summary>
        /// Called by SetIsEnabled and Toggle after their state changes.
        /// </summary>
        public abstract void Repaint();

        protected Color NormalBack;
        protected Color NormalFore;
        protected Color HoverBack;
        protected Color HoverFore;
        /// <summary>
        /// Color.Empty means there is no checked look, because UpdateColors applies the checked
        /// colours only when CheckedBack is not empty.
        /// </summary>
        protected Color CheckedFore = Color.Empty;
        protected Color CheckedBack = Color.Empty;
        /// <summary>
        /// Edge length in pixels that SetIcon scales new icons to; changing it later does not
        /// rescale an icon that is already set.
        /// </summary>
        public int IconSize = 30;

        protected string Caption;
        protected Image Icon;

        protected bool IsHovered;
        protected bool IsChecked;

        protected EventHandler ClickHandler;

        protected ItemAlignment Alignment;

        /// <summary>
        /// Computed by UpdateColors; these starting values are used until it first runs.
        /// </summary>
        protected Color FillColor = Color.DarkBlue;
        protected Color TextColor = Color.White;

        /// <summary>
        /// Owning panel, which may be null; only SetAlignment uses it here.
        /// </summary>
        public ItemLayoutPanel Layout;

        protected string TipText;
        private bool visible = true;

        protected int Gap = 40;
        protected int Padding;
        protected int IconGap = 5;
        protected int TextGap = 6;

        /// <summary>
        /// Alpha from 0 to 255 applied to the back colour: HoverAlpha while hovered, and
        /// NormalAlpha otherwise and while disabled. Color.FromArgb rejects values outside that
        /// range.
        /// </summary>
        protected int HoverAlpha = 160;
        protected int NormalAlpha = 32;

        protected Font CaptionFont = new Font(App.StringTable.GetString97(), 12, FontStyle.Bold);
        /// <summary>
        /// The constructor replaces this instance with a configured one.
        /// </summary>
        private ToolTip toolTip = new ToolTip();
        private bool enabled = true;
        private bool activatable = true;

        public bool GetIsChecked()
        {
            return IsChecked;
        }

        public int GetGap()
        {
            return Gap;
        }

        public void SetGap(int value)
        {
            Gap = value;
        }

        public int GetPadding()
        {
            return Padding;
        }

        public void SetPadding(int value)
        {
            Padding = value;
        }

        public int GetIconGap()
        {
            return IconGap;
        }

        public void SetIconGap(int value)
        {
            IconGap = value;
        }

        public int GetTextGap()
        {
            return TextGap;
        }

        public void SetTextGap(int value)
        {
            TextGap = value;
        }

        public bool GetIsVisible()
        {
            return visible;
        }

        /// <summary>
        /// Updates the host control as well, so the item shows or hides at once.
        /// </summary>
        public void SetIsVisible(bool value)
        {
            visible = value;
            HostControl.Visible = visible;
        }

        public string GetTipText()
        {
            return TipText;
        }

        /// <summary>
        /// A null or empty text clears every tooltip on this ToolTip instance. The constructor
        /// gives each item its own instance, so only this item's host is affected.
        /// </summary>
        public void SetTipText(string value)
        {
            TipText = value;
            if (!string.IsNullOrEmpty(TipText))
            {
                toolTip.SetToolTip(HostControl, TipText);
            }
            else
            {
                toolTip.RemoveAll();
            }
        }

        public int GetHoverAlpha()
        {
            return HoverAlpha;
        }

        public void SetHoverAlpha(int value)
        {
            HoverAlpha = value;
        }

        public int GetNormalAlpha()
        {
            return NormalAlpha;
        }

        public void SetNormalAlpha(int value)
        {
            NormalAlpha = value;
        }

        public ItemAlignment GetAlignment()
        {
            return Alignment;
        }

        /// <summary>
        /// When the item is attached to a panel, the panel reflows at once; before attachment the
        /// value is only stored.
        /// </summary>
        public void SetAlignment(ItemAlignment value)
        {
            Alignment = value;
            if (Layout != null)
            {
                Layout.RefreshItems();
            }
        }

        public EventHandler GetClickHandler()
        {
            return ClickHandler;
        }

        public void SetClickHandler(EventHandler value)
        {
            ClickHandler = value;
        }

        public Font GetCaptionFont()
        {
            return CaptionFont;
        }

        public void SetCaptionFont(Font value)
        {
            CaptionFont = value;
        }

        public ItemBase()
        {
            toolTip = new System.Windows.Forms.ToolTip
            {
                IsBalloon = false,
                UseAnimation = true,
                UseFading = true
            };
        }

        public Color GetNormalBack()
        {
            return NormalBack;
        }

        public void SetNormalBack(Color value)
        {
            NormalBack = value;
        }

        public Color GetNormalFore()
        {
            return NormalFore;
        }

        public void SetNormalFore(Color value)
        {
            NormalFore = value;
        }

        public Color GetHoverBack()
        {
            return HoverBack;
        }

        public void SetHoverBack(Color value)
        {
            HoverBack = value;
        }

        public Color GetHoverFore()
        {
            return HoverFore;
        }

        public void SetHoverFore(Color value)
        {
            HoverFore = value;
        }

        public Color GetCheckedBack()
        {
            return CheckedBack;
        }

        public void SetCheckedBack(Color value)
        {
            CheckedBack = value;
        }

        public Color GetCheckedFore()
        {
            return CheckedFore;
        }

        public void SetCheckedFore(Color value)
        {
            CheckedFore = value;
        }

        public string GetCaption()
        {
            return Caption;
        }

        public void SetCaption(string value)
        {
            Caption = value;
        }

        public Image GetIcon()
        {
            return Icon;
        }

        /// <summary>
        /// A null value clears the icon. Any other image is replaced by the result of resizing it
        /// to IconSize by IconSize, so GetIcon returns the resized image rather than the one passed
        /// in.
        /// </summary>
        public void SetIcon(Image value)
        {
            Icon = value == null ? value : App.Controls.ImageExtensions.ResizeImage(value, new System.Drawing.Size(IconSize, IconSize), false);
        }

        /// <summary>
        /// True only when a click handler exists and the item is enabled; the activatable flag
        /// plays no part.
        /// </summary>
        public bool GetCanClick()
        {
            return ClickHandler != null && enabled;
        }

        public bool GetIsEnabled()
        {
            return enabled;
        }

        /// <summary>
        /// Stores the flag and repaints, then enables or disables the host control so that it stops
        /// or resumes taking input.
        /// </summary>
        public void SetIsEnabled(bool value)
        {
            enabled = value;
            Repaint();
            HostControl.Enabled = value;
        }

        public bool GetIsActivatable()
        {
            return activatable;
        }

        public void SetIsActivatable(bool value)
        {
            activatable = value;
        }

        /// <summary>
        /// Example: an enabled, hovered item with an opaque red HoverBack and a HoverAlpha of 160
        /// gets FillColor ARGB(160,255,0,0) and HoverFore as its text colour. A disabled item
        /// ignores hover and checked state and gets NormalBack at NormalAlpha with NormalFore text.
        /// A checked item with CheckedBack set uses the checked colours instead, with CheckedBack's
        /// own alpha rather than either alpha setting.
        /// </summary>
        protected void UpdateColors()
        {
            if (!enabled)
            {
                FillColor = NormalBack;
                TextColor = NormalFore;
                FillColor = Color.FromArgb(NormalAlpha, FillColor);
                return;
            }

            FillColor = IsHovered ? HoverBack : NormalBack;
            TextColor = IsHovered ? HoverFore : NormalFore;
            FillColor = Color.FromArgb(IsHovered ? HoverAlpha : NormalAlpha, FillColor);
            if (CheckedBack != Color.Empty && IsChecked)
            {
                FillColor = CheckedBack;
                TextColor = CheckedFore;
            }
        }

        public Control GetHostControl()
        {
            return HostControl;
        }

        /// <summary>
        /// Each call creates a new brush, and the caller must dispose it.
        /// </summary>
        public Brush CreateFillBrush()
        {
            return new SolidBrush(FillColor);
        }

        public Brush CreateTextBrush()
        {
            return new SolidBrush(TextColor);
        }

        /// <summary>
        /// A disabled item ignores the call entirely. Otherwise the checked flag flips before the
        /// handler runs, so the handler sees the new state through GetIsChecked and receives this
        /// item as sender with null event args. The colours are recomputed after the handler
        /// returns, so any colour settings the handler changes show in this repaint.
        /// </summary>
        public void Toggle()
        {
            if (!enabled)
            {
                return;
            }
            IsChecked = !IsChecked;
            if (ClickHandler != null)
            {
                ClickHandler.Invoke(this, null);
            }
            UpdateColors();
            Repaint();
        }
    }
}
