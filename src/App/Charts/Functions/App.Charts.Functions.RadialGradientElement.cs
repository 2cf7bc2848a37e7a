using System;
using System.Collections.Generic;
using App;
using Dialogs;
using App.Charts.Bars;
using SkiaSharp;
using System.Xml.Linq;

namespace App.Charts.Functions
{
    /// <summary>
    /// 径向渐变
    /// </summary>
    internal class RadialGradientElement : SvgPaintServer
    {
        public RadialGradientElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = StringTable.tzx();
        }

		/// <summary>
		/// 获取渐变的SKShader
		/// </summary>
        public override SKShader CreateShader(SKRect area, SvgElement element)
        {
            SKRect bounds = element.GetBounds();

            List<SvgElement> stops = new List<SvgElement>();
            SKRect rect;

            //check xlink:href
            if (!string.IsNullOrEmpty(Properties.Href))
            {
                // Substring(1) drops the leading reference character. Own stops are used when
                // present, otherwise the referenced gradient's. The merged style, where this
                // element's values are applied over a copy of the referenced one, replaces
                // Properties on this element beyond this call.
                SvgElement referenced = Document.GetElement(Properties.Href.Substring(1));
                stops.AddRange(Children.Count > 0 ? Children : referenced.Children);

                ElementStyle merged = referenced.Properties.Copy();
                merged.Merge(Properties);
                Properties = merged;
            }
            else
            {
                stops = Children;
            }

            // Element bounds are the default; when the units property matches, the drawing area is
            // used instead.
            rect = bounds;
            if (!string.IsNullOrEmpty(Properties.GradientUnits) && Properties.GradientUnits.Equals(StringTable.xus()))
            {
                rect = area;
            }

            // The centre is a percentage of the rectangle when flagged, otherwise absolute, and is
            // offset from the left/top. With width 200 and 50%, x is Left plus 100.
            float x1 = rect.Left + (Properties.IsPercent(StringTable.tws()) ? rect.Width * Properties.Cx / 100 : Properties.Cx);
            float y1 = rect.Top + (Properties.IsPercent(StringTable.twt()) ? rect.Height * Properties.Cy / 100 : Properties.Cy);

            // A percentage radius is scaled by the rectangle's normalised diagonal,
            // sqrt((w² + h²) / 2), otherwise it is used as given.
            float radius = Properties.IsPercent("r") ? (float)Math.Sqrt((rect.Width * rect.Width + rect.Height * rect.Height) / 2) * Properties.R / 100 : Properties.R;

            int count = stops.Count;
            SKColor[] colors = new SKColor[count];
            float[] positions = new float[count];

            for (int index = 0; index < count; index++)
            {
                // Every stop must be a GradientStopElement, or this cast throws.
                GradientStopElement stop = (GradientStopElement)stops[index];

                colors[index] = stop.ComputeColor(element.ComputedProperties);
                // Percentage offsets are divided by 100, so 50 becomes 0.5.
                float offset = stop.Properties.IsPercent(StringTable.txk()) ? stop.Properties.Offset / 100 : stop.Properties.Offset;
                positions[index] = offset;
            }

            // The element's transform comes first; the gradient's own transform is
            // pre-concatenated so it acts first on shader coordinates.
            SKMatrix matrix = SKMatrix.CreateIdentity();
            if (!element.ComputedProperties.Transform.IsIdentity)
            {
                matrix = matrix.PostConcat(element.ComputedProperties.Transform);
			}
			if (!Properties.GradientTransform.IsIdentity)
			{
				matrix = matrix.PreConcat(Properties.GradientTransform);
			}

            return SKShader.CreateRadialGradient(new SKPoint(x1, y1), radius, colors, positions, Properties.GetSpreadMode(), matrix);
        }
    }
}
