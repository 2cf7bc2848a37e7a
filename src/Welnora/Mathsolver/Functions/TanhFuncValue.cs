using System;
using System.Collections.Generic;
using App.Charting;
using d;
using Localization;

namespace Welnora.Mathsolver.Functions
{
    internal class TanhFuncValue : MathBaseFuncValue
    {
        public TanhFuncValue() { }

        public TanhFuncValue(List<MathExpression> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double Evaluate()
        {
            return Math.Tanh(Arguments[0].GetMfNumber());
        }

        public override double Evaluate(Dictionary<string, double> variables)
        {
            return Math.Tanh(Arguments[0].GetMfNumber(variables));
        }

        public override MathValue Differentiate(string variable)
        {
            // Chain rule: d/dx tanh(u) = (1 − tanh²(u)) · u'.
            MathExpression innerArgument = Arguments[0];

            if (!innerArgument.GetMfVariables().Contains(variable)) { return new NumberValue(0); }

            ExpressionSequence power = new ExpressionSequence();

            // Wraps the tanh² term in the sfz string, combining it with the leading 1 to form the
            // factor before multiplying by u'.
            power.WrappedInString = Strings.sfz();

            TanhFuncValue tanh = new TanhFuncValue(new List<MathExpression> { innerArgument.Clone() });

            // To = 2 raises this tanh copy to the square.
            tanh.To = new MathExpression(2);
            power.GetComponents().Add(tanh);

            MathExpression derivative = new MathExpression(1);

            derivative.GetTerms().Add(power);

            return new DerivativeResult(derivative.GetMfAnItem(innerArgument.GetMfAnItem(variable), false));
        }
    }
}
