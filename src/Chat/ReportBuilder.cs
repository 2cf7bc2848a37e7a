/*
 * Assembles large text blobs by joining table strings with app state. Three message builders
 * combine a lecture entry's folder, flat name, optional category and checksum with caller text,
 * and two of them also add a question's display text. BuildUrl and BuildFullReport instead fill a
 * format template. All five pass through AppendScripts, which brackets the graph, chart and map
 * script text from MarkupRenderer. Some then append JSON for globals, the catalog summary and the
 * name list, each after the same separator string.
 */
using System.Collections.Generic;

namespace Chat
{
    class ReportBuilder
    {
        /// <summary>
        /// Category and checksum each become a wrapped segment only when present, and the default
        /// string otherwise; Folder is dereferenced, so an entry without one throws. The catalog
        /// and name-list scripts end the message.
        /// </summary>
        public static string BuildMessage(Admissions.LectureEntry x, string y)
        {
            string category = App.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Category))
            {
                category = App.StringTable.GetString2170() + x.Category + App.StringTable.GetString2171();
            }
            string checksum = App.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Checksum))
            {
                checksum = App.StringTable.GetString2172() + x.Checksum + App.StringTable.GetString2173();
            }

            string scripts = AppendScripts(App.StringTable.GetString3());
            return App.StringTable.GetString2174() + App.Navigation.AppState.DefaultTitle + App.StringTable.GetString2175() + y + App.StringTable.GetString2176() + x.Folder.Name + App.StringTable.GetString2177() + x.FlatName() + App.StringTable.GetString864() + category + App.StringTable.GetString49() + checksum + App.StringTable.GetString49() + scripts + App.StringTable.GetString2178() + App.StringTable.GetString507() + BuildCatalogScript() + App.StringTable.GetString507() + BuildNameListScript();
        }
        /// <summary>
        /// Like BuildMessage, but it inserts the question's display text after the caller's text
        /// and places the checksum segment after the scripts; no catalog or name list is appended.
        /// </summary>
        public static string BuildFormattedMessage(Admissions.LectureEntry x, App.Navigation.Question y, string z)
        {
            string category = App.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Category))
            {
                category = App.StringTable.GetString2179() + x.Category + App.StringTable.GetString2171();
            }
            string checksum = App.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Checksum))
            {
                checksum = App.StringTable.GetString2172() + x.Checksum + App.StringTable.GetString2173();
            }
            string scripts = AppendScripts(App.StringTable.GetString3());
            return App.StringTable.GetString2174() + App.Navigation.AppState.DefaultTitle + App.StringTable.GetString2175() + z + App.StringTable.GetString2180() + y.ToDisplayText(App.StringTable.GetString507()) + App.StringTable.GetString2181() + x.Folder.Name + App.StringTable.GetString2177() + x.FlatName() + App.StringTable.GetString864() + category + App.StringTable.GetString49() + scripts + App.StringTable.GetString2182() + checksum + App.StringTable.GetString2183();
        }
        /// <summary>
        /// Same layout as BuildFormattedMessage, differing only in the table strings around the
        /// question, scripts and checksum.
        /// </summary>
        public static string BuildSecondaryMessage(Admissions.LectureEntry x, App.Navigation.Question y, string z)
        {
            string category = App.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Category))
            {
                category = App.StringTable.GetString2179() + x.Category + App.StringTable.GetString2171();
            }
            string checksum = App.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Checksum))
            {
                checksum = App.StringTable.GetString2184() + x.Checksum + App.StringTable.GetString2173();
            }
            string scripts = AppendScripts(App.StringTable.GetString3());
            return App.StringTable.GetString2174() + App.Navigation.AppState.DefaultTitle + App.StringTable.GetString2175() + z + App.StringTable.GetString2180() + y.ToDisplayText(App.StringTable.GetString507()) + App.StringTable.GetString2185() + x.Folder.Name + App.StringTable.GetString2177() + x.FlatName() + App.StringTable.GetString864() + category + App.StringTable.GetString49() + scripts + App.StringTable.GetString2186() + checksum + App.StringTable.GetString2187();
        }
        public static string BuildUrl(string x, string y, string z)
        {
            // Template slots: {0} is the app title and {1} to {3} are the three arguments in
            // order.
            string result = System.String.Format(App.StringTable.GetString2188(), App.Navigation.AppState.DefaultTitle, x, y, z);
            // The extra text is added only when the region check holds, and before the scripts.
            if (App.Navigation.AppState.IsRegionDOnly())
            {
                result += App.StringTable.GetString2189();
            }

            result = AppendScripts(result);
            result += App.StringTable.GetString2190();
            return result;
        }
        public static string BuildFullReport(string x, string y)
        {
            // Template slots: {0} is the app title and {1} and {2} are the arguments; globals,
            // catalog and name list follow, each after the same separator.
            string result = System.String.Format(App.StringTable.GetString2191(), App.Navigation.AppState.DefaultTitle, x, y);
            if (App.Navigation.AppState.IsRegionDOnly())
            {
                result += App.StringTable.GetString2189();
            }

            result = AppendScripts(result);
            result = result + App.StringTable.GetString507() + BuildGlobals();
            result = result + App.StringTable.GetString507() + BuildCatalogScript();
            result = result + App.StringTable.GetString507() + BuildNameListScript();
            return result;
        }
        private static string AppendScripts(string x)
        {
            // Each script is preceded by the separator, and the three sit between an opening and a
            // closing string; the drawing script is not included.
            x += App.StringTable.GetString2192();
            x = x + App.StringTable.GetString507() + MarkupRenderer.GetGraphScript();
            x = x + App.StringTable.GetString507() + MarkupRenderer.GetChartScript();
            x = x + App.StringTable.GetString507() + MarkupRenderer.GetMapScript();
            x += App.StringTable.GetString2193();
            return x;
        }
        private static string BuildGlobals()
        {
            string prefix = App.StringTable.GetString2194();
            Dictionary<string, string> values = new Dictionary<string, string>();
            values[App.StringTable.GetString2195()] = App.StringTable.GetString2196();
            values[App.StringTable.GetString2197()] = App.Navigation.AppState.BaseUrl;
            values[App.StringTable.GetString2198()] = App.Navigation.AppState.RegistryFolderName;
            values[App.StringTable.GetString2199()] = App.Navigation.AppState.VersionNumber.ToString();
            values[App.StringTable.GetString2200()] = App.Navigation.AppState.SelectedCountry;
            // Optional values are added only when non-empty, so otherwise their keys are absent
            // from the JSON.
            if (!string.IsNullOrEmpty(App.Navigation.AppState.GuardianUrl))
            {
                values[App.StringTable.GetString2201()] = App.Navigation.AppState.GuardianUrl;
            }
            if (!string.IsNullOrEmpty(App.Navigation.AppState.ExtraData))
            {
                values[App.StringTable.GetString2202()] = App.Navigation.AppState.ExtraData;
            }
            // ProductShortName is stored under two different keys.
            values[App.StringTable.GetString2203()] = App.Navigation.AppState.ProductShortName;
            values[App.StringTable.GetString2204()] = App.Navigation.AppState.ProductTitle;
            values[App.StringTable.GetString2205()] = App.Navigation.AppState.ProductShortName;
            values[App.StringTable.GetString2206()] = App.Navigation.AppState.FormatLocalPrice();
            values[App.StringTable.GetString2207()] = App.StringTable.GetString2208();
            values[App.StringTable.GetString2209()] = App.StringTable.GetString2210();
            values[App.StringTable.GetString2211()] = App.Navigation.AppState.ApplyPlaceholders(App.Navigation.UiStrings.ProviderLabel);
            values[App.StringTable.GetString2212()] = App.Navigation.AppState.ExamTitle;
            // Json.NET writes the dictionary as a JSON object whose keys are the table strings.
            return prefix + App.StringTable.GetString507() + Newtonsoft.Json.JsonConvert.SerializeObject(values);
        }
        private static string BuildCatalogScript()
        {
            string script = App.StringTable.GetString2213();
            // Values are object-typed, so each summary is serialized in the shape of its own type.
            Dictionary<string, object> values = new Dictionary<string, object>();
            App.Navigation.ExamCatalog catalog = App.Navigation.ExamCatalog.GetShared();
            values[App.StringTable.GetString2214()] = catalog.ToSummary();
            // When the template folder is present, an extra script piece is added and the active
            // content summary goes under a second key; the JSON comes after the closing text.
            if (App.Navigation.AppState.IsTemplateFolderPresent())
            {
                script += App.StringTable.GetString2215();
                values[App.StringTable.GetString2216()] = App.Navigation.AppServices.GetActiveContent().BuildSummary();
            }
            script += App.StringTable.GetString2217();
            script += Newtonsoft.Json.JsonConvert.SerializeObject(values);
            return script;
        }
        private static string BuildNameListScript()
        {
            // The name list is serialized to JSON after a fixed prefix.
            return App.StringTable.GetString2218() + Newtonsoft.Json.JsonConvert.SerializeObject(App.Navigation.AppState.LoadNameList());
        }
    }
}
