/*
 * Shows a text lecture read-only in a RichTextBox. LoadMaterial starts reading the file off the UI
 * thread without awaiting it, and Reset sets the box to the StringTable.GetString3 string.
 */
using System;
using System.Windows.Forms;
using Admissions;
using Chat;

namespace App.Pages
{
    // TextViewer : page for text-only files.
    internal class TextViewer : PageBase
    {
        private RichTextBox mainFileTextBoxUi;

        public TextViewer(PageHost ctx) : base(ctx)
        {
        }

        protected override void BuildControls()
        {
            mainFileTextBoxUi = new RichTextBox
            {
                ReadOnly = true,
                Height = 700
            };
        }

        public override void Reset()
        {
            mainFileTextBoxUi.Text = StringTable.GetString3();
        }

        public override Control GetControl()
        {
            return mainFileTextBoxUi;
        }

        public override void Resize(int newWidthPx, int newHeightPx)
        {
            // Only the width follows the host; the height stays at the 700 px set in
            // BuildControls.
            mainFileTextBoxUi.Width = newWidthPx;
        }

        public override void LoadMaterial(LectureEntry fileEntry)
        {
            _ = OpenFileAsync(fileEntry);
        }

        private async System.Threading.Tasks.Task OpenFileAsync(LectureEntry fileEntry)
        {
            // A missing file leaves the box unchanged, so it keeps whatever Reset or the last load
            // put there.
            if (!System.IO.File.Exists(fileEntry.PreferredPath()))
            {
                return;
            }
            string fileContentsOffUiThread = await System.Threading.Tasks.Task.Run(() => fileEntry.Content());
            mainFileTextBoxUi.Text = fileContentsOffUiThread;
        }
    }
}
