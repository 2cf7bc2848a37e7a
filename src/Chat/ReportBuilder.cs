using System.Collections.Generic;

namespace Chat
{
    /// <summary>
    /// Builds page HTML and scripts by joining table strings; the order of the pieces is the page
    /// order.
    /// </summary>
    class ReportBuilder
    {
        public static string BuildMessage(Admissions.LectureEntry x, string y)
        {
            string category = Localization.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Category()))
            {
                category = Localization.StringTable.GetString2170() + x.Category() + Localization.StringTable.GetString2171();
            }
            string checksum = Localization.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Checksum()))
            {
                checksum = Localization.StringTable.GetString2172() + x.Checksum() + Localization.StringTable.GetString2173();
            }

            // Each page gets the graph, chart and map scripts but never the drawing script.
            string scripts = AppendScripts(Localization.StringTable.GetString3());
            return Localization.StringTable.GetString2174() + App.Navigation.AppState.DefaultTitle + Localization.StringTable.GetString2175() + y + Localization.StringTable.GetString2176() + x.Folder().Name() + Localization.StringTable.GetString2177() + x.FlatName() + Localization.StringTable.GetString864() + category + Localization.StringTable.GetString49() + checksum + Localization.StringTable.GetString49() + scripts + Localization.StringTable.GetString2178() + Localization.StringTable.GetString507() + BuildCatalogScript() + Localization.StringTable.GetString507() + BuildNameListScript();
        }
        /// <summary>
        /// Question pages use a different category prefix from BuildMessage and place the checksum
        /// after the scripts.
        /// </summary>
        public static string BuildFormattedMessage(Admissions.LectureEntry x, App.Navigation.Question y, string z)
        {
            string category = Localization.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Category()))
            {
                category = Localization.StringTable.GetString2179() + x.Category() + Localization.StringTable.GetString2171();
            }
            string checksum = Localization.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Checksum()))
            {
                checksum = Localization.StringTable.GetString2172() + x.Checksum() + Localization.StringTable.GetString2173();
            }
            string scripts = AppendScripts(Localization.StringTable.GetString3());
            return Localization.StringTable.GetString2174() + App.Navigation.AppState.DefaultTitle + Localization.StringTable.GetString2175() + z + Localization.StringTable.GetString2180() + y.ToDisplayText(Localization.StringTable.GetString507()) + Localization.StringTable.GetString2181() + x.Folder().Name() + Localization.StringTable.GetString2177() + x.FlatName() + Localization.StringTable.GetString864() + category + Localization.StringTable.GetString49() + scripts + Localization.StringTable.GetString2182() + checksum + Localization.StringTable.GetString2183();
        }
        public static string BuildSecondaryMessage(Admissions.LectureEntry x, App.Navigation.Question y, string z)
        {
            string category = Localization.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Category()))
            {
                category = Localization.StringTable.GetString2179() + x.Category() + Localization.StringTable.GetString2171();
            }
            string checksum = Localization.StringTable.GetString3();
            if (!string.IsNullOrEmpty(x.Checksum()))
            {
                // Differs from BuildFormattedMessage only in the checksum prefix and the strings
                // around the folder and checksum.
                checksum = Localization.StringTable.GetString2184() + x.Checksum() + Localization.StringTable.GetString2173();
            }
            string scripts = AppendScripts(Localization.StringTable.GetString3());
            return Localization.StringTable.GetString2174() + App.Navigation.AppState.DefaultTitle + Localization.StringTable.GetString2175() + z + Localization.StringTable.GetString2180() + y.ToDisplayText(Localization.StringTable.GetString507()) + Localization.StringTable.GetString2185() + x.Folder().Name() + Localization.StringTable.GetString2177() + x.FlatName() + Localization.StringTable.GetString864() + category + Localization.StringTable.GetString49() + scripts + Localization.StringTable.GetString2186() + checksum + Localization.StringTable.GetString2187();
        }
        public static string BuildUrl(string x, string y, string z)
        {
            string result = System.String.Format(Localization.StringTable.GetString2188(), App.Navigation.AppState.DefaultTitle, x, y, z);
            // The extra piece is added before the scripts so it precedes them on the page.
            if (App.Navigation.AppState.IsRegionDOnly())
            {
                result += Localization.StringTable.GetString2189();
            }

            result = AppendScripts(result);
            result += Localization.StringTable.GetString2190();
            return result;
        }
        public static string BuildFullReport(string x, string y)
        {
            string result = System.String.Format(Localization.StringTable.GetString2191(), App.Navigation.AppState.DefaultTitle, x, y);
            if (App.Navigation.AppState.IsRegionDOnly())
            {
                result += Localization.StringTable.GetString2189();
            }

            result = AppendScripts(result);
            result = result + Localization.StringTable.GetString507() + BuildGlobals();
            result = result + Localization.StringTable.GetString507() + BuildCatalogScript();
            result = result + Localization.StringTable.GetString507() + BuildNameListScript();
            return result;
        }
        private static string AppendScripts(string x)
        {
            x += Localization.StringTable.GetString2192();
            x = x + Localization.StringTable.GetString507() + MarkupRenderer.GetGraphScript();
            x = x + Localization.StringTable.GetString507() + MarkupRenderer.GetChartScript();
            x = x + Localization.StringTable.GetString507() + MarkupRenderer.GetMapScript();
            x += Localization.StringTable.GetString2193();
            return x;
        }
        /// <summary>
        /// Serialises app settings to JSON after a fixed prefix; optional keys are left out when
        /// empty, not sent as empty strings.
        /// </summary>
        private static string BuildGlobals()
        {
            string prefix = Localization.StringTable.GetString2194();
            Dictionary<string, string> values = new Dictionary<string, string>();
            values[Localization.StringTable.GetString2195()] = Localization.StringTable.GetString2196();
            values[Localization.StringTable.GetString2197()] = App.Navigation.AppState.BaseUrl;
            values[Localization.StringTable.GetString2198()] = App.Navigation.AppState.RegistryFolderName;
            values[Localization.StringTable.GetString2199()] = App.Navigation.AppState.VersionNumber.ToString();
            values[Localization.StringTable.GetString2200()] = App.Navigation.AppState.SelectedCountry;
            if (!string.IsNullOrEmpty(App.Navigation.AppState.GuardianUrl))
            {
                values[Localization.StringTable.GetString2201()] = App.Navigation.AppState.GuardianUrl;
            }
            if (!string.IsNullOrEmpty(App.Navigation.AppState.ExtraData))
            {
                values[Localization.StringTable.GetString2202()] = App.Navigation.AppState.ExtraData;
            }
            // Two keys take the product short name.
            values[Localization.StringTable.GetString2203()] = App.Navigation.AppState.ProductShortName;
            values[Localization.StringTable.GetString2204()] = App.Navigation.AppState.ProductTitle;
            values[Localization.StringTable.GetString2205()] = App.Navigation.AppState.ProductShortName;
            values[Localization.StringTable.GetString2206()] = App.Navigation.AppState.FormatLocalPrice();
            values[Localization.StringTable.GetString2207()] = Localization.StringTable.GetString2208();
            values[Localization.StringTable.GetString2209()] = Localization.StringTable.GetString2210();
            values[Localization.StringTable.GetString2211()] = App.Navigation.AppState.ApplyPlaceholders(App.Navigation.UiStrings.ProviderLabel);
            values[Localization.StringTable.GetString2212()] = App.Navigation.AppState.ExamTitle;
            return prefix + Localization.StringTable.GetString507() + Newtonsoft.Json.JsonConvert.SerializeObject(values);
        }
        private static string BuildCatalogScript()
        {
            string script = Localization.StringTable.GetString2213();
            Dictionary<string, object> values = new Dictionary<string, object>();
            App.Navigation.ExamCatalog catalog = App.Navigation.ExamCatalog.GetShared();
            values[Localization.StringTable.GetString2214()] = catalog.ToSummary();
            // The second catalog entry and its script line appear only when the template folder
            // exists.
            if (App.Navigation.AppState.IsTemplateFolderPresent())
            {
                script += Localization.StringTable.GetString2215();
                values[Localization.StringTable.GetString2216()] = App.Navigation.AppServices.GetActiveContent().Index.ToSummary();
            }
            script += Localization.StringTable.GetString2217();
            script += Newtonsoft.Json.JsonConvert.SerializeObject(values);
            return script;
        }
        private static string BuildNameListScript()
        {
            return Localization.StringTable.GetString2218() + Newtonsoft.Json.JsonConvert.SerializeObject(App.Navigation.AppState.LoadNameList());
        }
    }
}
