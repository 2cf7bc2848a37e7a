/*
 * A small recursive-descent parser that turns formula text into an Equation once, in the
 * constructor. Any FormatException thrown during parsing leaves the equation null. The parse
 * methods share one cursor, position, into text. Peek and Next skip whitespace before every
 * character they look at, so spaces never matter. The grammar runs top-down: equation → sum, then
 * an optional relation and a second sum; sum → signed products; product → factor groups joined by
 * *, / or plain adjacency; factors → a number, a bracket, a name or a call, with an optional ^
 * power.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using App.Charts.Bars;
using Welnora.Mathsolver;
using Welnora.Mathsolver.Functions;

namespace AiChat
{
    /// <summary>
    /// Reads the text of a typed or handwritten formula into an Equation. Text that is not a
    /// formula gives no equation, and then is neither a function nor a relation.
    /// </summary>
    internal class ChangeTracker
    {
        private string text;

        /// <summary>
        /// The cursor shared by all parse methods. It only moves forward.
        /// </summary>
        private int position;

        /// <summary>
        /// Null whenever the text failed to parse; the public queries then report false.
        /// </summary>
        private Equation equation;

        public ChangeTracker(string text)
        {
            this.text = text;
            // Only FormatException is caught, and every syntax error below reports itself that
            // way.
            try
            {
                equation = ParseEquation();
            }
            catch (FormatException)
            {
                equation = null;
            }
        }

        public Equation GetEquation()
        {
            return equation;
        }

        public bool IsFunction()
        {
            return equation != null && equation.IsFunction();
        }

        public bool IsRelation()
        {
            return equation != null && !equation.IsFunction();
        }

        /// <summary>
        /// True for a parameter setting: a lone variable set equal to a constant, as in a = 2.
        /// </summary>
        public bool HasVariable()
        {
            // Example: a < 2 fails here because the relation is not Equal.
            if (!IsRelation() || equation.GetRelation() != MathEquality.Equal)
            {
                return false;
            }
            List<Expression3> terms = equation.GetLeft().GetTerms();
            // Example: a = 2 gives one lone-operand term on the left and a constant on the right,
            // so true. With x + y = 1 the left has two terms, so false.
            return terms.Count == 1 && terms[0].IsSingleOperand() && equation.GetRight().IsConstant();
        }

        private Equation ParseEquation()
        {
            Expression2 left = ParseSum();
            // Example: 2x+1 ends after the first sum and becomes a function. y = 2x continues to
            // the relation.
            if (AtEnd())
            {
                return new Equation(left);
            }
            MathEquality relation = ParseRelation();
            Expression2 right = ParseSum();
            // Text left over after the second sum, as in x = 1 = 2, fails the whole parse.
            if (!AtEnd())
            {
                throw new FormatException();
            }
            return new Equation(left, relation, right);
        }

        private MathEquality ParseRelation()
        {
            char c = Next();
            // Checked before the first character is judged, so that < and > can take a trailing =
            // as one two-character relation.
            bool orEqual = Peek() == '=';
            if (c == '=')
            {
                return MathEquality.Equal;
            }
            if (orEqual)
            {
                // Consumes the = of <= or >=.
                Next();
            }
            if (c == '<')
            {
                return orEqual ? MathEquality.LessThanOrEqual : MathEquality.LessThan;
            }
            if (c == '>')
            {
                return orEqual ? MathEquality.GreaterThanOrEqual : MathEquality.GreaterThan;
            }
            // Any other character where a relation is expected, such as a stray ), fails the
            // parse.
            throw new FormatException();
        }

        private Expression2 ParseSum()
        {
            Expression2 sum = new Expression2();
            bool negative = false;
            // Only one leading sign is allowed. In x - -3 the second minus reaches ParseFactors
            // and fails.
            if (Peek() == '+' || Peek() == '-')
            {
                negative = Next() == '-';
            }
            while (true)
            {
                Expression3 term = ParseProduct();
                if (negative)
                {
                    // The sign belongs to the whole product. Example: -2x+3 gives the terms -(2·x)
                    // and 3.
                    term.SetNegative();
                }
                sum.GetTerms().Add(term);
                if (Peek() != '+' && Peek() != '-')
                {
                    return sum;
                }
                negative = Next() == '-';
            }
        }

        /// <summary>
        /// Factors written side by side multiply, so 2x(x+1) is 2·x·(x+1); everything after a
        /// "/" up to the next operator divides.
        /// </summary>
        private Expression3 ParseProduct()
        {
            Expression3 term = new Expression3();
            bool divide = false;
            while (true)
            {
                foreach (FunctionValue factor in ParseFactors())
                {
                    // Example: in 6/2x the / sets divide, and both 2 and x are taken as
                    // reciprocals, giving 6/(2·x). In a*b/c*d the * resets divide, so only c
                    // divides.
                    factor.SetReciprocal(divide);
                    term.Terms.Add(factor);
                }
                char c = Peek();
                if (c == '*' || c == '/')
                {
                    divide = Next() == '/';
                }
                else if (!StartsFactor(c))
                {
                    // Stops at anything that neither joins nor starts a factor, such as +, -, ), a
                    // comma or a relation.
                    return term;
                }
            }
        }

        /// <summary>
        /// A number, a bracket, a function call or a run of letters (each letter a variable, so
        /// xy is x·y; pi and π are the constant), with an optional power on the last factor.
        /// </summary>
        private List<FunctionValue> ParseFactors()
        {
            List<FunctionValue> factors = new List<FunctionValue>();
            char c = Peek();
            if (char.IsDigit(c) || c == '.')
            {
                int start = position;
                // Takes digits and dots together, so 1.2.3 is read as one run; TryParse then
                // rejects it below.
                while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
                {
                    position++;
                }
                double value;
                if (!double.TryParse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    throw new FormatException();
                }
                factors.Add(new NumberValue(value));
            }
            else if (c == '(')
            {
                factors.Add(new WrappedExpression(ParseBracket()));
            }
            else if (char.IsLetter(c))
            {
                int start = position;
                while (position < text.Length && char.IsLetter(text[position]))
                {
                    position++;
                }
                string name = text.Substring(start, position - start);
                MathBaseFuncValue function = null;
                List<Expression2> arguments = null;
                // A name directly followed by a bracket is tried as a function call.
                if (Peek() == '(')
                {
                    arguments = ParseArguments();
                    // CreateByName gives null for a name it does not know, which the check below
                    // relies on.
                    function = MathBaseFuncValue.CreateByName(name, arguments);
                }
                if (function != null)
                {
                    factors.Add(function);
                }
                else if (name == "pi" || name == "π")
                {
                    factors.Add(new ConstantValue("π", Math.PI));
                }
                else
                {
                    // Example: xy without a bracket becomes x·y, and sin without a bracket becomes
                    // s·i·n.
                    foreach (char letter in name)
                    {
                        factors.Add(new OperandValue(letter.ToString()));
                    }
                }
                // An unknown name with brackets is read as a product. Example: ab(x+1) gives
                // a·b·(x+1), with each argument as its own wrapped factor.
                if (function == null && arguments != null)
                {
                    foreach (Expression2 argument in arguments)
                    {
                        factors.Add(new WrappedExpression(argument));
                    }
                }
            }
            else
            {
                // Reached at an operator where a factor is needed, or at the end ('\0'). Example:
                // 2+ fails.
                throw new FormatException();
            }
            // The power binds only to the last factor of the group, so xy^2 is x·y^2.
            if (Peek() == '^')
            {
                Next();
                FunctionValue last = factors[factors.Count - 1];
                // A factor that already carries an exponent is wrapped first, so the new power
                // applies to the powered factor as a whole instead of replacing its exponent.
                if (last.HasExponent())
                {
                    last = new WrappedExpression(new Expression2(new Expression3(last)));
                    factors[factors.Count - 1] = last;
                }
                last.Exponent(ParseExponent());
            }
            return factors;
        }

        private Expression2 ParseExponent()
        {
            // One optional sign, then one factor group: x^-2 is x^(-2), x^ab is x^(a·b), and x^2y
            // is x^2·y, since the digit run ends before y.
            Expression3 term = new Expression3();
            if (Peek() == '-' || Peek() == '+')
            {
                if (Next() == '-')
                {
                    term.SetNegative();
                }
            }
            term.Terms.AddRange(ParseFactors());
            return new Expression2(term);
        }

        private Expression2 ParseBracket()
        {
            Next();
            Expression2 inner = ParseSum();
            // A missing ) fails, including at the end of the text, where Next throws.
            if (Next() != ')')
            {
                throw new FormatException();
            }
            return inner;
        }

        private List<Expression2> ParseArguments()
        {
            List<Expression2> arguments = new List<Expression2>();
            Next();
            while (true)
            {
                // Each argument is a full sum. An empty one, as in f(x,), reaches ParseFactors at
                // ) and fails.
                arguments.Add(ParseSum());
                char c = Next();
                if (c == ')')
                {
                    return arguments;
                }
                if (c != ',')
                {
                    throw new FormatException();
                }
            }
        }

        private static bool StartsFactor(char c)
        {
            // Lets adjacent factors multiply without a * between them, as in 2x or 3(x+1).
            return char.IsLetterOrDigit(c) || c == '(' || c == '.';
        }

        private void SkipSpaces()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        private bool AtEnd()
        {
            SkipSpaces();
            return position >= text.Length;
        }

        /// <summary>
        /// The next character after any spaces, or '\0' at the end.
        /// </summary>
        private char Peek()
        {
            SkipSpaces();
            // '\0' never matches any test in the parser, so reaching the end simply stops each
            // loop.
            return position < text.Length ? text[position] : '\0';
        }

        private char Next()
        {
            char c = Peek();
            // Any method that needs another character fails on truncated text instead of reading
            // past the end.
            if (position >= text.Length)
            {
                throw new FormatException();
            }
            position++;
            return c;
        }
    }
}
