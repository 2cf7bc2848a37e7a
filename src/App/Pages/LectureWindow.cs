/*
 * Builds and runs a maximized window for one lecture. A top menu bar holds the lecture name, the
 * current entry and an extra-actions menu. A split container shows a tag header, a search box and
 * a sectioned entry list on the left, and the open entry on the right. A floating assistant tile
 * opens a chat panel. LoadLecture registers the folder and hands LoadTable to the LectureSession
 * as its callback; LoadTable groups entries by Path, builds the list and selects the current
 * entry. The name and tag filters both go through BuildLectureBox, which rebuilds the sections and
 * the visible index maps that SelectLecture and FindCurrentBoxItem depend on. Closing the form
 * runs the close handler, releases the view, locks the key store entry and later deletes the temp
 * folder.
 */
using System;
using Lib;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using Dialogs;
using App.Navigation;
using Admissions;
using App.Controls;
using AiChat;
using Chat;
using System.IO;
using IconButton = Dialogs.IconButton;
using ReportBuilder = Chat.ReportBuilder;
using SearchBox = App.Navigation.SearchBox;

namespace App.Pages
{
    internal partial class LectureWindow : PageHost
    {
        public const int WindowMaxWidth = 700;
        /// <summary>
        /// Built in the constructor as the StringTable lecture prefix plus the given path; the same
        /// value is used to unlock the key store at construction and to lock it in ReleaseLecture.
        /// </summary>
        private string mPath;
        /// <summary>
        /// Shared height of the top bar and every menu item on it; mWidth is the width passed to
        /// each of those items.
        /// </summary>
        private const int mTopHeight = 36;
        private const int mWidth = 26;
        private ContentPackage mWorkspace;
        /// <summary>
        /// Null until LoadLecture runs, and the import, export, delete, download and report actions
        /// all dereference it.
        /// </summary>
        private LectureFolder lecture; // A lecture is the subject of study for a class. 
        private Form mForm;
        private SplitContainer splitContainer;
        private ItemLayoutPanel mMenu;
        private HoverIconPanel mSwitchUsedButton;
        /// <summary>
        /// Its panel sits inside mListPanel on the left side; LoadTable adds it there. Sections[i]
        /// lines up with mVisibleIdOrder[i] after each BuildLectureBox pass.
        /// </summary>
        private SectionManager mRightBox;
        private LectureTestPanel mNoteBoard;
        private ChatPanel mInboxPopUp;
        private ToolbarPanel mHeaderBar;
        private IconButton mSearchButton;
        private SearchBox mSearchBar;
        private Panel mListPanel;
        /// <summary>
        /// One session per lecture path. BuildLectureBox rewrites its GetItems list to the filtered
        /// order, so previous and next navigation moves only among visible entries.
        /// </summary>
        private LectureSession mLessonInfo;

        public ContentPackage AppContext()
        {
            return mWorkspace;
        }

        public ItemLayoutPanel GetToolbar()
        {
            return mMenu;
        }

        public string LectureId()
        {
            // Takes the name of the workspace's current folder, not the path passed to the
            // constructor.
            return mWorkspace.ExtraContent.CurrentFolder().Name;
        }

        public string SearchText()
        {
            // Holds the filter in the lower-cased, trimmed form that ApplySearch stores.
            return mNameFilter;
        }

        /// <summary>
        /// Null input is ignored. Text is lower-cased and trimmed before it is compared, so "
        /// Intro " and "intro" count as the same filter and do not trigger a second rebuild.
        /// </summary>
        public void ApplySearch(string x)
        {
            if(x == null)
            {
                return ;
            }
            string lowerCased = x.ToLower().Trim();
            if (lowerCased.Equals(mNameFilter))
            {
                return ;
            }
            mNameFilter = lowerCased;
            // RefreshList rebuilds the list and may move the selection to the first visible entry.
            RefreshList();
        }

        public string LectureTitle()
        {
            // Returns the path given to the constructor, the same value as DisplayName.
            return mName;
        }

        public LectureSession LectureSetAccessor()
        {
            return mLessonInfo;
        }

        /// <summary>
        /// LoadTable fills this map from the lecture's entries, grouped by Path; mLessonIdOrder
        /// keeps the paths in first-seen order and drives the order of the sections.
        /// </summary>
        private Dictionary<string, List<LectureEntry>> mLessonIdToDocs = new Dictionary<string, List<LectureEntry>>();
        private List<string> mLessonIdOrder = new List<string>();
        /// <summary>
        /// Filtered counterparts rebuilt on every BuildLectureBox pass; they map a visible entry to
        /// its section index and item index.
        /// </summary>
        private Dictionary<string, List<LectureEntry>> mVisibleIdToDocs = new Dictionary<string, List<LectureEntry>>();
        private List<string> mVisibleIdOrder = new List<string>();

        /// <summary>
        /// Free-text name filter; mLectureNameFilter is the tag filter chosen from the header
        /// drop-down.
        /// </summary>
        private string mNameFilter = StringTable.GetString3();
        private string mName = StringTable.GetString3();
        private string mLectureNameFilter = StringTable.GetString3();
        private Action mCloseHandler;
        private ContextMenuBuilder mMoreAppsMenu;
        /// <summary>
        /// Stores the inputs, opens the workspace connection from the unlocked key for mPath,
        /// creates the session, then builds the form. No lecture is loaded until LoadLecture is
        /// called.
        /// </summary>
        public LectureWindow(ContentPackage workspace, string path, Action handler)
        {
            mWorkspace = workspace;
            mName = path;
            mCloseHandler = handler;
            mPath = StringTable.GetLecturePathPrefix()+path;
            workspace.ExtraContent.InitConnectionFromDb(KeyStore.Unlock(mPath, StringTable.GetString3()));
            mLessonInfo = new LectureSession(path);
            CreateForm();
        }

        private void CreateForm()
        {
            mForm = new Form();
            mForm.WindowState = FormWindowState.Maximized;
            mForm.Icon = AppState.AppIcon;
            mForm.BackColor = Color.White;
            mForm.MinimumSize = new Size(900, 600);
            mForm.Text = AppState.BuildBaseUrl()+StringTable.GetLectureWindowTitleSuffix();
            // Subscribed before the ReleaseLecture handler further down, so the caller's close
            // handler runs first. The temp folder is deleted recursively on a delayed async step
            // after that.
            mForm.FormClosed += (x, y) =>
            {
                mCloseHandler?.Invoke();
                AsyncInvoker.RunDelayedAsync(() =>
                {
                    AsyncInvoker.RunThenAsync(() =>
                    {
                        var past = LectureStorage.TempFolder();
                        if (Directory.Exists(past))
                        {
                            Directory.Delete(past, true);
                        }
                    }, () => { }) ;
                }, 100);
            };

            // Both handlers do nothing until LoadTable sets mIsLectureLoaded. After that, focus
            // changes resume or pause the session timer.
            mForm.Activated += (x, y) => { PlayInterimNote(); };
            mForm.Deactivate += (x, y) => { StopInterimNote(); };

            Color barColor = Theme.SecondaryColor;

            mMenu = new ItemLayoutPanel(barColor, mTopHeight,8);
            // Created first but added after the notes and lecture items, so the order of AddItem
            // calls, not the order of creation, fixes its place on the bar.
            mTitleMenu = ControlFactory.CreateRightImageMenuItem(mName, ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.user_black, Theme.BackgroundShade), ItemAlignment.Right, StringTable.GetString3(), mWidth, mTopHeight);

            // LoadTable later sets this item's caption and icon to the lecture name and cover;
            // LoadLectureDoc sets mLectureMenu's caption to the open entry's name.
            mNotesMenu = ControlFactory.CreateRightImageMenuItem(StringTable.GetString3(), ZenteVia.Properties.Resources.literature, ItemAlignment.Left, StringTable.GetString3(), mWidth, mTopHeight);
            mMenu.AddItem(mNotesMenu);

            mLectureMenu = ControlFactory.CreateRightImageMenuItem(StringTable.GetString3(), null, ItemAlignment.Center, StringTable.GetString3(), mWidth, mTopHeight);
            mMenu.AddItem(mLectureMenu);
            
            mMenu.AddItem(mTitleMenu);

            //More on right.
            mHomeButton = ControlFactory.CreateImageMenuItem(StringTable.GetString3(), ZenteVia.Properties.Resources.home, ItemAlignment.Right, StringTable.GetHomeTooltip(), mWidth, mTopHeight);
            mMenu.AddItem(mHomeButton);
            // Closing the form fires both FormClosed handlers, so Home also releases the lecture.
            mHomeButton.SetClickHandler((x, y) => { mForm.Close(); });

            // Fixed actions come first. A separator and one item per launcher action are added
            // only when the launcher returns any actions.
            mMoreAppsMenu = new ContextMenuBuilder();
            mMoreAppsMenu.AddItem(StringTable.GetProgressMenuText(), ZenteVia.Properties.Resources.progress, () => { ShowProgressStats(); }, Keys.None);
            mMoreAppsMenu.AddItem(StringTable.GetReportMenuText(), ZenteVia.Properties.Resources.report, () => { ShowActivityReport(); }, Keys.None);
            mMoreAppsMenu.AddItem(StringTable.GetNotesMenuText(), ZenteVia.Properties.Resources.note, () => { OpenAssistantWindow(); }, Keys.None);
            mMoreAppsMenu.AddItem(StringTable.GetSavedAnswersMenuText(), ZenteVia.Properties.Resources.table, () => OpenSavedAnswers(), Keys.None);
            mMoreAppsMenu.AddItem(StringTable.GetImportMenuText(), ZenteVia.Properties.Resources.import, () => ImportMaterials(), Keys.None);
            mMoreAppsMenu.AddItem(StringTable.GetExportMenuText(), ZenteVia.Properties.Resources.export, () => { ExportMaterials(); }, Keys.None);
            mMoreAppsMenu.AddItem(StringTable.GetDownloadMenuText(), ZenteVia.Properties.Resources.download, () => DownloadMaterials(), Keys.None);
            mMoreAppsMenu.AddItem(StringTable.GetDeleteMenuText(), ZenteVia.Properties.Resources.delete_bin, () => DeleteSelectedMaterials(), Keys.None);
            Dictionary<string, Action> otherApps = AppLauncher.GetInstance().BuildMenuActions();
            if(otherApps.Count > 0)
            {
                mMoreAppsMenu.AddSeparator();
                foreach(string key in otherApps.Keys)
                {
                    Action get = otherApps[key];
                    mMoreAppsMenu.AddItem(key, ZenteVia.Properties.Resources.more_app, get, Keys.None);
                }
            }
            var settingsMenu = ControlFactory.CreateImageMenuItem(StringTable.GetString3(), ZenteVia.Properties.Resources.menu, ItemAlignment.Right, StringTable.GetMoreMenuTooltip(), mWidth, mTopHeight);
            mMenu.AddItem(settingsMenu);
            // Opens the extra-actions menu next to the bar item that was clicked.
            settingsMenu.SetClickHandler((x, y) => { mMoreAppsMenu.ShowBeside(settingsMenu.GetHostControl(), true); });
            mForm.Controls.Add(mMenu.GetRootControl());
            splitContainer = ControlFactory.CreateSplitContainer();
            splitContainer.IsSplitterFixed = true;
            splitContainer.Panel2.BackColor = Color.White;
            splitContainer.Panel1.AutoScroll = true;
            // The sidebar gets 2/7 of the working width, clamped to 250..400. For example, 1050
            // gives 300, 1400 gives 400 (capped), and 700 gives 200, which is raised to 250.
            splitContainer.SplitterDistance = Math.Max(250, Math.Min(400, 2 * UiMetrics.ScreenWorkingWidth()/7));
            mForm.Controls.Add(splitContainer);
            // Places the split area directly under the menu bar; ResizeSelf later sets its width
            // and fills the remaining height.
            splitContainer.Top = mMenu.GetRootControl().Bottom;
            mForm.Resize += (x, y) => ResizeSelf();
            mForm.FormClosed += (x, y) => ReleaseLecture();
            // The sidebar's width is the splitter distance: Mono lays the panels out anew once the
            // container is on the form and reports Panel1 0 wide until then, which gave the entry
            // list and its header no width.
            var width = splitContainer.SplitterDistance;

            //HEADER BAR
            mHeaderBar = new ToolbarPanel();
            mHeaderBar.DropButton.FillColor = Theme.LinkColor;
            mHeaderBar.Panel.Top = 4;
            mHeaderBar.Panel.Width = width;
            splitContainer.Panel1.Controls.Add(mHeaderBar.Panel);
            // The search box takes the header bar's exact bounds and starts hidden, so showing it
            // covers the header until the search is cleared.
            mSearchBar = new SearchBox();
            mSearchBar.Surface().Width = width;
            mSearchBar.Surface().Height = mHeaderBar.Panel.Height;
            mSearchBar.Surface().Top = mHeaderBar.Panel.Top;
            mSearchBar.Surface().Visible = false;
            splitContainer.Panel1.Controls.Add(mSearchBar.Surface());
            // Clearing hides the box, resets the filter, and then empties the text.
            mSearchBar.Cleared = () =>
            {
                mSearchBar.Surface().Visible = false;
                ApplySearch(StringTable.GetString3());
                mSearchBar.ClearText();
            };
            // Every keystroke goes through ApplySearch, which skips the rebuild when the
            // normalized text has not changed.
            mSearchBar.AddTextListener(text => ApplySearch(text));
            mSearchButton = ControlFactory.CreateClickableLabel(StringTable.GetSearchText(),90, 32, 0, 0, Theme.SelectionColor, ZenteVia.Properties.Resources.search);
            // Keeps an 8 px gap between the search button and the sidebar's right edge.
            mSearchButton.Left = width - mSearchButton.Width - 8;
            mHeaderBar.AddControl(mSearchButton);
            mSearchButton.Click += (x, y) => { ShowSearchBar(); };

            //MIDDLE LEFT - LECTURE
            mListPanel = new Panel()
            {
                Width = width,
                Top = mHeaderBar.Panel.Bottom,
                TabStop = true,
            };
            // The list panel starts under the header; ResizeSelf stretches its height to the
            // bottom of Panel1.
            mListPanel.AutoScroll = true;
            splitContainer.Panel1.Controls.Add(mListPanel);

            this.mRightBox = new SectionManager();
            this.mRightBox.IsLocked = false;
            this.mRightBox.GetPanel().Width = mListPanel.Width;

            // RIGHT
            mNoteBoard = new LectureTestPanel(this);
            splitContainer.Panel2.Controls.Add(mNoteBoard.GetContentPanel());

            //
            // BOT
            //
            mSwitchUsedButton = ControlFactory.CreateSquareTile(StringTable.GetAssistantText(), ZenteVia.Properties.Resources.bot_black);
            mSwitchUsedButton.Click += (x, y) => OpenNoteBoard() ;
            mForm.Controls.Add(mSwitchUsedButton);
            mSwitchUsedButton.BringToFront();

            //
            // Inbox Pop Up
            //
            mInboxPopUp = new ChatPanel(
                (threadName, messages) => mLessonInfo.SaveChatMessages(messages, StringTable.GetString3(), null),
                threadName => mLessonInfo.SyncChatThread(StringTable.GetString3(), null)
            );
            // The tile comes back when the chat panel is dismissed and hides whenever the panel's
            // visibility changes.
            mInboxPopUp.Dismissed += () => { mSwitchUsedButton.Visible = true; };
            mInboxPopUp.VisibilityChanged += () => { mSwitchUsedButton.Visible = false; };
        }

        /// <summary>
        /// Used as the SavedAnswerStore callback. It registers the first entry whose identifier
        /// matches the saved material code, then loads that folder, so LoadTable selects the
        /// resumed entry.
        /// </summary>
        private void ResumeSavedSession(ResumeInfo x)
        {
            LectureFolder folder = mWorkspace.ExtraContent.FindFolder(x.Name);
            if (folder != null)
            {
                foreach (LectureEntry entry in folder.Entries)
                {
                    if (entry.Identifier().Equals(x.MaterialCode))
                    {
                        entry.Register();
                        break;
                    }
                }
            }
            LoadLecture(x.Name);
        }

        private void ImportMaterials()
        {
            MaterialPackages.ImportAsync(lecture);
        }

        private void ExportMaterials()
        {
            MaterialPackages.SaveAsync(lecture);
        }

        private void DeleteSelectedMaterials()
        {
            MaterialPackages.DeleteSelected(lecture);
        }

        /// <summary>
        /// An empty downloadable list shows a message naming the lecture. Otherwise the file sizes
        /// are summed for the confirmation text; for example, three files of 1, 2 and 3 MB show
        /// count 3 and a formatted 6 MB. Confirming passes the batch to the note board.
        /// </summary>
        private void DownloadMaterials()
        {
            List<LectureEntry> entries = lecture.DownloadableEntries(true);
            if (entries.Count == 0)
            {
                ControlFactory.ShowMessageDialog(StringTable.GetNoDownloadsPrefix() + lecture.Name + StringTable.GetNoDownloadsMiddle() + lecture.Name + StringTable.GetNoDownloadsSuffix(), StringTable.GetDownloadTitle(), StringTable.GetString3(), null, null);
                return;
            }
            int count = entries.Count;
            long totalSize = 0L;
            foreach (LectureEntry entry in entries)
            {
                totalSize += entry.File.FileSize;
            }
            string sizeText = TextNormalizer.FormatFileSize(totalSize);
            ControlFactory.ShowMessageDialog(string.Format(StringTable.GetDownloadConfirmFormat(), count, sizeText), StringTable.GetDownloadTitle(), StringTable.GetDownloadButtonText(), dialog => mNoteBoard.LoadBatch(entries), null);
        }

        /// <summary>
        /// Refuses while AppState2 reports a running session. Otherwise it starts the window
        /// asynchronously and shows it owned by the form that holds the menu bar.
        /// </summary>
        private void OpenAssistantWindow()
        {
            if (AppState2.HasSession)
            {
                ControlFactory.ShowMessageDialog(StringTable.GetSessionBusyText(), StringTable.GetSessionBusyTitle(), StringTable.GetString3(), null, null);
                return;
            }
            AppServices.StartAsync(window =>
            {
                window.Closed += () => { };
                window.ShowWindow(mMenu.GetRootControl().FindForm());
            });
        }

        private void OpenSavedAnswers()
        {
            // Uses the active content from AppServices, not mWorkspace, along with the display
            // name and ResumeSavedSession as the callback.
            SavedAnswerStore store = new SavedAnswerStore(AppServices.GetActiveContent().ExtraContent, mName, ResumeSavedSession);
            store.SaveAnswers();
        }

        private void OpenNoteBoard()
        {
            mInboxPopUp.ShowAt(mForm);
        }

        private void ShowSearchBar()
        {
            mSearchBar.Surface().Visible = true;
            mSearchBar.Surface().BringToFront();
        }

        private void ShowProgressStats()
        {
            // The dialog is built first so the progress callback can push stats into it. After
            // ReportActivity completes, progress covers only entries carrying the current tag
            // filter.
            LectureStatsDialog statsDialog = new LectureStatsDialog(mWorkspace.ExtraContent.CurrentFolder().Name);
            mLessonInfo.ReportActivity(null, () =>
            {
                List<LectureEntry> entries = mWorkspace.ExtraContent.FindFolder(LectureId()).EntriesWithTag(mLectureNameFilter);
                LectureSession.ComputeProgressSummary(mName, entries, LectureId(), mLessonInfo.ActivityTables, stats => statsDialog.ShowStats(stats));
            });
        }

        private void ShowActivityReport()
        {
            ActivityReport report = new ActivityReport(LectureSetAccessor().GetItems(), DisplayName(), lecture.Name);
            report.ShowReportDialog(mForm);
        }

        /// <summary>
        /// Lays out every region from the client size. For a 1200x800 client and a 60x60 tile, the
        /// tile lands at left 1120, top 720 (20 px margin). The note board gets Panel2's size, and
        /// the list fills Panel1 below the header.
        /// </summary>
        private void ResizeSelf()
        {
            var x = mForm.ClientSize.Width;
            var y = mForm.ClientSize.Height;
            mMenu.GetRootControl().Width = x;
            splitContainer.Width = x;
            splitContainer.Height = y - splitContainer.Top;
            int offset = 20;
            mSwitchUsedButton.Left = x - mSwitchUsedButton.Width - offset;
            mSwitchUsedButton.Top = y - mSwitchUsedButton.Height - offset;
            mNoteBoard.ResizeContent(splitContainer.Panel2.Width, splitContainer.Panel2.Height);
            mListPanel.Height = splitContainer.Panel1.Height - mListPanel.Top;
        }


        /// <summary>
        /// The entry must be in the visible maps from the last BuildLectureBox pass: the section
        /// index comes from its Path and the item index from its position in that group. A
        /// collapsed section is expanded before the tile is activated.
        /// </summary>
        public void SelectLecture(LectureEntry currentDoc)
        {
            var x = mVisibleIdOrder.IndexOf(currentDoc.Path);
            var y = mVisibleIdToDocs[currentDoc.Path].IndexOf(currentDoc);
            var z = mRightBox.Sections[x];
            if (z.IsExpanded == false)
            {
                z.Toggle();
            }
            z.GetItemAt(y).OnActivated();
        }

        /// <summary>
        /// Moves within the filtered item list. Nothing happens when the current entry is first or
        /// absent, since IndexOf returns -1 and -1 &lt;= 0.
        /// </summary>
        public void SelectPrevious()
        {
            var x = AppContext().ExtraContent.CurrentEntry();
            var y = this.mLessonInfo.GetItems();
            var z = y.IndexOf(x);
            if (z <= 0)
            {
                return;
            }
            var a = y[z - 1];
            SelectLecture(a);
                    
        }

        /// <summary>
        /// Nothing happens when the current entry is last. If it is absent, z is -1 and the first
        /// item is selected. An empty list gives Count - 1 == -1 == z and also returns.
        /// </summary>
        public void SelectNext()
        {
            var x = AppContext().ExtraContent.CurrentEntry();
            var y = this.mLessonInfo.GetItems();
            var z = y.IndexOf(x);
            if (z == y.Count - 1)
            {
                return;
            }
            var a = y[z + 1];
            SelectLecture(a);
        }

        /// <summary>
        /// Maps the lecture's current entry to its tile using the same visible-index lookup as
        /// SelectLecture.
        /// </summary>
        private SectionItem FindCurrentBoxItem()
        {
            LectureEntry x = lecture.CurrentEntry();
            int y = mVisibleIdOrder.IndexOf(x.Path);
            int z = mVisibleIdToDocs[x.Path].IndexOf(x);
            return mRightBox.Sections[y].GetItemAt(z);
        }

        /// <summary>
        /// Clears the loaded flag so focus changes leave the timer alone, registers the folder,
        /// then lets the session load activities and call LoadTable.
        /// </summary>
        public void LoadLecture(string path)
        {
            mIsLectureLoaded = false;          
            lecture = mWorkspace.ExtraContent.FindFolder(path);
            lecture.Register();

            mLessonInfo.LoadActivities(lecture, LoadTable);
        }

        /// <summary>
        /// With one tag or none the drop-down is hidden. Otherwise the menu is rebuilt with "all"
        /// first and then the tags in sorted order.
        /// </summary>
        private void RefreshHeaderBar()
        {
            var y = lecture.AllTags();
            if (y.Count <= 1)
            {
                mHeaderBar.DropButton.Visible = false;
                return;
            }
            y.Sort();
            mHeaderBar.Menu.Menu.Items.Clear();
            // The "all" item rebuilds the list directly and skips RefreshList's reselection step.
            mHeaderBar.Menu.AddItem(StringTable.GetAllTagsText(),null,() => { mLectureNameFilter = StringTable.GetString3();  mHeaderBar.TitleLabel.Text = StringTable.GetAllTagsText(); BuildLectureBox(); }, Keys.None);
            mHeaderBar.TitleLabel.Text = StringTable.GetAllTagsText();
            foreach(string parent in y)
            {
                // Each foreach iteration captures its own parent variable, so every item filters
                // by its own tag.
                mHeaderBar.Menu.AddItem(parent, null, () => { FilterByLectureName(parent); }, Keys.None);
            }
        }

        private void FilterByLectureName(string x)
        {
            mLectureNameFilter = x;
            mHeaderBar.TitleLabel.Text = x;
            RefreshList();
        }

        /// <summary>
        /// After the rebuild, if the current entry was filtered out and something is still visible,
        /// the first visible entry is selected. If nothing is visible, the selection is left as it
        /// was.
        /// </summary>
        private void RefreshList()
        {
            BuildLectureBox();

            var x = AppContext().ExtraContent.CurrentEntry();
            var y = mLessonInfo.GetItems();
            if(!y.Contains(x) && y.Count > 0)
            {
                SelectLecture(y[0]);
            }
                
        }

        public LectureFolder CurrentCourse()
        {
            return mWorkspace.ExtraContent.CurrentFolder();
        }

        private void BuildLectureBox()
        {
            // The panel is hidden while sections are rebuilt and shown again once they are
            // refreshed.
            mListPanel.Visible = false;
            mRightBox.Sections.Clear();
            var y = mLessonInfo.GetItems();
            // The list returned by GetItems is cleared and filled here, so SelectPrevious,
            // SelectNext and RefreshList see the filtered order built in this pass.
            y.Clear();
            var width = mListPanel.Width - 24;
            foreach (string text in mLessonIdOrder)
            {
                ExpandableTextItem topText = new ExpandableTextItem(text);
                topText.ItemWidth = width;
                var x = new SectionGroup(topText);
                // An entry is kept only if it has the selected tag (when one is set) and its name,
                // kind and file type (for file kinds only) match the name filter's words.
                foreach (var doc in mLessonIdToDocs[text])
                {
                    //filter
                    if (string.IsNullOrEmpty(mLectureNameFilter) == false && doc.Tags.Contains(mLectureNameFilter) == false)
                    {
                        continue;
                    }
                    var type = doc.IsFileKind() ? doc.File.FileType : StringTable.GetString3();
                    var lcMatch = doc.FlatName() + StringTable.GetString49() + doc.Kind + StringTable.GetString49() + type;
                    if (string.IsNullOrEmpty(mNameFilter) == false && TextNormalizer.ContainsWords(mNameFilter, lcMatch, true, false) == false)
                    {
                        continue;
                    }

                    y.Add(doc);
                    // Each tile takes the entry's activity table and calls LoadLectureDoc when
                    // activated.
                    ActivityTile cont = new ActivityTile(doc, mLessonInfo.GetActivityTables()[doc], LoadLectureDoc);
                    cont.ItemWidth = width;
                    x.AddItem(cont);
                }

                if (x.Items.Count == 0) //don't show heading if no content goes under it
                {
                    continue;
                }

                mRightBox.AddSection(x);
            }

            //
            // Build a faster filter list.
            //
            mVisibleIdToDocs.Clear();
            mVisibleIdOrder.Clear();
            foreach (var x in y)
            {
                string lessonId = x.Path;
                if (mVisibleIdOrder.Contains(lessonId) == false)
                {
                    mVisibleIdOrder.Add(lessonId);
                    mVisibleIdToDocs[lessonId] = new List<LectureEntry>();
                }
                mVisibleIdToDocs[lessonId].Add(x);
            }

            mRightBox.RefreshSections();
            mListPanel.Visible = true;
        }

        /// <summary>
        /// Captures the entry that is current before x.Register and passes that earlier entry to
        /// LoadSessionStateAsync at the end. Navigation is refreshed both before and after the
        /// content and chat are updated.
        /// </summary>
        private void LoadLectureDoc(LectureEntry x)
        {
            LectureEntry y = lecture.CurrentEntry();

            x.Register();

            mNoteBoard.RefreshNavigation();

            //
            // Load Item on top.
            //
            mNoteBoard.ShowContent(x);

            mLectureMenu.SetCaption(x.FlatName());
            mLectureMenu.Repaint();

            //
            // Refresh the BOT
            //
            mInboxPopUp.LoadConversation(ReportBuilder.BuildMessage(x, mName), mLessonInfo.BuildThreadKey(StringTable.GetString3()), true);
            // Test entries hide the chat panel and skip fetching chat history.
            mInboxPopUp.SetVisible(!x.IsTestKind());

            if(!x.IsTestKind())
            {
                mLessonInfo.FetchChatMessages(mInboxPopUp.LoadHistory, StringTable.GetString3());
            }
            

            mNoteBoard.RefreshNavigation();

            mLessonInfo.LoadSessionStateAsync(y, null);
        }

        public void ShowWindow()
        {
            mForm.Show();
        }

        public void HideWindow()
        {
            mForm.Hide();
        }

        /// <summary>
        /// Releases the open view, locks the key store entry for mPath with the workspace path,
        /// then forces a garbage collection.
        /// </summary>
        private void ReleaseLecture()
        {
            if(mNoteBoard != null)
                mNoteBoard.ReleaseCurrentView();
            string originalPath = mWorkspace.ExtraContent.PathOfWorkspace();
            KeyStore.Lock(mPath, originalPath);
            GC.Collect();
        }

        /// <summary>
        /// Drops the removed entry from the viewer that shows it.
        /// </summary>
        public void ReleaseEntry(LectureEntry entry)
        {
            // Releases whatever view is current; the entry argument is not consulted.
            mNoteBoard.ReleaseCurrentView();
        }

        public LectureEntry CurrentLecture()
        {
            return CurrentCourse().CurrentEntry();
        }

        public ContentPackage GetContext()
        {
            return mWorkspace;
        }

        public string DisplayName()
        {
            return mName;
        }

        public LectureSession GetLectureSet()
        {
            return this.mLessonInfo;
        }

        /// <summary>
        /// False from LoadLecture until the end of LoadTable; gates the timer pause and resume.
        /// </summary>
        private bool mIsLectureLoaded = false;

        private void PlayInterimNote()
        {
            if (mIsLectureLoaded == false)
                return;

            mLessonInfo.ResumeTimer();
        }

        private void StopInterimNote()
        {
            if (mIsLectureLoaded == false)
                return;

            mLessonInfo.PauseTimer();
        }

        /// <summary>
        /// When TryRaiseCompletion returns false, nothing repaints. Otherwise the current entry's
        /// tile is invalidated, but only if its control has already been built.
        /// </summary>
        public void RefreshItem(int x)
        {
            if (mLessonInfo.TryRaiseCompletion(x, null) == false)
                return;

            SectionItem y = FindCurrentBoxItem();

            if (y.GetCachedControl() != null)
            {
                y.GetCachedControl().Invalidate();
            }
        }

        private void LoadTable(Dictionary<LectureEntry, ZenteVia.LectureActivityTable> x)
        {
            // Groups entries by Path in first-seen order; for example, paths A, B, A give order
            // [A, B], with A holding two entries.
            mLessonIdToDocs.Clear();
            mLessonIdOrder.Clear();
            foreach(var y in lecture.Entries)
            {
                var id = y.Path;
                if(mLessonIdOrder.Contains(id) == false)
                {
                    mLessonIdOrder.Add(id);
                    mLessonIdToDocs[id] = new List<LectureEntry>();
                }
                mLessonIdToDocs[id].Add(y);
            }

            mNotesMenu.SetCaption(lecture.Name);
            // Uses the lecture's cover file when it has one and the catalog's subject image
            // otherwise.
            mNotesMenu.SetIcon(lecture.HasCover() == true ? ImageExtensions.LoadImageFromFile(lecture.CoverImagePath()) : ImageCatalog.SubjectImage());
            mNotesMenu.Repaint();

            BuildLectureBox();

            // The section panel is added only while the list panel is empty, so later loads reuse
            // the same panel.
            if (mListPanel.Controls.Count == 0)
            {
                Control mainBox = mRightBox.GetPanel();
                mListPanel.Controls.Add(mainBox);
            }

            RefreshHeaderBar();
            SelectLecture(lecture.CurrentEntry());
            // Fetches chat history after a delay, and only when the current entry is not a test.
            AsyncInvoker.RunDelayedAsync(() => { if (lecture.CurrentEntry().IsTestKind() == false) { mLessonInfo.FetchChatMessages(mInboxPopUp.LoadHistory, StringTable.GetString3()); } }, 500);
            // Set last so the timer responds to focus only after the list and selection are ready.
            mIsLectureLoaded = true;
        }
    }
}
