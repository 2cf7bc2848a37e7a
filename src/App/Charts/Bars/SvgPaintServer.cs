/*
 * Base for paint servers: resource elements that never draw themselves, have an empty path and no
 * drawing code, and build a SkiaSharp shader for a target element from the bounds they are given.
 */
using Dialogs;
using SkiaSharp;
using System.Xml.Linq;
namespace App.Charts.Bars
{
    internal abstract class SvgPaintServer : SvgElement
    {
        public abstract SKShader CreateShader(SKRect bounds, SvgElement target);

        public SvgPaintServer(ElementRegistry registry, XElement element, SvgElement parent, int depth) : base(registry, element, parent, depth)
        {
            this.IsResource = true;
            this.IsRenderable = false;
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
