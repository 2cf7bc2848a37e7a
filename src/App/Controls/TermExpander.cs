/*
 * Turns algebraic expressions and terms into ordered lists of display strings, one string per
 * rewriting step. ExpandAny sends an Expression3 to ExpandTerm and anything else to
 * ExpandExpression, which runs ExpandTerm on each item and then records snapshots as it flattens,
 * combines like terms and removes zero terms. ExpandTerm sorts a term's items into numbers,
 * unknowns, nested expressions and other operations, and hands each group to a Collect method.
 * Each Collect method returns a dictionary of parallel lists plus its own step list, and
 * MergeResults or the expression branch rebuilds the term from them. Step lists are aligned index
 * by index through CombineExpansions, and the Expression2 and Expression3 objects passed in are
 * changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace App.Controls
{
    /// <summary>
    /// Static helper with no per-call state; the only stored data is the pattern text and the regex
    /// compiled from it at the end of the class.
    /// </summary>
    static class TermExpander
    {
        /// <summary>
        /// ExpandAny has this shape: a source object and an optional state object in, a list of
        /// step strings out.
        /// </summary>
        public delegate List<string> ExpansionCallback(object source, object state);

        /// <summary>
        /// Dispatch compares the exact runtime type with Expression3. Any other object is cast to
        /// Expression2, and that cast throws InvalidCastException when the object is neither. The
        /// state argument is not read.
        /// </summary>
        public static List<string> ExpandAny(object target, object state = null)
        {
            if (target.GetType() == typeof(Expression3))
            {
                return ExpandTerm((Expression3)target);
            }
            else
            {
                return ExpandExpression((Expression2)target);
            }
        }

        /// <summary>
        /// Wraps the prefix in a one-element list, so CombineExpansions pairs it with every item in
        /// turn. For example, prefix p and items [a, b] give [join(p, a), join(p, b)]. An empty
        /// items list returns the one-element prefix list itself.
        /// </summary>
        public static List<string> PrependAndExpand(string prefix, List<string> items, Type joinType, bool wrapLeft = false, bool wrapRight = false)
        {
            return CombineExpansions(new List<string> { prefix }, items, joinType, wrapLeft, wrapRight);
        }

        /// <summary>
        /// Mirror of PrependAndExpand: the single suffix is paired with each item through
        /// CombineExpansions, so duplicates are dropped and sign rules apply.
        /// </summary>
        public static List<string> ExpandSingle(List<string> items, string suffix, Type joinType, bool wrapLeft = false, bool wrapRight = false)
        {
            List<string> suffixes = new List<string>();
            suffixes.Add(suffix);
            return CombineExpansions(items, suffixes, joinType, wrapLeft, wrapRight);
        }

        /// <summary>
        /// Plain string concatenation around every item, with no sign handling and no duplicate
        /// removal; an empty list gives an empty list.
        /// </summary>
        public static List<string> WrapEach(string prefix, List<string> items, string suffix)
        {
            List<string> result = new List<string>();
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                string item = items[i];
                string wrapped = prefix + item + suffix;
                result.Add(wrapped);
            }
            return result;
        }

        /// <summary>
        /// Pairs the two lists by index, and the shorter list keeps reusing its last entry. For
        /// example, [a, b, c] with [x] gives [ax, bx, cx]. When either list is empty, the other
        /// list instance is returned as is, not a copy.
        /// </summary>
        public static List<string> CrossConcat(List<string> left, List<string> right)
        {
            List<string> result = new List<string>();
            int leftCount = left.Count;
            int rightCount = right.Count;
            int total = Math.Max(leftCount, rightCount);
            if (leftCount == 0)
            {
                return right;
            }
            if (rightCount == 0)
            {
                return left;
            }
            for (int i = 0; i < total; i++)
            {
                string leftItem = left[Math.Min(i, leftCount - 1)];
                string rightItem = right[Math.Min(i, rightCount - 1)];
                string joined = leftItem + rightItem;
                result.Add(joined);
            }
            return result;
        }

        /// <summary>
        /// Aligns the two lists the same way as CrossConcat, but joins each pair with sign rules
        /// and keeps only the first copy of each result. For example, [A, B, C] with [X, Y] joins
        /// (A,X), (B,Y), (C,Y). A joinType of exactly Expression3 selects the multiplicative
        /// JoinSignedTerms; any other type selects the additive JoinTerms. An empty side returns
        /// the other list instance unchanged.
        /// </summary>
        public static List<string> CombineExpansions(List<string> left, List<string> right, Type joinType, bool wrapLeft = false, bool wrapRight = false)
        {
            List<string> result = new List<string>();
            int leftCount = left.Count;
            int rightCount = right.Count;
            int total = Math.Max(leftCount, rightCount);
            if (leftCount == 0)
            {
                return right;
            }
            if (rightCount == 0)
            {
                return left;
            }
            for (int i = 0; i < total; i++)
            {
                string leftItem = left[Math.Min(i, leftCount - 1)];
                string rightItem = right[Math.Min(i, rightCount - 1)];
                // This starting value is overwritten on both branches below.
                string joined = StringTable.GetString3();
                if (joinType == typeof(Expression3))
                {
                    joined = JoinSignedTerms(leftItem, rightItem, wrapLeft, wrapRight);
                }
                else
                {
                    joined = JoinTerms(leftItem, rightItem, wrapLeft, wrapRight);
                }
                // Linear Contains check, so the result can be shorter than the longer input when
                // two pairs produce the same text.
                if (!result.Contains(joined))
                {
                    result.Add(joined);
                }
            }
            return result;
        }

        /// <summary>
        /// True only when the first match Regex finds is the whole text. A match that starts later
        /// in the text, or a leftmost match that stops early, counts as no match.
        /// </summary>
        public static bool MatchesTermPattern(string text)
        {
            Match match = TermPattern.Match(text);
            if (match.Success && (match.Value == text))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Additive join of two step strings. A side equal to the StringTable.GetString3 value is
        /// passed through untouched. Any other side must hold at least one character, because
        /// Substring(0, 1) throws on an empty string.
        /// </summary>
        public static string JoinTerms(string left, string right, bool wrapLeft = false, bool wrapRight = false)
        {
            if (!left.Equals(StringTable.GetString3()))
            {
                // A leading PlusSymbol is dropped from the left side so that a positive first term
                // shows no explicit sign.
                if (left.Substring(0, 1) == MathHelpers.PlusSymbol)
                {
                    left = left.Substring(1);
                }
                // Wrapping uses the GetString350 and GetString164 strings around the text, and
                // only when the left side is not already a full TermPattern match.
                if (wrapLeft && !MatchesTermPattern(left))
                {
                    left = StringTable.GetString350() + left + StringTable.GetString164();
                }
            }
            if (!right.Equals(StringTable.GetString3()))
            {
                // A right side starting with any character in ZeroAndNoneSymbols loses that one
                // marker character before its sign is checked.
                if (MathHelpers.ZeroAndNoneSymbols.Contains(right.Substring(0, 1)))
                {
                    right = right.Substring(1);
                }
                // An unwrapped right side without a leading sign from SignSymbols gets PlusSymbol,
                // so the joined text reads as left plus right. A wrapped right side skips this and
                // gets no added sign.
                if (!wrapRight && !MathHelpers.SignSymbols.Contains(right.Substring(0, 1)))
                {
                    right = MathHelpers.PlusSymbol + right;
                }
                if (wrapRight && !MatchesTermPattern(right))
                {
                    right = StringTable.GetString350() + right + StringTable.GetString164();
                }
            }
            string result = left + right;
            if (result.Length > 0)
            {
                // Only one leading PlusSymbol or NoneSymbol character is removed. This covers the
                // case where the left side was the GetString3 value and the right side brought the
                // sign.
                if ((result.Substring(0, 1) == MathHelpers.PlusSymbol) || (result.Substring(0, 1) == MathHelpers.NoneSymbol))
                {
                    result = result.Substring(1);
                }
            }
            return result;
        }

        /// <summary>
        /// Multiplicative join of two step strings. The result sign depends only on whether each
        /// side starts with MinusSymbol. Matching signs keep the GetString3 value as sign;
        /// differing signs give MinusSymbol. For example, a left starting with MinusSymbol and a
        /// right without it sets sign to MinusSymbol, and two leading MinusSymbols leave the sign
        /// at GetString3.
        /// </summary>
        public static string JoinSignedTerms(string left, string right, bool wrapLeft = false, bool wrapRight = false)
        {
            string leftSign = StringTable.GetString24();
            string rightSign = StringTable.GetString24();
            string sign = StringTable.GetString3();
            if ((left.Length > 0) && (left.Substring(0, 1) == MathHelpers.MinusSymbol))
            {
                leftSign = MathHelpers.MinusSymbol;
            }
            if ((right.Length > 0) && (right.Substring(0, 1) == MathHelpers.MinusSymbol))
            {
                rightSign = MathHelpers.MinusSymbol;
            }
            if (leftSign != rightSign)
            {
                sign = MathHelpers.MinusSymbol;
            }
            // Both sides get the same four table replacements, and this happens after the signs
            // were read. A sign inside those replaced sequences therefore still counted above.
            left = left.Replace(StringTable.GetString487(), StringTable.GetString4()).Replace(StringTable.GetString488(), StringTable.GetString4()).Replace(StringTable.GetString489(), StringTable.GetString5()).Replace(StringTable.GetString490(), StringTable.GetString5());
            right = right.Replace(StringTable.GetString487(), StringTable.GetString4()).Replace(StringTable.GetString488(), StringTable.GetString4()).Replace(StringTable.GetString489(), StringTable.GetString5()).Replace(StringTable.GetString490(), StringTable.GetString5());
            if (left.Length > 0)
            {
                // One leading sign character is removed, because the sign now lives in the
                // separate sign value. Then one NoneSymbol marker is removed.
                if (MathHelpers.SignSymbols.Contains(left.Substring(0, 1)))
                {
                    left = left.Substring(1);
                }
                if ((left.Length > 0) && (left.Substring(0, 1) == MathHelpers.NoneSymbol))
                {
                    left = left.Substring(1);
                }
                // When wrapping, a further leading NoneSymbol is removed so the pattern check sees
                // bare content. This expects at least one character left at this point.
                if (wrapLeft && (left.Substring(0, 1) == MathHelpers.NoneSymbol))
                {
                    left = left.Substring(1);
                }
                if (wrapLeft && !MatchesTermPattern(left))
                {
                    left = StringTable.GetString350() + left + StringTable.GetString164();
                }
            }
            if (right.Length > 0)
            {
                if (MathHelpers.SignSymbols.Contains(right.Substring(0, 1)))
                {
                    right = right.Substring(1);
                }
                // A NoneSymbol separator goes in front of an unwrapped right side only when a left
                // side exists and the right side does not already start with a ZeroSymbol or
                // NoneSymbol marker. A lone right side therefore gets no separator.
                if (!wrapRight && (left.Length > 0) && !MathHelpers.ZeroAndNoneSymbols.Contains(right.Substring(0, 1)))
                {
                    right = MathHelpers.NoneSymbol + right;
                }
                // A wrapped right side loses a leading NoneSymbol before the pattern check, so the
                // marker does not stop it from matching.
                if (wrapRight && (right.Substring(0, 1) == MathHelpers.NoneSymbol))
                {
                    right = right.Substring(1);
                }
                if (wrapRight && !MatchesTermPattern(right))
                {
                    right = StringTable.GetString350() + right + StringTable.GetString164();
                }
            }
            // The sign goes before both sides. A leading PlusSymbol or NoneSymbol left over, for
            // example from an empty left plus a separator, is then cut off.
            string result = sign + left + right;
            if (result.Length > 0)
            {
                if ((result.Substring(0, 1) == MathHelpers.PlusSymbol) || (result.Substring(0, 1) == MathHelpers.NoneSymbol))
                {
                    result = result.Substring(1);
                }
            }
            return result;
        }

        /// <summary>
        /// Only the item passes through MarkupBuilder.ReplaceWithValue with CellSpacerMarkup; the
        /// prefix is attached to the result unchanged.
        /// </summary>
        public static List<string> PrefixEach(string prefix, List<string> items)
        {
            List<string> result = new List<string>();
            foreach (string item in items)
            {
                result.Add(prefix + MarkupBuilder.ReplaceWithValue(item, MarkupBuilder.CellSpacerMarkup));
            }
            return result;
        }

        /// <summary>
        /// Builds the step list for a whole expression and changes the expression in place through
        /// FlattenTerms, CombineLikeTerms and RemoveZeroTerms.
        /// </summary>
        private static List<string> ExpandExpression(Expression2 expression)
        {
            List<string> steps = new List<string>();
            string original = expression.ToString();
            int count;
            string current;
            string cleaned;
            // An expression without variables is evaluated through a fresh Expression2 built from
            // its text. That object's Context.Lines becomes the step list, replacing the list
            // built so far.
            if (expression.GetVariableNames().Count == 0)
            {
                steps.Add(original);
                Expression2 constant = new Expression2(expression.ToString(), true, null, null, false, false, false, StringTable.GetString4());
                constant.Evaluate(null);
                steps = constant.Context.Lines;
                // The expression itself is then evaluated with Context.IsEnabled switched off, and
                // the earlier flag value is put back afterwards. The flag is therefore the same on
                // return as on entry.
                bool wasEnabled = expression.Context.IsEnabled;
                expression.Context.IsEnabled = false;
                expression.Evaluate(null);
                expression.Context.IsEnabled = wasEnabled;
                return steps;
            }
            // The GetString3 seed gives the first CombineExpansions a non-empty left side. The
            // first term's steps are then joined onto it rather than returned as the same list
            // instance.
            steps.Add(StringTable.GetString3());
            count = expression.ItemCount();
            for (int i = 0; i < count; i++)
            {
                // Passing the item count as siblingCount lets ExpandTerm wrap a term that holds a
                // nested expression when other terms sit beside it. Because joinType is
                // Expression2, the terms are joined additively through JoinTerms.
                List<string> termSteps = ExpandTerm(expression.Items[i], count);
                steps = CombineExpansions(steps, termSteps, typeof(Expression2));
            }
            // The untouched text goes first when no step already equals it. Joining it with the
            // GetString3 value runs it through JoinTerms' leading-sign cleanup.
            if (!steps.Contains(original))
            {
                steps.Insert(0, JoinTerms(original, StringTable.GetString3()));
            }
            // The four rewrites run in this fixed order: flatten, combine like terms, flatten
            // again, remove zero terms. Each snapshot is appended only when it is new, so a
            // rewrite that changes nothing adds no line.
            expression.FlattenTerms();
            current = expression.ToString();
            if (!steps.Contains(current))
            {
                steps.Add(JoinTerms(current, StringTable.GetString3()));
            }
            expression.CombineLikeTerms();
            current = expression.ToString();
            if (!steps.Contains(current))
            {
                steps.Add(JoinTerms(current, StringTable.GetString3()));
            }
            expression.FlattenTerms();
            current = expression.ToString();
            if (!steps.Contains(current))
            {
                steps.Add(JoinTerms(current, StringTable.GetString3()));
            }
            expression.RemoveZeroTerms();
            cleaned = expression.ToString();
            if (!steps.Contains(cleaned))
            {
                steps.Add(JoinTerms(cleaned, StringTable.GetString3()));
            }
            // A final normalizing pass can merge steps that differ only in the replaced sequences.
            steps = NormalizeTerms(steps);
            return steps;
        }

        /// <summary>
        /// Builds the step list for one term and rewrites the term in place. The term is
        /// partitioned into groups, each group is collected, the term is rebuilt from the results,
        /// and then substitution, simplification, factorization and expansion run. Snapshots of the
        /// original and the regrouped text are inserted near the front when missing.
        /// </summary>
        private static List<string> ExpandTerm(Expression3 term, int siblingCount = 1, int depth = 0)
        {
            List<string> steps = new List<string>();
            steps.Add(StringTable.GetString3());
            string original = term.ToString();
            term.ExpandNested();
            term.SimplifyExponents();
            int count = term.TermCount();
            string sign = term.Sign2();
            // Each group keeps five parallel lists. The same index across the lists describes one
            // item: its value, kind, connector, factor and exponent.
            List<object> numberValues = new List<object>();
            List<Expression3.TermItemType> numberKinds = new List<Expression3.TermItemType>();
            List<Expression3.TermItemConnector> numberConnectors = new List<Expression3.TermItemConnector>();
            List<Expression2> numberFactors = new List<Expression2>();
            List<Expression2> numberExponents = new List<Expression2>();
            List<object> unknownValues = new List<object>();
            List<Expression3.TermItemType> unknownKinds = new List<Expression3.TermItemType>();
            List<Expression3.TermItemConnector> unknownConnectors = new List<Expression3.TermItemConnector>();
            List<Expression2> unknownFactors = new List<Expression2>();
            List<Expression2> unknownExponents = new List<Expression2>();
            List<object> otherValues = new List<object>();
            List<Expression3.TermItemType> otherKinds = new List<Expression3.TermItemType>();
            List<Expression3.TermItemConnector> otherConnectors = new List<Expression3.TermItemConnector>();
            List<Expression2> otherFactors = new List<Expression2>();
            List<Expression2> otherExponents = new List<Expression2>();
            List<object> expressionValues = new List<object>();
            List<Expression3.TermItemType> expressionKinds = new List<Expression3.TermItemType>();
            List<Expression3.TermItemConnector> expressionConnectors = new List<Expression3.TermItemConnector>();
            List<Expression2> expressionFactors = new List<Expression2>();
            List<Expression2> expressionExponents = new List<Expression2>();
            string regrouped;
            bool hasNumbers;
            Dictionary<string, object> numbers, unknowns, operations, expressions, merged;
            string simplified;
            int stepCount;
            // Partition loop. An item whose kind is in NumericKinds, or is UNKNOWN, or is
            // EXPRESSION has its own group. Every other kind goes to the other-operations group.
            for (int i = 0; i < count; i++)
            {
                Expression3.TermItemType kind = term.Kinds2()[i];
                object value = term.Values2()[i];
                Expression2 factor = term.Factors2()[i];
                Expression2 exponent = term.Exponents2()[i];
                Expression3.TermItemConnector connector = term.Connectors2()[i];
                if (Expression3.NumericKinds.Contains(kind))
                {
                    numberValues.Add(value);
                    numberFactors.Add(factor);
                    numberKinds.Add(kind);
                    numberExponents.Add(exponent);
                    numberConnectors.Add(connector);
                }
                else if (kind == Expression3.TermItemType.UNKNOWN)
                {
                    unknownValues.Add(value);
                    unknownFactors.Add(factor);
                    unknownKinds.Add(kind);
                    unknownExponents.Add(exponent);
                    unknownConnectors.Add(connector);
                }
                else if (kind == Expression3.TermItemType.EXPRESSION)
                {
                    // A nested expression stays a single item unless its factor is a single
                    // constant of kind INTEGER.
                    if ((factor == null) || !factor.IsSingleConstant() || (Expression3.KindOf(factor.SingleConstantValue()) != Expression3.TermItemType.INTEGER))
                    {
                        expressionValues.Add(value);
                        expressionFactors.Add(factor);
                        expressionKinds.Add(kind);
                        expressionExponents.Add(exponent);
                        expressionConnectors.Add(connector);
                    }
                    else
                    {
                        // An integer factor n becomes |n| separate copies of the expression, each
                        // with no factor and a cloned exponent. A negative n also passes the
                        // connector through Expression3.Invert. For example, a factor of 3 yields
                        // three copies, and a factor of 0 yields none, so the item disappears.
                        int repeat = Convert.ToInt32(factor.SingleConstantValue());
                        if (repeat < 0)
                        {
                            connector = Expression3.Invert(connector);
                            repeat = Math.Abs(repeat);
                        }
                        for (int j = 0; j < repeat; j++)
                        {
                            Expression2 copy = ((Expression2)value).Clone();
                            Expression2 exponentCopy = null;
                            if (exponent != null)
                            {
                                exponentCopy = exponent.Clone();
                            }
                            expressionValues.Add(copy);
                            expressionFactors.Add(null);
                            expressionKinds.Add(kind);
                            expressionExponents.Add(exponentCopy);
                            expressionConnectors.Add(connector);
                        }
                    }
                }
                else
                {
                    otherValues.Add(value);
                    otherFactors.Add(factor);
                    otherKinds.Add(kind);
                    otherExponents.Add(exponent);
                    otherConnectors.Add(connector);
                }
            }
            // The term is rebuilt in the order numbers, unknowns, expressions, others. Its text at
            // this point is kept as the regrouped snapshot.
            term.ClearTerms();
            term.AppendLists(numberValues, numberKinds, numberFactors, numberExponents, numberConnectors);
            term.AppendLists(unknownValues, unknownKinds, unknownFactors, unknownExponents, unknownConnectors);
            term.AppendLists(expressionValues, expressionKinds, expressionFactors, expressionExponents, expressionConnectors);
            term.AppendLists(otherValues, otherKinds, otherFactors, otherExponents, otherConnectors);
            regrouped = term.ToString();
            // This flag tells CollectUnknowns whether a number already leads the term. Only when
            // none does can a leading division get an inserted 1 in front.
            hasNumbers = numberValues.Count > 0;
            numbers = CollectNumbers(numberValues, numberKinds, numberConnectors, numberFactors, numberExponents, term, 0);
            unknowns = CollectUnknowns(unknownValues, unknownKinds, unknownConnectors, unknownFactors, unknownExponents, term, 0, hasNumbers);
            operations = CollectOperations(otherValues, otherKinds, otherConnectors, otherFactors, otherExponents, term, 0);
            expressions = CollectExpressions(expressionValues, expressionKinds, expressionConnectors, expressionFactors, expressionExponents, term, 0);
            // Nested expressions are not merged here; they are combined with the merged result in
            // the branch below.
            merged = MergeResults(numbers, unknowns, operations);
            // Three cases follow: only non-expression groups, only expression groups, or both. In
            // the first two cases the term is rebuilt from that one dictionary and its steps are
            // used directly.
            if ((merged.Count > 0) && (expressions.Count == 0))
            {
                steps = (List<string>)merged[StringTable.GetString297()];
                term.ClearTerms();
                term.InsertSerialized(0, merged);
            }
            else if ((expressions.Count > 0) && (merged.Count == 0))
            {
                steps = (List<string>)expressions[StringTable.GetString297()];
                term.ClearTerms();
                term.InsertSerialized(0, expressions);
            }
            else
            {
                // Steps of both parts are joined multiplicatively, with wrapRight so that the
                // expression text is parenthesised with the GetString350 and GetString164 strings
                // unless it already matches TermPattern.
                steps = CombineExpansions((List<string>)merged[StringTable.GetString297()], (List<string>)expressions[StringTable.GetString297()], typeof(Expression3), false, true);
                List<Expression3.TermItemConnector> connectorList = (List<Expression3.TermItemConnector>)expressions[StringTable.GetString491()];
                List<Expression2> factorList = (List<Expression2>)expressions[StringTable.GetString492()];
                List<object> valueList = (List<object>)expressions[StringTable.GetString493()];
                // When the first expression group is multiplied and has no factor, the merged
                // numbers, unknowns and operations become one Expression3 multiplier.
                // ReplaceTerm(multiplier, -1) builds the product from that multiplier and the
                // expression, its rendered steps are appended, and the term is rebuilt from the
                // expressions dictionary alone.
                if ((connectorList[0] != Expression3.TermItemConnector.DIVIDE) && (factorList[0] == null))
                {
                    Expression3 multiplier = new Expression3(merged, null, term.Owner);
                    Expression2 product = ((Expression2)valueList[0]).ReplaceTerm(multiplier, -1);
                    List<string> productSteps = product.Render(null, null);
                    steps.AddRange(productSteps);
                    valueList[0] = product;
                    expressions[StringTable.GetString493()] = valueList;
                    term.ClearTerms();
                    term.InsertSerialized(0, expressions);
                }
                else
                {
                    // Otherwise the merged part is placed first and the expression groups are
                    // appended after it unchanged.
                    term.ClearTerms();
                    term.InsertSerialized(0, merged);
                    term.AppendSerialized(expressions);
                }
            }
            // A term that is now a single nested expression with one item is replaced by that
            // item's own contents, joined with TIMES.
            if ((term.TermCount() == 1) && (term.Kinds2()[0] == Expression3.TermItemType.EXPRESSION) && (((Expression2)term.Values2()[0]).ItemCount() == 1))
            {
                Expression3 inner = ((Expression2)term.Values2()[0]).GetItems()[0];
                term.ClearTerms();
                term.AppendTerms(inner, Expression3.TermItemConnector.TIMES);
            }
            // When the term sits among other terms and still holds an expression, the sign is
            // attached with wrapRight. The body is then parenthesised unless it already matches
            // TermPattern.
            if ((siblingCount > 1) && term.HasExpression())
            {
                steps = PrependAndExpand(sign, steps, typeof(Expression3), false, true);
            }
            else
            {
                steps = PrependAndExpand(sign, steps, typeof(Expression3));
            }
            // RunRule steps are added only when SubstituteAll reports true; SimplifyAll and
            // Factorize steps are always appended.
            if (term.SubstituteAll())
            {
                steps.AddRange(term.RunRule(null, null));
            }
            steps.AddRange(term.SimplifyAll());
            steps.AddRange(term.Factorize());
            // The original text goes to index 0 and the regrouped text to index 1, each only when
            // absent. Index 1 is used even when the original was already present somewhere else in
            // the list.
            if (!steps.Contains(original))
            {
                steps.Insert(0, JoinSignedTerms(StringTable.GetString3(), original));
            }
            if (!steps.Contains(regrouped))
            {
                steps.Insert(1, JoinSignedTerms(StringTable.GetString3(), regrouped));
            }
            // An expansion is kept only when it returns exactly one term; otherwise the current
            // term continues unchanged.
            if (term.HasExpression())
            {
                List<Expression3> expanded = term.Expand();
                if (expanded.Count == 1)
                {
                    term = expanded[0];
                }
            }
            term.Simplify();
            simplified = term.ToString();
            if (!steps.Contains(simplified))
            {
                steps.Add(JoinSignedTerms(StringTable.GetString3(), simplified));
            }
            stepCount = steps.Count;
            // When the last step equals the first, everything after the first is removed, because
            // the steps ended where they started. For example, [x, y, x] becomes [x].
            if ((stepCount > 1) && (steps[stepCount - 1] == steps[0]))
            {
                steps.RemoveRange(1, stepCount - 1);
            }
            steps = NormalizeTerms(steps);
            return steps;
        }

        /// <summary>
        /// Applies three fixed table replacements to every step and keeps only the first copy of
        /// each resulting string, preserving order.
        /// </summary>
        public static List<string> NormalizeTerms(List<string> steps)
        {
            List<string> result = new List<string>();
            foreach (string step in steps)
            {
                string normalized = step.Replace(StringTable.GetString487(), StringTable.GetString24()).Replace(StringTable.GetString488(), StringTable.GetString29()).Replace(StringTable.GetString495(), StringTable.GetString5());
                if (!result.Contains(normalized))
                {
                    result.Add(normalized);
                }
            }
            return result;
        }

        /// <summary>
        /// Concatenates the parallel lists of each non-null, non-empty dictionary in argument order
        /// and joins their steps multiplicatively. The dictionary keys used are the GetString493
        /// values, GetString494 kinds, GetString491 connectors, GetString492 factors, GetString150
        /// exponents and GetString297 steps.
        /// </summary>
        private static Dictionary<string, object> MergeResults(params Dictionary<string, object>[] results)
        {
            List<object> values = new List<object>();
            List<Expression3.TermItemType> kinds = new List<Expression3.TermItemType>();
            List<Expression3.TermItemConnector> connectors = new List<Expression3.TermItemConnector>();
            List<Expression2> factors = new List<Expression2>();
            List<Expression2> exponents = new List<Expression2>();
            List<string> steps = new List<string>();
            steps.Add(StringTable.GetString3());
            int termTotal = 0;
            foreach (Dictionary<string, object> result in results)
            {
                if ((result != null) && (result.Count != 0))
                {
                    List<Expression3.TermItemConnector> resultConnectors = (List<Expression3.TermItemConnector>)result[StringTable.GetString491()];
                    if (resultConnectors.Count > 0)
                    {
                        // Each group's first connector is passed through ResolveConnector with the
                        // number of items merged so far. For example, after two number items the
                        // unknowns' first connector is resolved with 2, and the first group gets
                        // 0. The input's connector list is changed in place.
                        resultConnectors[0] = Expression3.ResolveConnector(resultConnectors[0], termTotal);
                    }
                    values.AddRange((List<object>)result[StringTable.GetString493()]);
                    kinds.AddRange((List<Expression3.TermItemType>)result[StringTable.GetString494()]);
                    connectors.AddRange(resultConnectors);
                    factors.AddRange((List<Expression2>)result[StringTable.GetString492()]);
                    exponents.AddRange((List<Expression2>)result[StringTable.GetString150()]);
                    steps = CombineExpansions(steps, (List<string>)result[StringTable.GetString297()], typeof(Expression3));
                    termTotal += resultConnectors.Count;
                }
            }
            Dictionary<string, object> merged = new Dictionary<string, object>();
            // With no items from any group, an empty dictionary is returned, and ExpandTerm then
            // treats this side as absent.
            if (termTotal == 0)
            {
                return merged;
            }
            merged[StringTable.GetString493()] = values;
            merged[StringTable.GetString494()] = kinds;
            merged[StringTable.GetString491()] = connectors;
            merged[StringTable.GetString492()] = factors;
            merged[StringTable.GetString150()] = exponents;
            merged[StringTable.GetString297()] = steps;
            return merged;
        }

        /// <summary>
        /// Collects nested expressions into two slots that start as Expression2 built from
        /// GetString14. Slot 0 gathers multiplied expressions and slot 1 divided ones. Items
        /// without a factor, or with a constant factor of 1, are folded into a slot. Items with
        /// another factor are grouped with equal values from index 1 on, and their factors are
        /// combined.
        /// </summary>
        private static Dictionary<string, object> CollectExpressions(List<object> values, List<Expression3.TermItemType> kinds, List<Expression3.TermItemConnector> connectors, List<Expression2> factors, List<Expression2> exponents, Expression3 owner, int depth)
        {
            List<string> steps = new List<string>();
            List<object> groupValues = new List<object>();
            List<Expression3.TermItemType> groupKinds = new List<Expression3.TermItemType>();
            List<Expression3.TermItemConnector> groupConnectors = new List<Expression3.TermItemConnector>();
            List<Expression2> groupFactors = new List<Expression2>();
            List<Expression2> groupExponents = new List<Expression2>();
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (values.Count == 0)
            {
                return result;
            }
            groupValues.Add(new Expression2(StringTable.GetString14(), null));
            groupKinds.Add(Expression3.TermItemType.EXPRESSION);
            groupFactors.Add(null);
            groupExponents.Add(null);
            groupConnectors.Add(Expression3.TermItemConnector.TIMES);
            groupValues.Add(new Expression2(StringTable.GetString14(), null));
            groupKinds.Add(Expression3.TermItemType.EXPRESSION);
            groupFactors.Add(null);
            groupExponents.Add(null);
            groupConnectors.Add(Expression3.TermItemConnector.DIVIDE);
            int count = values.Count;
            int multiplierCount = 0;
            int divisorCount = 0;
            Expression3 partial = null;
            int divisorIndex;
            List<Expression3> expanded;
            List<string> factorSteps;
            List<string> factorLine;
            int groupCount;
            for (int i = 0; i < count; i++)
            {
                List<string> line = new List<string>();
                List<string> multiplierSteps = new List<string>();
                List<string> divisorSteps = new List<string>();
                // Number of items after this one, used to show the part of the term not yet
                // processed.
                int remaining = count - i - 1;
                Expression3.TermItemType kind = kinds[i];
                Expression2 value = (Expression2)values[i];
                Expression2 factor = factors[i];
                Expression2 exponent = exponents[i];
                Expression3.TermItemConnector connector = connectors[i];
                bool handled = false;
                if ((factor == null) || (factor.IsSingleConstant() && (factor.SingleConstantValue() == 1.0)))
                {
                    // Dividing by a constant expression becomes multiplying by its reciprocal. For
                    // example, dividing by a constant 4 becomes multiplying by 0.25, so the item
                    // lands in slot 0.
                    if ((connector == Expression3.TermItemConnector.DIVIDE) && value.IsSingleConstant())
                    {
                        connector = Expression3.TermItemConnector.TIMES;
                        value = new Expression2((1.0 / value.SingleConstantValue()).ToString(), value.Context);
                    }
                    if (connector != Expression3.TermItemConnector.DIVIDE)
                    {
                        // The first multiplier replaces the seed. Later multipliers are combined
                        // into the slot with ReplaceTermWith(value, -1, true), and the slot's
                        // rendering becomes this item's steps.
                        if (multiplierCount == 0)
                        {
                            groupValues[0] = value;
                        }
                        else
                        {
                            groupValues[0] = ((Expression2)groupValues[0]).ReplaceTermWith(value, -1, true);
                        }
                        multiplierSteps = ((Expression2)groupValues[0]).Render(null, null);
                        multiplierCount++;
                    }
                    else
                    {
                        if (divisorCount == 0)
                        {
                            groupValues[1] = value;
                        }
                        else
                        {
                            groupValues[1] = ((Expression2)groupValues[1]).ReplaceTermWith(value, -1, true);
                        }
                        divisorSteps = ((Expression2)groupValues[1]).Render(null, null);
                        // Divisor steps get the GetString496 string in front through a signed,
                        // right-wrapped join.
                        divisorSteps = PrependAndExpand(StringTable.GetString496(), divisorSteps, typeof(Expression3), false, true);
                        divisorCount++;
                    }
                    List<string> multiplierPart = new List<string>();
                    List<string> divisorPart = new List<string>();
                    List<string> groupPart = new List<string>();
                    List<string> remainingPart = new List<string>();
                    // Each line shows the multiplier slot (its fresh steps, or else its current
                    // text) followed by the divisor slot, any grouped extras past index 1, and the
                    // items still to come. All parts are joined with wrapLeft.
                    if (multiplierSteps.Count > 0)
                    {
                        multiplierPart = multiplierSteps;
                    }
                    else
                    {
                        partial = new Expression3(groupValues.GetRange(0, 1), groupKinds.GetRange(0, 1), groupFactors.GetRange(0, 1), groupExponents.GetRange(0, 1), groupConnectors.GetRange(0, 1), owner.Sign2());
                        multiplierPart.Add(partial.ToString());
                    }
                    // With no multiplier yet, the line stays empty, so CombineExpansions returns
                    // the divisor part and the line starts with it.
                    if (multiplierCount > 0)
                    {
                        line = multiplierPart;
                    }
                    if (divisorSteps.Count > 0)
                    {
                        divisorPart = divisorSteps;
                    }
                    else
                    {
                        partial = new Expression3(groupValues.GetRange(1, 1), groupKinds.GetRange(1, 1), groupFactors.GetRange(1, 1), groupExponents.GetRange(1, 1), groupConnectors.GetRange(1, 1));
                        divisorPart.Add(partial.ToString());
                    }
                    if (divisorCount > 0)
                    {
                        line = CombineExpansions(line, divisorPart, typeof(Expression3), true, false);
                    }
                    if (groupValues.Count > 2)
                    {
                        int extra = groupValues.Count - 2;
                        partial = new Expression3(groupValues.GetRange(2, extra), groupKinds.GetRange(2, extra), groupFactors.GetRange(2, extra), groupExponents.GetRange(2, extra), groupConnectors.GetRange(2, extra));
                        groupPart.Add(partial.ToString());
                        line = CombineExpansions(line, groupPart, typeof(Expression3), true, false);
                    }
                    if (remaining > 0)
                    {
                        partial = new Expression3(values.GetRange(i + 1, remaining), kinds.GetRange(i + 1, remaining), factors.GetRange(i + 1, remaining), exponents.GetRange(i + 1, remaining), connectors.GetRange(i + 1, remaining));
                        remainingPart.Add(partial.ToString());
                        line = CombineExpansions(line, remainingPart, typeof(Expression3), true, false);
                    }
                    steps.AddRange(line);
                    handled = true;
                }
                if (!handled)
                {
                    int groupSize = groupValues.Count;
                    bool isNew = true;
                    // The search starts at index 1, so slot 0 is never compared. An equal value
                    // has its factor combined with the new one and its connector reset to TIMES.
                    for (int j = 1; j < groupSize; j++)
                    {
                        if (value.Equals((Expression2)groupValues[j]))
                        {
                            groupFactors[j] = CombineFactors(groupFactors[j], factor, groupConnectors[j], connector, owner);
                            groupConnectors[j] = Expression3.TermItemConnector.TIMES;
                            isNew = false;
                            break;
                        }
                    }
                    if (isNew)
                    {
                        value.Render(null, null);
                        groupValues.Add(value);
                        groupFactors.Add(factor);
                        groupKinds.Add(kind);
                        groupConnectors.Add(connector);
                        groupExponents.Add(exponent);
                    }
                }
            }
            // Unused slots are removed here. Dropping slot 0 shifts the divisor slot to index 0,
            // which is why divisorIndex is decremented. For example, with no multipliers and two
            // divisors, only the divisor slot remains, at index 0.
            divisorIndex = 1;
            if (multiplierCount == 0)
            {
                groupValues.RemoveAt(0);
                groupKinds.RemoveAt(0);
                groupExponents.RemoveAt(0);
                groupFactors.RemoveAt(0);
                groupConnectors.RemoveAt(0);
                divisorIndex--;
            }
            if (divisorCount == 0)
            {
                groupValues.RemoveAt(divisorIndex);
                groupKinds.RemoveAt(divisorIndex);
                groupExponents.RemoveAt(divisorIndex);
                groupFactors.RemoveAt(divisorIndex);
                groupConnectors.RemoveAt(divisorIndex);
            }
            partial = new Expression3(groupValues, groupKinds, groupFactors, groupExponents, groupConnectors);
            // The summary line uses the expanded form when Expand yields a single term, and the
            // unexpanded group otherwise.
            expanded = partial.Expand();
            if (expanded.Count == 1)
            {
                steps.Add(JoinSignedTerms(StringTable.GetString3(), expanded[0].ToString()));
            }
            else
            {
                steps.Add(JoinSignedTerms(StringTable.GetString3(), partial.ToString()));
            }
            factorSteps = new List<string>();
            factorLine = new List<string>();
            factorLine.Add(StringTable.GetString3());
            groupCount = groupFactors.Count;
            // Factors that are exactly a constant 1 are cleared to null. Each other factor is
            // rendered and shown between the items before it and after it. Earlier factors are
            // already cleared when the before part is built, while the after part still holds
            // uncleared ones.
            for (int i = 0; i < groupCount; i++)
            {
                Expression2 groupFactor = groupFactors[i];
                if ((groupFactor != null) && groupFactor.IsSingleConstant() && (groupFactor.SingleConstantValue() == 1.0))
                {
                    groupFactors[i] = null;
                }
                else if (groupFactor != null)
                {
                    factorSteps = groupFactor.Render(null, null);
                    List<string> before = new List<string>();
                    List<string> after = new List<string>();
                    factorLine = new List<string>();
                    if (i > 0)
                    {
                        partial = new Expression3(groupValues.GetRange(0, i), groupKinds.GetRange(0, i), groupFactors.GetRange(0, i), groupExponents.GetRange(0, i), groupConnectors.GetRange(0, i));
                        before.Add(partial.ToString());
                        factorLine = before;
                    }
                    // The marker tells the joins how the factor is attached: ZeroSymbol for a
                    // divided item, NoneSymbol otherwise. For expressions the value is also
                    // wrapped in the GetString350 and GetString164 strings.
                    string marker = MathHelpers.NoneSymbol;
                    if (groupConnectors[i] == Expression3.TermItemConnector.DIVIDE)
                    {
                        marker = MathHelpers.ZeroSymbol;
                    }
                    factorLine = CombineExpansions(factorLine, PrefixEach(marker + StringTable.GetString350() + groupValues[i].ToString() + StringTable.GetString164(), factorSteps), typeof(Expression3), false, false);
                    if (i < groupCount - 1)
                    {
                        int rest = groupCount - i - 1;
                        partial = new Expression3(groupValues.GetRange(i + 1, rest), groupKinds.GetRange(i + 1, rest), groupFactors.GetRange(i + 1, rest), groupExponents.GetRange(i + 1, rest), groupConnectors.GetRange(i + 1, rest));
                        after.Add(partial.ToString());
                        factorLine = CombineExpansions(factorLine, after, typeof(Expression3), false, false);
                    }
                    steps.AddRange(factorLine);
                }
            }
            result[StringTable.GetString493()] = groupValues;
            result[StringTable.GetString494()] = groupKinds;
            result[StringTable.GetString491()] = groupConnectors;
            result[StringTable.GetString492()] = groupFactors;
            result[StringTable.GetString150()] = groupExponents;
            result[StringTable.GetString297()] = steps;
            return result;
        }

        /// <summary>
        /// Collects numeric items. Slot 0 is a running product that starts at 1 with connector
        /// NONE. Items with no factor or a constant factor are folded into it, a constant factor
        /// acting as a power: 2 with factor 3 contributes 8. Other items are grouped by numeric
        /// value and their factors are combined.
        /// </summary>
        private static Dictionary<string, object> CollectNumbers(List<object> values, List<Expression3.TermItemType> kinds, List<Expression3.TermItemConnector> connectors, List<Expression2> factors, List<Expression2> exponents, Expression3 owner, int depth)
        {
            List<string> steps = new List<string>();
            List<object> groupValues = new List<object>();
            List<Expression3.TermItemType> groupKinds = new List<Expression3.TermItemType>();
            List<Expression3.TermItemConnector> groupConnectors = new List<Expression3.TermItemConnector>();
            List<Expression2> groupFactors = new List<Expression2>();
            List<Expression2> groupExponents = new List<Expression2>();
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (values.Count == 0)
            {
                return result;
            }
            groupValues.Add(1);
            groupKinds.Add(Expression3.TermItemType.INTEGER);
            groupFactors.Add(null);
            groupExponents.Add(null);
            groupConnectors.Add(Expression3.TermItemConnector.NONE);
            int constantCount = 0;
            int count;
            Expression3 partial;
            List<string> factorSteps, factorLine;
            int groupCount;
            count = values.Count;
            for (int i = 0; i < count; i++)
            {
                Expression3.TermItemType kind = kinds[i];
                object value = values[i];
                Expression2 factor = factors[i];
                Expression2 exponent = exponents[i];
                Expression3.TermItemConnector connector = connectors[i];
                bool handled = false;
                // The value must be convertible to double. Raising to the factor happens only when
                // the factor is a single constant.
                double number = Convert.ToDouble(value);
                if ((factor != null) && factor.IsSingleConstant())
                {
                    number = Math.Pow(number, factor.SingleConstantValue());
                }
                if ((factor == null) || factor.IsSingleConstant())
                {
                    // NONE and TIMES multiply and every other connector divides. For example, 2
                    // and 3 multiplied and 4 divided give 1 × 2 × 3 / 4 = 1.5.
                    if ((connector == Expression3.TermItemConnector.NONE) || (connector == Expression3.TermItemConnector.TIMES))
                    {
                        double product = Convert.ToDouble(groupValues[0]) * number;
                        groupValues[0] = product;
                        // The stored value is rounded to MathHelpers.Precision only when rounding
                        // changes its nearest whole value. Values outside the Int32 range and the
                        // infinity from dividing by 0 are compared as doubles.
                        if (Math.Round(product) != Math.Round(Math.Round(product, MathHelpers.Precision)))
                        {
                            groupValues[0] = Math.Round(product, MathHelpers.Precision);
                        }
                    }
                    else
                    {
                        double quotient = Convert.ToDouble(groupValues[0]) / number;
                        groupValues[0] = quotient;
                        if (Math.Round(quotient) != Math.Round(Math.Round(quotient, MathHelpers.Precision)))
                        {
                            groupValues[0] = Math.Round(quotient, MathHelpers.Precision);
                        }
                    }
                    constantCount++;
                    handled = true;
                }
                if (!handled)
                {
                    int groupSize = groupValues.Count;
                    bool isNew = true;
                    // The search skips slot 0, the running product, and compares the raw number
                    // with each grouped value as doubles.
                    for (int j = 1; j < groupSize; j++)
                    {
                        if (number == Convert.ToDouble(groupValues[j]))
                        {
                            groupFactors[j] = CombineFactors(groupFactors[j], factor, groupConnectors[j], connector, owner);
                            groupConnectors[j] = Expression3.TermItemConnector.TIMES;
                            isNew = false;
                            break;
                        }
                    }
                    if (isNew)
                    {
                        groupValues.Add(value);
                        groupFactors.Add(factor);
                        groupKinds.Add(kind);
                        groupConnectors.Add(connector);
                        groupExponents.Add(exponent);
                    }
                }
            }
            // The starting 1 is dropped only when no constant was folded and the first kept entry
            // is not divided, so a leading division keeps its 1 as numerator.
            if ((constantCount == 0) && (groupValues.Count > 1) && (groupConnectors[1] != Expression3.TermItemConnector.DIVIDE))
            {
                groupValues.RemoveAt(0);
                groupFactors.RemoveAt(0);
                groupKinds.RemoveAt(0);
                groupConnectors.RemoveAt(0);
                groupExponents.RemoveAt(0);
            }
            // The summary line shows the collected numbers as one term after any leading 1 has
            // been removed.
            partial = new Expression3(groupValues, groupKinds, groupFactors, groupExponents, groupConnectors);
            steps.Add(JoinSignedTerms(StringTable.GetString3(), partial.ToString()));
            factorSteps = new List<string>();
            factorLine = new List<string>();
            factorLine.Add(StringTable.GetString3());
            groupCount = groupFactors.Count;
            for (int i = 0; i < groupCount; i++)
            {
                Expression2 groupFactor = groupFactors[i];
                if ((groupFactor != null) && groupFactor.IsSingleConstant() && (groupFactor.SingleConstantValue() == 1.0))
                {
                    groupFactors[i] = null;
                }
                else if (groupFactor != null)
                {
                    factorSteps = groupFactor.Render(null, null);
                    List<string> before = new List<string>();
                    List<string> after = new List<string>();
                    factorLine = new List<string>();
                    if (i > 0)
                    {
                        partial = new Expression3(groupValues.GetRange(0, i), groupKinds.GetRange(0, i), groupFactors.GetRange(0, i), groupExponents.GetRange(0, i), groupConnectors.GetRange(0, i));
                        before.Add(partial.ToString());
                        factorLine = before;
                    }
                    string marker = MathHelpers.NoneSymbol;
                    if (groupConnectors[i] == Expression3.TermItemConnector.DIVIDE)
                    {
                        marker = MathHelpers.ZeroSymbol;
                    }
                    factorLine = CombineExpansions(factorLine, PrefixEach(marker + groupValues[i].ToString(), factorSteps), typeof(Expression3), false, false);
                    if (i < groupCount - 1)
                    {
                        int rest = groupCount - i - 1;
                        partial = new Expression3(groupValues.GetRange(i + 1, rest), groupKinds.GetRange(i + 1, rest), groupFactors.GetRange(i + 1, rest), groupExponents.GetRange(i + 1, rest), groupConnectors.GetRange(i + 1, rest));
                        after.Add(partial.ToString());
                        factorLine = CombineExpansions(factorLine, after, typeof(Expression3), false, false);
                    }
                    steps.AddRange(factorLine);
                }
            }
            result = new Dictionary<string, object>();
            result[StringTable.GetString493()] = groupValues;
            result[StringTable.GetString494()] = groupKinds;
            result[StringTable.GetString491()] = groupConnectors;
            result[StringTable.GetString492()] = groupFactors;
            result[StringTable.GetString150()] = groupExponents;
            result[StringTable.GetString297()] = steps;
            return result;
        }

        /// <summary>
        /// Groups unknown items by value.Equals, with no seed slot, so the first distinct value
        /// sits at index 0. A repeated value has its factor combined with the earlier one and its
        /// connector set to TIMES.
        /// </summary>
        private static Dictionary<string, object> CollectUnknowns(List<object> values, List<Expression3.TermItemType> kinds, List<Expression3.TermItemConnector> connectors, List<Expression2> factors, List<Expression2> exponents, Expression3 owner, int depth, bool hasLeadingNumber = true)
        {
            List<string> steps = new List<string>();
            List<object> groupValues = new List<object>();
            List<Expression3.TermItemType> groupKinds = new List<Expression3.TermItemType>();
            List<Expression3.TermItemConnector> groupConnectors = new List<Expression3.TermItemConnector>();
            List<Expression2> groupFactors = new List<Expression2>();
            List<Expression2> groupExponents = new List<Expression2>();
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (values.Count == 0)
            {
                return result;
            }
            Expression3 partial = null;
            List<string> factorSteps = new List<string>();
            List<string> line = new List<string>();
            int count, groupCount;
            count = values.Count;
            for (int i = 0; i < count; i++)
            {
                Expression3.TermItemType kind = kinds[i];
                object value = values[i];
                Expression2 factor = factors[i];
                Expression2 exponent = exponents[i];
                Expression3.TermItemConnector connector = connectors[i];
                int groupSize = groupValues.Count;
                bool isNew = true;
                for (int j = 0; j < groupSize; j++)
                {
                    if (value.Equals(groupValues[j]))
                    {
                        groupFactors[j] = CombineFactors(groupFactors[j], factor, groupConnectors[j], connector, owner);
                        groupConnectors[j] = Expression3.TermItemConnector.TIMES;
                        isNew = false;
                        break;
                    }
                }
                if (isNew)
                {
                    groupValues.Add(value);
                    groupFactors.Add(factor);
                    groupKinds.Add(kind);
                    groupConnectors.Add(connector);
                    groupExponents.Add(exponent);
                }
            }
            // When the first group is divided and no numbers lead the term, 1 with connector NONE
            // is inserted so that the term reads as 1 divided by that unknown.
            if ((groupConnectors[0] == Expression3.TermItemConnector.DIVIDE) && !hasLeadingNumber)
            {
                groupValues.Insert(0, 1);
                groupFactors.Insert(0, null);
                groupKinds.Insert(0, Expression3.TermItemType.INTEGER);
                groupConnectors.Insert(0, Expression3.TermItemConnector.NONE);
                groupExponents.Insert(0, null);
            }
            partial = new Expression3(groupValues, groupKinds, groupFactors, groupExponents, groupConnectors);
            steps.Add(JoinSignedTerms(StringTable.GetString3(), partial.ToString()));
            factorSteps = new List<string>();
            line = new List<string>();
            line.Add(StringTable.GetString3());
            groupCount = groupFactors.Count;
            for (int i = 0; i < groupCount; i++)
            {
                Expression2 groupFactor = groupFactors[i];
                if ((groupFactor != null) && groupFactor.IsSingleConstant() && (groupFactor.SingleConstantValue() == 1.0))
                {
                    groupFactors[i] = null;
                }
                else if (groupFactor != null)
                {
                    // Each remaining factor is flattened in place before rendering, so the stored
                    // factor in the returned lists is the flattened one.
                    groupFactor.FlattenTerms();
                    factorSteps = groupFactor.Render(null, null);
                    line = new List<string>();
                    List<string> before = new List<string>();
                    List<string> after = new List<string>();
                    if (i > 0)
                    {
                        partial = new Expression3(groupValues.GetRange(0, i), groupKinds.GetRange(0, i), groupFactors.GetRange(0, i), groupExponents.GetRange(0, i), groupConnectors.GetRange(0, i));
                        before.Add(partial.ToString());
                        line = before;
                    }
                    string marker = MathHelpers.NoneSymbol;
                    if (groupConnectors[i] == Expression3.TermItemConnector.DIVIDE)
                    {
                        marker = MathHelpers.ZeroSymbol;
                    }
                    line = CombineExpansions(line, PrefixEach(marker + groupValues[i].ToString(), factorSteps), typeof(Expression3), false, false);
                    if (i < groupCount - 1)
                    {
                        int rest = groupCount - i - 1;
                        partial = new Expression3(groupValues.GetRange(i + 1, rest), groupKinds.GetRange(i + 1, rest), groupFactors.GetRange(i + 1, rest), groupExponents.GetRange(i + 1, rest), groupConnectors.GetRange(i + 1, rest));
                        after.Add(partial.ToString());
                        line = CombineExpansions(line, after, typeof(Expression3), false, false);
                    }
                    steps.AddRange(line);
                }
            }
            result[StringTable.GetString493()] = groupValues;
            result[StringTable.GetString494()] = groupKinds;
            result[StringTable.GetString491()] = groupConnectors;
            result[StringTable.GetString492()] = groupFactors;
            result[StringTable.GetString150()] = groupExponents;
            result[StringTable.GetString297()] = steps;
            return result;
        }

        /// <summary>
        /// Handles the remaining operations. Each item's own ExpandTerms steps are shown in
        /// context: preceding items, then this item with its factor text appended, then following
        /// items. After that the items are grouped like unknowns. ExpandTerm leaves
        /// hasLeadingNumber at true, so the 1 insertion below does not happen from that call.
        /// </summary>
        private static Dictionary<string, object> CollectOperations(List<object> values, List<Expression3.TermItemType> kinds, List<Expression3.TermItemConnector> connectors, List<Expression2> factors, List<Expression2> exponents, Expression3 owner, int depth, bool hasLeadingNumber = true)
        {
            List<string> steps = new List<string>();
            List<object> groupValues = new List<object>();
            List<Expression3.TermItemType> groupKinds = new List<Expression3.TermItemType>();
            List<Expression3.TermItemConnector> groupConnectors = new List<Expression3.TermItemConnector>();
            List<Expression2> groupFactors = new List<Expression2>();
            List<Expression2> groupExponents = new List<Expression2>();
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (values.Count == 0)
            {
                return result;
            }
            Expression3 partial = null;
            List<string> termSteps = new List<string>();
            List<string> line = new List<string>();
            int count, groupCount;
            count = values.Count;
            for (int i = 0; i < count; i++)
            {
                Expression3.TermItemType kind = kinds[i];
                object value = values[i];
                Expression2 factor = factors[i];
                Expression2 exponent = exponents[i];
                Expression3.TermItemConnector connector = connectors[i];
                line = new List<string>();
                // The value must be an Operation, because the partition in ExpandTerm puts every
                // unmatched kind here.
                termSteps = ((Operation)value).ExpandTerms(null, null);
                if (i > 0)
                {
                    partial = new Expression3(values.GetRange(0, i), kinds.GetRange(0, i), factors.GetRange(0, i), exponents.GetRange(0, i), connectors.GetRange(0, i));
                    line.Add(partial.ToString());
                }
                if (factor != null)
                {
                    List<string> marked = new List<string>();
                    termSteps.ForEach(step => marked.Add(step + MarkupBuilder.ReplaceWithValue(factor.ToString(), MarkupBuilder.CellSpacerMarkup)));
                    termSteps = marked;
                }
                if (connector == Expression3.TermItemConnector.DIVIDE)
                {
                    // A divided operation gets the GetString5 string in front of each of its steps
                    // before they are joined to the preceding items.
                    line = CombineExpansions(line, PrependAndExpand(StringTable.GetString5(), termSteps, typeof(Expression3), false, false), typeof(Expression3), false, false);
                }
                else
                {
                    line = CombineExpansions(line, termSteps, typeof(Expression3), false, false);
                }
                if (i < count - 1)
                {
                    int remaining = count - i - 1;
                    partial = new Expression3(values.GetRange(i + 1, remaining), kinds.GetRange(i + 1, remaining), factors.GetRange(i + 1, remaining), exponents.GetRange(i + 1, remaining), connectors.GetRange(i + 1, remaining));
                    // The rest of the term is attached to every line through ExpandSingle, so that
                    // text appears after each step.
                    line = ExpandSingle(line, partial.ToString(), typeof(Expression3), false, false);
                }
                steps.AddRange(line);
                int groupSize = groupValues.Count;
                bool isNew = true;
                for (int j = 0; j < groupSize; j++)
                {
                    // Grouping uses Operation.Equals. The context lines above were built from the
                    // ungrouped input lists, so they show every item as written.
                    if (((Operation)value).Equals((Operation)groupValues[j]))
                    {
                        groupFactors[j] = CombineFactors(groupFactors[j], factor, groupConnectors[j], connector, owner);
                        groupConnectors[j] = Expression3.TermItemConnector.TIMES;
                        isNew = false;
                        break;
                    }
                }
                if (isNew)
                {
                    groupValues.Add(value);
                    groupFactors.Add(factor);
                    groupKinds.Add(kind);
                    groupConnectors.Add(connector);
                    groupExponents.Add(exponent);
                }
            }
            if ((groupConnectors[0] == Expression3.TermItemConnector.DIVIDE) && !hasLeadingNumber)
            {
                groupValues.Insert(0, 1);
                groupFactors.Insert(0, null);
                groupKinds.Insert(0, Expression3.TermItemType.INTEGER);
                groupConnectors.Insert(0, Expression3.TermItemConnector.NONE);
                groupExponents.Insert(0, null);
            }
            partial = new Expression3(groupValues, groupKinds, groupFactors, groupExponents, groupConnectors);
            steps.Add(JoinSignedTerms(StringTable.GetString3(), partial.ToString()));
            line.Add(StringTable.GetString3());
            groupCount = groupFactors.Count;
            for (int i = 0; i < groupCount; i++)
            {
                Expression2 groupFactor = groupFactors[i];
                line = new List<string>();
                if ((groupFactor != null) && groupFactor.IsSingleConstant() && (groupFactor.SingleConstantValue() == 1.0))
                {
                    groupFactors[i] = null;
                }
                else if (groupFactor != null)
                {
                    termSteps = groupFactor.Render(null, null);
                    List<string> before = new List<string>();
                    List<string> after = new List<string>();
                    line = new List<string>();
                    if (i > 0)
                    {
                        partial = new Expression3(groupValues.GetRange(0, i), groupKinds.GetRange(0, i), groupFactors.GetRange(0, i), groupExponents.GetRange(0, i), groupConnectors.GetRange(0, i));
                        before.Add(partial.ToString());
                        line = before;
                    }
                    string marker = MathHelpers.NoneSymbol;
                    if (groupConnectors[i] == Expression3.TermItemConnector.DIVIDE)
                    {
                        marker = MathHelpers.ZeroSymbol;
                    }
                    line = CombineExpansions(line, PrefixEach(marker + groupValues[i].ToString(), termSteps), typeof(Expression3), false, false);
                    if (i < groupCount - 1)
                    {
                        int rest = groupCount - i - 1;
                        partial = new Expression3(groupValues.GetRange(i + 1, rest), groupKinds.GetRange(i + 1, rest), groupFactors.GetRange(i + 1, rest), groupExponents.GetRange(i + 1, rest), groupConnectors.GetRange(i + 1, rest));
                        after.Add(partial.ToString());
                        line = CombineExpansions(line, after, typeof(Expression3), false, false);
                    }
                    steps.AddRange(line);
                }
            }
            result[StringTable.GetString493()] = groupValues;
            result[StringTable.GetString494()] = groupKinds;
            result[StringTable.GetString491()] = groupConnectors;
            result[StringTable.GetString492()] = groupFactors;
            result[StringTable.GetString150()] = groupExponents;
            result[StringTable.GetString297()] = steps;
            return result;
        }

        /// <summary>
        /// Sums two factors to merge repeated items, the factor acting as a power as in
        /// CollectNumbers. A missing factor becomes a new Expression2 from GetString14 with
        /// owner.Owner. A divided side is negated first, so x with factor 2 times x with factor 3
        /// sums 2 and 3, and x with factor 2 divided by x with factor 3 sums 2 and the negated 3.
        /// </summary>
        private static Expression2 CombineFactors(Expression2 first, Expression2 second, Expression3.TermItemConnector firstConnector, Expression3.TermItemConnector secondConnector, Expression3 owner)
        {
            if (first == null)
            {
                first = new Expression2(StringTable.GetString14(), owner.Owner);
            }
            if (second == null)
            {
                second = new Expression2(StringTable.GetString14(), owner.Owner);
            }
            if (firstConnector == Expression3.TermItemConnector.DIVIDE)
            {
                first.NegateSelf();
            }
            if (secondConnector == Expression3.TermItemConnector.DIVIDE)
            {
                second.NegateSelf();
            }
            return first.AddExpression(second);
        }

        /// <summary>
        /// Static initializers run in textual order, so this text is set before TermPattern below
        /// is built from it. Placing TermPattern first would pass null to the Regex constructor.
        /// </summary>
        private static string TermPatternText = StringTable.GetString169();

        private static Regex TermPattern = new Regex(TermPatternText);
    }
}
