using Dialogs;

namespace App.Pages
{
    internal partial class LectureWindow
    {
        /// <summary>
        /// Menu items and the home slot, shared across LectureWindow's partial files.
        /// </summary>
        private RightImageMenuItemControl mTitleMenu;
        private RightImageMenuItemControl mNotesMenu;
        private RightImageMenuItemControl mLectureMenu;
        private EventSlot mHomeButton;
    }
}
