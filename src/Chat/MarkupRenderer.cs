/*
 * Turns tagged snippets in chat text into generated PNG images and replacement markup that points
 * at them. ProcessTags either expands graph, chart and map snippets in turn or rewrites the first
 * link match. Each expansion runs a regex whose matches go to a small renderer, which draws a
 * picture and saves it in the shared folder under a name built from a hash of the snippet. The
 * renderer returns replacement text, or a fallback string on failure. DeleteCachedFiles, which can
 * also run on a worker thread, removes files named in a text, and the script getters supply text
 * that ReportBuilder embeds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Chat
{
    class MarkupRenderer
    {
        public const string GraphTag = "[Graph]";
        public const string ChartTag = "[Chart]";
        public const string MapTag = "[Map]";
        public const string DiagramTag = "[Diagram]";
        /// <summary>
        /// Each pattern matches its name followed by func and a bracketed body with no inner square
        /// brackets, captured as group 1, plus any backticks and line breaks around it; for
        /// plotfunc[x] group 1 is x.
        /// </summary>
        public const string PlotFuncPattern = "[`\\r\\n]*plotfunc\\[([^\\[\\]]+)\\][`\\r\\n]*";
        public const string ChartFuncPattern = "[`\\r\\n]*chartfunc\\[([^\\[\\]]+)\\][`\\r\\n]*";
        public const string MapFuncPattern = "[`\\r\\n]*mapfunc\\[([^\\[\\]]+)\\][`\\r\\n]*";
        public const string DrawFuncPattern = "[`\\r\\n]*drawfunc\\[([^\\[\\]]+)\\][`\\r\\n]*";
        /// <summary>
        /// Accepts any lowercase word ending in func, such as drawfunc.
        /// </summary>
        public const string AnyFuncPattern = "[`\\r\\n]*[a-z]+func\\[([^\\[\\]]+)\\][`\\r\\n]*";
        /// <summary>
        /// The active patterns come from the string table; each renderer reads group 1 of its
        /// match, so these patterns need a capturing group.
        /// </summary>
        public static Regex GraphPattern = new Regex(App.StringTable.GetString2164());
        public static Regex ChartPattern = new Regex(App.StringTable.GetString2165());
        public static Regex MapPattern = new Regex(App.StringTable.GetString2166());
        public static Regex DrawPattern = new Regex(App.StringTable.GetString2167());
        public static Regex TagPattern = new Regex(App.StringTable.GetString2168());
        public static Regex LinkPattern = new Regex(App.StringTable.GetString2169());
        /// <summary>
        /// Shared across calls and filled on first use; ChartRenderer uses it only to reject chart
        /// types it does not list.
        /// </summary>
        private static Dictionary<string, string> chartTypes = new Dictionary<string, string>();
        private static Dictionary<string, string> GetChartTypes()
        {
            // Once filled, the same four entries are returned, so the table strings are read only
            // once.
            if (chartTypes.Count > 0)
            {
                return chartTypes;
            }
            chartTypes[App.StringTable.GetString1556()] = App.StringTable.GetString2150();
            chartTypes[App.StringTable.GetString1557()] = App.StringTable.GetString2151();
            chartTypes[App.StringTable.GetString1323()] = App.StringTable.GetString2152();
            chartTypes[App.StringTable.GetString2153()] = App.StringTable.GetString2154();
            return chartTypes;
        }
        public static string GetGraphScript()
        {
            return App.StringTable.GetString2155();
        }
        public static string GetChartScript()
        {
            return App.StringTable.GetString2156();
        }
        public static string GetMapScript()
        {
            return App.StringTable.GetString2157();
        }
        public static string GetDrawScript()
        {
            return App.StringTable.GetString2158();
        }
        public static string ProcessTags(string x, bool y)
        {
            // With the flag set, graphs, then charts, then maps are expanded, and each pass works
            // on the previous pass's output; drawings are not part of this chain. Without the
            // flag, only the first link match is rewritten.
            x = y ? ExpandMaps(ExpandCharts(ExpandGraphs(x))) : FormatLink(x);
            return x;
        }
        public static string ExpandGraphs(string x)
        {
            // The evaluator delegate is created on first use and kept, so every call reuses the
            // single GraphRenderer instance; charts and maps build a new renderer per call.
            x = GraphPattern.Replace(x, GraphRenderer.Evaluator ?? (GraphRenderer.Evaluator = new MatchEvaluator(GraphRenderer.Instance.Render)));
            return x;
        }
        public static string ExpandCharts(string x)
        {
            ChartRenderer renderer = new ChartRenderer();
            renderer.Lookup = GetChartTypes();
            x = ChartPattern.Replace(x, new MatchEvaluator(renderer.Render));
            return x;
        }
        public static string ExpandMaps(string x)
        {
            MapRenderer renderer = new MapRenderer();
            // The separator splits the region and colour lists in each map snippet.
            renderer.Separator = new Regex(App.StringTable.GetString2159());
            x = MapPattern.Replace(x, new MatchEvaluator(renderer.Render));
            return x;
        }
        public static string ExpandDrawings(string x)
        {
            DrawingRenderer renderer = new DrawingRenderer();
            // Drawings render into a 512×512 bitmap.
            renderer.Size = 512;
            x = DrawPattern.Replace(x, new MatchEvaluator(renderer.Render));
            return x;
        }
        public static void DeleteCachedFiles(string x)
        {
            Regex pattern = new Regex(App.StringTable.GetString2160(), RegexOptions.IgnoreCase);
            MatchCollection matches = pattern.Matches(x);
            // Each match has its own try, so a path that cannot be resolved or deleted is skipped
            // and the rest are still tried.
            foreach (Match match in matches)
            {
                try
                {
                    // Group 1, trimmed, is resolved as a file name inside the shared folder.
                    string path = App.Navigation.AppState.ResolveSharedPath(match.Groups[1].Value.Trim());
                    if (System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }
                }
                catch
                {
                }
            }
        }
        public static void CleanupInBackground(string x)
        {
            var task = new CleanupTask();
            task.Path = x;
            // The task is started and not awaited, so this returns before any file is removed;
            // DeleteCachedFiles already swallows per-file failures.
            System.Threading.Tasks.Task.Run(new System.Action(task.Run));
        }
        public static void SaveImage(System.Drawing.Image x, string y)
        {
            string path = App.Navigation.AppState.ResolveSharedPath(y);
            x.Save(path);
        }
        public static string ToFileUrl(string x)
        {
            return App.StringTable.GetString2161() + x;
        }
        public static string FormatLink(string x)
        {
            // Only the first match is rewritten; text without a match comes back unchanged.
            var match = LinkPattern.Match(x);
            if (match.Success)
            {
                string relative = ToRelativePath(match.Groups[1].Value);
                return System.String.Format(App.StringTable.GetString2162(), relative);
            }
            return x;
        }
        public static string ToRelativePath(string x)
        {
            return App.StringTable.GetString2163() + x;
        }

        private sealed class GraphRenderer
        {
            public static System.Text.RegularExpressions.MatchEvaluator Evaluator;
            public static readonly GraphRenderer Instance = new GraphRenderer();
            public GraphRenderer()
            {
            }
            internal string Render(System.Text.RegularExpressions.Match x)
            {
                try
                {
                    var group = x.Groups[1];
                    string suffix = App.StringTable.GetString3();
                    // The suffix added to the output depends only on whether the body contains
                    // either of two table strings.
                    if (group.Value.Contains(App.StringTable.GetString180()) || group.Value.Contains(App.StringTable.GetString182()))
                    {
                        suffix = App.StringTable.GetString3765();
                    }
                    // The file name uses the first 15 characters of the body's hash, so identical
                    // bodies map to one file. Unlike charts and maps, graphs are redrawn and the
                    // file overwritten on every match.
                    string hash = Dialogs.Hasher.ComputeHash(group.Value).Substring(0, 15);
                    string fileName = App.StringTable.GetString3766() + hash + App.StringTable.GetString101();
                    string fullPath = App.Navigation.AppState.ResolveSharedPath(fileName);
                    string relativePath = MarkupRenderer.ToRelativePath(fileName);
                    var graph = new AiChat.GraphBuilder();
                    graph.SetLabelFont(Admissions.FontSet.FontFamilyName, 16, 18);
                    graph.ParseRangeSpec(group.Value);
                    var entries = graph.Entries;
                    // A body that parses to no entries gets the same fallback text as a failure.
                    if (entries.Count == 0)
                    {
                        return App.StringTable.GetString3767();
                    }
                    graph.ScaleVertically(1.2f, float.MaxValue, 10);
                    // Output is a 1000×800 PNG; the converted bitmap is saved before the source
                    // bitmap is disposed.
                    var skBitmap = graph.RenderBitmap(1000, 800);
                    var bitmap = AiChat.BitmapConverter.ToBitmap(skBitmap);
                    bitmap.Save(fullPath, System.Drawing.Imaging.ImageFormat.Png);
                    skBitmap.Dispose();
                    return System.String.Format(App.StringTable.GetString3768() + suffix, relativePath);
                }
                catch (System.Exception)
                {
                    return App.StringTable.GetString3767();
                }
            }
        }
        private sealed class ChartRenderer
        {
            public System.Collections.Generic.Dictionary<string, string> Lookup;
            public ChartRenderer()
            {
            }
            internal string Render(System.Text.RegularExpressions.Match x)
            {
                string json = x.Groups[1].Value;
                try
                {
                    // The body is wrapped between two table strings and parsed into a flat string
                    // dictionary; a missing type, labels or data key throws KeyNotFoundException
                    // and ends in the catch.
                    var values = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(App.StringTable.GetString1433() + json + App.StringTable.GetString1434());
                    string type = values[App.StringTable.GetString1635()].ToLower();
                    string labels = values[App.StringTable.GetString39()];
                    string data = values[App.StringTable.GetString199()];
                    // Looked up only for its effect: a type not in the chart table throws and
                    // yields the fallback text.
                    _ = Lookup[type];
                    // Hashes the body as written, before the type is lower-cased, so the cache key
                    // follows the original text.
                    string hash = Dialogs.Hasher.ComputeHash(json).Substring(0, 15);
                    string fileName = App.StringTable.GetString3769() + hash + App.StringTable.GetString101();
                    string fullPath = App.Navigation.AppState.ResolveSharedPath(fileName);
                    string relativePath = MarkupRenderer.ToRelativePath(fileName);
                    // An existing file for the same hash is reused without redrawing.
                    if (!System.IO.File.Exists(fullPath))
                    {
                        var chart = new AiChat.ChartBuilder();
                        chart.SetLabelFont(Admissions.FontSet.FontFamilyName, 10, 12);
                        // Labels and data are split on commas: labels a,b,c and data 1,2,3 give
                        // three of each.
                        chart.SetData(type, labels.Split(new char[] { ',' }).ToList(), data.Split(new char[] { ',' }).ToList());
                        var skBitmap = chart.RenderBitmap(1000, 800);
                        var bitmap = AiChat.BitmapConverter.ToBitmap(skBitmap);
                        bitmap.Save(fullPath, System.Drawing.Imaging.ImageFormat.Png);
                        skBitmap.Dispose();
                    }
                    return System.String.Format(App.StringTable.GetString3770(), relativePath, type.ToUpper());
                }
                catch
                {
                }
                return App.StringTable.GetString3771();
            }
        }
        private sealed class MapRenderer
        {
            public System.Text.RegularExpressions.Regex Separator;
            public MapRenderer()
            {
            }
            internal string Render(System.Text.RegularExpressions.Match x)
            {
                // The whole body is lower-cased before parsing and hashing, so keys must be lower
                // case, and snippets that differ only in case share one file.
                string json = x.Groups[1].Value.ToLower();
                try
                {
                    var values = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(App.StringTable.GetString1433() + json + App.StringTable.GetString1434());
                    string mapName = values[App.StringTable.GetString3772()];
                    string regionText = values[App.StringTable.GetString3773()];
                    string colorText = values[App.StringTable.GetString3774()];
                    string[] regions = Dialogs.ImageRenderer.ReplaceAliases(Separator.Split(regionText));
                    string[] colors = Separator.Split(colorText);
                    int count = regions.Length;
                    string legend = App.StringTable.GetString3();
                    Dictionary<string, string> regionColors = new Dictionary<string, string>();
                    for (int index = 0; index < count; index++)
                    {
                        string region = regions[index];
                        // Colours cycle when there are fewer of them than regions: with five
                        // regions and two colours, regions 0, 2 and 4 get the first and 1 and 3
                        // the second. Regex.Split returns at least one element, so the modulo
                        // never divides by zero.
                        string color = colors[index % colors.Length];
                        // A repeated region keeps its last colour in the dictionary but appears in
                        // the legend once per occurrence.
                        regionColors[region] = color;
                        legend += System.String.Format(App.StringTable.GetString3775(), App.Controls.StringHelpers.ToTitleCase(region), color);
                    }
                    string hash = Dialogs.Hasher.ComputeHash(json).Substring(0, 15);
                    string fileName = App.StringTable.GetString869() + hash + App.StringTable.GetString101();
                    var fullPath = App.Navigation.AppState.ResolveSharedPath(fileName);
                    var relativePath = MarkupRenderer.ToRelativePath(fileName);
                    if (!System.IO.File.Exists(fullPath))
                    {
                        Dialogs.ImageRenderer renderer = new Dialogs.ImageRenderer(mapName);
                        System.Drawing.Bitmap bitmap = renderer.RenderBitmap(regionColors);
                        bitmap.Save(fullPath, System.Drawing.Imaging.ImageFormat.Png);
                        bitmap.Dispose();
                    }
                    legend = System.String.Format(App.StringTable.GetString3776(), legend);
                    // The legend is added after the main template, which receives the relative
                    // path and the upper-cased map name.
                    return System.String.Format(App.StringTable.GetString3777() + legend, relativePath, mapName.ToUpper());
                }
                catch
                {
                }
                return App.StringTable.GetString3778();
            }
        }
        private sealed class DrawingRenderer
        {
            public int Size;
            public DrawingRenderer()
            {
            }
            internal string Render(System.Text.RegularExpressions.Match x)
            {
                // Two table strings are stripped from the trimmed body before hashing, so the file
                // name follows the cleaned text.
                string svg = x.Groups[1].Value.Trim().Replace(App.StringTable.GetString878(), App.StringTable.GetString3()).Replace(App.StringTable.GetString604(), App.StringTable.GetString3());
                try
                {
                    string hash = Dialogs.Hasher.ComputeHash(svg).Substring(0, 15);
                    string fileName = App.StringTable.GetString3779() + hash + App.StringTable.GetString101();
                    string fullPath = App.Navigation.AppState.ResolveSharedPath(fileName);
                    string relativePath = MarkupRenderer.ToRelativePath(fileName);
                    var document = new Dialogs.SvgDocument(svg);
                    document.GetRootElement().UpdateTree();
                    // Renders at Size×Size, which ExpandDrawings sets to 512, and redraws on every
                    // match.
                    var skBitmap = document.RenderToBitmap(Size, Size);
                    var bitmap = AiChat.BitmapConverter.ToBitmap(skBitmap);
                    bitmap.Save(fullPath, System.Drawing.Imaging.ImageFormat.Png);
                    bitmap.Dispose();
                    return System.String.Format(App.StringTable.GetString3780(), relativePath);
                }
                catch
                {
                }
                return App.StringTable.GetString3781();
            }
        }
        private sealed class CleanupTask
        {
            /// <summary>
            /// Text whose file references DeleteCachedFiles removes on the worker thread.
            /// </summary>
            public string Path;
            internal void Run()
            {
                MarkupRenderer.DeleteCachedFiles(Path);
            }
        }
    }
}
