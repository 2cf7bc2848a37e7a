/*
 * Hosts the page for the selected side-menu entry inside a root panel. The root panel has a header
 * (menu icon and centred title) above a content area. The constructor sizes the root panel from
 * the host panel and builds the header. SetMenus must supply the pages before SelectMenu is
 * called. SelectMenu deactivates the current menu's page, clears the content area and adds the new
 * page's control. currentMenu is static and therefore shared by all instances. Clicking the menu
 * icon resets the current page unless its menu is listed in PersistentMenus, then returns to
 * NOMENU.
 */
using App.Controls;
using Dialogs;
using AiChat;
using App.Navigation;
using App.Editors;
using App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Admissions
{
    public class SideMenuPanel
    {
        private Dictionary<MenuList, MenuPageBase> menuPages;
        Panel rootPanel, hostPanel, sidePanel, previousSidePanel, previousRootPanel;
        Image menuIcon;
        Panel contentPanel, headerPanel;
        int marginLeft, marginTop;
        public Label TitleLabel;
        private const int Spacing = 10;
        /// <summary>
        /// Share of the root height given to the header. Example: a 500 px root gives a 50 px
        /// header and a 450 px content area.
        /// </summary>
        private const double HeaderRatio = 0.1;
        public Panel ContentArea()
        {
            return contentPanel;
        }

        public SideMenuPanel(Panel host, Panel side, Image icon)
        {
            rootPanel = new Panel();
            hostPanel = host;
            sidePanel = side;
            // The root is the host size minus Spacing on each side; a host of 800 x 600 gives 780
            // x 580.
            rootPanel.Width = hostPanel.Width - 2 * Spacing;
            rootPanel.Height = hostPanel.Height - 2 * Spacing;
            rootPanel.BackColor = hostPanel.BackColor;
            rootPanel.Top = 0;
            rootPanel.Left = 0;
            rootPanel.Visible = true;
            marginLeft = Spacing;
            marginTop = Spacing;
            previousSidePanel = sidePanel;
            previousRootPanel = rootPanel;
            menuIcon = icon;
            BuildHeader();
        }

        public void SelectMenu(MenuList menu, string title = "")
        {
            // Selecting the menu that is already current does nothing, so its page is not
            // reactivated.
            if (currentMenu == menu)
            {
                return;
            }

            ImageExtensions.CaptureControlImage(hostPanel);
            TitleLabel.Text = title;
            MenuPageBase previousPage;
            // TryGetValue allows a current menu with no registered page, such as NOMENU.
            if (menuPages.TryGetValue(currentMenu, out previousPage))
                previousPage.Deactivate();
            currentMenu = menu;
            ClearContent();
            // The requested menu must have a page in the map, or the indexer throws
            // KeyNotFoundException.
            MenuPageBase page = menuPages[menu];
            page.Activate();
            contentPanel.Controls.Add(page.MenuControl);
        }

        /// <summary>
        /// Changes only the title and currentMenu; the content area is not touched.
        /// </summary>
        public void SelectMenuWithControl(MenuList menu, Control control, string title = "")
        {
            if (currentMenu == menu)
            {
                return;
            }

            TitleLabel.Text = title;
            currentMenu = menu;
        }

        public void ShowContent(Control host, Control content, object state)
        {
            ClearContent();
            contentPanel.Controls.Add(content);
            // Clear removes the host's existing children without disposing them before the root
            // panel takes their place.
            host.Controls.Clear();
            host.Controls.Add(rootPanel);
        }

        public void HideContent(Control host, Control content, object state)
        {
            ClearContent();
        }

        public void ClearContent()
        {
            Control.ControlCollection controls = contentPanel.Controls;
            contentPanel.Controls.Clear();
            foreach (Control control in controls)
            {
                control.Dispose();
            }
        }

        public void SetMenus(Dictionary<MenuList, MenuPageBase> menus)
        {
            menuPages = menus;
        }

        /// <summary>
        /// Menus whose pages are left alone when the menu icon is clicked. Because NOMENU is
        /// included, a click while no menu is active does not index menuPages.
        /// </summary>
        public static MenuList[] PersistentMenus = new MenuList[] { MenuList.NOMENU, MenuList.VIDEO_HELP, MenuList.ABOUT, MenuList.TOP_SCORE, MenuList.RESULT_HISTORY, MenuList.BOOKMARK, MenuList.FORCADOS, MenuList.GENERAL };

        /// <summary>
        /// Static, so every SideMenuPanel sees and changes the same value.
        /// </summary>
        public static MenuList currentMenu = MenuList.NOMENU;

        public enum MenuList
        {
            NOMENU,
            PRACTICE,
            VOCABO,
            MATHTIPS,
            MATHSOLVER,
            ENGLISH_KIT,
            COLLECTIONS,
            VIDEO_HELP,
            ABOUT,
            TOP_SCORE,
            RESULT_HISTORY,
            BOOKMARK,
            FORCADOS,
            GENERAL
        }

        /// <summary>
        /// Lays out the header from the root size. Example: a 50 px header gives an icon 40 px high
        /// and 28 px wide, inset 5 px. The title spans the full header width and is sent behind the
        /// icon, so the text stays centred while the icon sits on top at the left.
        /// </summary>
        public void BuildHeader()
        {
            int width = this.rootPanel.Width;
            int height = this.rootPanel.Height;
            this.headerPanel = new Panel();
            this.headerPanel.Width = width;
            int headerHeight = Convert.ToInt32(height * HeaderRatio);
            this.headerPanel.Height = headerHeight;
            this.headerPanel.Left = 0;
            this.headerPanel.Top = 0;
            this.headerPanel.Visible = true;
            this.headerPanel.BackColor = Theme.BackgroundColor;
            this.contentPanel = new Panel();
            this.contentPanel.Width = width;
            int contentHeight = height - headerHeight;
            this.contentPanel.Height = contentHeight;
            this.contentPanel.Left = 0;
            this.contentPanel.Top = headerHeight;
            this.contentPanel.Visible = true;
            PictureBox menuButton = new PictureBox();
            menuButton.Image = this.menuIcon;
            menuButton.SizeMode = PictureBoxSizeMode.Zoom;
            int iconHeight = Convert.ToInt32(headerHeight * 0.8);
            menuButton.Margin = new Padding(0);
            menuButton.BackColor = Color.Transparent;
            menuButton.Width = Convert.ToInt32(iconHeight * 0.7);
            menuButton.Height = iconHeight;
            int iconOffset = (headerHeight - iconHeight) / 2;
            menuButton.Left = iconOffset;
            menuButton.Top = iconOffset;
            menuButton.Visible = true;
            menuButton.Cursor = Cursors.Hand;
            menuButton.MouseEnter += OnMenuIconEnter;
            menuButton.MouseLeave += OnMenuIconLeave;
            menuButton.Click += OnMenuIconClick;
            this.TitleLabel = new Label();
            this.TitleLabel.BackColor = Color.Transparent;
            this.TitleLabel.Left = 0;
            this.TitleLabel.Height = iconHeight;
            this.TitleLabel.Top = menuButton.Top;
            this.TitleLabel.Width = width;
            this.TitleLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.TitleLabel.ForeColor = Theme.SecondaryShade;
            this.TitleLabel.Font = FontSet.MediumBoldFont;
            this.headerPanel.Controls.Add(this.TitleLabel);
            this.headerPanel.Controls.Add(menuButton);
            this.TitleLabel.SendToBack();
            this.rootPanel.Controls.Add(this.headerPanel);
            this.rootPanel.Controls.Add(this.contentPanel);
        }

        /// <summary>
        /// Copies only size and Left; Top keeps its default of 0 instead of the header height.
        /// </summary>
        public Panel CloneContentPanel()
        {
            Panel clone = new Panel();
            clone.Width = this.contentPanel.Width;
            clone.Height = this.contentPanel.Height;
            clone.Left = this.contentPanel.Left;
            return clone;
        }

        private void OnMenuIconEnter(object sender, EventArgs e)
        {
            PictureBox icon = (PictureBox)sender;
            // Hovering shows a tinted version of the icon, and leaving restores the original
            // image.
            icon.Image = ImageExtensions.ApplyColorOverlay(this.menuIcon, Theme.BackgroundTint);
        }

        private void OnMenuIconLeave(object sender, EventArgs e)
        {
            PictureBox icon = (PictureBox)sender;
            icon.Image = this.menuIcon;
        }

        private void OnMenuIconClick(object sender, EventArgs e)
        {
            PictureBox icon = (PictureBox)sender;
            // A non-persistent current menu must have an entry in menuPages for its page to be
            // reset.
            if (!PersistentMenus.Contains(currentMenu))
                this.menuPages[currentMenu].Reset();
            currentMenu = MenuList.NOMENU;
        }
    }
}
