namespace Welnora.Graph
{
    /// <summary>
    /// Which side of a plotted line is shaded: none, below it (LessThan) or above it (GreaterThan).
    /// </summary>
    public enum GraphShadeDirection
    {
        None,
        LessThan,
        GreaterThan
    }
}
