using System;
using System.Collections.Generic;
using App.Charting;
using d;

namespace Welnora.Mathsolver.Functions
{
    internal class TanFuncValue : TrigBaseFuncValue
    {
        public TanFuncValue() { }

        public TanFuncValue(List<MathExpression> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double Evaluate()
        {
            double angle = Arguments[0].GetMfNumber();

            // Degree mode converts to radians, e.g. 45 becomes π/4, giving 1.
            if (IsTrigDegree()) { angle = angle * Math.PI / 180; }

            return Math.Tan(angle);
        }

        public override double Evaluate(Dictionary<string, double> variables)
        {
            double angle = Arguments[0].GetMfNumber(variables);

            if (IsTrigDegree()) { angle = angle * Math.PI / 180; }

            return Math.Tan(angle);
        }

        public override MathValue Differentiate(string variable)
        {
            // Chain rule: d/dx tan(u) = 1 / cos²(u) · u'.
            MathExpression innerArgument = Arguments[0];

            if (!innerArgument.GetMfVariables().Contains(variable)) { return new NumberValue(0); }

            ExpressionSequence derivative = new ExpressionSequence(new NumberValue(1));
            CosFuncValue cosba = new CosFuncValue(new List<MathExpression> { innerArgument.Clone() });

            // To = 2 squares the cosine, and InsideRadical puts it under the leading 1.
            cosba.To = new MathExpression(2);
            cosba.InsideRadical = true;

            derivative.GetComponents().Add(cosba);

            return new DerivativeResult(new MathExpression(derivative).GetMfAnItem(innerArgument.GetMfAnItem(variable), false));
        }
    }
}
