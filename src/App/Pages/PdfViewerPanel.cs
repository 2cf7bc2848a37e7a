/*
 * Shows a PDF lecture, tracks the furthest page reached and reads pages aloud one after another.
 * The outer panel is kept for the page's whole life, while each LoadMaterial first lets Reset
 * dispose the previous viewer and document, then builds a fresh PdfViewer with a trimmed toolbar
 * and a read-aloud button. OpenFileAsync opens the document stream off the UI thread and restores
 * the saved page. After that, scroll and mouse-wheel events save each page change and report a
 * percentage to host.RefreshItem. Reading aloud moves page by page through AudioService completion
 * callbacks and stops after the last page or when isSpeechEnabled is cleared.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using PdfiumViewer;
using ZenteVia.Properties;

namespace App.Pages
{
    // PdfViewerPanel : page for PDF files with page-by-page read aloud.
    internal class PdfViewerPanel : PageBase
    {
        private Panel pdfOuterContainer;
        private PdfViewer pdfViewerControl;
        private ToolStripItem speechToggleToolStripItem;
        private bool isSpeechEnabled;
        /// <summary>
        /// Menu offering the two start points for reading aloud; it is built again with each new
        /// viewer.
        /// </summary>
        private ContextMenuBuilder readAloudMenu;
        /// <summary>
        /// One-based page last saved for the current document, or -1 while none is loaded.
        /// UpdateReadPositionFromCurrentPage does nothing while it is negative, so scroll events
        /// during loading save nothing.
        /// </summary>
        private int currentlyReadingPageNumber = -1;

        public PdfViewerPanel(PageHost ctx) : base(ctx)
        {
        }

        protected override void BuildControls()
        {
            pdfOuterContainer = new Panel
            {
                Width = 200,
                Height = 400
            };
        }

        private void InitPdfViewerAndToolbar()
        {
            // Stops speech and disposes any previous viewer and document before the new viewer
            // replaces them.
            Reset();
            pdfViewerControl = new PdfViewer
            {
                Height = 400,
                ShowBookmarks = false,
                BorderStyle = BorderStyle.None
            };
            ((Control)pdfViewerControl).Click += OnViewerClick;
            pdfViewerControl.ZoomMode = PdfViewerZoomMode.FitWidth;
            ((CustomScrollControl)pdfViewerControl.Renderer).Scroll += OnViewerScroll;
            ((Control)pdfViewerControl.Renderer).MouseWheel += OnViewerMouseWheel;
            readAloudMenu = new ContextMenuBuilder();
            readAloudMenu.AddItem(StringTable.GetFirstPageMenuText(), Resources.current_page, new Action(ReadFromFirstPage), Keys.None);
            readAloudMenu.AddItem(StringTable.GetCurrentPageMenuText(), Resources.current_page, new Action(ReadFromCurrentPage), Keys.None);
            ToolStrip toolStripInPdfViewer = ((Control)pdfViewerControl).Controls
                .OfType<ToolStrip>()
                .FirstOrDefault();
            if (toolStripInPdfViewer != null)
            {
                foreach (ToolStripItem existingItem in toolStripInPdfViewer.Items)
                {
                    // Only built-in toolbar items whose name contains the filter string stay
                    // visible; the read-aloud button is then appended after them.
                    existingItem.Visible = existingItem.Name.Contains(StringTable.GetToolbarItemFilter());
                }
                toolStripInPdfViewer.Font = FontSet.MediumFont;
                speechToggleToolStripItem = toolStripInPdfViewer.Items.Add(
                    StringTable.GetReadAloudText(),
                    ImageExtensions.ApplyColorOverlay(Resources.speech_icon, Theme.LinkColor));
                speechToggleToolStripItem.ToolTipText = StringTable.GetReadAloudToolTip();
                speechToggleToolStripItem.Click += OnSpeechButtonClick;
                toolStripInPdfViewer.PerformLayout();
            }
            pdfOuterContainer.Controls.Add((System.Windows.Forms.Control)pdfViewerControl);
            pdfViewerControl.Dock = DockStyle.Fill;
        }

        private void UpdateReadPositionFromCurrentPage()
        {
            if (pdfViewerControl == null || pdfViewerControl.Document == null)
            {
                return;
            }
            if (currentlyReadingPageNumber < 0)
            {
                return;
            }
            _ = host.CurrentLecture().FlatName();
            // Renderer.Page is zero-based, while stored page numbers are one-based.
            int pageTheUserIsOnNow = pdfViewerControl.Renderer.Page + 1;
            // Only a change of page is written, so repeated scroll events on one page store
            // nothing.
            if (currentlyReadingPageNumber == pageTheUserIsOnNow)
            {
                return;
            }
            StudyProgress componentInfo = host.GetLectureSet().GetActivityState(null);
            currentlyReadingPageNumber = pageTheUserIsOnNow;
            componentInfo.SetPageNumber(currentlyReadingPageNumber);
            // The page view count keeps the highest page reached, so scrolling back does not lower
            // it.
            componentInfo.SetPageViewCount(Math.Max(componentInfo.GetPageViewCount(), currentlyReadingPageNumber));
            host.GetLectureSet().SetActivityState(componentInfo, null);
            // Integer percent of pages reached. Example: page 3 of 8 gives 300 / 8 = 37.
            host.RefreshItem(currentlyReadingPageNumber * 100 / pdfViewerControl.Document.PageCount);
        }

        public override void Reset()
        {
            currentlyReadingPageNumber = -1;
            if (isSpeechEnabled)
            {
                StopSpeechAndResetState();
            }
            pdfOuterContainer.Controls.Clear();
            if (pdfViewerControl != null)
            {
                if (pdfViewerControl.Document != null)
                {
                    pdfViewerControl.Document.Dispose();
                }
                pdfViewerControl.Dispose();
                // Nulling the field lets a pending OpenFileAsync see that its viewer is gone, so
                // it drops its stream.
                pdfViewerControl = null;
                GC.Collect();
            }
        }

        public override Control GetControl()
        {
            return pdfOuterContainer;
        }

        public override void Resize(int newWidthPx, int newHeightPx)
        {
            pdfOuterContainer.Width = newWidthPx;
            // Height never shrinks below the current height. Example: with the panel at 400 px and
            // a new height of 300, 300 - 70 = 230 loses to 400.
            pdfOuterContainer.Height = Math.Max(newHeightPx - 70, pdfOuterContainer.Height);
        }

        public override void LoadMaterial(LectureEntry fileEntry)
        {
            InitPdfViewerAndToolbar();
            _ = OpenFileAsync(fileEntry);
        }

        private void ToggleFloatingToolbarVisibility()
        {
            // Unregistered users get no read-aloud. While speech is on, the same button stops it
            // instead of opening the menu.
            if (!AppState.IsRegistered)
            {
                return;
            }
            if (isSpeechEnabled)
            {
                StopSpeechAndResetState();
                return;
            }
            // The menu opens at the cursor position converted into the viewer's client
            // coordinates.
            Point screenPos = ((Control)pdfViewerControl).PointToClient(Cursor.Position);
            readAloudMenu.ShowAt((Control)pdfViewerControl, screenPos);
        }

        private void JumpAndStartTtsOnPage(int pageNumberZeroBased = -1)
        {
            if (!(pdfViewerControl.Document is PdfDocument))
            {
                return;
            }
            // A value of -1 means start from the page currently shown.
            if (pageNumberZeroBased < 0)
            {
                pageNumberZeroBased = pdfViewerControl.Renderer.Page;
            }
            isSpeechEnabled = true;
            SetSpeechToggleLabel(isSpeechEnabled);
            ReadPdfPageAloudThenChainNext(pageNumberZeroBased);
        }

        private void ReadPdfPageAloudThenChainNext(int pageIndex)
        {
            // This is checked at every step, so clearing the flag ends the chain at the next page
            // boundary.
            if (!isSpeechEnabled)
            {
                return;
            }
            PdfDocument pdfDocument = pdfViewerControl.Document as PdfDocument;
            if (pdfDocument == null)
            {
                return;
            }
            int totalPageCount = pdfDocument.PageCount;
            if (pageIndex >= totalPageCount)
            {
                return;
            }
            // Moves the viewer to the page before it is spoken.
            pdfViewerControl.Renderer.Page = pageIndex;
            string extractedPageText = PreprocessPdfTextForTts(pdfDocument.GetPdfText(pageIndex));
            Action onPlaybackFinished = () =>
            {
                // After the last page, reading switches itself off and resets the button. Example:
                // with 3 pages and a start at index 1, pages 1 and 2 are read, then speech stops.
                if (pageIndex == totalPageCount - 1)
                {
                    isSpeechEnabled = false;
                    SetSpeechToggleLabel(isSpeechEnabled);
                    return;
                }
                pageIndex++;
                ReadPdfPageAloudThenChainNext(pageIndex);
            };
            // Pages without text move on at once, so a run of empty pages is walked through
            // synchronously.
            if (string.IsNullOrEmpty(extractedPageText))
            {
                if (onPlaybackFinished != null)
                {
                    onPlaybackFinished();
                }
                return;
            }
            AudioService.GetInstance().Speak(extractedPageText, onPlaybackFinished);
        }

        private static string PreprocessPdfTextForTts(string pageText)
        {
            if (string.IsNullOrEmpty(pageText))
            {
                // Null or empty text returns the StringTable.GetString3 string without splitting.
                return StringTable.GetString3();
            }
            StringBuilder stringBuilder = new StringBuilder();
            // Splits the text on the two separators and drops empty pieces. Each trimmed,
            // non-empty line is then appended with one of two joiners.
            string[] array = pageText.Split(new string[]
            {
                StringTable.GetLineSeparator(),
                StringTable.GetLineBreak()
            }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string current in array)
            {
                string text = current.Trim();
                if (text.Length != 0)
                {
                    stringBuilder.Append(text);
                    // Lines ending in either marker string or in an uppercase letter are followed
                    // by a line break; every other line is followed by the StringTable.GetString49
                    // string.
                    if (text.EndsWith(StringTable.GetString18()) || text.EndsWith(StringTable.GetSentenceEnding()) || char.IsUpper(text[text.Length - 1]))
                    {
                        stringBuilder.Append(StringTable.GetLineBreak());
                    }
                    else
                    {
                        stringBuilder.Append(StringTable.GetString49());
                    }
                }
            }
            return stringBuilder.ToString();
        }

        private void StopSpeechAndResetState()
        {
            isSpeechEnabled = false;
            // The flag is cleared before AudioService stops, so a completion callback that still
            // fires finds speech off and reads no further page.
            AudioService.GetInstance().Stop();
            SetSpeechToggleLabel(isSpeechEnabled);
        }

        private void SetSpeechToggleLabel(bool isActive)
        {
            if (isActive)
            {
                speechToggleToolStripItem.Text = StringTable.GetStopText();
                speechToggleToolStripItem.Image = ImageExtensions.ApplyColorOverlay(Resources.speech_icon, Theme.ButtonColor);
                return;
            }
            speechToggleToolStripItem.Text = StringTable.GetReadAloudText();
            speechToggleToolStripItem.Image = ImageExtensions.ApplyColorOverlay(Resources.speech_icon, Theme.LinkColor);
        }

        private void OnViewerClick(object sender, EventArgs e)
        {
            ((System.Windows.Forms.Control)pdfViewerControl).Focus();
        }

        private void OnViewerScroll(object sender, ScrollEventArgs e)
        {
            UpdateReadPositionFromCurrentPage();
        }

        private void OnViewerMouseWheel(object sender, MouseEventArgs e)
        {
            UpdateReadPositionFromCurrentPage();
        }

        private void ReadFromFirstPage()
        {
            JumpAndStartTtsOnPage(0);
        }

        private void ReadFromCurrentPage()
        {
            JumpAndStartTtsOnPage(-1);
        }

        private void OnSpeechButtonClick(object sender, EventArgs e)
        {
            ToggleFloatingToolbarVisibility();
        }

        private async Task OpenFileAsync(LectureEntry fileEntry)
        {
            if (File.Exists(fileEntry.PreferredPath()))
            {
                currentlyReadingPageNumber = -1;
                // Remembers which viewer this load targets, because Reset or a newer load may
                // replace the field during the await below.
                PdfViewer viewerForThisLoad = pdfViewerControl;
                Stream documentStreamOffUiThread = await Task.Run(() => fileEntry.OpenStream(true));
                // The viewer may have been replaced or reset while the stream was opening.
                if (pdfViewerControl == null || pdfViewerControl != viewerForThisLoad)
                {
                    documentStreamOffUiThread?.Dispose();
                    return;
                }
                pdfViewerControl.Document = PdfDocument.Load(documentStreamOffUiThread);
                StudyProgress fileInfo = host.GetLectureSet().GetActivityState(null);
                // Page 0 means the document was never opened, so page 1 is recorded as seen and
                // progress is reported at once.
                if (fileInfo.GetPageNumber() == 0)
                {
                    fileInfo.SetPageNumber(1);
                    currentlyReadingPageNumber = 1;
                    fileInfo.SetPageViewCount(Math.Max(fileInfo.GetPageViewCount(), currentlyReadingPageNumber));
                    host.GetLectureSet().SetActivityState(fileInfo, null);
                    host.RefreshItem(currentlyReadingPageNumber * 100 / pdfViewerControl.Document.PageCount);
                }
                else
                {
                    if (fileInfo.GetPageNumber() > 1)
                    {
                        // Saved pages are one-based; page 1 is left at the viewer's default
                        // position, so only later pages need a jump.
                        pdfViewerControl.Renderer.Page = fileInfo.GetPageNumber() - 1;
                    }
                    // Marks the restored page as current, so the next scroll saves only if the
                    // page changes.
                    currentlyReadingPageNumber = fileInfo.GetPageNumber();
                }
            }
        }
    }
}
