/*
 * Shows a lecture's text document in a read-only, vertically scrolling text box. BuildControls
 * creates the box, and Reset puts a fixed StringTable text in it. LoadMaterial starts a background
 * read of the lecture's content, runs it through the cleanup regex and then shows the result.
 */
using Admissions;
using Chat;
using Dialogs;
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace App.Pages
{
    class DocumentView : PageBase
    {
        private TextBox textBox;

        /// <summary>
        /// Built once for each page from StringTable's pattern and reused for every document this
        /// page loads.
        /// </summary>
        private Regex cleanupPattern = new Regex(StringTable.GetDocumentCleanupPattern());

        public DocumentView(PageHost host) : base(host)
        {

        }

        protected override void BuildControls()
        {
            textBox = new TextBox
            {
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Height = 700,
                Multiline = true,
                Font = FontSet.MediumFont,
                BackColor = System.Drawing.Color.White
            };
        }

        public override void Reset()
        {
            textBox.Text = StringTable.GetString3();
        }

        public override Control GetControl()
        {
            return textBox;
        }

        public override void Resize(int width, int height)
        {
            textBox.Width = width;
        }

        public override void LoadMaterial(LectureEntry lecture)
        {
            // The task is not awaited, so this returns as soon as LoadDocument reaches its first
            // await.
            LoadDocument(lecture);
        }

        private async Task LoadDocument(LectureEntry lecture)
        {
            // When the file is absent nothing changes: the text box keeps its current text and
            // progress is not set.
            if (File.Exists(lecture.PreferredPath()))
            {
                // Content is read on a thread-pool thread; when started from the UI thread, the
                // await resumes there, so the text box is set on the UI thread.
                string text = await Task.Run(() => lecture.Content());
                text = cleanupPattern.Replace(text, StringTable.GetDocumentCleanupReplacement());

                textBox.Text = text;

                // Reports full progress (100) to the host only after the cleaned text is on
                // screen.
                host.RefreshItem(100);
            }
        }
    }
}
