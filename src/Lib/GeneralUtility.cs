/*
 * Static helpers for Windows Forms controls and for turning HTML into text for speech. The control
 * helpers clone a control through reflection, lay out or dispose its children, and scroll a
 * container by briefly adding a 1 px marker child. FormatHTMLTextForSpeech chains the private
 * encoders, HtmlToPlainText, IsMath and the spacing step in a fixed order. It relies on HtmlDecode
 * inside HtmlToPlainText to turn the numeric entities written by the encoders back into
 * characters. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace Lib
{
    public static class GeneralUtility
    {
        /// <summary>
        /// Builds a new T through its parameterless constructor and copies each public instance
        /// property that can be both read and written. The property list comes from the static type
        /// T, not from the runtime type of the source. WindowTarget is never copied, and properties
        /// without a setter, such as Controls, fail the CanWrite check, so child controls are not
        /// cloned.
        /// </summary>
        public static T Clone<T>(this T controlToClone) where T : Control
        {
            PropertyInfo[] propInfoList = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            T instance = Activator.CreateInstance<T>();

            foreach (PropertyInfo propInfo in propInfoList)
            {
                if (propInfo.Name.Equals("WindowTarget") == false)
                {

                    if (propInfo.CanWrite && propInfo.CanRead)
                    {
                        // A TableLayoutPanel gets only its row and column counts and styles; all
                        // its other properties keep the new instance's defaults. Every other type
                        // gets all eligible properties except GroupByColumn.
                        if (instance.GetType().Name.Equals("TableLayoutPanel"))
                        {
                            if (propInfo.Name.Equals("RowCount") || propInfo.Name.Equals("ColumnCount")
                                || propInfo.Name.Equals("RowStyles") || propInfo.Name.Equals("ColumnStyles"))
                            {
                                propInfo.SetValue(instance, propInfo.GetValue(controlToClone, null), null);
                            }
                        }
                        else if (propInfo.Name != "GroupByColumn")
                        {
                            propInfo.SetValue(instance, propInfo.GetValue(controlToClone, null), null);
                        }
                    }
                }
            }
            return instance;
        }



        /// <summary>
        /// Pins every direct child to the left margin and stretches it across the parent's width.
        /// The child named firstName is moved to the top margin, and the child named lastName is
        /// stretched down to the bottom margin. Names are matched exactly; if no child matches,
        /// only the horizontal layout changes.
        /// </summary>
        public static void ResizeChildren(this Control parentControl, int parentLeftMargin,
            int parentRightMargin,
            int parentTopMargin,
            int parentBottomMargin,
            string firstName,
            String lastName)
        {
            int tabPageControlCount = parentControl.Controls.Count;


            int i = 0;
            foreach (Control c in parentControl.Controls)
            {
                i++;

                c.Left = parentLeftMargin;
                // Example: a parent 800 wide with left and right margins 10 and 20 gives each
                // child Left 10 and Width 770.
                c.Width = parentControl.Width - (parentLeftMargin + parentRightMargin);

                if (c.Name.Equals(firstName))
                {
                    c.Top = parentTopMargin;

                }

                if (c.Name.Equals(lastName))
                {
                    // Uses the child's current Top, so for a single child named both first and
                    // last, the top margin is applied first. Example: a parent 600 high, Top 100
                    // and bottom margin 15 give Height 485.
                    c.Height = parentControl.Height - c.Top - parentBottomMargin;
                }
            }
        }

        /// <summary>
        /// Recursively hides and disposes all descendants, depth first, but leaves the control
        /// itself alive. Null or already disposed input does nothing.
        /// </summary>
        public static void ClearChildren(this Control controlToClear)
        {
            if (controlToClear == null) return;
            if (controlToClear.IsDisposed) return;

            int tabPageControlCount = controlToClear.Controls.Count;

            // Children are copied to an array first because disposing a child removes it from its
            // parent's Controls collection, which would shift the indexes of the live collection.
            // An exception from one child is swallowed so the rest are still cleared.
            Control[] controlArray = new Control[tabPageControlCount];

            for (int i = 0; i < tabPageControlCount; i++)
            {
                controlArray[i] = controlToClear.Controls[i];
            }

            foreach (Control c in controlArray)
            {
                try
                {
                    if (c.IsDisposed) continue;
                    c.Visible = false;
                    ClearChildren(c);
                    c.Dispose();
                }
                catch (Exception e)
                {

                }

            }

        }

        /// <summary>
        /// Matches by enum member name, ignoring case unless told otherwise. Enum.Parse also
        /// accepts numeric text, and it throws when nothing matches, so callers get an exception
        /// rather than a default value.
        /// </summary>
        public static T ToEnum<T>(this string value, bool ignoreCase = true)
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase: ignoreCase);
        }


        /// <summary>
        /// Adds a throwaway 1 px child placed pos pixels below the visible client area and asks
        /// ScrollControlIntoView to reveal it; the using block then disposes the marker. Example:
        /// with client height 400 and pos 50, the marker sits at Top 450, so the view moves down to
        /// show it.
        /// </summary>
        public static void ScrollDown(this Panel p, int pos)
        {
            using (Control c = new Control())
            {
                c.Parent = p;
                c.Height = 1;
                c.Top = p.ClientSize.Height + pos;
                p.ScrollControlIntoView(c);
            }
        }

        public static void ScrollDown(ScrollableControl ctrl, int pos)
        {
            using (Control c = new Control())
            {
                c.Parent = ctrl;
                c.Height = 1;
                c.Top = ctrl.ClientSize.Height + pos;
                ctrl.ScrollControlIntoView(c);
            }
        }

        /// <summary>
        /// The marker is placed at Top = pos in current client coordinates; a negative pos puts it
        /// above the visible area, so revealing it scrolls up.
        /// </summary>
        public static void ScrollUp(this Panel p, int pos)
        {
            using (Control c = new Control())
            {
                c.Parent = p;
                c.Height = 1;
                c.Top = pos;
                p.ScrollControlIntoView(c);
            }
        }

        public static void ScrollUp(ScrollableControl ctrl, int pos)
        {

            using (Control c = new Control())
            {
                c.Parent = ctrl;
                c.Height = 1;
                c.Top = pos;
                ctrl.ScrollControlIntoView(c);
            }
        }

        /// <summary>
        /// Entities are decoded first, so text encoded as &amp;lt;b&amp;gt; becomes &lt;b&gt; and
        /// is deleted along with the real tags. Line breaks are converted before tags are stripped;
        /// otherwise the general tag pattern would delete them.
        /// </summary>
        public static string HtmlToPlainText(string html)
        {
            const string tagWhiteSpace = @"(>|$)(\W|\n|\r)+<";//matches one or more (white space or line breaks) between '>' and '<'
            const string stripFormatting = @"<[^>]*(>|$)";//match any character between '<' and '>', even when end tag is missing
            const string lineBreak = @"<(br|BR)\s{0,1}\/{0,1}>";//matches: <br>,<br/>,<br />,<BR>,<BR/>,<BR />

            var lineBreakRegex = new Regex(lineBreak, RegexOptions.Multiline);
            var stripFormattingRegex = new Regex(stripFormatting, RegexOptions.Multiline);
            var tagWhiteSpaceRegex = new Regex(tagWhiteSpace, RegexOptions.Multiline);

            var text = html;
            //Decode html specific characters
            text = System.Web.HttpUtility.HtmlDecode(text);
            //Remove tag whitespace/line breaks
            text = tagWhiteSpaceRegex.Replace(text, ">"+" ");
            //Replace <br /> with line breaks
            text = lineBreakRegex.Replace(text, Environment.NewLine);
            //Strip formatting
            text = stripFormattingRegex.Replace(text, string.Empty);

            return text;
        }

        public static string FormatHTMLTextForSpeech(string text)
        {
            string formattedText = text;

            Dictionary<string, string> symbolToTextMap = new Dictionary<string, string>();
            // Keys are regular expressions, not literal text. The escaped braces make a key such
            // as \{46\} match the literal text {46}, while keys such as &comma; match themselves.
            // Each key is applied to the whole string in turn, ignoring case.
            symbolToTextMap[@"\{46\}"] = ";";
            symbolToTextMap["&comma;"] = ",";
            symbolToTextMap[@"\{48\}"] = "0";
            symbolToTextMap["&lpar;"] = "(";
            symbolToTextMap["&rpar;"] = ")";
            symbolToTextMap[@"\{53\}"] = "5";
            symbolToTextMap["%"] = "%";
            symbolToTextMap[@"\{8722\}"] = "-";
            symbolToTextMap[@"\{8362\}"] = "₪";
            symbolToTextMap[@"\{179\}"] = "³";
            symbolToTextMap["&plus;"] = "+";
            symbolToTextMap["&le;"] = "≤";
            symbolToTextMap["&ge;"] = ">=";
            symbolToTextMap["&lt;"] = "<";
            symbolToTextMap["&rt;"] = ">";
            symbolToTextMap["&divide;"] = "/";
            symbolToTextMap["&lowast;"] = "*";
            symbolToTextMap["&cup;"] = "∪";
            symbolToTextMap["&xcup;"] = "∖";
            symbolToTextMap["&cap;"] = "∩";
            symbolToTextMap["&curren;"] = "₪";

            symbolToTextMap[@"\{217\}"] = "Û";

            symbolToTextMap[@"\{223\}"] = "ß";

            symbolToTextMap[@"\{247\}"] = "÷";
            symbolToTextMap[@"\{729\}"] = "ṅ";
            symbolToTextMap[@"\{263\}"] = "ć";
            symbolToTextMap[@"\{230\}"] = "æ";
            symbolToTextMap[@"\{268\}"] = "Č";
            symbolToTextMap[@"\{286\}"] = "Ğ";
            symbolToTextMap[@"\{307\}"] = "ij";

            symbolToTextMap[@"\{304\}"] = "İ";
            symbolToTextMap[@"\{381\}"] = "Ž";
            symbolToTextMap[@"×"] = "⨯";
            symbolToTextMap[@"\{955\}"] = "λ";
            symbolToTextMap[@"\{956\}"] = "µ";
            symbolToTextMap[@"\{8470\}"] = "№";

            symbolToTextMap[@"\{0\}"] = "0";
            symbolToTextMap[@"\{1\}"] = "1";
            symbolToTextMap[@"\{2\}"] = "2";
            symbolToTextMap[@"\{3\}"] = "3";
            symbolToTextMap[@"\{4\}"] = "4";
            symbolToTextMap[@"\{5\}"] = "5";
            symbolToTextMap[@"\{6\}"] = "6";
            symbolToTextMap[@"\{7\}"] = "7";
            symbolToTextMap[@"\{8\}"] = "8";
            symbolToTextMap[@"\{9\}"] = "9";

            foreach (string k in symbolToTextMap.Keys)
            {
                formattedText = Regex.Replace(formattedText, k, symbolToTextMap[k], RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }

            // These steps rewrite every character outside printable ASCII as &#N;. The math step
            // then replaces each listed operator and the spaces around it. The entities stay in
            // the text until HtmlToPlainText decodes them.
            formattedText = ProcessAlreadyExistingUnicodeChraacters(formattedText);
            formattedText = ProcessUnicodeChraacters(formattedText);
            formattedText = ProcessAlreadExistingMathOperationChraacters(formattedText);


            StringBuilder sb = new StringBuilder();
            int len = formattedText.Length;

            for (int i = 0; i < len; i++)
            {
                string newCharToAppend = formattedText[i].ToString();
                // The index advances one char at a time, except at a surrogate pair, which is
                // read as one code point and skips its low half.
                int code = formattedText[i];
                if (Char.IsSurrogatePair(formattedText, i))
                {
                    code = Char.ConvertToUtf32(formattedText, i);
                    newCharToAppend = formattedText.Substring(i, 2);
                    i++;
                }

                // Only code points above 256 are candidates, and one is replaced only when the map
                // holds a key spelled exactly {code}. Anything else, including both halves of a
                // surrogate pair, is appended as read.
                if (code > 256)
                {

                    if (symbolToTextMap.ContainsKey("{" + code.ToString() + "}"))
                    {
                        newCharToAppend = symbolToTextMap["{" + code.ToString() + "}"];
                    }

                }

                sb.Append(newCharToAppend);
            }

            formattedText = sb.ToString();
            formattedText = HtmlToPlainText(formattedText);

            // The map is emptied and reused for superscript digits. These are flattened to plain
            // digits only when IsMath judges the text to be math.
            symbolToTextMap.Clear();
            symbolToTextMap["⁰"] = "0";
            symbolToTextMap["¹"] = "1";
            symbolToTextMap["²"] = "2";
            symbolToTextMap["³"] = "3";
            symbolToTextMap["⁴"] = "4";
            symbolToTextMap["⁵"] = "5";
            symbolToTextMap["⁶"] = "6";
            symbolToTextMap["⁷"] = "7";
            symbolToTextMap["⁸"] = "8";
            symbolToTextMap["⁹"] = "9";

            if (IsMath(formattedText))
            {
                foreach (string k in symbolToTextMap.Keys)
                {
                    formattedText = Regex.Replace(formattedText, k, symbolToTextMap[k], RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }
            }


            formattedText = AddExtraSpaceBeforeAfterMathSign(formattedText);

            return formattedText;
        }

        /// <summary>
        /// Example: é becomes &amp;#233;.
        /// </summary>
        private static string ProcessAlreadyExistingUnicodeChraacters(string formattedText)
        {
            string pattern = @"([\u0080-\u00FF])";
            Regex regex = new Regex(pattern);

            return regex.Replace(formattedText, new MatchEvaluator((a) =>
            {
                string oneCharUnicode = ((int)a.Value[0]).ToString();
                return $"&#{oneCharUnicode};";
            }));
        }
        /// <summary>
        /// Counts the characters in the plain set (letters, digits, space, hyphen, comma,
        /// ampersand, exclamation mark). Text is math when under 95% of it is plain or more than 10
        /// characters are not. Example: 100 characters with 6 others gives 94%, so true; 40 with 1
        /// other gives 97.5%, so false. Empty text gives a NaN ratio, which fails the comparison,
        /// so it returns false.
        /// </summary>
        public static bool IsMath(string text)
        {
            int l = text.Length;
            int c = Regex.Replace(text, "[^-a-zA-Z,&! 0-9]", "", RegexOptions.IgnoreCase).Length;

            if (((c * 100.0) / (l * 1.0)) < 95.0 || ((l - c) > 10))
            {
                return true;
            }
            return false;
        }

        private static string AddExtraSpaceBeforeAfterMathSign(string formattedText)
        {
            // Matches an opening parenthesis, with any whitespace around it, that has a digit
            // directly before and after it; the lookarounds keep both digits out of the match
            // value.
            string pattern = @"(?<=(\d))\s*(\()\s*(?=(\d))";
            return Regex.Replace(formattedText, pattern, new MatchEvaluator((a) =>
            {
                // Here $1 is the digit captured inside the lookbehind and $2 the parenthesis; the
                // following digit is group 3 and is not used.
                string replacementWithExtraSpace = Regex.Replace(a.Value, pattern, " $1 $2 ");
                return replacementWithExtraSpace;
            }));
        }

        private static string ProcessAlreadExistingMathOperationChraacters(string formattedText)
        {
            // Matches one listed operator character together with the whitespace around it, and
            // rewrites the whole run as &# followed by the character between commas. Example: "2 +
            // 3" becomes "2&#,+,3".
            string pattern = @"\s*([\u0028\u0028\u0029\u002B\u002D\u00F7\u00AB\u00B4\u00B6\u00BB\u02C6\u02C7\u02D8\u02D9\u02DA\u02DB\u02DD\u030C\u0338\u2190-\u2212])\s*";
            Regex regex = new Regex(pattern);

            return regex.Replace(formattedText, new MatchEvaluator((a) =>
            {
                string oneCharUnicode = Regex.Replace(a.Value, pattern, ",$1,");
                return $"&#{oneCharUnicode}";
            }));
        }

        private static string ProcessUnicodeChraacters(string formattedText)
        {
            // Catches each remaining UTF-16 unit outside printable ASCII except U+02BC, including
            // newlines (a newline becomes &#10;). Each match is a single char, so a surrogate pair
            // becomes two separate entities.
            string pattern = @"([^\x20-\x7E\u02BC])";
            Regex regex = new Regex(pattern);

            return regex.Replace(formattedText, new MatchEvaluator((a) =>
            {
                string oneCharUnicode = ((int)a.Value[0]).ToString();
                return $"&#{oneCharUnicode};";
            }));
        }


    }
}
