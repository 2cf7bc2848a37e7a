namespace Welnora.Mathsolver
{
    /// <summary>
    /// The relation between the two sides of an equation or inequality.
    /// </summary>
    public enum MathEquality
    {
        Equal,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual
    }
}
