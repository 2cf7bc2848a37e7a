/*
 * Text transform that deletes every occurrence of one fixed string-table value from the cell
 * value.
 */
namespace App.Editors
{
    using System;
    using Dialogs;

    internal class RemoveTextTransform : TextTransform
    {
        public override string Apply(string CellValue)
        {
            return CellValue.Replace(App.StringTable.GetString49(), App.StringTable.GetString3());
        }
    }
}
