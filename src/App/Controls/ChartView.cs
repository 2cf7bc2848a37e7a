/*
 * Wraps a WinForms DataVisualization Chart with styling fields, series helpers and a right-click
 * editing menu. A caller first runs ShowCategorical, which replaces PlotChart with a new chart
 * built by InitializeData holding one series, one ChartArea, one Legend and one Title.
 * InitializeChart then places that chart in the given parent and wires the tooltip and context
 * menu. Later series come from AddSeries, AddMultiSeries or AddCategorySeries, and each call
 * widens the X range and interval kept in LastMinimum, LastMaximum and LastInterval through
 * SetMinorInterval. Menu picks open PopupDialog or ColorDialog windows whose callbacks route into
 * the private Set* methods, and another item opens a maximized window holding a chart built by
 * CloneTo.
 */
using Dialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace App.Controls
{
    //https://learn.microsoft.com/en-us/dotnet/desktop/winforms/controls/how-to-add-a-context-menu-to-a-windows-forms-control?view=netframeworkdesktop-4.8
    //https://github.com/dotnet/winforms-datavisualization/tree/master
    public class ChartView
    {
        //These objects need to assign outside object context
        private Control _parentPanel;
        /// <summary>
        /// Rebuilt from scratch by every InitializeChart call and attached to the current
        /// PlotChart; OnToolTipText only rewrites tooltips while this menu exists and is not
        /// disposed.
        /// </summary>
        public ContextMenuStrip ContextMenu;

        /// <summary>
        /// Copies of the arguments from the last ShowCategorical call; the title and axis title
        /// fields are also refreshed by SetTitle, SetAxisXTitle and SetAxisYTitle, and CloneTo
        /// fills chartTitle on the clone.
        /// </summary>
        private IEnumerable<string> xLabelData;
        private IEnumerable<double> yData;
        private SeriesChartType chartType;
        private string chartTitle;
        private string chartAxisXTitle;
        private string chartAxisYTitle;
        private bool isShowPoint;

        //Properties
        public Chart PlotChart = new Chart();
        /// <summary>
        /// Applied to PlotChart in InitializeChart; with the default ChartDock of Fill the parent's
        /// client area decides the size, so ChartWidth and ChartHeight matter mainly when ChartDock
        /// is changed.
        /// </summary>
        public int ChartWidth = 500;
        public int ChartHeight = 300;
        public DockStyle ChartDock = DockStyle.Fill;
        public Padding ChartMargin = new Padding(0, 5, 0, 5);
        public Color ChartBackColor = Color.White;

        /// <summary>
        /// Parsed once with ColorTranslator.FromHtml when the object is created and applied to the
        /// chart border in InitializeChart.
        /// </summary>
        public Color BorderlineColor = ColorTranslator.FromHtml(StringTable.GetString149());
        public ChartDashStyle BorderlineDashStyle = ChartDashStyle.Solid;
        public int BorderlineWidth = 5;

        /// <summary>
        /// The fonts are read when a chart is built, in InitializeData, SetChartArea and SetLegend,
        /// so changing a field afterwards only reaches the live chart through the matching Set*Font
        /// method or a rebuild.
        /// </summary>
        public Font TitleFont = new Font(StringTable.GetString97(), 11, FontStyle.Regular);
        public Color AreaBackColor = Color.White;
        public Color AxisColor = Color.Black;
        public Color GridColor = Color.Black;
        public Font XTitleFont = new Font(StringTable.GetString97(), 10, FontStyle.Regular);
        public Font YTitleFont = new Font(StringTable.GetString97(), 10, FontStyle.Regular);
        public bool MajorGridXEnabled = true;
        public bool MajorGridYEnabled = true;
        public bool MinorGridXEnabled;
        public bool MinorGridYEnabled;

        /// <summary>
        /// Shared state for SetMinorInterval across series added to one chart; InitializeData
        /// resets all three to 0 each time a new chart is built, which restarts the widening of
        /// range and interval.
        /// </summary>
        public double LastInterval;
        public double LastMinimum;
        public double LastMaximum;
        /// <summary>
        /// Static, so every ChartView in the process shares the tick target and the digit count
        /// passed to MathHelpers.RoundSignificant.
        /// </summary>
        public static double TargetTickCount = 10;
        public static int IntervalDigits = 2;

        public int RoundDigits = 4;

        /// <summary>
        /// Defaults read by the private AddSeries overloads when each series is built; a series
        /// given an explicit colour ignores SeriesColor.
        /// </summary>
        public Color SeriesColor = Color.Blue;
        public int SeriesBorderWidth = 2;
        public int ShadowOffset = 1;
        public Color ShadowColor = Color.Gray;

        public MarkerStyle PointMarker = MarkerStyle.Circle;
        public Color MarkerColor = Color.Orange;
        public Color MarkerBorderColor = Color.Red;

        public Font LegendFont = new Font(StringTable.GetString97(), 9, FontStyle.Bold);
        public bool LegendEnabled = true;

        /// <summary>
        /// Advanced by GetColor before it indexes its colour list, so the first automatically
        /// chosen colour is the list's second entry.
        /// </summary>
        public int ColorIndex;

        /// <summary>
        /// Builds nothing; ShowCategorical must run first, because InitializeChart needs the parent
        /// panel and the public series methods and the Set* methods use ChartAreas[0], Titles[0] or
        /// Legends[0], which exist only after InitializeData.
        /// </summary>
        public ChartView()
        {
        }

        /// <summary>
        /// Like the other Set* methods, it writes the live chart and the backing field together, so
        /// values read again when a chart is built or cloned follow the user's edit.
        /// </summary>
        private void SetTitle(string text)
        {
            PlotChart.Titles[0].Text = text;
            chartTitle = text;
        }

        private void SetTitleFont(Font font)
        {
            PlotChart.Titles[0].Font = font;
            TitleFont = font;
        }

        private void SetAxisXTitle(string text)
        {
            PlotChart.ChartAreas[0].AxisX.Title = text;
            chartAxisXTitle = text;
        }

        private void SetAxisXTitleFont(Font font)
        {
            PlotChart.ChartAreas[0].AxisX.TitleFont = font;
            XTitleFont = font;
        }

        private void SetAxisYTitle(string text)
        {
            PlotChart.ChartAreas[0].AxisY.Title = text;
            chartAxisYTitle = text;
        }

        private void SetAxisYTitleFont(Font font)
        {
            PlotChart.ChartAreas[0].AxisY.TitleFont = font;
            YTitleFont = font;
        }

        /// <summary>
        /// Colours axis titles, axis labels, axis lines and the chart title, matching what
        /// SetChartArea and InitializeData give AxisColor when a chart is built.
        /// </summary>
        private void SetAxisColor(Color color)
        {
            PlotChart.ChartAreas[0].AxisX.TitleForeColor = color;
            PlotChart.ChartAreas[0].AxisY.TitleForeColor = color;
            PlotChart.ChartAreas[0].AxisX.LabelStyle.ForeColor = color;
            PlotChart.ChartAreas[0].AxisY.LabelStyle.ForeColor = color;
            PlotChart.ChartAreas[0].AxisX.LineColor = color;
            PlotChart.ChartAreas[0].AxisY.LineColor = color;
            PlotChart.Titles[0].ForeColor = color;
            AxisColor = color;
        }

        /// <summary>
        /// Covers grid lines, tick marks and InterlacedColor on both axes; SetChartArea gives
        /// InterlacedColor the AxisColor at build time, so after this call it follows GridColor
        /// instead.
        /// </summary>
        private void SetGridColor(Color color)
        {
            PlotChart.ChartAreas[0].AxisX.MinorGrid.LineColor = color;
            PlotChart.ChartAreas[0].AxisX.MajorGrid.LineColor = color;
            PlotChart.ChartAreas[0].AxisY.MinorGrid.LineColor = color;
            PlotChart.ChartAreas[0].AxisY.MajorGrid.LineColor = color;
            PlotChart.ChartAreas[0].AxisX.MinorTickMark.LineColor = color;
            PlotChart.ChartAreas[0].AxisX.MajorTickMark.LineColor = color;
            PlotChart.ChartAreas[0].AxisY.MinorTickMark.LineColor = color;
            PlotChart.ChartAreas[0].AxisY.MajorTickMark.LineColor = color;
            PlotChart.ChartAreas[0].AxisX.InterlacedColor = color;
            PlotChart.ChartAreas[0].AxisY.InterlacedColor = color;
            GridColor = color;
        }

        /// <summary>
        /// Recolours every series on the chart, replacing the colours GetColor picked per series,
        /// and stores the colour as the default for series built later.
        /// </summary>
        private void SetSeriesColor(Color color)
        {
            int total = PlotChart.Series.Count;
            for (int i = 0; i < total; i++)
            {
                PlotChart.Series[i].Color = color;
            }
            SeriesColor = color;
        }

        /// <summary>
        /// Sets the outer chart and the plotting area to the same colour and stores it in both
        /// ChartBackColor and AreaBackColor.
        /// </summary>
        private void SetBackColor(Color color)
        {
            PlotChart.BackColor = color;
            PlotChart.ChartAreas[0].BackColor = color;
            ChartBackColor = color;
            AreaBackColor = color;
        }

        private void SetMinorGridX(bool enabled)
        {
            PlotChart.ChartAreas[0].AxisX.MinorGrid.Enabled = enabled;
            MinorGridXEnabled = enabled;
        }

        private void SetMajorGridX(bool enabled)
        {
            PlotChart.ChartAreas[0].AxisX.MajorGrid.Enabled = enabled;
            MajorGridXEnabled = enabled;
        }

        private void SetMinorGridY(bool enabled)
        {
            PlotChart.ChartAreas[0].AxisY.MinorGrid.Enabled = enabled;
            MinorGridYEnabled = enabled;
        }

        private void SetMajorGridY(bool enabled)
        {
            PlotChart.ChartAreas[0].AxisY.MajorGrid.Enabled = enabled;
            MajorGridYEnabled = enabled;
        }

        /// <summary>
        /// Toggles only Legends[0]; per-series legend visibility set through isVisibleInLegend
        /// stays as it was.
        /// </summary>
        private void SetChartLegend(bool enabled)
        {
            PlotChart.Legends[0].Enabled = enabled;
            LegendEnabled = enabled;
        }

        /// <summary>
        /// Numeric-X entry point: records the arguments, then InitializeData replaces PlotChart
        /// with a fresh chart, which means any series added earlier are dropped.
        /// </summary>
        public void ShowCategorical(Control parentPanel, IEnumerable<double> xData, IEnumerable<double> yData, SeriesChartType chartType, string chartTitle = "Chart", string chartAxisXTitle = "x", string chartAxisYTitle = "Frequency", string chartLegend = "", bool isShowPoint = true, bool isVisibleInLegend = true, bool chartAxisYShowMinorGridLines = false, ChartDashStyle borderDashStyle = ChartDashStyle.Solid)
        {
            // Must be assigned before InitializeData, because InitializeChart, called at its end,
            // clears and fills this panel.
            this._parentPanel = parentPanel;
            this.yData = yData;
            this.chartType = chartType;
            this.chartTitle = chartTitle;
            this.chartAxisXTitle = chartAxisXTitle;
            this.chartAxisYTitle = chartAxisYTitle;
            InitializeData(xData, yData, chartType, chartTitle, chartAxisXTitle, chartAxisYTitle, chartLegend, isShowPoint, isVisibleInLegend, chartAxisYShowMinorGridLines, borderDashStyle);
            this._parentPanel.Controls.Clear();
            this._parentPanel.Controls.Add(PlotChart);
        }

        /// <summary>
        /// Category entry point: the string labels are bound as X values and the interval is
        /// derived from the label count instead of a numeric range.
        /// </summary>
        public void ShowCategorical(Control parentPanel, IEnumerable<string> xLabelData, IEnumerable<double> yData, SeriesChartType chartType, string chartTitle = "Chart", string chartAxisXTitle = "x", string chartAxisYTitle = "Frequency", string chartLegend = "", bool isShowPoint = true, bool isVisibleInLegend = true, bool chartAxisYShowMinorGridLines = false, ChartDashStyle borderDashStyle = ChartDashStyle.Solid)
        {
            this._parentPanel = parentPanel;
            this.xLabelData = xLabelData;
            this.yData = yData;
            this.chartType = chartType;
            this.chartTitle = chartTitle;
            this.chartAxisXTitle = chartAxisXTitle;
            this.chartAxisYTitle = chartAxisYTitle;
            this.isShowPoint = isShowPoint;
            InitializeData(xLabelData, yData, chartType, chartTitle, chartAxisXTitle, chartAxisYTitle, chartLegend, isShowPoint, isVisibleInLegend, chartAxisYShowMinorGridLines, borderDashStyle);
            this._parentPanel.Controls.Clear();
            this._parentPanel.Controls.Add(PlotChart);
        }

        /// <summary>
        /// convert range data such as latency data bar chart to chart
        /// </summary>
        /// <param name="xDatas">[start_index, end_index]</param>
        /// <param name="yDatas">[value1, value2]</param>
        /// <param name="boundary">second y value shared by every point</param>
        public void AddMultiSeries(IEnumerable<double[]> xDatas, IEnumerable<double[]> yDatas, double boundary, SeriesChartType chartType = SeriesChartType.Range, string legend = "", bool isShowPoint = true, bool isVisibleInLegend = true, Color? color = null, int borderSize = 2, int shadowSize = 1, ChartDashStyle borderDashStyle = ChartDashStyle.Solid, int alpha = 127)
        {
            // The colour is chosen once, so every range in this call shares it; each xDatas/yDatas
            // pair becomes its own series with the same legend text.
            var c = color == null ? GetColor() : (Color)color;
            int total = xDatas.Count();
            for (int i = 0; i < total; i++)
            {
                var xData = xDatas.ElementAt(i);
                // yDatas is read by position, so it must hold at least as many arrays as xDatas.
                var yData = yDatas.ElementAt(i);
                double[] xValues = (double[])xData;
                double[] yValues = (double[])yData;

                // Passing boundary as the shared value makes every point carry two Y values, its
                // own y and the boundary, which is the pair a Range chart draws between.
                var series = AddSeries(xValues, yValues, chartType, legend, isShowPoint, isVisibleInLegend, c, borderDashStyle, boundary, alpha);
                series.BorderWidth = borderSize;
                series.ShadowOffset = shadowSize;
                PlotChart.Series.Add(series);
                // Called per series, so the X axis grows to cover all ranges; for example pairs
                // spanning 0–5 and 3–12 leave the axis at 0–12.
                SetMinorInterval(PlotChart.ChartAreas[0], xValues.Count(), true, xValues.Min(), xValues.Max());
            }
        }

        /// <summary>
        /// Needs a chart built by ShowCategorical, since the interval step uses ChartAreas[0];
        /// Enumerable.Min and Max throw on an empty xData.
        /// </summary>
        public void AddSeries(IEnumerable<double> xData, IEnumerable<double> yData, SeriesChartType chartType, string legend = "", bool isShowPoint = true, bool isVisibleInLegend = true, Color? color = null, int borderSize = 2, int shadowSize = 1, ChartDashStyle borderDashStyle = ChartDashStyle.Solid, double? shareValue = null, int alpha = 127)
        {
            // Without an explicit colour each call takes the next entry from GetColor, so
            // successive series get different colours.
            var c = color == null ? GetColor() : (Color)color;
            var series = AddSeries(xData, yData, chartType, legend, isShowPoint, isVisibleInLegend, c, borderDashStyle, shareValue, alpha);
            series.BorderWidth = borderSize;
            series.ShadowOffset = shadowSize;
            series.BorderDashStyle = borderDashStyle;
            PlotChart.Series.Add(series);
            SetMinorInterval(PlotChart.ChartAreas[0], xData.Count(), true, xData.Min(), xData.Max());
        }

        /// <summary>
        /// Uses the label path: the interval depends only on the label count, and LastMinimum and
        /// LastMaximum are left unchanged.
        /// </summary>
        public void AddCategorySeries(IEnumerable<string> xLabelData, IEnumerable<double> yData, SeriesChartType chartType, string legend = "", bool isShowPoint = true, bool isVisibleInLegend = true, Color? color = null, int alpha = 127)
        {
            var c = color == null ? GetColor() : (Color)color;
            var series = AddSeries(xLabelData, yData, chartType, legend, isShowPoint, isVisibleInLegend, c);
            PlotChart.Series.Add(series);
            SetMinorInterval(PlotChart.ChartAreas[0], xLabelData.Count(), false, 0, 0);
        }

        /// <summary>
        /// Shared by InitializeData and CloneTo; it applies the chart-level fields, puts PlotChart
        /// into _parentPanel, and builds a new context menu tied to this chart.
        /// </summary>
        public void InitializeChart()
        {
            PlotChart.BackColor = ChartBackColor;
            PlotChart.BorderlineWidth = BorderlineWidth;
            PlotChart.BorderlineDashStyle = BorderlineDashStyle;
            PlotChart.BorderlineColor = BorderlineColor;
            PlotChart.Width = ChartWidth;
            PlotChart.Height = ChartHeight;
            PlotChart.Margin = ChartMargin;
            _parentPanel.Controls.Clear();
            _parentPanel.Controls.Add(PlotChart);
            PlotChart.Dock = ChartDock;
            PlotChart.Palette = ChartColorPalette.BrightPastel;

            // Subscribed on each call; the chart is new every time InitializeData or CloneTo
            // reaches here, so each Chart gets one handler.
            PlotChart.GetToolTipText += new EventHandler<ToolTipEventArgs>(this.OnToolTipText);

            //command header
            this.ContextMenu = new ContextMenuStrip();
            // Seven top-level items are added in this order, and toolStrip_ItemClicked matches
            // clicks by their lower-cased text against string table entries.
            ContextMenu.Items.Add(StringTable.GetString51());
            ContextMenu.Items.Add(StringTable.GetString29());
            //edit
            ContextMenu.Items.Add(StringTable.GetString52());
            ContextMenu.Items.Add(StringTable.GetString29());
            //export
            ContextMenu.Items.Add(StringTable.GetString106());
            ContextMenu.Items.Add(StringTable.GetString29());
            //data
            ContextMenu.Items.Add(StringTable.GetString107());
            //edit sub item
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItems.Add(StringTable.GetString108());
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItems.Add(StringTable.GetString109());
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItems.Add(StringTable.GetString110());
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItems.Add(StringTable.GetString111());
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItems.Add(StringTable.GetString112());
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItems.Add(StringTable.GetString113());
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItems.Add(StringTable.GetString114());
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItems.Add(StringTable.GetString115());
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItems.Add(StringTable.GetString116());
            (ContextMenu.Items[6] as ToolStripMenuItem).DropDownItemClicked += new ToolStripItemClickedEventHandler(this.toolStripWithSubItems_ItemClicked);
            //command event
            ContextMenu.ItemClicked += new ToolStripItemClickedEventHandler(this.toolStrip_ItemClicked);
            PlotChart.ContextMenuStrip = ContextMenu;
        }

        private void chart_MouseMove(object sender, MouseEventArgs e)
        {
            double x = PlotChart.ChartAreas[0].AxisX.PixelPositionToValue(e.X);
            double y = PlotChart.ChartAreas[0].AxisY.PixelPositionToValue(e.Y);
            const double nearestDigit = 1;
            if (Math.Abs(x) > nearestDigit)
            {
                x = Math.Round(x, RoundDigits);
            }
            if (Math.Abs(y) > nearestDigit)
            {
                y = Math.Round(y, RoundDigits);
            }
        }

        /// <summary>
        /// Replacing PlotChart discards the previous chart object, and zeroing the Last* fields
        /// makes the new chart's interval start from its own data instead of an earlier chart's.
        /// </summary>
        private Chart InitializeData(IEnumerable<double> xData, IEnumerable<double> yData, SeriesChartType chartType, string chartTitle = "Chart", string chartAxisXTitle = "x", string chartAxisYTitle = "Frequency", string chartLegend = "", bool isShowPoint = true, bool isVisibleInLegend = true, bool chartAxisYShowMinorGridLines = false, ChartDashStyle borderDashStyle = ChartDashStyle.Solid)
        {
            PlotChart = new Chart();
            LastInterval = 0;
            LastMinimum = 0;
            LastMaximum = 0;
            // Passing null as the colour makes the first series use SeriesColor, not a GetColor
            // pick.
            var series = AddSeries(xData, yData, chartType, chartLegend, isShowPoint, isVisibleInLegend, null, borderDashStyle);
            // The area is built and its interval set before it is added to the chart, so
            // SetMinorInterval sees a ChartArea whose X bounds were not set by earlier series.
            var area = SetChartArea(xData.Count(), chartAxisXTitle, chartAxisYTitle, chartAxisYShowMinorGridLines, true, xData.Min(), xData.Max());
            var legend = SetLegend();

            // Titles[0] is the title every title edit and SetAxisColor later use.
            PlotChart.Titles.Add(chartTitle);
            PlotChart.Titles[0].Font = TitleFont;
            PlotChart.Titles[0].ForeColor = AxisColor;
            PlotChart.Series.Add(series);
            PlotChart.ChartAreas.Add(area);
            PlotChart.Legends.Add(legend);

            // Runs last so the chart already has its title, series, area and legend when it is
            // placed in the parent panel.
            InitializeChart();

            return PlotChart;
        }

        private Chart InitializeData(IEnumerable<string> xLabelData, IEnumerable<double> yData, SeriesChartType chartType, string chartTitle = "Chart", string chartAxisXTitle = "x", string chartAxisYTitle = "Frequency", string chartLegend = "", bool isShowPoint = true, bool isVisibleInLegend = true, bool chartAxisYShowMinorGridLines = false, ChartDashStyle borderDashStyle = ChartDashStyle.Solid)
        {
            PlotChart = new Chart();
            LastInterval = 0;
            LastMinimum = 0;
            LastMaximum = 0;
            var series = AddSeries(xLabelData, yData, chartType, chartLegend, isShowPoint, isVisibleInLegend, borderDashStyle: borderDashStyle);
            // hasXRange is false, so the axis interval comes from the label count, for example 30
            // labels giving an interval of 2.
            var area = SetChartArea(xLabelData.Count(), chartAxisXTitle, chartAxisYTitle, chartAxisYShowMinorGridLines, false, 0, 0);
            var legend = SetLegend();

            PlotChart.Titles.Add(chartTitle);
            PlotChart.Titles[0].Font = TitleFont;
            PlotChart.Titles[0].ForeColor = AxisColor;
            PlotChart.Series.Add(series);
            PlotChart.ChartAreas.Add(area);
            PlotChart.Legends.Add(legend);
            InitializeChart();

            return PlotChart;
        }

        /// <summary>
        /// Built from LegendEnabled and LegendFont at the time of the call and docked below the
        /// plot; text wraps past 50 characters.
        /// </summary>
        private Legend SetLegend()
        {
            return new Legend()
            {
                Enabled = LegendEnabled,
                Font = LegendFont,
                TextWrapThreshold = 50,
                IsTextAutoFit = true,
                Docking = Docking.Bottom
            };
        }

        /// <summary>
        /// Copies the current style fields onto a new area, makes every grid line dotted, and ends
        /// by setting the X interval from the data size or range.
        /// </summary>
        private ChartArea SetChartArea(int dataSize, string chartAxisXTitle = "x", string chartAxisYTitle = "Frequency", bool chartAxisYShowMinorGridLines = false, bool hasXRange = false, double minX = 0, double maxX = 0)
        {
            var area = new ChartArea();
            area.BackColor = AreaBackColor;
            area.AxisX.Title = chartAxisXTitle;
            area.AxisY.Title = chartAxisYTitle;
            area.AxisX.MajorGrid.Enabled = MajorGridXEnabled;
            area.AxisX.MinorGrid.Enabled = MinorGridXEnabled;
            area.AxisY.MajorGrid.Enabled = MajorGridYEnabled;
            area.AxisY.MinorGrid.Enabled = MinorGridYEnabled;
            area.AxisX.TitleFont = XTitleFont;
            area.AxisY.TitleFont = YTitleFont;
            area.AxisX.TitleForeColor = AxisColor;
            area.AxisY.TitleForeColor = AxisColor;
            area.AxisX.LineColor = AxisColor;
            area.AxisY.LineColor = AxisColor;
            area.AxisX.InterlacedColor = AxisColor;
            area.AxisY.InterlacedColor = AxisColor;
            area.AxisX.MajorTickMark.LineColor = GridColor;
            area.AxisX.MinorTickMark.LineColor = GridColor;
            area.AxisY.MajorTickMark.LineColor = GridColor;
            area.AxisY.MinorTickMark.LineColor = GridColor;
            area.AxisX.LabelStyle.ForeColor = AxisColor;
            area.AxisY.LabelStyle.ForeColor = AxisColor;
            area.AxisX.MinorGrid.LineColor = GridColor;
            area.AxisX.MajorGrid.LineColor = GridColor;
            area.AxisY.MinorGrid.LineColor = GridColor;
            area.AxisY.MajorGrid.LineColor = GridColor;
            area.AxisX.MinorGrid.LineDashStyle = ChartDashStyle.Dot;
            area.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            area.AxisY.MinorGrid.LineDashStyle = ChartDashStyle.Dot;
            area.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            SetMinorInterval(area, dataSize, hasXRange, minX, maxX);
            return area;
        }

        private void SetMinorInterval(ChartArea area, int dataSize, bool hasXRange = false, double minX = 0, double maxX = 0)
        {
            // Default interval of 1, so a categorical axis with up to 15 labels shows every label.
            double num = 1;
            var maxGridNum = 15;

            //string version
            //convert string x to double x
            if (!hasXRange)
            {
                if (dataSize > maxGridNum)
                {
                    // Spreads labels so at most about 15 gridlines appear; for example 40 labels
                    // give ceiling(40 / 15) = 3, showing every third label.
                    num = Convert.ToInt32(Math.Ceiling((dataSize * 1.0) / (1.0 * maxGridNum)));
                }
            }
            //double version
            //contain min and max of x data
            else
            {
                // A single point or constant X gives no usable span, so the area's own axis bounds
                // are used instead.
                if (minX == maxX)
                {
                    minX = area.AxisX.Minimum;
                    maxX = area.AxisX.Maximum;
                }
                // When an earlier series on this chart recorded a range, the new range is merged
                // with it; for example 0–50 then 20–100 gives 0–100.
                if (LastMinimum != LastMaximum)
                {
                    minX = Math.Min(minX, LastMinimum);
                    maxX = Math.Max(maxX, LastMaximum);
                }
                // If either bound is NaN the method returns before touching the axis, the Last*
                // fields or the interval.
                if (double.IsNaN(minX) || double.IsNaN(maxX))
                {
                    return;
                }
                area.AxisX.Minimum = minX;
                area.AxisX.Maximum = maxX;
                LastMinimum = minX;
                LastMaximum = maxX;
                // Aims for TargetTickCount steps; for example 0–100 gives 10, 0–37 gives 3.7 which
                // rounds to 4, and 0–3 gives 0.3 which stays fractional because it is not above
                // 0.5.
                num = (maxX - minX) / TargetTickCount;
                if (num > 0.5)
                {
                    num = Math.Round(num);
                }
                // The step is then passed through MathHelpers.RoundSignificant with the shared
                // IntervalDigits setting.
                num = MathHelpers.RoundSignificant(num, IntervalDigits);
            }
            // The interval never shrinks until a new chart is built. Adding a series with a narrow
            // range keeps the wider spacing set by an earlier, wider series. For example, a first
            // interval of 10 followed by a computed 2 stays at 10.
            num = Math.Max(num, LastInterval);
            LastInterval = num;
            // The same step drives the axis interval, label spacing, major grid and major tick
            // marks so they stay aligned.
            area.AxisX.Interval = num;
            area.AxisX.LabelStyle.Interval = num;
            area.AxisX.MajorGrid.Interval = num;
            area.AxisX.MajorTickMark.Interval = num;
        }

        /// <summary>
        /// Builds a detached Series; callers add it to the chart themselves. With no shared value
        /// the X and Y sequences are bound pairwise, otherwise points are added one by one.
        /// </summary>
        private Series AddSeries(IEnumerable<double> xData, IEnumerable<double> yData, SeriesChartType chartType, string legend = "", bool isShowPoint = true, bool isVisibleInLegend = true, Color? color = null, ChartDashStyle borderDashStyle = ChartDashStyle.Solid, double? shareValue = null, int alpha = 127)
        {
            var series = new Series();
            var c = color == null ? SeriesColor : (Color)color;
            series.Color = c;
            series.BorderWidth = SeriesBorderWidth;
            series.ChartType = chartType;
            if (shareValue == null)
            {
                series.Points.DataBindXY(xData, yData);
            }
            else
            {
                int total = xData.Count();
                double value = Convert.ToDouble(shareValue);
                // Each point carries two Y values, its own y and the shared value, which a Range
                // chart draws between.
                series.YValuesPerPoint = 2;
                for (int i = 0; i < total; i++)
                {
                    // x and y are read by position, so yData needs at least as many elements as
                    // xData.
                    series.Points.AddXY(xData.ElementAt(i), yData.ElementAt(i), value);
                    // Keeps the series colour's RGB but sets the alpha, so with the default 127
                    // each point is drawn about half transparent.
                    series.Points[i].Color = Color.FromArgb(alpha, c);
                }
            }
            series.ShadowOffset = ShadowOffset;
            series.ShadowColor = ShadowColor;
            series.ToolTip = StringTable.GetString50();
            series.LegendText = legend;
            series.IsVisibleInLegend = isVisibleInLegend;
            series.IsValueShownAsLabel = false;
            if (isShowPoint)
            {
                // Markers apply only to Line and Area charts; other chart types ignore isShowPoint
                // here.
                if (chartType == SeriesChartType.Line || chartType == SeriesChartType.Area)
                {
                    series.MarkerStyle = PointMarker;
                    series.MarkerColor = MarkerColor;
                    series.MarkerSize = 8;
                    series.MarkerBorderWidth = 2;
                    series.MarkerBorderColor = MarkerBorderColor;
                }
            }
            series.BorderDashStyle = borderDashStyle;
            return series;
        }

        /// <summary>
        /// Label variant: the strings are bound as X values, and it has no shared-value or alpha
        /// path.
        /// </summary>
        private Series AddSeries(IEnumerable<string> xLabelData, IEnumerable<double> yData, SeriesChartType chartType, string legend = "", bool isShowPoint = true, bool isVisibleInLegend = true, Color? color = null, ChartDashStyle borderDashStyle = ChartDashStyle.Solid)
        {
            Series series = new Series();
            var c = color == null ? SeriesColor : (Color)color;
            series.ChartType = chartType;
            series.Points.DataBindXY(xLabelData, yData);
            series.ShadowOffset = ShadowOffset;
            series.ShadowColor = ShadowColor;
            series.Color = c;
            series.BorderWidth = SeriesBorderWidth;
            series.ToolTip = StringTable.GetString50();
            series.LegendText = legend;
            series.IsVisibleInLegend = isVisibleInLegend;
            series.IsValueShownAsLabel = false;
            if (isShowPoint)
            {
                if (chartType == SeriesChartType.Line || chartType == SeriesChartType.Area)
                {
                    series.MarkerStyle = PointMarker;
                    series.MarkerColor = MarkerColor;
                    series.MarkerSize = 8;
                    series.MarkerBorderWidth = 2;
                    series.MarkerBorderColor = MarkerBorderColor;
                }
            }
            series.BorderDashStyle = borderDashStyle;
            return series;
        }

        /// <summary>
        /// Text of the clicked top-level item is lower-cased and compared with string table
        /// entries; an item that matches none of them does nothing.
        /// </summary>
        private void toolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Text.ToLower() == StringTable.GetString117())
            {
                ContextMenu.Close();
                // Passing true makes the chart show the print dialog before printing.
                PlotChart.Printing.Print(true);
            }
            else if (e.ClickedItem.Text.ToLower() == StringTable.GetString118())
            {
                ContextMenu.Close();
                ImageExtensions.SaveControlImage(PlotChart, StringTable.GetString119(), true, true);
            }
            else if (e.ClickedItem.Text.ToLower() == StringTable.GetString120())
            {
                ContextMenu.Close();
                OpenShowControl();
            }
        }

        /// <summary>
        /// Shows the chart in a separate maximized window; CloneTo fills the panel with a new
        /// ChartView, which has its own context menu and fields.
        /// </summary>
        private void OpenShowControl()
        {
            Form form = new Form();
            form.StartPosition = FormStartPosition.CenterScreen;
            form.WindowState = FormWindowState.Maximized;
            Panel panel = new Panel();
            panel.Dock = DockStyle.Fill;
            form.Controls.Add(panel);
            CloneTo(panel);
            form.Icon = null;
            // Clearing the controls on closing detaches the panel and the cloned chart from the
            // form before it goes away.
            form.FormClosing += OnHostFormClosing;
            form.Show();
        }

        /// <summary>
        /// Cycles through 13 colours; because ColorIndex is raised first, calls return Red, Green,
        /// Orange and so on, and Blue only on the 13th call when 13 % 13 = 0.
        /// </summary>
        private Color GetColor()
        {
            ColorIndex++;
            Color[] colors = new Color[] { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Violet, Color.Brown, Color.Crimson, Color.Magenta, Color.Gold, Color.Yellow, Color.Pink, Color.Navy, Color.MintCream };
            return colors[ColorIndex % colors.Length];
        }

        /// <summary>
        /// Same colours as GetColor in the same order, but starting at Blue at index 0 and with no
        /// shared counter.
        /// </summary>
        public static Color[] GetPalette()
        {
            return new Color[] { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Violet, Color.Brown, Color.Crimson, Color.Magenta, Color.Gold, Color.Yellow, Color.Pink, Color.Navy, Color.MintCream };
        }

        public ChartView CloneTo(Control parentPanel)
        {
            string[] skippedNames = new string[] { StringTable.GetString121(), StringTable.GetString122() };
            PropertyInfo[] properties = typeof(ChartView).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            ChartView clone = Activator.CreateInstance<ChartView>();
            foreach (PropertyInfo property in properties)
            {
                if (!property.Name.Equals(StringTable.GetString123()) && property.CanWrite && property.CanRead && !skippedNames.Contains(property.Name))
                {
                    property.SetValue(clone, property.GetValue(PlotChart, null), null);
                }
            }
            // The colour fields are set directly on the clone so its later Set* edits and rebuilds
            // start from this chart's colours.
            clone.ChartBackColor = ChartBackColor;
            clone.AreaBackColor = AreaBackColor;
            clone.SeriesColor = SeriesColor;
            clone.AxisColor = AxisColor;
            // The clone gets a new Chart, and the loops below add this chart's existing ChartArea,
            // Series, Legend and Title objects to it.
            clone.PlotChart = new Chart();
            clone._parentPanel = parentPanel;
            int seriesCount = PlotChart.Series.Count;
            int areaCount = PlotChart.ChartAreas.Count;
            for (int i = 0; i < areaCount; i++)
            {
                clone.PlotChart.ChartAreas.Add(PlotChart.ChartAreas[i]);
            }
            for (int i = 0; i < seriesCount; i++)
            {
                clone.PlotChart.Series.Add(PlotChart.Series[i]);
            }
            int legendCount = PlotChart.Legends.Count;
            for (int i = 0; i < legendCount; i++)
            {
                clone.PlotChart.Legends.Add(PlotChart.Legends[i]);
            }
            int titleCount = PlotChart.Titles.Count;
            for (int i = 0; i < titleCount; i++)
            {
                // With several titles the clone's chartTitle ends as the text of the last one.
                clone.chartTitle = PlotChart.Titles[i].Text;
                clone.PlotChart.Titles.Add(PlotChart.Titles[i]);
            }
            // Places the clone's chart into parentPanel and builds the clone's tooltip and context
            // menu, so edits made in the popup window go through the clone.
            clone.InitializeChart();
            return clone;
        }

        /// <summary>
        /// Empties the closing form's control collection so the hosted panel is no longer one of
        /// its children.
        /// </summary>
        public void OnHostFormClosing(object sender, EventArgs e)
        {
            ((Form)sender).Controls.Clear();
        }

        public void OnToolTipText(object sender, ToolTipEventArgs e)
        {
            // Only a missing or placeholder tooltip is replaced, and only while this chart's
            // context menu is still alive.
            if (e.Text == null || e.Text.Trim() == StringTable.GetString3())
            {
                if (ContextMenu != null && !ContextMenu.IsDisposed)
                {
                    e.Text = StringTable.GetString124();
                }
            }
        }

        /// <summary>
        /// Closes the menu, then dispatches by comparing the clicked text with each sub-item's
        /// text; positions 0 to 8 follow the order the sub-items were added in InitializeChart.
        /// </summary>
        private void toolStripWithSubItems_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ContextMenu.Close();
            var obj = (sender as ToolStripMenuItem);
            var clickedItem = e.ClickedItem;
            PopupDialog formObj = new PopupDialog(null);
            var fontSizeTitle = StringTable.GetString125();
            // Items 0, 1 and 2 open the same text-plus-size dialog for the chart title, X axis
            // title and Y axis title; the last string argument is the type key chartTitle_Click
            // checks to know which one to change.
            if (clickedItem.Text == obj.DropDownItems[0].Text)
            {
                PopupDialog.InputType[] inputTypes = new PopupDialog.InputType[] {
                    PopupDialog.InputType.TEXT,
                    PopupDialog.InputType.COMBO
                };
                string[] predefinedValues = new string[]{
                    PlotChart.Titles[0].Text,
                    fontSizeTitle,
                };
                Dictionary<int, string> indexDict = new Dictionary<int, string>();
                // Entry 1 preselects the current font size in the combo, for example "11" for the
                // default title font.
                indexDict[1] = PlotChart.Titles[0].Font.Size.ToString();
                formObj.ShowInputDialog(new string[] { StringTable.GetString126(), StringTable.GetString127() }, inputTypes, StringTable.GetString128(), predefinedValues, StringTable.GetString129(), StringTable.GetString130(), new EventHandler(chartTitle_Click), null, StringTable.GetString131(), indexDict);
            }
            else if (clickedItem.Text == obj.DropDownItems[1].Text)
            {
                PopupDialog.InputType[] inputTypes = new PopupDialog.InputType[] {
                    PopupDialog.InputType.TEXT,
                    PopupDialog.InputType.COMBO
                };
                string[] predefinedValues = new string[]{
                    PlotChart.ChartAreas[0].AxisX.Title,
                    fontSizeTitle,
                };
                Dictionary<int, string> indexDict = new Dictionary<int, string>();
                indexDict[1] = PlotChart.ChartAreas[0].AxisX.TitleFont.Size.ToString();
                formObj.ShowInputDialog(new string[] { StringTable.GetString132(), StringTable.GetString127() }, inputTypes, StringTable.GetString133(), predefinedValues, StringTable.GetString129(), StringTable.GetString130(), new EventHandler(chartTitle_Click), null, StringTable.GetString134(), indexDict);
            }
            else if (clickedItem.Text == obj.DropDownItems[2].Text)
            {
                PopupDialog.InputType[] inputTypes = new PopupDialog.InputType[] {
                    PopupDialog.InputType.TEXT,
                    PopupDialog.InputType.COMBO
                };
                string[] predefinedValues = new string[]{
                    PlotChart.ChartAreas[0].AxisY.Title,
                    fontSizeTitle,
                };
                Dictionary<int, string> indexDict = new Dictionary<int, string>();
                indexDict[1] = PlotChart.ChartAreas[0].AxisY.TitleFont.Size.ToString();
                formObj.ShowInputDialog(new string[] { StringTable.GetString135(), StringTable.GetString127() }, inputTypes, StringTable.GetString136(), predefinedValues, StringTable.GetString129(), StringTable.GetString130(), new EventHandler(chartTitle_Click), null, StringTable.GetString137(), indexDict);
            }
            else if (clickedItem.Text == obj.DropDownItems[3].Text)
            {
                // Items 3, 4, 5 and 7 use a ColorDialog and change nothing when the user cancels.
                ColorDialog myDialog = new ColorDialog();
                if (myDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SetAxisColor(myDialog.Color);
                }
                return;
            }
            else if (clickedItem.Text == obj.DropDownItems[4].Text)
            {
                ColorDialog myDialog = new ColorDialog();
                if (myDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SetSeriesColor(myDialog.Color);
                }
                return;
            }
            else if (clickedItem.Text == obj.DropDownItems[5].Text)
            {
                ColorDialog myDialog = new ColorDialog();
                if (myDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SetBackColor(myDialog.Color);
                }
                return;
            }
            else if (clickedItem.Text == obj.DropDownItems[6].Text)
            {
                PopupDialog.InputType[] inputTypes = new PopupDialog.InputType[] {
                    PopupDialog.InputType.CHECK,
                    PopupDialog.InputType.CHECK,
                    PopupDialog.InputType.CHECK,
                    PopupDialog.InputType.CHECK
                };
                // The four check boxes are listed as minor X, major X, minor Y, major Y, the same
                // order chartGridLine_Click reads them back in.
                string[] predefinedValues = new string[] { StringTable.GetString138(), StringTable.GetString139(), StringTable.GetString140(), StringTable.GetString141() };
                Dictionary<int, string> indexDict = new Dictionary<int, string>();
                indexDict[0] = MinorGridXEnabled.ToString();
                indexDict[1] = MajorGridXEnabled.ToString();
                indexDict[2] = MinorGridYEnabled.ToString();
                indexDict[3] = MajorGridYEnabled.ToString();
                formObj.ShowInputDialog(new string[] { StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3() }, inputTypes, StringTable.GetString142(), predefinedValues, StringTable.GetString129(), StringTable.GetString130(), new EventHandler(chartGridLine_Click), null, null, indexDict);
                return;
            }
            else if (clickedItem.Text == obj.DropDownItems[7].Text)
            {
                ColorDialog myDialog = new ColorDialog();
                if (myDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SetGridColor(myDialog.Color);
                }
                return;
            }
            else if (clickedItem.Text == obj.DropDownItems[8].Text)
            {
                // Builds one check input for the legend plus one text input per series, so a chart
                // with 2 series gets 3 inputs, each text prefilled with that series' LegendText.
                var dataCount = PlotChart.Series.Count;
                List<PopupDialog.InputType> inputTypes = new List<PopupDialog.InputType>();
                inputTypes.Add(PopupDialog.InputType.CHECK);
                List<string> predefinedValues = new List<string>();
                predefinedValues.Add(StringTable.GetString143());
                Dictionary<int, string> indexDict = new Dictionary<int, string>();
                indexDict[0] = LegendEnabled.ToString();

                List<string> labelTexts = new List<string>();
                labelTexts.Add(StringTable.GetString3());
                for (int i = 0; i < dataCount; i++)
                {
                    var count = i + 1;
                    labelTexts.Add(StringTable.GetString144() + count.ToString() + StringTable.GetString145());
                    inputTypes.Add(PopupDialog.InputType.TEXT);
                    predefinedValues.Add(PlotChart.Series[i].LegendText);
                }
                formObj.ShowInputDialog(labelTexts.ToArray(), inputTypes.ToArray(), StringTable.GetString146(), predefinedValues.ToArray(), StringTable.GetString129(), StringTable.GetString130(), new EventHandler(chartLegend_Click), null, null, indexDict);
            }
        }

        //edit chart title
        private void chartTitle_Click(object sender, EventArgs e)
        {
            // The dialog's button carries a dictionary in its Tag holding the input controls, a
            // text box then a combo box, plus the type key set when the dialog was opened.
            Dictionary<string, object> dict = (Dictionary<string, object>)((Button)sender).Tag;
            object[] controls = (object[])dict[StringTable.GetString147()];
            TextBox textbox = (TextBox)controls[0];
            ComboBox combobox = (ComboBox)controls[1];
            string type = dict[StringTable.GetString148()].ToString();
            int size = 0;
            // A size that is not a whole number, such as "10.5", leaves size at 0, so the text
            // still changes but the font does not.
            int.TryParse(combobox.Text, out size);
            if (type == StringTable.GetString131())
            {
                SetTitle(textbox.Text);
            }
            else if (type == StringTable.GetString134())
            {
                SetAxisXTitle(textbox.Text);
            }
            else if (type == StringTable.GetString137())
            {
                SetAxisYTitle(textbox.Text);
            }
            if (size > 0)
            {
                // The new font always takes TitleFont's family, even for axis titles; for example
                // "14" gives a 14-point font in that family.
                Font font = new Font(TitleFont.FontFamily, Convert.ToInt32(combobox.Text));
                if (type == StringTable.GetString131())
                {
                    SetTitleFont(font);
                }
                else if (type == StringTable.GetString134())
                {
                    SetAxisXTitleFont(font);
                }
                else if (type == StringTable.GetString137())
                {
                    SetAxisYTitleFont(font);
                }
            }
        }


        //edit grid
        private void chartGridLine_Click(object sender, EventArgs e)
        {
            // The controls arrive in the order the grid dialog listed them, so index 0 is minor X
            // and index 3 is major Y.
            Dictionary<string, object> dict = (Dictionary<string, object>)((Button)sender).Tag;
            object[] controls = (object[])dict[StringTable.GetString147()];
            CheckBox minorX = (CheckBox)controls[0];
            CheckBox majorX = (CheckBox)controls[1];
            CheckBox minorY = (CheckBox)controls[2];
            CheckBox majorY = (CheckBox)controls[3];
            SetMinorGridX(minorX.Checked);
            SetMajorGridX(majorX.Checked);
            SetMinorGridY(minorY.Checked);
            SetMajorGridY(majorY.Checked);
        }

        //edit legend
        private void chartLegend_Click(object sender, EventArgs e)
        {
            Dictionary<string, object> dict = (Dictionary<string, object>)((Button)sender).Tag;
            object[] controls = (object[])dict[StringTable.GetString147()];
            CheckBox hasLegend = (CheckBox)controls[0];
            SetChartLegend(hasLegend.Checked);
            // controls[0] is the legend check box and controls[i + 1] holds the text for series i;
            // with 3 series there are 4 controls and the loop runs for i = 0, 1 and 2.
            var dataCount = controls.Count();
            if (dataCount > 1)
            {
                for (int i = 0; i < dataCount - 1; i++)
                {
                    PlotChart.Series[i].LegendText = ((TextBox)controls[i + 1]).Text;
                }
            }
        }
    }
}
