/*
 * Highlights one panel at a time by swapping background images. Select gives the previous panel
 * the normal image, gives the new panel the selected image and puts the new panel's Tag text in
 * the caption. Reset removes the highlight and resets the caption text.
 */
using System.Windows.Forms;
using App.Controls;
using System.Drawing;
using App.Navigation;
using App.Editors;
using App;

namespace Admissions
{
    class BackgroundSwitcher
    {
        private Image selectedImage;
        private Image normalImage;
        private Panel currentPanel;
        private Label captionLabel;
        public BackgroundSwitcher(Panel panel, Image selected, Image normal, Label caption)
        {
            currentPanel = panel;
            selectedImage = selected;
            normalImage = normal;
            captionLabel = caption;
        }

        public void Select(Panel panel)
        {
            currentPanel.BackgroundImage = normalImage;
            panel.BackgroundImage = selectedImage;
            currentPanel = panel;
            // The panel must have a Tag, since ToString is called on it.
            captionLabel.Text = panel.Tag.ToString();
        }

        public void Reset()
        {
            this.currentPanel.BackgroundImage = normalImage;
            this.captionLabel.Text = StringTable.GetString3();
        }
    }
}
