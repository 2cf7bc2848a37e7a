using System.Collections.Generic;
using App.Charts.Bars;
using Dialogs;

namespace App.Navigation
{
    partial class PageFlipAnimation
    {
        SvgImageElement mLogoImage;
        PolygonElement mClipShape;
        /// <summary>
        /// Each path element maps to its own list of named float arrays.
        /// </summary>
        Dictionary<SvgPathElement, List<KeyValuePair<string, float[]>>> mStringItems;
    }
}
