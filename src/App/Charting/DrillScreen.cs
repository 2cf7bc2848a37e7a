/*
 * Runs a picture-based drill screen. LoadContent reads a JSON list of topics and shows one
 * thumbnail button per topic. Choosing a topic loads that topic's data file into a TopicData and
 * shows a title button, one button per dhv key and three further buttons, each of which slides in
 * a shared drill panel. In drill mode a DrillState supplies questions and records clicks on
 * mapPicture until it reports completion; success and failure dialogs then lead to the next
 * question or a retry. In explore mode hovering, clicking and searching show answers instead. All
 * handlers share topic, state, exploreMode and the click and hover flags, so BuildControls must
 * run before any topic is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows.Forms;

using Newtonsoft.Json;

using Alert;
using Animation;
using MyControls;

using Localization;
using Controls2;
using d;
using GameCore;
using Widgets;
using Resources2;

namespace App.Charting
{
    class DrillScreen : ScreenBase
    {

        // fields

        private string baseDirectory;
        /// <summary>
        /// Folder that answer pictures are loaded from; the constructor sets it to the index file's
        /// folder combined with the imageFolder argument.
        /// </summary>
        private string imageDirectory;
        private string indexPath;
        /// <summary>
        /// Parsed topic index, one string dictionary per topic; BuildTopicPanel and ShowTopic look
        /// up the title, thumbnail path and data path by the same keys.
        /// </summary>
        private List<Dictionary<string, string>> topics;
        /// <summary>
        /// Data of the topic now open; null before any topic is chosen and again after returning to
        /// the topic list, where dio() is called before it is dropped.
        /// </summary>
        private TopicData topic;
        /// <summary>
        /// One slide animation shared by every transition; each caller sets Direction first (1
        /// forward, -1 back).
        /// </summary>
        private PageSlide slide;
        private Panel drillPanel;
        private string sectionName;
        /// <summary>
        /// Index of the open topic in topics, kept so the back action of a section can call
        /// ShowTopic again; -1 until a topic is opened.
        /// </summary>
        private int topicIndex;
        private Label questionLabel;
        private PictureBox questionPicture;
        private PictureBox mapPicture;
        /// <summary>
        /// Area that FitImage fits the picture into; BuildControls points it at imagePanel.
        /// </summary>
        private Panel viewport;
        private FlowLayoutPanel toolbar;
        private InfoLabel currentLabel;
        private InfoLabel bestLabel;
        private SliderControl zoomSlider;
        /// <summary>
        /// Fitted picture size from the last FitImage call; the width is also handed to zoomSlider.
        /// </summary>
        private int imageWidth;
        private int imageHeight;
        /// <summary>
        /// Progress of the current drill or explore session; replaced when a section starts and
        /// reused through dlr() on retry or continue.
        /// </summary>
        private DrillState state;
        /// <summary>
        /// Both flags are cleared by CheckResult while a result dialog is open and set again by
        /// ShowQuestion, so the map ignores input between answering and the next question.
        /// </summary>
        private bool clickEnabled;
        private bool hoverEnabled;
        private Panel imagePanel;
        private StyledFlowPanel sidePanel;
        private FlowLayoutPanel infoPanel;
        private Label infoLabel;
        private PictureBox infoPicture;
        private TextBox searchBox;
        private InfoLabel searchField;
        private SoundPlayer soundPlayer;
        /// <summary>
        /// Chooses how OnMapClick and OnMapMouseMove respond; set by ShowSection for each section
        /// opened.
        /// </summary>
        private bool exploreMode;

        // properties

        public int PageIndex
        {
            // Returns the inherited counter iuh, so PageIndex and iuh always hold the same value.
            get
            {
                return iuh;
            }
            set
            {
                iuh = value;
                // Every assignment also refreshes currentLabel, so the toolbar counter follows
                // PageIndex.
                currentLabel.ctc(iuh.ToString());
            }
        }

        // constructor

        public DrillScreen(ScreenContext context, string title, Image icon, string name, string path, string imageFolder) :
            base(context, title, icon, name)
        {
            baseDirectory = Strings.sez();
            imageDirectory = Strings.sez();
            indexPath = Strings.sez();

            // Page count 1, vertical path; Direction is overwritten before each use.
            slide = new PageSlide(1, AnimationStyle.SlidePath.Vertical, false);
            sectionName = Strings.sez();
            // The values below are placeholders until a topic is opened or FitImage runs.
            topicIndex = -1;
            imageWidth = 100;
            imageHeight = 100;
            clickEnabled = true;
            hoverEnabled = true;

            // The three path fields assigned above are replaced here with values derived from
            // path: its folder, that folder plus imageFolder, and path itself.
            baseDirectory = Path.GetDirectoryName(path);
            imageDirectory = Common.PathCombine(new string[] { baseDirectory, imageFolder });
            indexPath = path;

        }

        // initializer

        protected override void LoadContent()
        {

            // topics must be filled before BuildTopicPanel runs, because the panel has one button
            // per entry.
            string json = ContentLoader.eaf(indexPath, Strings.sez(), null);
            topics = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);

            // The topic panel is added before BuildControls, so the drill panel is only shown
            // later, through an animation.
            its.Controls.Add(BuildTopicPanel());

            ResizeHandler.CenterWidth_OnResize(its, null);
            ResizeHandler.CenterHeight_OnResize(its, null);

            // Created once and reused by PlaySound for every result sound; Dispose releases it.
            soundPlayer = new SoundPlayer();

            // Creates every control that ShowTopic, ResetView and the drill handlers touch; they
            // would hit null fields if a topic were shown first.
            BuildControls();

            ium();
            ScreenManager.hzc(Strings.xxv());

        }

        // flow control

        private FlowLayoutPanel BuildTopicPanel()
        {

            // Wraps left to right within the screen width less 20 pixels and sizes itself to its
            // buttons, so centering afterwards places the grid in the middle.
            FlowLayoutPanel panel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                MaximumSize = new Size(its.Width - 20, 0),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            for (int i = 0; i < topics.Count; i++)
            {

                Dictionary<string, string> entry = topics[i];
                string title = entry[Strings.syd()];

                // The full image only serves to make a 150 by 150 thumbnail, which matches the
                // button size in CreateButton; the full image is disposed at once and the
                // thumbnail stays with the button.
                Image image = CustomGraphics.ImageFromFile(Common.PathCombine(new string[] { baseDirectory, entry[Strings.tmj()] }));
                Image thumbnail = CustomGraphics.ResizeImage(image, new Size(150, 150), true);
                image.Dispose();

                ImageButton button = CreateButton(title, thumbnail);
                // A copy per iteration is needed because a C# for loop shares one variable across
                // iterations; capturing i would make every button use its final value,
                // topics.Count, and fail on lookup.
                int index = i;

                button.Click += delegate
                {
                    ShowTopic(index);
                };

                panel.Controls.Add(button);

            }

            return panel;

        }

        /// <summary>
        /// Builds and slides in the button page of one topic; back reverses the slide when arriving
        /// from a section.
        /// </summary>
        private void ShowTopic(int index, bool back = false)
        {

            Dictionary<string, string> entry = topics[index];
            string topicName = entry[Strings.syd()];

            // When AppAssets.qho is false only the first topic opens; any other index shows an
            // alert naming this topic and the first one, whose action builds an ActivationPage for
            // the form, and the view stays unchanged.
            if (!AppAssets.qho && index > 0)
            {
                new AlertDialog(null)
                {
                    Owner = its.FindForm()
                }.dgc(String.Format(Strings.xxw(), topicName.ToUpper(), topics[0][Strings.syd()].ToUpper()), Strings.vhi(), Strings.vdo(), Strings.sfg(), delegate
                {
                    new ActivationPage(its.FindForm());
                });
                return;
            }

            ium(false);

            // Clearing itt.iuv removes the toolbar that ShowDrillPanel or ShowExplorePanel added,
            // so it does not stay on the topic page.
            itt.iuv.Controls.Clear();

            topicIndex = index;

            FlowLayoutPanel panel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                MaximumSize = new Size(its.Width - 20, 0),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            Image image = CustomGraphics.ImageFromFile(Common.PathCombine(new string[] { baseDirectory, entry[Strings.tmj()] }));
            Image thumbnail = CustomGraphics.ResizeImage(image, new Size(150, 150), true);
            image.Dispose();

            // Each topic's data file is found through its own entry key, relative to the index
            // file's folder.
            string dataPath = Common.PathCombine(new string[] { baseDirectory, entry[Strings.tna()] });

            string fileName = Path.GetFileNameWithoutExtension(dataPath);
            // The per-file content key is made from the file name; e.g. "ab" gives "abababab".
            string key = Dialogs.ContentIndex.FileKey(fileName);

            Dictionary<string, string> data = JsonConvert.DeserializeObject<Dictionary<string, string>>(ContentLoader.eaf(dataPath, key));

            // The previous TopicData gets dio() before it is replaced, so reopening topics does
            // not leave old instances open.
            if (topic != null)
            {
                topic.dio();
            }

            topic = new TopicData(baseDirectory, data);

            // One thumbnail serves as the image of every button on this page.
            ImageButton titleButton = CreateButton(topic.dhq, thumbnail);
            titleButton.Click += delegate
            {
                // Each section button passes its own display text, so sectionName and the
                // DrillState built from it receive that text, not the raw dhv key.
                ShowSection(titleButton.Text);
            };
            panel.Controls.Add(titleButton);

            int count = topic.dhv.Count;

            for (int i = 0; i < count; i++)
            {

                // Dictionary key order decides button order; ElementAt(i) walks the keys again on
                // each pass.
                string sectionKey = topic.dhv.Keys.ElementAt(i).ToUpper();
                ImageButton sectionButton = CreateButton(Common.Capitalize(sectionKey), thumbnail);

                sectionButton.Click += delegate
                {
                    ShowSection(sectionButton.Text);
                };
                panel.Controls.Add(sectionButton);

            }

            ImageButton allButton = CreateButton(Strings.xxx(), thumbnail);
            allButton.Click += delegate
            {
                ShowSection(allButton.Text);
            };
            panel.Controls.Add(allButton);

            ImageButton nextButton = CreateButton(Strings.xxy() + topic.dhq, thumbnail);
            nextButton.Click += delegate
            {
                ShowSection(nextButton.Text);
            };
            panel.Controls.Add(nextButton);

            ImageButton exploreButton = CreateButton(Strings.xxz(), thumbnail);
            exploreButton.Click += delegate
            {
                // Only this button starts explore mode; all the others begin a drill.
                ShowSection(exploreButton.Text, true);
            };
            panel.Controls.Add(exploreButton);

            // Arriving back from a section slides the opposite way to opening a topic.
            slide.Direction = (back ? -1 : 1);
            ControlAnimation animation = new ControlAnimation(its, panel, slide, delegate
            {
                ResetView();
                // The path text gains the topic name, and the back action returns to the topic
                // list through OnBackToTopics.
                itt.iux.Text = Common.ConstructPath(new string[] { itt.iuy, itu, topicName });
                itt.ivf(OnBackToTopics);
            }, delegate
            {
                ResizeHandler.CenterWidth_OnResize(its, null);
                ResizeHandler.CenterHeight_OnResize(its, null);
            });
            animation.Start();

        }

        /// <summary>
        /// Slides in the single shared drillPanel and, in the animation callback, sets up either a
        /// drill or exploration for the chosen section name.
        /// </summary>
        private void ShowSection(string name, bool explore = false)
        {

            exploreMode = explore;
            sectionName = name;

            slide.Direction = 1;
            // drillPanel is reused for every section, so StartDrill and StartExplore reset its
            // contents rather than building new controls.
            ControlAnimation animation = new ControlAnimation(its, drillPanel, slide, delegate
            {

                itt.iux.Text = Common.ConstructPath(new string[] { itt.iuy, itu, topic.dho, sectionName });
                // Back from a section reopens the same topic page with the reversed slide.
                itt.ivf(delegate
                {
                    ShowTopic(topicIndex, true);
                });

                if (explore)
                {
                    StartExplore();
                }
                else
                {
                    StartDrill();
                }

            }, null);
            animation.Start();

        }

        private void StartExplore()
        {

            // Exploration builds its state from topic.dhq instead of a section name.
            state = new DrillState(topic, topic.dhq, imageDirectory);

            ResetView();
            ShowExplorePanel();

            FitImage();

        }

        /// <summary>
        /// Starts a drill; retry keeps the current DrillState and calls dlr() on it instead of
        /// building a new one from sectionName.
        /// </summary>
        private void StartDrill(bool retry = false)
        {

            ium(true);

            if (!retry)
            {
                state = new DrillState(topic, sectionName, imageDirectory);
            }
            else
            {
                state.dlr();
            }

            // The best-score label is filled from ium for this state's dlv() key before the
            // counter is reset to 0.
            bestLabel.ctc(ium(state.dlv()).ToString());
            PageIndex = 0;

            // Order matters: ResetView hides the score labels and clears the side panel,
            // ShowDrillPanel then refills and shows them, FitImage gives mapPicture its image, and
            // the first question comes last.
            ResetView();
            ShowDrillPanel();

            FitImage();

            ShowQuestion();

        }

        private void ShowQuestion()
        {

            // The question picture is optional; the old image is disposed before it is replaced or
            // removed, so each question leaves only one live image.
            questionLabel.Text = state.dkv;
            if (state.dlp())
            {
                if (questionPicture.Image != null)
                {
                    questionPicture.Image.Dispose();
                }
                questionPicture.Image = state.dkw;
            }
            else if (questionPicture.Image != null)
            {
                questionPicture.Image.Dispose();
                questionPicture.Image = null;
            }

            // Re-enables map input that CheckResult turned off.
            clickEnabled = true;
            hoverEnabled = true;

        }

        /// <summary>
        /// Clears every image and text left by the previous section; each image is disposed before
        /// being dropped, and zoomSlider goes back to 0.
        /// </summary>
        private void ResetView()
        {

            if (mapPicture.Image != null)
            {
                mapPicture.Image.Dispose();
                mapPicture.Image = null;
            }
            questionLabel.Text = Strings.sez();

            zoomSlider.cwg(0);

            if (questionPicture.Image != null)
            {
                questionPicture.Image.Dispose();
            }
            questionPicture.Image = null;

            if (infoPicture.Image != null)
            {
                infoPicture.Image.Dispose();
            }
            infoPicture.Image = null;

            sidePanel.Controls.Clear();

            currentLabel.Visible = false;
            bestLabel.Visible = false;

        }

        /// <summary>
        /// Drill layout: question label and picture in the side panel, counters shown and the
        /// search field hidden.
        /// </summary>
        private void ShowDrillPanel()
        {

            sidePanel.Controls.Clear();
            sidePanel.Controls.Add(questionLabel);
            sidePanel.Controls.Add(questionPicture);

            currentLabel.Visible = true;
            bestLabel.Visible = true;
            searchField.Visible = false;

            itt.iuv.Controls.Add(toolbar);

        }

        /// <summary>
        /// Explore layout: info panel in the side panel, counters hidden, search field shown and
        /// its suggestion list rebuilt for the current topic.
        /// </summary>
        private void ShowExplorePanel()
        {

            sidePanel.Controls.Clear();
            sidePanel.Controls.Add(infoPanel);

            currentLabel.Visible = false;
            bestLabel.Visible = false;
            searchField.Visible = true;

            infoLabel.Text = Strings.sez();
            if (infoPicture.Image != null)
            {
                infoPicture.Image.Dispose();
            }
            infoPicture.Image = null;

            itt.iuv.Controls.Add(toolbar);

            searchBox.Text = Strings.sez();

            AutoCompleteStringCollection suggestions = new AutoCompleteStringCollection();
            List<string> names = topic.din();
            suggestions.AddRange(names.ToArray());
            // Group suggestions take the form capitalized dhq, separator sgt, group key;
            // OnSearchKeyUp expects this same prefix when it parses a group search.
            foreach (string group in topic.dip().Keys)
            {
                suggestions.Add(Common.Capitalize(topic.dhq) + Strings.sgt() + group);
            }
            searchBox.AutoCompleteCustomSource = suggestions;

        }

        // misc functions

        private void BuildControls()
        {

            // Covers the whole screen: a fixed 300-pixel left column and an image area filling the
            // rest, so a width of 1000 leaves 700 for the picture.
            drillPanel = new Panel
            {
                Width = its.Width,
                Height = its.Height,
                Left = 0,
                Top = 0
            };

            // RightToLeft places the first control added, currentLabel, at the right edge, with
            // the later ones to its left.
            toolbar = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.RightToLeft,
                Dock = DockStyle.Fill
            };

            currentLabel = new InfoLabel
            {
                Width = 200,
                Height = 24
            };
            currentLabel.ctb(Strings.uvj());
            currentLabel.ctc(Strings.sfh());
            currentLabel.ctb(Palette.qlv);
            currentLabel.ctc(ControlPaint.Light(Palette.qlw, 0.8f));
            currentLabel.Font = AppFonts.nlc;
            currentLabel.ctb(4);

            bestLabel = new InfoLabel
            {
                Width = 250,
                Height = 24
            };
            bestLabel.ctb(Strings.vhb());
            bestLabel.ctc(Strings.sfh());
            bestLabel.ctb(Palette.qlv);
            bestLabel.ctc(ControlPaint.Light(Palette.qlw, 0.8f));
            bestLabel.Font = AppFonts.nlc;
            bestLabel.ctb(4);

            zoomSlider = new SliderControl
            {
                Width = 200,
                Height = 24
            };
            zoomSlider.cwe(Palette.qlv);
            zoomSlider.cwf(Palette.qmi);
            zoomSlider.Font = AppFonts.nlc;
            zoomSlider.Cursor = Cursors.Hand;
            zoomSlider.Text = Strings.xya();
            zoomSlider.cwf(20);
            // Zoom keeps the picture's aspect ratio: the slider value becomes the width and the
            // height is value times dih divided by dig in integer math, so 1000 with dih 1000 and
            // dig 2000 gives 500.
            zoomSlider.cwe(delegate
            {

                int d1 = zoomSlider.cwl();
                int d2 = (d1 * topic.dih) / topic.dig;

                mapPicture.Width = d1;
                mapPicture.Height = d2;

            });

            searchField = new InfoLabel
            {
                Width = 300,
                Height = 24
            };
            searchField.ctb(4);
            searchField.ctb(Strings.wng());
            searchField.ctb(Palette.qlv);
            searchField.ctc(System.Drawing.Color.White);
            searchField.Font = AppFonts.nlc;

            // Placed inside searchField from x 152, so with width 146 it ends at 298 within the
            // 300-pixel field.
            searchBox = new TextBox
            {
                Width = 146,
                Height = 20,
                Left = 152,
                Top = 1,
                Font = AppFonts.nlc,
                BorderStyle = BorderStyle.None,
                AutoCompleteMode = AutoCompleteMode.Suggest,
                AutoCompleteSource = AutoCompleteSource.CustomSource
            };
            searchBox.KeyUp += new KeyEventHandler(OnSearchKeyUp);
            searchField.Controls.Add(searchBox);

            toolbar.Controls.Add(currentLabel);
            toolbar.Controls.Add(bestLabel);
            toolbar.Controls.Add(zoomSlider);

            toolbar.Controls.Add(searchField);

            Panel leftPanel = new Panel
            {
                Height = drillPanel.Height,
                Width = 300,
                BackColor = Palette.qnc,
                Left = 0,
                Top = 0
            };

            imagePanel = new Panel
            {
                Height = drillPanel.Height,
                Width = drillPanel.Width - 300,
                Left = 300,
                Top = 0,
                AutoScroll = true
            };

            // With gap 10 the side panel is 280 wide, the question label and picture 260, and the
            // info text at most 240.
            int gap = 10;

            sidePanel = new StyledFlowPanel
            {
                Left = gap,
                Top = gap,
                FlowDirection = FlowDirection.TopDown,
                Width = 300 - 2 * gap, MinimumSize = new Size(
                300 - 2 * gap,
                leftPanel.Height - 2 * gap),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = ControlPaint.Dark(Palette.qnc, 0.1f)
            };
            sidePanel.cxn(gap / 2);
            sidePanel.cxo(gap / 2);
            sidePanel.cxn(System.Drawing.Color.White);

            // Question text gets half the column height and the question picture a quarter.
            questionLabel = new Label
            {
                Width = 300 - 4 * gap,
                Height = leftPanel.Height / 2,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = AppFonts.nlj,
                ForeColor = Color.White,
                Margin = new Padding(gap, 2 * gap, gap, gap)
            };
            questionPicture = new PictureBox
            {
                Width = 300 - 4 * gap,
                Height = leftPanel.Height / 4,
                SizeMode = PictureBoxSizeMode.Zoom,
                Margin = new Padding(gap, gap, gap, 2 * gap)
            };

            leftPanel.Controls.Add(sidePanel);

            // StretchImage makes the image follow the PictureBox size, which FitImage and the zoom
            // slider set; AutoScroll on imagePanel lets a zoomed picture be scrolled.
            mapPicture = new PictureBox
            {
                Width = imagePanel.Width,
                Height = imagePanel.Height,
                Left = 0,
                Top = 0,
                SizeMode = PictureBoxSizeMode.StretchImage,
                Cursor = Cursors.Hand
            };
            mapPicture.MouseMove += new MouseEventHandler(OnMapMouseMove);
            mapPicture.MouseLeave += new EventHandler(OnMapMouseLeave);
            mapPicture.MouseClick += new MouseEventHandler(OnMapClick);
            imagePanel.Controls.Add(mapPicture);

            drillPanel.Controls.Add(leftPanel);
            drillPanel.Controls.Add(imagePanel);
            // FitImage measures this panel, not the whole screen.
            viewport = imagePanel;

            // Minimum and maximum are equal, so the info panel keeps a fixed size and scrolls long
            // content.
            infoPanel = new FlowLayoutPanel
            {
                MinimumSize = new Size(300 - 4 * gap, sidePanel.MinimumSize.Height - 4 * gap),
                MaximumSize = new Size(300 - 4 * gap, sidePanel.MinimumSize.Height - 4 * gap),
                Margin = new Padding(gap, 2 * gap, gap, gap),
                Height = sidePanel.MinimumSize.Height - 4 * gap,
                AutoScroll = true,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            infoLabel = new Label
            {
                AutoSize = true,
                Dock = DockStyle.Top,
                Font = AppFonts.nlc,
                ForeColor = Color.White,
                MaximumSize = new Size(300 - 6 * gap, 0),
                Margin = new Padding(0, gap, 0, 0)
            };
            infoPicture = new PictureBox
            {
                Width = 300 - 6 * gap,
                Height = leftPanel.Height / 4,
                SizeMode = PictureBoxSizeMode.Zoom,
                Margin = new Padding(0)
            };

            infoPanel.Controls.Add(infoPicture);
            infoPanel.Controls.Add(infoLabel);

        }

        // event triggers

        private void OnSearchKeyUp(object sender, KeyEventArgs e)
        {

            // Searching runs only on Return; other keys just edit the text.
            if (e.KeyData != Keys.Return)
            {
                return;
            }

            // First an exact upper-case lookup of a single item; a hit is shown like a clicked
            // answer.
            string query = searchBox.Text.Trim().ToUpper();
            AnswerItem item = topic.dik(query);
            if (item != null)
            {
                ShowAnswer(item);
                return;
            }

            string text = searchBox.Text.Trim().ToLower();
            // Otherwise the text must start with the lower-cased group prefix built for the
            // suggestions in ShowExplorePanel; anything else beeps.
            string prefix = topic.dhq.ToLower() + Strings.sgt();

            if (!text.StartsWith(prefix))
            {
                SystemSounds.Beep.Play();
                return;
            }

            text = text.Substring(prefix.Length).Trim();

            List<AnswerItem> matches = topic.dil(text);
            if (matches.Count == 0)
            {
                SystemSounds.Beep.Play();
                return;
            }

            // Builds a numbered list of the matches, so two matches give lines numbered 1 and 2
            // after the capitalized query.
            string summary = Common.Capitalize(searchBox.Text.Trim()) + Strings.xyb();
            for (int i = 0; i < matches.Count; i++)
            {
                summary += (i + 1).ToString() + Strings.tme() + matches[i].dhd.ToUpper() + Strings.syk();
            }

            infoPicture.Visible = false;
            infoLabel.Text = summary;

            // Storing the matches in state.dla lets the redraw highlight all of them; ShowAnswer
            // clears this list again.
            state.dla = matches;
            topic.dij(mapPicture, state);

        }

        private void CheckResult()
        {

            // Input stays off while the result dialog is open; the next ShowQuestion turns it back
            // on.
            clickEnabled = false;
            hoverEnabled = false;

            if (!state.dlt())
            {
                ShowFailure();
                return;
            }

            ShowSuccess();

        }

        private void ShowSuccess()
        {

            PlaySound(ZenteVia.Properties.Resources.applause);
            // The counter rises before OnNextStep, so the best-score check sees the new count.
            PageIndex = iuh + 1;

            OnNextStep();

            AlertDialog dialog = new AlertDialog(null)
            {
                Owner = its.FindForm()
            };

            List<AlertInput> inputs = new List<AlertInput>();

            AlertInput message = new AlertInput(AlertInput.InputType.LABEL, Strings.sez(), String.Concat(Strings.wvx(), state.dlo(Strings.sug())), Strings.sez());

            int width = 500;
            int height = 400;

            PictureBox picture = new PictureBox
            {
                Width = width,
                Height = height,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = topic.dij(state.dkz)
            };

            AlertInput pictureInput = new AlertInput(AlertInput.InputType.USERDEFINED, Strings.sez(), Strings.sez(), Strings.sez(), picture);

            inputs.Add(message);
            inputs.Add(pictureInput);

            dialog.dgc(Strings.xyc());
            dialog.dgd(false);
            dialog.dgc(inputs);
            dialog.dgc(Strings.xyd(), delegate
            {
                OnContinue(null, null);
            });
            dialog.Disposed += delegate
            {
                // The dialog owns the answer image made by topic.dij, so it is released when the
                // dialog goes away.
                picture.Image.Dispose();
            };
            dialog.dgl();
            dialog.dgc(true, true);
            dialog.dgd(true, true);

            // Modal: nothing after this runs until the dialog closes.
            dialog.ShowDialog(its.FindForm());

        }

        private void ShowFailure()
        {

            PlaySound(ZenteVia.Properties.Resources.boo);

            // The best score is checked before ium(false), while the count of this run is still
            // set.
            OnNextStep();
            ium(false);

            AlertDialog dialog = new AlertDialog(null)
            {
                Owner = its.FindForm()
            };

            List<AlertInput> inputs = new List<AlertInput>();

            AlertInput message = new AlertInput(AlertInput.InputType.LABEL, String.Concat(Strings.xye(), state.dlp(Strings.sug()), Strings.xyf(), state.dlo(Strings.sug())), Strings.sez(), Strings.sez());

            int width = 500;
            int height = 400;

            PictureBox picture = new PictureBox
            {
                Width = width,
                Height = height,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = topic.dij(state.dkz)
            };

            AlertInput pictureInput = new AlertInput(AlertInput.InputType.USERDEFINED, Strings.sez(), Strings.sez(), Strings.sez(), picture);

            inputs.Add(message);
            inputs.Add(pictureInput);

            dialog.dgc(Strings.xyg());
            dialog.dgd(false);
            dialog.dgc(inputs);
            dialog.dgc(Strings.vix(), delegate
            {
                // Retry keeps the same DrillState and resets PageIndex to 0 through StartDrill.
                StartDrill(true);
            });
            dialog.Disposed += delegate
            {
                picture.Image.Dispose();
            };
            dialog.dgl();
            dialog.dgc(true, true);
            dialog.dgd(true, true);

            dialog.ShowDialog(its.FindForm());

        }

        /// <summary>
        /// Shows an item's text and, when dhn() is true, its picture from imageDirectory; a null
        /// item, for example a click on an empty spot, changes nothing.
        /// </summary>
        private void ShowAnswer(AnswerItem item)
        {

            if (item != null)
            {

                infoLabel.Text = item.dhl();

                if (item.dhn())
                {

                    // The picture file name comes from dhm() with each sgt and sfz string replaced
                    // by tkz.
                    string picturePath = Common.PathCombine(new string[] { imageDirectory, item.dhm().Replace(Strings.sgt(), Strings.tkz()).Replace(Strings.sfz(), Strings.tkz()) });
                    infoPicture.Image = CustomGraphics.ImageFromFile(picturePath);
                    infoPicture.Visible = true;
                    
                }
                else
                {

                    if (infoPicture.Image != null)
                    {
                        infoPicture.Image.Dispose();
                    }
                    infoPicture.Visible = false;

                }

                // Clearing the match list first makes the redraw highlight only this item, not an
                // earlier group search.
                state.dla.Clear();
                topic.dij(item, mapPicture, state);

            }

        }

        /// <summary>
        /// Explore mode hit-tests and shows the answer; drill mode passes the click to topic.dik
        /// with the state and checks the result once state.dls() is true.
        /// </summary>
        private void OnMapClick(object sender, MouseEventArgs e)
        {

            if (!clickEnabled)
            {
                return;
            }

            if (exploreMode)
            {

                AnswerItem item = topic.dij(e.Location, mapPicture);
                ShowAnswer(item);

                return;

            }

            topic.dik(e.Location, mapPicture, state);
            if (state.dls())
            {
                CheckResult();
            }

        }

        /// <summary>
        /// Called from the success dialog: advances the state, shows its next question and redraws
        /// the map image.
        /// </summary>
        private void OnContinue(object sender, EventArgs e)
        {

            state.dlr();

            ShowQuestion();

            mapPicture.Image = topic.dil();

        }

        private void OnMapMouseLeave(object sender, EventArgs e)
        {
            // Redraws the map from the state when the pointer leaves, unless input is paused for a
            // result dialog.
            if (!hoverEnabled)
            {
                return;
            }
            topic.dij(mapPicture, state);
        }

        private void OnMapMouseMove(object sender, MouseEventArgs e)
        {

            if (!hoverEnabled)
            {
                return;
            }

            // Hover goes through topic.dij in both modes, but the item name only pops up as a
            // toast in explore mode.
            AnswerItem item = topic.dij(e.Location, mapPicture, state);

            if (exploreMode && item != null)
            {
                Toast.ShowText(imagePanel, item.dhd, 3000, Toast.Position.Top);
            }

        }

        /// <summary>
        /// Fits the picture inside viewport while keeping the ratio dig to dih: a viewport of 800
        /// by 600 (1.33) with dig 2000 and dih 1000 (2.0) gives 800 by 400, while 1200 by 400 (3.0)
        /// gives 800 by 400 limited by height.
        /// </summary>
        private void FitImage()
        {

            double d1 = (double)viewport.Width / (double)viewport.Height;
            double d2 = (double)topic.dig / (double)topic.dih;

            int width = 0;
            int height = 0;

            if (d1 > d2)
            {
                height = viewport.Height;
                width = Convert.ToInt32(height * d2);
            }
            else
            {
                width = viewport.Width;
                height = Convert.ToInt32(width / d2);
            }

            mapPicture.Width = width;
            mapPicture.Height = height;

            imageWidth = width;
            imageHeight = height;

            mapPicture.Image = topic.dil();

            // The slider receives the fitted width and topic.dig, so its values tie to the widths
            // the zoom handler applies.
            zoomSlider.cwh(imageWidth);
            zoomSlider.cwi(topic.dig);

        }

        private void OnBackToTopics(object sender, EventArgs e)
        {

            // Builds a new topic panel rather than reusing the old one and slides it in backwards.
            slide.Direction = -1;
            Control panel = BuildTopicPanel();
            ControlAnimation animation = new ControlAnimation(its, panel, slide, OnReturnedToTopics, delegate
            {
                ResizeHandler.CenterWidth_OnResize(its, null);
                ResizeHandler.CenterHeight_OnResize(its, null);
            });
            animation.Start();

        }

        /// <summary>
        /// 150 by 150, the same size as the thumbnails, for every topic and section button.
        /// </summary>
        private ImageButton CreateButton(string text, Image image)
        {

            ImageButton button = new ImageButton
            {
                Height = 150,
                Width = 150,
                Text = text,
                Font = AppFonts.nld,
                ForeColor = Palette.qma
            };
            button.cvi(10);
            button.cvl(10);
            button.cvi(image);
            button.cvi(Palette.qlv);
            button.Cursor = Cursors.Hand;

            return button;

        }

        // resource management

        protected override void OnLeave()
        {
        }

        public override void Dispose()
        {

            // Both checks cover disposal before LoadContent or BuildControls ran, when these
            // fields are still null.
            if (soundPlayer != null)
            {
                soundPlayer.Dispose();
            }

            if (mapPicture != null && mapPicture.Image != null)
            {
                mapPicture.Image.Dispose();
            }
            if (mapPicture != null)
            {
                mapPicture.Dispose();
            }

            // The base cleanup runs last, after this screen's own resources.
            base.__n21c067dc6baf8054608a6d16();

        }

        // misc functions

        protected override void OnActivated(object sender, EventArgs e)
        {
            // nothing
        }

        public override string GetTitle()
        {
            return Strings.xyh();
        }

        public override string GetStatusText()
        {

            // No state exists before the first section opens, so an empty-string value from
            // Strings is returned then.
            if (state != null)
            {
                return state.dlv();
            }

            return Strings.sez();

        }

        protected override void OnNextStep()
        {

            // Only when iuo accepts the state's dlv() key is the current iuh stored through ium
            // and shown in bestLabel.
            if (iuo(state.dlv()))
            {
                ium(state.dlv(), iuh);
                bestLabel.ctc(iuh.ToString());
            }

        }

        private void PlaySound(Stream sound, int volume = 100)
        {

            // Stopping first ends any sound still playing before the stream is swapped;
            // SoundPlayer.Play then plays without blocking the UI thread.
            soundPlayer.Stop();
            soundPlayer.Stream = sound;

            soundPlayer.Play();

        }

        private void OnReturnedToTopics(object sender, EventArgs e)
        {

            // Called when the topic list is back: releases the topic data and clears the field so
            // later code sees no topic open.
            if (topic != null)
            {
                topic.dio();
                topic = null;
            }

            itt.iux.Text = Common.ConstructPath(new string[] { itt.iuy, itu });
            itt.ivf(delegate
            {

                ResizeHandler.CenterWidth_OnResize(its, null);
                ResizeHandler.CenterHeight_OnResize(its, null);

            });

        }

    }

}
