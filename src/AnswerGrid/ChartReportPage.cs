/*
 * Shows a session's score report as one view picked from a combo box: an HTML report or statistics
 * table in a web browser, or one chart per score summary in the chosen chart type. Picking an
 * entry clears the content flow and both stored delegates, then the matching Show method fills
 * them again. renderAction is rerun by ResizeRow to re-fit the browser, and printAction is what
 * the print button calls. Setting SelectedIndex at the end of the constructor raises the change
 * handler, so the first view is built during construction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;

namespace AnswerGrid
{
    internal class ChartReportPage : ResultSection
    {
        private ComboBox chartTypeBox;
        private IconButton printButton;
        private Panel headerPanel;
        private FlowLayoutPanel chartFlow;
        /// <summary>
        /// Set by the current view and called by OnPrintClick; it stays null when the selected text
        /// matches no branch, and the print button then does nothing.
        /// </summary>
        private Action printAction;
        /// <summary>
        /// Set only by HTML views; ResizeRow calls it so the browser width follows the resized
        /// flow. Chart views leave it null.
        /// </summary>
        private Action renderAction;
        private ScoreReport scoreReport;
        private ReportBuilder2 reportBuilder;
        private string reportName = StringTable.GetString3();

        public ChartReportPage(SessionResult result, string name)
          : base(result, StringTable.GetString2487())
        {
            reportName = name;
            ContentFlow.FlowDirection = FlowDirection.TopDown;
            scoreReport = new ScoreReport(result);
            reportBuilder = new ReportBuilder2(result, scoreReport);
            int num = 10;
            // A bottom margin of num (10) pixels spaces the header and the chart flow apart; num
            // also sets the toggle's top offset and the header's extra height.
            Padding padding = new Padding(0, 0, 0, num);
            headerPanel = new Panel();
            headerPanel.Margin = padding;
            chartFlow = new FlowLayoutPanel();
            chartFlow.FlowDirection = FlowDirection.LeftToRight;
            chartFlow.Margin = padding;
            chartFlow.AutoSize = true;
            chartFlow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            chartTypeBox = ControlFactory.CreateComboBox(150, 0, 0, (Font)null);
            SplitToggleControl toggle = ControlFactory.CreateOverlayLabel((Control)chartTypeBox, StringTable.GetString3703(), 300, 40, 0);
            toggle.Top = num;
            toggle.Left = 10;
            headerPanel.Controls.Add((Control)toggle);
            // The print button starts just right of the combo's toggle; ResizeRow later moves it
            // to the header's right edge.
            IconButton button = printButton = ControlFactory.CreateClickableLabel(StringTable.GetString51(), 90, 32, toggle.Right, num, null, UiResources.PrintIcon);
            headerPanel.Controls.Add((Control)button);
            // Header height is the larger of the two bottoms plus 10, e.g. bottoms 50 and 42 give
            // 60.
            headerPanel.Height = Math.Max(toggle.Bottom, button.Bottom) + num;
            chartTypeBox.Items.Add((object)StringTable.GetString3704());
            chartTypeBox.Items.Add((object)StringTable.GetString3705());
            chartTypeBox.Items.Add((object)StringTable.GetString3706());
            chartTypeBox.Items.Add((object)StringTable.GetString3707());
            chartTypeBox.Items.Add((object)StringTable.GetString3708());
            chartTypeBox.Items.Add((object)StringTable.GetString3709());
            chartTypeBox.Items.Add((object)StringTable.GetString3710());
            // The handler is attached before SelectedIndex is set below, so that assignment builds
            // the first view. The handler matches on item text, so each entry added here needs a
            // matching branch there.
            chartTypeBox.SelectedIndexChanged += new System.EventHandler(OnChartTypeChanged);
            ContentFlow.Controls.Add((Control)headerPanel);
            ContentFlow.Controls.Add((Control)chartFlow);
            printButton.Click += new System.EventHandler(OnPrintClick);
            chartTypeBox.SelectedIndex = 0;
        }

        private void OnChartTypeChanged(object sender, System.EventArgs args)
        {
            if (chartTypeBox.SelectedIndex < 0)
                return;
            // Dispatch compares the selected text rather than the index, so entry order doesn't
            // matter; if two entries had the same text, the earlier branch would win.
            string text = chartTypeBox.Text;
            // Both delegates and the old controls are cleared first, so a browser from the
            // previous view is neither resized nor printed after a switch.
            renderAction = (Action)null;
            chartFlow.Controls.Clear();
            printAction = (Action)null;
            if (text == StringTable.GetString3704())
                ShowHtml(reportBuilder.BuildReport(reportName));
            else if (text == StringTable.GetString3705())
                ShowHtml(reportBuilder.BuildStatisticsTable());
            else if (text == StringTable.GetString3707())
                ShowCharts(SeriesChartType.Bar);
            else if (text == StringTable.GetString3706())
                ShowCharts(SeriesChartType.Column);
            else if (text == StringTable.GetString3708())
                ShowCharts(SeriesChartType.Pie);
            else if (text == StringTable.GetString3709())
                ShowCharts(SeriesChartType.Doughnut);
            else if (text == StringTable.GetString3710())
                ShowCharts(SeriesChartType.Funnel);
        }

        private void ShowHtml(string html)
        {
            HtmlChartHost host = new HtmlChartHost();
            host.owner = this;
            host.browser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
            host.browser.Margin = new Padding(0);
            this.chartFlow.Controls.Add((Control)host.browser);
            host.browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(ControlLayoutHelpers.FitWebBrowserHeight);
            // The document text is set after the browser is in the flow and the DocumentCompleted
            // handler is attached, so the height fit runs once the HTML has loaded.
            host.browser.DocumentText = html;
            // The delegates are bound to the host, which holds the browser made here, so later
            // resizes and print clicks act on this browser.
            this.renderAction = new Action(host.RenderBrowser);
            this.printAction = new Action(host.PrintBrowser);
            this.renderAction?.Invoke();
        }

        private void ShowCharts(SeriesChartType chartType)
        {
            // flag is true only for Pie, Doughnut and Funnel, and is passed to ShowCategorical as
            // its tenth argument.
            bool flag = false;
            switch (chartType)
            {
                case SeriesChartType.Pie:
                case SeriesChartType.Doughnut:
                case SeriesChartType.Funnel:
                    flag = true;
                    break;
            }
            // One chart is drawn per entry in Summaries(); Labels(), Rows() and Values() are read
            // at the same index, so each needs at least that many entries.
            int length = scoreReport.Summaries().Length;
            for (int index = 0; index < length; ++index)
            {
                string label = scoreReport.Labels()[index];
                string summary = scoreReport.Summaries()[index];
                string[] categories = scoreReport.Rows()[index];
                double[] values = scoreReport.Values()[index];
                // Each chart gets its own fixed 400 by 300 panel, which the left-to-right chart
                // flow lays out.
                Panel panel = new Panel()
                {
                    Width = 400,
                    Height = 300
                };
                this.chartFlow.Controls.Add((Control)panel);
                ChartView chartView = new ChartView()
                {
                    BorderlineColor = Color.White
                };
                chartView.ShowCategorical((Control)panel, (IEnumerable<string>)categories, (IEnumerable<double>)values, chartType, summary, StringTable.GetString3(), label, StringTable.GetString3(), true, flag, false, ChartDashStyle.Solid);
            }
            // Chart views print by saving an image of the whole chart flow. renderAction stays
            // null, so resizing doesn't redraw the charts.
            this.printAction = new Action(this.SaveCharts);
        }

        public override void ResizeRow(Size size)
        {
            base.ResizeRow(size);
            this.headerPanel.Width = this.ContentFlow.MinimumSize.Width;
            // Keeps the print button 20 pixels from the header's right edge, e.g. a width of 800
            // and a button width of 90 give Left 690.
            this.printButton.Left = this.headerPanel.Width - this.printButton.Width - 20;
            // MinimumSize is cleared before the new MaximumSize is set so an older, larger minimum
            // can't clash with it. Copying the maximum back into MinimumSize then pins the width,
            // while the 0 height leaves the height unlimited for AutoSize.
            this.chartFlow.MinimumSize = new Size(0, 0);
            this.chartFlow.MaximumSize = new Size(this.ContentFlow.MinimumSize.Width, 0);
            this.chartFlow.MinimumSize = this.chartFlow.MaximumSize;
            this.renderAction?.Invoke();
        }

        private void OnPrintClick(object sender, System.EventArgs args)
        {
            this.printAction?.Invoke();
        }

        private void SaveCharts()
        {
            ImageExtensions.SaveControlImage((Control)this.chartFlow, StringTable.GetString2255(), true, true);
        }

        /// <summary>
        /// Holds the browser made by one ShowHtml call together with the page, so the render and
        /// print delegates stay bound to that browser.
        /// </summary>
        private sealed class HtmlChartHost
        {
            public WebBrowser browser;
            public ChartReportPage owner;

            internal void RenderBrowser()
            {
                // FitWebBrowserHeight, the same handler wired to DocumentCompleted, is called
                // directly with null event args after the width changes.
                browser.Width = owner.chartFlow.MaximumSize.Width;
                ControlLayoutHelpers.FitWebBrowserHeight((object)browser, (WebBrowserDocumentCompletedEventArgs)null);
            }

            internal void PrintBrowser()
            {
                browser.ShowPrintDialog();
            }
        }
    }
}
