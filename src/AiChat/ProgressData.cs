/*
 * Defines the progress records used by the chat code. ProgressSnapshot is a settable bag of one
 * title, two scores and two counts. ProgressSummary is filled once by its constructor: Load copies
 * the folder's name and two level counts, then sums the activity entries and averages their
 * completion level. StorageKeys gathers string key constants plus static setting texts read from
 * StringTable when the type first initializes. ProgressDefaults holds nothing.
 */
using System.Collections.Generic;
using App;
using ZenteVia;

namespace AiChat {
    #region FILTERS
    /// <summary>
    /// Setters store values as given; nothing ties PassedCount to LessonCount or AverageScore to
    /// TotalScore, so callers must keep those pairs consistent themselves.
    /// </summary>
    internal class ProgressSnapshot {
        #region VARIABLES

        /// <summary>
        /// Each new instance starts its title from StringTable.GetString3(), so the Title getter
        /// returns that text until a caller sets another.
        /// </summary>
        string title = StringTable.GetString3();
        double averageScore, totalScore;
        int lessonCount, passedCount;

        #endregion

        #region PROPERTIES

        public string Title { get => title; set => title = value; }

        public double AverageScore { get => averageScore; set => averageScore = value; }

        public double TotalScore { get => totalScore; set => totalScore = value; }

        public int LessonCount { get => lessonCount; set => lessonCount = value; }

        public int PassedCount { get => passedCount; set => passedCount = value; }

        #endregion
    }
    #endregion

    #region TABLES
    /// <summary>
    /// All values are set during construction and exposed only through getters, so a summary stays
    /// fixed after it is built.
    /// </summary>
    internal class ProgressSummary {
        #region VARIABLES

        /// <summary>
        /// The initializer runs before the constructor body, and Load then replaces this value with
        /// the folder's Name.
        /// </summary>
        string folderName = StringTable.GetString3();
        int averageCompletionLevel, totalTimeSpent, totalActiveTime, startingLevel, maxLevel;

        #endregion
        #region GETTERS

        /// <summary>
        /// Private, so code outside the class cannot read the folder name.
        /// </summary>
        string FolderName => folderName;

        #endregion

        #region SETTERS

        #region PUBLIC

        #region CONSTRUCTOR

        /// <summary>
        /// All work happens in Load. A null x or y throws NullReferenceException when Load reads
        /// from it.
        /// </summary>
        public ProgressSummary(Admissions.LectureFolder x, Dictionary<string, LectureActivityTable> y, Dictionary<string, LectureTestTable> z) { Load(x, y, z); }

        #endregion

        #endregion
        #endregion

        #region GETTERS

        public int AverageCompletionLevel => averageCompletionLevel;

        public int TotalTimeSpent => totalTimeSpent;

        public int TotalActiveTime => totalActiveTime;

        public int StartingLevel => startingLevel;

        public int MaxLevel => maxLevel;

        #endregion
        #region FUNCTIONS

        #region PRIVATE

        /// <summary>
        /// Sums start from the fields' zero defaults, so calling Load a second time on the same
        /// object would add onto the earlier totals. Only the constructor calls it.
        /// </summary>
        void Load(Admissions.LectureFolder x, Dictionary<string, LectureActivityTable> y, Dictionary<string, LectureTestTable> z) {
            #region INDEX

            folderName = x.Name;

            startingLevel = x.EntryCount;

            maxLevel = x.CountRemote();

            #endregion

            #region ACTIVITY

            // Each activity entry adds to all three running totals. The totals are int, so in the
            // default unchecked context a sum past int.MaxValue wraps around.
            foreach(var i in y.Values) { averageCompletionLevel += i.CompletionLevel; totalTimeSpent += i.TimeSpent; totalActiveTime += i.ActiveTimeSpent; }

            // Integer division truncates: completion levels 70, 85 and 90 sum to 245, and 245 / 3
            // gives 81, not 81.67. With an empty dictionary the guard skips the division, which
            // avoids DivideByZeroException, and the average stays 0.
            if (y.Count > 0) averageCompletionLevel /= y.Count;

            #endregion
        }

        #endregion
        #endregion
    }
    #endregion

    #region LISTS
    /// <summary>
    /// The const keys are copied into calling code when it compiles. The static fields below are
    /// computed once, in the type initializer, on first use of the class. If any StringTable call
    /// throws, every later access to the class throws TypeInitializationException.
    /// </summary>
    internal static class StorageKeys {
        #region KEYS

        #region DUMMYDB

        /// <summary>
        /// ActivationKeyName and ActivationKeyValue below hold the same text, so they address the
        /// same stored entry.
        /// </summary>
        public const string ActivationKeyName = "activation_key", ActivationPinName = "activation_pin", BankPaymentName = "bank_payment", CreditCardPaymentName = "credit_card_payment", SalesOutletsName = "sales_outlets";

        #endregion

        #region UICHATBUBBLES

        public const string SolveMathName = "solve_math", QuizName = "quiz", DictionaryName = "dictionary", FeedbackName = "feedback", RecoveryName = "recovery", SchoolFinderName = "school_finder", PriceName = "price", MathSolverName = "mathsolver", GameName = "game";

        #endregion

        #region BASICENGLISH

        public const string NodesName = "nodes", ClassifierName = "classifier", EntityName = "entity", WelcomeName = "welcome", MessageName = "message", LostName = "lost", MeaningName = "meaning", AddressName = "address", PhoneName = "phone";

        #endregion

        #region DRILLEREXCLUSIVE

        public const string ProductKeyName = "product_key", ActivationKeyValue = "activation_key", PinName = "pin", NameKey = "name", ItemKey = "item", ProductNameKey = "product_name", TransactionIdKey = "transaction_id", AmountKey = "amount", SubjectKey = "subject", StateKey = "state";

        #endregion

        #endregion
        #region VARIABLES

        /// <summary>
        /// These fields are public and not readonly, so any code can reassign them. They are filled
        /// in declaration order from the matching StringTable calls.
        /// </summary>
        public static string SettingValue01 = StringTable.GetSettingText01(), SettingValue02 = StringTable.GetSettingText02(), SettingValue03 = StringTable.GetSettingText03(), SettingValue04 = StringTable.GetSettingText04(), SettingValue05 = StringTable.GetSettingText05(), SettingValue06 = StringTable.GetSettingText06(), SettingValue07 = StringTable.GetSettingText07(), SettingValue08 = StringTable.GetSettingText08(), SettingValue09 = StringTable.GetSettingText09(), SettingValue10 = StringTable.GetSettingText10(), SettingValue11 = StringTable.GetSettingText11(), SettingValue12 = StringTable.GetSettingText12(), SettingValue13 = StringTable.GetSettingText13(), SettingValue14 = StringTable.GetSettingText14(), SettingValue15 = StringTable.GetSettingText15(), SettingValue16 = StringTable.GetSettingText16(), SettingValue17 = StringTable.GetSettingText17(), SettingValue18 = StringTable.GetSettingText18(), SettingValue19 = StringTable.GetSettingText19(), SettingValue20 = StringTable.GetSettingText20(), SettingValue21 = StringTable.GetSettingText21(), SettingValue22 = StringTable.GetSettingText22(), SettingValue23 = StringTable.GetSettingText23(), SettingValue24 = StringTable.GetSettingText24(), SettingValue25 = StringTable.GetSettingText25(), SettingValue26 = StringTable.GetSettingText26(), SettingValue27 = StringTable.GetSettingText27(), SettingValue28 = StringTable.GetSettingText28(), SettingValue29 = StringTable.GetSettingText29(), SettingValue30 = StringTable.GetSettingText30(), SettingValue31 = StringTable.GetSettingText31(), SettingValue32 = StringTable.GetSettingText32(), SettingValue33 = StringTable.GetSettingText33(), SettingValue34 = StringTable.GetSettingText34(), SettingValue35 = StringTable.GetSettingText35(), SettingValue36 = StringTable.GetSettingText36(), SettingValue37 = StringTable.GetSettingText37(), SettingValue38 = StringTable.GetSettingText38(), SettingValue39 = StringTable.GetSettingText39(), SettingValue40 = StringTable.GetSettingText40(), SettingValue41 = StringTable.GetSettingText41(), SettingValue42 = StringTable.GetSettingText42(), SettingValue43 = StringTable.GetSettingText43(), SettingValue44 = StringTable.GetSettingText44(), SettingValue45 = StringTable.GetSettingText45(), SettingValue46 = StringTable.GetSettingText46(), SettingValue47 = StringTable.GetSettingText47(), SettingValue48 = StringTable.GetSettingText48(), SettingValue49 = StringTable.GetSettingText49(), SettingValue50 = StringTable.GetSettingText50(), SettingValue51 = StringTable.GetSettingText51(), SettingValue52 = StringTable.GetSettingText52(), SettingValue53 = StringTable.GetSettingText53(), SettingValue54 = StringTable.GetSettingText54(), SettingValue55 = StringTable.GetSettingText55(), SettingValue56 = StringTable.GetSettingText56(), SettingValue57 = StringTable.GetSettingText57(), SettingValue58 = StringTable.GetSettingText58(), SettingValue59 = StringTable.GetSettingText59(), SettingValue60 = StringTable.GetSettingText60(), SettingValue61 = StringTable.GetSettingText61(), SettingValue62 = StringTable.GetSettingText62(), SettingValue63 = StringTable.GetSettingText63(), SettingValue64 = StringTable.GetSettingText64(), SettingValue65 = StringTable.GetSettingText65(), SettingValue66 = StringTable.GetSettingText66();

        #endregion
    }
    #endregion

    #region UICONTROLS
    /// <summary>
    /// Has no fields or logic; constructing one only allocates an object.
    /// </summary>
    internal class ProgressDefaults {
        public ProgressDefaults() {

        }
    }
    #endregion
}
