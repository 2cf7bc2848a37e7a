using App.Navigation;

namespace Admissions
{
    /// <summary>
    /// A notice for the user: the program's message dialog with a title and a close button.
    /// </summary>
    static class NoticeDialog
    {
        public static void ShowNotice(string title, string message)
        {
            ControlFactory.ShowMessageDialog(message, title);
        }
    }
}
