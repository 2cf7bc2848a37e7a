/*
 * Shows a menu of tiles, one for each group of the first exam section's objective bank whose
 * IsHidden returns true. Clicking a tile builds a 200-question deck for that group and slides to
 * the embedded GameScreen2. The game screen reports each finished round through OnRoundFinished.
 * That method maps the reached level to a prize ladder, compares the result with the stored best
 * (TSCORE), and on an improvement saves it, publishes a notification and uploads pending records.
 * The hub's back action slides the menu back in and clears the game's info panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using App.Navigation;
using App.Editors;
using Chat;
using Dialogs;
using App;
using ZenteVia;

namespace AnswerGrid
{
    class LevelMenuScreen : GameTileBase
    {
        Color gold;
        public Panel tabOption;
        private SlideTransition setting;
        private Image droplet;
        int[] score;
        /// <summary>
        /// Prize ladder indexed by level minus one; the last entry, 1,000,000, is the top prize
        /// used for percentages and the win message.
        /// </summary>
        int[] driftValue = new[] { 4, 9, 14 };
        private Image shield;
        private ScoreTable TSCORE;
        private ExamSection section;
        private GameScreen2 screen;
        private Control infoPanel;
        private DualBar balanceBar;
        private QuestionDeck deck;

        public int Points
        {
            get => scoreThreshold;
            set => scoreThreshold = value;
        }

        /// <summary>
        /// Loads the exam catalog in the constructor, so the section is ready before ClearFirstRun
        /// builds the tile menu from it.
        /// </summary>
        public LevelMenuScreen(GameHub hub, string title, Image icon, string description, Image screenImage, string extra) : base(hub, title, icon, description)
        {
            gold = Color.Orange;
            setting = new SlideTransition(1, AnimationBase.SlidePath.Vertical, false);
            score = new int[] { 500, 1000, 2000, 3000, 5000, 7500, 10000, 12500, 15000, 25000, 50000, 100000, 250000, 500000, 1000000 };
            shield = screenImage;
            droplet = icon;
            section = new ExamCatalog(AppState2.StartupResourcesDir, AppState.AuthorId, true).FirstSection().ObjectiveBank;
        }
        /// <summary>
        /// Creates the game screen before adding the menu, because infoPanel and balanceBar are
        /// taken from it. Loading the stored best needs balanceBar to exist.
        /// </summary>
        protected override void ClearFirstRun()
        {
            screen = new GameScreen2(panel, shield, new Action<int, int, int>(OnRoundFinished));
            tabOption = screen.RootPanel;

            panel.Controls.Add(DropMenu());
            ControlLayoutHelpers.CenterFirstChildHorizontally(panel, null);
            ControlLayoutHelpers.CenterFirstChildVertically(panel, null);

            infoPanel = screen.infoPanel;
            balanceBar = screen.balanceLabel;

            RefreshScoreTable();
            base.ClearFirstRun();
        }

        /// <summary>
        /// Level 0 scores 0; level L scores score[L-1], e.g. level 3 gives 2000. The percent
        /// divides by the top prize and rounds to 6 places, giving 0.002 here. Save, notification
        /// and upload happen only when IsBetterThan reports an improvement over TSCORE; the round
        /// is reset either way.
        /// </summary>
        private void OnRoundFinished(int answered, int level, int seconds)
        {
            Points = level > 0 ? score[level - 1] : 0;
            ScoreTable result = new ScoreTable();
            result.Tag = StringTable.LevelGameKey();
            result.Percent = Math.Round((double)((float)Points / (float)score[score.Length - 1]), 6);
            result.Subject = GetLevel();
            result.Score = Points;
            result.Time = seconds;
            if (result.IsBetterThan(TSCORE))
            {
                balanceBar.RightText = FormatPrize((int)result.Score);
                ScoreRepository.SaveScore(result, null);
                TSCORE = result;
                string title = StringTable.RecordTitle();
                string message = StringTable.RecordMessageFormat();
                message = string.Format(message, new object[] { result.Subject, StringTable.LevelGameKey(), result.Subject, StringTable.CurrencyPrefix() + Points.ToString(), FormatHelper.ToShortDuration(seconds.ToString() ?? StringTable.GetString3()) });
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add(StringTable.ActionKey(), StringTable.StartText());
                PushNotification.Publish(title, message, NotifyCategory.GAME.ToString(), data, false);
                ApiClient client = new ApiClient();
                client.UploadPendingRecords(null);
            }
            EndRound();
        }

        /// <summary>
        /// The load is asynchronous: OnScoreLoaded later replaces TSCORE and the displayed best.
        /// </summary>
        private void RefreshScoreTable()
        {
            ScoreRepository.LoadScore(StringTable.LevelGameKey(), GetLevel(), new Action<ScoreTable>(OnScoreLoaded));
        }

        private void OnScoreLoaded(ScoreTable x)
        {
            TSCORE = x;
            balanceBar.RightText = FormatPrize((int)x.Score);
        }

        FlowLayoutPanel DropMenu()
        {
            // A height of 0 in MaximumSize leaves the height unlimited, so tiles wrap within panel
            // width minus 20 and the panel grows downward.
            FlowLayoutPanel menu = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                MaximumSize = new Size(panel.Width - 20, 0),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };

            for (int i = 0; i < section.GroupCount; i++)
            {
                // The loop variable is copied so each click handler keeps its own group index
                // rather than the loop's final value.
                int index = i;
                if (section.Groups[i].IsHidden())
                {
                    string name = section.GroupNames[i];
                    ImageTile picturePanel = PicturePanel(name, droplet);
                    picturePanel.Click += delegate (object sender, EventArgs e)
                    {
                        PushToRun(index);
                    };
                    menu.Controls.Add(picturePanel);
                }
            }
            return menu;
        }

        ImageTile PicturePanel(string text, Image image)
        {
            ImageTile picturePanel = new ImageTile
            {
                Height = 80,
                Width = 120,
                Text = text,
                Font = FontSet.SmallBoldFont,
                ForeColor = Color.White,
            };
            picturePanel.SetCornerRadius(4);
            picturePanel.SetPaddingSize(4);
            picturePanel.SetImagePercent(50);
            picturePanel.SetImage(image);
            picturePanel.SetTileColor(Theme.BackgroundColor);
            picturePanel.Cursor = Cursors.Hand;
            return picturePanel;
        }

        /// <summary>
        /// Limits the group to all topics and 200 questions, then attaches a fresh deck and resets
        /// the game before the slide begins. The completion handler wires in the info panel, title
        /// and back action, then shows the prize message.
        /// </summary>
        void PushToRun(int index)
        {
            QuizSet quizSet = section.Groups[index];
            quizSet.SetActiveTopic(StringTable.AllTopics());
            quizSet.SetActiveCount(200);
            ExamRecord record = new ExamRecord(quizSet, false, true, true, false);
            deck = new QuestionDeck(record);
            screen.AttachQuestions(deck);
            screen.ResetGame();
            setting.SetDirection(1);
            ControlTransition transition = new ControlTransition(panel, tabOption, setting, new EventHandler(delegate (object sender, EventArgs e)
            {
                hub.contentArea.Controls.Add(infoPanel);
                hub.titleLabel.Text = StringHelpers.JoinWithSeparator(new string[] { hub.DefaultTitle, StringTable.GameSectionTitle(), record.SubjectName });
                hub.ClickAction = new EventHandler(OnBackToMenu);
                ShowPrizeMessage();
            }), null);
            transition.Start();
        }

        private void EndRound()
        {
            OnReset();
            screen.ResetRoundState();
        }

        /// <summary>
        /// Reloads the best score for the newly chosen group and stops any playing sound. Closing
        /// the message starts the round through BeginRound.
        /// </summary>
        private void ShowPrizeMessage()
        {
            RefreshScoreTable();
            screen.GetSoundPlayer().StopPlayback();
            PopupDialog plot_1 = new PopupDialog(null) { Owner = panel.FindForm() };
            plot_1.SetHeaderVisible(false);
            plot_1.baseWidth = 300;
            plot_1.maxWidth = 400;
            string message = string.Format(StringTable.WinMessageFormat(), StringTable.CurrencyPrefix() + score[score.Length - 1].ToString(StringTable.NumberFormat()));
            plot_1.PrepareEntrance(true, true);
            plot_1.PrepareExit(true, true);
            plot_1.ShowMessage(message, StringTable.GetString3(), StringTable.StartText(), null, new EventHandler(OnPrizeMessageClosed), null, null, null);
        }

        private void BeginRound()
        {
            IsActive = true;
            screen.ContinueRound();
        }

        private string FormatPrize(int value)
        {
            return StringTable.CurrencyPrefix() + value.ToString(StringTable.NumberFormat());
        }

        protected override void OnShown()
        {
            base.OnShown();
        }

        protected override void OnGameLoaded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Pauses the game and clears the hub content area, removing the info panel. Then builds a
        /// fresh menu and slides it in the opposite direction.
        /// </summary>
        private void OnBackToMenu(object sender, EventArgs e)
        {
            screen.PauseGame();
            hub.contentArea.Controls.Clear();
            setting.SetDirection(-1);
            Control menu = DropMenu();
            ControlTransition transition = new ControlTransition(panel, menu, setting, new EventHandler(OnMenuShown), new EventHandler(OnMenuArrived));
            transition.Start();
        }

        public override string GetGameKey()
        {
            return StringTable.LevelGameKey();
        }

        public override string GetLevel()
        {
            if (deck != null)
            {
                return deck.GetTitle();
            }
            return StringTable.GetString3();
        }

        protected override void OnReset()
        {
        }

        public override void ReleaseResources()
        {
            if (screen != null)
            {
                screen.ReleaseResources();
            }
            base.ReleaseResources();
        }

        private void OnPrizeMessageClosed(object sender, EventArgs e)
        {
            BeginRound();
        }

        /// <summary>
        /// Once the menu is shown, the hub's click action switches to ShowGame.
        /// </summary>
        private void OnMenuShown(object sender, EventArgs e)
        {
            hub.titleLabel.Text = StringHelpers.JoinWithSeparator(new string[] { hub.DefaultTitle, StringTable.GameSectionTitle() });
            hub.ClickAction = new EventHandler(ShowGame);
        }

        /// <summary>
        /// Recenters the newly built menu, as ClearFirstRun does for the first one.
        /// </summary>
        private void OnMenuArrived(object sender, EventArgs e)
        {
            ControlLayoutHelpers.CenterFirstChildHorizontally(panel, null);
            ControlLayoutHelpers.CenterFirstChildVertically(panel, null);
        }
    }
}
