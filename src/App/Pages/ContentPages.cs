/*
 * Four pages show one kind of lecture material each inside a host: a centred save button, a
 * flashcard carousel, an HTML browser and a zoomed image. The base constructor calls
 * BuildControls, so each page's controls exist before the host calls GetControl, Resize,
 * LoadMaterial or Reset. LoadMaterial either stores the entry or loads its content, and then
 * reports progress to the host through RefreshItem, where 100 means the material is fully seen.
 * Reset clears what the last entry left behind so the same page object can show another entry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;
using Admissions;
using AiChat;
using App.Charts.Bars;
using App.Navigation;
using Chat;
using Dialogs;
using App;
using IconButton = Dialogs.IconButton;

namespace App.Pages
{
    /// <summary>
    /// Shows a single button that saves a copy of the entry's local file to a location the user
    /// picks.
    /// </summary>
    internal class DownloadPage : PageBase
    {
        private Panel panel;

        private IconButton downloadButton;

        private LectureEntry material;

        public DownloadPage(PageHost host) : base(host) {}

        protected override void BuildControls()
        {
            panel = new Panel();
            // Resize centres the 180x50 button against this fixed height, so the button's top is
            // (100 - 50) / 2 = 25.
            panel.Height = 100;
            int buttonWidth = 180;
            int buttonHeight = 50;
            downloadButton = ControlFactory.CreateClickableLabel(StringTable.xrd(), buttonWidth, buttonHeight, 0, 0, Theme.SelectionColor, ZenteVia.Properties.Resources.download);
            downloadButton.TextAlign = ContentAlignment.MiddleLeft;
            downloadButton.ReserveImageSpace = true;
            downloadButton.Font = FontSet.LargeBoldFont;
            downloadButton.ImageAlign = ContentAlignment.MiddleLeft;
            panel.Controls.Add(downloadButton);
            downloadButton.Click += new EventHandler(OnDownloadClicked);
        }

        /// <summary>
        /// Does nothing until ShowMaterial has accepted an entry, or after Reset has cleared it.
        /// </summary>
        private void SaveMaterialAs()
        {
            if(material == null)
            {
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog();
            // Splices the entry's file extension twice into the filter built from StringTable
            // strings, so the dialog is tied to that one file type.
            dialog.Filter = StringTable.xre() + material.File.FileExtension + StringTable.xrf() + material.File.FileExtension + StringTable.ttw();
            // Cancelling the dialog exports nothing.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = dialog.FileName;
                material.ExportTo(fileName);
            }
        }

        public override void Reset()
        {
            this.material = null;
        }

        public override Control GetControl()
        {
            return this.panel;
        }

        public override void Resize(int width, int height)
        {
            panel.Width = width;
            // Horizontal centring, e.g. a width of 800 gives Left = (800 - 180) / 2 = 310.
            downloadButton.Left = (panel.Width - downloadButton.Width) / 2;
            downloadButton.Top = (panel.Height - downloadButton.Height) / 2;
        }

        public override void LoadMaterial(LectureEntry material)
        {
            ShowMaterial(material);
        }

        /// <summary>
        /// Accepts the entry only when its local file exists. Otherwise the previous entry, or null
        /// after Reset, stays in place and no progress is reported.
        /// </summary>
        private void ShowMaterial(LectureEntry material)
        {
            if(!File.Exists(material.LocalFilePath()))
            {
                return;
            }
            this.material = material;
            // Full progress is reported as soon as the file is present, because the page has
            // nothing further to view.
            this.host.RefreshItem(100);
        }

        private void OnDownloadClicked(object sender, EventArgs e)
        {
            SaveMaterialAs();
        }
    }

    /// <summary>
    /// Shows a flashcard entry's labels as carousel cards with previous and next buttons, and
    /// stores the current page and a view count in the lecture set's activity state.
    /// </summary>
    internal class SwipePage : PageBase
    {
        private CarouselPanel carousel;

        private IconButton nextButton;
        private IconButton previousButton;

        /// <summary>
        /// One player is reused for every swipe. PlaySwipeSound stops it before it swaps the
        /// stream, so sounds from quick clicks do not overlap.
        /// </summary>
        private SoundPlayer soundPlayer;

        public SwipePage(PageHost host) : base(host)
        {
            soundPlayer = new SoundPlayer();
        }

        public override void Reset()
        {
            carousel.Items.Clear();
            soundPlayer.Stop();
        }

        public override Control GetControl()
        {
            return this.carousel;
        }

        public override void Resize(int width, int height)
        {
            this.carousel.Width = width;
            // The height fills the space below the carousel's top offset and leaves a 20-pixel gap
            // at the bottom.
            this.carousel.Height = height - this.carousel.Top - 20;
        }

        public override void LoadMaterial(LectureEntry material)
        {
            // The task is not awaited, so LoadMaterial returns without waiting for it.
            LoadMaterialAsync(material);
        }

        private async Task LoadMaterialAsync(LectureEntry material)
        {
            material.LocalFilePath();
            // An entry that is not of the flashcard kind leaves the carousel as it was.
            if (material.IsFlashcardKind())
            {
                this.carousel.Items.Clear();
                this.carousel.Items.AddRange(material.Labels.Select((string label) =>
                {
                    TextItem item = new TextItem();
                    item.ftp(label);
                    return item;
                }));
                // Restores the saved 1-based page, capped at the card count. With 5 labels, a
                // saved 3 selects index 2. A saved 5 or 7 becomes 5, which equals the count, so it
                // restarts at page 1. A saved 0 or a negative page also restarts at 1.
                int page = Math.Min(this.host.GetLectureSet().GetActivityState().GetPageNumber(), material.Labels.Count);
                if (page == material.Labels.Count || page <= 0)
                {
                    page = 1;
                }
                this.carousel.SelectedIndex = page - 1;
                this.carousel.Invalidate();
            }
        }

        protected override void BuildControls()
        {
            carousel = new CarouselPanel();
            carousel.Font = new Font(StringTable.xrc(), 14f, FontStyle.Regular);
            carousel.ShadowSpread = 2;
            int buttonSize = 32;
            this.previousButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), buttonSize, buttonSize, 0, 0, Theme.ProgressLightColor, ImageCatalog.PreviousArrowImage());
            this.previousButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.nextButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), buttonSize, buttonSize, 0, 0, Theme.ProgressLightColor, ImageCatalog.ArrowRightImage());
            this.nextButton.ImageAlign = ContentAlignment.MiddleCenter;
            carousel.Controls.Add(this.previousButton);
            carousel.Controls.Add(this.nextButton);
            this.previousButton.Click += new EventHandler(OnPreviousClicked);
            this.nextButton.Click += new EventHandler(OnNextClicked);
            carousel.Resize += new EventHandler(OnCarouselResize);
        }

        /// <summary>
        /// Runs after every previous or next move. It stores the 1-based page and adds one view,
        /// then reports views / labels as a percentage with integer division, capped at 100. For
        /// example, 4 labels with 3 views gives 75, and with 5 views gives 125, which is reported
        /// as 100.
        /// </summary>
        private void UpdateProgress()
        {
            LectureEntry material = this.host.CurrentLecture();
            StudyProgress progress = this.host.GetLectureSet().GetActivityState();
            int page = this.carousel.SelectedIndex + 1;
            progress.SetPageNumber(page);
            progress.SetPageViewCount(progress.GetPageViewCount() + 1);
            int percent = 100 * progress.GetPageViewCount() / material.Labels.Count;
            // The updated state is written back to the lecture set before progress is reported.
            this.host.GetLectureSet().SetActivityState(progress);
            this.host.RefreshItem(Math.Min(100, percent));
        }

        private void PlaySwipeSound()
        {
            this.soundPlayer.Stop();
            this.soundPlayer.Stream = ZenteVia.Properties.Resources.swipe;
            this.soundPlayer.Play();
        }

        private void OnPreviousClicked(object sender, EventArgs e)
        {
            PlaySwipeSound();
            this.carousel.ShowPrevious();
            UpdateProgress();
        }

        private void OnNextClicked(object sender, EventArgs e)
        {
            PlaySwipeSound();
            this.carousel.ShowNext();
            UpdateProgress();
        }

        /// <summary>
        /// Keeps both buttons 10 px in from the side edges and centred vertically. In a 600x300
        /// client area with 32-px buttons, previous sits at (10, 134) and next at (558, 134).
        /// </summary>
        private void OnCarouselResize(object sender, EventArgs e)
        {
            int margin = 10;
            int width = carousel.ClientSize.Width;
            int height = carousel.ClientSize.Height;
            this.previousButton.Left = margin;
            this.previousButton.Top = (height - this.previousButton.Height) / 2;
            this.nextButton.Left = width - this.nextButton.Width - margin;
            this.nextButton.Top = (height - this.nextButton.Height) / 2;
        }
    }

    /// <summary>
    /// Renders an entry's content in a WebBrowser. Browser shortcuts are turned off, and script
    /// errors are suppressed so page scripts raise no error dialogs.
    /// </summary>
    internal class HtmlPage : PageBase
    {
        private System.Windows.Forms.WebBrowser browser;

        public HtmlPage(PageHost host) : base(host) { }

        protected override void BuildControls()
        {
            this.browser = new System.Windows.Forms.WebBrowser();
            this.browser.WebBrowserShortcutsEnabled = false;
            this.browser.ScriptErrorsSuppressed = true;
            this.browser.ScrollBarsEnabled = true;
            // The height stays fixed at 700, because Resize only sets the width.
            this.browser.Height = 700;
        }

        public override void Reset()
        {
            this.browser.DocumentText = StringTable.GetString3();
        }

        public override Control GetControl()
        {
            return this.browser;
        }

        public override void Resize(int width, int height)
        {
            this.browser.Width = width;
        }

        public override void LoadMaterial(LectureEntry material)
        {
            LoadHtmlAsync(material);
        }

        /// <summary>
        /// The content is read on the thread pool. When LoadMaterial is called on the UI thread,
        /// the await resumes there, so DocumentText and RefreshItem are set on that thread. If the
        /// preferred file is missing, nothing loads and no progress is reported.
        /// </summary>
        private async Task LoadHtmlAsync(LectureEntry material)
        {
            if(File.Exists(material.PreferredPath()))
            {
                System.Windows.Forms.WebBrowser target = this.browser;
                string html = await Task.Run(() => material.Content());
                target.DocumentText = html;
                this.host.RefreshItem(100);
            }
        }
    }

    /// <summary>
    /// Shows an entry's image scaled with Zoom inside a box that is 700 px high and sized to the
    /// page width.
    /// </summary>
    internal class ImagePage : PageBase
    {
        private PictureBox imageBox;

        public ImagePage(PageHost host) : base(host) { }

        protected override void BuildControls()
        {
            this.imageBox = new PictureBox();
            imageBox.SizeMode = PictureBoxSizeMode.Zoom;
            imageBox.Height = 700;
        }

        public override void Reset()
        {
            // The image is detached before it is disposed, so the PictureBox never holds a
            // disposed image.
            if(this.imageBox.Image != null)
            {
                Image image = imageBox.Image;
                imageBox.Image = null;
                image.Dispose();
            }
        }

        public override Control GetControl()
        {
            return this.imageBox;
        }

        public override void Resize(int width, int height)
        {
            this.imageBox.Width = width;
        }

        public override void LoadMaterial(LectureEntry material)
        {
            LoadImageAsync(material);
        }

        private async Task LoadImageAsync(LectureEntry material)
        {
            if(File.Exists(material.PreferredPath()))
            {
                // The stream is opened on the thread pool, and the image is decoded after the
                // await.
                Stream stream = await Task.Run(() => material.OpenStream(true));
                try
                {
                    // Copying into a new Bitmap frees the shown image from the stream it was
                    // decoded from, so that stream can be disposed afterwards.
                    using (Image loaded = Image.FromStream(stream))
                    {
                        this.imageBox.Image = new Bitmap(loaded);
                    }
                    stream.Dispose();
                }
                catch
                {

                }
                // A decoding failure is swallowed by the empty catch, and progress is still
                // reported as 100.
                this.host.RefreshItem(100);
            }
        }
    }
}
