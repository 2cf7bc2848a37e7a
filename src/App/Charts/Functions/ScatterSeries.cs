/*
 * Holds a list of data points and hands it to the inherited shaded-line drawing as one segment
 * through BuildSegments. Constructors and add methods fill the list in several ways: from paired x
 * and y sequences, from y values with the index as x, or from dictionaries sorted by key. XValues
 * and YValues copy one coordinate of each point into a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using App.Charts.Bars;
using AiChat;

namespace App.Charts.Functions
{
    internal class ScatterSeries : ShadedLineSeries
    {
        protected List<SKPoint> points = new List<SKPoint>();

        /// <summary>
        /// Returns the live list rather than a copy, so callers' edits change what is drawn.
        /// </summary>
        public List<SKPoint> Points => points;

        public ScatterSeries()
        {
            points = new List<SKPoint>();
        }
        /// <summary>
        /// Stores the caller's list itself, so later changes to it are drawn and AddPoint writes
        /// into it.
        /// </summary>
        public ScatterSeries(List<SKPoint> points)
        {
            this.points = points;
        }
        /// <summary>
        /// The count comes from xValues and ys is indexed with it, so extra y values are ignored
        /// and fewer y values throw IndexOutOfRangeException. Both sequences are enumerated more
        /// than once.
        /// </summary>
        public ScatterSeries(IEnumerable<float> xValues, IEnumerable<float> yValues)
        {
            var count = xValues.Count();
            points = new List<SKPoint>();
            var xs = xValues.ToArray();
            var ys = yValues.ToArray();
            for (var i = 0; i < count; i++)
            {
                points.Add(new SKPoint(xs[i], ys[i]));
            }
        }
        public ScatterSeries(IEnumerable<double> xValues, IEnumerable<double> yValues)
        {
            var count = xValues.Count();
            points = new List<SKPoint>();
            var xs = xValues.ToArray();
            var ys = yValues.ToArray();
            for (var i = 0; i < count; i++)
            {
                points.Add(new SKPoint((float)xs[i], (float)ys[i]));
            }
        }
        /// <summary>
        /// Each value's position becomes its x, so {4, 7} gives (0, 4) and (1, 7).
        /// </summary>
        public ScatterSeries(IEnumerable<float> yValues)
        {
            var count = yValues.Count();
            points = new List<SKPoint>();
            var ys = yValues.ToArray();
            for (var i = 0; i < count; i++)
            {
                points.Add(new SKPoint(i, ys[i]));
            }
        }
        public ScatterSeries(Dictionary<double, int> pairs)
        {
            // The field initializer has already created the list that AddSortedPairs fills here.
            AddSortedPairs(pairs);
        }

        public void AddPoint(float x, float y)
        {
            points.Add(new SKPoint(x, y));
        }
        public void AddPoint(SKPoint point)
        {
            points.Add(point);
        }
        public void AddPoints(List<SKPoint> newPoints)
        {
            points.AddRange(newPoints);
        }
        /// <summary>
        /// Points are added in ascending key order, so {2: 5, 1: 3} gives (1, 3) and then (2, 5).
        /// </summary>
        public void AddSortedPairs(Dictionary<double, int> pairs)
        {
            var keys = pairs.Keys.ToList();
            keys.Sort();
            foreach (var key in keys)
            {
                int value = pairs[key];
                AddPoint((float)key, value);
            }
        }
        public void AddSortedPairs(Dictionary<double, double> pairs)
        {
            var keys = pairs.Keys.ToList();
            keys.Sort();
            foreach (var key in keys)
            {
                var value = (float)pairs[key];
                AddPoint((float)key, value);
            }
        }
        public void AddPoints(SKPoint[] newPoints)
        {
            points.AddRange(newPoints);
        }

        public List<float> XValues()
        {
            var values = new List<float>();
            foreach (var point in points)
            {
                values.Add(point.X);
            }
            return values;
        }
        public List<float> YValues()
        {
            var values = new List<float>();
            foreach (var point in points)
            {
                values.Add(point.Y);
            }
            return values;
        }

        /// <summary>
        /// The whole list is returned as a single segment, and it is the live list rather than a
        /// copy.
        /// </summary>
        protected override List<List<SKPoint>> BuildSegments(AxisScale scale)
        {
            return new List<List<SKPoint>>
            {
                points
            };
        }
        /// <summary>
        /// Replaces the list instead of clearing it, so a list obtained earlier from Points or
        /// passed to a constructor keeps its contents.
        /// </summary>
        public void ClearPoints()
        {
            points = new List<SKPoint>();
        }
    }
}
