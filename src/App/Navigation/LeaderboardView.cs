/*
 * Shows a leaderboard under a toolbar of category and subject pickers, a search box, an analytics
 * menu and a rank badge; choosing a category refills the subjects, and choosing a subject starts a
 * load. A load uploads pending records once per view, then requests rankings for the chosen pair,
 * numbers the rows from 1, keeps the full list and shows the rows matching the search text along
 * with the user's rank. QuizOptions holds option fields and label tables. StatsPage slides among a
 * tile home page, a lookup panel, a course results page and a search view through one shared
 * transition.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Controls;
using App.Editors;
using Admissions;
using Chat;
using Dialogs;
using Lib;
using Practice.Views;
using ZenteVia;
using ZenteVia.Properties;
using ReportBuilder = Admissions.ReportBuilder;

// ReSharper disable InconsistentNaming

namespace App.Navigation
{
    /// <summary>
    /// Used to view leaderboard
    /// </summary>
    class LeaderboardView
    {
        /// <summary>
        /// Set only by the TopBar constructor; Close and the failure dialog reach the window
        /// through it.
        /// </summary>
        public TopBar Host;
        public Panel ContentPanel;
        /// <summary>
        /// Captured once in Initialize, so later resizes of ContentPanel do not change the layout.
        /// </summary>
        private int panelWidth, panelHeight, contentWidth;
        /// <summary>
        /// False until the first upload of pending records completes; until then LoadLeaderboard
        /// goes through SyncPendingRecords.
        /// </summary>
        private bool isSynced;
        /// <summary>
        /// Rank of the current user in the last list passed to ApplyFilter, or 0 when the user is
        /// not in it.
        /// </summary>
        private int userRank;
        /// <summary>
        /// True from the start of a load until the rankings response arrives, covering the sync
        /// step as well.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Base gap in pixels; most offsets in BuildLayout are multiples of it.
        /// </summary>
        private int spacing = 5;

        private FlowLayoutPanel flowPanel;
        private IconButton refreshButton, analyticsButton;
        private RoundedLabel rankLabel;
        private PageNavigator navigator;
        private ExamItemList itemList;
        private SearchBox searchBox;
        private ContextMenuBuilder analyticsMenu;
        /// <summary>
        /// Full, unfiltered result of the last successful fetch; every filter change is reapplied
        /// to this list.
        /// </summary>
        private List<ScoreEntry> entries = new List<ScoreEntry>();

        private ComboBox categoryBox, subjectBox;
        /// <summary>
        /// Maps category text to its subjects; PopulateSubjects indexes it with the category
        /// combo's text.
        /// </summary>
        private Dictionary<string, List<string>> subjectMap;
        private string selectedCategory = StringTable.GetString3(), selectedSubject = StringTable.GetString3();

        /// <summary>
        /// Uses the host's content control as a Panel.
        /// </summary>
        public LeaderboardView(TopBar host) { Host = host; host.Title.Text = StringTable.LeaderboardTitle(); Initialize(host.ContentControl as Panel); }

        public LeaderboardView(Panel panel) { Initialize(panel); }

        /// <summary>
        /// subjectMap must be loaded before BuildLayout, because BuildLayout selects the first
        /// category and that chain reads the map and starts a load. The trailing LoadLeaderboard
        /// returns at the isLoading guard while that load is still running.
        /// </summary>
        private void Initialize(Panel panel) { subjectMap = AppServices.GetContentMap(); ContentPanel = panel; panelWidth = ContentPanel.Width; panelHeight = ContentPanel.Height; BuildLayout(); LoadLeaderboard(); }

        public string Filter
        {
            get { return filter; }
            // Stores the value lowercased and trimmed, so "  Ada " and "ada" count as the same
            // filter and cause no refilter. The value must not be null.
            set { string text = value.ToLower().Trim(); if (filter.Equals(text)) { return; } filter = text; ApplyFilter(entries); }
        }
        private string filter = StringTable.GetString3();

        private PictureBox CreateIcon(int left, int size, Image image)
        {
            // Square icon at the given left offset, with the image tinted in the theme's secondary
            // colour.
            return new PictureBox { Width = size, Height = size, Left = left, SizeMode = PictureBoxSizeMode.Zoom, Image = ImageExtensions.ApplyColorOverlay(image, Theme.SecondaryColor) };
        }

        public void BuildLayout()
        {
            // Inset by two spacings on each side: 10 px from the left, and width panelWidth - 20,
            // which ends 10 px before the right edge.
            Panel bar = new Panel { Width = panelWidth - (spacing * 4), Height = 40, Top = spacing, Left = spacing * 2 };
            int size = 32;
            refreshButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), size, size, 0, 0, Theme.SelectionColor, Resources.update);
            // Pinned to the bar's right edge; the rank badge is placed relative to this position
            // here and again in ApplyFilter.
            refreshButton.Left = bar.Width - refreshButton.Width;
            refreshButton.Click += OnRefreshClick;
            bar.Controls.Add(refreshButton);

            PictureBox categoryIcon = CreateIcon(0, size, Resources.category);
            bar.Controls.Add(categoryIcon);
            categoryBox = ControlFactory.CreateComboBox(120, 0, categoryIcon.Right + spacing, null);
            categoryBox.Height = 28;
            // These three entries must also be keys of subjectMap, or PopulateSubjects fails on
            // lookup.
            categoryBox.Items.Add(StringTable.ProgramsKey());
            categoryBox.Items.Add(StringTable.ObjectiveTopicsKey());
            categoryBox.Items.Add(StringTable.TheoryTopicsKey());
            categoryBox.SelectedIndexChanged += OnCategoryChanged;
            bar.Controls.Add(categoryBox);

            //Select subject
            PictureBox subjectIcon = CreateIcon(categoryBox.Right + (spacing * 2), size, Resources.subject);
            bar.Controls.Add(subjectIcon);
            subjectBox = ControlFactory.CreateComboBox(160, 0, subjectIcon.Right + spacing, null);
            subjectBox.Height = 28;
            subjectBox.SelectedIndexChanged += OnSubjectChanged;
            bar.Controls.Add(subjectBox);

            //Search
            searchBox = new SearchBox();
            searchBox.SetClearVisible(false);
            searchBox.Surface().Width = 260;
            searchBox.Surface().Height = bar.Height;
            searchBox.Surface().Left = subjectBox.Right + spacing;
            bar.Controls.Add(searchBox.Surface());

            analyticsButton = ControlFactory.CreateClickableLabel(StringTable.AnalyticsCaption(), 120, size, searchBox.Surface().Right + spacing, 0, Theme.LinkColor, Resources.analytics);
            bar.Controls.Add(analyticsButton);
            analyticsMenu = new ContextMenuBuilder();
            // Both reports are built from the rows currently shown, so an active search narrows
            // them.
            analyticsMenu.AddItem(StringTable.ChartReportCaption(), Resources.analytics, OpenChartReport, Keys.None);
            analyticsMenu.AddItem(StringTable.SubjectReportCaption(), Resources.analytics, OpenSubjectReport, Keys.None);
            analyticsButton.Click += OnAnalyticsClick;

            rankLabel = ControlFactory.CreateTextBadge(StringTable.RankCaption(), Theme.LightestColor, null);
            // Right-aligned just left of the refresh button, so the badge grows leftward when its
            // text widens.
            rankLabel.Left = refreshButton.Left - rankLabel.Width - spacing;
            bar.Controls.Add(rankLabel);

            // Runs after every child is added so that all of them are centred in the 40 px bar.
            ControlLayoutHelpers.CenterChildrenVertically(bar, null);

            //View
            navigator = new PageNavigator { Width = panelWidth, BackColor = Theme.WhiteColor, ForeColor = Theme.DarkPanelColor };
            navigator.Direction = System.Windows.Forms.FlowDirection.LeftToRight;
            navigator.ItemSpacing = 20;
            // Panel width minus eight spacings, that is 40 px less.
            contentWidth = panelWidth - (8 * spacing);

            ContentPanel.Controls.Add(bar);
            ContentPanel.Controls.Add(navigator);
            // The navigator is added last, so it is the last child whose height
            // StretchLastChildHeight adjusts.
            navigator.Top = bar.Bottom;

            itemList = new ExamItemList(false);
            navigator.DataSource = itemList;
            ControlLayoutHelpers.StretchLastChildHeight(ContentPanel, null);

            // Fires OnCategoryChanged, then PopulateSubjects, then SelectSubject, then
            // LoadLeaderboard, so the first load starts here. The item list and buttons must
            // already exist at this point.
            categoryBox.SelectedIndex = 0;
            searchBox.AddTextListener(OnSearchTextChanged);
        }

        private void PopulateSubjects()
        {
            // Nothing is selected (-1) after Items.Clear or before the first selection.
            if (categoryBox.SelectedIndex < 0) { return; }
            selectedCategory = categoryBox.Text;

            subjectBox.Items.Clear();
            // Throws KeyNotFoundException if the category text is not a key. The subject list must
            // be non-empty, or setting index 0 below throws.
            subjectBox.Items.AddRange(subjectMap[categoryBox.Text].ToArray());
            // Fires OnSubjectChanged, which loads rankings for the new pair.
            subjectBox.SelectedIndex = 0;
        }

        private void SelectSubject()
        {
            if (subjectBox.SelectedIndex < 0) { return; }

            // Under the programs category, the first subject entry is sent as the all-subjects
            // value instead of its displayed text.
            if (selectedCategory.Equals(StringTable.ProgramsKey()) && subjectBox.SelectedIndex == 0) { selectedSubject = StringTable.AllSubjects(); }
            else { selectedSubject = subjectBox.Text; }

            LoadLeaderboard();
        }

        private void OnRefreshClick(object sender, EventArgs e) { LoadLeaderboard(); }

        private void LoadLeaderboard()
        {
            // A second trigger during a load is dropped, not queued. A refresh click or selection
            // change made mid-request is therefore ignored.
            if (isLoading) { return; }

            if (string.IsNullOrEmpty(selectedSubject) || string.IsNullOrEmpty(selectedCategory)) { return; }
            // Controls stay disabled until the rankings callback re-enables them, so the selection
            // cannot change under a running request.
            isLoading = true;
            refreshButton.Enabled = false;
            subjectBox.Enabled = false;
            categoryBox.Enabled = false;

            // Clears the shown rows at once, so stale rankings are not visible during the request.
            itemList.SetItems(new List<ScoreEntry>());
            // The first load uploads pending records and fetches afterwards; later loads go
            // straight to the fetch.
            if (!isSynced) { SyncPendingRecords(); return; }

            FetchRankings();
        }

        private void FetchRankings()
        {
            // The returned id is kept so the callback can remove this loading item.
            string animId = SidebarManager.Instance().AddItem(StringTable.LoadingCaption(), Resources.ic_leaderboard, ItemAlignment.Center, null);
            ApiClient client = new ApiClient();
            // The flag and the controls are reset before the success check, so a failed request
            // also unlocks the view.
            client.PostPair(selectedCategory, selectedSubject, response =>
           {
               SidebarManager.Instance().RemoveItem(animId);
               isLoading = false;
               refreshButton.Enabled = true;
               subjectBox.Enabled = true;
               categoryBox.Enabled = true;
               // On failure, the list stays cleared and entries is left unchanged.
               if (!response.IsSuccess()) { ControlFactory.ShowMessageDialog(response.GetMessage(), StringTable.LeaderboardTitle(), StringTable.GetString3(), null, Host.RootControl.FindForm()); return; }
               var rows = response.GetList<Dictionary<string, object>>(StringTable.RankingsKey());

               List<ScoreEntry> loaded = new List<ScoreEntry>();
               userRank = 0;
               int count = 0;
               // Rank is the row's position in the response, starting at 1, so the third row gets
               // rank 3. The server's order therefore decides the ranks.
               foreach (var row in rows) { count += 1; ScoreEntry record = new ScoreEntry(count, row); loaded.Add(record); }
               // Replaced before filtering so that later search changes work on this result.
               entries = loaded;
               ApplyFilter(loaded);
           });
        }

        private void ApplyFilter(List<ScoreEntry> source)
        {
            List<ScoreEntry> records = new List<ScoreEntry>();
            // The rank is searched over the whole source, not only the matching rows, so the badge
            // keeps the user's rank while the search hides that row.
            userRank = 0;
            UserTable userDetail = UserRepository.GetCurrentUser();
            foreach (ScoreEntry entry in source)
            {
                // Usernames are compared ignoring case. If the name appears more than once, the
                // last match wins.
                if (userDetail.IsUsernameSet() && entry.Username.Equals(userDetail.Username, StringComparison.OrdinalIgnoreCase)) { userRank = entry.Rank; }
                // An empty filter keeps every row; Matches receives the lowercased, trimmed text.
                if (string.IsNullOrEmpty(filter) || entry.Matches(filter)) { records.Add(entry); }
            }

            // 0 means the user was not found, so the not-ranked text is shown instead of a number.
            string rank = userRank > 0 ? userRank.ToString() : StringTable.NotRankedText();
            rankLabel.Text = StringTable.RankPrefix() + rank;
            // Width is the measured text width plus 20 px padding; text measuring 80 px gives 100,
            // and the next line puts Left at refreshButton.Left - 105.
            rankLabel.Width = (int)(ImageExtensions.MeasureStringSize(rankLabel.Text, rankLabel.Font, 0, 0).Width) + 20;
            rankLabel.Left = refreshButton.Left - rankLabel.Width - spacing;
            itemList.SetItems(records);
        }

        private void SyncPendingRecords()
        {
            string animId = SidebarManager.Instance().AddItem(StringTable.LoadingCaption(), Resources.ic_leaderboard, ItemAlignment.Center, null);
            ApiClient client = new ApiClient();
            // Marks the view synced and fetches whatever the upload response was. isLoading stays
            // true through both steps and is cleared only in the fetch callback.
            client.UploadPendingRecords(response => { SidebarManager.Instance().RemoveItem(animId); isSynced = true; FetchRankings(); });
        }


        public void Close(AnimationBase animation = null) { Host.Close(animation); }

        //Events
        private void OnCategoryChanged(object sender, EventArgs e) { PopulateSubjects(); }
        private void OnSubjectChanged(object sender, EventArgs e) { SelectSubject(); }

        private void OpenChartReport()
        {
            // Uses the subject combo's displayed text rather than selectedSubject, so the
            // all-subjects case passes the entry's label.
            var report = new ReportBuilder(itemList.GetItems(), false, subjectBox.Text);
            report.ShowChartReport();
        }

        private void OpenSubjectReport()
        {
            var report = new ReportBuilder(itemList.GetItems(), false, subjectBox.Text);
            report.ShowSubjectReport();
        }

        private void OnAnalyticsClick(object sender, EventArgs e) { analyticsMenu.ShowBeside(analyticsButton, true); }

        /// <summary>
        /// Goes through the Filter setter, which normalizes the text and skips unchanged values.
        /// </summary>
        private void OnSearchTextChanged(string text) { Filter = text; }
    }

    /// <summary>
    /// Stores Options for Randomization.
    /// Stores Information to filter questions
    /// </summary>

    class QuizOptions
    {
        /// <summary>
        /// Two sorting modes: never, or random.
        /// </summary>
        public enum SortOptions { NEVER, RANDOM }
        public string Label, Description;
        public int Count;
        public bool IsEnabled, IsRequired;
        public int Weight, Order, Limit, Index;
        public readonly double Scale = 1.0;

        public readonly string Name;
        public readonly int Width, Height;
        public readonly string Key, Tag;
        public readonly int Rank;
        public readonly string Caption;
        private string title = StringTable.GetString3();
        /// <summary>
        /// The base versions of Summarize and GetTitle return StringTable.GetString3(); subclasses
        /// can override them.
        /// </summary>
        public virtual string Summarize() { return StringTable.GetString3(); }
        public virtual string GetTitle() { return StringTable.GetString3(); }
        private const string Separator = "<|>";

        /// <summary>
        /// Label tables holding seven option labels, eight sort labels and five filter labels.
        /// </summary>
        private string[] optionLabels = { StringTable.OptionLabel1(), StringTable.OptionLabel2(), StringTable.OptionLabel3(), StringTable.OptionLabel4(), StringTable.OptionLabel5(), StringTable.OptionLabel6(), StringTable.OptionLabel7() };
        private string[] sortLabels = { StringTable.SortLabel1(), StringTable.SortLabel2(), StringTable.SortLabel3(), StringTable.SortLabel4(), StringTable.SortLabel5(), StringTable.SortLabel6(), StringTable.SortLabel7(), StringTable.SortLabel8() };
        private string[] filterLabels = { StringTable.FilterLabel1(), StringTable.FilterLabel2(), StringTable.FilterLabel3(), StringTable.FilterLabel4(), StringTable.FilterLabel5() };

        public const string QueueKey = "que";
    }

    /// <summary>
    /// Leaderboard and Statistics
    /// </summary>

    class StatsPage
    {
        public TopBar Host;
        public const string Year = "2016";
        public const string StatKey = "stat";
        public Control Container;
        private Panel filterPanel;
        private Label subjectLabel;
        private ComboBox categoryBox, subjectBox;
        private IconButton findButton;

        private Dictionary<string, string> lookup;
        private int resultWidth;
        /// <summary>
        /// Category text mapped to its subject array; reloaded every time the results page is
        /// built.
        /// </summary>
        private Dictionary<string, string[]> subjectMap;
        /// <summary>
        /// One slide transition shared by every page change; its direction is set before each use,
        /// 1 for forward and -1 for back.
        /// </summary>
        private AnimationBase transition;
        private LookupPanel lookupPanel;
        private PageNavigator resultNavigator;
        private ResultAdapter resultAdapter;
        private Admissions.SearchView searchView;
        /// <summary>
        /// What the host's left button runs. It defaults to SlideBack, and the search view can swap
        /// it or restore it through the two callbacks it is given.
        /// </summary>
        private Action backAction;

        /// <summary>
        /// CreateTile uses TileWidth for both sides, so tiles are square.
        /// </summary>
        protected int TileWidth = 150, TileHeight = 150;
        /// <summary>
        /// Wires the host's right and left activations to this page's handlers.
        /// </summary>
        public StatsPage(TopBar host) { Host = host; transition = new SlideTransition(1, AnimationBase.SlidePath.Horizontal, false); host.Title.Text = StringTable.StatsTitle(); Attach(host.ContentControl); host.RightActivated = OnRightActivated; host.LeftActivated = OnBack; }

        public void Reset() { }

        public StatsPage(Control container) { Attach(container); }

        private void Attach(Control container) { Container = container; ShowHome(); }

        /// <summary>
        /// Does nothing when no back action is set.
        /// </summary>
        private void OnBack(object sender, EventArgs e) { backAction?.Invoke(); }

        private void ResetBackAction() { backAction = SlideBack; }
        private void SetBackAction(Action action) { backAction = action; }
        /// <summary>
        /// Slides in a freshly built home page in reverse and hides the back icon; OnHomeShown then
        /// restores the title.
        /// </summary>
        private void SlideBack() { transition.SetDirection(-1); ControlTransition z = new ControlTransition(Container, BuildHome(), transition, OnHomeShown, null); Host.LeftIcon.Visible = false; z.Start(); }
        /// <summary>
        /// Initial display without animation; the back action is set to the slide-back default.
        /// </summary>
        private void ShowHome() { Container.BackColor = Theme.WhiteColor; Container.Controls.Add(BuildHome()); ResetBackAction(); }
        private Panel BuildHome()
        {
            Panel x = new Panel { Width = Container.Width, Height = Container.Height }; x.BackColor = Theme.WhiteColor;
            FlowLayoutPanel y = new FlowLayoutPanel { FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            HoverTile directionTile = CreateTile(StringTable.DirectionCaption(), ImageExtensions.ApplyColorOverlay(Resources.direction, Color.White), OnLookupClick), institutionTile = CreateTile(StringTable.InstitutionCaption(), ImageExtensions.ApplyColorOverlay(Resources.institution, Color.White), OnInstitutionClick), findTile = CreateTile(StringTable.FindCourseCaption(), ImageExtensions.ApplyColorOverlay(Resources.find_course, Color.White), OnFindCourseClick);
            y.Controls.Add(directionTile.panel); y.Controls.Add(institutionTile.panel); y.Controls.Add(findTile.panel);
            x.Controls.Add(y);
            // The auto-sized strip is centred after the tiles are added: in a 600 px container, a
            // 170 px strip gets Top 215.
            y.Top = (x.Height - y.Height) / 2;
            y.Left = (x.Width - y.Width) / 2;
            return x;
        }

        /// <summary>
        /// The hover colour is the background darkened by 10%; the label and panel are styled
        /// through nested initializers.
        /// </summary>
        private HoverTile CreateTile(string text, Image image, EventHandler onClick) { return new HoverTile(TileWidth, TileWidth, text, image, Theme.BackgroundColor, ControlPaint.Dark(Theme.BackgroundColor, 0.1f), onClick) { label = { Font = FontSet.MediumBoldFont, ForeColor = Theme.BackgroundShade }, panel = { Margin = new Padding(10) } }; }

        private void OnLookupClick(object sender, EventArgs e)
        {
            // Created once and reused on later visits.
            if (lookupPanel == null) { lookupPanel = new LookupPanel(Container.Width, Container.Height); }
            transition.SetDirection(1); ControlTransition z = new ControlTransition(Container, lookupPanel.HeaderPanel, transition, OnLookupShown, null); z.Start();
        }

        private void OnInstitutionClick(object sender, EventArgs e)
        {
            // The results page is rebuilt on every click. PopulateCategories must come after
            // BuildResultsPage, because that call creates categoryBox and loads subjectMap.
            transition.SetDirection(1); ControlTransition z = new ControlTransition(Container, BuildResultsPage(), transition, OnResultsShown, null); PopulateCategories(); z.Start();
        }

        private void OnFindCourseClick(object sender, EventArgs e)
        {
            // Created once; it receives the callbacks that set and reset the back action.
            if (searchView == null) { searchView = new Admissions.SearchView(Container.Width, Container.Height, Host, ResetBackAction, SetBackAction); }
            searchView.ShowPanel(transition);
        }

        private Panel BuildResultsPage()
        {
            Panel q = new Panel { Width = Container.Width, Height = Container.Height, BackColor = Theme.WhiteColor };

            subjectMap = ProgramCatalog.LoadSubjectMap();

            // Height of the filter bar; the results navigator starts at this offset.
            int r = 40;
            BuildFilterBar(r); BuildResults(r); q.Controls.Add(filterPanel); q.Controls.Add(resultNavigator);
            resultAdapter.SetItems(new List<Course>());
            return q;
        }

        private void BuildFilterBar(int height)
        {
            //paading
            int lx = 10;
            filterPanel = new Panel() { Width = Container.Width, Height = height, Top = 0, Left = 0, BackColor = Theme.SecondaryColor };

            //filter
            int s = 10;
            // DropDownList restricts the choice to listed categories.
            categoryBox = new ComboBox() { Width = 150, Font = FontSet.MediumFont, DropDownStyle = ComboBoxStyle.DropDownList, Margin = new Padding(lx, 5 * lx, lx, lx), Cursor = Cursors.Hand };
            categoryBox.DropDownWidth = 300;
            // The combo is wrapped in an overlay label control, and that wrapper is what the bar
            // holds.
            SplitToggleControl categoryToggle = ControlFactory.CreateOverlayLabel(categoryBox, StringTable.CategoryCaption(), 280, 30, 0);
            categoryToggle.Left = s;
            filterPanel.Controls.Add(categoryToggle);
            categoryBox.SelectedIndexChanged += OnCategoryChanged;


            //Label
            subjectLabel = new Label() { AutoSize = true, Margin = new Padding(lx, lx, lx, 0), Font = FontSet.MediumFont, TextAlign = ContentAlignment.MiddleLeft, Text = StringTable.SubjectPrompt() };

            //Field
            subjectBox = new ComboBox() { Width = 150, Font = FontSet.MediumFont, DropDownStyle = ComboBoxStyle.DropDown, AutoCompleteMode = AutoCompleteMode.SuggestAppend, AutoCompleteSource = AutoCompleteSource.ListItems };
            subjectBox.DropDownWidth = 400;
            SplitToggleControl subjectToggle = ControlFactory.CreateOverlayLabel(subjectBox, StringTable.SubjectCaption(), 300, 30, 0);
            subjectToggle.Left = s;
            // Enter in the subject box acts as a click on Find.
            subjectBox.KeyUp += OnSubjectKeyUp;
            filterPanel.Controls.Add(subjectToggle);

            //Find
            findButton = ControlFactory.CreateClickableLabel(StringTable.FindCaption(), 100, 34, 0, 0, Theme.LinkColor, null);
            findButton.Left = s;
            findButton.Click += OnFindClick;
            filterPanel.Controls.Add(findButton);

            // Width is reassigned after arranging so the bar spans the container.
            ControlLayoutHelpers.ArrangeChildrenHorizontally(filterPanel, true);
            filterPanel.Width = Container.Width;
        }

        private void OnSubjectKeyUp(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Return) { findButton.PerformClick(); } }

        public void BuildResults(int top)
        {
            int padding = 5;
            int width = Container.Width, height = Container.Height - top;
            resultNavigator = new PageNavigator { Width = width, Height = height, Top = top, BackColor = Theme.WhiteColor, ForeColor = Theme.DarkPanelColor };
            resultAdapter = new ResultAdapter();
            resultNavigator.DataSource = resultAdapter;
            // Container width minus four paddings, that is 20 px less.
            resultWidth = width - 4 * padding;
        }

        private void OnFindClick(object sender, EventArgs e)
        {
            string selectedCategory = categoryBox.Text;
            string selectedSubject = subjectBox.Text;
            // Checks run in this order: a category is selected, the subject is not blank, and the
            // subject exactly matches a listed one.
            if (categoryBox.SelectedIndex < 0) { ToastNotifier.Show(Container, StringTable.SelectCategoryPrompt(), 3000, ToastNotifier.Position.Center); return; }
            if (selectedSubject.Trim().Length == 0) { ToastNotifier.Show(Container, StringTable.SubjectPrompt(), 3000, ToastNotifier.Position.Center); return; }
            // Array Contains compares ordinally, so "physics" is rejected when the list holds
            // "Physics".
            if (!subjectMap[selectedCategory].Contains(selectedSubject)) { new PopupDialog(null).ShowMessage(StringTable.UnknownSubjectMessage(), StringTable.UnknownSubjectTitle(), StringTable.GetString129()); return; }

            // The category text is parsed to pick the institution, which is then asked for courses
            // in the subject.
            List<Course> result = AppServices.GetInstitution(ProgramCatalog.ParseCategory(selectedCategory)).FindCourses(selectedSubject, true);
            resultAdapter.SetItems(result);
        }

        private void OnCategoryChanged(object sender, EventArgs e)
        {
            if (categoryBox.SelectedIndex < 0) { return; }
            var subjects = subjectMap[categoryBox.Text];
            subjectBox.Items.Clear();
            // Resets any typed text before the new category's subjects are added.
            subjectBox.Text = StringTable.GetString3();
            subjectBox.Items.AddRange(subjects);
        }

        private void PopulateCategories ( )
        {
            // Categories appear in dictionary key order. Selecting index 0 fires
            // OnCategoryChanged, which fills subjectBox, and it throws if the map is empty.
            categoryBox.Items.AddRange( subjectMap.Keys.ToArray() );
            categoryBox.SelectedIndex = 0;
        }

        public static string[] Tabs = { StringTable.StatTab1(), StringTable.StatTab2(), StringTable.StatTab3(), StringTable.StatTab4(), StringTable.StatTab5() };

        private void ShowHtml(string html)
        {
            var wb = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed=true, WebBrowserShortcutsEnabled = false, IsWebBrowserContextMenuEnabled = false };
            // Unregistered users see the registration page instead of the given HTML.
            wb.DocumentText = AppState.IsRegistered ? html : StringTable.RegistrationRequiredHtml();
            var nf = new Form { Width = 900, Height = 500, StartPosition = FormStartPosition.CenterScreen, FormBorderStyle = FormBorderStyle.FixedSingle, MinimizeBox = false, MaximizeBox = false, Icon = AppState.AppIcon };
            // The browser control is disposed when its window closes.
            nf.FormClosed += (p, q) => wb.Dispose();
            nf.Controls.Add(wb);
            // Modal: the call returns only after the window is closed.
            nf.ShowDialog();
        }

        /// <summary>
        /// Delegates to Host.Close with the optional animation.
        /// </summary>
        public void Open(AnimationBase animation = null) { Host.Close(animation); }

        private void OnRightActivated(object sender, EventArgs e) { Reset(); }
        private void OnHomeShown(object sender, EventArgs e) { Host.Title.Text = StringTable.StatsTitle(); }
        /// <summary>
        /// Lookup and results pages show the back icon and set their own title; SlideBack hides the
        /// icon again.
        /// </summary>
        private void OnLookupShown(object sender, EventArgs e) { Host.LeftIcon.Visible = true; Host.Title.Text = StringTable.LookupTitle(); }
        private void OnResultsShown(object sender, EventArgs e) { Host.LeftIcon.Visible = true; Host.Title.Text = StringTable.InstitutionTitle(); }
    }
}
