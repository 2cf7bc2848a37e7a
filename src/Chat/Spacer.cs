/*
 * Declares an empty internal class with no members, state or behavior.
 */
namespace Chat
{
    internal class Spacer
    {
    }
}
