/*
 * Shows the user's bookmarked questions inside a host control: a drop-down of titles with a
 * content viewer below it. Attaching to a container replaces the title list and the
 * title-to-bookmark map, then asks BookmarkRepository to load bookmarks with OnBookmarksLoaded as
 * the callback. That callback fills both collections and then either shows an empty-state label or
 * builds the selector and viewer. Choosing a title resolves the bookmark through the shared
 * ExamCatalog (section, bank, group, season, question) and renders the question's full text. The
 * TopBar constructor also sets the bar's title, and Navigate closes that bar.
 */
using App.Controls;
using Dialogs;
using AiChat;
using App.Navigation;
using App.Editors;
using App;
using ZenteVia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Question = App.Navigation.Question;

namespace Admissions
{
    class BookmarkPanel
    {
        /// <summary>
        /// Set only by the TopBar constructor; Navigate relies on it.
        /// </summary>
        public TopBar Host;
        public Control Container;
        private ContentViewer viewer;
        private ComboBox bookmarkSelector;
        /// <summary>
        /// If two bookmarks share a title, the later one replaces the earlier one here, while the
        /// title is added to titles twice.
        /// </summary>
        private Dictionary<string, BookmarkTable> bookmarksByTitle;
        private List<string> titles = new List<string>();

        public BookmarkPanel(TopBar topBar)
        {
            Host = topBar;
            topBar.Title.Text = StringTable.GetString1644();
            Attach(topBar.ContentControl);

        }

        public BookmarkPanel(Panel panel)
        {
            Attach(panel);
        }

        public void Attach(Control container)
        {
            Container = container;
            Container.BackColor = Theme.WhiteColor;
            RefreshBookmarks();
        }

        private void BuildView()
        {
            Padding spacing = new Padding(4);

            bookmarkSelector = new ComboBox
            {
                Cursor = Cursors.Hand,
                Width = 400,
                Font = FontSet.MediumFont,
                DropDownStyle = ComboBoxStyle.DropDownList,
                BackColor = Theme.BackgroundColor,
                ForeColor = Theme.BackgroundShade,
                Margin = spacing
            };

            Label caption = new Label
            {
                Text = StringTable.GetString2506(),
                Font = FontSet.MediumBoldFont,
                ForeColor = Color.White,
                Margin = spacing,
                AutoSize = true
            };

            // Index 0 is a placeholder entry, so real titles start at index 1; OnBookmarkSelected
            // relies on this offset.
            bookmarkSelector.Items.Add(StringTable.GetString2507());
            bookmarkSelector.SelectedIndex = 0;

            bookmarkSelector.Items.AddRange(titles.ToArray());
            // The handler is attached after the initial selection is set, so choosing the
            // placeholder at index 0 does not trigger a render.
            bookmarkSelector.SelectedIndexChanged += OnBookmarkSelected;

            FlowLayoutPanel header = new FlowLayoutPanel
            {
                Top = 0,
                Left = 0,
                Padding = new Padding(0, 0, 0, 10),
                Margin = new Padding(0),
                BackColor = Theme.BackgroundColor,
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };

            header.Controls.Add(caption);
            header.Controls.Add(bookmarkSelector);
            viewer = ControlFactory.CreateWebViewOrBrowser(100, 30);
            viewer.GetControl().Left = 4;

            // Subscribed before the header and viewer are added, so the sizing helper runs for
            // both of them.
            Container.ControlAdded += ControlLayoutHelpers.SizeFlowChildrenMinimumWidth;
            Container.Controls.Add(header);
            Container.Controls.Add(viewer.GetControl());

            viewer.GetControl().Top = header.Bottom;

            // The viewer was added last, so it is the child that fills the remaining height below
            // the header.
            ControlLayoutHelpers.StretchLastChildHeight(Container, null);
        }

        private void OnBookmarkSelected(object sender, EventArgs e)
        {
            // A value of -1 (no selection) or 0 (the placeholder) resets the viewer instead of
            // looking up a bookmark.
            if (bookmarkSelector.SelectedIndex < 1)
            {
                viewer.SetContent(StringTable.GetString3(), false);
                return;
            }

            ShowBookmark(bookmarkSelector.SelectedItem.ToString());
        }

        private void ShowBookmark(string title)
        {
            // Selector items other than the placeholder come from titles, which hold the same keys
            // as this map, so the lookup finds an entry.
            BookmarkTable bookmark = bookmarksByTitle[title];
            ExamCatalog catalog = ExamCatalog.GetShared();
            ContentPackage package = catalog.FindSection(bookmark.ContentName);
            // If the catalog has no section with this name, the viewer keeps whatever it showed
            // before.
            if (package == null)
            {
                return;
            }

            QuizSet quiz = package.GetBank(bookmark.ExamType).FindGroup(bookmark.Subject);
            // The bookmark's season is made active on the group before the record is built from
            // it, so the question ID is resolved within that season.
            quiz.SetActiveTopic(bookmark.Season);
            ExamRecord record = new ExamRecord(quiz, false, false, true);
            Question question = record.FindQuestion(bookmark.QuestionID);
            viewer.SetContent(question.ToFullText(), false);
        }

        private void RefreshBookmarks()
        {
            bookmarksByTitle = new Dictionary<string, BookmarkTable>();
            titles = new List<string>();
            // The callback fills the fresh collections created just above.
            BookmarkRepository.LoadBookmarks(OnBookmarksLoaded);
        }

        private void ShowEmptyMessage()
        {
            Label message = new Label();
            message.Top = 0;
            message.Left = 0;
            message.Text = StringTable.GetString2508();
            // Same font family as the medium bold font, but enlarged to 30 points.
            message.Font = new Font(FontSet.MediumBoldFont.FontFamily, 30, FontStyle.Bold);
            message.ForeColor = Color.Gray;
            message.TextAlign = ContentAlignment.MiddleCenter;
            Container.Controls.Add(message);
            ControlLayoutHelpers.SizeFlowChildrenHeight(Container, null);
            ControlLayoutHelpers.SizeFlowChildrenWidth(Container, null);
        }

        public void Navigate(AnimationBase animation = null)
        {
            Host.Close(animation);
        }

        /// <summary>
        /// Each title is read before FixSeasonProblem runs. The listed title therefore reflects the
        /// bookmark as loaded, while the map keeps the adjusted bookmark that ShowBookmark uses.
        /// </summary>
        private void OnBookmarksLoaded(List<BookmarkTable> bookmarks)
        {
            foreach (var bookmark in bookmarks)
            {
                string title = bookmark.GetTitle();
                titles.Add(title);
                bookmark.FixSeasonProblem();
                bookmarksByTitle[title] = bookmark;
            }

            // With no bookmarks, only the message label is added and BuildView is never called, so
            // the selector and viewer are never created.
            if (titles.Count == 0)
            {
                ShowEmptyMessage();
                return;
            }

            BuildView();
        }
    }
}
