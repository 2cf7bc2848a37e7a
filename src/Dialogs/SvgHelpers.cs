/*
 * Geometry and color helpers for the SVG renderer. ComputeAlignedRect does the core work: it fits
 * a content size into an area, either stretched, uniformly scaled or unscaled, and offsets it by
 * the chosen SVGContentAlignment. SvgDocument and ComputeFitMatrix build their matrices from its
 * result. GetAlignmentOffset and AlignRect apply the same anchoring to a point and to a fixed-size
 * rectangle with margins. The remaining methods measure text with an SKPaint and convert, invert
 * or choose colors.
 */
using SkiaSharp;
using System;
using System.Reflection;
using Welnora.SVGraphics;

namespace Dialogs
{
    internal class SvgHelpers
    {
        #region SVGRAPHICX

        /// <summary>
        /// A string that starts with the string table's hex prefix goes to SKColor.Parse. Any other
        /// string has one string-table substring replaced, is lower-cased and is compared with the
        /// lower-cased names of the public static SKColors fields found by reflection. No match
        /// returns SKColor.Empty, while a null string throws at StartsWith.
        /// </summary>
        public static SKColor ParseColor(string x)
        {
            if (x.StartsWith(App.StringTable.GetHexColorPrefix())) return SKColor.Parse(x);
            x = x.Replace(App.StringTable.GetString49(), App.StringTable.GetString3()).ToLower();
            var carr = typeof(SKColors).GetFields(
                BindingFlags.Static|
                BindingFlags.Public);
            for (int i = 0; i < carr.Length; i++)
            {
                if (carr[i].Name.ToLower().Equals(x))
                {
                    return (SKColor)carr[i].GetValue(null);
                }
            }
            return SKColor.Empty;
        }
        /// <summary>
        /// Zero or negative area dimensions are replaced by the content's, so a 0 by 0 area gives
        /// the content at scale 1. Fit stretches the content over the whole area without keeping
        /// its aspect ratio. The other scaled cases use the smaller of the two ratios, so the
        /// content keeps its aspect ratio and may grow or shrink.
        /// </summary>
        public static SKRect ComputeAlignedRect(float contentWidth, float contentHeight,
            float areaWidth, float areaHeight,
            SVGContentAlignment align)
        {
            var width = contentWidth;
            var height = contentHeight;
            areaWidth = areaWidth <= 0 ? width : areaWidth;
            areaHeight = areaHeight <= 0 ? height : areaHeight;
            if(align== SVGContentAlignment.Fit)
            {
                return new SKRect(0, 0, areaWidth, areaHeight);
            }
            // False only when the area width was not positive and the content width is zero or
            // negative.
            if (areaWidth > 0)
            {
                float scaleX = areaWidth / contentWidth;
                float scaleY = areaHeight / contentHeight;
                var scale = Math.Min(scaleX, scaleY);
                width *= scale;
                height *= scale;
            }
            // freeX and freeY are the space left beside the scaled content and serve the scaled
            // alignments. extraX and extraY are the space left beside the unscaled content, serve
            // the NoScale cases, and go negative when the content is larger than the area.
            // Example: content 200 by 100 in a 400 by 400 area gives scale 2, size 400 by 200 and
            // freeY 200, so MiddleCenter yields (0,100)-(400,300).
            var freeX = areaWidth - width;
            var freeY = areaHeight - height;
            var extraX = areaWidth - contentWidth;
            var extraY = areaHeight - contentHeight;
            var left = 0f;
            var top = 0f;
            // TopLeft and any value without a case keep left and top at 0.
            switch (align)
            {
                case SVGContentAlignment.TopLeft:
                    {
                        left = 0;
                        top = 0;
                        break;
                    }
                case SVGContentAlignment.TopCenter:
                    {
                        left = freeX / 2;
                        break;
                    }
                case SVGContentAlignment.TopRight:
                    {
                        left = freeX;
                        break;

                    }
                case SVGContentAlignment.MiddleLeft:
                    {
                        top = freeY / 2;
                        break;

                    }
                case SVGContentAlignment.MiddleCenter:
                    {
                        left = freeX / 2;
                        top = freeY / 2;
                        break;

                    }
                case SVGContentAlignment.MiddleRight:
                    {
                        left = freeX;
                        top = freeY / 2;
                        break;
                    }
                case SVGContentAlignment.BottomLeft:
                    {
                        top = freeY;
                        break;
                    }
                case SVGContentAlignment.BottomCenter:
                    {
                        left = freeX / 2;
                        top = freeY;
                        break;
                    }
                case SVGContentAlignment.BottomRight:
                    {
                        left = freeX;
                        top = freeY;
                        break;
                    }
                // The NoScale cases restore the content's own size and place it with extraX and
                // extraY. Example: MiddleCenterNoScale with content 200 by 100 in a 400 by 400
                // area gives left 200/2 = 100, top 300/2 = 150 and the rectangle
                // (100,150)-(300,250).
                case SVGContentAlignment.TopLeftNoScale:
                    {
                        left = 0;
                        top = 0;
                        width = contentWidth;
                        height = contentHeight;
                        break;
                    }
                case SVGContentAlignment.TopCenterNoScale:
                    {
                        left = extraX / 2;
                        width = contentWidth;
                        height = contentHeight;
                        break;
                    }
                case SVGContentAlignment.TopRightNoScale:
                    {
                        left = extraX;
                        width = contentWidth;
                        height = contentHeight;
                        break;

                    }
                case SVGContentAlignment.MiddleLeftNoScale:
                    {
                        top = extraY / 2;
                        width = contentWidth;
                        height = contentHeight;
                        break;

                    }
                case SVGContentAlignment.MiddleCenterNoScale:
                    {
                        left = extraX / 2;
                        top = extraY / 2;
                        width = contentWidth;
                        height = contentHeight;
                        break;

                    }
                case SVGContentAlignment.MiddleRightNoScale:
                    {
                        left = extraX;
                        top = extraY / 2;
                        width = contentWidth;
                        height = contentHeight;
                        break;
                    }
                case SVGContentAlignment.BottomLeftNoScale:
                    {
                        top = extraY;
                        width = contentWidth;
                        height = contentHeight;
                        break;
                    }
                case SVGContentAlignment.BottomCenterNoScale:
                    {
                        left = extraX / 2;
                        top = extraY;
                        width = contentWidth;
                        height = contentHeight;
                        break;
                    }
                case SVGContentAlignment.BottomRightNoScale:
                    {
                        left = extraX;
                        top = extraY;
                        width = contentWidth;
                        height = contentHeight;
                        break;
                    }
            }
            return new SKRect(left, top, width + left, height + top);
        }
        /// <summary>
        /// Gives mpoint relative to the anchor that the alignment names: first relative to the
        /// rectangle's top-left corner, then shifted by half or all of the width and height.
        /// Example: rect (10,10)-(110,60), point (60,35) and MiddleCenter give (50,25) minus
        /// (50,25), i.e. (0,0). TopLeft, Fit and the NoScale values get no shift.
        /// </summary>
        public static SKPoint GetAlignmentOffset(SKRect rect_x,
            SKPoint mpoint,
            SVGContentAlignment viewalign)
        {
            var rect_left = rect_x.Left;
            var rect_top = rect_x.Top;
            var xactual = mpoint.X;
            var yactual = mpoint.Y;

            var rect_width = rect_x.Width;
            var rect_height = rect_x.Height;
            var rect_half_width = rect_width / 2;
            var rect_half_height = rect_height / 2;
            var porigin_x = xactual - rect_left;
            var porigin_y = yactual - rect_top;
            switch (viewalign)
            {
                case SVGContentAlignment.TopCenter:
                    {
                        porigin_x -= rect_half_width;
                        break;
                    }
                case SVGContentAlignment.TopRight:
                    {
                        porigin_x -= rect_width;
                        break;
                    }
                case SVGContentAlignment.MiddleLeft:
                    {
                        porigin_y -= rect_half_height;
                        break;
                    }
                case SVGContentAlignment.MiddleCenter:
                    {
                        porigin_x -= rect_half_width;
                        porigin_y -= rect_half_height;
                        break;
                    }
                case SVGContentAlignment.MiddleRight:
                    {
                        porigin_x -= rect_width;
                        porigin_y -= rect_half_height;
                        break;
                    }
                case SVGContentAlignment.BottomLeft:
                    {
                        porigin_y -= rect_height;
                        break;
                    }
                case SVGContentAlignment.BottomCenter:
                    {
                        porigin_x -= rect_half_width;
                        porigin_y -= rect_height;
                        break;
                    }
                case SVGContentAlignment.BottomRight:
                    {
                        porigin_x -= rect_width;
                        porigin_y -= rect_height;
                        break;
                    }
            }
            return new SKPoint(porigin_x, porigin_y);
        }

        /// <summary>
        /// Converts the integer area to floats and forwards it to AlignRect; the two sizes pass
        /// through unchanged.
        /// </summary>
        public static SKRect AlignRectInteger(SKRectI render_area,
            SKSize actual_size,
            SKSize origin_size,
            SVGContentAlignment viewalign)
        {
            var z1 = new SKSize(actual_size.Width, actual_size.Height);
            var z2 = new SKSize(origin_size.Width, origin_size.Height);
            return AlignRect(new SKRect(render_area.Left, render_area.Top, render_area.Right, render_area.Bottom), z1, z2, viewalign);
        }
        /// <summary>
        /// Places a rectangle of actual_size inside render_area, using origin_size as a margin. On
        /// the left and top edges the margin is the offset itself, on the right and bottom edges it
        /// is the inset from that edge, and on a centered axis it is ignored. Example: area
        /// (0,0)-(200,100), actual 50 by 20, margin 10 by 5 and BottomRight give offsets 200-10-50
        /// = 140 and 100-20-5 = 75, so (140,75)-(190,95). TopLeft gives (10,5)-(60,25).
        /// </summary>
        public static SKRect AlignRect(SKRect render_area,
            SKSize actual_size,
            SKSize origin_size,
            SVGContentAlignment viewalign)
        {

            var actual_width = actual_size.Width;
            var actual_height = actual_size.Height;
            var origin_width = origin_size.Width;
            var origin_height = origin_size.Height;
            var half_render_area_width = render_area.Width / 2;
            var half_render_area_height = render_area.Height / 2;

            switch (viewalign)
            {
                case SVGContentAlignment.TopCenter:
                    {
                        origin_width = half_render_area_width - actual_width / 2;
                        break;
                    }
                case SVGContentAlignment.TopRight:
                    {
                        origin_width = render_area.Width - origin_width - actual_width;
                        break;
                    }
                case SVGContentAlignment.MiddleLeft:
                    {
                        origin_height = half_render_area_height - actual_height / 2;
                        break;
                    }
                case SVGContentAlignment.MiddleCenter:
                    {
                        origin_width = half_render_area_width - actual_width / 2;
                        origin_height = half_render_area_height - actual_height / 2;
                        break;
                    }
                case SVGContentAlignment.MiddleRight:
                    {
                        origin_width = render_area.Width - origin_width - actual_width;
                        origin_height = half_render_area_height - actual_height / 2;
                        break;
                    }
                case SVGContentAlignment.BottomLeft:
                    {
                        origin_height = render_area.Height - actual_height - origin_height;
                        break;
                    }
                case SVGContentAlignment.BottomCenter:
                    {
                        origin_width = half_render_area_width - actual_width / 2;
                        origin_height = render_area.Height - actual_height - origin_height;
                        break;
                    }
                case SVGContentAlignment.BottomRight:
                    {
                        origin_width = render_area.Width - origin_width - actual_width;
                        origin_height = render_area.Height - actual_height - origin_height;
                        break;
                    }
            }
            // The offsets are relative to the area, so its left and top are added back here.
            var xLeft = render_area.Left + origin_width;
            var xTop = render_area.Top + origin_height;
            return new SKRect(xLeft, xTop, actual_width + xLeft, actual_height + xTop);
        }

        /// <summary>
        /// Builds the matrix that maps viewbox coordinates onto render_area using
        /// ComputeAlignedRect for the size. The scales come from the aligned size, and the
        /// alignment offset of that rectangle is added to the translation.
        /// </summary>
        public static SKMatrix ComputeFitMatrix(SKRect vbox,
            SKRect render_area,
            SVGContentAlignment align)
        {
            // Example: vbox (0,0)-(100,50), area (10,10)-(210,210) and MiddleCenter give the
            // aligned rectangle (0,50)-(200,150), both scales 2 and translation (10,60). A vbox
            // with a non-zero left or top is shifted back by that corner times the scale.
            var actual = ComputeAlignedRect(vbox.Width, vbox.Height, render_area.Width, render_area.Height, align);
            var scale_x = actual.Width / vbox.Width;
            var scale_y = actual.Height / vbox.Height;

            return MatrixHelper.Translate(SKMatrix.CreateScale(scale_x, scale_y),
                render_area.Left + actual.Left - vbox.Left * scale_x,
                render_area.Top + actual.Top - vbox.Top * scale_y);
        }

        /// <summary>
        /// Uses the ink bounds that MeasureText fills in, not the advance width it returns. Each
        /// margin is added once to the width or height, not once per side.
        /// </summary>
        public static SKSize MeasureTextWithPadding(string text, 
            SKPaint cpaint, 
            float margin_x,
            float margin_y)
        {
            SKRect size = new SKRect();
            cpaint.MeasureText(text, ref size);
            return new SKSize(size.Size.Width + margin_x, size.Height + margin_y);
        }
        /// <summary>
        /// Returns the size of the glyph ink bounds; the advance width that MeasureText returns is
        /// discarded.
        /// </summary>
        public static SKSize MeasureTextSize(string text, SKPaint cpaint)
        {
            SKRect size = new SKRect();
            cpaint.MeasureText(text, ref size);

            return size.Size;
        }
        public static SKRect MeasureTextBounds(string text, SKPaint cpaint)
        {
            return MeasureTextBoundsInto(text,cpaint, new SKRect());
        }
        /// <summary>
        /// SKRect is a struct, so size is a copy. MeasureText overwrites its starting value and the
        /// caller's rectangle is left unchanged; only the return value carries the bounds.
        /// </summary>
        public static SKRect MeasureTextBoundsInto(string text, SKPaint cpaint, SKRect size)
        {
            cpaint.MeasureText(text, ref size);
            return size;
        }

        /// <summary>
        /// Complements red, green and blue and keeps alpha; for example (10,200,255) becomes
        /// (245,55,0).
        /// </summary>
        public static SKColor InvertColor(SKColor color)
        {
            byte r = (byte)(255 - color.Red);
            byte g = (byte)(255 - color.Green);
            byte b = (byte)(255 - color.Blue);
            return new SKColor(r,g,b, color.Alpha);
        }

        /// <summary>
        /// Passes red, green and blue, in that order, to a format string from the string table;
        /// alpha is not passed.
        /// </summary>
        public static string ColorToRgbString(SKColor color)
        {
            return string.Format(App.StringTable.GetRgbFormat(),color.Red, color.Green , color.Blue);
        }
        /// <summary>
        /// Copies all four channels into a System.Drawing.Color, with alpha first as FromArgb takes
        /// it.
        /// </summary>
        public static System.Drawing.Color ToDrawingColor(SKColor color)
        {
            return System.Drawing.Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// s is one minus the weighted luma (0.299, 0.587, 0.114) scaled to 0..1, so it grows as
        /// the color gets darker. Below 0.45, which is a color with luma above about 140 of 255,
        /// second_pref is returned; otherwise first_pref is. Example: mid gray 128 gives s ≈ 0.498
        /// and so first_pref, while white gives 0 and so second_pref.
        /// </summary>
        public static SKColor PickContrastingColor(SKColor color,SKColor first_pref, SKColor second_pref)
        {
            var s = 1.0 - (0.299 * color.Red + 0.587 * color.Green + 0.114 * color.Blue) / 255.0;
            if (s < 0.45)
            {
                return second_pref;
            }
            return first_pref;

        }
        /// <summary>
        /// Returns white text for dark colors and black for light ones, using the 0.45 threshold
        /// above.
        /// </summary>
        public static SKColor GetContrastingTextColor(SKColor color)
        {
            return PickContrastingColor(color, SKColors.White, SKColors.Black);
        }

        #endregion



    }
}
