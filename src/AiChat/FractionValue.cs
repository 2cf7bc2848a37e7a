/*
 * A fixed fraction factor: it prints as numerator/denominator, each rounded to 10 significant
 * digits, and its value is their quotient whether or not variables are given, so 1 and 3 print as
 * 1/3 and give about 0.3333.
 */
using System.Collections.Generic;

namespace AiChat
{
    /// <summary>
    /// A numeric fraction numerator/denominator kept as one factor.
    /// </summary>
    internal class FractionValue : FunctionValue
    {
        private double numerator;

        private double denominator;

        public FractionValue(double numerator, double denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        public override string ToMarkupString()
        {
            return NumberFormatter.Format(numerator, 10) + "/" + NumberFormatter.Format(denominator, 10);
        }

        /// <summary>
        /// The clone keeps this factor's exponent, argument and reciprocal flag.
        /// </summary>
        public override FunctionValue Clone()
        {
            return CopyModifiers(new FractionValue(numerator, denominator));
        }

        public override double ValueOrNaN()
        {
            return numerator / denominator;
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            return numerator / denominator;
        }
    }
}
