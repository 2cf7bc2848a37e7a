/*
 * Runs a timed answer drill on a scrolling canvas. A question label (the ticker) moves toward a
 * wheel of four answer sections, and the player clicks the matching section before they meet. A 50
 * ms timer drives everything: each tick scrolls the background and the ticker, adds points, and
 * every 800 ticks raises the speed. The constructor creates the timer, canvas and scaled
 * background, and ClearFirstRun must run next to build the wheel, ticker, question generator,
 * footer bars, images and sounds. After that, Restart, StartRound and NextQuestion share the
 * speed, score and tick state. A round ends when the ticker reaches the wheel or the score goes
 * negative; HandleGameOver then stores the best score and reopens the setup dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using App.Editors;
using App.Navigation;
using Chat;
using Dialogs;
using App;
using ControlAnimator = App.Controls.ControlAnimator;

namespace AnswerGrid
{
    class DrillScreen2 : GameTileBase
    {
        /// <summary>
        /// Timer interval in milliseconds; the 800-tick speed step and the 10-tick score step are
        /// counted in these ticks.
        /// </summary>
        int tickInterval = 50;
        /// <summary>
        /// Width by which the scaled background is wider than the canvas. DrawFrame uses it to
        /// place the first background copy.
        /// </summary>
        private int backgroundOverflow;
        private int canvasWidth;
        int startSpeed;
        /// <summary>
        /// Pixels the background and ticker advance per tick; Restart sets it back to startSpeed.
        /// </summary>
        int speed;
        private Image background;
        private PictureBox canvas;
        int margin;
        int scrollOffset;
        double speedRatio;
        WheelPanel wheel;
        private Ticker ticker;
        private QuestionGenerator questions;
        private Timer timer;

        int tickCount;
        int canvasHeight;
        /// <summary>
        /// Score change for a wrong click; like reward, it is applied only when the floating
        /// label's animation completes.
        /// </summary>
        int penalty = -500;
        int reward = 200;

        int distance;
        private Image fireballImage;
        private Image explosionImage;
        private Image gameOverImage;
        private SoundPlayer explosionSound;
        private SoundPlayer fireballSound;
        private Image effectImage;
        private Bitmap frame;

        FlowLayoutPanel footerPanel;
        DualBar scoreBar;
        DualBar bestBar;
        DualBar speedBar;
        private Point effectLocation;

        /// <summary>
        /// Backed by the base class's scoreThreshold, so reading it and IsGameOver's negative check
        /// see the same value; the setter also refreshes the score bar.
        /// </summary>
        public int Score
        {
            get => scoreThreshold; set
            {
                scoreThreshold = value;
                scoreBar.RightText = scoreThreshold.ToString();
            }
        }
        /// <summary>
        /// The setter only updates the speed bar, showing the value times ten (speed 3 shows "30");
        /// callers assign the speed field themselves.
        /// </summary>
        public int Speed
        {
            get => speed; set
            {
                speedBar.RightText = (value * 10).ToString();
            }
        }
        /// <summary>
        /// Builds only what does not depend on the laid-out canvas; wheel, ticker and media are
        /// created later in ClearFirstRun.
        /// </summary>
        public DrillScreen2(GameHub hub, string title, Image icon, string description, Image background) : base(hub, title, icon, description)
        {
            startSpeed = 2;
            speed = 2;
            margin = 4;
            penalty = -500;
            reward = 200;
            speedRatio = (double)speed / tickInterval;
            timer = new Timer() { Interval = tickInterval };
            timer.Tick += timer_Tick;
            canvas = new PictureBox() { SizeMode = PictureBoxSizeMode.Normal, Width = panel.Width, Height = panel.Height };
            // Scales the background to the canvas height while keeping its aspect ratio, e.g.
            // 1000x500 onto a 400 px tall canvas gives 800x400.
            background = ImageExtensions.ResizeImage(background, new Size(background.Width * canvas.Height / background.Height, canvas.Height), false);
            // Trims 4 px from each side, so the 800 px example becomes 792 px wide.
            background = ImageExtensions.CropImage(background, new Rectangle(4, 0, background.Width - 8, background.Height));
            this.background = background;
        }

        /// <summary>
        /// First-time setup. Must run before any click, tick or OnShown, because those use wheel,
        /// ticker, questions and the footer bars created here. Restart runs last because it draws a
        /// frame with all of them.
        /// </summary>
        protected override void ClearFirstRun()
        {
            panel.Controls.Add(canvas);

            // Measured after the canvas is added; DrawFrame uses the overflow to place the
            // scrolling background.
            backgroundOverflow = background.Width - canvas.Width;

            canvasWidth = canvas.Width;
            canvasHeight = canvas.Height;

            // Layout derives from canvas width, e.g. 600 px wide gives a 120 px board and BoardY
            // of 120 + 20 + 20 = 160. The wheel then gets 600 - 120 - 4 = 476 px of width and
            // canvasHeight - 160 - 4 of height.
            int boardWidth_ = canvasWidth / 5;
            int boardHeight_ = 20;
            int bottomMargin_ = 20;
            int BoardY = boardWidth_ + boardHeight_ + bottomMargin_;
            wheel = new WheelPanel(canvas, boardWidth_, BoardY, boardHeight_, bottomMargin_, canvasWidth - boardWidth_ - margin, canvasHeight - BoardY - margin);

            canvas.MouseMove += CanvasMouseMove;
            canvas.Click += CanvasClick;

            // Ticker dimensions also come from the board width: 96 and 60 px for a 120 px board.
            ticker = new Ticker(canvas, boardWidth_ * 4 / 5, boardWidth_ / 2);
            questions = new QuestionGenerator();
            InitializeComponents();

            // Effect images are sized to the wheel and ticker, so they need both objects created
            // first.
            fireballImage = ImageExtensions.ResizeImage(ZenteVia.Properties.Resources.fireball, wheel.GetSize(), true);
            explosionImage = ImageExtensions.ResizeImage(ZenteVia.Properties.Resources.explosion, new Size(ticker.LabelWidth, 2 * ticker.LabelWidth), true);
            gameOverImage = ImageExtensions.ResizeImage(ZenteVia.Properties.Resources.game_over_fireball, new Size(ticker.LabelWidth, ticker.LabelHeight), true);
            // Load reads each sound stream now instead of at its first Play call.
            explosionSound = new SoundPlayer(ZenteVia.Properties.Resources.explosion_sound);
            explosionSound.Load();
            fireballSound = new SoundPlayer(ZenteVia.Properties.Resources.fireball_sound);
            fireballSound.Load();
            Restart();
            base.ClearFirstRun();

            UsageRepository.IncrementUsage(StringTable.DrillUsageKey());
        }

        /// <summary>
        /// Builds the footer with three label/value bars. With right-to-left flow, the first bar
        /// added (score) sits at the right edge.
        /// </summary>
        private void InitializeComponents()
        {
            footerPanel = new FlowLayoutPanel() { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };

            speedBar = new DualBar();
            speedBar.LeftText = StringTable.SpeedLabel();
            speedBar.RightText = startSpeed.ToString();
            speedBar.LeftColor = Theme.SecondaryColor;
            speedBar.RightColor = ControlPaint.Light(Theme.BackgroundColor, 0.8f);
            speedBar.Font = FontSet.LargeBoldFont;
            speedBar.Width = 200;
            speedBar.Height = 24;
            speedBar.BorderRadius = 4;

            scoreBar = new DualBar();
            scoreBar.LeftText = StringTable.ScoreLabel();
            scoreBar.RightText = 0.ToString();
            scoreBar.LeftColor = Theme.SecondaryColor;
            scoreBar.RightColor = ControlPaint.Light(Theme.BackgroundColor, 0.8f);
            scoreBar.Font = FontSet.LargeBoldFont;
            scoreBar.Width = 200;
            scoreBar.Height = 24;
            scoreBar.BorderRadius = 4;

            bestBar = new DualBar();
            bestBar.LeftText = StringTable.BestLabel();
            bestBar.RightText = 0.ToString();
            bestBar.LeftColor = Theme.SecondaryColor;
            bestBar.RightColor = ControlPaint.Light(Theme.BackgroundColor, 0.8f);
            bestBar.Font = FontSet.LargeBoldFont;
            bestBar.Width = 250;
            bestBar.Height = 24;
            bestBar.BorderRadius = 4;

            footerPanel.Controls.Add(scoreBar);
            footerPanel.Controls.Add(bestBar);
            footerPanel.Controls.Add(speedBar);
        }
        /// <summary>
        /// Clicks are ignored after game over and while the ticker is off screen. Otherwise the
        /// section under the cursor is compared with the correct index: a match rewards and loads
        /// the next question, a miss only penalises and keeps the question.
        /// </summary>
        private void CanvasClick(object sender, EventArgs e)
        {
            if (IsGameOver())
            {
                return;
            }
            if (ticker.IsOffScreen())
            {
                return;
            }
            // Reads the current cursor position in canvas coordinates instead of the event
            // arguments, because EventArgs carries no location.
            Point pos = canvas.PointToClient(Cursor.Position);
            if (wheel.ContainsPoint(pos))
            {
                // Sets the hovered section from the click point, so the answer check does not
                // depend on a prior MouseMove.
                wheel.HoverAt(pos);
                if (wheel.GetHoveredSection() == questions.CorrectIndex)
                {
                    ExplosionMessage(reward);
                    NextQuestion();
                    return;
                }
                ExplosionMessage(penalty);
            }
        }
        private void CanvasMouseMove(object sender, MouseEventArgs e)
        {
            // HandleHover returns true when the point is over a wheel section; the hand cursor
            // marks a clickable answer.
            if (wheel.HandleHover(e.Location))
            {
                canvas.Cursor = Cursors.Hand;
                return;
            }
            canvas.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Each time the screen is shown the footer is attached and the timer stopped. A round
        /// still marked active gets the continue/restart dialog; otherwise the game is reset and
        /// the setup dialog opens.
        /// </summary>
        protected override void OnShown()
        {
            hub.contentArea.Controls.Add(footerPanel);
            timer.Enabled = false;
            if (IsActive)
            {
                NextStage();
                return;
            }
            Restart();
            TutorialMessage();
        }

        /// <summary>
        /// Modal setup dialog for difficulty, question mode and starting speed. Its Start button
        /// begins a round; Cancel leaves for the hub menu.
        /// </summary>
        private void TutorialMessage()
        {
            int menuWidth = 400;
            int menuHeight = 30;

            MenuButton difficultyMenu = new MenuButton();
            difficultyMenu.SetFillColor(Theme.PanelBaseColor);
            difficultyMenu.SetBorderColor(Theme.DarkGrayShade);
            difficultyMenu.Cursor = Cursors.Hand;
            difficultyMenu.Width = menuWidth;
            difficultyMenu.Height = menuHeight;
            difficultyMenu.SetCornerRadius(difficultyMenu.Height / 4);
            difficultyMenu.Font = FontSet.MediumBoldFont;
            difficultyMenu.Items().Add(StringTable.DifficultyEasy());
            difficultyMenu.Items().Add(StringTable.DifficultyMedium());
            difficultyMenu.Items().Add(StringTable.DifficultyHard());
            // Preselects the generator's current choices so reopening the dialog after game over
            // keeps the last settings.
            difficultyMenu.SelectItem(questions.CurrentDifficulty.ToString());

            MenuButton modeMenu = new MenuButton();
            modeMenu.SetFillColor(Theme.PanelBaseColor);
            modeMenu.SetBorderColor(Theme.DarkGrayShade);
            modeMenu.Cursor = Cursors.Hand;
            modeMenu.Width = menuWidth;
            modeMenu.Height = menuHeight;
            modeMenu.Font = FontSet.MediumBoldFont;
            modeMenu.SetCornerRadius(modeMenu.Height / 4);
            modeMenu.Items().Add(StringTable.GetString24());
            modeMenu.Items().Add(StringTable.GetString29());
            modeMenu.Items().Add(StringTable.GetString28());
            modeMenu.Items().Add(StringTable.GetString27());
            modeMenu.Items().Add(StringTable.GetString32());
            modeMenu.Items().Add(StringTable.ModeMixed());
            modeMenu.SelectItem(questions.GetModeIndex());

            // Speed range 1 to 10. Moving the slider changes startSpeed and the speed bar at once,
            // before Start is pressed.
            TrackBar speedTrack = new TrackBar() { Value = startSpeed, Minimum = 1, Maximum = 10, Width = menuWidth, Height = 30, LargeChange = 1, SmallChange = 1 };
            speedTrack.ValueChanged += delegate (object sender, EventArgs e)
            {
                startSpeed = speedTrack.Value;
                Speed = startSpeed;
            };

            ActionButton startButton = new ActionButton() { Width = panelOffset, Height = bottomMargin, Text = StringTable.StartText(), Font = titleFont, Margin = new Padding(0, 0, topMargin, 0), TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, GradientEnd = Theme.HoverColor, GradientStart = ControlPaint.Dark(Theme.HoverColor), Cursor = Cursors.Hand };
            ActionButton cancelButton = new ActionButton() { Width = panelOffset, Height = bottomMargin, Text = StringTable.CancelText(), Font = titleFont, Margin = new Padding(0, 0, 0, 0), TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, GradientEnd = Theme.ButtonColor, GradientStart = ControlPaint.Dark(Theme.ButtonColor), Cursor = Cursors.Hand };
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel() { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            buttonPanel.Controls.Add(startButton);
            buttonPanel.Controls.Add(cancelButton);

            PopupDialog introPanel = new PopupDialog(null) { Owner = ControlPanel.FindForm() };
            List<FormField> fields = new List<FormField>();
            // Unregistered users get an extra hint row above the settings.
            if (!AppState.IsRegistered)
            {
                Label registerHint = new Label() { Text = StringTable.RegisterHint(), TextAlign = ContentAlignment.MiddleCenter, Width = menuWidth, Height = 60, BackColor = Theme.DarkGrayShade, ForeColor = Color.White, Font = FontSet.MediumBoldFont };
                FormField hintField = new FormField(FormField.InputType.USERDEFINED, StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), registerHint);
                fields.Add(hintField);
            }
            FormField difficultyField = new FormField(FormField.InputType.USERDEFINED, StringTable.DifficultyTitle(), StringTable.GetString3(), StringTable.GetString3(), difficultyMenu);
            FormField modeField = new FormField(FormField.InputType.USERDEFINED, StringTable.ModeTitle(), StringTable.GetString3(), StringTable.GetString3(), modeMenu);
            FormField speedField = new FormField(FormField.InputType.USERDEFINED, StringTable.SpeedTitle(), StringTable.GetString3(), StringTable.GetString3(), speedTrack);
            FormField buttonField = new FormField(FormField.InputType.USERDEFINED, StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), buttonPanel);
            // For unregistered users, any pick other than the first difficulty snaps back to index
            // 0; the mode menu below does the same.
            difficultyMenu.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                if (!AppState.IsRegistered && difficultyMenu.SelectedIndex() > 0)
                {
                    difficultyMenu.SelectItem(0);
                }
            };
            modeMenu.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                if (!AppState.IsRegistered && modeMenu.SelectedIndex() > 0)
                {
                    modeMenu.SelectItem(0);
                }
            };
            fields.Add(difficultyField);
            fields.Add(modeField);
            fields.Add(speedField);
            fields.Add(buttonField);
            introPanel.SetInputs(fields);
            introPanel.PrepareEntrance(true, true);
            introPanel.PrepareExit(true, true);
            introPanel.SetHeaderVisible(false);
            introPanel.ArrangeLayout();
            startButton.Click += delegate (object sender, EventArgs e)
            {
                // Menu choices reach the generator only for registered users, so unregistered
                // rounds keep the generator's current difficulty and mode.
                if (AppState.IsRegistered)
                {
                    questions.SetDifficulty(difficultyMenu.SelectedText());
                    questions.SelectMode(modeMenu.SelectedIndex());
                }
                introPanel.Dismiss();
                // StartRound enables the timer before BigFireTutorial shows its tip.
                StartRound();
                BigFireTutorial();
            };
            cancelButton.Click += delegate (object sender, EventArgs e)
            {
                // Clears IsActive so the next OnShown opens the setup dialog instead of the
                // continue prompt.
                IsActive = false;
                introPanel.Dismiss();
                hub.OnMenuClicked(sender, e);
            };
            introPanel.ShowDialog(panel.FindForm());
        }

        /// <summary>
        /// Speed tip, shown only when the starting speed is 1, the slider minimum. It closes itself
        /// after 6000 ms.
        /// </summary>
        private void BigFireTutorial()
        {
            if (startSpeed > 1)
            {
                return;
            }
            int introLabelHeight = 80;
            int introLabelWidth = 450;
            PopupDialog introPanel = new PopupDialog(null) { Owner = ControlPanel.FindForm() };
            introPanel.SetHeaderVisible(false);
            introPanel.minHeight = introLabelHeight;
            introPanel.baseWidth = introLabelWidth;
            Label message = new Label
            {
                Text = StringTable.SpeedTipText(),
                Font = FontSet.LargeBoldFont,
                ForeColor = Color.White,
                Height = introLabelHeight,
                Width = introLabelWidth,
                TextAlign = ContentAlignment.MiddleCenter,
            };
            introPanel.BuildInputControls(new FormField[] { new FormField(FormField.InputType.USERDEFINED, StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), message) });
            introPanel.PrepareEntrance(true, false);
            introPanel.PrepareExit(false, false);
            introPanel.EnableAutoClose(6000);
            introPanel.ArrangeLayout();
            introPanel.ShowDialog(panel.FindForm());
        }
        /// <summary>
        /// Pause prompt for a round still active when the screen is shown again. Continue restarts
        /// the stopped timer with all state kept; Restart resets and reopens the setup dialog.
        /// </summary>
        private void NextStage()
        {
            PopupDialog introPanel = new PopupDialog(null) { Owner = ControlPanel.FindForm() };
            introPanel.minHeight = 150;
            introPanel.SetHeaderVisible(false);
            int button_width = 200;
            int button_height = 50;
            FlowLayoutPanel flowLayoutPanel1 = new FlowLayoutPanel()
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlowDirection = FlowDirection.LeftToRight
            };

            ActionButton continueButton = new ActionButton()
            {
                Width = button_width,
                Height = button_height,
                Text = StringTable.ContinueText(),
                GradientStart = Theme.HoverColor,
                GradientEnd = ControlPaint.Dark(Theme.HoverColor),
                Font = new Font(FontSet.FontFamilyName, 20f, FontStyle.Bold),
                Margin = new Padding(10, 10, 0, 10),
                Cursor = Cursors.Hand
            };
            ActionButton restartButton = new ActionButton()
            {
                Width = button_width,
                Height = button_height,
                Text = StringTable.RestartText(),
                GradientStart = Theme.ButtonColor,
                GradientEnd = ControlPaint.Dark(Theme.ButtonColor),
                Font = new Font(FontSet.FontFamilyName, 20f, FontStyle.Bold),
                Margin = new Padding(10, 10, 10, 10),
                Cursor = Cursors.Hand
            };
            flowLayoutPanel1.Controls.Add(continueButton);
            flowLayoutPanel1.Controls.Add(restartButton);

            FormField buttonField = new FormField(FormField.InputType.USERDEFINED, StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), flowLayoutPanel1);
            List<FormField> fields = new List<FormField>();
            fields.Add(buttonField);
            introPanel.SetInputs(fields);
            introPanel.PrepareEntrance(true, true);
            introPanel.PrepareExit(true, true);
            introPanel.ArrangeLayout();
            continueButton.Click += delegate (object sender, EventArgs e)
            {
                introPanel.Dismiss();
                ResumeTimer();
            };
            restartButton.Click += delegate (object sender, EventArgs e)
            {
                introPanel.Dismiss();
                Restart();
                TutorialMessage();
            };
            introPanel.ShowDialog(panel.FindForm());
        }

        /// <summary>
        /// Returns the game to its idle state: placeholder ticker text and wheel labels, tick and
        /// distance counters at zero, speed back to startSpeed, score and best display at zero.
        /// Draws one frame so the canvas is not blank.
        /// </summary>
        private void Restart()
        {
            // Generates a question even though its text is not shown here, so the generator is
            // initialized before TutorialMessage reads its difficulty and mode.
            questions.GenerateQuestion();
            ticker.ResetWithText(StringTable.GetString3());
            wheel.SetLabels(new string[] { StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3() });

            tickCount = 0;
            speed = startSpeed;
            Speed = speed;
            distance = 0;
            Score = 0;
            bestBar.RightText = 0.ToString();
            // Restores the normal explosion sound, since HandleGameOver swaps the stream to the
            // game-over sound.
            explosionSound.Stream = ZenteVia.Properties.Resources.explosion_sound;
            DrawFrame();
        }

        /// <summary>
        /// Resets first, then loads a real question into the ticker and wheel, shows the stored
        /// best for the current selection key, and starts the timer.
        /// </summary>
        private void StartRound()
        {
            Restart();
            questions.GenerateQuestion();
            ticker.ResetWithText(questions.QuestionText);
            wheel.SetLabels(questions.Choices);
            bestBar.RightText = GetScore(questions.GetSelectionKey()).ToString();
            timer.Enabled = true;
            IsActive = true;
        }

        /// <summary>
        /// One game step. The timer is off while the step runs and is turned back on only at the
        /// end, so on game over it stays off and the loop ends.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            distance += speed;
            tickCount++;
            timer.Enabled = false;
            if (IsGameOver())
            {
                HandleGameOver();
                return;
            }
            UpdateFrame();
            // Speed rises by 1 every 800 ticks, about every 40 s at the 50 ms interval.
            if (tickCount % 800 == 0)
            {
                speed++;
                Speed = speed;
            }
            timer.Enabled = true;
        }

        private void UpdateFrame()
        {
            DrawFrame();
            UpdateScore();
        }

        /// <summary>
        /// Adds 10 points every 10th tick, i.e. about 20 points per second at 50 ms per tick.
        /// </summary>
        private void UpdateScore()
        {
            if (tickCount % 10 == 0)
            {
                scoreThreshold += 10;
                scoreBar.RightText = scoreThreshold.ToString();
            }
        }

        /// <summary>
        /// Composes a new frame bitmap: scrolled background, ticker, wheel, any pending effect
        /// image, and the game-over image if the ticker touches the wheel.
        /// </summary>
        private void DrawFrame()
        {
            // scrollOffset wraps at the background width so it never grows past one image width.
            scrollOffset += speed;
            scrollOffset %= background.Width;
            int remaining = background.Width - scrollOffset;
            Bitmap bitmap = new Bitmap(canvasWidth, canvasHeight);
            Graphics graphics = Graphics.FromImage(bitmap);
            // The first copy starts overflow pixels left of the canvas and shifts right by
            // scrollOffset. Once its left edge passes 0, remaining drops below canvas width and a
            // second copy is drawn one background width to its left to fill the gap. Example:
            // width 800, canvas 600, offset 250 puts the first copy at x = 50 and the second at x
            // = -750.
            Rectangle first = new Rectangle(-backgroundOverflow + scrollOffset, 0, background.Width, background.Height);
            graphics.DrawImage(background, first);
            if (remaining < canvasWidth)
            {
                Rectangle second = new Rectangle(-background.Width + (canvasWidth - remaining), 0, background.Width, background.Height);
                graphics.DrawImage(background, second);
            }
            ticker.Scroll(speed);
            // The previous frame bitmap is disposed before the new one replaces it, so only one
            // frame is held at a time.
            if (frame != null)
            {
                frame.Dispose();
            }
            frame = bitmap;
            ticker.DrawTo(graphics);
            wheel.Draw(graphics);
            // effectImage is set by ExplosionMessage and cleared when its label animation
            // completes, so the effect shows only for that span.
            if (effectImage != null)
            {
                graphics.DrawImage(effectImage, effectLocation);
            }
            if (IsCollided())
            {
                graphics.DrawImage(gameOverImage, new Point(ticker.OffsetX + ticker.LabelWidth / 2, ticker.TopY - gameOverImage.Height / 4));
            }
            canvas.Image = frame;
            graphics.Dispose();
        }

        /// <summary>
        /// Stops the timer before disposing it so no tick runs against released sounds or images.
        /// </summary>
        public override void ReleaseResources()
        {
            timer.Enabled = false;
            timer.Dispose();
            if (explosionSound != null)
            {
                explosionSound.Dispose();
            }
            if (fireballSound != null)
            {
                fireballSound.Dispose();
            }
            if (canvas.Image != null)
            {
                canvas.Image.Dispose();
            }
            base.ReleaseResources();
        }

        protected override void OnGameLoaded(object sender, EventArgs e)
        {
            timer.Enabled = false;
        }
        public void PauseTimer()
        {
            timer.Enabled = false;
        }
        public void ResumeTimer()
        {
            timer.Enabled = true;
        }
        /// <summary>
        /// A round ends on collision between ticker and wheel or when the score is negative, which
        /// a penalty can cause.
        /// </summary>
        public bool IsGameOver()
        {
            return wheel.IsWithinBounds(ticker) || scoreThreshold < 0;
        }
        public bool IsCollided()
        {
            return wheel.IsWithinBounds(ticker);
        }
        /// <summary>
        /// Saves the best score via OnReset before IsActive is cleared, then stops the loop, plays
        /// the game-over sound and reopens the setup dialog.
        /// </summary>
        public void HandleGameOver()
        {
            OnReset();
            IsActive = false;
            timer.Enabled = false;
            explosionSound.Stream = ZenteVia.Properties.Resources.game_over_explosion;
            explosionSound.Play();
            TutorialMessage();
        }

        /// <summary>
        /// On a correct answer, loads the next question and rotates the wheel sections.
        /// </summary>
        private void NextQuestion()
        {
            questions.GenerateQuestion();
            wheel.SetLabels(questions.Choices);
            ticker.ResetWithText(questions.QuestionText);
            wheel.RotateSections();
        }

        /// <summary>
        /// Shows the score change v as a floating label and a matching effect. Positive values play
        /// the explosion sound with the explosion image near the bottom at the ticker's x; zero or
        /// negative values play the fireball sound with the fireball above the wheel.
        /// </summary>
        private void ExplosionMessage(int v)
        {
            Label l2 = new Label()
            {
                BackColor = v > 0 ? Color.DarkGreen : Color.DarkRed,
                ForeColor = Theme.SecondaryShade,
                Font = new Font(FontSet.FontFamilyName, 20f, FontStyle.Bold),
                Text = v < 0 ? v.ToString() : StringTable.GetString24() + v.ToString(),
                Width = 100,
                Height = 40,
                TextAlign = ContentAlignment.MiddleCenter,
                Left = panel.Width / 2,
                Top = panel.Height / 2
            };
            if (v > 0)
            {
                explosionSound.Play();
                effectLocation = new Point(ticker.Location.X, canvas.Height - explosionImage.Height);
                effectImage = explosionImage;
            }
            else
            {
                fireballSound.Play();
                effectLocation = new Point(wheel.GetLeft() - fireballImage.Width / 2, wheel.GetTop() - fireballImage.Height);
                effectImage = fireballImage;
            }
            panel.Controls.Add(l2);
            l2.BringToFront();

            // The label slides from the panel centre to the top-right corner after a 500 ms first
            // interval. Only when it arrives is v added to the score and the effect cleared, so a
            // penalty that takes the score below zero ends the game on the following tick.
            new ControlAnimator(l2, l2.Location, new Point(panel.Width, 0), new LinearMover(), new EventHandler(delegate (object sender, EventArgs e)
            {
                l2.Dispose();
                Score = scoreThreshold + v;
                if (effectImage != null)
                {
                    effectImage = null;
                }
            }))
            { FirstInterval = 500 }.Begin();
        }

        public override string GetGameKey()
        {
            return StringTable.DrillGameKey();
        }
        /// <summary>
        /// Falls back to a fixed string if called before ClearFirstRun has created the question
        /// generator.
        /// </summary>
        public override string GetLevel()
        {
            if (questions != null)
            {
                return questions.GetSelectionKey();
            }
            return StringTable.GetString3();
        }
        /// <summary>
        /// Stores the current score under the difficulty/mode selection key and shows it as the
        /// best, but only when the base check IsScoreBelowThreshold returns true for that key.
        /// </summary>
        protected override void OnReset()
        {
            if (IsScoreBelowThreshold(questions.GetSelectionKey()))
            {
                SaveScore(questions.GetSelectionKey(), scoreThreshold);
                bestBar.RightText = scoreThreshold.ToString();
            }
        }
    }
}
