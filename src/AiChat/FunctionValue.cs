using System;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Charts.Bars;

namespace AiChat
{
    /// <summary>
    /// One factor of a product term (Expression3): a number, a variable, a bracketed sum or a
    /// named function. A factor may carry an exponent and an argument (such as a logarithm's
    /// base), and a reciprocal factor divides instead of multiplying.
    /// </summary>
    internal abstract class FunctionValue
    {
        private bool reciprocal;

        private Expression2 exponent;

        private Expression2 argument;

        /// <summary>
        /// The plain text of the value itself, without sign, exponent or divisor mark.
        /// </summary>
        public abstract string ToMarkupString();

        public abstract FunctionValue Clone();

        /// <summary>
        /// The value without exponent or reciprocal; NaN when it needs variables.
        /// </summary>
        public abstract double ValueOrNaN();

        public abstract double EvaluateWithVariables(Dictionary<string, double> variables);

        public virtual string ToDisplayString()
        {
            return ToMarkupString();
        }

        public bool IsReciprocal()
        {
            return reciprocal;
        }

        public void SetReciprocal(bool value)
        {
            reciprocal = value;
        }

        public Expression2 Exponent()
        {
            return exponent;
        }

        public void Exponent(Expression2 value)
        {
            exponent = value;
        }

        public bool HasExponent()
        {
            return exponent != null;
        }

        public Expression2 Argument()
        {
            return argument;
        }

        public bool HasArgument()
        {
            return argument != null;
        }

        public bool HasModifier()
        {
            return HasExponent() || HasArgument();
        }

        public string Label()
        {
            return StringTable.GetString3();
        }

        /// <summary>
        /// Copies the exponent, argument and reciprocal flag onto a clone.
        /// </summary>
        protected FunctionValue CopyModifiers(FunctionValue target)
        {
            target.reciprocal = reciprocal;
            target.exponent = exponent?.Clone();
            target.argument = argument?.Clone();
            return target;
        }

        /// <summary>
        /// The value raised to the exponent, inverted when the factor is reciprocal.
        /// </summary>
        public double Evaluate()
        {
            return Apply(ValueOrNaN(), exponent == null ? 1.0 : exponent.Evaluate());
        }

        public double Evaluate(Dictionary<string, double> values)
        {
            return Apply(EvaluateWithVariables(values), exponent == null ? 1.0 : exponent.Evaluate(values));
        }

        private double Apply(double value, double power)
        {
            if (exponent != null)
            {
                value = Math.Pow(value, power);
            }
            if (reciprocal)
            {
                value = 1.0 / value;
            }
            return value;
        }

        public virtual List<string> GetVariables()
        {
            List<string> list = new List<string>();
            if (exponent != null)
            {
                list.AddRange(exponent.GetVariables());
            }
            return list;
        }

        public virtual bool IsConstant()
        {
            return GetVariables().Count == 0;
        }

        /// <summary>
        /// False when the value cannot be worked out numerically, even with every variable given.
        /// </summary>
        public virtual bool IsNumeric()
        {
            return exponent == null || exponent.IsNumeric();
        }

        public virtual bool IsLinearTerm()
        {
            return false;
        }

        public virtual int GetDegree()
        {
            return -1;
        }

        public virtual bool IsLinear()
        {
            return IsConstant() || (IsLinearTerm() && GetDegree() <= 1 && !reciprocal);
        }

        public virtual List<string> GetFunctionNames()
        {
            return new List<string>();
        }

        public virtual int Precedence()
        {
            return 0;
        }

        /// <summary>
        /// Puts the given values in place of the variables they name; returns the factor to use
        /// instead of this one.
        /// </summary>
        public virtual FunctionValue Substitute(Dictionary<string, object> values)
        {
            exponent?.Evaluate(values);
            return this;
        }

        public virtual void Simplify(int depth, ValueSink sink)
        {
        }

        public virtual void Expand(int depth, ValueSink sink)
        {
        }

        /// <summary>
        /// Two factors share a base when they are the same kind with the same text and neither
        /// has an argument; numbers are folded elsewhere and never merge here.
        /// </summary>
        public virtual bool IsSameBaseAs(FunctionValue other)
        {
            if (other.GetType() != GetType() || this is NumberValue || HasArgument() || other.HasArgument())
            {
                return false;
            }
            return other.ToMarkupString() == ToMarkupString();
        }

        public bool MatchesExponent(Expression2 other)
        {
            return (exponent == null || exponent.IsConstant()) && (other == null || other.IsConstant());
        }

        /// <summary>
        /// Adds the other factor's power to this one's: x·x gives x^2 and x/x gives x^0.
        /// </summary>
        public void MergeWith(FunctionValue other)
        {
            double power = SignedPower() + other.SignedPower();
            reciprocal = power < 0.0;
            power = Math.Abs(power);
            exponent = power == 1.0 ? null : new Expression2(power);
        }

        private double SignedPower()
        {
            double power = exponent == null ? 1.0 : exponent.Evaluate();
            return reciprocal ? -power : power;
        }

        /// <summary>
        /// The derivative of the factor without its reciprocal flag: a constant exponent n gives
        /// n·f^(n-1)·f′; a variable exponent is not handled and gives NaN.
        /// </summary>
        public FunctionValue Differentiate(string variable)
        {
            if (!GetVariables().Contains(variable))
            {
                return new NumberValue(0.0);
            }
            if (exponent == null)
            {
                return DifferentiateValue(variable);
            }
            if (!exponent.IsConstant())
            {
                return new NumberValue(double.NaN);
            }
            FunctionValue power = Clone();
            power.reciprocal = false;
            Expression3 one = new Expression3(new NumberValue(1.0));
            one.SetNegative();
            power.exponent.GetTerms().Add(one);
            Expression3 product = new Expression3();
            product.Terms.Add(new WrappedExpression(exponent.Clone()));
            product.Terms.Add(power);
            product.Terms.Add(DifferentiateValue(variable));
            return new WrappedExpression(new Expression2(product));
        }

        /// <summary>
        /// The derivative of the value itself, ignoring exponent and reciprocal.
        /// </summary>
        protected virtual FunctionValue DifferentiateValue(string variable)
        {
            return new NumberValue(0.0);
        }

        /// <summary>
        /// index is the factor's position in its product: after the first, a multiplying factor
        /// is written with "*" and a dividing one with "/".
        /// </summary>
        public virtual string Render(int index)
        {
            string text = ToMarkupString();
            if (exponent != null)
            {
                text = text + "^(" + exponent.ToString() + ")";
            }
            if (reciprocal)
            {
                return "/" + text;
            }
            if (index > 0)
            {
                return "*" + text;
            }
            return text;
        }

        /// <summary>
        /// The display form; the product that holds the factor writes divisors as quotients.
        /// </summary>
        public virtual string RenderPretty(int index)
        {
            string text = ToDisplayString();
            if (exponent != null)
            {
                text = text + "^" + exponent.RenderPretty();
            }
            return text;
        }

        public override string ToString()
        {
            return Render(0);
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType() && obj.ToString() == ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
