using System;
using System.Collections.Generic;
using App.Charting;
using d;

namespace Welnora.Mathsolver.Functions
{
    internal class SinFuncValue : TrigBaseFuncValue
    {
        public SinFuncValue() { }

        public SinFuncValue(List<MathExpression> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double Evaluate()
        {
            double angle = Arguments[0].GetMfNumber();

            // Degree mode converts to radians first, e.g. 90 becomes π/2, giving 1.
            if (IsTrigDegree()) { angle = angle * Math.PI / 180; }

            return Math.Sin(angle);
        }

        public override double Evaluate(Dictionary<string, double> variables)
        {
            double angle = Arguments[0].GetMfNumber(variables);

            if (IsTrigDegree()) { angle = angle * Math.PI / 180; }

            return Math.Sin(angle);
        }

        public override MathValue Differentiate(string variable)
        {
            // Chain rule: d/dx sin(u) = cos(u) · u'.
            MathExpression innerArgument = Arguments[0];

            // An argument free of the variable makes the whole derivative zero.
            if (!innerArgument.GetMfVariables().Contains(variable)) { return new NumberValue(0); }

            ExpressionSequence derivative = new ExpressionSequence();
            // The argument is cloned so the cos node does not share the live argument tree.
            CosFuncValue cosba = new CosFuncValue(new List<MathExpression> { innerArgument.Clone() });

            derivative.GetComponents().Add(cosba);

            return new DerivativeResult(new MathExpression(derivative).GetMfAnItem(innerArgument.GetMfAnItem(variable), false));
        }
    }
}
