/*
 * Tangent node: returns Math.Tan of its first argument, in radians, with or without variable
 * values. Its derivative is built as a leading 1 times a squared cosine flagged as reciprocal,
 * which gives 1/cos²(u), then multiplied by the argument's derivative.
 */
using System;
using System.Collections.Generic;
using AiChat;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
    internal class TanFuncValue : TrigBaseFuncValue
    {
        public TanFuncValue() { }

        public TanFuncValue(List<Expression2> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double ValueOrNaN()
        {
            double angle = Arguments[0].Evaluate();

            return Math.Tan(angle);
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            double angle = Arguments[0].Evaluate(variables);

            return Math.Tan(angle);
        }

        protected override FunctionValue DifferentiateValue(string variable)
        {
            Expression2 innerArgument = Arguments[0];

            // An argument that does not contain the variable gives the constant 0 as the
            // derivative.
            if (!innerArgument.GetVariables().Contains(variable)) { return new NumberValue(0); }

            Expression3 derivative = new Expression3(new NumberValue(1));
            CosFuncValue cosba = new CosFuncValue(new List<Expression2> { innerArgument.Clone() });

            // An exponent of 2 squares the cosine, and the reciprocal flag puts it under the
            // leading 1.
            cosba.Exponent(new Expression2(2));
            cosba.SetReciprocal(true);

            derivative.Terms.Add(cosba);

            // For tan(2x), the result is 1/cos²(2x) times 2, which equals 2 / cos²(2x).
            return new WrappedExpression(new Expression2(derivative).Multiply(innerArgument.Differentiate(variable), false));
        }
    }
}
