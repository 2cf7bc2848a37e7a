/*
 * Text transform that title-cases text; lowercasing first makes all-capital words, which
 * ToTitleCase leaves alone, get capitalised too.
 */
namespace App.Editors
{
    using Dialogs;
    using System;
    using System.Globalization;

    internal class TitleCaseTransform : TextTransform
    {
        public override string Apply(string CellValue)
        {
            return new CultureInfo(App.StringTable.xjd(), false).TextInfo.ToTitleCase(CellValue.ToLower());
        }
    }
}
