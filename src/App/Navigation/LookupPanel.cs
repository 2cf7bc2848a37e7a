/*
 * A WinForms glossary lookup panel: the constructor stores the size, takes the shared HelpCatalog
 * and builds a root panel with a search header, a title label and a read-only text box. Pressing
 * Return or clicking the search box runs OnSearch. OnSearch maps the typed text to a catalog key
 * through GetDisplayKey, then oorText shows that key and the text from FormatHelp. Empty input and
 * unmatched keys show a toast for 6000 ms instead.
 */
using System.Windows.Forms;
using Admissions;
using App;
using App.Controls;
using Dialogs;

namespace App.Navigation
{
    class LookupPanel
    {
        // glossary
        private HelpCatalog _catalog;

        // layout geometry
        private const int HeaderHeight = 60;
        /// <summary>
        /// The content box gets whatever height is left after the header and the title; e.g. a 500
        /// px panel leaves 500 - 30 - 60 = 410 px.
        /// </summary>
        private const int TitleHeight = 30;

        // gui
        private int _width;
        private int _height;
        private Panel _panel;
        private Dialogs.SearchBox _searchBox;
        private Label _titleLabel;
        private TextBox _contentBox;

        /// <summary>
        /// Build the panel used to look up keywords.
        /// </summary>
        public LookupPanel(int width, int height)
        {
            _width = width;
            _height = height;

            // The first call to HelpCatalog.Instance reads and parses the glossary file, so the
            // first LookupPanel may be slow to build. Later panels share the same catalog.
            _catalog = HelpCatalog.Instance();
            // BuildPanel reads _width and _height, so both must be set before this call.
            BuildPanel();
        }

        /// <summary>
        /// BuildPanel sets this to the root panel. OnSearch uses it to find the host form for its
        /// toasts.
        /// </summary>
        public Panel HeaderPanel
        {
            get { return _panel; }
            set { _panel = value; }
        }

        // The method that creates the callable menu
        private void BuildPanel()
        {
            Panel panel = new Panel()
            {
                Width = _width,
                Height = _height,
                BackColor = Theme.WhiteColor,
            };

            Panel controlPanel = new Panel()
            {
                Width = _width,
                Height = HeaderHeight,
                BackColor = Theme.SecondaryColor,
            };

            // add header
            int fontSize = 40;
            // The search box is half the panel width and 40 px high, the same value later used for
            // its corner radius.
            _searchBox = new Dialogs.SearchBox()
            {
                Width = _width / 2,
                Height = fontSize,
            };
            _searchBox.InputBackColor = ControlPaint.Light(Theme.SecondaryColor);
            _searchBox.PressColor = System.Drawing.Color.White;
            _searchBox.Font = FontSet.MediumFont;
            _searchBox.ForeColor = System.Drawing.Color.White;
            _searchBox.Text = StringTable.LookupPrompt();
            _searchBox.ButtonColor = Theme.PanelBaseColor;
            // The corner radius is half the search box height, giving fully rounded ends; e.g. 40 /
            // 2 = 20.
            _searchBox.CornerRadius = fontSize / 2;
            _searchBox.Cursor = System.Windows.Forms.Cursors.Hand;
            _searchBox.Top = 0;
            _searchBox.Margin = new Padding(0);
            _searchBox.TextInput.HintText = StringTable.LookupPlaceholder();

            // A click and the Return key both lead to OnSearch, so both paths run the same
            // validation and lookup.
            _searchBox.Click += OnSearch;
            _searchBox.TextInput.KeyUp += OnSearchKeyUp;
            _searchBox.TextInput.AutoCompleteMode = AutoCompleteMode.Suggest;
            _searchBox.TextInput.AutoCompleteSource = AutoCompleteSource.CustomSource;
            AutoCompleteStringCollection autolist = new AutoCompleteStringCollection();
            // The suggestions are the catalog's original keys. ToList copies them once here, so
            // they are fixed when the panel is built.
            autolist.AddRange(_catalog.ListTopics().ToArray());
            _searchBox.TextInput.AutoCompleteCustomSource = autolist;

            // add controls
            controlPanel.Controls.Add(_searchBox);

            // add results
            _titleLabel = new Label()
            {
                Font = FontSet.LargeBoldFont,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Width = _width,
                Height = TitleHeight,
                AutoSize = false,
                BackColor = Theme.WhiteColor,
                ForeColor = Theme.DarkPanelColor
            };

            // The box is 20 px narrower than the panel and starts 20 px from the left, which keeps
            // its right edge flush with the panel.
            _contentBox = new TextBox
            {
                ReadOnly = true,
                Height = _height - TitleHeight - HeaderHeight,
                Width = _width - 20,
                Font = FontSet.MediumFont,
                BackColor = Theme.WhiteColor,
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                ForeColor = Theme.DarkPanelColor,
                BorderStyle = BorderStyle.None,
                Left = 20
            };

            // order matter a bit here
            panel.Controls.Add(controlPanel);
            panel.Controls.Add(_titleLabel);
            panel.Controls.Add(_contentBox);

            ControlLayoutHelpers.ArrangeChildrenVertically(panel, true);
            ControlLayoutHelpers.CenterFirstChildHorizontally(controlPanel, null);
            ControlLayoutHelpers.CenterFirstChildVertically(controlPanel, null);

            HeaderPanel = panel;
        }

        // Event handler for the search box keys
        private void OnSearchKeyUp(object sender, KeyEventArgs e)
        {
            // OnSearch is passed null for its event args, which it never reads.
            if (e.KeyCode == Keys.Return)
            {
                OnSearch(sender, null);
            }
        }

        // Event handler for the search
        private void OnSearch(object sender, System.EventArgs e)
        {
            // get text and sanitized it a bit
            string keyword = _searchBox.TextInput.Text.Trim().ToUpper();

            // Trim runs first, so input made only of whitespace also counts as empty. The
            // upper-casing does not affect the match, because GetDisplayKey lowercases the key
            // again.
            if (keyword.Length == 0)
            {
                ToastNotifier.Show(HeaderPanel.FindForm(), StringTable.LookupEmptyMessage(), 6000, ToastNotifier.Position.Center);

                // was empty search so bail
                return;
            }

            // find the matching key
            string definition = _catalog.GetDisplayKey(keyword);

            // show result
            if (string.IsNullOrEmpty(definition))
            {
                // A null or empty display key is treated as no match.
                ToastNotifier.Show(HeaderPanel.FindForm(), StringTable.LookupNotFoundMessage(), 6000, ToastNotifier.Position.Center);
                return;
            }

            // This passes the catalog's original key rather than the typed text, so the title
            // keeps the key's own casing.
            oorText(definition);
        }

        /// <summary>
        /// FormatHelp repeats the same key normalization, so the original key found by
        /// GetDisplayKey resolves to the same entry.
        /// </summary>
        private void oorText(string definition)
        {
            _titleLabel.Text = definition;

            // format the definition
            string content = _catalog.FormatHelp(definition);
            _contentBox.Text = content;
        }
    }
}
