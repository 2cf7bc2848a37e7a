/*
 * Builds a chart on a DiagramPanel from equation text, parsed equations or point lists, and
 * renders it to an SKBitmap. Text enters through ParseRangeSpec or AddEquation, becomes an
 * Equation, and AddSeries chooses among three private builders according to how the equation can
 * be solved; each builder appends one series to the plot's element list. A series' color comes
 * from the equation's position in Entries, and names other than the plotted variables are looked
 * up in Variables, which each evaluator copies when its series is built. Axis range methods
 * replace the whole scale and copy the axis's current title into it, and RenderBitmap lays out and
 * draws whatever has been added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App;
using App.Charts.Bars;
using App.Charts.Functions;
using Welnora.Graph;
using Welnora.Mathsolver;
using Welnora.Mathsolver.Functions;
using SkiaSharp;

namespace AiChat
{
    class GraphBuilder
    {
        
        #region 字段和属性
        
        /// <summary>
        /// Every equation passed to AddSeries, in arrival order, including ones that produce no
        /// series; an equation's index here selects its palette color.
        /// </summary>
        private List<Equation> entries = new List<Equation>();
        
        private DiagramPanel plot = new DiagramPanel();
        
        private float lineWidth = 2f; // 线宽
        
        /// <summary>
        /// Dash and gap length used for strict inequalities, giving an on/off pattern of 6 and 6.
        /// </summary>
        private float dashLength = 6f;
        
        /// <summary>
        /// Values for names in an equation other than the plotted variables. A series is only given
        /// an evaluator when all such names are present here, and its evaluator works on a copy
        /// taken at build time, so later edits do not change series already added.
        /// </summary>
        private Dictionary<string, double> variables = new Dictionary<string, double>();

        /// <summary>
        /// Returns the live list rather than a copy, so callers that add to it bypass AddSeries and
        /// no series is drawn for those entries.
        /// </summary>
        public List<Equation> Entries
        {
            get { return this.entries; }
        }

        public DiagramPanel Plot
        {
            get { return this.plot; }
        }

        public float LineWidth
        {
            get { return this.lineWidth; }
        }

        public float DashLength
        {
            get { return this.dashLength; }
        }

        public Dictionary<string, double> Variables
        {
            get { return this.variables; }
        }
        
        #endregion
        
        #region 构造函数
        
        public GraphBuilder()
        {
            InitializeAxes();
        }
        
        /// <summary>
        /// Sets a 1000 by 800 plot area and gives both axes the same starting scale from -6 to 6
        /// with a major step of 2, no grid lines and interaction enabled.
        /// </summary>
        private void InitializeAxes()
        {
            Plot.Plot().Bounds(new SKRect(0, 0, 1000, 800));
            // 初始化坐标轴
            Plot.ApplyTheme(true);
            Plot.EndHandle().SetRange(new AxisScale(StringTable.GetString3(), -6, 6f, 2f));
            Plot.StartHandle().SetRange(new AxisScale(StringTable.GetString3(), -6, 6f, 2f));
            Plot.EndHandle().ShowGridLines(false);
            Plot.StartHandle().ShowGridLines(false);
            Plot.Plot().IsInteractive(true);
        }
        
        #endregion
        
        #region 坐标轴设置
        
        /// <summary>
        /// 初始化图片文字
        /// </summary>
        public void SetLabelFont(string fontFamily, int textSize = 16, int titleSize = 18)
        {
            // The normal-weight face and textSize go to the primary font slot, and the bold face
            // and titleSize go to the secondary slot.
            Plot.Plot().PrimaryTypeface(SKTypeface.FromFamilyName(fontFamily, SKFontStyle.Normal));
            Plot.Plot().PrimaryFontSize(textSize);
            Plot.Plot().SecondaryTypeface(SKTypeface.FromFamilyName(fontFamily, SKFontStyle.Bold));
            Plot.Plot().SecondaryFontSize(titleSize);
        }
        
        /// <summary>
        /// 设置横坐标范围
        /// </summary>
        /// <param name="min">横坐标最小值</param>
        /// <param name="max">横坐标最大值</param>
        /// <param name="interval">主刻度间隔</param>
        public void AddXRangeMarker(float min, float max, float interval = 10f)
        {
            // Any step below 1, including zero and negative values, falls back to 10, so 0.5
            // becomes 10.
            if (interval < 1f)
            {
                interval = 10f;
            }
            // CreateNice may widen the range to round tick values, so Minimum and Maximum then pin
            // the scale back to exactly min and max.
            var scale = AxisScale.CreateNice(min, max, interval, true);
            scale.Minimum(min);
            scale.Maximum(max);
            // The replacement scale takes the axis's current title so setting a range does not
            // lose a label set earlier with AddXLabel.
            scale.Label(this.Plot.StartHandle().Title());
            this.Plot.StartHandle().SetRange(scale);
        }
        
        /// <summary>
        /// 设置纵坐标范围
        /// </summary>
        /// <param name="min">纵坐标最小值</param>
        /// <param name="max">纵坐标最大值</param>
        /// <param name="interval">主刻度间隔</param>
        public void AddYRangeMarker(float min, float max, float interval = 10f)
        {
            if (interval < 1f)
            {
                interval = 10f;
            }

            // Same steps as AddXRangeMarker, applied to the EndHandle axis that AddYLabel also
            // titles.
            var scale = AxisScale.CreateNice(min, max, interval, true);
            scale.Minimum(min);
            scale.Maximum(max);
            scale.Label(this.Plot.EndHandle().Title());
            this.Plot.EndHandle().SetRange(scale);
        }

        /// <summary>
        /// 横坐标标签设置
        /// </summary>
        public void AddXLabel(string label)
        {
            this.Plot.StartHandle().Title(label);
        }
        
        /// <summary>
        /// 纵坐标标签设置
        /// </summary>
        public void AddYLabel(string label)
        {
            this.Plot.EndHandle().Title(label);
        }

        /// <summary>
        /// 标题设置
        /// </summary>
        public void SetTitle(string title)
        {
            this.Plot.Label(title);
        }
        
        
        
        /// <summary>
        /// 自适应纵坐标范围。
        /// </summary>
        /// <param name="expand">扩展百分比，1表示保留自适应结果，大于1表示扩展，不大于0表示自适应范围</param>
        /// <param name="interval">主刻度间隔</param>
        public void ScaleVertically(float expand = 1f, float limit = float.MaxValue, float interval = 10f)
        {
            // Takes the plot's current bounds and, when expand is positive and not 1, grows or
            // shrinks the span evenly about its centre. For Top 0 and Bottom 10 with expand 1.2,
            // delta is (12 - 10) / 2 = 1, giving -1 to 11; expand 0.5 gives delta -2.5 and a span
            // of 2.5 to 7.5.
            SKRect bounds = this.Plot.GetBounds();
            float min = bounds.Top;
            float max = bounds.Bottom;
            if (expand > 0 && expand != 1f)
            {
                float range = max - min;
                float delta = (expand * range - range) / 2;
                min -= delta;
                max += delta;
            }
            this.AddYRangeMarker(min, max, interval);
        }
        
        /// <summary>
        /// 自适应横坐标范围。
        /// </summary>
        /// <param name="expand">扩展百分比，1表示保留自适应结果，大于1表示扩展，不大于0表示自适应范围</param>
        /// <param name="interval">主刻度间隔</param>
        public void ScaleHorizontally(float expand = 1f, float limit = float.MaxValue, float interval = 10f)
        {
            // Same calculation as ScaleVertically using the Left and Right edges, so Left 0, Right
            // 20 and expand 1.5 give delta 5 and a span of -5 to 25.
            SKRect bounds = this.Plot.GetBounds();
            float min = bounds.Left;
            float max = bounds.Right;
            if (expand > 0 && expand != 1f) {
                float range = max - min;
                float delta = (expand * range - range) / 2;
                min -= delta;
                max += delta;
            }
            this.AddXRangeMarker(min, max, interval);
        }
        
        #endregion


        #region 自定义坐标轴

        /// <summary>
        /// Reads a semicolon-separated spec in which each non-empty trimmed part is tried first as
        /// a range, then as a key and value setting, and otherwise is cleaned up and plotted as an
        /// equation. Ranges and labels are applied only after every part has been read.
        /// </summary>
        public void ParseRangeSpec(string spec)
        {
            string[] parts = spec.Split(';');
            // Start values that any real range replaces, so min still equal to float.MaxValue
            // afterwards means no range part matched.
            float min = float.MaxValue;
            float max = float.MinValue;
            string xLabel = StringTable.GetString3();
            string yLabel = StringTable.GetString3();
            string title = StringTable.GetString3();
            
            // The three patterns are built afresh on every call and compared without regard to
            // case.
            Regex cleanupRegex = new Regex(StringTable.uiq(), RegexOptions.IgnoreCase);
            Regex rangeRegex = new Regex(StringTable.uir(), RegexOptions.IgnoreCase);
            Regex settingRegex = new Regex(StringTable.uis(), RegexOptions.IgnoreCase);
            
            foreach (string part in parts)
            {
                string item = part.Trim();
                if (!string.IsNullOrEmpty(item))
                {
                    Match rangeMatch = rangeRegex.Match(item);
                    if (rangeMatch.Success)
                    {
                        // Several range parts merge into the span that covers them all: parts
                        // giving -2 to 3 and -5 to 1 end as -5 to 3. Convert.ToSingle uses the
                        // current culture and throws FormatException if a captured group is not a
                        // number.
                        min = Math.Min(min, Convert.ToSingle(rangeMatch.Groups[1].Value));
                        max = Math.Max(max, Convert.ToSingle(rangeMatch.Groups[2].Value));
                    }
                    else
                    {
                        Match settingMatch = settingRegex.Match(item);
                        if (settingMatch.Success)
                        {
                            string key = settingMatch.Groups[1].Value;
                            string value = settingMatch.Groups[2].Value;
                            // Keys are matched against three fixed names without regard to case; a
                            // setting with any other key is dropped without effect.
                            if (key.Equals(StringTable.GetString134(), StringComparison.OrdinalIgnoreCase))
                            {
                                xLabel = value;
                            }
                            else if (key.Equals(StringTable.GetString137(), StringComparison.OrdinalIgnoreCase))
                            {
                                yLabel = value;
                            }
                            else if (key.Equals(StringTable.GetString131(), StringComparison.OrdinalIgnoreCase))
                            {
                                title = value;
                            }
                        }
                        else
                        {
                            // Only parts matching neither range nor setting pattern reach here, so
                            // an equation part that happened to match either pattern would not be
                            // plotted.
                            item = cleanupRegex.Replace(item, StringTable.uit());
                            this.AddEquation(item);
                        }
                    }
                }
            }

            if (min < float.MaxValue)
            {
                // The range from the spec sets only the StartHandle axis, using the default step
                // of 10.
                AddXRangeMarker(min, max);
            }

            // Each label and the title are applied only when the resulting string is non-empty.
            if (!string.IsNullOrEmpty(xLabel))
            {
                AddXLabel(xLabel);
            }

            if (!string.IsNullOrEmpty(yLabel))
            {
                AddYLabel(yLabel);
            }

            if (!string.IsNullOrEmpty(title))
            {
                SetTitle(title); 
            }
        }

        #endregion

        #region 添加绘图函数
        
        /// <summary>
        /// 添加表达式
        /// </summary>
        public void AddSeries(Equation equation)
        {
            // The index is read before Add, so it is this equation's position in entries and gives
            // the first equation color 0, the next color 1, and so on.
            int index = this.entries.Count;
            this.entries.Add(equation);
            Expression2 expression = null;
            // Simplify changes the equation in place before the solvability tests below run on it.
            equation.Simplify();
            // The tests run in this order and the first that passes wins. An equation that passes
            // none is still kept in entries, so it still uses up a color index.
            if (equation.IsFunction() && equation.CanSolveForX())
            {
                expression = equation.GetLeft();
                this.AddFunctionGraph(expression, index, equation.GetRelation());
            }
            else if (equation.CanSolveForY())
            {
                expression = equation.SolveFor(StringTable.GetString39());
                this.AddSolvedGraph(StringTable.GetString39(), expression, index);
            }
            else if (equation.CanSolveForX())
            {
                expression = equation.SolveFor(StringTable.GetString199());
                this.AddFunctionGraph(expression, index, equation.GetRelation());
            }
            else if (equation.IsImplicit())
            {
                this.AddImplicitGraph(equation, index);
            }
        }
        
        /// <summary>
        /// 添加方程
        /// </summary>
        /// <param name="text">隐函数表达式</param>
        public void AddEquation(string text)
        {
            // Rewrites the text with a case-insensitive, culture-invariant regex before
            // ChangeTracker parses it into an Equation.
            text = Regex.Replace(text, StringTable.uiu(), StringTable.ugp(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            ChangeTracker tracker = new ChangeTracker(text);
            Equation equation = tracker.GetEquation();
            this.AddSeries(equation);
        }
        
        /// <summary>
        /// Adds a series for an equation already solved for variableName; whether the solved value
        /// is constant decides between a fixed threshold line and a function series.
        /// </summary>
        private void AddSolvedGraph(string variableName, Expression2 expression, int index)
        {
            List<string> names = expression.GetVariables();
            bool flag = true;
            // The value is constant when there are no names, or when every name is a known
            // variable and the solved variable is not among them.
            if (names.Count > 0)
            {
                if (names.Contains(variableName))
                {
                    flag = false;
                }
                else
                {
                    foreach (string text in names)
                    {
                        if (!variables.ContainsKey(text))
                        {
                            flag = false;
                            break;
                        }
                    }
                }
            }
            if (flag)
            {
                // The expression is evaluated once with the current variables and narrowed to
                // float, giving the fixed level the shade series is drawn at.
                ThresholdShadeSeries shade = new ThresholdShadeSeries((float)expression.Evaluate(variables));
                shade.LineColor(PaletteLookup.GetColor(index));
                shade.LineWidth(this.lineWidth);
                shade.ShowMarkers(false);
                this.Plot.Elements().Add(shade);
                shade.Text(variableName + StringTable.GetString153() + expression.ToString());
            }
            else
            {
                // When the value is not constant, the series gets only a color and a label, with
                // no Function, line width or marker setting.
                FunctionSeries series = new FunctionSeries();
                series.LineColor(PaletteLookup.GetColor(index));
                this.Plot.Elements().Add(series);
                series.Text(variableName + StringTable.GetString153() + expression.ToString());
            }
        }
        
        /// <summary>
        /// Plots expression as a curve in a single free variable, dashing and shading it when the
        /// relation is an inequality.
        /// </summary>
        private void AddFunctionGraph(Expression2 expression, int index, MathEquality equality)
        {
            string variableName = StringTable.GetString3();
            List<string> names = expression.GetVariables();
            bool flag = true;
            // The free variable is the only name if there is one; with no names it keeps the
            // GetString3() default; with several it must be GetString39(), and every other name
            // must be a key in variables.
            if (names.Count == 1)
            {
                variableName = names[0];
            }
            else if (names.Count > 1)
            {
                variableName = StringTable.GetString39();
                if (!names.Contains(variableName))
                {
                    flag = false;
                }
                else
                {
                    foreach (string name in names)
                    {
                        if (!name.Equals(variableName) && !variables.ContainsKey(name))
                        {
                            flag = false;
                            break;
                        }
                    }
                }
            }
            // Without an evaluator the series is still added with its color, styling and label.
            flag = flag && expression.IsNumeric();
            FunctionSeries series = new FunctionSeries();
            if (flag)
            {
                // One copied dictionary is reused for every call; each call overwrites only the
                // free variable's entry before evaluating, so the other values stay as they were
                // when the series was built.
                var values = new Dictionary<string, double>(this.variables);
                series.Function = v =>
                {
                    values[variableName] = v;
                    return (float)(double)expression.Evaluate(values);
                };
            }
            series.LineColor(PaletteLookup.GetColor(index));
            series.LineWidth(this.lineWidth);
            series.ShowMarkers(false);
            // Strict inequalities get a dashed line; equality and non-strict relations stay solid.
            if (equality.Equals(MathEquality.GreaterThan) || equality.Equals(MathEquality.LessThan))
            {
                series.DashPattern(new float[] { this.dashLength, this.dashLength });
            }
            // Greater relations shade one side and less relations the other, while equality sets
            // no shading at all.
            if (equality.Equals(MathEquality.GreaterThan) || equality.Equals(MathEquality.GreaterThanOrEqual))
            {
                series.ShadeDirection(GraphShadeDirection.GreaterThan);
            }
            else if (equality.Equals(MathEquality.LessThan) || equality.Equals(MathEquality.LessThanOrEqual))
            {
                series.ShadeDirection(GraphShadeDirection.LessThan);
            }
            this.Plot.Elements().Add(series);
            series.Text(StringTable.ubv() + expression);
        }
        
        /// <summary>
        /// Plots an equation that could not be solved for either variable by giving a ContourShader
        /// the difference between its two sides at each point.
        /// </summary>
        private void AddImplicitGraph(Equation equation, int index)
        {
            string xName = StringTable.GetString39();
            string yName = StringTable.GetString199();
            List<string> names = equation.GetVariables();
            bool flag = true;
            // Both plotting variables must appear, and the loop below also requires every other
            // name to be a key in variables; neither test stops the shader from being added.
            if (!names.Contains(xName) || !names.Contains(yName))
            {
                flag = false;
            }
            foreach (string name in names)
            {
                if (!(name == xName) && !(name == yName) && !variables.ContainsKey(name))
                {
                    flag = false;
                }
            }
            flag = flag && equation.GetLeft().IsNumeric() && equation.GetRight().IsNumeric();
            ContourShader shader = new ContourShader();
            if (flag)
            {
                var values = new Dictionary<string, double>(this.variables);
                shader.Function = (v, w) =>
                {
                    values[xName] = v;
                    values[yName] = w;
                    // Returns left minus right, so the equation holds wherever the value is zero;
                    // with a left side of 2 and a right side of 4 at some point the result is -2.
                    return (float)(double)(equation.GetLeft().Evaluate(values) - equation.GetRight().Evaluate(values));
                };
            }
            shader.LineColor(PaletteLookup.GetColor(index));
            shader.LineWidth(this.lineWidth);
            shader.ShowMarkers(false);
            MathEquality equality = equation.GetRelation();
            if (equality.Equals(MathEquality.GreaterThan) || equality.Equals(MathEquality.LessThan))
            {
                shader.DashPattern(new float[] { this.dashLength, this.dashLength });
            }
            if (equality.Equals(MathEquality.GreaterThan) || equality.Equals(MathEquality.GreaterThanOrEqual))
            {
                shader.ShadeDirection(GraphShadeDirection.GreaterThan);
            }
            else if (equality.Equals(MathEquality.LessThan) || equality.Equals(MathEquality.LessThanOrEqual))
            {
                shader.ShadeDirection(GraphShadeDirection.LessThan);
            }
            this.Plot.Elements().Add(shader);
            shader.Text(equation.ToString());
        }


        #endregion

        #region 添加绘图对象

        /// <summary>
        /// Uses 1-based positions as x values, so [5, 7, 9] becomes the points (1, 5), (2, 7) and
        /// (3, 9).
        /// </summary>
        public ScatterSeries PlotValues(List<double> values)
        {
            List<double> positions = new List<double>();
            for (int i = 0, count = values.Count; i < count; i++)
            {
                positions.Add(i + 1);
            }

            return PlotPoints(positions, values);
        }
        
        /// <summary>
        /// Points pair up by index, so ys must be at least as long as xs and any extra ys are
        /// ignored. Scatter series are not added to entries and do not use a palette index.
        /// </summary>
        public ScatterSeries PlotPoints(List<double> xs, List<double> ys)
        {
            ScatterSeries series = new ScatterSeries();
            for (int count = xs.Count, i = 0; i < count; i++)
            {
                series.AddPoint((float)xs[i], (float)ys[i]);
            }
            this.plot.Elements().Add(series);
            // Both axes are fitted exactly to the data, with steps of 10 and 6. Empty lists make
            // Min throw InvalidOperationException after the series has already been added.
            this.AddXRangeMarker((float)xs.Min(), (float)xs.Max());
            this.AddYRangeMarker((float)ys.Min(), (float)ys.Max(), 6f);
            return series;
        }

        #endregion

        /// <summary>
        /// Lays the plot out in an area 28 units smaller in each direction with a 0.8 factor, then
        /// draws at the full size: 800 by 600 is laid out as 772 by 572 and rendered into an 800 by
        /// 600 bitmap.
        /// </summary>
        public SKBitmap RenderBitmap(int width, int height)
        {
            float margin = 28f;
            SKRect bounds = this.plot.ApplyPlotLayout(width - margin, height - margin, 0.8f);
            SKBitmap bitmap = this.plot.RenderBitmap(bounds, width, height, 1f);
            return bitmap;
        }
    }
}
