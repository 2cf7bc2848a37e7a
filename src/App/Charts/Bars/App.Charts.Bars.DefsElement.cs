/*
 * Holds definition children that are flagged as not renderable and contribute an empty path, yet
 * DrawContent still renders each child in order whenever this element itself is asked to draw.
 */
using App;
using Dialogs;
using SkiaSharp;
using System.Xml.Linq;

namespace App.Charts.Bars
{
    internal class DefsElement : SvgElement
    {
        public DefsElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = StringTable.tzi();
            IsRenderable = false;
        }

        public override SKPath CreatePath()
        {
            return new SKPath();
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            foreach (SvgElement child in Children)
            {
                child.Render(canvas, paint);
            }
        }
    }
}
