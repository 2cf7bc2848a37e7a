/*
 * Builds the screen for one round of a competition: a title that shows the round's time
 * description, a subjects card, a result card and an action button pinned to the bottom. ShowRound
 * picks the round from the parent by its 1-based position, fills in the subjects and starts a
 * one-second timer that refreshes text and visibility until the round expires. The bottom button
 * goes through OnActionClicked, which starts the round, posts a submitted result or hands the
 * position to TriggerTakingExamination. Starting sends the chosen subjects to the server, marks
 * the round as started and opens an ExamWindow built in the background. That window's Started hook
 * stores the result, copies its totals onto the round table and posts them. While requests run,
 * SetBusy disables the whole ContentPanel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using Lib;
using Newtonsoft.Json;
using NiceViews;
using ZenteVia;

namespace Admissions
{
    class RoundView
    {
        private Label titleLabel;
        private RoundedPanel viewSubjectsPanel;
        private Label lblSubjects;
        private IconButton btnViewSubjects;
        private RoundedPanel viewResultPanel;
        private Label lblResult;
        private IconButton btnTakeRound;
        private IconButton btnStartStop;
        private IconButton btnComplete;

        /// <summary>
        /// Shared round configuration that supplies roundCount, players, guests, rounds and
        /// HasMoreRounds to the layout and the handlers.
        /// </summary>
        private RoundConfig parent;
        /// <summary>
        /// Holds the 1-based round number set by ShowRound. It is sent to the server by
        /// PostUserList and PostOrder and passed to TriggerTakingExamination.
        /// </summary>
        private int position;
        /// <summary>
        /// Stays null until ShowRound runs, and every refresh and click handler dereferences it, so
        /// ShowRound has to come before any of them.
        /// </summary>
        private RoundEntry round;
        private int MainWidth;
        private int MainHeight;
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Invoked with the current position by TakeNextRound once the round has expired.
        /// </summary>
        private Action<int> TriggerTakingExamination;
        public Panel ContentPanel { get; set; } = new Panel();
        private const int INDT = 10; // Inner distance
        /// <summary>
        /// Height of the bottom strip below the scrolling container, where btnComplete sits; it is
        /// also added into the subjects card's first height estimate.
        /// </summary>
        private const int SUBH = 60; // Substitute height
        private const int BTNSH = 32; // Button's height
        private const int BTNW = 150;
        private const int LBLH = 50;

        public RoundView(int width, int height, RoundConfig parent, Action<int> TriggerTakingExamination)
        {
            MainWidth = width;
            MainHeight = height;
            this.parent = parent;
            this.TriggerTakingExamination = TriggerTakingExamination;

            ContentPanel.Width = width;
            ContentPanel.Height = height;
            ContentPanel.AutoScroll = true;
            ContentPanel.Left = 0;
            ContentPanel.Top = 0;

            InitiateViews();
            // The one-second interval keeps the title's time description current. The timer is
            // only created here, and ShowRound starts it.
            timer = new System.Windows.Forms.Timer { Interval = 1000 };
            timer.Tick += timer_Tick;
        }

        void InitiateViews()
        {
            // Fills everything except the bottom SUBH strip, so the cards scroll while btnComplete
            // stays fixed below them.
            var container = new Panel()
            {
                Top = 0,
                Left = 0,
                Width = MainWidth,
                Height = MainHeight - SUBH,
                AutoScroll = true,
            };
            ContentPanel.Controls.Add(container);

            // The margin is a tenth of the width but at least 20: a width of 800 gives a margin of
            // 80 and W = 640, while a width of 150 gives a margin of 20 and W = 110.
            var MARGIN = Math.Max(20, MainWidth / 10);
            var W = MainWidth - MARGIN * 2;
            // Equal minimum and maximum widths of W pin the width; the 0 heights leave AutoSize
            // free to grow the height to fit the title and the two cards.
            var flowPanel = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.TopDown,
                Left = MARGIN,
                MinimumSize = new Size(W, 0),
                MaximumSize = new Size(W, 0),
                Top = 20,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };

            titleLabel = ControlFactory.CreateLabel(StringTable.GetString3(), 0, 0, 0, 0, FontSet.MediumBoldFont);
            titleLabel.Height = LBLH;
            // The title and both cards are sized to W - 2, just under the flow panel's fixed width
            // W.
            titleLabel.Width = W - 2;
            titleLabel.Margin = new Padding(0, 0, 0, 10);
            titleLabel.TextAlign = ContentAlignment.MiddleCenter;

            titleLabel.BackColor = Theme.AccentColor;
            titleLabel.ForeColor = Theme.SecondaryColor;

            flowPanel.Controls.Add(titleLabel);

            flowPanel.Controls.Add(CreateSubjectsPanel(W - 2));
            flowPanel.Controls.Add(CreateResultPanel(W - 2));

            container.Controls.Add(flowPanel);

            // Centred horizontally: a width of 800 gives a left of (800 - 150) / 2 = 325. The top
            // is then moved INDT pixels into the bottom strip.
            btnComplete = ControlFactory.CreateClickableLabel(StringTable.EndExamText(), 150, 32, (MainWidth - 150) / 2, 0, Theme.BackgroundColor, null);
            btnComplete.Top = MainHeight - SUBH + INDT;
            btnComplete.Click += btnComplete_Click;

            ContentPanel.Controls.Add(btnComplete);
        }

        RoundedPanel CreateSubjectsPanel(int width)
        {
            // First height estimate, replaced once the button's real bottom is known: 3 rounds
            // give 3 * 24 + 32 + 60 = 164.
            var itemHeight = (parent.roundCount * 24) + BTNSH + SUBH;
            var ix = INDT;
            var panel = ControlFactory.CreateSpacer(width, itemHeight);
            panel.FillColor = Theme.HighlightColor;

            // Subjects:
            var lbSubjects = ControlFactory.CreateLabel(StringTable.Subjects(), ix, ix, 0, 0, FontSet.MediumBoldFont);
            panel.Controls.Add(lbSubjects);

            // One placeholder line for each subject slot, shown until RefreshMenu replaces the
            // text with the table's display subjects.
            var subjects = new List<string>();
            for (int i = 0; i < parent.roundCount; i++)
            {
                subjects.Add(StringTable.Wait());
            }

            lblSubjects = ControlFactory.CreateLabel(string.Join(StringTable.GetNewLine(), subjects), lbSubjects.Bottom + ix, ix, 0, 0, null);
            // AutoSize lets the label grow with the number of lines, so the button placed at its
            // Bottom sits below the last line.
            lblSubjects.AutoSize = true;
            panel.Controls.Add(lblSubjects);

            // View Subjects:
            btnViewSubjects = ControlFactory.CreateClickableLabel(
                StringTable.GetString107(),
                100,
                BTNSH,
                ix,
                lblSubjects.Bottom + ix,
                Theme.AccentColor,
                null
            );
            panel.Controls.Add(btnViewSubjects);
            btnViewSubjects.Click += btnViewSubjects_Click;

            // Fits the card to its content, with INDT of padding under the button.
            panel.Height = btnViewSubjects.Bottom + ix;
            viewSubjectsPanel = panel;
            return panel;
        }

        RoundedPanel CreateResultPanel(int width)
        {
            var ix = INDT;
            // The 100 is only provisional; the height is reset from the button row further down.
            var panel = ControlFactory.CreateSpacer(width, 100);
            panel.FillColor = Theme.HighlightColor;

            // Result:
            var lbResult = ControlFactory.CreateLabel(StringTable.Result(), ix, ix, 0, 0, FontSet.MediumBoldFont);
            panel.Controls.Add(lbResult);

            lblResult = ControlFactory.CreateLabel(StringTable.ResultPlaceholder(), lbResult.Bottom + ix, ix, 0, 0, null);
            lblResult.AutoSize = true;
            panel.Controls.Add(lblResult);

            // View Result:
            btnTakeRound = ControlFactory.CreateClickableLabel(StringTable.TakeRoundText(), 100, BTNSH, 0, 0, Theme.AccentColor, null);

            btnStartStop = ControlFactory.CreateClickableLabel(StringTable.StartRoundText(), 140, BTNSH, 0, 0, Theme.AccentColor, null);

            var flow = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Left = ix,
                Top = lblResult.Bottom + ix,
            };

            flow.Controls.Add(btnStartStop);
            flow.Controls.Add(btnTakeRound);

            panel.Controls.Add(flow);

            panel.Height = flow.Bottom + ix;
            // btnStartStop opens the results of all players through ViewResults, while
            // btnTakeRound opens this round's own stored result.
            btnStartStop.Click += btnStartStop_Click;
            btnTakeRound.Click += btnViewResult_Click;
            
            viewResultPanel = panel;
            return panel;
        }

        void btnViewSubjects_Click(object sender, EventArgs e)
        {
            ViewSubjects();
        }

        void btnViewResult_Click(object sender, EventArgs e)
        {
            ShowRoundResult();
        }

        void btnStartStop_Click(object sender, EventArgs e)
        {
            ViewResults();
        }

        void btnComplete_Click(object sender, EventArgs e)
        {
            OnActionClicked();
        }

        /// <summary>
        /// Each tick refreshes the whole view; RefreshViews stops the timer once the round has
        /// expired.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            RefreshViews();
        }

        #region Menu handlers

        /// <summary>
        /// Looks up the stored result by the round table's ResultId through a callback. If nothing
        /// is found, an error dialog is shown instead of the results dialog.
        /// </summary>
        private void ShowRoundResult()
        {
            ResultRepository.FindResultById(round.GetTable().ResultId, (ResultTable result) =>
            {
                if (result == null)
                {
                    ControlFactory.ShowMessageDialog(StringTable.UnknownErrorHasHappened(), StringTable.Result(), StringTable.GetString3(), null, null);
                    return;
                }

                ResultsDialog.ShowResults(result);
            });
        }

        private void ViewResults()
        {
            ShowAllResults();
        }

        /// <summary>
        /// Subjects can only be edited before the round starts. The dialog takes picks from the
        /// parent's players and requires exactly roundCount of them, with the guests locked.
        /// Confirming stores the picks on the round table, redraws the menu and saves the table;
        /// cancelling does nothing.
        /// </summary>
        private void ViewSubjects()
        {
            var roundTable = round.GetTable();
            if (roundTable.HasStarted())
            {
                return;
            }

            var dialog = new ChoiceDialog(StringTable.Subjects(), parent.players, (List<string> subjects) =>
            {
                roundTable.SetSubjects(subjects);
                RefreshMenu();
                RoundTableRepository.AddRoundTableAsync(roundTable, null);
            }, () =>
            {
            });
            dialog.UnitLabel = StringTable.SubjectUnit();
            dialog.ItemWeight = 0.5f;
            // Preselects the subjects already stored, so reopening the dialog starts from the
            // current picks.
            dialog.SelectedItems = roundTable.GetSubjects();
            dialog.LockedItems = parent.guests;
            dialog.ExactSelection = parent.roundCount;
            dialog.Show(ModalSize.MEDIUM, ModalSize.LARGE);
        }

        /// <summary>
        /// Returns silently while the round is still running. Once it has expired, a message is
        /// shown until IsReadyToAdvance holds, and only then are the objective results opened.
        /// </summary>
        private void ShowAllResults()
        {
            var roundTable = round.GetTable();
            if (!round.IsExpired())
            {
                return;
            }
            if (!round.IsReadyToAdvance())
            {
                ControlFactory.ShowMessageDialog(StringTable.ResultsNotReady(), StringTable.Subjects(), StringTable.GetString3(), null, null);
                return;
            }

            ResultRepository.FindResultById(roundTable.ResultId, (ResultTable result) =>
            {
                if (result == null)
                {
                    ControlFactory.ShowMessageDialog(StringTable.UnknownErrorHasHappened(), StringTable.Result(), StringTable.GetString3(), null, null);
                    return;
                }

                ResultsDialog.ShowObjectiveResults(result);
            });
        }

        /// <summary>
        /// Attached as the exam window's Started hook. The nested callbacks run in order: the
        /// result is stored, then the score is imported, then the round table gets the totals, the
        /// submit time and the new result's Id. The table is saved and finally posted, so ResultId
        /// is only set after the stored result exists.
        /// </summary>
        private void SaveExamResult(ExamWindow window, SessionResult sessionResult)
        {
            var examType = ContentPackage.ExamType.Objective.ToString();

            ResultRepository.AddResultFromSummary(sessionResult, examType, window.CurrentAttempt.Mode, delegate (ResultTable result)
            {
                ScoreRepository.ImportTestResult(sessionResult, StringTable.ExamCategory(), delegate (ScoreTable score)
                {
                    var roundTable = round.GetTable();
                    roundTable.TotalScore = sessionResult.TotalScore;
                    roundTable.TotalMark = sessionResult.TotalTarget;
                    roundTable.TotalTimeSpent = sessionResult.ItemCount;
                    roundTable.SubmitDate = FormatHelper.NowInUnixSeconds();
                    roundTable.ResultId = result.Id;
                    RoundTableRepository.AddRoundTableAsync(roundTable, null);
                    PostResult(true);
                });
            });
        }

        /// <summary>
        /// Does nothing but clear the busy state when there is no submission or it has already been
        /// posted. Otherwise it rebuilds the session summary from the stored result's JSON data and
        /// sends it to the server. On success Posted is set to 1 and saved; on failure the message
        /// offers a retry that calls this method again with the same flag. The start flag is only
        /// passed on to that retry.
        /// </summary>
        private void PostResult(bool start)
        {
            var roundTable = round.GetTable();
            if (!roundTable.HasSubmitted() || roundTable.IsPosted())
            {
                // Busy has to be cleared here too, because OnActionClicked sets it before calling
                // this method.
                SetBusy(false);
                return;
            }

            ResultRepository.FindResultById(roundTable.ResultId, delegate (ResultTable result)
            {
                var summary = new SessionResult(JsonConvert.DeserializeObject<Dictionary<string, object>>(result.Data));

                var apiClient = new ApiClient();
                apiClient.PostOrder(this.position, roundTable.TotalScore, roundTable.TotalTimeSpent, summary.BuildSummaryMap(), delegate (ApiResponse evalutaion)
                {
                    // Busy is cleared before either outcome is handled; a retry runs without
                    // setting busy again.
                    SetBusy(false);

                    if (evalutaion.IsSuccess())
                    {
                        roundTable.Posted = 1;
                        RoundTableRepository.AddRoundTableAsync(roundTable, null);

                        ControlFactory.ShowMessageDialog(evalutaion.GetMessage(), StringTable.Result(), StringTable.GetString3(), null, null);
                        return;
                    }
                    ControlFactory.ShowMessageDialog(evalutaion.GetMessage(), StringTable.Result(), StringTable.Retry(), delegate (ModalDialog dialogResult)
                    {
                        PostResult(start);
                    }, null);
                });
            });
        }

        /// <summary>
        /// Before expiry it only shows the round's footer text. After expiry it hands the position
        /// to the callback, which is skipped when no callback was given.
        /// </summary>
        private void TakeNextRound()
        {
            if (!round.IsExpired())
            {
                ControlFactory.ShowMessageDialog(round.GetFooterText(), StringTable.EndExamText(), StringTable.GetString3(), null, null);
                return;
            }
            TriggerTakingExamination?.Invoke(this.position);
        }
        #endregion

        /// <summary>
        /// The position is 1-based: position 1 selects rounds[0]. The menu is filled first, then
        /// the rest of the views, and only then does the timer start ticking.
        /// </summary>
        public void ShowRound(int position)
        {
            this.position = position;
            round = parent.rounds[this.position - 1];
            RefreshMenu();
            RefreshViews();
            timer.Start();
        }

        /// <summary>
        /// Once the round has expired the timer stops, so the last state shown stays on screen.
        /// </summary>
        private void RefreshViews()
        {
            RefreshSubjectsButton();
            titleLabel.Text = round.GetTimeDescription();
            RefreshActionButton();
            RefreshResultPanel();
            if (round.IsExpired())
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Shown only while more rounds remain and this round is not submitted, not started and not
        /// ended; any one of these hides it.
        /// </summary>
        private void RefreshSubjectsButton()
        {
            var roundTable = round.GetTable();

            if (parent.HasMoreRounds() && !roundTable.HasSubmitted() && !roundTable.HasStarted() && !round.IsEnded())
            {
                btnViewSubjects.Visible = true;
            }
            else
            {
                btnViewSubjects.Visible = false;
            }
        }

        /// <summary>
        /// The text is refreshed on every call; the button is hidden only while the round is
        /// upcoming.
        /// </summary>
        private void RefreshActionButton()
        {
            btnComplete.Text = round.GetActionText();
            if (round.IsUpcoming())
            {
                btnComplete.Visible = false;
            }
            else
            {
                btnComplete.Visible = true;
            }
        }

        /// <summary>
        /// The result card appears after submission or expiry. btnTakeRound needs a submission, and
        /// btnStartStop needs the round to be ready to advance.
        /// </summary>
        private void RefreshResultPanel()
        {
            var roundTable = round.GetTable();

            if (roundTable.HasSubmitted() || round.IsExpired())
            {
                viewResultPanel.Visible = true;
                lblResult.Text = roundTable.GetDisplayResult();
            }
            else
            {
                viewResultPanel.Visible = false;
            }

            btnTakeRound.Visible = roundTable.HasSubmitted();
            if (round.IsReadyToAdvance())
            {
                btnStartStop.Visible = true;
            }
            else
            {
                btnStartStop.Visible = false;
            }
        }

        /// <summary>
        /// Refreshes the subject text as well as the button. It is called after subjects are
        /// picked, after Started has been saved and when the exam completes.
        /// </summary>
        private void RefreshMenu()
        {
            var roundTable = round.GetTable();

            lblSubjects.Text = roundTable.GetDisplaySubject();

            if (parent.HasMoreRounds() && !roundTable.HasSubmitted() && !roundTable.HasStarted() && !round.IsEnded())
            {
                btnViewSubjects.Visible = true;
            }
            else
            {
                btnViewSubjects.Visible = false;
            }
        }

        /// <summary>
        /// Lets the host pause or resume the ticks; if it is re-enabled after expiry, the next tick
        /// stops it again through RefreshViews.
        /// </summary>
        public void SetTimerEnabled(bool flag)
        {
            timer.Enabled = flag;
        }

        /// <summary>
        /// An active, unsubmitted round is started. A submitted but unposted round that has not
        /// expired is posted with the view marked busy. Every other case, such as an expired round,
        /// goes to TakeNextRound.
        /// </summary>
        public void OnActionClicked()
        {
            var roundTable = round.GetTable();
            if (round.IsActive() && !roundTable.HasSubmitted())
            {
                StartCompetition();
            }
            else
            {
                if (!round.IsExpired() && roundTable.HasSubmitted() && !roundTable.IsPosted())
                {
                    SetBusy(true);
                    PostResult(false);
                }
                else
                {
                    TakeNextRound();
                }
            }
        }

        /// <summary>
        /// Disabling ContentPanel disables every card and button in the view at once.
        /// </summary>
        private void SetBusy(bool busy)
        {
            ContentPanel.Enabled = !busy;
        }

        /// <summary>
        /// The round's subjects must be complete. Unregistered users get a dialog whose button
        /// opens a CheckoutForm. Registered users with a username start directly; otherwise pending
        /// records are uploaded first, with a sidebar item shown until the upload answers, and the
        /// round starts only if that succeeds.
        /// </summary>
        private void StartCompetition()
        {
            var user = UserRepository.GetCurrentUser();

            if (!round.GetTable().IsSubjectComplete())
            {
                ControlFactory.ShowMessageDialog(StringTable.IncompleteSubjectSets(), StringTable.Subjects(), StringTable.GetString3(), null, null);
                return;
            }

            if (!AppState.IsRegistered)
            {
                ControlFactory.ShowMessageDialog(StringTable.RegistrationRequired(), StringTable.RegistrationTitle(), StringTable.RegisterNow(), delegate (ModalDialog result)
                {
                    new CheckoutForm(ActivityNames.Navigator);
                }, null);
            }
            else
            {
                if (user.IsUsernameSet())
                {
                    StartRound();
                }
                else
                {
                    SetBusy(true);

                    var sidebarItem = SidebarManager.Instance().AddItem(StringTable.Competing(), ZenteVia.Properties.Resources.compete, ItemAlignment.Center, null);

                    var apiClient = new ApiClient();
                    apiClient.UploadPendingRecords(delegate (ApiResponse result)
                    {
                        SidebarManager.Instance().RemoveItem(sidebarItem);
                        SetBusy(false);

                        if (result.IsSuccess())
                        {
                            StartRound();
                        }
                        else
                        {
                            ControlFactory.ShowMessageDialog(result.GetMessage(), StringTable.Permit(), StringTable.GetString3(), null, null);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Posts the chosen subjects for this position. A failure removes the sidebar item, clears
        /// busy and shows the server message. On success Started is set to 1 and saved, and the
        /// menu refreshes after the save. The exam is then built through AsyncInvoker and opened in
        /// a window with no timer, navigation, review or pause.
        /// </summary>
        void StartRound()
        {
            var roundTable = round.GetTable();

            SetBusy(true);
            var sidebarItem = SidebarManager.Instance().AddItem(StringTable.Competing(), ZenteVia.Properties.Resources.compete, ItemAlignment.Center, null);

            var apiClient = new ApiClient();
            apiClient.PostUserList(this.position, roundTable.GetSubjects(), delegate (ApiResponse result)
            {
                if (!result.IsSuccess())
                {
                    SidebarManager.Instance().RemoveItem(sidebarItem);
                    SetBusy(false);
                    ControlFactory.ShowMessageDialog(result.GetMessage(), StringTable.Permit(), StringTable.GetString3(), null, null);
                    return;
                }

                roundTable.Started = 1;
                RoundTableRepository.AddRoundTableAsync(roundTable, () =>
                {
                    RefreshMenu();
                });
                // Busy is cleared before the exam is built; the sidebar item stays until the
                // window is about to be created.
                SetBusy(false);

                AsyncInvoker.RunThenAsync(() => round.BuildExam(), async (PracticeSession session) =>
                {
                    var options = new TestOptions();
                    options.Mode(session.Mode);
                    var hooks = new TestHooks();
                    hooks.ShowTimer(false);
                    hooks.AllowNavigation(false);
                    hooks.AllowReview(false);
                    hooks.AllowPause(false);
                    hooks.ShowProgress(true);
                    // When the exam finishes, the result card, the action button and the menu are
                    // redrawn to match the submitted state.
                    hooks.Completed = (PracticeSession finished) =>
                    {
                        RefreshResultPanel();
                        RefreshActionButton();
                        RefreshMenu();
                    };
                    hooks.Started = SaveExamResult;

                    SidebarManager.Instance().RemoveItem(sidebarItem);

                    var window = new ExamWindow(session, UserProfile.LoadProfilePhoto(false), options, hooks);
                    window.Start();
                    // Hides the form that hosts this view once the exam window has started.
                    viewSubjectsPanel.FindForm().Hide();
                });
            });
        }
    }
}
