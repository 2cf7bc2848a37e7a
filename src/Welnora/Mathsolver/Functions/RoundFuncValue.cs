using System;
using System.Collections.Generic;
using AiChat;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
    internal class RoundFuncValue : MathBaseFuncValue
    {
        public RoundFuncValue() { }

        public RoundFuncValue(List<Expression2> arguments)
        {
            Arguments.AddRange(arguments);
        }

        /// <summary>
        /// Digits default to 0, so a one-argument call rounds to a whole number.
        /// </summary>
        public override double ValueOrNaN()
        {
            double digits = 0;

            if (Arguments.Count > 1) { digits = Arguments[1].Evaluate(); }

            // The digit count is truncated toward zero, so 2.9 means 2 digits; a count outside 0
            // to 15, where Math.Round would throw, gives NaN.
            return !(digits > -1 && digits < 16) ? double.NaN : Math.Round(Arguments[0].Evaluate(), (int)digits);
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            double digits = 0;

            if (Arguments.Count > 1) { digits = Arguments[1].Evaluate(variables); }

            return !(digits > -1 && digits < 16) ? double.NaN : Math.Round(Arguments[0].Evaluate(variables), (int)digits);
        }

        /// <summary>
        /// Rounding is flat between its steps, so the derivative is zero.
        /// </summary>
        protected override FunctionValue DifferentiateValue(string variable)
        {
            return new NumberValue(0);
        }
    }
}
