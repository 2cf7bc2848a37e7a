/*
 * Declares the item fields of the partial NavigationMenu class: six EventSlot entries, a
 * RightImageMenuItemControl user item and a HostedControlItem progress item.
 */
using App.Navigation;
using Dialogs;

namespace Chat
{
    internal partial class NavigationMenu
    {
        private EventSlot logOutItem;
        private RightImageMenuItemControl userItem;
        private EventSlot calculatorItem;
        private EventSlot bookmarkItem;
        private EventSlot reportErrorItem;
        private EventSlot dictionaryItem;
        private EventSlot botItem;
        private HostedControlItem progressItem;
    }
}
