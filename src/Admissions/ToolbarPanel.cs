/*
 * Builds a toolbar strip with a fixed drop-down button and title label at the left and
 * caller-added icon buttons laid out from the right edge. The drop button opens an attached
 * ContextMenuBuilder just below itself. Added buttons get their horizontal position only in
 * SetWidth, so SetWidth must run after buttons are added and again whenever the available width
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenteVia.Properties;
using Dialogs;
using App.Navigation;
using App;
using Admissions;

namespace Admissions
{
    class ToolbarPanel
    {
        List<IconButton> buttons = new List<IconButton>();
        Panel panel;
        public Panel Panel
        { get { return panel; } }
        IconButton dropButton;
        public IconButton DropButton
        { get { return dropButton; } }
        Label titleLabel;
        public Label TitleLabel
        { get { return titleLabel; } }

        ContextMenuBuilder menu;
        public ContextMenuBuilder Menu
        { get { return menu; } }
        public ToolbarPanel()
        {
            BuildLayout();
        }

        private void BuildLayout()
        {
            panel = new Panel() { Width = 100, Height = 50 };
            int margin = 8;
            int top = 0;
            // The drop button shows only its down-arrow icon, placed at the left margin on the top
            // row.
            dropButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), 40, 32, 0, 0, Theme.SelectionColor, Resources.arrow_down1);
            dropButton.CornerRadius = 4;
            dropButton.ImageAlign = ContentAlignment.MiddleCenter;
            dropButton.Text = StringTable.GetString3();
            dropButton.SetIconOnly(true);
            dropButton.Top = top;
            dropButton.Left = margin;
            panel.Controls.Add(dropButton);
            // The title label matches the drop button's height and top and starts one margin to
            // its right.
            titleLabel = new Label() { Font = FontSet.MediumFont, TextAlign = ContentAlignment.MiddleLeft, Height = dropButton.Height, Left = dropButton.Right + margin, Top = dropButton.Top, Width = 100, ForeColor = Theme.DefaultTextColor, Text = StringTable.GetString3() };
            panel.Controls.Add(titleLabel);
            menu = new ContextMenuBuilder();
            // Panel height is the drop button's bottom plus the 8-pixel margin.
            panel.Height = dropButton.Bottom + margin;
            dropButton.Click += OnDropButtonClick;
        }
        public void AddControl(IconButton button)
        {
            buttons.Add(button);
            button.Top = 0;
            panel.Controls.Add(button);
            // Bringing the button to the front keeps it drawn above the title label where they
            // overlap.
            button.BringToFront();
        }
        public void SetWidth(int width)
        {
            // The given width is reduced by the panel's own left offset so the panel ends at that
            // width in its parent.
            width -= panel.Left;
            panel.Width = width;
            titleLabel.Width = width - titleLabel.Left - 8;
            int right = width;
            // Buttons are placed right to left in the order they were added, with 8 pixels between
            // them. With width 500 and 32-pixel buttons, the first gets Left 460 and the second
            // 420.
            foreach (IconButton button in buttons)
            {
                button.Left = right - button.Width - 8;
                right = button.Left;
            }
        }

        private void OnDropButtonClick(object sender, EventArgs e)
        {
            menu.ShowAt(dropButton, new Point(0, dropButton.Height));
        }
    }
}
