/*
 * Provides a search page and a static download queue. SearchForm lays out a subject combo, a
 * pattern combo and a search box in one row, with a paged result list filling the space below.
 * Pressing Return or clicking the box reads the three inputs, runs the catalog search on a worker
 * thread, and hands the results to the list as SearchResult items. DownloadQueue runs one
 * DownloadJob at a time: it asks the API for a base URL, downloads the job's files, and reports
 * through Finish, which starts the next job.
 */
using System;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using App.Controls;
using Dialogs;
using Lib;
using App.Navigation;
using App;
using Practice.Views;

using tx = ZenteVia.Properties.Resources;
using def = App.Navigation.ContentPackage.ExamType;
using System.Collections.Generic;
using System.Threading.Tasks;
using Question = App.Navigation.Question;
using SearchBox = Dialogs.SearchBox;

namespace Admissions
{
    class SearchForm
    {
        /// <summary>
        /// Upper limit passed to the catalog search, so at most 60 results are listed.
        /// </summary>
        const int MaxResults = 60;

        TopBar                topBar;        // Dialog
        PageNavigator navigator;              // FlowLayout
        ResultList                resultList;       // Box Board

        ComboBox                subjectCombo;        // EX Types
        ComboBox                patternCombo;        // Pattern
        SearchBox        searchBox;    // Entry
        Label  quickSearchLabel;        // Quick Search Text

        bool                    hasTheory;
        int                     width,height;

        public SearchForm(TopBar bar)
        {
            topBar = bar;
            width = bar.ContentControl.Width;
            height = bar.ContentControl.Height;
            bar.Title.Text = StringTable.GetString2592();
            BuildForm();
        }
        void BuildForm()
        {
            // Whether the first section has a theory bank decides if result cards show the
            // material type.
            hasTheory = ExamCatalog.GetShared().FirstSection().HasTheoryBank();

            // Title
            int title = 16;
            int icon = 30;
            PictureBox tit = new PictureBox() { Width = icon, Height = icon, SizeMode = PictureBoxSizeMode.Zoom, Image = ImageExtensions.ApplyColorOverlay(tx.subject, Theme.BackgroundColor), Left = title, Top = title };
            topBar.ContentControl.Controls.Add(tit);

            // Combo 1
            subjectCombo = ControlFactory.CreateComboBox(200, title, 4 + tit.Right, null);
            subjectCombo.Items.AddRange(ExamCatalog.GetShared().CollectIds().ToArray());
            subjectCombo.SelectedIndex = 0;
            topBar.ContentControl.Controls.Add(subjectCombo);

            // Filter Icon
            PictureBox flt = new PictureBox() { Width = icon, Height = icon, SizeMode = PictureBoxSizeMode.Zoom, Image = ImageExtensions.ApplyColorOverlay(tx.filter, Theme.BackgroundColor), Left = subjectCombo.Right + title, Top = title };
            topBar.ContentControl.Controls.Add(flt);

            // Combo 2
            patternCombo = ControlFactory.CreateComboBox(200, title, 4 + flt.Right, null);
            patternCombo.Items.AddRange(new[] { StringTable.GetString2593(), StringTable.GetString2594(), StringTable.GetString2595(), StringTable.GetString2596() });
            patternCombo.SelectedIndex = 0;
            topBar.ContentControl.Controls.Add(patternCombo);

            // Entry
            searchBox = ControlFactory.CreateTextInputBox(300, 34,StringTable.GetString3());
            // Worked layout with top 16: the icon spans 16 to 46 and the subject combo 50 to 250.
            // The filter icon spans 266 to 296 and the pattern combo 300 to 500. The box then
            // starts at 516 and ends 16 pixels before the content's right edge.
            searchBox.Width = width - patternCombo.Right - title * 2;
            searchBox.TextInput.HintText = StringTable.GetString2597();
            searchBox.Left = patternCombo.Right + title;
            searchBox.Top = title;
            searchBox.InputBackColor = Color.WhiteSmoke;
            topBar.ContentControl.Controls.Add(searchBox);

            // Box Board
                int l = 4;
            // Fills the remaining height, starting 4 pixels below the search box.
            navigator = new PageNavigator() { Width= width, Top = searchBox.Bottom + l, Height = height - searchBox.Bottom - l };
            navigator.Direction = FlowDirection.LeftToRight;
            navigator.ItemSpacing = 20;
            // The second flag shows each result's section value on its card, but only when the
            // catalog has more than one section.
            resultList = new ResultList(hasTheory, ExamCatalog.GetShared().SectionCount() > 1);
            navigator.DataSource = resultList;
            topBar.ContentControl.Controls.Add(navigator);

            // GUI
            searchBox.Click += OnSearchClick;
            searchBox.TextInput.KeyUp += OnSearchKeyUp;
            // KeyDown only swallows Return; the search itself is started from KeyUp.
            searchBox.TextInput.KeyDown += (s, e) => 
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.SuppressKeyPress = true;  // Prevent ding sound
                    e.Handled = true;
                }
            };
        }

        async Task Search()
        {
            // The control values are read on the UI thread before the work moves to Task.Run.
            string subject = subjectCombo.Text;
            string pattern = patternCombo.Text;
            string query =  searchBox.TextInput.Text;
            // A query that is empty or only whitespace shows a message and returns without
            // searching.
            if(query.Trim().Length == 0)
            {
                ControlFactory.ShowMessageDialog(StringTable.GetString3843(),StringTable.GetString2392(), StringTable.GetString3(), null, null);
                return;
            }
            // A sidebar entry shows while the search runs; its id is kept so the same entry can be
            // removed afterwards.
            string waitItem = SidebarManager.Instance().AddItem(StringTable.GetString3844(),tx.search, ItemAlignment.Center, null);
            List<SearchResult> found = await Task.Run(() =>
            {
            var matches = ExamCatalog.GetShared().SearchQuestions(subject, query, pattern, MaxResults);
            var list = new List<SearchResult>();
            foreach(var match in matches)
                list.Add(new SearchResult(match.Key, match.Key.IsSubjective() ? def.Theory.ToString() : def.Objective.ToString(), match.Value));
            return list;
            });

            // After the await, execution resumes on the UI context, so the list and sidebar can be
            // updated directly.
            resultList.SetItems(found);
            SidebarManager.Instance().RemoveItem(waitItem);

            if (found.Count == 0)
            {
                ControlFactory.ShowMessageDialog(StringTable.GetString3845(),StringTable.GetString2392(), StringTable.GetString3(), null, null);
                return;
            }
        }
        /// <summary>
        /// Calls Close on the top bar with the given animation, then moves keyboard focus to the
        /// search input.
        /// </summary>
        public void Activate(AnimationBase animation = null) { topBar.Close(animation); searchBox.TextInput.Focus(); }
        void OnSearchClick(object sender,EventArgs e) => Search();
        void OnSearchKeyUp(object sender, KeyEventArgs e){if (e.KeyCode == Keys.Return)Search();}
    }
    class SearchResult
    {
        private Question question;
        private string type = StringTable.GetString3();    // Material Type
        public string Type { get => type; set => type = value; }

        private string resultValue = StringTable.GetString3();    // Board Header
        public Question Question { get => question; set => question = value; }
        public string Value { get => resultValue; set => resultValue = value; }

        public SearchResult(Question item, string kind, string header)
        {
            Type = kind;
            Question = item;
            Value = header;
        }
    }

    /// <summary>
    /// Holds all state in static members, so every caller in the process shares one queue and at
    /// most one running job.
    /// </summary>
    class DownloadQueue
    {
        public static List<DownloadJob> Queue = new List<DownloadJob>();
        private static DownloadJob currentJob = null;
        public static bool IsBusy = false;
        /// <summary>
        /// Checks the running job first and then the waiting jobs, matching by name.
        /// </summary>
        public static bool Contains(string name)
        {
            if (currentJob != null && currentJob.Name.Equals(name))
                return true;

            foreach (DownloadJob job in Queue)
                if (name.Equals(job.Name))
                    return true;

            return false;
        }
        public static void Enqueue(DownloadJob job)
        {
            Queue.Add(job);
            ProcessNext();
        }
        public static void ProcessNext()
        {

            // Returns while a job is running, which keeps jobs strictly one at a time.
            if (IsBusy || Queue.Count == 0)
                return;

            IsBusy = true;

            DownloadJob job = Queue[0];
            Queue.RemoveAt(0);
            currentJob = job;

            NoticeDialog.ShowNotice(StringTable.GetString1796(), StringTable.GetString2598() + job.Name);

            ApiClient client = new ApiClient();
            List<string> paths = new List<string>();
            foreach (string path in job.Files.Keys)
                paths.Add(path.Replace(StringTable.GetString59(), StringTable.GetString5()));

            client.PostList(paths, response =>
            {
                if (!response.IsSuccess())
                {
                    // If the request fails, the API's message is passed to the job's callback and
                    // the queue moves on.
                    Finish(new ParameterBag(false, response.GetMessage(), null), job.Callback);
                    return;
                }

                Dictionary<string, object> data = response.GetValue<Dictionary<string, object>>(StringTable.GetString917());
                string baseUrl = data[StringTable.GetString3846()].ToString();

                // A single file is downloaded with fine-grained progress, and its result message
                // is replaced with a success or failure text naming the job.
                if (job.Files.Count == 1)
                {
                    string file = job.Files.Keys.ElementAt(0);
                    job.Progress?.Report(0d);
                    string target = Path.Combine(job.Folder, file);
                    string folder = Path.GetDirectoryName(target);
                    if (!Directory.Exists(folder))
                        Directory.CreateDirectory(folder);
                    FileDownloader.DownloadFileWithProgress(baseUrl + file.Replace(StringTable.GetString59(), StringTable.GetString5()), target, job.Progress, (ok, message) =>
                    {
                        message = ok ? StringTable.GetString3848() + job.Name : StringTable.GetString3847() + job.Name;
                        Finish(new ParameterBag(ok, message, null), job.Callback);
                    });
                    return;
                }

                // Several files are downloaded one after another in the background. Progress is
                // reported before each file, so 4 files give 0, 0.25, 0.5 and 0.75, then 1 at the
                // end. The first failed file stops the loop with a message naming that file's
                // dictionary value.
                AsyncInvoker.RunThenAsync<ParameterBag>(() =>
                {
                    int index = 0;
                    int count = job.Files.Keys.Count;
                    foreach (string file in job.Files.Keys)
                    {
                        string fileName = job.Files[file];
                        job.Progress?.Report((double)index / (double)count);
                        index++;
                        string target = Path.Combine(job.Folder, file);
                        string folder = Path.GetDirectoryName(target);
                        if (!Directory.Exists(folder))
                            Directory.CreateDirectory(folder);
                        if (!FileDownloader.DownloadFile(baseUrl + file.Replace(StringTable.GetString59(), StringTable.GetString5()), target))
                            return new ParameterBag(false, StringTable.GetString3847() + fileName, null);
                    }
                    job.Progress?.Report(1d);
                    return new ParameterBag(true, StringTable.GetString3848() + job.Name, null);
                }, result => Finish(result, job.Callback));
            });
        }
        
        /// <summary>
        /// Clears IsBusy only after the callback has run, so a job enqueued from the callback waits
        /// until ProcessNext starts it here.
        /// </summary>
        private static void Finish(ParameterBag result,Action<ParameterBag> callback) 
        {
            currentJob = null;
            callback?.Invoke(result);
            IsBusy = false;
            ProcessNext();
        }
    }
}
