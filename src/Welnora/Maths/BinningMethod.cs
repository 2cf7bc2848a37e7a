namespace Welnora.Maths
{
    /// <summary>
    /// How a histogram splits its value range into bins.
    /// </summary>
    public enum BinningMethod
    {
        EqualWidth
    }
}
