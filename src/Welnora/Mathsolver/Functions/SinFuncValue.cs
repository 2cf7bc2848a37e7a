/*
 * Sine node: returns Math.Sin of its first argument, in radians, with or without variable values.
 * Its derivative follows the chain rule as cos(u) times the argument's derivative.
 */
using System;
using System.Collections.Generic;
using AiChat;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
    internal class SinFuncValue : TrigBaseFuncValue
    {
        public SinFuncValue() { }

        public SinFuncValue(List<Expression2> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double ValueOrNaN()
        {
            double angle = Arguments[0].Evaluate();

            return Math.Sin(angle);
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            double angle = Arguments[0].Evaluate(variables);

            return Math.Sin(angle);
        }

        protected override FunctionValue DifferentiateValue(string variable)
        {
            Expression2 innerArgument = Arguments[0];

            // An argument that does not contain the variable makes the whole derivative the
            // constant 0, and the chain rule is skipped.
            if (!innerArgument.GetVariables().Contains(variable)) { return new NumberValue(0); }

            Expression3 derivative = new Expression3();
            // For sin(3x) this builds cos(3x), and the product with the argument's derivative 3
            // gives 3·cos(3x).
            CosFuncValue cosba = new CosFuncValue(new List<Expression2> { innerArgument.Clone() });

            derivative.Terms.Add(cosba);

            return new WrappedExpression(new Expression2(derivative).Multiply(innerArgument.Differentiate(variable), false));
        }
    }
}
