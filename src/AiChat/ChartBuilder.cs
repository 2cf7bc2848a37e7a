using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App.Charts.Axes;
using App.Charts.Functions;
using SkiaSharp;

namespace AiChat
{
    /// <summary>
    /// Builds a chart of labelled values, or a histogram, into one chart panel and renders it to
    /// a bitmap.
    /// </summary>
    class ChartBuilder
    {
        private DiagramPanel plot = new DiagramPanel();

        public DiagramPanel Plot
        {
            get { return this.plot; }
        }

        public ChartBuilder()
        {
            this.plot.ApplyTheme(true);
        }

        public void SetLabelFont(string fontFamily, int textSize = 16, int titleSize = 18)
        {
            this.plot.Plot().PrimaryTypeface(SKTypeface.FromFamilyName(fontFamily, SKFontStyle.Normal));
            this.plot.Plot().PrimaryFontSize(textSize);
            this.plot.Plot().SecondaryTypeface(SKTypeface.FromFamilyName(fontFamily, SKFontStyle.Bold));
            this.plot.Plot().SecondaryFontSize(titleSize);
        }

        /// <summary>
        /// Draws the values against the positions 1, 2, 3 and so on, each position labelled with
        /// its label. The chart type names are hidden strings here, so every type is drawn the
        /// same way, with the type as the legend text.
        /// </summary>
        public void SetData(string type, List<string> labels, List<string> data)
        {
            List<float> values = data.Select(value => Convert.ToSingle(value.Trim(), CultureInfo.InvariantCulture)).ToList();
            List<float> positions = Enumerable.Range(1, values.Count).Select(position => (float)position).ToList();
            ScatterSeries series = new ScatterSeries(positions, values);
            series.LineColor(PaletteLookup.GetColor(0));
            series.Text(type);
            this.plot.Elements().Add(series);
            this.plot.StartHandle().SetRange(AxisScale.CreateNice(0f, values.Count + 1, values.Count + 1, true));
            this.plot.StartHandle().SetLabels(positions, labels.Select(label => label.Trim()).ToList());
            this.plot.EndHandle().SetRange(AxisScale.CreateNice(Math.Min(0f, values.Min()), values.Max(), 10f, true));
        }

        /// <summary>
        /// Counts the values into the given number of equal bins; both axes are fitted to the
        /// bars.
        /// </summary>
        public void PlotHistogram(List<double> values, int bins)
        {
            this.plot.Elements().Add(new HistogramSeries(values, bins));
            SKRect bounds = this.plot.GetBounds();
            this.plot.StartHandle().SetRange(AxisScale.CreateNice(bounds.Left, bounds.Right, 10f, true));
            this.plot.EndHandle().SetRange(AxisScale.CreateNice(Math.Min(0f, bounds.Top), bounds.Bottom, 10f, true));
        }

        public SKBitmap RenderBitmap(int width, int height)
        {
            // As in GraphBuilder, the layout is fitted 28 pixels smaller than the bitmap.
            float margin = 28f;
            SKRect bounds = this.plot.ApplyPlotLayout(width - margin, height - margin, 0.8f);
            return this.plot.RenderBitmap(bounds, width, height, 1f);
        }
    }
}
