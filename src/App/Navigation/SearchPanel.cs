/*
 * Dictionary search UI built inside a host control: a TopBar's content area, any given control, or
 * a modal form it creates itself. Construction lays out a search header and a result area. It then
 * loads the shared word index on a BackgroundWorker through AppServices.GetWordIndex. When loading
 * finishes, the index's words feed the search box's autocomplete, and a non-empty pending query is
 * applied. A search maps the upper-cased input to the index's closest word and shows it with its
 * summary. Closing the host stops speech and releases the shared index.
 */
using System.Linq;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using Chat;
using Dialogs;

namespace App.Navigation
{
    internal class SearchPanel
    {
        public TopBar hostForm;
        public static string DefaultIdentity = AppState2.DeviceToken;
        public const string BuildTag = "TEST2018";
        public Control container;
        private Dialogs.SearchBox searchBox;
        private Label wordLabel;
        private TextBox detailsBox;
        private const int ResultPadding = 20;
        private System.ComponentModel.BackgroundWorker worker;
        private bool pendingAutoSearch;
        private string pendingSource = StringTable.GetString3();
        private string pendingQuery = StringTable.GetString3();
        /// <summary>
        /// Routes the TopBar's right action to OnClosed and builds into its content control.
        /// hostForm is set only here, so RefreshHost works only for panels created through this
        /// constructor.
        /// </summary>
        public SearchPanel(TopBar topBar)
        {
            hostForm = topBar;
            topBar.RightActivated += new System.EventHandler(OnClosed);
            topBar.Title.Text = StringTable.DictionaryTitle();
            topBar.RightActivated = new System.EventHandler(OnClosed);
            Initialize(topBar.ContentControl);
        }
        public SearchPanel(Control host)
        {
            Initialize(host);
        }
        /// <summary>
        /// Creates an 800 by 500 fixed dialog and shows it modally. This constructor returns only
        /// after the dialog closes, by which time OnClosed has released the word index.
        /// </summary>
        public SearchPanel()
        {
            var form = new Form
            {
                Icon = AppState.AppIcon,
                ShowInTaskbar = true,
                MinimizeBox = false,
                MaximizeBox = false,
                Text = StringTable.DictionaryTitle(),
                FormBorderStyle = FormBorderStyle.FixedSingle,
                Width = 800,
                Height = 500,
                StartPosition = FormStartPosition.CenterScreen
            };
            form.FormClosed += new FormClosedEventHandler(OnClosed);
            Initialize(form);
            form.ShowDialog();
        }
        /// <summary>
        /// BuildLayout must run before the worker starts, because the completion handler writes
        /// into searchBox.
        /// </summary>
        private void Initialize(Control host)
        {
            container = host;
            worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(LoadWordIndex);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(OnWordIndexLoaded);
            string indexPath = StringHelpers.CombinePaths(new string[] { AppState.DataFolderPath, DefaultIdentity });
            BuildLayout();
            worker.RunWorkerAsync(indexPath);
        }
        /// <summary>
        /// With a WinForms synchronization context, RunWorkerCompleted is raised on the thread that
        /// started the worker, which lets this handler touch controls. A false result means loading
        /// threw: the error popup shows and autocomplete stays empty.
        /// </summary>
        private void OnWordIndexLoaded(object sender, System.ComponentModel.RunWorkerCompletedEventArgs args)
        {
            if (!(bool)args.Result)
            {
                var dialog = new PopupDialog(null);
                var message = string.Format(StringTable.WordIndexErrorFormat(), AppState.ProductShortName);
                dialog.ShowMessage(message, StringTable.ErrorTitle(), StringTable.GetString129());
            }
            else
            {
                searchBox.TextInput.AutoCompleteCustomSource.Clear();
                // Replaces any earlier suggestions with every word in the index.
                searchBox.TextInput.AutoCompleteCustomSource.AddRange(AppServices.GetWordIndex().GetWords().ToArray());
                if (pendingQuery.Length > 0)
                {
                    SetQuery(pendingSource, pendingQuery, pendingAutoSearch);
                }
            }
            // The worker is disposed after its single run; each panel's Initialize creates its
            // own.
            worker.Dispose();
            searchBox.TextInput.Focus();
        }
        private void OnClosed(object sender, System.EventArgs args)
        {
            ControlFactory.StopSpeech();
            AppServices.ReleaseWordIndex();
        }
        /// <summary>
        /// Runs on a pool thread. Calling GetWordIndex is enough to build and cache the index. Any
        /// exception becomes a false result, so the completion handler never sees an error instead
        /// of a result.
        /// </summary>
        private void LoadWordIndex(object sender, System.ComponentModel.DoWorkEventArgs args)
        {
            try
            {
                _ = AppServices.GetWordIndex();
                args.Result = true;
            }
            catch (System.Exception)
            {
                args.Result = false;
            }
        }
        /// <summary>
        /// Sizes come from the container's current size, so it must be sized first. Example: a
        /// container 800 wide and 500 high gives a 400 by 40 search box in an 80-high header. That
        /// leaves 500 - 80 - 4 = 416 for results.
        /// </summary>
        public void BuildLayout()
        {
            container.BackColor = Theme.WhiteColor;
            int width = container.Width;
            int height = container.Height;
            int padding = 20;
            int gap = 4;
            int searchWidth = width / 2;
            int searchHeight = 40;
            var header = new Panel
            {
                Top = 0,
                Left = 0,
                BackColor = Theme.SecondaryColor,
                Height = searchHeight + padding * 2,
                Padding = new Padding(0)
            };
            searchBox = new Dialogs.SearchBox
            {
                Width = searchWidth,
                Height = searchHeight
            };
            searchBox.InputBackColor = ControlPaint.Light(Theme.SecondaryColor);
            searchBox.PressColor = System.Drawing.Color.White;
            searchBox.Font = FontSet.MediumFont;
            searchBox.ForeColor = System.Drawing.Color.White;
            searchBox.Text = StringTable.SearchButtonText();
            searchBox.ButtonColor = Theme.PanelBaseColor;
            // A radius of half the height gives fully rounded ends.
            searchBox.CornerRadius = searchHeight / 2;
            searchBox.Cursor = Cursors.Hand;
            searchBox.Top = 0;
            searchBox.Margin = new Padding(0);
            searchBox.TextInput.HintText = StringTable.SearchPlaceholder();
            searchBox.Click += new System.EventHandler(Search);
            searchBox.TextInput.KeyUp += new KeyEventHandler(OnSearchKeyUp);
            // Suggest mode with a custom source shows drop-down matches from the list filled once
            // the index loads.
            searchBox.TextInput.AutoCompleteMode = AutoCompleteMode.Suggest;
            searchBox.TextInput.AutoCompleteSource = AutoCompleteSource.CustomSource;
            header.Controls.Add(searchBox);
            container.Controls.Add(header);
            int resultHeight = height - header.Bottom - gap;
            FlowLayoutPanel results = BuildResultPanel(resultHeight, padding);
            results.Top = header.Bottom + gap;
            container.Controls.Add(results);
            ControlLayoutHelpers.SizeFlowChildrenMinimumWidth(container, null);
            ControlLayoutHelpers.CenterFirstChildVertically(header, null);
            ControlLayoutHelpers.CenterFirstChildHorizontally(header, null);
        }
        private void OnSearchKeyUp(object sender, KeyEventArgs args)
        {
            // Enter runs the same search as the button; the null event args are not used by
            // Search.
            if (args.KeyCode == Keys.Return)
            {
                Search(sender, null);
            }
        }
        /// <summary>
        /// Empty input shows a six-second toast and stops. Otherwise the trimmed, upper-cased query
        /// is replaced by the index's closest word. When the two differ, a correction line from
        /// FormatPair is put before the details.
        /// </summary>
        private void Search(object sender, System.EventArgs args)
        {
            string query = searchBox.TextInput.Text.Trim().ToUpper();
            if (query.Length == 0)
            {
                ToastNotifier.Show(container.FindForm(), StringTable.EmptySearchMessage(), 6000, ToastNotifier.Position.Center);
                return;
            }
            // Uses GetWordIndex directly, so a search before loading finished, or after it failed,
            // builds the index on the UI thread.
            SpellChecker checker = AppServices.GetWordIndex();
            string word = checker.FindClosestWord(query).Trim().ToUpper();
            string correction = StringTable.GetString3();
            if (!word.Equals(query))
            {
                correction = SpellChecker.FormatPair(query, word);
            }
            wordLabel.Text = word;
            string details = checker.LookupSummary(word, false);
            // An empty summary falls back to the converted query text, not the corrected word.
            if (details.Length == 0)
            {
                details = SpellChecker.ConvertText(query);
            }
            detailsBox.Text = correction + details;
        }
        /// <summary>
        /// Splits the height among a 50-pixel word row, a 1-pixel divider and the text box,
        /// reserving the margin. Example: height 416 with margin 20 leaves 416 - 50 - 1 - 20 = 345
        /// for the details box.
        /// </summary>
        private FlowLayoutPanel BuildResultPanel(int height, int margin)
        {
            int headerHeight = 50;
            int dividerHeight = 1;
            int textHeight = height - headerHeight - dividerHeight - margin;
            var panel = new FlowLayoutPanel
            {
                Width = 100,
                Height = height,
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                Top = margin,
                Left = margin,
                BackColor = Theme.WhiteColor
            };
            wordLabel = new Label
            {
                AutoSize = false,
                Font = FontSet.LargeBoldFont,
                Height = headerHeight,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                ForeColor = Theme.DarkPanelColor
            };
            // GetResultText is passed as a callback, so the button reads the labels' text at the
            // time it calls it instead of a snapshot taken here.
            PictureBox audioButton = ControlFactory.CreateAudioPlayButton(GetResultText);
            var wordRow = new Panel
            {
                Height = headerHeight
            };
            wordRow.Controls.Add(wordLabel);
            wordRow.Controls.Add(audioButton);
            // The label fills whatever width the right-docked audio button leaves.
            wordLabel.Dock = DockStyle.Fill;
            audioButton.Dock = DockStyle.Right;
            var divider = new Label
            {
                BackColor = Theme.DarkPanelColor,
                Height = dividerHeight
            };
            detailsBox = new TextBox
            {
                ReadOnly = true,
                Height = textHeight,
                Font = FontSet.MediumFont,
                BackColor = Theme.WhiteColor,
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                ForeColor = Theme.DarkPanelColor,
                BorderStyle = BorderStyle.None
            };
            panel.Controls.Add(wordRow);
            panel.Controls.Add(divider);
            panel.Controls.Add(detailsBox);
            // Each resize of the panel resizes its children to its width through the shared
            // helper.
            panel.Resize += ControlLayoutHelpers.SizeFlowChildrenWidth;
            return panel;
        }
        private string GetResultText()
        {
            return wordLabel.Text + StringTable.LineSeparator() + detailsBox.Text;
        }
        /// <summary>
        /// Puts the query into the box and, when search is true, runs it at once as if the button
        /// had been pressed.
        /// </summary>
        public void SetQuery(string source, string query, bool search = false)
        {
            searchBox.TextInput.Text = query;
            if (search)
            {
                Search(null, null);
            }
        }
        /// <summary>
        /// Closes the TopBar host with the optional animation; hostForm is only set by the TopBar
        /// constructor.
        /// </summary>
        public void RefreshHost(AnimationBase animation = null)
        {
            hostForm.Close(animation);
        }
    }
}
