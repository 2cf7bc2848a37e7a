/*
 * Lists the unlocked levels from a catalog as tile buttons and slides between that list and a
 * level board. Choosing a tile builds a LevelModel, shows it in the LevelBrowser, slides in the
 * board and shows a start prompt with the target score. When a level finishes, the browser calls
 * OnLevelFinished, which turns the reached level into points from a fixed table and compares the
 * result with the best score held in scoreAfterGame. A better result is saved, shown, announced
 * and synced. The back action set on entry stops the board and rebuilds the level list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Controls2;
using GameCore;
using Localization;
using Resources2;
using Widgets;

namespace App.Charting
{
    /// <summary>
    /// Menu of levels; opens a level, records better scores and notifies about them.
    /// </summary>
    internal class LevelMenuScreen : ScreenBase
    {
        private Color accentColor;
        /// <summary>
        /// A single slide animation shared by both directions. Direction is set to 1 going into a
        /// level and to −1 going back.
        /// </summary>
        private Animation.PageSlide previousWindow;
        /// <summary>
        /// Points for reaching levels 1 to 15, looked up as scoreTable[level − 1]. The last entry
        /// also serves as the maximum for Percent and as the target shown in the intro.
        /// </summary>
        private int[] scoreTable;
        private int[] maxNumbersPerLevel;
        private Image background_panel_image;
        private Image levelIcon;
        /// <summary>
        /// Loaded once in the constructor. The tile list is rebuilt from it each time the menu is
        /// shown.
        /// </summary>
        private LevelCatalog levelCatalog;
        private LevelBrowser gameGrid;
        private Control backgroundPanel;
        private Control gameSelectPanel;
        private InfoLabel scoreHolder;
        private LevelModel currentLevel;
        /// <summary>
        /// Best score to beat. It is filled by the asynchronous best-score load and replaced
        /// whenever a better result is saved.
        /// </summary>
        private ZenteVia.ScoreTable scoreAfterGame;

        /// <summary>
        /// Current score.
        /// </summary>
        public int Score
        {
            get
            {
                return score;
            }
            set
            {
                score = value;
            }
        }

        /// <summary>
        /// Constructs the level menu.
        /// </summary>
        public LevelMenuScreen(ScreenContext gameContainer, string name, Image icon, string image, Image image_Select, string tag) : base(gameContainer, name, icon, image)
        {
            accentColor = Color.Orange;
            previousWindow = new Animation.PageSlide(1, Animation.AnimationStyle.SlidePath.Vertical, false);
            scoreTable = new int[] { 500, 1000, 2000, 3000, 5000, 7500, 10000, 12500, 15000, 25000, 50000, 100000, 250000, 500000, 1000000 };
            maxNumbersPerLevel = new int[] { 4, 9, 14 };
            background_panel_image = image_Select;
            levelIcon = icon;
            levelCatalog = new LevelCatalog(AppSession.Current, AppAssets.LevelsFile, true).Load();
        }

        /// <inheritdoc/>
        protected override void BuildLevelMenu()
        {
            // The browser is given OnLevelFinished as its completion callback, which receives the
            // clicks, the reached level and the time.
            gameGrid = new LevelBrowser(this.gameContainer, background_panel_image, new Action<int, int, int>(OnLevelFinished));
            backgroundPanel = gameGrid.MainPanel;
            this.gameContainer.Controls.Add(GetLevelPanel());
            // The level panel is centered once here, and again by RecenterPanel after the back
            // animation.
            ResizeHandler.CenterWidth_OnResize(this.gameContainer, null);
            ResizeHandler.CenterHeight_OnResize(this.gameContainer, null);
            gameSelectPanel = gameGrid.BoardPanel;
            scoreHolder = gameGrid.ScoreLabel;
            LoadBestScore();
            base.InitializeScreen();
        }

        private void OnLevelFinished(int clicks, int level, int time)
        {
            // Level 3 maps to scoreTable[2] = 2000. Level 0 gives 0.
            Score = level > 0 ? scoreTable[level - 1] : 0;
            ZenteVia.ScoreTable score = new ZenteVia.ScoreTable();
            score.Tag = Strings.LevelGameName();
            // Percent is the share of the top table value, rounded to 6 places. For example, 2000
            // / 1000000 gives 0.002.
            score.Percent = System.Math.Round((double)((float)Score / (float)scoreTable[scoreTable.Length - 1]), 6);
            score.Subject = GetSubject();
            score.Score = Score;
            score.Time = time;
            score.Subject = GetSubject();
            // Compares against the best score loaded from ScoreService or the last one saved here.
            // Only a better result is saved, shown and announced.
            if (score.IsBetterThan(scoreAfterGame))
            {
                scoreHolder.SetText(GetScoreString((int)score.Score));
                ScoreService.Save(score, (Action)null);
                // The new result becomes the baseline, so a later finish must beat it to trigger
                // another save.
                scoreAfterGame = score;
                string title = Strings.RecordTitle();
                string message = Strings.RecordMessage();

                message = string.Format(message, score.Subject, Strings.LevelGameName(), score.Subject, Strings.ScorePrefix() + Score.ToString(), TimeConverter.ToVerboseHMS(time.ToString() ?? Strings.Blank()));

                Dictionary<string, string> collection = new Dictionary<string, string>();
                collection.Add(Strings.NotificationActionKey(), Strings.Start());

                NotificationService.Raise(title, message, ZenteVia.NotifyCategory.GAME.ToString(), collection, false);
                ScoreSaver scoreSaver = new ScoreSaver();
                scoreSaver.Sync((Action<ScoreInfo>)null);
            }

            // Runs whether or not the score was a record.
            FinishLevel();
        }

        private FlowLayoutPanel GetLevelPanel()
        {
            FlowLayoutPanel levelPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                MaximumSize = new Size(gameContainer.Width - 20, 0),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            for (int i = 0; i < levelCatalog.Catalog.Count; i++)
            {
                // Only unlocked levels get a tile. Since the panel is rebuilt on return, the
                // unlock state is re-read each time.
                if (levelCatalog.Catalog.Levels[i].IsUnlocked())
                {
                    string levelName = levelCatalog.Catalog.Names[i];
                    ImageButton levelcontrol = GetLevelControl(levelName, levelIcon);
                    // Copies the loop variable, so each click handler captures its own index
                    // rather than the shared loop counter.
                    int index = i;
                    levelcontrol.Click += (s, e) => OnLevelSelect(index);
                    levelPanel.Controls.Add(levelcontrol);
                }
            }
            return levelPanel;
        }

        private ImageButton GetLevelControl(string header, Image image)
        {
            ImageButton gameControl = new ImageButton()
            {
                Height = 80,
                Width = 120,
                Text = header,
                Font = AppFonts.Tile,
                ForeColor = Color.White
            };
            gameControl.SetPadding(4);
            gameControl.SetBorder(4);
            gameControl.SetBorderRadius(50);
            gameControl.SetImage(image);
            gameControl.SetColor(Palette.Accent);
            gameControl.Cursor = Cursors.Hand;
            return gameControl;
        }

        private void OnLevelSelect(int index)
        {
            LevelEntry level = levelCatalog.Catalog.Levels[index];
            level.SetHint(Strings.LevelHint());
            level.SetDelay(200);
            // Wraps the chosen catalog entry, with its hint and delay applied, into the model the
            // browser shows.
            LevelData levelData = new LevelData(level, false, true, true, false);
            currentLevel = new LevelModel(levelData);
            gameGrid.SetLevel(currentLevel);
            gameGrid.ShowLevel();
            previousWindow.Direction = 1;
            // Slides the level list away. The board panel, path, back action and intro prompt are
            // applied only once the slide completes.
            Animation.ControlAnimation animationClick = new Animation.ControlAnimation(this.gameContainer, backgroundPanel, previousWindow, (s, e) =>
            {
                context.ContentPanel.Controls.Add(gameSelectPanel);
                context.PathLabel.Text = Common.ConstructPath(new string[] { context.RootPath, Strings.LevelsSegment(), levelData.Name });
                // Back now returns to the level list instead of leaving the screen.
                context.SetBackAction(new EventHandler(ReturnToLevels));
                ShowLevelIntro();
            }, null);
            animationClick.Start();
        }

        private void FinishLevel()
        {
            CommitScore();
            gameGrid.Finish();
        }

        private void ShowLevelIntro()
        {
            // Reloads the best score and clears the board before each intro prompt, so every
            // attempt starts from a clean board and a current baseline.
            LoadBestScore();
            gameGrid.GetBoard().Clear();
            AlertDialog introAlert = new AlertDialog(null)
            {
                Owner = gameContainer.FindForm()
            };
            introAlert.ShowCloseButton(false);
            introAlert.AlertWidth = 300;
            introAlert.ContentWidth = 400;
            // The target shown is the last table entry, formatted with the score prefix and
            // format.
            string message = string.Format(Strings.TargetScoreMessage(), Strings.ScorePrefix() + scoreTable[scoreTable.Length - 1].ToString(Strings.ScoreFormat()));
            introAlert.ShowButtons(true, true);
            introAlert.SetAnimation(true, true);
            introAlert.ShowMessage(message, Strings.Blank(), Strings.Start(), null, new EventHandler(OnStartClicked), null, null, default(ContentAlignment?));
        }

        private void StartLevel()
        {
            SetControlsActive(true);
            gameGrid.Start();
        }

        private string GetScoreString(int score)
        {
            return Strings.ScorePrefix() + score.ToString(Strings.ScoreFormat());
        }

        /// <inheritdoc/>
        protected override void OnClose()
        {
            base.CloseScreen();
        }

        /// <inheritdoc/>
        protected override void OnIdle(object sender, EventArgs e)
        {
        }

        private void ReturnToLevels(object sender, EventArgs e)
        {
            // The board is stopped before the content panel is cleared and the list slides back in
            // the −1 direction.
            gameGrid.Stop();
            context.ContentPanel.Controls.Clear();
            previousWindow.Direction = -1;
            Control levelPanel = GetLevelPanel();
            Animation.ControlAnimation animation = new Animation.ControlAnimation(gameContainer, levelPanel, previousWindow, new EventHandler(OnLevelsShown), new EventHandler(RecenterPanel));
            animation.Start();
        }

        /// <inheritdoc/>
        public override string GetTitleText()
        {
            return Strings.LevelGameName();
        }

        /// <inheritdoc/>
        public override string GetSubtitle()
        {
            if (currentLevel != null)
            {
                return currentLevel.GetName();
            }
            return Strings.Blank();
        }

        /// <inheritdoc/>
        protected override void CommitScore()
        {
        }

        private void LoadBestScore()
        {
            ScoreService.LoadBest(Strings.LevelGameName(), GetSubject(), new Action<ZenteVia.ScoreTable>(OnGetScore));
        }

        /// <inheritdoc/>
        public override void ReleaseResources()
        {
            if (gameGrid != null)
            {
                gameGrid.ReleaseAll();
            }
            base.ReleaseResources();
        }

        private void OnStartClicked(object sender, EventArgs e)
        {
            StartLevel();
        }

        private void OnLevelsShown(object sender, EventArgs e)
        {
            context.PathLabel.Text = Common.ConstructPath(new string[] { context.RootPath, Strings.LevelsSegment() });
            // Once the list is back, the back action is restored to the base class's GoBack.
            context.SetBackAction(new EventHandler(base.GoBack));
        }

        private void RecenterPanel(object sender, EventArgs e)
        {
            ResizeHandler.CenterWidth_OnResize(gameContainer, null);
            ResizeHandler.CenterHeight_OnResize(gameContainer, null);
        }

        /// <summary>
        /// Stores the loaded best score and shows it.
        /// </summary>
        private void OnGetScore(ZenteVia.ScoreTable score)
        {
            // The loaded score becomes the baseline for IsBetterThan and is shown at once,
            // truncated to an int.
            scoreAfterGame = score;
            scoreHolder.SetText(GetScoreString((int)score.Score));
        }
    }
}
