/*
 * Main window that lays out the home screen and routes every menu, banner and sidebar action to a
 * page shown inside contentPanel. The constructor builds the banner, tinted navigation images, the
 * backdrop, the menu tiles and the help links, then sets initialized so that Resize starts
 * re-centring the layout. Load adds the activation button and bot button, applies colours and
 * subscribes NotifyStateChanged to connection updates; FormClosing and FormClosed release what
 * Load and the constructor started. Each page opens with forwardAnimation and returns through
 * OnPageBack, which animates homePanel back in with backAnimation. Dictionary, games, literature,
 * challenge and classroom pages are created once and cached in fields; the others are rebuilt on
 * every visit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using App.Banners;
using GameCore;
using Localization;
using NiceViews;
using Resources2;
using ZenteVia.Properties;
using Widgets;

namespace ZenteVia {
    public class HomePage : Form {
        private NavigationState navState;
        private PageBackdrop backdrop;
        private HomeBannerHost bannerHost;
        private PracticePanel practicePanel;
        private DictionaryPage dictionaryPage;
        private ScreenContext gamesContext;
        private LiteraturePage literaturePage;
        private ChallengePage challengePage;
        private ClassroomPage classroomPage;
        private Animation.AnimationStyle forwardAnimation;
        private Animation.AnimationStyle backAnimation;
        /// <summary>
        /// Created in AddBotButton during Load; OnBotClick hides it and the ktk callback shows it
        /// again.
        /// </summary>
        private BotButton botButton;
        private Panel aboutPanel; // Used by AboutShow
        /// <summary>
        /// Stays false until the constructor's last line, so HomePage_Resize does nothing while
        /// InitializeComponent sets ClientSize and WindowState before bannerHost exists.
        /// </summary>
        private bool initialized = false;
        private IContainer components;
        private Panel contentPanel;
        private Panel homePanel;
        private ToolStripMenuItem legacyFileMenu;
        private ToolStripMenuItem legacyFileInfoItem;
        private ToolStripSeparator legacyFileSeparator;
        private ToolStripMenuItem legacyExitItem;
        private ToolStripMenuItem legacyHelpMenu;
        private ToolStripMenuItem legacyHelpItem;
        private ToolStripMenuItem legacyHelpExtraItem;
        private ToolStripMenuItem legacyViewMenu;
        private ToolStripMenuItem legacyViewItem;
        private ToolStripMenuItem legacyResultItem;
        private ToolStripMenuItem legacyRegisterMenu;
        private ToolStripMenuItem legacyProductKeyItem;
        private ToolStripMenuItem legacyRegisterInfoItem;
        private ToolStripSeparator legacyRegisterSeparator;
        private ToolStripMenuItem legacyUserInfoItem;
        private ToolStripMenuItem legacyFileMenu2;
        private ToolStripMenuItem legacyOpenItem;
        private ToolStripSeparator legacySeparator;
        private ToolStripMenuItem legacyExitItem2;
        private MenuStrip menuStrip;
        private ToolStripMenuItem fileMenu;
        private ToolStripMenuItem exitMenuItem;
        private ToolStripMenuItem registerMenu;
        private ToolStripMenuItem productKeyMenuItem;
        private ToolStripMenuItem userInfoMenuItem;
        private ToolStripMenuItem helpMenu;
        private ToolStripMenuItem aboutMenuItem;
        private ToolTip toolTip;
        private FlowLayoutPanel menuFlowPanel;
        private FlowLayoutPanel sideFlowPanel;
        private Panel backdropPanel;
        private Panel activationBar;
        private Label activationLabel;
        private PictureBox warningPictureBox;
        private TextBox productKeyTextBox;
        private ToolStripMenuItem messageMenuItem;
        private ToolStripMenuItem restartMenuItem;
        private ToolStripMenuItem sidebarMenuItem;
        private ToolStripMenuItem versionMenuItem;
        private ToolStripMenuItem linksMenu;
        private ToolStripMenuItem feedbackMenuItem;
        private ToolStripMenuItem supportMenu;
        private ToolStripMenuItem supportMenuItem;
        private ToolStripMenuItem supportOptionMenuItem;
        private ToolStripMenuItem notificationsMenuItem;

        /// <summary>
        /// Order matters here: InitializeComponent must run first, because the banner is positioned
        /// from menuStrip.Bottom and PageHost sizes are read from contentPanel.
        /// </summary>
        public HomePage() {
			InitializeComponent();
			
			bannerHost = new HomeBannerHost();
			this.Controls.Add(bannerHost.rek().doq());
			bannerHost.rek().doq().Top = this.menuStrip.Bottom;
			var profileButton = bannerHost.reh();
			// dql returns the button's current handler and dqc stores it back, so the delegate +
			// appends OnProfileClick without dropping handlers that are already attached; the four
			// buttons below use the same pattern.
			profileButton.dqc(profileButton.dql() + new EventHandler(OnProfileClick));
			var dictionaryButton = bannerHost.red();
			dictionaryButton.dqc(dictionaryButton.dql() + new EventHandler(OnDictionaryClick));
			var leaderboardButton = bannerHost.rei();
			leaderboardButton.dqc(leaderboardButton.dql() + new EventHandler(OnLeaderboardClick));
			var bookmarkButton = bannerHost.ree();
			bookmarkButton.dqc(bookmarkButton.dql() + new EventHandler(OnBookmarkClick));
			var notifyButton = bannerHost.reg();
			notifyButton.dqc(notifyButton.dql() + new EventHandler(OnNotifyClick));
			// These static PageHost values are assigned before the first PageHost is constructed
			// below, so every host created later shares the content panel's 950x500 designer size.
			PageHost.PageWidth = contentPanel.Width;
			PageHost.PageHeight = contentPanel.Height;
			PageHost.HomeImage = CustomGraphics.Tint(Resources.home, Palette.qmb);
			PageHost.HomeImageTinted = CustomGraphics.Tint(PageHost.HomeImage, Palette.qme);
			PageHost.BackMenuImage = CustomGraphics.Tint(Resources.back_menu, Palette.qmb);
			PageHost.BackMenuImageTinted = CustomGraphics.Tint(PageHost.BackMenuImage, Palette.qme);
			
			// Provisional title; AllowAccess replaces it with WindowTitle during Load.
			this.Text = AppAssets.qew + AppAssets.qey + Strings.sfo() + AppAssets.qfy;
			backdropPanel.BackColor = Palette.qlx;
			backdrop = new PageBackdrop(backdropPanel, AppAssets.qia, ControlPaint.Light(Palette.qlw, 0.98f), Palette.qlw);
			PageHost pagePanel = new PageHost(contentPanel, true, true, true, false);
			// qyd is the back callback; every PageHost made in this class gets OnPageBack so that
			// leaving a page animates homePanel back in.
			pagePanel.qyd = OnPageBack;
			practicePanel = new PracticePanel(pagePanel);
			
			Icon = AppAssets.qgn;
			aboutMenuItem.Text = string.Format(Strings.xfa(), AppAssets.qew);
			
			// The two animations use opposite signs, 1 for opening a page and -1 for going back.
			forwardAnimation = new Animation.PageRotate(1);
			backAnimation = new Animation.PageRotate(-1);
			
			BuildMenu();
			
			AddLinks();
			
			// The extra help entry appears only when qgc is non-empty, and any exception from
			// Process.Start is swallowed so a failed launch leaves the menu usable.
			if (!string.IsNullOrEmpty(AppAssets.qgc)) {
				helpMenu.DropDownItems.Add(new ToolStripSeparator());
				helpMenu.DropDownItems.Add(new ToolStripMenuItem(Strings.xfb(), null, (a, e) => { try {Process.Start(AppAssets.qgc);} catch {}}));
			}
			
			ScreenManager.hzc(Strings.xfc());
			
			ShowSidebar(true);
			AppSession.qlh(this);
			
			// Added last and brought to front so it sits above the banner and content;
			// HomePage_Resize fetches it again through rdi().rdf().doq() to stretch it across the
			// bottom edge.
			var disclosurePanel = HomeBannerSource.rdi();
			this.Controls.Add(disclosurePanel.rdf().doq());
			disclosurePanel.rdf().doq().BringToFront();

			// Set last, so HomePage_Resize starts laying controls out only once every control it
			// touches has been created.
			initialized = true;
		}
		
        private void HomePage_Load(object sender, EventArgs e) {
            this.Focus();

            // The activation button is built only while qho is false. It is right-aligned with a
            // 10 px margin and centred vertically, e.g. in the 947x39 bar a 150 px wide, 29 px
            // high button gets Left 787 and Top 5.
            if (!AppAssets.qho) {
                var activateBtn = ControlFactory.pdt(Strings.vdo(), 0, 30, 0, 0);
                activateBtn.FillColor = Palette.qmi;
                activateBtn.Font = AppFonts.nld;
                activateBtn.Width += 40;
                activateBtn.Left = activationBar.Width - activateBtn.Width - 10;
                activateBtn.Top  = (activationBar.Height - activateBtn.Height) / 2;
                activationBar.Controls.Add(activateBtn);
                activateBtn.Click += OnActivateClick;
                activateBtn.Focus();
            }

            // ApplyTheme sets menuStrip.BackColor, which raises OnMenuStripBackColorChanged when
            // the colour differs and recolours the top-level menu items.
            ApplyTheme();
            AllowAccess();
            ShowActivationBar();
            AddBotButton();
            // Called once directly so the notification icon is drawn immediately, then registered
            // under the same key with hry and hrz so later connection changes redraw it;
            // FormClosing calls the parameterless hry and hrz.
            NotifyStateChanged();
            ConnectionWatcher.hry(Strings.xfd(), new Action(NotifyStateChanged));
            ConnectionWatcher.hrz(Strings.xfd(), new Action(NotifyStateChanged));

            // nvx and huk run only when huj returns 0; huk is called right after, inside the same
            // branch.
            if (LaunchCounter.huj() == 0) {
                ProgressReset.nvx();
                LaunchCounter.huk();
            }

            backdrop?.jyh();

            new ProfileMenu(this).mid();

            SupportPage.ngz();
        }

        /// <summary>
        /// Builds a fresh host on every call with the third flag false, unlike the hosts built
        /// inline for the cached pages, which pass true there.
        /// </summary>
        private PageHost CreatePageHost() {
            return new PageHost(contentPanel, true, true, false, false) { qyd = OnPageBack };
        }

        private void OnPageBack(object sender, EventArgs e) {
            // Animates from contentPanel back to homePanel using the -1 rotation so the return
            // runs opposite to page opening.
            var animation = new Animation.ControlAnimation(contentPanel, homePanel, backAnimation, null, null);
            animation.Start();
        }

        private void OnMouseEnterHome(object sender, EventArgs e) {
            // Passing null to qxh runs whenever the pointer enters the form or the home panels,
            // since InitializeComponent attaches this handler to each of them.
            navState.qxh(null);
            backdrop?.jyj();
        }

        /// <summary>
        /// Keeps the banner full width under the menu strip, centres contentPanel in the space
        /// below the banner and pins the bottom banner to the form's bottom. Example: width 2001,
        /// height 711, content 950x500, banner Bottom 100 gives Left (2001-950)/2 = 525 and Top
        /// (711-500-100)/2+100 = 155.
        /// </summary>
        private void HomePage_Resize(object sender, EventArgs e) {
            if (!initialized)
                return;
            try {
            	int w = this.ClientSize.Width;
            	int h = this.ClientSize.Height;
            	int dw = contentPanel.Width;
            	int dh = contentPanel.Height;
            	Control control = bannerHost.rek().doq();
            	control.Top = menuStrip.Bottom;
            	control.Left = 0;
            	control.Width = w;
            	contentPanel.Left = (w - dw) / 2;
            	contentPanel.Top = (h - dh - control.Bottom) / 2 + control.Bottom;
            	Control control2 = HomeBannerSource.rdi().rdf().doq();
            	control2.Width = w;
            	control2.Top = h - control2.Height;
            }
            catch {}
        }

        private void OnProductKeyClick(object sender, EventArgs e)
        {
            GetProductKey();
        }

		/// <summary>
		/// Shows the product key qhm in a dialog whose action copies that same key to the
		/// clipboard.
		/// </summary>
		public void GetProductKey()
		{
			ControlFactory.pdt(AppAssets.qhm, Strings.vnh(), Strings.ugv(), r => Common.CopyToClipboard(AppAssets.qhm), this);
		}

        /// <summary>
        /// When qho is true the dialog offers to copy the username; otherwise it shows the xff
        /// message with no action.
        /// </summary>
        private void OnUserInfoClick(object sender, EventArgs e) {
            var username = AppAssets.qhn;
            if (AppAssets.qho) {
                ControlFactory.pdt(username, Strings.xfe(), Strings.ugv(), r => Common.CopyToClipboard(username), this);
            } else {
                ControlFactory.pdt(Strings.xff(), Strings.xfe(), Strings.sez(), null, this);
            }
        }

        private void OnLegacyExitClick(object sender, EventArgs e) {
            Close();
        }

        private void OnExitClick(object sender, EventArgs e) {
            Close();
        }

        private void OnAboutClick(object sender, EventArgs e) {
            AboutShow();
        }

        /// <summary>
        /// Disposes the panel that AboutShow stored, so it requires AboutShow to have run first;
        /// aboutPanel is only assigned there.
        /// </summary>
        public void About_OnStop(Control parentPan, Control childPanel, object extraData)
        {
            aboutPanel.Dispose();
        }

        /// <summary>
        /// Both paths set the title to WindowTitle. The activation bar is hidden only when qhn
        /// differs from Strings.sez() and equals GuestAccount.qvt.
        /// </summary>
        public void AllowAccess() {
            string productKey = AppAssets.qhn;
            if (productKey != Strings.sez() && productKey == GuestAccount.qvt) {
                this.Text = WindowTitle;
                activationBar.Visible = false;
                return;
            }
            this.Text = WindowTitle;
        }

        /// <summary>
        /// Releases in reverse of setup: the games context if one was ever created, the backdrop,
        /// ControlFactory resources and the connection subscriptions made in Load.
        /// </summary>
        private void HomePage_FormClosing(object sender, FormClosingEventArgs e) {
            gamesContext?.ivh();
            backdrop?.jyk();
            ControlFactory.pdu();
            ConnectionWatcher.hry();
            ConnectionWatcher.hrz();
        }

        /// <summary>
        /// jyi runs when homePanel is removed from its parent, for example while a page animation
        /// replaces it, and jyj runs when it is attached again.
        /// </summary>
        private void OnHomePanelParentChanged(object sender, EventArgs e) {
            if ((sender as Control).Parent == null) {
                backdrop?.jyi();
            } else {
                backdrop?.jyj();
            }
        }

        /// <summary>
        /// Adds tiles in this order, so their position in menuFlowPanel follows the order of the
        /// qxd calls; optional tiles depend on the qhx, qhw, qhu, qht and qhv flags and on
        /// AdManager.
        /// </summary>
        private void BuildMenu()
        {
            navState = new NavigationState();
            string text = AppAssets.qga.ToString(Strings.vgz());
            MenuBuilder builder = new MenuBuilder(menuFlowPanel, navState);
            
            builder.qxd(AppAssets.qio(Strings.xfg()), string.Format(Strings.xfh(), text), Resources.practice, OnPracticeClick);
            if (AppAssets.qhx) {
                builder.qxd(Strings.vol(), Strings.xfi(), CustomGraphics.Tint(Resources.classroom, Color.White), OnClassroomClick);
            }
            builder.qxd(Strings.wcs(), Strings.xfj(), CustomGraphics.Tint(Resources.search, Color.White), OnQuestionSearchClick);
            builder.qxd(Strings.xfk(), Strings.xfl(), CustomGraphics.Tint(Resources.result, Color.White), OnResultHistoryClick);
            builder.qxd(Strings.way(), Strings.xfm(), CustomGraphics.Tint(Resources.trending, Color.White), OnPerformanceClick);
            builder.qxd(Strings.vgo(), Strings.xfn(), CustomGraphics.Tint(Resources.games, Color.White), OnGamesClick);
            
            if (AppAssets.qhw) {
                builder.qxd(AppAssets.qio(Strings.xfo()), Strings.xfp(), CustomGraphics.Tint(Resources.terms, Color.White), OnExaminerClick);
            }
            
            if (AppAssets.qhu) {
                builder.qxd(AppAssets.qio(Strings.vgl()), Strings.xfq(), Resources.literature, OnLiteratureClick);
            }
            
            if (AppAssets.qhv) {
                builder.qxd(AppAssets.qio(Strings.vym()), Strings.xfr(), CustomGraphics.Tint(Resources.cup, Color.White), OnChallengeClick);
            }
            
            if (AppAssets.qht) {
                builder.qxd(Strings.wst(), Strings.xfs(), Resources.find, OnCareerGuideClick);
            }

            if (AdManager.lxn().lxj()) {
                builder.qxd(Strings.wav(), Strings.xft(), Resources.more_app, OnMoreAppsClick, true);
            }

            // The parameterless qxd returns a number compared with 9; the leaderboard tile is
            // added only while it is below 9. For example, with none of the optional flags set and
            // no AdManager tile, six entries exist and the tile is added.
            if (builder.qxd() < 9) {
                builder.qxd(Strings.wrt(), Strings.xfu(), CustomGraphics.Tint(Resources.ic_leaderboard, Color.White), OnLeaderboardMenuClick);
            }

            supportMenu.Visible = AppAssets.qgd;
            // qxe is called only after every tile has been added.
            builder.qxe();
        }

        private void ApplyTheme()
        {
            this.BackColor = Palette.qlu;
            this.ForeColor = Palette.qlz;
            menuStrip.BackColor = Palette.qlv;
            menuStrip.ForeColor = Palette.qma;
        }

        /// <summary>
        /// When qho is true the bar is hidden and nothing else is styled; otherwise the label, the
        /// formatted key text and the colours are set.
        /// </summary>
        private void ShowActivationBar()
        {
            if (AppAssets.qho) {
                activationBar.Visible = false;
                return;
            }
            activationLabel.Text = Strings.xfv();
            productKeyTextBox.Text = string.Format(Strings.wmy(), Strings.vnh(), AppAssets.qhm);
            productKeyTextBox.ForeColor = Palette.qmb;
            productKeyTextBox.BackColor = Color.Orange;
            activationBar.BackColor = Palette.qlx;
            // Tints whatever image the box currently holds, which is the designer's warning image
            // at this point.
            warningPictureBox.Image = CustomGraphics.Tint(warningPictureBox.Image, Color.Orange);
            activationLabel.ForeColor = Palette.qlw;
        }

        /// <summary>
        /// An empty link dictionary hides the links menu entirely; otherwise each key becomes an
        /// item that shares OnLinkClick.
        /// </summary>
        private void AddLinks()
        {
            Dictionary<string, string> links = AppAssets.qic;
            if (links.Count == 0) {
                linksMenu.Visible = false;
                return;
            }

            foreach (var kvp in links) {
                linksMenu.DropDownItems.Add(kvp.Key, null, OnLinkClick);
            }
        }

        /// <summary>
        /// The clicked item's text is used as the dictionary key, so item text and key must stay
        /// identical; a text with no matching key does nothing.
        /// </summary>
        private void OnLinkClick(object sender, EventArgs e) {
            string text = (sender as ToolStripItem).Text;
            if (!AppAssets.qic.ContainsKey(text)) {
                return;
            }

            string urlOrShortcut = AppAssets.qic[text];
            Process.Start(urlOrShortcut);
        }

		/// <summary>
		/// Runs on every menu strip BackColor change; each run attaches the open and close handlers
		/// to all top-level items again.
		/// </summary>
		private void OnMenuStripBackColorChanged(object sender, EventArgs e) {
			foreach (ToolStripMenuItem toolStripMenuItem in this.menuStrip.Items) {
				toolStripMenuItem.ForeColor = Palette.qma;
				toolStripMenuItem.BackColor = Palette.qlv;
				toolStripMenuItem.DropDownOpened += this.OnMenuDropDownOpened;
				toolStripMenuItem.DropDownClosed += this.OnMenuDropDownClosed;
			}
		}
		
		/// <summary>
		/// The open handler saves the item's colour in Tag and switches to black while the
		/// drop-down is open; the close handler restores it from Tag, so it depends on the open
		/// handler having run first.
		/// </summary>
		private void OnMenuDropDownOpened(object sender, EventArgs e) {
			(sender as ToolStripItem).Tag = (sender as ToolStripItem).ForeColor;
			(sender as ToolStripItem).ForeColor = Color.Black;
		}
		
		private void OnMenuDropDownClosed(object sender, EventArgs e) {
			(sender as ToolStripItem).ForeColor = ((sender as ToolStripItem).Tag as Color?).Value;
		}

        private void OnMessageClick(object sender, EventArgs e)
        {
            // Builds a modal dialog with a title, a second text and MenuMessages.pog as its body,
            // then shows it owned by this form.
            var dialog = ControlFactory.pdt(ModalSize.MEDIUM, ModalSize.LARGE);
            dialog.coo(Strings.vum());
            dialog.cop(Strings.sfg());
            dialog.coo(MenuMessages.pog, false, ContentAlignment.TopLeft, 1f, 1f, false, Strings.sez());
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Placed 10 px in from the bottom-right corner and anchored there, e.g. a 40 px high
        /// button in a 711 px client area gets Top 661, then brought above the content panels.
        /// </summary>
        private void AddBotButton()
        {
            botButton = ControlFactory.pdt(Strings.xfw(), Resources.bot_black);
            botButton.Click += OnBotClick;
            this.Controls.Add(botButton);
            botButton.Top = ClientSize.Height - botButton.Height - 10;
            botButton.Left = ClientSize.Width - botButton.Width - 10;
            botButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            botButton.BringToFront();
        }

        private void OnRestartClick(object sender, EventArgs e) {
            // Only after confirmation does the callback run qlo and then restart the application.
            ControlFactory.pdt(Strings.xfx(), Strings.xfy(), Strings.xfz(), r => { AppSession.qlo(); Application.Restart(); }, this);
        }

        private void OnSidebarClick(object sender, EventArgs e) {
            ShowSidebar(false);
        }

        /// <summary>
        /// Builds a new SidebarPanel on each call; the constructor passes true, and the menu item
        /// passes false.
        /// </summary>
        private void ShowSidebar(bool show)
        {
            new SidebarPanel(this).njb(show);
        }

        private void OnVersionClick(object sender, EventArgs e) {
            ControlFactory.pdt(AppAssets.qio() + Strings.sfo() + AppAssets.qfy, Strings.xga(), Strings.sez(), null, this);
        }

        /// <summary>
        /// Each of the three optional steps runs only when its AppAssets check returns true; reu
        /// then shows the flow and calls OnProfileClosed afterwards, which refreshes the practice
        /// panel.
        /// </summary>
        public void ProfileShow() {
            var activation = new ActivationFlow(false);
            if (AppAssets.qjc()) {
                activation.rez();
            }
            if (AppAssets.qjh()) {
                activation.rfa();
            }
            if (AppAssets.qjg()) {
                activation.rfb();
            }
            activation.reu(true, OnProfileClosed, null);
        }

        public void ResultHistoryShow() {
            var page = new ResultHistoryPage(CreatePageHost());
            page.jso(forwardAnimation);
        }

        public void BookmarkShow() {
            var bookmarkPage = new BookmarkPage(CreatePageHost());
            bookmarkPage.haa(forwardAnimation);
            ScreenManager.hzc(Strings.xgb());
        }

        public void LeaderboardShow()
        {
            var leaderBoardPage = new LeaderboardPage(CreatePageHost());
            leaderBoardPage.ojn(forwardAnimation);
            ScreenManager.hzc(Strings.xgc());
        }

        public void PracticeShow() {
            practicePanel.mbu(forwardAnimation);
            ScreenManager.hzc(Strings.xgd());
        }

        public void QuestionSearchShow() {
            var questionSearch = new QuestionSearchPage(CreatePageHost());
            questionSearch.mgk(forwardAnimation);
            ScreenManager.hzc(Strings.xge());
        }

        public void PerformanceShow() {
            var performancePage = new PerformancePage(CreatePageHost());
            performancePage.lzm(forwardAnimation);
            ScreenManager.hzc(Strings.xgf());
        }

        /// <summary>
        /// The games context is created once with all four host flags true and reused on later
        /// visits; FormClosing calls ivh on it only if it was created.
        /// </summary>
        public void EducationalGamesShow() {
            if (gamesContext == null) {
                var pagePanel = new PageHost(contentPanel, true, true, true, true);
                pagePanel.qyd = OnPageBack;
                gamesContext = new ScreenContext(pagePanel);
            }

            gamesContext.ivf(forwardAnimation);
        }

        /// <summary>
        /// Cached after the first visit; qxs on this host is hidden once at creation.
        /// </summary>
        public void LiteratureShow() {
            if (literaturePage == null) {
                var pagePanel = new PageHost(contentPanel, true, true, true, false);
                pagePanel.qxs.Visible = false;
                pagePanel.qyd = OnPageBack;
                literaturePage = new LiteraturePage(pagePanel);
            }

            literaturePage.ljd(forwardAnimation);
            ScreenManager.hzc(Strings.xgg());
        }

        /// <summary>
        /// A numeric pageParameter, e.g. "3", is first passed to lob as level 3 and wires
        /// OnChallengeFinished to loa; a non-numeric value skips both, so only the animated open
        /// below runs.
        /// </summary>
        public void ChallengeShow(string pageParameter = "") {
            if (challengePage == null) {
                var pagePanel = new PageHost(contentPanel, true, true, true, false);
                pagePanel.qyd = OnPageBack;
                challengePage = new ChallengePage(pagePanel);
            }
            
            if (int.TryParse(pageParameter, out int level)) {
                challengePage.lob(level);
                challengePage.loa = OnChallengeFinished;
            }
            
            challengePage.lob(forwardAnimation);
            ScreenManager.hzc(Strings.xgh());
        }

        /// <summary>
        /// Unlike the literature page, this page and its host are rebuilt on every visit, with qxs
        /// hidden each time.
        /// </summary>
        public void CareerGuideShow() {
            var pagePanel = new PageHost(contentPanel, true, true, true, false);
            pagePanel.qyd = OnPageBack;
            pagePanel.qxs.Visible = false;
            var careerGuidePage = new CareerGuidePage(pagePanel);
            careerGuidePage.olz(forwardAnimation);
            ScreenManager.hzc(Strings.xgi());
        }
		
		/// <summary>
		/// Created on the first visit and reused afterwards, so the page keeps its state between
		/// openings.
		/// </summary>
		public void DictionaryShow() {
			if (dictionaryPage == null) {
				dictionaryPage = new DictionaryPage(CreatePageHost());
			}
			
			dictionaryPage.ooe(forwardAnimation);
			ScreenManager.hzc(Strings.xgj());
		}

        public void ExaminerShow() {
            var examinerPage = new ExaminerPage(CreatePageHost());
            examinerPage.iaj(forwardAnimation);
            ScreenManager.hzc(Strings.xgk());
        }
		
		/// <summary>
		/// Does nothing once qho is true.
		/// </summary>
		public void ActivateShow() {
			if (AppAssets.qho)
				return;
			
			var activatePage = new ActivationPage(CreatePageHost());
			activatePage.lei(forwardAnimation);
		}
		
		public void NotifyShow() {
			var notificationPage = new NotificationPage(this.CreatePageHost());
			notificationPage.mkg(forwardAnimation);
		}

        /// <summary>
        /// Returns early while the about page is already the current menu, so it is not stacked
        /// twice. The logo takes the left half less the gap and three quarters of the height; the
        /// text fills the rest, e.g. a 950x500 panel gives a 455x375 logo and text starting at x
        /// 475 with width 950-455-40 = 455.
        /// </summary>
        public void AboutShow() {
            if (MenuContentHandler.CURRENT_MENU == MenuContentHandler.MenuList.ABOUT) {
                return;
            }

            var pagePanel = CreatePageHost();
            var size = pagePanel.qyn().Size;
            aboutPanel = pagePanel.qyn() as Panel;
            aboutPanel.BackColor = Palette.qmg;
            pagePanel.qyq().Text = this.aboutMenuItem.Text;
            var panelHeight = size.Height;
            var panelWidth = size.Width;
            int gap = 20;
            Image logo = AppAssets.qgm;
            var logoBox = new PictureBox();
            logoBox.Width = panelWidth / 2 - gap;
            logoBox.Height = panelHeight * 3 / 4;
            logoBox.Top = (aboutPanel.Height - logoBox.Height) / 2;
            logoBox.Visible = true;
            logoBox.BackgroundImage = logo;
            logoBox.BackgroundImageLayout = ImageLayout.Zoom;
            var messageBlock = new Label();
            var messageText = AppAssets.qfh;
            messageText = AppAssets.qio(messageText);
            messageBlock.Text = messageText;
            messageBlock.BackColor = Color.Transparent;
            messageBlock.TextAlign = ContentAlignment.MiddleLeft;
            messageBlock.Top = 10;
            messageBlock.Left = logoBox.Width + gap;
            messageBlock.Height = aboutPanel.Height - 2 * messageBlock.Top;
            messageBlock.Visible = true;
            messageBlock.Width = aboutPanel.Width - logoBox.Width - 2 * gap;
            messageBlock.Font = AppFonts.nlc;
            messageBlock.ForeColor = Palette.qmh;
            aboutPanel.Controls.Add(logoBox);
            aboutPanel.Controls.Add(messageBlock);
            pagePanel.qyj(forwardAnimation);
            ScreenManager.hzc(Strings.xgl());
        }

        /// <summary>
        /// Hands UpdateNotifyIcon to hry as a callback that receives a count.
        /// </summary>
        public void NotifyStateChanged() {
            ConnectionWatcher.hry(new Action<int>(UpdateNotifyIcon));
        }
		
		private void OnProductKeyTextChanged(object sender, EventArgs e) {
		}
		
		/// <summary>
		/// Guards against calls made before the constructor creates practicePanel.
		/// </summary>
		public void OnUsernameChanged() {
			if (practicePanel == null)
				return;
			practicePanel.mbx();
		}
		
		private void OnActivationLabelClick(object sender, EventArgs e) {
		}

		private void OnMenuFlowPanelPaint(object sender, PaintEventArgs e) {
		}

		private void OnBackdropPanelPaint(object sender, PaintEventArgs e) {
		}

        /// <summary>
        /// Cached like the other persistent pages; its host passes false and true for the last two
        /// flags.
        /// </summary>
        public void ClassroomShow(string pageParameter = "") {
            if (classroomPage == null) {
                var pagePanel = new PageHost(contentPanel, true, true, false, true);
                pagePanel.qyd = OnPageBack;
                classroomPage = new ClassroomPage(pagePanel);
            }

            classroomPage.kge(forwardAnimation);
            ScreenManager.hzc(Strings.xgm());
        }

        public void ScienceNoteClick() {
            bannerHost.rel();
        }
        
        private void OnLinksMenuClick(object sender, EventArgs e) {
        }
        
        private void OnFeedbackClick(object sender, EventArgs e)
        {
            FeedbackService.lux();
        }

        private void OnSupportClick(object sender, EventArgs e) {
            var support = new SupportPage();
            support.ngx();
        }

        private void OnSupportOptionClick(object sender, EventArgs e) {
            SupportPage.ngy();
        }

        private void ShowCareerMenu() {
            var careerMenu = new CareerMenu(CreatePageHost());
            careerMenu.lxs(forwardAnimation);
            ScreenManager.hzc(Strings.xgn());
        }

        private void HomePage_FormClosed(object sender, FormClosedEventArgs e) {
            AdManager.lxn().lxm();
        }

        /// <summary>
        /// The checkbox state is toggled first and qlg is set to its inverse, so a checked item
        /// leaves qlg false.
        /// </summary>
        private void OnNotificationsClick(object sender, EventArgs e) {
            this.notificationsMenuItem.Checked = !this.notificationsMenuItem.Checked;
            AppSession.qlg = !this.notificationsMenuItem.Checked;
        }

        private void OnHelpMenuClick(object sender, EventArgs e) {
        }

        /// <summary>
        /// components holds the tooltip created in InitializeComponent, so disposing it releases
        /// that tooltip with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		
		/// <summary>
		/// Builds the control tree and menu strip and wires the form events. The legacy items are
		/// created and configured, but only fileMenu, registerMenu, helpMenu, linksMenu and
		/// supportMenu are added to menuStrip.
		/// </summary>
		private void InitializeComponent() {
			components = new Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(HomePage));
			contentPanel = new Panel();
			homePanel = new Panel();
			menuFlowPanel = new FlowLayoutPanel();
			sideFlowPanel = new FlowLayoutPanel();
			backdropPanel = new Panel();
			activationBar = new Panel();
			productKeyTextBox = new TextBox();
			warningPictureBox = new PictureBox();
			activationLabel = new Label();
			legacyFileMenu = new ToolStripMenuItem();
			legacyFileInfoItem = new ToolStripMenuItem();
			legacyFileSeparator = new ToolStripSeparator();
			legacyExitItem = new ToolStripMenuItem();
			legacyViewMenu = new ToolStripMenuItem();
			legacyViewItem = new ToolStripMenuItem();
			legacyResultItem = new ToolStripMenuItem();
			legacyRegisterMenu = new ToolStripMenuItem();
			legacyProductKeyItem = new ToolStripMenuItem();
			legacyUserInfoItem = new ToolStripMenuItem();
			legacyRegisterSeparator = new ToolStripSeparator();
			legacyRegisterInfoItem = new ToolStripMenuItem();
			legacyHelpMenu = new ToolStripMenuItem();
			legacyHelpItem = new ToolStripMenuItem();
			legacyHelpExtraItem = new ToolStripMenuItem();
			legacyFileMenu2 = new ToolStripMenuItem();
			legacyOpenItem = new ToolStripMenuItem();
			legacyExitItem2 = new ToolStripMenuItem();
			legacySeparator = new ToolStripSeparator();
			menuStrip = new MenuStrip();
			fileMenu = new ToolStripMenuItem();
			exitMenuItem = new ToolStripMenuItem();
			registerMenu = new ToolStripMenuItem();
			productKeyMenuItem = new ToolStripMenuItem();
			userInfoMenuItem = new ToolStripMenuItem();
			messageMenuItem = new ToolStripMenuItem();
			helpMenu = new ToolStripMenuItem();
			aboutMenuItem = new ToolStripMenuItem();
			restartMenuItem = new ToolStripMenuItem();
			sidebarMenuItem = new ToolStripMenuItem();
			versionMenuItem = new ToolStripMenuItem();
			feedbackMenuItem = new ToolStripMenuItem();
			notificationsMenuItem = new ToolStripMenuItem();
			linksMenu = new ToolStripMenuItem();
			supportMenu = new ToolStripMenuItem();
			supportMenuItem = new ToolStripMenuItem();
			supportOptionMenuItem = new ToolStripMenuItem();
			toolTip = new ToolTip(components);
			contentPanel.SuspendLayout();
			homePanel.SuspendLayout();
			sideFlowPanel.SuspendLayout();
			activationBar.SuspendLayout();
			((ISupportInitialize)warningPictureBox).BeginInit();
			menuStrip.SuspendLayout();
			SuspendLayout();
			contentPanel.BackColor = Color.Transparent;
			contentPanel.BackgroundImageLayout = ImageLayout.Stretch;
			contentPanel.Controls.Add(homePanel);
			contentPanel.Location = new Point(12, 70);
			contentPanel.Name = Strings.xgo();
			contentPanel.Size = new Size(950, 500);
			contentPanel.TabIndex = 3;
			contentPanel.MouseEnter += OnMouseEnterHome;
			homePanel.BackColor = Color.Transparent;
			homePanel.BackgroundImageLayout = ImageLayout.Stretch;
			homePanel.Controls.Add(menuFlowPanel);
			homePanel.Controls.Add(sideFlowPanel);
			homePanel.Controls.Add(activationBar);
			homePanel.Location = new Point(0, 0);
			homePanel.Name = Strings.xgp();
			homePanel.Size = new Size(950, 434);
			homePanel.TabIndex = 3;
			homePanel.MouseEnter += OnMouseEnterHome;
			homePanel.ParentChanged += OnHomePanelParentChanged;
			menuFlowPanel.Location = new Point(0, 51);
			menuFlowPanel.Name = Strings.xgq();
			menuFlowPanel.Size = new Size(507, 376);
			menuFlowPanel.TabIndex = 19;
			menuFlowPanel.Paint += OnMenuFlowPanelPaint;
			menuFlowPanel.MouseEnter += OnMouseEnterHome;
			sideFlowPanel.Controls.Add(backdropPanel);
			sideFlowPanel.FlowDirection = FlowDirection.TopDown;
			sideFlowPanel.Location = new Point(514, 52);
			sideFlowPanel.Margin = new Padding(0);
			sideFlowPanel.Name = Strings.xgr();
			sideFlowPanel.Size = new Size(436, 372);
			sideFlowPanel.TabIndex = 18;
			backdropPanel.BackColor = Color.Transparent;
			backdropPanel.BackgroundImageLayout = ImageLayout.Stretch;
			backdropPanel.Location = new Point(0, 0);
			backdropPanel.Margin = new Padding(0);
			backdropPanel.Name = Strings.xgs();
			backdropPanel.Size = new Size(432, 372);
			backdropPanel.TabIndex = 7;
			backdropPanel.Paint += OnBackdropPanelPaint;
			activationBar.BackColor = Color.White;
			activationBar.Controls.Add(productKeyTextBox);
			activationBar.Controls.Add(warningPictureBox);
			activationBar.Controls.Add(activationLabel);
			activationBar.Location = new Point(0, 0);
			activationBar.Name = Strings.xgt();
			activationBar.Size = new Size(947, 39);
			activationBar.TabIndex = 17;
			productKeyTextBox.BackColor = Color.FromArgb(192, 64, 0);
			productKeyTextBox.BorderStyle = BorderStyle.FixedSingle;
			productKeyTextBox.Font = new Font(Strings.sfv(), 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			productKeyTextBox.Location = new Point(425, 7);
			productKeyTextBox.Name = Strings.xgu();
			productKeyTextBox.ReadOnly = true;
			productKeyTextBox.Size = new Size(319, 67);
			productKeyTextBox.TabIndex = 4;
			productKeyTextBox.TextAlign = HorizontalAlignment.Center;
			productKeyTextBox.TextChanged += OnProductKeyTextChanged;
			warningPictureBox.Image = Resources.warning;
			warningPictureBox.Location = new Point(6, 3);
			warningPictureBox.Name = Strings.xgv();
			warningPictureBox.Size = new Size(44, 32);
			warningPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			warningPictureBox.TabIndex = 3;
			warningPictureBox.TabStop = false;
			activationLabel.Font = new Font(Strings.sfv(), 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			activationLabel.Location = new Point(59, 5);
			activationLabel.Name = Strings.xgw();
			activationLabel.Size = new Size(323, 29);
			activationLabel.TabIndex = 0;
			activationLabel.Text = Strings.xgx();
			activationLabel.TextAlign = ContentAlignment.MiddleLeft;
			activationLabel.Click += OnActivationLabelClick;
			legacyFileMenu.DropDownItems.AddRange(new ToolStripItem[] {
			legacyFileInfoItem,
			legacyFileSeparator,
			legacyExitItem});
			legacyFileMenu.Name = Strings.xgy();
			legacyFileMenu.Size = new Size(37, 20);
			legacyFileMenu.Text = Strings.xgz();
			legacyFileInfoItem.Name = Strings.xha();
			legacyFileInfoItem.Size = new Size(502, 66);
			legacyFileInfoItem.Text = Strings.xhb();
			legacyFileSeparator.BackColor = Color.Blue;
			legacyFileSeparator.Name = Strings.xhc();
			legacyFileSeparator.Size = new Size(499, 6);
			legacyExitItem.Name = Strings.xhd();
			legacyExitItem.Size = new Size(502, 66);
			legacyExitItem.Text = Strings.xhe();
			legacyExitItem.Click += OnLegacyExitClick;
			legacyViewMenu.DropDownItems.AddRange(new ToolStripItem[] {
			legacyViewItem,
			legacyResultItem});
			legacyViewMenu.Name = Strings.xhf();
			legacyViewMenu.Size = new Size(44, 20);
			legacyViewMenu.Text = Strings.xhg();
			legacyViewItem.Name = Strings.xhh();
			legacyViewItem.Size = new Size(437, 66);
			legacyViewItem.Text = Strings.xhi();
			legacyResultItem.Name = Strings.xhj();
			legacyResultItem.Size = new Size(437, 66);
			legacyResultItem.Text = Strings.xfk();
			legacyRegisterMenu.DropDownItems.AddRange(new ToolStripItem[] {
			legacyProductKeyItem,
			legacyUserInfoItem,
			legacyRegisterSeparator,
			legacyRegisterInfoItem});
			legacyRegisterMenu.Name = Strings.xhk();
			legacyRegisterMenu.Size = new Size(61, 20);
			legacyRegisterMenu.Text = Strings.xhl();
			legacyProductKeyItem.Name = Strings.xhm();
			legacyProductKeyItem.Size = new Size(539, 66);
			legacyProductKeyItem.Text = Strings.vnh();
			legacyProductKeyItem.Click += OnProductKeyClick;
			legacyUserInfoItem.Name = Strings.xhn();
			legacyUserInfoItem.Size = new Size(539, 66);
			legacyUserInfoItem.Text = Strings.xho();
			legacyUserInfoItem.Click += OnUserInfoClick;
			legacyRegisterSeparator.Name = Strings.xhp();
			legacyRegisterSeparator.Size = new Size(536, 6);
			legacyRegisterInfoItem.Name = Strings.xhq();
			legacyRegisterInfoItem.Size = new Size(539, 66);
			legacyRegisterInfoItem.Text = Strings.xhr();
			legacyHelpMenu.DropDownItems.AddRange(new ToolStripItem[] {
			legacyHelpItem,
			legacyHelpExtraItem});
			legacyHelpMenu.Name = Strings.xhs();
			legacyHelpMenu.Size = new Size(44, 20);
			legacyHelpMenu.Text = Strings.xht();
			legacyHelpItem.Name = Strings.xhu();
			legacyHelpItem.Size = new Size(344, 66);
			legacyHelpItem.Text = Strings.xhv();
			legacyHelpExtraItem.Name = Strings.xhw();
			legacyHelpExtraItem.Size = new Size(344, 66);
			legacyHelpExtraItem.Text = Strings.xcs();
			legacyFileMenu2.Name = Strings.xhx();
			legacyFileMenu2.Size = new Size(37, 20);
			legacyFileMenu2.Text = Strings.xgz();
			legacyOpenItem.Name = Strings.xhy();
			legacyOpenItem.Size = new Size(163, 22);
			legacyOpenItem.Text = Strings.xhz();
			legacyExitItem2.Name = Strings.xia();
			legacyExitItem2.Size = new Size(163, 22);
			legacyExitItem2.Text = Strings.xhe();
			legacySeparator.Name = Strings.xib();
			legacySeparator.Size = new Size(160, 6);
			menuStrip.AccessibleRole = AccessibleRole.MenuBar;
			menuStrip.BackColor = Color.FromArgb(38, 50, 56);
			menuStrip.GripMargin = new Padding(2, 2, 0, 2);
			menuStrip.ImageScalingSize = new Size(24, 24);
			menuStrip.Items.AddRange(new ToolStripItem[] {
			fileMenu,
			registerMenu,
			helpMenu,
			linksMenu,
			supportMenu});
			menuStrip.Location = new Point(0, 0);
			menuStrip.Name = Strings.xic();
			menuStrip.Size = new Size(2001, 56);
			menuStrip.TabIndex = 6;
			menuStrip.Text = Strings.xic();
			menuStrip.BackColorChanged += OnMenuStripBackColorChanged;
			fileMenu.BackColor = Color.Transparent;
			fileMenu.DropDownItems.AddRange(new ToolStripItem[] {
			exitMenuItem});
			fileMenu.ForeColor = Color.White;
			fileMenu.Name = Strings.xid();
			fileMenu.Size = new Size(103, 52);
			fileMenu.Text = Strings.xgz();
			exitMenuItem.BackColor = SystemColors.Control;
			exitMenuItem.Image = Resources.exiticon;
			exitMenuItem.Name = Strings.xie();
			exitMenuItem.ShortcutKeys = (Keys.Control | Keys.E);
			exitMenuItem.Size = new Size(393, 66);
			exitMenuItem.Text = Strings.xhe();
			exitMenuItem.Click += OnExitClick;
			registerMenu.BackColor = Color.Transparent;
			registerMenu.DropDownItems.AddRange(new ToolStripItem[] {
			productKeyMenuItem,
			userInfoMenuItem,
			messageMenuItem});
			registerMenu.ForeColor = Color.White;
			registerMenu.Name = Strings.xif();
			registerMenu.Size = new Size(172, 52);
			registerMenu.Text = Strings.xhl();
			productKeyMenuItem.Name = Strings.xig();
			productKeyMenuItem.ShortcutKeys = (Keys.Control | Keys.K);
			productKeyMenuItem.Size = new Size(685, 66);
			productKeyMenuItem.Text = Strings.vnh();
			productKeyMenuItem.Click += OnProductKeyClick;
			userInfoMenuItem.Name = Strings.xih();
			userInfoMenuItem.ShortcutKeys = (Keys.Control | Keys.W);
			userInfoMenuItem.Size = new Size(685, 66);
			userInfoMenuItem.Text = Strings.xfe();
			userInfoMenuItem.Click += OnUserInfoClick;
			messageMenuItem.Name = Strings.xii();
			messageMenuItem.ShortcutKeys = (Keys.Control | Keys.T);
			messageMenuItem.Size = new Size(685, 66);
			messageMenuItem.Text = Strings.xij();
			messageMenuItem.Click += OnMessageClick;
			helpMenu.BackColor = Color.Transparent;
			helpMenu.DropDownItems.AddRange(new ToolStripItem[] {
			aboutMenuItem,
			restartMenuItem,
			sidebarMenuItem,
			versionMenuItem,
			feedbackMenuItem,
			notificationsMenuItem});
			helpMenu.ForeColor = Color.White;
			helpMenu.Name = Strings.xik();
			helpMenu.Size = new Size(123, 52);
			helpMenu.Text = Strings.xht();
			helpMenu.Click += OnHelpMenuClick;
			aboutMenuItem.Name = Strings.xil();
			aboutMenuItem.Size = new Size(733, 66);
			aboutMenuItem.Text = Strings.xim();
			aboutMenuItem.Click += OnAboutClick;
			restartMenuItem.Name = Strings.xin();
			restartMenuItem.Size = new Size(733, 66);
			restartMenuItem.Text = Strings.xio();
			restartMenuItem.Click += OnRestartClick;
			sidebarMenuItem.Name = Strings.xip();
			sidebarMenuItem.Size = new Size(733, 66);
			sidebarMenuItem.Text = Strings.wjr();
			sidebarMenuItem.Click += OnSidebarClick;
			versionMenuItem.Name = Strings.xiq();
			versionMenuItem.Size = new Size(733, 66);
			versionMenuItem.Text = Strings.xir();
			versionMenuItem.Click += OnVersionClick;
			feedbackMenuItem.Name = Strings.xis();
			feedbackMenuItem.Size = new Size(733, 66);
			feedbackMenuItem.Text = Strings.wah();
			feedbackMenuItem.Click += OnFeedbackClick;
			notificationsMenuItem.Name = Strings.xit();
			notificationsMenuItem.Size = new Size(733, 66);
			notificationsMenuItem.Text = Strings.xiu();
			notificationsMenuItem.Click += OnNotificationsClick;
			linksMenu.ForeColor = Color.White;
			linksMenu.Name = Strings.xiv();
			linksMenu.Size = new Size(291, 52);
			linksMenu.Text = Strings.xiw();
			linksMenu.Click += OnLinksMenuClick;
			supportMenu.DropDownItems.AddRange(new ToolStripItem[] {
			supportMenuItem,
			supportOptionMenuItem});
			supportMenu.Name = Strings.xix();
			supportMenu.Size = new Size(192, 52);
			supportMenu.Text = Strings.xiy();
			supportMenuItem.Name = Strings.xiz();
			supportMenuItem.Size = new Size(587, 66);
			supportMenuItem.Text = Strings.xja();
			supportMenuItem.Click += OnSupportClick;
			supportOptionMenuItem.Name = Strings.xjb();
			supportOptionMenuItem.Size = new Size(587, 66);
			supportOptionMenuItem.Text = Strings.wjl();
			supportOptionMenuItem.Click += OnSupportOptionClick;
			AutoScaleDimensions = new SizeF(18f, 45f);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.FromArgb(236, 239, 241);
			BackgroundImage = Resources.edu8;
			ClientSize = new Size(2001, 711);
			Controls.Add(contentPanel);
			Controls.Add(menuStrip);
			Font = new Font(Strings.sfv(), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			Icon = (Icon)componentResourceManager.GetObject(Strings.xey());
			MinimumSize = new Size(900, 550);
			Name = Strings.xjc();
			Text = Strings.wzt();
			WindowState = FormWindowState.Maximized;
			FormClosing += HomePage_FormClosing;
			FormClosed += HomePage_FormClosed;
			Load += HomePage_Load;
			MouseEnter += OnMouseEnterHome;
			Resize += HomePage_Resize;
			contentPanel.ResumeLayout(false);
			homePanel.ResumeLayout(false);
			sideFlowPanel.ResumeLayout(false);
			activationBar.ResumeLayout(false);
			activationBar.PerformLayout();
			((ISupportInitialize)warningPictureBox).EndInit();
			menuStrip.ResumeLayout(false);
			menuStrip.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}


        /// <summary>
        /// A static initializer, so it is evaluated once when the type is first used, before any
        /// HomePage constructor runs.
        /// </summary>
        private static string WindowTitle = $"{AppAssets.qew}{Strings.sgt()}{AppAssets.qey}{Strings.sfo()}{AppAssets.qfy}";
		private void OnProfileClick(object sender, EventArgs e) {
			ProfileShow();
		}
		
		private void OnDictionaryClick(object sender, EventArgs e) {
			DictionaryShow();
		}
		
		private void OnLeaderboardClick(object sender, EventArgs e) {
			LeaderboardShow();
		}
		
		private void OnBookmarkClick(object sender, EventArgs e) {
			BookmarkShow();
		}
		
		private void OnNotifyClick(object sender, EventArgs e) {
			NotifyShow();
		}
		
		private void OnActivateClick(object sender, EventArgs e) {
			ActivateShow();
		}
		
		private void OnPracticeClick(object sender, EventArgs e) {
			PracticeShow();
		}
		
		private void OnClassroomClick(object sender, EventArgs e) {
			ClassroomShow(Strings.sez());
		}

        private void OnQuestionSearchClick(object sender, EventArgs e) {
			QuestionSearchShow();
		}
		
		private void OnResultHistoryClick(object sender, EventArgs e) {
			ResultHistoryShow();
		}
		
		private void OnPerformanceClick(object sender, EventArgs e) {
			PerformanceShow();
		}

        private void OnGamesClick(object sender, EventArgs e) {
			EducationalGamesShow();
		}
		
		private void OnExaminerClick(object sender, EventArgs e) {
			ExaminerShow();
		}
		
		private void OnLiteratureClick(object sender, EventArgs e) {
			LiteratureShow();
		}
		
		private void OnChallengeClick(object sender, EventArgs e) {
			ChallengeShow(Strings.sez());
		}
		
		private void OnCareerGuideClick(object sender, EventArgs e) {
			CareerGuideShow();
		}
		
		private void OnMoreAppsClick(object sender, EventArgs e) {
			ShowCareerMenu();
		}
		
		private void OnLeaderboardMenuClick(object sender, EventArgs e) {
			LeaderboardShow();
		}

        /// <summary>
        /// Hides the button while ktk runs and passes ShowBotButton as the callback that brings it
        /// back.
        /// </summary>
        private void OnBotClick(object sender, EventArgs e) {
            botButton.Hide();
            UpdateChecker.ktk(ShowBotButton);
        }

        private void ShowBotButton()
        {
            botButton.Show();
        }

        private void OnProfileClosed() {
            OnUsernameChanged();
        }

        /// <summary>
        /// Attached as loa only when ChallengeShow received a numeric level.
        /// </summary>
        private void OnChallengeFinished()
        {
            challengePage.lof();
        }

        /// <summary>
        /// Draws the count onto the notification image, gives the result to the banner button
        /// through dqc(img), then calls the parameterless dqc on the same button.
        /// </summary>
        private void UpdateNotifyIcon(int count) {
            var img = CustomGraphics.CreateNotifyIcon(Resources.notification, count, 80, Color.White);
            bannerHost.reg().dqc(img);
            bannerHost.reg().dqc();
        }
    }
}
