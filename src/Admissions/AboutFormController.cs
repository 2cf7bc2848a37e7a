/*
 * Fills a top bar's content area with a wrapping row of clickable tiles. Its one tile starts the
 * external program, or brings it forward, through the shared AppLauncher instance. The constructor
 * caches the content size before building, because the panel's maximum width is derived from it.
 */
using System;
using System.Windows.Forms;
using App.Controls;
using App.Navigation;

namespace Admissions
{
    class AboutFormController
    {
        private TopBar topBar;
        private int contentWidth;
        private int contentHeight;
        public AboutFormController(TopBar bar)
        {
            topBar = bar;
            // Width and height are read once here, so later resizing of the content control does
            // not change the panel's maximum width.
            contentWidth = bar.ContentControl.Width;
            contentHeight = bar.ContentControl.Height;
            bar.Title.Text = App.StringTable.vul();
            BuildContent();
        }
        private void BuildContent()
        {
            // A MaximumSize height of 0 leaves the height unbounded, so tiles wrap within
            // contentWidth - 24 and the panel grows downward.
            FlowLayoutPanel flws = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                MaximumSize = new System.Drawing.Size(contentWidth - 24, 0),
                Padding = new Padding(10),
            };
            topBar.ContentControl.Controls.Add(flws);
            // Clicking the tile calls LaunchOrActivate, which starts the process if none is
            // running and otherwise restores its existing window.
            flws.Controls.Add(CreateAppTile(ZenteVia.Properties.Resources.physics_lab_logo, App.StringTable.vum(), () => AppLauncher.GetInstance().LaunchOrActivate()));
        }
        private Control CreateAppTile(System.Drawing.Image image, string text, Action onClick)
        {
            int margin = 10;
            RoundedPanel panel = ControlFactory.CreateSpacer(300, 80);
            panel.Margin = new Padding(margin);
            PictureBox picture = new PictureBox() { Width = 64, Height = 64, SizeMode = PictureBoxSizeMode.Zoom, Image = image, Left = margin, Top = margin };
            panel.Controls.Add(picture);
            // The height is reset from the 80 given to the factory so that it fits the 64-pixel
            // picture plus a margin on each side, 84 in all.
            panel.Height = picture.Height + margin * 2;

            Label label = ControlFactory.CreateLabel(text, 0, 0, 0, 0, FontSet.MediumBoldFont);

            label.AutoSize = true;
            label.Left = picture.Right + margin;

            panel.Controls.Add(label);
            // Centering runs after the label is added so that its auto-sized height is used; for
            // example, a 20-pixel label sits at (84 - 20) / 2 = 32.
            label.Top = (panel.Height - label.Height) / 2;
            ControlFactory.MakeClickable(panel, onClick);
            return panel;
        }
        public void ShowContent(AnimationBase animation = null)
        {
            topBar.Close(animation);
        }
    }
}
