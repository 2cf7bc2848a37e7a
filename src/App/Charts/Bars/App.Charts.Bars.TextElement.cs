/*
 * Renders text either from its own string or from its children. At construction it keeps the
 * element's text only when there are no children. ComputeTransform or UpdateTree must run before a
 * path is built, because they inherit the parent's computed style and load its typeface and font
 * size into the private paint that GetTextPath uses.
 */
using System;
using App;
using Dialogs;
using SkiaSharp;
using System.Xml.Linq;

namespace App.Charts.Bars
{
    /// <summary>
    /// 文本元素
    /// </summary>
    internal class TextElement : SvgElement
    {
        private string text;
        /// <summary>
        /// Owned paint, used to turn the text into a path in CreatePath.
        /// </summary>
        private SKPaint textPaint;

        public TextElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {

            text = StringTable.GetString3();
            TagName = StringTable.tzv();

            if (Children.Count == 0 && element != null)
            {
                text = element.Value.ToString();
            }

            textPaint = new SKPaint();
        }

        /// <summary>
        /// 获取涂层对象
        /// </summary>
        public SKPaint GetPaint()
        {
            return textPaint;
        }

        /// <summary>
        /// 初始化 Paint
        /// </summary>
        public void ApplyFontSettings()
        {
            // Reset clears every earlier setting, so the paint ends up holding only the typeface
            // and size set next.
            textPaint.Reset();
            textPaint.Typeface = GetTypeface();
            // Throws if ComputedProperties is still null, which is why this runs only after
            // inheritance.
            textPaint.TextSize = (float)ComputedProperties.FontSize;
        }

        /// <summary>
        /// 生成Typeface对象
        /// </summary>
        public SKTypeface GetTypeface()
        {
            return ComputedProperties.GetTypeface();
        }

        /// <summary>
        /// 获取文本坐标
        /// </summary>
        public SKPoint GetTextOrigin()
        {
            SKPoint origin = new SKPoint(Properties.X, Properties.Y);
            return origin;
        }

        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();
            if (Children.Count == 0)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return path;
                }

                SKPoint origin = GetTextOrigin();
                // GetTextPath lays the string out with the paint's typeface and size starting at
                // X, Y, so a stale paint gives wrong glyph outlines.
                path = textPaint.GetTextPath(text, origin.X, origin.Y);
            }
            else
            {
                foreach (SvgElement child in Children)
                {
                    path.AddPath(child.CreatePath());
                }
            }

            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            if (Children.Count > 0)
            {
                foreach (SvgElement child in Children)
                {
                    child.Render(canvas, paint);
                }
            }
            else
            {
                //没有内容
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                try
                {
                    // Exceptions from drawing are swallowed, so one failing text does not abort
                    // the rest of the render.
                    DrawShape(canvas, paint);
                }
                catch (Exception)
                {
                }
            }
        }

        public override void ComputeTransform()
        {
            // Needs a non-null Parent whose ComputedProperties are already set.
            ComputedProperties = Properties.Inherit(Parent.ComputedProperties);
            ApplyFontSettings();
        }

        public override void UpdateTree()
        {
            ComputedProperties = Properties.Inherit(Parent.ComputedProperties);
            ApplyFontSettings();

            foreach (SvgElement child in Children)
            {
                child?.UpdateTree();
            }
        }
    }
}
