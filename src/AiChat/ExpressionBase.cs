namespace AiChat
{
    /// <summary>
    /// Common base of the maths model's term classes.
    /// </summary>
    internal abstract class ExpressionBase
    {
    }
}
