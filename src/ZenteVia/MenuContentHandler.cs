/*
 * Builds a content area inside a host panel: a dark top bar with a back arrow and a centred title,
 * above a lower panel that hosts the menu being shown. Menus are looked up by MenuList in the
 * dictionary given to AddMenuHandles, which must be set before a menu is shown or the back arrow
 * is clicked on a real menu. ShowThisMenu empties the lower panel, runs the menu's before-show
 * hook, attaches its panel and then runs its shown hook. The back arrow runs the hidden hook and
 * resets the static CURRENT_MENU, which every instance shares.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Resources2;

namespace ZenteVia
{
    public class MenuContentHandler
    {
        /// <summary>
        /// A requested menu with no entry here makes the indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<MenuList, AllMenu> AllMenuHandle;

        private Panel ContentPanel, UpperParentPanel, ExtneralTopPanel, ExtneralBottomPanel, ExtneralDefaultPanel;

        // backarrow to TopBar
        private Image backImage;

        // orginal lowerPanel
        private Panel NewLowerPanel;

        // original upperpanel
        private Panel DefaultPanelTop;

        private int currentPosTop, currentPosLeft;

        // accessor to title, avoid internal use
        public Label titleBox;

        // public accessor to just lower panel!
        public Panel LowerPanel
        {
            get
            {
                return NewLowerPanel;
            }
        }

        // our constructor

        public MenuContentHandler(Panel holderParent, Panel otherH, Image back)
        {
            // The content panel is 20 pixels smaller than the host each way, so an 820x620 host
            // gives 800x600. LoadNextPagePanels runs last because it sizes the top bar and lower
            // panel from these dimensions.
            ContentPanel = new Panel();
            UpperParentPanel = holderParent;
            ExtneralTopPanel = otherH;
            ContentPanel.Width = UpperParentPanel.Width - 20;
            ContentPanel.Height = UpperParentPanel.Height - 20;
            ContentPanel.BackColor = UpperParentPanel.BackColor;
            ContentPanel.Top = 0;
            ContentPanel.Left = 0;
            ContentPanel.Visible = true;
            currentPosTop = 10;
            currentPosLeft = 10;
            ExtneralBottomPanel = ExtneralTopPanel; // top = bottom to start
            ExtneralDefaultPanel = ContentPanel;
            backImage = back;
            LoadNextPagePanels();
        }

        private const int titleheightratio = 10;
        private const double borderthickness = 0.1;

        /// <summary>
        /// The back arrow calls Menu_Hidden only for menus outside this list, so clicking it while
        /// NOMENU is current never reads the dictionary.
        /// </summary>
        public static MenuList[] fakeMenu = new MenuList[] { MenuList.NOMENU, MenuList.VIDEO_HELP, MenuList.ABOUT, MenuList.TOP_SCORE, MenuList.RESULT_HISTORY, MenuList.BOOKMARK, MenuList.FORCADOS, MenuList.GENERAL };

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

        public static MenuList CURRENT_MENU = MenuList.NOMENU;

        /// <summary>
        /// Asking for the menu that is already current returns early and leaves the title and panel
        /// unchanged. Only the back arrow's reset to NOMENU lets the same menu be shown again.
        /// Menu_Before_Show runs before the menu panel is attached, and Menu_Shown runs after.
        /// </summary>
        public void ShowThisMenu(MenuList aMenuName, string title = "")
        {
            if (CURRENT_MENU == aMenuName)
            {
                return;
            }

            CustomGraphics.ExtractImage(UpperParentPanel);
            titleBox.Text = title;
            CURRENT_MENU = aMenuName;
            // forget it and clear all
            ClearLowerPanel();
            // get menu handle
            AllMenu menu = AllMenuHandle[aMenuName];
            // add to panel
            menu.Menu_Before_Show();
            NewLowerPanel.Controls.Add(menu.parentPanel);
            // ready
            AllMenuHandle[CURRENT_MENU].Menu_Shown();
        }

        // when you have a child control, without any additional info in extraInfo
        public void ShowThisMenu(MenuList aMenuName, Control childControl, string title = "")
        {
            // Only the title and current menu are updated; nothing is added to the lower panel.
            if (CURRENT_MENU == aMenuName)
            {
                return;
            }

            titleBox.Text = title;
            CURRENT_MENU = aMenuName;
        }

        /// <summary>
        /// The child goes into the emptied lower panel, then parentPan is emptied so the content
        /// panel becomes its only child.
        /// </summary>
        public void OnStartTrans(Control parentPan, Control childPanel, object extraData)
        {
            ClearLowerPanel();
            NewLowerPanel.Controls.Add(childPanel);
            parentPan.Controls.Clear();
            parentPan.Controls.Add(ContentPanel);
        }

        public void OnStopTrans(Control parentPan, Control childPanel, object extraData)
        {
            ClearLowerPanel();
        }

        public void ClearLowerPanel()
        {
            Control.ControlCollection hello = NewLowerPanel.Controls;
            NewLowerPanel.Controls.Clear();
            foreach (var c in hello)
            {
                ((Control)c).Dispose();
            }
        }

        public void AddMenuHandles(Dictionary<MenuList, AllMenu> AllMenuHandles)
        {
            AllMenuHandle = AllMenuHandles;
        }

        public void LoadNextPagePanels()
        {
            int MainWidth, MainHeight;

            MainWidth = ContentPanel.Width;
            MainHeight = ContentPanel.Height;

            DefaultPanelTop = new Panel();
            DefaultPanelTop.Width = MainWidth;
            // The top bar is 10% of the content height, rounded. A height of 600 gives 60, leaving
            // a 540-pixel lower panel at Top 60.
            int tempHeight = Convert.ToInt32((MainHeight) * borderthickness);
            DefaultPanelTop.Height = tempHeight;

            DefaultPanelTop.Left = 0;
            DefaultPanelTop.Top = 0;
            DefaultPanelTop.Visible = true;
            DefaultPanelTop.BackColor = Palette.DarkBlue;

            NewLowerPanel = new Panel();
            NewLowerPanel.Width = MainWidth;
            int temp = MainHeight - tempHeight;
            NewLowerPanel.Height = temp;
            NewLowerPanel.Left = 0;
            NewLowerPanel.Top = tempHeight;
            NewLowerPanel.Visible = true;

            // back from menu to topbar
            PictureBox backPicture = new PictureBox();
            backPicture.Image = backImage;
            backPicture.SizeMode = PictureBoxSizeMode.Zoom;
            // The arrow is 80% of the bar height and 70% as wide, with equal padding used for both
            // Left and Top. A bar of 60 gives height 48, width Convert.ToInt32(33.6) = 34 and
            // padding (60-48)/2 = 6.
            int heightsize = Convert.ToInt32(tempHeight * 0.8);
            backPicture.Margin = new Padding(0);
            backPicture.BackColor = Color.Transparent;
            backPicture.Width = Convert.ToInt32(heightsize * 0.7);
            backPicture.Height = heightsize;
            int tempPad = (tempHeight - heightsize) / 2;
            backPicture.Left = tempPad;
            backPicture.Top = tempPad;
            backPicture.Visible = true;
            backPicture.Cursor = Cursors.Hand;
            // Hovering swaps in a tinted copy of the arrow, and leaving restores the untinted
            // backImage.
            backPicture.MouseEnter += (a, e) =>
            {
                ((PictureBox)a).Image = CustomGraphics.Tint(backImage, Palette.hoverComplementColor);
            };
            backPicture.MouseLeave += (a, e) =>
            {
                ((PictureBox)a).Image = backImage;
            };
            // This only runs the hidden hook and resets CURRENT_MENU; the lower panel's content
            // and the title stay as they are.
            backPicture.Click += (a, e) =>
            {
                PictureBox p = (PictureBox)a;
                if (!fakeMenu.Contains(CURRENT_MENU))
                {
                    AllMenuHandle[CURRENT_MENU].Menu_Hidden();
                }

                CURRENT_MENU = MenuList.NOMENU;
            };

            // title box adding

            titleBox = new Label()
            {
                BackColor = Color.Transparent,
                Left = 0,
                Height = heightsize,
                Top = backPicture.Top,
                Width = MainWidth,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Palette.titlecolor,
                Font = AppFonts.titlefont
            };

            // add into top
            DefaultPanelTop.Controls.Add(titleBox);
            DefaultPanelTop.Controls.Add(backPicture);

            // The title spans the whole bar, so it is sent behind the arrow to keep the arrow
            // visible and clickable.
            titleBox.SendToBack();

            // finally add to main
            ContentPanel.Controls.Add(DefaultPanelTop);
            ContentPanel.Controls.Add(NewLowerPanel);
        }

        /// <summary>
        /// Returns a new empty panel with the lower panel's width, height and Left, not attached to
        /// any parent.
        /// </summary>
        public Panel CloneLowerPanel()
        {
            Panel cln = new Panel();
            cln.Width = NewLowerPanel.Width;
            cln.Height = NewLowerPanel.Height;
            cln.Left = NewLowerPanel.Left;

            return cln;
        }
    }
}
