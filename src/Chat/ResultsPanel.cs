/*
 * Builds a results browser inside a TopBar's content area, with a filter button and label on the
 * left, report, sort and export buttons aligned to the right, and a paged grid below them. Each
 * filter menu entry either loads recent results or opens a dialog, then queries ResultRepository
 * with a callback that ends in ShowResults. ShowResults wraps the returned ResultTable rows in
 * ResultSummary objects, hands them to the grid and switches between the grid and an empty-state
 * label. Sorting, exporting, previews and reports all read the grid's current results, so they
 * work on whatever the last filter loaded. The bar's Closed event triggers a reload of recent
 * results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Admissions;
using AiChat;
using App;
using App.Controls;
using App.Navigation;
using Dialogs;
using Lib;
using NiceViews;
using ZenteVia;
using IconButton = Dialogs.IconButton;

namespace Chat {
    class ResultsPanel {
        /// <summary>
        /// Passed as the last argument of every ResultRepository query in this class: recent,
        /// class, exam-type, custom and date-range loads alike.
        /// </summary>
        private const Int32 ResultLimit = 1000;
        private TopBar topBar;
        private PageNavigator pageNavigator;
        private AnswerGrid.ResultsPanel resultsGrid;
        private IconButton filterButton;
        private Label filterLabel;
        private Label emptyLabel;
        private IconButton reportButton;
        private IconButton sortButton;
        private IconButton exportButton;
        private ContextMenuBuilder filterMenu;
        private ContextMenuBuilder sortMenu;
        private ContextMenuBuilder exportMenu;
        private ContextMenuBuilder reportMenu;
        /// <summary>
        /// Read once when the layout is built, from the first section of the shared ExamCatalog. It
        /// decides whether the exam-type filter entry exists, whether the custom filter shows an
        /// exam-type drop-down, and how tall that dialog is. It is also passed to the grid.
        /// </summary>
        private bool hasTheoryBank;
        /// <summary>
        /// Copied from the bar's content control in the constructor, and used as the reference size
        /// for right-aligning buttons and centring the empty-state label.
        /// </summary>
        private Int32 contentWidth;
        private Int32 contentHeight;

        public ResultsPanel(TopBar bar) {
            this.topBar = bar;
            // The content size must be captured before BuildLayout runs, because every position it
            // computes reads these two fields.
            this.contentWidth = bar.ContentControl.Width;
            this.contentHeight = bar.ContentControl.Height;
            bar.Title.Text = StringTable.vdx();
            this.BuildLayout();
            // Subscribed after the layout exists, because OnClosed calls LoadRecentResults, which
            // writes to the filter label and the grid.
            bar.Closed += this.OnClosed;
        }
        /// <summary>
        /// Creates every control and menu, wires the click handlers, and adds everything to the
        /// bar's content control. The grid starts empty and the empty-state label starts hidden
        /// until ShowResults first runs.
        /// </summary>
        private void BuildLayout() {
            this.hasTheoryBank = ExamCatalog.GetShared().FirstSection().HasTheoryBank();
            Int32 margin = 18;
            Int32 gap = 8;
            Int32 buttonSize = 32;
            this.filterButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), buttonSize, buttonSize, margin, gap, Theme.SelectionColor, ZenteVia.Properties.Resources.arrow_down1);
            this.filterButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.filterButton.ReserveImageSpace = false;
            this.topBar.ContentControl.Controls.Add(this.filterButton);
            this.filterLabel = ControlFactory.CreateLabel(StringTable.vdy(), margin, margin, 0, 0, null);
            this.filterLabel.AutoSize = true;
            this.topBar.ContentControl.Controls.Add(this.filterLabel);
            // The label sits 4 pixels to the right of the filter button. Its Top centres it
            // vertically on the button. For example, a 32-pixel button and an 18-pixel label give
            // an offset of (32 - 18) / 2 = 7 below the button's top.
            this.filterLabel.Left = this.filterButton.Right + 4;
            this.filterLabel.Top = (this.filterButton.Height - this.filterLabel.Height) / 2 + this.filterButton.Top;
            this.sortButton = ControlFactory.CreateClickableLabel(StringTable.vdz(), 120, 32, 0, gap, Theme.SelectionColor, ZenteVia.Properties.Resources.sort2);
            this.sortButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.sortButton.ReserveImageSpace = false;
            this.exportButton = ControlFactory.CreateClickableLabel(StringTable.vea(), 120, 32, 0, gap, Theme.LinkColor, ZenteVia.Properties.Resources.export);
            this.exportButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.exportButton.ReserveImageSpace = false;
            // The right-hand buttons are laid out from right to left, each 4 pixels left of the
            // previous one. With contentWidth 800 and buttons that keep their width of 120, export
            // sits at 800 - 120 - 18 = 662, sort at 662 - 120 - 4 = 538, and report at 538 - 120 -
            // 4 = 414.
            this.exportButton.Left = this.contentWidth - this.exportButton.Width - margin;
            this.topBar.ContentControl.Controls.Add(this.exportButton);
            this.sortButton.Left = this.exportButton.Left - this.sortButton.Width - 4;
            this.topBar.ContentControl.Controls.Add(this.sortButton);
            this.reportButton = ControlFactory.CreateClickableLabel(StringTable.upk(), 120, 32, 0, gap, Theme.LinkColor, ZenteVia.Properties.Resources.report);
            this.reportButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.reportButton.ReserveImageSpace = false;
            this.reportButton.Left = this.sortButton.Left - this.reportButton.Width - 4;
            this.topBar.ContentControl.Controls.Add(this.reportButton);
            this.filterMenu = new ContextMenuBuilder();
            this.filterMenu.AddItem(StringTable.veb(), ZenteVia.Properties.Resources.group, this.LoadRecentResults);
            this.filterMenu.AddItem(StringTable.vec(), ZenteVia.Properties.Resources.user, this.FilterByClass);
            this.filterMenu.AddItem(StringTable.ved(), ZenteVia.Properties.Resources.year, this.FilterByDate);
            // The exam-type filter is offered only when the catalog has a theory bank, in the same
            // way FilterCustom adds its exam-type drop-down.
            if (this.hasTheoryBank) {
                this.filterMenu.AddItem(StringTable.vee(), ZenteVia.Properties.Resources.test, this.FilterByExamType);
            }
            this.filterMenu.AddItem(StringTable.vef(), ZenteVia.Properties.Resources.filter_edit, this.FilterCustom);
            this.filterButton.Click += this.OnFilterButtonClick;
            this.sortMenu = new ContextMenuBuilder();
            this.sortMenu.AddItem(StringTable.veg(), ZenteVia.Properties.Resources.ascending_sorting, this.SortDateAscending);
            this.sortMenu.AddItem(StringTable.veh(), ZenteVia.Properties.Resources.descending_sorting, this.SortDateDescending);
            this.sortMenu.AddSeparator();
            this.sortMenu.AddItem(StringTable.vei(), ZenteVia.Properties.Resources.ascending_sorting, this.SortTotalAscending);
            this.sortMenu.AddItem(StringTable.vej(), ZenteVia.Properties.Resources.descending_sorting, this.SortTotalDescending);
            this.sortMenu.AddSeparator();
            this.sortMenu.AddItem(StringTable.vek(), ZenteVia.Properties.Resources.ascending_sorting, this.SortPercentAscending);
            this.sortMenu.AddItem(StringTable.vel(), ZenteVia.Properties.Resources.descending_sorting, this.SortPercentDescending);
            this.sortButton.Click += this.OnSortButtonClick;
            this.exportMenu = new ContextMenuBuilder();
            this.exportMenu.AddItem(StringTable.vem(), ZenteVia.Properties.Resources.xls_file, this.ExportExcel);
            this.exportMenu.AddItem(StringTable.ven(), ZenteVia.Properties.Resources.csv_file, this.ExportCsv);
            this.exportMenu.AddItem(StringTable.veo(), ZenteVia.Properties.Resources.table, this.PreviewResults);
            this.exportMenu.AddSeparator();
            this.exportMenu.AddItem(StringTable.vep(), ZenteVia.Properties.Resources.xls_file, this.ExportSubjectExcel);
            this.exportMenu.AddItem(StringTable.veq(), ZenteVia.Properties.Resources.csv_file, this.ExportSubjectCsv);
            this.exportMenu.AddItem(StringTable.ver(), ZenteVia.Properties.Resources.table, this.PreviewSubject);
            this.exportButton.Click += this.OnExportButtonClick;
            this.reportMenu = new ContextMenuBuilder();
            this.reportMenu.AddItem(StringTable.ves(), ZenteVia.Properties.Resources.analytics, this.OpenTrendReport);
            this.reportMenu.AddItem(StringTable.vet(), ZenteVia.Properties.Resources.analytics, this.OnItemStatisticsMenu);
            this.reportMenu.AddItem(StringTable.veu(), ZenteVia.Properties.Resources.analytics, this.OnAnswerBreakdownMenu);
            this.reportButton.Click += this.OnReportButtonClick;
            // The navigator fills the area under the filter button, separated from it by the gap.
            // If filterButton.Bottom is 40 and contentHeight is 600, Top becomes 48 and Height
            // becomes 600 - 40 - 8 = 552.
            this.pageNavigator = new PageNavigator { Width = this.contentWidth, Top = this.filterButton.Bottom + gap, Height = this.contentHeight - this.filterButton.Bottom - gap };
            this.pageNavigator.Direction = FlowDirection.LeftToRight;
            this.pageNavigator.PageSize = 20;
            // The grid begins with an empty list. The first real data arrives through ShowResults,
            // either from the Closed handler or from a filter.
            this.resultsGrid = new AnswerGrid.ResultsPanel(new List<ResultSummary>(), this.hasTheoryBank);
            this.pageNavigator.DataSource = this.resultsGrid;
            this.resultsGrid.NotifyChanged();
            this.topBar.ContentControl.Controls.Add(this.pageNavigator);
            this.emptyLabel = ControlFactory.CreateLabel(StringTable.vev(), 0, 0, 0, 0, FontSet.LargeFont);
            // The label is centred in the content area using its size at creation time. It is
            // shown only when a query returns zero rows.
            this.emptyLabel.Left = (this.contentWidth - this.emptyLabel.Width) / 2;
            this.emptyLabel.Top = (this.contentHeight - this.emptyLabel.Height) / 2;
            this.topBar.ContentControl.Controls.Add(this.emptyLabel);
            this.emptyLabel.Visible = false;
        }
        /// <summary>
        /// Prefixes every filter description with the same vdy text that the label shows at
        /// startup, so the label always starts with that text.
        /// </summary>
        private void SetFilterText(String text) {
            this.filterLabel.Text = StringTable.vdy() + text;
        }
        private void LoadRecentResults() {
            this.SetFilterText(StringTable.vew());
            // OnRecentResultsLoaded is the callback that receives the loaded rows. Display happens
            // there, not in this method.
            ResultRepository.GetRecentResults(false, new Action<List<ResultTable>>(this.OnRecentResultsLoaded), ResultLimit);
        }
        private void FilterByClass() {
            List<String> names = AppState.LoadNameList();
            var dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.SMALL);
            // The first loaded name is the default selection, so indexing names[0] expects the
            // name list to hold at least one entry.
            var classBox = dialog.AddDropDown(StringTable.vex(), names, 1f, names[0]).Selector;
            dialog.Title = StringTable.vey();
            dialog.AddCancelButton(StringTable.GetString130());
            dialog.AnimateOnClose = false;
            // The handler reads the chosen class, updates the filter label and closes the dialog
            // before it starts the query. ShowResults then runs in the repository's callback. For
            // the fields this filter leaves unset, the query gets 0 for both time bounds and
            // GetString3 for the exam type.
            dialog.PrependActionButton(StringTable.vez(), null, (sender, args) => {
                var className = classBox.Text;
                this.SetFilterText(StringTable.xpb() + className);
                dialog.Dismiss();
                ResultRepository.GetFilteredResults(new Action<List<ResultTable>>(delegate (List<ResultTable> results) {
                    this.ShowResults(results);
                }), className, 0, 0, false, StringTable.GetString3(), ResultLimit);
            });
            dialog.ShowDialog();
        }
        private void FilterByDate() {
            // The dialog reports its choice through OnDateRangeChosen, which receives the label
            // text and the second-based bounds used for the query.
            var dialog = ControlFactory.CreateDateRangeDialog(StringTable.uxk(), new Action<String, Int32, Int32, Int64, Int64>(this.OnDateRangeChosen));
            dialog.AnimateOnClose = false;
            dialog.Title = StringTable.ved();
            dialog.ShowDialog();
        }
        private void FilterByExamType() {
            var title = StringTable.vee();
            // The choices are the ToString names of the two ExamType members. The selected text is
            // passed to the repository unchanged as the exam-type argument.
            var examTypes = new List<String> { ContentPackage.ExamType.Objective.ToString(), ContentPackage.ExamType.Theory.ToString() };
            var dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.SMALL);
            var examBox = dialog.AddDropDown(StringTable.utv(), examTypes, 1f, examTypes[0]).Selector;
            dialog.Title = title;
            dialog.AddCancelButton(StringTable.GetString130());
            dialog.AnimateOnClose = false;
            dialog.PrependActionButton(StringTable.vez(), null, (sender, args) => {
                var examType = examBox.Text;
                this.SetFilterText(StringTable.xpc() + examType);
                dialog.Dismiss();
                ResultRepository.GetFilteredResults(new Action<List<ResultTable>>(delegate (List<ResultTable> results) {
                    this.ShowResults(results);
                }), StringTable.GetString3(), 0, 0, false, examType, ResultLimit);
            });
            dialog.ShowDialog();
        }
        private void FilterCustom() {
            List<String> names = AppState.LoadNameList();
            // GetString3 is inserted as the first, default class choice. The exam-type list below
            // starts with the same value, and the single-field filters pass this value for the
            // fields they leave unset.
            names.Insert(0, StringTable.GetString3());
            // The dialog is taller when the exam-type drop-down is added.
            var dialog = ControlFactory.CreateModal(ModalSize.MEDIUM, this.hasTheoryBank ? ModalSize.XMEDIUM : ModalSize.XSMALL);
            var classBox = dialog.AddDropDown(StringTable.vex(), names, 1f, names[0]).Selector;
            List<String> examTypes = new List<String> { StringTable.GetString3(), ContentPackage.ExamType.Objective.ToString(), ContentPackage.ExamType.Theory.ToString() };
            // Remains null when there is no theory bank. Every later read of it is guarded by the
            // hasTheoryBank check first.
            ComboBox examBox = null;
            if (this.hasTheoryBank) {
                examBox = dialog.AddDropDown(StringTable.utv(), examTypes, 1f, examTypes[0]).Selector;
            }
            var fromPicker = ControlFactory.CreateDefaultDatePicker();
            var toPicker = ControlFactory.CreateDefaultDatePicker();
            dialog.AddLabel(StringTable.vfa(), false, System.Drawing.ContentAlignment.TopLeft, 0f, 0.3f);
            dialog.AddControl(fromPicker, 0.7f, false);
            dialog.AddLabel(StringTable.vfb(), false, System.Drawing.ContentAlignment.TopLeft, 0f, 0.3f);
            dialog.AddControl(toPicker, 0.7f, false);
            dialog.Title = StringTable.vef();
            dialog.AddCancelButton(StringTable.GetString130());
            dialog.AnimateOnClose = false;
            dialog.PrependActionButton(StringTable.vez(), null, (sender, args) => {
                var className = classBox.Text;
                DateTime date = fromPicker.Value;
                Int32 fromSeconds = (Int32)(StringHelpers.FileTimeToUnixSeconds(date.ToFileTime()));
                date = toPicker.Value;
                Int32 toSeconds = (Int32)(StringHelpers.FileTimeToUnixSeconds(date.ToFileTime()));
                // The start is moved to the beginning of the picked local calendar day, and the
                // end to the last second of its local day, so the chosen "to" day is included in
                // full.
                fromSeconds = (Int32)(StringHelpers.FileTimeToUnixSeconds(fromPicker.Value.Date.ToFileTime()));
                // Adding one day and subtracting one second gives the last second of the chosen
                // day. If the same day without a clock change is picked for both dates, the range
                // runs from midnight to 86,399 seconds later.
                toSeconds = (Int32)(StringHelpers.FileTimeToUnixSeconds(toPicker.Value.Date.AddDays(1).ToFileTime())) - 1;
                String rangePrefix = StringTable.xpd();
                date = fromPicker.Value;
                date = date.ToLocalTime();
                String fromText = date.ToString(StringTable.xpe());
                String rangeSeparator = StringTable.xpf();
                date = toPicker.Value;
                date = date.ToLocalTime();
                // The label text is built from the pickers' full values. Only the query bounds are
                // snapped to whole days.
                String rangeText = rangePrefix + fromText + rangeSeparator + date.ToString(StringTable.xpe());
                String examType = StringTable.GetString3();
                String examText = StringTable.GetString3();
                // The && evaluates hasTheoryBank first, so examBox, which is null without a theory
                // bank, is never read in that case. An empty selection leaves both exam-type
                // values at GetString3.
                if (this.hasTheoryBank && !String.IsNullOrEmpty(examBox.Text)) {
                    examType = examBox.Text;
                    examText = StringTable.sqa() + examType;
                }
                String classText = StringTable.GetString3();
                // The class part is added to the label only when a class name was chosen. The
                // label then reads as class, then range, then exam type, in that order.
                if (!String.IsNullOrEmpty(className)) {
                    classText = StringTable.xpb() + className + StringTable.sqa();
                }
                this.SetFilterText(classText + rangeText + examText);
                dialog.Dismiss();
                ResultRepository.GetFilteredResults(new Action<List<ResultTable>>(delegate (List<ResultTable> results) {
                    this.ShowResults(results);
                }), className, fromSeconds, toSeconds, false, examType, ResultLimit);
            });
            dialog.ShowDialog();
        }
        /// <summary>
        /// Sorts the list returned by GetResults with a comparison on TotalScore, then calls
        /// NotifyChanged on the grid. Descending order is produced by swapping the operands, not by
        /// negating the result.
        /// </summary>
        private void SortByTotal(Boolean ascending) {
            // List.Sort is not stable, so results with equal totals may change their relative
            // order from one sort to the next.
            this.resultsGrid.GetResults().Sort(delegate (ResultSummary left, ResultSummary right) {
                if (ascending) {
                    return left.Result().TotalScore.CompareTo(right.Result().TotalScore);
                } else {
                    return right.Result().TotalScore.CompareTo(left.Result().TotalScore);
                }
            });
            this.resultsGrid.NotifyChanged();
        }
        /// <summary>
        /// Works like SortByTotal, but orders by the computed PercentScore of each result.
        /// </summary>
        private void SortByPercent(Boolean ascending) {
            this.resultsGrid.GetResults().Sort(delegate (ResultSummary left, ResultSummary right) {
                if (ascending) {
                    return left.Result().PercentScore().CompareTo(right.Result().PercentScore());
                } else {
                    return right.Result().PercentScore().CompareTo(left.Result().PercentScore());
                }
            });
            this.resultsGrid.NotifyChanged();
        }
        /// <summary>
        /// Works like SortByTotal, but orders by EntryDate. Ascending puts the earliest entries
        /// first.
        /// </summary>
        private void SortByDate(Boolean ascending) {
            this.resultsGrid.GetResults().Sort(delegate (ResultSummary left, ResultSummary right) {
                if (ascending) {
                    return left.Result().EntryDate.CompareTo(right.Result().EntryDate);
                } else {
                    return right.Result().EntryDate.CompareTo(left.Result().EntryDate);
                }
            });
            this.resultsGrid.NotifyChanged();
        }
        private void ExportExcel() {
            this.ExportResultsAsync(StringTable.vfc());
        }
        private void ExportCsv() {
            this.ExportResultsAsync(StringTable.tli());
        }
        /// <summary>
        /// The extension is used both in the save dialog's filter and to complete the file name.
        /// Rows are built and saved on a thread pool task while a sidebar item shows progress. That
        /// item is removed before the outcome dialog appears.
        /// </summary>
        private async Task ExportResultsAsync(String extension) {
            var results = this.resultsGrid.GetResults();
            // With no loaded results, a message is shown and the save dialog never opens.
            if (results.Count == 0) {
                ControlFactory.ShowMessageDialog(StringTable.vfd(), StringTable.xpi());
                return;
            }
            var saveDialog = new SaveFileDialog();
            saveDialog.Title = StringTable.xpj();
            saveDialog.Filter = StringTable.xpk() + extension;
            saveDialog.FileName = StringTable.vdx();
            if (saveDialog.ShowDialog() != DialogResult.OK) {
                return;
            }
            String path = saveDialog.FileName;
            // If the chosen name lacks the extension, it is appended. A name typed without it gets
            // it added, while one that already ends with it is left unchanged.
            if (!path.EndsWith(extension)) {
                path = path + extension;
            }
            String busyItem = SidebarManager.Instance().AddItem(StringTable.xpi(), ZenteVia.Properties.Resources.export);
            var saved = await Task.Run(delegate () {
                List<Dictionary<String, Object>> rows = new List<Dictionary<String, Object>>();
                foreach (ResultSummary summary in results) {
                    // Each result becomes one dictionary row. The boolean passed to ToExportMap is
                    // the same value used in the preview.
                    rows.Add(summary.Result().ToExportMap(true));
                }
                return ExcelExporter.SaveToExcel(path, rows, StringTable.xpg());
            });
            SidebarManager.Instance().RemoveItem(busyItem);
            // SaveToExcel's boolean result decides between the success notice and the failure
            // message.
            if (saved) {
                NoticeDialog.ShowNotice(StringTable.xpi(), StringTable.xpl());
            } else {
                ControlFactory.ShowMessageDialog(StringTable.xpm(), StringTable.xpi());
            }
        }
        /// <summary>
        /// Builds the same rows as the full export, but turns them into a DataTable and shows it in
        /// a large modal grid instead of writing a file.
        /// </summary>
        private async Task PreviewResultsAsync() {
            var results = this.resultsGrid.GetResults();
            if (results.Count == 0) {
                ControlFactory.ShowMessageDialog(StringTable.vfd(), StringTable.xpi());
                return;
            }
            String busyItem = SidebarManager.Instance().AddItem(StringTable.xpi(), ZenteVia.Properties.Resources.export);
            var table = await Task.Run(delegate () {
                List<Dictionary<String, Object>> rows = new List<Dictionary<String, Object>>();
                foreach (ResultSummary summary in results) {
                    rows.Add(summary.Result().ToExportMap(true));
                }
                return ExcelExporter.ToDataTable(rows);
            });
            SidebarManager.Instance().RemoveItem(busyItem);
            var grid = ControlFactory.CreateDataGrid(200, 400);
            grid.DataSource = table;
            var dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.LARGE);
            dialog.AddSizedControl(grid, 1f, 1f);
            dialog.AddCancelButton(StringTable.GetString10());
            dialog.Title = StringTable.xpn();
            dialog.ShowDialog();
        }
        /// <summary>
        /// Shows a drop-down of every subject found in the current results and passes the chosen
        /// one to onChosen after the dialog closes. This is shared by subject export, subject
        /// preview and the two subject-based reports.
        /// </summary>
        private void PickSubject(String title, Action<String> onChosen) {
            var results = this.resultsGrid.GetResults();
            if (results.Count == 0) {
                ControlFactory.ShowMessageDialog(StringTable.vfd(), title, StringTable.GetString3());
                return;
            }
            List<String> subjects = new List<String>();
            foreach (ResultSummary summary in results) {
                // Subjects is a comma-separated list, and duplicates across results are removed.
                // For example, "Math,English" and "English" together yield Math and English. Parts
                // are not trimmed, so a space after a comma stays part of the name.
                subjects.AddRange(summary.Result().Subjects.Split(','));
                subjects = subjects.Distinct().ToList();
            }
            subjects.Sort();
            var dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.SMALL);
            dialog.Title = title;
            // Split always returns at least one element, so the list is non-empty whenever results
            // is non-empty, and subjects[0] exists.
            var subjectBox = dialog.AddDropDown(StringTable.vfe(), subjects, 1f, subjects[0]).Selector;
            dialog.AddCancelButton(StringTable.GetString130());
            dialog.AnimateOnClose = false;
            dialog.PrependActionButton(StringTable.urr(), null, (sender, args) => {
                var subject = subjectBox.Text;
                dialog.Dismiss();
                // The dialog is dismissed before the callback runs, so any dialog the callback
                // opens is not stacked over this one.
                if (onChosen != null) {
                    onChosen(subject);
                }
            });
            dialog.ShowDialog();
        }
        private void ExportSubject(String extension) {
            // The result list is captured before the subject dialog opens and is used later inside
            // the callback.
            var results = this.resultsGrid.GetResults();
            String title = StringTable.vff();
            this.PickSubject(title, async (subject) => {
                var saveDialog = new SaveFileDialog();
                saveDialog.Title = StringTable.xpj();
                saveDialog.Filter = StringTable.xpk() + extension;
                // The suggested file name starts with the chosen subject.
                saveDialog.FileName = subject + StringTable.xvm();
                if (saveDialog.ShowDialog() != DialogResult.OK) {
                    return;
                }
                String path = saveDialog.FileName;
                if (!path.EndsWith(extension)) {
                    path = path + extension;
                }
                String busyItem = SidebarManager.Instance().AddItem(StringTable.xpi(), ZenteVia.Properties.Resources.export);
                var saved = await Task.Run(delegate () {
                    List<Dictionary<String, Object>> rows = new List<Dictionary<String, Object>>();
                    foreach (ResultSummary summary in results) {
                        // Only results whose comma-separated Subjects contains the exact subject
                        // name contribute a row.
                        if (summary.Result().Subjects.Split(',').Contains(subject)) {
                            rows.Add(summary.Result().SubjectToExportMap(subject, true));
                        }
                    }
                    return ExcelExporter.SaveToExcel(path, rows, StringTable.xpg());
                });
                SidebarManager.Instance().RemoveItem(busyItem);
                if (saved) {
                    NoticeDialog.ShowNotice(StringTable.xpi(), StringTable.xpl());
                } else {
                    ControlFactory.ShowMessageDialog(StringTable.xpm(), StringTable.xpi());
                }
            });
        }
        /// <summary>
        /// Unlike the subject export, this keeps every result whose SubjectToExportMap returns a
        /// non-empty dictionary, without checking the Subjects list.
        /// </summary>
        private async Task PreviewSubjectAsync() {
            var results = this.resultsGrid.GetResults();
            String title = StringTable.xph();
            this.PickSubject(title, async (subject) => {
                String busyItem = SidebarManager.Instance().AddItem(StringTable.xpi(), ZenteVia.Properties.Resources.export);
                var table = await Task.Run(delegate () {
                    List<Dictionary<String, Object>> rows = new List<Dictionary<String, Object>>();
                    foreach (ResultSummary summary in results) {
                        Dictionary<String, Object> row = summary.Result().SubjectToExportMap(subject, true);
                        if (row.Count > 0) {
                            rows.Add(row);
                        }
                    }
                    return ExcelExporter.ToDataTable(rows);
                });
                SidebarManager.Instance().RemoveItem(busyItem);
                var grid = ControlFactory.CreateDataGrid(200, 400);
                grid.DataSource = table;
                var dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.LARGE);
                dialog.AddSizedControl(grid, 1f, 1f);
                dialog.AddCancelButton(StringTable.GetString10());
                // The preview is titled with the subject followed by the xvn text.
                dialog.Title = subject + StringTable.xvn();
                dialog.ShowDialog();
            });
        }
        /// <summary>
        /// This is the common end point of every query callback. It replaces the grid's contents
        /// and shows either the paged grid or the empty-state label, so exactly one of them is
        /// visible.
        /// </summary>
        private void ShowResults(List<ResultTable> results) {
            List<ResultSummary> summaries = new List<ResultSummary>();
            foreach (ResultTable result in results) {
                summaries.Add(new ResultSummary(result));
            }
            this.resultsGrid.SetResults(summaries);
            this.pageNavigator.Visible = results.Count > 0;
            this.emptyLabel.Visible = results.Count == 0;
        }
        public void Show(AnimationBase animation = null) {
            this.topBar.Close(animation);
        }
        private void OpenTrendReport() {
            // The report receives the underlying ResultTable objects of the current grid, in the
            // grid's current order.
            AiChat.ReportBuilder.ShowTrendReport(this.resultsGrid.GetResults().Select(summary => summary.Result()).ToList());
        }
        private void ChooseItemStatisticsSubject() {
            // The subject dialog's title is the same vfg text for both subject-based reports. Only
            // the callback that receives the chosen subject differs.
            this.PickSubject(StringTable.vfg(), this.ShowItemStatistics);
        }
        private void ChooseAnswerBreakdownSubject() {
            this.PickSubject(StringTable.vfg(), this.ShowAnswerBreakdown);
        }
        /// <summary>
        /// Whenever the bar raises Closed, the recent-results query runs again and overwrites any
        /// active filter and its label text.
        /// </summary>
        private void OnClosed(Object sender, EventArgs e) {
            this.LoadRecentResults();
        }
        private void OnFilterButtonClick(Object sender, EventArgs e) {
            // The filter and sort menus pass true to ShowBeside, while the export and report menus
            // pass false.
            this.filterMenu.ShowBeside(this.filterButton, true);
        }
        private void SortDateAscending() {
            this.SortByDate(true);
        }
        private void SortDateDescending() {
            this.SortByDate(false);
        }
        private void SortTotalAscending() {
            this.SortByTotal(true);
        }
        private void SortTotalDescending() {
            this.SortByTotal(false);
        }
        private void SortPercentAscending() {
            this.SortByPercent(true);
        }
        private void SortPercentDescending() {
            this.SortByPercent(false);
        }
        private void OnSortButtonClick(Object sender, EventArgs e) {
            this.sortMenu.ShowBeside(this.sortButton, true);
        }
        private void PreviewResults() {
            // The returned task is not awaited. The method returns as soon as PreviewResultsAsync
            // reaches its first await or finishes.
            this.PreviewResultsAsync();
        }
        private void ExportSubjectExcel() {
            // The subject exports reuse the same two extension values as the full exports.
            this.ExportSubject(StringTable.vfc());
        }
        private void ExportSubjectCsv() {
            this.ExportSubject(StringTable.tli());
        }
        private void PreviewSubject() {
            // Like PreviewResults, this starts the task without awaiting it.
            this.PreviewSubjectAsync();
        }
        private void OnExportButtonClick(Object sender, EventArgs e) {
            this.exportMenu.ShowBeside(this.exportButton, false);
        }
        private void OnItemStatisticsMenu() {
            this.ChooseItemStatisticsSubject();
        }
        private void OnAnswerBreakdownMenu() {
            this.ChooseAnswerBreakdownSubject();
        }
        private void OnReportButtonClick(Object sender, EventArgs e) {
            this.reportMenu.ShowBeside(this.reportButton, false);
        }
        private void OnRecentResultsLoaded(List<ResultTable> results) {
            this.ShowResults(results);
        }
        /// <summary>
        /// Only fromSeconds and toSeconds reach the query. The two Int64 values are received but
        /// not used here. The label given by the date dialog becomes the filter description.
        /// </summary>
        private void OnDateRangeChosen(String label, Int32 fromSeconds, Int32 toSeconds, Int64 fromStamp, Int64 toStamp) {
            this.SetFilterText(label);
            // Class and exam type both get GetString3, so only the time range narrows this query.
            ResultRepository.GetFilteredResults(new Action<List<ResultTable>>(this.OnDateResultsLoaded), StringTable.GetString3(), fromSeconds, toSeconds, false, StringTable.GetString3(), ResultLimit);
        }
        private void OnDateResultsLoaded(List<ResultTable> results) {
            this.ShowResults(results);
        }
        private void ShowItemStatistics(String subject) {
            // The chosen subject is passed along with every loaded result, not just those that
            // list that subject.
            AiChat.ReportBuilder.ShowItemStatisticsReport(this.resultsGrid.GetResults().Select(summary => summary.Result()).ToList(), subject);
        }
        private void ShowAnswerBreakdown(String subject) {
            // This works like ShowItemStatistics, but opens the answer-breakdown report.
            AiChat.ReportBuilder.ShowAnswerBreakdownReport(this.resultsGrid.GetResults().Select(summary => summary.Result()).ToList(), subject);
        }
    }
}
