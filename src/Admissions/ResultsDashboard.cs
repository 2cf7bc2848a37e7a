/*
 * Builds and drives a results dashboard inside a TopBar's content area: a filter menu, a metric
 * selector, two line charts and an HTML statistics report. Each filter path (recent, class, date,
 * exam type or custom) sets the status text and asks ResultRepository for up to ResultLimit
 * results, and each reply ends up in DisplayResults. DisplayResults stores the list in the shared
 * results field and plots one point per result on the attempt chart and one series per subject on
 * the subject chart. It then calls BuildReport to fill the browser. Hover and click handlers map a
 * chart x position back to an index into results, so they depend on the list that was last
 * displayed. Changing the metric redraws that same list without a new query.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AiChat;
using App;
using App.Charts.Functions;
using App.Controls;
using App.Navigation;
using Chat;
using Welnora.Graph;
using Dialogs;
using NiceViews;
using ZenteVia;
using ZenteVia.Properties;
using IconButton = Dialogs.IconButton;
using static App.StringTable;

namespace Admissions
{
    /// <summary>
    /// Owns every control it adds to the TopBar content area. It keeps the last displayed result
    /// list and the selected metric as state shared by drawing, tooltips, menus and reports.
    /// </summary>
    internal class ResultsDashboard
    {
        private const string ScoreMetric = "Score";
        private const string SpeedMetric = "Speed";
        /// <summary>
        /// Upper bound passed to every ResultRepository query, so at most this many attempts are
        /// plotted and summarised.
        /// </summary>
        private const int ResultLimit = 1000;

        private TopBar topBar;

        private IconButton filterButton;
        private Label statusLabel;
        private Label noResultsLabel;

        private IconButton reportsButton;

        private ContextMenuBuilder filterMenu;
        private ContextMenuBuilder reportsMenu;
        private ContextMenuBuilder resultMenu;

        private Panel chartsPanel;
        private ChartControl attemptChart; // Does line graph
        private ChartControl subjectChart;
        private WebBrowser reportBrowser;

        private ComboBox metricComboBox;

        private RichToolTip chartToolTip;

        /// <summary>
        /// Palette colour for each subject name. DisplayResults writes it in the order subjects are
        /// plotted, and the subject tooltip reads it so each icon matches its series. Entries are
        /// overwritten on each redraw but never removed.
        /// </summary>
        private Dictionary<string, Color> subjectColors = new Dictionary<string, Color>();

        /// <summary>
        /// Read once from the shared catalog's first section. When it is false, exam-type filtering
        /// is left out of both the filter menu and the custom filter dialog.
        /// </summary>
        private bool hasTheoryBank;

        /// <summary>
        /// Starts empty, so hover, click and report handlers see a count of zero before the first
        /// load. DisplayResults replaces it wholesale, and position i holds the attempt plotted at
        /// x = i + 1.
        /// </summary>
        private List<ResultTable> results = new List<ResultTable>(); // Hold our resultTables to display on the graphs

        /// <summary>
        /// Starts as the Score label to match the combo box's initial index 0. It is also used as
        /// text in chart headings, axis labels, tooltips and report rows.
        /// </summary>
        private string selectedMetric = ScoreText(); // Selected value from Combobox

        private int contentWidth;
        private int contentHeight;

        /// <summary>
        /// Decides between score and speed wherever a metric choice is made, by comparing the
        /// selected label with the Score text.
        /// </summary>
        private bool IsScoreMetric
        {
            get { return selectedMetric.Equals(ScoreText()); }
        }

        /// <summary>
        /// Records the content area size before building controls, because InitializeComponents
        /// positions everything from those two values.
        /// </summary>
        public ResultsDashboard(TopBar x)
        {
            topBar = x;

            contentWidth = x.ContentControl.Width;
            contentHeight = x.ContentControl.Height;

            x.Title.Text = ResultsTitleText();

            InitializeComponents();

            // Loading is tied to the bar's Closed event: OnTopBarClosed runs LoadRecentResults,
            // and ShowReport is the member here that calls Close on the bar.
            x.Closed += OnTopBarClosed;
        }

        /// <summary>
        /// Lays out the top row left to right (filter button, status label) and right to left
        /// (reports button, metric combo box, metric icon). It then stacks the two charts and the
        /// report browser in a scrolling panel below, and wires the menus and event handlers.
        /// </summary>
        private void InitializeComponents()
        {
            hasTheoryBank = ExamCatalog.GetShared().FirstSection().HasTheoryBank();

            int spacing = 18;
            int yh = 8;
            int fbh = 32; // Standard set used for comboboix drop down arrow buttons

            // Navigation portion 
            filterButton = ControlFactory.CreateClickableLabel(GetString3(), fbh, fbh, spacing, yh, Theme.SelectionColor, Resources.arrow_down1);
            filterButton.TextAlign = ContentAlignment.MiddleCenter;
            filterButton.ShowBorder(false);
            topBar.ContentControl.Controls.Add(filterButton);

            statusLabel = ControlFactory.CreateLabel(StatusPrefixText(), spacing, spacing, 0, 0, null);
            statusLabel.AutoSize = true;
            topBar.ContentControl.Controls.Add(statusLabel);

            statusLabel.Left = filterButton.Right + 4;
            // Centres the label vertically on the filter button: with the button at Top 8 and 32
            // px high, an 18 px label gets Top = (32 - 18) / 2 + 8 = 15.
            statusLabel.Top = (filterButton.Height - statusLabel.Height) / 2 + filterButton.Top;

            // Buttons first and second button respectively
            reportsButton = ControlFactory.CreateClickableLabel(ReportsText(), 120, fbh, 0, yh, Theme.LinkColor, Resources.report);
            reportsButton.TextAlign = ContentAlignment.MiddleCenter;
            reportsButton.ShowBorder(false);
            // Right-aligns the button with an 18 px margin: Left = contentWidth - 120 - 18 for the
            // 120 px width set above.
            reportsButton.Left = contentWidth - reportsButton.Width - spacing;
            topBar.ContentControl.Controls.Add(reportsButton);

            filterMenu = new ContextMenuBuilder();
            filterMenu.AddItem(RecentResultsText(), Resources.group, LoadRecentResults, Keys.None);
            filterMenu.AddItem(ByClassText(), Resources.user, FilterByClass, Keys.None);
            filterMenu.AddItem(ByDateText(), Resources.year, FilterByDate, Keys.None);

            // The exam-type filter is offered only when the catalog has a theory bank.
            if (hasTheoryBank)
            {
                filterMenu.AddItem(ByExamTypeText(), Resources.test, FilterByExamType, Keys.None);
            }

            filterMenu.AddItem(FilterText(), Resources.filter_edit, ShowCustomFilter, Keys.None);

            filterButton.Click += OnFilterButtonClick;

            reportsMenu = new ContextMenuBuilder();
            reportsMenu.AddItem(ItemStatisticsText(), Resources.analytics, ItemStatisticsMenuClick, Keys.None);
            reportsMenu.AddItem(AnswerBreakdownText(), Resources.analytics, AnswerBreakdownMenuClick, Keys.None);

            reportsButton.Click += OnReportsButtonClick;

            noResultsLabel = ControlFactory.CreateLabel(NoResultsText(), 0, 0, 0, 0, FontSet.LargeFont);
            // Centres the message in the content area. It becomes visible only when DisplayResults
            // receives an empty list, and the charts panel is hidden in that case.
            noResultsLabel.Left = (contentWidth - noResultsLabel.Width) / 2;
            noResultsLabel.Top = (contentHeight - noResultsLabel.Height) / 2;
            topBar.ContentControl.Controls.Add(noResultsLabel);

            noResultsLabel.Visible = false;

            // Position our graphs here
            int xlr = 22;
            int graphsheight = 350;

            // Fills the space under the top row. The filter button ends at 8 + 32 = 40, so the
            // panel starts at 48 and takes the remaining height. AutoScroll lets the two 350 px
            // charts and the report scroll when together they are taller than the panel.
            chartsPanel = new Panel { Width = contentWidth, Top = filterButton.Bottom + yh, Height = contentHeight - filterButton.Bottom - yh, AutoScroll = true };

            attemptChart = new ChartControl { Left = xlr };
            attemptChart.SetLabelFont(FontSet.LargeBoldFont);
            attemptChart.Font = FontSet.MediumFont;
            // Leaves a 22 px margin on both sides, hence the subtraction of twice xlr.
            attemptChart.Width = contentWidth - xlr * 2;
            attemptChart.Height = graphsheight;

            Padding fg = new Padding(20, 10, 4, 20);

            attemptChart.GetGraph().Label(AttemptChartTitleText());
            attemptChart.GetGraph().StartHandle().ShowGridLines(false);
            attemptChart.GetGraph().EndHandle().ShowGridLines(false);
            attemptChart.GetGraph().Legend().IsVisible(true);

            attemptChart.Padding = fg;
            chartsPanel.Controls.Add(attemptChart);

            // Placed 8 px under the first chart; inside the panel that is Top 358, since the first
            // chart keeps its default Top of 0.
            subjectChart = new ChartControl { Left = xlr, Top = attemptChart.Bottom + 8 };
            subjectChart.SetLabelFont(FontSet.LargeBoldFont);
            subjectChart.Font = FontSet.MediumFont;
            subjectChart.Width = contentWidth - xlr * 2;
            subjectChart.Height = graphsheight;

            subjectChart.GetGraph().Label(SubjectChartTitleText());
            subjectChart.GetGraph().StartHandle().ShowGridLines(false);
            subjectChart.GetGraph().EndHandle().ShowGridLines(false);
            subjectChart.GetGraph().Legend().IsVisible(true);
            subjectChart.Padding = fg;

            chartToolTip = new RichToolTip();
            chartToolTip.AutoPopDelay = 60000;
            chartToolTip.ReshowDelay = 100;
            chartToolTip.BorderColor = Theme.DisabledColor;
            chartToolTip.ForeColor = Theme.HighlightColor;
            chartToolTip.TextFont = FontSet.XSmallFont;

            // Hides the shared tooltip when the pointer leaves the subject chart, because the
            // hover generators show that tooltip themselves.
            subjectChart.MouseLeave += OnSubjectChartMouseLeave;

            chartsPanel.Controls.Add(subjectChart);

            reportBrowser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
            reportBrowser.Width = contentWidth - xlr * 2;
            reportBrowser.Left = xlr;
            // Sits 18 px below the subject chart. Only its width is fixed here;
            // FitWebBrowserHeight adjusts its height after each report document finishes loading.
            reportBrowser.Top = subjectChart.Bottom + spacing;
            chartsPanel.Controls.Add(reportBrowser);

            reportBrowser.DocumentCompleted += ControlLayoutHelpers.FitWebBrowserHeight;

            topBar.ContentControl.Controls.Add(chartsPanel);

            // Popup menu for graphed fields
            resultMenu = new ContextMenuBuilder();
            resultMenu.AddItem(ResultDetailsText(), Resources.result, ResultDetailsMenuClick, Keys.None);
            resultMenu.AddItem(ObjectiveReportText(), Resources.report, ObjectiveReportMenuClick, Keys.None);

            // Both charts call these generators with the hover position in graph units. The
            // generators fill and show the RichToolTip themselves.
            attemptChart.HoverText = GetAttemptTooltip;
            subjectChart.HoverText = GetSubjectTooltip;

            // A click reuses the chart's current HoverPoint, so the result menu opens for the
            // point last hovered.
            attemptChart.Click += OnAttemptChartClick;

            metricComboBox = ControlFactory.CreateComboBox(200, yh, 0, null);
            // Placed left of the reports button with the same 18 px gap, and the icon goes 4 px
            // further left, so this part of the row is built right to left.
            metricComboBox.Left = reportsButton.Left - metricComboBox.Width - spacing;
            metricComboBox.Items.Add(ScoreText());
            metricComboBox.Items.Add(SpeedText());
            // Index 0 is selected before SelectedIndexChanged is subscribed below. This initial
            // choice therefore triggers no redraw, and it agrees with selectedMetric's starting
            // value.
            metricComboBox.SelectedIndex = 0;
            topBar.ContentControl.Controls.Add(metricComboBox);


            PictureBox metricIcon = new PictureBox { Top = yh, Width = 28, Height = 28, SizeMode = PictureBoxSizeMode.Zoom, Image = ImageExtensions.ApplyColorOverlay(Resources.analytics, Theme.BackgroundColor) };
            metricIcon.Left = metricComboBox.Left - metricIcon.Width - 4;
            topBar.ContentControl.Controls.Add(metricIcon);

            metricComboBox.SelectedIndexChanged += OnMetricChanged;
        }

        /// <summary>
        /// Finds the clicked attempt from the hover x. Points sit at whole numbers
        /// 1..results.Count, so x is rounded and accepted only within 0.1 of a point. For example,
        /// 3.07 rounds to 3 and selects results[2], while 3.4 is ignored.
        /// </summary>
        private void ShowResultMenuAtHover()
        {
            PointF hover = attemptChart.HoverPoint;

            float hoverX = hover.X;
            int attempt = (int)Math.Round(hoverX);

            if (Math.Abs(attempt - hoverX) >= 0.1)
            {
                return;
            }

            if (attempt < 1 || attempt > results.Count)
            {
                return;
            }

            ResultTable result = results.ElementAt(attempt - 1);
            // The chosen result is kept on the menu's Tag until one of its items runs, since the
            // menu callbacks take no arguments.
            resultMenu.Tag = result;

            Point point = attemptChart.PointToClient(Control.MousePosition);

            resultMenu.ShowAt(attemptChart, point);
        }
        /// <summary>
        /// Runs from the result menu. It opens the details dialog for the result stored in Tag,
        /// then clears Tag so a later call without a new selection returns at the type check.
        /// </summary>
        private void OpenResultDetails()
        {
            if (!(resultMenu.Tag is ResultTable result))
            {
                return;
            }

            resultMenu.Tag = null;
            ResultsDialog.ShowResults(result);
        }

        /// <summary>
        /// Same Tag handoff as OpenResultDetails, but opens the objective results view.
        /// </summary>
        private void OpenObjectiveResults()
        {
            if (!(resultMenu.Tag is ResultTable result))
            {
                return;
            }

            resultMenu.Tag = null;
            ResultsDialog.ShowObjectiveResults(result);
        }

        /// <summary>
        /// Rebuilds the shared tooltip for the attempt under the pointer, using the same rounding
        /// and 0.1 tolerance as the click handler, and shows it itself. The chart receives the same
        /// returned string as hover text on every path.
        /// </summary>
        private string GetAttemptTooltip(float hoverX, float hoverY)
        {
            //  Popup content generator for line graph
            chartToolTip.Items.Clear();

            // Clearing and hiding come first, so when the checks below return early, moving off a
            // point leaves no stale tooltip.
            chartToolTip.Hide(attemptChart);

            int attempt = (int)Math.Round(hoverX);

            if (Math.Abs(attempt - hoverX) >= 0.1)
            {
                return GetString3();
            }

            if (attempt < 1 || attempt > results.Count)
            {
                return GetString3();
            }

            ResultTable x = results.ElementAt(attempt - 1);

            // Percentage of the total mark, formatted to three places; for example, a score of 42
            // out of 60 gives 42 * 100 / 60 = 70.
            string percent = NumericHelpers.FormatNumber(x.TotalScore * 100d / x.TotalMark, 3) + PercentText();

            // Lines are appended in display order: user, date, score, duration, speed.
            List<TooltipItem> userItems = chartToolTip.Items;
            TooltipItem userItem = new TooltipItem();

            userItem.Text = x.Username + UserLineText() + selectedMetric;
            userItem.ItemFont = FontSet.MediumBoldFont;
            userItem.Icon = ImageExtensions.ApplyColorOverlay(Resources.user, Theme.BackgroundColor);

            userItems.Add(userItem);

            List<TooltipItem> dateItems = chartToolTip.Items;
            TooltipItem dateItem = new TooltipItem();

            dateItem.Text = DatePrefixText() + x.FormattedEntryDate();

            dateItems.Add(dateItem);

            List<TooltipItem> scoreItems = chartToolTip.Items;
            TooltipItem scoreItem = new TooltipItem();
            scoreItem.Text = ScorePrefixText() + x.TotalScore.ToString(GetString11()) + GetString5() + x.TotalMark.ToString(GetString11()) + OpenBracketText() + percent + GetString164();

            scoreItems.Add(scoreItem);

            List<TooltipItem> durationItems = chartToolTip.Items;
            TooltipItem durationItem = new TooltipItem();

            // TotalTimeSpent is cast to long for the clock-text formatter.
            durationItem.Text = DurationPrefixText() + FormatHelper.ToClockText((long)x.TotalTimeSpent);

            durationItems.Add(durationItem);

            List<TooltipItem> speedItems = chartToolTip.Items;
            TooltipItem speedItem = new TooltipItem();

            speedItem.Text = SpeedPrefixText() + NumericHelpers.FormatNumber(x.GetSpeed(), 3);

            speedItems.Add(speedItem);

            Point cursor = subjectChart.PointToClient(Control.MousePosition);

            chartToolTip.ShowTip(subjectChart, cursor.X, cursor.Y + 16); // 16 is the height of the mouse pointer. Let's not show the tooltip under it

            return GetString3();
        }

        /// <summary>
        /// Subject chart counterpart of GetAttemptTooltip. After the same position checks it lists,
        /// for each subject in the hovered result, a coloured header line, the selected metric's
        /// value and the time spent.
        /// </summary>
        private string GetSubjectTooltip(float hoverX, float hoverY)
        {
            chartToolTip.Items.Clear();

            chartToolTip.Hide(subjectChart);

            int attempt = (int)Math.Round(hoverX);

            if (Math.Abs(attempt - hoverX) >= 0.1)
            {
                return GetString3();
            }

            if (attempt < 1 || attempt > results.Count)
            {
                return GetString3();
            }

            ResultTable result = results.ElementAt(attempt - 1);

            List<TooltipItem> userItems = chartToolTip.Items;
            TooltipItem userItem = new TooltipItem();

            userItem.Text = result.Username + SubjectUserLineText() + selectedMetric;
            userItem.ItemFont = FontSet.MediumBoldFont;
            userItem.Icon = ImageExtensions.ApplyColorOverlay(Resources.user, Theme.BackgroundColor);

            userItems.Add(userItem);

            // Four per-subject maps from the same result. The loop below walks the score map's
            // keys and looks each one up in the other three maps and in subjectColors.
            Dictionary<string, double> scores = result.SubjectScoresMap();
            Dictionary<string, double> speeds = result.SubjectSpeedsMap();
            Dictionary<string, double> marks = result.SubjectMarksMap();
            Dictionary<string, int> times = result.SubjectTimesMap();

            List<TooltipItem> dateItems = chartToolTip.Items;
            TooltipItem dateItem = new TooltipItem();

            dateItem.Text = DatePrefixText() + result.FormattedEntryDate();
            dateItem.ItemFont = FontSet.XSmallBoldFont;
            dateItems.Add(dateItem);

            foreach (string subject in scores.Keys)
            {
                double score = scores[subject];
                double mark = marks[subject];
                double speed = speeds[subject];
                string time = FormatHelper.ToClockText((long)times[subject]);

                TooltipItem subjectItem = new TooltipItem();

                subjectItem.Text = SubjectPrefixText() + subject;
                subjectItem.Icon = ImageExtensions.ApplyColorOverlay(Resources.subject, subjectColors[subject]); // Using dictionary, cached colors generated

                chartToolTip.Items.Add(subjectItem);

                List<TooltipItem> metricItems = chartToolTip.Items;
                TooltipItem metricItem = new TooltipItem();

                // Score mode shows the subject's score over its mark; speed mode shows the subject
                // speed formatted to three places.
                metricItem.Text = IsScoreMetric ? selectedMetric + MetricSeparatorText() + score.ToString(GetString11()) + GetString5() + mark.ToString(GetString11()) :
                    selectedMetric + MetricSeparatorText() + NumericHelpers.FormatNumber(speed, 3);

                metricItems.Add(metricItem);

                List<TooltipItem> durationItems = chartToolTip.Items;
                TooltipItem durationItem = new TooltipItem();

                durationItem.Text = DurationPrefixText() + time;

                durationItems.Add(durationItem);
            }

            Point cursor = subjectChart.PointToClient(Control.MousePosition);
            chartToolTip.ShowTip(subjectChart, cursor.X, cursor.Y + 16); // 16 is the height of the mouse pointer. Let's not show the tooltip under it

            return GetString3();
        }
        /// <summary>
        /// Every status line starts with the same prefix, so callers pass only the part that
        /// describes the current filter.
        /// </summary>
        private void SetStatus(string text)
        {
            statusLabel.Text = StatusPrefixText() + text;
        }

        /// <summary>
        /// Also runs from OnTopBarClosed. The query's reply goes through OnRecentResultsLoaded to
        /// DisplayResults.
        /// </summary>
        private void LoadRecentResults()
        {
            SetStatus(RecentStatusText());
            ResultRepository.GetRecentResults(true, OnRecentResultsLoaded, ResultLimit);
        }

        /// <summary>
        /// Offers the saved class names with the first one preselected. Apply records the class in
        /// the status, closes the dialog and queries results for that class with date bounds of 0
        /// and 0.
        /// </summary>
        private void FilterByClass()
        {
            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.SMALL);

            List<string> classes = AppState.LoadNameList();

            ComboBox classBox = dialog.AddDropDown(ClassText(), classes, 1f, classes[0], false, GetString3(), null).Selector;

            dialog.Title = SelectClassText();

            dialog.AddCancelButton(GetString130());
            dialog.AnchorTop = true;

            dialog.PrependActionButton(ApplyText(), null, (sender, args) =>
            {
                string className = classBox.Text;
                SetStatus(ClassStatusText() + className);
                dialog.Dismiss();
                ResultRepository.GetFilteredResults(DisplayResults, className, 0, 0, true, GetString3(), ResultLimit);
            }, GetString3(), GetString3());

            dialog.ShowDialog();
        }

        /// <summary>
        /// The date-range dialog builds its own status text and Unix-second bounds, then hands them
        /// to OnDateRangeSelected.
        /// </summary>
        private void FilterByDate()
        {
            ModalDialog dialog = ControlFactory.CreateDateRangeDialog(DateRangeTitleText(), OnDateRangeSelected);
            dialog.AnchorTop = true;
            dialog.Title = ByDateText();
            dialog.ShowDialog();
        }

        /// <summary>
        /// The choices are the names of the Objective and Theory exam types. Apply passes the
        /// picked name as the query's exam-type argument, with date bounds of 0 and 0.
        /// </summary>
        private void FilterByExamType()
        {
            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.SMALL);
            string heading = ByExamTypeText();

            List<string> examTypes = new List<string>();
            examTypes.Add(ContentPackage.ExamType.Objective.ToString());
            examTypes.Add(ContentPackage.ExamType.Theory.ToString());

            ComboBox examTypeBox = dialog.AddDropDown(ExamTypeText(), examTypes, 1f, examTypes[0], false, GetString3(), null).Selector;

            dialog.Title = heading;

            dialog.AddCancelButton(GetString130());
            dialog.AnchorTop = true;

            dialog.PrependActionButton(ApplyText(), null, (sender, args) =>
            {
                string examType = examTypeBox.Text;
                SetStatus(ExamTypeStatusText() + examType);
                dialog.Dismiss();
                ResultRepository.GetFilteredResults(DisplayResults, GetString3(), 0, 0, true, examType, ResultLimit);
            }, GetString3(), GetString3());

            dialog.ShowDialog();
        }
        /// <summary>
        /// Combines class, optional exam type and a date range in one dialog, which is made taller
        /// when the exam-type drop-down is present. Each drop-down gets an extra leading entry
        /// ahead of the real choices, and that entry is selected by default.
        /// </summary>
        private void ShowCustomFilter()
        {
            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.MEDIUM, hasTheoryBank ? ModalSize.MEDIUM : ModalSize.SMALL);

            List<string> classes = AppState.LoadNameList();
            classes.Insert(0, GetString3());

            ComboBox classBox = dialog.AddDropDown(ClassText(), classes, 1f, classes[0], false, GetString3(), null).Selector;
            List<string> examTypes = new List<string>();
            examTypes.Add(GetString3());
            examTypes.Add(ContentPackage.ExamType.Objective.ToString());
            examTypes.Add(ContentPackage.ExamType.Theory.ToString());

            // Stays null without a theory bank. The Apply handler tests hasTheoryBank before
            // reading Text, and that order of the && operands keeps the null from being
            // dereferenced.
            ComboBox examTypeBox = null;

            if (hasTheoryBank)
            {
                examTypeBox = dialog.AddDropDown(ExamTypeText(), examTypes, 1f, examTypes[0], false, GetString3(), null).Selector;
            }

            DateTimePicker fromPicker = ControlFactory.CreateDefaultDatePicker();
            DateTimePicker toPicker = ControlFactory.CreateDefaultDatePicker();

            dialog.AddLabel(FromText(), false, ContentAlignment.TopLeft, 0f, 0.3f, false, GetString3(), null);
            dialog.AddControl(fromPicker, 0.7f, false, GetString3());
            dialog.AddLabel(ToText(), false, ContentAlignment.TopLeft, 0f, 0.3f, false, GetString3(), null);
            dialog.AddControl(toPicker, 0.7f, false, GetString3());

            dialog.Title = FilterText();

            dialog.AddCancelButton(GetString130());
            dialog.AnchorTop = true;

            dialog.PrependActionButton(ApplyText(), null, (sender, args) =>
            {
                string className = classBox.Text;

                // Snaps to the start of the picked local calendar day.
                int from = (int)StringHelpers.FileTimeToUnixSeconds(fromPicker.Value.Date.ToFileTime());
                // Extends to the last second of that local day, so the whole end date is included.
                int to = (int)StringHelpers.FileTimeToUnixSeconds(toPicker.Value.Date.AddDays(1).ToFileTime()) - 1;

                // The status shows the picked dates, while the query uses the day-aligned bounds
                // above. For example, picking the same day for both runs from that day's midnight
                // to 23:59:59 local time.
                string range = DateStatusText() + fromPicker.Value.ToLocalTime().ToString(StatusDateFormatText()) +
                                DateStatusConnectorText() + toPicker.Value.ToLocalTime().ToString(StatusDateFormatText());

                string examType = GetString3();
                string examTypeSuffix = GetString3();

                // The exam type goes into both the query and the status only when the drop-down
                // exists and has a non-empty selection.
                if (hasTheoryBank && !string.IsNullOrEmpty(examTypeBox.Text))
                {
                    examType = examTypeBox.Text;
                    examTypeSuffix = StatusSeparatorText() + examType;
                }

                string classPrefix = GetString3();
                // The class and its separator appear in the status only when one was chosen; the
                // query receives className as it is either way.
                if (!string.IsNullOrEmpty(className))
                {
                    classPrefix = ClassStatusText() + className + StatusSeparatorText();
                }

                SetStatus(classPrefix + range + examTypeSuffix);

                dialog.Dismiss();
                ResultRepository.GetFilteredResults(DisplayResults, className, from, to, true, examType, ResultLimit);
            }, GetString3(), GetString3());

            dialog.ShowDialog();
        }

        /// <summary>
        /// Central redraw used by every load path and by metric changes. It stores the list as the
        /// shared results, switches between the charts panel and the empty message, and clears both
        /// graphs. On an empty list it only redraws the blank charts; otherwise it plots, rescales,
        /// assigns subject colours and rebuilds the report.
        /// </summary>
        private void DisplayResults(List<ResultTable> list)
        {
            results = list;

            chartsPanel.Visible = list.Count > 0;
            noResultsLabel.Visible = list.Count == 0;

            // The heading is set before the empty check, so it shows the selected metric either
            // way.
            attemptChart.GetGraph().Label(AttemptChartHeadingText() + selectedMetric + ChartHeadingSuffixText());
            attemptChart.GetGraph().Elements().Clear();

            subjectChart.GetGraph().Elements().Clear();

            if (results.Count < 1)
            {
                attemptChart.Redraw();
                subjectChart.Redraw();
                return;
            }

            // One value per result, in list order, taken from the selected metric.
            List<double> values = list.Select(GetMetricValue).ToList();

            ScatterSeries attemptSeries = new ScatterSeries();
            attemptSeries.LineColor(PaletteLookup.GetColor(0));
            attemptSeries.MarkerColor(PaletteLookup.GetColor(0));
            attemptSeries.MarkerBorderColor(PaletteLookup.GetColor(0));

            attemptSeries.ShadeDirection(GraphShadeDirection.LessThan);
            attemptSeries.ShadeAlpha(30);

            int count = values.Count;
            for (int i = 0; i < count; i++)
            {
                // Attempt n is plotted at x = n; the hover and click handlers undo this by
                // subtracting 1.
                attemptSeries.AddPoint((float)(i + 1), (float)values[i]);
            }

            attemptChart.GetGraph().Elements().Add(attemptSeries);

            // The x axis runs from 0.5 to 10% past the last attempt with about ten ticks, so 7
            // results give an upper bound of 7.7. The step is rounded up to a whole number, so
            // tick spacing is at least one attempt.
            AxisScale xScale = AxisScale.CreateNice(0.5f, values.Count * 1.1f, 10f, false); // Each x increments by a difference of 1
            xScale.Label(AttemptAxisText());
            xScale.Minimum(0.5f);
            xScale.Step((float)Math.Ceiling(xScale.Step()));

            attemptChart.GetGraph().StartHandle().SetRange(xScale);

            // The y axis starts at 0 with 10% headroom above the largest value; a top score of 80
            // gives an upper bound of 88 before nice rounding.
            AxisScale yScale = AxisScale.CreateNice(0f, (float)values.Max() * 1.1f, 5f, false);
            yScale.Label(selectedMetric ?? GetString3());

            attemptChart.GetGraph().EndHandle().SetRange(yScale);

            // Points grouped by subject. Each pair's int key becomes the x position and its value
            // the y position for the current metric.
            Dictionary<string, List<KeyValuePair<int, double>>> subjectValues = AiChat.ReportBuilder.CollectIndexedSubjectValues(results, IsScoreMetric);

            int colorIndex = 0;
            // maxCount starts at the result count, so the subject chart's x range is built from at
            // least that many attempts. maxValue starts at 0, so the y range always includes 0.
            int maxCount = results.Count;
            double maxValue = 0;

            subjectChart.GetGraph().Label(SubjectChartHeadingText() + selectedMetric + ChartHeadingSuffixText());

            foreach (string subject in subjectValues.Keys)
            {
                // The colour index follows the dictionary's subject order, and the same palette
                // entry feeds both the series and the cached tooltip colour.
                subjectColors[subject] = SvgHelpers.ToDrawingColor(PaletteLookup.GetColor(colorIndex));

                ScatterSeries series = new ScatterSeries();
                series.MarkerColor(PaletteLookup.GetColor(colorIndex));
                series.MarkerBorderColor(PaletteLookup.GetColor(colorIndex));

                var points = subjectValues[subject];

                for (int i = 0; i < points.Count; i++)
                {
                    var point = points[i];

                    series.AddPoint(point.Key, (float)point.Value);

                    maxValue = Math.Max(maxValue, point.Value);
                }

                // Widens the x range when a subject has more points than there are results.
                maxCount = Math.Max(maxCount, points.Count);

                series.LineColor(PaletteLookup.GetColor(colorIndex));

                series.ShadeDirection(GraphShadeDirection.LessThan);
                series.ShadeAlpha(20);

                series.Text(subject);

                subjectChart.GetGraph().Elements().Add(series);

                colorIndex++;
            }

            xScale = AxisScale.CreateNice(0.5f, maxCount * 1.1f, 10f, false);
            xScale.Label(AttemptAxisText());
            xScale.Minimum(0.5f);
            xScale.Step((float)Math.Ceiling(xScale.Step()));

            subjectChart.GetGraph().StartHandle().SetRange(xScale);

            yScale = AxisScale.CreateNice(0f, (float)maxValue * 1.1f, 5f, false);
            yScale.Label(selectedMetric);

            subjectChart.GetGraph().EndHandle().SetRange(yScale);

            // BuildReport receives the metric values list and sorts it in place; the charts
            // already hold their points, so the new order affects nothing here.
            BuildReport(values);

            attemptChart.Redraw();
            subjectChart.Redraw();
        }
        /// <summary>
        /// Renders an HTML summary of the displayed results into the browser. It contains a
        /// statistic/value table for the selected metric, the total time and the date span,
        /// followed by a per-result score table built by ReportBuilder.
        /// </summary>
        private void BuildReport(List<double> values)
        {
            int totalTime = results.Sum(r => r.TotalTimeSpent);

            // The period uses the entry dates at the first and last list positions, in the order
            // the query returned them.
            long firstDate = results[0].EntryDate;
            long lastDate = results[results.Count - 1].EntryDate;

            string html = ReportHeadingText() + selectedMetric + ReportHeadingSuffixText();

            // Sorting changes only this local list of metric values, not results.
            values.Sort();

            // Scores use the score number format and speeds their own format, applied to every
            // numeric statistic row.
            string format = IsScoreMetric ? GetString11() : SpeedFormatText();

            SampleStatistics stats = new SampleStatistics(values, 3);

            List<string> headers = new List<string>();

            headers.Add(StatisticText());
            headers.Add(ValueText());

            List<string> labels = new List<string>();
            List<string> entries = new List<string>();

            labels.Add(AttemptCountText());
            entries.Add(stats.Count().ToString());

            labels.Add(HighestText() + selectedMetric);
            entries.Add(stats.Maximum().ToString(format));

            labels.Add(LowestText() + selectedMetric);
            entries.Add(stats.Minimum().ToString(format));

            labels.Add(MeanText() + selectedMetric);
            entries.Add(stats.Mean().ToString(format));

            labels.Add(MedianText() + selectedMetric);
            entries.Add(stats.Median().ToString(format));

            labels.Add(ModeText() + selectedMetric);
            entries.Add(stats.LastMode().ToString(format));

            labels.Add(TotalTimeText());
            entries.Add(FormatHelper.ToLongDuration(totalTime));

            labels.Add(PeriodText());
            entries.Add(FormatHelper.FromUnixSeconds(firstDate).ToString(DateFormatText()) + DateConnectorText() + FormatHelper.FromUnixSeconds(lastDate).ToString(DateFormatText()));

            // Columns are keyed by the same header texts, so BuildTable can pair each header with
            // its list. Labels and entries are filled in step, so row k holds a label and its
            // value.
            Dictionary<string, List<string>> columns = new Dictionary<string, List<string>>();

            columns[StatisticText()] = labels;
            columns[ValueText()] = entries;

            string table = ReportHtml.BuildTable(headers, columns, false);

            html += SectionStartText() + table + SectionEndText();
            html += ScoreTableHeadingText() + selectedMetric + ScoreTableHeadingSuffixText();

            html += AiChat.ReportBuilder.BuildScoreTableHtml(results, IsScoreMetric, selectedMetric);

            html += ReportEndText();

            reportBrowser.DocumentText = ReportHtml.BuildLink(html, ReportHtml.WrapText(GetString3()));
        }

        /// <summary>
        /// Closes the top bar with an optional animation. The constructor hooked OnTopBarClosed to
        /// this bar's Closed event, and that handler reloads recent results.
        /// </summary>
        public void ShowReport(AnimationBase animation = null)
        {
            topBar.Close(animation);
        }

        /// <summary>
        /// Shared subject picker for both report menus. It gathers subject names from the
        /// comma-separated Subjects of every displayed result, sorts them and preselects the first.
        /// After Show closes the dialog, it passes the chosen name to onSelected.
        /// </summary>
        private void SelectSubject(string title, Action<string> onSelected)
        {
            // With no results there is nothing to list, so a message is shown instead of an empty
            // drop-down.
            if (results.Count == 0)// No data available
            {
                ControlFactory.ShowMessageDialog(NoDataText(), title, GetString3(), null, null);
                return;
            }

            List<string> subjects = new List<string>();
            foreach(ResultTable result in results)
            {
                subjects.AddRange(result.Subjects.Split(',').ToList());
                // De-duplicating inside the loop keeps the list short, and the result is the same
                // as one Distinct after the loop. For example, "Math,Art" followed by "Art" leaves
                // Math and Art.
                subjects = subjects.Distinct().ToList();// Remove duplicates
            }

            subjects.Sort();

            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.SMALL);

            dialog.Title = title;
            ComboBox subjectBox = dialog.AddDropDown(SubjectText(), subjects, 1f, subjects[0], false, GetString3(), null).Selector;

            dialog.AddCancelButton(GetString130());
            dialog.AnchorTop = true;

            dialog.PrependActionButton(ShowText(), null, (sender, args) =>
             {
                 string subject = subjectBox.Text;
                 dialog.Dismiss();
                 onSelected?.Invoke(subject);
             }, GetString3(), GetString3());

            dialog.ShowDialog();
        }

        /// <summary>
        /// Item statistics for the subject chosen in the picker, computed over the displayed
        /// results.
        /// </summary>
        private void ShowItemStatistics()
        {
            SelectSubject(SelectSubjectText(), ShowItemStatisticsForSubject);
        }
        /// <summary>
        /// Answer breakdown for the subject chosen in the picker, computed over the displayed
        /// results.
        /// </summary>
        private void ShowAnswerBreakdown()
        {
            SelectSubject(SelectSubjectText(), ShowAnswerBreakdownForSubject);
        }
        /// <summary>
        /// Runs when the top bar raises Closed and loads recent results.
        /// </summary>
        private void OnTopBarClosed(object sender, EventArgs args)
        {
            LoadRecentResults();
        }

        private void OnFilterButtonClick(object sender, EventArgs args)
        {
            filterMenu.ShowBeside(filterButton, true);
        }
		
        private void ItemStatisticsMenuClick()
        {
            ShowItemStatistics();
        }

        private void AnswerBreakdownMenuClick()
        {
            ShowAnswerBreakdown();
        }

        private void OnReportsButtonClick(object sender, EventArgs args)
        {
            reportsMenu.ShowBeside(reportsButton, false);
        }
        /// <summary>
        /// Paired with the hover generators, which show the tooltip manually on the subject chart.
        /// </summary>
        private void OnSubjectChartMouseLeave(object sender, EventArgs args)
        {
            chartToolTip.Hide(subjectChart);
        }
        private void ResultDetailsMenuClick()
        {
            OpenResultDetails();
        }

        private void ObjectiveReportMenuClick()
        {
            OpenObjectiveResults();
        }

        private void OnAttemptChartClick(object sender, EventArgs args)
        {
            ShowResultMenuAtHover();
        }

        /// <summary>
        /// Maps the combo index to a metric label and redraws the current results with no new
        /// query; index 0 means Score, any other index means speed.
        /// </summary>
        private void OnMetricChanged(object sender, EventArgs args)
        {
            if (metricComboBox.SelectedIndex == 0)
            {
                selectedMetric = ScoreText();
            }
            else
            {
                selectedMetric = SpeedOptionText();
            }

            // Update
            DisplayResults(results);
        }

        private void OnRecentResultsLoaded(List<ResultTable> list)
        {
            DisplayResults(list);
        }

        /// <summary>
        /// Takes the status text and Unix-second bounds from the date dialog and queries with from
        /// and to as the date range.
        /// </summary>
        private void OnDateRangeSelected(string status, int from, int to, long fromTime, long toTime)
        {
            SetStatus(status);

            ResultRepository.GetFilteredResults(OnDateResultsLoaded, GetString3(), from, to, true, GetString3(), ResultLimit);
        }

        private void OnDateResultsLoaded(List<ResultTable> list)
        {
            DisplayResults(list);
        }

        /// <summary>
        /// Value plotted and summarised for each result: total score in score mode, otherwise the
        /// result's speed.
        /// </summary>
        private double GetMetricValue(ResultTable result)
        {
            if (!IsScoreMetric)
            {
                return result.GetSpeed();
            }

            return result.TotalScore;
        }

        /// <summary>
        /// Reports run over results, so they cover the list last displayed rather than a fresh
        /// query.
        /// </summary>
        private void ShowItemStatisticsForSubject(string subject)
        {
            AiChat.ReportBuilder.ShowItemStatisticsReport(results, subject);
        }

        private void ShowAnswerBreakdownForSubject(string subject)
        {
            AiChat.ReportBuilder.ShowAnswerBreakdownReport(results, subject);
        }
    }
}
