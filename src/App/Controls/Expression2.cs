/*
 * Holds an expression as an ordered list of signed Expression3 terms and provides the sum-level
 * operations: parsing, evaluation, sorting, combining, factoring, splitting and step rendering.
 * Text enters through a constructor, which runs NormalizeText and then ParseText. ParseText masks
 * bracketed groups, exponents and operator forms into placeholder tokens kept in static
 * dictionaries, then splits what is left before every plus and minus symbol. Those dictionaries
 * are shared by all instances and nested parses, and ClearCaches empties them whenever the
 * recording constructor, the string conversion or Clone runs. Most operations work on a Clone,
 * which re-parses ToString() with the same StepRecorder, and NotifyChanged lets that recorder log
 * a step after changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App;

namespace App.Controls
{
    class Expression2
    {
        /// <summary>
        /// PlaceholderByText and TextByPlaceholder are inverse maps filled by MaskGroups. When the
        /// same matched text occurs twice, TextByPlaceholder keeps both placeholders while
        /// PlaceholderByText keeps only the last one written. All six dictionaries are static, so
        /// every instance and every nested parse reads and writes the same entries until
        /// ClearCaches runs.
        /// </summary>
        public static Dictionary<string, string> PlaceholderByText = new Dictionary<string, string>();
        /// <summary>
        /// PlaceholderByMatch and MatchByPlaceholder are the inverse pair filled by MaskExponents.
        /// </summary>
        public static Dictionary<string, string> PlaceholderByMatch = new Dictionary<string, string>();
        public static Dictionary<string, string> TextByPlaceholder = new Dictionary<string, string>();
        public static Dictionary<string, string> MatchByPlaceholder = new Dictionary<string, string>();
        /// <summary>
        /// Parsed inner expressions keyed by placeholder, stored by MaskGroups for groups,
        /// exponents and operator forms; each is built by a nested constructor call that adds its
        /// own entries to these same dictionaries.
        /// </summary>
        public static Dictionary<string, Expression2> SubexpressionsByPlaceholder = new Dictionary<string, Expression2>();
        /// <summary>
        /// Filled only by MaskExponents, with the parsed inner text of each SubexpressionPattern
        /// match.
        /// </summary>
        public static Dictionary<string, Expression2> ExponentsByPlaceholder = new Dictionary<string, Expression2>();

        /// <summary>
        /// Marker, operator, pattern and symbol strings are loaded once from the string table when
        /// the type initialises. Static initialisers run in textual order, so these must stay above
        /// the arrays that copy them.
        /// </summary>
        public static string TokenMarker = StringTable.GetString441();
        public static string ExponentMarker = StringTable.GetString442();
        public static string PlusOperatorText = StringTable.GetString443();
        public static string MinusOperatorText = StringTable.GetString444();
        public static string MultiplyOperatorText = StringTable.GetString30();
        public static string DivideOperatorText = StringTable.GetString445();
        public static string PowerOperatorText = StringTable.GetString446();
        public static string RootOperatorText = StringTable.GetString447();
        public static string LogOperatorText = StringTable.GetString92();
        public static string TrigOperatorText = StringTable.GetString448();
        public static string ParenLeftText = StringTable.GetString449();
        public static string ParenRightText = StringTable.GetString450();
        public static string AbsOperatorText = StringTable.GetString451();
        public static string GroupPattern = StringTable.GetString452();
        public static string ExponentPattern = StringTable.GetString453();
        public static string PlusPattern = StringTable.GetString454();
        public static string MinusPattern = StringTable.GetString455();
        public static string MultiplyPattern = StringTable.GetString456();
        public static string DividePattern = StringTable.GetString457();
        public static string PowerPattern = StringTable.GetString458();
        public static string RootPattern = StringTable.GetString459();
        public static string LogPattern = StringTable.GetString460();
        public static string TrigPattern = StringTable.GetString461();
        public static string ParenLeftPattern = StringTable.GetString462();
        public static string ParenRightPattern = StringTable.GetString463();
        public static string AbsPattern = StringTable.GetString464();
        public static string GroupOpen = StringTable.GetString165();
        public static string ExponentOpen = StringTable.GetString166();
        public static string PlusMarker = StringTable.GetString465();
        public static string MinusMarker = StringTable.GetString466();
        public static string MultiplyMarker = StringTable.GetString467();
        public static string DivideMarker = StringTable.GetString468();
        public static string PowerMarker = StringTable.GetString325();
        public static string RootMarker = StringTable.GetString469();
        public static string LogMarker = StringTable.GetString470();
        public static string TrigMarker = StringTable.GetString471();
        public static string ParenLeftMarker = StringTable.GetString472();
        public static string ParenRightMarker = StringTable.GetString473();
        public static string AbsMarker = StringTable.GetString474();
        /// <summary>
        /// OperatorTexts, OperatorPatterns and OperatorMarkers are parallel: the same index names
        /// one operator in each. MaskGroups, ExpandMarkers, CollapseMarkers and OperatorAlternation
        /// read all three by one shared index, so an operator added to one array must be added at
        /// the same position in the others.
        /// </summary>
        public static string[] OperatorTexts = { PlusOperatorText, MinusOperatorText, MultiplyOperatorText, DivideOperatorText, PowerOperatorText, RootOperatorText, LogOperatorText, TrigOperatorText, ParenLeftText, ParenRightText, AbsOperatorText };
        public static string[] OperatorPatterns = { PlusPattern, MinusPattern, MultiplyPattern, DividePattern, PowerPattern, RootPattern, LogPattern, TrigPattern, ParenLeftPattern, ParenRightPattern, AbsPattern };
        public static string[] OperatorMarkers = { PlusMarker, MinusMarker, MultiplyMarker, DivideMarker, PowerMarker, RootMarker, LogMarker, TrigMarker, ParenLeftMarker, ParenRightMarker, AbsMarker };
        /// <summary>
        /// Loop bound for the three parallel arrays, taken from OperatorMarkers; the other two must
        /// be at least this long.
        /// </summary>
        public static int OperatorCount = OperatorMarkers.Count();

        public static string Delimiter = StringTable.GetString475();
        public static string GroupMarker = StringTable.GetString476();
        public static string ExponentGroupMarker = StringTable.GetString477();
        public static string ValueMarker = StringTable.GetString478();
        public static string ExponentWord = StringTable.GetString9();

        public static string SubexpressionPattern = StringTable.GetString479();

        public static string UnusedPattern = StringTable.GetString480();

        public static string PiPattern = StringTable.GetString481();
        /// <summary>
        /// Terms of the sum in order. ParseText splits before each plus and minus symbol, so each
        /// term carries its own sign, and ToString joins the terms' texts with nothing between
        /// them.
        /// </summary>
        public List<Expression3> Items = new List<Expression3>();
        /// <summary>
        /// Recorder shared with the terms and with nested parses through ParseText. Both
        /// constructors set it to a non-null recorder, but the Expression3 conversion copies the
        /// term's Owner, which may be null. NotifyChanged checks for null, while EvaluateWithLog,
        /// ResetToZero and GetRenderedForms dereference it directly.
        /// </summary>
        public StepRecorder Context = null;
        public bool IsFlagged = false;

        public List<Expression3> GetItems()
        {
            return Items;
        }
        public void SetItems(List<Expression3> items)
        {
            Items = items;
        }

        public int ItemCount()
        {
            return Items.Count;
        }

        /// <summary>
        /// True only for exactly one term whose IsSingleTerm holds; any expression of two or more
        /// terms is false, even if the terms would add up to a number.
        /// </summary>
        public bool IsSingleConstant()
        {
            if (ItemCount() == 1 && Items[0].IsSingleTerm())
                return true;
            return false;
        }

        /// <summary>
        /// Returns 0 when the expression is not a single constant, so a 0 result alone does not
        /// tell a constant 0 from a non-constant expression.
        /// </summary>
        public double SingleConstantValue()
        {
            if (IsSingleConstant())
                return Items[0].SingleValue();
            return 0;
        }

        /// <summary>
        /// Exactly one term for which IsSingleOne holds. DivideBy uses this to return a plain
        /// clone, and CollectByPower uses it to emit the bare power term without a coefficient.
        /// </summary>
        public bool IsSingleNegated()
        {
            if (ItemCount() == 1 && Items[0].IsSingleOne())
                return true;
            return false;
        }

        /// <summary>
        /// Exactly one term for which IsSingleUnit holds; the same one-term shape test as its
        /// neighbours, with a different term check.
        /// </summary>
        public bool IsSingleFraction()
        {
            if (ItemCount() == 1 && Items[0].IsSingleUnit())
                return true;
            return false;
        }

        /// <summary>
        /// Exactly one term for which IsSingleZero holds.
        /// </summary>
        public bool IsSingleRoot()
        {
            if (ItemCount() == 1 && Items[0].IsSingleZero())
                return true;
            return false;
        }

        /// <summary>
        /// Exactly one term whose IsSingleConstant holds, read through GetItems rather than Items
        /// directly.
        /// </summary>
        public bool IsSingleSum()
        {
            if (ItemCount() == 1 && GetItems()[0].IsSingleConstant())
                return true;
            return false;
        }

        /// <summary>
        /// One value per term, in term order, from each term's argument-free Evaluate;
        /// AnalyzeStructure takes the GCD of this list.
        /// </summary>
        public List<double> GetItemValues()
        {
            int count = ItemCount();
            List<double> values = new List<double>();
            for (int i = 0; i < count; i++)
            {
                values.Add(Items[i].Evaluate());
            }
            return values;
        }

        /// <summary>
        /// Each entry is what ExtractVariablePart returns for the matching term, one per term in
        /// order; no Copy call is made here.
        /// </summary>
        public List<Expression3> GetItemsCopy()
        {
            int count = ItemCount();
            List<Expression3> copies = new List<Expression3>();
            for (int i = 0; i < count; i++)
            {
                copies.Add(Items[i].ExtractVariablePart());
            }
            return copies;
        }

        /// <summary>
        /// Starts at -1, so an empty expression reports -1; HasValidDegree treats that, like any
        /// term degree of -1, as invalid.
        /// </summary>
        public int MaxItemDegree()
        {
            int maxDegree = -1;
            foreach (Expression3 term in Items)
            {
                maxDegree = Math.Max(maxDegree, term.Degree());
            }
            return maxDegree;
        }

        /// <summary>
        /// Degrees in term order, so index i matches Items[i].
        /// </summary>
        public List<int> GetItemDegrees()
        {
            List<int> degrees = new List<int>();
            foreach (Expression3 term in Items)
            {
                degrees.Add(term.Degree());
            }
            return degrees;
        }

        /// <summary>
        /// double.ToString uses the current culture, so the parsed text depends on it. A single
        /// argument binds to the constructor with an optional StepRecorder, which does not clear
        /// the shared caches.
        /// </summary>
        public static explicit operator Expression2(double value)
        {
            return new Expression2(value.ToString());
        }

        /// <summary>
        /// Goes through the recording constructor, so converting a string clears all shared
        /// placeholder dictionaries and starts a recorder with steps enabled.
        /// </summary>
        public static explicit operator Expression2(string text)
        {
            return new Expression2(text, true, null, null, false, false, false, StringTable.GetString4());
        }

        /// <summary>
        /// Parses the string-table text only to obtain an expression with a first slot, then
        /// replaces that slot with a copy of the term. The recorder becomes the term's Owner, so
        /// the result logs into the recorder the term belongs to.
        /// </summary>
        public static explicit operator Expression2(Expression3 term)
        {
            Expression2 expression = new Expression2(StringTable.GetString14());
            expression.Context = term.Owner;
            expression.GetItems()[0] = term.Copy();
            return expression;
        }

        /// <summary>
        /// Top-level entry: ClearCaches runs first so placeholder numbering restarts from one for
        /// this parse, then a StepRecorder owned by this instance is made, and only then is the
        /// text normalised and parsed. option1 to option3, the affix lists and multiplySymbol are
        /// passed to the recorder unchanged.
        /// </summary>
        public Expression2(string text, bool recordSteps, List<string> prefixes = null, List<string> suffixes = null, bool option1 = false, bool option2 = false, bool option3 = false, string multiplySymbol = "*")
        {
            ClearCaches();
            StepRecorder recorder = new StepRecorder(this, recordSteps, prefixes, suffixes, option1, option2, option3, multiplySymbol);
            text = NormalizeText(text);
            ParseText(text, recorder);
        }

        /// <summary>
        /// Nested entry used by the masking methods, conversions and Clone. It leaves the shared
        /// dictionaries alone, so placeholders already recorded by an enclosing parse stay
        /// resolvable. Without a recorder it makes one that does not record steps.
        /// </summary>
        public Expression2(string text, StepRecorder recorder = null)
        {
            if (recorder == null)
            {
                recorder = new StepRecorder(this, false, null, null, false, false, false, StringTable.GetString4());
            }
            text = NormalizeText(text);
            ParseText(text, recorder);
        }

        /// <summary>
        /// Context is set before masking so the terms built below share it. Masking first replaces
        /// groups and exponents with placeholder tokens, which keeps signs inside them from being
        /// split on. A separator character is then put before each plus and minus symbol and the
        /// text split on it, so a, minus, b, plus, c gives the pieces a, minus b and plus c, each
        /// becoming one Expression3. NormalizeText has already removed that separator string from
        /// the input.
        /// </summary>
        public void ParseText(string text, StepRecorder recorder)
        {
            Context = recorder;
            text = MaskExponents(text, recorder);
            string[] parts = text.Replace(MathHelpers.PlusSymbol, StringTable.GetString49() + MathHelpers.PlusSymbol).Replace(MathHelpers.MinusSymbol, StringTable.GetString49() + MathHelpers.MinusSymbol).Trim().Split(StringTable.GetString49()[0]);
            foreach (string part in parts)
            {
                Items.Add(new Expression3(part, Context));
                char first = part[0];
            }
        }

        /// <summary>
        /// Repeats full passes until one finds no match. Each pass replaces GroupPattern matches,
        /// then ExponentPattern matches, then each operator pattern in array order, with numbered
        /// placeholder tokens. For each match the inner text, which is the match with its opening
        /// string removed once and its last character dropped, is parsed by a nested constructor
        /// and stored under the placeholder. The loop ends only if the patterns never match the
        /// placeholders they produce.
        /// </summary>
        public static string MaskGroups(string text, StepRecorder recorder = null)
        {
            bool found = true;
            while (found)
            {
                found = false;
                MatchCollection groups = Regex.Matches(text, GroupPattern);
                // Numbering continues from the count of placeholders already stored, so tokens
                // from earlier calls since the last ClearCaches are not reused.
                int counter = TextByPlaceholder.Count;
                foreach (Match match in groups)
                {
                    found = true;
                    string value = match.Value;
                    string placeholder = StringTable.GetString3();
                    counter++;
                    placeholder = GroupMarker + TokenMarker + counter.ToString() + GroupMarker;
                    PlaceholderByText[value] = placeholder;
                    TextByPlaceholder[placeholder] = value;
                    string inner = MathHelpers.ReplaceFirst(value, GroupOpen, StringTable.GetString3());
                    inner = inner.Substring(0, inner.Length - 1);
                    SubexpressionsByPlaceholder[placeholder] = new Expression2(inner, recorder);
                    // ReplaceFirst swaps only the leftmost occurrence, so two identical matches in
                    // one collection are replaced one after another and get separate placeholders.
                    text = MathHelpers.ReplaceFirst(text, value, placeholder);
                }
                // Exponent forms are matched against the text as it stands after this pass's group
                // replacements, with numbering restarted from the stored count, which the nested
                // parses above may have raised.
                MatchCollection exponents = Regex.Matches(text, ExponentPattern);
                counter = TextByPlaceholder.Count;
                foreach (Match match in exponents)
                {
                    found = true;
                    string value = match.Value;
                    string placeholder = StringTable.GetString3();
                    counter++;
                    placeholder = ExponentGroupMarker + ExponentMarker + counter.ToString() + ExponentGroupMarker;
                    PlaceholderByText[value] = placeholder;
                    TextByPlaceholder[placeholder] = value;
                    string inner = MathHelpers.ReplaceFirst(value, ExponentOpen, StringTable.GetString3());
                    inner = inner.Substring(0, inner.Length - 1);
                    SubexpressionsByPlaceholder[placeholder] = new Expression2(inner, recorder);
                    text = MathHelpers.ReplaceFirst(text, value, placeholder);
                }
                // Operator forms are masked per operator in array order; counter is not re-read
                // here, so it continues from the exponent step. The inner text drops that
                // operator's marker once and the last character.
                for (int index = 0; index < OperatorCount; index++)
                {
                    string marker = OperatorMarkers[index];
                    string pattern = OperatorPatterns[index];
                    string operatorText = OperatorTexts[index];
                    MatchCollection operators = Regex.Matches(text, pattern);
                    foreach (Match match in operators)
                    {
                        found = true;
                        string value = match.Value;
                        string placeholder = StringTable.GetString3();
                        counter++;
                        // Operator placeholders wrap the operator text and counter in Delimiter,
                        // the same wrapping ExpandMarkers gives the bare operator text.
                        placeholder = Delimiter + operatorText + counter.ToString() + Delimiter;
                        PlaceholderByText[value] = placeholder;
                        TextByPlaceholder[placeholder] = value;
                        string inner = MathHelpers.ReplaceFirst(value, marker, StringTable.GetString3());
                        inner = inner.Substring(0, inner.Length - 1);
                        SubexpressionsByPlaceholder[placeholder] = new Expression2(inner, recorder);
                        text = MathHelpers.ReplaceFirst(text, value, placeholder);
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Empties all six shared dictionaries. Because the recording constructor, the string
        /// conversion and Clone call this, any of them run partway through other work drops every
        /// placeholder mapping stored so far.
        /// </summary>
        public static void ClearCaches()
        {
            PlaceholderByMatch.Clear();
            PlaceholderByText.Clear();
            SubexpressionsByPlaceholder.Clear();
            TextByPlaceholder.Clear();
            ExponentsByPlaceholder.Clear();
            MatchByPlaceholder.Clear();
        }

        /// <summary>
        /// Runs MaskGroups with no recorder, so those nested parses get their own non-recording
        /// recorders. It then masks SubexpressionPattern matches pass after pass until none is
        /// left; the early return is the only way out of the loop. Unlike MaskGroups, the inner
        /// text loses every occurrence of the opening string before its last character is dropped,
        /// and these nested parses get the given recorder.
        /// </summary>
        public static string MaskExponents(string text, StepRecorder recorder = null)
        {
            text = MaskGroups(text, null);
            bool searching = true;
            while (searching)
            {
                MatchCollection matches = Regex.Matches(text, SubexpressionPattern);
                if (matches.Count == 0)
                {
                    searching = false;
                    return text;
                }
                // Numbering continues from MatchByPlaceholder.Count, which grows with each
                // replacement, so a later pass never reuses an earlier number.
                int counter = MatchByPlaceholder.Count;
                foreach (Match match in matches)
                {
                    string value = match.Value;
                    string placeholder = StringTable.GetString3();
                    counter++;
                    placeholder = ValueMarker + ExponentWord + counter.ToString() + ValueMarker;
                    PlaceholderByMatch[value] = placeholder;
                    MatchByPlaceholder[placeholder] = value;
                    string inner = value.Replace(StringTable.GetString350(), StringTable.GetString3());
                    inner = inner.Substring(0, inner.Length - 1);
                    ExponentsByPlaceholder[placeholder] = new Expression2(inner, recorder);
                    text = MathHelpers.ReplaceFirst(text, value, placeholder);
                }
            }
            return text;
        }

        /// <summary>
        /// One flag per term, in term order, from the term's ContainsKind for the given kind and
        /// variable.
        /// </summary>
        public List<bool> GetTermFlags(Expression3.TermItemType kind, string variable = "")
        {
            List<bool> flags = new List<bool>();
            foreach (Expression3 term in Items)
            {
                flags.Add(term.ContainsKind(kind, variable));
            }
            return flags;
        }

        /// <summary>
        /// Order matters: the separator string is removed, pi matches become Math.PI in the current
        /// culture's format, and operator markers are expanded to Delimiter-wrapped text so the
        /// adjacency patterns can see them. NoneSymbol is then inserted into adjacent operators,
        /// then into adjacent tokens, and the markers are collapsed back before a final regex
        /// rewrite. searching never changes, so each loop ends only through its break when its
        /// pattern stops matching.
        /// </summary>
        public static string NormalizeText(string text)
        {
            text = text.Replace(StringTable.GetString49(), StringTable.GetString3());
            text = Regex.Replace(text, PiPattern, Math.PI.ToString(), RegexOptions.IgnoreCase);
            text = ExpandMarkers(text);
            string operatorPattern = AdjacentOperatorPattern();
            bool searching = true;
            while (searching)
            {
                Match match = Regex.Match(text, operatorPattern);
                if (!match.Success)
                {
                    break;
                }
                string value = match.Value;
                // Every occurrence of the matched text is rewritten at once, with NoneSymbol after
                // its first character; the loop depends on that insertion stopping the same text
                // from matching again.
                text = text.Replace(value, value.Substring(0, 1) + MathHelpers.NoneSymbol + value.Substring(1));
            }
            string tokenPattern = AdjacentTokenPattern();
            // Runs after the operator loop, so it sees the text with the operator insertions
            // already made.
            while (searching)
            {
                Match match = Regex.Match(text, tokenPattern);
                if (!match.Success)
                {
                    break;
                }
                string value = match.Value;
                text = text.Replace(value, value.Substring(0, 1) + MathHelpers.NoneSymbol + value.Substring(1));
            }
            // CollapseMarkers has to undo ExpandMarkers before the text is parsed, turning each
            // Delimiter-wrapped operator text back into its marker.
            text = CollapseMarkers(text);
            text = Regex.Replace(text, StringTable.GetString433(), StringTable.GetString350());
            return text;
        }

        /// <summary>
        /// Format slot 0 receives Delimiter and slot 1 the alternation of all operators, both
        /// inserted without regex escaping, so any regex metacharacter in them keeps its regex
        /// meaning.
        /// </summary>
        private static string AdjacentOperatorPattern()
        {
            return string.Format(StringTable.GetString434(), Delimiter, OperatorAlternation());
        }

        /// <summary>
        /// Builds Delimiter, text, Delimiter for each operator in array order and puts the
        /// GetString155 separator between entries but not after the last; with three operators a,
        /// b, c the shape is DaD sep DbD sep DcD.
        /// </summary>
        private static string OperatorAlternation()
        {
            string pattern = StringTable.GetString3();
            for (int index = 0; index < OperatorCount; index++)
            {
                pattern = pattern + Delimiter + OperatorTexts[index] + Delimiter;
                if (index < OperatorCount - 1)
                {
                    pattern += StringTable.GetString155();
                }
            }
            return pattern;
        }

        /// <summary>
        /// Replaces every occurrence of each marker with its Delimiter-wrapped operator text, one
        /// operator after another in array order.
        /// </summary>
        private static string ExpandMarkers(string text)
        {
            for (int index = 0; index < OperatorCount; index++)
            {
                string marker = OperatorMarkers[index];
                string operatorText = OperatorTexts[index];
                text = text.Replace(marker, Delimiter + operatorText + Delimiter);
            }
            return text;
        }

        /// <summary>
        /// Inverse of ExpandMarkers, applied in the same operator order.
        /// </summary>
        private static string CollapseMarkers(string text)
        {
            for (int index = 0; index < OperatorCount; index++)
            {
                string marker = OperatorMarkers[index];
                string operatorText = OperatorTexts[index];
                text = text.Replace(Delimiter + operatorText + Delimiter, marker);
            }
            return text;
        }

        private static string AdjacentTokenPattern()
        {
            return StringTable.GetString435();
        }

        /// <summary>
        /// Clears the shared caches and re-parses ToString() with the same recorder. The clone
        /// therefore shares Context with this instance and keeps only what ToString writes out;
        /// IsFlagged starts false again.
        /// </summary>
        public Expression2 Clone()
        {
            ClearCaches();
            return new Expression2(ToString(), Context);
        }

        /// <summary>
        /// Destructive: sums each term's value under the given bindings and records a step after
        /// each term. Any total within Tolerance of zero becomes exactly 0, and the total is
        /// rounded to Precision digits with midpoints going away from zero. All terms are then
        /// replaced by one term parsed from the result. If Precision were 2, a total of 0.125 would
        /// become 0.13. With no terms the total is 0.
        /// </summary>
        public double Evaluate(Dictionary<string, double> values)
        {
            double total = 0;
            foreach (Expression3 term in Items)
            {
                total += term.Evaluate(values);
                NotifyChanged();
            }
            if (Math.Abs(total) < MathHelpers.Tolerance)
            {
                total = 0;
            }
            total = Math.Round(total, MathHelpers.Precision, MidpointRounding.AwayFromZero);
            Items.Clear();
            Items.Add(new Expression3(total.ToString(), Context));
            NotifyChanged();
            return total;
        }

        /// <summary>
        /// Adds each term's GetValue and records one step; unlike Evaluate it leaves the terms in
        /// place and applies no tolerance or rounding.
        /// </summary>
        public double SumCoefficients()
        {
            double total = 0;
            foreach (Expression3 term in Items)
            {
                total += term.GetValue();
            }
            NotifyChanged();
            return total;
        }

        /// <summary>
        /// A null map returns at once with nothing changed; otherwise each term substitutes in
        /// place through SubstituteExpressions, passed the same variable filter.
        /// </summary>
        public void BindVariables(Dictionary<string, Expression2> substitutions, string variable = "")
        {
            if (substitutions == null)
            {
                return;
            }
            foreach (Expression3 term in Items)
            {
                term.SubstituteExpressions(substitutions, variable);
            }
        }

        /// <summary>
        /// Each term binds the numeric values in place through its own BindVariables; nothing is
        /// recorded here.
        /// </summary>
        public void ApplyValues(Dictionary<string, double> values)
        {
            foreach (Expression3 term in Items)
            {
                term.BindVariables(values);
            }
        }

        /// <summary>
        /// Builds a readable list of the bindings, applies them to the terms, evaluates, and
        /// inserts the wrapped list as the first line of Context.Lines, ahead of the steps recorded
        /// while evaluating. With null or no values the list stays at its starting string and
        /// Evaluate gets an empty map. Context must be non-null.
        /// </summary>
        public double EvaluateWithLog(Dictionary<string, double> values)
        {
            string description = StringTable.GetString3();
            if (values != null && values.Count > 0)
            {
                description = description + StringTable.GetString372();
                int index = 0;
                int count = values.Count;
                foreach (string key in values.Keys)
                {
                    description = description + key + StringTable.GetString373() + values[key].ToString() + StringTable.GetString49();
                    // The second-to-last key gets the GetString329 joiner and every earlier key
                    // GetString399; the last gets none. For keys x, y, z: x then GetString399, y
                    // then GetString329, z alone. A single key gets no joiner, since count - 2 is
                    // -1.
                    if (index == count - 2 && count >= 2)
                    {
                        description = description + StringTable.GetString329();
                    }
                    else
                    {
                        if (index < count - 1)
                        {
                            description += StringTable.GetString399();
                        }
                    }
                    index++;
                }
                // The values are applied and a step recorded before Evaluate, so the recorder sees
                // the substituted form before it collapses to a number.
                ApplyValues(values);
                ToString();
                NotifyChanged();
            }
            else
            {
                values = new Dictionary<string, double>();
            }
            double result = Evaluate(values);
            Context.Lines.Insert(0, MarkupBuilder.ReplaceWithValue(description, MarkupBuilder.FractionCloseMarkup));
            return result;
        }

        /// <summary>
        /// Returns bare text only for one item made of one term whose Sign2 is PlusSymbol and whose
        /// first factor slot is null; anything else is wrapped in FinalMarkup.
        /// </summary>
        public string ToDisplayString()
        {
            if (ItemCount() == 1 && GetItems()[0].TermCount() == 1 && GetItems()[0].Sign2() == MathHelpers.PlusSymbol && GetItems()[0].Factors2()[0] == null)
                return ToString();
            return MarkupBuilder.ReplaceWithValue(ToString(), MarkupBuilder.FinalMarkup);
        }

        /// <summary>
        /// Bare text for any single item; otherwise wrapped in FinalMarkup.
        /// </summary>
        public string ToPlainString()
        {
            if (ItemCount() == 1)
                return ToString();
            return MarkupBuilder.ReplaceWithValue(ToString(), MarkupBuilder.FinalMarkup);
        }

        /// <summary>
        /// Rounds a clone, so this instance keeps its digits, although making the clone clears the
        /// shared caches.
        /// </summary>
        public string RoundedString(int digits)
        {
            Expression2 copy = Clone();
            copy.SetPrecision(digits);
            return copy.ToString();
        }

        /// <summary>
        /// Terms are concatenated in order with no separator, since each term's text carries its
        /// sign, and a single leading PlusSymbol is then dropped. No terms, or joined text equal to
        /// the GetString3 value, give that value.
        /// </summary>
        public override string ToString()
        {
            string text = StringTable.GetString3();
            if (ItemCount() == 0)
            {
                return StringTable.GetString3();
            }
            foreach (Expression3 term in Items)
            {
                term.Sign2();
                string termText = term.ToString();
                text = text + termText;
            }
            if (text.Equals(StringTable.GetString3()))
            {
                return StringTable.GetString3();
            }
            if (text.Substring(0, 1) == MathHelpers.PlusSymbol)
            {
                text = text.Substring(1);
            }
            return text;
        }

        /// <summary>
        /// Uses TermExpander.ExpandAny when no callback is given and returns whatever list the
        /// callback builds from this instance and data.
        /// </summary>
        public List<string> Render(TermExpander.ExpansionCallback callback = null, object data = null)
        {
            if (callback == null)
            {
                callback = TermExpander.ExpandAny;
            }
            return callback(this, data);
        }

        /// <summary>
        /// Asks the recorder to record the current state; with no recorder it does nothing, so an
        /// expression built from a term without an Owner logs no steps.
        /// </summary>
        public void NotifyChanged()
        {
            if (Context != null)
            {
                Context.Record();
            }
        }

        /// <summary>
        /// Repeats passes until a pass leaves the term count unchanged. In one pass each term not
        /// yet absorbed merges with the first later term it is equivalent to, so only pairs merge
        /// per pass. Three equivalent terms a, a, a give [a+a, a] after the first pass and one term
        /// after the second; the third pass changes nothing and stops.
        /// </summary>
        public void CombineLikeTerms()
        {
            while (true)
            {
                List<Expression3> combined = new List<Expression3>();
                List<int> merged = new List<int>();
                int count = ItemCount();
                for (int i = 0; i < count; i++)
                {
                    bool matched = false;
                    if (!merged.Contains(i))
                    {
                        for (int j = i + 1; j < count; j++)
                        {
                            if (Items[i].IsEquivalentTo(Items[j]))
                            {
                                combined.Add(Items[i].Add2(Items[j]));
                                merged.Add(j);
                                matched = true;
                                break;
                            }
                        }
                        if (!matched)
                        {
                            combined.Add(Items[i]);
                        }
                    }
                }
                // A pass can only keep or shrink the list, so an unchanged count means no merge
                // happened.
                if (combined.Count == count)
                {
                    break;
                }
                SetItems(combined);
            }
        }

        /// <summary>
        /// A null term leaves the expression unchanged. The term is appended through Copy rather
        /// than by reference, and this instance is returned for chaining.
        /// </summary>
        public Expression2 AddTerm(Expression3 term)
        {
            if (term == null)
            {
                return this;
            }
            GetItems().Add(term.Copy());
            return this;
        }

        /// <summary>
        /// The whole expression is converted into one Expression3 and appended as a single term,
        /// not spread into its separate terms.
        /// </summary>
        public Expression2 AddExpression(Expression2 expression)
        {
            if (expression == null)
            {
                return this;
            }
            return AddTerm((Expression3)expression);
        }

        /// <summary>
        /// Flips the sign of a copy and appends it through AddTerm, so the passed term's own sign
        /// is not flipped.
        /// </summary>
        public Expression2 SubtractTerm(Expression3 term)
        {
            if (term == null)
            {
                return this;
            }
            Expression3 negated = term.Copy();
            negated.FlipSign();
            return AddTerm(negated);
        }

        /// <summary>
        /// Subtracts the whole expression as one converted term.
        /// </summary>
        public Expression2 SubtractExpression(Expression2 expression)
        {
            if (expression == null)
            {
                return this;
            }
            Expression3 term = (Expression3)expression;
            return SubtractTerm(term);
        }

        /// <summary>
        /// Flips each term's sign in place and returns this instance.
        /// </summary>
        public Expression2 NegateTerms()
        {
            foreach (Expression3 term in Items)
            {
                term.FlipSign();
            }
            return this;
        }

        /// <summary>
        /// Replaces each term by the list its Expand returns, keeping term order.
        /// </summary>
        public Expression2 FlattenTerms()
        {
            List<Expression3> list = new List<Expression3>();
            foreach (Expression3 term in Items)
            {
                list.AddRange(term.Expand());
            }
            Items = list;
            return this;
        }

        /// <summary>
        /// One term is negated in place. With several terms a clone of the whole sum becomes one
        /// grouped term and only that term's sign flips, so the sum is negated as a unit rather
        /// than term by term. Cloning clears the shared caches.
        /// </summary>
        public Expression2 NegateSelf()
        {
            if (ItemCount() == 1)
            {
                NegateTerms();
            }
            else
            {
                Expression3 whole = (Expression3)Clone();
                whole.FlipSign();
                Items = new List<Expression3>();
                Items.Add(whole);
            }
            return this;
        }

        /// <summary>
        /// Builds a new expression whose terms are each term of this instance multiplied by factor,
        /// except the term at skipIndex, which is copied unchanged; the default -1 skips none. The
        /// clone only supplies the container and recorder, since its terms are replaced.
        /// </summary>
        public Expression2 ReplaceTerm(Expression3 factor, int skipIndex = -1)
        {
            Expression2 copy = Clone();
            List<Expression3> list = new List<Expression3>();
            int count = ItemCount();
            for (int j = 0; j < count; j++)
            {
                Expression3 term = Items[j];
                if (j != skipIndex)
                {
                    list.Add(term.MultiplyBy(factor));
                }
                else
                {
                    list.Add(term.Copy());
                }
            }
            copy.SetItems(list);
            return copy;
        }

        /// <summary>
        /// With perTerm false the whole clone is converted to one term, multiplied once and
        /// converted back, giving a single-term result; otherwise it works like ReplaceTerm with
        /// factor converted to one term.
        /// </summary>
        public Expression2 ReplaceTermWith(Expression2 factor, int skipIndex = -1, bool perTerm = true)
        {
            Expression2 copy = Clone();
            if (!perTerm)
            {
                return (Expression2)((Expression3)copy).MultiplyBy((Expression3)factor);
            }
            List<Expression3> list = new List<Expression3>();
            int count = ItemCount();
            for (int j = 0; j < count; j++)
            {
                Expression3 term = Items[j];
                if (j != skipIndex)
                {
                    list.Add(term.MultiplyBy((Expression3)factor));
                }
                else
                {
                    list.Add(term.Copy());
                }
            }
            copy.SetItems(list);
            return copy;
        }

        /// <summary>
        /// Returns a clone whose terms are the clone's own terms each passed through DivideBy with
        /// the given term.
        /// </summary>
        public Expression2 MultiplyTerm(Expression3 divisor)
        {
            Expression2 copy = Clone();
            List<Expression3> list = new List<Expression3>();
            foreach (Expression3 term in copy.Items)
            {
                list.Add(term.DivideBy(divisor));
            }
            copy.SetItems(list);
            return copy;
        }

        /// <summary>
        /// Same shape as MultiplyTerm, but it reads this instance's terms and uses each term's
        /// Divide with the whole expression.
        /// </summary>
        public Expression2 MultiplyExpression(Expression2 divisor)
        {
            Expression2 copy = Clone();
            List<Expression3> list = new List<Expression3>();
            foreach (Expression3 term in Items)
            {
                list.Add(term.Divide(divisor));
            }
            copy.SetItems(list);
            return copy;
        }

        /// <summary>
        /// Order-insensitive comparison that respects repeated terms: both directions must match
        /// every term to a distinct term of the other.
        /// </summary>
        public override bool Equals(object other)
        {
            Expression2 expression = other as Expression2;
            if (expression == null)
            {
                return false;
            }
            return ContainsAllTerms(expression) && expression.ContainsAllTerms(this);
        }

        /// <summary>
        /// Term counts must match; then each term of this instance claims the first unused equal
        /// term of other. For {a, a, b} against {a, b, b}, the first a claims index 0, the second a
        /// finds no unused a, and the result is false.
        /// </summary>
        public bool ContainsAllTerms(Expression2 other)
        {
            if (ItemCount() != other.ItemCount())
            {
                return false;
            }
            List<int> used = new List<int>();
            foreach (Expression3 term in Items)
            {
                int index = 0;
                bool found = false;
                foreach (Expression3 otherTerm in other.GetItems())
                {
                    if (term.Equals(otherTerm) && !used.Contains(index))
                    {
                        found = true;
                        used.Add(index);
                        break;
                    }
                    index++;
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Two nulls are equal, exactly one null is not, and otherwise first's own Equals decides.
        /// </summary>
        public static bool ObjectsEqual(object first, object second)
        {
            if (first == null && second == null)
            {
                return true;
            }
            if ((first == null && second != null) || (first != null && second == null))
            {
                return false;
            }
            return first.Equals(second);
        }

        /// <summary>
        /// Simplifies each term in place and keeps only those whose value is not exactly 0.0; there
        /// is no tolerance, so a tiny non-zero value stays. If every term is dropped, one term
        /// parsed from GetString11 keeps the list non-empty.
        /// </summary>
        public void RemoveZeroTerms()
        {
            List<Expression3> list = new List<Expression3>();
            foreach (Expression3 term in Items)
            {
                term.Simplify();
                if (term.Evaluate() != 0.0)
                {
                    list.Add(term);
                }
            }
            if (list.Count == 0)
            {
                list.Add(new Expression3(StringTable.GetString11(), Context));
            }
            Items = list;
        }

        /// <summary>
        /// Replaces the terms with one parsed term, then runs RemoveZeroTerms on the recorder's
        /// Owner, which may be a different expression from this one; Context must be set.
        /// </summary>
        public void ResetToZero()
        {
            Items.Clear();
            Items.Add(new Expression3(StringTable.GetString14(), Context));
            Context.Owner.RemoveZeroTerms();
        }

        /// <summary>
        /// Renders with the default callback first, then sorts this instance's terms in place, so
        /// the sorted text is added only if rendering did not already produce it. The list is
        /// finished by the recorder's ApplyAffixes.
        /// </summary>
        public List<string> GetRenderedForms()
        {
            List<string> list = Render(null, null);
            SortTerms(null);
            string item = ToString();
            if (!list.Contains(item))
            {
                list.Add(item);
            }
            return Context.ApplyAffixes(list, false);
        }

        /// <summary>
        /// Bubble sort by descending DegreeOf(variable), in place. Each pass carries the lowest
        /// degree to the end of the unsorted part, so the bound shrinks by one per pass. Swaps
        /// happen only on strictly lower degree, so equal degrees keep their order. [1, 3, 2]
        /// becomes [3, 1, 2] and then [3, 2, 1] in the first pass, and the second pass makes no
        /// swap. Fewer than two terms are left as they are.
        /// </summary>
        public Expression2 SortTerms(object variable = null)
        {
            int count = ItemCount();
            bool swapped = true;
            if (count >= 2)
            {
                while (swapped)
                {
                    swapped = false;
                    for (int j = 0; j < count - 1; j++)
                    {
                        int next = j + 1;
                        if (Items[j].DegreeOf(variable) < Items[next].DegreeOf(variable))
                        {
                            Expression3 term = Items[j];
                            Items[j] = Items[next];
                            Items[next] = term;
                            swapped = true;
                        }
                    }
                    count--;
                }
            }
            return this;
        }

        /// <summary>
        /// DegreeOf per term in order; CollectByPower groups terms by these values.
        /// </summary>
        public List<int> GetTermValues(object variable = null)
        {
            int count = ItemCount();
            List<int> list = new List<int>();
            for (int j = 0; j < count; j++)
            {
                list.Add(Items[j].DegreeOf(variable));
            }
            return list;
        }

        /// <summary>
        /// Looks only at the factor from SeparateCommonFactor: true unless that factor is a single
        /// term for which IsSingleOne holds.
        /// </summary>
        public bool HasNegativeLeadTerm()
        {
            Expression3 factor = (Expression3)SeparateCommonFactor()[1];
            if (!factor.IsSingleTerm() || (factor.IsSingleTerm() && !factor.IsSingleOne()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits each term of a clone through SplitByConnector into a kept part and a factor part,
        /// and multiplies all factor parts into commonFactor. Each term is then multiplied by the
        /// factor of every other term whose factor is not the single constant 1.0. Two terms split
        /// into (t0, f0) and (t1, f1) give [t0·f1, t1·f0] with commonFactor f0·f1. At least one
        /// term is needed, since commonFactor starts null.
        /// </summary>
        public List<object> SeparateCommonFactor()
        {
            int count = ItemCount();
            Expression2 remainder = Clone();
            List<Expression3> factors = new List<Expression3>();
            Expression3 commonFactor = null;
            for (int j = 0; j < count; j++)
            {
                List<Expression3> parts = remainder.GetItems()[j].SplitByConnector();
                remainder.GetItems()[j] = parts[0];
                factors.Add(parts[1]);
                if (commonFactor == null)
                {
                    commonFactor = parts[1];
                }
                else
                {
                    commonFactor = commonFactor.MultiplyBy(parts[1]);
                }
            }
            for (int k = 0; k < count; k++)
            {
                Expression3 factor = factors[k];
                if (factor.IsSingleTerm() && factor.SingleValue() != 1.0)
                {
                    remainder = remainder.ReplaceTerm(factor, k);
                }
                else if (!factor.IsSingleTerm())
                {
                    remainder = remainder.ReplaceTerm(factor, k);
                }
            }
            commonFactor.Simplify();
            return new List<object> { remainder, commonFactor };
        }

        /// <summary>
        /// Union keeps first-seen order, so names come out in the order terms first mention them;
        /// BuildSolutionSteps takes the first as its default variable.
        /// </summary>
        public List<string> GetVariableNames()
        {
            List<string> names = new List<string>();
            foreach (Expression3 term in Items)
            {
                List<string> termNames = term.CollectVariables();
                names = names.Union<string>(termNames).ToList<string>();
            }
            names = names.Distinct<string>().ToList<string>();
            return names;
        }

        public bool ContainsVariable(string variable)
        {
            return GetVariableNames().Contains(variable);
        }

        /// <summary>
        /// Partitions a clone's terms by HasUnknown into two expressions, each started by
        /// converting its first term and extended with AddTerm. A side with no terms stays null, so
        /// callers must expect null in either slot.
        /// </summary>
        public List<Expression2> SplitSignedTerms()
        {
            Expression2 withUnknown = null;
            Expression2 withoutUnknown = null;
            foreach (Expression3 term in Clone().GetItems())
            {
                if (term.HasUnknown())
                {
                    if (withUnknown == null)
                    {
                        withUnknown = (Expression2)term;
                    }
                    else
                    {
                        withUnknown.AddTerm(term);
                    }
                }
                else if (withoutUnknown == null)
                {
                    withoutUnknown = (Expression2)term;
                }
                else
                {
                    withoutUnknown.AddTerm(term);
                }
            }
            return new List<Expression2> { withUnknown, withoutUnknown };
        }

        /// <summary>
        /// Same partition as SplitSignedTerms, keyed on ContainsVariable for the given name.
        /// </summary>
        public List<Expression2> SplitByVariable(string variable)
        {
            Expression2 copy = Clone();
            Expression2 withVariable = null;
            Expression2 withoutVariable = null;
            foreach (Expression3 term in copy.GetItems())
            {
                if (term.ContainsVariable(variable))
                {
                    if (withVariable == null)
                    {
                        withVariable = (Expression2)term;
                    }
                    else
                    {
                        withVariable.AddTerm(term);
                    }
                }
                else if (withoutVariable == null)
                {
                    withoutVariable = (Expression2)term;
                }
                else
                {
                    withoutVariable.AddTerm(term);
                }
            }
            return new List<Expression2> { withVariable, withoutVariable };
        }

        /// <summary>
        /// GetExponent per term in order; AnalyzeStructure skips a variable when this list holds 0
        /// or -1.
        /// </summary>
        public List<int> GetVariableExponents(string variable)
        {
            List<int> list = new List<int>();
            int count = ItemCount();
            for (int j = 0; j < count; j++)
            {
                list.Add(Items[j].GetExponent(variable));
            }
            return list;
        }

        /// <summary>
        /// Pulls out a common factor in three layers. First the GCD of the term values: above 1 it
        /// divides a clone's terms and becomes the first factor. Then each variable whose exponent
        /// list has no 0 or -1 joins a common term, raised to the GCD of its exponents. Last, if
        /// what remains is not a single constant, FactorSolver factors it further. The running
        /// product goes under key 361 and each factor found is appended to the list under key 360.
        /// </summary>
        public Dictionary<string, object> AnalyzeStructure()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            Expression3 factor = null;
            List<Expression2> factors = new List<Expression2>();
            result[StringTable.GetString361()] = factor;
            // The list is stored by reference, so factors appended later appear in the result
            // without storing it again.
            result[StringTable.GetString360()] = factors;
            Expression2 reduced = Clone();
            int termCount = ItemCount();
            int gcd = MathHelpers.Gcd(GetItemValues());
            result[StringTable.GetString436()] = gcd;
            if (gcd > 1)
            {
                reduced = reduced.MultiplyTerm(new Expression3(gcd.ToString(), Context));
                reduced.Render(null, null);
                factor = new Expression3(gcd.ToString(), Context);
                factors.Add((Expression2)(double)gcd);
            }
            result[StringTable.GetString437()] = reduced.Clone();
            List<string> variables = reduced.GetVariableNames();
            int variableCount = variables.Count;
            string commonText = StringTable.GetString3();
            for (int i = 0; i < variableCount; i++)
            {
                // Exponents are read from this instance's terms, not from reduced.
                List<int> exponents = GetVariableExponents(variables[i]);
                // If Gcd returns 2 for a variable x, x is followed by GetString165, 2 and
                // GetString164; if it returns 1, x is added alone. Names after the first are
                // joined with GetString4.
                if (!exponents.Contains(0) && !exponents.Contains(-1))
                {
                    int commonExponent = MathHelpers.Gcd(exponents);
                    if (commonText == StringTable.GetString3())
                    {
                        commonText = commonText + variables[i];
                    }
                    else
                    {
                        commonText = commonText + StringTable.GetString4() + variables[i];
                    }
                    if (commonExponent > 1)
                    {
                        commonText = commonText + StringTable.GetString165() + commonExponent.ToString() + StringTable.GetString164();
                    }
                }
            }
            if (commonText == StringTable.GetString3())
            {
                // Key 438 is written only here, when no variable is common; otherwise it is left
                // unset.
                result[StringTable.GetString438()] = null;
            }
            else
            {
                Expression3 commonTerm = new Expression3(commonText, Context);
                reduced = reduced.MultiplyTerm(commonTerm);
                reduced.Render(null, null);
                reduced.RemoveZeroTerms();
                if (factor == null)
                {
                    factor = commonTerm.Copy();
                }
                else
                {
                    factor = factor.MultiplyBy(commonTerm);
                }
                factors.Add((Expression2)commonTerm);
            }
            // A remainder that is a single constant is not passed on, so the factor stays as built
            // so far.
            if (!reduced.IsSingleConstant())
            {
                Dictionary<string, object> factorResult = FactorSolver.FactorizeWithSteps(reduced);
                if (factor == null)
                {
                    factor = (Expression3)factorResult[StringTable.GetString361()];
                }
                else
                {
                    factor = factor.MultiplyBy((Expression3)factorResult[StringTable.GetString361()]);
                }
                result[StringTable.GetString361()] = factor;
                factors.AddRange((List<Expression2>)factorResult[StringTable.GetString360()]);
            }
            result[StringTable.GetString361()] = factor;
            return result;
        }

        /// <summary>
        /// Adds a step and an answer to AnalyzeStructure's result from the factor under key 361.
        /// That factor must be non-null, since the Expression3 conversion used on it reads its
        /// Owner.
        /// </summary>
        public Dictionary<string, object> DescribeStructure()
        {
            List<string> steps = new List<string>();
            Dictionary<string, object> result = AnalyzeStructure();
            string text = ((Expression2)((Expression3)result[StringTable.GetString361()])).ToString();
            steps.Add(StringTable.GetString153() + text);
            result[StringTable.GetString298()] = text;
            result[StringTable.GetString297()] = steps;
            return result;
        }

        /// <summary>
        /// False when any term has degree -1, when the highest degree is below 1, or when there are
        /// no terms, since MaxItemDegree then gives -1.
        /// </summary>
        public bool HasValidDegree()
        {
            if (GetItemDegrees().Contains(-1) || MaxItemDegree() < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a clone for a divisor that IsSingleNegated. Otherwise the division is written
        /// out as text and parsed again with the recording constructor, which clears the shared
        /// caches. A single constant gets the divisor wrapped in GetString165 and GetString164;
        /// anything else is also opened with GetString350 and joined with GetString439.
        /// </summary>
        public Expression2 DivideBy(Expression2 divisor)
        {
            if (divisor.IsSingleNegated())
            {
                return Clone();
            }
            if (IsSingleConstant())
            {
                return new Expression2(ToString() + StringTable.GetString165() + divisor.ToString() + StringTable.GetString164(), true, null, null, false, false, false, StringTable.GetString4());
            }
            return new Expression2(StringTable.GetString350() + ToString() + StringTable.GetString439() + divisor.ToString() + StringTable.GetString164(), true, null, null, false, false, false, StringTable.GetString4());
        }

        /// <summary>
        /// Copies count terms from start on into a new expression; the result starts from a parsed
        /// GetString11 term, which SetItems replaces when the range lies within the terms.
        /// </summary>
        public Expression2 TakeTerms(int start, int count = 1)
        {
            Expression2 result = new Expression2(StringTable.GetString11());
            List<Expression3> list = new List<Expression3>();
            for (int i = 0; i < count; i++)
            {
                int index = i + start;
                if (index >= ItemCount())
                {
                    return result;
                }
                list.Add(GetItems()[index].Copy());
            }
            result.SetItems(list);
            return result;
        }

        /// <summary>
        /// The power is written after the bracketed expression with the power markup, the form
        /// CollectByPower uses, and the text is parsed again.
        /// </summary>
        public Expression2 Pow(object power)
        {
            // The null recorder makes the constructor create its own non-recording StepRecorder,
            // and no caches are cleared.
            return new Expression2(StringTable.GetString350() + ToString() + StringTable.GetString164() + MarkupBuilder.ReplaceWithValue(power, MarkupBuilder.CellSpacerMarkup), null);
        }

        /// <summary>
        /// The number goes through the double conversion, so its text follows the current culture
        /// before DivideBy parses it again.
        /// </summary>
        public Expression2 DivideByNumber(double divisor)
        {
            return DivideBy((Expression2)divisor);
        }

        /// <summary>
        /// GetCoefficient per term, one expression per term in order.
        /// </summary>
        public List<Expression2> SplitTermsByVariable(string variable)
        {
            int count = ItemCount();
            List<Expression2> list = new List<Expression2>();
            for (int j = 0; j < count; j++)
            {
                list.Add(Items[j].GetCoefficient(variable));
            }
            return list;
        }

        /// <summary>
        /// Parses the GetString14 expression with the recording constructor and passes the clone to
        /// its MultiplyExpression, so each term of that parsed expression goes through Divide with
        /// the clone.
        /// </summary>
        public Expression2 Negated()
        {
            Expression2 copy = Clone();
            return new Expression2(StringTable.GetString14(), true, null, null, false, false, false, StringTable.GetString4()).MultiplyExpression(copy);
        }

        /// <summary>
        /// Groups a clone's terms by DegreeOf(variable) and rebuilds one term per positive degree
        /// from the summed coefficient and the variable's power, while terms of degree 0 or below
        /// pass through unchanged. Levels are handled in ascending order and the result reversed.
        /// Degrees [2, 1, 2, 0] give groups {2: [0, 2], 1: [1], 0: [3]}, handled as 0, 1, 2 and
        /// emitted as 2, 1, 0. FlattenTerms then expands the rebuilt terms.
        /// </summary>
        public Expression2 CollectByPower(object variable)
        {
            Expression2 copy = Clone();
            List<int> powers = copy.GetTermValues(variable);
            int count = ItemCount();
            Dictionary<int, List<int>> indicesByPower = new Dictionary<int, List<int>>();
            for (int i = 0; i < count; i++)
            {
                int key = powers[i];
                if (indicesByPower.ContainsKey(key))
                {
                    indicesByPower[key].Add(i);
                }
                else
                {
                    List<int> indices = new List<int>();
                    indices.Add(i);
                    indicesByPower[key] = indices;
                }
            }
            List<int> levels = indicesByPower.Keys.ToList<int>();
            levels.Sort();
            count = levels.Count;
            List<Expression3> collected = new List<Expression3>();
            for (int j = 0; j < count; j++)
            {
                int level = levels[j];
                List<int> indices = indicesByPower[level];
                Expression3 powerTerm = null;
                Expression2 exponent = null;
                string text = variable.ToString();
                // Degree 1 uses the bare variable and leaves the exponent null for RemoveItem;
                // higher degrees add the level in CellSpacerMarkup, as Pow writes it, and bracket
                // names longer than one character.
                if (level == 1)
                {
                    powerTerm = new Expression3(text, null);
                }
                else if (level > 1)
                {
                    if (text.Length == 1)
                    {
                        powerTerm = new Expression2(text + MarkupBuilder.ReplaceWithValue(level, MarkupBuilder.CellSpacerMarkup), null).GetItems()[0];
                    }
                    else
                    {
                        powerTerm = new Expression2(StringTable.GetString350() + text + StringTable.GetString164() + MarkupBuilder.ReplaceWithValue(level, MarkupBuilder.CellSpacerMarkup), null).GetItems()[0];
                    }
                    exponent = new Expression2(level.ToString(), null);
                }
                Expression2 coefficient = null;
                foreach (int index in indices)
                {
                    if (level <= 0)
                    {
                        collected.Add(copy.GetItems()[index]);
                    }
                    else
                    {
                        // Each term in the group loses the variable at that exponent, and the
                        // leftovers are summed into one coefficient expression.
                        Expression3 reducedTerm = copy.GetItems()[index].RemoveItem(variable, Expression3.TermItemConnector.TIMES, exponent, null);
                        if (coefficient == null)
                        {
                            coefficient = (Expression2)reducedTerm;
                        }
                        else
                        {
                            coefficient.AddTerm(reducedTerm);
                        }
                    }
                }
                if (level > 0)
                {
                    if (coefficient.IsSingleNegated())
                    {
                        collected.Add(powerTerm);
                    }
                    else if (coefficient.IsSingleConstant())
                    {
                        Expression3 product = ((Expression3)coefficient.SingleConstantValue()).MultiplyBy(powerTerm);
                        collected.Add(product);
                    }
                    else
                    {
                        // When the coefficient's first term is negative, both the coefficient's
                        // terms and the power term flip sign, which leaves the product's sign
                        // unchanged while the coefficient starts positive.
                        if (coefficient.GetItems()[0].Sign2() == MathHelpers.MinusSymbol)
                        {
                            powerTerm.FlipSign();
                            coefficient.NegateTerms();
                        }
                        Expression3 product = ((Expression3)coefficient).MultiplyBy(powerTerm);
                        product.Simplify();
                        collected.Add(product);
                    }
                }
            }
            // Levels were sorted ascending, so reversing puts the highest degree first.
            collected.Reverse();
            copy.SetItems(collected);
            copy.FlattenTerms();
            return copy;
        }

        /// <summary>
        /// Builds a new expression on this recorder whose terms are what RemoveVariable returns for
        /// each term; the parsed starting term is discarded by SetItems.
        /// </summary>
        public Expression2 SubstituteVariable(string variable)
        {
            int count = ItemCount();
            Expression2 result = new Expression2(StringTable.GetString14(), Context);
            List<Expression3> list = new List<Expression3>();
            for (int j = 0; j < count; j++)
            {
                list.Add(Items[j].RemoveVariable(variable));
            }
            result.SetItems(list);
            return result;
        }

        /// <summary>
        /// Works on a clone, so this instance's terms are not touched.
        /// </summary>
        public List<Expression3> GetSubstitutedTerms(string variable)
        {
            return Clone().SubstituteVariable(variable).Items;
        }

        /// <summary>
        /// RemoveRange throws when start and count run past the end. If nothing remains, one parsed
        /// GetString11 term with no recorder is added, so the list is not left empty here.
        /// </summary>
        public void RemoveTerms(int start, int count = 1)
        {
            GetItems().RemoveRange(start, count);
            if (GetItems().Count == 0)
            {
                Items.Add(new Expression3(StringTable.GetString11(), null));
            }
        }

        /// <summary>
        /// MaxPower per term in order.
        /// </summary>
        public List<int> GetTermDegrees()
        {
            int count = ItemCount();
            List<int> list = new List<int>();
            for (int j = 0; j < count; j++)
            {
                list.Add(Items[j].MaxPower());
            }
            return list;
        }

        /// <summary>
        /// LINQ Max throws InvalidOperationException for an expression with no terms.
        /// </summary>
        public int MaxDegree()
        {
            return GetTermDegrees().Max<int>();
        }

        /// <summary>
        /// Fills a result map with the steps (key 297), answer (298), variable (410) and label
        /// (411). With no variable given, the first name from GetVariableNames is used; if there is
        /// none, it returns at once with GetString11 as both the only step and the answer. The
        /// steps are the label line, a header, the GetRenderedTerms forms wrapped with GetString299
        /// and, when substitutions are given, the rendering after binding them in place.
        /// </summary>
        public Dictionary<string, object> BuildSolutionSteps(string variable = "", string label = "", Dictionary<string, Expression2> substitutions = null)
        {
            List<string> steps = new List<string>();
            string answer = StringTable.GetString3();
            Dictionary<string, object> result = new Dictionary<string, object>();
            result[StringTable.GetString297()] = steps;
            result[StringTable.GetString298()] = answer;
            result[StringTable.GetString410()] = variable;
            result[StringTable.GetString411()] = label;
            if (variable == StringTable.GetString3())
            {
                List<string> variables = GetVariableNames();
                if (variables.Count == 0)
                {
                    steps.Add(StringTable.GetString11());
                    result[StringTable.GetString298()] = StringTable.GetString11();
                    return result;
                }
                variable = variables[0];
            }
            result[StringTable.GetString410()] = variable;
            if (label == StringTable.GetString3())
            {
                label = string.Format(StringTable.GetString440(), variable);
            }
            result[StringTable.GetString411()] = label;
            steps.Add(label + StringTable.GetString153() + ToString());
            string header = MarkupBuilder.ReplaceMarkers(label, variable, StringTable.GetString3());
            steps.Add(header);
            List<string> derived = GetRenderedTerms(variable);
            derived = TermExpander.WrapEach(StringTable.GetString299(), derived, StringTable.GetString3());
            steps.AddRange(derived);
            if (substitutions != null)
            {
                BindVariables(substitutions, StringTable.GetString3());
                steps.AddRange(Render(null, null));
            }
            // The answer is the last step; steps already holds the label line and header, so a
            // last entry exists.
            result[StringTable.GetString298()] = steps[steps.Count - 1];
            result[StringTable.GetString297()] = steps;
            return result;
        }

        /// <summary>
        /// Starts from a list holding one GetString3 entry and, term by term, folds each term's
        /// Differentiate list into it with TermExpander.CombineExpansions. The whole expression's
        /// default rendering is appended and the list passed through NormalizeTerms.
        /// </summary>
        public List<string> GetRenderedTerms(string variable)
        {
            List<string> results = new List<string>();
            results.Add(StringTable.GetString3());
            int count = ItemCount();
            for (int j = 0; j < count; j++)
            {
                Expression3 term = Items[j];
                List<string> derivatives = term.Differentiate(variable);
                Items[j] = term;
                results = TermExpander.CombineExpansions(results, derivatives, typeof(Expression2), false, false);
            }
            results.AddRange(Render(null, null));
            results = TermExpander.NormalizeTerms(results);
            return results;
        }

        /// <summary>
        /// Only a one-term expression can match; the term's ApplyFactor decides.
        /// </summary>
        public bool MatchesTerm(Expression2 factor)
        {
            if (ItemCount() != 1)
            {
                return false;
            }
            return GetItems()[0].ApplyFactor(factor);
        }

        /// <summary>
        /// Only a one-term expression qualifies; the term's ApplyFactorPartial decides.
        /// </summary>
        public bool CanCombineWith(Expression2 factor)
        {
            if (ItemCount() != 1)
            {
                return false;
            }
            return GetItems()[0].ApplyFactorPartial(factor);
        }

        /// <summary>
        /// The || short-circuits: after the first term whose SubstituteAll returns true,
        /// SubstituteAll is not called on the later terms.
        /// </summary>
        public bool HasNonNumericTerm()
        {
            bool found = false;
            int count = ItemCount();
            for (int j = 0; j < count; j++)
            {
                Expression3 term = Items[j];
                found = found || term.SubstituteAll();
            }
            return found;
        }

        /// <summary>
        /// Sign2 of each term in order.
        /// </summary>
        public List<string> GetTermLabels()
        {
            List<string> list = new List<string>();
            int count = ItemCount();
            for (int j = 0; j < count; j++)
            {
                list.Add(GetItems()[j].Sign2());
            }
            return list;
        }

        /// <summary>
        /// True when no term's Sign2 equals PlusSymbol, including when there are no terms.
        /// </summary>
        public bool HasNoSeparators()
        {
            if (GetTermLabels().Contains(MathHelpers.PlusSymbol))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rounds every term in place through RoundAll; RoundedString calls this on a clone.
        /// </summary>
        public void SetPrecision(int digits)
        {
            int count = ItemCount();
            for (int j = 0; j < count; j++)
            {
                GetItems()[j].RoundAll(digits);
            }
        }

        /// <summary>
        /// Adds the current text only when the list does not already hold it, so repeated calls
        /// keep one entry.
        /// </summary>
        public void AppendIfAbsent(ref List<string> list)
        {
            string item = ToString();
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }
    }
}
