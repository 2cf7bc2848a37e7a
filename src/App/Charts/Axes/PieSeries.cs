/*
 * Draws a pie chart in which each value becomes a wedge whose angle is its share of the sum,
 * filled with a palette colour chosen by index. A wedge may also get an outline, and a label
 * placed halfway out from the centre in a colour that contrasts with the slice. The pie is a
 * circle centred in the plot area, sized to the shorter side. Draw reconfigures the inherited fill
 * and stroke paints in place. It borrows the plot area's secondary text paint and restores that
 * paint's colour afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using AiChat;
using Dialogs;

namespace App.Charts.Axes
{
    internal class PieSeries : DiagramItem
    {
        /// <summary>
        /// Each entry's sweep is its share of the sum times 360 degrees; for example {1, 1, 2}
        /// gives wedges of 90, 90 and 180 degrees.
        /// </summary>
        public List<float> Values { get; set; } = new List<float>();

        /// <summary>
        /// Labels are picked by index modulo the list length, so a short list repeats; an empty
        /// list turns labels off entirely.
        /// </summary>
        public List<string> Labels { get; set; } = new List<string>();

        /// <summary>
        /// Colour strings are parsed with SKColor.Parse on every draw and picked by index modulo
        /// the array length; with five values and three colours, slice 3 reuses colour 0.
        /// </summary>
        public string[] Colors { get; set; } = PaletteLookup.MutedNames;

        public SKColor StrokeColor { get; set; } = SKColors.Black;

        /// <summary>
        /// A width of zero or less disables the outline.
        /// </summary>
        public float StrokeWidth { get; set; } = 1f;

        /// <summary>
        /// Defaults to 255, which draws the slices fully opaque unless callers set it.
        /// </summary>
        public byte Alpha { get; set; } = 255;

        public PieSeries()
        {
        }
        /// <summary>
        /// Keeps the caller's lists themselves, so later changes to them show up on the next draw.
        /// </summary>
        public PieSeries(List<float> values, List<string> labels)
        {
            Values = values;
            Labels = labels;
        }
        /// <summary>
        /// Returns null when the colour is empty or the width is not positive, and Draw tests for
        /// that before drawing outlines; otherwise it returns the shared inherited strokePaint
        /// after overwriting its colour and width.
        /// </summary>
        private SKPaint CreateOutlinePaint()
        {
            if (StrokeColor.Equals(SKColor.Empty) || StrokeWidth <= 0f)
            {
                return null;
            }

            var outlinePaint = strokePaint;
            outlinePaint.Color = StrokeColor;
            outlinePaint.StrokeWidth = StrokeWidth;
            return outlinePaint;
        }
        protected override void Draw(SKCanvas canvas, PlotArea plotArea, HorizontalAxis horizontalAxis, ValueAxisRenderer valueAxis)
        {
            if (Values.Count == 0)
            {
                return;
            }

            var slicePaint = fillPaint;
            var outlinePaint = CreateOutlinePaint();
            var count = Values.Count;
            float total = Values.Sum();
            var midX = plotArea.Bounds().MidX;
            var midY = plotArea.Bounds().MidY;
            float startAngle = 0f;
            // The diameter is the smaller side, so the circle fits; a 400 by 300 area gives a 300
            // pixel pie centred in the area.
            float diameter = Math.Min(plotArea.Bounds().Width, plotArea.Bounds().Height);
            var pieRect = new SKRect(midX - (diameter / 2f), midY - (diameter / 2f), midX + (diameter / 2f), midY + (diameter / 2f));
            // This paint belongs to the plot area, so its colour is saved here and put back after
            // the loop.
            var labelPaint = plotArea.GetSecondaryTextPaint();
            var originalColor = labelPaint.Color;
            for (int i = 0; i < count; i++)
            {
                // Skia measures arc angles in degrees clockwise from the positive x axis, and
                // useCenter true below turns each arc into a closed wedge.
                float sweepAngle = (360f * Values[i]) / total;
                var sliceColor = SKColor.Parse(Colors[i % Colors.Length]);
                // Alpha only affects the fill; the label contrast further down is computed from
                // the opaque slice colour.
                slicePaint.Color = sliceColor.WithAlpha(Alpha);
                canvas.DrawArc(pieRect, startAngle, sweepAngle, true, slicePaint);
                if (outlinePaint != null)
                {
                    // The outline is drawn after the fill so it stays visible on top of it.
                    canvas.DrawArc(pieRect, startAngle, sweepAngle, true, outlinePaint);
                }

                if (Labels.Count > 0)
                {
                    var text = Labels[i % Labels.Count];
                    // The middle angle is converted to radians; start 0 and sweep 90 give 45
                    // degrees, which is π/4.
                    double middleAngle = ((startAngle + (sweepAngle / 2f)) / 180f) * Math.PI;
                    var textSize = SvgHelpers.MeasureTextSize(text, labelPaint);
                    // The labels sit at half the pie's radius.
                    float labelRadius = diameter / 4f;
                    // The text is centred horizontally on the label point; half the height is
                    // added to y because DrawText positions text by its baseline.
                    float textX = (midX + (labelRadius * (float)Math.Cos(middleAngle))) - (textSize.Width / 2f);
                    float textY = midY + (labelRadius * (float)Math.Sin(middleAngle)) + (textSize.Height / 2f);
                    labelPaint.Color = SvgHelpers.GetContrastingTextColor(sliceColor);
                    canvas.DrawText(text, textX, textY, labelPaint);
                }

                // Accumulating the sweeps makes each wedge start where the previous one ended, so
                // the slices together cover 360 degrees.
                startAngle += sweepAngle;
            }

            labelPaint.Color = originalColor;
        }
        public override void DrawItem(SKCanvas canvas, SKRect rect)
        {
        }
        public override SKPoint GetMaxPoint(AxisScale scale)
        {
            // The bounds ignore Values and report a square spanning the scale's minimum to maximum
            // on both axes.
            return new SKPoint(scale.Maximum(), scale.Maximum());
        }
        public override SKPoint GetMinPoint(AxisScale scale)
        {
            return new SKPoint(scale.Minimum(), scale.Minimum());
        }
        public override SKRect GetBounds5(AxisScale scale)
        {
            return new SKRect(scale.Minimum(), scale.Minimum(), scale.Maximum(), scale.Maximum());
        }
    }
}
