/*
 * Turns lists of solution steps into HTML for a solution board, and snapshots controls as embedded
 * JPEG images. ShowResult is the main path: the final answer goes through ProcessFaultyFinalAnswer
 * and the steps through ToHTML. Both are then wrapped in a one-row borderless table and spliced
 * into the solution template by SetSolutionBoard. ToHTML drops filtered or repeated entries,
 * rewrites each one through FineTune and tries MakeFraction, falling back to ConvertToHTML when
 * MakeFraction hands its input back. FineTune and MakeFraction both hide fragments behind numbered
 * placeholder keys, rewrite what is left, then put the fragments back, so the rewrites cannot
 * touch the hidden text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Controls2;
using Resources2;

namespace MathSolver
{
    public static class OutputHandler
    {
        private static string FOLDER_PATH = AppAssets.SECURED_FOLDER;
        private static string OUTPUT_FOLDER = Path.Combine(Application.StartupPath, FOLDER_PATH, AppSettings.BACKEND_FOLDER_NAME);
        private static string OUTPUT_TEMPLATE = Path.Combine(Application.StartupPath, FOLDER_PATH, AppSettings.BACKEND_TEMPLATE_NAME);
        private static string GOOGLE_LOADER_SCRIPT_PATH = Path.Combine(Application.StartupPath, FOLDER_PATH, $"{AppSettings.RESOURCES_PATH}/{AppSettings.SCRIPTS_PATH}/google-chart-loader.js");
        private static string WEBVIEW2_SCRIPT_PATH = Path.Combine(Application.StartupPath, FOLDER_PATH, $"{AppSettings.RESOURCES_PATH}/{AppSettings.SCRIPTS_PATH}/web_actions.js");
        /// <summary>
        /// These two fields and OPENING_DIV read path fields declared earlier. Static initializers
        /// run top to bottom, so moving them above those fields would put an empty path into the
        /// formatted text.
        /// </summary>
        private static string WEBVIEW2_SCRIPT_SRC = string.Format(@"src=""{0}""", WEBVIEW2_SCRIPT_PATH);
        private static string GOOGLE_LOADER_SCRIPT_SRC = string.Format(@"src=""{0}""", GOOGLE_LOADER_SCRIPT_PATH);

        public static string OPENING_DIV = string.Format(@"<div class='divholder' id='divholder'>""<script type=""text/javascript""></script><link rel='stylesheet' href='{0}'/>",
                                                             OUTPUT_FOLDER);
        public static string CLOSING_DIV = @"</div>";
        /// <summary>
        /// Opened here and closed by CLOSING_TABLE. ShowResult puts exactly one BORDERLESS_TR_TD …
        /// CLOSING_TR_TD row inside it, and the colgroup fixes two columns at 47 and 200.
        /// </summary>
        public static string BORDERLESS_TABLE = "<table border='0' cellpadding='0' cellspacing='0' width='100%' style='table-layout:auto'><tbody><colgroup><col width='47'/><col width='200'/></colgroup>";
        public static string CLOSING_TABLE = "</tbody></table>";
        /// <summary>
        /// The {0} is filled by string.Format in ShowResult with the caller's alignment, normally
        /// one of the three alignment constants below.
        /// </summary>
        public static string BORDERLESS_TR_TD = "<tr><td align={0}>";
        public static string CLOSING_TR_TD = "</td></tr>";
        /// <summary>
        /// A full-width rule row spanning both table columns.
        /// </summary>
        public static string HOR_TAG = "<tr><td width='100%' colspan='2'><hr/></td></tr>";
        public static string BREAK_TAG = "<br>";

        public const string LEFT_TEXT_ALIGN = "left";
        public const string RIGHT_TEXT_ALIGN = "right";
        public const string CENTER_TEXT_ALIGN = "center";

        public const string CLICKED_CLASS = "method_clicked";
        public const string UNCLICKED_CLASS = "method_unclicked";
        public const string CONTAINER_SHOWN_CLASS = "container_shown";
        public const string CONTAINER_HIDDEN_CLASS = "proxy_container_hidden";


        /// <summary>
        /// Places the content into the solution template
        /// </summary>
        /// <param name="content"></param>
        /// <returns>HTML string</returns>
        public static string SetSolutionBoard(string content)
        {
            // string.Replace swaps every occurrence of the content tag, so a template holding the
            // tag twice would show the content twice.
            return AppSettings.SOLUTION_TEMPLATE.Replace($"{AppSettings.TEMPLATE_CONTENT_TAG}", content);
        }

        /// <summary>
        /// Renders one answer string through ToHTML with finetune on and no separator. A
        /// one-element list never meets ToHTML's duplicate check, which needs an index above zero.
        /// The result is then framed by a highlighted equals sign in front and, after it, the rule
        /// row, the highlighted before-solve text and two breaks. The whole string then passes
        /// through ConvertToHTML again. If ToHTML filters the answer out, only this frame remains.
        /// </summary>
        private static string ProcessFaultyFinalAnswer(string a)
        {
            a = ToHTML(new List<string>() { a }, false, false, true);

            //Add background to equal to symbol
            a = HtmlTags.OPEN_BACKGROUND_SPAN + MathOperation.EQUAL_TO_SIGN + HtmlTags.CLOSE_BACKGROUND_SPAN + a + HOR_TAG + HtmlTags.OPEN_BACKGROUND_SPAN + MathOperation.BEFORE_SOLVE_TEXT + HtmlTags.CLOSE_BACKGROUND_SPAN + BREAK_TAG + BREAK_TAG;

            a = ConvertToHTML(a);

            return a;
        }
        /// <summary>
        /// Captures the panel as an image, encodes it as JPEG and then as Base64, and places it in
        /// HtmlTags.IMG_TAG inside the solution template.
        /// </summary>
        public static string ShowPlotResult(Control panel)
        {
            Image img = CustomGraphics.ExtractImage(panel);

            MemoryStream m = new MemoryStream();
            img.Save(m, ImageFormat.Jpeg);
            string base64String = Convert.ToBase64String(m.ToArray());

            // Both are released only after ToArray has copied the encoded bytes out of the stream.
            img.Dispose();
            m.Dispose();

            return SetSolutionBoard(string.Format(HtmlTags.IMG_TAG, base64String));
        }

        /// <summary>
        /// Same encoding as ShowPlotResult, but returns the bare image tag for embedding inside
        /// other HTML.
        /// </summary>
        public static string GetAsHtmlImage(Control panel)
        {
            Image img = CustomGraphics.ExtractImage(panel);

            MemoryStream m = new MemoryStream();
            img.Save(m, ImageFormat.Jpeg);
            string base64String = Convert.ToBase64String(m.ToArray());

            img.Dispose();
            m.Dispose();

            return string.Format(HtmlTags.IMG_TAG, base64String);
        }

        /// <summary>
        /// Unlike ToHTML's defaults, steps here get one break each and finetuning unless the caller
        /// turns them off. The whole step list lands in a single cell aligned by tableTextAlign.
        /// </summary>
        public static string ShowResult(List<string> result, string finalAnswer, string tableTextAlign = LEFT_TEXT_ALIGN, bool addBreaks = true, bool spaceLines = false, bool finetune = true)
        {
            finalAnswer = ProcessFaultyFinalAnswer(finalAnswer);
            string body = ToHTML(result, addBreaks, spaceLines, finetune);
            string borderLessTableTR_TD = string.Format(BORDERLESS_TR_TD, tableTextAlign);

            return SetSolutionBoard(finalAnswer + BORDERLESS_TABLE + borderLessTableTR_TD + body + CLOSING_TR_TD + CLOSING_TABLE);
        }

        /// <summary>
        /// Each kept entry is rendered and followed by the separator. Two kinds of entry get no
        /// separator: an entry equal to HtmlTags.UNDERSCORE, and one that MakeFraction turned into
        /// a table.
        /// </summary>
        public static string ToHTML(List<string> result, bool addBreaks = false, bool spaceLines = false, bool finetune = false)
        {
            //Prep seperator
            string seperator = MathOperation.EMPTY_STRING;

            // addBreaks gives one break and spaceLines adds one more, so both flags give two
            // breaks and spaceLines alone gives one.
            if (addBreaks) seperator = BREAK_TAG;
            if (spaceLines) seperator += BREAK_TAG;

            List<string> output = new List<string>();

            // i counts every entry, skipped ones included, so result[i + 1] below is always the
            // raw next entry.
            int i = -1;
            int l = result.Count;
            foreach (string item in result)
            {
                i++;

                string temp = item;

                //Filter H2. Remove if its last entry or duplicate
                if (Regex.IsMatch(temp, AppSettings.HTML_WH_TAG_REG) || Regex.IsMatch(temp, AppSettings.HTML_WH_OTHER_SPACES_REG))
                {
                    continue;
                }

                // With finetune, an entry is dropped when IsEqualTo holds between its RoundDecimal
                // form and the next entry's. The first entry (i = 0) and the last entry are never
                // dropped by this check.
                if (finetune && i > 0 && i < (l - 1) && RoundDecimal(temp).IsEqualTo(RoundDecimal(result[i + 1])))
                {
                    continue;
                }

                //Finetune equation and number
                if (finetune) temp = FineTune(temp);

                string result_HTML = MakeFraction(temp);
                // MakeFraction returns its argument unchanged when it declines. String == compares
                // values, so equality here means no table was built and the plain HTML path is
                // used.
                if (result_HTML == temp)
                {
                    string answer = ConvertToHTML(temp) + (temp != HtmlTags.UNDERSCORE ? seperator : MathOperation.EMPTY_STRING);
                    output.Add(answer);
                }
                else
                {
                    output.Add(result_HTML);
                }
            }

            // Separators were already appended per entry, so the pieces are joined with nothing
            // between them.
            return string.Join(MathOperation.EMPTY_STRING, output);
        }

        /// <summary>
        /// Runs three passes. First, each LONG_DECIMAL_REG match is parsed as a double and rounded
        /// away from zero to 3, then to 4 places, and the first positive result is kept. Then two
        /// bracket patterns are each collapsed to their first two groups. Example: 0.0004567 gives
        /// 0 at 3 places and 0.0005 at 4, so 0.0005 is used, while 2.71828 gives 2.718 at once.
        /// Parsing and printing follow the current culture.
        /// </summary>
        public static string RoundDecimal(string text)
        {
            return Regex.Replace(Regex.Replace(Regex.Replace(text,
                AppSettings.LONG_DECIMAL_REG, a =>
                 {
                     double x = Convert.ToDouble(a.Value);

                     // Only 3 and 4 places are tried. A value that parses to zero or below is
                     // never positive after rounding, so it falls through to x.ToString()
                     // unrounded.
                     for (var i = 3; i < 5; i++)
                     {
                         double tmp = Math.Round(x, i, MidpointRounding.AwayFromZero);
                         if (tmp > 0)
                         {
                             return tmp.ToString();
                         }
                     }
                     return x.ToString();
                 }), AppSettings.MULTIPLY_SYMBOL_CURLY_BRACKET_REG, a => a.Groups[1].Value + a.Groups[2].Value),
                AppSettings.MULTIPLY_SYMBOL_SINGLE_BRACKET_TO_CURLY_BRACKET_REG, a => a.Groups[1].Value + a.Groups[2].Value);
        }

        /// <summary>
        /// CreateTheTagDict is called before every conversion. The passes run innermost first:
        /// replace tags, then style, special and table tags. The times sign is swapped for its tag
        /// only after all of them.
        /// </summary>
        public static string ConvertToHTML(string text)
        {
            NotationToHTMLClass.CreateTheTagDict();

            string result = NotationToHTMLClass.AddTableTag(
                            NotationToHTMLClass.AddSpecialTag(
                            NotationToHTMLClass.AddStyleTag(
                                NotationToHTMLClass.AddReplaceTag(text)
                            )));

            return result.Replace(MathOperation.TIMES_SIGN, MathOperation.TIMES_TAG);
        }

        /// <summary>
        /// Rounds decimals first. Each DECIMAL_REG match is then hidden behind MULTIPLY + index +
        /// MULTIPLY, with keys counting from 1, so the sign and spacing rewrites below cannot
        /// change digits. The decimals are restored at the end.
        /// </summary>
        public static string FineTune(string output)
        {
            output = RoundDecimal(output);

            MatchCollection dtMatches = Regex.Matches(output, AppSettings.DECIMAL_REG);
            Dictionary<string, string> dtDict = new Dictionary<string, string>();
            int dtIndex = 0;

            foreach (Match match in dtMatches)
            {
                dtIndex++;

                // Replace hides every copy of the match under this key. A later equal match
                // therefore finds nothing left to replace, and its own key simply never appears in
                // the text.
                string seperator = MathOperation.MULTIPLY + dtIndex.ToString() + MathOperation.MULTIPLY;

                output = output.Replace(match.Value, seperator);
                dtDict[seperator] = match.Value;
            }

            // The greater-or-equal sign becomes its tag, the PLUS_NEGATIVE_REG pattern becomes a
            // minus sign, and NEGATIVE_NUMBER_SPACE_REG matches are deleted, in that order.
            string work = output.Replace(MathOperation.GREATER_OR_EQUAL_TO_SIGN, MathOperation.GREATER_OR_EQUAL_TO_TAG);
            work = Regex.Replace(work, MathOperation.PLUS_NEGATIVE_REG, MathOperation.MINUS_SIGN);

            Regex regex = new Regex(MathOperation.NEGATIVE_NUMBER_SPACE_REG);
            work = regex.Replace(work, MathOperation.EMPTY_STRING);

            string endBrace = HtmlTags.CLOSE_BACKGROUND_SPAN;

            // The background-tagged equals, range-or and not-solve markers each become their plain
            // text with the closing background span appended.
            work = work.Replace(MathOperation.EQUAL_TO_BG_TAG, MathOperation.EQUAL_TO_SIGN + endBrace)
                       .Replace(MathOperation.RANGE_OR_TAG, MathOperation.OR_TAG + endBrace)
                       .Replace(MathOperation.NOT_SOLVE_TAG, MathOperation.BEFORE_SOLVE_TEXT + endBrace);

            // Restoring last returns the decimals exactly as RoundDecimal left them.
            foreach (string key in dtDict.Keys)
            {
                work = work.Replace(key, dtDict[key]);
            }

            return work;
        }

        /// <summary>
        /// Tries to lay an expression out as one HTML table row. Each relational sign, underscore
        /// or range-or sign gets its own cell, and the text between them gets a cell shaped by
        /// RemNegativeBraces. The input comes back unchanged in four cases: there is no negative
        /// sign, either marker string is present, no negative sign remains outside the masked
        /// fragments, or a negative sign survives the rebuild.
        /// </summary>
        public static string MakeFraction(string work)
        {
            // A result is only attempted for text with a negative sign and neither marker string.
            if (!work.Contains(MathOperation.NEGATIVE_SIGN) || work.Contains(AppSettings.STRING_CONTAIN_DIFFERENT_VARIABLE) || work.Contains(AppSettings.STRING_CONTAIN_MORE_THAN_ONE_EQUAL_SIGN))
            {
                return work;
            }

            string s = work;

            //Prepare to remove all actual words and numbers
            string param = MathOperation.OPEN_BRACKET + Expression.LEFT_OPERAND_REG + MathOperation.MULTIPLY_COEFFICIENT_REG + Expression.RIGHT_OPERAND_REG + MathOperation.CLOSE_BRACKET;
            string replaceID = MathOperation.FRACTION_PARTS;

            MatchCollection matches = Regex.Matches(s, param);
            int matchesCount = matches.Count;
            Dictionary<string, string> romanToMatch = new Dictionary<string, string>();

            for (int i = 0; i < matchesCount; i++)
            {
                string match_i = matches[i].Value;

                // The first mask hides operand-coefficient-operand groups behind FRACTION_PARTS +
                // i + FRACTION_PARTS keys. Later masks may swallow these keys, which is why the
                // restores run in reverse.
                string temp_seperator = replaceID + i.ToString() + replaceID;
                s = s.Replace(match_i, temp_seperator);

                romanToMatch[temp_seperator] = match_i;
            }

            //Remove words and equation containing them
            string[] terms = Expression.UNKNOWN_VARIABLE_NAME;
            param = MathOperation.EMPTY_STRING;

            int terms_length = terms.Length;
            // Builds one alternation from Expression.UNKNOWN_VARIABLE_NAME. The first name is
            // wrapped in the bracket constants, and every later one is prefixed with
            // UNIQUE_VARIABLE_DECLARE_REG.
            for (int i = 0; i < terms_length; i++)
            {
                param += i == 0 ? MathOperation.OPEN_BRACKET + terms[i] + MathOperation.CLOSE_BRACKET : MathOperation.UNIQUE_VARIABLE_DECLARE_REG + terms[i] + MathOperation.CLOSE_BRACKET;
            }

            string remove_All_Variables = AppSettings.MATCH_VARIABLE_REG;
            matches = Regex.Matches(s, param);
            matchesCount = matches.Count;
            var dict = new Dictionary<string, string>();

            for (int i = 0; i < matchesCount; i++)
            {
                string match_i = matches[i].Value;

                string temp_sep = remove_All_Variables + i.ToString() + remove_All_Variables;

                s = s.Replace(match_i, temp_sep);

                dict[temp_sep] = match_i;
            }

            string freeeFormBrace = MathOperation.FREE_FORM_BRACKET;
            Dictionary<string, string> preReplaceMatches = new Dictionary<string, string>();
            // The third mask hides BRACKET_REG matches. These may already contain keys from the
            // first two masks.
            matches = Regex.Matches(s, MathOperation.BRACKET_REG);
            matchesCount = matches.Count;

            for (int i = 0; i < matchesCount; i++)
            {
                string match_i = matches[i].Value;

                string temp_sep = freeeFormBrace + i.ToString() + freeeFormBrace;
                s = s.Replace(match_i, temp_sep);

                preReplaceMatches[temp_sep] = match_i;
            }

            // If no negative sign is left once the masked fragments and both marker strings are
            // set aside, every minus was inside a hidden fragment, and the input is returned.
            if (!Regex.Replace(s, AppSettings.STRING_CONTAIN_DIFFERENT_VARIABLE, MathOperation.EMPTY_STRING).Replace(AppSettings.STRING_CONTAIN_MORE_THAN_ONE_EQUAL_SIGN, MathOperation.EMPTY_STRING).Contains(MathOperation.NEGATIVE_SIGN))
            {
                return work;
            }

            // The scan below compares single characters against equalsSigns, so these operators
            // are swapped for the AppSettings strings listed there. Only single-character entries
            // of equalsSigns can ever match.
            s = s.Replace(MathOperation.GREATER_OR_EQUAL_TO, AppSettings.STRING_GREATER_OR_EQUAL_TO)
                 .Replace(MathOperation.LESS_OR_EQUAL_TO, AppSettings.STRING_LESS_OR_EQUAL_TO);

            //Create HTML fraction tag
            string[] equalsSigns = new string[] { MathOperation.GREATER_OR_EQUAL_TO_SIGN, MathOperation.UNDERSCORE, HtmlTags.RANGE_OR_SIGN, MathOperation.EQUAL_TO, AppSettings.STRING_GREATER_OR_EQUAL_TO, AppSettings.STRING_LESS_OR_EQUAL_TO, MathOperation.GREATER_THAN, MathOperation.LESS_THAN };

            string htmlResult = HtmlTags.OPEN_TABLE;
            string eval = MathOperation.EMPTY_STRING;
            // Characters build up in eval until one from equalsSigns appears. eval, if not empty,
            // then becomes a cell through RemNegativeBraces, and the sign becomes its own cell. A
            // chunk matching SQRT_BRACKET_REG is emitted at once without RemNegativeBraces.
            // Example: masked A-B=C gives cells RemNegativeBraces("A-B"), "=", then the trailing
            // "C".
            for (int i = 0; i < s.Length; i++)
            {
                string si = s[i].ToString();

                if (equalsSigns.Contains(si))
                {
                    if (eval != MathOperation.EMPTY_STRING)
                    {
                        htmlResult += HtmlTags.OPEN_TABLE_DATAWCOLSPAN + RemNegativeBraces(eval);
                    }
                    htmlResult += HtmlTags.OPEN_TABLE_DATAWCOLSPAN + si;
                    eval = MathOperation.EMPTY_STRING;
                }
                else
                {
                    eval += si;
                    if (Regex.Match(eval, AppSettings.SQRT_BRACKET_REG).Success)
                    {
                        htmlResult += HtmlTags.OPEN_TABLE_DATAWCOLSPAN + eval;
                        eval = MathOperation.EMPTY_STRING;
                    }
                }
            }

            // Text after the last sign still needs its cell.
            if (eval != MathOperation.EMPTY_STRING)
            {
                htmlResult += HtmlTags.OPEN_TABLE_DATAWCOLSPAN + RemNegativeBraces(eval);
            }

            // The masks are undone in reverse order: brackets, then words, then operand groups. A
            // restored bracket can bring back keys from the earlier masks, and the later passes
            // then expand those keys.
            htmlResult += HtmlTags.CLOSE_TABLE;

            //Replace greater than sign back
            htmlResult = htmlResult.Replace(AppSettings.STRING_GREATER_OR_EQUAL_TO, HtmlTags.GREATER_OR_EQUAL_TO_SIGN)
                                   .Replace(AppSettings.STRING_LESS_OR_EQUAL_TO, HtmlTags.LESS_OR_EQUAL_TO_SIGN);

            //Place back matched brackets
            htmlResult = RemFreakyBraces(htmlResult, preReplaceMatches);

            //Place back matched words
            htmlResult = RemFreakyBraces(htmlResult, dict);

            //Place back all letters and numbers
            htmlResult = RemFreakyBraces(htmlResult, romanToMatch);

            htmlResult = Regex.Replace(htmlResult, AppSettings.NEGATIVE_GREATER_SIGN_REG, HtmlTags.EQUAL_TO_BETWEEN_TR);

            // A negative sign still present after restoring means the table is abandoned and the
            // input is returned.
            if (htmlResult.Contains(MathOperation.NEGATIVE_SIGN))
            {
                return work;
            }

            return ConvertToHTML(htmlResult);
        }
        /// <summary>
        /// Swaps each placeholder key back to its fragment in dictionary enumeration order. Keys
        /// are distinct by their index, so the order within one dictionary does not change the
        /// result.
        /// </summary>
        private static string RemFreakyBraces(string a, Dictionary<string, string> e, bool m = false)
        {
            foreach (string p in e.Keys)
            {
                string u = e[p];
                a = a.Replace(p, u);
            }
            if (m)
            {
                MatchCollection x = Regex.Matches(a, MathOperation.OPEN_BRACE + MathOperation.BRACKET_REG + MathOperation.CLOSE_BRACE);
                int y = x.Count;
                for (int z = 0; z < y; z++)
                {
                    string i = x[z].Value;
                    string @as = i;
                    i = i.Remove(i.IndexOf(MathOperation.OPEN_BRACKET), 1);
                    i = i.Remove(i.LastIndexOf(MathOperation.CLOSE_BRACKET), 1);
                    a = a.Replace(@as, i);
                }
            }
            return a;
        }
        /// <summary>
        /// Takes every LETTER_OR_NUMBER_MATCH_REG match out of the chunk and appends them after an
        /// underscore. Minus signs are dropped from the first match and turned into plus signs in
        /// later ones. Whatever is left of the chunk comes first. Example: matches "-2" and "-x"
        /// with nothing left over give UNDERSCORE + "2" + "+x". With no matches the chunk is
        /// returned unchanged.
        /// </summary>
        private static string RemNegativeBraces(string a)
        {
            MatchCollection e = Regex.Matches(a, AppSettings.LETTER_OR_NUMBER_MATCH_REG);
            int m = e.Count;
            string n = MathOperation.EMPTY_STRING;
            for (int p = 0; p < m; p++)
            {
                string u = e[p].Value;
                a = a.Replace(u, MathOperation.EMPTY_STRING);
                if (p == 0)
                {
                    n = u.Replace(MathOperation.NEGATIVE_SIGN, MathOperation.EMPTY_STRING);
                }
                else
                {
                    n += u.Replace(MathOperation.NEGATIVE_SIGN, MathOperation.POSITIVE_SIGN);
                }
            }
            if (m == 0)
            {
                return a;
            }
            return a + HtmlTags.UNDERSCORE + n;
        }
    }
}
