/*
 * Turns a finished session result into four parallel numeric series with matching summary strings,
 * and holds the option and hook settings that shape a test run. ScoreReport's constructor does all
 * of its work at once: it makes one series per label, fills the series from the per-item results,
 * then writes four summaries. After that, the First through Fourth accessors only read by index.
 * TestOptions converts between a key/value dictionary and typed fields, and its field initializers
 * supply the defaults for keys the dictionary lacks. TestHooks holds behaviour flags and delegate
 * slots that callers assign for session events.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Chat
{
    class ScoreReport
    {
        /// <summary>
        /// Replaced in the constructor by an array with one slot per label, and slots 0 to 3 are
        /// then filled in a fixed order.
        /// </summary>
        private string[] summaries = new string[0];
        [System.Runtime.CompilerServices.SpecialName]
        public string[] Summaries() => summaries;
        [System.Runtime.CompilerServices.SpecialName]
        public void Summaries(string[] x) => summaries = x;

        /// <summary>
        /// This initializer runs before the constructor body, so the labels are already in place
        /// when the constructor counts them. Their count sets how many series and summaries exist,
        /// and because the constructor writes indexes 0 to 3, fewer than four entries would make
        /// those writes throw.
        /// </summary>
        private string[] labels = { App.StringTable.FirstSeriesLabel(), App.StringTable.SecondSeriesLabel(), App.StringTable.ThirdSeriesLabel(), App.StringTable.FourthSeriesLabel() };
        [System.Runtime.CompilerServices.SpecialName]
        public string[] Labels() => labels;
        [System.Runtime.CompilerServices.SpecialName]
        public void Labels(string[] x) => labels = x;

        /// <summary>
        /// Each entry is the same ids array object, added once per label rather than copied, so
        /// changing one row's contents shows up in every row.
        /// </summary>
        private List<string[]> rows = new List<string[]>();
        [System.Runtime.CompilerServices.SpecialName]
        public List<string[]> Rows() => rows;
        [System.Runtime.CompilerServices.SpecialName]
        public void Rows(List<string[]> x) => rows = x;

        /// <summary>
        /// Holds one double array per label, each as long as the item id list, and index i in every
        /// series belongs to the i-th result enumerated from ItemResults.
        /// </summary>
        private List<double[]> values = new List<double[]>();
        [System.Runtime.CompilerServices.SpecialName]
        public List<double[]> Values() => values;
        [System.Runtime.CompilerServices.SpecialName]
        public void Values(List<double[]> x) => values = x;

        public ScoreReport(Admissions.SessionResult x)
        {
            // The id count fixes the series length, and ItemResults must not hold more entries
            // than ItemIds, or the writes below throw IndexOutOfRangeException. For example, 3 ids
            // with 3 results fill positions 0, 1 and 2, while 3 ids with 2 results leave position
            // 2 at 0.0 in every series.
            string[] ids = x.ItemIds.ToArray();
            foreach (var label in Labels())
            {
                Rows().Add(ids);
                double[] series = new double[ids.Length];
                Values().Add(series);
            }

            Summaries(new string[Labels().Length]);

            // Positions follow the enumeration order of ItemResults.Keys rather than matching each
            // key against ItemIds, so the series line up with Rows only when both sequences come
            // in the same order.
            int index = 0;
            foreach (var key in x.ItemResults.Keys)
            {
                Admissions.ItemResult result = x.ItemResults[key];
                // Each slot has a fixed meaning: 0 is the scaled score, 1 the answered count, 2
                // the scaled time and 3 the item's rate per minute.
                Values()[0][index] = result.ScaledScore;
                Values()[1][index] = result.AnsweredCount;
                Values()[2][index] = result.ScaledTime;
                Values()[3][index] = result.GetRatePerMinute();
                index++;
            }

            // The summaries use the same slot order as the series: score against target, misses
            // with skips, item count text, and the hourly score rate.
            Summaries()[0] = string.Format(App.StringTable.PairFormat(), x.CurrentScore, x.CurrentTarget);
            Summaries()[1] = string.Format(App.StringTable.PairFormat(), x.MissCount, x.SkipCount);
            // The item count is turned into text, passed through ToShortDuration and appended to
            // ItemCountPrefix.
            Summaries()[2] = App.StringTable.ItemCountPrefix() + App.Controls.FormatHelper.ToShortDuration(x.ItemCount.ToString() ?? App.StringTable.GetString3());
            Summaries()[3] = string.Format(App.StringTable.RateFormat(), x.ScorePerHour());
        }

        /// <summary>
        /// These are read-only shortcuts into fixed slots of Values and Summaries. They return the
        /// stored arrays themselves, so a caller that writes into a returned series changes the
        /// report.
        /// </summary>
        public double[] FirstValues() => Values()[0];
        public double[] SecondValues() => Values()[1];
        public double[] ThirdValues() => Values()[2];
        public double[] FourthValues() => Values()[3];
        public string FirstSummary() => Summaries()[0];
        public string SecondSummary() => Summaries()[1];
        public string ThirdSummary() => Summaries()[2];
        public string FourthSummary() => Summaries()[3];
    }

    /// <summary>
    /// Holds test-run settings as typed fields. The constants give mode names, a report value and
    /// option key names, while the dictionary constructor and ToDictionary use App.StringTable keys
    /// instead.
    /// </summary>
    class TestOptions
    {
        public const string ModeNone = "NONE";
        public const string ModeBasic = "BASIC";
        public const string ModeScientific = "SCIENTIFIC";
        public const string ModeSingle = "SINGLE";
        public const string ModePerSubject = "PER SUBJECT";
        public const string ModeTree = "TREE";
        public const string ModeEachSubject = "EACH SUBJECT";
        public const string ModeOverallScore = "OVERALL TEST SCORE";
        public const string ReportNone = "NONE";

        public const string TestIncludeUserColumn = "test_include_user_column";
        public const string TestAllowLogout = "test_allow_logout";
        public const string TestCalculator = "test_calculator";
        public const string TestQuickView = "test_quick_view";
        public const string TestFullScreen = "test_full_screen";
        public const string TestMode = "test_mode";
        public const string TestObtainableMark = "test_obtainable_mark";
        public const string TestObtainableMarkType = "test_obtainable_mark_type";
        public const string TestNegativeMark = "test_negative_mark";
        public const string TestMinTimeToSubmit = "test_min_time_to_submit";

        /// <summary>
        /// Leaves every setting at its field initializer: user column, logout and full screen on,
        /// mark 100, negative mark and minimum submit time 0, and the strings taken from the
        /// StringTable defaults.
        /// </summary>
        public TestOptions()
        {
        }

        /// <summary>
        /// The first eight keys are read with the indexer, so a dictionary missing any of them
        /// throws KeyNotFoundException. A null value read through ToString throws
        /// NullReferenceException, while Convert turns null into false or 0. Negative mark and
        /// minimum submit time are optional and keep 0 when absent, so a dictionary without
        /// NegativeMarkKey gives NegativeMark() 0.0.
        /// </summary>
        public TestOptions(Dictionary<string, object> x)
        {
            IncludeUserColumn(Convert.ToBoolean(x[App.StringTable.IncludeUserColumnKey()]));
            AllowLogout(Convert.ToBoolean(x[App.StringTable.AllowLogoutKey()]));
            Calculator(x[App.StringTable.CalculatorKey()].ToString());
            QuickView(x[App.StringTable.QuickViewKey()].ToString());
            FullScreen(Convert.ToBoolean(x[App.StringTable.FullScreenKey()]));
            Mode(x[App.StringTable.ModeKey()].ToString());
            ObtainableMark(Convert.ToInt32(x[App.StringTable.ObtainableMarkKey()]));
            ObtainableMarkType(x[App.StringTable.ObtainableMarkTypeKey()].ToString());
            if (x.ContainsKey(App.StringTable.NegativeMarkKey()))
            {
                NegativeMark(Convert.ToDouble(x[App.StringTable.NegativeMarkKey()]));
            }
            if (x.ContainsKey(App.StringTable.MinTimeToSubmitKey()))
            {
                MinTimeToSubmit(Convert.ToInt32(x[App.StringTable.MinTimeToSubmitKey()]));
            }
        }

        private double negativeMark;
        [System.Runtime.CompilerServices.SpecialName]
        public double NegativeMark() => negativeMark;
        [System.Runtime.CompilerServices.SpecialName]
        public void NegativeMark(double x) => negativeMark = x;

        private bool includeUserColumn = true;
        [System.Runtime.CompilerServices.SpecialName]
        public bool IncludeUserColumn() => includeUserColumn;
        [System.Runtime.CompilerServices.SpecialName]
        public void IncludeUserColumn(bool x) => includeUserColumn = x;

        private bool allowLogout = true;
        [System.Runtime.CompilerServices.SpecialName]
        public bool AllowLogout() => allowLogout;
        [System.Runtime.CompilerServices.SpecialName]
        public void AllowLogout(bool x) => allowLogout = x;

        private string calculator = App.StringTable.DefaultCalculator();
        [System.Runtime.CompilerServices.SpecialName]
        public string Calculator() => calculator;
        [System.Runtime.CompilerServices.SpecialName]
        public void Calculator(string x) => calculator = x;

        private string quickView = App.StringTable.DefaultQuickView();
        [System.Runtime.CompilerServices.SpecialName]
        public string QuickView() => quickView;
        [System.Runtime.CompilerServices.SpecialName]
        public void QuickView(string x) => quickView = x;

        /// <summary>
        /// Returns true for any type other than NoMarkType, compared without regard to case. A null
        /// type set through the setter makes this check and the two below throw
        /// NullReferenceException.
        /// </summary>
        public bool HasCustomMarkType() => !ObtainableMarkType().Equals(App.StringTable.NoMarkType(), StringComparison.OrdinalIgnoreCase);

        private bool fullScreen = true;
        [System.Runtime.CompilerServices.SpecialName]
        public bool FullScreen() => fullScreen;
        [System.Runtime.CompilerServices.SpecialName]
        public void FullScreen(bool x) => fullScreen = x;

        private string mode = App.StringTable.DefaultMode();
        [System.Runtime.CompilerServices.SpecialName]
        public string Mode() => mode;
        [System.Runtime.CompilerServices.SpecialName]
        public void Mode(string x) => mode = x;

        /// <summary>
        /// Matches DefaultMarkType without regard to case, and since that is also the initial
        /// value, a freshly built TestOptions returns true here.
        /// </summary>
        public bool IsDefaultMarkType() => ObtainableMarkType().Equals(App.StringTable.DefaultMarkType(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Matches ScientificMarkType without regard to case.
        /// </summary>
        public bool IsScientificMarkType() => ObtainableMarkType().Equals(App.StringTable.ScientificMarkType(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The total obtainable mark used when no dictionary value replaces it.
        /// </summary>
        private int obtainableMark = 100;
        [System.Runtime.CompilerServices.SpecialName]
        public int ObtainableMark() => obtainableMark;
        [System.Runtime.CompilerServices.SpecialName]
        public void ObtainableMark(int x) => obtainableMark = x;

        private string obtainableMarkType = App.StringTable.DefaultMarkType();
        [System.Runtime.CompilerServices.SpecialName]
        public string ObtainableMarkType() => obtainableMarkType;
        [System.Runtime.CompilerServices.SpecialName]
        public void ObtainableMarkType(string x) => obtainableMarkType = x;

        private int minTimeToSubmit;
        [System.Runtime.CompilerServices.SpecialName]
        public int MinTimeToSubmit() => minTimeToSubmit;
        [System.Runtime.CompilerServices.SpecialName]
        public void MinTimeToSubmit(int x) => minTimeToSubmit = x;

        /// <summary>
        /// The dictionary includes the negative-mark entry, so NegativeMark survives a round trip
        /// through this method and the dictionary constructor. MinTimeToSubmit is always written, so
        /// it does survive.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> ToDictionary()
        {
            // Writes every key the dictionary constructor reads, so passing the result back in
            // rebuilds all ten settings. Each value is boxed as its own type.
            return new Dictionary<string, object>()
            {
                {App.StringTable.IncludeUserColumnKey(), IncludeUserColumn()},
                {App.StringTable.AllowLogoutKey(), AllowLogout()},
                {App.StringTable.CalculatorKey(), Calculator()},
                {App.StringTable.QuickViewKey(), QuickView()},
                {App.StringTable.FullScreenKey(), FullScreen()},
                {App.StringTable.ModeKey(), Mode()},
                {App.StringTable.ObtainableMarkKey(), ObtainableMark()},
                {App.StringTable.ObtainableMarkTypeKey(), ObtainableMarkType()},
                {App.StringTable.NegativeMarkKey(), NegativeMark()},
                {App.StringTable.MinTimeToSubmitKey(), MinTimeToSubmit()}
            };
        }
    }

    /// <summary>
    /// Holds per-session switches with defaults, where navigation, review and pause start off and
    /// the timer and progress start shown, plus callbacks for session events.
    /// </summary>
    class TestHooks
    {
        private bool allowNavigation = false;
        [System.Runtime.CompilerServices.SpecialName]
        public bool AllowNavigation() => allowNavigation;
        [System.Runtime.CompilerServices.SpecialName]
        public void AllowNavigation(bool x) => allowNavigation = x;
        private bool showTimer = true;
        [System.Runtime.CompilerServices.SpecialName]
        public bool ShowTimer() => showTimer;
        [System.Runtime.CompilerServices.SpecialName]
        public void ShowTimer(bool x) => showTimer = x;
        private bool allowReview = false;
        [System.Runtime.CompilerServices.SpecialName]
        public bool AllowReview() => allowReview;
        [System.Runtime.CompilerServices.SpecialName]
        public void AllowReview(bool x) => allowReview = x;
        private bool showProgress = true;
        [System.Runtime.CompilerServices.SpecialName]
        public bool ShowProgress() => showProgress;
        [System.Runtime.CompilerServices.SpecialName]
        public void ShowProgress(bool x) => showProgress = x;
        private bool allowPause = false;
        [System.Runtime.CompilerServices.SpecialName]
        public bool AllowPause() => allowPause;
        [System.Runtime.CompilerServices.SpecialName]
        public void AllowPause(bool x) => allowPause = x;

        /// <summary>
        /// These are plain public delegate fields, not events. Each starts null, so invoking one
        /// that was never assigned throws NullReferenceException, and assigning with = replaces any
        /// earlier handler rather than adding to it.
        /// </summary>
        public Action<ExamWindow, Admissions.SessionResult> Started;
        public Action<Admissions.PracticeSession> Completed;
        public Action<App.Navigation.Question> ItemAnswered;
        public Action<App.Navigation.Question> ItemSkipped;
        public Action<App.Navigation.Question> ItemReviewed;
        public Action<Admissions.PracticeSession> Paused;
        public Action<Admissions.PracticeSession> Resumed;

        /// <summary>
        /// Keeps the flag defaults above and leaves every callback null.
        /// </summary>
        public TestHooks()
        {
        }
    }
}
