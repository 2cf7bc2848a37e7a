/*
 * Holds the sketch panel's path, background and selection rectangle elements.
 */
using App.Charts.Bars;

namespace AiChat
{
	partial class SketchPanel
	{
		private SvgPathElement pathElement;

		private RectangleElement backgroundRect;

		private RectangleElement selectionRect;
	}
}
