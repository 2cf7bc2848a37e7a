using SkiaSharp;
using System;
using System.Collections.Generic;

namespace AiChat
{
    /// <summary>
    /// base class for axis
    /// </summary>
    abstract class AxisBase
    {
        
        public const int DefaultTextSize = 16;

        protected const int MaxPointCount = 10000;

        protected const int DefaultMinorDivisions = 4;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="plot">the plot that the axis is based on</param>
        public AxisBase(PlotArea plot)
        {
            // The paints start from the default field values. The setters and the Get*Paint
            // methods keep them in step afterwards.
            plotArea = plot;

            majorPaint.Style = SkiaSharp.SKPaintStyle.Stroke;
            majorPaint.StrokeWidth = majorLineWidth;
            majorPaint.Color = majorLineColor;

            minorPaint.Style = SkiaSharp.SKPaintStyle.Stroke;
            minorPaint.StrokeWidth = minorLineWidth;
            minorPaint.Color = minorLineColor;

            gridPaint.Style = SkiaSharp.SKPaintStyle.Stroke;
            gridPaint.StrokeWidth = gridLineWidth;
            gridPaint.Color = gridLineColor;

            // The grid lines use a dash of one unit on and one unit off.
            gridPaint.PathEffect = SkiaSharp.SKPathEffect.CreateDash(new float[] { 1, 1 }, 0);

            labelPaint.Style = SkiaSharp.SKPaintStyle.Fill;
            titlePaint.Style = SkiaSharp.SKPaintStyle.Fill;

            
        }

        /// <summary>
        /// draws the major ticks of the axis
        /// </summary>
        public void RenderMajorTicks(SKCanvas canvas)
        {
            DrawMajorTicks(canvas);
        }

        /// <summary>
        /// draws the minor ticks of the axis
        /// </summary>
        public void RenderMinorTicks(SKCanvas canvas)
        {
            DrawMinorTicks(canvas);
        }

        protected abstract void DrawMajorTicks(SKCanvas canvas);

        protected abstract void DrawMinorTicks(SKCanvas canvas);

        protected float majorLineWidth = 1.5f;

        float tickLength = 6;

        /// <summary>
        /// gets or sets the length of the tick marks
        /// </summary>
        public float TickLength()
        {
            return tickLength;
        }

        /// <summary>
        /// gets or sets the length of the tick marks
        /// </summary>
        public void TickLength(float value)
        {
            tickLength = value;
        }

        /// <summary>
        /// gets or sets the width of the major lines
        /// </summary>
        public float MajorLineWidth()
        {
            return majorLineWidth;
        }

        /// <summary>
        /// gets or sets the width of the major lines
        /// </summary>
        public void MajorLineWidth(float value)
        {
            majorLineWidth = value;

            majorPaint.StrokeWidth = value;
        }

        protected float minorLineWidth = 0.4f;

        /// <summary>
        /// gets or sets the width of the minor lines
        /// </summary>
        public float MinorLineWidth()
        {
            return minorLineWidth;
        }

        /// <summary>
        /// gets or sets the width of the minor lines
        /// </summary>
        public void MinorLineWidth(float value)
        {
            minorLineWidth = value;

            minorPaint.StrokeWidth = value;
        }

        protected float gridLineWidth = 0.2f;

        /// <summary>
        /// gets or sets the width of the grid lines
        /// </summary>
        public float GridLineWidth()
        {
            return gridLineWidth;
        }

        /// <summary>
        /// gets or sets the width of the grid lines
        /// </summary>
        public void GridLineWidth(float value)
        {
            gridLineWidth = value;

            gridPaint.StrokeWidth = value;
        }

        protected SKColor majorLineColor = SKColors.White;

        /// <summary>
        /// gets or sets the color of the major lines
        /// </summary>
        public SKColor MajorLineColor()
        {
            return majorLineColor;
        }

        /// <summary>
        /// gets and sets the color of the major lines
        /// </summary>
        public void MajorLineColor(SKColor value)
        {
            majorLineColor = value;

            majorPaint.Color = value;
        }

        /// <summary>
        /// Parse throws if the table string is not a valid colour, and that happens at
        /// construction.
        /// </summary>
        protected SKColor minorLineColor = SKColor.Parse(App.StringTable.tiz());

        /// <summary>
        /// gets or sets the color of the minor lines
        /// </summary>
        public SKColor MinorLineColor()
        {
            return minorLineColor;
        }

        /// <summary>
        /// gets or sets the color of the minor lines
        /// </summary>
        public void MinorLineColor(SKColor value)
        {
            minorLineColor = value;

            minorPaint.Color = value;
        }

        protected SKColor gridLineColor = SKColor.Parse(App.StringTable.uiy());

        /// <summary>
        /// gets or sets the color of the grid lines
        /// </summary>
        public SKColor GridLineColor()
        {
            return gridLineColor;
        }

        /// <summary>
        /// gets or sets the color of the grid lines
        /// </summary>
        public void GridLineColor(SKColor value)
        {
            gridLineColor = value;

            gridPaint.Color = value;
        }

        protected float axisLength = 100;

        /// <summary>
        /// gets or sets the length of the axis
        /// </summary>
        public float AxisLength()
        {
            return axisLength;
        }

        /// <summary>
        /// gets or sets the length of the axis
        /// </summary>
        public void AxisLength(float value)
        {
            axisLength = value;
        }

        protected int majorTickCount = 5;

        /// <summary>
        /// gets or sets the number of major ticks to display
        /// </summary>
        public int MajorTickCount()
        {
            return majorTickCount;
        }

        /// <summary>
        /// gets or sets the number of major ticks to display
        /// </summary>
        public void MajorTickCount(int value)
        {
            majorTickCount = value;
        }

        protected bool showMajorTicks = true;

        /// <summary>
        /// gets or sets whether or not the major ticks are to be displayed
        /// </summary>
        public bool ShowMajorTicks()
        {
            return showMajorTicks;
        }

        /// <summary>
        /// gets or sets whether or not the major ticks are to be displayed
        /// </summary>
        public void ShowMajorTicks(bool value)
        {
            showMajorTicks = value;
        }

        bool showMinorTicks = true;

        /// <summary>
        /// gets or sets whether or not the minor ticks are to be displayed
        /// </summary>
        public bool ShowMinorTicks()
        {
            return showMinorTicks;
        }

        /// <summary>
        /// gets or sets whether or not the minor ticks are to be displayed
        /// </summary>
        public void ShowMinorTicks(bool value)
        {
            showMinorTicks = value;
        }

        bool showGridLines = true;

        /// <summary>
        /// gets or sets whether or not the grid lines are to be displayed
        /// </summary>
        public bool ShowGridLines()
        {
            return showGridLines;
        }

        /// <summary>
        /// gets or sets whether or not the grid lines are to be displayed
        /// </summary>
        public void ShowGridLines(bool value)
        {
            showGridLines = value;
        }

        protected float tickInterval = 10;

        /// <summary>
        /// gets or sets the value of the axis between gridlines
        /// </summary>
        public float TickInterval()
        {
            return tickInterval;
        }

        /// <summary>
        /// gets or sets the value of the axis between gridlines
        /// </summary>
        public void TickInterval(float value)
        {
            tickInterval = value;
        }

        protected string title = App.StringTable.GetString3();

        /// <summary>
        /// gets or sets the axis label
        /// </summary>
        public string Title()
        {
            return title;
        }

        /// <summary>
        /// gets or sets the axis label
        /// </summary>
        public void Title(string value)
        {
            title = value;
        }

        public abstract float ToPosition(float value);

        public abstract void SetRange(AxisScale range);

        public abstract AxisScale GetRange();

        public abstract float GetLength();

        protected PlotArea plotArea;

        /// <summary>
        /// gets the plot that the axis is based on
        /// </summary>
        public PlotArea Plot()
        {
            return plotArea;
        }

        /// <summary>
        /// paint for major lines
        /// </summary>
        protected SkiaSharp.SKPaint GetMajorPaint()
        {
            // The values are reapplied on every get because derived classes can change the
            // protected fields without going through the setters.
            majorPaint.StrokeWidth = majorLineWidth;
            majorPaint.Color = majorLineColor;

            return majorPaint;
        }

        protected SkiaSharp.SKPaint majorPaint = new SkiaSharp.SKPaint()
        {
            IsAntialias = true
        };

        /// <summary>
        /// paint for minor lines
        /// </summary>
        protected SkiaSharp.SKPaint GetMinorPaint()
        {
            minorPaint.StrokeWidth = minorLineWidth;
            minorPaint.Color = minorLineColor;

            return minorPaint;
        }

        protected SkiaSharp.SKPaint minorPaint = new SkiaSharp.SKPaint()
        {
            IsAntialias = true
        };

        /// <summary>
        /// paint for grid lines
        /// </summary>
        protected SkiaSharp.SKPaint GetGridPaint()
        {
            gridPaint.StrokeWidth = gridLineWidth;
            gridPaint.Color = gridLineColor;

            return gridPaint;
        }

        protected SkiaSharp.SKPaint gridPaint = new SkiaSharp.SKPaint()
        {
            IsAntialias = true
        };

        /// <summary>
        /// paint for axis labels
        /// </summary>
        protected SkiaSharp.SKPaint GetLabelPaint()
        {
            // Font and colour are read from the plot on every call, so changes to the plot apply
            // on the next draw.
            labelPaint.Typeface = plotArea.PrimaryTypeface();
            labelPaint.TextSize = plotArea.PrimaryFontSize();
            labelPaint.Color = plotArea.TextColor();

            return labelPaint;
        }

        protected SkiaSharp.SKPaint labelPaint = new SkiaSharp.SKPaint()
        {
            IsAntialias = true
        };

        /// <summary>
        /// paint for titles
        /// </summary>
        protected SkiaSharp.SKPaint GetTitlePaint()
        {
            titlePaint.Typeface = plotArea.SecondaryTypeface();
            titlePaint.TextSize = plotArea.SecondaryFontSize();
            titlePaint.Color = plotArea.TextColor();

            return titlePaint;
        }

        protected SkiaSharp.SKPaint titlePaint = new SkiaSharp.SKPaint()
        {
            IsAntialias = true
        };

        /// <summary>
        /// number of units between major ticks
        /// </summary>
        protected float GetMajorSpacing()
        {
            // With a majorTickCount of 0 this float division gives infinity rather than throwing.
            return axisLength / majorTickCount;
        }

        /// <summary>
        /// number of ticks along the axis
        /// </summary>
        public float GetTickCount()
        {
            // With a tickInterval of 0 this float division gives infinity rather than throwing.
            return axisLength / tickInterval;
        }

        Dictionary<float, string> customLabels = new Dictionary<float, string>();

        /// <summary>
        /// manually sets the axis labels
        /// </summary>
        /// <param name="positions">the positions (in graph units) of the tick marks</param>
        /// <param name="labels">the text to be used as the labels (must be same length as positions)</param>
        public void SetLabels(List<float> positions, List<string> labels = null)
        {
            int count = positions.Count;

            // If the label count does not match the position count, the call is ignored and the
            // existing labels stay.
            if (labels != null && labels.Count != count)
                return;

            Dictionary<float, string> result = new Dictionary<float, string>();

            if (labels == null)
            {
                // With no labels given, existing custom text is kept for known positions, and
                // unknown positions get the table's default string. Values are formatted only when
                // no custom labels exist yet.
                if (CustomLabels().Count > 0)
                {
                    foreach (float position in positions)
                    {
                        result[position] = CustomLabels().ContainsKey(position) ? CustomLabels()[position] : App.StringTable.GetString3();
                    }
                }
                else
                {
                    foreach (float position in positions)
                    {
                        result[position] = FormatValue(position);
                    }
                }
            }
            else
            {
                // For duplicate positions, the last label wins.
                for (int i = 0; i < count; i++)
                    result[positions[i]] = labels[i];
            }

            // The whole dictionary is replaced, so positions not passed in lose their labels.
            CustomLabels(result);
        }

        /// <summary>
        /// gets or sets the tick labels directly
        /// </summary>
        public Dictionary<float, string> CustomLabels()
        {
            return customLabels;
        }

        /// <summary>
        /// gets or sets the tick labels directly
        /// </summary>
        public void CustomLabels(Dictionary<float, string> value)
        {
            customLabels = value;
        }

        /// <summary>
        /// Converts tick number to text
        /// </summary>
        public string FormatTick(int index)
        {
            // The index is multiplied by the interval only; the axis minimum is not added. For
            // example, index 3 with interval 10 formats 30.
            float value = tickInterval * index;

            return FormatValue(value);
        }

        /// <summary>
        /// Converts numbers to text with units
        ///
        /// Converts numbers to that they don't have too many decimal digits. Rounds less significant digits
        /// </summary>
        public string FormatValue(float value)
        {
            // Five significant digits are allowed.
            int digits = DefaultMinorDivisions + 1;

            // Values below 1 in size, including zero, take this path, so Log10 below never sees
            // zero. Five decimals are formatted, then trailing zeros and the point are trimmed.
            if (Math.Abs(value) < 1)
            {
                string format = App.StringTable.svq() + new string('0', digits);
                return value.ToString(format).TrimEnd('0').TrimEnd('.');
            }

            // Number of digits before the decimal point. For example, 123.4 gives floor(2.09) + 1
            // = 3, leaving 2 decimals.
            int magnitude = (int)Math.Floor(Math.Log10(Math.Abs(value))) + 1;

            // Values of 100000 and above use the separate large-number format.
            if (magnitude > digits)
            {
                return value.ToString(App.StringTable.tvc());
            }

            int decimals = Math.Max(0, digits - magnitude);

            string pattern = App.StringTable.svq() + new string('#', decimals);

            return value.ToString(pattern);
        }

        string numberFormat = App.StringTable.uiz();

        /// <summary>
        /// gets or sets the number format of the axis
        /// </summary>
        public string NumberFormat()
        {
            return numberFormat;
        }

        /// <summary>
        /// gets or sets the number format of the axis
        /// </summary>
        public void NumberFormat(string value)
        {
            numberFormat = value;
        }

        /// <summary>
        /// Zooms the range of the axis by a factor
        /// </summary>
        /// <param name="factor">zoom factor</param>
        /// <param name="maxSteps">maximum number of gridlines for the resulting axis</param>
        public void ZoomRange(float factor, int maxSteps)
        {
            // The zoomed range is written back through SetRange, so the change applies even when
            // GetRange returns a copy.
            AxisScale range = GetRange();

            range.Zoom(factor, maxSteps);

            SetRange(range);
        }
    }
}
