/*
 * Text transform that returns the cell value uppercased under the current culture.
 */
using Dialogs;

namespace App.Editors
{
    internal class UpperCaseTransform : TextTransform
    {
        public override string Apply(string CellValue)
        {
            return CellValue.ToUpper();
        }
    }
}
