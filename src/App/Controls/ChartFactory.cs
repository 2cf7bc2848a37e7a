using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace App.Controls
{
    /// <summary>
    /// Static factory for result charts. The style fields at the bottom are public and mutable, so
    /// changing one affects only charts created after the change.
    /// </summary>
    public static class ChartFactory
    {
        /// <summary>
        /// Labels and values are bound pairwise by position. The series, area and legend are added
        /// to a new, empty chart first, so index 0 below always refers to the objects just created.
        /// </summary>
        public static Chart CreatePieChart(IEnumerable<string> labels, IEnumerable<double> values, string title)
        {
            Chart chart = new Chart();
            Series series = new Series();
            ChartArea chartArea = new ChartArea();
            Legend legend = new Legend();

            chart.Width = ChartWidth;
            chart.Height = ChartHeight;
            chart.Margin = ChartMargin;

            chart.Series.Add(series);
            chart.ChartAreas.Add(chartArea);
            chart.Legends.Add(legend);

            // Index 0 is valid only because the three collections were empty before the Add calls
            // above.
            chart.Series[0].ChartType = SeriesChartType.Pie;
            chart.Series[0].Points.DataBindXY(labels, values);

            chart.Titles.Add(title);
            chart.Titles[0].Font = TitleFont;

            chart.Series[0].IsValueShownAsLabel = true;

            chart.Legends[0].Enabled = true;

            chart.Legends[0].Font = LabelFont;

            chart.Visible = true;
            return chart;
        }

        public static Chart CreateDoughnutChart(IEnumerable<string> labels, IEnumerable<double> values, string title)
        {
            Chart chart = new Chart();
            Series series = new Series();
            ChartArea chartArea = new ChartArea();
            Legend legend = new Legend();

            chart.Width = ChartWidth;
            chart.Height = ChartHeight;
            chart.Margin = ChartMargin;

            chart.Series.Add(series);
            chart.ChartAreas.Add(chartArea);
            chart.Legends.Add(legend);

            chart.Series[0].ChartType = SeriesChartType.Doughnut;
            chart.Series[0].Points.DataBindXY(labels, values);

            chart.Titles.Add(title);
            chart.Titles[0].Font = TitleFont;
            chart.Series[0].IsValueShownAsLabel = true;
            chart.Legends[0].Enabled = true;
            chart.Legends[0].Font = LabelFont;

            chart.Visible = true;

            return chart;
        }

        /// <summary>
        /// General chart builder. The legend is created only for pie, doughnut and funnel charts,
        /// and every chart gets a context menu whose items carry the chart in Tag.
        /// </summary>
        public static Chart CreateChart(IEnumerable<string> labels, IEnumerable<double> values, string title, SeriesChartType chartType, string xAxisTitle = "", string yAxisTitle = "")
        {
            Chart ch = new Chart();
            Series s = new Series();
            ChartArea ca = new ChartArea();
            Legend l1 = new Legend();

            // Markers are configured only for line and area charts; other types keep the series
            // defaults.
            if (chartType == SeriesChartType.Line || chartType == SeriesChartType.Area)
            {
                s.MarkerStyle = MarkerStyle.Circle;
                s.MarkerColor = Color.Orange;
                s.MarkerSize = 8;
                s.MarkerBorderWidth = 2;
                s.MarkerBorderColor = Color.Red;
            }

            s.ChartType = chartType;
            s.Points.DataBindXY(labels, values);
            s.ShadowOffset = 1;
            s.ShadowColor = Color.Gray;

            // Line charts use a fixed blue, and every other type takes the shared SeriesColor.
            if (chartType == SeriesChartType.Line)
            {
                s.Color = Color.Blue;
            }
            else
            {
                s.Color = SeriesColor;
            }

            s.BorderWidth = 2;
            s.ToolTip = StringTable.GetString50();

            ca.BackColor = AreaBackColor;
            ca.AxisX.Title = xAxisTitle;
            ca.AxisY.Title = yAxisTitle;
            ca.AxisX.MajorGrid.Enabled = false;
            ca.AxisX.MinorGrid.Enabled = false;
            ca.AxisY.MajorGrid.Enabled = false;
            ca.AxisY.MinorGrid.Enabled = false;

            ca.AxisX.TitleFont = LabelFont;
            ca.AxisY.TitleFont = LabelFont;

            ch.BackColor = ChartBackColor;
            ch.BorderlineWidth = ChartBorderWidth;
            ch.BorderlineDashStyle = ChartBorderDashStyle;
            ch.BorderlineColor = ChartBorderColor;
            ch.Width = ChartWidth;
            ch.Height = ChartHeight;
            ch.Margin = ChartMargin;

            ch.Titles.Add(title);
            ch.Titles[0].Font = TitleFont;

            // Legends[0] exists only inside this branch, because this is the only place a legend
            // is added.
            if (chartType.Equals(SeriesChartType.Pie) || chartType.Equals(SeriesChartType.Doughnut) || chartType.Equals(SeriesChartType.Funnel))
            {
                ch.Legends.Add(l1);
                s.IsValueShownAsLabel = true;

                ch.Legends[0].Enabled = true;

                ch.Legends[0].Font = LabelFont;
            }

            // The series and area are added after they are fully configured.
            ch.Series.Add(s);
            ch.ChartAreas.Add(ca);

            // The shared static handler replaces empty tooltip text for every chart built here.
            ch.GetToolTipText += Ch_GetToolTipText;

            ContextMenu cm = new ContextMenu();
            MenuItem mnuCopy = new MenuItem
            {
                Text = StringTable.GetString51()
            };

            MenuItem mnuCopy1 = new MenuItem
            {
                Text = StringTable.GetString29()
            };

            MenuItem mnuPrint = new MenuItem
            {
                Text = StringTable.GetString52()
            };
            ContextMenuStrip cms = new ContextMenuStrip();

            // The shared static handlers find their chart through Tag. They cast sender to
            // MenuItem and Tag to Chart, so a handler attached to an item without a Chart Tag
            // would throw InvalidCastException.
            mnuCopy.Tag = ch;
            mnuPrint.Tag = ch;

            mnuCopy.Click += PrintChart;
            mnuPrint.Click += CopyToClipboard;

            cm.MenuItems.Add(mnuCopy);
            cm.MenuItems.Add(mnuCopy1);
            cm.MenuItems.Add(mnuPrint);

            ch.ContextMenu = cm;

            return ch;
        }

        /// <summary>
        /// Expects sender to be a MenuItem whose Tag is a Chart.
        /// </summary>
        private static void CopyToClipboard(object sender, EventArgs e)
        {
            ImageExtensions.SaveControlImage((Chart)((MenuItem)sender).Tag, StringTable.GetString53(), true, true);
        }

        /// <summary>
        /// Runs on every tooltip request. Text that is null, or that equals the table entry after
        /// trimming, is replaced.
        /// </summary>
        private static void Ch_GetToolTipText(object sender, ToolTipEventArgs e)
        {
            if (e.Text == null || e.Text.Trim() == StringTable.GetString3())
            {
                e.Text = StringTable.GetString54();
            }
        }

        /// <summary>
        /// Print(true) shows the print dialog before printing.
        /// </summary>
        private static void PrintChart(object sender, EventArgs e)
        {
            Chart chart = (Chart)((MenuItem)sender).Tag;
            chart.Printing.Print(true);
        }

        /// <summary>
        /// One Font instance is shared by every chart, so disposing it would affect all charts that
        /// use it.
        /// </summary>
        public static Font LabelFont = new Font(StringTable.GetString55(), 10, FontStyle.Bold);

        public static Font TitleFont = new Font(StringTable.GetString55(), 10, FontStyle.Bold);

        /// <summary>
        /// Size in pixels, applied to each chart as it is created.
        /// </summary>
        public static int ChartWidth = 200;

        public static int ChartHeight = 200;

        public static System.Windows.Forms.Padding ChartMargin = new System.Windows.Forms.Padding()
        {
            Left = 0,
            Right = 0,
            Top = 5,
            Bottom = 5
        };

        public static Color ChartBackColor = System.Drawing.Color.White;

        public static Color AreaBackColor = System.Drawing.Color.White;

        /// <summary>
        /// Parsed once during type initialisation. An unparsable colour string makes the type
        /// initializer throw, and the whole class becomes unusable.
        /// </summary>
        public static Color SeriesColor = System.Drawing.ColorTranslator.FromHtml(StringTable.GetString56());


        public static Color ChartBorderColor = System.Drawing.ColorTranslator.FromHtml(StringTable.GetString57());



        public static ChartDashStyle ChartBorderDashStyle = ChartDashStyle.Solid;

        public static int ChartBorderWidth = 1;
    }
}
