/*
 * Builds markup text blocks from lists of lines and can capture a WinForms control as a base64
 * JPEG string. FormatBlock runs the title through FormatTitle and the body through JoinLines. It
 * joins them with an alignment wrapper and fixed separator and footer strings, then passes the
 * result through StripPattern. JoinLines filters lines by two patterns and collapses runs of
 * similar lines. Each kept line is either rewritten by ConvertFormula or transformed and followed
 * by a separator. ConvertFormula hides groups, operators and percent signs behind numbered
 * placeholders, splits what remains at separator characters, and then restores the placeholders in
 * reverse order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App.Navigation;

namespace App.Controls
{
    public static class TextFormatter2
    {
        /// <summary>
        /// FormatBlock uses this as its default alignment and substitutes the chosen value into
        /// AlignmentFormat with string.Format.
        /// </summary>
        public const string LeftAlign = "left";

        public const string RightAlign = "right";

        public const string CenterAlign = "center";

        public const string ClickedMarker = "method_clicked";

        public const string UnclickedMarker = "method_unclicked";

        public const string ContainerShownMarker = "container_shown";

        public const string ProxyContainerHiddenMarker = "proxy_container_hidden";

        /// <summary>
        /// Despite the name, this inserts rather than removes: every occurrence of table string 426
        /// inside template 552 is replaced by the given text.
        /// </summary>
        public static string StripPattern(string text)
        {
            return StringTable.GetString552().Replace(StringTable.GetString426(), text);
        }

        /// <summary>
        /// The title goes through JoinLines as a one-line list with math processing on and no
        /// separator. With index 0 the similarity check never drops it, but a title matching either
        /// filter pattern comes back empty. It is then wrapped in the title markup, with Indent and
        /// two LineBreaks after it.
        /// </summary>
        private static string FormatTitle(string title)
        {
            title = TextFormatter2.JoinLines(new List<string>() { title }, false, false, true);
            title = MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.GetString553(), MarkupBuilder.ListCloseMarkup), MarkupBuilder.TitleMarkup) + title + TextFormatter2.Indent + MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.GetString554(), MarkupBuilder.DataHeaderCloseMarkup), MarkupBuilder.ListCloseMarkup), MarkupBuilder.TitleMarkup) + TextFormatter2.LineBreak + TextFormatter2.LineBreak;
            title = TextFormatter2.ApplyTransforms(title);
            return title;
        }

        /// <summary>
        /// The only difference from ControlToDataUri is the final StripPattern wrapping. Both
        /// methods dispose the image and stream only after the base64 string has been taken.
        /// </summary>
        public static string ControlToImageTag(Control control)
        {
            Image image = ImageExtensions.CaptureControlImage(control);
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Jpeg);
            string base64 = Convert.ToBase64String(stream.ToArray());
            image.Dispose();
            stream.Dispose();
            return TextFormatter2.StripPattern(string.Format(StringTable.GetString555(), base64));
        }

        public static string ControlToDataUri(Control control)
        {
            Image image = ImageExtensions.CaptureControlImage(control);
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Jpeg);
            string base64 = Convert.ToBase64String(stream.ToArray());
            image.Dispose();
            stream.Dispose();
            return string.Format(StringTable.GetString555(), base64);
        }

        /// <summary>
        /// The output order is title, HeaderSeparator, alignment markup, body, BodySeparator,
        /// Footer. With the defaults, body lines are separated by a single LineBreak and math
        /// protection is on.
        /// </summary>
        public static string FormatBlock(List<string> lines, string title, string alignment = TextFormatter2.LeftAlign, bool addLineBreak = true, bool addExtraLineBreak = false, bool processMath = true)
        {
            title = TextFormatter2.FormatTitle(title);
            string body = TextFormatter2.JoinLines(lines, addLineBreak, addExtraLineBreak, processMath);
            string alignmentMarkup = string.Format(TextFormatter2.AlignmentFormat, alignment);
            return TextFormatter2.StripPattern(title + TextFormatter2.HeaderSeparator + alignmentMarkup + body + TextFormatter2.BodySeparator + TextFormatter2.Footer);
        }

        /// <summary>
        /// The separator starts as table string 3, and addLineBreak replaces it with LineBreak.
        /// addExtraLineBreak appends a further LineBreak to whichever was chosen, so both flags
        /// true gives two LineBreaks.
        /// </summary>
        public static string JoinLines(List<string> lines, bool addLineBreak = false, bool addExtraLineBreak = false, bool processMath = false)
        {
            string separator = StringTable.GetString3();
            if (addLineBreak)
            {
                separator = TextFormatter2.LineBreak;
            }
            if (addExtraLineBreak)
            {
                separator = separator + TextFormatter2.LineBreak;
            }
            List<string> results = new List<string>() { };
            // Starting at -1 and incrementing first keeps index equal to the position of the
            // current line.
            int index = -1;
            int count = lines.Count;
            foreach (string line in lines)
            {
                index = index + 1;
                string current = line;
                // A line matching either pattern is dropped entirely, separator included.
                if (!Regex.IsMatch(current, StringTable.GetString556()) && !Regex.IsMatch(current, StringTable.GetString557()))
                {
                    // With processMath on, a line that is neither first nor last is dropped when
                    // it is similar to the next line after number normalization. For lines A, B,
                    // B2, C with B similar to B2, B is dropped, so the last line of a similar run
                    // survives.
                    if (!processMath || index <= 0 || index >= count - 1 || !StepRecorder.IsSimilar(TextFormatter2.NormalizeNumbers(current), TextFormatter2.NormalizeNumbers(lines[index + 1])))
                    {
                        if (processMath)
                        {
                            current = TextFormatter2.ProtectMath(current);
                        }
                        string converted = TextFormatter2.ConvertFormula(current);
                        // ConvertFormula returns its input unchanged when it declines. Only
                        // unchanged lines get ApplyTransforms and a separator. Converted lines
                        // were already transformed inside ConvertFormula and get no separator.
                        if (converted == current)
                        {
                            // A line equal to StepHeaderMarkup is followed by table string 3
                            // instead of the separator.
                            string formatted = TextFormatter2.ApplyTransforms(current) + (current != MarkupBuilder.StepHeaderMarkup ? separator : StringTable.GetString3());
                            results.Add(formatted);
                        }
                        else
                        {
                            results.Add(converted);
                        }
                    }
                }
            }
            return string.Join(StringTable.GetString3(), results);
        }

        /// <summary>
        /// Three passes in fixed order: numbers are rounded by RoundNumber first, then two patterns
        /// collapse their first two groups. JoinLines compares lines by this form, and ProtectMath
        /// starts from it.
        /// </summary>
        public static string NormalizeNumbers(string text)
        {
            return Regex.Replace(Regex.Replace(Regex.Replace(text, StringTable.GetString558(), new MatchEvaluator(TextFormatter2.RoundNumber)), StringTable.GetString559(), new MatchEvaluator(TextFormatter2.MergeFirstTwoGroups)), StringTable.GetString560(), new MatchEvaluator(TextFormatter2.MergeMatchGroups));
        }

        /// <summary>
        /// The tables are loaded on every call, before the four TextFormatter passes run:
        /// replacements, paired tags, regex tags, then block tags.
        /// </summary>
        public static string ApplyTransforms(string text)
        {
            TextFormatter.LoadTables();
            return TextFormatter.ApplyBlockTags(TextFormatter.ApplyRegexTags(TextFormatter.ApplyPairedTags(TextFormatter.ApplyReplacements(text)))).Replace(MathHelpers.NoneSymbol, MathHelpers.ColonSymbol);
        }

        public static string ProtectMath(string text)
        {
            text = TextFormatter2.NormalizeNumbers(text);
            // Each match is hidden behind a prefix, a counter starting at 1, and a suffix, so the
            // replacements below cannot alter it. Because string.Replace swaps every occurrence, a
            // repeated match is already gone from the text when its own turn comes.
            MatchCollection matches = Regex.Matches(text, StringTable.GetString561());
            Dictionary<string, string> placeholders = new Dictionary<string, string>() { };
            int counter = 0;
            foreach (Match match in matches)
            {
                counter = counter + 1;
                string placeholder = StringTable.GetString562() + counter.ToString() + StringTable.GetString563();
                text = text.Replace(match.Value, placeholder);
                placeholders[placeholder] = match.Value;
            }
            // These replacements act only on the text outside the protected matches.
            string result = text.Replace(StringTable.GetString24(), StringTable.GetString564());
            result = Regex.Replace(result, StringTable.GetString565(), StringTable.GetString566());
            Regex cleanup = new Regex(StringTable.GetString567());
            result = cleanup.Replace(result, StringTable.GetString3());
            // Each of the three replacements appends a spacer built from CellSpacerMarkup after
            // its new text.
            string spacer = MarkupBuilder.ReplaceWithValue(StringTable.GetString334(), MarkupBuilder.CellSpacerMarkup);
            result = result.Replace(StringTable.GetString568(), StringTable.GetString569() + spacer).Replace(StringTable.GetString570(), StringTable.GetString571() + spacer).Replace(StringTable.GetString572(), StringTable.GetString573() + spacer);
            // The protected matches are restored only after all replacements, so they come back
            // exactly as NormalizeNumbers left them.
            foreach (string key in placeholders.Keys)
            {
                result = result.Replace(key, placeholders[key]);
            }
            return result;
        }

        public static string ConvertFormula(string formula)
        {
            // Work starts only when the text contains table string 5 and neither string 574 nor
            // string 575 occurs.
            if (!formula.Contains(StringTable.GetString5()) || formula.Contains(StringTable.GetString574()) || formula.Contains(StringTable.GetString575()))
            {
                return formula;
            }
            string working = formula;
            // Groups followed by an exponent are hidden first, keyed by marker, index, and marker,
            // so their contents cannot be split by the separator scan.
            string pattern = StringTable.GetString350() + Expression2.GroupPattern + StringTable.GetString576() + Expression2.ExponentPattern + StringTable.GetString164();
            string groupMarker = StringTable.GetString577();
            MatchCollection matches = Regex.Matches(working, pattern);
            int count = matches.Count;
            Dictionary<string, string> groups = new Dictionary<string, string>() { };
            for (int groupIndex = 0; groupIndex < count; groupIndex = groupIndex + 1)
            {
                string value = matches[groupIndex].Value;
                string placeholder = groupMarker + groupIndex.ToString() + groupMarker;
                working = working.Replace(value, placeholder);
                groups[placeholder] = value;
            }
            string[] operatorPatterns = Expression2.OperatorPatterns;
            pattern = StringTable.GetString3();
            int patternCount = operatorPatterns.Length;
            for (int patternIndex = 0; patternIndex < patternCount; patternIndex = patternIndex + 1)
            {
                // This builds one alternation: the first operator pattern is wrapped in strings
                // 350 and 164, and each later one is prefixed with string 578 instead.
                pattern += patternIndex == 0 ? StringTable.GetString350() + operatorPatterns[patternIndex] + StringTable.GetString164() : StringTable.GetString578() + operatorPatterns[patternIndex] + StringTable.GetString164();
            }
            string operatorMarker = StringTable.GetString579();
            matches = Regex.Matches(working, pattern);
            count = matches.Count;
            Dictionary<string, string> operators = new Dictionary<string, string>() { };
            for (int operatorIndex = 0; operatorIndex < count; operatorIndex = operatorIndex + 1)
            {
                string key = matches[operatorIndex].Value;
                string placeholder = operatorMarker + operatorIndex.ToString() + operatorMarker;
                working = working.Replace(key, placeholder);
                operators[placeholder] = key;
            }
            string percentMarker = StringTable.GetString580();
            Dictionary<string, string> percents = new Dictionary<string, string>() { };
            matches = Regex.Matches(working, MathHelpers.PercentSymbol);
            count = matches.Count;
            for (int percentIndex = 0; percentIndex < count; percentIndex = percentIndex + 1)
            {
                string value = matches[percentIndex].Value;
                string placeholder = percentMarker + percentIndex.ToString() + percentMarker;
                working = working.Replace(value, placeholder);
                percents[placeholder] = value;
            }
            // If table string 5 no longer appears once the placeholders are in place and pattern
            // 574 and string 575 are removed, nothing is left to convert and the original text is
            // returned.
            if (!Regex.Replace(working, StringTable.GetString574(), StringTable.GetString3()).Replace(StringTable.GetString575(), StringTable.GetString3()).Contains(StringTable.GetString5()))
            {
                return formula;
            }
            string greaterOrEqualMarker = StringTable.GetString581();
            string lessOrEqualMarker = StringTable.GetString582();
            // The combined comparison symbols are swapped for markers before the scan. Afterwards
            // they become StepResultMarkup and StepResultCloseMarkup.
            working = working.Replace(MathHelpers.GreaterOrEqualSymbol, greaterOrEqualMarker).Replace(MathHelpers.LessOrEqualSymbol, lessOrEqualMarker);
            string[] separators = new string[] { StringTable.GetString24(), StringTable.GetString29(), MarkupBuilder.StepBodyCloseMarkup, MathHelpers.EqualSymbol, greaterOrEqualMarker, lessOrEqualMarker, MathHelpers.GreaterSymbol, MathHelpers.LessSymbol };
            string pending = StringTable.GetString3();
            string output = StringTable.GetString583();
            count = working.Length;
            // Non-separator characters accumulate in pending. A separator first flushes pending
            // through ExtractMatchedParts and is then emitted itself, each piece prefixed with
            // string 155.
            for (int charIndex = 0; charIndex < count; charIndex = charIndex + 1)
            {
                string character = working[charIndex].ToString();
                if (separators.Contains(character))
                {
                    if (pending != StringTable.GetString3())
                    {
                        output = output + StringTable.GetString155() + TextFormatter2.ExtractMatchedParts(pending);
                    }
                    output = output + StringTable.GetString155() + character;
                    pending = StringTable.GetString3();
                }
                else
                {
                    pending = pending + character;
                    // Once pending matches pattern 584, it is emitted as is, without
                    // ExtractMatchedParts.
                    if (Regex.Match(pending, StringTable.GetString584()).Success)
                    {
                        output = output + StringTable.GetString155() + pending;
                        pending = StringTable.GetString3();
                    }
                }
            }
            // Text after the last separator still has to be flushed.
            if (pending != StringTable.GetString3())
            {
                output = output + StringTable.GetString155() + TextFormatter2.ExtractMatchedParts(pending);
            }
            output = output + StringTable.GetString585();
            output = output.Replace(greaterOrEqualMarker, MarkupBuilder.StepResultMarkup).Replace(lessOrEqualMarker, MarkupBuilder.StepResultCloseMarkup);
            // Restoration runs in reverse order of hiding because operator and percent
            // placeholders may enclose group placeholders. Restoring groups last unwinds that
            // nesting. All three calls leave unwrapPercents off.
            output = TextFormatter2.RestorePlaceholders(output, percents, false);
            output = TextFormatter2.RestorePlaceholders(output, operators, false);
            output = TextFormatter2.RestorePlaceholders(output, groups, false);
            output = Regex.Replace(output, StringTable.GetString586(), StringTable.GetString587());
            // If table string 5 survives the conversion, the result is discarded and the original
            // formula is kept.
            if (output.Contains(StringTable.GetString5()))
            {
                return formula;
            }
            return TextFormatter2.ApplyTransforms(output);
        }

        /// <summary>
        /// Each key is replaced everywhere in the text. With unwrapPercents on, every match around
        /// PercentSymbol loses its first string 350 and its last string 164.
        /// </summary>
        private static string RestorePlaceholders(string text, Dictionary<string, string> placeholders, bool unwrapPercents = false)
        {
            foreach (string key in placeholders.Keys)
            {
                string value = placeholders[key];
                text = text.Replace(key, value);
            }
            if (unwrapPercents)
            {
                MatchCollection matches = Regex.Matches(text, StringTable.GetString588() + MathHelpers.PercentSymbol + StringTable.GetString589());
                int count = matches.Count;
                for (int matchIndex = 0; matchIndex < count; matchIndex = matchIndex + 1)
                {
                    string value = matches[matchIndex].Value;
                    string original = value;
                    value = value.Remove(value.IndexOf(StringTable.GetString350()), 1);
                    value = value.Remove(value.LastIndexOf(StringTable.GetString164()), 1);
                    text = text.Replace(original, value);
                }
            }
            return text;
        }

        /// <summary>
        /// Every match of pattern 590 is cut out of the text and collected. The first match has
        /// table string 5 replaced by string 3, and later matches have it replaced by string 4.
        /// With no match the text is returned unchanged; otherwise the collected parts follow
        /// StepHeaderMarkup.
        /// </summary>
        private static string ExtractMatchedParts(string text)
        {
            MatchCollection matches = Regex.Matches(text, StringTable.GetString590());
            int count = matches.Count;
            string parts = StringTable.GetString3();
            for (int matchIndex = 0; matchIndex < count; matchIndex = matchIndex + 1)
            {
                string value = matches[matchIndex].Value;
                text = text.Replace(value, StringTable.GetString3());
                if (matchIndex == 0)
                {
                    parts = value.Replace(StringTable.GetString5(), StringTable.GetString3());
                }
                else
                {
                    parts += value.Replace(StringTable.GetString5(), StringTable.GetString4());
                }
            }
            if (count == 0)
            {
                return text;
            }
            return text + MarkupBuilder.StepHeaderMarkup + parts;
        }

        /// <summary>
        /// This tries 3 and then 4 decimal places, rounding away from zero, and returns the first
        /// positive result. For example, 0.12345 gives 0.123 and 0.0004 gives 0.0004. A value of
        /// 0.00004 rounds to zero at both steps, and a negative or zero number is never positive,
        /// so in those cases the number is returned unrounded.
        /// </summary>
        private static string RoundNumber(Match match)
        {
            double value = Convert.ToDouble(match.Value);
            for (int digits = 3; digits < 5; digits = digits + 1)
            {
                double rounded = Math.Round(value, digits, MidpointRounding.AwayFromZero);
                if (rounded > 0d)
                {
                    return rounded.ToString();
                }
            }
            return value.ToString();
        }

        /// <summary>
        /// Same result as MergeMatchGroups: group 1 followed by group 2.
        /// </summary>
        private static string MergeFirstTwoGroups(Match match)
        {
            return match.Groups[1].Value + match.Groups[2].Value;
        }

        private static string MergeMatchGroups(Match match)
        {
            return match.Groups[1].Value + match.Groups[2].Value;
        }

        /// <summary>
        /// Static fields initialize in textual order, so this must stay above FirstResourcePath,
        /// which reads it. It is read once, when the type initializes.
        /// </summary>
        private static string DataFolder = AppState.DataFolderName;

        /// <summary>
        /// This is built from Application.StartupPath, not from the current directory.
        /// </summary>
        private static string FirstResourcePath = Path.Combine(Application.StartupPath, TextFormatter2.DataFolder, StringTable.GetString591());

        /// <summary>
        /// This depends on FirstResourcePath above already being set.
        /// </summary>
        public static string FirstResourceReference = string.Format(StringTable.GetString597(), TextFormatter2.FirstResourcePath);

        public static string Header = StringTable.GetString598();

        public static string HeaderSeparator = StringTable.GetString599();

        public static string Footer = StringTable.GetString600();

        /// <summary>
        /// FormatBlock fills this with the alignment value through string.Format.
        /// </summary>
        public static string AlignmentFormat = StringTable.GetString601();

        public static string BodySeparator = StringTable.GetString602();

        public static string Indent = StringTable.GetString603();

        /// <summary>
        /// JoinLines uses this as the separator when addLineBreak or addExtraLineBreak is set.
        /// FormatTitle appends it twice after the title.
        /// </summary>
        public static string LineBreak = StringTable.GetString604();
    }
}
