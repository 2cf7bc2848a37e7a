/*
 * Holds one bar per entry of Heights, drawn at the matching x in Positions, and paints each bar
 * from the bottom of the drawing area to its height, with an optional outline. The constructors
 * fill both lists and set the defaults: width 0.8 chart units, a fill colour parsed from a string,
 * a black stroke and a stroke width of 1. Drawing reuses the paint objects fillPaint and
 * borderPaint and recolours them on every call. GetMinPoint, GetMaxPoint and GetBounds report the
 * extent of the data in chart units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore;
using Localization;
using SkiaSharp;

namespace App.Charting
{
    internal class BarSeries : ChartSeries
    {
        public List<int> Heights { get; set; }

        public List<float> Positions { get; set; }

        public float BarWidth { get; set; }

        public SKColor FillColor { get; set; }

        public SKColor StrokeColor { get; set; }

        public float StrokeWidth { get; set; }

        public BarSeries()
        {
            Heights = new List<int>();
            Positions = new List<float>();
            BarWidth = 0.8f;
            FillColor = SKColor.Parse(Strings.wax());
            StrokeColor = SKColors.Black;
            StrokeWidth = 1;
        }

        /// <summary>
        /// Positions are generated as 1, 2, 3 and so on, so three heights sit at x = 1, 2 and 3.
        /// </summary>
        public BarSeries(List<int> yValues)
        {
            Heights = new List<int>();
            Positions = new List<float>();
            BarWidth = 0.8f;
            FillColor = SKColor.Parse(Strings.wax());
            StrokeColor = SKColors.Black;
            StrokeWidth = 1;

            this.Heights.AddRange(yValues);

            for (int i = 0, count = this.Heights.Count; i < count; ++i)
            {
                Positions.Add(i + 1);
            }
        }

        /// <summary>
        /// DrawBars reads Positions[i] for every index of Heights, so xValues needs at least as
        /// many entries as yValues.
        /// </summary>
        public BarSeries(List<int> yValues, List<float> xValues)
        {
            Heights = new List<int>();
            Positions = new List<float>();
            BarWidth = 0.8f;
            FillColor = SKColor.Parse(Strings.wax());
            StrokeColor = SKColors.Black;
            StrokeWidth = 1;

            this.Heights.AddRange(yValues);
            this.Positions.AddRange(xValues);
        }

        /// <summary>
        /// Create paint to draw the outline's bars
        /// </summary>
        /// <returns>Outline's Paint</returns>
        private SKPaint CreateOutlineBarPaint()
        {
            // An empty stroke colour or a width of zero or less means no outline; null tells the
            // callers to skip the second DrawRect.
            if (StrokeColor.Equals(SKColor.Empty) || StrokeWidth <= 0) { return null; }

            // SKPaint is a class, so this is the same borderPaint object, and its colour and width
            // are overwritten on each call.
            SKPaint paint = borderPaint;

            paint.Color = StrokeColor;
            paint.StrokeWidth = StrokeWidth;

            return paint;
        }

        protected override void DrawBars(SKCanvas canvas, PlotArea plotArea, HorizontalAxis horizontalAxis, VerticalAxis verticalAxis)
        {
            if (Heights.Count == 0) { return; }

            SKPaint _barPaint = fillPaint;

            _barPaint.Color = FillColor;

            // BarWidth is in chart units, and multiplying by the pixel size of one x unit gives
            // the width on screen.
            float barWidth = BarWidth * plotArea.UnitSize.X;
            SKPaint _outlineBarPaint = CreateOutlineBarPaint();
            int count = Heights.Count;

            for (int i = 0; i < count; ++i)
            {
                // Each bar is centred on its position: at x = 3 with width 0.8, the left edge is
                // at 2.6.
                float xValue = Positions[i] - BarWidth / 2;
                float yValue = Heights[i];
                float x = xValue * plotArea.UnitSize.X + plotArea.DrawingSizes.X;
                // Screen y grows downward, so the scaled height is subtracted from DrawingSizes.Y,
                // which is also the bar's bottom edge: with a bottom of 400, 10 pixels per unit
                // and a height of 5, the top is at 350.
                float y = plotArea.DrawingSizes.Y - yValue * plotArea.UnitSize.Y;
                SKRect drawableRect = new SKRect(x, y, barWidth + x, plotArea.DrawingSizes.Y);

                // The fill is drawn first so that the outline lies on top of it.
                canvas.DrawRect(drawableRect, _barPaint);

                if (_outlineBarPaint != null) { canvas.DrawRect(drawableRect, _outlineBarPaint); }
            }
        }

        /// <summary>
        /// Draws one sample bar that fills rect with the same paints as DrawBars; the data matters
        /// only in that an empty series draws nothing.
        /// </summary>
        public override void DrawInRect(SKCanvas canvas, SKRect rect)
        {
            if (Heights.Count == 0) { return; }

            SKPaint _barPaint = fillPaint;

            _barPaint.Color = FillColor;

            SKPaint _outlineBarPaint = CreateOutlineBarPaint();

            canvas.DrawRect(rect, _barPaint);

            if (_outlineBarPaint != null) { canvas.DrawRect(rect, _outlineBarPaint); }
        }

        public override SKPoint GetMaxPoint(AxisRange range)
        {
            // An empty series reports the point (0, 0).
            if (Heights.Count == 0 || Positions.Count == 0) { return new SKPoint(); }

            float maxX = Positions.Max();
            float maxY = Heights.Max();

            return new SKPoint(maxX, maxY);
        }

        public override SKPoint GetMinPoint(AxisRange range)
        {
            if (Heights.Count == 0 || Positions.Count == 0) { return new SKPoint(); }

            float minX = Positions.Min();
            float minY = Heights.Min();

            return new SKPoint(minX, minY);
        }

        public override SKRect GetBounds(AxisRange range)
        {
            if (Heights.Count == 0 || Positions.Count == 0) { return new SKRect(); }

            float xLeft, yTop, xRight, yBottom;

            // Bounds reach half a bar width past the outermost positions, so the edge bars fit:
            // positions 1 to 5 with width 0.8 give 0.6 to 5.4.
            xLeft = Positions.Min() - BarWidth / 2;
            yTop = Heights.Min();
            xRight = Positions.Max() + BarWidth / 2;
            yBottom = Heights.Max();

            // The vertical extent is widened to include zero, where bars start: heights 3 to 7
            // give 0 to 7, and heights -2 to 4 give -2 to 4.
            float  xTop = Math.Min(0, yTop), yLeft = Math.Max(0, yBottom);


            return new SKRect(xLeft, xTop, xRight, yLeft);
        }
    }
}
