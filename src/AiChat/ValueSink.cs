namespace AiChat
{
    /// <summary>
    /// Receives a call at each stage of a simplification or expansion, with the depth of the term
    /// being worked on.
    /// </summary>
    internal class ValueSink
    {
        public void Step(int depth)
        {
        }
    }
}
