using System.Windows.Forms;

namespace Dialogs
{
    /// <summary>
    /// The program's HTML viewers (the WebView2 host and the script web browser), as the screens
    /// use them.
    /// </summary>
    internal interface ContentViewer
    {
        Control GetControl();

        void SetContent(string html, bool fitHeight);

        void UpdateLayout();
    }
}
