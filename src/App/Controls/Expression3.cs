/*
 * Represents one multiplicative term as five parallel lists (factor values, kinds, optional
 * powers, optional bases and the connector joining each factor) plus a separate sign string. The
 * text constructor splits a string at the two connector symbols, resolves placeholder keys through
 * Expression2's static dictionaries and classifies each piece; ToString renders the lists back,
 * and Copy round-trips through that text. Most mutators end in NormalizeConnectors, so index 0
 * carries NONE and later factors carry TIMES or DIVIDE. Evaluating with variable values collapses
 * the term into one number and notifies the Owner recorder, while Differentiate builds a
 * product-rule sum of rewritten copies plus rendered steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace App.Controls
{
    /// <summary>
    /// Index n of items, kinds, powers, bases and connectors together describes one factor, so any
    /// edit must touch all five lists at the same position. The public getters hand out the live
    /// lists, so a caller that adds to only some of them leaves the term misaligned.
    /// </summary>
    internal class Expression3
    {
        /// <summary>
        /// Recorder whose Record method NotifyChanged calls after evaluation steps. It may be null,
        /// and most constructors and Copy pass it on to the terms they build.
        /// </summary>
        public StepRecorder Owner;

        /// <summary>
        /// Returns the signed product of the plain numeric factors only, starting from 1;
        /// non-numeric factors and numeric factors carrying a power are skipped. Example: items 6,
        /// x, 2 with connectors NONE, TIMES, DIVIDE give 1·6 = 6, x skipped, 6/2 = 3, then -3 if
        /// the sign is MinusSymbol. Nothing is changed here, unlike Evaluate(Dictionary), which
        /// collapses the term.
        /// </summary>
        public double Evaluate()
        {
            double result = 1;
            int count = TermCount();
            for (int n = 0; n < count; n++)
            {
                Expression3.TermItemType kind = kinds[n];
                Expression2 power = powers[n];
                Object value = items[n];
                Expression3.TermItemConnector connector = connectors[n];
                // This is the same filter that ExtractVariablePart negates, so the two methods
                // split a term into a numeric coefficient and everything else.
                if (NumericKinds.Contains(kind) && power == null)
                {
                    if (connector == TermItemConnector.TIMES ||
                        connector == TermItemConnector.NONE)
                    {
                        // NONE only occurs at index 0 after normalization, and multiplying it into
                        // the starting 1 makes the first factor the initial value.
                        result = result * Convert.ToDouble(value);
                    }
                    else
                    {
                        // Division runs on doubles, so a zero value here produces an infinity or
                        // NaN rather than an exception.
                        result = result / Convert.ToDouble(value);
                    }
                }
            }
            // The sign is kept apart from the factors and applied once, after the whole product.
            if (sign == MathHelpers.MinusSymbol)
            {
                result = -1 * result;
            }
            return result;
        }

        /// <summary>
        /// Builds a new term from the factors Evaluate skips (non-numeric kinds, or any factor with
        /// a power), in their original order, and returns null when there are none. The objects are
        /// added as they are, without Clone, so the result shares factor values and powers with
        /// this term. Its sign is whatever its constructor set from its text, not this term's sign.
        /// Example: 2·x·3² yields x·3², while Evaluate of the original yields 2.
        /// </summary>
        public Expression3 ExtractVariablePart()
        {
            // The text constructor parses StringTable.GetString14, and ClearTerms then empties the
            // lists so the loop starts from no factors while the parsed sign stays.
            Expression3 result = new Expression3(StringTable.GetString14(), Owner);
            result.ClearTerms();
            int count = TermCount();
            int added = 0;
            for (int n = 0; n < count; n++)
            {
                Expression3.TermItemType kind = kinds[n];
                Expression2 power = powers[n];
                Expression2 baseValue = bases[n];
                Object value = items[n];
                Expression3.TermItemConnector connector = connectors[n];
                if (!NumericKinds.Contains(kind) || power != null)
                {
                    result.Values2().Add(value);
                    result.Kinds2().Add(kind);
                    result.Factors2().Add(power);
                    result.Exponents2().Add(baseValue);
                    result.Connectors2().Add(connector);
                    added++;
                }
            }
            // A null result marks a term with no variable part; Add2 tests for it this way.
            if (added == 0)
            {
                result = null;
            }
            else
            {
                // The first copied factor may carry TIMES or DIVIDE. Normalizing turns a leading
                // TIMES into NONE and puts a factor 1 in front of a leading DIVIDE.
                result.NormalizeConnectors();
            }
            return result;
        }

        public string Sign2()
        {
            return sign;
        }

        /// <summary>
        /// Any value other than PlusSymbol or MinusSymbol is ignored, and the old sign stays.
        /// </summary>
        public void Sign2(string x)
        {
            if (x == MathHelpers.PlusSymbol || x == MathHelpers.MinusSymbol)
            {
                sign = x;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. Add2, MultiplyBy and SameTerms read or edit it
        /// directly, so a caller that adds here must add to the other four lists at the same index
        /// too.
        /// </summary>
        public List<Object> Values2()
        {
            return items;
        }

        /// <summary>
        /// Replaces the list without checking its length against the other four; the setters below
        /// behave the same way.
        /// </summary>
        public void Values2(List<Object> x)
        {
            items = x;
        }

        public List<Expression3.TermItemConnector> Connectors2()
        {
            return connectors;
        }

        public void Connectors2(List<Expression3.TermItemConnector> x)
        {
            connectors = x;
        }

        public List<Expression3.TermItemType> Kinds2()
        {
            return kinds;
        }

        public void Kinds2(List<Expression3.TermItemType> x)
        {
            kinds = x;
        }

        /// <summary>
        /// Exposes the powers list: the exponent of each factor, where null means no exponent.
        /// </summary>
        public List<Expression2> Factors2()
        {
            return powers;
        }

        public void Factors2(List<Expression2> x)
        {
            powers = x;
        }

        /// <summary>
        /// Exposes the bases list. ParseItem hands the entry to Solver.Logarithm; the other kinds
        /// only carry it along.
        /// </summary>
        public List<Expression2> Exponents2()
        {
            return bases;
        }

        public void Exponents2(List<Expression2> x)
        {
            bases = x;
        }

        /// <summary>
        /// Counts items only; the other four lists are expected to have the same length.
        /// </summary>
        public int TermCount()
        {
            return items.Count;
        }

        /// <summary>
        /// True only for exactly one numeric factor with no power. kinds[0] is read before the
        /// count is checked, so the term must hold at least one factor or the indexer throws.
        /// </summary>
        public bool IsSingleTerm()
        {
            Expression3.TermItemType first = kinds[0];
            if (TermCount() == 1 && NumericKinds.Contains(first) && powers[0] == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the signed SingleValue, so a lone 1 with a MinusSymbol sign is not one.
        /// IsSingleUnit below accepts both 1 and -1.
        /// </summary>
        public bool IsSingleOne()
        {
            if (IsSingleTerm() && SingleValue() == 1)
            {
                return true;
            }
            return false;
        }

        public bool IsSingleUnit()
        {
            if (IsSingleTerm() && Math.Abs(SingleValue()) == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Math.Abs makes both positive and negative zero match.
        /// </summary>
        public bool IsSingleZero()
        {
            if (IsSingleTerm() && Math.Abs(SingleValue()) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests whether the only factor's kind is in Operation.FunctionKinds; sign and power are
        /// not looked at.
        /// </summary>
        public bool IsSingleConstant()
        {
            if (TermCount() == 1 && Operation.FunctionKinds.Contains(kinds[0]))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first factor as a double with the sign applied, or 0 when the term is not a
        /// single plain number. A 0 result alone therefore does not tell those two cases apart;
        /// IsSingleZero pairs it with IsSingleTerm.
        /// </summary>
        public double SingleValue()
        {
            if (IsSingleTerm())
            {
                double value = Convert.ToDouble(items[0]);
                if (sign == MathHelpers.MinusSymbol)
                {
                    value = -1 * value;
                }
                return value;
            }
            return 0;
        }

        public bool HasExpression()
        {
            if (kinds.Contains(Expression3.TermItemType.EXPRESSION))
            {
                return true;
            }
            return false;
        }

        public bool HasUnknown()
        {
            if (kinds.Contains(Expression3.TermItemType.UNKNOWN))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks for any of the three numeric kinds, the same set as NumericKinds.
        /// </summary>
        public bool HasNumeric()
        {
            if (kinds.Contains(Expression3.TermItemType.ZERO) ||
                kinds.Contains(Expression3.TermItemType.INTEGER) ||
                kinds.Contains(Expression3.TermItemType.DOUBLE))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Polynomial degree of the term in its unknowns. A single plain number gives 0, and any
        /// factor that is neither numeric nor UNKNOWN returns -1 at once. Each UNKNOWN factor
        /// contributes 1 without a power, or its constant power converted to int, and the largest
        /// contribution wins. Example: 3·x·y² gives max(0, 1, 2) = 2; 3·sin(x) returns -1 at the
        /// sin factor.
        /// </summary>
        public int Degree()
        {
            if (IsSingleTerm())
            {
                return 0;
            }
            int count = TermCount();
            int result = 0;
            for (int n = 0; n < count; n++)
            {
                Expression2 power = powers[n];
                Expression3.TermItemType kind = kinds[n];
                if (!NumericKinds.Contains(kind) &&
                    kind != Expression3.TermItemType.UNKNOWN)
                {
                    return -1;
                }
                if (!NumericKinds.Contains(kind))
                {
                    int degree = 1;
                    if (power == null)
                    {
                        degree = 1;
                    }
                    else if (!power.IsSingleConstant())
                    {
                        degree = -1;
                    }
                    else
                    {
                        // Convert.ToInt32 rounds a fractional constant to the nearest integer,
                        // with halves going to even, so a power of 2.5 counts as 2.
                        degree = Convert.ToInt32(power.SingleConstantValue());
                    }
                    result = Math.Max(result, degree);
                }
            }
            return result;
        }

        /// <summary>
        /// Parses the double's ToString through the text constructor. Both use the current culture,
        /// so the round trip reads back the same number. The result has no Owner.
        /// </summary>
        public static explicit operator Expression3(double x)
        {
            return new Expression3(x.ToString(), (StepRecorder)null);
        }

        public static explicit operator Expression3(string x)
        {
            return new Expression3(x, (StepRecorder)null);
        }

        /// <summary>
        /// Wraps the whole expression as one EXPRESSION factor, stored as x.Clone().
        /// </summary>
        public static explicit operator Expression3(Expression2 x)
        {
            return new Expression3(x);
        }

        /// <summary>
        /// Factor values: a boxed int or double for the numeric kinds, the name string for UNKNOWN,
        /// an Expression2 for EXPRESSION, and a Solver object used as Operation for the function
        /// kinds.
        /// </summary>
        private System.Collections.Generic.List<object> items = 
            new System.Collections.Generic.List<object>();

        /// <summary>
        /// How each factor joins the product: NONE at index 0, and TIMES or DIVIDE afterwards once
        /// NormalizeConnectors has run.
        /// </summary>
        private System.Collections.Generic.List<Expression3.TermItemConnector> connectors = 
            new System.Collections.Generic.List<Expression3.TermItemConnector>();

        /// <summary>
        /// Kind tag per factor. The casts throughout the class trust it to match the runtime type
        /// stored in items.
        /// </summary>
        private System.Collections.Generic.List<Expression3.TermItemType> kinds = 
            new System.Collections.Generic.List<Expression3.TermItemType>();

        /// <summary>
        /// Exponent per factor, where null means none. EvaluateItems uses its SumCoefficients as
        /// the numeric exponent.
        /// </summary>
        private System.Collections.Generic.List<Expression2> powers = 
            new System.Collections.Generic.List<Expression2>();

        /// <summary>
        /// Base per factor, kept alongside the power. Only LOG factors hand it to their Solver
        /// object.
        /// </summary>
        private System.Collections.Generic.List<Expression2> bases = 
            new System.Collections.Generic.List<Expression2>();

        /// <summary>
        /// Sign text kept apart from the factors. The setters and constructors normally hold it at
        /// PlusSymbol or MinusSymbol.
        /// </summary>
        private string sign = StringTable.GetString3();

        /// <summary>
        /// Builds a one-factor term wrapping an Expression2; the Owner is taken from the
        /// expression's Context.
        /// </summary>
        public Expression3(Expression2 x)
        {
            items.Add(x.Clone());
            kinds.Add(Expression3.TermItemType.EXPRESSION);
            powers.Add(null);
            bases.Add(null);
            connectors.Add(Expression3.TermItemConnector.NONE);
            sign = MathHelpers.PlusSymbol;
            Owner = x.Context;
            NormalizeConnectors();
        }

        /// <summary>
        /// Rebuilds a term from a dictionary holding the five lists under StringTable keys. Each
        /// list is copied through an array sized by the value list, so this term gets its own lists
        /// while sharing the elements. A list longer than the value list makes CopyTo throw
        /// ArgumentException; a shorter one leaves default entries (null, ZERO or NONE) at the end.
        /// </summary>
        public Expression3(System.Collections.Generic.Dictionary<string, System.Object> x,
            string y = null, StepRecorder z = null)
        {
            System.Collections.Generic.List<System.Object> o 
                = (System.Collections.Generic.List<System.Object>)
                x[StringTable.GetValuesKey()];
            System.Collections.Generic.List<Expression2> p
                = (System.Collections.Generic.List<Expression2>)
                x[StringTable.GetFactorsKey()];
            System.Collections.Generic.List<Expression3.TermItemType> q
                = (System.Collections.Generic.List<Expression3.TermItemType>)
                x[StringTable.GetKindsKey()];
            System.Collections.Generic.List<Expression3.TermItemConnector> r
                = (System.Collections.Generic.List<Expression3.TermItemConnector>)
                x[StringTable.GetConnectorsKey()];
            System.Collections.Generic.List<Expression2> s
                = (System.Collections.Generic.List<Expression2>)
                x[StringTable.GetString150()];
            int c = o.Count;
            Object[] t = new Object[c];
            Expression3.TermItemType[] u = new Expression3.TermItemType[c];
            Expression2[] v = new Expression2[c];
            Expression2[] w = new Expression2[c];
            Expression3.TermItemConnector[] o1 = new Expression3.TermItemConnector[c];
            o.CopyTo(t);
            q.CopyTo(u);
            p.CopyTo(v);
            s.CopyTo(w);
            r.CopyTo(o1);
            items = t.ToList();
            kinds = u.ToList();
            powers = v.ToList();
            bases = w.ToList();
            connectors = o1.ToList();
            // A null sign means positive. Any other string is stored without the check the Sign2
            // setter applies.
            if (y == null)
            {
                y = MathHelpers.PlusSymbol;
            }
            sign = y;
            Owner = z;
            // Repairs a leading TIMES or DIVIDE coming from the dictionary.
            NormalizeConnectors();
        }

        /// <summary>
        /// Same as the dictionary constructor, with the lists passed directly. Copying through
        /// arrays keeps later edits to the caller's lists from reaching this term.
        /// </summary>
        public Expression3
        (
            List<Object> values,
            List<Expression3.TermItemType> itemKinds,
            List<Expression2> itemPowers,
            List<Expression2> itemBases,
            List<Expression3.TermItemConnector> itemConnectors,
            string signText = null,
            StepRecorder owner = null
        )
        {
            int c = values.Count;
            Object[] valueArray = new Object[c];
            Expression3.TermItemType[] kindArray = new Expression3.TermItemType[c];
            Expression2[] powerArray = new Expression2[c];
            Expression2[] baseArray = new Expression2[c];
            Expression3.TermItemConnector[] connectorArray = new Expression3.TermItemConnector[c];
            values.CopyTo(valueArray);
            itemKinds.CopyTo(kindArray);
            itemPowers.CopyTo(powerArray);
            itemBases.CopyTo(baseArray);
            itemConnectors.CopyTo(connectorArray);
            items = valueArray.ToList();
            kinds = kindArray.ToList();
            powers = powerArray.ToList();
            bases = baseArray.ToList();
            connectors = connectorArray.ToList();
            if (signText == null)
            {
                signText = MathHelpers.PlusSymbol;
            }
            this.sign = signText;
            Owner = owner;
            NormalizeConnectors();
        }

        /// <summary>
        /// Parses text into factors. A string that parses as a double becomes one numeric factor
        /// through SetNumber. Otherwise a leading PlusSymbol or MinusSymbol becomes the sign, and
        /// the rest is split into pieces at each NoneSymbol and ZeroSymbol. Each piece yields a
        /// connector, a value, an optional power and an optional base. Power and base placeholders
        /// are looked up in Expression2.SubexpressionsByPlaceholder, so they must be registered
        /// there first; an unknown key throws KeyNotFoundException.
        /// </summary>
        public Expression3
        (
            string text,
            StepRecorder owner = null
        )
        {
            items = new List<Object>();
            connectors = new List<Expression3.TermItemConnector>();
            kinds = new List<Expression3.TermItemType>();
            powers = new List<Expression2>();
            bases = new List<Expression2>();
            sign = StringTable.GetString3();
            Owner = owner;
            // double.TryParse uses the current culture, matching the ToString used by the explicit
            // double conversion.
            if (double.TryParse(text, out double number))
            {
                SetNumber(number);
                return;
            }
            // text[0] throws on an empty string, so non-numeric text must not be empty.
            string first = text[0].ToString();
            if (first == MathHelpers.PlusSymbol || first == MathHelpers.MinusSymbol)
            {
                sign = first;
                text = text.Substring(1);
            }
            else
            {
                sign = MathHelpers.PlusSymbol;
            }

            // The first character of StringTable.GetString49 is put in front of each NoneSymbol
            // and ZeroSymbol and then used as the split character. Each piece after the first
            // therefore starts with the symbol that introduced it. Example: a, NoneSymbol b,
            // ZeroSymbol c yields pieces a, NoneSymbol b and ZeroSymbol c, which become connectors
            // NONE, TIMES and DIVIDE.
            string[] parts = text.Replace
            (
                MathHelpers.NoneSymbol, StringTable.GetString49() + MathHelpers.NoneSymbol
            ).Replace
            (
                MathHelpers.ZeroSymbol, StringTable.GetString49() + MathHelpers.ZeroSymbol
            ).Split(StringTable.GetString49()[0]);
            int partCount = parts.Count();
            int parsed = 0;

            foreach (string part in parts)
            {
                string body = part;
                // Empty pieces, such as the one before a leading symbol, are skipped. parsed
                // counts only accepted pieces, so the first accepted piece always gets NONE.
                if (part.Length == 0)
                {
                    continue;
                }
                Expression3.TermItemConnector connector;
                if (parsed == 0)
                {
                    connector = Expression3.TermItemConnector.NONE;
                }
                else if (part[0].ToString() == MathHelpers.NoneSymbol)
                {
                    body = part.Substring(1);
                    connector = Expression3.TermItemConnector.TIMES;
                }
                else
                {
                    // Pieces that do not start with NoneSymbol are treated as division, and both
                    // branches strip the leading symbol before the body is read.
                    body = part.Substring(1);
                    connector = Expression3.TermItemConnector.DIVIDE;
                }

                // SplitMarkers returns the text without markers, then the power key, then the base
                // key. A missing key comes back as the StringTable.GetString3 value.
                List<string> split = SplitMarkers
                (
                    body
                );
                string itemText = split[0];
                string powerKey = split[1];
                string baseKey = split[2];
                // A piece that held only markers is dropped before anything is added, which keeps
                // the five lists aligned.
                if (itemText.Length == 0)
                {
                    continue;
                }
                connectors.Add
                (
                    connector
                );
                // No power marker was found, so the factor has no exponent.
                if (powerKey.Equals(StringTable.GetString3()))
                {
                    powers.Add(null);
                }
                else
                {
                    powers.Add(Expression2.SubexpressionsByPlaceholder[powerKey]);
                }
                if (baseKey.Equals(StringTable.GetString3()))
                {
                    bases.Add(null);
                }
                else
                {
                    bases.Add(Expression2.SubexpressionsByPlaceholder[baseKey]);
                }
                // Connector, power and base are already appended; ParseItem appends the value and
                // kind, bringing all five lists to the same length. If it throws, the exception
                // leaves the constructor, so no half-built term is returned.
                ParseItem
                (
                    itemText, connector, powers.Last(), bases.Last(), partCount
                );
                parsed++;
            }
            NormalizeConnectors();
        }

        /// <summary>
        /// Classifies one piece and appends its value and kind. Order matters: int is tried before
        /// double, so 3 becomes INTEGER (and 0 becomes ZERO); then the exponent marker; then each
        /// function marker formed from Expression2.Delimiter plus an operator text; then the
        /// unknown-name pattern. The first test that matches decides, so a piece containing two
        /// markers takes the earlier branch. A missing placeholder key throws KeyNotFoundException,
        /// and a piece matching nothing throws with StringTable.GetParseError.
        /// </summary>
        private Expression3.TermItemType ParseItem
        (
            string text,
            Expression3.TermItemConnector connector,
            Expression2 power,
            Expression2 baseValue,
            int partCount
        )
        {
            int integerValue;
            double doubleValue;
            Expression3.TermItemType kind = Expression3.TermItemType.ZERO;
            if (int.TryParse(text, out integerValue))
            {
                kind = Expression3.TermItemType.INTEGER;
                if (integerValue == 0)
                {
                    kind = Expression3.TermItemType.ZERO;
                }
                items.Add(integerValue);
            }
            else if (double.TryParse(text, out doubleValue))
            {
                kind = Expression3.TermItemType.DOUBLE;
                if (doubleValue == 0)
                {
                    kind = Expression3.TermItemType.ZERO;
                }
                items.Add(doubleValue);
            }
            else if (text.Contains(Expression2.ValueMarker + Expression2.ExponentWord))
            {
                // An exponent placeholder becomes an EXPRESSION factor whose Expression2 comes
                // from Expression2.ExponentsByPlaceholder, keyed by the whole piece text.
                kind = Expression3.TermItemType.EXPRESSION;
                items.Add(Expression2.ExponentsByPlaceholder[text]);
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.MinusOperatorText))
            {
                kind = Expression3.TermItemType.SIN;
                items.Add(new Solver.Sine(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.TrigOperatorText))
            {
                kind = Expression3.TermItemType.SINA;
                items.Add(new Solver.ArcSine(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.MultiplyOperatorText))
            {
                kind = Expression3.TermItemType.COS;
                items.Add(new Solver.Cosine(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.ParenLeftText))
            {
                kind = Expression3.TermItemType.COSA;
                items.Add(new Solver.ArcCosine(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.DivideOperatorText))
            {
                kind = Expression3.TermItemType.TAN;
                items.Add(new Solver.Tangent(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.ParenRightText))
            {
                kind = Expression3.TermItemType.TANA;
                items.Add(new Solver.ArcTangent(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.PlusOperatorText))
            {
                kind = Expression3.TermItemType.EXP;
                items.Add(new Solver.Exponential(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.PowerOperatorText))
            {
                kind = Expression3.TermItemType.SQR;
                items.Add(new Solver.Reducer(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.RootOperatorText))
            {
                kind = Expression3.TermItemType.SQR3;
                items.Add(new Solver.CubeRoot(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.LogOperatorText))
            {
                kind = Expression3.TermItemType.LOG;
                // LOG is the only kind built with the base key that SplitMarkers pulled out.
                items.Add(new Solver.Logarithm(Expression2.SubexpressionsByPlaceholder[text], baseValue));
            }
            else if (text.Contains(Expression2.Delimiter + Expression2.AbsOperatorText))
            {
                kind = Expression3.TermItemType.ABS;
                items.Add(new Solver.Absolute(Expression2.SubexpressionsByPlaceholder[text]));
            }
            else if (Regex.IsMatch
            (
                text, StringTable.GetUnknownPattern(), RegexOptions.IgnoreCase
            ))
            {
                // Case-insensitive match against StringTable.GetUnknownPattern. The raw piece text
                // becomes the variable name, which later code compares as a string.
                kind = Expression3.TermItemType.UNKNOWN;
                items.Add(text);
            }
            else
            {
                throw new Exception(StringTable.GetParseError());
            }
            kinds.Add(kind);
            return kind;
        }

        /// <summary>
        /// Pulls up to two placeholders out of a piece. The first GroupMarker-delimited match
        /// becomes the power key, and the first ExponentGroupMarker-delimited match becomes the
        /// base key. Each key keeps its delimiters, since the constructor uses it unchanged as the
        /// dictionary key. Every occurrence of that exact match is removed from the text. Results
        /// are returned in the order text, power key, base key, with the StringTable.GetString3
        /// value standing for an absent key.
        /// </summary>
        private static List<string> SplitMarkers
        (
            string text
        )
        {
            List<string> result = new List<string>();
            string powerKey = StringTable.GetString3();
            string baseKey = StringTable.GetString3();
            if (text.Contains(Expression2.GroupMarker))
            {
                Match l = Regex.Match(text, Expression2.GroupMarker + StringTable.GetMarkerPattern() + Expression2.GroupMarker);
                text = text.Replace(l.Value, StringTable.GetString3());
                powerKey = l.Value;
            }
            if (text.Contains(Expression2.ExponentGroupMarker))
            {
                Match l = Regex.Match(text, Expression2.ExponentGroupMarker + StringTable.GetMarkerPattern() + Expression2.ExponentGroupMarker);
                text = text.Replace(l.Value, StringTable.GetString3());
                baseKey = l.Value;
            }
            result.Add(text);
            result.Add(powerKey);
            result.Add(baseKey);
            return result;
        }

        /// <summary>
        /// Copies by rendering and reparsing: Expression2.ClearCaches runs, then ToString, then
        /// Expression2.MaskExponents on that text, then the text constructor with the same Owner.
        /// Anything ToString does not render is lost, and the result gets lists of its own.
        /// </summary>
        public Expression3 Copy()
        {
            Expression2.ClearCaches();
            return new Expression3(Expression2.MaskExponents(ToString(), Owner), Owner);
        }

        /// <summary>
        /// Evaluates with the given variable values and leaves the term changed. Collapse replaces
        /// all factors with one number, and GetValue reads it back. Example: 2·x, with x = 3 and a
        /// power on x whose SumCoefficients is 2, becomes 2 and 9, then the single factor 18, and
        /// 18 is returned.
        /// </summary>
        public double Evaluate(Dictionary<string, double> x)
        {
            Collapse(x);
            return GetValue();
        }

        /// <summary>
        /// Evaluates each power and base in place with the same values, before EvaluateItems reads
        /// SumCoefficients from the powers. The Owner is notified once at the end.
        /// </summary>
        private void EvaluateExponents(Dictionary<string, double> x)
        {
            int count = this.items.Count;
            for (int n = 0; n < count; n++)
            {
                Expression2 power = this.powers[n];
                Expression2 baseValue = this.bases[n];
                if (power != null)
                {
                    power.Evaluate(x);
                }
                if (baseValue != null)
                {
                    baseValue.Evaluate(x);
                }
            }
            NotifyChanged();
        }

        /// <summary>
        /// Turns every factor into a plain number. Numeric factors are converted; EXPRESSION and
        /// function factors are evaluated with the values; an UNKNOWN name is looked up in the
        /// dictionary, which throws KeyNotFoundException when the name is missing. A power raises
        /// the result to the power's SumCoefficients and is then dropped. Magnitudes below
        /// MathHelpers.Tolerance snap to 0, and the kind is reset from the value. Each item ends as
        /// a boxed double, which Collapse relies on for its casts.
        /// </summary>
        private void EvaluateItems(Dictionary<string, double> values)
        {
            EvaluateExponents(values);
            int count = items.Count;
            for (int n = 0; n < count; n++)
            {
                Expression2 power = this.powers[n];
                Object item = this.items[n];
                Expression3.TermItemType kind = this.kinds[n];
                double result = 1;
                if (NumericKinds.Contains(kind))
                {
                    result = Convert.ToDouble(item);
                }
                else if (kind == Expression3.TermItemType.EXPRESSION)
                {
                    result = ((Expression2)item).Evaluate(values);
                }
                else if (kind == Expression3.TermItemType.UNKNOWN)
                {
                    result = values[item.ToString()];
                }
                else if (kind == Expression3.TermItemType.SIN)
                {
                    result = ((Solver.Sine)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.SINA)
                {
                    result = ((Solver.ArcSine)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.COS)
                {
                    result = ((Solver.Cosine)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.COSA)
                {
                    result = ((Solver.ArcCosine)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.TAN)
                {
                    result = ((Solver.Tangent)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.TANA)
                {
                    result = ((Solver.ArcTangent)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.SQR)
                {
                    result = ((Solver.Reducer)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.SQR3)
                {
                    result = ((Solver.CubeRoot)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.EXP)
                {
                    result = ((Solver.Exponential)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.LOG)
                {
                    result = ((Solver.Logarithm)item).EvaluateWith(values);
                }
                else if (kind == Expression3.TermItemType.ABS)
                {
                    result = ((Solver.Absolute)item).EvaluateWith(values);
                }
                if (power != null)
                {
                    result = Math.Pow(result, power.SumCoefficients());
                }
                // Snapping tiny residues to 0 lets the kind below become ZERO instead of DOUBLE.
                if (Math.Abs(result) < MathHelpers.Tolerance)
                {
                    result = 0;
                }
                items[n] = result;
                powers[n] = null;
                // The kind is recomputed the way KindOf does it (0 gives ZERO, a whole value
                // INTEGER, anything else DOUBLE), while the stored value stays a double.
                kind = TermItemType.DOUBLE;
                if (result == 0)
                {
                    kind = TermItemType.ZERO;
                }
                else if (Math.Floor(result) == Math.Ceiling(result))
                {
                    kind = Expression3.TermItemType.INTEGER;
                }
                kinds[n] = kind;
            }
            NotifyChanged();
        }

        /// <summary>
        /// Multiplies or divides the now-numeric factors into one product, applies the sign, and
        /// replaces the whole term with that number through SetNumber. Example: factors 12 NONE and
        /// 4 DIVIDE with a MinusSymbol sign give 1·12/4 = 3, then -3, stored as sign MinusSymbol
        /// and factor 3.
        /// </summary>
        private void Collapse(Dictionary<string, double> values)
        {
            EvaluateItems(values);
            int count = this.items.Count;
            double result = 1;
            for (int n = 0; n < count; n++)
            {
                Expression3.TermItemConnector connector = this.connectors[n];
                if (connector == Expression3.TermItemConnector.NONE
                    || connector == Expression3.TermItemConnector.TIMES)
                {
                    // The unboxing cast needs a boxed double. EvaluateItems has just stored
                    // doubles; a boxed int here would throw InvalidCastException.
                    result = result * (double)this.items[n];
                }
                else
                {
                    result = result / (double)this.items[n];
                }
            }
            if (this.sign == MathHelpers.MinusSymbol)
            {
                result = -1 * result;
            }
            SetNumber(result);
            NotifyChanged();
        }

        /// <summary>
        /// Empties all five lists and sets the sign to the StringTable.GetString3 value.
        /// ClearTerms, by contrast, keeps the sign.
        /// </summary>
        public void ResetTerms()
        {
            items = new List<Object>();
            connectors = new List<Expression3.TermItemConnector>();
            powers = new List<Expression2>();
            kinds = new List<Expression3.TermItemType>();
            bases = new List<Expression2>();
            sign = StringTable.GetString3();
        }

        /// <summary>
        /// Replaces the term with one numeric factor, putting the magnitude into items and the sign
        /// into sign. Example: -2.5 gives sign MinusSymbol and factor 2.5 tagged DOUBLE; 4 gives a
        /// double 4 tagged INTEGER; 0 gives a boxed int 0 tagged ZERO.
        /// </summary>
        private void SetNumber(double number)
        {
            ResetTerms();
            powers.Add(null);
            bases.Add(null);
            connectors.Add(Expression3.TermItemConnector.NONE);
            sign = MathHelpers.PlusSymbol;
            if (number < 0)
            {
                sign = MathHelpers.MinusSymbol;
            }
            number = Math.Abs(number);
            if (number == 0)
            {
                items.Add(0);
                kinds.Add(Expression3.TermItemType.ZERO);
            }
            else if (Math.Floor(number) == Math.Ceiling(number))
            {
                items.Add(number);
                kinds.Add(TermItemType.INTEGER);
            }
            else
            {
                items.Add(number);
                kinds.Add(Expression3.TermItemType.DOUBLE);
            }
        }

        /// <summary>
        /// Reads only the first factor, with the sign applied, so it is meaningful right after
        /// SetNumber or Collapse. With more factors the rest are ignored, and an empty term throws
        /// on items[0].
        /// </summary>
        public double GetValue()
        {
            double result = 1;
            if (sign == MathHelpers.MinusSymbol)
            {
                result = -1;
            }
            result = result * Convert.ToDouble(items[0]);
            return result;
        }

        /// <summary>
        /// Replaces UNKNOWN factors whose names are keys of x with clones of the mapped
        /// expressions, turning them into EXPRESSION factors. When variable equals the
        /// StringTable.GetString3 value, every mapped name is replaced; otherwise only a factor
        /// named variable is. Powers, bases, EXPRESSION values and function objects receive the
        /// same map and filter through their own methods. Numeric factors are left alone, and a
        /// null map does nothing.
        /// </summary>
        public void SubstituteExpressions(Dictionary<string, Expression2> x, string variable = "")
        {
            if (x == null)
            {
                return;
            }
            int count = items.Count;
            for (int n = 0; n < count; n++)
            {
                Expression2 power = powers[n];
                Expression2 baseValue = bases[n];
                Object item = items[n];
                if (power != null)
                {
                    power.BindVariables(x, variable);
                }
                if (baseValue != null)
                {
                    baseValue.BindVariables(x, variable);
                }
                TermItemType kind = kinds[n];
                if (kind == TermItemType.UNKNOWN)
                {
                    // x is keyed by name, so the item's string form serves both for the lookup and
                    // for the variable filter.
                    if (x.ContainsKey(items[n].ToString()) && 
                        (variable.Equals(StringTable.GetString3()) || item.ToString() == variable))
                    {
                        Expression2 replacement = x[items[n].ToString()].Clone();
                        items[n] = replacement;
                        kinds[n] = TermItemType.EXPRESSION;
                    }
                    continue;
                }
                if (kind == TermItemType.EXPRESSION)
                {
                    ((Expression2)items[n]).BindVariables(x, variable);
                    continue;
                }
                // Any remaining non-numeric kind is a function factor, reached through the shared
                // Operation base.
                if (!NumericKinds.Contains(kind))
                {
                    ((Operation)items[n]).SubstituteTerms(x, variable);
                    continue;
                }
            }
        }

        /// <summary>
        /// Numeric counterpart of SubstituteExpressions. UNKNOWN factors found in x become the
        /// mapped double, with the kind from KindOf. Powers, bases, EXPRESSION values and function
        /// objects get the values through their own methods. There is no variable filter here, and
        /// names absent from x stay unknown.
        /// </summary>
        public void BindVariables(Dictionary<string, double> x)
        {
            int count = items.Count;
            for (int n = 0; n < count; n++)
            {
                Expression2 power = powers[n];
                Expression2 baseValue = bases[n];
                if (power != null)
                {
                    power.ApplyValues(x);
                }
                if (baseValue != null)
                {
                    baseValue.ApplyValues(x);
                }
                Expression3.TermItemType kind = kinds[n];
                Object item = items[n];
                if (kind == TermItemType.UNKNOWN)
                {
                    if (x.ContainsKey(item.ToString()))
                    {
                        double value = x[item.ToString()];
                        items[n] = value;
                        kinds[n] = KindOf(value);
                    }
                    continue;
                }
                if (kind == TermItemType.EXPRESSION)
                {
                    ((Expression2)items[n]).ApplyValues(x);
                    continue;
                }
                if (!NumericKinds.Contains(kind))
                {
                    ((Operation)items[n]).SetValues(x);
                    continue;
                }
            }
        }

        /// <summary>
        /// Classifies a double: 0 (either signed zero) gives ZERO, a value whose floor equals its
        /// ceiling gives INTEGER, and anything else gives DOUBLE. Examples: 3.0 gives INTEGER and
        /// 2.5 gives DOUBLE. NaN gives DOUBLE because NaN compares unequal to itself, and an
        /// infinity gives INTEGER because Floor and Ceiling both return it.
        /// </summary>
        public static Expression3.TermItemType KindOf(double d)
        {
            if (d == 0)
            {
                return Expression3.TermItemType.ZERO;
            }
            if (Math.Floor(d) == Math.Ceiling(d))
            {
                return Expression3.TermItemType.INTEGER;
            }
            return Expression3.TermItemType.DOUBLE;
        }

        /// <summary>
        /// Rounds a copy to x decimal places through RoundAll and renders it, leaving this term
        /// untouched.
        /// </summary>
        public string PowerText(int x)
        {
            Expression3 copy = this.Copy();
            copy.RoundAll(x);
            return copy.ToString();
        }

        /// <summary>
        /// Renders the factors in order. EXPRESSION values are wrapped between the
        /// StringTable.GetString350 and GetString164 texts, and numerics are rounded to
        /// MathHelpers.Precision when their text holds the decimal separator. Each power is
        /// appended through MarkupBuilder.ReplaceWithValue, and each factor after the first is
        /// prefixed by NoneSymbol for TIMES or ZeroSymbol for DIVIDE. Copy reparses this output
        /// with the text constructor, so the two must stay in step.
        /// </summary>
        public override string ToString()
        {
            string result = StringTable.GetString3();
            int count = this.items.Count;
            // An empty term renders only its sign: MinusSymbol for any sign other than PlusSymbol,
            // otherwise the StringTable.GetString3 value.
            if (count == 0)
            {
                if (this.sign != MathHelpers.PlusSymbol)
                {
                    return MathHelpers.MinusSymbol;
                }
                return StringTable.GetString3();
            }
            for (int n = 0; n < count; n++)
            {
                Expression3.TermItemType kind = this.kinds[n];
                Expression2 power = this.powers[n];
                Object item = this.items[n];
                Expression3.TermItemConnector connector = this.connectors[n];
                string part = StringTable.GetString3();
                if (kind == Expression3.TermItemType.EXPRESSION)
                {
                    part += StringTable.GetString350() + item.ToString() + StringTable.GetString164();
                }
                else
                {
                    if (NumericKinds.Contains(kind)
                        && item.ToString().Contains(StringTable.GetDecimalSeparator()))
                    {
                        item = Math.Round(Convert.ToDouble(item), MathHelpers.Precision);
                    }
                    part += item.ToString();
                }
                if (power != null)
                {
                    // A power that is the single constant 0 replaces the whole factor text with
                    // the StringTable.GetString14 value, discarding what was built for that factor
                    // so far.
                    if (power.IsSingleConstant() && power.SingleConstantValue() == 0)
                    {
                        part = StringTable.GetString14();
                    }
                    else
                    {
                        part += MarkupBuilder.ReplaceWithValue(power.ToString(), MarkupBuilder.CellSpacerMarkup);
                    }
                }
                if (connector == TermItemConnector.NONE)
                {
                    result += part;
                }
                else if (connector == TermItemConnector.TIMES)
                {
                    result += ((MathHelpers.NoneSymbol) + part);
                }
                else
                {
                    result += ((MathHelpers.ZeroSymbol) + part);
                }
            }
            // Sign handling. A rendered MinusSymbol at the front meeting a MinusSymbol sign
            // becomes PlusSymbol. Text not starting with MinusSymbol gets the sign prepended. Text
            // starting with MinusSymbol under a plus sign is left alone. Example: sign MinusSymbol
            // and text MinusSymbol then 3 give PlusSymbol then 3.
            string first = result.Substring(0, 1);
            if (first == MathHelpers.MinusSymbol && this.sign == MathHelpers.MinusSymbol)
            {
                result = MathHelpers.PlusSymbol + result.Substring(1);
            }
            else if (first != MathHelpers.MinusSymbol)
            {
                result = (this.sign + result);
            }
            return result;
        }

        /// <summary>
        /// Runs an expansion callback on this term, with y as its extra argument, and returns its
        /// list of rendered steps. With no callback, TermExpander.ExpandAny is used.
        /// </summary>
        public System.Collections.Generic.List<string> RunRule
        (
            TermExpander.ExpansionCallback x = null,
            System.Object y = null
        )
        {
            if (x == null)
            {
                x = new TermExpander.ExpansionCallback(TermExpander.ExpandAny);
            }
            return x(this, y);
        }

        /// <summary>
        /// Reports a change to the Owner recorder; a term without an Owner skips this.
        /// </summary>
        public void NotifyChanged()
        {
            if (this.Owner == null)
            {
                return;
            }
            this.Owner.Record();
        }

        /// <summary>
        /// Like-term test. Two single plain numbers always match; otherwise the parts returned by
        /// ExtractVariablePart must be equal by Expression2.ObjectsEqual, and that comparison also
        /// handles both being null. Example: 3·x and 5·x both reduce to x. Both calls build new
        /// terms.
        /// </summary>
        public bool IsEquivalentTo(Expression3 x)
        {
            if (this.IsSingleTerm() && x.IsSingleTerm())
            {
                return true;
            }
            bool same = Expression2.ObjectsEqual(this.ExtractVariablePart(), x.ExtractVariablePart());
            return same;
        }

        /// <summary>
        /// A plain numeric factor without a power counts as present without any search; other
        /// factors go through ContainsItem.
        /// </summary>
        private bool ContainsItemOrNumeric
        (
            System.Object x, Expression2 y, Expression2 z,
            Expression3.TermItemType ai,
            Expression3.TermItemConnector @as
        )
        {
            if (NumericKinds.Contains(ai) && y == null)
            {
                return true;
            }
            return this.ContainsItem(x, y, z, ai, @as);
        }

        /// <summary>
        /// Only DIVIDE is special: it matches only DIVIDE, while NONE and TIMES match each other
        /// and themselves. So TIMES with NONE gives true, DIVIDE with DIVIDE gives true, and TIMES
        /// with DIVIDE gives false.
        /// </summary>
        public static bool ConnectorsCompatible
        (
            Expression3.TermItemConnector x,
            Expression3.TermItemConnector y
        )
        {
            if (x == TermItemConnector.DIVIDE ||
                y == TermItemConnector.DIVIDE)
            {
                if (!x.Equals(y))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks whether a factor of kind ai exists. When variable is the StringTable.GetString3
        /// value, or for UNKNOWN and numeric kinds, only presence is tested. Otherwise each factor
        /// of kind ai is visited and must mention the variable: an Expression2 through
        /// ContainsVariable, a function object through ContainsText.
        /// </summary>
        public bool ContainsKind
        (
            Expression3.TermItemType ai,
            string variable = ""
        )
        {
            if (variable.Equals(StringTable.GetString3()) ||
                ai == TermItemType.UNKNOWN ||
                NumericKinds.Contains(ai))
            {
                return kinds.Contains(ai);
            }
            if (!kinds.Contains(ai))
            {
                return false;
            }
            int count = items.Count;
            int start = 0;
            // The for loop only bounds the scan. IndexOf with start = index + 1 moves to the next
            // factor of that kind, and a negative index ends the scan.
            for (int c = 0; c < count; c++)
            {
                int index = kinds.IndexOf(ai, start);
                if (index < 0)
                {
                    break;
                }
                Object item = items[index];
                if (ai == Expression3.TermItemType.EXPRESSION)
                {
                    if (((Expression2)item).ContainsVariable(variable))
                    {
                        return true;
                    }
                }
                else if (((Operation)item).ContainsText(variable))
                {
                    return true;
                }
                start = index + 1;
            }
            return false;
        }

        private bool ContainsItem
        (
            Object x,
            Expression2 y,
            Expression2 z,
            Expression3.TermItemType ai,
            Expression3.TermItemConnector @as
        )
        {
            int count = this.items.Count;
            for (int n = 0; n < count; n++)
            {
                Object item = this.items[n];
                Expression2 power = this.powers[n];
                Expression2 baseValue = this.bases[n];
                Expression3.TermItemType kind = this.kinds[n];
                Expression3.TermItemConnector connector = this.connectors[n];
                if (ai.Equals(kind) &&
                    ConnectorsCompatible(@as, connector) &&
                    Expression2.ObjectsEqual(y, power) &&
                    Expression2.ObjectsEqual(z, baseValue))
                {
                    bool found = false;
                    if (NumericKinds.Contains(ai))
                    {
                        found = Convert.ToDouble(x).Equals(Convert.ToDouble(item));
                    }
                    else if (ai == TermItemType.UNKNOWN)
                    {
                        found = x.ToString().Equals(item.ToString());
                    }
                    else if (ai == TermItemType.EXPRESSION)
                    {
                        found = ((Expression2)x).Equals((Expression2)item);
                    }
                    else
                    {
                        found = ((Operation)x).Equals((Operation)item);
                    }
                    if (found)
                    {
                        return found;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Equality as mutual containment: SameTerms is run in both directions, and both must hold.
        /// Anything that is not an Expression3, null included, is unequal.
        /// </summary>
        public override bool Equals(Object x)
        {
            Expression3 other = x as Expression3;
            if (other == null)
            {
                return false;
            }
            bool left = this.SameTerms(other);
            bool right = other.SameTerms(this);
            return left && right;
        }

        /// <summary>
        /// One-way check. Two single plain numbers with equal signed values match at once.
        /// Otherwise the signs must be equal and every factor of x must be found in this term
        /// through ContainsItem. Extra factors in this term are not looked at here; Equals covers
        /// them by running the check the other way too.
        /// </summary>
        public bool SameTerms(Expression3 x)
        {
            if (this.IsSingleTerm() && x.IsSingleTerm())
            {
                if (this.SingleValue() == x.SingleValue())
                {
                    return true;
                }
            }
            if (this.sign != x.Sign2())
            {
                return false;
            }
            int count = x.TermCount();
            for (int n = 0; n < count; n++)
            {
                Object item = x.Values2()[n];
                Expression2 power = x.Factors2()[n];
                Expression2 baseValue = x.Exponents2()[n];
                Expression3.TermItemType kind = x.Kinds2()[n];
                Expression3.TermItemConnector connector = x.Connectors2()[n];
                if (!this.ContainsItem(item, power, baseValue, kind, connector))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Switches between the two signs. Any sign other than PlusSymbol, including the
        /// StringTable.GetString3 value left by ResetTerms, becomes PlusSymbol.
        /// </summary>
        public void FlipSign()
        {
            if (this.sign == MathHelpers.PlusSymbol)
            {
                this.sign = MathHelpers.MinusSymbol;
            }
            else
            {
                this.sign = MathHelpers.PlusSymbol;
            }
        }

        /// <summary>
        /// Returns a new product and leaves both operands unchanged. The left copy takes
        /// MinusSymbol when the signs differ and PlusSymbol when they agree. The right copy's
        /// factors are appended after its first connector is set to TIMES. Example: (-2·x)·(3·y)
        /// gives sign MinusSymbol with factors 2, x, 3, y. The right operand needs at least one
        /// factor for Connectors2()[0].
        /// </summary>
        public Expression3 MultiplyBy(Expression3 x)
        {
            Expression3 left = this.Copy();
            Expression3 right = x.Copy();
            if (this.Sign2() != x.Sign2())
            {
                left.Sign2(MathHelpers.MinusSymbol);
            }
            else
            {
                left.Sign2(MathHelpers.PlusSymbol);
            }
            right.Connectors2()[0] = TermItemConnector.TIMES;
            // The lists are appended directly, without NormalizeConnectors. The left's leading
            // connector is untouched and the appended ones are TIMES or DIVIDE, so the connector
            // rules already hold.
            left.items.AddRange(right.Values2());
            left.powers.AddRange(right.Factors2());
            left.bases.AddRange(right.Exponents2());
            left.kinds.AddRange(right.Kinds2());
            left.connectors.AddRange(right.Connectors2());
            return left;
        }

        /// <summary>
        /// Returns this term divided by x. The right copy's connectors are inverted, so its
        /// multipliers become divisors and its divisors multipliers, and its first connector is
        /// forced to DIVIDE. AppendTerms then joins it in TIMES mode, so nothing is inverted twice,
        /// and the signs merge through MathHelpers.SameOrDifferent. Example: 6·x divided by 2·y
        /// gives 6, x, ÷2, ÷y.
        /// </summary>
        public Expression3 DivideBy(Expression3 x)
        {
            Expression3 left = this.Copy();
            Expression3 right = x.Copy();
            right.InvertConnectors();
            right.Connectors2()[0] = TermItemConnector.DIVIDE;
            left.AppendTerms
            (
                right, TermItemConnector.TIMES
            );
            return left;
        }

        /// <summary>
        /// Appends a clone of x to a copy, as one EXPRESSION factor under DIVIDE.
        /// </summary>
        public Expression3 Divide(Expression2 x)
        {
            Expression3 result = this.Copy();
            Expression2 divisor = x.Clone();
            result.AppendItem
            (
                divisor, Expression3.TermItemType.EXPRESSION, null, null,
                TermItemConnector.DIVIDE
            );
            return result;
        }

        /// <summary>
        /// Swaps the two sides of the fraction bar: NONE and TIMES become DIVIDE, and DIVIDE
        /// becomes TIMES. No normalization follows, so a factor at index 0 is left as DIVIDE for
        /// the caller to fix.
        /// </summary>
        public void InvertConnectors()
        {
            int count = this.connectors.Count;
            for (int n = 0; n < count; n++)
            {
                Expression3.TermItemConnector connector = this.connectors[n];
                if (connector == TermItemConnector.TIMES ||
                    connector == Expression3.TermItemConnector.NONE)
                {
                    this.connectors[n] = TermItemConnector.DIVIDE;
                    continue;
                }
                if (connector == TermItemConnector.DIVIDE)
                {
                    this.connectors[n] = TermItemConnector.TIMES;
                    continue;
                }
            }
        }

        /// <summary>
        /// Adds two like terms. Two single numbers are summed and reparsed from the sum's text.
        /// Otherwise the numeric coefficients from Evaluate are added and placed in front of this
        /// term's ExtractVariablePart, and a negative sum flips that part's sign. Only this term's
        /// variable part is used, so x is expected to have the same one. Example: 3·x plus 5·x
        /// gives 3 + 5 = 8 and the result 8·x, with the 8 tagged DOUBLE.
        /// </summary>
        public Expression3 Add2(Expression3 x)
        {
            if (this.IsSingleTerm() && x.IsSingleTerm())
            {
                return new Expression3((this.SingleValue() + x.SingleValue()).ToString(), this.Owner);
            }
            double left = this.Evaluate();
            double right = x.Evaluate();
            double sum = left + right;
            Expression3 result = this.ExtractVariablePart();
            // With no variable part, the sum alone becomes the new term.
            if (Expression2.ObjectsEqual(result, null))
            {
                return new Expression3(sum.ToString(), Owner);
            }
            // The coefficient is inserted at index 0 with NONE and no normalization follows. The
            // old first factor therefore has to carry TIMES to be rendered and evaluated as a
            // multiplier.
            if (result.Connectors2()[0] == TermItemConnector.NONE)
            {
                result.Connectors2()[0] = TermItemConnector.TIMES;
            }
            if (sum < 0)
            {
                result.FlipSign();
            }
            sum = Math.Abs(sum);
            // The magnitude is replaced by its value rounded to MathHelpers.Precision only when
            // Convert.ToInt32 of the two differs, or when the magnitude is below
            // MathHelpers.Epsilon; otherwise it is kept. Example: 8 rounds to 8, both convert to
            // 8, and 8 is kept.
            double rounded = Math.Round(sum, MathHelpers.Precision);
            if (Convert.ToInt32(sum) != Convert.ToInt32(rounded) ||
                sum < MathHelpers.Epsilon)
            {
                sum = rounded;
            }
            result.Values2().Insert(0, sum);
            result.Kinds2().Insert(0, TermItemType.DOUBLE);
            result.Factors2().Insert(0, null);
            result.Exponents2().Insert(0, null);
            result.Connectors2().Insert(0, TermItemConnector.NONE);
            return result;
        }

        /// <summary>
        /// Returns a list holding this term alone, unless the term is a single EXPRESSION factor
        /// without a power or with constant power 1. In that case a clone of the inner expression
        /// is taken, NegateTerms is applied when the sign is MinusSymbol, and the clone's flattened
        /// terms are returned instead.
        /// </summary>
        public System.Collections.Generic.List<Expression3> Expand()
        {
            List<Expression3> result = new List<Expression3>();
            result.Add(this);
            if (TermCount() == 1)
            {
                if (kinds[0] == Expression3.TermItemType.EXPRESSION)
                {
                    if (powers[0] == null ||
                        powers[0].IsSingleConstant() &&
                        powers[0].SingleConstantValue() == 1)
                    {
                        Expression2 inner = ((Expression2)items[0]).Clone();
                        if (sign == MathHelpers.MinusSymbol)
                        {
                            inner.NegateTerms();
                        }
                        result = inner.FlattenTerms().GetItems();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Appends all of x's factors to this term and merges signs through
        /// MathHelpers.SameOrDifferent. In DIVIDE mode x's connectors are inverted first, which
        /// changes x itself; the appended values are x's own objects.
        /// </summary>
        public void AppendTerms
        (
            Expression3 x,
            Expression3.TermItemConnector mode = Expression3.TermItemConnector.TIMES
        )
        {
            if (mode == TermItemConnector.DIVIDE)
            {
                x.InvertConnectors();
            }
            AppendLists
            (
                x.Values2(), x.Kinds2(), x.Factors2(),
                x.Exponents2(), x.Connectors2()
            );
            this.sign = MathHelpers.SameOrDifferent(this.sign, x.Sign2());
        }

        /// <summary>
        /// Appends a serialized term held under the StringTable keys. An empty dictionary or an
        /// empty connector list does nothing. The first incoming connector is resolved against the
        /// current count, so NONE becomes TIMES when this term already has factors; that write also
        /// changes the caller's list. Unlike AppendTerms, this leaves the sign untouched.
        /// </summary>
        public void AppendSerialized(Dictionary<string, System.Object> x)
        {
            if (x.Count == 0)
            {
                return;
            }
            List<Expression3.TermItemConnector> y =
                (List<Expression3.TermItemConnector>)x[StringTable.GetConnectorsKey()];
            if (y.Count == 0)
            {
                return;
            }
            y[0] = ResolveConnector(y[0], this.items.Count);
            this.items.AddRange
            (
                (List<System.Object>)x[StringTable.GetValuesKey()]
            );
            this.powers.AddRange
            (
                (List<Expression2>)x[StringTable.GetFactorsKey()]
            );
            this.kinds.AddRange
            (
                (List<Expression3.TermItemType>)x[StringTable.GetKindsKey()]
            );
            this.connectors.AddRange(y);
            this.bases.AddRange
            (
                (List<Expression2>)x[StringTable.GetString150()]
            );
            this.NormalizeConnectors();
        }

        /// <summary>
        /// List-based form of AppendSerialized, with the same first-connector rule and the same
        /// early return when there are no connectors. The five lists are expected to be of equal
        /// length.
        /// </summary>
        public void AppendLists
        (
            List<System.Object> x,
            List<Expression3.TermItemType> y,
            List<Expression2> z,
            List<Expression2> ai,
            List<Expression3.TermItemConnector> @as
        )
        {
            if (@as.Count == 0)
            {
                return;
            }
            @as[0] = ResolveConnector(@as[0], this.items.Count);
            this.items.AddRange(x);
            this.powers.AddRange(z);
            this.kinds.AddRange(y);
            this.connectors.AddRange(@as);
            this.bases.AddRange(ai);
            this.NormalizeConnectors();
        }

        /// <summary>
        /// Appends one factor. NONE becomes TIMES unless this term is empty, in which case it stays
        /// NONE as the first factor.
        /// </summary>
        public void AppendItem
        (
            System.Object x,
            Expression3.TermItemType ai,
            Expression2 z,
            Expression2 baseValue,
            Expression3.TermItemConnector @as
        )
        {
            @as = ResolveConnector(@as, this.items.Count);
            this.items.Add(x);
            this.powers.Add(z);
            this.kinds.Add(ai);
            this.connectors.Add(@as);
            this.bases.Add(baseValue);
            this.NormalizeConnectors();
        }

        /// <summary>
        /// Inserts a serialized term at position x. The first incoming connector is resolved
        /// against the current count rather than x, so inserting at 0 into a non-empty term turns
        /// NONE into TIMES. NormalizeConnectors then sets index 0 back to NONE and turns the old
        /// first factor's NONE into TIMES.
        /// </summary>
        public void InsertSerialized
        (
            int x,
            Dictionary<string, System.Object> y
        )
        {
            if (y.Count == 0)
            {
                return;
            }
            List<Expression3.TermItemConnector> insertedConnectors =
                (List<Expression3.TermItemConnector>)y[StringTable.GetConnectorsKey()];
            if (insertedConnectors.Count == 0)
            {
                return;
            }
            insertedConnectors[0] = ResolveConnector(insertedConnectors[0], this.items.Count);
            this.items.InsertRange
            (
                x, (List<System.Object>)y[StringTable.GetValuesKey()]
            );
            this.powers.InsertRange
            (
                x, (List<Expression2>)y[StringTable.GetFactorsKey()]
            );
            this.kinds.InsertRange
            (
                x, (List<Expression3.TermItemType>)y[StringTable.GetKindsKey()]
            );
            this.connectors.InsertRange(x, insertedConnectors);
            this.bases.InsertRange
            (
                x, (List<Expression2>)y[StringTable.GetString150()]
            );
            this.NormalizeConnectors();
        }

        /// <summary>
        /// Inserts parallel lists at position x, resolving the first connector by x. Inserting at 0
        /// keeps NONE, and NormalizeConnectors turns the displaced first factor's NONE into TIMES.
        /// Example: inserting a at 0 into b gives a NONE, b TIMES.
        /// </summary>
        public void InsertLists
        (
            int x,
            List<System.Object> y,
            List<Expression3.TermItemType> z,
            List<Expression2> ai,
            List<Expression2> @as,
            List<Expression3.TermItemConnector> by
        )
        {
            if (by.Count == 0)
            {
                return;
            }
            by[0] = ResolveConnector(by[0], x);
            this.items.InsertRange(x, y);
            this.powers.InsertRange(x, ai);
            this.bases.InsertRange(x, @as);
            this.kinds.InsertRange(x, z);
            this.connectors.InsertRange(x, by);
            this.NormalizeConnectors();
        }

        /// <summary>
        /// Single-factor form of InsertLists, with the same connector rule.
        /// </summary>
        public void InsertItem
        (
            int x,
            System.Object y,
            Expression3.TermItemType z,
            Expression2 ai,
            Expression2 @as,
            Expression3.TermItemConnector by
        )
        {
            by = ResolveConnector(by, x);
            this.items.Insert(x, y);
            this.powers.Insert(x, ai);
            this.bases.Insert(x, @as);
            this.kinds.Insert(x, z);
            this.connectors.Insert(x, by);
            this.NormalizeConnectors();
        }

        /// <summary>
        /// Inserts all of y's factors at x and merges signs as AppendTerms does. DIVIDE mode
        /// inverts y's connectors first, which changes y.
        /// </summary>
        public void InsertExpression
        (
            int x,
            Expression3 y,
            Expression3.TermItemConnector mode = Expression3.TermItemConnector.TIMES
        )
        {
            if (mode == TermItemConnector.DIVIDE)
            {
                y.InvertConnectors();
            }
            this.InsertLists
            (
                x, y.Values2(), y.Kinds2(), y.Factors2(),
                y.Exponents2(), y.Connectors2()
            );
            this.sign = MathHelpers.SameOrDifferent(sign, y.Sign2());
        }

        /// <summary>
        /// Overwrites the factor at x in all five lists at once; NONE becomes TIMES when x is not
        /// 0.
        /// </summary>
        public void ReplaceItem
        (
            int x,
            System.Object y,
            Expression3.TermItemType z,
            Expression2 ai,
            Expression2 @as,
            Expression3.TermItemConnector by
        )
        {
            by = ResolveConnector(by, x);
            this.items[x] = y;
            this.powers[x] = ai;
            this.bases[x] = @as;
            this.kinds[x] = z;
            this.connectors[x] = by;
            this.NormalizeConnectors();
        }

        /// <summary>
        /// Removes y factors starting at x from every list. Removing the first factor can leave
        /// TIMES or DIVIDE at index 0. Normalization turns a leading TIMES into NONE and puts a
        /// factor 1 before a leading DIVIDE, so the count can end higher than a plain removal would
        /// give. Example: removing 2 from 2 ÷x leaves ÷x, which becomes 1 ÷x.
        /// </summary>
        public void RemoveTerms(int x, int y = 1)
        {
            items.RemoveRange(x, y);
            powers.RemoveRange(x, y);
            kinds.RemoveRange(x, y);
            connectors.RemoveRange(x, y);
            bases.RemoveRange(x, y);
            this.NormalizeConnectors();
        }

        /// <summary>
        /// Removes each factor that mentions x: through its power, as an UNKNOWN of that name,
        /// inside an EXPRESSION, or inside a function object. The loop runs over the original
        /// count, and removed holds the net drop, so by points at the right factor after earlier
        /// removals shift the list. Example: with x NONE, y DIVIDE, removing x leaves y DIVIDE;
        /// normalization inserts 1, so removed stays 0 and index 1 then reaches y. When y is set,
        /// the sign is reset to PlusSymbol.
        /// </summary>
        public void RemoveMatching(string x, bool y = false)
        {
            int z = this.TermCount();
            int removed = 0;
            for (int @as = 0; @as < z; @as++)
            {
                int by = @as - removed;
                Expression3.TermItemType cx = this.kinds[by];
                Expression2 cy = this.powers[by];
                System.Object da = this.items[by];
                bool dc = false;
                if (cy != null && cy.ContainsVariable(x))
                {
                    dc = true;
                }
                else if (cx == Expression3.TermItemType.UNKNOWN &&
                    da.ToString() == x)
                {
                    dc = true;
                }
                else if (cx == Expression3.TermItemType.EXPRESSION && ((Expression2)da).ContainsVariable(x))
                {
                    dc = true;
                }
                else if (!NumericKinds.Contains(cx) && ((Operation)da).ContainsText(x))
                {
                    dc = true;
                }
                if (dc)
                {
                    int before = this.TermCount();
                    RemoveTerms(by, 1);
                    removed += before - this.TermCount();
                }
            }
            if (y)
            {
                this.sign = MathHelpers.PlusSymbol;
            }
        }

        /// <summary>
        /// Complement of RemoveMatching: keeps only the factors that mention x, so plain numbers
        /// are removed too. It uses the same index bookkeeping and the same sign reset.
        /// </summary>
        public void RemoveNonMatching(string x, bool y = false)
        {
            int z = this.TermCount();
            int removed = 0;
            for (int @as = 0; @as < z; @as++)
            {
                int by = @as - removed;
                Expression3.TermItemType cx = this.kinds[by];
                Expression2 cy = this.powers[by];
                System.Object da = this.items[by];
                bool dc = true;
                if (cy != null && cy.ContainsVariable(x))
                {
                    dc = false;
                }
                else if (cx == Expression3.TermItemType.UNKNOWN &&
                    da.ToString() == x)
                {
                    dc = false;
                }
                else if (cx == Expression3.TermItemType.EXPRESSION && ((Expression2)da).ContainsVariable(x))
                {
                    dc = false;
                }
                else if (!NumericKinds.Contains(cx) && ((Operation)da).ContainsText(x))
                {
                    dc = false;
                }
                if (dc)
                {
                    int before = this.TermCount();
                    RemoveTerms(by, 1);
                    removed += before - this.TermCount();
                }
            }
            if (y)
            {
                this.sign = MathHelpers.PlusSymbol;
            }
        }

        /// <summary>
        /// Puts a factor 1 into an empty term, so methods that read index 0 keep working.
        /// </summary>
        public void EnsureNonEmpty()
        {
            if (TermCount() == 0)
            {
                InsertItem
                (
                    0, 1, TermItemType.INTEGER,
                    null, null,
                    TermItemConnector.NONE
                );
            }
        }

        /// <summary>
        /// Restores the connector rules. A TIMES at index 0 becomes NONE, a DIVIDE at index 0 gets
        /// an int 1 with NONE inserted before it, and any NONE after index 0 becomes TIMES.
        /// Example: x DIVIDE, y TIMES becomes 1 NONE, x DIVIDE, y TIMES. The InsertItem call
        /// re-enters this method, and that inner pass finds NONE at index 0 and only fixes the
        /// rest.
        /// </summary>
        public void NormalizeConnectors()
        {
            if (this.connectors.Count > 0 &&
                this.connectors[0] == TermItemConnector.TIMES)
            {
                this.connectors[0] = Expression3.TermItemConnector.NONE;
            }
            else if (this.connectors.Count > 0 &&
                this.connectors[0] == TermItemConnector.DIVIDE)
            {
                InsertItem(0, 1, TermItemType.INTEGER,
                    null, null, TermItemConnector.NONE);
            }
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                if (n > 0 && this.connectors[n] == TermItemConnector.NONE)
                {
                    this.connectors[n] = TermItemConnector.TIMES;
                }
            }
        }

        /// <summary>
        /// Gives TIMES for NONE whenever the position or count y is above 0; other connectors pass
        /// through unchanged. Example: NONE at 0 stays NONE, NONE at 2 becomes TIMES, and DIVIDE at
        /// 0 stays DIVIDE.
        /// </summary>
        public static Expression3.TermItemConnector ResolveConnector
        (
            Expression3.TermItemConnector x,
            int y = 1
        )
        {
            if (y > 0 && x == TermItemConnector.NONE)
            {
                x = TermItemConnector.TIMES;
            }
            return x;
        }

        /// <summary>
        /// Empties the five lists but keeps sign and Owner, unlike ResetTerms.
        /// </summary>
        public void ClearTerms()
        {
            this.items = new List<Object>();
            this.connectors = new List<Expression3.TermItemConnector>();
            this.powers = new List<Expression2>();
            this.kinds = new List<Expression3.TermItemType>();
            this.bases = new List<Expression2>();
        }

        /// <summary>
        /// Connector-level form of InvertConnectors: NONE and TIMES give DIVIDE, and DIVIDE gives
        /// TIMES.
        /// </summary>
        public static Expression3.TermItemConnector Invert
        (
            Expression3.TermItemConnector x
        )
        {
            if (x == TermItemConnector.NONE ||
                x == TermItemConnector.TIMES)
            {
                return TermItemConnector.DIVIDE;
            }
            return Expression3.TermItemConnector.TIMES;
        }

        /// <summary>
        /// Tidies the factors in place. If the numeric coefficient from Evaluate is 0, the whole
        /// term becomes a single 0. Otherwise numeric factors rounding to 1 are dropped, powers
        /// rounding to 0 drop their factor, powers rounding to 1 are removed, and EXPRESSION or
        /// function factors are cleaned through RemoveZeroTerms or Normalize. If nothing is left,
        /// the term becomes a single 1. The sign is kept throughout.
        /// </summary>
        public void Simplify()
        {
            // Evaluate counts only plain numeric factors, so the variables do not stop this
            // branch. Example: 0·x·y becomes 0.
            if (this.Evaluate() == 0)
            {
                ClearTerms();
                this.items.Add(0);
                this.kinds.Add(TermItemType.INTEGER);
                this.bases.Add(null);
                this.powers.Add(null);
                this.connectors.Add(TermItemConnector.NONE);
                return;
            }
            List<Expression3.TermItemType> q = new List<Expression3.TermItemType>();
            List<Expression2> p = new List<Expression2>();
            List<Expression2> o = new List<Expression2>();
            List<Object> keptItems = new List<Object>();
            List<Expression3.TermItemConnector> keptConnectors = new List<Expression3.TermItemConnector>();
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                Expression3.TermItemType kind = this.kinds[n];
                Expression2 power = this.powers[n];
                Expression2 baseValue = this.bases[n];
                Object item = this.items[n];
                Expression3.TermItemConnector connector = this.connectors[n];
                // A power for which IsSingleNegated holds is dropped before the checks below.
                if (power != null && power.IsSingleNegated())
                {
                    power = null;
                }
                if (!NumericKinds.Contains(kind) &&
                    kind != Expression3.TermItemType.UNKNOWN)
                {
                    if (kind == Expression3.TermItemType.EXPRESSION)
                    {
                        ((Expression2)item).RemoveZeroTerms();
                    }
                    else
                    {
                        ((Operation)item).Normalize();
                    }
                }
                // A factor of 1, after rounding to MathHelpers.Precision, is skipped whatever its
                // connector or power.
                if (NumericKinds.Contains(kind) &&
                    Math.Round(Convert.ToDouble(item), MathHelpers.Precision) == 1)
                {
                    continue;
                }
                if (power != null && power.IsSingleConstant() &&
                    (Math.Round
                    (
                        power.SingleConstantValue(), MathHelpers.Precision
                    ) == 1 ||
                    Math.Round
                    (
                        power.SingleConstantValue(), MathHelpers.Precision
                    ) == 0))
                {
                    // A zero power makes the factor equal 1, so the factor is left out.
                    if (Math.Round(power.SingleConstantValue(), MathHelpers.Precision) == 0)
                    {
                        continue;
                    }
                    // A unit power is stored as null, keeping the factor without an exponent.
                    if (Math.Round(power.SingleConstantValue(), MathHelpers.Precision) == 1)
                    {
                        q.Add(kind);
                        p.Add(null);
                        o.Add(baseValue);
                        keptItems.Add(item);
                        keptConnectors.Add(connector);
                        continue;
                    }
                }
                q.Add(kind);
                p.Add(power);
                o.Add(baseValue);
                keptItems.Add(item);
                keptConnectors.Add(connector);
            }
            // When every factor was dropped, a single int 1 keeps the term non-empty.
            if (keptItems.Count == 0)
            {
                ClearTerms();
                this.items.Add(1);
                this.kinds.Add(TermItemType.INTEGER);
                this.bases.Add(null);
                this.powers.Add(null);
                this.connectors.Add(TermItemConnector.NONE);
            }
            else
            {
                this.items = keptItems;
                this.kinds = q;
                this.powers = p;
                this.bases = o;
                this.connectors = keptConnectors;
            }
            NormalizeConnectors();
        }

        /// <summary>
        /// Replaces the factors with a single int 0 tagged INTEGER and keeps the sign.
        /// </summary>
        public void ResetToZero()
        {
            ClearTerms();
            this.items.Add(0);
            this.kinds.Add(TermItemType.INTEGER);
            this.bases.Add(null);
            this.powers.Add(null);
            this.connectors.Add(TermItemConnector.NONE);
        }

        /// <summary>
        /// Bubble sort driven by ShouldSwap. Multiplied factors come before divided ones. Within
        /// each side the order is EXPRESSION factors, then function factors, then unknowns (by
        /// descending first character, then larger exponent first), then numbers in descending
        /// value. Each pass settles the last position, so count shrinks by one, and a pass without
        /// a swap ends the sort.
        /// </summary>
        public void SortTerms()
        {
            bool swaped = true;
            int count = this.TermCount();
            if (count < 2)
            {
                return;
            }
            while (swaped)
            {
                swaped = false;
                for (int n = 0; n < count - 1; n++)
                {
                    int next = n + 1;
                    if (ShouldSwap(n, next))
                    {
                        this.SwapTerms(next, n);
                        swaped = true;
                    }
                }
                count--;
            }
            this.NormalizeConnectors();
        }

        /// <summary>
        /// Exchanges factors x and y in all five lists, then resolves both connectors by their new
        /// positions, so a NONE moved off index 0 becomes TIMES. A TIMES moved onto index 0 stays
        /// TIMES until SortTerms ends with NormalizeConnectors.
        /// </summary>
        private void SwapTerms
        (
            int x,
            int y
        )
        {
            Object item = this.items[x];
            Expression3.TermItemType kind = this.kinds[x];
            Expression3.TermItemConnector connector = this.connectors[x];
            Expression2 power = this.powers[x];
            Expression2 baseValue = this.bases[x];
            this.items[x] = this.items[y];
            this.kinds[x] = this.kinds[y];
            this.powers[x] = this.powers[y];
            this.bases[x] = this.bases[y];
            this.connectors[x] = this.connectors[y];
            this.items[y] = item;
            this.kinds[y] = kind;
            this.powers[y] = power;
            this.bases[y] = baseValue;
            this.connectors[y] = connector;
            this.connectors[x] = ResolveConnector(this.connectors[x], x);
            this.connectors[y] = ResolveConnector(this.connectors[y], y);
        }

        /// <summary>
        /// Decides whether factor x must move after factor y in SortTerms's order. Sides of the
        /// fraction bar are compared first: when one factor divides and the other does not, the
        /// swap happens only if y is not the dividing one, which sends divisors to the right.
        /// Example: x DIVIDE, y TIMES gives true; x TIMES, y DIVIDE gives false.
        /// </summary>
        private bool ShouldSwap(int x, int y)
        {
            if (x == y)
            {
                return false;
            }
            Object itemX = this.items[x];
            Object itemY = this.items[y];
            Expression3.TermItemType kindX = this.kinds[x];
            Expression3.TermItemType kindY = this.kinds[y];
            Expression3.TermItemConnector connectorX = this.connectors[x];
            Expression3.TermItemConnector connectorY = this.connectors[y];
            Expression2 powerX = this.powers[x];
            Expression2 powerY = this.powers[y];
            if (!ConnectorsCompatible(connectorX, connectorY))
            {
                return !(connectorY == TermItemConnector.DIVIDE);
            }

            // For two plain numbers the larger goes first, so 2 followed by 5 is swapped.
            if (NumericKinds.Contains(kindX) && NumericKinds.Contains(kindY))
            {
                return Convert.ToDouble(itemY) > Convert.ToDouble(itemX);
            }
            // A number in front of a non-number moves right; the reverse order does not swap.
            if (NumericKinds.Contains(kindX))
            {
                return true;
            }
            if (NumericKinds.Contains(kindY))
            {
                return false;
            }

            if (kindX == TermItemType.UNKNOWN &&
                kindY == TermItemType.UNKNOWN)
            {
                // Unknown names are ordered by the code of their first character only, larger
                // first. Equal first characters fall back to the exponents.
                if (itemY.ToString()[0] > itemX.ToString()[0])
                {
                    return true;
                }
                if (itemX.ToString()[0] > itemY.ToString()[0])
                {
                    return false;
                }
                return this.ExponentLess(powerX, powerY);
            }
            if (kindX == TermItemType.UNKNOWN &&
                kindY != TermItemType.UNKNOWN)
            {
                return true;
            }
            if (kindY == TermItemType.EXPRESSION &&
                kindX != TermItemType.EXPRESSION)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when exponent x ranks below y. No power ranks lowest, two constants compare by
        /// value, a constant ranks below a non-constant, and two non-constant powers never rank
        /// below each other.
        /// </summary>
        private bool ExponentLess(Expression2 x, Expression2 y)
        {
            if (x == null && y == null)
            {
                return false;
            }
            if (x == null)
            {
                return true;
            }
            if (y == null)
            {
                return false;
            }
            if (x.IsSingleConstant() && y.IsSingleConstant())
            {
                return y.SingleConstantValue() > x.SingleConstantValue();
            }
            if (x.IsSingleConstant())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits the term into two. The numerator takes factors joined by NONE or TIMES and the
        /// denominator those joined by DIVIDE, each appended as a multiplier; both are simplified
        /// and returned in that order. The numerator takes this term's sign, and the denominator
        /// keeps the sign its constructor parsed. Factor values come from a Copy while connectors
        /// are read from this term, which relies on the copy keeping the same order.
        /// </summary>
        public List<Expression3> SplitByConnector()
        {
            // Both parts start from the term parsed from StringTable.GetString14 rather than from
            // empty lists, and the loop appends after whatever that parse produced.
            Expression3 numerator = new Expression3(StringTable.GetString14(), this.Owner);
            Expression3 denominator = new Expression3(StringTable.GetString14(), this.Owner);
            Expression3 copy = Copy();
            numerator.Sign2(copy.sign);
            int count = TermCount();
            for (int n = 0; n < count; n++)
            {
                Expression3.TermItemType kind = copy.Kinds2()[n];
                Expression2 power = copy.Factors2()[n];
                Expression2 baseValue = copy.Exponents2()[n];
                Object item = copy.Values2()[n];
                if (connectors[n] == TermItemConnector.DIVIDE)
                {
                    denominator.AppendItem
                    (
                        item, kind, power, baseValue,
                        TermItemConnector.TIMES
                    );
                }
                else
                {
                    numerator.AppendItem
                    (
                        item, kind, power, baseValue,
                        TermItemConnector.TIMES
                    );
                }
            }
            numerator.Simplify();
            denominator.Simplify();
            return new List<Expression3>() { numerator, denominator };
        }

        /// <summary>
        /// Gathers distinct variable names from UNKNOWN factors, EXPRESSION values, function
        /// objects and powers; bases are not searched.
        /// </summary>
        public List<string> CollectVariables()
        {
            List<string> result = new List<string>();
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                Object item = this.items[n];
                Expression2 power = this.powers[n];
                Expression3.TermItemType kind = this.kinds[n];
                if (kind == TermItemType.UNKNOWN)
                {
                    result.Add(item.ToString());
                }
                else if (kind == TermItemType.EXPRESSION)
                {
                    result.AddRange(((Expression2)item).GetVariableNames());
                }
                else if (!NumericKinds.Contains(kind))
                {
                    result.AddRange(((Operation)item).ListVariables());
                }
                if (power != null)
                {
                    result.AddRange(power.GetVariableNames());
                }
            }
            result = (result.Distinct()).ToList();
            return result;
        }

        /// <summary>
        /// Returns a copy without the first top-level factor equal to the variable string. The name
        /// is first looked for anywhere in the term, but removal only finds an item equal to the
        /// string, so a name found only inside an expression, function or power leaves the copy as
        /// it was. EnsureNonEmpty keeps at least one factor. The index comes from this term and is
        /// applied to the copy, which relies on the copy's order matching.
        /// </summary>
        public Expression3 RemoveVariable(string variable)
        {
            Expression3 result = Copy();
            if (ContainsVariable(variable))
            {
                int index = this.items.IndexOf(variable);
                if (index >= 0)
                {
                    result.RemoveTerms(index, 1);
                }
            }
            result.EnsureNonEmpty();
            return result;
        }

        public bool ContainsVariable(string variable)
        {
            return CollectVariables().Contains(variable);
        }

        /// <summary>
        /// Returns a copy without the first factor whose value equals x, provided its connector is
        /// ConnectorsCompatible with y and its power and base match; otherwise it returns null.
        /// Only the first equal value is examined, so a later factor that would match is not tried.
        /// </summary>
        public Expression3 RemoveItem
        (
            Object x,
            Expression3.TermItemConnector y,
            Expression2 z = null, Expression2 baseValue = null
        )
        {
            int index = this.items.IndexOf(x);
            if (index < 0)
            {
                return null;
            }
            if (ConnectorsCompatible(this.connectors[index], y) &&
                Expression2.ObjectsEqual(this.powers[index], z) &&
                Expression2.ObjectsEqual(this.bases[index], baseValue))
            {
                Expression3 result = this.Copy();
                result.RemoveTerms(index, 1);
                result.EnsureNonEmpty();
                return result;
            }
            return null;
        }

        /// <summary>
        /// Cancels factor pairs that CanCombine accepts, overwriting both with an int 1 and letting
        /// Simplify drop the 1s. After a hit, i is stepped back so the same position is scanned
        /// again; the loop ends once a pass has no n to try, which happens when i reaches the last
        /// factor. Example: in 6·x ÷x, if the two x powers are equal by ObjectsEqual, x and ÷x
        /// become 1 and Simplify leaves 6.
        /// </summary>
        public void Combine()
        {
            int count = TermCount();
            bool swaped = true;
            int i = 0;
            while (swaped)
            {
                swaped = false;
                count = TermCount();
                for (int n = i + 1; n < count; n++)
                {
                    swaped = true;
                    if (this.CanCombine(i, n))
                    {
                        // Connectors are kept, so the 1 on the divided side is a ÷1, which
                        // Simplify removes like the other 1.
                        this.ReplaceItem(i, 1, TermItemType.INTEGER, null, null, connectors[i]);
                        this.ReplaceItem(n, 1, TermItemType.INTEGER, null, null, connectors[n]);
                        i--;
                        break;
                    }
                }
                i++;
            }
            Simplify();
        }

        /// <summary>
        /// Accepts only two factors of the same kind on opposite sides of the fraction bar
        /// (ConnectorsCompatible false), neither of them a plain 1, whose values are equal by
        /// Equals and whose powers are equal by Expression2.ObjectsEqual. Boxed numbers also
        /// compare by type, so an int 2 and a double 2 are not paired.
        /// </summary>
        public bool CanCombine(int x, int y)
        {
            if (x == y)
            {
                return false;
            }
            Object itemX = this.items[x];
            Object itemY = this.items[y];
            Expression3.TermItemType kindX = this.kinds[x];
            Expression3.TermItemType kindY = this.kinds[y];
            Expression3.TermItemConnector connectorX = this.connectors[x];
            Expression3.TermItemConnector connectorY = this.connectors[y];
            Expression2 powerX = this.powers[x];
            Expression2 powerY = this.powers[y];
            if (kindX != kindY ||
                ConnectorsCompatible(connectorX, connectorY) ||
                NumericKinds.Contains(kindX) &&
                    (powerX == null || powerX.IsSingleConstant()) &&
                    Convert.ToDouble(itemX) == 1 ||
                NumericKinds.Contains(kindY) &&
                    (powerY == null || powerY.IsSingleConstant()) &&
                    Convert.ToDouble(itemY) == 1
                )
            {
                return false;
            }
            return itemX.Equals(itemY) && Expression2.ObjectsEqual(powerX, powerY);
        }

        /// <summary>
        /// Exponent of the first factor whose value equals the variable string. It gives 1 with no
        /// power, the integer value of a constant whole power, -1 for a non-constant or fractional
        /// power, and 0 when no such factor exists. Example: x with constant power 3 gives 3.
        /// </summary>
        public int GetExponent(string variable)
        {
            int index = this.items.IndexOf(variable);
            if (index >= 0)
            {
                Expression2 power = this.powers[index];
                if (power == null)
                {
                    return 1;
                }
                if (!power.IsSingleConstant() ||
                    KindOf(power.SingleConstantValue()) == TermItemType.DOUBLE)
                {
                    return -1;
                }
                return Convert.ToInt32(power.SingleConstantValue());
            }
            return 0;
        }

        /// <summary>
        /// Returns the stored power object of the first factor equal to variable, not a clone. When
        /// that factor has no power, it returns a term built from the StringTable.GetString14 text;
        /// when no factor matches, one built from the StringTable.GetString11 text.
        /// </summary>
        public Expression2 GetCoefficient(string variable)
        {
            int index = this.items.IndexOf(variable);
            if (index < 0)
            {
                return new Expression2(StringTable.GetString11(), (StepRecorder)null);
            }
            if (Expression2.ObjectsEqual(this.powers[index], null))
            {
                return new Expression2(StringTable.GetString14(), (StepRecorder)null);
            }
            return this.powers[index];
        }

        /// <summary>
        /// Rewrites SQR factors using their root's Left expression. For an integer power of
        /// magnitude 2 or more, the connector is flipped when the power is negative, and the factor
        /// becomes |power|/2 EXPRESSION copies of Left, plus the root again with no power when the
        /// power is odd. Example: a root with power 5 becomes two copies of Left and one bare root;
        /// with power -4 it becomes two copies of Left on the other side of the bar.
        /// </summary>
        public void ExpandSquares()
        {
            // ContainsKind with the StringTable.GetString3 value is a plain presence test for the
            // kind.
            if (!this.ContainsKind(Expression3.TermItemType.SQR, StringTable.GetString3()))
            {
                return;
            }
            // Each pass handles the first SQR factor. A bare root left over from an odd power is
            // met on a later pass by the power-null branch below.
            while (true)
            {
                int index = this.kinds.IndexOf(Expression3.TermItemType.SQR);
                if (index < 0)
                {
                    break;
                }
                Expression3.TermItemConnector connector = this.connectors[index];
                Expression2 power = this.powers[index];
                Expression2 baseValue = this.bases[index];
                Operation root = (Operation)this.items[index];
                // With no power or a power of ±1, the root is replaced by the term from GetTerm,
                // on its side of the fraction bar, and the method returns after that one change. A
                // non-integer power, or a null from GetTerm, ends the loop and leaves the root in
                // place.
                if (power == null ||
                    !power.IsSingleConstant() ||
                    KindOf(power.SingleConstantValue()) != TermItemType.INTEGER)
                {
                    if (power != null)
                    {
                        break;
                    }
                    Expression3 term = root.GetTerm();
                    if (term == null)
                    {
                        break;
                    }
                    RemoveTerms(index, 1);
                    this.InsertExpression(index, term, connector);
                    return;
                }
                int exponent = Convert.ToInt32(power.SingleConstantValue());
                if (Math.Abs(exponent) == 1)
                {
                    Expression3 term = root.GetTerm();
                    if (term == null)
                    {
                        break;
                    }
                    this.RemoveTerms(index, 1);
                    // A power of -1 places the expanded term on the opposite side: TIMES or NONE
                    // become DIVIDE, and DIVIDE becomes TIMES. InsertExpression then inverts the
                    // term's own connectors in DIVIDE mode.
                    this.InsertExpression(index, term, exponent > 0 ? connector : (connector == TermItemConnector.DIVIDE ? TermItemConnector.TIMES : TermItemConnector.DIVIDE));
                    return;
                }
                if (exponent < 0)
                {
                    if (connector == TermItemConnector.DIVIDE)
                    {
                        connector = TermItemConnector.TIMES;
                    }
                    else
                    {
                        connector = TermItemConnector.DIVIDE;
                    }
                }
                exponent = Math.Abs(exponent);
                // Example: exponent 5 gives pairs 2 and remainder 1. Exponent 0 gives neither, so
                // the factor is simply removed.
                int pairs = exponent / 2;
                int remainder = exponent % 2;
                List<System.Object> newItems = new List<System.Object>();
                List<Expression2> newPowers = new List<Expression2>();
                List<Expression2> newBases = new List<Expression2>();
                List<Expression3.TermItemConnector> newConnectors = 
                    new List<Expression3.TermItemConnector>();
                List<Expression3.TermItemType> newKinds = 
                    new List<Expression3.TermItemType>();
                for (int n = 0; n < pairs; n++)
                {
                    // Each copy of Left is a Clone, while the single base value object is shared
                    // by all new factors.
                    newItems.Add(root.Left.Clone());
                    newPowers.Add(null);
                    newBases.Add(baseValue);
                    newConnectors.Add(connector);
                    newKinds.Add(Expression3.TermItemType.EXPRESSION);
                }
                if (remainder == 1)
                {
                    newItems.Add(root);
                    newPowers.Add(null);
                    newBases.Add(baseValue);
                    newConnectors.Add(connector);
                    newKinds.Add(Expression3.TermItemType.SQR);
                }
                this.RemoveTerms(index, 1);
                this.InsertLists(index, newItems, newKinds,
                    newPowers, newBases, newConnectors);
            }
        }

        /// <summary>
        /// Cube counterpart of ExpandSquares for SQR3 factors. An integer power of magnitude 3 or
        /// more is split into |power|/3 EXPRESSION copies of Left, plus the root with no power for
        /// remainder 1 or with a new power 2 for remainder 2. The side of the bar follows the
        /// power's sign. The loop stops at the first SQR3 factor it cannot split, including one
        /// with no power. Example: power 8 gives two copies of Left and the root with power 2.
        /// </summary>
        public void ExpandCubes()
        {
            if (!this.ContainsKind(Expression3.TermItemType.SQR3, StringTable.GetString3()))
            {
                return;
            }
            while (true)
            {
                int index = this.kinds.IndexOf(Expression3.TermItemType.SQR3);
                if (index < 0)
                {
                    break;
                }
                Expression3.TermItemConnector connector = this.connectors[index];
                Expression2 power = this.powers[index];
                Expression2 baseValue = this.bases[index];
                Operation root = (Operation)this.items[index];
                if (power == null ||
                    !power.IsSingleConstant() ||
                    KindOf(power.SingleConstantValue()) != TermItemType.INTEGER)
                {
                    break;
                }
                int exponent = Convert.ToInt32(power.SingleConstantValue());
                // Below 3 there is nothing to take out. IndexOf returns the first SQR3 factor
                // again on the next pass, so the loop has to stop here rather than skip this
                // factor.
                if (Math.Abs(exponent) < 3)
                {
                    break;
                }
                if (exponent < 0)
                {
                    if (connector == TermItemConnector.DIVIDE)
                    {
                        connector = TermItemConnector.TIMES;
                    }
                    else
                    {
                        connector = TermItemConnector.DIVIDE;
                    }
                }
                exponent = Math.Abs(exponent);
                int triples = exponent / 3;
                int remainder = exponent % 3;
                List<System.Object> newItems = new List<System.Object>();
                List<Expression2> newPowers = new List<Expression2>();
                List<Expression2> newBases = new List<Expression2>();
                List<Expression3.TermItemConnector> newConnectors = new List<Expression3.TermItemConnector>();
                List<Expression3.TermItemType> newKinds = new List<Expression3.TermItemType>();
                for (int n = 0; n < triples; n++)
                {
                    newItems.Add(root.Left.Clone());
                    newPowers.Add(null);
                    newBases.Add(baseValue);
                    newConnectors.Add(connector);
                    newKinds.Add(Expression3.TermItemType.EXPRESSION);
                }
                if (remainder == 1)
                {
                    newItems.Add(root);
                    newPowers.Add(null);
                    newBases.Add(baseValue);
                    newConnectors.Add(connector);
                    newKinds.Add(Expression3.TermItemType.SQR3);
                }
                else if (remainder == 2)
                {
                    newItems.Add(root);
                    // Builds the power from the text of remainder, which is 2 in this branch,
                    // using the Expression2 constructor with the StringTable.GetString4 argument.
                    newPowers.Add(new Expression2(remainder.ToString(),
                        true, null, null, false, false, false, StringTable.GetString4()));
                    newBases.Add(baseValue);
                    newConnectors.Add(connector);
                    newKinds.Add(Expression3.TermItemType.SQR3);
                }
                this.RemoveTerms(index, 1);
                this.InsertLists(index, newItems, newKinds,
                    newPowers, newBases, newConnectors);
            }
        }

        /// <summary>
        /// Runs ExpandSquares and then ExpandCubes. If the rendered text changed, the default
        /// rule's steps are returned; otherwise the list is empty.
        /// </summary>
        public List<string> SimplifyAll()
        {
            string before = ToString();
            List<string> steps = new List<string>();
            ExpandSquares(); ExpandCubes();
            string after = ToString();
            if (!before.Equals(after))
            {
                steps.AddRange
                (
                    RunRule((TermExpander.ExpansionCallback)null, null)
                );
            }
            return steps;
        }

        /// <summary>
        /// Cancels common factors across the fraction bar. Only terms with more than one factor and
        /// at least one DIVIDE go on. Numerator and denominator come from SplitByConnector, each
        /// with unit expressions opened up, and nothing is done if either is a single plain number.
        /// Otherwise their quotient is built and Combine cancels pairs. If that lowered the factor
        /// count, the text before and after plus the rule's steps are returned, and this term takes
        /// the quotient's factors, with signs merged through MathHelpers.SameOrDifferent.
        /// </summary>
        public List<string> Factorize()
        {
            List<string> steps = new List<string>();
            if (IsSingleTerm() || !this.connectors.Contains(Expression3.TermItemConnector.DIVIDE))
            {
                return steps;
            }
            List<Expression3> parts = SplitByConnector();
            Expression3 numerator = parts[0].ExpandUnitExpressions();
            Expression3 denominator = parts[1].ExpandUnitExpressions();
            if (numerator.IsSingleTerm() || denominator.IsSingleTerm())
            {
                return steps;
            }
            Expression3 quotient = numerator.DivideBy(denominator);
            int countBefore = quotient.TermCount();
            string text = quotient.ToString();
            quotient.Combine();
            int countAfter = quotient.TermCount();
            // A lower factor count after Combine is the only sign that something cancelled.
            // Otherwise this term stays as it was and the list stays empty.
            if (countBefore > countAfter)
            {
                steps.Add(text);
                steps.Add(quotient.ToString());
                steps.AddRange(quotient.RunRule((TermExpander.ExpansionCallback)null, null));
                this.ClearTerms();
                this.AppendTerms(quotient, TermItemConnector.TIMES);
            }
            return steps;
        }

        /// <summary>
        /// Returns a simplified copy in which each EXPRESSION factor with no power or constant
        /// power 1 is replaced by the factors of the Expression3 that
        /// SortTerms(null).AnalyzeStructure() stores under StringTable.GetString361. Those factors
        /// are appended in TIMES mode, and every other factor is appended with its own connector.
        /// </summary>
        private Expression3 ExpandUnitExpressions()
        {
            Expression3 result = new Expression3(StringTable.GetString14(), this.Owner);
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                Expression3.TermItemType kind = this.kinds[n];
                Expression2 power = this.powers[n];
                Expression2 baseValue = this.bases[n];
                Object item = this.items[n];
                Expression3.TermItemConnector connector = this.connectors[n];
                if (kind == Expression3.TermItemType.EXPRESSION)
                {
                    if (power == null ||
                        power.IsSingleConstant() &&
                        power.SingleConstantValue() == 1)
                    {
                        Expression3 inner = (Expression3)((Expression2)item).SortTerms(null).AnalyzeStructure()[StringTable.GetString361()];
                        result.AppendTerms(inner, TermItemConnector.TIMES);
                        continue;
                    }
                }
                result.AppendItem(item, kind, power, baseValue, connector);
            }
            result.Simplify();
            return result;
        }

        /// <summary>
        /// Exponent of the first factor equal to x, or Degree() when x is null. A factor on the
        /// multiplied side gives 1 without a power, its integer constant power, or -1 for a
        /// non-constant or fractional power. A missing or divided factor gives 0.
        /// </summary>
        public int DegreeOf
        (
            Object x = null
        )
        {
            if (x == null)
            {
                return Degree();
            }
            int index = this.items.IndexOf(x);
            if (index >= 0 &&
                this.connectors[index] != TermItemConnector.DIVIDE)
            {
                Expression2 power = this.powers[index];
                if (power == null)
                {
                    return 1;
                }
                if (!power.IsSingleConstant())
                {
                    return -1;
                }
                if (KindOf(power.SingleConstantValue()) == TermItemType.INTEGER)
                {
                    return Convert.ToInt32(power.SingleConstantValue());
                }
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// A single plain number gives 0. Any factor that is neither numeric nor UNKNOWN, or an
        /// UNKNOWN with a non-constant power, gives -1. Otherwise the result is taken from the
        /// UNKNOWN factors' exponents (1 for no power, the int conversion of a constant power), and
        /// it is 0 when there are none.
        /// </summary>
        public int MaxPower()
        {
            if (IsSingleTerm())
            {
                return 0;
            }
            int count = this.TermCount();
            int res = 0;
            for (int n = 0; n < count; n++)
            {
                Expression2 power = this.powers[n];
                Expression3.TermItemType kind = this.kinds[n];
                if (!NumericKinds.Contains(kind) &&
                    kind != Expression3.TermItemType.UNKNOWN)
                {
                    return -1;
                }
                if (!NumericKinds.Contains(kind))
                {
                    int rad = 1;
                    if (power == null)
                    {
                        rad = 1;
                    }
                    else
                    {
                        if (!power.IsSingleConstant())
                        {
                            return -1;
                        }
                        rad = Convert.ToInt32(power.SingleConstantValue());
                    }
                    res = rad;
                }
            }
            return res;
        }

        /// <summary>
        /// Moves divided factors that involve x to the multiplied side with negated powers, through
        /// InvertTerm. When x is the StringTable.GetString3 value, any divided factor mentioning
        /// some variable is moved. Example: ÷x becomes ·x with power -1. A plain numeric divisor
        /// stays where it is unless its power mentions the variable.
        /// </summary>
        public void RemoveDivisors(string x = "")
        {
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                Expression2 power = this.powers[n];
                Object item = this.items[n];
                Expression3.TermItemType kind = this.kinds[n];
                if (this.connectors[n] != TermItemConnector.DIVIDE)
                {
                    continue;
                }
                if (power != null)
                {
                    // && binds tighter than ||, so this condition is either the any-variable case
                    // or a power that contains x.
                    if (x.Equals(StringTable.GetString3()) &&
                        power.GetVariableNames().Count > 0 ||
                        power.ContainsVariable(x))
                    {
                        this.InvertTerm(n);
                        continue;
                    }
                }
                if (kind == TermItemType.EXPRESSION)
                {
                    Expression2 expression = (Expression2)item;
                    if (x.Equals(StringTable.GetString3()) &&
                        expression.GetVariableNames().Count > 0 ||
                        expression.ContainsVariable(x))
                    {
                        this.InvertTerm(n);
                    }
                    continue;
                }
                if (kind == TermItemType.UNKNOWN)
                {
                    if (x.Equals(StringTable.GetString3())
                        || item.ToString().Equals(x))
                    {
                        this.InvertTerm(n);
                        continue;
                    }
                }
                Operation operation = item as Operation;
                if (operation == null)
                {
                    continue;
                }
                if (x.Equals(StringTable.GetString3()) &&
                    operation.ListVariables().Count > 0 ||
                    operation.ContainsText(x))
                {
                    this.InvertTerm(n);
                }
            }
        }

        /// <summary>
        /// For factors whose power passes HasNoSeparators, moves those involving x to the opposite
        /// side with a negated power through InvertTerm. Factors without a power are skipped. When
        /// x is the StringTable.GetString3 value, every such factor is inverted.
        /// </summary>
        public void RemoveZeroMatches(string x)
        {
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                Expression2 power = this.powers[n];
                Object item = this.items[n];
                Expression3.TermItemType kind = this.kinds[n];

                if (power == null || !power.HasNoSeparators())
                {
                    continue;
                }
                if (x.Equals(StringTable.GetString3()) || power.ContainsVariable(x))
                {
                    this.InvertTerm(n);
                    continue;
                }
                if (kind == TermItemType.EXPRESSION)
                {
                    Expression2 expression = (Expression2)item;
                    if (expression.ContainsVariable(x))
                    {
                        this.InvertTerm(n);
                    }
                    continue;
                }
                if (kind == TermItemType.UNKNOWN &&
                    item.ToString().Equals(x))
                {
                    this.InvertTerm(n);
                    continue;
                }
                Operation operation = item as Operation;
                if (operation == null || !operation.ContainsText(x))
                {
                    continue;
                }
                this.InvertTerm(n);
            }
        }

        /// <summary>
        /// Rewrites factor x as the same value on the other side of the bar. Its power is negated
        /// (a missing power becomes an explicit -1) and its connector is flipped, with NONE at
        /// index 0 counting as multiplication. Example: ÷x at index 2 becomes TIMES x with power
        /// -1. If index 0 turns into DIVIDE, normalization inserts a leading 1, which shifts the
        /// later indices.
        /// </summary>
        private void InvertTerm(int x)
        {
            if (this.powers[x] != null)
            {
                this.powers[x] = this.powers[x].NegateSelf();
            }
            else
            {
                this.powers[x] = (Expression2)(-1d);
            }
            if (this.connectors[x] == TermItemConnector.DIVIDE)
            {
                if (x == 0)
                {
                    this.connectors[x] = TermItemConnector.NONE;
                }
                else
                {
                    this.connectors[x] = TermItemConnector.TIMES;
                }
            }
            else
            {
                this.connectors[x] = TermItemConnector.DIVIDE;
            }
            this.NormalizeConnectors();
        }

        /// <summary>
        /// Replaces this term by its derivative with respect to x and returns rendered working
        /// steps. A term without x becomes a single ZERO factor. Otherwise RemoveDivisors first
        /// moves divided factors involving x to the multiplied side. Then, in product-rule fashion,
        /// each factor mentioning x yields a copy of the term with that factor removed and its
        /// derivative pieces inserted in its place. The copies are summed as an Expression2, the
        /// sum becomes this term's content, and RemoveZeroMatches(x) runs last.
        /// </summary>
        public List<string> Differentiate(string x)
        {
            List<string> steps = new List<string>();
            // The steps list starts with the StringTable.GetString3 value as its first entry,
            // before any working is merged in.
            steps.Add(StringTable.GetString3());
            if (!this.ContainsVariable(x))
            {
                this.RemoveTerms(0, this.TermCount());
                this.AppendItem(0, TermItemType.ZERO, null, null, TermItemConnector.NONE);
                steps.Add(this.ToString());
                return steps;
            }
            RemoveDivisors(x);
            Expression2 sum = null;
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                // A fresh copy is made for each factor, and index n is used in it, which relies on
                // Copy keeping the same factor order.
                Expression3 term = this.Copy();
                Object item = term.Values2()[n];
                Expression3.TermItemType kind = term.Kinds2()[n];
                Expression2 power = term.Factors2()[n];
                bool inPower = power != null && power.ContainsVariable(x);
                bool inItem = kind == TermItemType.EXPRESSION &&
                    ((Expression2)item).ContainsVariable(x);
                inItem = inItem ||
                    kind == TermItemType.UNKNOWN && item.ToString().Equals(x);
                Operation operation = item as Operation;
                if (operation != null)
                {
                    inItem = inItem || operation.ContainsText(x);
                }
                if (!(inPower | inItem))
                {
                    continue;
                }
                // The factor is taken out of the copy, and its replacement pieces are inserted at
                // n and after it.
                term.RemoveTerms(n, 1);
                // Without a power, the exponent is taken as the Expression2 parsed from
                // StringTable.GetString14.
                if (power == null)
                {
                    power = new Expression2(StringTable.GetString14(), (StepRecorder)null);
                }
                List<string> working = new List<string>();
                Expression2 derivative = null;
                Expression3 original = (Expression3)(Expression2)this.PowerString(item, power, kind);
                // x occurs only in the factor itself. The power is inserted first; then
                // DifferentiateItem's result, unless it IsSingleNegated; then the factor with its
                // power reduced by the StringTable.GetString14 expression, unless the power
                // IsSingleNegated.
                if (inItem && !inPower)
                {
                    Expression2 reduced = power.Clone();
                    reduced = reduced.SubtractTerm((Expression3)StringTable.GetString14());
                    string reducedText = this.PowerString(item, reduced, kind);
                    derivative = this.DifferentiateItem(kind, item, x, ref working);
                    working = TermExpander.PrependAndExpand(TermExpander.JoinSignedTerms(term.ToString(),
                        power.ToPlainString(), false, false), working,
                        typeof(Expression3), false, false);
                    if (!power.IsSingleNegated())
                    {
                        working = TermExpander.ExpandSingle(working, reducedText,
                            typeof(Expression3), false, false);
                    }
                    if (derivative.IsSingleNegated())
                    {
                        term.InsertItem(n, power, Expression3.TermItemType.EXPRESSION, 
                            null, null, TermItemConnector.TIMES);
                        if (!power.IsSingleNegated())
                        {
                            term.InsertItem(n + 1, item, kind, 
                                reduced, null, TermItemConnector.TIMES);
                        }
                    }
                    else
                    {
                        term.InsertItem(n, power, Expression3.TermItemType.EXPRESSION, 
                            null, null, TermItemConnector.TIMES);
                        term.InsertItem(n + 1, derivative, Expression3.TermItemType.EXPRESSION, 
                            null, null, TermItemConnector.TIMES);
                        if (!power.IsSingleNegated())
                        {
                            term.InsertItem(n + 2, item, kind, 
                                reduced, null, TermItemConnector.TIMES);
                        }
                    }
                }
                else if (!inItem & inPower)
                {
                    // x occurs only in the power, and the power's rendered terms start the
                    // working. An EXP factor whose Left IsSingleNegated gets the power and a new
                    // Exponential of the power inserted. Any other factor gets the power, a
                    // Logarithm built from the factor's text, and the original factor with its
                    // power.
                    Expression2 powerCopy = power.Clone();
                    working = powerCopy.GetRenderedTerms(x);
                    if (kind == TermItemType.EXP && 
                        ((Solver.Exponential)item).Left.IsSingleNegated())
                    {
                        Solver.Exponential exponential = new Solver.Exponential(power.Clone());
                        derivative = (Expression2)exponential.ToString();
                        working = TermExpander.ExpandSingle(working,
                            exponential.ToString(), typeof(Expression3), true, false);
                        term.InsertItem(n, powerCopy,
                            Expression3.TermItemType.EXPRESSION, null, null,
                            TermItemConnector.TIMES);
                        term.InsertItem(n + 1, derivative,
                            Expression3.TermItemType.EXPRESSION, null, null,
                            TermItemConnector.TIMES);
                        working.Add(term.ToString());
                    }
                    else
                    {
                        derivative = (Expression2)new Solver.Logarithm((Expression2)item.ToString(), (Expression2)null).ToString();
                        working = TermExpander.ExpandSingle(working,
                            derivative.ToString(), typeof(Expression3), true, false);
                        working = TermExpander.ExpandSingle(working,
                            original.ToString(),
                            typeof(Expression3), false, false);
                        term.InsertItem(n, powerCopy, 
                            Expression3.TermItemType.EXPRESSION, null, null,
                            TermItemConnector.TIMES);
                        term.InsertItem(n + 1, derivative,
                            Expression3.TermItemType.EXPRESSION, null, null,
                            TermItemConnector.TIMES);
                        term.InsertItem(n + 2, item, kind,
                            power, null,
                            TermItemConnector.TIMES);
                        working.Add(term.ToString());
                    }
                }
                else
                {
                    // x occurs in both factor and power. The factor is inserted with its power,
                    // followed by one EXPRESSION built from the power with its term replaced by
                    // the logarithm text, plus the power-times-factor product with its term
                    // replaced by the factor. The working merges the two rendered branches.
                    Solver.Logarithm logarithm = new Solver.Logarithm((Expression2)item.ToString(), (Expression2)null);
                    Expression2 itemExpression = (Expression2)item.ToString();
                    Expression2 product = power.Clone().MultiplyExpression(itemExpression.Clone());
                    Expression2 powerCopy = power.Clone();
                    List<string> powerSteps = powerCopy.GetRenderedTerms(x);
                    List<string> itemSteps = itemExpression.GetRenderedTerms(x);
                    List<string> logSteps = TermExpander.ExpandSingle(powerSteps,
                        logarithm.ToString(), typeof(Expression3), true, false);
                    List<string> productSteps = TermExpander.PrependAndExpand(product.ToString(),
                        itemSteps, typeof(Expression3), false, true);
                    List<string> combined = TermExpander.CombineExpansions(logSteps, productSteps,
                        typeof(Expression2), false, false);
                    working = TermExpander.PrependAndExpand(original.ToString(),
                        combined, typeof(Expression3), false, true);
                    derivative = powerCopy.ReplaceTermWith((Expression2)logarithm.ToString(), -1, true)
                        .AddExpression(product.ReplaceTermWith(itemExpression, -1, true));
                    term.InsertItem(n, item, kind,
                        power, null, TermItemConnector.TIMES);
                    term.InsertItem(n + 1, derivative,
                        Expression3.TermItemType.EXPRESSION, null, null,
                        TermItemConnector.TIMES);
                }
                // ExpandNested splices single-item EXPRESSION factors of the new term into it
                // before the term joins the sum.
                term.ExpandNested();
                steps = TermExpander.CombineExpansions(steps,
                    working, typeof(Expression2), false, false);
                // The first term is turned into an Expression2 through the explicit conversion;
                // later ones are added with AddTerm.
                sum = sum == null ? (Expression2)term : sum.AddTerm(term);
            }
            this.ClearTerms();
            sign = MathHelpers.PlusSymbol;
            // If no factor produced a term, the result is a single ZERO factor.
            if (sum == null)
            {
                sum = new Expression2(StringTable.GetString11(), (StepRecorder)null);
                this.AppendItem(0, Expression3.TermItemType.ZERO, null, null, Expression3.TermItemConnector.NONE);
            }
            else if (sum.ItemCount() == 1)
            {
                // A one-item sum contributes that item's factors directly. Otherwise the whole sum
                // becomes a single EXPRESSION factor through the explicit conversion.
                this.AppendTerms(sum.GetItems()[0], Expression3.TermItemConnector.TIMES);
            }
            else
            {
                this.AppendTerms((Expression3)sum, TermItemConnector.TIMES);
            }
            steps.Add(ToString());
            List<string> rendered = RunRule(null, null);
            steps.AddRange(rendered);
            this.RemoveZeroMatches(x);
            steps = TermExpander.NormalizeTerms(steps);
            return steps;
        }

        /// <summary>
        /// Text of a factor raised to y: the factor's text (ToDisplayString for an Expression2),
        /// the StringTable.GetString165 text, y's text, then the StringTable.GetString164 text.
        /// </summary>
        private string PowerString(Object x, Expression2 y, TermItemType z)
        {
            string text = x.ToString();
            if (z == TermItemType.EXPRESSION)
            {
                text = ((Expression2)x).ToDisplayString();
            }
            return text + (StringTable.GetString165()) + y.ToString() + (StringTable.GetString164());
        }

        /// <summary>
        /// Builds the derivative piece for one factor and fills by with its working. An UNKNOWN
        /// yields the expression parsed from StringTable.GetString14. A number yields the one
        /// parsed from StringTable.GetString11, with that text as its only step. An EXPRESSION
        /// yields a clone, with by taken from its GetRenderedTerms. A function object answers
        /// through ResolveVariable.
        /// </summary>
        private Expression2 DifferentiateItem
        (
            Expression3.TermItemType ai,
            Object @as,
            string variable,
            ref System.Collections.Generic.List<string> by
        )
        {
            by.Clear();
            if (ai == TermItemType.UNKNOWN)
            {
                return new Expression2(StringTable.GetString14(), (StepRecorder)null);
            }
            if (ai == Expression3.TermItemType.EXPRESSION)
            {
                Expression2 expression = ((Expression2)@as).Clone();
                by = expression.GetRenderedTerms(variable);
                return expression;
            }
            if (NumericKinds.Contains(ai))
            {
                by.Add(StringTable.GetString11());
                return new Expression2(StringTable.GetString11(), (StepRecorder)null);
            }
            return ((Operation)@as).ResolveVariable
            (
                variable, ref by
            );
        }

        /// <summary>
        /// Same mention test that Differentiate applies inline: x in the power, an EXPRESSION
        /// containing it, an UNKNOWN of that name, or a function object whose text contains it.
        /// </summary>
        private bool TermContains(int x, string y)
        {
            Object item = this.items[x];
            Expression3.TermItemType kind = this.kinds[x];
            Expression2 power = this.powers[x];
            bool inPower = power != null && power.ContainsVariable(y);
            bool inItem = kind == Expression3.TermItemType.EXPRESSION &&
                ((Expression2)item).ContainsVariable(y);
            inItem = inItem || kind == Expression3.TermItemType.UNKNOWN &&
                item.ToString().Equals(y);
            Operation operation = item as Operation;
            if (operation != null)
            {
                inItem = inItem || operation.ContainsText(y);
            }
            if (inPower | inItem)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a clone of x to each factor's existing power, or sets the clone as the power where
        /// there was none. The result is true in every case.
        /// </summary>
        public bool ApplyFactor(Expression2 x)
        {
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                if (this.powers[n] == null)
                {
                    this.powers[n] = x.Clone();
                    continue;
                }
                this.powers[n].AddExpression(x.Clone());
            }
            return true;
        }

        /// <summary>
        /// Like ApplyFactor, except that an existing power is replaced by its ReplaceTermWith on a
        /// clone of x. Returns true only if some factor already had a power; filling in a missing
        /// power alone counts as no change.
        /// </summary>
        public bool ApplyFactorPartial(Expression2 x)
        {
            int count = this.TermCount();
            bool changed = false;
            for (int n = 0; n < count; n++)
            {
                if (this.powers[n] == null)
                {
                    this.powers[n] = x.Clone();
                    continue;
                }
                this.powers[n] = this.powers[n].ReplaceTermWith(x.Clone(), -1, true);
                changed = true;
            }
            return changed;
        }
        
        /// <summary>
        /// Clears the power of each EXPRESSION factor whose value reports CanCombineWith for that
        /// power. Returns whether any factor did, or whether any function factor reports
        /// HasFreeVariables. The function check uses ||, so once the flag is true later function
        /// factors are not asked, while the EXPRESSION check uses |= and runs for each such factor.
        /// </summary>
        public bool SubstituteAll()
        {
            bool x = false;
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                Expression2 power = this.powers[n];
                Expression3.TermItemType kind = this.kinds[n];
                Object item = items[n];
                if (power != null)
                {
                    power.HasNonNumericTerm();
                }
                if (power != null && kind == Expression3.TermItemType.EXPRESSION)
                {
                    bool combined = ((Expression2)item).CanCombineWith(power);
                    if (combined)
                    {
                        powers[n] = null;
                    }
                    x |= combined;
                    continue;
                }
                if (!NumericKinds.Contains(kind) &&
                    kind != Expression3.TermItemType.UNKNOWN &&
                    kind != Expression3.TermItemType.EXPRESSION)
                {
                    x = x || ((Operation)item).HasFreeVariables();
                }
            }
            return x;
        }

        /// <summary>
        /// Splices each EXPRESSION factor that holds exactly one item into this term through
        /// ExpandNestedAt. count is fixed before the loop, and offset adds each call's return value
        /// to the index.
        /// </summary>
        public void ExpandNested()
        {
            int count = TermCount();
            int offset = 0;
            for (int n = 0; n < count; n++)
            {
                Expression3.TermItemType kind = this.kinds[n + offset];
                if (kind == TermItemType.EXPRESSION)
                {
                    offset += this.ExpandNestedAt(n + offset);
                }
            }
        }

        /// <summary>
        /// Expands one EXPRESSION factor at x whose Expression2 holds a single item, by copying
        /// that item and expanding it recursively. With a power and a MinusSymbol sign, it only
        /// replaces the factor's value through the explicit conversion and returns 0. Otherwise the
        /// power is pushed into each inner factor through ApplyFactorPartial, and the inner factors
        /// replace the factor at x under its connector, with signs merged by InsertExpression.
        /// Returns the change in the inner count from its own expansion.
        /// </summary>
        private int ExpandNestedAt(int x)
        {
            Expression2 item = this.items[x] as Expression2;
            Expression2 power = this.powers[x];
            Expression3.TermItemConnector connector = this.connectors[x];
            if (item.ItemCount() != 1)
            {
                return 0;
            }
            Expression3 inner = item.GetItems()[0].Copy();
            int before = inner.TermCount();
            inner.ExpandNested();
            int after = inner.TermCount();
            if (power != null && inner.sign == MathHelpers.MinusSymbol)
            {
                this.items[x] = (Expression2)inner;
                return 0;
            }
            if (power != null)
            {
                inner.ApplyFactorPartial(power);
            }
            this.RemoveTerms(x, 1);
            this.InsertExpression(x, inner, connector);
            return after - before;
        }

        /// <summary>
        /// For each EXPRESSION factor with no power, or with a power for which IsSingleNegated
        /// holds, whose value passes HasNoSeparators: calls NegateTerms on the value and flips this
        /// term's sign, once per such factor.
        /// </summary>
        public void SimplifyExponents()
        {
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                Object item = this.items[n];
                Expression3.TermItemType kind = this.kinds[n];
                Expression2 power = this.powers[n];
                if (kind == TermItemType.EXPRESSION &&
                    (power == null || power.IsSingleNegated()))
                {
                    Expression2 expression = (Expression2)item;
                    if (expression.HasNoSeparators())
                    {
                        expression.NegateTerms();
                        this.FlipSign();
                    }
                }
            }
        }

        /// <summary>
        /// Rounds in place to x decimals. DOUBLE values round away from zero at midpoints, and
        /// powers, EXPRESSION values and function objects go through SetPrecision. INTEGER, ZERO
        /// and UNKNOWN values and the bases are left as they are. Example: 2.5 with x = 0 becomes
        /// 3, and -2.5 becomes -3.
        /// </summary>
        public void RoundAll(int x)
        {
            int count = this.TermCount();
            for (int n = 0; n < count; n++)
            {
                Object item = this.items[n];
                Expression3.TermItemType kind = this.kinds[n];
                Expression2 power = this.powers[n];
                if (power != null)
                {
                    power.SetPrecision(x);
                }
                if (kind == TermItemType.DOUBLE)
                {
                    this.items[n] = Math.
                        Round
                        (
                            Convert.ToDouble(item),
                            x, MidpointRounding.AwayFromZero
                        );
                    continue;
                }
                if (kind == TermItemType.EXPRESSION)
                {
                    ((Expression2)item).SetPrecision(x);
                    continue;
                }
                if (!NumericKinds.Contains(kind) &&
                    kind != TermItemType.EXPRESSION &&
                    kind != TermItemType.UNKNOWN)
                {
                    ((Operation)item).SetPrecision(x);
                    continue;
                }
            }
        }

        /// <summary>
        /// Adds the rendered text to x unless x already holds it, keeping a list of distinct steps.
        /// </summary>
        public void AddUnique(ref List<string> x)
        {
            string text = ToString();
            if (!x.Contains(text))
            {
                x.Add(text);
            }
        }

        /// <summary>
        /// The three kinds whose item is a plain number. Most branches in the class test membership
        /// here to tell numbers apart from names, expressions and functions.
        /// </summary>
        public static Expression3.TermItemType[] NumericKinds =
        {
            Expression3.TermItemType.ZERO, Expression3.TermItemType.INTEGER, Expression3.TermItemType.DOUBLE
        };

        /// <summary>
        /// How a factor joins the product. NONE belongs at index 0 only, which NormalizeConnectors
        /// and ResolveConnector enforce.
        /// </summary>
        public enum TermItemConnector
        {
            NONE = 0,
            TIMES,
            DIVIDE,
        }

        /// <summary>
        /// Kind of each factor, which decides what object items holds: ZERO, INTEGER and DOUBLE
        /// hold numbers, UNKNOWN a name string, EXPRESSION an Expression2, and the rest Solver
        /// objects handled as Operation.
        /// </summary>
        public enum TermItemType
        {
            ZERO = 0,
            INTEGER,
            DOUBLE,
            UNKNOWN,
            EXPRESSION,
            SIN,
            COS,
            TAN,
            EXP,
            SQR,
            SQR3,
            LOG,
            SINA,
            COSA,
            TANA,
            ABS,
        }
    }
}
