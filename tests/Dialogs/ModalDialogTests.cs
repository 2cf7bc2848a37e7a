using System.Windows.Forms;
using Dialogs;
using Xunit;

namespace Tests.Dialogs
{
    public class ModalDialogTests
    {
        // Callers dismiss a dialog and then open their next one, over which Mono no longer closes
        // the dismissed dialog: it has to be off the screen when Dismiss returns.
        [Fact]
        public void A_dismissed_dialog_leaves_the_screen_at_once()
        {
            ModalDialog dialog = new ModalDialog { AnimateOnLoad = false };
            bool shownAfterDismiss = true;
            dialog.Shown += (sender, args) =>
            {
                dialog.Dismiss();
                shownAfterDismiss = dialog.Visible;
                dialog.DialogResult = DialogResult.Cancel;
            };
            dialog.ShowDialog();

            Assert.False(shownAfterDismiss);
        }
    }
}
