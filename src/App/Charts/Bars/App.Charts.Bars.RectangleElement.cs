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
            // Left/top come from X/Y, and right/bottom add Width and Height to them.
            return new SKRect(Properties.X, Properties.Y, Properties.Width + Properties.X, Properties.Height + Properties.Y);
        }

        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();

            SKRect rectangle = GetRectangle();
            // Rx and Ry are the corner radii; zero gives square corners.
            path.AddRoundRect(rectangle, Properties.Rx, Properties.Ry);

            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            DrawShape(canvas, paint);
        }


    }
}
