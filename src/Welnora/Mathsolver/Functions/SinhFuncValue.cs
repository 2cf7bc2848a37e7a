/*
 * Hyperbolic sine node: returns Math.Sinh of its first argument and differentiates by the chain
 * rule to cosh(u) times the argument's derivative.
 */
using System;
using System.Collections.Generic;
using AiChat;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
    internal class SinhFuncValue : MathBaseFuncValue
    {
        public SinhFuncValue() { }

        public SinhFuncValue(List<Expression2> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double ValueOrNaN()
        {
            return Math.Sinh(Arguments[0].Evaluate());
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            return Math.Sinh(Arguments[0].Evaluate(variables));
        }

        protected override FunctionValue DifferentiateValue(string variable)
        {
            Expression2 innerArgument = Arguments[0];

            // An argument without the variable gives the constant 0 as the derivative.
            if (!innerArgument.GetVariables().Contains(variable)) { return new NumberValue(0); }

            Expression3 derivative = new Expression3();
            // For sinh(x²) this builds cosh(x²), and multiplying by the argument's derivative 2x
            // gives 2x·cosh(x²).
            CoshFuncValue cosha = new CoshFuncValue(new List<Expression2> { innerArgument.Clone() });

            derivative.Terms.Add(cosha);

            return new WrappedExpression(new Expression2(derivative).Multiply(innerArgument.Differentiate(variable), false));
        }
    }
}
