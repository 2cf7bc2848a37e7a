using System;
using System.Collections.Generic;
using System.Linq;
using App.Charts.Bars;

namespace AiChat
{
    /// <summary>
    /// A sum of product terms (Expression3), the expression model that the plotter and the
    /// handwriting pad work on. An empty sum has no value.
    /// </summary>
    internal class Expression2
    {
        private List<Expression3> terms = new List<Expression3>();

        public Expression2()
        {
        }

        public Expression2(Expression3 term)
        {
            terms.Add(term);
        }

        public Expression2(List<Expression3> terms)
        {
            this.terms.AddRange(terms);
        }

        /// <summary>
        /// A single number; a negative value is stored as its size with a minus sign.
        /// </summary>
        public Expression2(double value)
        {
            Expression3 term = new Expression3(new NumberValue(Math.Abs(value)));
            if (value < 0.0)
            {
                term.SetNegative();
            }
            terms.Add(term);
        }

        public List<Expression3> GetTerms()
        {
            return terms;
        }

        public Expression2 Clone()
        {
            return new Expression2(terms.Select(term => term.Clone()).ToList());
        }

        public void ForEachTerm(Action<Expression3> action)
        {
            foreach (Expression3 term in terms)
            {
                action(term);
            }
        }

        public double Evaluate()
        {
            double sum = 0.0;
            foreach (Expression3 term in terms)
            {
                sum += term.Evaluate();
            }
            return sum;
        }

        public double Evaluate(Dictionary<string, double> values)
        {
            double sum = 0.0;
            foreach (Expression3 term in terms)
            {
                sum += term.Evaluate(values);
            }
            return sum;
        }

        /// <summary>
        /// Puts the given values in place of the variables they name, changing this expression.
        /// </summary>
        public void Evaluate(Dictionary<string, object> values)
        {
            foreach (Expression3 term in terms)
            {
                term.Evaluate(values);
            }
        }

        public List<string> GetVariables()
        {
            return terms.SelectMany(term => term.GetVariables()).Distinct().OrderBy(name => name).ToList();
        }

        public List<string> GetFunctionNames()
        {
            return terms.SelectMany(term => term.GetFunctionNames()).Distinct().OrderBy(name => name).ToList();
        }

        public bool IsConstant()
        {
            return terms.All(term => term.IsConstant());
        }

        /// <summary>
        /// True when every factor can be worked out numerically once its variables are given.
        /// </summary>
        public bool IsNumeric()
        {
            return terms.All(term => term.Terms.All(factor => factor.IsNumeric()));
        }

        /// <summary>
        /// Flips the sign of every term, changing this expression, and returns it.
        /// </summary>
        public Expression2 Negate()
        {
            foreach (Expression3 term in terms)
            {
                term.ToggleSign();
            }
            return this;
        }

        public void Normalize()
        {
            Simplify(0, new ValueSink());
        }

        /// <summary>
        /// Simplifies every term, then adds like terms: 2x + 3x gives 5x and x - x gives 0.
        /// </summary>
        public Expression2 Simplify(int depth, ValueSink sink)
        {
            List<Expression3> combined = new List<Expression3>();
            List<double> coefficients = new List<double>();
            foreach (Expression3 term in terms)
            {
                term.Simplify(depth, sink);
                double coefficient = term.ConstantPart(true).Evaluate();
                if (term.IsNegative())
                {
                    coefficient = -coefficient;
                }
                int index = combined.FindIndex(other => other.IsSameTermsAs(term));
                if (index < 0)
                {
                    combined.Add(term.WithoutConstants());
                    coefficients.Add(coefficient);
                }
                else
                {
                    coefficients[index] += coefficient;
                }
            }
            sink.Step(depth);
            terms.Clear();
            for (int i = 0; i < combined.Count; i++)
            {
                double coefficient = coefficients[i];
                if (coefficient == 0.0)
                {
                    continue;
                }
                Expression3 term = combined[i];
                if (Math.Abs(coefficient) != 1.0 || term.Terms.Count == 0)
                {
                    term.Terms.Insert(0, new NumberValue(Math.Abs(coefficient)));
                }
                if (coefficient < 0.0)
                {
                    term.SetNegative();
                }
                terms.Add(term);
            }
            if (terms.Count == 0)
            {
                terms.Add(new Expression3(new NumberValue(0.0)));
            }
            return this;
        }

        /// <summary>
        /// Multiplies out the brackets in every term, changing this expression.
        /// </summary>
        public void Expand(int depth, ValueSink sink)
        {
            List<Expression3> expanded = new List<Expression3>();
            foreach (Expression3 term in terms)
            {
                expanded.AddRange(term.Expand(depth, sink).GetTerms());
            }
            terms.Clear();
            terms.AddRange(expanded);
        }

        /// <summary>
        /// Multiplies every term by every term of other: (a + b)(c + d) gives ac + ad + bc + bd.
        /// </summary>
        public Expression2 Multiply(Expression2 other, bool inPlace)
        {
            List<Expression3> product = new List<Expression3>();
            foreach (Expression3 term in terms)
            {
                foreach (Expression3 otherTerm in other.terms)
                {
                    product.Add(term.Multiply(otherTerm));
                }
            }
            return Result(product, inPlace);
        }

        public Expression2 Divide(Expression2 other, bool inPlace)
        {
            return Result(new List<Expression3> { AsTerm().Divide(other.AsTerm()) }, inPlace);
        }

        public Expression2 Power(Expression2 exponent, bool inPlace)
        {
            WrappedExpression power = new WrappedExpression(Clone());
            power.Exponent(exponent.Clone());
            return Result(new List<Expression3> { new Expression3(power) }, inPlace);
        }

        /// <summary>
        /// The expression as one product term: its only term, or the whole sum in brackets.
        /// </summary>
        private Expression3 AsTerm()
        {
            if (terms.Count == 1)
            {
                return terms[0].Clone();
            }
            return new Expression3(new WrappedExpression(Clone()));
        }

        private Expression2 Result(List<Expression3> result, bool inPlace)
        {
            if (!inPlace)
            {
                return new Expression2(result);
            }
            terms.Clear();
            terms.AddRange(result);
            return this;
        }

        public Expression2 Differentiate(string variable)
        {
            return new Expression2(terms.Select(term => term.Differentiate(variable)).ToList());
        }

        /// <summary>
        /// Two sums are equal when each term of one is found in the other, in any order.
        /// </summary>
        public override bool Equals(object obj)
        {
            Expression2 other = obj as Expression2;
            if (other == null || other.terms.Count != terms.Count)
            {
                return false;
            }
            return terms.All(term => other.terms.Contains(term)) && other.terms.All(term => terms.Contains(term));
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return string.Concat(terms.Select((term, index) => term.Render(index)));
        }

        public string RenderPretty()
        {
            return string.Concat(terms.Select((term, index) => term.RenderPretty(index)));
        }
    }
}
