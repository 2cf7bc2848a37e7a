/*
 * Shows a small progress window and posts one file as a multipart request, then reports the
 * outcome through Completed. ShowProgress builds the window, shows it and starts UploadAsync
 * without awaiting it. RestSharp later calls WriteFile with the outgoing stream to produce the
 * request body, so the file is read and the bar is updated while the request is being sent.
 * WriteFile and the closing path share isClosed, fileStream and the cancellation source. Closing
 * the window, whether by the cancel button or otherwise, sets isClosed, and the next written chunk
 * then cancels the request.
 */
using App;
using App.Controls;
using App.Navigation;
using RestSharp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Admissions {
    class FileUploader {
        private Form progressForm = null;
        private ProgressBar progressBar = null;
        private System.Windows.Forms.Label statusLabel = null;
        private Button cancelButton = null;

        string filePath = StringTable.GetString3();
        string uploadUrl;
        string uploadTag = StringTable.GetString3();

        /// <summary>
        /// These are 1024 and 1048576 bytes; FormatSize divides by them with integer division, so
        /// the sizes it shows are truncated.
        /// </summary>
        int kilobyte = Convert.ToInt32(Math.Pow(2, 10));
        int megabyte = Convert.ToInt32(Math.Pow(2, 20));
        private CancellationTokenSource cancellation;

        private bool closeWhenDone = false;

        private double percent;

        private long fileSize;

        private string totalSizeText = StringTable.GetString3();
        private RestClient client;
        private Stream fileStream;
        private bool isClosed;

        public Action<ApiResponse> Completed;

        /// <summary>
        /// The length is read once here so the total size text is ready before the window appears;
        /// FileInfo.Length throws if the file does not exist, so the path must name an existing
        /// file.
        /// </summary>
        public FileUploader(string path, string url, string tag) {
            filePath = path;
            uploadUrl = url;
            uploadTag = tag;

            var info = new FileInfo(path);
            fileSize = info.Length;
            totalSizeText = FormatSize(fileSize);
        }

        public void ShowProgress(Form owner) {
            BuildForm();
            progressForm.Show(owner);
            // The task is not awaited, so ShowProgress returns as soon as the window is shown, and
            // results arrive only through Completed.
            UploadAsync();
        }

        private void BuildForm() {
            progressForm = new Form() {
                Width = 500,
                Height = 250,
                StartPosition = FormStartPosition.CenterScreen,
                FormBorderStyle = FormBorderStyle.FixedSingle,
                MaximizeBox = false,
            };

            // Maximum is 1000 so the bar can show tenths of a percent: RefreshProgress sets Value
            // to percent times 10.
            progressBar = new ProgressBar() {
                Width = 400,
                Left = 50,
                Height = 40,
                Top = 100,
                Minimum = 0,
                Maximum = 1000
            };
            progressForm.Controls.Add(progressBar);

            statusLabel = new System.Windows.Forms.Label() {
                Left = 50,
                Top = 50,
                AutoSize = true,
                Font = new Font(StringTable.GetString295(), 12, FontStyle.Regular),
                Text = StringTable.vxa(),
            };
            progressForm.Controls.Add(statusLabel);

            cancelButton = new Button() {
                Width = 80,
                Height = 30,
                Text = StringTable.GetString130(),
                Font = new Font(StringTable.GetString295(), 12, FontStyle.Regular),
                Top = progressForm.Height - 100,
                Left = progressForm.Width - 130
            };

            // add click event listener for cancel button
            cancelButton.Click += OnCancelClick;
            progressForm.Controls.Add(cancelButton);

            // add closing event listener to release the upload
            progressForm.FormClosing += OnFormClosing;
        }

        /// <summary>
        /// Sends one POST whose file part has a random base name plus the original extension, while
        /// the original name, extension and length travel as separate form fields keyed by
        /// StringTable values. Each outcome ends by invoking Completed: with the parsed body on
        /// success, with a parse-error response when the body cannot be read as described below,
        /// and with a generic failure response otherwise.
        /// </summary>
        async private Task UploadAsync() {
            client = new RestClient(uploadUrl);
            var request = new RestRequest(Method.POST);
            request.Timeout = 10000000;

            cancellation = new CancellationTokenSource();

            // generate name for file
            string name = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
            string originalName = Path.GetFileName(filePath);
            var info = new FileInfo(filePath);
            fileSize = info.Length;

            // RestSharp calls this delegate with the request stream when it writes the body, so
            // WriteFile streams the file in chunks instead of loading it into memory; the fileSize
            // passed as the part length must match what WriteFile writes.
            Action<System.IO.Stream> writer = WriteFile;
            request.AddFile(name, writer, name + Path.GetExtension(filePath), fileSize, StringTable.xst());
            request.AddParameter(StringTable.tjx(), uploadTag);
            request.AddParameter(StringTable.wdn(), originalName);
            request.AddParameter(StringTable.wsl(), Path.GetExtension(filePath));
            request.AddParameter(StringTable.xsu(), info.Length);
            var response = await client.ExecuteAsync(request, cancellation.Token);
            if (response.IsSuccessful) {
                if (progressForm != null) {
                    progressForm.Close();
                }
                try {
                    Dictionary<string, object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.Content);
                    // Indexing a missing key throws, which lands in the catch below and is
                    // reported as a parse error even though the HTTP call succeeded.
                    var success = Convert.ToBoolean(result[StringTable.wtb()]);
                    var message = result[StringTable.GetString83()].ToString();

                    var apiResponse = new ApiResponse(result);
                    Completed?.Invoke(apiResponse);
                    return;
                } catch (Exception) {
                    var parseError = new ApiResponse(false, StringTable.xsv());
                    Completed?.Invoke(parseError);
                    return;
                }
            }
            var failure = new ApiResponse(false, StringTable.xsw());
            Completed?.Invoke(failure);
        }

        /// <summary>
        /// Below 1024 bytes the size is shown in bytes, from 9 MiB up in whole MiB, and in between
        /// in whole KiB. Example: 5,000,000 bytes is under 9,437,184, so it becomes 4882 KiB, while
        /// 20,000,000 bytes becomes 19 MiB.
        /// </summary>
        private string FormatSize(long size) {
            if (size < kilobyte) {
                return size.ToString() + StringTable.tvd();
            } else if (size >= 9 * megabyte) {
                return (size / megabyte).ToString() + StringTable.vxb();
            }
            return (size / kilobyte).ToString() + StringTable.vxc();
        }

        private void RefreshProgress() {
            // The guard keeps a progress update queued before closing from writing to the closed
            // window's controls.
            if (isClosed) {
                return;
            }
            double rounded = Math.Round(percent, 2);
            // percent arrives from WriteFile as a whole number, so sentText is that share of the
            // total: at 42 percent of 307,200 bytes it is 129,024 bytes, shown as 126 KiB.
            string sentText = FormatSize(Convert.ToInt64((percent / 100) * fileSize));

            statusLabel.Text = string.Format(StringTable.vxd(), rounded, sentText, totalSizeText);
            // Clamping keeps Value within 0..1000, because ProgressBar throws on values outside
            // its range.
            progressBar.Value = Math.Max(0, Math.Min(progressBar.Maximum, Convert.ToInt32(percent * 10)));

            if (closeWhenDone) {
                progressForm.Close();
            }
        }

        /// <summary>
        /// Runs from FormClosing. Setting isClosed first makes WriteFile stop after its current
        /// chunk and makes RefreshProgress ignore late calls.
        /// </summary>
        private void Cleanup() {
            isClosed = true;
            if (fileStream != null) {
                fileStream.Close();
                fileStream.Dispose();
            }
            progressForm.Close();
        }

        private void OnCancelClick(object sender, EventArgs e) {
            // Cancelling before closing means the request is already aborted when the closing
            // handler runs Cleanup.
            cancellation.Cancel();
            progressForm.Close();
        }
        private void OnFormClosing(object sender, FormClosingEventArgs e) {
            Cleanup();
        }

        /// <summary>
        /// Copies the file in 128 KiB chunks and shrinks the last chunk to what remains. For
        /// 307,200 bytes the chunks are 131,072, 131,072 and 45,056 bytes, and integer division
        /// gives a percent of 42, 85 and 100 after each one.
        /// </summary>
        private void WriteFile(System.IO.Stream target) {
            int chunkSize = 1024 * 128;

            long written = 0;

            fileStream = File.OpenRead(filePath);
            while (written < fileSize) {
                if (fileSize - written < chunkSize) {
                    chunkSize = Convert.ToInt32((fileSize - written));
                }

                byte[] buffer = new byte[chunkSize];
                fileStream.Read(buffer, 0, chunkSize);
                target.Write(buffer, 0, chunkSize);

                written += chunkSize;
                // This is checked after each chunk, so once the window closes at most one more
                // chunk is written before the request is cancelled.
                if (isClosed) {
                    cancellation.Cancel();
                    return;
                }

                var progress = ((written * 100) / fileSize);
                percent = progress;
                // Invoke runs the update on the window's thread and waits for it to finish, so the
                // next chunk is written only after the label and bar have been refreshed.
                progressForm.Invoke(new MethodInvoker(OnProgress));
            }
        }

        private void OnProgress() {
            RefreshProgress();
        }
    }
}
