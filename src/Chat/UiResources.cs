/*
 * Holds shared static images and fixed UI strings. Some images are resource bitmaps used as they
 * are, others are tinted with a theme colour through ApplyColorOverlay, and two are read from
 * AppState. The string constants cover menu and button captions, dialog messages, chart-type names
 * and data keys for totals, subjects and competition rounds.
 */
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using System.Drawing;
using ZenteVia.Properties;

namespace Chat
{
    internal class UiResources
    {
        /// <summary>
        /// Tinted images are computed once by the static initializer from the theme colours at that
        /// moment.
        /// </summary>
        public static Image ArrowDownIcon = ImageExtensions.ApplyColorOverlay((Image)Resources.arrow_down1, Theme.DisabledColor);
        public static Image ArrowRightIcon = ImageExtensions.ApplyColorOverlay((Image)Resources.arrow_right1, Theme.DisabledColor);
        public static Image AudioStartIcon = ImageExtensions.ApplyColorOverlay((Image)Resources.audio_icon_start, Theme.DisabledColor);
        /// <summary>
        /// These menu icons are the raw resources, which NavigationMenu uses untinted.
        /// </summary>
        public static Image LogOutIcon = Resources.logout;
        public static Image UserIcon = Resources.user;
        public static Image CalculatorIcon = Resources.calculator;
        public static Image BookmarkIcon = Resources.bookmarkquestion;
        public static Image ReportErrorIcon = Resources.report_error;
        public static Image DictionaryIcon = Resources.dictionary;
        public static Image BotIcon = Resources.bot_black;
        public static Image SubmitIcon = ImageExtensions.ApplyColorOverlay((Image)Resources.submit, Theme.HoverColor);
        public static Image CancelIcon = ImageExtensions.ApplyColorOverlay((Image)Resources.cancel, Theme.GridColor);
        public static Image AttemptedIcon = ImageExtensions.ApplyColorOverlay((Image)Resources.attempted, Theme.DisabledColor);
        /// <summary>
        /// Tinted white; both report pages put it on their print buttons.
        /// </summary>
        public static Image PrintIcon = ImageExtensions.ApplyColorOverlay((Image)Resources.print, Color.White);
        /// <summary>
        /// Read from AppState when the static initializers run.
        /// </summary>
        public static Image PlaceholderImage = AppState.LogoImage;
        public static Icon AppIcon = AppState.AppIcon;
        public const string ProvideAnswerText = "Provide Your Answer";
        public const string LogOutText = "Log Out";
        public const string CalculatorText = "Calculator";
        public const string BookmarkText = "Bookmark";
        public const string ReportErrorText = "Report Error";
        public const string DictionaryText = "Dictionary";
        public const string AiTutorText = "AI Tutor";
        public const string PreviousText = "Previous";
        public const string NextText = "Next";
        public const string SubmitText = "Submit";
        public const string ResultText = "Result";
        public const string ShowAnswerText = "Show Answer";
        public const string HideAnswerText = "Hide Answer";
        public const string ShowText = "Show";
        public const string HideText = "Hide";
        public const string SubmitConfirmMessage = "Do you really want to submit and end this exam?";
        /// <summary>
        /// Two format placeholders: {0} is the minimum time to spend and {1} how long until
        /// submitting is allowed, as the sentence reads.
        /// </summary>
        public const string SubmitDelayMessage = "You are not allowed to submit until you have spent {0}. You will be allowed to submit {1} from now.";
        public const string SummaryText = "Summary";
        public const string DetailText = "Detail";
        public const string TopicText = "Topic";
        public const string TimeSpentTrendText = "Time Spent Trend";
        public const string CloseText = "Close";
        public const string SlipText = "Slip";
        /// <summary>
        /// Captions for the same five chart types ChartReportPage can draw: bar, column, pie,
        /// doughnut and funnel.
        /// </summary>
        public const string BarChartText = "Bar Chart";
        public const string ColumnChartText = "Column Chart";
        public const string PieChartText = "Pie Chart";
        public const string DoughnutChartText = "Doughnut Chart";
        public const string FunnelChartText = "Funnel Chart";
        public const string TableText = "Table";
        public const string LogOutConfirmMessage = "Do you really want to log out and leave this page?";
        /// <summary>
        /// A double-underscore key, kept separate from the AllLabel display text at the end.
        /// </summary>
        public const string AllSubjectsKey = "__ALL__";
        public const string ExamPracticeTitle = "Exam Practice";
        /// <summary>
        /// Snake_case keys grouped by prefix: totals, per-subject lists, and competition round
        /// data.
        /// </summary>
        public const string TotalScoreKey = "total_score";
        public const string TotalMarkKey = "total_mark";
        public const string TotalTimeKey = "total_time";
        public const string SubjectNamesKey = "subject_names";
        public const string SubjectScoresKey = "subject_scores";
        public const string SubjectMarksKey = "subject_marks";
        public const string SubjectTimesKey = "subject_times";
        public const string SentKey = "sent";
        public const string CompetitionRoundResultKey = "competition_round_result";
        public const string CompetitionRoundStartKey = "competition_round_start";
        public const string CompetitionScoreboardKey = "competition_scoreboard";
        public const string CompetitionNotificationKey = "competition_notification";
        public const string SuccessfulSubmissionTitle = "Successful Submission";
        public const string SuccessfulSubmissionMessage = "Your result has been submitted online.";
        public const string FailedSubmissionTitle = "Failed Submission";
        /// <summary>
        /// The literal \n\n puts a blank line between the two sentences.
        /// </summary>
        public const string FailedSubmissionMessage = "Unable to submit your result online. \n\nPlease connect to the internet and try again.";
        /// <summary>
        /// Three placeholders: score and maximum around the slash, then time spent.
        /// </summary>
        public const string ScoreFormat = "Score: {0}/{1} | Time Spent: {2}";
        public const string SubmitResultNowText = "Submit Result Now";
        public const string NotSubmittedText = "Not Submited";
        public const string NoInternetMessage = "It seems you do not have access to the internet. Access to the internet is required to confirm that your system time is correct and that you are starting at the scheduled time. You can disconnect from the internet once the test commences. \n\nPlease connect to the internet and try again.";
        /// <summary>
        /// {0} takes the time after which to check back; the next message uses its placeholder the
        /// same way.
        /// </summary>
        public const string RoundNotStartedMessage = "This round has not commenced. Check back after {0}.";
        public const string ChallengeOngoingMessage = "The challenge is ongoing. Check back after {0}.";
        public const string ScoreboardDownloadMessage = "Please download the scoreboard data. Access to the internet is required.";
        /// <summary>
        /// Built at run time from StringTable strings around FontSet.FontFamilyName, so it is
        /// static rather than const.
        /// </summary>
        public static string FullTitle = StringTable.GetString1953() + FontSet.FontFamilyName + StringTable.GetString1954();
        public static string VersionText = StringTable.GetString1955();
        public const string AllLabel = "ALL";
    }
}
