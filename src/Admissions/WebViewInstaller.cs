/*
 * Checks for the WebView2 runtime and, when it is missing, guides the user through downloading and
 * starting its installer. Each step is a confirmation dialog whose callback starts the next one.
 * OnDownloadConfirmed downloads the file into the user's documents folder while a small window
 * shows the progress, and PromptInstall then offers either to run the file or to retry. A retry
 * starts again from the availability check. The download location is kept in path, which
 * DownloadInstaller sets and the install step reads.
 */
using App;
using App.Editors;
using App.Navigation;
using AiChat;
using Dialogs;
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Admissions
{
    class WebViewInstaller
    {
        private Form owner;
        private string path;

        public WebViewInstaller(Form ownerForm)
        {
            owner = ownerForm;
        }

        public async void EnsureWebViewAsync()
        {
            // The check runs on a worker thread so the window stays responsive; when the runtime
            // is present, no dialog is shown.
            var isInstalled = await Task.Run(() => {
                return WebViewHost.IsWebView2Available();
            });
            if (!isInstalled) {
                ControlFactory.ShowMessageDialog(AppState.ApplyPlaceholders(StringTable.xss()), StringTable.vww(), StringTable.urs(), OnDownloadConfirmed, (System.Windows.Forms.Form)null);
                return;
            }
        }

        private void DownloadInstaller()
        {
            string fileName = StringTable.vwp();
            string downloadUrl = StringTable.vwq();
            var destDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // path is stored in the field because the install dialog's callback runs later and
            // needs the same location.
            path = Path.Combine(destDir, fileName);
            var progressForm = new Form()
            {
                Width = 600,
                Height = 120,
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                BackColor = Theme.BackgroundColor,
                ForeColor = Theme.BackgroundShade,
                StartPosition = FormStartPosition.CenterScreen
            };

            Label messageLabel = ControlFactory.CreateLabel(StringTable.vwr(), 0, 0, 0, 0, null);
            messageLabel.Width = progressForm.ClientSize.Width - 40;
            messageLabel.Left = 20;
            messageLabel.Top = 20;
            messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            messageLabel.ForeColor = Theme.BackgroundShade;
            progressForm.Controls.Add(messageLabel);

            ProgressBar progressBar = new ProgressBar()
            {
                Maximum = 100,
                Minimum = 0,
                Width = messageLabel.Width,
                Height = 40,
                Left = messageLabel.Left,
                Top = messageLabel.Bottom + 10,
            };

            progressForm.Controls.Add(progressBar);
            progressForm.Height = progressBar.Bottom + 60;
            progressForm.Show(owner);
            HttpHelper.DownloadFile(downloadUrl, path, (client, progress) => {
                if (progressForm == null) {
                    return;
                }
                messageLabel.Text = StringTable.xsr() + progress.ProgressPercentage.ToString() + StringTable.typ();
                progressBar.Value = progress.ProgressPercentage;
            }, (completed) => {
                if (progressForm != null) {
                    progressForm.Close();
                }
                if (completed.Cancelled) {
                    return;
                }
                PromptInstall(completed.Error == null);
            });
        }

        private void PromptInstall(bool downloaded = true)
        {
            // The file must also exist on disk, so a completion without an error but without a
            // file still leads to the retry dialog.
            if (downloaded && File.Exists(path)) {
                ControlFactory.ShowMessageDialog(StringTable.vws() + path + StringTable.GetString18(), StringTable.vwt(), StringTable.vwu(), OnInstallConfirmed, (System.Windows.Forms.Form)null);
                return;
            }
            ControlFactory.ShowMessageDialog(StringTable.vwv(), StringTable.vww(), StringTable.vwx(), OnRetryConfirmed, (System.Windows.Forms.Form)null);
        }

        private void OnDownloadConfirmed(ModalDialog dialog)
        {
            dialog.AnimateOnClose = false;
            DownloadInstaller();
        }

        private void OnInstallConfirmed(ModalDialog dialog)
        {
            dialog.AnimateOnClose = false;
            // Two processes are started, the first from StringTable strings placed around the path
            // and the second from the downloaded file itself.
            Process.Start(StringTable.vwy(), StringTable.vwz() + path + StringTable.tuv());
            Process.Start(path);
        }

        private void OnRetryConfirmed(ModalDialog dialog)
        {
            dialog.AnimateOnClose = false;
            // A retry goes back through the availability check, so if the runtime was installed in
            // the meantime the flow ends without another download.
            EnsureWebViewAsync();
        }
    }
}
