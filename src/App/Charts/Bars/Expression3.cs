/*
 * Represents one signed product term of a symbolic math expression. It holds a list of factor
 * values that are multiplied together, and any factor flagged as a reciprocal acts as a divisor. A
 * sign string applies to the whole product. Rendering, evaluation, sign arithmetic,
 * multiplication, division, simplification, expansion and differentiation all work over that
 * factor list, and results that become sums are returned as Expression2 objects, which hold lists
 * of these terms. Render, RenderPretty, Simplify, Expand and the dictionary overload of Evaluate
 * change the instance in place, while Clone, and Multiply or Divide with inPlace false, work on
 * copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AiChat;
using Welnora.Mathsolver.Functions;

namespace App.Charts.Bars
{
    internal class Expression3 : ExpressionBase
    {
        public const string PlusSign = "+";

        public const string MinusSign = "-";

        public const string PlusMinusSign = "±";

        /// <summary>
        /// A new term starts with the same sign value that SetPositive assigns and IsPositive tests
        /// for, so it counts as positive.
        /// </summary>
        public string Sign { get; set; } = StringTable.GetString24();

        /// <summary>
        /// The factors are multiplied in list order; the setter is private, but callers and the
        /// methods below add, remove and reorder items directly.
        /// </summary>
        public List<FunctionValue> Terms { get; private set; } = new List<FunctionValue>();

        public Expression3()
        {
        }

        public Expression3(List<FunctionValue> terms)
        {
            Terms.AddRange(terms);
        }

        public Expression3(FunctionValue term)
        {
            Terms.Add(term);
        }

        /// <summary>
        /// An empty sign also counts as positive. Any other value, including the opaque sign, is
        /// not positive, so Evaluate negates it.
        /// </summary>
        public bool IsPositive()
        {
            if (Sign.Length != 0)
            {
                return Sign == StringTable.GetString24();
            }
            return true;
        }

        /// <summary>
        /// Only the exact value that SetNegative assigns matches here, so a sign that is neither
        /// that nor positive gives false from both IsPositive and IsNegative.
        /// </summary>
        public bool IsNegative()
        {
            return Sign == StringTable.GetString29();
        }

        public bool IsOpaqueSign()
        {
            return Sign == StringTable.OpaqueSign();
        }

        public void SetNegative()
        {
            Sign = StringTable.GetString29();
        }

        public void SetPositive()
        {
            Sign = StringTable.GetString24();
        }

        /// <summary>
        /// Maps an empty sign to the explicit positive value, so Equals treats an empty sign and an
        /// explicit positive sign alike.
        /// </summary>
        public string ResolvedSign()
        {
            if (Sign.Length == 0)
            {
                return StringTable.GetString24();
            }
            return Sign;
        }

        /// <summary>
        /// Changes the sign in place and returns this for chaining; a sign that is neither positive
        /// nor negative, such as the opaque one, stays as it is.
        /// </summary>
        public Expression3 ToggleSign()
        {
            if (IsPositive())
            {
                SetNegative();
            }
            else if (IsNegative())
            {
                SetPositive();
            }
            return this;
        }

        /// <summary>
        /// The index is this term's position within its enclosing sum. A positive sign is written
        /// only when the term is not first and is not a lone constant, and a non-positive sign is
        /// always written. For example, a positive term x at index 1 renders as its sign followed
        /// by x, while the same term at index 0 renders as x alone.
        /// </summary>
        public string Render(int index)
        {
            // This may reorder the factors or insert a leading 1, so rendering changes the stored
            // term.
            EnsureLeadingConstant();
            StringBuilder stringBuilder = new StringBuilder();
            List<FunctionValue> terms = Terms;
            for (int i = 0; i < terms.Count; i++)
            {
                // Each factor gets its own position so it can decide how it joins the text before
                // it.
                stringBuilder.Append(terms[i].Render(i));
            }
            string text = stringBuilder.ToString();
            if (IsPositive())
            {
                if (index > 0 && !IsSingleConstant())
                {
                    text = Sign + text;
                }
            }
            else
            {
                text = Sign + text;
            }
            return text;
        }

        public bool IsSingleConstant()
        {
            if (Terms.Count != 1)
            {
                return false;
            }
            return Terms[0] is ConstantValue;
        }

        public override string ToString()
        {
            return Render(0);
        }

        public string Render()
        {
            return RenderPretty(0);
        }

        /// <summary>
        /// Builds the text factor by factor. A reciprocal factor after the first turns everything
        /// collected so far into the numerator of a quotient, with that factor as its denominator.
        /// For factors 2, x and reciprocal y, the text is first 2 then 2x, and then becomes a
        /// quotient of 2x over y.
        /// </summary>
        public string RenderPretty(int index)
        {
            EnsureLeadingConstant();
            string text = StringTable.GetString3();
            List<FunctionValue> terms = Terms;
            for (int i = 0; i < terms.Count; i++)
            {
                string text2 = terms[i].RenderPretty(i);
                // A reciprocal in position 0 is not split off here; EnsureLeadingConstant above
                // has already moved a non-reciprocal factor or a 1 to the front.
                if (i > 0 && terms[i].IsReciprocal())
                {
                    text = StringTable.QuotientPrefix() + NumberFormatter.Format(text) + StringTable.QuotientSeparator() + NumberFormatter.Format(text2) + StringTable.QuotientSuffix();
                    continue;
                }
                string text3 = StringTable.GetString3();
                // If the text so far ends in a digit and the next factor starts with one, a
                // separator goes between them so that factors 2 and 3 do not merge into 23.
                if (text.Length > 0 && text2.Length > 0 && NumberFormatter.DigitPattern.IsMatch(text[text.Length - 1].ToString()) && NumberFormatter.DigitPattern.IsMatch(text2[0].ToString()))
                {
                    text3 = StringTable.FactorSeparator();
                }
                text = text + text3 + text2;
            }
            // The assembled text is formatted once more as a whole before the sign is added.
            text = NumberFormatter.Format(text);
            if (IsPositive())
            {
                if (index > 0 && !IsSingleConstant())
                {
                    text = Sign + text;
                }
            }
            else
            {
                text = Sign + text;
            }
            return text;
        }

        public List<string> GetVariables()
        {
            List<string> list = new List<string>();
            foreach (FunctionValue item in Terms)
            {
                list.AddRange(item.GetVariables());
            }
            // Names shared by several factors appear only once, in sorted order.
            return list.Distinct().OrderBy(name => name).ToList();
        }

        /// <summary>
        /// Starts from 1, so a term without factors evaluates to 1, or to -1 when its sign is not
        /// positive.
        /// </summary>
        public double Evaluate()
        {
            double num = 1.0;
            foreach (FunctionValue item in Terms)
            {
                num *= item.Evaluate();
            }
            if (!IsPositive())
            {
                num = 0.0 - num;
            }
            return num;
        }

        /// <summary>
        /// The same product as above, with the variable values passed on to each factor.
        /// </summary>
        public double Evaluate(Dictionary<string, double> values)
        {
            double num = 1.0;
            foreach (FunctionValue item in Terms)
            {
                num *= item.Evaluate(values);
            }
            if (!IsPositive())
            {
                num = 0.0 - num;
            }
            return num;
        }

        public int ValueAsInt()
        {
            // Convert.ToInt32 rounds to the nearest integer with halves going to even, so 2.5
            // gives 2, and it throws OverflowException outside the Int32 range.
            return Convert.ToInt32(Evaluate());
        }

        /// <summary>
        /// A term without factors is not constant here, even though Evaluate gives it the value 1.
        /// </summary>
        public bool IsConstant()
        {
            if (Terms.Count == 0)
            {
                return false;
            }
            foreach (FunctionValue item in Terms)
            {
                if (!item.IsConstant())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The IsSingle predicates below all require exactly one factor; they differ in which
        /// factor types they accept and in whether a modifier or argument is allowed.
        /// </summary>
        public bool IsSingleFunction()
        {
            if (Terms.Count != 1)
            {
                return false;
            }
            FunctionValue term = Terms[0];
            return term is NumberValue || term is OperandValue || term is MathBaseFuncValue;
        }

        /// <summary>
        /// A plain term is a lone number or fraction with no modifier, whose value can be read
        /// straight from Evaluate. IsZero, IsInteger and Add3 rely on this test.
        /// </summary>
        public bool IsSinglePlainTerm()
        {
            if (Terms.Count != 1)
            {
                return false;
            }
            FunctionValue term = Terms[0];
            return IsSingleSimpleTerm() && !term.HasModifier();
        }

        public bool IsSingleSimpleTerm()
        {
            if (Terms.Count != 1)
            {
                return false;
            }
            FunctionValue term = Terms[0];
            return term is NumberValue || term is FractionValue;
        }

        public bool IsSingleOperand()
        {
            if (Terms.Count != 1)
            {
                return false;
            }
            FunctionValue term = Terms[0];
            return term is OperandValue && !term.HasModifier();
        }

        public bool IsSingleOperandTerm()
        {
            if (Terms.Count != 1)
            {
                return false;
            }
            return Terms[0] is OperandValue;
        }

        public bool IsSingleFunctionValue()
        {
            if (Terms.Count != 1)
            {
                return false;
            }
            FunctionValue term = Terms[0];
            return term is MathBaseFuncValue && !term.HasArgument();
        }

        public bool IsSingleFunctionTerm()
        {
            if (Terms.Count != 1)
            {
                return false;
            }
            return Terms[0] is MathBaseFuncValue;
        }

        /// <summary>
        /// Only a lone plain term can report zero, so a product such as 0·x returns false.
        /// </summary>
        public bool IsZero()
        {
            if (IsSinglePlainTerm())
            {
                return Evaluate() == 0.0;
            }
            return false;
        }

        public bool IsInteger()
        {
            if (!IsSinglePlainTerm())
            {
                return false;
            }
            double num = Evaluate();
            // Values outside the Int32 range, infinity and NaN return false.
            return num >= int.MinValue && num <= int.MaxValue && Convert.ToInt32(num) == num;
        }

        /// <summary>
        /// A term without factors passes, because the loop finds nothing to reject.
        /// </summary>
        public bool IsLinearTerms()
        {
            foreach (FunctionValue item in Terms)
            {
                if (!item.IsLinearTerm())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds up the degrees of the factors that report zero or more and skips those that report
        /// a negative value. For factor degrees 2, 1 and -1 the result is 3, and if no factor
        /// reports a degree the result is -1.
        /// </summary>
        public int GetDegree()
        {
            int num = 0;
            int num2 = 0;
            foreach (FunctionValue item in Terms)
            {
                int num3 = item.GetDegree();
                if (num3 >= 0)
                {
                    num += num3;
                    num2++;
                }
            }
            if (num2 > 0)
            {
                return num;
            }
            return -1;
        }

        /// <summary>
        /// Copies the sign and clones every factor, so changes to the copy do not reach this term's
        /// factor list.
        /// </summary>
        public Expression3 Clone()
        {
            Expression3 expression = new Expression3();
            expression.Sign = Sign;
            foreach (FunctionValue item in Terms)
            {
                expression.Terms.Add(item.Clone());
            }
            return expression;
        }

        /// <summary>
        /// Replaces each factor with the value its Substitute call returns. The new list is built
        /// separately and then swapped in, so Terms is not changed while it is being iterated.
        /// </summary>
        public void Evaluate(Dictionary<string, object> values)
        {
            List<FunctionValue> list = new List<FunctionValue>();
            List<FunctionValue> terms = Terms;
            for (int i = 0; i < terms.Count; i++)
            {
                FunctionValue value = terms[i].Substitute(values);
                list.Add(value);
            }
            Terms.Clear();
            Terms.AddRange(list);
        }

        /// <summary>
        /// An opaque sign on either side wins. Otherwise equal sign strings give the positive value
        /// and different ones give the negative value; for example, negative with negative gives
        /// positive.
        /// </summary>
        public string ComputeSign(string otherSign)
        {
            if (IsOpaqueSign() || otherSign.Equals(StringTable.OpaqueSign()))
            {
                return StringTable.OpaqueSign();
            }
            if (otherSign.Equals(Sign))
            {
                return StringTable.GetString24();
            }
            return StringTable.GetString29();
        }

        /// <summary>
        /// Appends clones of the other term's factors and combines the two signs; with inPlace
        /// true, this term itself is changed and returned.
        /// </summary>
        public Expression3 Multiply(Expression3 other, bool inPlace = false)
        {
            Expression3 expression = (inPlace ? this : Clone());
            expression.Terms.AddRange(other.Clone().Terms);
            expression.Sign = expression.ComputeSign(other.Sign);
            return expression;
        }

        /// <summary>
        /// Every factor of the divisor's clone has its reciprocal flag flipped, so a factor that
        /// already divided in the other term now multiplies. For example, 6x divided by 2/y gives
        /// the factors 6, x, 1/2 and y.
        /// </summary>
        public Expression3 Divide(Expression3 other, bool inPlace = false)
        {
            Expression3 expression = (inPlace ? this : Clone());
            Expression3 divisor = other.Clone();
            foreach (FunctionValue item in divisor.Terms)
            {
                item.SetReciprocal(!item.IsReciprocal());
            }
            expression.Terms.AddRange(divisor.Terms);
            expression.Sign = expression.ComputeSign(other.Sign);
            return expression;
        }

        /// <summary>
        /// If the first factor is a reciprocal, the loop walks from the end down to index 1 and
        /// swaps each non-reciprocal factor into position 0. For [1/a, b, 1/c, d], d is swapped
        /// first, giving [d, b, 1/c, 1/a], and then b, giving [b, d, 1/c, 1/a]. If only reciprocals
        /// exist, as in [1/a, 1/b], a 1 is inserted to give [1, 1/a, 1/b].
        /// </summary>
        public void EnsureLeadingConstant()
        {
            if (Terms.Count == 0 || !Terms[0].IsReciprocal())
            {
                return;
            }
            List<FunctionValue> terms = Terms;
            for (int num = terms.Count; num > 1; num--)
            {
                if (!terms[num - 1].IsReciprocal())
                {
                    FunctionValue value = terms[num - 1];
                    terms[num - 1] = terms[0];
                    terms[0] = value;
                }
            }
            if (Terms[0].IsReciprocal())
            {
                Terms.Insert(0, new NumberValue(1.0));
            }
        }

        /// <summary>
        /// Only a term made of one non-reciprocal, unmodified wrapped sum is split into that sum's
        /// terms; every other term comes back alone in a list, as this same instance and not as a
        /// copy.
        /// </summary>
        public List<Expression3> SplitAlternatives()
        {
            if (Terms.Count != 1)
            {
                return new List<Expression3> { this };
            }
            FunctionValue term = Terms[0];
            if (term.IsReciprocal())
            {
                return new List<Expression3> { this };
            }
            if (term.HasModifier())
            {
                return new List<Expression3> { this };
            }
            if (!(term is WrappedExpression))
            {
                return new List<Expression3> { this };
            }
            // The wrapped content is cloned, so negating and normalizing it leaves this term
            // unchanged.
            Expression2 expression = ((WrappedExpression)term).Content().Clone();
            if (IsNegative())
            {
                expression.Negate();
            }
            expression.Normalize();
            return expression.GetTerms();
        }

        /// <summary>
        /// Requires the same number of factors and the same resolved sign, and each factor on
        /// either side must be found in the other by FunctionValue equality, so factor order does
        /// not matter.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }
            Expression3 other = (Expression3)obj;
            if (Terms.Count != other.Terms.Count)
            {
                return false;
            }
            if (!ResolvedSign().Equals(other.ResolvedSign()))
            {
                return false;
            }
            List<FunctionValue> terms = Terms;
            for (int i = 0; i < terms.Count; i++)
            {
                if (!other.Terms.Contains(terms[i]))
                {
                    return false;
                }
                if (!Terms.Contains(other.Terms[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Non-reciprocal factors sort before reciprocals because false compares below true. Ties
        /// are broken by ascending Precedence, then by degree when both factors are linear, and
        /// finally by culture-aware comparison of their ToString text.
        /// </summary>
        public void SortTerms()
        {
            Terms.Sort((left, right) =>
            {
                if (left.IsReciprocal() != right.IsReciprocal())
                {
                    return left.IsReciprocal().CompareTo(right.IsReciprocal());
                }
                int leftPrecedence = left.Precedence();
                int rightPrecedence = right.Precedence();
                if (leftPrecedence != rightPrecedence)
                {
                    return leftPrecedence.CompareTo(rightPrecedence);
                }
                if (left.IsLinearTerm() && right.IsLinearTerm())
                {
                    return left.GetDegree().CompareTo(right.GetDegree());
                }
                return left.ToString().CompareTo(right.ToString());
            });
        }

        /// <summary>
        /// Flips each factor's reciprocal flag in place; the sign is left as it is.
        /// </summary>
        public void InvertTerms()
        {
            foreach (FunctionValue item in Terms)
            {
                item.SetReciprocal(!item.IsReciprocal());
            }
        }

        /// <summary>
        /// Works in phases, with a sink step after each: simplify every factor, merge factors that
        /// have the same base and exponent, simplify exponents, arguments and factors one level
        /// deeper, sort, and finally fold all constant factors into one leading number.
        /// </summary>
        public Expression3 Simplify(int depth, ValueSink sink)
        {
            foreach (FunctionValue item in Terms)
            {
                item.Simplify(depth, sink);
            }
            sink.Step(depth);
            List<FunctionValue> merged = new List<FunctionValue>();
            List<FunctionValue> pending = new List<FunctionValue>(Terms);
            // Takes the first pending factor and merges every later factor with the same base and
            // exponent into it; the rest wait for the next round. For [x, y, x, 2], the two x
            // factors merge in the first round, and then y and 2 are each taken on their own.
            while (pending.Count > 0)
            {
                FunctionValue item = pending[0];
                pending.RemoveAt(0);
                int count = pending.Count;
                List<FunctionValue> remaining = new List<FunctionValue>();
                for (int i = 0; i < count; i++)
                {
                    FunctionValue other = pending[i];
                    if (other.IsSameBaseAs(item) && item.MatchesExponent(other.Exponent()))
                    {
                        item.MergeWith(other);
                    }
                    else
                    {
                        remaining.Add(other);
                    }
                }
                sink.Step(depth);
                pending = remaining;
                merged.Add(item);
            }
            Terms.Clear();
            Terms.AddRange(merged);
            foreach (FunctionValue item2 in Terms)
            {
                if (item2.HasExponent())
                {
                    item2.Exponent().Simplify(depth + 1, sink);
                }
                if (item2.HasArgument())
                {
                    item2.Argument().Simplify(depth + 1, sink);
                }
                item2.Simplify(depth + 1, sink);
            }
            SortTerms();
            sink.Step(depth);
            // The running product of constant factors starts at 1, so a term with no constants
            // leaves it at 1.
            double num = 1.0;
            List<FunctionValue> variableTerms = new List<FunctionValue>();
            foreach (FunctionValue item3 in Terms)
            {
                if (item3.IsConstant())
                {
                    num *= item3.Evaluate();
                }
                else
                {
                    variableTerms.Add(item3);
                }
            }
            // A leading number is added only if the constants multiply to something other than 1,
            // or if nothing else remains. For [-2, x, 3] the product is -6, the sign is toggled
            // and the factors become [6, x], while x·1 becomes just [x].
            if (num != 1.0 || variableTerms.Count == 0)
            {
                if (num < 0.0)
                {
                    ToggleSign();
                }
                variableTerms.Insert(0, new NumberValue(Math.Abs(num)));
            }
            Terms.Clear();
            Terms.AddRange(variableTerms);
            sink.Step(depth);
            return this;
        }

        /// <summary>
        /// Flattens wrapped factors, expands each factor, and then sorts them into plain
        /// numerators, plain denominators, and wrapped sums that need distributing. If there is
        /// nothing to distribute, this term is returned wrapped unchanged. Otherwise the numerator
        /// side is multiplied out, divided by the multiplied-out denominator and negated when the
        /// term is negative.
        /// </summary>
        public Expression2 Expand(int depth, ValueSink sink)
        {
            List<FunctionValue> flattened = new List<FunctionValue>();
            List<FunctionValue> terms = Terms;
            for (int i = 0; i < terms.Count; i++)
            {
                FunctionValue term = terms[i];
                if (!(term is WrappedExpression wrapped))
                {
                    flattened.Add(term);
                }
                else
                {
                    flattened.AddRange(wrapped.FlattenTerms());
                }
            }
            Terms.Clear();
            Terms.AddRange(flattened);
            sink.Step(depth);
            List<FunctionValue> numerators = new List<FunctionValue>();
            List<FunctionValue> denominators = new List<FunctionValue>();
            List<Expression2> numeratorGroups = new List<Expression2>();
            List<Expression2> denominatorGroups = new List<Expression2>();
            List<FunctionValue> currentTerms = Terms;
            for (int i = 0; i < currentTerms.Count; i++)
            {
                FunctionValue current = currentTerms[i];
                current.Expand(depth, sink);
                if (current.IsReciprocal())
                {
                    // A wrapped sum with an exponent or argument is kept as a single factor, not
                    // distributed. Denominators are stored as copies with the reciprocal flag
                    // cleared, so they can be multiplied out as ordinary values.
                    if (!(current is WrappedExpression wrappedDenominator) || current.HasExponent() || current.HasArgument())
                    {
                        FunctionValue copy = current.Clone();
                        copy.SetReciprocal(false);
                        denominators.Add(copy);
                    }
                    else
                    {
                        denominatorGroups.Add(wrappedDenominator.Content());
                    }
                }
                else if (!(current is WrappedExpression wrappedNumerator) || current.HasExponent() || current.HasArgument())
                {
                    numerators.Add(current);
                }
                else
                {
                    numeratorGroups.Add(wrappedNumerator.Content());
                }
            }
            // This count is taken after flattening, so one wrapped factor that flattened into
            // several factors still goes on to expansion.
            if (Terms.Count <= 1)
            {
                return new Expression2(this);
            }
            if (numeratorGroups.Count == 0 && denominatorGroups.Count == 0)
            {
                return new Expression2(this);
            }
            Expression2 numerator = new Expression2();
            if (numerators.Count > 0 || numeratorGroups.Count > 0)
            {
                numerator = MultiplyAll(numerators, numeratorGroups);
            }
            Expression2 denominator = new Expression2();
            if (denominators.Count > 0 || denominatorGroups.Count > 0)
            {
                denominator = MultiplyAll(denominators, denominatorGroups);
            }
            Expression2 result = new Expression2();
            if (numerator.GetTerms().Count > 0)
            {
                result.GetTerms().AddRange(numerator.GetTerms());
            }
            else
            {
                // With no numerator factors, the result starts as 1, so a term made only of
                // divisors becomes 1 over their product.
                result = new Expression2(1.0);
            }
            if (denominator.GetTerms().Count > 0)
            {
                result = result.Divide(denominator, false);
            }
            if (IsNegative())
            {
                result = result.Negate();
            }
            // Division can leave a reciprocal first in each resulting term, so each term is
            // reordered to start with a multiplier.
            result.ForEachTerm(expression => expression.EnsureLeadingConstant());
            return result;
        }

        /// <summary>
        /// Plain factors are bundled into one term and inserted at the front of the caller's groups
        /// list, which this changes. The groups are then multiplied left to right and simplified
        /// after each step, so 2 with (a+b) and (c+d) becomes 2·(a+b), and that result is
        /// multiplied by (c+d). At least one factor or group is required, because groups[0] is
        /// read.
        /// </summary>
        private Expression2 MultiplyAll(List<FunctionValue> factors, List<Expression2> groups)
        {
            if (factors.Count > 0)
            {
                Expression3 expression = new Expression3();
                expression.Terms.AddRange(factors);
                groups.Insert(0, new Expression2(expression));
            }
            Expression2 result = groups[0];
            for (int i = 1; i < groups.Count; i++)
            {
                result = result.Multiply(groups[i], false);
                result.Simplify(0, new ValueSink());
            }
            return result;
        }

        /// <summary>
        /// The new term is built with the default sign, so this term's sign is not carried over.
        /// </summary>
        public Expression3 WithoutConstants()
        {
            List<FunctionValue> list = new List<FunctionValue>();
            foreach (FunctionValue item in Terms)
            {
                if (!item.IsConstant())
                {
                    list.Add(item);
                }
            }
            return new Expression3(list);
        }

        /// <summary>
        /// Also leaves the sign at its default. With defaultToOne set and no constant factors, the
        /// result is the single factor 1 and not an empty term.
        /// </summary>
        public Expression3 ConstantPart(bool defaultToOne)
        {
            List<FunctionValue> list = new List<FunctionValue>();
            foreach (FunctionValue item in Terms)
            {
                if (item.IsConstant())
                {
                    list.Add(item);
                }
            }
            if (defaultToOne && list.Count == 0)
            {
                return new Expression3(new NumberValue(1.0));
            }
            return new Expression3(list);
        }

        /// <summary>
        /// Both sides drop their constants and build new terms with default signs, so sign and
        /// coefficient are ignored; 3x and -5x both reduce to x and count as the same.
        /// </summary>
        public bool IsSameTermsAs(Expression3 other)
        {
            Expression3 expression = WithoutConstants();
            Expression3 otherExpression = other.WithoutConstants();
            if (expression.Terms.Count == 0 && otherExpression.Terms.Count == 0)
            {
                return true;
            }
            if (expression.Terms.Count != otherExpression.Terms.Count)
            {
                return false;
            }
            return expression.Equals(otherExpression);
        }

        /// <summary>
        /// Adds two terms. Two plain numbers fold into one number. Like terms become (a ±
        /// b)·common, where each coefficient keeps its own sign. Unlike terms come back wrapped
        /// together as a single sum factor.
        /// </summary>
        public Expression3 Add3(Expression3 other)
        {
            if (IsSinglePlainTerm() && other.IsSinglePlainTerm())
            {
                Expression2 sum = new Expression2(Evaluate() + other.Evaluate());
                // The sum of the two plain values becomes one Expression2, and its first term is
                // returned.
                return sum.GetTerms()[0];
            }
            if (!IsSameTermsAs(other))
            {
                Expression2 left = new Expression2(this);
                Expression2 right = new Expression2(other);
                Expression3 expression = new Expression3();
                // The two terms are wrapped separately as sums, and their term lists are joined
                // into one sum inside a single wrapped factor.
                expression.Terms.Add(new WrappedExpression(new Expression2(left.GetTerms().Concat(right.GetTerms()).ToList())));
                return expression;
            }
            // Like terms keep their shared non-constant factors once. Each side's constant part,
            // defaulting to 1, takes that side's sign. For 3x and -5x the result is a wrapped sum
            // of 3 and -5 followed by x, and that sum is not evaluated here.
            Expression3 common = Clone().WithoutConstants();
            Expression3 leftCoefficient = ConstantPart(true);
            leftCoefficient.Sign = Sign;
            Expression3 rightCoefficient = other.ConstantPart(true);
            rightCoefficient.Sign = other.Sign;
            WrappedExpression coefficient = new WrappedExpression(new Expression2(new List<Expression3> { leftCoefficient, rightCoefficient }));
            common.Terms.Insert(0, coefficient);
            return common;
        }

        /// <summary>
        /// Clones every factor like Clone does, but leaves the sign at its default.
        /// </summary>
        public Expression3 Duplicate()
        {
            Expression3 expression = new Expression3();
            foreach (FunctionValue item in Terms)
            {
                expression.Terms.Add(item.Clone());
            }
            return expression;
        }

        /// <summary>
        /// Factors that do not mention the variable are kept as constant multipliers, together with
        /// the sign. The rest are split into numerators and denominators, with reciprocal flags
        /// cleared on the denominators, and one factor is appended to hold their derivative. For
        /// 3·x·(1/y) with respect to x, the result is 3, 1/y and the derivative of x.
        /// </summary>
        public Expression3 Differentiate(string variable)
        {
            List<FunctionValue> constants = new List<FunctionValue>();
            List<FunctionValue> numerators = new List<FunctionValue>();
            List<FunctionValue> denominators = new List<FunctionValue>();
            foreach (FunctionValue item in Terms)
            {
                if (!item.GetVariables().Contains(variable))
                {
                    constants.Add(item.Clone());
                }
                else if (item.IsReciprocal())
                {
                    FunctionValue copy = item.Clone();
                    copy.SetReciprocal(false);
                    denominators.Add(copy);
                }
                else
                {
                    numerators.Add(item.Clone());
                }
            }
            // No factor depends on the variable, so the derivative is the single factor 0.
            if (numerators.Count == 0 && denominators.Count == 0)
            {
                return new Expression3(new NumberValue(0.0));
            }
            Expression3 expression = new Expression3();
            expression.Sign = Sign;
            expression.Terms.AddRange(constants);
            if (denominators.Count == 0)
            {
                expression.Terms.Add(DifferentiateProduct(numerators, variable));
            }
            else if (numerators.Count == 0)
            {
                expression.Terms.Add(DifferentiatePower(denominators, variable));
            }
            else
            {
                expression.Terms.Add(DifferentiateQuotient(numerators, denominators, variable));
            }
            return expression;
        }

        /// <summary>
        /// Applies the product rule by making one product per factor, in which that factor is
        /// differentiated and the others are copied with reciprocal flags cleared. The products are
        /// then wrapped as a sum; for x and sin x this gives x'·sin x plus (sin x)'·x.
        /// </summary>
        protected FunctionValue DifferentiateProduct(List<FunctionValue> factors, string variable)
        {
            if (factors.Count == 1)
            {
                return factors[0].Differentiate(variable);
            }
            Expression2 sum = new Expression2();
            foreach (FunctionValue factor in factors)
            {
                Expression3 product = new Expression3();
                product.Terms.Add(factor.Differentiate(variable));
                foreach (FunctionValue other in factors)
                {
                    if (other != factor)
                    {
                        FunctionValue copy = other.Clone();
                        copy.SetReciprocal(false);
                        product.Terms.Add(copy);
                    }
                }
                sum.GetTerms().Add(product);
            }
            return new WrappedExpression(sum);
        }

        /// <summary>
        /// Applies the quotient rule, (D·N' − N·D') / D², where N and D are the products of the
        /// numerator and denominator factors. The subtracted part gets the same sign value that
        /// SetNegative assigns.
        /// </summary>
        protected FunctionValue DifferentiateQuotient(List<FunctionValue> numerators, List<FunctionValue> denominators, string variable)
        {
            Expression3 numerator = new Expression3(numerators.Select(term => term.Clone()).ToList());
            Expression3 denominator = new Expression3(denominators.Select(term => term.Clone()).ToList());
            Expression2 difference = new Expression2();
            Expression3 first = new Expression3();
            first.Terms.AddRange(denominator.Clone().Terms);
            first.Terms.Add(DifferentiateProduct(numerators, variable));
            difference.GetTerms().Add(first);
            Expression3 second = new Expression3();
            second.Sign = StringTable.GetString29();
            second.Terms.AddRange(numerator.Clone().Terms);
            second.Terms.Add(DifferentiateProduct(denominators, variable));
            difference.GetTerms().Add(second);
            WrappedExpression square = new WrappedExpression(new Expression2(denominator.Clone()).Power(new Expression2(2.0), false));
            return new WrappedExpression(difference.Divide(new Expression2(new Expression3(square)), true));
        }

        /// <summary>
        /// Derivative of 1/D, built as 1 with a negative sign times D', all divided by D squared.
        /// </summary>
        protected FunctionValue DifferentiatePower(List<FunctionValue> denominators, string variable)
        {
            Expression3 denominator = new Expression3(denominators.Select(term => term.Clone()).ToList());
            Expression2 quotient = new Expression2();
            Expression3 derivative = new Expression3(new NumberValue(1.0));
            derivative.Sign = StringTable.GetString29();
            derivative.Terms.Add(DifferentiateProduct(denominators, variable));
            quotient.GetTerms().Add(derivative);
            WrappedExpression square = new WrappedExpression(new Expression2(denominator.Clone()).Power(new Expression2(2.0), false));
            return new WrappedExpression(quotient.Divide(new Expression2(new Expression3(square)), true));
        }

        /// <summary>
        /// Returns the label of the first factor that has a non-empty label, or the StringTable
        /// fallback if none has one.
        /// </summary>
        public string GetFirstLabel()
        {
            foreach (FunctionValue item in Terms)
            {
                if (!string.IsNullOrEmpty(item.Label()))
                {
                    return item.Label();
                }
            }
            return StringTable.GetString3();
        }

        /// <summary>
        /// A term without factors counts as linear, because no factor rejects it.
        /// </summary>
        public bool IsLinear()
        {
            foreach (FunctionValue item in Terms)
            {
                if (!item.IsLinear())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collects the function names from all factors, removing duplicates and sorting by name as
        /// GetVariables does.
        /// </summary>
        public List<string> GetFunctionNames()
        {
            List<string> list = new List<string>();
            foreach (FunctionValue item in Terms)
            {
                list.AddRange(item.GetFunctionNames());
            }
            return list.Distinct().OrderBy(name => name).ToList();
        }
    }
}
