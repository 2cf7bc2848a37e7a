/*
 * Holds the application's global settings as static fields and derives file paths, registry
 * entries, prices and rendered HTML from them. Static initializers run in textual order, so each
 * path is built from the folder names declared above it, and the logo and icon are loaded as soon
 * as the class is first used. LoadCurrencyAndCountryData must run before any price or placeholder
 * method, because those read CurrencyByCode and the current user's country. The registry methods
 * all open the same per-user key built from StringTable.GetString3200() and RegistryFolderName.
 * The HTML methods swap fixed URL markers in templates for local hosts, paths or content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Drawing;
using ZenteVia.Properties;
using System.Linq;
using App.Controls;
using Chat;

namespace App.Navigation
{
    /// <summary>
    /// Static only: every member is shared process-wide, so a value set by one caller is what every
    /// later caller sees.
    /// </summary>
    class AppState
    {
        //GENERAL
        public static string BaseUrl = "";
        /// <summary>
        /// Compared case-insensitively by the IsRegion methods, so its value also selects
        /// region-specific behaviour.
        /// </summary>
        public static string AuthorId = "";

        public static string RegistryFolderName = "";
        public static string ExamMode = "";
        public static string Password = "";
        public static string ProductTitle = "";
        /// <summary>
        /// Not a short name as the field name suggests: the initial value is a URL, and it fills a
        /// placeholder in ApplyPlaceholders.
        /// </summary>
        public static string ProductShortName = "https://ZenteViaCBT.com";
        public static string ProductVersion = "0";
        public static string PrimaryColor = "";

        public static string SecondaryColor = "";
        public static string MenuColor = "";
        public static string ApiEndpoint = "";
        public static string FacebookPage = "";
        public static string SupportEmail = "© DORBEDEX DORLATEC Limited";
        public static string SupportPhone = "";
        public static string UnitPriceText = "0.00";
        public static string SmsParserNumber = "";
        public static string ExamTitle = "";
        public static string WebsitePages = "";
        /// <summary>
        /// A semicolon-separated list; LoadCurrencyAndCountryData pulls the argument of each
        /// go('...') entry out of it into SmsSenderNumbers.
        /// </summary>
        public static string SmsNumberList = "https://www.facebook.com/1291284370943239";
        public static string ExtraData = StringTable.GetString3();
        public static string GuardianUrl = StringTable.GetString3();
        public static bool AllowPin = true;
        public static bool AllowBuy = true;
        public static bool AllowSalesPointPay = true;
        public static bool AllowCardPay = true;
        public static bool AllowBankPay = true;
        public static string ProductKey = StringTable.GetString3();
        public static int VersionNumber = 1;
        /// <summary>
        /// Filled only by appending in LoadCurrencyAndCountryData, and never cleared.
        /// </summary>
        public static List<string> SmsSenderNumbers = new List<string>();
        public static int RetryCount = 0;
        public static string ExamFolderName = StringTable.GetString3();
        public static string ExamFileName = StringTable.GetString3();
        public static bool HasExamFolder = false;
        public static string DataFolderName = StringTable.GetString2781();
        /// <summary>
        /// Must stay below DataFolderName: static initializers run in order, and a later position
        /// would combine an unset name.
        /// </summary>
        public static string DataFolderPath = StringHelpers.CombinePaths(new string[] { Application.StartupPath, DataFolderName });
        public static string ExamTitleText = StringTable.GetString870();
        public static string ExamVersion = StringTable.GetString3();
        public static string ExamRevision = StringTable.GetString3();
        public static string LogoFilePath = StringHelpers.CombinePaths(new string[] { Application.StartupPath, DataFolderName, StringTable.GetString3241() });
        public static string ThemeFilePath = StringHelpers.CombinePaths(new string[] { Application.StartupPath, DataFolderName, StringTable.GetString3242() });
        /// <summary>
        /// Uses the logo file in the data folder when it exists, otherwise the logo embedded in the
        /// resources.
        /// </summary>
        public static Image LogoImage = File.Exists(LogoFilePath) ? ImageExtensions.LoadImageFromFile(LogoFilePath) : Resources.tdlogo;
        /// <summary>
        /// Built from LogoImage, so it has to follow it; whichever logo source was chosen also
        /// becomes the window icon.
        /// </summary>
        public static Icon AppIcon = Icon.FromHandle(new Bitmap(LogoImage).GetHicon());
        public static string ImageFileName = StringTable.GetString3243();
        public static string ImageFilePath = StringHelpers.CombinePaths(new string[] { DataFolderPath, ImageFileName });
        public static string ResourceDirectory = StringHelpers.CombinePaths(new string[] { DataFolderPath, StringTable.GetString2909() });
        public static string DefaultLanguage = StringTable.GetString3244();
        public static string SettingsFileName = StringTable.GetString2960();
        public static string ConfigFileName = StringTable.GetString2962();
        public static string DatabaseFileName = StringTable.GetString2964();
        public static string LogFileName = StringTable.GetString2966();
        public static string TemplateFileName = StringTable.GetString3245();
        public static string OutputFileName = StringTable.GetString3246();
        public static string ExportFileName = StringTable.GetString3247();
        public static string CacheFolderName = StringTable.GetString3248();
        public static string CacheFolderPath = StringHelpers.CombinePaths(new string[] { DataFolderPath, CacheFolderName });
        public static string IndexFileName = StringTable.GetString3249();
        public static string IndexFilePath = StringHelpers.CombinePaths(new string[] { DataFolderPath, IndexFileName });
        public static string BackupFileName = StringTable.GetString3250();
        public static string BackupFilePath = StringHelpers.CombinePaths(new string[] { DataFolderPath, BackupFileName });
        public static string StatsFileName = StringTable.GetString3251();
        public static string StatsFilePath = StringHelpers.CombinePaths(new string[] { DataFolderPath, StatsFileName });
        public static string HistoryFilePath = StringHelpers.CombinePaths(new string[] { DataFolderPath, StringTable.GetString3252() });
        public static string ReportFileName = StringTable.GetString3253();
        public static string TemplateFolderPath = StringHelpers.CombinePaths(new string[] { DataFolderPath, StringTable.GetString2660() });
        public static string WebTemplatePath = StringHelpers.CombinePaths(new string[] { DataFolderPath, StringTable.GetString3254() });
        public static string ReportFolderPath = StringTable.GetString3();
        public static string ReportBuffer = StringTable.GetString3();
        public static string RegistryValueName = StringTable.GetString3();
        public static string InstallId = StringTable.GetString3();
        /// <summary>
        /// These flags start true or false only as defaults; LoadCurrencyAndCountryData overwrites
        /// most of them with real file and folder checks.
        /// </summary>
        public static bool HasImageFile = true;
        public static bool HasConfigFile = true;
        public static bool HasIndexFile = true;
        public static bool HasStatsFile = true;
        public static bool HasCacheFolder = false;
        public static bool HasTemplateFolder = false;
        public static string ArchiveFolderPath = StringTable.GetString3();
        public static string ArchiveFolderName = StringTable.GetString3255();
        public static Dictionary<string, string> ExtraSettings = new Dictionary<string, string>();
        public static bool IsDebugMode = true;
        /// <summary>
        /// Maps each country code from the embedded countries JSON to its country name in upper
        /// case.
        /// </summary>
        private static Dictionary<string, string> Countries = new Dictionary<string, string>();
        /// <summary>
        /// Keys are upper-cased JSON keys, so lookups in ConvertPrice and FormatLocalPrice must use
        /// upper-case text such as "NIGERIA".
        /// </summary>
        public static Dictionary<string, Currency> CurrencyByCode = new Dictionary<string, Currency>();
        public static string DefaultTitle = StringTable.GetString3256();
        public static string DefaultDescription = StringTable.GetString14();
        /// <summary>
        /// Group 1 of each match is treated as a file path by ReplaceEmbeddedFilePaths and
        /// InlineLinkedFiles, so the pattern must capture the path in its first group.
        /// </summary>
        public static Regex EmbeddedPathPattern = new Regex(StringTable.GetString3257());
        public const string Copyright = "© DORBEDEX DORLATEC Limited";
        /// <summary>
        /// Fixed registry path and value names; they must stay unchanged for earlier stored data to
        /// be found again.
        /// </summary>
        public const string RegistryBasePath = "SOFTWARE\\ZenteViaCBT";
        public const string RegistrySubKey = "regakp";

        public const string AkName = "ak";
        public const string PkName = "pk";
        public const string SystemInfoKey = "sinfo";
        public const string ScoreDataKey = "cscorebd";
        public const string ProductNameKey = "ProductName";
        public const string ProductShortNameKey = "ProductShortName";
        public const string ProductVersionKey = "ProductVersion";
        public const string AuthorIdKey = "AuthorID";
        public const string PasswordKey = "Password";
        public const string SupportEmailKey = "SupportEmailAddress";
        public const string SupportPhoneKey = "SupportPhoneNumber";
        public const string FacebookPageKey = "FacebookPage";
        public const string PrimaryColorKey = "PrimaryColor";
        public const string SecondaryColorKey = "SecondaryColor";
        public const string MenuColorKey = "MenuColor";
        public const string AboutKey = "About";
        public const string WebsitePagesKey = "WebsitePages";
        public const string SmsParserNumberKey = "SMSParserNumber";
        public const string ExamNameKey = "ExamName";
        public const string QuestionCountKey = "questioncount";
        public const string UnitPriceKey = "UnitPrice";
        public const string BankAccountKey = "BankAccount";
        public const string OfficeKey = "Office";
        public const string DownloadLinkKey = "DownloadLink";
        public const string AllowPinKey = "AllowPin";
        public const string AllowBuyKey = "AllowBuy";
        public const string AllowSalesPointPayKey = "AllowSalesPointPay";
        public const string AllowCardPayKey = "AllowCardPay";
        public const string AllowBankPayKey = "AllowBankPay";
        public static string SelectedCountry;
        public static string StoredKey;
        public static bool IsRegistered = false;
        public const string PcAppIdKey = "PCAppID";
        public const string RevisionKey = "Revision";
        public const string ExtraDataKey = "ExtraData";
        public const string GuardianUrlKey = "GuardianUrl";
        public const string ChannelUrlKey = "ChannelUrl";
        public static List<Dictionary<string, string>> CountryRecords;
        /// <summary>
        /// Bracketed tokens; ApplyPlaceholders does not use these, it matches its own
        /// hash-delimited lower-case forms.
        /// </summary>
        public const string TokenSupportPhone = "[SupportPhoneNumber]";
        public const string TokenSupportEmail = "[SupportEmailAddress]";
        public const string TokenSmsParserNumber = "[SMSParserNumber]";
        public const string TokenProductKey = "[ProductKey]";
        public const string TokenProductName = "[ProductName]";
        public const string TokenProductShortName = "[ProductShortName]";
        public const string TokenProductVersion = "[ProductVersion]";
        public const string TokenExamName = "[ExamName]";
        public const string TokenUnitPrice = "[UnitPrice]";
        public const string TokenDevice = "[Device]";
        public const string TokenStates = "[States]";
        public const string TokenBankAccount = "[BankAccount]";
        public const string TokenOffice = "[Office]";
        public const string TokenDownloadLink = "[DownloadLink]";
        public const string TokenTermsAndConditions = "[TermsAndConditions]";
        public static string CurrencyCache;
        public const string CurrencyResourceKey = "currency";
        public const string RateKey = "rate";
        public const string CountryKey = "country";
        public const string UnitedStatesName = "United States";
        public const string SvgExtension = "svg";
        /// <summary>
        /// Returns BaseUrl, or an empty string if it is null or empty, followed by a fixed
        /// separator string and RegistryFolderName.
        /// </summary>
        public static string BuildBaseUrl()
        {
            return (string.IsNullOrEmpty(BaseUrl) ? "" : BaseUrl) + StringTable.GetString49() + RegistryFolderName;
        }
        public static void LoadCurrencyAndCountryData()
        {
            // Sets ReportFolderPath to a path that already ends in a shortcut file name;
            // GetReportPath and GetSummaryPath then combine further names onto it.
            ReportFolderPath = Path.Combine(Application.StartupPath, DataFolderName, "ZenteVia.lnk");
            // Recreated rather than cleared, so a second call replaces the old rates instead of
            // mixing with them.
            CurrencyByCode = new Dictionary<string, Currency>();
            //setting the currency rates dictionary

            Dictionary<string, Dictionary<string, string>> param = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(Resources.currency);
            // Each entry must carry "currency" and "rate" keys; a missing key throws, and the rate
            // text is parsed with the current culture's number format.
            foreach (string key in param.Keys)
            {
                var innerDict = param[key];

                // Key upper-cased so later lookups are case-independent; a key appearing twice in
                // different cases keeps the last entry read.
                CurrencyByCode[key.ToUpper()] = new Currency(
                    innerDict["currency"],
                    key.ToUpper(),
                    Convert.ToDouble(innerDict["rate"])
                );
            }

            Countries = new Dictionary<string, string>();
            // Desconstruction of the JSON string into dictionary
            var countriesData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.countries);

            foreach (var kvp in countriesData)
            {
                // Names are stored in upper case to match the upper-case keys used for currency
                // lookups.
                Countries[kvp.Key] = kvp.Value.ToUpper();
            }
            // Runs only after CurrencyByCode is filled, because ApplyPlaceholders calls
            // FormatLocalPrice, which looks up a currency and needs a current user.
            ApiEndpoint = ApplyPlaceholders(ApiEndpoint);
            UiStrings.ProviderHeading = ApplyPlaceholders(UiStrings.ProviderHeading);
            UiStrings.ProviderFooter = ApplyPlaceholders(UiStrings.ProviderFooter);
            UiStrings.ProviderLabel = ApplyPlaceholders(UiStrings.ProviderLabel);
            // Replaces the default flags with what is really on disk at this point; files created
            // later are not reflected until this method runs again.
            HasImageFile = File.Exists(ImageFilePath);
            HasIndexFile = File.Exists(IndexFilePath);
            HasStatsFile = File.Exists(StatsFilePath);
            HasConfigFile = File.Exists(StringHelpers.CombinePaths(new string[] { ResourceDirectory, SettingsFileName }));
            ArchiveFolderPath = StringHelpers.CombinePaths(new string[] { Application.StartupPath, DataFolderName, ArchiveFolderName });
            // Checks the archive folder, but stores the result in HasCacheFolder.
            HasCacheFolder = Directory.Exists(ArchiveFolderPath);
            HasTemplateFolder = Directory.Exists(TemplateFolderPath);
            //WEBSITE PAGES
            foreach (var x in Regex.Split(SmsNumberList, ";"))
            {
                // Skips the empty pieces that a trailing or doubled semicolon produces.
                if (!string.IsNullOrEmpty(x))
                {
                    // Captures the text between the quotes of go('...') with any spaces around it,
                    // ignoring case; for example "go( '0801' )" adds "0801". Entries without that
                    // form are ignored.
                    var m = Regex.Match(x, @"go\(\s*\'(.*)\'\s*\)", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        SmsSenderNumbers.Add(m.Groups[1].Value);
                    }
                }
            }

            HasExamFolder = StringHelpers.IsWholeMatch(ExamFolderName);
            // Runs last so ProductKey and RegistryFolderName are already set when the registry
            // value name is built.
            EnsureInstallId();

        }
        /// <summary>
        /// Gives each installation a persistent ID, read from the registry if one exists and
        /// generated and stored otherwise.
        /// </summary>
        public static void EnsureInstallId()
        {
            // Keeps only ASCII letters and digits, so a ProductKey of "AB-12_c" gives the value
            // name "AB12c".
            RegistryValueName = Regex.Replace(ProductKey, @"[^a-zA-Z0-9]", "");
            // CreateSubKey opens the key when it exists and creates it otherwise, so a first run
            // works without setup.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(StringTable.GetString3200());
            RegistryKey key1 = key.CreateSubKey(RegistryFolderName);
            // A missing or empty value counts as no ID: a new one is 32 random characters followed
            // by the current Unix time in seconds, and it is saved so later runs read the same ID.
            if (key1.GetValue(RegistryValueName) == null || string.IsNullOrEmpty(key1.GetValue(RegistryValueName).ToString()))
            { InstallId = EnumerableExtensions.RandomString(32) + FormatHelper.NowInUnixSeconds().ToString(); key1.SetValue(RegistryValueName, InstallId, RegistryValueKind.String); }
            else InstallId = key1.GetValue(RegistryValueName).ToString();
            key1.Close(); key.Close();
            key1.Dispose(); key.Dispose();
        }
        /// <summary>
        /// Value name under which the license key is stored, e.g. ProductKey "P1" gives "P1AZ"; it
        /// is shared by SaveLicenseKey, HasStoredLicense and LoadStoredKey.
        /// </summary>
        static string LicenseValueName()
        {
            return ProductKey + "AZ";
        }
        /// <summary>
        /// Writes the activation key from KeyStore under LicenseValueName(); any exception,
        /// including from KeyStore, makes it return false instead of throwing.
        /// </summary>
        public static bool SaveLicenseKey()
        {
            try
            {
                var ik = KeyStore.GetActivationKey();
                RegistryKey key = Registry.CurrentUser.CreateSubKey(StringTable.GetString3200());
                RegistryKey key1 = key.CreateSubKey(RegistryFolderName);
                var N = LicenseValueName();
                key1.SetValue(N, ik, RegistryValueKind.String);
                key1.Close(); key.Close();
                key1.Dispose(); key.Dispose();
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// True only if the value exists and is non-empty; any registry error yields false. It does
        /// not check that the stored key is valid.
        /// </summary>
        public static bool HasStoredLicense()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(StringTable.GetString3200());
                RegistryKey key1 = key.CreateSubKey(RegistryFolderName);
                var N = LicenseValueName();
                bool x = key1.GetValue(N) != null && !string.IsNullOrEmpty(key1.GetValue(N).ToString());
                key1.Close(); key.Close();
                key1.Dispose(); key.Dispose();
                return x;
            }
            catch { return false; }
        }
        /// <summary>
        /// Sets StoredKey only when a stored, non-empty value passes ActivationKey.TryActivate;
        /// otherwise StoredKey keeps its previous value, and exceptions are swallowed.
        /// </summary>
        public static void LoadStoredKey()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(StringTable.GetString3200());
                RegistryKey key1 = key.CreateSubKey(RegistryFolderName);
                var N = LicenseValueName();
                // Each early return closes both keys first, since the closing lines at the end are
                // skipped.
                if (key1.GetValue(N) == null) { key1.Close(); key.Close(); key1.Dispose(); key.Dispose(); return; }
                var I = key1.GetValue(N).ToString();
                if (string.IsNullOrEmpty(I)) { key1.Close(); key.Close(); key1.Dispose(); key.Dispose(); return; }
                if (ActivationKey.TryActivate(I)) { StoredKey = I; }
                key1.Close(); key.Close();
                key1.Dispose(); key.Dispose();
            }
            catch { }
        }
        /// <summary>
        /// Replaces each hash-delimited placeholder, case-insensitively, with the value at the same
        /// index in the second array, so both arrays must keep the same length and order.
        /// </summary>
        public static string ApplyPlaceholders(string text)
        {
            int s;
            int.TryParse(UnitPriceText, out s);
            string[] keys1 = new string[] { "#supportphonenumber#", "#supportemailaddress#", "#productkey#", "#productname#", "#productshortname#", "#productversion#", "#examname#", "#unitprice#", "#device#", "#states#", "#bankaccount#", "#office#", "#downloadlink#", "#tortcu#", "#tortcl#" };
            // FormatLocalPrice is evaluated here on every call, so this method throws if there is
            // no current user or if UnitPriceText cannot be parsed.
            string[] keys2 = new string[] { UiStrings.ProviderLabel, ProductTitle, ProductShortName, SupportEmail, SelectedCountry, BaseUrl, AuthorId, RegistryFolderName, FormatLocalPrice(), SupportPhone, SmsParserNumber, string.Join(",", StringHelpers.SplitConfiguredList()), SmsNumberList, ExtraData, GuardianUrl };
            for (int i = 0; i < keys1.Length; i++)
            {
                string key = keys1[i];
                string value = keys2[i];
                // The placeholder is escaped so it matches as plain text; the replacement value is
                // still read as a regex substitution pattern, so a "$" in it has special meaning.
                text = Regex.Replace(text, Regex.Escape(key), value, RegexOptions.IgnoreCase);
            }
            return text;
        }

        /// <summary>
        /// Order matches GetCountryCodes only because both read the same unchanged dictionary.
        /// </summary>
        public static string[] GetCountryNames()
        {
            return Countries.Values.ToArray();
        }
        public static string[] GetCountryCodes()
        {
            return Countries.Keys.ToArray();
        }
        public static ZenteVia.UserTable CurrentUser()
        {
            return UserRepository.GetCurrentUser();
        }
        public static bool IsNigerianUser()
        {
            return UserRepository.GetCurrentUser().IsUserNigerian();
        }
        public static bool IsGhanaianUser()
        {
            return CurrentUser().IsUserGhanaian();
        }
        /// <summary>
        /// Parses UnitPriceText with the current culture and converts it with the currency of the
        /// user's country; an empty country means "NIGERIA", and an unknown one falls back to the
        /// "UNITED STATES" entry, which must exist or the lookup throws.
        /// </summary>
        public static double ConvertPrice()
        {
            double ld = double.Parse(UnitPriceText);
            var ct = CurrentUser().Country;
            if (string.IsNullOrEmpty(ct))
            {
                ct = "NIGERIA";
            }
            Currency cl;
            if (CurrencyByCode.ContainsKey(ct))
            {
                cl = CurrencyByCode[ct];
            }
            else
            {
                cl = CurrencyByCode["UNITED STATES"];
            }
            return cl.ConvertToLocal(ld);
        }
        /// <summary>
        /// Same country and fallback rules as ConvertPrice, but returns the price as formatted
        /// currency text.
        /// </summary>
        public static string FormatLocalPrice()
        {
            var ld = double.Parse(UnitPriceText);
            var ct = CurrentUser().Country;
            if (string.IsNullOrEmpty(ct))
            {
                ct = "NIGERIA";
            }
            Currency cl;
            if (CurrencyByCode.ContainsKey(ct))
            {
                cl = CurrencyByCode[ct];
            }
            else
            {
                cl = CurrencyByCode["UNITED STATES"];
            }
            return cl.FormatAmount(ld);
        }
        /// <summary>
        /// The four region checks compare AuthorId case-insensitively with a fixed name each; an
        /// empty AuthorId matches none.
        /// </summary>
        public static bool IsRegionA()
        {
            return AuthorId.Equals("xbox", StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsRegionB()
        {
            return AuthorId.Equals("nswitch", StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsRegionC()
        {
            return AuthorId.Equals("psp", StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsRegionD()
        {
            return AuthorId.Equals("playstation", StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsRegionAOrB()
        {
            return IsRegionA() || IsRegionB();
        }
        public static bool IsAnyRegion()
        {
            return IsRegionA() || IsRegionB() || IsRegionC() || IsRegionD();
        }
        /// <summary>
        /// Identical to IsRegionD.
        /// </summary>
        public static bool IsRegionDOnly()
        {
            return IsRegionD();
        }
        /// <summary>
        /// Builds the values used to fill templates; StoredKey is null here unless LoadStoredKey
        /// has accepted a key.
        /// </summary>
        public static Dictionary<string, string> BuildTemplateValues()
        {
            return new Dictionary<string, string>
            {
                ["platform"] = AuthorId,
                ["examName"] = SelectedCountry,
                ["productName"] = RegistryFolderName,
                ["productVersion"] = StoredKey,
                ["PCAppID"] = ProductKey,
                ["referencedDevice"] = Chat.DeviceInfo.GetInstance().DeviceFingerprint + AuthorId + RegistryFolderName
            };
        }
        /// <summary>
        /// For example, RegistryFolderName "cbt" with VersionNumber 1 gives "cbt_1".
        /// </summary>
        public static string BuildVersionedKey()
        {
            return RegistryFolderName + "_" + VersionNumber;
        }
        /// <summary>
        /// Reads from the Txt subfolder of the data folder; returns null, not an empty string, when
        /// the file is missing.
        /// </summary>
        public static string ReadDataFile(string file)
        {
            string filePath = Path.Combine(DataFolderPath, "Txt", file);
            if (File.Exists(filePath)) return File.ReadAllText(filePath);
            return null;
        }
        /// <summary>
        /// Starts with the current user's name in upper case, then appends the stored JSON list and
        /// drops exact duplicates, keeping the first occurrence. Bad or null JSON is ignored and
        /// the list holds only the user name.
        /// </summary>
        public static List<string> LoadNameList()
        {
            List<string> list = new List<string>();
            list.Add(UserRepository.GetCurrentUser().Name.ToUpper());
            var sr = KeyStore.ReadNameList();
            if (!string.IsNullOrEmpty(sr))
            {
                try
                {
                    List<string> pp = JsonConvert.DeserializeObject<List<string>>(sr);
                    list.AddRange(pp);
                    list = list.Distinct().ToList();
                    pp.Sort();
                }
                catch { }
            }
            return list;
        }
        /// <summary>
        /// Example: stored ["BOB"], user "alice", p "bob" gives ["ALICE","BOB"], which is sorted
        /// and written back, so the current user's name is saved too.
        /// </summary>
        public static List<string> AddAndPersistEntry(string p)
        {
            var yq = LoadNameList();
            yq.Add(p.ToUpper());
            var y = yq.Distinct().ToList();
            y.Sort();
            KeyStore.WriteNameList(JsonConvert.SerializeObject(y));
            return y;
        }
        public static bool IsTemplateFolderPresent()
        {
            return Directory.Exists(TemplateFolderPath);
        }
        /// <summary>
        /// Path.Combine returns t unchanged when t is a rooted path.
        /// </summary>
        public static string ResolveSharedPath(string t)
        {
            return Path.Combine(AppState2.ExportDir, t);
        }
        /// <summary>
        /// Takes a HTML string to get the different directories pointed to
        /// it is needed to get the URI path right for webview2 to load these paths
        /// </summary>
        public static string ReplaceEmbeddedFilePaths(string html)
        {
            //converting the full physical path to virtual host path
            html = EmbeddedPathPattern.Replace(html, match =>
            {
                var fullPath = match.Groups[1].Value;
                var replPath = fullPath.Replace(DataFolderPath, "https://zentevia.com/" + DataFolderName)
                .Replace("file:///", "");
                return match.Value.Replace(fullPath, replPath);
            });

            return html;
        }
        public static string InlineLinkedFiles(string html)
        {
            //converting the full physical path to all the files in the HTML inline
            html = EmbeddedPathPattern.Replace(html, match =>
            {
                // A match whose path is not an existing file is returned unchanged, so the link
                // stays as it was.
                var fullPath = match.Groups[1].Value;
                if (!File.Exists(fullPath))
                {
                    return match.Value;
                }
                // The file contents are inlined as Base64 text in place of the path.
                var replacementString = ImageExtensions.FileToBase64(fullPath, true);
                return match.Value.Replace(fullPath, replacementString);
            });

            return html;
        }

        public static string RenderTemplate(string html, bool isEncoding = true)
        {
            // Registered mode rewrites file paths to the virtual host and uses the full template;
            // otherwise the page goes into the web browser template with its paths untouched.
            var isIn = AppState2.IsRegistered;
            html = isIn ? ReplaceEmbeddedFilePaths(html) : html;
            var w = (isIn ? Resources.cbt_html_template : Resources.cbt_html_webbrowser_template);


            string encode = GetDefaultFooter();
            // Replacement order matters: the content URL and config marker are swapped first, then
            // the remaining base-URL prefixes, and the page body goes in last so its own text is
            // never rewritten.
            var s = w.Replace("https://ZenteViaCBT.com/content", GetSiteName())
                .Replace("content/ZenteVia.exe.config", encode);
            // The lookahead skips the $Content marker so it survives until the body is inserted on
            // the next line.
            s = Regex.Replace(s, @"https://ZenteViaCBT\.com/(?!\$Content)", m => isIn ? "https://zenteviacbt.local/" : WebTemplatePath);
            s = s.Replace("https://ZenteViaCBT.com/$Content", html);
            return s;
        }
        /// <summary>
        /// Same replacement steps as RenderTemplate, but on the given text instead of a stored
        /// template; lyrics fill the content marker and no file paths are rewritten.
        /// </summary>
        public static string RenderTemplateText(string html, string lyrics = "")
        {
            var isIn = AppState2.IsRegistered;
            var encode = GetDefaultFooter();
            html = html.Replace("https://ZenteViaCBT.com/content", GetSiteName());
            html = html.Replace("content/ZenteVia.exe.config", encode);
            html = Regex.Replace(html, @"https://ZenteViaCBT\.com/(?!\$Content)", m => isIn ? "https://zenteviacbt.local/" : WebTemplatePath);
            html = html.Replace("https://ZenteViaCBT.com/$Content", lyrics);
            return html;
        }
        public static string GetReportPath()
        {
            string shortcutPath = Path.Combine(ReportFolderPath, "ZenteVia.lnk");
            return shortcutPath;
        }
        public static string GetSummaryPath()
        {
            string shortcutPath = Path.Combine(ReportFolderPath, "instru.lnk");
            return shortcutPath;
        }
        /// <summary>
        /// File.ReadAllText throws if the file does not exist.
        /// </summary>
        public static string ReadConfigText()
        {
            return File.ReadAllText(Path.Combine(ReportFolderPath, "exam.rtf"));
        }
        public static string GetSiteName()
        {
            return "https://zentevia.local/content/";
        }
        public static string GetDefaultFooter()
        {
            return "content/ZenteVia.exe.config";
        }
        /// <summary>
        /// Case-insensitive comparison with a fixed code; the default empty ExamMode gives false.
        /// </summary>
        public static bool IsExamMode()
        {
            return ExamMode.Equals("NBRSA", StringComparison.OrdinalIgnoreCase);
        }
    }
}
