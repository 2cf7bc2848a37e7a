/*
 * Plots, for each item in the session, the list returned by GetSkippedList against its 1-based
 * position, one coloured scatter series per item. When the pointer is near a whole step, a tooltip
 * shows per-item details for that step. Colours come from a palette indexed by item order and are
 * also kept in subjectColors, so the tooltip icons match their series. Axis ranges are sized from
 * the longest list and the largest value, and ResizeRow stretches the chart to the content width.
 */
using Admissions;
using AiChat;
using App;
using App.Charts.Functions;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenteVia.Properties;

namespace AnswerGrid
{
    internal class TimeSpentChartPage : ResultSection
    {
        private ChartControl chart;
        private RichToolTip toolTip;
        /// <summary>
        /// Maps item id to series colour; it is filled in the constructor and read by GetHoverText.
        /// A repeated id overwrites its earlier colour.
        /// </summary>
        private Dictionary<string, Color> subjectColors = new Dictionary<string, Color>();

        public TimeSpentChartPage(SessionResult result)
          : base(result, StringTable.GetString3711())
        {
            this.ContentFlow.FlowDirection = FlowDirection.TopDown;
            int num = 10;
            Padding padding = new Padding(0, 0, 0, num);
            this.toolTip = new RichToolTip();
            // The tooltip stays up for 120000 ms (two minutes) before hiding itself.
            this.toolTip.AutoPopDelay = 120000;
            this.toolTip.ReshowDelay = 100;
            this.toolTip.FillColor = Theme.DisabledColor;
            this.toolTip.ForeColor = Theme.HighlightColor;
            this.toolTip.TextFont = FontSet.XSmallFont;
            this.chart = new ChartControl();
            this.chart.Width = 200;
            this.chart.Height = 300;
            this.chart.Padding = new Padding(20, 0, 10, 10);
            this.chart.Margin = padding;
            this.chart.Font = FontSet.LargeFont;
            this.chart.SetLabelFont(FontSet.LargeBoldFont);
            this.chart.GetGraph().Plot().IsEnabled(true);
            this.chart.GetGraph().Legend().Alignment(Welnora.SVGraphics.SVGContentAlignment.TopRight);
            this.chart.GetGraph().StartHandle().ShowGridLines(true);
            this.chart.GetGraph().EndHandle().ShowGridLines(true);
            this.chart.GetGraph().EndHandle().Title(StringTable.GetString3712());
            // num1 ends as the largest plotted value and num2 as the longest list; both stay 0
            // when there are no items or every list is empty.
            int count = result.ItemIds.Count;
            int num1 = 0;
            int num2 = 0;
            for (int i = 0; i < count; ++i)
            {
                string itemId = result.ItemIds[i];
                System.Collections.Generic.List<int> times = result.ItemResults[itemId].GetSkippedList();
                // Palette index i ties this item's line, markers and stored colour together.
                this.subjectColors[itemId] = SvgHelpers.ToDrawingColor(PaletteLookup.GetColor(i));
                ScatterSeries series = new ScatterSeries();
                series.LineColor(PaletteLookup.GetColor(i));
                series.LineWidth(1f);
                series.ShowMarkers(true);
                series.MarkerColor(PaletteLookup.GetColor(i));
                series.MarkerSize(6f);
                series.MarkerBorderWidth(0.0f);
                num2 = Math.Max(num2, times.Count);
                for (int index = 0; index < times.Count; ++index)
                {
                    // Points are 1-based on the x axis: the list [30, 45] plots (1, 30) and (2,
                    // 45).
                    series.AddPoint((float)(index + 1), (float)times[index]);
                    num1 = Math.Max(num1, times[index]);
                }
                series.Text(itemId);
                this.chart.GetGraph().Elements().Add((DiagramItem)series);
            }
            // The x range is built by CreateNice from 0 to the longest list length, with 10f
            // passed as given. The y range starts at -0.5, so zero values sit just above the
            // bottom of the plot.
            AxisScale xScale = AxisScale.CreateNice(0.0f, (float)num2, 10f, false);
            xScale.Label(StringTable.GetString3713());
            xScale.Minimum(0.0f);
            this.chart.GetGraph().StartHandle().SetRange(xScale);
            AxisScale yScale = AxisScale.CreateNice(-0.5f, (float)num1, 6f, false);
            yScale.Label(StringTable.GetString3714());
            yScale.Minimum(-0.5f);
            this.chart.GetGraph().EndHandle().SetRange(yScale);
            this.chart.GetGraph().Legend().IsVisible(true);
            // Removes the last of the chart's buttons, which needs at least one button in the
            // list.
            this.chart.GetButtons().RemoveAt(this.chart.GetButtons().Count - 1);
            this.ContentFlow.Controls.Add((Control)this.chart);
            // Hovering is routed to GetHoverText, which shows the rich tooltip itself.
            this.chart.HoverText = new Func<float, float, string>(this.GetHoverText);
        }

        private string GetHoverText(float x, float y)
        {
            // The tooltip is cleared and hidden on every hover, so moving off a step leaves
            // nothing showing.
            this.toolTip.Items.Clear();
            this.toolTip.Hide((IWin32Window)this.chart);
            // x is rounded to the nearest step and accepted only within 0.1 of it: 2.95 maps to
            // step 3, but 2.85 is rejected (0.15 away).
            int step = (int)Math.Round((double)x);
            if (Math.Abs((double)step - (double)x) >= 0.1)
                return StringTable.GetString3();
            // Steps below 1 have no point, because the first point sits at x = 1.
            if (step < 1)
                return StringTable.GetString3();
            this.toolTip.Items.Add(new TooltipItem()
            {
                Text = string.Format(StringTable.GetString3715(), (object)step),
                ItemFont = FontSet.XSmallBoldFont
            });
            foreach (string itemId in Summary.ItemIds)
            {
                ItemResult itemResult = Summary.ItemResults[itemId];
                // An item adds its three tooltip lines only if it has a question at this step;
                // steps are 1-based, hence the index step - 1.
                if (step <= itemResult.Questions.Count)
                {
                    QuestionRecord question = itemResult.Questions[step - 1];
                    Color color = this.subjectColors[itemId];
                    string caption = itemId + StringTable.GetString1801() + question.GetSubtitle() + StringTable.GetString1801() + question.GetSubject();
                    // Outside practice mode (the mode string compared case-insensitively with the
                    // Practice enum name), the caption is cut down to the item id alone.
                    if (!Summary.ExamMode.Equals(ContentPackage.EXAM_MODES.Practice.ToString(), StringComparison.OrdinalIgnoreCase))
                        caption = itemId ?? StringTable.GetString3();
                    this.toolTip.Items.Add(new TooltipItem()
                    {
                        Text = StringTable.GetString2557() + caption,
                        Icon = ImageExtensions.ApplyColorOverlay((Image)Resources.subject, color)
                    });
                    this.toolTip.Items.Add(new TooltipItem()
                    {
                        Text = StringTable.GetString2151() + FormatHelper.ToClockText((long)question.GetSkipped())
                    });
                    this.toolTip.Items.Add(new TooltipItem()
                    {
                        Text = StringTable.GetString2553() + NumericHelpers.FormatNumber(question.GetMark(), 3)
                    });
                }
            }
            // The tooltip is placed 16 pixels below the cursor, in chart coordinates.
            Point point = this.chart.PointToClient(Cursor.Position);
            this.toolTip.ShowTip((IWin32Window)this.chart, point.X, point.Y + 16);
            // Every path returns the string from GetString3; the details reach the user only
            // through the tooltip.
            return StringTable.GetString3();
        }

        public override void ResizeRow(Size size)
        {
            base.ResizeRow(size);
            // Only the width follows the resize; the height stays at the 300 set in the
            // constructor.
            this.chart.Width = this.ContentFlow.MinimumSize.Width;
        }
    }
}
