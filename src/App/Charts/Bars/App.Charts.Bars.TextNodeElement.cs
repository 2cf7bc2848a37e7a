/*
 * Turns a text string into a glyph path and draws it through DrawShape. The string is the
 * element's text when no children exist. Children are never drawn or added to the path, though
 * UpdateTree still recurses into them. ComputeTransform or UpdateTree must run first so the paint
 * carries the inherited typeface and font size.
 */
using App;
using Dialogs;
using SkiaSharp;
using System.Xml.Linq;

namespace App.Charts.Bars
{
    /// <summary>
    /// 文本元素
    /// </summary>
    internal class TextNodeElement : SvgElement
    {
        private string text;
        private SKPaint textPaint;

        public TextNodeElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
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
            // Resetting first leaves only the typeface and size on the paint.
            textPaint.Reset();
            textPaint.Typeface = GetTypeface();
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

            // Null or empty text yields an empty path without touching the paint.
            if (string.IsNullOrEmpty(text))
            {
                return path;
            }

            SKPoint origin = GetTextOrigin();
            // Layout uses textPaint, so ApplyFontSettings must have run since the last style
            // change.
            path = textPaint.GetTextPath(text, origin.X, origin.Y);

            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            // Unlike TextElement, drawing is not wrapped in a catch, so errors reach the caller.
            DrawShape(canvas, paint);
        }

        public override void ComputeTransform()
        {
            // Parent must be non-null, with its ComputedProperties already computed.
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
