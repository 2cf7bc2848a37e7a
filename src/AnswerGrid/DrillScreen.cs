/*
 * Runs a timed drill. A panel of tiles, one per hidden question group in the shared catalog's
 * first section, leads into a question screen, and a finished round may become a saved best score.
 * Start builds a deck for the chosen group, slides the question screen in and shows an intro
 * dialog whose start button calls BeginRound. GameScreen reports each finished round through
 * CheckAndSaveResult, which saves and announces a better record, then shows a result dialog
 * offering retry or back. OnCancel pauses the game and slides a freshly built tile panel back in.
 * ClearFirstRun has to run before Start, because it creates m_QuestionDisplay and the panels the
 * later steps use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App;
using App.Controls;
using App.Editors;
using App.Navigation;
using Admissions;
using Chat;
using Dialogs;
using ZenteVia;

namespace AnswerGrid
{
    internal partial class DrillScreen : GameTileBase
    {
        /// <summary>
        /// Only sets fields; the question screen and tile panel are built later in ClearFirstRun.
        /// The single vertical slide transition is reused for both directions.
        /// </summary>
        public DrillScreen(GameHub settingHandler, string title, Image intro, string freqText, Image hiddenKnobPicture, string questionText)
            : base(settingHandler, title, intro, freqText)
        {
            m_PendingColor = Color.Orange;
            m_TimeLimit = 60;
            m_QuestionPlayer = new SlideTransition(1, AnimationBase.SlidePath.Vertical, false);

            m_HiddenKnobPicture = hiddenKnobPicture;
            m_QuestionPicture = intro;

            // Tiles and decks come from the first section of the shared catalog, read once here
            // for the life of this screen.
            m_Section = ExamCatalog.GetShared().FirstSection().ObjectiveBank;
        }

        public int GetScore()
        {
            return scoreThreshold;
        }

        public void SetScore(int value)
        {
            scoreThreshold = value;
        }

        /// <summary>
        /// Order matters: the display must exist before its root panel, status bar and timer tile
        /// are read, and the tile container is added to panel before the centering helpers run.
        /// </summary>
        protected override void ClearFirstRun()
        {
            m_QuestionDisplay = new GameScreen(panel, m_HiddenKnobPicture, CheckAndSaveResult);
            m_MajorCylinder = m_QuestionDisplay.RootPanel;

            panel.Controls.Add(CreatKnobContainer());
            ControlLayoutHelpers.CenterFirstChildHorizontally(panel, null);
            ControlLayoutHelpers.CenterFirstChildVertically(panel, null);

            m_MinorCylinder = m_QuestionDisplay.StatusBar;
            m_ScoreDisplay = m_QuestionDisplay.TimerTile;

            base.ClearFirstRun();
        }

        /// <summary>
        /// GameScreen calls this when a round ends. position becomes the score and elapsed the time
        /// of a candidate record. The record replaces m_MaxScore only when IsBetterThan says so; in
        /// that case it is also shown, saved and announced, and pending records are uploaded. The
        /// result dialog appears whether or not the record improved.
        /// </summary>
        private void CheckAndSaveResult(int rowCnt, int position, int elapsed)
        {
            SetScore(position);

            ScoreTable scoreTable = new ScoreTable
                                    {
                                        Tag = StringTable.GetDrillKey(),
                                        Percent = 1.0,
                                        Subject = GetLevel(),
                                        Score = GetScore(),
                                        Time = elapsed
                                    };

            scoreTable.Subject = GetLevel();
            if (scoreTable.IsBetterThan(m_MaxScore))
            {
                m_ScoreDisplay.RightText = FetchText((int) scoreTable.Score);
                ScoreRepository.SaveScore(scoreTable, null);

                m_MaxScore = scoreTable;

                string title = StringTable.GetRecordTitle();
                string message = StringTable.GetRecordMessageFormat();

                message = string.Format(message, scoreTable.Subject + StringTable.GetUnitSuffix(), FetchText(GetScore()));

                Dictionary<string, string> payload = new Dictionary<string, string>();

                payload.Add(StringTable.GetActionKey(), StringTable.GetStartText());

                PushNotification.Publish(title, message, NotifyCategory.GAME.ToString(), payload, false);

                ApiClient client = new ApiClient();
                client.UploadPendingRecords(null);
            }
            CalculateScore();
        }

        /// <summary>
        /// Builds a new container on each call, with a tile only for groups whose IsHidden returns
        /// true. A MaximumSize height of 0 leaves the height open, so tiles wrap at the panel width
        /// minus 20.
        /// </summary>
        private FlowLayoutPanel CreatKnobContainer()
        {
            FlowLayoutPanel knobContainder = new FlowLayoutPanel
                                             {
                                                 FlowDirection = FlowDirection.LeftToRight,
                                                 MaximumSize =
                                                     new Size(panel.Width - 20, 0),
                                                 AutoSize = true,
                                                 AutoSizeMode = AutoSizeMode.GrowAndShrink
                                             };

            for (int i = 0; i < m_Section.GroupCount; i++)
            {
                // Copies i so each tile's handler keeps its own group index instead of the loop's
                // final value.
                int index = i;

                if (m_Section.Groups[i].IsHidden())
                {
                    string unitName = m_Section.GroupNames[i];
                    ImageTile unit = CreatePreviewButton(unitName, m_QuestionPicture);
                    unit.Click += (sender, e) => { Start(index); };
                    knobContainder.Controls.Add(unit);
                }
            }

            return knobContainder;
        }

        private ImageTile CreatePreviewButton(String title, Image picture)
        {
            ImageTile button = new ImageTile
                               {
                                   Height = 80, Width = 120, Text = title, Font = FontSet.SmallBoldFont,
                                   ForeColor = Color.White
                               };

            button.SetCornerRadius(4);
            button.SetPaddingSize(4);
            button.SetImagePercent(50);
            button.SetImage(picture);
            button.SetTileColor(Theme.BackgroundColor);
            button.Cursor = Cursors.Hand;
            return button;
        }

        /// <summary>
        /// Sets the chosen group to the drill topic with an active count of 200, wraps it in a new
        /// ExamRecord and QuestionDeck, and resets the game on that deck before the slide starts.
        /// The completion callback runs once the question screen is in place. It shows the status
        /// bar, puts the subject in the title, routes the hub's click to OnCancel and opens the
        /// intro.
        /// </summary>
        private void Start(int idx)
        {
            QuizSet quizSet = m_Section.Groups[idx];
            quizSet.SetActiveTopic(StringTable.GetDrillTopic());
            quizSet.SetActiveCount(200);
            ExamRecord record = new ExamRecord(quizSet, false, true, true, false);
            m_Deck = new QuestionDeck(record);
            m_QuestionDisplay.AttachSession(m_Deck);
            m_QuestionDisplay.ResetGame();

            // Direction 1 slides the question screen in; OnCancel uses -1 with the same transition
            // object for the way back.
            m_QuestionPlayer.SetDirection(1);

            ControlTransition timer = new ControlTransition(panel, m_MajorCylinder, m_QuestionPlayer, (sender, e) =>
                                                            {
                                                                hub.contentArea.Controls.Add(m_MinorCylinder);
                                                                hub.titleLabel.Text = StringHelpers.JoinWithSeparator(new[]
                                                                                                                      {
                                                                                                                          hub.DefaultTitle,
                                                                                                                          StringTable.GetDrillTitle(),
                                                                                                                          record.SubjectName
                                                                                                                      });
                                                                hub.ClickAction = OnCancel;

                                                                ShowIntrigue();
                                                            }, null);
            timer.Start();
        }

        /// <summary>
        /// First requests the stored best for this level; its callback, CalculateScore(ScoreTable),
        /// sets m_MaxScore and the timer tile's right text. The intro text embeds m_TimeLimit as a
        /// long duration. Start leads to BeginRound, and back leads to OnCancel.
        /// </summary>
        private void ShowIntrigue()
        {
            LoadBestScore();

            PopupDialog box = new PopupDialog(null) { Owner = panel.FindForm() };
            box.SetHeaderVisible(false);

            box.baseWidth = 300;
            box.maxWidth = 400;

            var template = string.Format(StringTable.GetIntroFormat(), FormatHelper.ToLongDuration(m_TimeLimit.ToString()));

            box.PrepareEntrance(true, true);
            box.PrepareExit(true, true);

            box.ShowMessage(template, StringTable.GetString3(), StringTable.GetStartText(), StringTable.GetString130(),
                            NextAct, OnIntroBack, null, null);
        }

        private string FetchText(int x)
        {
            return x.ToString();
        }

        /// <summary>
        /// Calls OnReset, then reports correct answers against rounds. Each number gets the
        /// question unit plus GetString72 when it is above 1, or GetString3 otherwise, so 1 and 3
        /// take different suffixes. Retry leads to BeginRound, and back leads to OnCancel.
        /// </summary>
        private void CalculateScore()
        {
            OnReset();

            PopupDialog box = new PopupDialog(null) { Owner = panel.FindForm() };
            box.SetHeaderVisible(false);
            box.baseWidth = 300;
            box.maxWidth = 400;
            var x = m_QuestionDisplay.CorrectCount + StringTable.GetQuestionUnit() +
                    (m_QuestionDisplay.CorrectCount > 1 ? StringTable.GetString72() : StringTable.GetString3());
            var y = m_QuestionDisplay.Round + StringTable.GetQuestionUnit() +
                    (m_QuestionDisplay.Round > 1 ? StringTable.GetString72() : StringTable.GetString3());
            var message = string.Format(StringTable.GetResultFormat(), x, y);

            box.PrepareEntrance(true, true);
            box.PrepareExit(true, true);

            box.ShowMessage(message, StringTable.GetString3(), StringTable.GetRetryText(), StringTable.GetString130(),
                            OnOK, OnResultBack, null, null);
        }

        private void BeginRound()
        {
            IsActive = true;
            m_QuestionDisplay.StartGame();
        }

        protected override void OnShown()
        {
            base.OnShown();
        }

        protected override void OnGameLoaded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Pausing and clearing the hub content area removes the status bar added in Start before a
        /// fresh tile container slides back in. OnStagesShown restores the title and routes the
        /// hub's click to ShowGame; OnStagesArrived recenters the tiles.
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
        {
            m_QuestionDisplay.Pause();
            hub.contentArea.Controls.Clear();
            m_QuestionPlayer.SetDirection(-1);

            Control container = CreatKnobContainer();
            ControlTransition timer = new ControlTransition(panel, container, m_QuestionPlayer, OnStagesShown, OnStagesArrived);
            timer.Start();
        }

        /// <summary>
        /// Once Start has made a deck, the level is the deck's title; before that, GetString3 is
        /// returned. Loading and saving scores both key on this value.
        /// </summary>
        public override string GetLevel()
        {
            if (m_Deck != null)
            {
                return m_Deck.GetTitle();
            }

            return StringTable.GetString3();
        }

        public override string GetGameKey()
        {
            return StringTable.GetDrillKey();
        }

        private void LoadBestScore()
        {
            ScoreRepository.LoadScore(StringTable.GetDrillKey(), GetLevel(), new Action<ScoreTable>(CalculateScore));
        }

        /// <summary>
        /// m_QuestionDisplay exists only after ClearFirstRun, hence the null check.
        /// </summary>
        public override void ReleaseResources()
        {
            base.ReleaseResources();
            if (m_QuestionDisplay != null)
            {
                m_QuestionDisplay.ReleaseResources();
            }
        }

        private void NextAct(object x, EventArgs y)
        {
            BeginRound();
        }

        private void OnIntroBack(object sender, EventArgs e)
        {
            OnCancel(sender, e);
        }

        private void OnOK(object sender, EventArgs e)
        {
            BeginRound();
        }

        private void OnResultBack(object sender, EventArgs e)
        {
            OnCancel(sender, e);
        }

        private void OnStagesShown(object sender, EventArgs e)
        {
            hub.titleLabel.Text = StringHelpers.JoinWithSeparator(new[] { hub.DefaultTitle, StringTable.GetDrillTitle() });
            hub.ClickAction = ShowGame;
        }

        private void OnStagesArrived(object sender, EventArgs e)
        {
            ControlLayoutHelpers.CenterFirstChildHorizontally(panel, null);
            ControlLayoutHelpers.CenterFirstChildVertically(panel, null);
        }

        /// <summary>
        /// Callback for LoadScore. It takes the loaded record as the best to beat and shows its
        /// score, so m_ScoreDisplay must already have been assigned in ClearFirstRun.
        /// </summary>
        private void CalculateScore(ScoreTable x)
        {
            m_MaxScore = x;
            m_ScoreDisplay.RightText = FetchText((int) x.Score);
        }
    }
}
