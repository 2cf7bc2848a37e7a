using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace AiChat
{
    /// <summary>
    /// Number and formula text helpers shared by the plotter, the handwriting pad and the maths
    /// model.
    /// </summary>
    internal static class NumberFormatter
    {
        /// <summary>
        /// Matches a single decimal digit.
        /// </summary>
        public static readonly Regex DigitPattern = new Regex("[0-9]");

        /// <summary>
        /// Rounds to the given number of significant digits and drops trailing zeros, so 3.14159
        /// with 5 digits gives 3.1416 and 2.50 gives 2.5.
        /// </summary>
        public static string Format(double value, int digits)
        {
            if (value == 0.0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }
            int decimals = digits - 1 - (int)Math.Floor(Math.Log10(Math.Abs(value)));
            value = Math.Round(value, Math.Max(0, Math.Min(15, decimals)));
            return value.ToString("0.###############", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Tidies a written formula: a sign followed by another sign becomes one sign, so "+-"
        /// and "-+" give "-" and "--" gives "+".
        /// </summary>
        public static string Format(string text)
        {
            string previous;
            do
            {
                previous = text;
                text = text.Replace("+-", "-").Replace("-+", "-").Replace("--", "+");
            }
            while (text != previous);
            return text;
        }

        /// <summary>
        /// Replaces the maths symbols that handwriting recognition returns with the plain
        /// characters the formula parser reads.
        /// </summary>
        public static string NormalizeSymbols(string text)
        {
            return text.Replace('×', '*').Replace('·', '*').Replace('÷', '/').Replace('−', '-').Replace('–', '-')
                .Replace("²", "^2").Replace("³", "^3").Replace("≤", "<=").Replace("≥", ">=");
        }

        /// <summary>
        /// Turns full-width digits and points into plain ones and removes spaces inside numbers,
        /// so "１２ 5" gives "125".
        /// </summary>
        public static string NormalizeNumbers(string text)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in text)
            {
                if (c >= '０' && c <= '９')
                {
                    builder.Append((char)('0' + (c - '０')));
                }
                else if (c == '．')
                {
                    builder.Append('.');
                }
                else
                {
                    builder.Append(c);
                }
            }
            return Regex.Replace(builder.ToString(), @"(?<=\d)\s+(?=\d)", "");
        }
    }
}
