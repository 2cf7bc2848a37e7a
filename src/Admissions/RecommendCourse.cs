/*
 * Builds a course-recommendation screen and the view that slides between it and a results view.
 * AdmissionTexts holds the display strings and caption formatting. AdmissionPanel builds a
 * vertical form of choice sections, and each section's change button opens a dialog that writes
 * into one shared SelectionState and redraws that section's badges. The recommend button validates
 * that state, passes it to a ResultBuilder through AsyncInvoker, and sends a non-empty result to a
 * callback. SearchView creates the panel lazily, receives that callback, and slides the results
 * view in or out under one top bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using System.IO;
using NiceViews;
using App;
using App.Controls;
using App.Editors;
using App.Navigation;
using Dialogs;


namespace Admissions
{
    /// <summary>
    /// Display strings for the recommendation screens; the long text constants take the course as
    /// {0} and the institution as {1} in string.Format.
    /// </summary>
    class AdmissionTexts
    {
        public const string NoCandidatesVeryLowText = "<b>Very few candidates typically apply for this course</b> in this institution. Top candidates who applied for this course typically have <b>very low JAMB score</b>. You have a very good chance of gaining admission into {0} in {1} even with a low JAMB score. This analysis is based on data from previous UTME seasons.";
        public const string LowToAverageText = "Top candidates who applied for this course typically have <b>low to average JAMB score</b>. You have a good chance of gaining admission into {0} in {1} even with a low JAMB score. This analysis is based on data from previous UTME seasons.";
        public const string AverageToHighText = "Top candidates who applied for this course typically have <b>average to high JAMB score</b>. You need a fairly high JAMB score to have a good chance of gaining admission into {0} in {1}. This analysis is based on data from previous UTME seasons.";
        public const string HighToVeryHighText = "Top candidates who applied for this course typically have <b>high to very high JAMB score</b>. You need a high JAMB score to have a good chance of gaining admission into {0} in {1}. This analysis is based on data from previous UTME seasons.";
        public const string MassiveCandidatesVeryHighText = "<b>The number of candidates that typically apply for this course in this institution is massive</b>. Top candidates who applied for this course typically have <b>very high JAMB score</b>. You need a very high JAMB score to have a good chance of gaining admission into {0} in {1}. This analysis is based on data from previous UTME seasons.";

        public const string Top100RangeTitle = "UTME Score Range of Top 100 Candidates";
        public const string Top50RangeTitle = "UTME Score Range of Top 50 Candidates";
        public const string Top20RangeTitle = "UTME Score Range of Top 20 Candidates";
        public const string AllCandidatesRangeTitle = "UTME Score Range of All Candidates";

        public const string RangeSubtitleFormat = "This range is based on data from previous UTME seasons for candidates who applied for {0} in {1}.";

        /// <summary>
        /// The static arrays are filled from StringTable when the class is first used, so each
        /// holds whatever StringTable returns at that moment.
        /// </summary>
        public static string[] RangeLabels = new string[]
        {
            StringTable.RangeLabel1(),
            StringTable.RangeLabel2(),
            StringTable.RangeLabel3(),
            StringTable.RangeLabel4(),
            StringTable.RangeLabel5()
        };

        /// <summary>
        /// Positions 0–4 match cutoff values 1–5, because AdmissionPanel reads CutoffOptions[cutoff
        /// - 1] and stores IndexOf + 1.
        /// </summary>
        public static string[] CutoffOptions = new string[]
        {
            StringTable.CutoffOption1(),
            StringTable.CutoffOption2(),
            StringTable.CutoffOption3(),
            StringTable.CutoffOption4(),
            StringTable.CutoffOption5()
        };

        public static string[] RangeTitles = new string[]
        {
            StringTable.RangeTitle1(),
            StringTable.RangeTitle2(),
            StringTable.RangeTitle3(),
            StringTable.RangeTitle4(),
            StringTable.RangeTitle5()
        };

        /// <summary>
        /// Range 0 returns StringTable.GetString3(); ranges 1 to 5 pick RangeTitles[range - 1], so
        /// range 3 formats RangeTitles[2] with course and institution. Values outside 0–5 throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static string FormatRangeCaption(int range, string course, string institution)
        {
            if (range == 0)
                return StringTable.GetString3();
            return string.Format(RangeTitles[range - 1], course, institution);
        }

        /// <summary>
        /// Inserts the two values as arguments 0 and 1 of StringTable.DescriptionFormat().
        /// </summary>
        public static string FormatDescription(string _min, string _max)
        {
            return string.Format(StringTable.DescriptionFormat(), _min, _max);
        }
    }


    /// <summary>
    /// Owns the recommendation form and the SelectionState every section edits; results go to the
    /// callback given to the constructor.
    /// </summary>
    class AdmissionPanel
    {
        const int h_padding = 24;
        const int v_padding = 10;

        const string not_a_title = "title";
        const string not_a_desc = "description";

        Panel _view;
        FlowLayoutPanel container;
        int screen_width;
        int screen_height;
        int def_width;

        /// <summary>
        /// Loaded from a JSON resource and indexed first by a section key, then by
        /// StringTable.GetString131() for the title and DescriptionKey() for the hint. Every
        /// section's key must be present, or AddHeader throws KeyNotFoundException.
        /// </summary>
        Dictionary<string,
            Dictionary<string, string>> CHOICE_TEXTS;

        /// <summary>
        /// Parsed from the file named by AppState.OutputFileName and used for the subject choices.
        /// </summary>
        SubjectCatalog KEYS_EXPLANATIONS;
        /// <summary>
        /// Parsed from the file named by AppState.ExportFileName and used for the subject
        /// drop-downs in the results dialog.
        /// </summary>
        SubjectCatalog XTRAS_EXPLANATIONS;
        /// <summary>
        /// The single selection state that every section's dialog writes and that
        /// GetRecommendations validates and passes to ResultBuilder.
        /// </summary>
        SelectionState choices;
        List<string> FACULTIES;
        Label status;
        IconButton recommendBt;
        /// <summary>
        /// Receives the nested result from ResultBuilder; OnFound calls it only when the outer
        /// dictionary is not empty.
        /// </summary>
        Action<Dictionary<string, Dictionary<string, Dictionary<string, List<Course>>>>> onRecommendations;

        public Panel ContentPanel
        {
            get { return _view; }
            set { _view = value; }
        }

        FlowLayoutPanel c_view
        {
            get { return container; }
            set { container = value; }
        }

        /// <summary>
        /// Builds the whole form at once, so both resource files and both JSON resources must be
        /// readable when the panel is created.
        /// </summary>
        public AdmissionPanel(int width, int height,
            Action<Dictionary<string, Dictionary<string, Dictionary<string, List<Course>>>>> incOnRecommendations)
        {
            screen_width = width;
            screen_height = height;
            onRecommendations = incOnRecommendations;

            initView();
        }

        /// <summary>
        /// Loads the data first, because every fillchoice_ call reads CHOICE_TEXTS and def_width.
        /// The call order then fixes the on-screen order: the intro, seven sections, the status
        /// label, and the recommend button last.
        /// </summary>
        private void initView()
        {
            string textxyz = System.IO.File
                .ReadAllText(System.IO.Path.Combine(AppState.ResourceDirectory, AppState.OutputFileName));
            KEYS_EXPLANATIONS = new SubjectCatalog(textxyz);
            string textclm = System.IO.File
                .ReadAllText(System.IO.Path.Combine(AppState.ResourceDirectory, AppState.ExportFileName));
            XTRAS_EXPLANATIONS = new SubjectCatalog(textclm);
            choices = new SelectionState();
            FACULTIES = JsonConvert.DeserializeObject<List<string>>(ZenteVia.Properties.Resources.faculties);
            CHOICE_TEXTS = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(
                ZenteVia.Properties.Resources.course_choice_text);
            // Leaves room for both side paddings plus 20 more pixels; a width of 800 gives 800 -
            // 48 - 20 = 732.
            def_width = screen_width - h_padding * 2 - 20;

            ContentPanel = new Panel()
            {
                Width = screen_width,
                Height = screen_height,
                AutoSize = false,
                AutoScroll = true
            };
            // Equal minimum and maximum widths fix the column width while AutoSize lets the height
            // grow with the sections, so the outer AutoScroll panel can scroll it.
            c_view = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.TopDown,
                MinimumSize = new Size(screen_width - h_padding, 0),
                MaximumSize = new Size(screen_width - h_padding, 0),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(0, 0, 0, v_padding * 2)
            };
            this.ContentPanel.Controls.Add(c_view);
            // The label is made with GetString49() and then given the intro text two lines below.
            Label content = ControlFactory.CreateLabel(StringTable.GetString49(), 0, 0, 0, 0, null);
            content.AutoSize = true;
            content.MaximumSize = new Size(def_width, 0);
            content.Margin = new Padding(h_padding, h_padding, h_padding, 0);
            content.Text = StringTable.RecommendIntro();
            c_view.Controls.Add(content);
            fillchoice_RGP();
            fillchoice_ADM();
            fillchoice_FOR();
            fillchoice_SIT();
            fillchoice_SRC();
            fillchoice_NRP();
            fillchoice_NEW();
            status = ControlFactory.CreateLabel(StringTable.GetString49(), 0, 0, 0, 0, null);
            status.Width = def_width;
            status.Margin = new Padding(h_padding);
            c_view.Controls.Add(status);
            recommendBt = ControlFactory.CreateClickableLabel(StringTable.RecommendButtonText(), 150, 40, 0, 0, Theme.HoverColor, ZenteVia.Properties.Resources.recommend);
            recommendBt.Margin = new Padding(h_padding, 0, 0, h_padding);
            c_view.Controls.Add(recommendBt);

            // The handler is attached only after every control exists, so a click always finds
            // status and recommendBt assigned.
            recommendBt.Click += RecommendTap;
        }

        /// <summary>
        /// Invalid selections show the state's own validation message and stop. Otherwise the
        /// button stays disabled until OnFound runs, so a second click cannot start a second search
        /// while one is pending.
        /// </summary>
        private void GetRecommendations()
        {
            if (!choices.IsValid())
            {
                ControlFactory.ShowMessageDialog(choices.ValidationMessage(), StringTable.RecommendButtonText(), StringTable.GetString3(), null, null);
                return;
            }
            recommendBt.Enabled = false;
            status.Text = StringTable.SearchingText();
            // ByChoice builds the result and OnFound receives it; both are handed to AsyncInvoker.
            AsyncInvoker.RunThenAsync<Dictionary<string, Dictionary<string, Dictionary<string, List<Course>>>>>(
                () => ByChoice(),
                recs => OnFound(recs)
            );
        }

        /// <summary>
        /// Section for entered results: a dialog of nine subject/grade rows, pre-filled from the
        /// saved results.
        /// </summary>
        private void fillchoice_RGP()
        {
            string head = StringTable.ResultsKey();
            FlowLayoutPanel c_rgp = AddHeader(head, StringTable.ChangeButtonText(), out IconButton bt_rgp);
            bt_rgp.Click += (_, __) =>
            {
                ModalDialog m_view = ControlFactory.CreateModal(
                    ModalSize.SMALL, ModalSize.LARGE);
                int count = 9;
                string rg1_prefix = StringTable.SubjectFieldPrefix();
                string rg2_prefix = StringTable.GradeFieldPrefix();
                m_view.AddLabel(StringTable.ResultsHeading(), false,
                    ContentAlignment.TopLeft,
                    0, 1, false, StringTable.GetString3(), null);
                // With no saved results, row 0 defaults to StringTable.DefaultSubject(), and the
                // remaining rows use the empty defaults below.
                var darkFaqYield0 = choices.GetResults().Keys.ToList();
                if (darkFaqYield0.Count == 0)
                {
                    darkFaqYield0.Add(StringTable.DefaultSubject());
                }
                for (int a = 0; a < count; a++)
                {
                    string _default = StringTable.GetString3();
                    string _default2 = StringTable.DefaultGrade();
                    // Rows past the saved subjects keep GetString3() and DefaultGrade(); a saved
                    // subject also brings its saved grade.
                    if (a < darkFaqYield0.Count)
                    {
                        _default = darkFaqYield0[a];
                        if (choices.GetResults().ContainsKey(_default))
                        {
                            _default2 = choices.GetResults()[_default];
                        }
                    }
                    // Field keys are the prefix plus the row index, such as prefix + "0" to prefix
                    // + "8"; the save handler reads the same keys back.
                    AddErrorField(m_view.AddDropDown(
                        string.Format(StringTable.SubjectFieldFormat(), a + 1),
                        XTRAS_EXPLANATIONS.GetAllSubjects(),
                        0.75f, _default,
                        false, rg1_prefix + a.ToString(), null));
                    AddErrorField(m_view.AddDropDown(
                         StringTable.GradeFieldLabel(),
                         ChoiceOptions.Grades.ToList(),
                         0.25f, _default2,
                         false, rg2_prefix + a.ToString(), null));
                }
                m_view.Title = CHOICE_TEXTS[head][StringTable.GetString131()];
                m_view.AddCancelButton(StringTable.GetString130());
                m_view.PrependActionButton(StringTable.SaveButtonText(), null,
                    (sender, args) =>
                    {
                        var _dic = m_view.GetValues();
                        List<string> maps = new List<string>();
                        Dictionary<string, string> nmaps = new Dictionary<string, string>();
                        // Empty subjects are skipped, and only the first row of a repeated subject
                        // counts, so its grade wins. Two rows with the same subject give one
                        // entry.
                        for (int a = 0; a < count; a++)
                        {
                            var _v = _dic[rg1_prefix + a.ToString()];
                            if (!string.IsNullOrEmpty(_v) &&
                            !nmaps.ContainsKey(_v))
                            {
                                var _i = _dic[rg2_prefix + a.ToString()];
                                maps.Add(_v + StringTable.GradeSeparator() + _i);
                                nmaps[_v] = _i;
                            }
                        }
                        // Fewer than five distinct subjects leaves the dialog open and changes
                        // nothing, with no message; only five or more save and redraw the badges.
                        if (maps.Count < 5)
                            return;
                        m_view.Dismiss();
                        choices.SetResults(nmaps);
                        this.AddList(c_rgp, maps);
                    },
                    StringTable.GetString3(), StringTable.GetString3());
                m_view.ShowDialog(this.ContentPanel.FindForm());
            };
        }

        /// <summary>
        /// Subject section; the dialog offers catalog subjects without the "none" entry and needs
        /// at least three picked.
        /// </summary>
        private void fillchoice_ADM()
        {
            string head = StringTable.SubjectsKey();
            FlowLayoutPanel c_adm = AddHeader(head, StringTable.ChangeButtonText(), out IconButton bt_adm);
            AddList(c_adm, StringTable.NoSubjectsText());
            bt_adm.Click += (_, __) =>
            {
                // Fetched on each click, so the offered list comes from the catalog as it is when
                // the dialog opens.
                var def = this.KEYS_EXPLANATIONS.GetSubjectsWithoutNone();
                ChoiceDialog p = new ChoiceDialog(
                    CHOICE_TEXTS[head][StringTable.GetString131()],
                    def,
                    (a) =>
                    {
                        choices.SetSubjects(a);
                        this.AddList(c_adm, a);
                    },
                    null
                );
                p.UnitLabel = StringTable.SubjectUnitLabel();
                p.SelectedItems = choices.GetSubjects();
                p.ShowSelectAll = true;
                p.MinSelection = 3;
                p.Show(ModalSize.MEDIUM, ModalSize.LARGE);
            };
        }

        /// <summary>
        /// Faculty section; at start every faculty in the resource list is selected and shown.
        /// </summary>
        private void fillchoice_FOR()
        {
            string head = StringTable.FacultiesKey();
            FlowLayoutPanel c_for = AddHeader(head, StringTable.ChangeButtonText(), out IconButton bt_for);
            // A copy is stored, so later changes to the selection do not alter FACULTIES, which is
            // also the dialog's option list.
            choices.SetFaculties(new List<string>(FACULTIES));
            AddList(c_for, FACULTIES);
            bt_for.Click += (_, __) =>
            {
                ChoiceDialog p = new ChoiceDialog(
                    CHOICE_TEXTS[head][StringTable.GetString131()],
                    FACULTIES,
                    (a) =>
                    {
                        choices.SetFaculties(new List<string>(a));
                        this.AddList(c_for, a);
                    },
                    null);
                p.UnitLabel = StringTable.FacultyUnitLabel();
                p.SelectedItems = choices.GetFaculties();
                p.ShowSelectAll = true;
                p.MinSelection = 1;
                p.Show(ModalSize.MEDIUM, ModalSize.MEDIUM);
            };
        }


        /// <summary>
        /// Department-kind section; all of Department.Kinds start selected, and a confirmed dialog
        /// stores its list directly.
        /// </summary>
        private void fillchoice_SIT()
        {
            string head = StringTable.DepartmentKindsKey();
            FlowLayoutPanel c_sit = AddHeader(head, StringTable.ChangeButtonText(), out IconButton bt_sit);
            choices.DepartmentKinds = Department.Kinds.ToList();
            AddList(c_sit, Department.Kinds.ToList());
            bt_sit.Click += (_, __) =>
            {
                ChoiceDialog p = new ChoiceDialog(
                    CHOICE_TEXTS[head][StringTable.GetString131()],
                    Department.Kinds.ToList(),
                    (a) =>
                    {
                        choices.DepartmentKinds = a;
                        this.AddList(c_sit, a);
                    },
                    null);
                p.UnitLabel = StringTable.DepartmentKindUnitLabel();
                p.SelectedItems = choices.DepartmentKinds;
                p.ShowSelectAll = true;
                p.MinSelection = 1;
                p.Show(ModalSize.MEDIUM, ModalSize.MEDIUM);
            };
        }

        /// <summary>
        /// Location section; the badge starts as the all-locations text, and the dialog lists
        /// StringHelpers.SplitConfiguredList() entries, needing at least one.
        /// </summary>
        private void fillchoice_SRC()
        {
            string head = StringTable.LocationLabel();
            FlowLayoutPanel c_src = AddHeader(head, StringTable.ChangeButtonText(), out IconButton bt_src);
            AddList(c_src, StringTable.AllLocationsText());
            bt_src.Click += (_, __) =>
            {
                ChoiceDialog p = new ChoiceDialog(
                    CHOICE_TEXTS[head][StringTable.GetString131()],
                    StringHelpers.SplitConfiguredList().ToList(),
                    (a) =>
                    {
                        choices.SetLocations(new List<string>(a));
                        this.AddList(c_src, a);
                    },
                    null);
                p.UnitLabel = StringTable.LocationUnitLabel();
                p.SelectedItems = choices.GetLocations();
                p.ShowSelectAll = true;
                p.MinSelection = 1;
                p.Show(ModalSize.MEDIUM, ModalSize.LARGE);
            };
        }

        /// <summary>
        /// Home-location section with at most one pick; confirming an empty selection resets the
        /// home location to GetString3() and shows the none-selected badge.
        /// </summary>
        private void fillchoice_NRP()
        {
            string head = StringTable.HomeLocationKey();
            FlowLayoutPanel c_nrp = AddHeader(head, StringTable.ChangeButtonText(), out IconButton bt_nrp);
            AddList(c_nrp, StringTable.NoneSelectedText());
            bt_nrp.Click += (_, __) =>
            {
                ChoiceDialog p = new ChoiceDialog(
                    CHOICE_TEXTS[head][StringTable.GetString131()],
                    StringHelpers.SplitConfiguredList().ToList(),
                    (a) =>
                    {
                        if (a.Count == 0)
                        {
                            choices.SetHomeLocation(StringTable.GetString3());
                            AddList(c_nrp, StringTable.NoneSelectedText());
                        }
                        else
                        {
                            // Only the first item is stored, which MaxSelection = 1 makes the only
                            // one.
                            choices.SetHomeLocation(a[0]);
                            AddList(c_nrp, a);
                        }
                    },
                    null);
                p.UnitLabel = StringTable.LocationLabel();
                p.SelectedItems = new List<string>() { choices.GetHomeLocation() };
                p.MaxSelection = 1;
                p.Show(ModalSize.MEDIUM, ModalSize.LARGE);
            };
        }

        /// <summary>
        /// Cutoff section, stored as 1 to 5. It starts at 5, so the badge shows CutoffOptions[4].
        /// </summary>
        private void fillchoice_NEW()
        {
            string head = StringTable.CutoffKey();
            FlowLayoutPanel c_new = AddHeader(head, StringTable.ChangeButtonText(), out IconButton bt_new);
            choices.SetCutoff(5);
            AddList(c_new, AdmissionTexts.CutoffOptions[choices.GetCutoff() - 1]);
            bt_new.Click += (_, __) =>
            {
                ChoiceDialog p = new ChoiceDialog(
                    CHOICE_TEXTS[head][StringTable.GetString131()],
                    AdmissionTexts.CutoffOptions.ToList(),
                    (a) =>
                    {
                        // Turns the chosen text back into a number: the option at index 2 stores
                        // 3. ExactSelection = 1 guarantees a[0] exists.
                        choices.SetCutoff(EnumerableExtensions.IndexOf(AdmissionTexts.CutoffOptions, a[0]) + 1);
                        this.AddList(c_new, a);
                    },
                    null);
                p.UnitLabel = StringTable.CutoffUnitLabel();
                p.SelectedItems = new List<string>() { AdmissionTexts.CutoffOptions[choices.GetCutoff() - 1] };
                p.ExactSelection = 1;
                p.ItemWeight = 1f;
                p.Show(ModalSize.MEDIUM, ModalSize.MEDIUM);
            };
        }

        /// <summary>
        /// Adds a title, a hint, a change button and an empty badge table to the column in that
        /// order. It returns the table for the caller to fill and gives back the button for its
        /// click handler.
        /// </summary>
        private FlowLayoutPanel AddHeader(string head, string btText, out IconButton c)
        {
            var more = CHOICE_TEXTS[head];
            c_view.Controls.Add(AddHeader(more[StringTable.GetString131()]));
            c_view.Controls.Add(AddHint(more[StringTable.DescriptionKey()]));
            c = ControlFactory.CreateClickableLabel(btText, 80, 34, 0, 0, null, null);
            c.Margin = new Padding(h_padding, 0, 0, v_padding);
            c_view.Controls.Add(c);
            FlowLayoutPanel item = GetFlowTable();
            c_view.Controls.Add(item);
            return item;
        }

        /// <summary>
        /// A horizontal, wrapping badge container as wide as the column; the minimum height of 20
        /// keeps it visible when empty.
        /// </summary>
        private FlowLayoutPanel GetFlowTable()
        {
            return new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                MinimumSize = new Size(def_width, 20),
                MaximumSize = new Size(def_width, 0),
                Padding = new Padding(v_padding),
                Margin = new Padding(h_padding, 0, 0, 0),
                BackColor = Theme.ListColor
            };
        }

        private Label AddHeader(string title)
        {
            Label l = ControlFactory.CreateLabel(title, 0, 0, 0, 0, FontSet.MediumBoldFont);
            l.MaximumSize = new Size(def_width, 0);
            l.AutoSize = true;
            l.Margin = new Padding(h_padding, h_padding, 0, v_padding);
            return l;
        }

        private Label AddHint(string title)
        {
            Label l = ControlFactory.CreateLabel(title, 0, 0, 0, 0, FontSet.MediumFont);
            l.MaximumSize = new Size(def_width, 0);
            l.AutoSize = true;
            l.Margin = new Padding(h_padding, 0, 0, v_padding);
            return l;
        }

        /// <summary>
        /// Shows a single string as one badge.
        /// </summary>
        private void AddList(FlowLayoutPanel fp, string data)
        {
            AddList(fp, new List<string>() { data });
        }

        /// <summary>
        /// Clears the panel before adding, so each call replaces the shown badges; an empty list
        /// leaves the panel empty.
        /// </summary>
        private void AddList(FlowLayoutPanel fp, List<string> data)
        {
            fp.Controls.Clear();
            foreach (var a in data)
            {
                RoundedLabel l = ControlFactory.CreateTextBadge(a, null, null);
                l.Margin = new Padding(4);
                fp.Controls.Add(l);
            }
        }

        /// <summary>
        /// Hides the field's hint and fixes its height at 60 for the results dialog rows.
        /// </summary>
        private void AddErrorField(ComboBoxField a)
        {
            a.SetShowHint(false);
            a.Height = 60;
        }

        private void RecommendTap(object _, EventArgs c)
        {
            GetRecommendations();
        }

        /// <summary>
        /// Builds the result from the current selections; GetRecommendations passes this as the
        /// work for AsyncInvoker.
        /// </summary>
        private Dictionary<string, Dictionary<string, Dictionary<string,
            List<Course>>>> ByChoice()
        {
            var rp = new ResultBuilder(choices);
            return rp.Build();
        }

        /// <summary>
        /// Resets the status and re-enables the button before anything else, so the form is usable
        /// again whatever the result. An empty outer dictionary shows the no-results dialog and is
        /// not passed on.
        /// </summary>
        private void OnFound(Dictionary<string, Dictionary<string,
            Dictionary<string, List<Course>>>> a)
        {
            status.Text = StringTable.GetString3();
            recommendBt.Enabled = true;
            if (a.Count == 0)
            {
                ControlFactory.ShowMessageDialog(
                    StringTable.NoResultsTitle(),
                    StringTable.NoResultsMessage(),
                    StringTable.GetString3(), null, null);
                return;
            }
            onRecommendations?.Invoke(a);
        }
    }


    /// <summary>
    /// Switches the top bar's content between the admission panel and a results view with slide
    /// transitions.
    /// </summary>
    class SearchView
    {
        const int h_padding = 24;
        const int v_padding = 10;

        int screen_width;
        int screen_height;
        int val_width;
        /// <summary>
        /// The top bar whose content area, title and left icon the transitions and handlers update.
        /// </summary>
        TopBar gth;
        /// <summary>
        /// Invoked after sliding back to the panel.
        /// </summary>
        Action number;
        /// <summary>
        /// Given bt2 once results are shown, so the caller can slide back to the panel.
        /// </summary>
        Action<Action> accumulate;
        AdmissionPanel some;
        ResultView another;
        /// <summary>
        /// One slide transition shared by both directions; SetDirection is called before each use.
        /// </summary>
        AnimationBase coordinate;

        public SearchView(int incValWidth,
            int incValHeight, TopBar incGth,
            Action incNumber, Action<Action> incAccumulate)
        {
            screen_width = incValWidth;
            screen_height = incValHeight;
            gth = incGth;
            number = incNumber;
            accumulate = incAccumulate;
        }

        /// <summary>
        /// Creates the panel and passes the Construct(recs) overload as its results callback, so
        /// results found in the panel come back to this view.
        /// </summary>
        private void Construct()
        {
            val_width = screen_width - h_padding * 2;
            coordinate = new SlideTransition(1,
                    AnimationBase.SlidePath.Horizontal, false);
            some = new AdmissionPanel(screen_width, screen_height,
                Construct);
        }

        /// <summary>
        /// Creates the results view on first use and reuses it afterwards. It loads the results
        /// before the slide starts, and th1 runs when the slide completes.
        /// </summary>
        private void Construct(Dictionary<string,
            Dictionary<string, Dictionary<string, List<Course>>>> recs)
        {
            if (another == null)
            {
                another = new ResultView(screen_width,
                    screen_height);
            }
            another.ShowResults(recs);
            coordinate.SetDirection(1);
            ControlTransition dh = new ControlTransition(gth.ContentControl,
                another.GetView(), coordinate,
                th1, null);
            dh.Start();
        }

        /// <summary>
        /// Slides back to the panel in direction -1; th2 runs when the slide completes.
        /// </summary>
        private void bt2()
        {
            coordinate.SetDirection(-1);
            ControlTransition dh = new ControlTransition(gth.ContentControl,
                some.ContentPanel, coordinate, th2, null);
            dh.Start();
        }

        /// <summary>
        /// Builds the panel on first call only, so later calls keep the earlier selections. The
        /// caller's own animation is used for this entry slide.
        /// </summary>
        public void ShowPanel(AnimationBase to1animate)
        {
            if (some == null)
            {
                Construct();
            }
            to1animate.SetDirection(1);
            ControlTransition dh = new ControlTransition(gth.ContentControl,
                some.ContentPanel,
                to1animate, th3, null);
            dh.Start();
        }


        /// <summary>
        /// Hands bt2 to the caller as the way back and sets the results title.
        /// </summary>
        void th1(object _, EventArgs __)
        {
            accumulate?.Invoke(bt2);
            gth.Title.Text = StringTable.ResultsTitle();
        }
        /// <summary>
        /// Restores the search title, then runs the caller's callback.
        /// </summary>
        void th2(object _, EventArgs __)
        {
            gth.Title.Text = StringTable.SearchTitle();
            number?.Invoke();
        }
        /// <summary>
        /// Shows the left icon and sets the search title once the panel is on screen.
        /// </summary>
        void th3(object _, EventArgs __)
        {
            gth.LeftIcon.Visible = true;
            gth.Title.Text = StringTable.SearchTitle();
        }
    }
}
