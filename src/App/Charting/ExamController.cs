/*
 * Drives one exam. The constructor fixes the display options and behavior flags. Start decides
 * whether to open the exam directly or to ask before restarting. ShowExam hooks the controller's
 * private handlers into the behavior object and then opens an ExamSession on the main form, and
 * those handlers run from inside the session for bookmarks, feedback, the dictionary, explanations
 * and result text. OnExamFinished stores the result in lastResult, which ReportResultText later
 * formats, and compares the fetched score with bestScore, which ScoreService fills in through the
 * SetBestScore callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenteVia;

using GameCore;
using Widgets;
using Resources2;

using Controls2;
using Localization;

namespace App.Charting
{
    partial class ExamController : ControllerBase
    {
        public ExamOptions Options
        {
            get { return options; }
        }
        public ExamBehavior Behavior
        {
            get { return behavior; }
        }
        /// <summary>
        /// Read by Start: when true, the exam is not reopened straight away but only after the user
        /// confirms the restart dialog.
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
            set { isRunning = value; }
        }
        public ExamController(ExamContent examContent)
        {
            // bestScore holds a fresh ScoreTable from the start, so OnExamFinished has something
            // to compare against even if the fetch started in ShowExam has not yet called
            // SetBestScore.
            bestScore = new ZenteVia.ScoreTable();

            content = examContent;
            ExamOptions examOptions = new ExamOptions();
            examOptions.SetShuffle(examContent.IsPracticeMode());
            examOptions.SetShuffle(false);
            examOptions.SetHeader(true);
            examOptions.SetShowTimer(false);
            options = examOptions;

            ExamBehavior examBehavior = new ExamBehavior();
            examBehavior.SetShowDictionary(true);
            examBehavior.SetShowBookmark(true);
            examBehavior.SetShowFeedback(true);
            // ShowExam consults CanShowExplanation() before it wires OnExplanation and creates the
            // viewer; ToggleExplanation relies on both of those happening together.
            examBehavior.CanShowExplanation(false);
            behavior = examBehavior;
        }

        public override bool IsAnswerable()
        {
            return true;
        }
        public override bool IsReviewable()
        {
            return true;
        }

        /// <summary>
        /// Does nothing when there is no content or the app assets are not loaded. Otherwise it
        /// opens the exam at once, or, while IsRunning is true, shows a restart dialog whose
        /// confirm handler OnRestartConfirmed reopens it.
        /// </summary>
        public override void Start()
        {
            if (content == null)
            {
                return;
            }
            if (!(AppAssets.IsLoaded))
            {
                return;
            }
            if (!IsRunning)
            {
                ShowExam();
                return;
            }
            ControlFactory.ShowDialog(
                    Strings.RestartPrompt(),
                    Strings.RestartCaption(),
                    Strings.RestartButton(),
                    OnRestartConfirmed
            );
        }

        /// <summary>
        /// Repeats Start's guards because OnRestartConfirmed calls it directly and it is public.
        /// </summary>
        public void ShowExam()
        {
            if (content == null)
            {
                return;
            }
            if (!(AppAssets.IsLoaded))
            {
                return;
            }

            // Only the first level decides objective versus theory for the whole exam, so the
            // chapter must have at least one level or the index throws.
            bool isObjective = content.GetChapter().GetLevels()[0].IsObjective();

            if (!isObjective)
            {
                // Theory exams also get a header text; objective exams keep only the header flag
                // set in the constructor.
                options.SetHeader(Strings.TheoryHeader());
            }

            // The handlers are assigned rather than added on every call, so a restart replaces
            // them instead of stacking duplicates.
            behavior.OnShowResult = ReportResultText;
            behavior.OnBookmark = AddBookmark;
            behavior.OnFinished = OnExamFinished;
            behavior.OnFeedback = SendFeedback;
            behavior.OnDictionary = OpenDictionary;
            if (behavior.CanShowExplanation())
            {
                behavior.OnExplanation = ToggleExplanation;
            }

            // The best score arrives through the SetBestScore callback and is only read later, in
            // OnExamFinished.
            ScoreService.FetchScore(Strings.AppName(), Strings.BestScoreKey(), SetBestScore);
            if (behavior.CanShowExplanation())
            {
                CreateViewer(content.GetName());
            }

            ExamSession session = new ExamSession(content, WindowManager.GetMainForm(false), options, behavior);
            session.Show();
            // The started notification runs after the session is shown, and any exception from a
            // subscriber is swallowed so it cannot escape ShowExam.
            try
            {
                onExamStarted?.Invoke();
            }
            catch { }
        }

        private void CreateViewer(String text)
        {
            viewer = UpdateChecker.Create(Strings.AppName(), text);
        }
        /// <summary>
        /// Locked content, neither purchased nor free, gets a purchase dialog instead. Otherwise
        /// the window toggles: a visible one is closed, and a hidden one is pointed at the current
        /// question and shown over the active form. viewer exists only if CreateViewer ran, which
        /// ShowExam ties to the same check that registers this handler.
        /// </summary>
        private void ToggleExplanation(ExamContent examContent)
        {
            if (!examContent.IsPurchased() && !examContent.IsFree())
            {
                ControlFactory.ShowDialog(Strings.PurchaseRequiredMessage(), Strings.PurchaseRequiredTitle(), Strings.EmptyText(), null);
                return;
            }
            if (viewer.GetWindow().Visible)
            {
                viewer.CloseWindow();
                return;
            }
            
            ShowExplanation(examContent.GetChapter().GetCurrentLevel());
            viewer.ShowWindow(Form.ActiveForm);
        }
        /// <summary>
        /// Builds the explanation link from the registered user's name, the question text joined
        /// with Strings.NewLine() and the subject. It navigates there under the lower-cased
        /// question id, which is also the key passed to UpdateChecker.Track.
        /// </summary>
        private void ShowExplanation(LevelState level)
        {
            String questionText = level.GetQuestionText(Strings.NewLine());
            String subject = level.GetSubject();

            String url = LinkBuilder.Build(RegistrationService.GetUser().Name, questionText, subject);

            String key = level.QuestionId.ToLower();
            viewer.Navigate(url, key, true);
            UpdateChecker.Track(key, viewer);
        }
        /// <summary>
        /// Keeps the result for ReportResultText, uploads it and, once the upload calls back,
        /// fetches the score for it. Only a score that beats bestScore raises a new-record
        /// notification, with the score rounded to one decimal, so 87.46 is shown as 87.5.
        /// ScoreSaver.Save runs after the check whether or not a record was set.
        /// </summary>
        private void OnExamFinished(ExamSession session, ExamResult result)
        {
            lastResult = result;
            // The exam type string sent with the upload follows the result, objective or theory.
            String examType = result.IsObjective() ? CourseData.ExamType.Objective.ToString() : CourseData.ExamType.Theory.ToString();
            ResultService.Upload(result, examType, session.GetContent().IsPracticeMode(), resultTable =>
            {
                ScoreService.FetchScore(result, Strings.AppName(), score =>
                {
                    if (score.IsBetterThan(bestScore))
                    {
                        String title = Strings.NewRecordTitle();
                        String message = Strings.NewRecordFormat();
                        message = String.Format(message, Strings.AppName(), Math.Round(score.Score, 1), TimeConverter.ToVerboseHMS(score.Time.ToString()));
                        Dictionary<String, String> data = new Dictionary<String, String>();
                        data.Add(Strings.NotificationTypeKey(), Strings.NotificationTypeRecord());
                        data.Add(Strings.NotificationTargetKey(), Strings.NotificationTargetScore());
                        NotificationService.Notify(title, message, data);
                    }
                    ScoreSaver saver = new ScoreSaver();
                    saver.Save(null);
                });
            });
        }

        private void AddBookmark(LevelState level)
        {
            ZenteVia.BookmarkTable bookmark = new ZenteVia.BookmarkTable { ContentName = content.GetContentName(), EntryDate = TimeConverter.PhpNowTimestamp() };
            bookmark.ExamType = level.IsTheory() ? CourseData.ExamType.Theory.ToString() : CourseData.ExamType.Objective.ToString();
            bookmark.QuestionID = level.QuestionId;
            bookmark.QuestionNo = level.GetQuestionNo();
            bookmark.Season = level.GetSeason();
            bookmark.Subject = level.GetSubject();
            // The hash is generated after all other fields are assigned, so whichever of them
            // GenerateHash reads already hold their final values.
            bookmark.Hash = bookmark.GenerateHash();

            // The confirmation dialog, which names the question id between a prefix and a suffix,
            // is shown only from the save callback.
            BookmarkService.Save(
                    bookmark,
                    () => ControlFactory.ShowDialog(String.Concat(Strings.BookmarkSavedPrefix(), level.QuestionId, Strings.BookmarkSavedSuffix()), Strings.BookmarkSavedTitle(), Strings.EmptyText(), null)
            );
        }
        private void SendFeedback(LevelState level)
        {
            // The feedback form is chosen by the question's type and pre-filled with its subject,
            // season and number.
            FeedbackService.Open(level.IsTheory() ? Strings.TheoryFeedback() : Strings.ObjectiveFeedback(), level.GetSubject(), level.GetSeason(), level.GetQuestionNo());
        }

        /// <summary>
        /// Purchased or free content opens a new DictionaryPage; anything else gets the locked
        /// dialog.
        /// </summary>
        private void OpenDictionary(ExamContent examContent)
        {
            if (examContent.IsPurchased() || examContent.IsFree())
            {
                new DictionaryPage();
                return;
            }

            ControlFactory.ShowDialog(Strings.DictionaryLockedMessage(), Strings.DictionaryLockedTitle(), Strings.EmptyText(), null);
        }
        /// <summary>
        /// Runs when the restart dialog is confirmed and reopens the exam through ShowExam, which
        /// rechecks content and assets.
        /// </summary>
        private void OnRestartConfirmed(IDialog dialog)
        {
            ShowExam();
            return;
        }

        /// <summary>
        /// Sends the text through onResultText. The text is empty while no exam has finished;
        /// otherwise it holds a header, the correct-to-total score, the elapsed time and the
        /// summary lines joined by new lines. Any exception, including one from a subscriber, is
        /// swallowed.
        /// </summary>
        private void ReportResultText(ExamContent examContent)
        {
            try
            {
                string text = Strings.EmptyText();
                if (lastResult != null)
                {
                    lastResult.GetSummaryLines(Strings.ListSeparator());
                    text = Strings.ResultHeader();
                    text += string.Format(Strings.ResultScoreFormat(), lastResult.GetCorrectCount(), lastResult.GetTotalCount());
                    // The cast to long drops any fractional seconds before the countdown-style
                    // time format is applied.
                    text += Strings.ResultTimeLabel() + TimeConverter.ToCountDownHMS((long)lastResult.GetElapsedSeconds()) + Strings.NewLine();
                    text += string.Join(Strings.NewLine(), lastResult.GetSummaryLines(Strings.ListSeparator()));
                }
                onResultText?.Invoke(text);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Callback for the fetch started in ShowExam; replaces the ScoreTable created in the
        /// constructor.
        /// </summary>
        private void SetBestScore(ZenteVia.ScoreTable score)
        {
            bestScore = score;
        }
    }
}
