/*
 * Builds and runs the application's main window: a menu strip, a top navigation bar, a home panel
 * with a tile menu and an image carousel, a floating chat tile and a bottom sidebar. Each tile,
 * menu item and top-bar item leads to an Open... method, which builds a page on a TopBar over
 * PHolder and slides it in with the shared db transition. The constructor wires controls and
 * builds the tiles. MainForm_Load then applies colors, the registration banner, the chat tile and
 * the notification subscriptions, and Resize keeps the bar, PHolder and sidebar in place. Some
 * pages are cached in fields and reused, while others are rebuilt on every call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Navigation;
using App.Controls;
using App.Editors;
using Dialogs;
using AiChat;
using Chat;
using Admissions;
using IconButton = Dialogs.IconButton;
using ResultsPanel = Chat.ResultsPanel;
using UpdateChecker = Admissions.UpdateChecker;
namespace App.Navigation
{
    #region MainForm (form)
    /// <summary>
    /// Main window; its fields hold the home-screen helpers, the cached pages and the designer
    /// controls, which InitializeComponent creates.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Tracks the selected home tile; homeToolStripMenuItem_Click creates it before Load runs,
        /// and Home_MouseEnter clears its selection whenever the pointer enters the form or the
        /// home panels.
        /// </summary>
        TileSelectionTracker search;
        /// <summary>
        /// Carousel drawn on PBack2; Search_MouseActivity pauses and resumes it as PHeader1 loses
        /// or regains a parent, and MainForm_Closing releases it. Every use checks it for null.
        /// </summary>
        ImageCarousel DailyActiveUserMonitor;
        NavigationMenu topbar;
        /// <summary>
        /// Built once in the constructor on its own TopBar; OpenStats reuses it and
        /// RefreshDashboard refreshes it after settings are saved.
        /// </summary>
        ExamScreenPresenter customizeUI;
        /// <summary>
        /// These five pages are created on first open by OpenResults, OpenGames, OpenLiterature,
        /// OpenCupPage and OpenArchive and then kept, so their state survives between visits.
        /// </summary>
        SearchPanel consentbutton;
        GameHub livepanel;
        HtmlPanel games;
        TimelinePresenter matches;
        ClassManagerPanel searchquestion;
        /// <summary>
        /// db is passed to every page that slides in; db2 is only used by BackToHome. They are
        /// built with opposite signs, 1 and -1.
        /// </summary>
        AnimationBase db;
        AnimationBase db2;
        /// <summary>
        /// Floating tile in the bottom-right corner that opens the tutor chat; it is hidden while a
        /// chat is open.
        /// </summary>
        HoverIconPanel ChatBot;
        /// <summary>
        /// Home content (tiles, carousel, banner) inside PHolder; BackToHome transitions back to
        /// it.
        /// </summary>
        System.Windows.Forms.Panel PHeader1;
        System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Fixed 950×500 host for the home panel and for every page; SM_and_sizing centers it below
        /// the top bar.
        /// </summary>
        System.Windows.Forms.Panel PHolder;
        /// <summary>
        /// Set by ShowOverlay to the about page's content panel; DisposeOverlay disposes whatever
        /// it holds, so it must follow ShowOverlay.
        /// </summary>
        System.Windows.Forms.Panel PnlMC;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem newTestToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem onlineHelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem notesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem myProgressToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uploadedTestsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem homeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem testToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem examToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem pracTestToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem customizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        /// <summary>
        /// Top menu strip; its BackColorChanged event runs settopbarcolors, and the top bar is
        /// placed directly under its bottom edge.
        /// </summary>
        private System.Windows.Forms.MenuStrip PnlMS;
        private System.Windows.Forms.ToolStripMenuItem FI;
        private System.Windows.Forms.ToolStripMenuItem exitMI;
        private System.Windows.Forms.ToolStripMenuItem HM;
        private System.Windows.Forms.ToolStripMenuItem newTestStripMI;
        private System.Windows.Forms.ToolStripMenuItem uploadtestStripMI;
        private System.Windows.Forms.ToolStripMenuItem downloadsMI;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.FlowLayoutPanel FPanelLeftSub;
        private System.Windows.Forms.FlowLayoutPanel FPanelRight;
        private System.Windows.Forms.Panel PBack2;
        private System.Windows.Forms.Panel PBack1;
        private System.Windows.Forms.Label ExpireLBL;
        private System.Windows.Forms.PictureBox PB1;
        private System.Windows.Forms.TextBox ExpireTB;
        private System.Windows.Forms.ToolStripMenuItem pracTestMI;
        private System.Windows.Forms.ToolStripMenuItem chatbotStripMI;
        private System.Windows.Forms.ToolStripMenuItem groqAppHelpStripMI;
        private System.Windows.Forms.ToolStripMenuItem versionHelpStripMI;
        private System.Windows.Forms.ToolStripMenuItem otherAppsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem downloadMTest;
        private System.Windows.Forms.ToolStripMenuItem developerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showDevLogsToolStrip;
        private System.Windows.Forms.ToolStripMenuItem docsauthToolStripMI;
        private System.Windows.Forms.ToolStripMenuItem keepPortalSettingsCloseToolStripMenuItem;

        public MainForm()
        {
            // Must run first, because the lines below read PHolder, PnlMS and the menu items it
            // creates.
            InitializeComponent();
            topbar = new NavigationMenu();
            this.Controls.Add(topbar.GetPanel().GetRootControl());
            topbar.GetPanel().GetRootControl().Top = PnlMS.Bottom;
            ItemBase userItem = topbar.GetUserItem();
            // Delegate + appends topbaruser after the item's existing handler, so both run on
            // click; if there was no handler, the result is just the new one. The four items below
            // are wired the same way.
            userItem.SetClickHandler(userItem.GetClickHandler() + new EventHandler(topbaruser));
            ItemBase dictionaryItem = topbar.GetDictionaryItem();
            dictionaryItem.SetClickHandler(dictionaryItem.GetClickHandler() + new EventHandler(topbardictionary));
            ItemBase leaderboardItem = topbar.GetLeaderboardItem();
            leaderboardItem.SetClickHandler(leaderboardItem.GetClickHandler() + new EventHandler(topbarleaderboard));
            ItemBase bookmarkItem = topbar.GetBookmarkItem();
            bookmarkItem.SetClickHandler(bookmarkItem.GetClickHandler() + new EventHandler(topbarshownotify));
            ItemBase notifyItem = topbar.GetNotifyItem();
            notifyItem.SetClickHandler(notifyItem.GetClickHandler() + new EventHandler(topbarnotify));
            // TopBar defaults come from PHolder's designer size and must be set before any TopBar
            // is built, including objnew below and every PanelContainer call.
            TopBar.DefaultWidth = PHolder.Width;
            TopBar.DefaultHeight = PHolder.Height;
            // Each hover icon is derived from its normal icon, so the normal icon has to be
            // assigned first.
            TopBar.RightIconNormal = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.home, Theme.BackgroundShade);
            TopBar.RightIconHover = ImageExtensions.ApplyColorOverlay(TopBar.RightIconNormal, Theme.BackgroundTint);
            TopBar.LeftIconNormal = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.back_menu, Theme.BackgroundShade);
            TopBar.LeftIconHover = ImageExtensions.ApplyColorOverlay(TopBar.LeftIconNormal, Theme.BackgroundTint);

            // Interim title; RefreshTitle in MainForm_Load replaces it with tctitle.
            Text = AppState.BaseUrl + AppState.RegistryFolderName + StringTable.GetString18() + AppState.VersionNumber;
            PBack2.BackColor = Theme.BackgroundFaded;
            DailyActiveUserMonitor = new ImageCarousel(PBack2, AppState.CountryRecords, ControlPaint.Light(Theme.BackgroundColor, 0.98f), Theme.BackgroundColor);

            // This bar is built once and kept by customizeUI, unlike the bars that PanelContainer
            // builds fresh for each page.
            TopBar objnew = new TopBar(PHolder, true, true, true, false);
            objnew.RightInvoked = new EventHandler(BackToHome);
            customizeUI = new ExamScreenPresenter(objnew);
            Icon = AppState.AppIcon;
            // The formatted text is also reused by ShowOverlay as the about page's title.
            aboutToolStripMenuItem.Text = string.Format(StringTable.wyq(), AppState.BaseUrl);
            db = new ScaleTransition(1);
            db2 = new ScaleTransition(-1);
            // Builds the home tiles and sets the developer menu's visibility; it also creates the
            // search tracker that Home_MouseEnter depends on.
            homeToolStripMenuItem_Click();
            plugins();
            // An exam file name adds a separator and an item to the help menu that opens the file
            // with Process.Start. Any exception from starting it is swallowed, so the click never
            // throws.
            if (!string.IsNullOrEmpty(AppState.ExamFileName))
            {
                downloadsMI.DropDownItems.Add(new ToolStripSeparator());
                downloadsMI.DropDownItems.Add(new ToolStripMenuItem(StringTable.wyr(), null, (x, y) =>
                {
                    try
                    {
                        Process.Start(AppState.ExamFileName);
                    }
                    catch { }
                }));
            }
            // Records one usage count each time the window is constructed.
            UsageRepository.IncrementUsage(StringTable.wys());
            // Runs the update check at startup with the flag set to true; the help menu item runs
            // it with false.
            summaryPage(true);
            // Applied after the tiles and the top bar exist, so the recursive pass reaches them;
            // the sidebar is added afterwards.
            AppState2.ApplyFontRecursive(this);
            // The sidebar singleton is added last and brought to the front so it draws above
            // PHolder; SM_and_sizing pins it to the bottom edge.
            SidebarManager irak = SidebarManager.Instance();
            this.Controls.Add(irak.GetPanel().GetRootControl());
            irak.GetPanel().GetRootControl().BringToFront();
        }
        /// <summary>
        /// Static initializer: it is computed once when the type initializes, so later changes to
        /// these AppState values do not reach the title.
        /// </summary>
        static string tctitle = AppState.BaseUrl + StringTable.GetString49() + AppState.RegistryFolderName + StringTable.GetString18() + AppState.VersionNumber;
        #region Form load
        private void MainForm_Load(object x, EventArgs y)
        {
            this.Focus();
            if (!AppState.IsRegistered)
            {
                // Only unregistered users get this button in the PBack1 banner. The width grows by
                // 40 and the button is right-aligned 10 px from the edge: a 120-wide button
                // becomes 160 and sits at 947 - 160 - 10 = 777, centered vertically in the
                // 39-pixel banner.
                IconButton registerButton = ControlFactory.CreateClickableLabel(StringTable.uxp(), 0, 30, 0, 0, null, null);
                registerButton.FillColor = Theme.PanelBaseColor;
                registerButton.Font = FontSet.MediumBoldFont;
                registerButton.Width += 40;
                registerButton.Left = PBack1.Width - registerButton.Width - 10;
                registerButton.Top = (PBack1.Height - registerButton.Height) / 2;
                PBack1.Controls.Add(registerButton);
                registerButton.Click += new EventHandler(registerButton_Click);
                registerButton.Focus();
            }
            // Setting PnlMS.BackColor here raises BackColorChanged, which runs settopbarcolors to
            // style the menu items.
            Control_Colors();
            RefreshTitle();
            teacherOrganization();
            makeassmentOBj();
            // Updates the badge now, then hands RefreshNotifications to NotificationStore through
            // both idh and idi under one key; MainForm_Closing later calls both with no arguments.
            RefreshNotifications();
            NotificationStore.idh(StringTable.wyt(), new Action(RefreshNotifications));
            NotificationStore.idi(StringTable.wyt(), new Action(RefreshNotifications));
            // The score-update notices run only while KeyStore.ifh() returns 0, and each such run
            // is followed by KeyStore.ifi().
            if (KeyStore.ifh() == 0L)
            {
                ScoreNotifications.NotifyScoreUpdates();
                KeyStore.ifi();
            }
            if (DailyActiveUserMonitor != null)
            {
                DailyActiveUserMonitor.Restart();
            }
            // EnsureWebViewAsync is not awaited, so Load finishes without waiting for it.
            WebViewInstaller installer = new WebViewInstaller(this);
            installer.EnsureWebViewAsync();
            ProfileSettings.AutoUploadIfDue();
        }
        /// <summary>
        /// Returns a new bar on PHolder for each call; its right icon calls BackToHome, so every
        /// page built on it can return to the home panel.
        /// </summary>
        private TopBar PanelContainer()
        {
            return new TopBar(PHolder, true, true, false, false)
            { RightInvoked = new EventHandler(BackToHome) };
        }
        /// <summary>
        /// Slides from whatever PHolder currently shows back to PHeader1 using db2.
        /// </summary>
        private void BackToHome(object x, EventArgs y)
        {
            ControlTransition transition = new ControlTransition(PHolder, PHeader1, db2, null, null);
            transition.Start();
        }
        /// <summary>
        /// Wired to the form, PHolder, PHeader1 and FPanelLeftSub. It clears any tile selection and
        /// resumes the carousel when the pointer is on the home screen.
        /// </summary>
        private void Home_MouseEnter(object x, EventArgs y)
        {
            search.Deselect(null);
            if (DailyActiveUserMonitor != null)
            {
                DailyActiveUserMonitor.Resume();
            }
        }
        #endregion
        #region Sizing (Controls and Screen)
        /// <summary>
        /// Resize handler that lays out the top bar, PHolder and sidebar. Any exception during
        /// layout is swallowed, so the placements that already succeeded stay in effect.
        /// </summary>
        private void SM_and_sizing(object x, EventArgs y)
        {
            try
            {
                int CMwidth = ClientSize.Width;
                int CMHieht = ClientSize.Height;
                int PHolderWidth = PHolder.Width;
                int PHolderHeight = PHolder.Height;
                topbar.GetPanel().GetRootControl().Top = PnlMS.Bottom;

                topbar.GetPanel().GetRootControl().Left = 0;
                topbar.GetPanel().GetRootControl().Width = CMwidth;

                // Centers PHolder horizontally, and vertically within the area below the top bar.
                // With a 1920×1017 client and a bar bottom of 100: Left = (1920 - 950) / 2 = 485,
                // Top = (1017 - 500 - 100) / 2 + 100 = 308. A client smaller than PHolder gives
                // negative offsets.
                PHolder.Left = (CMwidth - PHolderWidth) / 2;
                PHolder.Top = ((CMHieht - PHolderHeight - topbar.GetPanel().GetRootControl().Bottom) / 2) + topbar.GetPanel().GetRootControl().Bottom;
                System.Windows.Forms.Control irak = SidebarManager.Instance().GetPanel().GetRootControl();
                irak.Width = CMwidth;
                // Keeps the sidebar flush with the bottom edge at its current height.
                irak.Top = CMHieht - irak.Height;

            }
            catch
            { }
        }

        #endregion
        #region Info dialogs
        private void NewTestStripMI_Click(object x, EventArgs y)
        {
            ShowInfoDialog();
        }
        /// <summary>
        /// Shows AppState.SelectedCountry in a popup; the lambda copies that same value to the
        /// clipboard when its button is used.
        /// </summary>
        public void ShowInfoDialog()
        {

            new PopupDialog(null) { Owner = this }.ShowMessage(AppState.SelectedCountry, StringTable.vhj(),
               StringTable.ucn(), StringTable.GetString10(), (sender, e) => { StringHelpers.CopyToClipboard(AppState.SelectedCountry); },
               null, null, null);
        }
        /// <summary>
        /// Registered users see the stored key with a copy action; everyone else gets a fixed
        /// message without an action. The key is read once, when the handler starts.
        /// </summary>
        private void uploadtest(object x, EventArgs y)
        {
            string shareKey = AppState.StoredKey;
            PopupDialog agt = new PopupDialog(null) { Owner = this };
            if (AppState.IsRegistered)
            {
                agt.ShowMessage(shareKey, StringTable.wyu(),
                    StringTable.ucn(), StringTable.GetString10(), (s, v) => { StringHelpers.CopyToClipboard(shareKey); },
                    null, null, null);
            }
            else
            {
                agt.ShowMessage(StringTable.wyv(),
                    StringTable.wyu(), StringTable.vdc(), null, null, null, null, null
                   );
            }
        }

        #endregion
        #region Closing
        /// <summary>
        /// Both close handlers just close the form, which runs MainForm_Closing and then FormClose.
        /// </summary>
        private void ExamToolStripMI_Click(object x, EventArgs y)
        {
            Close();
        }
        private void exitMI_Click(object x, EventArgs y)
        {
            Close();
        }
        #endregion
        #region About and overlay
        private void aboutToolStripMenuItem_Click(object x, EventArgs y)
        {
            ShowOverlay();
        }
        /// <summary>
        /// The three parameters are ignored; only the panel stored in PnlMC by ShowOverlay is
        /// disposed.
        /// </summary>
        public void DisposeOverlay(System.Windows.Forms.Control con, System.Windows.Forms.Control con2, object x)
        {
            PnlMC.Dispose();
        }
        #endregion
        #region Title
        /// <summary>
        /// The title becomes tctitle in both branches. The PBack1 banner is hidden only when the
        /// stored key differs from GetString3() and equals ActivationKey.ValidKey.
        /// </summary>
        public void RefreshTitle()
        {
            string s = AppState.StoredKey;

            if (s != StringTable.GetString3() && s == ActivationKey.ValidKey)
            {
                Text = tctitle;
                PBack1.Visible = false;
            }
            else
            {
                Text = tctitle;

            }
        }

        #endregion
        #region Form closing
        /// <summary>
        /// Tears down what the form started. The games are disposed only if the games page was ever
        /// opened, and the parameterless idh and idi calls pair with the subscriptions made in
        /// MainForm_Load.
        /// </summary>
        private void MainForm_Closing(object x, System.Windows.Forms.FormClosingEventArgs y)
        {
            if (livepanel != null)
            {
                livepanel.DisposeGames();
            }
            if (DailyActiveUserMonitor != null)
            {
                DailyActiveUserMonitor.Release();
            }
            ControlFactory.ReleaseAudioSession();
            NotificationStore.idh();
            NotificationStore.idi();

        }
        #endregion
        #region LeftMenu details


        /// <summary>
        /// Wired to PHeader1.ParentChanged rather than to a mouse event, so the sender is PHeader1.
        /// While it has no parent the carousel pauses, and once it is reattached the carousel
        /// resumes.
        /// </summary>
        private void Search_MouseActivity(object x, EventArgs y)
        {
            if ((x as System.Windows.Forms.Control).Parent == null)
            {
                if (DailyActiveUserMonitor != null)
                {
                    DailyActiveUserMonitor.Pause();
                }
            }
            else if (DailyActiveUserMonitor != null)
            {
                DailyActiveUserMonitor.Resume();
            }
        }
        /// <summary>
        /// Adds tiles in display order and then builds them. Five tiles are always added, and six
        /// more depend on AppState flags or on the launcher executable.
        /// </summary>
        private void homeToolStripMenuItem_Click()
        {
            search = new TileSelectionTracker();

            // The retry count is formatted with a format string from StringTable and shown in the
            // first tile's subtitle.
            string ExamDateString = AppState.RetryCount.ToString(StringTable.vbb());
            TileBuilder menu = new TileBuilder(FPanelLeftSub, search);
            menu.AddTile(AppState.ApplyPlaceholders(StringTable.wyw()), string.Format(StringTable.wyx(), ExamDateString),
                ZenteVia.Properties.Resources.practice, new EventHandler(SearchTable), false);
            if (AppState.HasTemplateFolder)
            {
                menu.AddTile(StringTable.vin(), StringTable.wyy(), ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.classroom, Color.White), new EventHandler(myscoretriggerclick), false);
            }
            menu.AddTile(StringTable.vwi(), StringTable.wyz(), ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.search, Color.White), new EventHandler(AllWeeks), false);

            menu.AddTile(StringTable.wza(), StringTable.wzb(), ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.result, Color.White), new EventHandler(yourUserStripMI), false);
            menu.AddTile(StringTable.vuo(), StringTable.wzc(), ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.trending, Color.White), new EventHandler(littopbartrigger), false);
            menu.AddTile(StringTable.vap(), StringTable.wzd(), ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.games, Color.White), new EventHandler(livepanelToolStrip_Click), false);
            if (AppState.HasCacheFolder)
            {
                menu.AddTile(AppState.ApplyPlaceholders(StringTable.wze()), StringTable.wzf(), ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.terms, Color.White), new EventHandler(viewformtriggerclick_stripmenu), false);
            }
            if (AppState.HasIndexFile)
            {
                menu.AddTile(AppState.ApplyPlaceholders(StringTable.vam()), StringTable.wzg(), ZenteVia.Properties.Resources.literature, new EventHandler(dysBooksToolStripMI_Click), false);
            }
            if (AppState.HasStatsFile)
            {
                menu.AddTile(AppState.ApplyPlaceholders(StringTable.vsc()), StringTable.wzh(), ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.cup, Color.White), new EventHandler(LoginStripMI_Click), false);
            }
            if (AppState.HasConfigFile)
            {
                menu.AddTile(StringTable.wml(), StringTable.wzi(), ZenteVia.Properties.Resources.find, new EventHandler(uploadsStripMI), false);

            }
            if (AppLauncher.GetInstance().CheckExecutableExists())
            {
                menu.AddTile(StringTable.vul(), StringTable.wzj(), ZenteVia.Properties.Resources.more_app, new EventHandler(processViewMI_Click), true);
            }
            // The leaderboard tile fills a spare slot only. With three optional tiles present
            // there are 8, so it is added as the ninth; with all six present there are 11 and it
            // is left out.
            if (menu.Count < 9)
            {
                menu.AddTile(StringTable.wll(), StringTable.wzk(), ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.ic_leaderboard, Color.White), new EventHandler(leaderboardTile_Click), false);
            }
            // The developer menu shows only when an exam folder exists.
            developerToolStripMenuItem.Visible = AppState.HasExamFolder;
            menu.BuildTiles();
        }

        #endregion
        #region Control Colors
        /// <summary>
        /// Applies the theme colors to the form and menu strip. The PnlMS color change in turn
        /// styles the menu items through settopbarcolors.
        /// </summary>
        private void Control_Colors()
        {
            BackColor = Theme.AccentColor;
            ForeColor = Theme.AccentShade;
            PnlMS.BackColor = Theme.SecondaryColor;
            PnlMS.ForeColor = Theme.SecondaryShade;

        }
        /// <summary>
        /// Registered users have the banner hidden. Everyone else gets it filled with orange-styled
        /// text, a formatted notice that includes the selected country, and the warning icon
        /// recolored orange.
        /// </summary>
        private void teacherOrganization()
        {
            if (AppState.IsRegistered)
            {
                PBack1.Visible = false;
            }
            else
            {
                ExpireLBL.Text = StringTable.wzl();
                ExpireTB.Text = string.Format(StringTable.wgq(), StringTable.vhj(),
                    AppState.SelectedCountry);
                ExpireTB.ForeColor = Theme.BackgroundShade;
                ExpireTB.BackColor = Color.Orange;
                PBack1.BackColor = Theme.BackgroundFaded;
                PB1.Image = ImageExtensions.ApplyColorOverlay(PB1.Image, Color.Orange);
                ExpireLBL.ForeColor = Theme.BackgroundColor;
            }
        }
        #endregion
        #region Plugins
        /// <summary>
        /// Adds one help-menu entry per ExtraSettings key, using the key as its text; all entries
        /// share pluginStripMI_Click. An empty dictionary hides the menu instead.
        /// </summary>
        private void plugins()
        {
            Dictionary<string, string> plugins = AppState.ExtraSettings;
            if (plugins.Count == 0)
            {
                otherAppsToolStripMenuItem1.Visible = false;
            }
            else
            {
                foreach (string ListName in plugins.Keys)
                {
                    otherAppsToolStripMenuItem1.DropDownItems.Add(ListName, null, pluginStripMI_Click);
                }
            }
        }
        private void pluginStripMI_Click(object x, EventArgs y)
        {
            // The clicked item's text is the dictionary key; if it is not present nothing happens,
            // otherwise the mapped value is passed to Process.Start.
            string pluginName = (x as System.Windows.Forms.ToolStripItem).Text;
            if (!AppState.ExtraSettings.ContainsKey(pluginName))
            {
                return;
            }

            Process.Start(AppState.ExtraSettings[pluginName]);
        }
        #endregion
        #region Topbar Colors
        /// <summary>
        /// Menu strip color
        /// </summary>
        private void settopbarcolors(object x, EventArgs y)
        {
            // Every top-level item that InitializeComponent puts in PnlMS is a ToolStripMenuItem,
            // so the cast in the loop holds.
            foreach (ToolStripMenuItem toolStripMenu in PnlMS.Items)
            {
                toolStripMenu.ForeColor = Theme.SecondaryShade;
                toolStripMenu.BackColor = Theme.SecondaryColor;
                toolStripMenu.DropDownOpened += new EventHandler(setDropDownOpenColor);
                toolStripMenu.DropDownClosed += new EventHandler(setDropDownCloseColor);
            }
        }
        /// <summary>
        /// Saves the item's current text color in Tag and switches to black while its dropdown is
        /// open; setDropDownCloseColor restores the saved color.
        /// </summary>
        private void setDropDownOpenColor(object x, EventArgs y)
        {
            (x as System.Windows.Forms.ToolStripItem).Tag = (x as System.Windows.Forms.ToolStripItem).ForeColor;
            (x as System.Windows.Forms.ToolStripItem).ForeColor = Color.Black;
        }
        /// <summary>
        /// Relies on Tag holding the Color saved by setDropDownOpenColor; the cast unboxes it.
        /// </summary>
        private void setDropDownCloseColor(object x, EventArgs y)
        {
            (x as System.Windows.Forms.ToolStripItem).ForeColor = (Color)(x as System.Windows.Forms.ToolStripItem).Tag;
        }
        #endregion
        #region Open practice test menu
        private void openPracticeTest(object x, EventArgs y)
        {
            // Information popup with left-aligned text.
            new PopupDialog(null) { Owner = this }.ShowMessage(UiStrings.ProviderLabel, StringTable.vom(),
                                      StringTable.GetString129(), null, null, null, null,
                                      ContentAlignment.MiddleLeft
                                      );
        }
        #endregion
        #region Chatbot options
        /// <summary>
        /// Places the chat tile 10 px inside the bottom-right corner and anchors it there so it
        /// follows resizes. With a 984×711 client and a 60×60 tile it lands at left 914, top 641.
        /// </summary>
        private void makeassmentOBj()
        {
            ChatBot = ControlFactory.CreateSquareTile(StringTable.wzm(), ZenteVia.Properties.Resources.bot_black);
            ChatBot.Click += new EventHandler(chat_bot_Click);
            this.Controls.Add(ChatBot);
            ChatBot.Top = this.ClientSize.Height - ChatBot.Height - 10;
            ChatBot.Left = this.ClientSize.Width - ChatBot.Width - 10;
            ChatBot.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            ChatBot.BringToFront();



        }
        private void chat_bot_Click(object x, EventArgs y)
        {
            // The tile stays hidden until the chat calls back through showChatBot.
            ChatBot.Hide();
            TutorChatStore.OpenCurrentChat(new Action(showChatBot));
        }
        private void showChatBot()
        {
            ChatBot.Show();
        }
        private void chatbotStripMI_Click(object x, EventArgs y)
        {
            // The confirm action deletes the user's data and restarts the application, so nothing
            // runs after it in this process.
            new PopupDialog(null) { Owner = this }.ShowMessage(StringTable.wzn(), StringTable.wzo(),
               StringTable.wzp(), StringTable.wzq(),
               (sender, e) =>
               {
                   AppState2.DeleteUserData();
                   Application.Restart();
               },
               null, null, null
               );
        }
        private void groqAppHelpStripMI_Click(object x, EventArgs y)
        {
            summaryPage(false);
        }
        private void summaryPage(bool J_M = false)
        {
            // Each call builds a new UpdateChecker and passes the flag through unchanged.
            UpdateChecker v = new UpdateChecker(this);
            v.CheckForUpdate(J_M);
        }
        private void versionHelpStripMI_Click(object x, EventArgs y)
        {
            // Shows the base URL, a separator string and the version number in a popup.
            new PopupDialog(null) { Owner = this }.ShowMessage(AppState.BuildBaseUrl() + StringTable.GetString18() + AppState.VersionNumber, StringTable.wzr(), StringTable.wea(),
              null, null, null, null, null
              );
        }
        #endregion
        #region Settings
        /// <summary>
        /// Assembles the registration form from region checks: the reg-no field for region A, the
        /// school field for any region, and the subjects field for A or B, so several fields can
        /// appear together. onSettingsSaved refreshes the dashboard.
        /// </summary>
        public void ShowSettingsPanel()
        {
            RegistrationForm chk = new RegistrationForm(false);
            if (AppState.IsRegionA())
            {
                chk.BuildRegNoField();
            }

            if (AppState.IsAnyRegion())
            {
                chk.BuildSchoolField();
            }

            if (AppState.IsRegionAOrB())
            {
                chk.BuildSubjectsField();
            }
            chk.ShowModal(true, new Action(onSettingsSaved), null);

        }
        #endregion
        #region Pages
        public void StartPractice()
        {

            // Fresh results page for each call, shown with db; reached from the results tile.
            ResultsPanel showboard = new ResultsPanel(PanelContainer());
            showboard.Show(db);

        }
        public void OpenLeaderboard()
        {
            // Builds a BookmarkPage shown with db; reached from the top-bar bookmark item through
            // topbarshownotify.
            BookmarkPage sea = new BookmarkPage(PanelContainer());
            sea.Refresh(db);
            UsageRepository.IncrementUsage(StringTable.wzs());


        }
        public void OpenTerms()
        {
            // A new LeaderboardView is shown through Close(db); both the top-bar leaderboard item
            // and the leaderboard tile lead here.
            LeaderboardView we = new LeaderboardView(PanelContainer());
            we.Close(db);
            UsageRepository.IncrementUsage(StringTable.wzt());
        }

        public void OpenStats()
        {
            // Reuses the presenter built in the constructor, so its state persists; reached from
            // the first home tile.
            customizeUI.NavigateSlide(db);
            UsageRepository.IncrementUsage(StringTable.wzu());
        }
        public void OpenClassroom()
        {
            // Fresh SearchForm for each call; reached from the tile wired to AllWeeks.
            SearchForm yh = new SearchForm(PanelContainer());
            yh.Activate(db);
            UsageRepository.IncrementUsage(StringTable.wzv());

        }
        public void OpenTrending()
        {

            // Fresh ResultsDashboard for each call; reached from the trending tile.
            ResultsDashboard lie = new ResultsDashboard(PanelContainer());
            lie.ShowReport(db);
            UsageRepository.IncrementUsage(StringTable.wzw());
        }
        public void OpenGames()
        {
            // The GameHub is created once and reused, and its bar is built with a different fourth
            // flag. Unlike most pages, opening it records no usage count.
            if (livepanel == null)
            {
                TopBar po = new TopBar(PHolder, true, true, true, true);
                po.RightInvoked = new EventHandler(BackToHome);
                livepanel = new GameHub(po);
            }
            livepanel.ShowPage(db);
        }
        public void OpenLiterature()
        {
            // The HTML is read from IndexFilePath on the first open only; the cached panel keeps
            // that text for later visits.
            if (games == null)
            {
                TopBar po = new TopBar(PHolder, true, true, true, false);
                po.LeftIcon.Visible = false;
                po.RightInvoked = new EventHandler(BackToHome);
                games = new HtmlPanel(po, System.IO.File.ReadAllText(AppState.IndexFilePath));
            }
            games.ShowPage(db);
            UsageRepository.IncrementUsage(StringTable.wzx());
        }
        public void OpenCupPage(string s = "")
        {
            int numBool;
            if (matches == null)
            {
                TopBar po = new TopBar(PHolder, true, true, true, false);
                po.RightInvoked = new EventHandler(BackToHome);
                matches = new TimelinePresenter(po);

            }
            // Only text that parses as an integer selects a round: "7" calls SelectRound(7) and
            // sets OnComplete to reset the scroller, while non-numeric text leaves the round
            // unchanged.
            if (int.TryParse(s, out numBool))
            {
                matches.SelectRound(numBool);
                matches.OnComplete = new System.Action(resetMatchesScroller);
            }

            matches.NavigateWith(db);
            UsageRepository.IncrementUsage(StringTable.wzy());
        }
        public void OpenFind()
        {
            // A new StatsPage is built each time; the nested initializer hides the bar's left
            // icon. Reached from the config-file tile.
            StatsPage forquickmanual = new StatsPage(new TopBar(PHolder, true, true, true, false)
            { RightInvoked = new EventHandler(BackToHome), LeftIcon = { Visible = false } });
            forquickmanual.Open(db);
            UsageRepository.IncrementUsage(StringTable.wzz());
        }
        public void OpenResults()
        {
            // The SearchPanel is kept after the first open; reached from the top-bar dictionary
            // item.
            if (consentbutton == null)
            {
                consentbutton = new SearchPanel(PanelContainer());
            }

            consentbutton.RefreshHost(db);
            UsageRepository.IncrementUsage(StringTable.xaa());
        }
        public void OpenGlossary()
        {
            // Fresh ResultsTreePanel for each call; reached from the cache-folder tile.
            ResultsTreePanel vf = new ResultsTreePanel(PanelContainer());
            vf.Refresh(db);
            UsageRepository.IncrementUsage(StringTable.xab());
        }
        public void OpenNotes()
        {
            // Registered users return at once. Its only caller, the register button, exists only
            // for unregistered users.
            if (AppState.IsRegistered) { return; }
            CheckoutForm log = new CheckoutForm(PanelContainer());
            log.NavigateHost(db);
        }
        public void OpenRecommendations()
        {
            // Fresh NotificationPanel for each call; reached from the top-bar notify item.
            NotificationPanel viewform = new NotificationPanel(PanelContainer());
            viewform.SetContent(db);
        }

        /// <summary>
        /// Displaying About panel
        /// </summary>
        public void ShowOverlay()
        {
            // Returns without building anything while the side menu's current entry is ABOUT.
            if (SideMenuPanel.currentMenu == SideMenuPanel.MenuList.ABOUT) { return; }

            TopBar og2 = PanelContainer();
            Size RPSize = og2.ContentControl.Size;

            // The page's content control becomes PnlMC, so DisposeOverlay can later dispose this
            // about content.
            PnlMC = og2.ContentControl as System.Windows.Forms.Panel;
            PnlMC.BackColor = Theme.WhiteColor;
            og2.Title.Text = aboutToolStripMenuItem.Text;
            int aboutheht = RPSize.Height;
            int Aboutwidth = RPSize.Width;
            int pad = 20;
            // Form image
            System.Drawing.Image im = AppState.LogoImage;
            System.Windows.Forms.PictureBox pic = new System.Windows.Forms.PictureBox();
            // The picture takes the left half minus padding, three quarters of the height,
            // centered vertically. For a 900×400 content area: 430×300 at top 50; the label sits
            // at left 450, 430 wide and 380 tall.
            pic.Width = Aboutwidth / 2 - pad;
            pic.Height = aboutheht * 3 / 4;
            pic.Top = (PnlMC.Height - pic.Height) / 2;
            pic.Visible = true;
            pic.BackgroundImage = im;
            pic.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            // Form Content
            System.Windows.Forms.Label text = new System.Windows.Forms.Label();
            // The label text is AppState.ApiEndpoint after placeholder substitution.
            string aboutContent = AppState.ApiEndpoint;
            aboutContent = AppState.ApplyPlaceholders(aboutContent);
            text.Text = aboutContent;
            text.BackColor = Color.Transparent;
            text.TextAlign = ContentAlignment.MiddleLeft;
            text.Top = 10;
            text.Left = pic.Width + pad;
            text.Height = PnlMC.Height - 2 * text.Top;
            text.Visible = true;
            text.Width = PnlMC.Width - pic.Width - 2 * pad;
            text.Font = FontSet.MediumFont;
            text.ForeColor = Theme.DarkPanelColor;
            PnlMC.Controls.Add(pic);
            PnlMC.Controls.Add(text);
            // Shows the page with db, the same call OpenTerms uses on its view.
            og2.Close(db);
            UsageRepository.IncrementUsage(StringTable.xac());
        }

        #endregion
        public void RefreshNotifications()
        {
            // Asks the store for the current count; notificationCheck redraws the badge with it.
            NotificationStore.idh(new Action<int>(notificationCheck));
        }

        private void library_load(object x, EventArgs y)
        {

        }
        public void RefreshDashboard()
        {
            // Does nothing if the presenter is null.
            if (customizeUI == null) { return; }
            customizeUI.RefreshSetup();
        }
        private void openfeedback(object x, EventArgs y)
        {

        }

        private void paint1(object x, PaintEventArgs y)
        {

        }
        private void paint(object x, PaintEventArgs y)
        {

        }
        public void OpenArchive(string s = "")
        {
            if (searchquestion == null)
            {
                // Created once and reused; the string argument is ignored, and each call navigates
                // the cached panel with db.
                TopBar po = new TopBar(PHolder, true, true, false, true);
                po.RightInvoked = new EventHandler(BackToHome);
                searchquestion = new ClassManagerPanel(po);

            }
            searchquestion.Navigate(db);
            UsageRepository.IncrementUsage(StringTable.xad());
        }

        #region Program Updates Details
        public void ResetTabs()
        {
            // Refreshes the top navigation bar.
            topbar.Refresh();
        }

        private void otherAppsToolStripMenuItem1_Click(object x, EventArgs y)
        {

        }
        #endregion
        #region More apps
        private void downloadMTest_Click(object x, EventArgs y)
        {
            // Opens the selection dialog for the more-apps item.
            ModalDialogs.ShowSelectionDialog();
        }
        #endregion
        #region Advance Dev options
        private void showDevLogsToolStrip_Click(object x, EventArgs y)
        {
            // A new ProfileSettings dialog is created for each click.
            ProfileSettings frm = new ProfileSettings();
            frm.ShowProfileDialog();

        }
        private void docsauthToolStripMI_Click(object x, EventArgs y)
        {
            ProfileSettings.OpenWebsite();

        }
        #endregion
        #region Process Details

        /// <summary>
        /// Fresh AboutFormController page for each call; reached from the launcher tile.
        /// </summary>
        private void showProcessDetails()
        {
            AboutFormController show_process = new AboutFormController(PanelContainer());
            show_process.ShowContent(db);
            UsageRepository.IncrementUsage(StringTable.xae());
        }

        #endregion
        #region Form closed and portal setting

        /// <summary>
        /// Runs after the form has closed and stops the launcher instance.
        /// </summary>
        private void FormClose(object sender, FormClosedEventArgs e)
        {
            AppLauncher.GetInstance().Stop();
        }


        private void keepPortalSettingsCloseToolStripMenuItem_Click(object x, EventArgs y)
        {
            // Flips the check mark and sets AppState2.IsRegistered to the opposite of the new
            // state: checking the item sets it to false, unchecking sets it to true.
            keepPortalSettingsCloseToolStripMenuItem.Checked = !keepPortalSettingsCloseToolStripMenuItem.Checked;
            AppState2.IsRegistered = !keepPortalSettingsCloseToolStripMenuItem.Checked;
        }

        private void downloadsMI_Click(object x, EventArgs y)
        {
        }

        #endregion
        #region Notification sideMenu

        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only when called from Dispose(), not from a finalizer.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout: PnlMS 42 px tall at the top; PHolder 950×500 holding PHeader1 with
        /// tiles on the left, the carousel panel on the right and the banner on top. Event handlers
        /// are attached after the property values, so setting PnlMS.BackColor here does not run
        /// settopbarcolors.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.PHolder = new System.Windows.Forms.Panel();
            this.PHeader1 = new System.Windows.Forms.Panel();
            this.FPanelLeftSub = new System.Windows.Forms.FlowLayoutPanel();
            this.FPanelRight = new System.Windows.Forms.FlowLayoutPanel();
            this.PBack2 = new System.Windows.Forms.Panel();
            this.PBack1 = new System.Windows.Forms.Panel();
            this.ExpireTB = new System.Windows.Forms.TextBox();
            this.PB1 = new System.Windows.Forms.PictureBox();
            this.ExpireLBL = new System.Windows.Forms.Label();
            this.fileToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.newTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.myProgressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadedTestsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.homeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pracTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.examToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.onlineHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.customizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.PnlMS = new System.Windows.Forms.MenuStrip();
            this.FI = new System.Windows.Forms.ToolStripMenuItem();
            this.exitMI = new System.Windows.Forms.ToolStripMenuItem();
            this.HM = new System.Windows.Forms.ToolStripMenuItem();
            this.newTestStripMI = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadtestStripMI = new System.Windows.Forms.ToolStripMenuItem();
            this.pracTestMI = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadsMI = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chatbotStripMI = new System.Windows.Forms.ToolStripMenuItem();
            this.groqAppHelpStripMI = new System.Windows.Forms.ToolStripMenuItem();
            this.versionHelpStripMI = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadMTest = new System.Windows.Forms.ToolStripMenuItem();
            this.keepPortalSettingsCloseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.otherAppsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.developerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showDevLogsToolStrip = new System.Windows.Forms.ToolStripMenuItem();
            this.docsauthToolStripMI = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.PHolder.SuspendLayout();
            this.PHeader1.SuspendLayout();
            this.FPanelRight.SuspendLayout();
            this.PBack1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PB1)).BeginInit();
            this.PnlMS.SuspendLayout();
            this.SuspendLayout();
            // 
            // PHolder
            // 
            this.PHolder.BackColor = System.Drawing.Color.Transparent;
            this.PHolder.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PHolder.Controls.Add(this.PHeader1);
            this.PHolder.Location = new System.Drawing.Point(12, 70);
            this.PHolder.Name = StringTable.xaf();
            this.PHolder.Size = new System.Drawing.Size(950, 500);
            this.PHolder.TabIndex = 3;
            this.PHolder.MouseEnter += new System.EventHandler(this.Home_MouseEnter);
            // 
            // PHeader1
            // 
            this.PHeader1.BackColor = System.Drawing.Color.Transparent;
            this.PHeader1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PHeader1.Controls.Add(this.FPanelLeftSub);
            this.PHeader1.Controls.Add(this.FPanelRight);
            this.PHeader1.Controls.Add(this.PBack1);
            this.PHeader1.Location = new System.Drawing.Point(0, 0);
            this.PHeader1.Name = StringTable.xag();
            this.PHeader1.Size = new System.Drawing.Size(950, 434);
            this.PHeader1.TabIndex = 3;
            this.PHeader1.MouseEnter += new System.EventHandler(this.Home_MouseEnter);
            this.PHeader1.ParentChanged += new System.EventHandler(this.Search_MouseActivity);
            // 
            // FPanelLeftSub
            // 
            this.FPanelLeftSub.Location = new System.Drawing.Point(0, 51);
            this.FPanelLeftSub.Name = StringTable.xah();
            this.FPanelLeftSub.Size = new System.Drawing.Size(507, 376);
            this.FPanelLeftSub.TabIndex = 19;
            this.FPanelLeftSub.Paint += new System.Windows.Forms.PaintEventHandler(this.paint1);
            this.FPanelLeftSub.MouseEnter += new System.EventHandler(this.Home_MouseEnter);
            // 
            // FPanelRight
            // 
            this.FPanelRight.Controls.Add(this.PBack2);
            this.FPanelRight.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.FPanelRight.Location = new System.Drawing.Point(514, 52);
            this.FPanelRight.Margin = new System.Windows.Forms.Padding(0);
            this.FPanelRight.Name = StringTable.xai();
            this.FPanelRight.Size = new System.Drawing.Size(436, 372);
            this.FPanelRight.TabIndex = 18;
            // 
            // PBack2
            // 
            this.PBack2.BackColor = System.Drawing.Color.Transparent;
            this.PBack2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PBack2.Location = new System.Drawing.Point(0, 0);
            this.PBack2.Margin = new System.Windows.Forms.Padding(0);
            this.PBack2.Name = StringTable.xaj();
            this.PBack2.Size = new System.Drawing.Size(432, 372);
            this.PBack2.TabIndex = 7;
            this.PBack2.Paint += new System.Windows.Forms.PaintEventHandler(this.paint);
            // 
            // PBack1
            // 
            this.PBack1.BackColor = System.Drawing.Color.White;
            this.PBack1.Controls.Add(this.ExpireTB);
            this.PBack1.Controls.Add(this.PB1);
            this.PBack1.Controls.Add(this.ExpireLBL);
            this.PBack1.Location = new System.Drawing.Point(0, 0);
            this.PBack1.Name = StringTable.xak();
            this.PBack1.Size = new System.Drawing.Size(947, 39);
            this.PBack1.TabIndex = 17;
            // 
            // ExpireTB
            // 
            this.ExpireTB.BackColor = System.Drawing.Color.FromArgb(192, 64, 0);
            this.ExpireTB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ExpireTB.Font = new System.Drawing.Font(StringTable.GetString25(), 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExpireTB.Location = new System.Drawing.Point(425, 7);
            this.ExpireTB.Name = StringTable.xal();
            this.ExpireTB.ReadOnly = true;
            this.ExpireTB.Size = new System.Drawing.Size(319, 47);
            this.ExpireTB.TabIndex = 4;
            this.ExpireTB.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ExpireTB.TextChanged += new System.EventHandler(this.library_load);
            // 
            // PB1
            // 
            this.PB1.Image = ZenteVia.Properties.Resources.warning;
            this.PB1.Location = new System.Drawing.Point(6, 3);
            this.PB1.Name = StringTable.xam();
            this.PB1.Size = new System.Drawing.Size(44, 32);
            this.PB1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PB1.TabIndex = 3;
            this.PB1.TabStop = false;
            // 
            // ExpireLBL
            // 
            this.ExpireLBL.Font = new System.Drawing.Font(StringTable.GetString25(), 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExpireLBL.Location = new System.Drawing.Point(59, 5);
            this.ExpireLBL.Name = StringTable.xan();
            this.ExpireLBL.Size = new System.Drawing.Size(323, 29);
            this.ExpireLBL.TabIndex = 0;
            this.ExpireLBL.Text = StringTable.xao();
            this.ExpireLBL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ExpireLBL.Click += new System.EventHandler(this.openfeedback);
            // 
            // fileToolStripMenuItem1
            // 
            this.fileToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newTestToolStripMenuItem,
            this.toolStripSeparator2,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem1.Name = StringTable.xap();
            this.fileToolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem1.Text = StringTable.xaq();
            // 
            // newTestToolStripMenuItem
            // 
            this.newTestToolStripMenuItem.Name = StringTable.xar();
            this.newTestToolStripMenuItem.Size = new System.Drawing.Size(338, 44);
            this.newTestToolStripMenuItem.Text = StringTable.xas();
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.BackColor = System.Drawing.Color.Blue;
            this.toolStripSeparator2.Name = StringTable.xat();
            this.toolStripSeparator2.Size = new System.Drawing.Size(335, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = StringTable.xau();
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(338, 44);
            this.exitToolStripMenuItem.Text = StringTable.xav();
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExamToolStripMI_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.myProgressToolStripMenuItem,
            this.uploadedTestsToolStripMenuItem});
            this.viewToolStripMenuItem.Name = StringTable.xaw();
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = StringTable.xax();
            // 
            // myProgressToolStripMenuItem
            // 
            this.myProgressToolStripMenuItem.Name = StringTable.xay();
            this.myProgressToolStripMenuItem.Size = new System.Drawing.Size(293, 44);
            this.myProgressToolStripMenuItem.Text = StringTable.xaz();
            // 
            // uploadedTestsToolStripMenuItem
            // 
            this.uploadedTestsToolStripMenuItem.Name = StringTable.xba();
            this.uploadedTestsToolStripMenuItem.Size = new System.Drawing.Size(293, 44);
            this.uploadedTestsToolStripMenuItem.Text = StringTable.wza();
            // 
            // homeToolStripMenuItem
            // 
            this.homeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.testToolStripMenuItem,
            this.pracTestToolStripMenuItem,
            this.toolStripSeparator4,
            this.examToolStripMenuItem});
            this.homeToolStripMenuItem.Name = StringTable.xbb();
            this.homeToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.homeToolStripMenuItem.Text = StringTable.xbc();
            // 
            // testToolStripMenuItem
            // 
            this.testToolStripMenuItem.Name = StringTable.xbd();
            this.testToolStripMenuItem.Size = new System.Drawing.Size(363, 44);
            this.testToolStripMenuItem.Text = StringTable.vhj();
            this.testToolStripMenuItem.Click += new System.EventHandler(this.NewTestStripMI_Click);
            // 
            // pracTestToolStripMenuItem
            // 
            this.pracTestToolStripMenuItem.Name = StringTable.xbe();
            this.pracTestToolStripMenuItem.Size = new System.Drawing.Size(363, 44);
            this.pracTestToolStripMenuItem.Text = StringTable.xbf();
            this.pracTestToolStripMenuItem.Click += new System.EventHandler(this.uploadtest);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = StringTable.xbg();
            this.toolStripSeparator4.Size = new System.Drawing.Size(360, 6);
            // 
            // examToolStripMenuItem
            // 
            this.examToolStripMenuItem.Name = StringTable.xbh();
            this.examToolStripMenuItem.Size = new System.Drawing.Size(363, 44);
            this.examToolStripMenuItem.Text = StringTable.xbi();
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.onlineHelpToolStripMenuItem,
            this.notesToolStripMenuItem});
            this.helpToolStripMenuItem.Name = StringTable.xbj();
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = StringTable.xbk();
            // 
            // onlineHelpToolStripMenuItem
            // 
            this.onlineHelpToolStripMenuItem.Name = StringTable.xbl();
            this.onlineHelpToolStripMenuItem.Size = new System.Drawing.Size(233, 44);
            this.onlineHelpToolStripMenuItem.Text = StringTable.xbm();
            // 
            // notesToolStripMenuItem
            // 
            this.notesToolStripMenuItem.Name = StringTable.xbn();
            this.notesToolStripMenuItem.Size = new System.Drawing.Size(233, 44);
            this.notesToolStripMenuItem.Text = StringTable.wwk();
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = StringTable.xbo();
            this.toolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
            this.toolStripMenuItem1.Text = StringTable.xaq();
            // 
            // customizeToolStripMenuItem
            // 
            this.customizeToolStripMenuItem.Name = StringTable.xbp();
            this.customizeToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.customizeToolStripMenuItem.Text = StringTable.xbq();
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = StringTable.xbr();
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.closeToolStripMenuItem.Text = StringTable.xav();
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = StringTable.xbs();
            this.toolStripSeparator1.Size = new System.Drawing.Size(160, 6);
            // 
            // PnlMS
            // 
            this.PnlMS.AccessibleRole = System.Windows.Forms.AccessibleRole.MenuBar;
            this.PnlMS.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(50)))), ((int)(((byte)(56)))));
            this.PnlMS.GripMargin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.PnlMS.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.PnlMS.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FI,
            this.HM,
            this.downloadsMI,
            this.otherAppsToolStripMenuItem1,
            this.developerToolStripMenuItem});
            this.PnlMS.Location = new System.Drawing.Point(0, 0);
            this.PnlMS.Name = StringTable.xbt();
            this.PnlMS.Size = new System.Drawing.Size(984, 42);
            this.PnlMS.TabIndex = 6;
            this.PnlMS.Text = StringTable.xbt();
            this.PnlMS.BackColorChanged += new System.EventHandler(this.settopbarcolors);
            // 
            // FI
            // 
            this.FI.BackColor = System.Drawing.Color.Transparent;
            this.FI.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitMI});
            this.FI.ForeColor = System.Drawing.Color.White;
            this.FI.Name = StringTable.xbu();
            this.FI.Size = new System.Drawing.Size(71, 38);
            this.FI.Text = StringTable.xaq();
            // 
            // exitMI
            // 
            this.exitMI.BackColor = System.Drawing.SystemColors.Control;
            this.exitMI.Image = ZenteVia.Properties.Resources.exiticon;
            this.exitMI.Name = StringTable.xbv();
            this.exitMI.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.exitMI.Size = new System.Drawing.Size(263, 44);
            this.exitMI.Text = StringTable.xav();
            this.exitMI.Click += new System.EventHandler(this.exitMI_Click);
            // 
            // HM
            // 
            this.HM.BackColor = System.Drawing.Color.Transparent;
            this.HM.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newTestStripMI,
            this.uploadtestStripMI,
            this.pracTestMI});
            this.HM.ForeColor = System.Drawing.Color.White;
            this.HM.Name = StringTable.xbw();
            this.HM.Size = new System.Drawing.Size(116, 38);
            this.HM.Text = StringTable.xbc();
            // 
            // newTestStripMI
            // 
            this.newTestStripMI.Name = StringTable.xbx();
            this.newTestStripMI.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.K)));
            this.newTestStripMI.Size = new System.Drawing.Size(462, 44);
            this.newTestStripMI.Text = StringTable.vhj();
            this.newTestStripMI.Click += new System.EventHandler(this.NewTestStripMI_Click);
            // 
            // uploadtestStripMI
            // 
            this.uploadtestStripMI.Name = StringTable.xby();
            this.uploadtestStripMI.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.uploadtestStripMI.Size = new System.Drawing.Size(462, 44);
            this.uploadtestStripMI.Text = StringTable.wyu();
            this.uploadtestStripMI.Click += new System.EventHandler(this.uploadtest);
            // 
            // pracTestMI
            // 
            this.pracTestMI.Name = StringTable.xbz();
            this.pracTestMI.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.pracTestMI.Size = new System.Drawing.Size(462, 44);
            this.pracTestMI.Text = StringTable.xca();
            this.pracTestMI.Click += new System.EventHandler(this.openPracticeTest);
            // 
            // downloadsMI
            // 
            this.downloadsMI.BackColor = System.Drawing.Color.Transparent;
            this.downloadsMI.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.chatbotStripMI,
            this.groqAppHelpStripMI,
            this.versionHelpStripMI,
            this.downloadMTest,
            this.keepPortalSettingsCloseToolStripMenuItem});
            this.downloadsMI.ForeColor = System.Drawing.Color.White;
            this.downloadsMI.Name = StringTable.xcb();
            this.downloadsMI.Size = new System.Drawing.Size(84, 38);
            this.downloadsMI.Text = StringTable.xbk();
            this.downloadsMI.Click += new System.EventHandler(this.downloadsMI_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = StringTable.xcc();
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(496, 44);
            this.aboutToolStripMenuItem.Text = StringTable.xcd();
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // chatbotStripMI
            // 
            this.chatbotStripMI.Name = StringTable.xce();
            this.chatbotStripMI.Size = new System.Drawing.Size(496, 44);
            this.chatbotStripMI.Text = StringTable.xcf();
            this.chatbotStripMI.Click += new System.EventHandler(this.chatbotStripMI_Click);
            // 
            // groqAppHelpStripMI
            // 
            this.groqAppHelpStripMI.Name = StringTable.xcg();
            this.groqAppHelpStripMI.Size = new System.Drawing.Size(496, 44);
            this.groqAppHelpStripMI.Text = StringTable.wdj();
            this.groqAppHelpStripMI.Click += new System.EventHandler(this.groqAppHelpStripMI_Click);
            // 
            // versionHelpStripMI
            // 
            this.versionHelpStripMI.Name = StringTable.xch();
            this.versionHelpStripMI.Size = new System.Drawing.Size(496, 44);
            this.versionHelpStripMI.Text = StringTable.xci();
            this.versionHelpStripMI.Click += new System.EventHandler(this.versionHelpStripMI_Click);
            // 
            // downloadMTest
            // 
            this.downloadMTest.Name = StringTable.xcj();
            this.downloadMTest.Size = new System.Drawing.Size(496, 44);
            this.downloadMTest.Text = StringTable.vtx();
            this.downloadMTest.Click += new System.EventHandler(this.downloadMTest_Click);
            // 
            // keepPortalSettingsCloseToolStripMenuItem
            // 
            this.keepPortalSettingsCloseToolStripMenuItem.Name = StringTable.xck();
            this.keepPortalSettingsCloseToolStripMenuItem.Size = new System.Drawing.Size(496, 44);
            this.keepPortalSettingsCloseToolStripMenuItem.Text = StringTable.xcl();
            this.keepPortalSettingsCloseToolStripMenuItem.Click += new System.EventHandler(this.keepPortalSettingsCloseToolStripMenuItem_Click);
            // 
            // otherAppsToolStripMenuItem1
            // 
            this.otherAppsToolStripMenuItem1.ForeColor = System.Drawing.Color.White;
            this.otherAppsToolStripMenuItem1.Name = StringTable.xcm();
            this.otherAppsToolStripMenuItem1.Size = new System.Drawing.Size(195, 38);
            this.otherAppsToolStripMenuItem1.Text = StringTable.xcn();
            this.otherAppsToolStripMenuItem1.Click += new System.EventHandler(this.otherAppsToolStripMenuItem1_Click);
            // 
            // developerToolStripMenuItem
            // 
            this.developerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showDevLogsToolStrip,
            this.docsauthToolStripMI});
            this.developerToolStripMenuItem.Name = StringTable.xco();
            this.developerToolStripMenuItem.Size = new System.Drawing.Size(130, 38);
            this.developerToolStripMenuItem.Text = StringTable.xcp();
            // 
            // showDevLogsToolStrip
            // 
            this.showDevLogsToolStrip.Name = StringTable.xcq();
            this.showDevLogsToolStrip.Size = new System.Drawing.Size(393, 44);
            this.showDevLogsToolStrip.Text = StringTable.xcr();
            this.showDevLogsToolStrip.Click += new System.EventHandler(this.showDevLogsToolStrip_Click);
            // 
            // docsauthToolStripMI
            // 
            this.docsauthToolStripMI.Name = StringTable.xcs();
            this.docsauthToolStripMI.Size = new System.Drawing.Size(393, 44);
            this.docsauthToolStripMI.Text = StringTable.wdd();
            this.docsauthToolStripMI.Click += new System.EventHandler(this.docsauthToolStripMI_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 30F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(239)))), ((int)(((byte)(241)))));
            this.BackgroundImage = ZenteVia.Properties.Resources.edu8;
            this.ClientSize = new System.Drawing.Size(984, 711);
            this.Controls.Add(this.PHolder);
            this.Controls.Add(this.PnlMS);
            this.Font = new System.Drawing.Font(StringTable.GetString25(), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.wyo())));
            this.MinimumSize = new System.Drawing.Size(900, 550);
            this.Name = StringTable.xct();
            this.Text = StringTable.wtl();
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_Closing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormClose);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.MouseEnter += new System.EventHandler(this.Home_MouseEnter);
            this.Resize += new System.EventHandler(this.SM_and_sizing);
            this.PHolder.ResumeLayout(false);
            this.PHeader1.ResumeLayout(false);
            this.FPanelRight.ResumeLayout(false);
            this.PBack1.ResumeLayout(false);
            this.PBack1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PB1)).EndInit();
            this.PnlMS.ResumeLayout(false);
            this.PnlMS.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #region Topbar and tile click methods

        /// <summary>
        /// The remaining handlers are adapters that route each top-bar item and tile click to its
        /// Open... method.
        /// </summary>
        private void topbaruser(object x, EventArgs y)
        {
            ShowSettingsPanel();
        }
        private void topbardictionary(object x, EventArgs y)
        {
            OpenResults();
        }
        private void topbarleaderboard(object x, EventArgs y)
        {
            OpenTerms();
        }
        private void topbarshownotify(object x, EventArgs y)
        {
            OpenLeaderboard();
        }
        private void topbarnotify(object x, EventArgs y)
        {
            OpenRecommendations();
        }
        private void registerButton_Click(object x, EventArgs y)
        {
            OpenNotes();
        }
        private void SearchTable(object x, EventArgs y)
        {
            OpenStats();
        }
        private void myscoretriggerclick(object x, EventArgs y)
        {
            // OpenArchive ignores the argument passed here.
            OpenArchive(StringTable.GetString3());
        }
        private void AllWeeks(object x, EventArgs y)
        {
            OpenClassroom();
        }
        private void yourUserStripMI(object x, EventArgs y)
        {
            StartPractice();
        }
        private void littopbartrigger(object x, EventArgs y)
        {
            OpenTrending();
        }
        private void livepanelToolStrip_Click(object x, EventArgs y)
        {
            OpenGames();
        }
        private void viewformtriggerclick_stripmenu(object x, EventArgs y)
        {
            OpenGlossary();
        }
        private void dysBooksToolStripMI_Click(object x, EventArgs y)
        {
            OpenLiterature();
        }
        private void LoginStripMI_Click(object x, EventArgs y)
        {
            // The round is selected only if GetString3() parses as an integer.
            OpenCupPage(StringTable.GetString3());
        }
        private void uploadsStripMI(object x, EventArgs y)
        {
            OpenFind();
        }
        private void processViewMI_Click(object x, EventArgs y)
        {
            showProcessDetails();
        }
        private void leaderboardTile_Click(object x, EventArgs y)
        {
            // Shares OpenTerms with the top-bar leaderboard item.
            OpenTerms();
        }
        /// <summary>
        /// Callback given to RegistrationForm.ShowModal in ShowSettingsPanel.
        /// </summary>
        private void onSettingsSaved()
        {
            RefreshDashboard();
        }
        private void resetMatchesScroller()
        {
            // Only set as OnComplete after matches has been created, so matches is non-null here.
            matches.ResetScroller();
        }

        private void notificationCheck(int notificationCount)
        {
            // Draws the count as a badge on the notification icon, passing 80 and white to the
            // image helper. The item is repainted so the new icon shows at once.
            Image img = ImageExtensions.CreateBadgeImage(ZenteVia.Properties.Resources.notification, notificationCount, 80, Color.White);
            topbar.GetNotifyItem().SetIcon(img);
            topbar.GetNotifyItem().Repaint();
        }

        #endregion
    }
    #endregion
}
