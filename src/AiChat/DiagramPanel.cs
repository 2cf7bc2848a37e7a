/*
 * Holds a list of diagram items together with one plot area, a horizontal axis, a value axis and a
 * legend, and renders them into a SkiaSharp bitmap. The color setters and ApplyTheme push colors
 * into the plot area, axes and legend, which are the objects the drawing code reads. RenderBitmap
 * first sets the plot bounds from the given area. It then paints the background, ticks, clipped
 * items, legend and frame, and finally the label. GetMinCorner, GetMaxCorner and GetBounds combine
 * per-item extents, all measured against the horizontal axis range.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Dialogs;
using App.Charts.Axes;
using App;

namespace AiChat
{
    internal class DiagramPanel
    {
        #region Properties
        public List<DiagramItem> Elements() { return elements; }
        public HorizontalAxis StartHandle() { return horizontalAxis; }
        public ValueAxisRenderer EndHandle() { return valueAxis; }
        public PlotArea Plot() { return plotArea; }
        public SKColor PrimaryColor() { return primaryColor; }
        public void PrimaryColor(SKColor value) { primaryColor = value; legend.BackgroundColor(value); }
        public SKColor TextColor() { return textColor; }
        public void TextColor(SKColor value) { textColor = value; plotArea.TextColor(value); }
        public SKColor AccentColor() { return accentColor; }
        /// <summary>
        /// Accent color drives the plot border stroke, the minor lines of both axes and the legend
        /// border. The field itself is only read back by the getter.
        /// </summary>
        public void AccentColor(SKColor value) { accentColor = value; plotArea.StrokeColor(value); horizontalAxis.MinorLineColor(value); valueAxis.MinorLineColor(value); legend.BorderColor(value); }
        public SKColor BorderColor() { return borderColor; }
        public void BorderColor(SKColor value) { borderColor = value; horizontalAxis.GridLineColor(value); valueAxis.GridLineColor(value); }
        public SKColor GridColor() { return gridColor; }
        public void GridColor(SKColor value) { gridColor = value; horizontalAxis.MajorLineColor(value); valueAxis.MajorLineColor(value); }
        public string Label() { return label; }
        public void Label(string value) { label = value; }
        public LegendBox Legend() { return legend; }
        public bool LabelBelow() { return labelBelow; }
        public void LabelBelow(bool value) { labelBelow = value; }
        #endregion

        #region Member variables
        protected SKColor primaryColor = SvgHelpers.ParseColor(StringTable.GetPrimaryColor());
        protected SKColor textColor = SKColors.White;
        protected SKColor accentColor = SKColor.Parse(StringTable.GetAccentColor());
        protected SKColor borderColor = SKColor.Parse(StringTable.GetBorderColor());
        /// <summary>
        /// Initialized from the same StringTable entry as borderColor, whereas ApplyTheme reads its
        /// grid color from a separate entry.
        /// </summary>
        protected SKColor gridColor = SKColor.Parse(StringTable.GetBorderColor());
        private List<DiagramItem> elements = new List<DiagramItem>();
        private string label = StringTable.GetString3();
        private LegendBox legend = new LegendBox();
        private bool labelBelow = false;
        private PlotArea plotArea;
        private HorizontalAxis horizontalAxis;
        private ValueAxisRenderer valueAxis;
        #endregion

        #region Public methods
        /// <summary>
        /// Starts the plot at 100x100 with origin (50,50) and unit scale; RenderBitmap and
        /// ApplyPlotLayout replace the bounds later. Both axes are constructed with this same
        /// PlotArea instance.
        /// </summary>
        public DiagramPanel()
        {
            plotArea = new PlotArea(new SKRect(0f, 0f, 100f, 100f), new SKPoint(50f, 50f), new SKPoint(1f, 1f));
            horizontalAxis = new HorizontalAxis(plotArea);
            valueAxis = new ValueAxisRenderer(plotArea);
        }

        /// <summary>
        /// Writes colors straight to the plot area, axes and legend rather than through the
        /// setters, so apart from PrimaryColor the getters keep returning their earlier values.
        /// When dark is true, the background becomes white and the text, accent, border and grid
        /// colors go through InvertColor.
        /// </summary>
        public void ApplyTheme(bool dark)
        {
            SKColor background = SKColor.Parse(StringTable.GetPrimaryColor());
            SKColor text = SKColors.White;
            SKColor accent = SKColor.Parse(StringTable.GetAccentColor());
            SKColor border = SKColor.Parse(StringTable.GetBorderColor());
            SKColor grid = SKColor.Parse(StringTable.GetGridColor());
            if (dark)
            {
                background = SKColors.White;
                text = SvgHelpers.InvertColor(text);
                accent = SvgHelpers.InvertColor(accent);
                border = SvgHelpers.InvertColor(border);
                grid = SvgHelpers.InvertColor(grid);
            }

            this.PrimaryColor(background);
            plotArea.StrokeColor(accent);
            plotArea.TextColor(text);
            horizontalAxis.MinorLineColor(accent);
            horizontalAxis.GridLineColor(border);
            horizontalAxis.MajorLineColor(grid);
            valueAxis.MinorLineColor(accent);
            valueAxis.GridLineColor(border);
            valueAxis.MajorLineColor(grid);
            legend.BackgroundColor(background);
            legend.BorderColor(accent);
        }

        /// <summary>
        /// The area is truncated to whole pixels before it becomes the plot bounds. For example,
        /// (10.7, 5.2, 110.9, 80.0) gives left 10, top 5, width 100 and height 74, so the bounds
        /// are (10,5,110,79). The bitmap size comes from width and height, not from the area.
        /// </summary>
        public SKBitmap RenderBitmap(SKRect area, int width, int height, float zoom = 1f)
        {
            int left = (int)area.Left;
            int top = (int)area.Top;
            int areaWidth = (int)area.Width;
            int areaHeight = (int)area.Height;
            plotArea.Bounds(new SKRect(left, top, areaWidth + left, areaHeight + top));
            // The plot scale is set to the axes' tick counts on every render, overwriting the
            // value given in the constructor.
            plotArea.Scale(new SKPoint(horizontalAxis.GetTickCount(), valueAxis.GetTickCount()));
            SKBitmap bitmap = new SKBitmap(width, height);
            SKCanvas canvas = new SKCanvas(bitmap);
            // A zoom of 1 or below is ignored. Larger values scale about the top-left corner, so
            // content beyond width/zoom falls off the bitmap.
            if (zoom > 1f)
            {
                canvas.Scale(zoom, zoom, 0, 0);
            }

            // StrokeWidth returns an int, so this is integer division: both width 2 and width 3
            // give 1.
            float halfStroke = plotArea.StrokeWidth() / 2;
            SKPaint borderPaint = plotArea.GetStrokePaint();
            // Src blending replaces every pixel, alpha included, so whatever the new bitmap held
            // is overwritten.
            canvas.DrawColor(this.PrimaryColor(), SKBlendMode.Src);
            // Ticks are drawn before the clip is set, so they are not limited to the plot bounds.
            horizontalAxis.RenderMajorTicks(canvas);
            valueAxis.RenderMajorTicks(canvas);
            horizontalAxis.RenderMinorTicks(canvas);
            valueAxis.RenderMinorTicks(canvas);
            canvas.Save();
            canvas.ClipRect(plotArea.Bounds(), SKClipOperation.Intersect);
            // Iterates a copy, so changes to Elements() made while items draw don't disturb this
            // loop. The same copy is passed to the legend.
            List<DiagramItem> items = new List<DiagramItem>(elements);
            foreach (DiagramItem item in items)
            {
                item.Render(canvas, plotArea, horizontalAxis, valueAxis);
            }

            legend.DrawLegend(items, canvas, plotArea);
            if (StartHandle().ShowGridLines() || EndHandle().ShowGridLines())
            {
                // The frame is inset by half the stroke so the whole line stays inside the clip.
                // With stroke 2 and a 100x74 plot at (10,5), it is drawn at (11,6) with size
                // 98x72.
                canvas.DrawRect(left + halfStroke, top + halfStroke, areaWidth - halfStroke * 2f, areaHeight - halfStroke * 2f, borderPaint);
            }

            // Restoring removes the clip so the label can be drawn above the plot area.
            canvas.Restore();
            if (!string.IsNullOrEmpty(label))
            {
                SKPaint labelPaint = plotArea.GetSecondaryTextPaint();
                SKSize labelSize = SvgHelpers.MeasureTextSize(label, labelPaint);
                // Centered over the full bitmap width, with the baseline one pixel above the plot
                // top minus the label height. LabelBelow instead puts the baseline at twice the
                // label height from the bitmap's top.
                SKPoint labelPosition = new SKPoint((width - labelSize.Width) / 2f, Plot().Bounds().Top - labelSize.Height - 1f);
                if (LabelBelow())
                {
                    labelPosition.Y = labelSize.Height * 2f;
                }

                canvas.DrawText(label, labelPosition.X, labelPosition.Y, labelPaint);
            }

            canvas.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Returns (0,0) when there are no items. Otherwise it returns the component-wise minimum
        /// of each item's min point, so (3,7) and (5,2) give (3,2).
        /// </summary>
        public SKPoint GetMinCorner()
        {
            if (Elements().Count == 0)
            {
                return default;
            }

            AxisScale range = StartHandle().GetRange();
            SKPoint minCorner = new SKPoint(float.MaxValue, float.MaxValue);
            foreach (DiagramItem item in Elements())
            {
                SKPoint point = item.GetMinPoint(range);
                minCorner.X = Math.Min(point.X, minCorner.X);
                minCorner.Y = Math.Min(point.Y, minCorner.Y);
            }

            return minCorner;
        }

        /// <summary>
        /// Mirror of GetMinCorner using maxima, seeded from float.MinValue, so (3,7) and (5,2) give
        /// (5,7).
        /// </summary>
        public SKPoint GetMaxCorner()
        {
            if (Elements().Count == 0)
            {
                return default;
            }

            AxisScale range = StartHandle().GetRange();
            SKPoint maxCorner = new SKPoint(float.MinValue, float.MinValue);
            foreach (DiagramItem item in Elements())
            {
                SKPoint point = item.GetMaxPoint(range);
                maxCorner.X = Math.Max(point.X, maxCorner.X);
                maxCorner.Y = Math.Max(point.Y, maxCorner.Y);
            }

            return maxCorner;
        }

        /// <summary>
        /// Returns the union of the item rectangles. The first item seeds the result so the default
        /// empty rectangle never widens it; with no items, an empty rectangle is returned.
        /// </summary>
        public SKRect GetBounds()
        {
            if (Elements().Count == 0)
            {
                return default;
            }

            AxisScale range = StartHandle().GetRange();
            SKRect bounds = default;
            bool first = true;
            foreach (DiagramItem item in Elements())
            {
                SKRect itemBounds = item.GetBounds5(range);
                if (first)
                {
                    bounds = itemBounds;
                    first = false;
                }
                else
                {
                    bounds.Left = Math.Min(bounds.Left, itemBounds.Left);
                    bounds.Top = Math.Min(bounds.Top, itemBounds.Top);
                    bounds.Right = Math.Max(bounds.Right, itemBounds.Right);
                    bounds.Bottom = Math.Max(bounds.Bottom, itemBounds.Bottom);
                }
            }

            return bounds;
        }

        /// <summary>
        /// The margin is half of what ratio leaves and is applied to the left and top only. Ratio
        /// 0.8 with width 500 and height 300 gives margin 0.1 and rectangle (50,30,500,270), whose
        /// right edge is the full width. Each axis range is read before the bounds change and set
        /// again afterwards.
        /// </summary>
        public SKRect ApplyPlotLayout(float width, float height, float ratio = 0.8f)
        {
            float margin = (1f - ratio) / 2f;
            float plotHeight = height * ratio;
            float left = width * margin;
            float top = height * margin;
            SKRect plotRect = new SKRect(left, top, width, plotHeight + top);
            AxisScale horizontalRange = StartHandle().GetRange();
            AxisScale valueRange = EndHandle().GetRange();
            Plot().Bounds(plotRect);
            EndHandle().SetRange(valueRange);
            StartHandle().SetRange(horizontalRange);
            return plotRect;
        }
        #endregion
    }
}
