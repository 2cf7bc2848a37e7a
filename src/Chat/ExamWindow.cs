/*
 * Builds and drives a maximized window for working through a PracticeSession. The window has a
 * toolbar, one tab per topic key, a bottom panel and a centred row of previous, submit and next
 * buttons. The bottom panel holds the question view, the lookup sidebar and an optional user card.
 * The constructor builds everything through Initialize, and Start must then be called to load
 * earlier answers, start the one-second timer, select the current tab and show the form. Tabs,
 * buttons, keys and the question view all move the session's cursor, then redraw through
 * ShowCurrentTopic or ShowCurrentQuestion. Finishing either flips answer display in study mode or
 * completes the attempt, builds the SessionResult once and opens the results dialog, with Listener
 * hooks told of each step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using AnswerGrid;
using App;
using App.Controls;
using App.Editors;
using App.Navigation;
using Dialogs;
using NiceViews;
using Question = App.Navigation.Question;

namespace Chat
{
    /// <summary>
    /// One instance per attempt. All state lives in the fields below and is created in the
    /// constructor, so Start, Close and Finish act on the controls made there.
    /// </summary>
    internal class ExamWindow
    {
        /// <summary>
        /// The form cannot be shrunk below 800 by 600 pixels.
        /// </summary>
        private const int MinWidth = 800;
        private const int MinHeight = 600;
        private const int TabHeight = 36;
        /// <summary>
        /// Padding added past the right and bottom edges of the last action button when sizing
        /// ActionPanel.
        /// </summary>
        private const int Spacing = 10;
        /// <summary>
        /// Percentage of the client width given to the question view in LayoutControls; for
        /// example, 25% of 1200 px is 300 px.
        /// </summary>
        private const int SidebarPercent = 25;
        /// <summary>
        /// Percentage given to the user card when that column is included; for example, 17% of 1200
        /// px is 204 px.
        /// </summary>
        private const int UserCardPercent = 17;

        protected PracticeSession Attempt;
        protected Image Thumbnail;
        protected TestOptions Options;
        protected Form MainForm;
        protected NavigationMenu Toolbar;
        protected TabStrip TabStrip;
        protected LookupPanel Sidebar;
        protected ReportPanelBase QuestionView;
        protected UserCardPanel Preview;
        protected Panel ActionPanel;
        protected IconButton NextButton;
        protected IconButton PreviousButton;
        protected IconButton SubmitButton;
        protected Timer CountdownTimer;
        protected FadeEffect Fader;
        protected AudioService Overlay;
        protected Panel BottomPanel;
        /// <summary>
        /// Built lazily by EnsureResult and kept for the life of the window, so finishing again
        /// reuses the same scores.
        /// </summary>
        private SessionResult result;
        /// <summary>
        /// Last confirm-submit dialog. FinishAttempt dismisses it if it is still open.
        /// </summary>
        protected ModalDialog ActiveDialog;
        /// <summary>
        /// Set only by ReleaseResources, after the timer has been disposed.
        /// </summary>
        protected bool Released;

        public PracticeSession CurrentAttempt
        {
            get { return Attempt; }
        }

        public Form Window
        {
            get { return MainForm; }
        }

        /// <summary>
        /// Queried for toolbar visibility and notified of navigation and completion. Initialize
        /// dereferences it, so it must be non-null when passed to the constructor.
        /// </summary>
        public TestHooks Listener { get; set; }

        /// <summary>
        /// Stores the inputs and builds the whole UI at once; the window stays hidden until Start.
        /// </summary>
        public ExamWindow(PracticeSession attempt, Image thumbnail, TestOptions options, TestHooks listener)
        {
            Attempt = attempt;
            Thumbnail = thumbnail;
            Options = options;
            Listener = listener;
            Overlay = AudioService.GetInstance();
            Initialize();
        }

        private void Initialize()
        {
            // Study mode and an attempt whose IsActive is already true always permit logout;
            // otherwise whatever Options held stays.
            if (Attempt.IsStudyMode() || Attempt.IsActive)
            {
                Options.AllowLogout(true);
            }

            // KeyPreview lets the form see key presses before focused child controls, which is how
            // shortcuts reach HandleKeyPress through OnFormKeyUp.
            MainForm = new Form
            {
                MinimumSize = new Size(MinWidth, MinHeight),
                StartPosition = FormStartPosition.CenterScreen,
                WindowState = FormWindowState.Maximized,
                BackColor = Color.White,
                KeyPreview = true,
                Icon = UiResources.AppIcon,
                Text = AppState.BuildBaseUrl()
            };
            MainForm.KeyUp += OnFormKeyUp;
            // Every close path, including the title bar, goes through HandleClosed, so Completed
            // fires and the timer is disposed.
            MainForm.FormClosing += (sender, args) => HandleClosed();

            Toolbar = new NavigationMenu();
            // Each toolbar item's visibility comes from a Listener query. The calculator item may
            // be hidden again below when no calculator is configured.
            Toolbar.CalculatorItem.Visible = Listener.ShowProgress();
            Toolbar.BookmarkItem.Visible = Listener.AllowNavigation();
            Toolbar.ReportErrorItem.Visible = Listener.AllowReview();
            Toolbar.DictionaryItem.Visible = Listener.AllowPause();
            Toolbar.BotItem.Visible = Listener.ShowTimer();
            // The lambdas read the current question on each click, so they always pass the
            // question under the cursor at that moment.
            Toolbar.BookmarkItem.Handler += (sender, args) => Listener.ItemSkipped?.Invoke(Attempt.GetCurrentTopic().CurrentQuestion);
            Toolbar.ReportErrorItem.Handler += (sender, args) => Listener.ItemReviewed?.Invoke(Attempt.GetCurrentTopic().CurrentQuestion);
            Toolbar.DictionaryItem.Handler += (sender, args) => Listener.Resumed?.Invoke(Attempt);
            Toolbar.BotItem.Handler += (sender, args) => Listener.Paused?.Invoke(Attempt);

            // Ticks every second. Each tick goes through SubmitAttempt, which calls
            // MarkCurrentAnswered, updates the toolbar timer and finishes once RemainingCount is
            // zero or below.
            CountdownTimer = new Timer { Interval = 1000 };
            CountdownTimer.Tick += (sender, args) => SubmitAttempt();

            TabStrip = new TabStrip(200, TabHeight, Theme.BackgroundShade, Theme.SecondaryColor, FontSet.MediumBoldFont, 1, TabStrip.TabStyle.ARC, Theme.SecondaryColor, Color.White, false);
            TabStrip.Container.BackColor = Theme.SecondaryColor;
            TabStrip.Container.Top = 0;
            MainForm.Controls.Add(Toolbar.Container);

            // Adds one tab per topic key in TopicKeys order and records each topic's question
            // total, which the grid and picker views receive.
            Dictionary<string, int> questionCounts = new Dictionary<string, int>();
            foreach (string key in Attempt.TopicKeys)
            {
                TabStrip.AddTab(key, HandleTabSelected, 0, null);
                questionCounts[key] = Attempt.TopicMap[key].QuestionTotal;
            }
            MainForm.Controls.Add(TabStrip.Container);

            // Initial size only; LayoutControls sets the real width and height on every resize.
            BottomPanel = new Panel { Width = 100, Height = 50 };
            MainForm.Controls.Add(BottomPanel);

            // Answers picked in the sidebar go to SelectAnswer, and keys pressed inside it reach
            // the same HandleKeyPress used by the form.
            Sidebar = new LookupPanel(SelectAnswer, Attempt.GetHighestScore(), key => HandleKeyPress(key));

            // QuickView chooses the question view: the grid, the tree, or the category picker for
            // any other value.
            if (Options.QuickView().Equals(StringTable.QuickViewGrid()))
            {
                QuestionView = new AnswerGridPanel(questionCounts, Attempt.TopicKeys);
            }
            else if (Options.QuickView().Equals(StringTable.QuickViewTree()))
            {
                QuestionView = new CategoryTreePanel(Attempt.TopicMap, UiResources.ArrowRightIcon, UiResources.ArrowDownIcon, UiResources.AttemptedIcon, UiResources.SubmitIcon, UiResources.CancelIcon);
            }
            else
            {
                QuestionView = new CategoryPicker(questionCounts, Attempt.TopicKeys);
            }

            BottomPanel.Controls.Add(QuestionView.ContentPanel());
            BottomPanel.Controls.Add(Sidebar.GetContainer());
            // Picking an item in the question view jumps to that topic and number through
            // SetAnswerAt.
            QuestionView.ItemFilter += SetAnswerAt;

            if (Options.IncludeUserColumn())
            {
                Preview = new UserCardPanel();
                Preview.SetContent(Attempt.Category, Thumbnail);
                BottomPanel.Controls.Add(Preview.Card);
            }

            Toolbar.Refresh(Attempt);
            Toolbar.LogOutItem.Visible = Options.AllowLogout();
            // Logout from the toolbar asks for confirmation rather than closing at once.
            Toolbar.LogOutItem.Handler = (sender, args) => Close(false);
            if (Options.Calculator().Equals(StringTable.CalculatorNone()))
            {
                Toolbar.CalculatorItem.Visible = false;
            }

            // BuildActionPanel must run before the vertical arrangement so the action panel is
            // among the form's children when they are stacked.
            ControlLayoutHelpers.ArrangeChildrenHorizontally(BottomPanel, false);
            BuildActionPanel();
            ControlLayoutHelpers.ArrangeChildrenVertically(MainForm, false);
            // All widths and heights are recomputed in LayoutControls on each resize of the form.
            MainForm.Resize += (sender, args) => LayoutControls();

            if (Options.FullScreen())
            {
                MainForm.FormBorderStyle = FormBorderStyle.None;
            }

            Fader = new FadeEffect(MainForm, new Control[0], 300);
            Fader.FadeIn();
            // The calculator item shows and hides the calculator, which starts hidden.
            Calculator calculator = new Calculator(MainForm, new Control[0], 300);
            calculator.Hide();
            Toolbar.CalculatorItem.Handler = (sender, args) => calculator.Toggle();
            // Toggling the sidebar starts or stops speech of the share text through ShowBusy.
            Sidebar.Toggled = ShowBusy;
        }

        /// <summary>
        /// Passed as the callback to Overlay.Speak; it turns the sidebar's toggle off.
        /// </summary>
        private void CollapseSidebar()
        {
            Sidebar.SetToggled(false);
        }

        /// <summary>
        /// A true result from HandleKeyPress marks the key as handled.
        /// </summary>
        private void OnFormKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = HandleKeyPress(e.KeyData);
        }

        /// <summary>
        /// NextButton carries the previous label and left arrow and calls GoPrevious.
        /// PreviousButton carries the next label and right arrow and calls GoNext.
        /// ShowCurrentQuestion sets each button's Enabled state, and the matching Go method checks
        /// it before moving.
        /// </summary>
        private void BuildActionPanel()
        {
            ActionPanel = new Panel();
            int buttonWidth = 120;
            int buttonHeight = 32;

            NextButton = ControlFactory.CreateClickableLabel(StringTable.PreviousLabel(), buttonWidth, buttonHeight, 10, 10, Theme.LinkColor, ImageCatalog.PreviousArrowImage());
            NextButton.TextAlign = ContentAlignment.MiddleCenter;
            NextButton.AutoSize = false;
            NextButton.ImageAlign = ContentAlignment.MiddleLeft;
            NextButton.Click += (sender, args) => GoPrevious();

            PreviousButton = ControlFactory.CreateClickableLabel(StringTable.NextLabel(), buttonWidth, buttonHeight, 20, 10, Theme.LinkColor, ImageCatalog.ArrowRightImage());
            PreviousButton.TextAlign = ContentAlignment.MiddleCenter;
            PreviousButton.AutoSize = false;
            PreviousButton.ImageAlign = ContentAlignment.MiddleRight;
            PreviousButton.Click += (sender, args) => GoNext();

            SubmitButton = ControlFactory.CreateClickableLabel(StringTable.SubmitLabel(), buttonWidth, buttonHeight, 20, 10, Theme.ButtonColor, ImageCatalog.SubmitImage());
            // In study mode the submit button starts as a show-answers toggle, since FinishAttempt
            // then flips answer display instead of completing.
            if (Attempt.IsStudyMode())
            {
                SubmitButton.Text = StringTable.ShowAnswersLabel();
            }
            SubmitButton.TextAlign = ContentAlignment.MiddleCenter;
            SubmitButton.AutoSize = false;
            SubmitButton.ImageAlign = ContentAlignment.MiddleLeft;
            SubmitButton.Click += (sender, args) => ConfirmFinish();

            ActionPanel.Controls.Add(NextButton);
            ActionPanel.Controls.Add(SubmitButton);
            ActionPanel.Controls.Add(PreviousButton);
            ControlLayoutHelpers.ArrangeChildrenHorizontally(ActionPanel, false);
            // Width and height come from the last child's right and bottom edges plus Spacing. For
            // example, a button ending at x=430 gives a 440-px-wide panel.
            ActionPanel.Width = ActionPanel.Controls[ActionPanel.Controls.Count - 1].Right + Spacing;
            ActionPanel.Height = ActionPanel.Controls[ActionPanel.Controls.Count - 1].Bottom + Spacing;
            MainForm.Controls.Add(ActionPanel);
        }

        /// <summary>
        /// Stretches the toolbar, tabs and bottom panel to the client width and pins the action
        /// panel to the bottom centre. It then splits the bottom panel three ways. With a 1200-px
        /// client and the user column on, the grid is 300, the card 204 and the lookup 696, placed
        /// at x=0, 300 and 996. Without the column the card width is 50, so the lookup gets 850.
        /// </summary>
        private void LayoutControls()
        {
            int width = MainForm.ClientRectangle.Width;
            int height = MainForm.ClientRectangle.Height;
            Toolbar.Container.Width = width;
            TabStrip.Container.Width = width;
            BottomPanel.Width = width;
            // BottomPanel.Top comes from the vertical arrangement in Initialize, so the panel
            // takes whatever height remains above the action panel.
            BottomPanel.Height = height - BottomPanel.Top - ActionPanel.Height;
            ActionPanel.Top = height - ActionPanel.Height;
            ActionPanel.Left = (width - ActionPanel.Width) / 2;

            int gridWidth = SidebarPercent * width / 100;
            int cardWidth = Options.IncludeUserColumn() ? UserCardPercent * width / 100 : 50;
            int lookupWidth = width - gridWidth - cardWidth;

            QuestionView.SetSize(new Size(gridWidth, BottomPanel.Height));
            Sidebar.LayoutBounds(new Size(lookupWidth, BottomPanel.Height), new Point(gridWidth, 0));
            if (Options.IncludeUserColumn())
            {
                Preview.Layout(new Size(cardWidth, BottomPanel.Height), new Point(gridWidth + lookupWidth, 0));
            }
        }

        /// <summary>
        /// Expects the sender to be a TabItem. CurrentKey is always assigned, but the view is
        /// redrawn only when the key differs, so reselecting the current tab changes nothing on
        /// screen.
        /// </summary>
        protected void HandleTabSelected(object sender, EventArgs e)
        {
            string key = (sender as TabItem).Key;
            bool changed = !key.Equals(Attempt.CurrentKey);
            Attempt.CurrentKey = key;
            if (changed)
            {
                ShowCurrentTopic();
            }
        }

        /// <summary>
        /// The header shows a one-based position, so a CurrentIndex of 0 is shown as 1.
        /// </summary>
        private void ShowCurrentTopic()
        {
            ExamRecord topic = Attempt.GetCurrentTopic();
            QuestionView.SetHeader(topic.SubjectName, topic.CurrentIndex + 1);
            ShowCurrentQuestion();
        }

        /// <summary>
        /// Each call, including redraws after an answer, increments the question's attempt counter
        /// and raises ItemAnswered. The left arrow is disabled at the first item and the right
        /// arrow at the end of the run. In study mode, false is passed to the row instead of
        /// Randomized.
        /// </summary>
        private void ShowCurrentQuestion()
        {
            ExamRecord topic = Attempt.GetCurrentTopic();
            Question question = topic.CurrentQuestion;
            question.IncrementAttempts();
            Sidebar.SubmitQuery(question, Attempt.GetCurrentLabel(), !Attempt.IsActive, Attempt.Randomized);
            NextButton.Enabled = !Attempt.IsAtFirstItem();
            PreviousButton.Enabled = !Attempt.IsEndOfRun();
            QuestionView.SetIndex(topic.CurrentIndex + 1);
            QuestionView.AddRow(topic.SubjectName, topic.CurrentIndex + 1, question, !Attempt.IsStudyMode() && Attempt.Randomized);
            Listener.ItemAnswered?.Invoke(question);
        }

        /// <summary>
        /// Returns early when the right arrow is disabled, which also stops Right and N keys at the
        /// end of the run. If MoveNext crosses into another topic, the tab and header change;
        /// otherwise only the question is redrawn.
        /// </summary>
        private void GoNext()
        {
            if (!PreviousButton.Enabled)
            {
                return;
            }
            string previousKey = Attempt.CurrentKey;
            Attempt.MoveNext();
            if (!previousKey.Equals(Attempt.CurrentKey))
            {
                TabStrip.SelectTab(Attempt.CurrentKey);
                ShowCurrentTopic();
                return;
            }
            ShowCurrentQuestion();
        }

        /// <summary>
        /// Mirror of GoNext, guarded by the left arrow's Enabled state and moving with
        /// MovePrevious.
        /// </summary>
        private void GoPrevious()
        {
            if (!NextButton.Enabled)
            {
                return;
            }
            string previousKey = Attempt.CurrentKey;
            Attempt.MovePrevious();
            if (!previousKey.Equals(Attempt.CurrentKey))
            {
                TabStrip.SelectTab(Attempt.CurrentKey);
                ShowCurrentTopic();
                return;
            }
            ShowCurrentQuestion();
        }

        /// <summary>
        /// Stores the answer on the current question and redraws its row in the question view. When
        /// Randomized is set, the sidebar query is also resubmitted with the updated question.
        /// </summary>
        protected void SelectAnswer(string answer)
        {
            ExamRecord topic = Attempt.GetCurrentTopic();
            Attempt.GetCurrentTopic().CurrentQuestion.SetAnswer(answer);
            QuestionView.AddRow(topic.SubjectName, topic.CurrentIndex + 1, topic.CurrentQuestion, !Attempt.IsStudyMode() && Attempt.Randomized);
            if (Attempt.Randomized)
            {
                Sidebar.SubmitQuery(topic.CurrentQuestion, Attempt.GetCurrentLabel(), !Attempt.IsActive, Attempt.Randomized);
            }
        }

        /// <summary>
        /// The number is one-based, as shown in the view, and is converted for SelectTopic; for
        /// example, item 3 selects index 2. Always returns true.
        /// </summary>
        protected bool SetAnswerAt(string key, int number)
        {
            string previousKey = Attempt.CurrentKey;
            Attempt.SelectTopic(key, number - 1);
            if (!previousKey.Equals(Attempt.CurrentKey))
            {
                TabStrip.SelectTab(Attempt.CurrentKey);
                ShowCurrentTopic();
            }
            else
            {
                ShowCurrentQuestion();
            }
            return true;
        }

        /// <summary>
        /// Checks RemainingCount both before and after MarkCurrentAnswered. A count already at zero
        /// stops the timer without touching the session, and a tick that brings it to zero stops
        /// the timer in the same call.
        /// </summary>
        protected void SubmitAttempt()
        {
            if (Attempt.RemainingCount <= 0)
            {
                CountdownTimer.Stop();
                FinishAttempt();
                return;
            }
            Attempt.MarkCurrentAnswered();
            Toolbar.UpdateTimer(Attempt);
            if (Attempt.RemainingCount <= 0)
            {
                CountdownTimer.Stop();
                FinishAttempt();
            }
        }

        /// <summary>
        /// Re-adds every question of every topic with numbering restarting at 1 per topic, so the
        /// third question of any topic is item 3. In study mode, false is passed instead of
        /// Randomized.
        /// </summary>
        protected void RefreshAllAnswers()
        {
            foreach (string key in Attempt.TopicMap.Keys)
            {
                ExamRecord topic = Attempt.TopicMap[key];
                int number = 0;
                foreach (Question question in topic.Questions)
                {
                    number++;
                    QuestionView.AddItem(key, number, question, Attempt.Randomized && !Attempt.IsStudyMode());
                }
            }
        }

        /// <summary>
        /// In study mode this goes straight to FinishAttempt. Before IsActive is set, a
        /// MinTimeToSubmit percentage of TotalCount must be answered, using integer division. For
        /// example, 50 with 40 questions requires 20; with 15 answered the message reports 20 and
        /// the 5 still missing. A scored attempt reopens the review instead of asking.
        /// </summary>
        protected void ConfirmFinish()
        {
            if (Attempt.IsStudyMode())
            {
                FinishAttempt();
                return;
            }

            if (!Attempt.IsActive && Options.MinTimeToSubmit() > 0)
            {
                int required = Options.MinTimeToSubmit() * Attempt.TotalCount / 100;
                if (Attempt.AnsweredCount < required)
                {
                    ControlFactory.ShowMessageDialog(
                        string.Format(StringTable.MinimumAnsweredMessage(), FormatHelper.ToShortDuration(required.ToString()), FormatHelper.ToShortDuration((required - Attempt.AnsweredCount).ToString())),
                        StringTable.SubmitLabel(), StringTable.GetString3(), null, Window);
                    return;
                }
            }

            if (Attempt.IsScored)
            {
                ShowReview();
                return;
            }

            // R dismisses the dialog and Y finishes without dismissing it here. FinishAttempt
            // closes ActiveDialog itself if it is still open.
            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.SMALL);
            dialog.AddLabel(StringTable.ConfirmSubmitMessage(), false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString3(), null);
            dialog.Title = StringTable.SubmitLabel();
            dialog.AnimateOnLoad = false;
            dialog.AnimateOnClose = false;
            dialog.AddCancelButton(StringTable.GetString130());
            dialog.PrependActionButton(StringTable.SubmitLabel(), null, (sender, args) =>
            {
                dialog.Dismiss();
                FinishAttempt();
            }, StringTable.GetString3(), StringTable.GetString3());
            dialog.KeyPreview = true;
            dialog.KeyUp += (sender, args) =>
            {
                if (args.KeyData == Keys.R)
                {
                    dialog.Dismiss();
                    return;
                }
                if (args.KeyData == Keys.Y)
                {
                    FinishAttempt();
                }
            };
            // These later values are the ones in effect when ShowDialog runs, so the dialog opens
            // and closes animated.
            dialog.AnimateOnLoad = true;
            dialog.AnimateOnClose = true;
            dialog.ItemSpacing = 120;
            // Stored before the blocking ShowDialog call, so a FinishAttempt triggered from inside
            // the dialog can dismiss it.
            ActiveDialog = dialog;
            dialog.ShowDialog(MainForm);
        }

        /// <summary>
        /// In study mode each call flips Randomized and redraws, so the button alternates between
        /// show and hide answers and the attempt is never completed. Otherwise the attempt is
        /// completed only if IsActive is false. The result is then built once and passed to
        /// Listener.Started, and the review is shown. A later call on an active attempt skips
        /// completion but repeats the notification and review.
        /// </summary>
        protected void FinishAttempt()
        {
            if (ActiveDialog != null && !ActiveDialog.Disposing && !ActiveDialog.IsDisposed)
            {
                ActiveDialog.Dismiss();
            }

            if (Attempt.IsStudyMode())
            {
                if (Attempt.Randomized)
                {
                    Attempt.Randomized = false;
                }
                else
                {
                    Attempt.Randomized = true;
                }
                ShowCurrentQuestion();
                UpdateSubmitButton();
                return;
            }

            if (!Attempt.IsActive)
            {
                MarkAttemptComplete();
            }
            UpdateSubmitButton();
            EnsureResult();
            Listener.Started?.Invoke(this, result);
            ShowReview();
        }

        /// <summary>
        /// Calls Attempt.Start and stops the countdown, then redraws every row and the current
        /// question after the state change.
        /// </summary>
        protected void MarkAttemptComplete()
        {
            Attempt.Start();
            CountdownTimer.Stop();
            RefreshAllAnswers();
            ShowCurrentQuestion();
        }

        /// <summary>
        /// In study mode the label is hide answers when Randomized is set and show answers
        /// otherwise. An active, scored attempt gets view report. An active, unscored one keeps the
        /// submit text with the button disabled. The chosen image is recoloured white each time.
        /// </summary>
        protected void UpdateSubmitButton()
        {
            string text = StringTable.SubmitLabel();
            Image image = ImageCatalog.SubmitImage();
            if (Attempt.IsStudyMode())
            {
                if (Attempt.Randomized)
                {
                    text = StringTable.HideAnswersLabel();
                    image = ImageCatalog.HideImage();
                }
                else
                {
                    text = StringTable.ShowAnswersLabel();
                    image = ImageCatalog.ShowImage();
                }
            }
            else if (Attempt.IsActive)
            {
                if (Attempt.IsScored)
                {
                    text = StringTable.ViewReportLabel();
                    image = ImageCatalog.ReportImage();
                }
                else
                {
                    SubmitButton.Enabled = false;
                }
            }
            SubmitButton.Text = text;
            SubmitButton.Image = ImageExtensions.ApplyColorOverlay(image, Color.White);
        }

        /// <summary>
        /// Returns false while a TextBox has focus, so typing is not taken as shortcuts. S, V,
        /// Left/P and Right/N work in every state; answer keys work only before IsActive. KeyData
        /// includes modifiers, so Shift or Ctrl combinations match none of these comparisons.
        /// </summary>
        public bool HandleKeyPress(Keys key)
        {
            Control active = MainForm.ActiveControl;
            if (active != null && active is TextBox)
            {
                return false;
            }

            Question question = Attempt.GetCurrentTopic().CurrentQuestion;
            if (key == Keys.S)
            {
                ConfirmFinish();
                return true;
            }
            if (key == Keys.V)
            {
                Sidebar.Toggle();
                return true;
            }
            if (key == Keys.Left || key == Keys.P)
            {
                GoPrevious();
                return true;
            }
            if (key == Keys.Right || key == Keys.N)
            {
                GoNext();
                return true;
            }
            if (Attempt.IsActive)
            {
                return false;
            }

            int code = Convert.ToInt32(key);
            int choice = -1;
            int choiceCount = question.Choices.Length;
            // Letters from A and digits from 1 map to choice indexes bounded by the question's
            // choice count. With 4 choices, C and 3 both give index 2, stored as answer "3"; E or
            // 5 fall outside and return false.
            if (code >= (int)Keys.A && code <= (int)Keys.A + choiceCount - 1)
            {
                choice = code - (int)Keys.A;
            }
            else if (code >= (int)Keys.D1 && code <= (int)Keys.D1 + choiceCount - 1)
            {
                choice = code - (int)Keys.D1;
            }

            if (choice >= 0)
            {
                SelectAnswer((choice + 1).ToString());
                ShowCurrentQuestion();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A RemainingCount that differs from TotalCount means earlier progress, so saved answers
        /// are redrawn first. The countdown runs only outside study mode and before IsActive. An
        /// attempt that is already active is finished right after showing, which opens its review.
        /// </summary>
        public void Start()
        {
            if (Attempt.RemainingCount != Attempt.TotalCount)
            {
                RefreshAllAnswers();
            }
            if (!Attempt.IsStudyMode() && !Attempt.IsActive)
            {
                CountdownTimer.Start();
            }
            TabStrip.SelectTab(Attempt.CurrentIndex);
            ShowCurrentTopic();
            MainForm.Show();
            if (Attempt.IsActive)
            {
                FinishAttempt();
            }
        }

        /// <summary>
        /// With force false, the dialog's callback sets the captured force flag, which is read
        /// after ShowMessageDialog returns.
        /// </summary>
        public void Close(bool force = false)
        {
            if (force)
            {
                MainForm.Close();
                return;
            }
            // Mono ignores closing a form while a modal dialog it owns is open, so the window closes
            // once the confirmation has.
            ControlFactory.ShowMessageDialog(StringTable.ConfirmExitMessage(), StringTable.ExitLabel(), StringTable.ExitLabel(), dialog => force = true, Window);
            if (force)
            {
                MainForm.Close();
            }
        }

        /// <summary>
        /// Runs from FormClosing: notifies Completed with the session, then disposes the timer.
        /// </summary>
        private void HandleClosed()
        {
            Listener.Completed?.Invoke(Attempt);
            ReleaseResources();
        }

        /// <summary>
        /// Public entry to the same completion path used by the submit button and keys.
        /// </summary>
        public void Finish()
        {
            FinishAttempt();
        }

        /// <summary>
        /// Disposes the countdown timer and records that it did, for IsReleased.
        /// </summary>
        public void ReleaseResources()
        {
            CountdownTimer.Dispose();
            Released = true;
        }

        public bool IsReleased()
        {
            return Released;
        }

        /// <summary>
        /// Sets the visibility of the toolbar's logout item.
        /// </summary>
        public void SetNextEnabled(bool enabled)
        {
            Toolbar.LogOutItem.Visible = enabled;
        }

        /// <summary>
        /// Sidebar toggle handler. True speaks the normalized share text, with CollapseSidebar as
        /// the callback; false stops speech.
        /// </summary>
        protected void ShowBusy(bool speak)
        {
            if (speak)
            {
                Overlay.Speak(ControlExtensions.NormalizeText(Attempt.BuildShareText()), CollapseSidebar);
                return;
            }
            Overlay.Stop();
        }

        /// <summary>
        /// Same as ShowBusy but speaks the prompt text.
        /// </summary>
        protected void ShowSaving(bool speak)
        {
            if (speak)
            {
                Overlay.Speak(ControlExtensions.NormalizeText(Attempt.BuildPromptText()), CollapseSidebar);
                return;
            }
            Overlay.Stop();
        }

        /// <summary>
        /// Builds the stats once from CreateProgressStats. The default mark type applies one
        /// uniform target with the obtainable and negative marks, and the scientific type applies
        /// per-target scores. Any other type leaves the stats as created.
        /// </summary>
        private void EnsureResult()
        {
            if (result == null)
            {
                result = Attempt.CreateProgressStats();
                if (Options.IsDefaultMarkType())
                {
                    result.ApplyUniformTarget(Options.ObtainableMark(), Options.NegativeMark());
                    return;
                }
                if (Options.IsScientificMarkType())
                {
                    result.ApplyTargetScores(Options.ObtainableMark(), Options.NegativeMark());
                }
            }
        }

        /// <summary>
        /// Does nothing unless the attempt is scored. The thumbnail is sent as base64, falling back
        /// to the placeholder image when none was given, and the dialog is owned by MainForm.
        /// </summary>
        public void ShowReview()
        {
            if (Attempt.IsScored)
            {
                EnsureResult();
                string thumbnail = StringTable.GetString3();
                if (Thumbnail == null)
                {
                    thumbnail = ImageExtensions.ImageToBase64(UiResources.PlaceholderImage, true);
                }
                else
                {
                    thumbnail = ImageExtensions.ImageToBase64(Thumbnail, true);
                }

                ResultsDialog results = new ResultsDialog(result, thumbnail);
                ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.FULL);
                dialog.AnimateOnClose = false;
                dialog.AddSizedControl(results.ContentPanel, 1f, 1f, false, StringTable.GetString3());
                dialog.Title = Attempt.Title;
                dialog.AddCancelButton(StringTable.GetString10());
                dialog.ShowDialog(MainForm);
            }
        }
    }
}
