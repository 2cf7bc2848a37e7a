using System;
using System.Collections.Generic;
using App.Charting;
using d;

namespace Welnora.Mathsolver.Functions
{
    internal class RoundFuncValue : MathBaseFuncValue
    {
        public RoundFuncValue() { }

        public RoundFuncValue(List<MathExpression> arguments)
        {
            Arguments.AddRange(arguments);
        }

        /// <summary>
        /// Digits default to 0, so a one-argument call rounds to a whole number.
        /// </summary>
        public override double Evaluate()
        {
            double digits = 0;

            if (Arguments.Count > 1) { digits = Arguments[1].GetMfNumber(); }

            // The digit count is truncated toward zero, so 2.9 means 2 digits; Math.Round throws
            // for a count outside 0 to 15.
            return Math.Round(Arguments[0].GetMfNumber(), (int)digits);
        }

        public override double Evaluate(Dictionary<string, double> variables)
        {
            double digits = 0;

            if (Arguments.Count > 1) { digits = Arguments[1].GetMfNumber(variables); }

            return Math.Round(Arguments[0].GetMfNumber(variables), (int)digits);
        }

        public override MathValue Differentiate(string variable)
        {
            return new RoundFuncValue(Differentiate2(variable));
        }
    }
}
