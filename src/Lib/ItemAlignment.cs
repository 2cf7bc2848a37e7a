namespace Lib
{
    /// <summary>
    /// Where an item sits in a menu bar or side bar: on the left, in the middle or on the right.
    /// </summary>
    public enum ItemAlignment
    {
        Left,
        Center,
        Right
    }
}
