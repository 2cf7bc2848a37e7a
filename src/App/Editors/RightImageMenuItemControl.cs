using System.Drawing;

namespace App.Editors
{
    /// <summary>
    /// An EventSlot whose icon is drawn to the right of the caption.
    /// </summary>
    internal class RightImageMenuItemControl : EventSlot
    {
        public RightImageMenuItemControl(string text, Image icon, int iconSize) : base(text, icon, iconSize)
        {
        }

        protected override bool IconOnRight()
        {
            return true;
        }
    }
}
