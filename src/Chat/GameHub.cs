/*
 * Builds a hub of game tiles inside a host control and switches between the tile grid and one
 * game's panel. BuildGames creates each game, adds its tile to a centred flow panel and keeps the
 * game in a list. A game that is entered sets ClickAction, which shows the menu button and sends
 * its clicks to that game. ResetView clears the action and restores the default title. The
 * isRunning flag decides whether closing the page first acts like a menu click.
 */
namespace Chat
{
    class GameHub
    {
        public App.Navigation.TopBar page;
        public System.Windows.Forms.Control container;
        public System.Windows.Forms.Control contentArea;
        /// <summary>
        /// Every game created by BuildGames is kept here so DisposeGames can release each one.
        /// </summary>
        private System.Collections.Generic.List<GameTileBase> games = new System.Collections.Generic.List<GameTileBase>();
        public System.Windows.Forms.Control menuButton;
        public System.Windows.Forms.Label titleLabel;
        public System.Windows.Forms.Control gamesPanel;
        public string DefaultTitle = App.StringTable.GamesTitle();
        /// <summary>
        /// Games share these two slides: the forward one when a game panel enters, the backward one
        /// when the games panel returns.
        /// </summary>
        public App.Controls.AnimationBase forwardSlide = new App.Editors.SlideTransition(1, App.Controls.AnimationBase.SlidePath.Horizontal, false);
        public App.Controls.AnimationBase backwardSlide = new App.Editors.SlideTransition(-1, App.Controls.AnimationBase.SlidePath.Horizontal, false);
        /// <summary>
        /// GameTileBase.IsActive writes this flag, and OnPageClosed reads it.
        /// </summary>
        public bool isRunning;
        private System.EventHandler clickAction;

        /// <summary>
        /// RightActivated is hooked before Initialize, so close requests reach OnPageClosed. Only
        /// this constructor sets page, which ShowPage needs.
        /// </summary>
        public GameHub(App.Navigation.TopBar page) { this.page = page; page.RightActivated = this.OnPageClosed; this.Initialize(page.ContentControl, page.FooterControl, page.LeftIcon, page.Title); }
        public GameHub(System.Windows.Forms.Control container, System.Windows.Forms.Control contentArea, System.Windows.Forms.Control menuButton, System.Windows.Forms.Label titleLabel) { this.Initialize(container, contentArea, menuButton, titleLabel); }
        /// <summary>
        /// The fields must be set before BuildGames, because it sizes against container and its
        /// closing ResetView writes titleLabel, contentArea and the menu button's visibility.
        /// </summary>
        private void Initialize(System.Windows.Forms.Control container, System.Windows.Forms.Control contentArea, System.Windows.Forms.Control menuButton, System.Windows.Forms.Label titleLabel) { this.container = container; this.contentArea = contentArea; this.menuButton = menuButton; this.menuButton.Click += new System.EventHandler(this.OnMenuClicked); this.titleLabel = titleLabel; this.BuildGames(); }
        /// <summary>
        /// The first two games are always added; the other two are added only when the content
        /// loader reports it is loaded. The badge font is h / 2 = 100 points. The panel is centred
        /// by integer halves of the spare space: a 900-wide container and a 420-wide panel give
        /// Left = (900 - 420) / 2 = 240. The final ResetView starts the hub with no action, so the
        /// menu button is hidden.
        /// </summary>
        public void BuildGames() { System.Windows.Forms.FlowLayoutPanel flowPanel = new System.Windows.Forms.FlowLayoutPanel { FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight, AutoSize = true, AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink }; System.Drawing.Color tint = System.Drawing.Color.WhiteSmoke; System.Drawing.Image mathIcon = App.Controls.ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.math_icon, tint); System.Drawing.Image pinIcon = App.Controls.ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.pin_drop, tint); int w = 200; int h = 200; System.Drawing.Font font = new System.Drawing.Font(Admissions.FontSet.MediumFont.FontFamily, h / 2, System.Drawing.FontStyle.Bold); AnswerGrid.BrowserPage browserGame = new AnswerGrid.BrowserPage(this, App.StringTable.BrowserGameName(), pinIcon, App.StringTable.BrowserGameSubject(), App.Navigation.AppState.ExamRevision, App.StringTable.BrowserGameSource()); AnswerGrid.DrillScreen2 drillGame = new AnswerGrid.DrillScreen2(this, App.StringTable.DrillGameName(), mathIcon, App.StringTable.DrillGameSubject(), ZenteVia.Properties.Resources.mathrush_background); this.games.Add(browserGame); this.games.Add(drillGame); flowPanel.Controls.Add(browserGame.CreateTile()); flowPanel.Controls.Add(drillGame.CreateTile()); if (App.Navigation.AppServices.GetContentLoader().IsLoaded()) { System.Drawing.Image levelIcon = App.Controls.ImageExtensions.CreateTextBadge(App.StringTable.LevelGameIconText(), new System.Drawing.Size(w, h), font, tint, System.Drawing.Color.Transparent, true, h / 2, 10, tint); AnswerGrid.LevelMenuScreen levelGame = new AnswerGrid.LevelMenuScreen(this, App.StringTable.LevelGameName(), levelIcon, App.StringTable.LevelGameSubject(), ZenteVia.Properties.Resources.millionaire_background, App.Navigation.AppState.CurrencyCache); this.games.Add(levelGame); flowPanel.Controls.Add(levelGame.CreateTile()); System.Drawing.Image celebrityIcon = App.Controls.ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.celebrity, tint); AnswerGrid.DrillScreen celebrityGame = new AnswerGrid.DrillScreen(this, App.StringTable.CelebrityGameName(), celebrityIcon, App.StringTable.CelebrityGameSubject(), ZenteVia.Properties.Resources.millionaire_background, App.Navigation.AppState.CurrencyCache); this.games.Add(celebrityGame); flowPanel.Controls.Add(celebrityGame.CreateTile()); } this.gamesPanel = flowPanel; this.container.Controls.Add(this.gamesPanel); this.gamesPanel.Left = (this.container.Width - this.gamesPanel.Width) / 2; this.gamesPanel.Top = (this.container.Height - this.gamesPanel.Height) / 2; this.ResetView(null, null); }

        /// <summary>
        /// Setting ClickAction to null through the property also hides the menu button.
        /// </summary>
        public void ResetView(object sender, System.EventArgs e) { this.ClickAction = null; this.titleLabel.Text = this.DefaultTitle; this.contentArea.Controls.Clear(); }

        public void DisposeGames() { foreach (GameTileBase game in this.games) { game.ReleaseResources(); } this.contentArea.Dispose(); this.container.Dispose(); }

        /// <summary>
        /// While a game is running, closing the page first runs the current click action, such as
        /// sliding back to the games panel.
        /// </summary>
        public void OnPageClosed(object sender, System.EventArgs e) { if (this.isRunning) { this.OnMenuClicked(null, null); } }
        public void ShowPage(App.Controls.AnimationBase transition = null) { this.page.Close(transition); }
        public void OnMenuClicked(object sender, System.EventArgs e) { this.clickAction?.Invoke(this, e); }
        /// <summary>
        /// The menu button is visible exactly when a handler is set, so assigning null both clears
        /// the action and hides the button.
        /// </summary>
        public System.EventHandler ClickAction { get { return this.clickAction; } set { this.clickAction = value; this.menuButton.Visible = this.clickAction != null; } }
    }
}
