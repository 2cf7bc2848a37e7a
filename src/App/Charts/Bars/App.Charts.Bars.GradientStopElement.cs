/*
 * Represents a gradient stop that yields a colour for gradient shaders: the stop colour from
 * Properties, with its alpha optionally replaced or scaled by a style's fill-opacity and opacity.
 * It is flagged not renderable, contributes an empty path and draws nothing.
 */
using App;
using Dialogs;
using App.Charts.Bars;
using SkiaSharp;
using System.Xml.Linq;

namespace App.Charts.Bars
{
    /// <summary>
    /// stop
    /// </summary>
    internal class GradientStopElement : SvgElement
    {
        public GradientStopElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
		{
            TagName = StringTable.tzy();
            IsRenderable = false;
        }

        /// <summary>
        /// 关闭透明度获取颜色对象
        /// </summary>
        public SKColor GetDefaultColor()
        {
            // Passing null skips every opacity branch, so the stop colour comes back with its own
            // alpha.
            return ComputeColor(null);
        }

        /// <summary>
        /// 获取颜色对象
        /// </summary>
        public SKColor ComputeColor(ElementStyle style)
        {
            // The colour starts as the stop colour, and only its alpha is changed below.
            var color = Properties.GetStopColor();

            if (style != null)
            {
                // Opacities scale to 0–255, and a negative value counts as unset. When both are
                // set they are multiplied together with the colour's own alpha.
                int firstAlpha = (int)((style.FillOpacity * 255f));
                int secondAlpha = (int)((style.Opacity * 255f));

                if (firstAlpha >= 0 && secondAlpha >= 0)
                {
                    // Integer maths truncates: alpha 255 with fill-opacity 0.5 (127) and opacity 1
                    // (255) gives 255*127*255/65025 = 127.
                    color = color.WithAlpha((byte)(color.Alpha * firstAlpha * secondAlpha / (255 * 255)));
                }
                else if (firstAlpha >= 0)
                {
                    color = color.WithAlpha((byte)firstAlpha);
                }
                else if (secondAlpha >= 0)
                {
                    color = color.WithAlpha((byte)secondAlpha);
                }
            }

            return color;
        }

        public override SKPath CreatePath()
        {
            return new SKPath();
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {

        }
    }
}
