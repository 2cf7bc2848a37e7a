/*
 * Holds process-wide static paths and constants, and loads the startup configuration.
 * LoadFullConfig reads a JSON object of string pairs through Hasher.eoi from StartupResourcesDir
 * and copies its values into AppState. It then builds the per-user folder tree, applies the theme
 * and calls InitializeSession, which hands the same identity values to ActivationKey.
 * LoadServerConfig reads only the subset needed to locate UserDataDir, so PromptCacheReset and
 * ShowStartupError can still work when full loading fails. UserDataDir and UserDataFile stay null
 * until one of the two loaders runs, so every path helper here and in UserProfile depends on that
 * call coming first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using App.Controls;
using App.Editors;
using AiChat;
using Dialogs;
using Admissions;
using Chat;
using Newtonsoft.Json;

namespace App.Navigation
{
    class AppState2
    {
        /// <summary>
        /// Per-user root: the local application data folder joined with a StringTable folder name;
        /// UserDataDir is built beneath it.
        /// </summary>
        public static string LocalDataRoot = StringHelpers.CombinePaths(new string[] { System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), StringTable.wdu() });
        /// <summary>
        /// Set only by LoadServerConfig or LoadFullConfig, from BaseUrl and RegistryFolderName;
        /// null before either runs.
        /// </summary>
        public static string UserDataDir;
        public const string AdDatabaseFileName = "adbase.db";
        /// <summary>
        /// Database file inside UserDataDir; LoadFullConfig also assigns it to
        /// ZenteViaContext.DatabaseFile.
        /// </summary>
        public static string UserDataFile;
        public const string EfileTextName = "efile.txt";
        public static string MachineId = StringTable.wvy();
        public const string EmptyXmlDocument = "<xml></xml>";
        public static PrivateFontCollection AppFonts = new PrivateFontCollection();
        public static Padding ZeroPadding = new Padding(0);
        public const int SmallGap = 8;
        public const int LargeGap = 10;
        public const string ForcadosPage = "forcados.html";
        public static string CacheRoot = StringTable.wvz();
        /// <summary>
        /// Resource folder beside the executable; the configuration file, the exam catalog used by
        /// SearchController and the advert paths are all resolved against it.
        /// </summary>
        public static readonly string StartupResourcesDir = StringHelpers.CombinePaths(new string[] { Application.StartupPath, AppState.DataFolderName, StringTable.won() });
        public const string FeedbackFolder = "feedback";
        public const string FeedbackUrl = "http://restapi.quizapp.example/feedback.php";
        public const string MobileQueryUrl = "http://restapi.quizapp.example/mobile_query.php";
        public const string ResourceFolder = "res";
        public const string DataFolder = "data";
        public const string ImagesFolder = "imgs";
        public const string AdFolder = "adv";
        public const string SettingsFileName = "ssetting.tds";
        public const string ModuleConfigFileName = "mconf.tdl";
        public static string ConfigDir;
        public static string ActiveTheme = StringTable.wwa();
        public static string SessionKey = StringTable.GetString3();
        public static string DeviceToken = StringTable.wvj();
        public const bool DebugMode = false;
        public static string ImageCacheDir;
        /// <summary>
        /// These three start with a StringTable default and are replaced by LoadFullConfig with
        /// folders it creates under UserDataDir.
        /// </summary>
        public static string UserCacheDir = StringTable.GetString3();
        public static string TempDir = StringTable.GetString3();
        public static string ExportDir = StringTable.GetString3();
        public static bool HasSession = false;
        /// <summary>
        /// Set in LoadFullConfig from WebViewHost.IsWebView2Available; this is separate from
        /// AppState.IsRegistered, which CheckActivation sets.
        /// </summary>
        public static bool IsRegistered = false;
      
        /// <summary>
        /// Both folders depend only on the startup path, not on configuration, so they are ready
        /// before any loader runs.
        /// </summary>
        static AppState2()
        {
            ConfigDir = StringHelpers.CombinePaths(new string[] { Application.StartupPath, AppState.DataFolderName, StringTable.won(), StringTable.woo() });
            ImageCacheDir = StringHelpers.CombinePaths(new string[] { Application.StartupPath, AppState.DataFolderName, StringTable.wwb() });
        }
     
        public static bool DataDirectoryExists()
        {
            return Directory.Exists(StartupResourcesDir);
        }
        /// <summary>
        /// Depth-first: gives x and every nested child the FontSet.FontFamilyName family while
        /// keeping each control's own size and style.
        /// </summary>
        public static void ApplyFontRecursive(Control x)
        {
            x.Font = new Font(FontSet.FontFamilyName, x.Font.Size, x.Font.Style);
            foreach (Control y in x.Controls)
            {
                ApplyFontRecursive(y);
            }
        }
        /// <summary>
        /// Reads the same file as LoadFullConfig but keeps only the identity values and the
        /// optional product key, which is enough to compute UserDataDir and UserDataFile. It
        /// returns silently when Hasher.eoi gives null, and a missing required key throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        public static void LoadServerConfig()
        {
            Dictionary<string, string> keyValues = null;
            string readText = Hasher.eoi(StringHelpers.CombinePaths(new string[] { StartupResourcesDir, StringTable.woo() }), StringTable.GetString3(), null);
            if (readText == null)
                return;
            keyValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(readText);
            AppState.BaseUrl = keyValues[StringTable.wop()];
            AppState.AuthorId = keyValues[StringTable.woq()];
            AppState.RegistryFolderName = keyValues[StringTable.wor()];
            AppState.ExamMode = keyValues[StringTable.wos()];
            AppState.ProductTitle = keyValues[StringTable.wwc()];
            AppState.ProductShortName = keyValues[StringTable.wwd()];
            if (keyValues.ContainsKey(StringTable.wwe()))
                AppState.ProductKey = keyValues[StringTable.wwe()];
            // The folder name joins BaseUrl, a StringTable separator and RegistryFolderName, so
            // installs with different values keep separate user data.
            UserDataDir = StringHelpers.CombinePaths(new string[] { LocalDataRoot, AppState.BaseUrl + StringTable.GetString49() + AppState.RegistryFolderName });
            UserDataFile = StringHelpers.CombinePaths(new string[] { UserDataDir, StringTable.wwf() });
        }
        /// <summary>
        /// Returns false only when Hasher.eoi returns null. Missing required keys or malformed
        /// values surface as exceptions (KeyNotFoundException or FormatException). On success it
        /// fills AppState, creates the cache folders, applies the theme and starts the session
        /// before returning true.
        /// </summary>
        public static bool LoadFullConfig()
        {
            Dictionary<string, string> keyValues = null;
            string readText = Hasher.eoi(StringHelpers.CombinePaths(new string[] { StartupResourcesDir, StringTable.woo() }), StringTable.GetString3(), null);
            if (readText == null)
                return false;
            keyValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(readText);
            AppState.BaseUrl = keyValues[StringTable.wop()];
            AppState.AuthorId = keyValues[StringTable.woq()];
            AppState.RegistryFolderName = keyValues[StringTable.wor()];
            AppState.ExamMode = keyValues[StringTable.wos()];
            AppState.ProductTitle = keyValues[StringTable.wwc()];
            AppState.ProductShortName = keyValues[StringTable.wwd()];
            AppState.ProductVersion = keyValues[StringTable.wwg()];
            AppState.PrimaryColor = keyValues[StringTable.wwh()];
            AppState.SecondaryColor = keyValues[StringTable.wwi()];
            AppState.MenuColor = keyValues[StringTable.wwj()];
            AppState.ApiEndpoint = keyValues[StringTable.wwk()];
            AppState.FacebookPage = keyValues[StringTable.wwl()];
            AppState.SupportEmail = keyValues[StringTable.wwm()];
            // Convert.ToInt32 and Convert.ToBoolean throw FormatException on unparsable text; the
            // booleans must read True or False, in any letter case.
            AppState.RetryCount = Convert.ToInt32(keyValues[StringTable.wnr()]);
            AppState.SupportPhone = keyValues[StringTable.wwn()];
            AppState.UnitPriceText = keyValues[StringTable.wwo()];
            AppState.SmsNumberList = keyValues[StringTable.wwp()];
            // Read under the configuration key that AppState names for it; the device key uses it.
            AppState.SmsParserNumber = keyValues[AppState.SmsParserNumberKey];
            AppState.ExtraData = keyValues[StringTable.wwq()];
            AppState.GuardianUrl = keyValues[StringTable.wwr()];
            AppState.AllowPin = Convert.ToBoolean(keyValues[StringTable.wws()]);
            AppState.AllowBuy = Convert.ToBoolean(keyValues[StringTable.wwt()]);
            AppState.AllowSalesPointPay = Convert.ToBoolean(keyValues[StringTable.wwu()]);
            AppState.AllowCardPay = Convert.ToBoolean(keyValues[StringTable.wwv()]);
            AppState.AllowBankPay = Convert.ToBoolean(keyValues[StringTable.www()]);
            if (keyValues.ContainsKey(StringTable.wwe()))
                AppState.ProductKey = keyValues[StringTable.wwe()];

            // Optional: a missing or non-numeric value leaves AppState.VersionNumber unchanged.
            if (keyValues.ContainsKey(StringTable.wwx()) && int.TryParse(keyValues[StringTable.wwx()], out int versionNumber))
                AppState.VersionNumber = versionNumber;

            // Optional nested JSON object; a parse failure is swallowed, so the two exam names
            // keep their earlier values.
            if (keyValues.ContainsKey(StringTable.wwy()))
            {
                var restData = keyValues[StringTable.wwy()];
                try
                {
                    var dictData = JsonConvert.DeserializeObject<Dictionary<string, object>>(restData);
                    if (dictData != null)
                    {
                        if (dictData.ContainsKey(StringTable.wwz()))
                            AppState.ExamFolderName = dictData[StringTable.wwz()].ToString();

                        if (dictData.ContainsKey(StringTable.wxa()))
                            AppState.ExamFileName = dictData[StringTable.wxa()].ToString();
                    }
                }
                catch
                {

                }
            }
            // Each non-empty line of the form key|value becomes a trimmed ExtraSettings entry, and
            // lines without exactly one bar are skipped. For example, " a | b " stores
            // ExtraSettings["a"] = "b", and a repeated key keeps the last value.
            foreach (string line in AppState.FacebookPage.Split(new[] { Environment.NewLine },StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = line.Split('|');
                if (pair.Length == 2)
                    AppState.ExtraSettings[pair[0].Trim()] = pair[1].Trim();
            }
            // Uses the same derivation as LoadServerConfig; the two must stay in step or the
            // recovery helpers would target a different folder.
            UserDataDir = StringHelpers.CombinePaths(new string[] { LocalDataRoot, AppState.BaseUrl + StringTable.GetString49() + AppState.RegistryFolderName });
            UserDataFile = StringHelpers.CombinePaths(new string[] { UserDataDir, StringTable.wwf() });
            ZenteViaContext.DatabaseFile = UserDataFile;
            // The cache, temp and export folders nest under UserDataDir and are created only when
            // absent.
            UserCacheDir = StringHelpers.CombinePaths(new string[] { UserDataDir, StringTable.wxb() });
            if (!Directory.Exists(UserCacheDir))
                Directory.CreateDirectory(UserCacheDir);

            TempDir = StringHelpers.CombinePaths(new string[] { UserCacheDir, StringTable.uxo() });
            if (!Directory.Exists(TempDir))
                Directory.CreateDirectory(TempDir);

            ExportDir = StringHelpers.CombinePaths(new string[] { UserCacheDir, StringTable.wxc() });
            if (!Directory.Exists(ExportDir))
                Directory.CreateDirectory(ExportDir);

            AppState.ExamVersion = StringHelpers.CombinePaths(new string[] { Application.StartupPath, AppState.DataFolderName, AppState.ExamTitleText });
            AppState.ExamRevision = StringHelpers.CombinePaths(new string[] { AppState.ExamVersion, StringTable.wxd() });
            // A JSON array of strings, each itself a JSON object; the field named by GetString293
            // is rewritten to an absolute path under StartupResourcesDir before the record is
            // stored.
            var adverts = JsonConvert.DeserializeObject<List<string>>(keyValues[StringTable.wxe()]);
            AppState.CountryRecords = new List<Dictionary<string, string>>();
            foreach (var advert in adverts)
            {
                var dictAdvert = JsonConvert.DeserializeObject<Dictionary<string, string>>(advert);
                dictAdvert[StringTable.GetString293()] = StringHelpers.CombinePaths(new string[] { StartupResourcesDir, dictAdvert[StringTable.GetString293()] });
                AppState.CountryRecords.Add(dictAdvert);
            }
            AppState.CurrencyCache = keyValues[StringTable.tjx()];
            // Order matters: ApplyTheme reads the colour strings loaded above, and
            // InitializeSession reads BaseUrl, AuthorId and the other identity values.
            Theme.ApplyTheme();
            IsRegistered = WebViewHost.IsWebView2Available();
            InitializeSession();
            return true;
        }

        /// <summary>
        /// Copies identity values into ActivationKey, makes sure the user folders and seed database
        /// exist, initialises the key and stores its DeviceId as AppState.SelectedCountry. Always
        /// returns true.
        /// </summary>
        public static bool InitializeSession()
        {
            ActivationKey.ProductCode = AppState.BaseUrl;
            ActivationKey.KeySalt = AppState.AuthorId;
            ActivationKey.ProductName = AppState.RegistryFolderName;
            ActivationKey.LicenseOwner = AppState.ExamMode;
            ActivationKey.ProductEdition = AppState.SupportPhone;
            ActivationKey.KeyAlphabet = StringTable.wtg();
            if(StringTable.wtg().Length<30)
            {
                Application.Exit();
            }
            // Runs before the key and the logger are initialised, so the user folder and database
            // already exist when they start.
            EnsureUserDirectories();
            ActivationKey.InitializeKey();
            AppState.SelectedCountry = ActivationKey.DeviceId;
            AppState.LoadCurrencyAndCountryData();
            new ErrorLogger().WriteSessionInfo();
            return true;
        }

        /// <summary>
        /// Compares against ActivationKey.ValidKey, so it belongs after InitializeSession. The
        /// stored key comes from KeyStore, falls back to a StringTable default, and calls
        /// AppState.LoadStoredKey when the result is still null or empty. A registered install
        /// without a saved license gets one written.
        /// </summary>
        public static void CheckActivation()
        {
            AppState.StoredKey = KeyStore.ifg();
            if (AppState.StoredKey == null)
                AppState.StoredKey = StringTable.GetString3();
              if(String.IsNullOrEmpty(AppState.StoredKey))
            {
                AppState.LoadStoredKey();
            }
            AppState.IsRegistered = (AppState.StoredKey == ActivationKey.ValidKey);
            if (AppState.IsRegistered && !AppState.HasStoredLicense())
                AppState.SaveLicenseKey();
        }

        /// <summary>
        /// The seed database is copied only when UserDataFile is absent, so existing user data is
        /// never overwritten.
        /// </summary>
        public static void EnsureUserDirectories()
        {
            if (!Directory.Exists(UserDataDir))
                Directory.CreateDirectory(UserDataDir);
            if (!File.Exists(UserDataFile))
                File.Copy(StringHelpers.CombinePaths(new string[] { Application.StartupPath, AppState.DataFolderName, StringTable.wwf() }), UserDataFile);
        }
   
    
        /// <summary>
        /// Formats each argument into its own StringTable template, then places the three results
        /// into an outer template in the order x, y, z.
        /// </summary>
        public static string FormatTemplate(string x, string y, string z)
        {
            string deviceData = string.Format(StringTable.wxf(), x);
            string deviceIdentifier = string.Format(StringTable.wxg(), y);
            string deviceCode = string.Format(StringTable.wxh(), z);
            return string.Format(StringTable.wxi(), deviceData, deviceIdentifier, deviceCode);
        }
        /// <summary>
        /// Loads just enough configuration to find UserDataDir and, when that folder exists, shows
        /// a dialog whose confirm callback deletes it; any exception is swallowed.
        /// </summary>
        public static void PromptCacheReset()
        {
            try
            {
                LoadServerConfig();
                if (Directory.Exists(UserDataDir))
                {
                    PopupDialog feedbackForm = new PopupDialog(AppState.LogoImage);
                    feedbackForm.ShowMessage(string.Format(StringTable.wxj(), AppState.BuildBaseUrl()), StringTable.wxk(), StringTable.wxl(), StringTable.wxm(), null, (o, e) => { DeleteUserData(); });
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Removes the whole user folder recursively, including the database and the profile photo;
        /// the next EnsureUserDirectories call recopies the seed database.
        /// </summary>
        public static void DeleteUserData()
        {
            if (Directory.Exists(UserDataDir))
            {
                Directory.Delete(UserDataDir, true);
            }
        }

    

        /// <summary>
        /// Returns at once when UserDataDir does not exist, and swallows any exception raised
        /// inside.
        /// </summary>
        public static void LogException(Exception x)
        {
            try
            {
                if (!Directory.Exists(UserDataDir))
                {
                    return;
                }
                if (x != null)
                {
                    if (x.Message != null)
                    {
                        string msg = x.Message;
                        if (x.InnerException != null && x.InnerException.Message != null)
                        {
                            msg += StringTable.tkl() + x.InnerException.Message;
                        }
                        if (x.StackTrace != null)
                        {
                            msg += StringTable.suc() + x.StackTrace;
                        }
                    }
                }
            }
            catch
            {

            }
        }

      
        /// <summary>
        /// Reads the reduced configuration so BuildBaseUrl has its values, then shows a message
        /// box; any failure is ignored.
        /// </summary>
        public static void ShowStartupError()
        {
            try
            {
      
                LoadServerConfig();
       
                MessageBox.Show(StringTable.wxn() + AppState.BuildBaseUrl() + StringTable.wxo(), AppState.BuildBaseUrl());
            }
            catch
            {
            }
        }



    }
}
