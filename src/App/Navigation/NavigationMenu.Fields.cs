using Dialogs;

namespace App.Navigation
{
    partial class NavigationMenu
    {
        /// <summary>
        /// Fields of NavigationMenu, shared by every file of this partial class.
        /// </summary>
        private EventSlot aalert;
        private EventSlot auser;
        private EventSlot awords;
        private EventSlot awordsearch;
        private EventSlot anotes;
        private EventSlot arank;
    }
}
