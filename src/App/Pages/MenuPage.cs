/*
 * Two simple pages. MenuPage shows an activate button that opens a checkout form and ignores the
 * loaded material. TextPage shows an entry's Category text under a fixed title and hides itself
 * when there is no category. Neither page keeps any per-entry state, so their Reset methods have
 * nothing to clear.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using App.Navigation;
using Chat;
using Dialogs;
using App;

namespace App.Pages
{
    /// <summary>
    /// Shows an activate button in an auto-sized, top-down flow panel. Loading material does not
    /// change this page.
    /// </summary>
    internal class MenuPage : PageBase
    {
        private FlowLayoutPanel panel;

        private IconButton activateButton;
        private System.Windows.Forms.Label messageLabel;
        
        public MenuPage(PageHost host) : base(host) {}

        public override void Reset()
        {
        }

        public override Control GetControl()
        {
            return this.panel;
        }

        public override void Resize(int width, int height)
        {
            // A maximum height of 0 means no height limit, so the auto-sized panel can grow
            // downward but never wider than the page.
            this.panel.MaximumSize = new Size(width, 0);
            this.messageLabel.MaximumSize = new Size(width - 50, 0);
        }

        public override void LoadMaterial(LectureEntry material)
        {
        }

        protected override void BuildControls()
        {
            panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.TopDown;
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // The same 20-px spacing serves as label padding and as the button's margin.
            Padding spacing = new Padding(20, 20, 20, 20);
            messageLabel = ControlFactory.CreateLabel(StringTable.xrb(), 0, 0, 0, 0, null);
            messageLabel.AutoSize = true;
            messageLabel.Padding = spacing;
            activateButton = ControlFactory.CreateClickableLabel(StringTable.uxp(), 120, 32, 0, 0, Theme.ButtonColor, ZenteVia.Properties.Resources.activateicon);
            activateButton.Margin = spacing;
            panel.Controls.Add(activateButton);
            activateButton.Click += delegate(object sender, EventArgs args)
            {
                // Each click constructs a new checkout form for the Navigator activity. The
                // reference is not kept.
                new CheckoutForm(ActivityNames.Navigator);
            };
        }
    }

    /// <summary>
    /// Shows a title and, below it, the entry's Category text. The whole panel is hidden when that
    /// text is empty.
    /// </summary>
    internal class TextPage : PageBase
    {
        private Panel panel;

        private System.Windows.Forms.Label descriptionLabel;

        public TextPage(PageHost host) : base(host) { }

        protected override void BuildControls()
        {
            int margin = 10;
            panel = new Panel();
            panel.AutoSize = true;
            System.Windows.Forms.Label titleLabel = ControlFactory.CreateLabel(StringTable.vzh(), margin, margin, 0, 0, FontSet.LargeBoldFont);
            titleLabel.ForeColor = Theme.SecondaryColor;
            panel.Controls.Add(titleLabel);
            // The description label's position is derived from the title's bottom edge plus the
            // 10-px margin.
            descriptionLabel = ControlFactory.CreateLabel(StringTable.GetString49(), titleLabel.Bottom + margin, margin, 10, 30, null);
            descriptionLabel.AutoSize = true;
            panel.Controls.Add(descriptionLabel);
        }

        public override void Reset()
        {
        }

        public override Control GetControl()
        {
            return this.panel;
        }

        public override void Resize(int width, int height)
        {
            panel.Width = width;
            // The wrap width keeps a margin equal to the label's Left on both sides. For example,
            // a width of 600 with Left 10 gives 580.
            descriptionLabel.MaximumSize = new Size(width - descriptionLabel.Left * 2, 0);
        }

        public override void LoadMaterial(LectureEntry material)
        {
            descriptionLabel.Text = material.Category;
            // Hides the title as well when the category is null or empty.
            panel.Visible = !string.IsNullOrEmpty(material.Category);
        }
    }
}
