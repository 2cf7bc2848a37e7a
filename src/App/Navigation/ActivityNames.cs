/*
 * Maps activity names to screens of the main window. TryNavigate appends the activity suffix to a
 * name when it is missing, matches the result against the constants of ActivityNames, calls the
 * matching method on the shared Navigator, and returns whether a case matched. The static fields
 * hold the window objects that navigation works against. Navigator must be set before any call can
 * succeed; while it is null every request returns false.
 */
using System.Windows.Forms;
using Chat;
using ZenteVia.Properties;

namespace App.Navigation {
    public static class ActivityNames {
        public const string AboutActivity = "AboutActivity";           //Aboutアプリ
        public const string AnalysisActivity = "AnalysisActivity";        //成績分析
        public const string BookmarkActivity = "BookmarkActivity";        //ブックマーク
        public const string CareerGuideActivity = "CareerGuideActivity";     //就活ガイド
        public const string ChallengeActivity = "ChallengeActivity";       //チャレンジ
        public const string ChallengeScoreboardActivity = "ChallengeScoreboardActivity"; //チャレンジ掲示板
        public const string DictionaryActivity = "DictionaryActivity";      //辞書
        public const string ExaminerActivity = "ExaminerActivity";        //トレーニング
        public const string GameActivity = "GameActivity";            //ゲームモード
        public const string GameMapSelectActivity = "GameMapSelectActivity";   //ゲームマップ
        public const string GameMillionSelectActivity = "GameMillionSelectActivity"; //ミリオンチームモード
        public const string GameFameSelectActivity = "GameFameSelectActivity";  //有名問題モード
        public const string GameMathRushSelectActivity = "GameMathRushSelectActivity";    //計算レースモード
        public const string LeaderboardActivity = "LeaderboardActivity";     //リーダーボード
        public const string LiteratureActivity = "LiteratureActivity";      //著名人（文学 or 心理学）
        public const string ProActActivity = "ProActActivity";          //PRO ACT
        public const string ProfileActivity = "ProfileActivity";    //プロフィール
        public const string QuestionSearchActivity = "QuestionSearchActivity";  //検索
        public const string ResultHistoryActivity = "ResultHistoryActivity";   //成績
        public const string SchoolAdviserActivity = "SchoolAdviserActivity";   //相談
        public const string VirtualAssistantActivity = "VirtualAssistantActivity";    //双方向秘書
        public const string ClassroomActivity = "ClassroomActivity";           //授業
        public const string ClassroomWindowActivity = "ClassroomWindowActivity";     //授業
        public const string AITutorActivity = "AITutorActivity";             //授業
        public const string NoteActivity = "NoteActivity";            //ノート


        public static Form HostForm;
        /// <summary>
        /// Set from outside this class. TryNavigate calls its methods for every matched name except
        /// AITutorActivity, yet it still requires Navigator to be non-null for that case too.
        /// </summary>
        public static MainForm Navigator;
        public static Form CurrentForm;

        /// <summary>
        /// Returns true only when the name matched a case. Names with no case, such as
        /// VirtualAssistantActivity and ClassroomWindowActivity, fall to default and return false.
        /// Only the ChallengeScoreboardActivity and ClassroomActivity cases use the argument; the
        /// other cases ignore it.
        /// </summary>
        public static bool TryNavigate(string name, string argument) {
            if (Navigator == null) {
                return false;
            }
            // Lets callers pass either the short or the full name. A name lacking the suffix from
            // StringTable.GetActivitySuffix gets it appended before matching, and a name that
            // already ends with it is used as it is. A null name throws here, since EndsWith is
            // called on it.
            if (!name.EndsWith(StringTable.GetActivitySuffix())) {
                name += StringTable.GetActivitySuffix();
            }
            switch (name) {
                case AboutActivity:
                    Navigator.ShowOverlay();
                    return true;
                case AnalysisActivity:
                    Navigator.OpenTrending();
                    return true;
                case BookmarkActivity:
                    Navigator.OpenLeaderboard();
                    return true;
                case CareerGuideActivity:
                    Navigator.OpenFind();
                    return true;
                // Opens the cup page with a value from StringTable rather than the caller's
                // argument, whereas the scoreboard case below passes the argument through.
                case ChallengeActivity:
                    Navigator.OpenCupPage(StringTable.GetString3());
                    return true;
                case ChallengeScoreboardActivity:
                    Navigator.OpenCupPage(argument);
                    return true;
                case DictionaryActivity:
                    Navigator.OpenResults();
                    return true;
                case ExaminerActivity:
                    Navigator.OpenGlossary();
                    return true;
                // All five game names open the same screen through OpenGames, and which mode the
                // name referred to is not passed on.
                case GameActivity:
                    Navigator.OpenGames();
                    return true;
                case GameMapSelectActivity:
                    Navigator.OpenGames();
                    return true;
                case GameMillionSelectActivity:
                    Navigator.OpenGames();
                    return true;
                case GameFameSelectActivity:
                    Navigator.OpenGames();
                    return true;
                case GameMathRushSelectActivity:
                    Navigator.OpenGames();
                    return true;
                case LeaderboardActivity:
                    Navigator.OpenTerms();
                    return true;
                case LiteratureActivity:
                    Navigator.OpenLiterature();
                    return true;
                case ProActActivity:
                    Navigator.OpenNotes();
                    return true;
                case ProfileActivity:
                    Navigator.ShowSettingsPanel();
                    return true;
                case QuestionSearchActivity:
                    Navigator.OpenClassroom();
                    return true;
                case ResultHistoryActivity:
                    Navigator.StartPractice();
                    return true;
                // Shares OpenFind with CareerGuideActivity.
                case SchoolAdviserActivity:
                    Navigator.OpenFind();
                    return true;
                case ClassroomActivity:
                    Navigator.OpenArchive(argument);
                    return true;
                // Goes through TutorChatStore with a null argument instead of through the
                // Navigator.
                case AITutorActivity:
                    TutorChatStore.OpenCurrentChat(null);
                    return true;
                case NoteActivity:
                    Navigator.ResetTabs();
                    return true;
                // Any unknown or misspelled name leaves the window unchanged.
                default:
                    return false;
            }
        }
    }
}
