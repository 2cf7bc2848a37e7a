/*
 * Groups child elements. When constructed it fills a missing width or height from its viewBox, it
 * merges eligible children's paths into one outline, and it draws children sorted by ZIndex. Its
 * bounds are a rectangle at the origin sized by its own width and height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using Dialogs;
using App.Charts.Bars;
using SkiaSharp;
using System.Xml.Linq;

namespace App.Charts.Bars
{
    internal class GroupElement : SvgElement
    {
        public GroupElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            // Sizing runs only here, so later changes to the viewBox don't refill Width or Height.
            InitializeSize();
        }

        /// <summary>
        /// 未设置宽高时使用 viewBox 的尺寸
        /// </summary>
        private void InitializeSize()
        {
            if (Properties.ViewBox == null)
            {
                return;
            }

            // A zero width counts as unset: width 0 with a viewBox of 100 by 50 becomes 100, while
            // a nonzero height is kept.
            if (Properties.Width == 0)
            {
                Properties.Width = Properties.ViewBox.Width;
            }

            if (Properties.Height == 0)
            {
                Properties.Height = Properties.ViewBox.Height;
            }
        }

        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();
            foreach (SvgElement child in Children)
            {
                // Definition, nested svg, clip-path and resource children are left out of the
                // combined outline, as are null children and empty paths; the rest are appended in
                // document order.
                if (child != null && !child.IsDefsTag() && !child.IsSvgTag() && !child.IsClipPathTag() && !child.GetResource())
                {
                    SKPath childPath = child.CreatePath();
                    if (!childPath.IsEmpty)
                    {
                        path.AddPath(childPath, SKPathAddMode.Append);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Same filtering as CreatePath, but each child contributes its GetTransformedPath instead
        /// of CreatePath.
        /// </summary>
        public override SKPath GetTransformedPath()
        {
            SKPath path = new SKPath();
            foreach (SvgElement child in Children)
            {
                if (child != null && !child.IsDefsTag() && !child.IsSvgTag() && !child.IsClipPathTag() && !child.GetResource())
                {
                    SKPath childPath = child.GetTransformedPath();
                    if (!childPath.IsEmpty)
                    {
                        path.AddPath(childPath, SKPathAddMode.Append);
                    }
                }
            }
            return path;
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            // Children are drawn in ascending ZIndex order; OrderBy is stable, so equal keys keep
            // document order. Null children get key 0 and are skipped below.
            List<SvgElement> ordered = Children.OrderBy(child => child == null ? 0 : child.Properties.ZIndex).ToList();

            foreach (SvgElement child in ordered)
            {
                child?.Render(canvas, paint);
            }
        }

        public override SKRect GetBounds()
        {
            // X and Y are ignored, so the rectangle always starts at 0,0 and spans Width by
            // Height.
            return new SKRect(0, 0, Properties.Width, Properties.Height);
        }
    }
}
