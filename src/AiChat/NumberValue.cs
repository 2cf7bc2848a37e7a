/*
 * A constant factor that gives its stored value whether or not variables are supplied, and prints
 * it rounded to 10 significant digits with trailing zeros dropped, so 2.50 prints as 2.5;
 * FunctionValue applies any exponent and reciprocal.
 */
using System.Collections.Generic;

namespace AiChat
{
    /// <summary>
    /// A number factor.
    /// </summary>
    internal class NumberValue : FunctionValue
    {
        private double value;

        public NumberValue(double value)
        {
            this.value = value;
        }

        public override string ToMarkupString()
        {
            return NumberFormatter.Format(value, 10);
        }

        public override FunctionValue Clone()
        {
            return CopyModifiers(new NumberValue(value));
        }

        public override double ValueOrNaN()
        {
            return value;
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            return value;
        }
    }
}
