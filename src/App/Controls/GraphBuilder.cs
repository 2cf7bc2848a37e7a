/*
 * Turns a sub-topic name and an array of input lines into a chart drawn on a new work panel,
 * returned inside a QuestionPart. BuildTopic parses the name into the shared static
 * CurrentSubTopic and records the raw inputs in TopicInputs under it. It then cleans the inputs
 * and sends them to one of two _draw_graph overloads. The list overload sorts lines into
 * equations, chart options and range lines, works out the axis variables and an overall x range,
 * then calls ChartRenderer.RenderStyledChart. The slope overload reads an equation and a slope
 * line and calls ChartRenderer.PlotFunctionWithTangent. Because both fields are static, each call
 * overwrites what every later reader sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App;
using App.Controls;
using Dialogs;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace App.Controls
{
    class GraphBuilder
    {
        /// <summary>
        /// Sub-topics BuildTopic can route; NONE, or any value without a branch, makes BuildTopic
        /// return null.
        /// </summary>
        public enum SubTopics
        {
            NONE,
            FUNCTION_PLOT,
            SLOPE,
            INEQUALITY_PLOT,
        }

        /// <summary>
        /// Holds the inputs last submitted for each sub-topic, as passed in before cleaning; a
        /// repeat call for the same sub-topic replaces the earlier entry.
        /// </summary>
        public static Dictionary<SubTopics, string[]> TopicInputs = new Dictionary<SubTopics, string[]>();

        /// <summary>
        /// Shared by all callers; BuildTopic sets it through SetSubTopic and then branches on it
        /// straight away.
        /// </summary>
        public static SubTopics CurrentSubTopic = SubTopics.NONE;
        public static void SetSubTopic(string s)
        {
            GraphBuilder.CurrentSubTopic = ControlExtensions.ParseEnum<SubTopics>(s, true);
        }

        public static QuestionPart BuildTopic(string s, string[] x)
        {
            SetSubTopic(s);
            Panel panel = SolverRouter.CreateWorkPanel();

            // The array is stored before CleanEntries runs, and x is then rebound to the cleaned
            // result, so later steps work only on cleaned text.
            TopicInputs[CurrentSubTopic] = x;
            x = MathHelpers.CleanEntries(x, false);
            if (GraphBuilder.CurrentSubTopic == GraphBuilder.SubTopics.FUNCTION_PLOT)
            {
                return _draw_graph(x, Equation.EquationTypeByEquality.EQUATION, panel);
            }
            else if (GraphBuilder.CurrentSubTopic == GraphBuilder.SubTopics.SLOPE)
            {
                // SLOPE expects the equation at x[0] and the slope line at x[1].
                return _draw_graph(x, panel);
            }
            else if (GraphBuilder.CurrentSubTopic == GraphBuilder.SubTopics.INEQUALITY_PLOT)
            {
                return _draw_graph(x, Equation.EquationTypeByEquality.INEQUALITY, panel);
            }
            else
            {
                return null;
            }
        }

        private static QuestionPart _draw_graph(string[] x, Equation.EquationTypeByEquality forEquation, Panel panel)
        {
            int num = x.Length;
            List<Equation> equations = new List<Equation>();
            double from = 0;
            double to = 0;
            double step = 0;
            int points = 0;
            // Holds one sample array per range line; num2 keeps only the length of the last one
            // added.
            List<double[]> points_list = new List<double[]>();
            List<string> variables = new List<string>();
            int num2 = 0;
            double range_min = 0;
            double range_max = 0;
            // Both axis names start at the GetString3 sentinel, which later checks read as "not
            // chosen yet".
            string var2axisX = StringTable.GetString3();
            string var2axisY = StringTable.GetString3();

            // Chart options under three fixed keys, each starting at the sentinel; option lines
            // can overwrite these keys or add new ones.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict[StringTable.GetString134()] = StringTable.GetString3();
            dict[StringTable.GetString137()] = StringTable.GetString3();
            dict[StringTable.GetString131()] = StringTable.GetString3();

            for (int n = 0; n < num; n++)
            {
                string value = x[n];
                // A line containing any of the three markers is an equation or an option; every
                // other line is read as a range line.
                if (value.Contains(StringTable.GetString22()) || value.Contains(StringTable.GetString180()) || value.Contains(StringTable.GetString182()))
                {
                    if (System.Text.RegularExpressions.Regex.Match(value, StringTable.stf(), System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                    {
                        // Option lines are split on the first character of GetString22. The key is
                        // lowercased and trimmed, and only the text between the first and second
                        // separator becomes the value.
                        string[] split = value.Split(new char[] { StringTable.GetString22()[0] });
                        dict[split[0].ToLower().Trim()] = split[1].Trim();
                        continue;
                    }
                    else
                    {
                        value = MathHelpers.StripPlaceholder(value);
                        Equation equation = new Equation(value);
                        equations.Add(equation);

                        // The X candidate is the first right-side variable, and each later
                        // equation that has one overwrites it, so the last such equation wins.
                        List<string> powerStrings = equation.RightSide.GetVariableNames();
                        if (powerStrings.Count > 0)
                        {
                            var2axisX = powerStrings[0];
                        }

                        List<string> variableStrings = equation.LeftSide.GetVariableNames();
                        // The Y axis is set only when the right side also has a variable, so an
                        // equation with a constant right side adds its left variable to the list
                        // but leaves Y unset.
                        if (variableStrings.Count > 0 && powerStrings.Count > 0)
                        {
                            var2axisY = variableStrings[0];
                        }
                        if (variableStrings.Count > 0)
                        {
                            variables.Add(variableStrings[0]);
                        }
                    }
                }
                else
                {
                    value = MathHelpers.StripPlaceholder(value);

                    Match m;
                    // The four patterns are matched separately. from, to, step and points are
                    // never reset between lines, so a range line without one of them keeps the
                    // previous line's value.
                    m = System.Text.RegularExpressions.Regex.Match(value, StringTable.stg(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        from = Convert.ToDouble(m.Value);
                    }
                    m = System.Text.RegularExpressions.Regex.Match(value, StringTable.sth(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        to = Convert.ToDouble(m.Value);
                    }
                    m = System.Text.RegularExpressions.Regex.Match(value, StringTable.sti(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        step = Convert.ToDouble(m.Value);
                    }
                    m = System.Text.RegularExpressions.Regex.Match(value, StringTable.stj(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        points = Convert.ToInt32(m.Value);
                    }
                    // With neither a point count nor a step given, sampling falls back to
                    // ChartRenderer.DefaultSampleSteps.
                    if (points == 0 && step == 0)
                    {
                        points = ChartRenderer.DefaultSampleSteps;
                    }

                    // A reversed range is swapped, so from 5 to -5 samples -5 to 5.
                    if (from > to)
                    {
                        double tmp = from;
                        from = to;
                        to = tmp;
                    }
                    double[] each_list = MathHelpers.LinearSpace(from, to, points, step).ToArray();
                    // The first range line sets the overall bounds and later ones only widen them,
                    // e.g. ranges -2..3 and 0..5 give 5 - (-2), a span of -2 to 5.
                    if (points_list.Count == 0)
                    {
                        range_min = from;
                        range_max = to;
                    }
                    else
                    {
                        range_min = Math.Min(range_min, from);
                        range_max = Math.Max(range_max, to);
                    }

                    num2 = each_list.Length;
                    points_list.Add(each_list);
                }
            }
            // Only the last from and to are checked. With no range line both stay 0, and the
            // method returns null, as it does for a zero-width last range.
            if (from == to)
            {
                return null;
            }

            // Sorting makes the index picks repeatable: variables y then x become [x, y], so an
            // unset Y takes y and an unset X takes x.
            variables = variables.Distinct<string>().ToList();
            variables.Sort();
            if (var2axisY == StringTable.GetString3())
            {
                if(variables.Count == 1)
                {
                    var2axisY = variables[0];
                }
                else if (variables.Count > 1)
                {
                    var2axisY = variables[1];
                }
            }

            if (var2axisX == StringTable.GetString3())
            {
                if (variables.Count > 1)
                {
                    var2axisX = variables[0];
                }
                else if(var2axisY != StringTable.GetString39())
                {
                    var2axisX = StringTable.GetString39();
                }
            }

            // The first option takes the X variable only when it differs from Y; the second takes
            // Y whenever no option line set it.
            if(dict[StringTable.GetString134()] == StringTable.GetString3() && var2axisX != var2axisY)
            {
                dict[StringTable.GetString134()] = var2axisX;
            }
            if (dict[StringTable.GetString137()] == StringTable.GetString3())
            {
                dict[StringTable.GetString137()] = var2axisY;
            }

            // The renderer gets every equation, each sample array, the last array's length, the
            // union range and the X variable.
            var ret2 = ChartRenderer.RenderStyledChart(panel, equations.ToArray(), points_list, num2, range_min, range_max, var2axisX, dict);

            // This path always reports the sentinel as its warning.
            string warn = StringTable.GetString3();
            QuestionPart ret = new QuestionPart(ret2, warn, true, panel);
            return ret;
        }

        private static QuestionPart _draw_graph(string[] x, Panel panel)
        {

            Equation equation = new Equation(MathHelpers.StripPlaceholder(x[0]));
            string[] slopeParts = MathHelpers.StripPlaceholder(x[1]).Split(new char[] { StringTable.GetString22()[0] });
            double slopeValue = Convert.ToDouble(slopeParts[1]);
            double from = 0;
            double to = 0;
            double step = 0;
            int points = 0;


            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict[StringTable.GetString134()] = slopeParts[0];
            // The second chart option is the text of the equation's left side.
            dict[StringTable.GetString137()] = equation.LeftSide.ToString();
            dict[StringTable.GetString131()] = StringTable.GetString3();
            int num = x.Length;
            // Lines from index 2 on are options or range lines. With only two inputs, from, to,
            // step and points all reach the renderer as 0.
            if (num > 2)
            {
                for (int n = 2; n < num; n++)
                {
                    string value = x[n];

                    Match m;
                    if (System.Text.RegularExpressions.Regex.Match(value, StringTable.stf(), System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
                    {
                        string[] split = value.Split(new char[] { StringTable.GetString22()[0] });
                        dict[split[0].ToLower().Trim()] = split[1].Trim();
                        continue;
                    }
                    else
                    {
                        value = MathHelpers.StripPlaceholder(value);

                        m = System.Text.RegularExpressions.Regex.Match(value, StringTable.stg(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        if (m.Success)
                        {
                            from = Convert.ToDouble(m.Value);
                        }
                        m = System.Text.RegularExpressions.Regex.Match(value, StringTable.sth(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        if (m.Success)
                        {
                            to = Convert.ToDouble(m.Value);
                        }
                        m = System.Text.RegularExpressions.Regex.Match(value, StringTable.sti(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        if (m.Success)
                        {
                            step = Convert.ToDouble(m.Value);
                        }
                        m = System.Text.RegularExpressions.Regex.Match(value, StringTable.stj(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        if (m.Success)
                        {
                            points = Convert.ToInt32(m.Value);
                        }
                    }
                }

                // The swap runs only when extra lines were read, and it uses the last values
                // matched across them.
                if (from > to)
                {
                    double tmp = from;
                    from = to;
                    to = tmp;
                }
            }
            // The renderer returns a dictionary, and the chart lines and the warning are read from
            // it under two fixed keys.
            Dictionary<string, object> tmp2 = ChartRenderer.PlotFunctionWithTangent(panel, equation, slopeValue, dict, from, to, points, step);
            List<string> chartLines = (List<string>)tmp2[StringTable.GetString297()];

            String warn = tmp2[StringTable.GetString298()].ToString();
            QuestionPart ret = new QuestionPart(chartLines, warn, true, panel);
            return ret;
        }
    }
}
