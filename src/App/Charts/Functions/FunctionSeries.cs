/*
 * Samples a function across an axis range to build curve segments for a shaded line series.
 * BuildSegments steps X from the range minimum by Step and starts a new segment whenever the
 * function returns NaN or infinity, so the curve breaks across undefined stretches.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using AiChat;
using App.Charts.Bars;

namespace App.Charts.Functions
{
    /// <summary>
    /// 函数曲线图形
    /// </summary>
    internal class FunctionSeries : ShadedLineSeries
    {
        public FunctionSeries()
        {

        }

        public FunctionSeries(Func<float, float> function)
        {
            Function = function;
        }

        /// <summary>
        /// 用于绘制函数型直线的委托
        /// </summary>
        public Func<float, float> Function { get; set; }
        /// <summary>
        /// 委托取值的步长
        /// </summary>
        public float Step { get; set; } = .1F;

        protected override List<List<SKPoint>> BuildSegments(AxisScale range)
        {
            if (Function == null)
                return new List<List<SKPoint>>();
            float minX = range.Minimum();
            float maxX = range.Maximum();
            // At least 3 intervals and len + 1 samples: range -2 to 8 with Step 0.1 gives len 100,
            // and a range narrower than three steps still samples 4 points, running past the
            // maximum.
            int len = (int)Math.Max(3, Math.Ceiling((maxX - minX) / Step));
            float xStep = Step;
            var dataLines = new List<List<SKPoint>>();
            dataLines.Add(new List<SKPoint>());
            for (int i = 0; i <= len; i++)
            {
                var x = i * xStep + minX;
                var y = 0F;
                try
                {
                    y = Function(x);
                    if (float.IsInfinity(y) || float.IsNaN(y))
                    {
                        // A new segment opens only if the current one has points, so runs of
                        // undefined values leave no empty segments between curves, though the last
                        // segment can end up empty.
                        if (dataLines[dataLines.Count - 1].Count > 0)
                            dataLines.Add(new List<SKPoint>());
                        continue;
                    }
                }
                catch
                {
                    // A throwing call skips that point without opening a new segment.
                    continue;
                }
                var pt = new SKPoint(x, y);
                dataLines[dataLines.Count - 1].Add(pt);
            }
            return dataLines;
        }
    }
}
