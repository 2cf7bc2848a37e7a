/*
 * Draws a bar series on a plot area: each integer value is paired by index with an X position and
 * drawn as a filled, optionally outlined rectangle running from the origin's Y to the value.
 * Positions default to 1, 2, 3 and so on when only values are given. Fill and outline reuse the
 * shared fillPaint and strokePaint, whose color and width are overwritten on every draw.
 * GetMaxPoint, GetMinPoint and GetBounds5 report data-space extents, with GetBounds5 widening X by
 * half a bar and always including zero on Y.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using SkiaSharp;
using AiChat;
using App.Charts.Axes;

namespace App.Charts.Bars
{
    /// <summary>
    /// 垂直方向柱状图形
    /// </summary>
    internal class BarSeries : DiagramItem
    {
        public BarSeries()
        {
            Values = new List<int>();
            Positions = new List<float>();
            BarWidth = .8F;
            FillColor = SKColor.Parse(StringTable.GetBarColor());
            StrokeColor = SKColors.Black;
            StrokeWidth = 1;
        }

        public BarSeries(List<int> values)
        {
            Values = new List<int>();
            Positions = new List<float>();
            BarWidth = .8F;
            FillColor = SKColor.Parse(StringTable.GetBarColor());
            StrokeColor = SKColors.Black;
            StrokeWidth = 1;
            Values.AddRange(values);
            for (int i = 0, count = Values.Count; i < count; i++)
            {
                // Positions start at 1, so values [5, 3, 7] get positions [1, 2, 3].
                Positions.Add(i + 1);
            }
        }

        public BarSeries(List<int> values, List<float> positions)
        {
            Values = new List<int>();
            Positions = new List<float>();
            BarWidth = .8F;
            FillColor = SKColor.Parse(StringTable.GetBarColor());
            StrokeColor = SKColors.Black;
            StrokeWidth = 1;
            Values.AddRange(values);
            // Positions are read by index alongside Values and must have at least as many entries,
            // since Draw reads Positions[i] for every value.
            Positions.AddRange(positions);
        }

        /// <summary>
        /// Y轴数据
        /// </summary>
        public List<int> Values { get; set; }
        /// <summary>
        /// X轴数据
        /// </summary>
        public List<float> Positions { get; set; }
        /// <summary>
        /// 单个柱子宽度占单元格比例(0-1)
        /// </summary>
        public float BarWidth { get; set; }
        /// <summary>
        /// 填充颜色
        /// </summary>
        public SKColor FillColor { get; set; }
        /// <summary>
        /// 描边颜色
        /// </summary>
        public SKColor StrokeColor { get; set; }
        /// <summary>
        /// 描边线宽
        /// </summary>
        public float StrokeWidth { get; set; }

        private SKPaint CreateBorderPaint()
        {
            // Returns null, meaning no outline, when the color is SKColor.Empty or the width is
            // not positive.
            if (StrokeColor.Equals(SKColor.Empty) || StrokeWidth <= 0)
                return null;
            var p = strokePaint;
            p.Color = StrokeColor;
            p.StrokeWidth = StrokeWidth;
            return p;
        }

        protected override void Draw(SKCanvas g, PlotArea plot, HorizontalAxis xAxis, ValueAxisRenderer yAxis)
        {
            if (Values.Count == 0)
                return;
            var barPaint = fillPaint;
            barPaint.Color = FillColor;
            // BarWidth is in data units, so 0.8 at 50 pixels per unit gives a 40-pixel bar.
            float w = BarWidth * plot.Scale().X;
            var borderPen = CreateBorderPaint();
            var count = Values.Count;
            for (int i = 0; i < count; i++)
            {
                // Shifting left by half a bar centers it on its position: position 2, BarWidth
                // 0.8, Scale.X 50 and Origin.X 100 give x1 180 and a bar spanning 180 to 220
                // around 200.
                float x = Positions[i] - BarWidth / 2F;
                float y = Values[i];
                float x1 = (x * plot.Scale().X) + plot.Origin().X;
                float y1 = (plot.Origin().Y) - (y * plot.Scale().Y);
                // The rectangle runs from the value's pixel Y to the origin's Y, so every bar
                // grows from the baseline.
                SKRect rect = new SKRect(x1, y1, w + x1, plot.Origin().Y);
                g.DrawRect(rect, barPaint);
                if (borderPen != null)
                    g.DrawRect(rect, borderPen);
            }
        }

        public override void DrawItem(SKCanvas g, SKRect rect)
        {
            if (Values.Count == 0)
                return;
            var linePaint = fillPaint;
            linePaint.Color = FillColor;
            SKPaint borderPen = CreateBorderPaint();
            g.DrawRect(rect, linePaint);
            if (borderPen != null)
                g.DrawRect(rect, borderPen);
        }

        public override SKPoint GetMaxPoint(AxisScale scale)
        {
            // Empty data yields the point (0, 0).
            if (Values.Count == 0 || Positions.Count == 0)
                return new SKPoint();
            // X and Y are taken independently, so the point pairs the largest position with the
            // largest value even if they belong to different bars.
            float max = Positions.Max(), min = Values.Max();
            return new SKPoint(max, min);
        }

        public override SKPoint GetMinPoint(AxisScale scale)
        {
            if (Values.Count == 0 || Positions.Count == 0)
                return new SKPoint();
            float max = Positions.Min(), min = Values.Min();
            return new SKPoint(max, min);
        }

        public override SKRect GetBounds5(AxisScale scale)
        {
            if (Values.Count == 0 || Positions.Count == 0)
                return new SKRect();
            float x = Positions.Min() - BarWidth / 2;
            float y = Values.Min();
            float right = Positions.Max() + BarWidth / 2;
            float bottom = Values.Max();
            // Zero is included vertically because bars start at the baseline: values [3, 5] give 0
            // to 5, and [-2, 5] give -2 to 5.
            float top = Math.Min(0, y);
            float bot = Math.Max(0, bottom);
            SKRect rect = new SKRect(x, top, right, bot);
            return rect;
        }
    }
}
