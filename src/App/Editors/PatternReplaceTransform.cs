/*
 * Text transform that replaces every match of a pattern with fixed replacement text, either as a
 * literal ordinal substring or as a regular expression.
 */
namespace App.Editors
{
    using Dialogs;
    using System;
    using System.Text.RegularExpressions;

    internal class PatternReplaceTransform : TextTransform
    {
        private string pattern = App.StringTable.GetString3();
        private string replacement = App.StringTable.GetString3();
        private bool useRegex = false;
        private Regex regex;

        public PatternReplaceTransform(string Pattern, string Replacement, bool Regex = false)
        {
            pattern = Pattern;
            replacement = Replacement;
            useRegex = Regex;
            if (Regex)
            {
                // The expression is built once here, so an invalid pattern throws at construction
                // rather than in Apply.
                regex = new Regex(Pattern);
            }
        }
        public override string Apply(string CellValue)
        {
            if (useRegex)
            {
                return regex.Replace(CellValue, replacement);
            }
            else
            {
                // String.Replace throws when pattern is empty.
                return CellValue.Replace(pattern, replacement);
            }
        }
    }
}
