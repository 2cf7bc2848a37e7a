using System;
using System.Collections.Generic;
using App.Charting;
using d;

namespace Welnora.Mathsolver.Functions
{
    internal class SinhFuncValue : MathBaseFuncValue
    {
        public SinhFuncValue() { }

        public SinhFuncValue(List<MathExpression> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double Evaluate()
        {
            return Math.Sinh(Arguments[0].GetMfNumber());
        }

        public override double Evaluate(Dictionary<string, double> variables)
        {
            return Math.Sinh(Arguments[0].GetMfNumber(variables));
        }

        public override MathValue Differentiate(string variable)
        {
            // Chain rule: d/dx sinh(u) = cosh(u) · u'.
            MathExpression innerArgument = Arguments[0];

            // An argument that does not use the variable gives a derivative of zero.
            if (!innerArgument.GetMfVariables().Contains(variable)) { return new NumberValue(0); }

            ExpressionSequence derivative = new ExpressionSequence();
            CoshFuncValue cosha = new CoshFuncValue(new List<MathExpression> { innerArgument.Clone() });

            derivative.GetComponents().Add(cosha);

            return new DerivativeResult(new MathExpression(derivative).GetMfAnItem(innerArgument.GetMfAnItem(variable), false));
        }
    }
}
