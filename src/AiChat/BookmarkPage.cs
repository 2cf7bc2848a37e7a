/*
 * Shows the user's bookmarks inside the content area of a TopBar, with a subject filter, a
 * clear-all button and a paged card list. The constructor builds the controls once. Bookmark data
 * arrives later: BookmarkRepository.LoadBookmarks is started from the bar's Closed event and hands
 * its list to OnBookmarksLoaded. The page keeps the full list in bookmarks, while BookmarkList
 * shows either that same list or a filtered copy, so deletions made from a card come back through
 * OnBookmarkDeleted to keep the full list in step. UpdateEmptyState runs after each change to swap
 * between the list and the empty message.
 */
namespace AiChat {
    internal class BookmarkPage {
        private App.Navigation.TopBar topBar;
        private Dialogs.PageNavigator navigator;
        private App.Charts.Axes.BookmarkList bookmarkList;
        private Dialogs.IconButton clearButton;
        private System.Windows.Forms.ComboBox subjectBox;
        private System.Windows.Forms.Label emptyLabel;
        /// <summary>
        /// Master list of the loaded bookmarks. The subject filter always starts from it, and each
        /// load replaces it wholesale.
        /// </summary>
        private System.Collections.Generic.List<ZenteVia.BookmarkTable> bookmarks = new System.Collections.Generic.List<ZenteVia.BookmarkTable>();
        /// <summary>
        /// Read from the first catalog section and passed to BookmarkList as its showExamType flag.
        /// </summary>
        private bool hasTheoryBank;
        /// <summary>
        /// Size of the bar's content control, captured at construction. All positions below are
        /// computed from these values.
        /// </summary>
        private int width;
        private int height;
        public BookmarkPage(App.Navigation.TopBar bar) {
            topBar = bar;
            width = bar.ContentControl.Width;
            height = bar.ContentControl.Height;
            bar.Title.Text = App.StringTable.GetBookmarksTitle();
            BuildLayout();
            // Bookmarks are not loaded here. Loading starts only when the bar raises Closed, which
            // Refresh requests through topBar.Close.
            bar.Closed += OnClosed;
        }
        private void BuildLayout() {
            hasTheoryBank = App.Navigation.ExamCatalog.GetShared().FirstSection().HasTheoryBank();
            int margin = 16;
            System.Windows.Forms.PictureBox icon = new System.Windows.Forms.PictureBox
            {
                Width = 30,
                Height = 30,
                SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom,
                Image = App.Controls.ImageExtensions.ApplyColorOverlay((System.Drawing.Image)ZenteVia.Properties.Resources.subject, App.Navigation.Theme.BackgroundColor),
                Left = margin,
                Top = margin
            };
            topBar.ContentControl.Controls.Add((System.Windows.Forms.Control)icon);
            // The combo box starts just right of the icon, 4 pixels after icon.Right.
            subjectBox = App.Navigation.ControlFactory.CreateComboBox(200, margin, 4 + icon.Right, null);
            clearButton = App.Navigation.ControlFactory.CreateClickableLabel(App.StringTable.GetClearAllText(), 120, 32, 0, margin, new System.Drawing.Color?(App.Navigation.Theme.ButtonColor), (System.Drawing.Image)ZenteVia.Properties.Resources.delete_bin);
            // Right-aligns the clear button: with a content width of 800 and a button width of
            // 120, it sits at 800 - 120 - 16 = 664.
            clearButton.Left = width - clearButton.Width - margin;
            topBar.ContentControl.Controls.Add((System.Windows.Forms.Control)subjectBox);
            topBar.ContentControl.Controls.Add((System.Windows.Forms.Control)clearButton);
            int gap = 2;
            // The pager fills the remaining height under the clear button: if the button's Bottom
            // is 48 and height is 600, the pager gets Top 50 and Height 550.
            Dialogs.PageNavigator pager = new Dialogs.PageNavigator
            {
                Width = width,
                Top = clearButton.Bottom + gap,
                Height = height - clearButton.Bottom - gap
            };
            pager.Direction = System.Windows.Forms.FlowDirection.LeftToRight;
            pager.ItemSpacing = 20;
            navigator = pager;
            // Content names appear on cards only when the catalog has more than one section.
            bool showContentName = App.Navigation.ExamCatalog.GetShared().SectionCount() > 1;
            bookmarkList = new App.Charts.Axes.BookmarkList(hasTheoryBank, showContentName, OnBookmarkDeleted);
            navigator.DataSource = bookmarkList;
            // Signals the pager once while the list is still empty, before any bookmarks are
            // loaded.
            bookmarkList.NotifyChanged();
            topBar.ContentControl.Controls.Add((System.Windows.Forms.Control)navigator);
            emptyLabel = App.Navigation.ControlFactory.CreateLabel(App.StringTable.GetNoBookmarksText(), 0, 0, 0, 0, Admissions.FontSet.LargeFont);
            // Centers the empty-state label in the content area; it stays hidden until
            // UpdateEmptyState finds no bookmarks.
            emptyLabel.Left = (width - emptyLabel.Width) / 2;
            emptyLabel.Top = (height - emptyLabel.Height) / 2;
            topBar.ContentControl.Controls.Add((System.Windows.Forms.Control)emptyLabel);
            emptyLabel.Visible = false;
            // Handlers are attached last, after every control they touch exists.
            subjectBox.SelectedIndexChanged += OnSubjectChanged;
            clearButton.Click += OnClearClick;
        }
        /// <summary>
        /// With nothing loaded, this only shows an informational dialog with no callback. Otherwise
        /// it passes ClearAll as the callback of a confirmation dialog.
        /// </summary>
        private void ConfirmClear() {
            if (bookmarks.Count == 0) {
                App.Navigation.ControlFactory.ShowMessageDialog(App.StringTable.GetNothingToClearText(), App.StringTable.GetNothingToClearTitle(), App.StringTable.GetString3(), null, null);
                return;
            }
            App.Navigation.ControlFactory.ShowMessageDialog(App.StringTable.GetClearAllPrompt(), App.StringTable.GetClearAllTitle(), App.StringTable.GetDeleteText(), ClearAll, null);
        }
        /// <summary>
        /// Keeps exactly one of the empty label and the pager visible, based on what bookmarkList
        /// currently shows, which may be a filtered subset.
        /// </summary>
        private void UpdateEmptyState() {
            emptyLabel.Visible = bookmarkList.GetCount() == 0;
            navigator.Visible = bookmarkList.GetCount() > 0;
        }
        private void FilterBySubject() {
            string subject = subjectBox.Text;
            // Index 0 is the entry from GetAllSubjectsText and -1 means nothing is selected, so
            // both cases show the full list.
            if (subjectBox.SelectedIndex < 1 || string.IsNullOrEmpty(subject)) {
                bookmarkList.SetBookmarks(bookmarks);
                UpdateEmptyState();
                return;
            }
            // Keeps only bookmarks whose Subject equals the selected text, compared by ordinal,
            // case-sensitive equality: for items [all, Biology, Chemistry], choosing index 2 keeps
            // only Chemistry bookmarks.
            System.Collections.Generic.List<ZenteVia.BookmarkTable> filtered = new System.Collections.Generic.List<ZenteVia.BookmarkTable>();
            foreach (ZenteVia.BookmarkTable bookmark in bookmarks) {
                if (bookmark.Subject.Equals(subject)) {
                    filtered.Add(bookmark);
                }
            }
            bookmarkList.SetBookmarks(filtered);
            UpdateEmptyState();
        }
        private void LoadBookmarks() {
            BookmarkRepository.LoadBookmarks(OnBookmarksLoaded);
        }
        /// <summary>
        /// Closes the bar with the given animation; the reload happens in OnClosed, not here.
        /// </summary>
        public void Refresh(App.Controls.AnimationBase animation = null) {
            topBar.Close(animation);
        }
        /// <summary>
        /// Runs the repository clear on a pool thread. Then it empties the master list and hands it
        /// to bookmarkList, so the card list and the empty state agree.
        /// </summary>
        private async void ClearAll(Dialogs.ModalDialog dialog) {
            await System.Threading.Tasks.Task.Run(new System.Action(BookmarkRepository.ClearBookmarks));
            bookmarks.Clear();
            bookmarkList.SetBookmarks(bookmarks);
            UpdateEmptyState();
        }
        /// <summary>
        /// Builds the filter choices from the loaded list: the distinct subjects, sorted, with the
        /// GetAllSubjectsText entry inserted at index 0. Subjects [Math, Art, Math] become [all,
        /// Art, Math].
        /// </summary>
        private void OnBookmarksLoaded(System.Collections.Generic.List<ZenteVia.BookmarkTable> loaded) {
            bookmarks = loaded;
            if (loaded.Count > 0) {
                System.Collections.Generic.List<string> subjects = new System.Collections.Generic.List<string>();
                foreach (ZenteVia.BookmarkTable bookmark in loaded) {
                    subjects.Add(bookmark.Subject);
                }
                subjects = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Distinct<string>(subjects));
                subjects.Sort();
                subjects.Insert(0, App.StringTable.GetAllSubjectsText());
                subjectBox.Items.Clear();
                System.Windows.Forms.ComboBox.ObjectCollection items = subjectBox.Items;
                string[] names = subjects.ToArray();
                items.AddRange(names);
                // Items.Clear resets the selection to -1, so setting index 0 raises
                // SelectedIndexChanged, and FilterBySubject then hands the full list to
                // bookmarkList. The empty branch below raises no such event, so it sets the list
                // directly.
                subjectBox.SelectedIndex = 0;
            } else {
                bookmarkList.SetBookmarks(bookmarks);
            }
            UpdateEmptyState();
        }
        private void OnSubjectChanged(object sender, System.EventArgs e) {
            FilterBySubject();
        }
        private void OnClearClick(object sender, System.EventArgs e) {
            ConfirmClear();
        }
        private void OnClosed(object sender, System.EventArgs e) {
            LoadBookmarks();
        }
        /// <summary>
        /// When no filter is applied, bookmarkList holds this same list instance and has already
        /// removed the item, so Remove here finds nothing. With a filter active, it drops the item
        /// from the master list.
        /// </summary>
        private void OnBookmarkDeleted(ZenteVia.BookmarkTable bookmark) {
            bookmarks.Remove(bookmark);
            UpdateEmptyState();
        }
    }
}
