/*
 * Base for transforms that map one cell value to a rewritten string.
 */
namespace Dialogs
{
    internal abstract class TextTransform
    {
        public abstract string Apply(string CellValue);
    }
}
