/*
 * Draws or outlines another element named by Href, with this element's properties layered over a
 * copy of the target's. CreatePath and DrawContent swap the merged style onto the target for the
 * call and then put the old one back. A resolving flag makes a reference that leads back here
 * yield nothing.
 */
using App;
using Dialogs;
using SkiaSharp;
using System.Xml.Linq;

namespace App.Charts.Bars
{
    /// <summary>
    /// use
    /// </summary>
    internal class UseElement : SvgElement
    {
        /// <summary>
        /// True while the reference is being resolved; a re-entrant call sees it and returns an
        /// empty path or draws nothing instead of recursing.
        /// </summary>
        private bool resolving;

        public UseElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = StringTable.tzl();
        }

        /// <summary>
        /// 相当于获取引用的元素属性加上自己的属性
        /// </summary>
        public override ElementStyle GetProperties()
        {
            // Substring(1) drops the first character of Href before the lookup, and this element's
            // values are merged over the target's copy.
            ElementStyle style = Document.GetElement(Properties.Href.Substring(1)).Properties.Copy();
            style.Merge(Properties);
            // Href on the merged style is overwritten with a table string, so the result no longer
            // carries this element's reference.
            style.Href = StringTable.GetString3();
            return style;
        }

        public override SKPath CreatePath()
        {
            if (resolving)
            {
                return new SKPath();
            }

            resolving = true;
            try
            {
                SvgElement referenced = Document.GetElement(Properties.Href.Substring(1));
                ElementStyle style = this.GetProperties();
                ElementStyle originalStyle = referenced.Properties;
                referenced.Properties = style;
                SKPath path = referenced.CreatePath();
                referenced.Properties = originalStyle;
                return path;
            }
            finally
            {
                resolving = false;
            }
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            if (resolving)
            {
                return;
            }

            resolving = true;
            try
            {
                SvgElement referenced = Document.GetElement(Properties.Href.Substring(1));
                ElementStyle style = this.GetProperties();
                ElementStyle originalStyle = referenced.Properties;
                ElementStyle originalComputed = referenced.ComputedProperties;
                //复制当前节点样式
                referenced.Properties = style;
                // The target's computed style inherits from this element's computed style and is
                // built from the target's own properties, not the merged ones.
                referenced.ComputedProperties = originalStyle.Inherit(ComputedProperties);

                referenced.Render(canvas, paint);

                //还原
                referenced.Properties = originalStyle;
                referenced.ComputedProperties = originalComputed;
            }
            finally
            {
                resolving = false;
            }
        }
    }
}
