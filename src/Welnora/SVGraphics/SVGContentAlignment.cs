namespace Welnora.SVGraphics
{
    /// <summary>
    /// Where SVG content is placed in its target area. The first nine names match
    /// System.Drawing.ContentAlignment, so a ContentAlignment name parses as one of them; those
    /// scale the content to fit, the NoScale ones keep its size, and Fit stretches it to fill
    /// the area.
    /// </summary>
    public enum SVGContentAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        TopLeftNoScale,
        TopCenterNoScale,
        TopRightNoScale,
        MiddleLeftNoScale,
        MiddleCenterNoScale,
        MiddleRightNoScale,
        BottomLeftNoScale,
        BottomCenterNoScale,
        BottomRightNoScale,
        Fit
    }
}
