using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using Welnora.Graph;

using AiChat;
using Admissions;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using ZenteVia;
using Question = App.Navigation.Question;
using ReportBuilder = Chat.ReportBuilder;

namespace App.Charts.Axes
{
    /// <summary>Represents the controller of a practice exam session.</summary>
    /// <seealso cref="AiChat.UiAction" />
    internal class ExamSessionPresenter : AiChat.UiAction
    {
        private PracticeSession session;
        private TestOptions options;
        private TestHooks hooks;
        private ChatPanel chatDialog;
        private SessionResult lastResult;
        private bool isInteractive;

        /// <summary>Gets the options of the exam window.</summary>
        /// <value>The options of the exam window.</value>
        public TestOptions Options
        {
            get
            {
                return this.options;
            }
        }
        /// <summary>Gets the handlers of the exam window.</summary>
        /// <value>The handlers of the exam window.</value>
        public TestHooks Handlers
        {
            get
            {
                return this.hooks;
            }
        }
        /// <summary>Gets or sets a value indicating whether a confirmation dialog is shown before the exam starts.</summary>
        /// <value><c>true</c> if the confirmation dialog is shown; otherwise, <c>false</c>.</value>
        public bool IsInteractive
        {
            get
            {
                return this.isInteractive;
            }
            set
            {
                this.isInteractive = value;
            }
        }
        /// <summary>Initializes a new instance of the <see cref="ExamSessionPresenter" /> class.</summary>
        /// <param name="contentScheme">The practice session to run.</param>
        public ExamSessionPresenter(PracticeSession contentScheme)
        {
            // The best score starts as an empty table until OnScoreLoaded replaces it, so a score
            // imported before loading finishes is compared with the empty table.
            bestScore = new ScoreTable();
            this.session = contentScheme;
            TestOptions ParameterIn = new TestOptions();
            ParameterIn.Mode(contentScheme.Mode);
            ParameterIn.FullScreen(false);
            ParameterIn.AllowLogout(true);
            ParameterIn.IncludeUserColumn(false);
            this.options = ParameterIn;
            TestHooks ParameterIn2 = new TestHooks();
            ParameterIn2.AllowPause(true);
            ParameterIn2.AllowReview(true);
            ParameterIn2.AllowNavigation(true);
            ParameterIn2.ShowTimer(false);
            this.hooks = ParameterIn2;
        }
        public override bool IsRetryable()
        {
            return true;
        }
        public override bool IsCancellable()
        {
            return true;
        }
        /// <summary>Starts the session, asking for confirmation first when interactive.</summary>
        public override void Execute()
        {
            if (session == null)
            {
                return;
            }
            // Both Execute and Launch return without any message when there is no session or the
            // user is not registered.
            if (!AppState.IsRegistered)
            {
                return;
            }
            if (this.IsInteractive)
            {
                // When interactive, the session opens only from the confirm callback and not right
                // away.
                ControlFactory.ShowMessageDialog(StringTable.xlj(), StringTable.xlk(), StringTable.vvm(), this.OnConfirmed, null);
            }
            else
            {
                Launch();
            }
        }
        /// <summary>Opens the exam window for the session.</summary>
        public void Launch()
        {
            if (session == null)
            {
                return;
            }
            if (!AppState.IsRegistered)
            {
                return;
            }
            // Only the first question of the current topic decides between single and multiple
            // choice; an empty topic throws here.
            Boolean isMultipleChoice = session.GetCurrentTopic().Questions[0].IsMultipleChoice();
            if (!isMultipleChoice)
            {
                options.QuickView(StringTable.uxe());
            }

            hooks.Completed = this.OnCompleted;
            hooks.ItemSkipped = this.OnItemSkipped;
            hooks.Started = this.OnStarted;
            hooks.ItemReviewed = this.OnItemReviewed;
            hooks.Resumed = this.OnResumed;
            // The pause handler and the tutor chat are set up only when the timer is shown;
            // ShowTimer starts false, so chatDialog stays null unless a caller turns it on before
            // Launch.
            if (hooks.ShowTimer())
            {
                hooks.Paused = this.OnPaused;
            }

            // Loading the best score runs through a callback and is not awaited before the window
            // opens.
            ScoreRepository.LoadScore(StringTable.vvy(), StringTable.usk(), this.OnScoreLoaded);

            if (hooks.ShowTimer())
            {
                OpenTutorChat(session.Category);
            }

            ExamWindow i = new ExamWindow(session, UserProfile.LoadProfilePhoto(false), options, hooks);
            i.Start();
            // Errors thrown by the OnDone handler are swallowed so they cannot break the launch.
            try
            {
                this.OnDone?.Invoke();
            }
            catch
            {
            }
        }
        private void OpenTutorChat(string et)
        {
            chatDialog = TutorChatStore.CreateChatDialog(StringTable.vvy(), et, null);
        }
        private void OnPaused(PracticeSession x)
        {
            if (!x.IsActive && !x.IsStudyMode())
            {
                ControlFactory.ShowMessageDialog(StringTable.vvz(), StringTable.uya(), StringTable.GetString3(), null, null);
                return;
            }
            // A second pause while the chat is visible closes it instead of asking again.
            if (chatDialog.Window.Visible)
            {
                chatDialog.Dismiss();
                return;
            }
            AskTutor(x.GetCurrentTopic().CurrentQuestion);
            chatDialog.ShowAt(Form.ActiveForm);
        }
        private void AskTutor(Question et)
        {
            var x = et.ToDisplayText(StringTable.sue());
            var y = et.GetSubject();
            string ai = ReportBuilder.BuildUrl(UserRepository.GetCurrentUser().Name, x, y);
            var z = et.Path.ToLower();
            chatDialog.LoadConversation(ai, z, true);
            TutorChatStore.LoadChatRecords(z, chatDialog);
        }
        /// <summary>Saves the result of the session and then its score.</summary>
        /// <param name="sender">The exam window.</param>
        /// <param name="e">The result of the session.</param>
        private void OnStarted(ExamWindow sender, SessionResult e)
        {
            // The result is kept for OnCompleted, which builds its summary text from it.
            lastResult = e;
            var alfName = e.FirstItemFlagged() ? ContentPackage.ExamType.Objective.ToString() : ContentPackage.ExamType.Theory.ToString();
            // The score is imported only after the result is saved, inside the save callback, so
            // these two steps keep that order.
            ResultRepository.AddResultFromSummary(e, alfName, sender.CurrentAttempt.Mode, savedResult =>
            {
                ScoreRepository.ImportTestResult(e, StringTable.vvy(), this.OnScoreImported);
            });
        }
        /// <summary>Notifies the user of a better score and uploads pending records.</summary>
        /// <param name="score">The imported score.</param>
        private void OnScoreImported(ScoreTable score)
        {
            // Only an improvement over the loaded best sends a notice, but pending records are
            // uploaded every time.
            if (score.IsBetterThan(this.bestScore))
            {
                string title = StringTable.xsa();
                string message = StringTable.xsb();
                message = string.Format(message, StringTable.vvy(), Math.Round(score.Score, 1), FormatHelper.ToShortDuration(score.Time.ToString()));
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add(StringTable.xdj(), StringTable.vsh());
                data.Add(StringTable.xcx(), StringTable.upk());
                PushNotification.Publish(title, message, NotifyCategory.NEW_SCORE.ToString(), data, false);
            }
            ApiClient client = new ApiClient();
            client.UploadPendingRecords(null);
        }
        /// <summary>Bookmarks the specified question.</summary>
        /// <param name="et">The question.</param>
        private void OnItemSkipped(Question et)
        {
            // The hash is computed after all fields are set, since it is derived from them.
            BookmarkTable bookmark = new BookmarkTable() { ContentName = session.Title, EntryDate = FormatHelper.NowInUnixSeconds() };
            bookmark.ExamType = et.IsSubjective() ? ContentPackage.ExamType.Theory.ToString() : ContentPackage.ExamType.Objective.ToString();
            bookmark.QuestionID = et.Path;
            bookmark.QuestionNo = et.GetRemainder();
            bookmark.Season = et.GetSeason();
            bookmark.Subject = et.GetSubject();
            bookmark.Hash = bookmark.GenerateHash();
            BookmarkRepository.SaveBookmark(bookmark, () =>
            {
                ControlFactory.ShowMessageDialog(string.Concat(StringTable.uyg(), et.Path, StringTable.xsc()), StringTable.uxx(), StringTable.GetString3(), null, null);
            });
        }
        /// <summary>Shows the feedback dialog for the specified question.</summary>
        /// <param name="et">The question.</param>
        private void OnItemReviewed(Question et)
        {
            ModalDialogs.ShowFeedbackDialog(et.IsSubjective() ? StringTable.vlg() : StringTable.vlf(), et.GetSubject(), et.GetSeason(), et.GetRemainder());
        }
        /// <summary>Opens the search panel, or shows a message when the session is not available.</summary>
        /// <param name="et">The session.</param>
        private void OnResumed(PracticeSession et)
        {
            if (et.IsActive || et.IsStudyMode())
            {
                new SearchPanel();
            }
            else
            {
                ControlFactory.ShowMessageDialog(StringTable.vwa(), StringTable.vbk(), StringTable.GetString3(), null, null);
            }
        }
        #region EventHandler
        /// <summary>Launches the session after the confirmation dialog.</summary>
        /// <param name="et">The dialog.</param>
        private void OnConfirmed(ModalDialog et)
        {
            Launch();
        }
        /// <summary>Sends a summary of the last result.</summary>
        /// <param name="et">The session.</param>
        private void OnCompleted(PracticeSession et)
        {
            // Any error while building the summary is swallowed, and no message is sent then.
            try
            {
                var text = StringTable.GetString3();
                if (lastResult != null)
                {
                    // This first formatting call's return value is discarded, and the call is
                    // repeated below.
                    lastResult.FormatScoreRates(StringTable.sub());
                    text = StringTable.xll();
                    text = text + string.Format(StringTable.xlm(), lastResult.ScoreWhole(), lastResult.TargetWhole());
                    // The item count is formatted as clock text.
                    text = text + StringTable.xln() + FormatHelper.ToClockText((long)lastResult.ItemCount) + StringTable.sue();
                    text = text + string.Join(StringTable.sue(), lastResult.FormatScoreRates(StringTable.sub()));
                }
                this.OnMessage?.Invoke(text);
            }
            catch
            {
            }
        }
        /// <summary>Keeps the loaded score.</summary>
        /// <param name="et">The loaded score.</param>
        private void OnScoreLoaded(ScoreTable et)
        {
            this.bestScore = et;
        }

        private ScoreTable bestScore;
        #endregion EventHandler

    }
}
