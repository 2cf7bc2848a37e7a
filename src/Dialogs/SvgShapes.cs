/*
 * Turns parsed SVG elements into SkiaSharp geometry and drawing. Each shape builds its path from
 * its own Properties in CreatePath; circle, ellipse and line draw through the base DrawShape. A
 * clip path only combines its children's paths and can turn them into a region. The image element
 * decodes its Base64 data into a cached bitmap and draws it scaled to fit its box. The linear
 * gradient builds a shader from its stops, or from those of a referenced gradient, for a given
 * shape.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using App.Charts.Bars;
using SkiaSharp;

// The shapes below came over from the other version's shape classes (App/Banners/keyinfo.cs).

namespace Dialogs
{
    internal class CircleElement : SvgElement
    {
        public CircleElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = App.StringTable.GetCircleTagName();
        }

        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();
            // The circle is centred at (Cx, Cy) with radius R.
            path.AddCircle(Properties.Cx, Properties.Cy, Properties.R, SKPathDirection.Clockwise);
            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            DrawShape(canvas, paint);
        }
    }

    internal class EllipseElement : SvgElement
    {
        public EllipseElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = App.StringTable.GetEllipseTagName();
        }

        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();
            // The oval is built from GetBounds, so the path and the reported bounds always agree.
            path.AddOval(GetBounds(), SKPathDirection.Clockwise);
            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            DrawShape(canvas, paint);
        }

        public override SKRect GetBounds()
        {
            // The box is the centre minus each radius, with twice each radius as its size.
            // Example: Cx 50, Rx 20, Cy 30, Ry 10 gives left 30, top 20, right 70, bottom 40.
            float left = Properties.Cx - Properties.Rx;
            float top = Properties.Cy - Properties.Ry;
            float width = Properties.Rx * 2f;
            float height = Properties.Ry * 2f;
            return new SKRect(left, top, width + left, height + top);
        }
    }

    internal class LineElement : SvgElement
    {
        public LineElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = App.StringTable.GetLineTagName();
        }

        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();
            // An open two-point segment; nothing closes it, so it has no area to fill.
            path.MoveTo(Properties.X1, Properties.Y1);
            path.LineTo(Properties.X2, Properties.Y2);
            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            DrawShape(canvas, paint);
        }
    }

    /// <summary>
    /// A clip path: never drawn itself; its path is the union of its children's paths.
    /// </summary>
    internal class ClipPathElement : SvgElement
    {
        public ClipPathElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = App.StringTable.GetClipPathTagName();
            // Marked as not renderable; DrawContent below is also empty, so nothing is drawn from
            // this element.
            IsRenderable = false;
        }

        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();
            foreach (SvgElement child in Children)
            {
                // Null children are skipped, and children whose paths are empty add nothing.
                if (child == null)
                {
                    continue;
                }
                SKPath childPath = child.CreatePath();
                if (!childPath.IsEmpty)
                {
                    // Each child's path is appended as its own contours rather than joined to the
                    // previous one.
                    path.AddPath(childPath, SKPathAddMode.Append);
                }
            }
            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
        }

        /// <summary>
        /// The region covers the clip path, limited to its tight bounds with each edge truncated to
        /// an integer. Example: bounds 10.7 to 50.2 give a clip rectangle from 10 to 50.
        /// </summary>
        public SKRegion BuildRegion()
        {
            SKRegion region = new SKRegion();
            SKPath path = CreatePath();
            SKRect bounds;
            path.GetTightBounds(out bounds);
            region.SetPath(CreatePath(), new SKRegion(new SKRectI((int)bounds.Left, (int)bounds.Top, (int)bounds.Right, (int)bounds.Bottom)));
            return region;
        }
    }

    internal class SvgImageElement : SvgElement
    {
        private SKBitmap bitmap;

        public SvgImageElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = App.StringTable.GetString88();
        }

        public void SetSourceData(string data)
        {
            // Clearing the cached bitmap makes the next GetBitmap decode the new data.
            Properties.ImageData = data;
            bitmap = null;
        }

        public void SetImage(SKBitmap image)
        {
            // This replaces the cache directly and leaves ImageData as it was, so a later
            // ResetCache returns to decoding that data.
            bitmap = image;
        }

        public SKRect GetRect()
        {
            return new SKRect(Properties.X, Properties.Y, Properties.Width + Properties.X, Properties.Height + Properties.Y);
        }

        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();
            path.AddRect(GetRect(), SKPathDirection.Clockwise);
            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            // Reset discards whatever the caller set on the paint before anti-aliasing is turned
            // on.
            paint.Reset();
            paint.IsAntialias = true;
            // A negative opacity means no alpha-threshold filter is applied.
            if (ComputedProperties.Opacity >= 0f)
            {
                SKRegion region = new SKRegion();
                paint.ImageFilter = SKImageFilter.CreateAlphaThreshold(region, 0f, ComputedProperties.Opacity);
            }
            SKRect rect = GetRect();
            SKBitmap image = GetBitmap();
            // Taking the smaller ratio fits the whole image while keeping its aspect ratio.
            // Example: rect 200x100 and image 400x100 give ratios 0.5 and 1, so scale 0.5 and a
            // 200x50 image at the rect's top-left corner.
            float scaleX = rect.Width / (float)image.Width;
            float scaleY = rect.Height / (float)image.Height;
            float scale = Math.Min(scaleX, scaleY);
            SKMatrix matrix = SKMatrix.CreateScale(scale, scale);
            // The order is scale, then move to the rect's corner, then the element's transform;
            // the translation is applied after scaling, so it is not scaled.
            matrix = MatrixHelper.Translate(matrix, rect.Left, rect.Top);
            matrix = matrix.PostConcat(ComputedProperties.GetTransform());
            // Save and Restore bracket SetMatrix, so the canvas matrix is back as it was for
            // whatever is drawn next.
            canvas.Save();
            canvas.SetMatrix(matrix);
            canvas.DrawBitmap(image, new SKPoint(0f, 0f), paint);
            canvas.Restore();
        }

        public SKBitmap GetBitmap()
        {
            if (bitmap != null)
            {
                return bitmap;
            }
            // Invalid Base64 or an image that fails to decode falls through to a blank bitmap.
            // That fallback is not cached, so each later call tries to decode again.
            try
            {
                byte[] data = Convert.FromBase64String(Properties.ImageData);
                bitmap = SKBitmap.Decode(data);
                if (bitmap != null)
                {
                    return bitmap;
                }
            }
            catch (Exception)
            {
            }
            SKRect rect = GetRect();
            // The blank bitmap's size is the rect truncated to integers.
            return new SKBitmap((int)rect.Width, (int)rect.Height, false);
        }

        public void ResetCache()
        {
            bitmap = null;
        }
    }

    internal class LinearGradientElement : SvgPaintServer
    {
        public LinearGradientElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = App.StringTable.GetLinearGradientTagName();
        }

        public override SKShader CreateShader(SKRect bounds, SvgElement shape)
        {
            // The shape's bounds are the default box, unless the gradient units select the bounds
            // passed in.
            SKRect shapeBounds = shape.GetBounds();
            List<SvgElement> stops = new List<SvgElement>();
            // A reference (its first character is dropped before lookup) gives this gradient the
            // referenced gradient's stops when it has none of its own. It also merges this style
            // over a copy of the referenced style and stores the result back, so later calls see
            // the merged style.
            if (!string.IsNullOrEmpty(Properties.Href))
            {
                SvgElement referenced = Document.GetElement(Properties.Href.Substring(1));
                stops.AddRange(Children.Count > 0 ? Children : referenced.Children);
                ElementStyle style = referenced.Properties.Copy();
                style.Merge(Properties);
                Properties = style;
            }
            else
            {
                stops = Children;
            }
            SKRect rect = shapeBounds;
            // With user-space units the bounds passed in are used. Otherwise the shape's own
            // bounds are used.
            if (!string.IsNullOrEmpty(Properties.GradientUnits) && Properties.GradientUnits.Equals(App.StringTable.xus()))
            {
                rect = bounds;
            }
            // A coordinate given as a percentage is a fraction of the box size. Example: width
            // 200 and 25 gives Left + 50. Otherwise the value is an offset from Left or Top.
            float startX = rect.Left + (Properties.IsPercent("x1") ? (rect.Width * Properties.X1 / 100f) : Properties.X1);
            float startY = rect.Top + (Properties.IsPercent("y1") ? (rect.Height * Properties.Y1 / 100f) : Properties.Y1);
            float endX = rect.Left + (Properties.IsPercent("x2") ? (rect.Width * Properties.X2 / 100f) : Properties.X2);
            float endY = rect.Top + (Properties.IsPercent("y2") ? (rect.Height * Properties.Y2 / 100f) : Properties.Y2);
            // Every stop must be a GradientStopElement; any other child throws an
            // InvalidCastException from the cast below.
            int count = stops.Count;
            SKColor[] colors = new SKColor[count];
            float[] positions = new float[count];
            for (int i = 0; i < count; i++)
            {
                GradientStopElement stop = (GradientStopElement)stops[i];
                colors[i] = stop.ComputeColor(shape.ComputedProperties);
                // The first position is forced to 0 and the last to 1, and only the stops between
                // use their Offset. Example: offsets 0.2, 0.5, 0.9 become 0, 0.5, 1. A single stop
                // gets 0.
                positions[i] = (i == 0) ? 0f : ((i == count - 1) ? 1f : stop.Properties.Offset);
            }
            // The shape's transform goes on first. The gradient transform is pre-concatenated, so
            // it acts on gradient coordinates before the shape's transform.
            SKMatrix matrix = SKMatrix.CreateIdentity();
            if (!shape.ComputedProperties.Transform.IsIdentity)
            {
                matrix = matrix.PostConcat(shape.ComputedProperties.Transform);
            }
            if (!Properties.GradientTransform.IsIdentity)
            {
                matrix = matrix.PreConcat(Properties.GradientTransform);
            }
            // How the colours continue beyond the end points comes from the element's spread mode.
            return SKShader.CreateLinearGradient(new SKPoint(startX, startY), new SKPoint(endX, endY), colors, positions, Properties.GetSpreadMode(), matrix);
        }
    }
}
