/*
 * Text transform that returns the cell value lowercased under the current culture.
 */
namespace App.Editors
{
    using System;
    using Dialogs;

    internal class LowerCaseTransform : TextTransform
    {
        public override string Apply(string CellValue)
        {

            return CellValue.ToLower();
        }
    }
}
