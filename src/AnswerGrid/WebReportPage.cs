/*
 * Shows an HTML summary table for one answered item at a time, picked from a combo box, in a
 * single web browser kept for the page's lifetime. Changing the item replaces the browser's
 * document text, and DocumentCompleted then fits its height. ResizeRow pins the report flow to the
 * content width and reruns renderAction so the browser width follows. The print button opens the
 * browser's print dialog.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;

namespace AnswerGrid
{
    internal class WebReportPage : ResultSection
    {
        private ComboBox itemBox;
        private IconButton printButton;
        private Panel headerPanel;
        private FlowLayoutPanel reportFlow;
        private WebBrowser browser;
        private Action printAction;
        private Action renderAction;
        private ScoreReport scoreReport;
        private ReportBuilder2 reportBuilder;

        public WebReportPage(SessionResult result)
          : base(result, StringTable.GetString1767())
        {
            ContentFlow.FlowDirection = FlowDirection.TopDown;
            scoreReport = new ScoreReport(result);
            reportBuilder = new ReportBuilder2(result, scoreReport);
            int num = 10;
            Padding padding = new Padding(0, 0, 0, num);
            headerPanel = new Panel();
            headerPanel.Margin = padding;
            reportFlow = new FlowLayoutPanel();
            reportFlow.FlowDirection = FlowDirection.LeftToRight;
            reportFlow.Margin = padding;
            reportFlow.AutoSize = true;
            reportFlow.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            reportFlow.Padding = new Padding(0);
            itemBox = ControlFactory.CreateComboBox(150, 0, 0, (Font)null);
            SplitToggleControl toggle = ControlFactory.CreateOverlayLabel((Control)itemBox, StringTable.GetString1758(), 300, 40, 0);
            toggle.Top = num;
            toggle.Left = 10;
            headerPanel.Controls.Add((Control)toggle);
            IconButton button = printButton = ControlFactory.CreateClickableLabel(StringTable.GetString51(), 90, 32, toggle.Right, num, null, UiResources.PrintIcon);
            this.headerPanel.Controls.Add((Control)button);
            this.headerPanel.Height = Math.Max(toggle.Bottom, button.Bottom) + num;
            ComboBox.ObjectCollection items = this.itemBox.Items;
            // Combo entries are the answered item ids, in the order GetAnsweredItemIds returns
            // them; the selected text is later passed back to BuildSummaryTable as the id.
            object[] objArray = result.GetAnsweredItemIds().ToArray();
            items.AddRange(objArray);
            this.itemBox.SelectedIndexChanged += new System.EventHandler(this.OnItemChanged);
            this.ContentFlow.Controls.Add((Control)this.headerPanel);
            this.ContentFlow.Controls.Add((Control)this.reportFlow);
            this.printButton.Click += new System.EventHandler(this.OnPrintClick);
            this.browser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
            this.browser.Margin = new Padding(0);
            this.reportFlow.Controls.Add((Control)this.browser);
            this.browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(ControlLayoutHelpers.FitWebBrowserHeight);
            // Both delegates are fixed here and never reassigned, so resize and print always act
            // on the one browser.
            this.renderAction = new Action(this.RenderBrowser);
            this.printAction = new Action(this.PrintBrowser);
            // With no answered items the combo stays unselected, no document text is set, and the
            // browser is only sized.
            if (this.itemBox.Items.Count > 0)
                this.itemBox.SelectedIndex = 0;
            // Runs after the first selection, so the width is set once the first document has been
            // assigned.
            this.renderAction?.Invoke();
        }

        private void OnItemChanged(object sender, System.EventArgs args)
        {
            // SelectedIndex is -1 when nothing is selected; the current document is then left in
            // place.
            if (this.itemBox.SelectedIndex < 0)
                return;
            string text = this.itemBox.Text;
            // Setting DocumentText starts a new load, and the height fit waits for
            // DocumentCompleted.
            this.browser.DocumentText = this.reportBuilder.BuildSummaryTable(text, true);
        }

        public override void ResizeRow(Size size)
        {
            base.ResizeRow(size);
            this.headerPanel.Width = this.ContentFlow.MinimumSize.Width;
            // Keeps a 20-pixel margin at the right edge, e.g. a width of 600 and a button width of
            // 90 give Left 490.
            this.printButton.Left = this.headerPanel.Width - this.printButton.Width - 20;
            // The minimum is cleared first, then set equal to the new maximum, which fixes the
            // width while the 0 height leaves the height unbounded.
            this.reportFlow.MinimumSize = new Size(0, 0);
            this.reportFlow.MaximumSize = new Size(this.ContentFlow.MinimumSize.Width, 0);
            this.reportFlow.MinimumSize = this.reportFlow.MaximumSize;
            this.renderAction?.Invoke();
        }

        private void OnPrintClick(object sender, System.EventArgs args)
        {
            this.printAction?.Invoke();
        }

        private void RenderBrowser()
        {
            this.browser.Width = this.reportFlow.MaximumSize.Width;
            ControlLayoutHelpers.FitWebBrowserHeight((object)this.browser, (WebBrowserDocumentCompletedEventArgs)null);
        }

        private void PrintBrowser()
        {
            this.browser.ShowPrintDialog();
        }
    }
}
