using App;
using Dialogs;
using App.Charts.Bars;
using SkiaSharp;
using System.Xml.Linq;

namespace App.Charts.Bars
{
    /// <summary>
    /// 圆角矩形
    /// </summary>
    internal class RectangleElement : SvgElement
    {
        public RectangleElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = StringTable.tzu();
        }

        public SKRect GetRectangle()
        {
            // Left/top come from exh/exi, and right/bottom add exa and exb to them.
            return new SKRect(Properties.exh, Properties.exi, Properties.exa + Properties.exh, Properties.exb + Properties.exi);
        }

        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();

            SKRect rectangle = GetRectangle();
            // exf and exg are the corner radii; zero gives square corners.
            path.AddRoundRect(rectangle, Properties.exf, Properties.exg);

            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            DrawShape(canvas, paint);
        }


    }
}
