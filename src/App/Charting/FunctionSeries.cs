/*
 * Samples a one-argument function across the x range of the axis at a fixed step, 0.1 chart units
 * by default, and returns the samples as polylines. A new polyline starts wherever the function
 * returns infinity or NaN, so the curve is split at those points.
 */
using System;
using System.Collections.Generic;
using GameCore;
using SkiaSharp;

namespace App.Charting
{
    internal class FunctionSeries : SampledSeriesBase
    {
        public Func<float, float> Function
        {
            get => function;
            set => function = value;
        }

        public float Step
        {
            get => step;
            set => step = value;
        }

        private Func<float, float> function;
        private float step;

        public FunctionSeries()
        {
            step = 0.1f;
        }

        public FunctionSeries(Func<float, float> function)
        {
            step = 0.1f;
            Function = function;
        }

        protected override List<List<SKPoint>> SamplePolylines(AxisRange range)
        {
            if (Function == null) { return new List<List<SKPoint>>(); }

            float xMin = range.xMinimum;
            float xMax = range.xMaximum;
            // At least 3 steps are taken, and the loop runs to stepCount inclusive: a range of 0
            // to 2 with step 0.5 gives 4 steps and 5 samples.
            int stepCount = (int)Math.Max(3, Math.Ceiling((xMax - xMin) / Step));
            float _step = Step;

            List<List<SKPoint>> pts = new List<List<SKPoint>>();
            pts.Add(new List<SKPoint>());

            for (int x = 0; x <= stepCount; x++)
            {
                float xPoint = x * _step + xMin;
                float yPoint = 0;

                // A function that throws makes the loop skip that sample without splitting the
                // polyline, unlike an infinite or NaN result.
                try
                {
                    yPoint = Function(xPoint);

                    if (float.IsInfinity(yPoint) || float.IsNaN(yPoint))
                    {
                        // A new list is added only when the current one has points, so a run of
                        // bad values makes one break instead of several empty lists.
                        if (pts[pts.Count - 1].Count > 0) { pts.Add(new List<SKPoint>()); }

                        continue;
                    }
                }
                catch { continue; }

                pts[pts.Count - 1].Add(new SKPoint(xPoint, yPoint));
            }

            return pts;
        }
    }
}
