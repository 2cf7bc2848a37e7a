/*
 * Stores the profile photo and holds the string keys for profile fields and usage events. The
 * photo lives at a single path inside AppState2.UserDataDir named by AppState.ReportFileName, so a
 * configuration loader must run first. Reads fall back to a tinted default icon, and every file
 * error is swallowed.
 */
using System.Drawing;
using Admissions;
using Chat;
using ZenteVia.Properties;
using System.IO;
using App.Controls;

namespace App.Navigation
{
    class UserProfile
    {
        public const string ProfileFieldBs = "bs";

        public const string ProfileFieldBt = "bt";

        public const string ProfileFieldBu = "bu";

        public const string ProfileFieldUp = "up";

        public const string ProfileFieldUs = "us";

        public const string ProfileFieldSi = "si";

        public const string NameField = "nm";

        public const string CountryField = "ctry";

        public const string EmailField = "eml";

        public const string UsageStart = "usage_start";

        public const string UsageSelectSubject = "usage_selectsubject";

        public const string UsageExam = "usage_exam";

        public const string UsageExamSubmit = "usage_examsubmit";

        public const string UsageResult = "usage_result";

        public const string UsageBookmark = "usage_bookmark";

        public const string UsageDictionary = "usage_dictionary";

        public const string UsageSchoolFinder = "usage_schoolfinder";

        public const string UsageLeaderboard = "usage_leaderboard";

        public const string UsageAbout = "usage_about";

        public const string UsageLiterature = "usage_literature";

        public const string UsageVirtualAssistant = "usage_virtual_assistant";

        public const string UsageChallenge = "usage_challenge";

        public const string UsageGameMap = "usage_game_map";

        public const string UsageGameMathRush = "usage_game_math_rush";

        public const string UsageGameMillionaire = "usage_game_millionaire";

        public const string UsageQuestionSearch = "usage_question_search";

        public const string UsagePerformanceAnalysis = "usage_performance_analysis";

        public const string UsageExaminerReport = "usage_examiner_report";

        public const string UsageClassroom = "usage_classroom";

        public const string UsageMoreApp = "usage_more_app";

        public static string ProfilePhotoPath()
        {
            return StringHelpers.CombinePaths(new string[] { AppState2.UserDataDir, AppState.ReportFileName });
        }

        public static bool ProfilePhotoMissing()
        {
            return !File.Exists(ProfilePhotoPath());
        }

        /// <summary>
        /// Returns the saved photo when it loads. Otherwise, including on any read error, it
        /// returns the user icon tinted white when x is true, or tinted with Theme.BackgroundColor.
        /// </summary>
        public static Image LoadProfilePhoto(bool x = false)
        {
            string text = ProfilePhotoPath();
            try
            {
                if (File.Exists(text))
                {
                    return ImageExtensions.LoadImageFromFile(text);
                }
            }
            catch
            {
            }
            return ImageExtensions.ApplyColorOverlay((Image)Resources.user, x ? Color.White : Theme.BackgroundColor);
        }

        /// <summary>
        /// Loads the picture at x, resizes it to 400 by 400, disposes the large copy before saving
        /// the small one, and stores only the file name, not the full path, in the current user's
        /// Photo. A missing source file or any failure is silently ignored.
        /// </summary>
        public static void SaveProfilePhoto(string x)
        {
            try
            {
                if (File.Exists(x))
                {
                    Image imageBig = ImageExtensions.LoadImageFromFile(x);
                    Image imageSmall = ImageExtensions.ResizeImage(imageBig, new Size(400, 400), true);
                    imageBig.Dispose();
                    imageSmall.Save(ProfilePhotoPath());
                    imageSmall.Dispose();
                    UserRepository.GetCurrentUser().Photo = AppState.ReportFileName;
                }
            }
            catch
            {
            }
        }

    }
}
