/*
 * Base for a hub game: it supplies a square hover tile, a full-size panel that slides in when the
 * tile is clicked, and per-level score bookkeeping. Entering runs the first-run hook once and
 * slides the panel in. The completion callback then sets the hub title and a back action that
 * slides the games panel back, resets the hub and calls OnGameLoaded. Setting IsActive loads the
 * level's best score on start and, on stop, compares the current score with it to announce a
 * record.
 */
namespace Chat
{
    abstract class GameTileBase
    {
        protected System.Drawing.Font titleFont = new System.Drawing.Font(Admissions.FontSet.FontFamilyName, 20, System.Drawing.FontStyle.Bold);
        protected int topMargin = 10;
        protected int bottomMargin = 50;
        protected int panelOffset = 195;
        protected System.Windows.Forms.Control panel;
        protected bool isActive; protected int scoreThreshold; public GameHub hub;
        private ZenteVia.ScoreTable bestScore;
        private Dialogs.HoverTile tile; private System.Drawing.Image image;
        public string label = App.StringTable.GetString3(); protected int tileWidth = 150; protected int tileHeight = 150; protected int spacing = 4; protected bool isFirstRun = true; protected System.Collections.Generic.Dictionary<string, ZenteVia.ScoreTable> scores = new System.Collections.Generic.Dictionary<string, ZenteVia.ScoreTable>(); protected string subject = App.StringTable.GetString3();
        protected App.Controls.AnimationBase slideIn = new App.Editors.SlideTransition(1, App.Controls.AnimationBase.SlidePath.Horizontal, false);

        public bool IsActive { get { return this.isActive; } set { this.isActive = value; this.OnActiveChanged(value); } }
        public System.Windows.Forms.Control ControlPanel { get { return this.panel; } }

        /// <summary>
        /// The panel matches the hub container's size. LoadScoreTable runs from this constructor,
        /// so the abstract GetGameKey is called before any derived constructor body has run.
        /// </summary>
        public GameTileBase(GameHub hub, string label, System.Drawing.Image image, string subject) { this.subject = subject; this.hub = hub; this.label = label; this.image = image; this.panel = new System.Windows.Forms.Panel { Width = hub.container.Width, Height = hub.container.Height, Top = 0, Left = 0 }; this.LoadScoreTable(); }
        protected virtual void ClearFirstRun() { this.isFirstRun = false; }
        /// <summary>
        /// OnStageSelected is handed to the transition, and that is where the title and the hub's
        /// back action get set.
        /// </summary>
        protected void OnEnter(object sender, System.EventArgs e) { if (this.isFirstRun) { this.ClearFirstRun(); this.isFirstRun = false; } App.Controls.ControlTransition transition = new App.Controls.ControlTransition(this.hub.container, this.panel, this.hub.forwardSlide, this.OnStageSelected, null); transition.Start(); }
        /// <summary>
        /// Both size arguments are tileWidth, so the tile is square. The tile is kept because
        /// ReleaseResources reads its icon.
        /// </summary>
        public System.Windows.Forms.Control CreateTile() { this.tile = new Dialogs.HoverTile(this.tileWidth, this.tileWidth, this.label, this.image, App.Navigation.Theme.BackgroundColor, System.Windows.Forms.ControlPaint.Dark(App.Navigation.Theme.BackgroundColor, 0.1f), this.OnEnter); this.tile.label.Font = Admissions.FontSet.MediumBoldFont; this.tile.label.ForeColor = App.Navigation.Theme.BackgroundShade; return this.tile.panel; }
        public abstract string GetGameKey();
        /// <summary>
        /// Assigning ShowGame to ClickAction shows the hub's menu button and makes its click slide
        /// back to the games panel.
        /// </summary>
        protected virtual void OnStageSelected(object sender, System.EventArgs e) { this.hub.titleLabel.Text = App.Controls.StringHelpers.JoinWithSeparator(new string[] { this.hub.DefaultTitle, this.label }); this.hub.ClickAction = this.ShowGame; this.OnShown(); }
        public virtual void ReleaseResources() { if (this.tile.icon.Image != null) this.tile.icon.Image.Dispose(); this.panel.Dispose(); }
        protected virtual void ShowGame(object sender, System.EventArgs e) { App.Controls.ControlTransition transition = new App.Controls.ControlTransition(this.hub.container, this.hub.gamesPanel, this.hub.backwardSlide, this.OnReturned, null); transition.Start(); }
        private void OnReturned(object sender, System.EventArgs e) { this.hub.ResetView(sender, e); this.OnGameLoaded(sender, e); }
        protected virtual void OnGameLoaded(object sender, System.EventArgs e) { }
        public abstract string GetLevel();
        protected virtual void OnShown() { }
        /// <summary>
        /// An empty GetLevel skips all score work. A record is announced only if the level has an
        /// entry and a best score has arrived. For example, a best of 40 and a current 55 make the
        /// current table the new best and publish a notification, while 40 against 40 does nothing.
        /// </summary>
        protected void OnActiveChanged(bool active) { this.hub.isRunning = active; if (!string.IsNullOrEmpty(this.GetLevel())) { if (active) { ScoreRepository.LoadScore(this.GetGameKey(), this.GetLevel(), this.SetBestScore); } else { if (this.scores.ContainsKey(this.GetLevel()) && this.bestScore != null) { ZenteVia.ScoreTable scoreTable = this.scores[this.GetLevel()]; if (scoreTable.Score > this.bestScore.Score) { this.bestScore = scoreTable; this.NotifyNewRecord(scoreTable); } } } } }
        /// <summary>
        /// The dictionary is emptied first, so until SetScores delivers the loaded one, GetScore
        /// returns 0 for every level.
        /// </summary>
        protected void LoadScoreTable() { this.scores = new System.Collections.Generic.Dictionary<string, ZenteVia.ScoreTable>(); ScoreRepository.LoadScoresBySubject(this.GetGameKey(), this.SetScores); }
        protected void SaveScoreTable() { ScoreRepository.SaveScores(System.Linq.Enumerable.ToList(this.scores.Values), null); }
        protected virtual void OnReset() { }
        /// <summary>
        /// Missing levels count as 0, and the int cast truncates stored scores, so 7.9 gives 7.
        /// </summary>
        protected int GetScore(string level) { if (!this.scores.ContainsKey(level)) { return 0; } else { return (int)this.scores[level].Score; } }
        protected bool IsScoreBelowThreshold(string level) { int score = this.GetScore(level); return this.scoreThreshold > score; }
        /// <summary>
        /// Writes only while the stored score is under scoreThreshold, and then overwrites it even
        /// with a lower value. With a threshold of 100 and no entry, GetScore gives 0, so a new
        /// table with Time 3600 is stored under the level, given the score and saved.
        /// </summary>
        protected void SaveScore(string level, int score) { if (this.IsScoreBelowThreshold(level)) { ZenteVia.ScoreTable table = null; if (this.scores.ContainsKey(level)) { table = this.scores[level]; } else { table = ScoreRepository.CreateScore(this.GetGameKey(), level); table.Time = 3600; this.scores[level] = table; } table.Score = score; ScoreRepository.SaveScore(table, null); } }
        /// <summary>
        /// The message formats the record's subject and its score cast to int. After publishing,
        /// pending records are uploaded through a new client.
        /// </summary>
        private void NotifyNewRecord(ZenteVia.ScoreTable record) { string notifyText = this.GetGameKey() + App.StringTable.NewRecordSuffix(); string message = string.Format(App.StringTable.NewRecordMessage(), record.Subject, (int)record.Score); Admissions.PushNotification.Publish(notifyText, message, ZenteVia.NotifyCategory.GAME.ToString(), new System.Collections.Generic.Dictionary<string, string>(), false); App.Navigation.ApiClient client = new App.Navigation.ApiClient(); client.UploadPendingRecords(null); }
        private void SetBestScore(ZenteVia.ScoreTable record) { this.bestScore = record; }
        private void SetScores(System.Collections.Generic.Dictionary<string, ZenteVia.ScoreTable> loaded) { this.scores = loaded; }
    }
}
