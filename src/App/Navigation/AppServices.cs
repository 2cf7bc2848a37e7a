/*
 * Holds process-wide services in static fields. Each Get method builds its object on first call
 * and returns the same instance afterwards. The Has methods report whether an object exists
 * without building it. The word index and the institution catalogs can be dropped by their Release
 * and Clear methods, after which the next Get builds a fresh one. GetContentMap reads
 * ExamCatalog.GetShared() and its first section. StartAsync builds the two objects a BrowserWindow
 * needs on worker threads, then hands the finished window to a callback.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Admissions;
using AiChat;
using App.Controls;
using Chat;
using Dialogs;

namespace App.Navigation
{
    internal class AppServices
    {
        /// <summary>
        /// One catalog per category, filled on demand by GetInstitution and emptied by
        /// ClearInstitutions.
        /// </summary>
        private static Dictionary<ProgramCatalog.InstitutionCategory, ProgramCatalog> institutions = new Dictionary<ProgramCatalog.InstitutionCategory, ProgramCatalog>();
        private static SpellChecker wordIndex = null;
        private static ExamCatalog contentLoader = null;
        private static ProgramCatalog defaultInstitution = null;
        private static RoundConfig settingsStore = null;
        /// <summary>
        /// Built once by GetContentMap and never reset, so later calls see the first map.
        /// </summary>
        private static Dictionary<string, List<string>> contentMap = null;
        private static ContentPackage activeContent = null;
        private static TextLayout profileData = null;
        private static Recognizer userProfile = null;
        /// <summary>
        /// Builds the spell checker from DataFolderPath joined with ImageFileName on first call. If
        /// the constructor throws, the field stays null and the next call tries again, which is
        /// what SearchPanel's background load relies on.
        /// </summary>
        public static SpellChecker GetWordIndex()
        {
            if (wordIndex == null)
            {
                wordIndex = new SpellChecker(StringHelpers.CombinePaths(new string[] { AppState.DataFolderPath, AppState.ImageFileName }));
            }
            return wordIndex;
        }
        /// <summary>
        /// Returns the stored catalog for the category, or creates, stores and returns a new one.
        /// Repeated calls with one category return the same instance until ClearInstitutions
        /// empties the cache.
        /// </summary>
        public static ProgramCatalog GetInstitution(ProgramCatalog.InstitutionCategory category)
        {
            if (institutions.ContainsKey(category))
            {
                return institutions[category];
            }
            institutions[category] = new ProgramCatalog(category);
            return institutions[category];
        }
        public static ExamCatalog GetContentLoader()
        {
            if (contentLoader == null)
            {
                contentLoader = new ExamCatalog(AppState2.StartupResourcesDir, AppState.AuthorId, true);
            }
            return contentLoader;
        }
        /// <summary>
        /// Reports whether the index is loaded without triggering the load that GetWordIndex would
        /// do.
        /// </summary>
        public static bool HasWordIndex()
        {
            return wordIndex != null;
        }
        public static bool HasInstitution(ProgramCatalog.InstitutionCategory category)
        {
            return institutions.ContainsKey(category);
        }
        /// <summary>
        /// Does nothing when no index is loaded. Otherwise it resets the index, drops the static
        /// reference and forces a full collection, waiting for finalizers, so the index's memory
        /// can be reclaimed before returning if nothing else still references it.
        /// </summary>
        public static void ReleaseWordIndex()
        {
            if (wordIndex == null)
            {
                return;
            }
            wordIndex.Reset();
            wordIndex = null;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
        /// <summary>
        /// Empties the catalog cache, then forces a collection as ReleaseWordIndex does; later
        /// GetInstitution calls build new catalogs.
        /// </summary>
        public static void ClearInstitutions()
        {
            if (institutions == null)
            {
                return;
            }
            institutions.Clear();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
        public static RoundConfig GetSettingsStore()
        {
            if (settingsStore == null)
            {
                settingsStore = new RoundConfig();
            }
            return settingsStore;
        }
        /// <summary>
        /// Built on first call from the shared catalog. The programs key lists its ids with the
        /// all-option text first. The objective key lists the first section's active objective
        /// topics.
        /// </summary>
        public static Dictionary<string, List<string>> GetContentMap()
        {
            if (contentMap == null)
            {
                contentMap = new Dictionary<string, List<string>>();
                contentMap.Add(StringTable.ProgramsKey(), ExamCatalog.GetShared().CollectIds());
                // Inserted at position 0 so the all-option is always the first entry of the
                // programs list.
                contentMap[StringTable.ProgramsKey()].Insert(0, StringTable.AllOptionText());
                ContentPackage section = ExamCatalog.GetShared().FirstSection();
                contentMap.Add(StringTable.ObjectiveTopicsKey(), section.GetObjectiveTopics());
                // The theory key is filled from the theory bank. Without one it gets the objective
                // topics, as the leaderboard needs at least one subject under each key.
                contentMap.Add(StringTable.TheoryTopicsKey(), section.HasTheoryBank() ? section.TheoryBank.GetActiveNames() : section.GetObjectiveTopics());
            }
            return contentMap;
        }
        /// <summary>
        /// Loads the first section from the template folder, not from the startup resources
        /// GetContentLoader uses. It then points its extra content at the user data directory.
        /// ExtraContent is only set when the package data has the extra-content field, so the
        /// template must include it.
        /// </summary>
        public static ContentPackage GetActiveContent()
        {
            if (activeContent == null)
            {
                activeContent = new ExamCatalog(AppState.TemplateFolderPath, AppState.AuthorId, true).FirstSection();
                activeContent.ExtraContent.DataFolder = AppState2.UserDataDir;
            }
            return activeContent;
        }
        /// <summary>
        /// Unlike the other members, returns a new FileStore over the temp directory on every call
        /// instead of a cached one.
        /// </summary>
        public static FileStore CreateOptions()
        {
            return new FileStore(AppState2.TempDir);
        }
        public static Recognizer GetUserProfile()
        {
            if (userProfile == null)
            {
                userProfile = new Recognizer(AppState.ReadConfigText(), AppState.GetReportPath(), AppState.GetSummaryPath());
            }
            return userProfile;
        }
        public static TextLayout GetProfileData()
        {
            if (profileData == null)
            {
                profileData = new TextLayout(AppState.ReadDataFile(StringTable.ProfileDataFileName()), StringTable.ProfileDataSection());
            }
            return profileData;
        }
        /// <summary>
        /// Being async void, it cannot be awaited; the result arrives only through the callback,
        /// which receives the window on success or null if any step throws.
        /// </summary>
        public static async void StartAsync(System.Action<BrowserWindow> callback)
        {
            try
            {
                var menu = new Dictionary<string, string>();

                menu[StringTable.HomeMenuKey()] = AppState.WebTemplatePath;
                // Both objects are built via Task.Run so file reading and parsing leave the
                // calling thread. They are still stored in the static fields for later Get calls.
                // When started from the UI thread, the code after each await resumes there, so the
                // window is created on that thread.
                var preference = await Task.Run(GetUserProfile);

                var questionConverter = await Task.Run(GetProfileData);
                var htmlComponents = ZenteVia.Properties.Resources.latex_note_html;
                var note = new BrowserWindow(preference, questionConverter, htmlComponents, menu);
                note.MainForm.Icon = ImageCatalog.BrandIcon;
                note.MainForm.Text = AppState.BuildBaseUrl() + StringTable.ChatTitleSuffix();
                note.IsWebReady = AppState.IsRegistered;
                note.PendingHtml = StringTable.ChatWelcomeText();
                // The callback runs inside the try, so an exception thrown by the callback itself
                // reaches the catch and the callback is invoked a second time with null.
                callback?.Invoke(note);
                menu = null;
                preference = null;
            }
            catch
            {
                callback?.Invoke(null);
            }
        }
        /// <summary>
        /// Probes whether SkiaSharp can be used by creating and disposing a paint object; any
        /// exception during that returns false.
        /// </summary>
        public static bool IsSkiaAvailable()
        {
            try
            {
                new SkiaSharp.SKPaint().Dispose();

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
