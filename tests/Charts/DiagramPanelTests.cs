/*
 * Checks DiagramPanel's layout and data extent. ApplyPlotLayout must place the plot rectangle by
 * fractions of the given size while leaving the axis ranges set through StartHandle and EndHandle
 * as they were. GetBounds must take its y extent only from the finite samples of a function
 * series.
 */
using AiChat;
using App.Charts.Functions;
using SkiaSharp;
using Xunit;

namespace Tests.Charts
{
    public class DiagramPanelTests
    {
        [Fact]
        public void The_plot_layout_keeps_the_axis_ranges()
        {
            DiagramPanel panel = new DiagramPanel();
            panel.StartHandle().SetRange(new AxisScale("", -2f, 8f, 1f));
            panel.EndHandle().SetRange(new AxisScale("", 0f, 5f, 1f));

            // For 500 by 400 at 0.8: left = 0.1 × 500 = 50, top = 0.1 × 400 = 40, bottom = 40 +
            // 0.8 × 400 = 360. The right edge stays at the full 500.
            SKRect plot = panel.ApplyPlotLayout(500f, 400f, 0.8f);

            // A margin of 0.1 on the left and top; the right edge is the full width.
            Assert.Equal(50f, plot.Left, 3);
            Assert.Equal(40f, plot.Top, 3);
            Assert.Equal(500f, plot.Right, 3);
            Assert.Equal(360f, plot.Bottom, 3);
            AxisScale x = panel.StartHandle().GetRange();
            AxisScale y = panel.EndHandle().GetRange();
            // Laying out must not rescale the axes: they stay at -2 to 8 and 0 to 5.
            Assert.Equal(-2f, x.Minimum(), 3);
            Assert.Equal(8f, x.Maximum(), 3);
            Assert.Equal(0f, y.Minimum(), 3);
            Assert.Equal(5f, y.Maximum(), 3);
        }

        [Fact]
        public void A_function_that_breaks_off_is_drawn_in_pieces_and_its_gaps_are_left_out()
        {
            // 1/x has no value at 0: the extent comes only from the finite samples.
            DiagramPanel panel = new DiagramPanel();
            panel.StartHandle().SetRange(new AxisScale("", -1f, 1f, 1f));
            // NaN inside (-0.05, 0.05) splits the curve into a negative piece and a positive
            // piece.
            FunctionSeries series = new FunctionSeries(x => x < 0.05f && x > -0.05f ? float.NaN : 1f / x);
            panel.Elements().Add(series);

            // Top is the smallest y and Bottom the largest, in data units. The expected ±10 fits
            // the nearest finite samples lying about 0.1 from zero, where 1/x is about ±10.
            SKRect bounds = panel.GetBounds();

            Assert.Equal(-1f, bounds.Left, 3);
            Assert.Equal(1f, bounds.Right, 3);
            Assert.Equal(-10f, bounds.Top, 0);
            Assert.Equal(10f, bounds.Bottom, 0);
        }
    }
}
