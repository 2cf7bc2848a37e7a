/*
 * Loads an encrypted list of entries and shows them as a tile menu. Picking an entry decrypts that
 * entry's map into an ImageMap and offers one tile per group. Picking a group slides to a shared
 * game panel that runs either a quiz (answer a prompt by clicking map areas, with a streak and a
 * best score) or a browse mode (hover names, a search box and area details). The entry list, the
 * current map, the current prompt, the open entry index and the mode live in fields. ClearFirstRun
 * must run before any tile click, because it builds every game-panel control that the later steps
 * reuse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using App;
using App.Controls;
using App.Navigation;
using App.Editors;
using Dialogs;
using Chat;
using Admissions;

namespace AnswerGrid
{
    class BrowserPage : GameTileBase
    {
        /// <summary>
        /// Directory of the config file, set in the constructor. Entry images and map files are
        /// resolved against it.
        /// </summary>
        string filepath = StringTable.GetString3();
        /// <summary>
        /// The config directory joined with the resource directory. It is handed to each Prompt and
        /// used to locate the area pictures shown in ShowArea.
        /// </summary>
        string fileconfpath = StringTable.GetString3();
        string _configfile = StringTable.GetString3();
        /// <summary>
        /// Holds one dictionary per menu entry, read in ClearFirstRun. Values are looked up by the
        /// StringTable title, image and map-file keys, so an entry missing one of those keys throws
        /// KeyNotFoundException when it is shown.
        /// </summary>
        List<Dictionary<string, string>> _JsonList;
        /// <summary>
        /// The map of the currently open entry. ShowEntry disposes the previous one before
        /// replacing it, and ResetTitle disposes it and sets it to null on the way back to the
        /// menu.
        /// </summary>
        ImageMap _imagemap;
        /// <summary>
        /// A single slide animation shared by every transition. Each caller sets its direction
        /// first: 1 slides forward, -1 slides back.
        /// </summary>
        SlideTransition _transition = new SlideTransition(1, AnimationBase.SlidePath.Vertical, false);
        Panel _gamepanel;
        /// <summary>
        /// Holds the text of the group tile that was clicked. StartQuiz passes it unchanged to the
        /// Prompt as the group.
        /// </summary>
        string _group = StringTable.GetString3();
        /// <summary>
        /// Index into _JsonList of the open entry; it stays -1 until the first entry is shown. The
        /// back action on the game panel uses it to reopen the same entry.
        /// </summary>
        int _nowIndex = -1;
        Label _promptlabel;
        PictureBox _promptpicture;
        PictureBox _mappicture;
        Panel _mapcontainer;
        FlowLayoutPanel _toolpanel;
        DualBar _streakbar;
        DualBar _bestbar;
        StyledButton _zoombutton;
        /// <summary>
        /// Size the map picture was fitted to by FitMap, before any zoom.
        /// </summary>
        int realwidth = 100;
        int realheight = 100;
        Prompt _prompt;
        /// <summary>
        /// Cleared by CheckAnswer while a result dialog is up and set again by ShowPrompt, so map
        /// clicks and hovers cannot change the selection being judged.
        /// </summary>
        bool _clickenabled = true;
        bool _hoverenabled = true;
        Panel _subscreenpanel;
        CornerDotsPanel _sidepanel;
        FlowLayoutPanel _searchpanel;
        Label _searchlabel;
        PictureBox _searchpicture;
        TextBox _searchbox;
        DualBar _searchbar;
        System.Media.SoundPlayer _soundplayer;
        /// <summary>
        /// True when the Explore tile opened the game panel. It switches map clicks and hovers from
        /// quiz selection to browse details.
        /// </summary>
        bool _browsemode;

        /// <summary>
        /// The current streak, kept in the base class's scoreThreshold. The setter also writes the
        /// value to the streak bar so the two never drift apart. It needs _streakbar, so it only
        /// works after BuildGamePanel has run.
        /// </summary>
        public int CurrentIndex { get => scoreThreshold; set { scoreThreshold = value; _streakbar.RightText = scoreThreshold.ToString(); } }

        /// <summary>
        /// Only works out paths here; reading and decrypting the data waits until ClearFirstRun.
        /// </summary>
        public BrowserPage(GameHub gameHub, string title, Image image, string key, string configFile, string resourceDirectory) : base(gameHub, title, image, key)
        {
            filepath = Path.GetDirectoryName(configFile);
            fileconfpath = StringHelpers.CombinePaths(new string[] { filepath, resourceDirectory });
            _configfile = configFile;
        }
        /// <summary>
        /// The order matters. The entry list must be decrypted and deserialised before BuildMenu
        /// reads it, and BuildGamePanel must create the game controls before any tile handler
        /// reaches SelectGroup, StartQuiz or ClearBoard. The usage counter is bumped only once the
        /// page is fully built.
        /// </summary>
        protected override void ClearFirstRun()
        {
            string json = Hasher.ReadEncryptedFile(_configfile, StringTable.GetString3(), null);
            _JsonList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);
            panel.Controls.Add(BuildMenu());
            ControlLayoutHelpers.CenterFirstChildHorizontally(panel, null);
            ControlLayoutHelpers.CenterFirstChildVertically(panel, null);
            _soundplayer = new System.Media.SoundPlayer();
            BuildGamePanel();
            base.ClearFirstRun();
            UsageRepository.IncrementUsage(StringTable.AnswerGridUsageKey());
        }
        /// <summary>
        /// Builds one 150x150 tile per entry, in list order. The panel's maximum width of
        /// panel.Width - 20 makes the tiles wrap into rows. BackToMenu calls this again, so the
        /// thumbnails are reloaded from disk each time the menu is shown.
        /// </summary>
        FlowLayoutPanel BuildMenu()
        {
            var _menupanels = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                MaximumSize = new Size(panel.Width-20, 0),
                AutoSize=true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };
            for (int _i = 0; _i < _JsonList.Count; _i++)
            {
                var _of = _JsonList[_i];
                var _im = _of[StringTable.TitleKey()];
                // The full-size image is disposed once the 150x150 copy exists, so only the
                // thumbnail stays alive, owned by the tile.
                Image _image = ImageExtensions.LoadImageFromFile(StringHelpers.CombinePaths(new string[] { filepath, _of[StringTable.ImageKey()] }));
                var _image2 = ImageExtensions.ResizeImage(_image, new Size(150, 150), true);
                _image.Dispose();
                var ser = CreateTile(_im, _image2);
                // A C# for-loop shares one variable across all iterations. Copying it gives each
                // click handler its own index; without the copy every tile would open index Count.
                int i = _i;
                ser.Click += delegate (object sender, EventArgs e)
                {
                    ShowEntry(i, false);
                };
                _menupanels.Controls.Add(ser);
            }
            return _menupanels;
        }
        /// <summary>
        /// Rebuilds the entry screen from scratch each time. back is true when returning from the
        /// game panel, which reverses the slide direction.
        /// </summary>
        void ShowEntry(int _i, bool back = false)
        {
            Dictionary<string, string> _of = _JsonList[_i];
            var _im = _of[StringTable.TitleKey()];
            // Unregistered users may only open entry 0. Any other index shows an upgrade popup
            // naming the locked entry and the first entry in upper case, with a button that opens
            // the checkout form, and returns without leaving the menu.
            if (!AppState.IsRegistered && _i > 0)
            {
                new PopupDialog(null) { Owner = panel.FindForm() }.ShowMessage(String.Format(StringTable.LockedEntryMessage(), _im.ToUpper(), _JsonList[0][StringTable.TitleKey()].ToUpper()), StringTable.UpgradeTitle(), StringTable.UpgradeButtonText(), StringTable.GetString10(), delegate (object sender, EventArgs e) { new CheckoutForm(panel.FindForm()); }, null, null, null);
                return;
            }
            IsActive = false;
            // Clearing the content area also removes _toolpanel, which the sidebar methods add
            // back when a game starts.
            hub.contentArea.Controls.Clear();
            _nowIndex = _i;
            FlowLayoutPanel entryPanel = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                MaximumSize = new Size(panel.Width-20, 0),
                AutoSize=true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };
            Image _image = ImageExtensions.LoadImageFromFile(StringHelpers.CombinePaths(new string[] { filepath, _of[StringTable.ImageKey()] }));
            var _image2 = ImageExtensions.ResizeImage(_image, new Size(150, 150), true);
            _image.Dispose();
            // The map file is resolved against the config directory. Its decrypted JSON is a flat
            // string-to-string dictionary that ImageMap interprets.
            var mappath = StringHelpers.CombinePaths(new string[] { filepath, _of[StringTable.MapFileKey()] });
            var name = Path.GetFileNameWithoutExtension(mappath);
            // The map file's decryption key comes from its own file name. For a map file
            // "asia.dat" that gives "asiaasia".
            var hh = Dialogs.ContentIndex.FileKey(name);
            var mapdata = JsonConvert.DeserializeObject<Dictionary<string, string>>(Hasher.ReadEncryptedFile(mappath, hh, null));
            // Disposes the map from a previously opened entry before it is replaced, so its
            // resources are not left behind.
            if (_imagemap != null)
            {
                _imagemap.Dispose();
            }
            _imagemap = new ImageMap(filepath, mapdata);
            // Each tile's Text becomes the group name passed to SelectGroup. The tiles are, in
            // order: the category, one tile per attribute type (upper-cased, then title-cased),
            // the all-groups text, the category prefix plus the category, and Explore, which alone
            // opens browse mode.
            var mg = CreateTile(_imagemap.Category, _image2);
            mg.Click += delegate (object sender, EventArgs e)
            {
                SelectGroup(mg.Text, false);
            };
            entryPanel.Controls.Add(mg);
            for (int len = _imagemap.AttrTypes.Count, _num = 0; _num < len; _num++)
            {
                string type = _imagemap.AttrTypes.Keys.ElementAt(_num).ToUpper();
                var gg = CreateTile(StringHelpers.ToTitleCase(type), _image2);
                gg.Click += delegate (object sender, EventArgs e)
                {
                    SelectGroup(gg.Text, false);
                };
                entryPanel.Controls.Add(gg);
            }
            var ji = CreateTile(StringTable.AllGroupsText(), _image2);
            ji.Click += delegate (object sender, EventArgs e)
            {
                SelectGroup(ji.Text, false);
            };
            entryPanel.Controls.Add(ji);
            var ee = CreateTile(StringTable.CategoryPrefix() + _imagemap.Category, _image2);
            ee.Click += delegate (object sender, EventArgs e)
            {
                SelectGroup(ee.Text, false);
            };
            entryPanel.Controls.Add(ee);
            var dd = CreateTile(StringTable.ExploreText(), _image2);
            dd.Click += delegate (object sender, EventArgs e)
            {
                SelectGroup(dd.Text, true);
            };
            entryPanel.Controls.Add(dd);
            // Forward when coming from the menu and backward when coming back from the game panel,
            // so the slide matches the direction of travel.
            _transition.SetDirection(back ? -1 : 1);
            // The first callback clears the board, sets the title to default title, page label and
            // entry title, and points the hub's click action at BackToMenu. The second callback
            // re-centres the new content.
            var transition = new ControlTransition(panel, entryPanel, _transition, delegate (object sender, EventArgs e)
            {
                ClearBoard();
                hub.titleLabel.Text = StringHelpers.JoinWithSeparator(new string[] { hub.DefaultTitle, label, _im });
                hub.ClickAction = new EventHandler(BackToMenu);
            }, delegate (object sender, EventArgs e)
            {
                ControlLayoutHelpers.CenterFirstChildHorizontally(panel, null);
                ControlLayoutHelpers.CenterFirstChildVertically(panel, null);
            });
            transition.Start();
        }
        /// <summary>
        /// Stores the mode and the group first, because the transition callback and StartQuiz read
        /// them from the fields.
        /// </summary>
        void SelectGroup(string _kk, bool browse = false)
        {
            _browsemode = browse;
            _group = _kk;
            _transition.SetDirection(1);
            var transition = new ControlTransition(panel, _gamepanel, _transition, delegate (object sender, EventArgs e)
            {
                hub.titleLabel.Text = StringHelpers.JoinWithSeparator(new string[] { hub.DefaultTitle, label, _imagemap.Title, _group });
                // The hub's back action reopens the same entry with back set, so the slide runs in
                // reverse.
                hub.ClickAction = delegate (object s, EventArgs a)
                {
                    ShowEntry(_nowIndex, true);
                };
                if (browse)
                {
                    StartBrowse();
                    return;
                }
                StartQuiz(false);
            }, null);
            transition.Start();
        }
        /// <summary>
        /// Browse mode still needs a Prompt, built with the category as its group, because
        /// ShowArea, the search box and the map's toggle and highlight calls all work through
        /// _prompt.
        /// </summary>
        void StartBrowse()
        {
            _prompt = new Prompt(_imagemap, _imagemap.Category, fileconfpath);
            ClearBoard();
            ShowBrowseSidebar();
            FitMap();
        }
        /// <summary>
        /// resume is true only for the Retry button after a wrong answer. It keeps the same Prompt
        /// and advances it instead of building a new one. Either way the streak restarts at 0, and
        /// the best bar shows the stored score for the prompt's key.
        /// </summary>
        void StartQuiz(bool resume = false)
        {
            IsActive = true;
            if (!resume)
            {
                _prompt = new Prompt(_imagemap, _group, fileconfpath);
            }
            else
            {
                _prompt.AdvancePrompt();
            }
            _bestbar.RightText = GetScore(_prompt.GetKey()).ToString();
            CurrentIndex = 0;
            // ClearBoard hides both bars and empties the sidebar, then ShowQuizSidebar shows them
            // again, FitMap draws a fresh map and ShowPrompt fills in the question. Running these
            // out of order would leave the bars hidden or the prompt blank.
            ClearBoard();
            ShowQuizSidebar();
            FitMap();
            ShowPrompt();
        }
        /// <summary>
        /// In file mode the prompt also shows a picture; otherwise any earlier picture is disposed
        /// and removed. The last step unlocks the map after CheckAnswer locked it.
        /// </summary>
        void ShowPrompt()
        {
            _promptlabel.Text = _prompt.Text;
            if (_prompt.IsFileMode())
            {
                if (_promptpicture.Image != null)
                {
                    _promptpicture.Image.Dispose();
                }
                _promptpicture.Image = _prompt.Picture;
            }
            else if (_promptpicture.Image != null)
            {
                _promptpicture.Image.Dispose();
                _promptpicture.Image = null;
            }
            _clickenabled = true;
            _hoverenabled = true;
        }
        /// <summary>
        /// Returns the game panel to an empty state: no map image, empty prompt, zoom progress at
        /// 0, no prompt or search pictures, an empty sidebar and hidden score bars. Both StartQuiz
        /// and StartBrowse rely on it before filling the panel.
        /// </summary>
        void ClearBoard()
        {
            if (_mappicture.Image != null)
            {
                _mappicture.Image.Dispose();
                _mappicture.Image = null;
            }
            _promptlabel.Text = StringTable.GetString3();
            _zoombutton.SetProgress(0);
            if (_promptpicture.Image != null)
            {
                _promptpicture.Image.Dispose();
            }
            _promptpicture.Image = null;
            if (_searchpicture.Image != null)
            {
                _searchpicture.Image.Dispose();
            }
            _searchpicture.Image = null;
            _sidepanel.Controls.Clear();
            _streakbar.Visible = false;
            _bestbar.Visible = false;
        }
        /// <summary>
        /// Re-adds the toolbar to the content area, because ShowEntry cleared that area. It shows
        /// the streak and best bars and hides the search bar.
        /// </summary>
        void ShowQuizSidebar()
        {
            _sidepanel.Controls.Clear();
            _sidepanel.Controls.Add(_promptlabel);
            _sidepanel.Controls.Add(_promptpicture);
            _streakbar.Visible = true;
            _bestbar.Visible = true;
            _searchbar.Visible = false;
            hub.contentArea.Controls.Add(_toolpanel);
        }
        /// <summary>
        /// The autocomplete list holds every area name plus one entry per group, made of the
        /// title-cased category, a separator string and the group name. SearchBox_KeyUp recognises
        /// that same prefix, compared in lower case, to run a group search.
        /// </summary>
        void ShowBrowseSidebar()
        {
            _sidepanel.Controls.Clear();
            _sidepanel.Controls.Add(_searchpanel);
            _streakbar.Visible = false;
            _bestbar.Visible = false;
            _searchbar.Visible = true;
            _searchlabel.Text = StringTable.GetString3();
            if (_searchpicture.Image != null)
            {
                _searchpicture.Image.Dispose();
            }
            _searchpicture.Image = null;
            hub.contentArea.Controls.Add(_toolpanel);
            _searchbox.Text = StringTable.GetString3();
            AutoCompleteStringCollection suggestions = new AutoCompleteStringCollection();
            List<string> names = _imagemap.GetAreaNames();
            suggestions.AddRange(names.ToArray());
            foreach (string group in _imagemap.AreasByGroup().Keys)
            {
                suggestions.Add(StringHelpers.ToTitleCase(_imagemap.Category) + StringTable.GetString49() + group);
            }
            _searchbox.AutoCompleteCustomSource = suggestions;
        }
        /// <summary>
        /// Builds the game panel once at full page size. On the left is a 300-pixel sidebar holding
        /// a dotted side panel; on the right is a scrolling area holding the map picture. The
        /// toolbar flows right to left and is hosted by the hub, not by this panel. With marg = 10,
        /// the side panel is 280 wide with a minimum height of the sidebar height minus 20, and the
        /// prompt label is 260 wide.
        /// </summary>
        void BuildGamePanel()
        {
            _gamepanel = new Panel()
            {
                Width = panel.Width,
                Height = panel.Height,
                Left = 0,
                Top = 0,
            };

            _toolpanel = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.RightToLeft,
                Dock = DockStyle.Fill
            };
            // Streak bar. Its right text is overwritten through CurrentIndex.
            DualBar c = new DualBar();
            c.LeftText = StringTable.StreakTitle();
            c.RightText = StringTable.GetString11();
            c.LeftColor = Theme.SecondaryColor;
            c.RightColor = ControlPaint.Light(Theme.BackgroundColor, 0.8f);
            c.Font = FontSet.MediumFont;
            c.Width = 200;
            c.Height = 24;
            c.BorderRadius = 4;
            _streakbar = c;
            // Best-score bar. Its right text is set from the stored score in StartQuiz and updated
            // in OnReset.
            DualBar e = new DualBar();
            e.LeftText = StringTable.BestScoreTitle();
            e.RightText = StringTable.GetString11();
            e.LeftColor = Theme.SecondaryColor;
            e.RightColor = ControlPaint.Light(Theme.BackgroundColor, 0.8f);
            e.Font = FontSet.MediumFont;
            e.Width = 250;
            e.Height = 24;
            e.BorderRadius = 4;
            _bestbar = e;
            StyledButton zoom = new StyledButton() { Width = 200, Height = 24 };
            zoom.BarColor = Theme.SecondaryColor;
            zoom.TrackColor = Theme.PanelBaseColor;
            zoom.Font = FontSet.MediumFont;
            zoom.Cursor = Cursors.Hand;
            zoom.Text = StringTable.ZoomText();
            zoom.Step = 20;
            _zoombutton = zoom;
            // The zoom control reports a width; ZoomButton_ValueChanged turns it into a map size
            // that keeps the aspect ratio.
            _zoombutton.ValueChanged += new EventHandler(ZoomButton_ValueChanged);
            DualBar search = new DualBar() { Width = 300, Height = 24 };
            search.BorderRadius = 4;
            search.LeftText = StringTable.SearchTitle();
            search.LeftColor = Theme.SecondaryColor;
            search.RightColor = Color.White;
            search.Font = FontSet.MediumFont;
            _searchbar = search;
            // The text box sits inside the 300-wide search bar at left 152 with width 146, ending
            // at 298, so it covers the bar's right side next to the title text.
            _searchbox = new TextBox(){Width=146,Height=20,Left=152,Top=1,Font=FontSet.MediumFont,BorderStyle=BorderStyle.None, AutoCompleteMode = AutoCompleteMode.Suggest, AutoCompleteSource = AutoCompleteSource.CustomSource};
            _searchbox.KeyUp += new KeyEventHandler(SearchBox_KeyUp);
            _searchbar.Controls.Add(_searchbox);

            _toolpanel.Controls.Add(_streakbar);
            _toolpanel.Controls.Add(_bestbar);
            _toolpanel.Controls.Add(_zoombutton);
            _toolpanel.Controls.Add(_searchbar);
            Panel rpanel = new Panel()
            {
                Height = _gamepanel.Height,
                Width = 300,
                BackColor = Theme.HoverColor,
                Left=0,
                Top=0,
            };
            // AutoScroll lets a map zoomed larger than the view be scrolled.
            _subscreenpanel = new Panel()
            {
                Height = _gamepanel.Height,
                Width = _gamepanel.Width - 300,
                Left = 300,
                Top = 0,
                AutoScroll = true
            };
            int marg = 10;
            CornerDotsPanel s = new CornerDotsPanel()
            {
                Left = marg,
                Top = marg,
                FlowDirection = FlowDirection.TopDown,
                Width = 300 - 2 * marg,
                MinimumSize = new Size(300 - 2 * marg, rpanel.Height - 2 * marg),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = ControlPaint.Dark(Theme.HoverColor, 0.1F),
            };
            s.DotMargin = marg / 2;
            s.DotRadius = marg / 2;
            s.DotColor = Color.White;
            _sidepanel = s;
            _promptlabel = new Label()
            {
                Width = 300 - 4 * marg,
                Height = rpanel.Height / 2,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = FontSet.LargeBoldFont,
                ForeColor = Color.White,
                Margin = new Padding(marg, 2 * marg, marg, marg),
            };
            _promptpicture = new PictureBox()
            {
                Width = 300 - 4 * marg,
                Height = rpanel.Height / 4,
                SizeMode = PictureBoxSizeMode.Zoom,
                Margin = new Padding(marg, marg, marg, 2 * marg),
            };
            rpanel.Controls.Add(_sidepanel);

            // StretchImage makes the map image fill whatever width and height FitMap or the zoom
            // control sets. Hit-testing is done by ImageMap against this picture box.
            _mappicture = new PictureBox()
            {
                Width = _subscreenpanel.Width,
                Height = _subscreenpanel.Height,
                Left = 0,
                Top = 0,
                SizeMode = PictureBoxSizeMode.StretchImage,
                Cursor = Cursors.Hand,
            };

            _mappicture.MouseMove += MapPicture_MouseMove;
            _mappicture.MouseLeave += MapPicture_MouseLeave;
            _mappicture.MouseClick += MapPicture_MouseClick;
            _subscreenpanel.Controls.Add(_mappicture);
            _gamepanel.Controls.Add(rpanel);
            _gamepanel.Controls.Add(_subscreenpanel);
            // FitMap measures the map area through this alias.
            _mapcontainer = _subscreenpanel;
            // Fixed at 260 pixels wide and 40 pixels shorter than the side panel's minimum height.
            // It scrolls when a long group listing overflows.
            _searchpanel = new FlowLayoutPanel()
            {
                MinimumSize = new Size(300 - 4 * marg, _sidepanel.MinimumSize.Height - 4 * marg),
                MaximumSize = new Size(300 - 4 * marg, _sidepanel.MinimumSize.Height - 4 * marg),
                Margin = new Padding(marg, 2 * marg, marg, marg),
                Height = _sidepanel.MinimumSize.Height - 4 * marg,
                AutoScroll = true,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };
            _searchlabel = new Label()
            {
                AutoSize = true,
                Dock = DockStyle.Top,
                Font = FontSet.MediumFont,
                ForeColor = Color.White,
                MaximumSize = new Size(300 - 6 * marg, 0),
                Margin = new Padding(0, marg, 0, 0)
            };
            _searchpicture = new PictureBox()
            {
                Width = 300 - 6 * marg,
                Height = rpanel.Height / 4,
                SizeMode = PictureBoxSizeMode.Zoom,
                Margin = new Padding(0)
            };
            _searchpanel.Controls.Add(_searchpicture);
            _searchpanel.Controls.Add(_searchlabel);
        }
        /// <summary>
        /// Runs only on Enter. First the trimmed, upper-cased text is tried as an exact area name.
        /// Failing that, lower-cased text that begins with the lower-cased category plus the
        /// separator string is treated as a group search, and anything else beeps.
        /// </summary>
        void SearchBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                var _tssss = _searchbox.Text.Trim().ToUpper();
                MapArea area = _imagemap.FindArea(_tssss);
                if (area == null)
                {
                    var query = _searchbox.Text.Trim().ToLower();
                    string prefix = _imagemap.Category.ToLower() + StringTable.GetString49();
                    if (query.StartsWith(prefix))
                    {
                        // The rest of the query after the prefix is the group name. A group with
                        // no areas beeps and leaves the current display unchanged.
                        query = query.Substring(prefix.Length).Trim();
                        List<MapArea> found = _imagemap.AreasInGroup(query);
                        if (found.Count == 0)
                        {
                            System.Media.SystemSounds.Beep.Play();
                            return;
                        }
                        string s = StringHelpers.ToTitleCase(_searchbox.Text.Trim()) + StringTable.GroupListHeader();
                        // Lists the areas numbered from 1, each followed by the item separator.
                        // The picture is hidden and every found area is highlighted at once
                        // through SelectedItems.
                        for (int _index = 0; _index < found.Count; _index++)
                        {
                            s += (_index + 1).ToString() + StringTable.NumberSeparator() + found[_index].Name.ToUpper() + StringTable.ItemSeparator();
                        }
                        _searchpicture.Visible = false;
                        _searchlabel.Text = s;
                        _prompt.SelectedItems = found;
                        _imagemap.Refresh(_mappicture, _prompt, null);
                        return;
                    }
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }
                ShowArea(area);
            }
        }
        /// <summary>
        /// Input stays locked until ShowPrompt runs again, either through Next after a correct
        /// answer or through Retry's StartQuiz.
        /// </summary>
        void CheckAnswer()
        {
            _clickenabled = false;
            _hoverenabled = false;
            if (_prompt.IsCorrect())
            {
                ShowSuccess();
                return;
            }
            ShowFailure();
        }
        /// <summary>
        /// Adds one to the streak before OnReset, so a new best is saved as soon as it is reached.
        /// The dialog shows the correct names and a rendering of the current areas. Next advances
        /// the prompt without resetting the streak, and the rendered preview is disposed with the
        /// dialog.
        /// </summary>
        void ShowSuccess()
        {
            PlaySound(ZenteVia.Properties.Resources.applause, 100);
            CurrentIndex = scoreThreshold + 1;
            OnReset();
            PopupDialog dialog = new PopupDialog(null) { Owner = panel.FindForm() };
            List<FormField> fields = new List<FormField>();
            FormField message = new FormField(FormField.InputType.LABEL, StringTable.GetString3(), StringTable.CorrectMessage() + _prompt.JoinCurrentNames(StringTable.NameSeparator()), StringTable.GetString3(), null);
            int width = 500;
            int height = 400;
            Image preview = _imagemap.RenderAreas(_prompt.CurrentItems);
            PictureBox picture = new PictureBox() { Width = width, Height = height, SizeMode = PictureBoxSizeMode.Zoom, Image = preview };
            FormField pictureField = new FormField(FormField.InputType.USERDEFINED, StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), picture);
            fields.Add(message);
            fields.Add(pictureField);
            dialog.SetTitle(StringTable.CorrectTitle());
            dialog.SetCloseVisible(false);
            dialog.SetInputs(fields);
            dialog.SetOkButton(StringTable.NextButtonText(), delegate (object sender, EventArgs e)
            {
                NextPrompt(null, null);
            }, null);
            dialog.Disposed += delegate (object sender, EventArgs e)
            {
                preview.Dispose();
            };
            dialog.ArrangeLayout();
            dialog.PrepareEntrance(true, true);
            dialog.PrepareExit(true, true);
            dialog.ShowDialog(panel.FindForm());
        }
        /// <summary>
        /// OnReset may save the streak as the best score before Retry calls StartQuiz(true), which
        /// sets the streak back to 0. The message lists the chosen names and then the correct ones.
        /// </summary>
        void ShowFailure()
        {
            PlaySound(ZenteVia.Properties.Resources.boo, 100);
            OnReset();
            IsActive = false;
            PopupDialog dialog = new PopupDialog(null) { Owner = panel.FindForm() };
            List<FormField> fields = new List<FormField>();
            FormField message = new FormField(FormField.InputType.LABEL, StringTable.WrongChoicePrefix() + _prompt.JoinSelectedNames(StringTable.NameSeparator()) + StringTable.CorrectAnswerPrefix() + _prompt.JoinCurrentNames(StringTable.NameSeparator()), StringTable.GetString3(), StringTable.GetString3(), null);
            int width = 500;
            int height = 400;
            Image preview = _imagemap.RenderAreas(_prompt.CurrentItems);
            PictureBox picture = new PictureBox() { Width = width, Height = height, SizeMode = PictureBoxSizeMode.Zoom, Image = preview };
            FormField pictureField = new FormField(FormField.InputType.USERDEFINED, StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), picture);
            fields.Add(message);
            fields.Add(pictureField);
            dialog.SetTitle(StringTable.WrongTitle());
            dialog.SetCloseVisible(false);
            dialog.SetInputs(fields);
            dialog.SetOkButton(StringTable.RetryButtonText(), delegate (object sender, EventArgs e)
            {
                StartQuiz(true);
            }, null);
            dialog.Disposed += delegate (object sender, EventArgs e)
            {
                preview.Dispose();
            };
            dialog.ArrangeLayout();
            dialog.PrepareEntrance(true, true);
            dialog.PrepareExit(true, true);
            dialog.ShowDialog(panel.FindForm());
        }
        /// <summary>
        /// A null area, such as a click outside every area, changes nothing.
        /// </summary>
        void ShowArea(MapArea item)
        {
            if (item != null)
            {
                _searchlabel.Text = item.ToMarkup();
                if (item.HasFileAttribute())
                {
                    // The picture path comes from the area's file attribute, with two strings
                    // replaced by StringTable's file-name replacement, resolved against the
                    // resource directory.
                    string pictureFile = StringHelpers.CombinePaths(new string[] { fileconfpath, item.GetFileAttribute().Replace(StringTable.GetString49(), StringTable.FileNameReplacement()).Replace(StringTable.GetString29(), StringTable.FileNameReplacement()) });
                    _searchpicture.Image = ImageExtensions.LoadImageFromFile(pictureFile);
                    _searchpicture.Visible = true;
                }
                else
                {
                    if (_searchpicture.Image != null)
                    {
                        _searchpicture.Image.Dispose();
                    }
                    _searchpicture.Visible = false;
                }
                // Clears any group-search selection first, so only the chosen area ends up
                // toggled.
                _prompt.SelectedItems.Clear();
                _imagemap.ToggleArea(item, _mappicture, _prompt);
            }
        }
        /// <summary>
        /// In browse mode a click shows the details of the area under the pointer. In quiz mode it
        /// toggles that area, and the answer is checked only once the prompt reports that all
        /// required areas are selected.
        /// </summary>
        void MapPicture_MouseClick(object sender, MouseEventArgs e)
        {
            if (!_clickenabled) return;
            if (_browsemode)
            {
                var _item = _imagemap.AreaAtPoint(e.Location, _mappicture);
                ShowArea(_item);
                return;
            }
            _imagemap.ToggleAt(e.Location, _mappicture, _prompt);
            if (_prompt.AllSelected())
            {
                CheckAnswer();
            }
        }
        /// <summary>
        /// Used by the Next button: it moves to the next prompt and replaces the map image with a
        /// fresh colored copy that has no selection.
        /// </summary>
        void NextPrompt(object sender, EventArgs e)
        {
            _prompt.AdvancePrompt();
            ShowPrompt();
            _mappicture.Image = _imagemap.CloneColored();
        }
        /// <summary>
        /// Removes the hover highlight when the pointer leaves the map, unless input is locked.
        /// </summary>
        void MapPicture_MouseLeave(object sender, EventArgs e)
        {
            if (!_hoverenabled) return;
            _imagemap.ClearHighlight(_mappicture, _prompt);
        }
        /// <summary>
        /// In browse mode the hovered area's name is also shown as a toast at the top of the map
        /// for 3000 ms.
        /// </summary>
        void MapPicture_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_hoverenabled) return;
            MapArea area = _imagemap.HighlightAt(e.Location, _mappicture, _prompt);
            if (_browsemode && area != null)
            {
                ToastNotifier.Show(_subscreenpanel, area.Name, 3000, ToastNotifier.Position.Top);
            }
        }

        /// <summary>
        /// Keeps the map's aspect ratio. For a 2000x1000 map and a chosen width of 800, the height
        /// is 800 * 1000 / 2000 = 400. Multiplying before dividing stops integer division from
        /// truncating the ratio to 0.
        /// </summary>
        void ZoomButton_ValueChanged(object sender, EventArgs e)
        {
            int _nowwswidth = _zoombutton.GetSelectedWidth();
            int _nowhwidth = _nowwswidth * _imagemap.Height / _imagemap.Width;
            _mappicture.Width = _nowwswidth;
            _mappicture.Height = _nowhwidth;
        }
        /// <summary>
        /// Fits the map into the container while keeping its shape. If the container's
        /// width-to-height ratio is larger, height is the limit; otherwise width is. For a 900x600
        /// container (1.5) and a 2000x1000 map (2.0), width limits it: 900 wide and 900 / 2.0 = 450
        /// high.
        /// </summary>
        void FitMap()
        {
            double o = ((double)_mapcontainer.Width / (double)_mapcontainer.Height);
            double h = ((double)_imagemap.Width / (double)_imagemap.Height);
            var k = 0;
            var kk = 0;
            if (o > h)
            {
                kk = _mapcontainer.Height;
                k = Convert.ToInt32(kk * h);
            }
            else
            {
                k = _mapcontainer.Width;
                kk = Convert.ToInt32(k / h);
            }
            _mappicture.Width = k;
            _mappicture.Height = kk;
            realwidth = k;
            realheight = kk;
            _mappicture.Image = _imagemap.CloneColored();
            // The zoom control starts at the fitted width and can reach the map's full pixel
            // width.
            _zoombutton.SetCurrentWidth(realwidth);
            _zoombutton.SetMaximumWidth(_imagemap.Width);
        }
        /// <summary>
        /// Rebuilds the menu, so its tiles and thumbnails are new each time. ResetTitle disposes
        /// the current map and restores the title and click action, and CenterContent re-centres
        /// the menu.
        /// </summary>
        void BackToMenu(object sender, EventArgs e)
        {
            _transition.SetDirection(-1);
            Control menu = BuildMenu();
            var transition = new ControlTransition(panel, menu, _transition, new EventHandler(ResetTitle), new EventHandler(CenterContent));
            transition.Start();
        }
        /// <summary>
        /// Every menu, group and action tile shares this 150x150 style.
        /// </summary>
        ImageTile CreateTile(string text, Image image)
        {
            ImageTile tile = new ImageTile() { Height = 150, Width = 150, Text = text, Font = FontSet.MediumBoldFont, ForeColor = Theme.SecondaryShade };
            tile.SetCornerRadius(10);
            tile.SetPaddingSize(10);
            tile.SetImage(image);
            tile.SetTileColor(Theme.SecondaryColor);
            tile.Cursor = Cursors.Hand;
            return tile;
        }
        protected override void OnShown()
        {
        }
        /// <summary>
        /// Disposes the sound player, the map image and the map picture box before the base class
        /// releases its own resources.
        /// </summary>
        public override void ReleaseResources()
        {
            if (_soundplayer != null)
            {
                _soundplayer.Dispose();
            }
            if (_mappicture != null && _mappicture.Image != null)
            {
                _mappicture.Image.Dispose();
            }
            if (_mappicture != null)
            {
                _mappicture.Dispose();
            }
            base.ReleaseResources();
        }
        protected override void OnGameLoaded(object sender, EventArgs e)
        {
        }
        public override string GetGameKey()
        {
            return StringTable.AnswerGridTitle();
        }
        /// <summary>
        /// Returns the current prompt's key, which is also the key under which best scores are
        /// saved, or a StringTable string when no game has started.
        /// </summary>
        public override string GetLevel()
        {
            if (_prompt != null)
            {
                return _prompt.GetKey();
            }
            return StringTable.GetString3();
        }
        /// <summary>
        /// Needs _prompt to be set; it is called only from the result dialogs. The value saved is
        /// scoreThreshold, which is the current streak.
        /// </summary>
        protected override void OnReset()
        {
            if (IsScoreBelowThreshold(_prompt.GetKey()))
            {
                SaveScore(_prompt.GetKey(), scoreThreshold);
                _bestbar.RightText = scoreThreshold.ToString();
            }
        }
        /// <summary>
        /// Stops any sound still playing before switching streams, so a new result sound replaces
        /// the last one.
        /// </summary>
        void PlaySound(Stream sound, int volume = 100)
        {
            _soundplayer.Stop();
            _soundplayer.Stream = sound;
            _soundplayer.Play();
        }
        /// <summary>
        /// Runs after the slide back to the menu. It frees the entry's map and makes the hub's
        /// click action call ShowGame.
        /// </summary>
        void ResetTitle(object sender, EventArgs e)
        {
            if (_imagemap != null)
            {
                _imagemap.Dispose();
                _imagemap = null;
            }
            hub.titleLabel.Text = StringHelpers.JoinWithSeparator(new string[] { hub.DefaultTitle, label });
            hub.ClickAction = new EventHandler(ShowGame);
        }
        void CenterContent(object sender, EventArgs e)
        {
            ControlLayoutHelpers.CenterFirstChildHorizontally(panel, null);
            ControlLayoutHelpers.CenterFirstChildVertically(panel, null);
        }
    }
}
