/*
 * Runs a timed quiz round on a fifteen-rung prize ladder inside a WinForms panel. The constructor
 * builds the question area on the left (countdown dial, question tile, four answer tiles, solution
 * and next buttons) and a right column with lifeline toggles above the prize ladder. A
 * QuestionDeck supplies question text, choices, the correct choice and a solution link; it must be
 * attached with AttachQuestions before any handler runs. OnNextClick advances deck and level, and
 * ShowQuestion starts a one-second timer. An answer click, a timeout or a confirmed walk-away ends
 * in a handler that shows a cheque, sets the prize and reports level, rung reached and elapsed
 * seconds through the roundOver callback.
 */
using App;
using App.Controls;
using Dialogs;
using Admissions;
using App.Navigation;
using App.Editors;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Question = App.Navigation.Question;

namespace Chat
{
    class GameScreen2
    {
        #region Members and Properties
        private Image backgroundImage;
        public Panel RootPanel;

        FlowLayoutPanel answersPanel;
        TrapezoidPanel questionPanel;
        List<TrapezoidPanel> answerPanels;
        ActionButton nextButton;
        ActionButton solutionButton;
        private CircleToggle fiftyFiftyButton;
        private CircleToggle phoneFriendButton;
        private CircleToggle audienceButton;
        private CircleToggle walkAwayButton;
        private CircleToggle switchQuestionButton;
        private SelectableListPanel prizeLadder;
        private Color ladderColor = Color.Orange;
        /// <summary>
        /// Index i holds the prize for level i + 1, fifteen entries matching MaxLevel; for example
        /// level 6 pays prizes[5] = 7500.
        /// </summary>
        private int[] prizes = { 500, 1000, 2000, 3000, 5000, 7500, 10000, 12500, 15000, 25000, 50000, 100000, 250000, 500000, 1000000 };
        /// <summary>
        /// 0-based indices into prizes (4, 9 and 14, for levels 5, 10 and 15). The ladder
        /// highlights these rows, and ShowCheque checks them to decide whether to write its
        /// safe-level caption.
        /// </summary>
        private int[] safeLevels = { 5 - 1, 10 - 1, 15 - 1 };

        private ContentPackage contentPackage;

        /// <summary>
        /// 1-based choice numbers still playable on the current question. ShowQuestion refills it,
        /// the fifty-fifty cuts it to two, and the phone and audience helpers receive it.
        /// </summary>
        private List<int> remainingChoices = new List<int>();

        /// <summary>
        /// Null until AttachQuestions runs; every handler that reads it assumes it has been
        /// attached.
        /// </summary>
        private QuestionDeck deck;



        /// <summary>
        /// secondsPerQuestion sets both the dial range and each question's starting count.
        /// elapsedSeconds keeps adding up across the questions of a round, is passed to roundOver,
        /// and is zeroed by ResetRoundState.
        /// </summary>
        private int secondsPerQuestion = 30, elapsedSeconds;

        /// <summary>
        /// ResetGame and ShowQuestion overwrite this with secondsPerQuestion before the timer is
        /// started, so the 60 here is never counted down.
        /// </summary>
        private int secondsLeft = 60;

        /// <summary>
        /// A WinForms timer raises Tick on the UI thread, so CountDown can update controls
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private int timerInterval = 1000;

        /// <summary>
        /// 1-based number of the question on screen. ResetRoundState and RestartGame set it to 0 so
        /// that the increment in OnNextClick brings the next round to 1.
        /// </summary>
        private int level = 1;

        private const int MaxLevel = 15;

        private MillionaireSoundPlayer soundPlayer;
        public FlowLayoutPanel infoPanel;
        private DualBar prizeLabel;
        public DualBar balanceLabel;
        private ProgressBar2 countdown;
        /// <summary>
        /// Backing field for CurrentPrize; write through the property so the prize bar stays in
        /// step.
        /// </summary>
        private int currentPrize;

        /// <summary>
        /// The host is used only for its size; RootPanel is not added to it here, so the caller
        /// must place RootPanel (and infoPanel). All controls exist once this returns, and
        /// roundOver later receives (level, rung reached, elapsed seconds).
        /// </summary>
        public GameScreen2(Control host, Image background, Action<int, int, int> roundOver)
        {
            backgroundImage = background;
            soundPlayer = new MillionaireSoundPlayer(MaxLevel);
            contentPackage = new ExamCatalog(AppState2.StartupResourcesDir, AppState.AuthorId, true).FirstSection();

            RootPanel = new Panel()
            {
                Width = host.Width,
                Height = host.Height,
                BackgroundImageLayout = ImageLayout.Stretch,
                BackgroundImage = background,
                BackColor = Color.DarkBlue
            }; ;
            // Created stopped; ShowQuestion is the first place that starts it.
            timer = new System.Windows.Forms.Timer();
            timer.Interval = timerInterval;
            timer.Tick += new EventHandler(OnTimerTick);
            onRoundOver = roundOver;
            BuildLayout();
        }

        /// <summary>
        /// Only stores the deck and shows nothing; a question appears on the next ContinueRound,
        /// Next click or question switch.
        /// </summary>
        public void AttachQuestions(QuestionDeck questions)
        {
            deck = questions;
        }

        /// <summary>
        /// infoPanel is public and is not added to RootPanel here. Both of its bars start at an
        /// amount of zero.
        /// </summary>
        void BuildLayout()
        {
            BuildPanels(RootPanel);
            infoPanel = new FlowLayoutPanel() { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            prizeLabel = CreateInfoBar(StringTable.vcq(), StringTable.vbi() + 0.ToString());
            balanceLabel = CreateInfoBar(StringTable.vcr(), StringTable.vbi() + 0.ToString(), 250);
            infoPanel.Controls.Add(prizeLabel);
            infoPanel.Controls.Add(balanceLabel);
        }

        DualBar CreateInfoBar(string caption, string value, int width = 200)
        {
            DualBar bar = new DualBar();
            bar.LeftText = caption;
            bar.RightText = value;
            bar.LeftColor = Theme.SecondaryColor;
            bar.RightColor = ControlPaint.Light(Theme.BackgroundColor, .8f);
            bar.Font = FontSet.MediumFont;
            bar.Width = width;
            bar.Height = 24;
            bar.BorderRadius = 4;
            return bar;
        }

        /// <summary>
        /// The right column is a fixed 300 pixels and the left gets the rest; for example, a
        /// 1000-pixel host gives a 700-pixel left panel and a right panel starting at x = 700.
        /// </summary>
        void BuildPanels(Control host)
        {
            int leftWidth = host.Width - 300, height = host.Height;
            Panel left = new Panel() { Width = leftWidth, Height = height, BackColor = Color.Transparent };
            Panel right = new Panel() { Width = 300, Height = height, Left = leftWidth, BackColor = Color.Transparent };
            BuildQuestionPanel(left);
            BuildLadderPanel(right);
            host.Controls.Add(left);
            host.Controls.Add(right);
        }

        void BuildLadderPanel(Panel panel)
        {
            int margin = 8, width = panel.Width, height = panel.Height;
            FlowLayoutPanel lifelines = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            // The lifelines are added to the row in the same order they are created here, so this
            // order is the on-screen order from left to right.
            walkAwayButton = CreateLifelineButton(image: ZenteVia.Properties.Resources.millionaire_walk);
            fiftyFiftyButton = CreateLifelineButton(StringTable.vcs());
            phoneFriendButton = CreateLifelineButton(image: ZenteVia.Properties.Resources.phone_in_talk);
            audienceButton = CreateLifelineButton(image: ZenteVia.Properties.Resources.group);
            switchQuestionButton = CreateLifelineButton(image: ZenteVia.Properties.Resources.change);

            walkAwayButton.Click += new EventHandler(OnWalkAwayClick);
            fiftyFiftyButton.Click += new EventHandler(OnFiftyFiftyClick);
            phoneFriendButton.Click += new EventHandler(OnPhoneFriendClick);
            audienceButton.Click += new EventHandler(OnAudienceClick);
            switchQuestionButton.Click += new EventHandler(OnSwitchQuestionClick);
            lifelines.Controls.Add(walkAwayButton);
            lifelines.Controls.Add(fiftyFiftyButton);
            lifelines.Controls.Add(phoneFriendButton);
            lifelines.Controls.Add(audienceButton);
            lifelines.Controls.Add(switchQuestionButton);
            panel.Controls.Add(lifelines);
            // Centred only after the row is added, so that AutoSize has already measured its
            // width.
            lifelines.Left = (width - lifelines.Width) / 2;
            List<string> prizeTexts = new List<string>();
            for (int i = 0; i < prizes.Length; i++)
            {
                // One label per prize in ascending order; ReverseOrder below shows the highest
                // prize at the top.
                prizeTexts.Add(StringTable.vbi() + prizes[i].ToString(StringTable.vbb()));
            }

            prizeLadder = new SelectableListPanel()
            {
                Width = width - 2 * margin,
                Left = margin,
                Top = lifelines.Bottom,
                Height = height - lifelines.Bottom - margin
            }; prizeLadder.HighlightTextColor = Color.Transparent;
            prizeLadder.BackgroundColor = ladderColor;
            prizeLadder.BorderColor = Theme.PanelBaseColor;
            prizeLadder.Font = FontSet.MediumBoldFont;
            prizeLadder.ForeColor = ladderColor;
            prizeLadder.Items = prizeTexts;
            // Uses the same 0-based indices as SelectedIndex, so the level 5, 10 and 15 rows are
            // marked.
            prizeLadder.HighlightedIndices = safeLevels.ToList();
            prizeLadder.SelectionColor = Color.White;
            prizeLadder.ReverseOrder = true;
            panel.Controls.Add(prizeLadder);
        }

        /// <summary>
        /// Either text, an image or both can be set; the image is recoloured white to match the
        /// white text.
        /// </summary>
        CircleToggle CreateLifelineButton(string text = null, Image image = null)
        {
            CircleToggle toggle = new CircleToggle() { Width = 50, Height = 40, Cursor = Cursors.Hand, Font = FontSet.MediumBoldFont, ForeColor = Color.White };
            toggle.HoverColor = Theme.HoverColor;
            toggle.BaseColor = Theme.ButtonColor;
            CircleToggle button = toggle;
            if (!string.IsNullOrEmpty(text))
            {
                button.Text = text;
            }
            if (image != null)
            {
                button.Picture = ImageExtensions.ApplyColorOverlay(image, Color.White);
            }
            return button;
        }

        /// <summary>
        /// The dial, the answer wrap panel and a centred button row are stacked vertically. The
        /// dial counts down from secondsPerQuestion to zero.
        /// </summary>
        void BuildQuestionPanel(Panel panel)
        {
            int margin = 4, width = panel.Width, height = panel.Height;
            int bottomOffset = 60, dialSize = 80;
            ProgressBar2 dial = new ProgressBar2() { Top = 10, Left = (width - dialSize) / 2, Width = dialSize, Height = dialSize,
                Font = new Font(FontSet.LargeBoldFont.FontFamily, 20, FontStyle.Bold)
            };

            dial.EndCap = 0;
            dial.ShowNeedle = false;
            dial.TrackColor = Theme.DarkGrayShade;
            dial.ProgressColor = Theme.PanelBaseColor;
            dial.Shape = ProgressBar2.ProgressBarShape.RING;
            dial.Minimum = 0;
            dial.Maximum = secondsPerQuestion;
            dial.Value = secondsPerQuestion;
            dial.ForeColor = Color.White;
            // The ring is a tenth of the dial size, which is 8 pixels for an 80-pixel dial.
            dial.ArcSize = dialSize / 10;
            countdown = dial;

            // One pixel over the width: Mono's measure wraps a row that fills the width exactly,
            // where its layout keeps it on the row, so a pair of answers would be measured as two rows.
            answersPanel = new WrapPanel(){ MaximumSize = new Size(width + 1, 0), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlowDirection = FlowDirection.LeftToRight, Padding = new Padding(0), Top = countdown.Bottom + 4
            };

            // The question tile spans this width, and each answer takes half of it. With the outer
            // margins a pair fills the panel exactly: for width 700, answerWidth is 692, each tile
            // is 346, and 4 + 346 + 346 + 4 = 700. That is why the wrap panel is allowed one extra
            // pixel.
            int answerWidth = width - 2 * margin;
            TrapezoidPanel question = new TrapezoidPanel();
            question.EdgeAngle = 30;
            question.Width = answerWidth;
            question.Height = 100;
            question.Margin = new Padding(margin, margin, margin, 0);
            question.LeftEdge = 40;
            question.RightEdge = 40;
            question.Font = FontSet.MediumBoldFont;
            question.ForeColor = Color.White;
            question.BaseColor = Theme.LinkColor;
            question.HoverEnabled = false;
            question.BorderColor = Theme.PanelBaseColor;
            question.Text = StringTable.GetString3();
            questionPanel = question;
            answersPanel.Controls.Add(questionPanel);
            answerPanels = new List<TrapezoidPanel>();
            // Horizontal run of a 30-degree edge over 20 pixels: 20 × tan 30° ≈ 11.55, which
            // Convert.ToInt32 rounds to 12, giving a slanted edge of 52.
            int slant = Convert.ToInt32(20 * Math.Tan(30 * Math.PI/180.0));
            for (int i = 0; i < 4; i++)
            {
                TrapezoidPanel answer = new TrapezoidPanel();
                answer.EdgeAngle = 30;
                answer.Width = answerWidth / 2;
                answer.Height = 60;
                answer.LeftEdge = 40 + slant;
                answer.RightEdge = 5;
                answer.Font = FontSet.MediumBoldFont;
                answer.ForeColor = Color.White;
                answer.Cursor = Cursors.Hand;
                answer.BorderColor = Theme.PanelBaseColor;
                answer.BaseColor = Theme.LinkColor;
                answer.Text = StringTable.GetString3();
                // 0-based; OnAnswerClick adds one before comparing it with the deck's correct
                // choice.
                answer.PanelNumber = i;
                answer.Click += new EventHandler(OnAnswerClick);
                // Even tiles (0 and 2) form the left column, with the slant on their outer left
                // edge and margin on the left only. Odd tiles mirror this, so the straight 5-pixel
                // inner edges of a pair meet in the middle.
                if (i % 2 == 0)
                {
                    answer.LeftEdge = 40 + slant;
                    answer.RightEdge = 5;
                    answer.Margin = new Padding(margin, margin, 0, 0);
                }
                else
                {
                    answer.LeftEdge = 5;
                    answer.RightEdge = 40 + slant;
                    answer.Margin = new Padding(0, margin, margin, 0);
                }
                answersPanel.Controls.Add(answer);
                answerPanels.Add(answer);
            }
            FlowLayoutPanel buttonRow = new FlowLayoutPanel() { FlowDirection = FlowDirection.LeftToRight, AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink, Top = height - bottomOffset
            };
            nextButton = new ActionButton() { Width = 150, Height = 40, Font = FontSet.MediumBoldFont, ForeColor = Color.White, Cursor = Cursors.Hand, Text = StringTable.the(),
                HoverBackColor = ControlPaint.Dark(Theme.HoverColor, .1f), PressedBackColor = ControlPaint.Dark(Theme.HoverColor, .2f)
            }; 

            solutionButton = new ActionButton() { Width = 150, Height = 40, Font = FontSet.MediumBoldFont, ForeColor = Color.White, Cursor = Cursors.Hand, Text = StringTable.vct(),
                HoverBackColor = ControlPaint.Dark(Theme.ButtonColor, .1f), PressedBackColor = ControlPaint.Dark(Theme.ButtonColor, .2f)
            } ;
            nextButton.Click += new EventHandler(OnNextClick);
            solutionButton.Click += new EventHandler(OnSolutionClick);
            buttonRow.Controls.Add(solutionButton);
            buttonRow.Controls.Add(nextButton);
            panel.Controls.Add(countdown);
            panel.Controls.Add(answersPanel);
            panel.Controls.Add(buttonRow);
            // Centred after being added, for the same AutoSize reason as the lifeline row.
            buttonRow.Left = (panel.Width - buttonRow.Width) / 2;
        }

        /// <summary>
        /// Opens the current question's solution link in a browser field inside a modal dialog;
        /// does nothing when the deck holds no questions.
        /// </summary>
        private void OnSolutionClick(object sender, EventArgs e)
        {
            if (deck.IsEmpty)
            {
                return;
            }
            PopupDialog dialog = new PopupDialog(null)
            { Owner = RootPanel.FindForm(), baseWidth = 500, maxWidth = 800 };

            List<FormField> fields = new List<FormField>();
            fields.Add(new FormField(FormField.InputType.BROWSER, StringTable.GetString3(), deck.CurrentUrl(), StringTable.GetString3(), null));
            dialog.SetTitle(StringTable.vct());
            dialog.SetInputs(fields);
            dialog.ArrangeLayout();
            dialog.PrepareEntrance(true, true);
            dialog.PrepareExit(true, true);
            dialog.ShowDialog(RootPanel.FindForm());
        }

        /// <summary>
        /// Redisplays the deck's current question without advancing the deck or changing the level.
        /// </summary>
        public void ContinueRound()
        {
            ShowQuestion();
        }

        /// <summary>
        /// Puts the screen back to its starting look: blank texts, all four tiles visible,
        /// lifelines unblocked, no ladder row selected, level 1, prize 0 and a full dial. It does
        /// not show a question or start the timer.
        /// </summary>
        public void ResetGame()
        {
            questionPanel.Text = StringTable.GetString3();
            for (int i = 0; i < answerPanels.Count; i++)
            {
                answerPanels[i].Text = StringTable.GetString3();

                if (i < 4)
                {
                    answerPanels[i].Visible = true;
                }
                else
                {
                    answerPanels[i].Visible = false;
                }
                answerPanels[i].BaseColor = Theme.LinkColor;
                answerPanels[i].HoverEnabled = true;
            }
            nextButton.Text = StringTable.the();
            solutionButton.Visible = false;
            nextButton.Visible = false;
            walkAwayButton.Blocked = false;
            fiftyFiftyButton.Blocked = false;
            phoneFriendButton.Blocked = false;
            audienceButton.Blocked = false;
            switchQuestionButton.Blocked = false;
            prizeLadder.SelectedIndex = -1;
            level = 1;
            CurrentPrize = 0;
            secondsLeft = secondsPerQuestion; elapsedSeconds = 0;
            countdown.Value = secondsPerQuestion;
            countdown.Text = secondsPerQuestion.ToString();

            soundPlayer.Reset();
        }

        /// <summary>
        /// Locking disables the tiles and lifelines but leaves the tile colours alone, so a chosen
        /// tile stays highlighted. Unlocking also restores every tile's base colour.
        /// </summary>
        void SetLocked(bool locked)
        {
            foreach (TrapezoidPanel answer in answerPanels)
            {
                answer.Enabled = !locked;
                if (!locked)
                {
                    answer.BaseColor = Theme.LinkColor;
                }
            }
            walkAwayButton.Enabled = !locked;
            fiftyFiftyButton.Enabled = !locked;
            phoneFriendButton.Enabled = !locked;
            audienceButton.Enabled = !locked;
            switchQuestionButton.Enabled = !locked;
        }

        /// <summary>
        /// A negative index yields zero; this is the case when GetSafeLevelIndex returns -1 because
        /// no safe rung was passed.
        /// </summary>
        private string FormatPrize(int index)
        {
            string amount = index < 0 ? 0.ToString() : prizes[index].ToString(StringTable.vbb());
            return StringTable.vbi() + amount;
        }
        bool canWalkAway = true, canContinue = true;
        public int CurrentPrize
        {
            get { return currentPrize; }
            set
            {
                currentPrize = value;
                prizeLabel.RightText = StringTable.vbi() + currentPrize.ToString(StringTable.vbb());
            }
        }
        /// <summary>
        /// Read only to decide whether the solution button is shown after a correct answer and at
        /// round end.
        /// </summary>
        public bool CanWalkAway
        {
            get { return canWalkAway; }
            set { canWalkAway = value; }
        }
        /// <summary>
        /// Read only by ResetRoundState to decide whether the next button stays visible when a
        /// round ends.
        /// </summary>
        public bool CanContinue
        {
            get { return canContinue; }
            set { canContinue = value; }
        }

        /// <summary>
        /// Draws the prize on a clone of the cheque resource, so the shared resource image is not
        /// painted on. Positions are derived from a 500-pixel display width; for example a 1000×400
        /// resource gives height 200 and puts the amount at (80, 186). The dialog closes itself
        /// after 4000 ms.
        /// </summary>
        void ShowCheque(int prizeIndex, bool final = false)
        {
            Bitmap cheque = (Bitmap)ZenteVia.Properties.Resources.cheque.Clone();
            int size = 500, height = size * cheque.Height / cheque.Width;
            Graphics gr = Graphics.FromImage(cheque);

            PointF point = new PointF(size / 5 - 20, height * 5 / 6 + 20);
            Font font = new Font(StringTable.vcw(), 35, FontStyle.Bold);
            ImageExtensions.DrawColoredText(gr, FormatPrize(prizeIndex), point, font, Color.DarkRed);

            // A non-final cheque at a safe index gets the safe-level caption; a final cheque gets
            // a different caption higher up; any other cheque shows only the amount.
            if (!final && safeLevels.Contains(prizeIndex))
            {
                PointF pointW = new PointF(size / 2, height * 5 / 6 + 20);
                ImageExtensions.DrawColoredText(gr, StringTable.vcx(), pointW, font, Color.DarkRed);
            }
            else if (final)
            {
                PointF pointW = new PointF(size / 5 - 20, height / 3 + 10);
                ImageExtensions.DrawColoredText(gr, StringTable.vcy(), pointW, font, Color.DarkRed);
            }
            gr.Dispose();
            PictureBox pic = new PictureBox()
            {
                Width = size,
                Height = height,
                Image = cheque,
                SizeMode = PictureBoxSizeMode.Zoom
            };

            PopupDialog dialog = new PopupDialog(null) { Owner = RootPanel.FindForm() };
            // The PictureBox shows the clone, so the clone is disposed only when the dialog is.
            dialog.Disposed += (sender, args) => cheque.Dispose();
            dialog.SetHeaderVisible(false);
            List<FormField> fields = new List<FormField>();
            fields.Add(new FormField(FormField.InputType.USERDEFINED, StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), pic));
            dialog.SetInputs(fields);
            dialog.ArrangeLayout();
            dialog.PrepareEntrance(true, false);
            dialog.PrepareExit(true, false);
            dialog.EnableAutoClose(4000);
            dialog.ShowDialog(RootPanel.FindForm());
        }

        void OnAnswerClick(object sender, EventArgs e)
        {
            // Stopped first so a tick cannot trigger the timeout path while the result is being
            // processed.
            timer.Stop();
            (sender as TrapezoidPanel).BaseColor = (sender as TrapezoidPanel).HoverColor;
            TrapezoidPanel chosen = sender as TrapezoidPanel;
            // Blocks the UI thread for 300 ms before the result is shown.
            Thread.Sleep(300);

            // PanelNumber is the 0-based index set when the panel was built. Adding one
            // makes it 1-based, so it can be compared with deck.CurrentLevel().
            if (chosen.PanelNumber + 1 == deck.CurrentLevel())
            {
                OnCorrectAnswer();
                return;
            }
            OnWrongAnswer();
        }

        /// <summary>
        /// Eleven toggles 100 ms apart take about 1.1 seconds; i = 10 is even, so the tile ends on
        /// the hover colour. Refresh forces each paint because the sleeping UI thread would not
        /// repaint on its own. Hover is switched off so the mouse cannot override the colours
        /// during the flash.
        /// </summary>
        private void FlashCorrectAnswer()
        {
            int correct = deck.CurrentLevel();
            TrapezoidPanel answer = answerPanels[correct - 1];
            answer.HoverEnabled = false;
            for (int i = 0; i < 11; i += 1)
            {
                answer.BaseColor = i % 2 == 0 ? Theme.HoverColor : Theme.LinkColor;
                answer.Refresh();
                Thread.Sleep(100);
            }
            answer.HoverEnabled = true;
        }
        public bool IsFinalLevel()
        {
            return level == MaxLevel;
        }

        /// <summary>
        /// Does not change level; OnNextClick increments it. The prize is prizes[level - 1], so a
        /// correct answer on level 3 sets 2000. On level 15, FinishGame reports the win and ends
        /// the round.
        /// </summary>
        private void OnCorrectAnswer()
        {
            soundPlayer.PlayRightAnswer();
            SetLocked(true);
            FlashCorrectAnswer();
            ShowCheque(level - 1, IsFinalLevel());
            CurrentPrize = prizes[level - 1];
            nextButton.Visible = true;
            solutionButton.Visible = CanWalkAway;
            if (IsFinalLevel())
            {
                FinishGame();
                return;
            }
        }

        /// <summary>
        /// Called only from OnCorrectAnswer on the final level.
        /// </summary>
        void FinishGame()
        {
            // reached is a 1-based rung count: 0 if no safe level was passed, otherwise 5 or 10.
            // On a win at level 15 it is MaxLevel, since GetSafeLevelIndex never returns
            // safeLevels[2].
            int reached = IsFinalLevel() ? MaxLevel : GetSafeLevelIndex() + 1;
            // Reports before ResetRoundState, because that call sets level to 0.
            onRoundOver(level, reached, elapsedSeconds);
            ResetRoundState();
            soundPlayer.PlayWin();
        }

        /// <summary>
        /// For example, level 8 gives index 4 and a prize of 5000; at level 5 or below it gives 0.
        /// </summary>
        private int GetGuaranteedPrize()
        {
            int index = GetSafeLevelIndex();
            if (index >= 0)
            {
                return prizes[index];
            }
            return 0;
        }

        /// <summary>
        /// The level on screen has not been won yet, so level 5 guarantees nothing, levels 6 to 10
        /// return index 4, and 11 and above return index 9.
        /// </summary>
        private int GetSafeLevelIndex()
        {
            if (level <= 5)
            {
                return -1;
            }
            if (level <= 10)
            {
                return safeLevels[0];
            }
            return safeLevels[1];
        }

        /// <summary>
        /// Also the timeout path from CountDown. The cheque shows the guaranteed amount, which is
        /// zero when the safe index is -1.
        /// </summary>
        void OnWrongAnswer()
        {
            soundPlayer.PlayWrongAnswer();
            SetLocked(true);
            FlashCorrectAnswer();
            ShowCheque(GetSafeLevelIndex(), true);
            int prize = GetGuaranteedPrize();
            CurrentPrize = prize;
            // Converts the safe index to a rung count; for example, a loss on level 12 reports 10.
            int reached = GetSafeLevelIndex() + 1;
            onRoundOver(level, reached, elapsedSeconds);
            ResetRoundState();
        }

        /// <summary>
        /// Changing the next button's text is what makes the next click take the restart branch in
        /// OnNextClick. level = 0 lets that restart's increment begin at 1.
        /// </summary>
        public void ResetRoundState()
        {
            nextButton.Text = StringTable.vcz();
            level = 0; nextButton.Visible = CanContinue;
            elapsedSeconds = 0; solutionButton.Visible = CanWalkAway;
        }

        private void OnWalkAwayClick(object sender, EventArgs e)
        {
            if (walkAwayButton.Blocked)
            {
                return;
            }
            // The timer is not stopped here, so the countdown keeps running while this message is
            // open.
            PopupDialog dialog = new PopupDialog(null) { Owner = RootPanel.FindForm() };
            dialog.PrepareEntrance(true, true);
            dialog.PrepareExit(true, true);
            if (level == 1)
            {
                dialog.ShowMessage(StringTable.vda(), StringTable.vdb(), StringTable.vdc(), null, null, null, null, null);
                return;
            }
            // The question on screen is level, so the last prize actually won is level - 2
            // (0-based). For example, walking away on level 4 offers prizes[2] = 2000. On level 1
            // nothing has been won, so the branch above only shows a message.
            // Mono ignores closing a dialog while another modal dialog is open, so the cheque of a
            // walk-away is shown once the confirmation has closed.
            bool confirmed = false;
            dialog.ShowMessage(string.Format(StringTable.vdd(), FormatPrize(level - 2)), StringTable.vdb(), StringTable.vdb(), StringTable.vde(), (s, a) => confirmed = true, null, null, null);
            // The callback sets confirmed while the modal ShowMessage is open, so the flag is read
            // only after that call returns.
            if (confirmed)
            {
                OnWalkAwayConfirmed(null, null);
            }
        }

        /// <summary>
        /// With four answers and correct choice 3, the wrong choices are {1, 2, 4}. The first of
        /// the shuffled list is kept; if that is 2, tiles 1 and 4 are blanked and disabled, and
        /// remainingChoices becomes {2, 3}.
        /// </summary>
        private void OnFiftyFiftyClick(object sender, EventArgs e)
        {
            if (fiftyFiftyButton.Blocked)
            {
                return;
            }

            soundPlayer.PlayFiftyFifty();
            remainingChoices = new List<int>();
            List<int> wrongChoices = new List<int>();
            int correct = deck.CurrentLevel();
            for (int choice = 1; choice <= deck.CurrentAnswers().Length; choice++)
            {
                if (choice != correct)
                {
                    wrongChoices.Add(choice);
                }
            }
            int kept = wrongChoices.Shuffle(0).ElementAt(0);
            for (int choice = 1; choice <= deck.CurrentAnswers().Length; choice++)
            {
                if (choice == correct || choice == kept)
                {
                    answerPanels[choice - 1].Enabled = true; remainingChoices.Add(choice);
                }
                else
                {
                    // The tile is re-enabled by SetLocked(false) when ShowQuestion loads the next
                    // question.
                    answerPanels[choice - 1].Text = StringTable.GetString3(); answerPanels[choice - 1].Enabled = false;
                }
            }
            fiftyFiftyButton.Blocked = true;
        }

        /// <summary>
        /// Pauses the countdown. The hint is built from the remaining choices and the correct
        /// choice, and OnDialogResume restarts the timer and music when the dialog's button is
        /// pressed. The lifeline is marked used after the dialog returns.
        /// </summary>
        private void OnPhoneFriendClick(object sender, EventArgs e)
        {
            if (phoneFriendButton.Blocked)
            {
                return;
            }
            timer.Stop();
            soundPlayer.PlayCallFriend();
            OptionLabel hint = new OptionLabel(remainingChoices, deck.CurrentLevel());
            PopupDialog dialog = new PopupDialog(null) { Owner = RootPanel.FindForm() };
            dialog.PrepareEntrance(true, true);
            dialog.PrepareExit(true, true);
            dialog.ShowMessage(hint.Label, StringTable.vdf(), StringTable.vdc(), null, OnDialogResume, null, null, null);
            phoneFriendButton.Blocked = true;
        }

        /// <summary>
        /// The close box is hidden so the OK button is the way out. FormClosed restarts the timer
        /// and music however the dialog ends, and the chart is disposed with the dialog.
        /// </summary>
        private void OnAudienceClick(object sender, EventArgs e)
        {
            if (audienceButton.Blocked)
            {
                return;
            }
            timer.Stop();
            soundPlayer.PlayAudience();
            PopupDialog dialog = new PopupDialog(null) { Owner = RootPanel.FindForm() };
            List<FormField> fields = new List<FormField>();
            ChoiceChart poll = new ChoiceChart(remainingChoices, deck.CurrentLevel());
            Control chart = poll.CreateChart(400, 400);
            fields.Add(new FormField(FormField.InputType.USERDEFINED, StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), chart));
            dialog.SetTitle(StringTable.vdg());
            dialog.SetCloseVisible(false);
            dialog.SetInputs(fields);
            dialog.SetOkButton(StringTable.vdc(), null, default(Color?));
            dialog.Disposed += (s, args) => chart.Dispose();
            dialog.FormClosed += (s, args) =>
            {
                timer.Start();
                soundPlayer.PlayBacktrack();
            };
            dialog.ArrangeLayout();
            dialog.PrepareEntrance(true, false);
            dialog.PrepareExit(true, true);
            dialog.ShowDialog(RootPanel.FindForm());
            audienceButton.Blocked = true;
        }

        /// <summary>
        /// Advances the deck but not the level, so the same rung is played with another question
        /// and a full countdown.
        /// </summary>
        private void OnSwitchQuestionClick(object sender, EventArgs e)
        {
            if (switchQuestionButton.Blocked || deck.IsEmpty)
            {
                return;
            }
            switchQuestionButton.Blocked = true;
            deck.Advance();
            ShowQuestion();
        }

        /// <summary>
        /// ResetGame sets level to 1, but it is then set to 0 so that OnNextClick's increment lands
        /// on 1. The caller has already restored the next button's text, so OnNextClick passes its
        /// text check.
        /// </summary>
        void RestartGame()
        {
            ResetGame();
            level = 0;
            OnNextClick(null, null);
        }

        /// <summary>
        /// The button's text serves as the mode. When it matches the continue text, the game
        /// advances; any other text, set by ResetRoundState at round end, starts a new game
        /// instead.
        /// </summary>
        void OnNextClick(object sender, EventArgs e)
        {
            if (deck.IsEmpty)
            {
                return;
            }
            if (!nextButton.Text.Equals(StringTable.the()))
            {
                nextButton.Text = StringTable.the();
                RestartGame();
                return;
            }
            // Unregistered users cannot advance past level 5; a registration prompt replaces the
            // next question.
            if (!AppState.IsRegistered && level == 5)
            {
                PopupDialog prompt = new PopupDialog(null) { Owner = RootPanel.FindForm() };
                prompt.ShowMessage(StringTable.vbj(), StringTable.vbk(), StringTable.uxp(), StringTable.GetString10(), OnRegisterClick, null, null, null);
                return;
            }
            // The deck advances before level is incremented, and ShowQuestion reads both.
            deck.Advance();
            level++;
            soundPlayer.AdvanceQuestion();
            ShowQuestion();
        }

        void ShowQuestion()
        {
            if (deck.IsEmpty)
            {
                return;
            }
            SetLocked(false);
            soundPlayer.PlayBacktrack();
            questionPanel.Text = deck.CurrentQuestionText();
            string[] answers = deck.CurrentAnswers();
            remainingChoices.Clear();
            // Fills the tiles and records choices 1 to n as playable.
            for (int i = 0; i < answers.Length; i++)
            {
                answerPanels[i].Text = answers[i];
                remainingChoices.Add(i + 1);
            }
            for (int i = 0; i < answerPanels.Count; i++)
            {
                // Hides tiles beyond the answer count; for example, three answers hide tile index
                // 3.
                answerPanels[i].Visible = i < answers.Length;
            }
            nextButton.Visible = false;

            solutionButton.Visible = false;
            // level is 1-based and the ladder index is 0-based; level 0 gives -1, which selects no
            // row.
            prizeLadder.SelectedIndex = level - 1;
            countdown.Value = secondsPerQuestion;
            countdown.Text = secondsPerQuestion.ToString();
            secondsLeft = secondsPerQuestion;
            timer.Start();
        }

        public MillionaireSoundPlayer GetSoundPlayer()
        {
            return soundPlayer;
        }

        /// <summary>
        /// Runs once per tick. Reaching zero stops the timer and is treated as a wrong answer.
        /// </summary>
        void CountDown()
        {
            secondsLeft--;
            elapsedSeconds++;
            countdown.Value = secondsLeft;
            countdown.Text = secondsLeft.ToString();
            if (secondsLeft <= 0)
            {
                timer.Stop();

                OnWrongAnswer();
            }
        }

        /// <summary>
        /// secondsLeft is kept, so restarting the timer continues from the paused count.
        /// </summary>
        public void PauseGame()
        {
            soundPlayer.StopPlayback();
            timer.Stop();
        }

        public void ReleaseResources()
        {
            soundPlayer.ReleasePlayer();
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
        }
        #endregion
        private void OnTimerTick(object sender, EventArgs e)
        {
            CountDown();
        }

        /// <summary>
        /// Pays the last prize won, at index level - 2, and reports level - 1 rungs; for example,
        /// walking away on level 4 pays 2000 and reports 3.
        /// </summary>
        private void OnWalkAwayConfirmed(object sender, EventArgs e)
        {
            timer.Stop();
            SetLocked(true);
            soundPlayer.PlayPaused();
            FlashCorrectAnswer();
            ShowCheque(level - 2, true);
            CurrentPrize = prizes[level - 2];
            walkAwayButton.Blocked = true;
            int reached = level - 1;
            onRoundOver(level, reached, elapsedSeconds);
            ResetRoundState();
        }

        /// <summary>
        /// Used as the phone dialog's button callback to restart the countdown and music.
        /// </summary>
        private void OnDialogResume(object sender, EventArgs e)
        {
            timer.Start();
            soundPlayer.PlayBacktrack();
        }

        private void OnRegisterClick(object sender, EventArgs e)
        {
            // Constructs the form with RootPanel's form as owner and keeps no reference to it.
            new CheckoutForm(RootPanel.FindForm());
        }

        Action<int, int, int> onRoundOver;
    }

    /// <summary>
    /// Holds the questions accepted from an ExamRecord and walks through them in an order rebuilt
    /// on each full pass.
    /// </summary>
    class QuestionDeck
    {
        public List<Question> Questions;
        private int position;
        private List<int> order;
        /// <summary>
        /// Set only when no question is accepted; in that case order is never built, and callers
        /// must check this before using the Current methods.
        /// </summary>
        public bool IsEmpty { get; set; }
        public int Count => Questions.Count;
        public string Title = StringTable.GetString3();
        const int FreeQuestionLimit = 20;

        /// <summary>
        /// Accepts only questions that pass IsShortEnough(200, 40), reducing each to four
        /// randomized choices. For unregistered users the loop stops once 20 questions have been
        /// accepted; the check runs after every question, so rejected ones do not count toward the
        /// limit.
        /// </summary>
        public QuestionDeck(ExamRecord record)
        {
            Title = record.SubjectName;
            Questions = new List<Question>();
            int accepted = 0;
            foreach (Question question in record.Questions)
            {
                if (question.IsShortEnough(200, 40))
                {
                    accepted++;
                    question.RandomizeChoices(4);
                    question.NormalizeText(false);
                    Questions.Add(question);
                }

                if (!AppState.IsRegistered && accepted == FreeQuestionLimit)
                {
                    break;
                }
            }
            if (Count == 0)
            { IsEmpty = true; return; }

            BuildOrder();
        }

        /// <summary>
        /// Indices into Questions come from the Range extension; only registered users get them
        /// shuffled, while others keep that order.
        /// </summary>
        void BuildOrder()
        {
            order = (Count - 1).Range(0).ToList();
            if (AppState.IsRegistered)
            {
                order = order.Shuffle(0).ToList();
            }
        }

        /// <summary>
        /// Wraps to the start and rebuilds the order; for example, with 20 questions, moving from
        /// position 19 rebuilds the order and returns to 0, so registered users get a fresh shuffle
        /// on each pass.
        /// </summary>
        public void Advance()
        {
            position++;
            if (position >= Count)
            {
                BuildOrder();
                position = 0;
            }
        }

        public string CurrentQuestionText()
        { return Questions[order[position]].Text; }

        /// <summary>
        /// Returns the correct choice as an int; OnAnswerClick compares it with PanelNumber + 1, so
        /// it is a 1-based choice number.
        /// </summary>
        public int CurrentLevel()
        { return Convert.ToInt32(Questions[order[position]].CorrectAnswer); }

        public string CurrentUrl()
        { return Questions[order[position]].Solution; }

        public string[] CurrentAnswers()
        {
            return Questions[order[position]].Choices;
        }

        public string GetTitle()
        {
            return Title;
        }
    }
}
