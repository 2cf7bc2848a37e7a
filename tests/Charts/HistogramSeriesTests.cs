/*
 * Checks HistogramSeries binning. Bins have equal widths from the minimum to the maximum, and the
 * maximum is counted in the last bin. BinData with no values keeps the earlier bins.
 */
using System.Collections.Generic;
using AiChat;
using App.Charts.Axes;
using SkiaSharp;
using Xunit;

namespace Tests.Charts
{
    public class HistogramSeriesTests
    {
        [Fact]
        public void Values_fall_into_equal_bins_and_the_maximum_into_the_last()
        {
            // 0 to 10 in 5 bins of width 2.
            HistogramSeries series = new HistogramSeries(new List<double> { 0, 1, 2, 3.9, 10, 10 }, 5);

            Assert.Equal(2f, series.BinWidth(), 5);
            // 0 and 1 fall in [0,2) and 2 and 3.9 in [2,4). The next two bins stay empty, and both
            // 10s go into the last bin instead of past it.
            Assert.Equal(new[] { 2, 2, 0, 0, 2 }, series.Counts());
            // The bounds run across the value range on x, and from 0 up to the highest count, 2,
            // on y.
            SKRect bounds = series.GetBounds5(new AxisScale());
            Assert.Equal(0f, bounds.Left);
            Assert.Equal(10f, bounds.Right);
            Assert.Equal(0f, bounds.Top);
            Assert.Equal(2f, bounds.Bottom);
        }

        [Fact]
        public void No_values_leave_the_earlier_bins()
        {
            HistogramSeries series = new HistogramSeries(new List<double> { 1, 2, 3 }, 2);

            series.BinData(new List<double>(), 4);

            Assert.Equal(2, series.BinCount());
            // These are still the bins of 1, 2, 3, of width 1: the first holds 1, the second 2 and
            // the maximum 3.
            Assert.Equal(new[] { 1, 2 }, series.Counts());
        }
    }
}
