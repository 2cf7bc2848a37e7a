/*
 * Runs a timed multiple-choice quiz on a panel built in code: a question trapezoid with four
 * answer trapezoids on the left, a ring countdown in a side column, and a separate status bar of
 * stat tiles. The constructor builds the layout. AttachSession then supplies the QuestionDeck, and
 * StartGame starts the background audio, a one-second Timer and the first question. Each answer
 * click scores against the deck, plays a sound and advances through OnNextClick, which moves the
 * deck and round forward and calls ShowQuestion. When the countdown reaches zero, the timer stops
 * and onFinished receives round, points and total seconds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using App;
using App.Controls;
using App.Editors;
using App.Navigation;
using Admissions;
using Dialogs;
using ZenteVia;
namespace Chat
{
    internal class GameScreen
    {
        public GameScreen(Control host, Image backgroundImage, Action<int, int, int> onFinished)
        {
            this.host = host;
            this.backgroundImage = backgroundImage;
            this.audio = new GameAudio();
            this.RootPanel = new Panel
            {
                Width = host.Width,
                Height = host.Height,
                BackgroundImageLayout = ImageLayout.Stretch,
                BackgroundImage = backgroundImage,
                BackColor = Color.DarkBlue
            };
            // Each tick lasts tickInterval milliseconds, 1000 by default, and takes one second off
            // the countdown.
            this.timer = new Timer();
            this.timer.Interval = this.tickInterval;
            this.timer.Tick += this.OnTimerTick;
            this.onFinished = onFinished;
            this.BuildLayout();
        }

        public int Round
        {
            get { return this.round; }
        }

        public int CorrectCount
        {
            get { return this.correctCount; }
        }

        public int Points
        {
            get { return this.points; }
            // Writes through to pointsTile, so it can only be set after BuildLayout has created
            // the tiles.
            set
            {
                this.points = value;
                this.pointsTile.RightText = this.points.ToString(StringTable.GetPointsFormat());
            }
        }

        /// <summary>
        /// Must be called before StartGame or any click, since ShowQuestion and OnNextClick read
        /// the deck without a null check.
        /// </summary>
        public void AttachSession(QuestionDeck deck)
        {
            this.deck = deck;
        }

        protected void BuildLayout()
        {
            this.BuildPanels(this.RootPanel);
            // The status bar is built here but not added to RootPanel; it is reached through the
            // public StatusBar field. RightToLeft flow puts the first-added points tile at the
            // right end.
            this.StatusBar = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.RightToLeft,
                Dock = DockStyle.Fill
            };
            this.pointsTile = this.CreateStatTile(StringTable.GetPointsCaption(), StringTable.GetZeroAmount(), 200);
            this.TimerTile = this.CreateStatTile(StringTable.GetTimerCaption(), StringTable.GetZeroAmount(), 250);
            this.roundTile = this.CreateStatTile(StringTable.GetRoundCaption(), StringTable.GetString14(), 200);
            this.correctTile = this.CreateStatTile(StringTable.GetCorrectCaption(), StringTable.GetInitialRatio(), 200);
            this.StatusBar.Controls.Add(this.pointsTile);
            this.StatusBar.Controls.Add(this.TimerTile);
            this.StatusBar.Controls.Add(this.correctTile);
            this.StatusBar.Controls.Add(this.roundTile);
        }

        /// <summary>
        /// Builds a 24-pixel-high tile with a caption on the left and a value on the right; callers
        /// later update the value through RightText.
        /// </summary>
        private DualBar CreateStatTile(string caption, string value, int width = 200)
        {
            DualBar tile;
            tile = new DualBar();
            tile.LeftText = caption;
            tile.RightText = value;
            tile.LeftColor = Theme.SecondaryColor;
            tile.RightColor = ControlPaint.Light(Theme.BackgroundColor, 0.8f);
            tile.Font = FontSet.MediumFont;
            tile.Width = width;
            tile.Height = 24;
            tile.BorderRadius = 4;
            return tile;
        }

        private ImageTile CreateImageTile(string text, Image image)
        {
            ImageTile tile;
            tile = new ImageTile
            {
                Height = 80,
                Width = 120,
                Text = text,
                Font = FontSet.SmallBoldFont,
                ForeColor = Color.White
            };
            tile.SetCornerRadius(4);
            tile.SetPaddingSize(4);
            tile.SetImagePercent(50);
            tile.SetImage(image);
            tile.SetTileColor(Theme.BackgroundColor);
            tile.Cursor = Cursors.Hand;
            return tile;
        }

        private void BuildPanels(Control container)
        {
            // Splits the container into a main area and a 200-pixel side column to its right: a
            // 1000-wide host gives 800 + 200.
            int mainWidth = container.Width - 200;
            int height = container.Height;
            Panel panel = new Panel
            {
                Width = mainWidth,
                Height = height,
                BackColor = Color.Transparent
            };
            Panel panel2 = new Panel
            {
                Width = 200,
                Height = height,
                Left = mainWidth,
                BackColor = Color.Transparent
            };
            this.BuildQuestionArea(panel);
            this.BuildCountdown(panel2);
            container.Controls.Add(panel);
            container.Controls.Add(panel2);
        }

        private void BuildCountdown(Panel panel)
        {
            int margin = 8;
            int width = panel.Width;
            int height = panel.Height;
            this.countdownBar = new ProgressBar2();
            ProgressBar2 bar = this.countdownBar;
            bar.Width = width - 2 * margin;
            // The ring is square: its height equals its width, the panel width less both margins,
            // which is 184 for the 200-pixel column. It is then centered both ways.
            int barHeight = width - 2 * margin;
            Font font = FontSet.LargeBoldFont;
            bar.Height = barHeight;
            bar.Font = new Font(font.FontFamily, 20f, FontStyle.Bold);
            bar.EndCap = 0;
            bar.ShowNeedle = false;
            bar.TrackColor = Theme.DarkGrayShade;
            bar.ProgressColor = Theme.PanelBaseColor;
            bar.Shape = ProgressBar2.ProgressBarShape.RING;
            bar.Minimum = 0;
            bar.Maximum = 100;
            bar.ForeColor = Color.White;
            this.countdownBar.Top = (height - this.countdownBar.Height) / 2;
            this.countdownBar.Left = (width - this.countdownBar.Width) / 2;
            panel.Controls.Add(this.countdownBar);
        }

        private void BuildQuestionArea(Panel panel)
        {
            int spacing = 4;
            int width = panel.Width;
            int height = panel.Height;
            int buttonAreaHeight = 60;
            // One pixel over the width: Mono's measure wraps a row that fills the width exactly,
            // where its layout keeps it on the row, so a pair of answers would be measured as two rows.
            this.questionFlow = new WrapPanel
            {
                MaximumSize = new Size(width + 1, 0),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlowDirection = FlowDirection.LeftToRight,
                Padding = new Padding(0),
                Top = 50
            };
            // Leaves 4 pixels of spacing at each side. The question spans this width and each
            // answer takes half, so two answers plus their outer margins fill a row: 800 wide
            // gives 4 + 396 + 396 + 4.
            int innerWidth = width - 2 * spacing;
            this.questionPanel = new TrapezoidPanel();
            TrapezoidPanel question = this.questionPanel;
            question.EdgeAngle = 30;
            question.Width = innerWidth;
            question.Height = 100;
            question.Margin = new Padding(spacing, spacing, spacing, 0);
            question.LeftEdge = 40;
            question.RightEdge = 40;
            question.Font = FontSet.MediumBoldFont;
            question.ForeColor = Color.White;
            question.BaseColor = Theme.LinkColor;
            question.HoverEnabled = false;
            question.BorderColor = Theme.PanelBaseColor;
            question.Text = StringTable.GetString3();
            this.questionFlow.Controls.Add(this.questionPanel);
            this.answerPanels = new List<TrapezoidPanel>();
            // Extra slant for the answers' outer edges: 20 × tan(30°) ≈ 11.55, which rounds to 12.
            int slantOffset = Convert.ToInt32(20.0 * Math.Tan(0.5235987755982988));
            for (int i = 0; i < 4; i++)
            {
                TrapezoidPanel answer = new TrapezoidPanel();
                answer.EdgeAngle = 30;
                answer.Width = innerWidth / 2;
                answer.Height = 60;
                answer.LeftEdge = 40 + slantOffset;
                answer.RightEdge = 5;
                answer.Font = FontSet.MediumBoldFont;
                answer.ForeColor = Color.White;
                answer.Cursor = Cursors.Hand;
                answer.BorderColor = Theme.PanelBaseColor;
                answer.BaseColor = Theme.LinkColor;
                answer.Text = StringTable.GetString3();
                answer.PanelNumber = i;
                // Even answers sit on the left, with the long slant and the spacing on their left
                // side; odd answers mirror this on the right, replacing the edges set above.
                if (i % 2 == 0)
                {
                    answer.LeftEdge = 40 + slantOffset;
                    answer.RightEdge = 5;
                    answer.Margin = new Padding(spacing, spacing, 0, 0);
                }
                else
                {
                    answer.LeftEdge = 5;
                    answer.RightEdge = 40 + slantOffset;
                    answer.Margin = new Padding(0, spacing, spacing, 0);
                }
                answer.Click += this.OnAnswerClick;
                this.questionFlow.Controls.Add(answer);
                this.answerPanels.Add(answer);
            }
            FlowLayoutPanel flowLayoutPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Top = height - buttonAreaHeight
            };
            this.nextButton = new ActionButton
            {
                Width = 150,
                Height = 40,
                Font = FontSet.MediumBoldFont,
                ForeColor = Color.White,
                Cursor = Cursors.Hand,
                Text = StringTable.GetNextButtonText(),
                HoverBackColor = ControlPaint.Dark(Theme.HoverColor, 0.1f),
                PressedBackColor = ControlPaint.Dark(Theme.HoverColor, 0.2f)
            };
            this.nextButton.Click += this.OnNextClick;
            flowLayoutPanel.Controls.Add(this.nextButton);
            panel.Controls.Add(this.questionFlow);
            panel.Controls.Add(flowLayoutPanel);
            // Centered after the button is added, so the auto-sized panel's width already includes
            // it.
            flowLayoutPanel.Left = (panel.Width - flowLayoutPanel.Width) / 2;
        }

        public string FormatNumberLabel(int value)
        {
            return StringTable.GetAmountPrefix() + value.ToString();
        }

        /// <summary>
        /// Once time is up, a click only disables the answers. Otherwise the answer counts as
        /// correct when its 1-based position equals deck.CurrentLevel(). Every scored click, right
        /// or wrong, then moves straight on to the next question.
        /// </summary>
        private void OnAnswerClick(object sender, EventArgs args)
        {
            if (this.IsTimeUp())
            {
                this.SetAnswersLocked(true);
                return;
            }
            TrapezoidPanel answer = sender as TrapezoidPanel;
            if (answer.PanelNumber + 1 == this.deck.CurrentLevel())
            {
                this.audio.PlayCorrect();
                answer.BaseColor = Theme.HoverColor;
                answer.Invalidate();
                // Goes through the Points setter so that the points tile is refreshed too.
                this.Points = this.points + this.pointsPerAnswer;
                this.correctCount++;
            }
            else
            {
                this.audio.PlayWrong();
                answer.BaseColor = Theme.LinkColor;
                answer.Invalidate();
            }
            this.correctTile.RightText = this.correctCount.ToString() + StringTable.GetString5() + this.round.ToString();
            this.OnNextClick(null, null);
        }

        private void FinishGame()
        {
            // Busy is set first so that cues started afterwards do not bring the background track
            // back.
            this.audio.Busy = true;
            this.audio.StopPlayback();
            this.onFinished(this.round, this.points, this.totalSeconds);
        }

        /// <summary>
        /// Resets the countdown and counters, then starts the timer and shows the current question.
        /// Round starts at 1, and the deck is not advanced here.
        /// </summary>
        public void StartGame()
        {
            this.audio.StopAll();
            this.audio.PlayBackground();
            this.secondsLeft = this.totalSeconds;
            this.round = 1;
            this.correctCount = 0;
            this.Points = 0;
            this.correctTile.RightText = StringTable.GetString344() + this.round.ToString();
            this.timer.Start();
            this.ShowQuestion();
        }

        /// <summary>
        /// Clears texts and colors, shows every answer panel (the list holds four), and resets
        /// round, correct count and points. The timer and secondsLeft are left as they are.
        /// </summary>
        public void ResetGame()
        {
            this.questionPanel.Text = StringTable.GetString3();
            for (int i = 0; i < this.answerPanels.Count; i++)
            {
                this.answerPanels[i].Text = StringTable.GetString3();
                if (i < 4)
                {
                    this.answerPanels[i].Visible = true;
                }
                else
                {
                    this.answerPanels[i].Visible = false;
                }
                this.answerPanels[i].BaseColor = Theme.LinkColor;
                this.answerPanels[i].HoverEnabled = true;
            }
            this.correctCount = 0;
            this.Points = 0;
            this.round = 1;
            this.correctTile.RightText = this.correctCount.ToString() + StringTable.GetString5() + this.round.ToString();
            this.roundTile.RightText = (this.round.ToString() ?? StringTable.GetString3());
            this.Points = 0;
            this.audio.StopPlayback();
        }

        /// <summary>
        /// Locking disables every answer; unlocking also restores the default color, which clears a
        /// highlighted correct answer.
        /// </summary>
        private void SetAnswersLocked(bool locked)
        {
            IEnumerator<TrapezoidPanel> enumerator = this.answerPanels.GetEnumerator();
            while (enumerator.MoveNext())
            {
                TrapezoidPanel current = enumerator.Current;
                current.Enabled = !locked;
                if (!locked)
                {
                    current.BaseColor = Theme.LinkColor;
                }
            }
        }

        private void RestartGame()
        {
            this.ResetGame();
            this.round = 0;
            this.OnNextClick(null, null);
        }

        /// <summary>
        /// Does nothing when the deck is empty. While AppState.IsRegistered is false, reaching
        /// round 5 shows an upgrade prompt and returns without advancing, so the round stays at 5.
        /// </summary>
        private void OnNextClick(object sender, EventArgs args)
        {
            if (this.deck.IsEmpty)
            {
                return;
            }
            if (AppState.IsRegistered == false)
            {
                if (this.round == 5)
                {
                    PopupDialog dialog = new PopupDialog(null);
                    dialog.Owner = this.RootPanel.FindForm();
                    dialog.ShowMessage(StringTable.GetUpgradeTitle(), StringTable.GetUpgradeMessage(), StringTable.GetUpgradeButtonText(), StringTable.GetString10(), new EventHandler(this.OnUpgradeClick), null, null, null);
                    return;
                }
            }
            // The deck advances before the round counter is updated, so ShowQuestion reads the new
            // question and the tiles show the new round.
            this.deck.Advance();
            this.round++;
            this.correctTile.RightText = this.correctCount.ToString() + StringTable.GetString5() + this.round.ToString();
            this.ShowQuestion();
        }

        /// <summary>
        /// Requires no more answers than the four panels. Each answer fills a panel in order, and
        /// its 1-based number goes into answerNumbers. Panels past the count are hidden, so three
        /// answers leave the fourth invisible.
        /// </summary>
        private void ShowQuestion()
        {
            if (this.deck.IsEmpty)
            {
                return;
            }
            this.SetAnswersLocked(false);
            this.roundTile.RightText = (this.round.ToString() ?? StringTable.GetString3());
            this.questionPanel.Text = this.deck.CurrentQuestionText();
            string[] answers = this.deck.CurrentAnswers();
            this.answerNumbers.Clear();
            for (int i = 0; i < answers.Length; i++)
            {
                this.answerPanels[i].Text = answers[i];
                this.answerNumbers.Add(i + 1);
            }
            for (int j = 0; j < this.answerPanels.Count; j++)
            {
                this.answerPanels[j].Visible = (j < answers.Length);
            }
        }

        private void TickDown()
        {
            this.secondsLeft--;
            // Sets the ring to the remaining share in percent, using integer division: 45 of 60
            // seconds gives 75, and 1 of 60 gives 1.
            this.countdownBar.Value = 100 * this.secondsLeft / this.totalSeconds;
            this.countdownBar.Text = FormatHelper.ToShortDuration((this.secondsLeft.ToString() ?? StringTable.GetString3()));
            // At zero or below the timer is stopped before FinishGame, so no further tick reports
            // the end again.
            if (this.secondsLeft <= 0)
            {
                this.timer.Stop();
                this.FinishGame();
            }
        }

        private bool IsTimeUp()
        {
            return this.secondsLeft <= 0;
        }

        /// <summary>
        /// Stops sound and countdown without resetting secondsLeft or the counters.
        /// </summary>
        public void Pause()
        {
            this.audio.StopPlayback();
            this.timer.Stop();
        }

        public void ReleaseResources()
        {
            this.audio.ReleaseAudio();
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer.Dispose();
            }
        }

        private void OnTimerTick(object sender, EventArgs args)
        {
            this.TickDown();
        }

        /// <summary>
        /// Builds the checkout form with this screen's form as owner; the instance is not kept.
        /// </summary>
        private void OnUpgradeClick(object sender, EventArgs args)
        {
            new CheckoutForm(this.RootPanel.FindForm());
        }

        public const string Title = "Fame Game";

        private const int SidePanelWidth = 200;

        private const int QuestionPanelHeight = 100;

        private const int AnswerPanelHeight = 60;

        public System.Windows.Forms.Panel RootPanel;

        private const int PanelBevel = 30;

        private const int PanelSpacing = 4;

        private const int QuestionSlant = 40;

        private const int SmallGap = 10;

        private const int AnswerSlant = 40;

        private const int ButtonWidth = 150;

        private const int ButtonAreaHeight = 60;

        private const int ButtonHeight = 40;

        private const int TileWidth = 120;

        private const int TileHeight = 80;

        private Image backgroundImage;

        private Color accentColor = Color.Orange;

        private FlowLayoutPanel questionFlow;

        private TrapezoidPanel questionPanel;

        private List<TrapezoidPanel> answerPanels;

        private ActionButton nextButton;

        private QuestionDeck deck;

        /// <summary>
        /// 1-based numbers of the answers currently shown, rebuilt by ShowQuestion.
        /// </summary>
        private List<int> answerNumbers = new List<int>();

        /// <summary>
        /// Length of the game in seconds, and also the divisor for the countdown percentage, so it
        /// must not be zero.
        /// </summary>
        private int totalSeconds = 60;

        private int secondsLeft = 60;

        private int tickInterval = 1000;

        /// <summary>
        /// Points added for each correct answer.
        /// </summary>
        private int pointsPerAnswer = 1;

        /// <summary>
        /// Count of questions reached; the correct tile shows it after the correct count.
        /// </summary>
        private int round = 1;

        private int correctCount = 0;

        private const string CurrencySymbol = "₦";

        private Timer timer;

        private GameAudio audio;

        private Control host;

        public FlowLayoutPanel StatusBar;

        private DualBar pointsTile;

        public DualBar TimerTile;

        private DualBar roundTile;

        private DualBar correctTile;

        private SlideTransition slideTransition = new SlideTransition(1, AnimationBase.SlidePath.Vertical, false);

        private ProgressBar2 countdownBar;

        private int points = 0;

        /// <summary>
        /// Invoked when the countdown reaches zero, with round, points and totalSeconds.
        /// </summary>
        private Action<int, int, int> onFinished;
    }
}
