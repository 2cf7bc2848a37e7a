/*
 * Runs a click-based arcade game on a scrolling background. The constructor prepares the
 * background and the frame timer, and BuildScreen wires up the target grid, the fireball sprite,
 * the labels, the images and the sounds. ShowScreen then shows either the rules dialog or the
 * pause menu. Each timer tick scrolls and redraws one frame, adds time-based points and raises the
 * speed, and stops the loop once IsGameOver holds. Clicks inside the grid count toward a round:
 * reaching the target click count gives a reward and starts a new round, and any other grid click
 * costs a penalty. The score changes only when the score popup has finished sliding out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using Controls2;
using GameCore;
using Localization;
using Resources2;
using ZenteVia.Properties;
using Widgets;

namespace App.Charting
{
    /// <summary>
    /// Fireball game: a scrolling background, targets to click and a speed that grows over time.
    /// </summary>
    internal class FireballGameScreen : ScreenBase
    {
        /// <summary>
        /// Drives the game loop. It fires every _step milliseconds and is switched off while a tick
        /// is being processed, while paused and after game over.
        /// </summary>
        private Timer backgroundTimer;
        private int _step;
        /// <summary>
        /// Pixels scrolled per millisecond at the starting speed: 2 / 50 = 0.04.
        /// </summary>
        private double backgroundDistance;
        private int initialSpeed;
        private int speed;
        /// <summary>
        /// Horizontal scroll offset into the background. It wraps modulo the background width in
        /// DrawFrame.
        /// </summary>
        private int backgroundRemainingWidth;
        private int gameScreenWidth;
        private int gameScreenHeight;
        private Image _background;
        /// <summary>
        /// How far the background is wider than the game area. It is negative when the background
        /// is the narrower of the two.
        /// </summary>
        private int backgroundInitWidth;
        private PictureBox _gameArea;
        private TargetGrid controlObstacle;
        private FireballSprite player;
        private GameState gameState;
        private int _playerSize;
        private FlowLayoutPanel showValues;
        private InfoLabel scoreLabel;
        private InfoLabel bestScoreLabel;
        private InfoLabel speedLabel;
        /// <summary>
        /// Bitmap shown for the current frame. It is kept so it can be disposed when the next frame
        /// replaces it.
        /// </summary>
        private Bitmap previousBitMap;
        /// <summary>
        /// Overlay drawn each frame at _player_explosion while a score popup is active. It is null
        /// otherwise.
        /// </summary>
        private Image _image_explosion;
        private Point _player_explosion;
        private int backgroundCount;
        /// <summary>
        /// Counts timer ticks since the last reset. It drives the score increments and the speed
        /// steps.
        /// </summary>
        private int tickCount;
        /// <summary>
        /// Points applied for a grid click that does not complete the round.
        /// </summary>
        private int missPenalty;
        /// <summary>
        /// Points applied when the click count reaches the round's target.
        /// </summary>
        private int hitReward;
        private Image FireBallImage;
        private Image ExplosionImage;
        private Image GameOverFireBallImage;
        private SoundPlayer explosionSounder;
        private SoundPlayer fireballSounder;

        /// <summary>
        /// Current score; setting it also refreshes the score label.
        /// </summary>
        public int Score
        {
            get
            {
                return score;
            }
            set
            {
                // The backing field is assigned before the label is refreshed, so the label always
                // shows the stored value.
                score = value;
                scoreLabel.SetText(score.ToString());
            }
        }

        /// <summary>
        /// Current speed; setting it refreshes the speed label.
        /// </summary>
        public int Speed
        {
            get
            {
                return speed;
            }
            set
            {
                // The label shows ten times the value, so a speed of 3 is displayed as 30. Only
                // the label is written here; the speed field is set by the callers.
                speedLabel.SetText((value * 10).ToString());
            }
        }

        /// <summary>
        /// Creates the game and prepares the background image.
        /// </summary>
        public FireballGameScreen(ScreenContext context, string name, Image icon, string image, Image image_Background) : base(context, name, icon, image)
        {
            // Tick interval in milliseconds. It is also the divisor for backgroundDistance.
            _step = 50;
            initialSpeed = 2;
            speed = 2;
            _playerSize = 4;
            missPenalty = -500;
            hitReward = 200;
            backgroundDistance = (double)speed / (double)_step;
            backgroundTimer = new Timer
            {
                Interval = _step
            };
            backgroundTimer.Tick += new EventHandler(GameTimer_Tick);

            // The picture box takes the container's current size, which fixes the frame size used
            // by every later drawing step.
            _gameArea = new PictureBox
            {
                SizeMode = PictureBoxSizeMode.Normal,
                Width = gameContainer.Width,
                Height = gameContainer.Height
            };

            // Scales the background to the game area's height while keeping its aspect ratio. For
            // example, 2000×500 into a 400-pixel-high area gives 1600×400.
            image_Background = CustomGraphics.ResizeImage(image_Background, new Size(image_Background.Width * _gameArea.Height / image_Background.Height, _gameArea.Height), false);
            // Trims 4 pixels from each side, so the 1600-pixel example becomes 1592 pixels wide.
            image_Background = CustomGraphics.CropImage(image_Background, new Rectangle(4, 0, image_Background.Width - 8, image_Background.Height));
            _background = image_Background;
        }

        /// <inheritdoc/>
        protected override void BuildScreen()
        {
            gameContainer.Controls.Add(_gameArea);
            // Measured here rather than in the constructor because both sizes are final only once
            // the picture box is in the container.
            backgroundInitWidth = _background.Width - _gameArea.Width;
            gameScreenWidth = _gameArea.Width;
            gameScreenHeight = _gameArea.Height;
            // One fifth of the width goes to padding. With a width of 1000 this is 200, so
            // rectHeightToEdgeOfScreen is 240, the grid is given 1000 − 200 − 4 = 796, and its
            // height argument is the area height minus 244.
            int containerPadding = gameScreenWidth / 5;
            int upperPadding = 20;
            int lowerPadding = 20;
            int rectHeightToEdgeOfScreen = containerPadding + upperPadding + lowerPadding;
            controlObstacle = new TargetGrid(_gameArea,
                containerPadding,
                rectHeightToEdgeOfScreen,
                upperPadding,
                lowerPadding,
                gameScreenWidth - containerPadding - _playerSize,
                gameScreenHeight - rectHeightToEdgeOfScreen - _playerSize);
            _gameArea.MouseMove += new MouseEventHandler(panel2_MouseMove);
            _gameArea.Click += new EventHandler(panel1_Click);
            // With the 200-pixel padding of the example, the sprite is created with 160 and 100.
            player = new FireballSprite(_gameArea, containerPadding * 4 / 5, containerPadding / 2);
            gameState = new GameState();
            // Must run before ResetControlGame, because the Score and Speed setters write to the
            // labels created here.
            InitiateProperties();
            // The sprite images are sized from the grid and the player, so this step must come
            // after both are constructed.
            FireBallImage = CustomGraphics.ResizeImage(Resources.fireball, controlObstacle.GetTargetSize(), true);
            ExplosionImage = CustomGraphics.ResizeImage(Resources.explosion, new Size(player.GetWidth(), 2 * player.GetWidth()), true);
            GameOverFireBallImage = CustomGraphics.ResizeImage(Resources.game_over_fireball, new Size(player.GetWidth(), player.GetHeight()), true);
            explosionSounder = new SoundPlayer(Resources.explosion_sound);
            // Loads the sound data now so that Play during the game does not have to load it
            // first.
            explosionSounder.Load();
            fireballSounder = new SoundPlayer(Resources.fireball_sound);
            fireballSounder.Load();
            // Needs the sounds, the labels and the frame sizes set up above. It ends by drawing an
            // idle first frame.
            ResetControlGame();
            base.InitializeScreen();
            ScreenManager.SetTitle(Strings.FireballScreenTitle());
        }

        private void InitiateProperties()
        {
            // Holds the speed, score and best-score labels. ShowScreen adds it to the shared
            // content panel.
            showValues = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.RightToLeft,
                Dock = DockStyle.Fill,
            };
            var t = this;
            var l = new InfoLabel();
            l.SetCaption(Strings.SpeedCaption());
            l.SetText(initialSpeed.ToString());
            l.SetCaptionColor(Palette.Foreground);
            l.SetTextColor(ControlPaint.Light(Palette.Accent, 0.8f));
            l.Font = AppFonts.Label;
            l.Width = 200;
            l.Height = 24;
            l.SetPadding(4);
            t.speedLabel = l;
            var t1 = this;
            var l1 = new InfoLabel();
            l1.SetCaption(Strings.ScoreCaption());
            l1.SetText(0.ToString());
            l1.SetCaptionColor(Palette.Foreground);
            l1.SetTextColor(ControlPaint.Light(Palette.Accent, 0.8f));
            l1.Font = AppFonts.Label;
            l1.Width = 200;
            l1.Height = 24;
            l1.SetPadding(4);
            t1.scoreLabel = l1;
            var t2 = this;
            var l2 = new InfoLabel();
            l2.SetCaption(Strings.BestCaption());
            l2.SetText(0.ToString());
            l2.SetCaptionColor(Palette.Foreground);
            l2.SetTextColor(ControlPaint.Light(Palette.Accent, 0.8f));
            l2.Font = AppFonts.Label;
            l2.Width = 250;
            l2.Height = 24;
            l2.SetPadding(4);
            t2.bestScoreLabel = l2;
            // Because the panel flows right to left, the first label added (score) ends up
            // rightmost.
            showValues.Controls.Add(scoreLabel);
            showValues.Controls.Add(bestScoreLabel);
            showValues.Controls.Add(speedLabel);
        }

        private void panel1_Click(object sender, EventArgs e)
        {
            //If game is over, don't register the click event since we don't have active game.
            if (IsGameOver())
            {
                return;
            }

            //Also don't register the click event until the player animation is over.
            if (player.IsAnimating())
            {
                return;
            }

            // Takes the cursor position at click time and converts it to picture-box coordinates,
            // because the Click event carries no location.
            Point containerMousePoint = _gameArea.PointToClient(Cursor.Position);
            if (controlObstacle.ContainsMouse(containerMousePoint))
            {
                // Registers the click before the count is read, so this click is included in the
                // comparison below.
                controlObstacle.ClickHandled(containerMousePoint);

                // Reaching exactly the round's click target rewards the round and starts the next
                // one. Any other grid click, before or after that count, falls through to the
                // penalty.
                if (controlObstacle.GetMouseClicks() == gameState.clicksToAccumulateFireball)
                {
                    ShowScorePopup(hitReward);
                    NextRound();
                    return;
                }
                ShowScorePopup(missPenalty);
            }
        }

        private void panel2_MouseMove(object sender, MouseEventArgs e)
        {
            // Shows a hand cursor only while the pointer is over a grid target.
            if (controlObstacle.MouseOver(e.Location))
            {
                _gameArea.Cursor = Cursors.Hand;
                return;
            }
            _gameArea.Cursor = Cursors.Default;
        }

        /// <inheritdoc/>
        protected override void ShowScreen()
        {
            // The stat labels are re-added on every show because they live in the shared content
            // panel, not in the game container.
            context.ContentPanel.Controls.Add(showValues);
            // The loop is stopped first, so nothing moves while the pause menu or the rules dialog
            // is open.
            backgroundTimer.Enabled = false;
            // A game in progress gets the pause menu. Otherwise the board is reset and the rules
            // dialog shown.
            if (HasActiveGame())
            {
                ShowPauseMenu();
                return;
            }
            ResetControlGame();
            ShowGameRules();
        }

        private void ShowGameRules()
        {
            int w_width = 400;
            int w_height = 30;

            ActionButton levelHolder = new ActionButton();
            levelHolder.SetBorderColor(Palette.Border);
            levelHolder.SetFillColor(Palette.Surface);
            levelHolder.Cursor = Cursors.Hand;
            levelHolder.Width = w_width;
            levelHolder.Height = w_height;
            levelHolder.SetCornerRadius(levelHolder.Height / 4);
            levelHolder.Font = AppFonts.Option;
            levelHolder.GetItems().Add(Strings.LevelOption1());
            levelHolder.GetItems().Add(Strings.LevelOption2());
            levelHolder.GetItems().Add(Strings.LevelOption3());
            // Shows the level currently stored in gameState as the preselected text.
            levelHolder.SetText(gameState.playerLevel.ToString());

            ActionButton colorCodeHolder = new ActionButton();
            colorCodeHolder.SetBorderColor(Palette.Border);
            colorCodeHolder.SetFillColor(Palette.Surface);
            colorCodeHolder.Cursor = Cursors.Hand;
            colorCodeHolder.Width = w_width;
            colorCodeHolder.Height = w_height;
            colorCodeHolder.Font = AppFonts.Option;
            colorCodeHolder.SetCornerRadius(colorCodeHolder.Height / 4);
            colorCodeHolder.GetItems().Add(Strings.PlusSign());
            colorCodeHolder.GetItems().Add(Strings.ColorOption2());
            colorCodeHolder.GetItems().Add(Strings.ColorOption3());
            colorCodeHolder.GetItems().Add(Strings.ColorOption4());
            colorCodeHolder.GetItems().Add(Strings.ColorOption5());
            colorCodeHolder.GetItems().Add(Strings.ColorOption6());
            colorCodeHolder.SetText(gameState.playerColorLevel());

            // The slider range is 1 to 10. It starts at the last chosen initial speed, so the
            // choice carries over between games.
            TrackBar speedHolder = new TrackBar
            {
                Value = initialSpeed,
                Minimum = 1,
                Maximum = 10,
                Width = w_width,
                Height = 30,
                LargeChange = 1,
                SmallChange = 1
            };
            // Moving the slider changes the starting speed and refreshes the label at once. The
            // running speed is copied from initialSpeed in ResetControlGame.
            speedHolder.ValueChanged += (s, args) => { this.initialSpeed = speedHolder.Value; this.Speed = this.initialSpeed; };

            MenuButton start_button = new MenuButton
            {
                Width = buttonWidth,
                Height = buttonHeight,
                Text = Strings.Start(),
                Font = buttonFont,
                Margin = new Padding(0, 0, buttonMargin, 0),
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.White,
                SelectedColor = Palette.Positive,
                SelectedBorderColor = ControlPaint.Dark(Palette.Positive),
                Cursor = Cursors.Hand
            };

            MenuButton exit_button = new MenuButton
            {
                Width = buttonWidth,
                Height = buttonHeight,
                Text = Strings.Exit(),
                Font = buttonFont,
                Margin = new Padding(0, 0, 0, 0),
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.White,
                SelectedColor = Palette.Negative,
                SelectedBorderColor = ControlPaint.Dark(Palette.Negative),
                Cursor = Cursors.Hand
            };

            FlowLayoutPanel button_container = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };
            button_container.Controls.Add(start_button);
            button_container.Controls.Add(exit_button);

            AlertDialog game_alert = new AlertDialog(null)
            {
                Owner = GetHost().FindForm()
            };

            List<Alert.AlertInput> alertInputs = new List<Alert.AlertInput>();
            // Without the full version, a notice row is placed above the options.
            if (!AppAssets.IsFullVersion)
            {
                Label notice = new Label
                {
                    Text = Strings.FullVersionNotice(),
                    TextAlign = ContentAlignment.MiddleCenter,
                    Width = w_width,
                    Height = 60,
                    BackColor = Palette.Surface,
                    ForeColor = Color.White,
                    Font = AppFonts.Option
                };
                Alert.AlertInput noticeInput = new Alert.AlertInput(Alert.AlertInput.InputType.USERDEFINED, Strings.Blank(), Strings.Blank(), Strings.Blank(),
                   notice);
                alertInputs.Add(noticeInput);
            }

            Alert.AlertInput alertInput1 = new Alert.AlertInput(Alert.AlertInput.InputType.USERDEFINED, Strings.LevelCaption(), Strings.Blank(), Strings.Blank(),
                levelHolder);

            Alert.AlertInput alertInput2 = new Alert.AlertInput(Alert.AlertInput.InputType.USERDEFINED, Strings.ColorCaption(), Strings.Blank(), Strings.Blank(),
                colorCodeHolder);

            Alert.AlertInput alertInput3 = new Alert.AlertInput(Alert.AlertInput.InputType.USERDEFINED, Strings.SpeedOptionCaption(), Strings.Blank(), Strings.Blank(),
                speedHolder);

            Alert.AlertInput alertInput4 = new Alert.AlertInput(Alert.AlertInput.InputType.USERDEFINED, Strings.Blank(), Strings.Blank(), Strings.Blank(),
                button_container);

            // Without the full version, any choice other than the first level is reset to index 0
            // on click.
            levelHolder.MouseClick += (s, args) =>
            {
                if (!AppAssets.IsFullVersion && levelHolder.SelectedIndex() > 0)
                {
                    levelHolder.SetSelectedIndex(0);
                }
            };

            // The color choice is held to index 0 in the same way.
            colorCodeHolder.MouseClick += (s, args) =>
            {
                if (!AppAssets.IsFullVersion && colorCodeHolder.SelectedIndex() > 0)
                {
                    colorCodeHolder.SetSelectedIndex(0);
                }
            };

            alertInputs.Add(alertInput1);
            alertInputs.Add(alertInput2);
            alertInputs.Add(alertInput3);
            alertInputs.Add(alertInput4);
            game_alert.SetInputs(alertInputs);
            game_alert.ShowButtons(true, true);
            game_alert.SetAnimation(true, true);
            game_alert.ShowCloseButton(false);
            game_alert.PrepareLayout();

            start_button.Click += (s, args) =>
            {
                // Only the full version applies the chosen level and color. Otherwise gameState
                // keeps whatever it already holds.
                if (AppAssets.IsFullVersion)
                {
                    gameState.ApplySelection(levelHolder.SelectedValue());
                    gameState.ApplySelection(colorCodeHolder.SelectedIndex());
                }

                game_alert.HideAlert();
                // Restart resets the board and starts the timer. The slow-speed hint is shown
                // afterward.
                Restart();
                ShowSpeedHint();
            };
            exit_button.Click += (s, args) =>
            {
                // Controls are deactivated before leaving to the menu.
                SetControlsActive(false);
                game_alert.HideAlert();
                context.ExitToMenu(s, args);
            };
            game_alert.ShowDialog(gameContainer.FindForm());
        }

        private void ShowSpeedHint()
        {
            // The hint appears only at the slowest speed, the slider minimum of 1.
            if (initialSpeed > 1)
            {
                return;
            }
            int w_height = 80;
            int w_width = 450;
            AlertDialog hintAlert = new AlertDialog(null)
            {
                Owner = GetHost().FindForm()
            };
            hintAlert.ShowCloseButton(false);
            hintAlert.AlertHeight = w_height;
            hintAlert.AlertWidth = w_width;
            Label text = new Label
            {
                Text = Strings.SlowSpeedHint(),
                Font = AppFonts.Label,
                ForeColor = Color.White,
                Height = w_height,
                Width = w_width,
                TextAlign = ContentAlignment.MiddleCenter
            };
            hintAlert.SetInputs(new Alert.AlertInput[] { new Alert.AlertInput(Alert.AlertInput.InputType.USERDEFINED, Strings.Blank(), Strings.Blank(), Strings.Blank(), text) });
            hintAlert.ShowButtons(true, false);
            hintAlert.SetAnimation(false, false);
            // The hint dismisses itself after 6000 and has only one button.
            hintAlert.SetDismissTime(6000);
            hintAlert.PrepareLayout();
            hintAlert.ShowDialog(gameContainer.FindForm());
        }

        private void ShowPauseMenu()
        {
            AlertDialog game_alert = new AlertDialog(null)
            {
                Owner = GetHost().FindForm()
            };
            game_alert.AlertHeight = 150;
            game_alert.ShowCloseButton(false);
            int w_width = 200;
            int w_height = 50;
            FlowLayoutPanel button_container = new FlowLayoutPanel
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlowDirection = FlowDirection.LeftToRight,
            };

            MenuButton start_button = new MenuButton
            {
                Width = w_width,
                Height = w_height,
                Text = Strings.ContinueText(),
                SelectedBorderColor = Palette.Positive,
                SelectedColor = ControlPaint.Dark(Palette.Positive),
                Font = new Font(AppFonts.Family, 20f, FontStyle.Bold),
                Margin = new Padding(10, 10, 0, 10),
                Cursor = Cursors.Hand
            };

            // The second button restarts rather than exits. It discards the paused game and
            // returns to the rules dialog.
            MenuButton exit_button = new MenuButton
            {
                Width = w_width,
                Height = w_height,
                Text = Strings.RestartText(),
                SelectedBorderColor = Palette.Negative,
                SelectedColor = ControlPaint.Dark(Palette.Negative),
                Font = new Font(AppFonts.Family, 20f, FontStyle.Bold),
                Margin = new Padding(10, 10, 10, 10),
                Cursor = Cursors.Hand
            };

            button_container.Controls.Add(start_button);
            button_container.Controls.Add(exit_button);

            Alert.AlertInput alertInput = new Alert.AlertInput(Alert.AlertInput.InputType.USERDEFINED, Strings.Blank(), Strings.Blank(), Strings.Blank(), button_container);
            List<Alert.AlertInput> alertInputs = new List<Alert.AlertInput>();
            alertInputs.Add(alertInput);
            game_alert.SetInputs(alertInputs);
            game_alert.ShowButtons(true, true);
            game_alert.SetAnimation(true, true);
            game_alert.PrepareLayout();

            start_button.Click += (s, args) =>
            {
                game_alert.HideAlert();
                // Continuing only re-enables the timer. All game state was kept while paused.
                ResumeTimer();
            };

            exit_button.Click += (s, args) =>
            {
                game_alert.HideAlert();
                ResetControlGame();
                ShowGameRules();
            };

            game_alert.ShowDialog(gameContainer.FindForm());
        }

        /// <summary>
        /// Returns the board to an idle state: blank colors, counters at zero, speed back to the
        /// chosen initial speed, score and best score at zero. It then draws one frame so the
        /// cleared board is visible.
        /// </summary>
        private void ResetControlGame()
        {
            gameState.Reset();
            player.SetColor(Strings.Blank());
            controlObstacle.SetColors(new string[] { Strings.Blank(), Strings.Blank(), Strings.Blank(), Strings.Blank() });
            tickCount = 0;
            // The field is set first, because the Speed setter only updates the label.
            speed = initialSpeed;
            Speed = speed;
            backgroundCount = 0;
            Score = 0;
            bestScoreLabel.SetText(0.ToString());
            // Restores the normal explosion sound, since EndGame swaps the stream to the game-over
            // sound.
            explosionSounder.Stream = Resources.explosion_sound;
            DrawFrame();
        }

        /// <summary>
        /// Restores values and restarts the game.
        /// </summary>
        private void Restart()
        {
            // Reuses the idle reset, then applies the round colors and the stored best score
            // before starting the loop.
            ResetControlGame();
            gameState.Reset();
            player.SetColor(gameState.PlayerColor);
            controlObstacle.SetColors(gameState.TargetColors);
            // The best score is looked up with the key from gameState.ScoreString(), so the level
            // and color chosen in the rules dialog decide which best score is shown.
            bestScoreLabel.SetText(GetBestScore(gameState.ScoreString()).ToString());
            backgroundTimer.Enabled = true;
            SetControlsActive(true);
        }

        private void GameTimer_Tick(object sender, EventArgs e)
        {
            // backgroundCount accumulates the speed on each tick and is cleared by
            // ResetControlGame.
            backgroundCount += speed;
            tickCount++;
            // The timer is disabled while the tick runs and re-enabled at the end, so ticks never
            // overlap. On game over it stays off, which ends the loop.
            backgroundTimer.Enabled = false;
            if (IsGameOver())
            {
                EndGame();
                return;
            }
            AdvanceFrame();

            // The speed rises by one every 800 ticks, which at the 50 ms interval is at least 40
            // seconds.
            if (tickCount % 800 == 0)
            {
                speed++;
                Speed = speed;
            }
            backgroundTimer.Enabled = true;
        }

        private void AdvanceFrame()
        {
            DrawFrame();
            UpdateScore();
        }

        private void UpdateScore()
        {
            // Adds 10 points every 10th tick. Because this writes the field directly, it does not
            // go through the Score setter.
            if (tickCount % 10 == 0)
            {
                score += 10;
                scoreLabel.SetText(score.ToString());
            }
        }

        /// <summary>
        /// Moves the background by the current speed and draws the next frame.
        /// </summary>
        private void DrawFrame()
        {
            //Advancing forever towards image loop
            backgroundRemainingWidth += speed;
            // Example: with a 1000-pixel background, an offset of 998 plus a speed of 4 wraps to
            // 2.
            backgroundRemainingWidth %= _background.Width;
            // Pixels of the background left to the right of the wrap point.
            int tailRemaining = _background.Width - backgroundRemainingWidth;
            //Create a new bitmap for every timer call.
            Bitmap oLayer = new Bitmap(gameScreenWidth, gameScreenHeight);
            Graphics display = Graphics.FromImage(oLayer);
            // The main copy starts at x = r − backgroundInitWidth, where r is the scroll offset.
            // With a 1000-pixel background in a 600-pixel area (init width 400) and an offset of
            // 500, it starts at x = 100.
            Rectangle imgRect = new Rectangle(-backgroundInitWidth + backgroundRemainingWidth, 0, _background.Width, _background.Height);
            display.DrawImage(_background, imgRect);

            //If the tailEnd is smaller than gameScreenWidth
            if (tailRemaining < gameScreenWidth)
            {
                // A second copy fills the gap on the left. In the same example tailRemaining is
                // 500, which is less than 600, so it is drawn at x = −1000 + 100 = −900 and covers
                // 0 to 100.
                Rectangle tailEndRect = new Rectangle(-_background.Width + (gameScreenWidth - tailRemaining), 0, _background.Width, _background.Height);
                display.DrawImage(_background, tailEndRect);
            }

            // The sprite is advanced by the same speed as the background.
            player.SetDistance(speed);

            //If the last image is set, then dispose it.
            if (previousBitMap != null)
            {
                // The bitmap from the previous frame is disposed, so only one frame bitmap is held
                // at a time.
                previousBitMap.Dispose();
            }

            previousBitMap = oLayer;
            player.Draw(display);
            controlObstacle.Draw(display);

            if (_image_explosion != null)
            {
                display.DrawImage(_image_explosion, _player_explosion);
            }

            // When the player overlaps the grid, the game-over image is drawn from the sprite's
            // horizontal middle, raised by a quarter of its height.
            if (IsPlayerHit())
            {
                display.DrawImage(GameOverFireBallImage,
                    new Point(player.GetX() + player.GetWidth() / 2, player.GetY() - GameOverFireBallImage.Height / 4));
            }

            _gameArea.Image = previousBitMap;
            // Only the Graphics object is disposed. The bitmap stays alive as the picture box
            // image.
            display.Dispose();
        }

        /// <summary>
        /// Disposes all resources of this class.
        /// </summary>
        public override void ReleaseResources()
        {
            // The timer is stopped before it is disposed, so no tick runs against released
            // resources.
            backgroundTimer.Enabled = false;
            backgroundTimer.Dispose();
            if (explosionSounder != null)
            {
                explosionSounder.Dispose();
            }
            if (fireballSounder != null)
            {
                fireballSounder.Dispose();
            }
            if (_gameArea.Image != null)
            {
                _gameArea.Image.Dispose();
            }
            base.ReleaseResources();
        }

        /// <inheritdoc/>
        protected override void StopTimer(object sender, EventArgs e)
        {
            backgroundTimer.Enabled = false;
        }

        /// <summary>
        /// Pauses the game loop.
        /// </summary>
        public void PauseTimer()
        {
            backgroundTimer.Enabled = false;
        }

        /// <summary>
        /// Resumes the game loop.
        /// </summary>
        public void ResumeTimer()
        {
            backgroundTimer.Enabled = true;
        }

        /// <summary>
        /// Tests whether the game is over or not.
        /// </summary>
        public bool IsGameOver()
        {
            // The game ends when the player overlaps the grid or when the score drops below zero.
            // The score can only go negative after a penalty popup has finished.
            return controlObstacle.ContainsPlayer(player) || score < 0;
        }

        /// <summary>
        /// Tests whether the player was hit.
        /// </summary>
        public bool IsPlayerHit()
        {
            return controlObstacle.ContainsPlayer(player);
        }

        /// <summary>
        /// Ends the game and shows the rules again.
        /// </summary>
        public void EndGame()
        {
            // The score is committed first, while score and gameState still hold the finished
            // game's values.
            CommitScore();
            SetControlsActive(false);
            backgroundTimer.Enabled = false;
            //Play game over explosion sounder
            explosionSounder.Stream = Resources.game_over_explosion;
            explosionSounder.Play();
            ShowGameRules();
        }

        private void NextRound()
        {
            // Starts a new round: the round state is reset, its colors are pushed to the grid and
            // the player, and a new target is requested.
            gameState.Reset();
            controlObstacle.SetColors(gameState.TargetColors);
            player.SetColor(gameState.PlayerColor);
            controlObstacle.NewTarget();
        }

        /// <summary>
        /// Shows the gained or lost points and adds them to the score when the popup has slid out.
        /// </summary>
        private void ShowScorePopup(int points)
        {
            Label congratsLabel = new Label
            {
                BackColor = points > 0 ? Color.DarkGreen : Color.DarkRed,
                ForeColor = Palette.PopupText,
                Font = new Font(AppFonts.Family, 20f, FontStyle.Bold),
                Text = points < 0 ? points.ToString() : Strings.PlusSign() + points.ToString(),
                Width = 100,
                Height = 40,
                TextAlign = ContentAlignment.MiddleCenter,
                Left = gameContainer.Width / 2,
                Top = gameContainer.Height / 2
            };
            if (points > 0)
            {
                explosionSounder.Play();
                // A hit places the explosion image at the player's x, resting on the bottom edge
                // of the area.
                _player_explosion = new Point(player.GetPosition().X, _gameArea.Height - ExplosionImage.Height);
                _image_explosion = ExplosionImage;
            }
            else
            {
                fireballSounder.Play();
                // A miss centers the fireball image horizontally on the grid's fireball point and
                // places it just above that point.
                _player_explosion = new Point(controlObstacle.FireballX() - FireBallImage.Width / 2,
                    controlObstacle.FireballY() - FireBallImage.Height);
                _image_explosion = FireBallImage;
            }
            gameContainer.Controls.Add(congratsLabel);
            congratsLabel.BringToFront();
            //Slide right
            Animation.ScreenSlide screenSliderOut = new Animation.ScreenSlide(congratsLabel,
                congratsLabel.Location, new Point(gameContainer.Width, 0), new Animation.StraitSlide(), (s, args) =>
                {
                    congratsLabel.Dispose();
                    // Points are added only when the slide finishes. For example, with a score of
                    // 300, a −500 miss leaves 300 until then, and the next tick after that sees
                    // −200 and ends the game.
                    Score = score + points;
                    if (_image_explosion != null)
                    {
                        // Clears the overlay, so DrawFrame stops drawing it from the next frame
                        // on.
                        _image_explosion = null;
                    }
                })
            {
                DELAY_TIME = 500
            };
            screenSliderOut.Start();
        }

        /// <inheritdoc/>
        public override string GetTitleText()
        {
            return Strings.FireballGameName();
        }

        /// <inheritdoc/>
        public override string GetSubtitle()
        {
            // gameState is first created in BuildScreen, so a blank subtitle is returned before
            // then.
            if (gameState != null)
            {
                return gameState.ScoreString();
            }
            return Strings.Blank();
        }

        /// <summary>
        /// Submits the score when it qualifies and shows it as the best one.
        /// </summary>
        protected override void CommitScore()
        {
            // The qualification check and the submission both use the key from
            // gameState.ScoreString(). The best label is updated only when a score is submitted.
            if (CanSubmitScore(gameState.ScoreString()))
            {
                SubmitScore(gameState.ScoreString(), score);
                bestScoreLabel.SetText(score.ToString());
            }
        }
    }
}
