/*
 * Plots equations into a ChartView and, in the plain case, also gathers the plotted values into a
 * DataTable rendered as a markup table. RenderChart draws one line per equation. RenderStyledChart
 * gives inequalities dash styles, turns equations of the form variable = constant into vertical
 * lines through PlotReferenceLines, and shades sides with Range series through PlotRangeBars,
 * keeping three index-aligned lists for that second pass. PlotFunctionWithTangent draws a curve,
 * its tangent at a point, the point and a rise/run triangle, and returns working lines plus an
 * answer. AddDataColumn grows the table one column at a time, and its first call creates the rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;




namespace App.Controls
{
    /// <summary>
    /// Provides a utility class for drawing graphs, handling chart data, and managing chart-related operations for a specific control.
    /// </summary>
    class ChartRenderer
    {
     /// <summary>
     /// SampleMax is declared before SampleValues because static field initialisers run in textual
     /// order; moved below it, SampleValues would be built with an upper bound of 0.
     /// </summary>
     public static int SampleMax = 5000;
       /// <summary>
       /// Built once at type initialisation over 0 to SampleMax with a zero count and a step of
       /// 100, in the same argument order (lower, upper, count, step) that PlotFunctionWithTangent
       /// uses.
       /// </summary>
       public static List<double> SampleValues = MathHelpers.LinearSpace(0, SampleMax, 0, 100.0);
       public static int SampleCount = 500;
       /// <summary>
       /// Decimal places for table cells after the first column, for the tangent's slope and
       /// intercept, and for the plotted point and rise/run labels.
       /// </summary>
       public static int RoundDigits = 4;
       public static int DefaultSampleSteps = 100;
       /// <summary>
       /// Half-width of the fallback window in PlotFunctionWithTangent: a point of 3 gives the
       /// range −7 to 13, sampled DefaultSampleSteps times.
       /// </summary>
       public static int DefaultRange = 10;
       public static double Epsilon = 0.0000001;
       /// <summary>
       /// Fraction of each bound's magnitude added outwards before vertical lines and range shading
       /// are drawn: maxY 4 becomes 6 and minY −2 becomes −3, while a bound of exactly 0 stays 0.
       /// </summary>
       public static double PaddingRatio = 0.5;

       
      /// <summary>
      /// Builds the chart on host and returns a one-item list holding the markup table. Table
      /// columns come in the order index, then for each equation its x column (while an x array
      /// exists for it) and its y column.
      /// </summary>
      public static List<string> RenderChart(Control host, Equation[] equations, List<double[]> xValues, int rowCount)
      {
       List<string> result = new List<string>();
       ChartView chart = new ChartView();
       chart.BorderlineWidth = 1;
       chart.BorderlineColor = System.Drawing.Color.White;
       System.Windows.Forms.DataVisualization.Charting.SeriesChartType chartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
       int equationCount = equations.Length;
       DataTable table = new DataTable();
       // Index column from 1 to rowCount; as the first column it creates the table's rows, so
       // rowCount fixes how many rows later columns can fill.
       double[] indices = MathHelpers.LinearSpace(1.0, rowCount, 0, 1.0).ToArray();
       AddDataColumn(ref table, StringTable.sxy(), indices);
       int xCount = xValues.Count;
       for (int i = 0; i < equationCount; i++)
       {
        // The x column takes its name from the first variable of the first equation's right side,
        // or from a StringTable default when that side has none.
        List<string> firstVariables = equations[0].RightSide.GetVariableNames();
        string xName = StringTable.GetString39();
        if (firstVariables.Count > 0)
        {
         xName = firstVariables[0];
        }
        // Equations beyond the supplied x arrays reuse the last one: with 3 equations and 2
        // arrays, the third uses xValues[1] and adds no further x column.
        double[] xs = xValues[Math.Min(i, xCount - 1)];
        if (i < xCount)
        {
         // A single x array gets the bare variable name, while several get a numbered suffix so
         // the DataTable column names stay distinct, since Columns.Add throws on a duplicate name.
         if (xCount == 1)
         {
          AddDataColumn(ref table, xName, xs);
         }
         else
         {
          AddDataColumn(ref table, xName + StringTable.sxz() + (i + 1).ToString(), xs);
         }
        }
        Equation equation = equations[i];
        double[] ys = equation.EvaluateAt(xs);
        string axisName = StringTable.GetString39();
        List<string> variables = equation.RightSide.GetVariableNames();
        if (variables.Count > 0)
        {
         axisName = variables[0];
        }
        string leftText = equation.LeftSide.ToString();
        string equationText = equation.ToString();
        string title = StringTable.GetString3();
        if (xCount == 0)
        {
         AddDataColumn(ref table, equation.ToString(), ys);
        }
        else
        {
         AddDataColumn(ref table, StringTable.sya() + (i + 1).ToString() + StringTable.sub() + equation.ToString(), ys);
        }
        // The first equation creates the chart through ShowCategorical with the title and axis
        // texts, and every later one is overlaid with AddSeries.
        if (i == 0)
        {
         chart.ShowCategorical(host, xs, ys, chartType, title, axisName, leftText, equationText, false, true, false, System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid);
        }
        else
        {
         chart.AddSeries(xs, ys, chartType, equationText, false, true, null, 2, 1, System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid, null, 127);
        }
       }
       result.Add(MarkupBuilder.ToMarkupTable(table, StringTable.spw(), StringTable.spw()));
       return result;
      }

      /// <summary>
      /// Returns an empty list unless includeTable is set, so the chart is the output. Each
      /// equation adds one entry to separators, xValueSets and yValueSets, which lets PlotRangeBars
      /// match them by index.
      /// </summary>
      public static List<string> RenderStyledChart(Control host, Equation[] equations, List<double[]> xValues, int rowCount, double lowerBound, double upperBound, string variableName, Dictionary<string, string> labels)
      {
       List<string> result = new List<string>();
       ChartView chart = new ChartView();
       chart.BorderlineWidth = 1;
       chart.BorderlineColor = System.Drawing.Color.White;
       int equationCount = equations.Length;
       DataTable table = new DataTable();
       List<double[]> yValueSets = new List<double[]>();
       List<double[]> xValueSets = new List<double[]>();
       List<string> separators = new List<string>();
       List<Equation> verticalEquations = new List<Equation>();
       double maxY = 0;
       double minY = 0;
       bool includeTable = false;
       List<double> verticalPositions = new List<double>();
       List<System.Windows.Forms.DataVisualization.Charting.ChartDashStyle> verticalStyles = new List<System.Windows.Forms.DataVisualization.Charting.ChartDashStyle>();
       double[] indices = MathHelpers.LinearSpace(1.0, rowCount, 0, 1.0).ToArray();
       if (includeTable)
       {
        AddDataColumn(ref table, StringTable.sxy(), indices);
       }
       int xCount = xValues.Count;
       int plotted = 0;
       for (int i = 0; i < equationCount; i++)
       {
        double[] xs = xValues[Math.Min(i, xCount - 1)];
        if (includeTable && i < xCount)
        {
         if (xCount == 1)
         {
          AddDataColumn(ref table, variableName, xs);
         }
         else
         {
          AddDataColumn(ref table, variableName + StringTable.sxz() + (i + 1).ToString(), xs);
         }
        }
        Equation equation = equations[i];
        string separator = equation.separator;
        separators.Add(separator);
        // Separators containing EqualSymbol draw a solid line and all others a dashed one, for
        // curves and vertical lines alike.
        System.Windows.Forms.DataVisualization.Charting.ChartDashStyle dashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
        if (separator.Contains(MathHelpers.EqualSymbol))
        {
         dashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
        }
        // An equation whose left side reads exactly as variableName, such as x = 3 with
        // variableName x, becomes a vertical line. Its right side is evaluated with no variable
        // values, so it must be constant.
        if (equation.LeftSide.ToString() == variableName)
        {
         double position = equation.RightSide.Clone().Evaluate(null);
         verticalPositions.Add(position);
         verticalStyles.Add(dashStyle);
         verticalEquations.Add(equation);
         // The x pair runs from the line to lowerBound for separators containing LessSymbol and to
         // upperBound otherwise. The empty y array keeps the lists aligned and is filled in by
         // PlotRangeBars, and continue leaves minY, maxY and plotted untouched.
         xValueSets.Add(separator.Contains(MathHelpers.LessSymbol) ? new double[] {position, lowerBound} : new double[] { position, upperBound });
         yValueSets.Add(new double[0]);
         continue;
        }
        double[] ys = equation.EvaluateAt(xs);
        yValueSets.Add(ys);
        xValueSets.Add(xs);
        // i == 0 seeds the y range from the first curve; when the first equation is a vertical
        // line the seeds stay 0, so the range then always includes 0. Enumerable.Max and Min throw
        // if ys is empty.
        if (i == 0)
        {
         maxY = System.Linq.Enumerable.Max(ys);
         minY = System.Linq.Enumerable.Min(ys);
        }
        else
        {
         maxY = System.Math.Max(maxY, System.Linq.Enumerable.Max(ys));
         minY = System.Math.Min(minY, System.Linq.Enumerable.Min(ys));
        }
        equation.LeftSide.ToString();
        string legendText = MarkupBuilder.ApplyReplacements(equation.ToString(), MarkupBuilder.PrimaryReplacements());
        if (includeTable)
        {
         if (xCount == 0)
         {
          AddDataColumn(ref table, equation.ToString(), ys);
         }
         else
         {
          AddDataColumn(ref table, StringTable.sya() + (i + 1).ToString() + StringTable.sub() + equation.ToString(), ys);
         }
        }
        // plotted counts curves, not equations, so the first curve still goes through
        // ShowCategorical after vertical lines were skipped. The labels dictionary must hold all
        // three keys, or the indexer throws.
        if (plotted == 0)
        {
         chart.ShowCategorical(host, xs, ys, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line, labels[StringTable.GetString131()], labels[StringTable.GetString134()], labels[StringTable.GetString137()], legendText, false, true, false, dashStyle);
        }
        else
        {
         chart.AddSeries(xs, ys, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line, legendText, false, true, null, 2, 1, dashStyle, null, 127);
        }
        plotted++;
       }
       // minY and maxY are passed by value, so each helper pads its own copy and both draw to the
       // same padded range.
       PlotReferenceLines(ref chart, host, verticalEquations, variableName, verticalPositions, verticalStyles, minY, maxY);
       PlotRangeBars(ref chart, separators, xValueSets, yValueSets, minY, maxY);
       // Only with includeTable set does the markup table join the result; otherwise the caller
       // receives an empty list.
       if (includeTable)
       {
        result.Add(MarkupBuilder.ToMarkupTable(table, StringTable.spw(), StringTable.spw()));
       }
       return result;
      }

      /// <summary>
      /// Draws each vertical line as a two-point series from (position, padded minY) to (position,
      /// padded maxY), so minY −2 and maxY 4 give a line from −3 to 6. positions, equations and
      /// styles are read at the same index and must be equally long.
      /// </summary>
      public static void PlotReferenceLines(ref ChartView chart, Control host, List<Equation> equations, string variableName, List<double> positions, List<System.Windows.Forms.DataVisualization.Charting.ChartDashStyle> styles, double minY, double maxY)
      {
       maxY += PaddingRatio * Math.Abs(maxY);
       minY -= PaddingRatio * Math.Abs(minY);
       int count = System.Linq.Enumerable.Count(positions);
       for (int i = 0; i < count; i++)
       {
        double position = positions[i];
        string legendText = MarkupBuilder.ApplyReplacements(equations[i].ToString(), MarkupBuilder.PrimaryReplacements());
        double[] xs = { position, position };
        double[] ys = { minY, maxY };
        // When every equation was vertical, no series exists yet, so the first line creates the
        // chart, labelled with the variable and its position.
        if (chart.PlotChart.Series.Count == 0)
        {
         chart.ShowCategorical(host, xs, ys, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line, StringTable.GetString3(), variableName + StringTable.GetString153() + position.ToString(), StringTable.GetString199(), legendText, false, true, false, styles[i]);
        }
        else
        {
         chart.AddSeries(xs, ys, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line, legendText, false, true, null, 2, 1, styles[i], null, 127);
        }
       }
      }

      /// <summary>
      /// Adds one Range series per entry, pairing each x array with its y values and a baseline at
      /// the padded top for separators containing LessSymbol, or at the padded bottom otherwise.
      /// Entries whose separator is exactly EqualSymbol get no shading, while those that merely
      /// contain it still do.
      /// </summary>
      public static void PlotRangeBars(ref ChartView chart, List<string> separators, List<double[]> xValueSets, List<double[]> yValueSets, double minY, double maxY)
      {
       int count = yValueSets.Count;
       int xCount = xValueSets.Count;
       maxY += PaddingRatio * Math.Abs(maxY);
       minY -= PaddingRatio * Math.Abs(minY);
       for (int i = 0; i < count; i++)
       {
        double[] xs = xValueSets[Math.Min(i, xCount - 1)];
        double[] ys = yValueSets[i];
        string separator = separators[i];
        // For vertical lines, a flat y pair at the padded bottom for "<"-type separators and the
        // padded top otherwise, opposite the baseline below, together with the x pair set
        // earlier, shades the half-plane on the correct side of the line.
        if (System.Linq.Enumerable.Count(ys) == 0)
        {
         if (separator.Contains(MathHelpers.LessSymbol))
         {
          ys = new double[] { minY, minY };
         }
         else
         {
          ys = new double[] { maxY, maxY };
         }
        }
        if (separator == MathHelpers.EqualSymbol)
        {
         continue;
        }
        double baseline = minY;
        if (separator.Contains(MathHelpers.LessSymbol))
        {
         baseline = maxY;
        }
        chart.AddSeries(xs, ys, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Range, StringTable.GetString3(), false, false, System.Drawing.Color.Black, 0, 0, System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid, baseline, 50);
       }
      }

      /// <summary>
      /// Returns a dictionary with the working lines under GetString297 and the answer text under
      /// GetString298, the same keys FactorSolver uses for its results.
      /// </summary>
      public static Dictionary<string, object> PlotFunctionWithTangent(Control host, Equation equation, double point, Dictionary<string, string> labels, double lower = 0, double upper = 0, int sampleCount = 0, double stepSize = 0)
      {
       Dictionary<string, object> result = new Dictionary<string, object>();
       // && binds tighter than ||, so the window is replaced when both bounds are 0 or when the
       // point lies outside them, and that branch also resets sampleCount.
       if (lower == 0 && upper == 0 || point < lower || point > upper)
       {
        lower = point - DefaultRange;
        upper = point + DefaultRange;
        sampleCount = DefaultSampleSteps;
       }
       // A caller-given window with neither a count nor a step falls back to DefaultSampleSteps
       // samples.
       if (sampleCount == 0 && stepSize == 0)
       {
        sampleCount = DefaultSampleSteps;
       }
       List<string> lines = new List<string>();
       double[] xs = MathHelpers.LinearSpace(lower, upper, sampleCount, stepSize).ToArray();
       ChartView chart = new ChartView();
       chart.BorderlineWidth = 1;
       chart.BorderlineColor = System.Drawing.Color.White;
       System.Windows.Forms.DataVisualization.Charting.SeriesChartType chartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
       new DataTable();
       // The x name comes from the right side and the y name from the left; indexing [0] throws
       // when either side has no variable.
       string xName = equation.RightSide.GetVariableNames()[0];
       string yName = equation.LeftSide.GetVariableNames()[0];
       double[] ys = equation.EvaluateAt(xs);
       chart.ShowCategorical(host, xs, ys, chartType, labels[StringTable.GetString131()], labels[StringTable.GetString134()], labels[StringTable.GetString137()], equation.ToString(), false, true, false, System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid);
       Dictionary<string, Expression2> substitutions = new Dictionary<string, Expression2>();
       substitutions[xName] = (Expression2)point;
       Dictionary<string, double> values = new Dictionary<string, double>();
       values[xName] = point;
       // The slope is read from the substitution report under the same key this method uses for
       // its own answer, then converted to double.
       double slope = System.Convert.ToDouble(equation.BuildSubstitutionReport(xName, substitutions)[StringTable.GetString298()]);
       double pointY = equation.RightSide.Clone().Evaluate(values);
       // Intercept from point and slope: for slope 6 at the point (3, 9), the intercept is 9 − 6·3
       // = −9.
       double intercept = pointY - slope * point;
       // Slope and intercept are rounded to RoundDigits places in the tangent's text, so the
       // plotted tangent uses the rounded values while the answer line shows the unrounded slope.
       Equation tangent = new Equation(yName + StringTable.GetString22() + Math.Round(slope, RoundDigits).ToString() + StringTable.GetString4() + xName + StringTable.syb() + Math.Round(intercept, RoundDigits).ToString() + StringTable.GetString164());
       // Only three x values, one step either side of the point, so the tangent is drawn as a
       // short segment rather than across the whole sample range.
       double[] tangentXs = ComputeTangentRange(tangent, xName, yName, xs, ys, point);
       double[] tangentYs = tangent.EvaluateAt(tangentXs);
       tangent.CollectSideSteps(true, StringTable.GetString3());
       chart.AddSeries(tangentXs, tangentYs, chartType, StringTable.syc() + tangent.ToString(), false, true, null, 2, 1, System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid, null, 127);
       double[] pointXs = new double[1];
       double[] pointYs = new double[1];
       pointXs[0] = point;
       pointYs[0] = pointY;
       chart.AddSeries(pointXs, pointYs, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line, StringTable.syd() + point.ToString() + StringTable.sqa() + Math.Round(pointY, RoundDigits).ToString() + StringTable.GetString164(), true, true, null, 2, 1, System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid, null, 127);
       // For a rising tangent the vertical leg sits at the right end and the horizontal leg at the
       // left end's y. For a falling one the vertical leg sits at the left end and the horizontal
       // leg at the right end's y, so the right angle is always below the tangent.
       double riseX = tangentXs[0];
       double runY = tangentYs[2];
       if (tangentYs[0] < tangentYs[2])
       {
        riseX = tangentXs[2];
       }
       if (tangentYs[0] < tangentYs[2])
       {
        runY = tangentYs[0];
       }
       double[] riseXs = { riseX, riseX };
       double[] riseYs = { tangentYs[0], tangentYs[2] };
       double[] runXs = { tangentXs[0], tangentXs[2] };
       double[] runYs = { runY, runY };
       // Rise and run come from the segment's ends, so run is twice the step from
       // ComputeTangentRange and rise over run equals the rounded slope up to rounding.
       double rise = Math.Round(tangentYs[2] - tangentYs[0], RoundDigits);
       double run = Math.Round(tangentXs[2] - tangentXs[0], RoundDigits);
       chart.AddSeries(riseXs, riseYs, chartType, StringTable.sye() + yName + StringTable.GetString22() + rise.ToString(), false, true, System.Drawing.Color.Black, 1, 0, System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.DashDot, null, 127);
       chart.AddSeries(runXs, runYs, chartType, StringTable.sye() + xName + StringTable.GetString22() + run.ToString(), false, true, System.Drawing.Color.Black, 1, 0, System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash, null, 127);
       // Working lines follow this order: function, point, rise over run, slope answer, slope
       // form, StringTable explanatory lines, the y value at the point, solving the slope form,
       // then the tangent.
       lines.Add(equation.ToString());
       lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.sqn() + xName + StringTable.GetString153() + point.ToString(), MarkupBuilder.FractionCloseMarkup));
       string headerRow = MarkupBuilder.JoinColumns(new string[] { StringTable.syf(), StringTable.GetString22(), StringTable.sye() + yName + MarkupBuilder.StepHeaderMarkup + StringTable.sye() + xName, StringTable.GetString22(), rise.ToString() + MarkupBuilder.StepHeaderMarkup + run.ToString() });
       lines.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { headerRow }));
       string answer = StringTable.syg() + slope.ToString();
       lines.Add(answer);
       // slopeForm joins yName, the slope, xName and a StringTable suffix; once both x and y are
       // substituted into it, SolveSteps produces its solving lines.
       Equation slopeForm = new Equation(yName + StringTable.GetString22() + slope.ToString() + xName + StringTable.syh());
       lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.syi(), MarkupBuilder.FractionCloseMarkup));
       lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.syj(), MarkupBuilder.FractionCloseMarkup));
       lines.Add(StringTable.syk());
       lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.syl(), MarkupBuilder.FractionCloseMarkup));
       lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.sym(), MarkupBuilder.FractionCloseMarkup));
       lines.Add(slopeForm.ToString());
       lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.sqn() + xName + StringTable.GetString153() + point.ToString() + StringTable.GetString358(), MarkupBuilder.FractionCloseMarkup));
       Equation substituted = equation.CloneEquation();
       values[xName] = point;
       substituted.RightSide.ApplyValues(values);
       lines.AddRange(substituted.CollectSideSteps(true, yName));
       lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.syn(), MarkupBuilder.FractionCloseMarkup));
       // values now maps both names, so slopeForm has x and y replaced on both sides before it is
       // solved.
       values[yName] = pointY;
       slopeForm.LeftSide.ApplyValues(values);
       slopeForm.RightSide.ApplyValues(values);
       lines.AddRange(slopeForm.SolveSteps(StringTable.syo()));
       lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.syp(), MarkupBuilder.FractionCloseMarkup));
       lines.Add(tangent.ToString());
       answer = answer + StringTable.syq() + tangent.ToString();
       result[StringTable.GetString297()] = lines;
       result[StringTable.GetString298()] = answer;
       return result;
      }

      /// <summary>
      /// Returns {point − step, point, point + step}, where step is the sampled x span divided by
      /// ChartView.TargetTickCount − 1; a span of 20 with a tick count of 11 gives a step of 2.
      /// Only the span of xs matters, not where it lies.
      /// </summary>
      private static double[] ComputeTangentRange(Equation tangent, string xName, string yName, double[] xs, double[] ys, double point)
      {
       double[] range = new double[3];
       double minX = System.Linq.Enumerable.Min(xs);
       double maxX = System.Linq.Enumerable.Max(xs);
       System.Linq.Enumerable.Min(ys);
       System.Linq.Enumerable.Max(ys);
       double step = (maxX - minX) / (ChartView.TargetTickCount - 1);
       minX = point - step;
       maxX = point + step;
       range[0] = minX;
       range[1] = point;
       range[2] = maxX;
       return range;
      }

      /// <summary>
      /// Adds a column and fills it row by row. On an empty table each value becomes a new row;
      /// otherwise values fill the existing rows in order, values beyond the row count are dropped,
      /// and rows beyond the value count keep an empty cell.
      /// </summary>
      public static void AddDataColumn(ref DataTable table, string columnName, double[] values)
      {
       int existingCount = table.Columns.Count;
       // Columns.Add with only a name creates a string-typed column, so the cells hold the text
       // form of each number.
       table.Columns.Add(columnName);
       int valueCount = values.Length;
       if (existingCount == 0)
       {
        for (int i = 0; i < valueCount; i++)
        {
         table.Rows.Add(values[i]);
        }
        return;
       }
       int rowIndex = 0;
       foreach (DataRow row in table.Rows)
       {
        if (rowIndex >= valueCount)
        {
         return;
        }
        // Only later columns are rounded to RoundDigits, and the first column keeps its values as
        // given. row[existingCount] addresses the column just added, because its index equals the
        // old column count.
        row[existingCount] = Math.Round(values[rowIndex], RoundDigits);
        rowIndex++;
       }
      }
    }
}
