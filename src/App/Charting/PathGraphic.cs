/*
 * Draws a filled, optionally outlined shape kept in data coordinates. RenderPath maps a copy of
 * the shape onto the plot, while RenderRect paints the same fill and outline into a given
 * rectangle, and the bounds methods report the shape's extent. Both drawing methods leave out the
 * outline when CreateOutlinePaint returns null.
 */
using System;

using SkiaSharp;

using Welnora.Graph;
using GameCore;
using Localization;

namespace App.Charting
{
    partial class PathGraphic : ChartSeries
    {
        public SKColor FillColor
        {
            get { return fillColor; }
            set { fillColor = value; }
        }
        public SKColor OutlineColor
        {
            get { return outlineColor; }
            set { outlineColor = value; }
        }
        public Single OutlineWidth
        {
            get { return outlineWidth; }
            set { outlineWidth = value; }
        }
        public SKPath Shape
        {
            get { return shape; }
            set { shape = value; }
        }

        /// <summary>
        /// Defaults are a fill color parsed from the string resource, a black one-unit outline and
        /// an empty shape.
        /// </summary>
        public PathGraphic()
        {
            fillColor = SKColor.Parse(Strings.DefaultFillColor());
            outlineColor = SKColors.Black;

            outlineWidth = 1;

            shape = new SKPath();
        }

        /// <summary>
        /// Returns null, meaning no outline, when OutlineColor is SKColor.Empty or OutlineWidth is
        /// zero or negative; callers check for null before stroking.
        /// </summary>
        private SKPaint CreateOutlinePaint()
        {
            if (OutlineColor.Equals(SKColor.Empty) || OutlineWidth <= 0)
            {
                return null;
            }
            SKPaint paint = StrokePaint;
            paint.Color = OutlineColor;
            paint.StrokeWidth = OutlineWidth;
            return paint;
        }

        /// <summary>
        /// Maps data coordinates to screen coordinates. x is scaled and shifted by the origin, and
        /// the y scale is negated so larger values are drawn higher. For example, with scale
        /// (10,10) and origin (50,200), the point (2,3) becomes (70,170). The transform is applied
        /// to a copy, so Shape keeps its data coordinates. The fill is drawn before the outline so
        /// the stroke stays on top.
        /// </summary>
        protected override void RenderPath(SKCanvas canvas, PlotArea area, HorizontalAxis xAxis, VerticalAxis yAxis)
        {
            SKPaint fill = FillPaint;
            fill.Color = FillColor;
            SKPaint outline = CreateOutlinePaint();

            SKMatrix matrix = SKMatrix.CreateScaleTranslation(area.GetScale().X, -area.GetScale().Y, area.GetOrigin().X, area.GetOrigin().Y);
            SKPath transformedShape = new SKPath(Shape);
            transformedShape.Transform(matrix);

            canvas.DrawPath(transformedShape, fill);
            if (outline != null)
            {
                canvas.DrawPath(transformedShape, outline);
            }
            // The transformed copy is needed only for this draw, so it is disposed once fill and
            // outline are done.
            transformedShape.Dispose();
        }

        /// <summary>
        /// Fill first, then the outline, as in RenderPath, but with no coordinate mapping: rect is
        /// used as given.
        /// </summary>
        public override void RenderRect(SKCanvas canvas, SKRect rect)
        {
            SKPaint fill = FillPaint;
            fill.Color = FillColor;
            SKPaint outline = CreateOutlinePaint();

            canvas.DrawRect(rect, fill);
            if (outline != null)
            {
                canvas.DrawRect(rect, outline);
            }
        }

        /// <summary>
        /// Transforming by the identity matrix leaves Shape's points unchanged; the corner comes
        /// from the rectangle ComputeBounds returns for range.
        /// </summary>
        public override SKPoint GetBottomRight(AxisRange range)
        {
            Shape.Transform(SKMatrix.Identity);
            SKRect bounds = ComputeBounds(range);
            return new SKPoint(bounds.Right, bounds.Bottom);
        }
        public override SKPoint GetTopLeft(AxisRange range)
        {
            Shape.Transform(SKMatrix.Identity);
            SKRect bounds = ComputeBounds(range);
            return new SKPoint(bounds.Left, bounds.Top);
        }
        /// <summary>
        /// Reports the shape's own bounds in data coordinates and ignores range. When GetBounds
        /// returns false, as for a path with no points, the result is a zero rectangle.
        /// </summary>
        public override SKRect GetBounds2(AxisRange range)
        {
            Shape.Transform(SKMatrix.Identity);
            SKRect bounds;
            if (Shape.GetBounds(out bounds))
            {
                return bounds;
            }
            return new SKRect();
        }
    }
}
