/*
 * Checks a server response for an available update, offers it in a modal, downloads the package to
 * a temp file with a progress window, then launches an installer and exits the app. The flow is
 * CheckForUpdate, then OfferUpdate, then DownloadUpdate, then PromptInstall, then InstallUpdate.
 * The update fields filled by CheckForUpdate and the download path set by DownloadUpdate carry
 * state between steps. Errors reach the user through ShowError, and the silent flag suppresses the
 * "no update" and "unavailable" messages, but not download errors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using App;
using App.Controls;
using Dialogs;
using AiChat;
using App.Navigation;
using NiceViews;
using Newtonsoft.Json;
using ZenteVia.Properties;
using IconButton = Dialogs.IconButton;

namespace Admissions
{
    class UpdateChecker
    {
        public const string AvailUpdateKey = "avail_update";
        public const string PathKey = "path";
        public const string SizeKey = "size";
        public const string RevisionKey = "revision";
        public const string VersionKey = "version";
        public const string NoteKey = "note";
        string updateUrl = StringTable.GetString3();
        long updateSize = 0;
        int updateRevision = 0;
        string updateVersion = StringTable.GetString3();
        string updateNote = StringTable.GetString3();

        string downloadPath = StringTable.GetString3();
        /// <summary>
        /// Set by CheckForUpdate and read again in OfferUpdate when the offer conditions fail.
        /// </summary>
        bool silent;
        ProgressBar progressBar;
        Label progressLabel;
        IconButton cancelButton;
        bool cancelled;
        WebClient webClient;
        Form owner;

        public UpdateChecker(Form owner)
        {
            this.owner = owner;
        }

        public void CheckForUpdate(bool isSilent)
        {
            silent = isSilent;
            ApiClient api = new ApiClient();
            // The check rides on the response to UploadPendingRecords; the update details come
            // from that response's payload.
            api.UploadPendingRecords(response =>
            {
                if (response.IsSuccess())
                {
                    try
                    {
                        if (response.HasKey(StringTable.AvailableUpdateKey()))
                        {
                            Dictionary<string, object> update = response.GetValue<Dictionary<string, object>>(StringTable.AvailableUpdateKey());
                            updateUrl = update[StringTable.GetString293()].ToString();
                            // Numeric values are converted through double first, so a number that
                            // arrives as either an integer or a floating value is accepted.
                            updateSize = Convert.ToInt64(Convert.ToDouble(update[StringTable.UpdateSizeKey()]));
                            updateVersion = update[StringTable.UpdateVersionKey()].ToString();
                            updateRevision = Convert.ToInt32(Convert.ToDouble(update[StringTable.UpdateRevisionKey()]));
                            updateNote = update[StringTable.UpdateNoteKey()].ToString();
                            OfferUpdate();
                        }
                        else if (!isSilent)
                        {
                            ShowError(StringTable.NoUpdateMessage());
                        }
                    }
                    catch (Exception)
                    {
                        if (!isSilent)
                        {
                            ShowError(StringTable.UpdateUnavailableMessage());
                        }
                    }
                }
                else
                {
                    if (!isSilent)
                    {
                        ShowError(response.GetMessage());
                    }
                }
            });
        }
        void OfferUpdate()
        {
            // An offer is shown only when all of these hold: the version matches
            // RegistryFolderName and is non-empty, the size is non-zero, the URL is non-empty, and
            // the revision is newer than the running VersionNumber.
            if (AppState.RegistryFolderName == updateVersion && !string.IsNullOrEmpty(updateVersion) && updateSize != 0 && !string.IsNullOrEmpty(updateUrl) && updateRevision > AppState.VersionNumber)
            {
                ModalDialog modal = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.LARGE);
                string sizeText = StringTable.GetString3();
                // Integer division truncates: 2,500,000 bytes shows as 2500 with the kilobyte
                // suffix, and 25,000,000 shows as 25 with the megabyte suffix.
                if (updateSize < 10000000)
                {
                    sizeText = (updateSize / 1000).ToString() + StringTable.KilobyteSuffix();
                }
                else
                {
                    sizeText = (updateSize / 1000000).ToString() + StringTable.MegabyteSuffix();
                }
                string noteText = StringTable.GetString3();
                if (!string.IsNullOrEmpty(updateNote))
                {
                    noteText = StringTable.NotePrefix() + updateNote;
                }
                string message = string.Format(StringTable.UpdateOfferFormat(), AppState.BuildVersionedKey(), updateVersion + StringTable.GetString18() + updateRevision.ToString(), sizeText, noteText);

                modal.AddLabel(message, false, ContentAlignment.MiddleCenter, 1, 1, false, StringTable.GetString3(), null).ForeColor = Color.Black;
                modal.Title = StringTable.UpdateTitle();
                modal.AddCancelButton(StringTable.GetString130());
                modal.PrependActionButton(StringTable.DownloadButtonText(), null, (sender, args) =>
                {
                    // The modal is dismissed first, and the download starts only after a 200 ms
                    // pause.
                    modal.Dismiss();
                    AsyncInvoker.RunThenAsync(() =>
                    {
                        Thread.Sleep(200);
                    },
                    () =>
                    {
                        DownloadUpdate();
                    });
                }, StringTable.GetString3()
                , StringTable.GetString3());
                if (owner == null)
                {
                    modal.ShowDialog();
                }
                else
                {
                    modal.ShowDialog(owner);
                }
            }
            else if (!silent)
            {
                ShowError(StringTable.UpdateUnavailableMessage());
            }
        }
        void DownloadUpdate()
        {
            // A random 16-character name in the temp folder avoids clashing with earlier
            // downloads.
            downloadPath = Path.Combine(Path.GetTempPath(), EnumerableExtensions.RandomString(16) + StringTable.ZipExtension());
            Form progressForm = CreateProgressForm();
            webClient = HttpHelper.DownloadFile(updateUrl, downloadPath, (client, args) =>
            {
                if (progressForm == null)
                {
                    return;
                }
                // Percentages from the download's progress events drive both the label text and
                // the 0-100 progress bar.
                progressLabel.Text = StringTable.DownloadingText() + args.ProgressPercentage.ToString() + StringTable.PercentSign();
                progressBar.Value = args.ProgressPercentage;
            },
            args =>
            {
                if (progressForm != null)
                {
                    progressForm.Close();
                }
                // A cancelled download deletes its partial file; a failure to delete is ignored.
                if (args.Cancelled)
                {
                    try
                    {
                        System.IO.File.Delete(downloadPath);
                    }
                    catch { }
                }
                else
                {
                    AsyncInvoker.RunThenAsync(() =>
                    {
                        Thread.Sleep(200);
                    },
                    () =>
                    {
                        // After a short pause, a download error is shown to the user, while
                        // success leads to the install prompt.
                        if (args.Error != null)
                        {
                            ShowError(args.Error.Message);
                        }
                        else
                        {
                            PromptInstall();
                        }
                    });
                }
            });
            // The progress window is modal and stays up until the completion callback closes it.
            if (owner == null)
            {
                progressForm.ShowDialog();
            }
            else
            {
                progressForm.ShowDialog(owner);
            }
        }
        Form CreateProgressForm()
        {

            Form form = new Form() { Width = 500, Height = 200, BackColor = Theme.SecondaryColor, FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterScreen };
            progressBar = new ProgressBar() { Width = 400, Height = 30, Minimum = 0, Maximum = 100, Value = 0, };
            form.Controls.Add(progressBar);
            progressBar.Left = (form.Width - progressBar.Width) / 2;
            // The bar is centred in the 500x200 form, and the label sits directly above it with
            // the same left edge.
            progressBar.Top = (form.Height - progressBar.Height) / 2;

            progressLabel = new Label() { Font = FontSet.MediumBoldFont, Width = 300, Height = 30, TextAlign = ContentAlignment.MiddleLeft, Text = StringTable.DownloadingText(), ForeColor = Color.White };
            form.Controls.Add(progressLabel);
            progressLabel.Left = progressBar.Left;
            progressLabel.Top = (progressBar.Top - progressLabel.Height);

            cancelButton = ControlFactory.CreateClickableLabel(StringTable.GetString130(), 100, 40, 0, 0, Theme.ButtonColor, null);
            // The cancel button is right-aligned with the bar, 20 pixels above the form's bottom.
            cancelButton.Left = progressBar.Right - cancelButton.Width;
            cancelButton.Top = form.Height - cancelButton.Height - 20;
            form.Controls.Add(cancelButton);
            cancelButton.Click += OnCancelClicked;
            return form;
        }
        void PromptInstall()
        {
            PopupDialog popup = new PopupDialog(null);
            popup.ShowMessage(StringTable.DownloadCompleteMessage(), StringTable.UpdateTitle(), StringTable.InstallButtonText(), null, OnInstallClicked, null, null, null);
        }
        void InstallUpdate()
        {
            Dictionary<string, string> arguments = new Dictionary<string, string>()
            {
                {StringTable.UpdateFileKey(),downloadPath },
                {StringTable.StartupPathKey(),Application.StartupPath},
                {StringTable.ExecutablePathKey(),Application.ExecutablePath },
                {StringTable.MenuColorKey(),AppState.MenuColor },
                {StringTable.LogoPathKey(),AppState.LogoFilePath },
                {StringTable.BaseUrlKey(),AppState.BuildBaseUrl() },
            };
            string json = JsonConvert.SerializeObject(arguments);
            // The whole JSON is wrapped in QuoteText with inner occurrences replaced by
            // EscapedQuoteText, so the installer receives it as a single command-line argument.
            json = StringTable.QuoteText() + json.Replace(StringTable.QuoteText(), StringTable.EscapedQuoteText()) + StringTable.QuoteText();
            string installerPath = Path.Combine(Application.StartupPath, AppState2.MachineId);
            string tempInstallerPath = Path.Combine(Path.GetTempPath(), EnumerableExtensions.RandomString(12) + StringTable.ExecutableExtension());
            // The installer is copied to a temp file with a random 12-character name, overwriting
            // any existing file, and run from there instead of from the startup folder.
            File.Copy(installerPath, tempInstallerPath, true);
            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo(tempInstallerPath, json) { Verb = StringTable.RunAsVerb() };
            process.StartInfo = startInfo;
            process.Start();
            // The application exits right after starting the installer and does not wait for it.
            Application.Exit();
        }

        private void ShowError(string message)
        {
            PopupDialog popup = new PopupDialog(null) { Owner = owner };
            popup.ShowMessage(message, StringTable.UpdateTitle(), StringTable.GetString129(), null, null, null, null, null);
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            // CancelAsync ends the download through the completion callback with Cancelled set,
            // which closes the window and deletes the file.
            cancelled = true;
            if (webClient != null)
            {
                webClient.CancelAsync();
            }
        }

        private void OnInstallClicked(object sender, EventArgs e)
        {
            InstallUpdate();
        }
    }
}
