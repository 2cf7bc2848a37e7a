/*
 * Supplies the bookmark cards to a pager: GetCount and GetItem build one rounded card per
 * bookmark, and SetBookmarks swaps the list and calls NotifyChanged. Clicking a card opens the
 * bookmarked question in a large modal. Each card's arrow button opens a context menu whose view
 * and delete actions act on the index stored in selectedIndex. Deleting asks for confirmation,
 * removes the bookmark from the repository on a pool thread and then from the list, reports it
 * through deleteCallback, and signals a change so the cards are rebuilt with fresh indexes.
 */
namespace App.Charts.Axes {
    internal class BookmarkList : Dialogs.DataSourceBase {
        private const int CardWidth = 444;
        private const int Margin = 10;
        private Admissions.ContextMenuBuilder menu;
        private System.Action<ZenteVia.BookmarkTable> deleteCallback;
        private System.Collections.Generic.List<ZenteVia.BookmarkTable> bookmarks = new System.Collections.Generic.List<ZenteVia.BookmarkTable>();
        private bool showExamType;
        private bool showContentName;
        /// <summary>
        /// Index of the card whose menu was opened last. The menu actions read it later, when the
        /// list may already have changed.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Starting height for each card; GetItem replaces it with the height its labels need.
        /// </summary>
        private int cardHeight = 100;
        public BookmarkList(bool showExamType, bool showContentName, System.Action<ZenteVia.BookmarkTable> deleteCallback) {
            this.showExamType = showExamType;
            this.showContentName = showContentName;
            this.deleteCallback = deleteCallback;
            // The two menu entries are added once here and shared by every card; ShowMenu sets
            // selectedIndex before showing them.
            menu = new Admissions.ContextMenuBuilder();
            menu.AddItem(App.StringTable.GetViewText(), (System.Drawing.Image)ZenteVia.Properties.Resources.show, new System.Action(ShowSelected), System.Windows.Forms.Keys.None);
            menu.AddItem(App.StringTable.GetDeleteText(), (System.Drawing.Image)ZenteVia.Properties.Resources.delete_trash, new System.Action(DeleteSelected), System.Windows.Forms.Keys.None);
        }
        /// <summary>
        /// Looks up the section by ContentName and returns silently when it is missing. Otherwise
        /// it gets the bank by exam type, the group by subject and the active topic by season,
        /// finds the question by id, and shows its full text.
        /// </summary>
        private void ShowQuestion(int index) {
            ZenteVia.BookmarkTable bookmark = bookmarks[index];
            App.Navigation.ContentPackage package = App.Navigation.ExamCatalog.GetShared().FindSection(bookmark.ContentName);
            if (package == null) {
                return;
            }
            App.Navigation.QuizSet quizSet = package.GetBank(bookmark.ExamType).FindGroup(bookmark.Subject);
            quizSet.SetActiveTopic(bookmark.Season);
            App.Navigation.ExamRecord record = new App.Navigation.ExamRecord(quizSet, false, false, true, false);
            App.Navigation.Question question = record.FindQuestion(bookmark.QuestionID);
            Dialogs.ContentViewer viewer = App.Navigation.ControlFactory.CreateWebViewOrBrowser(100, 30, false, true);
            Dialogs.ModalDialog modal = App.Navigation.ControlFactory.CreateModal(NiceViews.ModalSize.LARGE, NiceViews.ModalSize.LARGE);
            modal.AddSizedControl(viewer.GetControl(), 1f, 1f, false, App.StringTable.GetString3());
            // The title joins subject, season and question number with the GetString70 separator,
            // and puts the exam type in front when showExamType is set.
            string title = $"{bookmark.Subject}{App.StringTable.GetString70()}{bookmark.Season}{App.StringTable.GetString70()}{bookmark.QuestionNo}";
            if (showExamType) {
                title = string.Concat(bookmark.ExamType, App.StringTable.GetString70(), title);
            }
            modal.Title = title;
            viewer.SetContent(question.ToFullText(), false);
            modal.AddCancelButton(App.StringTable.GetString10());
            modal.ShowDialog();
        }
        private void ConfirmDelete(int index) {
            ZenteVia.BookmarkTable bookmark = bookmarks[index];
            // The lambda captures the bookmark object rather than its index, so the removal still
            // targets the right item if the list changed before the callback runs. NotifyChanged
            // follows the removal because each card's handlers hold the index it had when it was
            // built.
            App.Navigation.ControlFactory.ShowMessageDialog(App.StringTable.GetDeletePromptStart() + bookmark.QuestionID + App.StringTable.GetDeletePromptEnd(), App.StringTable.GetDeleteBookmarkTitle(), App.StringTable.GetDeleteText(), async dialog => {
                await System.Threading.Tasks.Task.Run(() => AiChat.BookmarkRepository.DeleteBookmark(bookmark.Hash));
                bookmarks.Remove(bookmark);
                deleteCallback?.Invoke(bookmark);
                NotifyChanged();
            }, null);
        }
        public override int GetCount() {
            return bookmarks.Count;
        }
        public override System.Windows.Forms.Control GetItem(int index) {
            ZenteVia.BookmarkTable bookmark = bookmarks[index];
            App.Controls.RoundedPanel card = new App.Controls.RoundedPanel
            {
                Width = 444,
                Height = cardHeight
            };
            card.CornerRadius = 10;
            card.FillColor = App.Navigation.Theme.BeigeColor;
            card.BorderWidth = 0;
            // The badge shows the 1-based position, so index 0 is formatted through
            // GetNumberFormat as number 1.
            Dialogs.RoundedLabel numberBadge = App.Navigation.ControlFactory.CreateTextBadge(string.Format(App.StringTable.GetNumberFormat(), index + 1), new System.Drawing.Color?(App.Navigation.Theme.LightestColor), null);
            numberBadge.Left = 10;
            numberBadge.Top = 10;
            card.Controls.Add((System.Windows.Forms.Control)numberBadge);
            // The heading starts as the subject, gets the exam type in front when showExamType is
            // set, then the content name in front of that when showContentName is set. Content A,
            // exam B and subject C give A, B, C joined by the GetString70 separator.
            string heading = bookmark.Subject;
            if (showExamType) {
                heading = bookmark.ExamType + App.StringTable.GetString70() + bookmark.Subject;
            }
            if (showContentName) {
                heading = bookmark.ContentName + App.StringTable.GetString70() + heading;
            }
            System.Windows.Forms.Label headingLabel = App.Navigation.ControlFactory.CreateLabel(heading, 10, 0, 0, 0, Admissions.FontSet.MediumBoldFont);
            card.Controls.Add((System.Windows.Forms.Control)headingLabel);
            headingLabel.AutoSize = true;
            // Centering uses the width AutoSize gives the label: a 200-pixel heading gets Left
            // (444 - 200) / 2 = 122.
            headingLabel.Left = (444 - headingLabel.Width) / 2;
            int buttonSize = 32;
            Dialogs.IconButton menuButton = App.Navigation.ControlFactory.CreateClickableLabel(App.StringTable.GetString3(), buttonSize, buttonSize, 0, 10, new System.Drawing.Color?(App.Navigation.Theme.BackgroundColor), (System.Drawing.Image)ZenteVia.Properties.Resources.arrow_down1);
            menuButton.Left = 444 - menuButton.Width - 10;
            card.Controls.Add((System.Windows.Forms.Control)menuButton);
            System.Windows.Forms.Label seasonLabel = App.Navigation.ControlFactory.CreateLabel($"{bookmark.Season}{App.StringTable.GetString70()}{bookmark.QuestionNo}", numberBadge.Bottom + 10, 10, 0, 0, (System.Drawing.Font)null);
            card.Controls.Add((System.Windows.Forms.Control)seasonLabel);
            // The date shares the season label's top and is right-aligned 10 pixels in from the
            // card edge.
            System.Windows.Forms.Label dateLabel = App.Navigation.ControlFactory.CreateLabel(bookmark.FormattedEntryDate(), seasonLabel.Top, 0, 0, 0, (System.Drawing.Font)null);
            dateLabel.AutoSize = true;
            card.Controls.Add((System.Windows.Forms.Control)dateLabel);
            dateLabel.Left = 444 - dateLabel.Width - 10;
            // The card ends 10 pixels below the date label, replacing the cardHeight default.
            card.Height = dateLabel.Bottom + 10;
            menuButton.Click += (sender, e) => ShowMenu(menuButton, index);
            // Every control on the card except the menu button opens the question.
            AttachClick(card, menuButton, index);
            return card;
        }
        private void ShowMenu(System.Windows.Forms.Control control, int index) {
            selectedIndex = index;
            menu.ShowBeside(control, false);
        }
        /// <summary>
        /// Windows Forms does not pass a child's click to its parent, so the handler is attached to
        /// the control and, recursively, to each descendant. The excluded control and everything
        /// inside it are skipped.
        /// </summary>
        private void AttachClick(System.Windows.Forms.Control control, System.Windows.Forms.Control excluded, int index) {
            control.Cursor = System.Windows.Forms.Cursors.Hand;
            control.Click += (sender, e) => ShowQuestion(index);
            foreach (System.Windows.Forms.Control child in control.Controls) {
                if (child != excluded) {
                    AttachClick(child, excluded, index);
                }
            }
        }
        /// <summary>
        /// The list is kept by reference rather than copied, so with no filter applied,
        /// BookmarkPage's master list and this list are one object.
        /// </summary>
        public void SetBookmarks(System.Collections.Generic.List<ZenteVia.BookmarkTable> items) {
            bookmarks = items;
            NotifyChanged();
        }
        private void ShowSelected() {
            // Guards against a list that shrank, for example through SetBookmarks, after the menu
            // recorded its index.
            if (selectedIndex >= bookmarks.Count) {
                return;
            }
            ShowQuestion(selectedIndex);
        }
        private void DeleteSelected() {
            // Same guard as ShowSelected, applied before the confirmation dialog.
            if (selectedIndex >= bookmarks.Count) {
                return;
            }
            ConfirmDelete(selectedIndex);
        }
    }
}
