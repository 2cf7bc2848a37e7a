/*
 * Checks how GraphBuilder turns typed text into plot elements, and how the chart renderer shades
 * an inequality line. A function plots one curve over the visible x range. A strict inequality
 * that is not solved for one variable becomes a dashed contour shader shaded on the greater side.
 * Text that does not parse gives no equation. For both the less and greater symbols, the shading
 * bar's two y ends differ.
 */
using System.Collections.Generic;
using AiChat;
using SkiaSharp;
using Xunit;

namespace Tests.Charts
{
    public class GraphBuilderTests
    {
        [Fact]
        public void A_typed_function_plots_its_curve_over_the_visible_x_range()
        {
            // The builder starts with both axes at -6 to 6.
            GraphBuilder builder = new GraphBuilder();

            builder.AddEquation("x^2");

            // The curve's corners are taken after plotting, so they reflect the x² values over x
            // from −6 to 6.
            SKPoint min = builder.Plot.GetMinCorner();
            SKPoint max = builder.Plot.GetMaxCorner();
            Assert.Single(builder.Plot.Elements());
            Assert.Equal(-6f, min.X, 3);
            Assert.Equal(6f, max.X, 3);
            // The lowest value, 0, is at x = 0, and the highest is 6² = 36 at either edge.
            Assert.Equal(0f, min.Y, 3);
            Assert.Equal(36f, max.Y, 2);
        }

        [Fact]
        public void A_strict_inequality_is_drawn_dashed_and_shaded_above()
        {
            GraphBuilder builder = new GraphBuilder();

            builder.AddEquation("2x+1>0");

            // Not solved for a lone variable, so it is drawn as the zero contour of 2x+1.
            App.Charts.Functions.ContourShader shader = Assert.IsType<App.Charts.Functions.ContourShader>(builder.Plot.Elements()[0]);
            // The ">" in the text maps to the GreaterThan shading direction.
            Assert.Equal(Welnora.Graph.GraphShadeDirection.GreaterThan, shader.ShadeDirection());
            // The dash pattern alternates on and off runs, each equal to the builder's DashLength.
            Assert.Equal(new float[] { builder.DashLength, builder.DashLength }, shader.DashPattern());
        }

        [Fact]
        public void Text_that_is_no_formula_gives_no_equation()
        {
            // "2+*" has an operator with no operand after it, so no equation, function or relation
            // comes out of it.
            ChangeTracker tracker = new ChangeTracker("2+*");

            Assert.Null(tracker.GetEquation());
            Assert.False(tracker.IsFunction());
            Assert.False(tracker.IsRelation());
        }

        // A vertical line has no y values of its own; its shading runs the chart's full height.
        [Fact]
        public void A_vertical_inequality_line_is_shaded_over_the_whole_height()
        {
            foreach (string separator in new[] { App.Controls.MathHelpers.LessSymbol, App.Controls.MathHelpers.GreaterSymbol })
            {
                App.Controls.ChartView chart = new App.Controls.ChartView();
                // The chart first gets a two-point line series, so the range bar is added to a
                // populated chart.
                chart.ShowCategorical(new System.Windows.Forms.Panel(), new double[] { 0, 1 }, new double[] { 0, 1 }, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line);

                // Each call passes one separator and one value pair, with an x range of −4 to 4.
                App.Controls.ChartRenderer.PlotRangeBars(ref chart, new List<string> { separator }, new List<double[]> { new double[] { 2, -10 } }, new List<double[]> { new double[0] }, -4, 4);

                // The series added last holds the shading; its first point's two y values must
                // differ, so the bar has height.
                double[] range = chart.PlotChart.Series[chart.PlotChart.Series.Count - 1].Points[0].YValues;
                Assert.NotEqual(range[0], range[1]);
            }
        }
    }
}
