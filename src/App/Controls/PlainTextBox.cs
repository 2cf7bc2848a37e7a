using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>
    /// Plain text box used as the default inner control of SplitToggleControl.
    /// </summary>
    public class PlainTextBox : TextBox
    {
    }
}
