/*
 * Builds a card panel with an avatar picture above a centred name label, starting from a default
 * user image and a StringTable name. Layout resizes the card and keeps the avatar square at the
 * card width minus 40, with the label directly below it. SetContent swaps in a new image and name.
 */
using Admissions;
using App;
using App.Navigation;
using System.Drawing;
using System.Windows.Forms;
using ZenteVia.Properties;

namespace Chat
{
    internal class UserCardPanel
    {
        private const int CardMargin = 20;
        protected Panel CardPanel;
        protected PictureBox AvatarBox;
        protected Label NameLabel;

        public Panel Card
        {
            get { return this.CardPanel; }
        }

        public UserCardPanel()
        {
            this.InitializeControls();
        }

        protected void InitializeControls()
        {
            this.CardPanel = new Panel();
            this.CardPanel.Width = 100;
            this.CardPanel.Height = 200;
            this.AvatarBox = new PictureBox();
            this.AvatarBox.Width = 100;
            this.AvatarBox.Height = 100;
            // Zoom keeps the image's aspect ratio inside the box.
            this.AvatarBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.AvatarBox.Top = 20;
            this.AvatarBox.Left = 20;
            this.AvatarBox.Image = (Image)Resources.user;
            this.CardPanel.Controls.Add((Control)this.AvatarBox);
            this.NameLabel = new Label();
            this.NameLabel.Left = 0;
            // The avatar's bottom is 20 + 100 = 120, so the label starts at 140, 20 pixels below
            // it.
            this.NameLabel.Top = this.AvatarBox.Bottom + 20;
            this.NameLabel.Width = 100;
            this.NameLabel.Height = 30;
            this.NameLabel.Font = FontSet.MediumBoldFont;
            this.NameLabel.ForeColor = Theme.DefaultTextColor;
            this.NameLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.NameLabel.Text = StringTable.GetString1961();
            this.CardPanel.Controls.Add((Control)this.NameLabel);
        }

        public void Layout(Size size, Point location)
        {
            this.CardPanel.Size = size;
            this.CardPanel.Location = location;
            // The avatar is square at the card width minus 40, e.g. a 200-wide card gives 160 by
            // 160. Left stays at 20, leaving 20 pixels on each side.
            this.AvatarBox.Width = size.Width - 40;
            this.AvatarBox.Height = this.AvatarBox.Width;
            this.NameLabel.Width = size.Width;
            // The label moves directly under the avatar, with no gap, unlike the 20-pixel gap set
            // at initialization.
            this.NameLabel.Top = this.AvatarBox.Bottom;
        }

        public void SetContent(string name, Image image)
        {
            this.AvatarBox.Image = image;
            this.NameLabel.Text = name;
        }
    }
}
