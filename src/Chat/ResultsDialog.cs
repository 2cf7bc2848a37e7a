/*
 * Builds the scrollable results view: a top-down stack of ResultSection subclasses chosen from
 * what the SessionResult contains, each resized to the panel's width. Static helpers open it from
 * a stored ResultTable. For registered users with an objective exam, they convert the stored data
 * to a PracticeSession through AsyncInvoker and show a per-topic HTML report that can be printed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using AnswerGrid;
using App;
using App.Controls;
using App.Editors;
using App.Navigation;
using Dialogs;
using Newtonsoft.Json;
using NiceViews;
using ZenteVia;

namespace Chat
{
    internal class ResultsDialog
    {
        /// <summary>
        /// Header row height used by ResultSection.BuildRow for every section.
        /// </summary>
        public const int RowHeight = 40;

        public static Color PanelBackground = Color.Beige;

        private SessionResult result;
        private string thumbnail = StringTable.GetString3();
        private FlowLayoutPanel layout;
        private List<ResultSection> sections;

        public Panel ContentPanel { get; set; }

        public ResultsDialog(SessionResult result, string thumbnail)
        {
            this.result = result;
            this.thumbnail = thumbnail;
            Build();
        }

        private void Build()
        {
            ContentPanel = new Panel { Width = 100, Height = 100, AutoScroll = true, BackColor = Color.White };
            layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            ContentPanel.Controls.Add(layout);

            // The score summary and chart always appear. The time chart is added only when the
            // result has first-item choices, and the web report only when at least one item id is
            // answered.
            sections = new List<ResultSection>();
            sections.Add(new ScoreSummaryPage(result));
            sections.Add(new ChartReportPage(result, thumbnail));
            if (result.HasFirstItemChoices())
            {
                sections.Add(new TimeSpentChartPage(result));
            }
            if (result.GetAnsweredItemIds().Count > 0)
            {
                sections.Add(new WebReportPage(result));
            }

            foreach (ResultSection section in sections)
            {
                layout.Controls.Add(section.Container);
            }
            // Each resize passes the panel's size down. Sections get 20 px less width, so a
            // 1000-px panel gives 980-px sections.
            ContentPanel.Resize += (sender, args) => ResizeContent(new Size(ContentPanel.Width, ContentPanel.Height));
        }

        public void ResizeContent(Size size)
        {
            ContentPanel.Width = size.Width;
            Size sectionSize = new Size(size.Width - 20, size.Height);
            foreach (ResultSection section in sections)
            {
                section.ResizeRow(sectionSize);
            }
        }

        /// <summary>
        /// Parses the table's JSON into a SessionResult scored against a uniform target of 100 with
        /// no negative mark. Any exception in parsing or building is caught and no dialog appears.
        /// </summary>
        public static void ShowResults(ResultTable table)
        {
            try
            {
                SessionResult result = new SessionResult(JsonConvert.DeserializeObject<Dictionary<string, object>>(table.Data));
                result.ApplyUniformTarget(100, 0d);
                string thumbnail = ImageExtensions.ImageToBase64(UiResources.PlaceholderImage, true);
                ResultsDialog results = new ResultsDialog(result, thumbnail);
                ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.FULL);
                dialog.AnimateOnClose = false;
                dialog.AddSizedControl(results.ContentPanel, 1f, 1f, false, StringTable.GetString3());
                dialog.Title = StringTable.ViewReportLabel();
                dialog.AddCancelButton(StringTable.GetString10());
                dialog.ShowDialog();
            }
            catch
            {
            }
        }

        public static void ShowObjectiveResults(ResultTable table)
        {
            // Unregistered users get a prompt whose action opens the checkout form over the
            // navigator, and nothing else runs.
            if (!AppState.IsRegistered)
            {
                ControlFactory.ShowMessageDialog(StringTable.RegisterRequiredMessage(), StringTable.ResultsTitle(), StringTable.RegisterLabel(), dialog => new CheckoutForm((Form)ActivityNames.Navigator), null);
                return;
            }

            // The exam type is compared with the objective type name ignoring case.
            if (!table.ExamType.Equals(ContentPackage.ExamType.Objective.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                ControlFactory.ShowMessageDialog(StringTable.ObjectiveOnlyMessage(), StringTable.ResultsTitle(), StringTable.GetString3(), null, null);
                return;
            }

            try
            {
                SessionResult summary = new SessionResult(JsonConvert.DeserializeObject<Dictionary<string, object>>(table.Data));
                summary.ApplyUniformTarget(100, 0d);
                // The conversion to a PracticeSession is handed to AsyncInvoker, and
                // ShowAttemptReport receives its result.
                AsyncInvoker.RunThenAsync<PracticeSession>(() => summary.ToSessionData(), ShowAttemptReport);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null session shows a not-found message. Otherwise the dropdown lists the topic keys
        /// with the first one selected, and the viewer is three fifths of the working screen height
        /// (1000 px gives 600).
        /// </summary>
        public static void ShowAttemptReport(PracticeSession attempt)
        {
            string title = StringTable.AttemptReportTitle();
            if (attempt == null)
            {
                ControlFactory.ShowMessageDialog(StringTable.AttemptNotFoundMessage(), title, StringTable.GetString3(), null, null);
                return;
            }

            List<string> questions = attempt.TopicKeys;
            ScriptWebBrowser reportViewer = ControlFactory.CreateStringFilter(100, 30, true, false);
            reportViewer.ScrollBarsEnabled = true;

            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.FULL);
            ComboBoxField sectionSelector = dialog.AddDropDown(StringTable.SectionLabel(), questions, 1f, questions[0], false, StringTable.GetString3(), null);
            reportViewer.Height = UiMetrics.ScreenWorkingHeight() * 3 / 5;

            string html = HtmlReportBuilder.BuildSectionHtml(attempt, questions[0], StringTable.GetString3(), true);
            // HTML passes through the viewer's FilterHtml before display, here and on every
            // selection change.
            html = reportViewer.FilterHtml(html);
            dialog.AddSizedControl(reportViewer, 1f, 0f, false, StringTable.GetString3());
            reportViewer.DocumentText = html;

            dialog.Title = title;
            dialog.AddCancelButton(StringTable.GetString10());
            dialog.PrependActionButton(StringTable.GetString51(), null, (sender, args) => reportViewer.ShowPrintDialog(), StringTable.GetString3(), StringTable.GetString3());
            // A selection change rebuilds the report for the topic at the selected index, so
            // dropdown order must match TopicKeys order.
            sectionSelector.Selector.SelectedIndexChanged += (sender, args) =>
            {
                string sectionHtml = HtmlReportBuilder.BuildSectionHtml(attempt, questions[sectionSelector.Selector.SelectedIndex], StringTable.GetString3(), true);
                sectionHtml = reportViewer.FilterHtml(sectionHtml);
                reportViewer.DocumentText = sectionHtml;
            };
            dialog.ShowDialog();
        }
    }
}
