/*
 * A hyperbolic cosine node. ValueOrNaN and EvaluateWithVariables return Math.Cosh of the first
 * argument and ignore any others; for real input the result is at least 1, and it becomes positive
 * infinity once |u| passes about 710. DifferentiateValue builds sinh(u)·u' by the chain rule.
 */
using System;
using System.Collections.Generic;
using AiChat;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
    internal class CoshFuncValue : MathBaseFuncValue
    {
        public CoshFuncValue() { }

        public CoshFuncValue(List<Expression2> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double ValueOrNaN()
        {
            return Math.Cosh(Arguments[0].Evaluate());
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            return Math.Cosh(Arguments[0].Evaluate(variables));
        }

        protected override FunctionValue DifferentiateValue(string variable)
        {
            // Chain rule: d/dx cosh(u) = sinh(u) · u'.
            Expression2 innerArgument = Arguments[0];

            // A variable that does not occur in the argument gives the constant 0, so cosh(y)
            // differentiated by x is 0.
            if (!innerArgument.GetVariables().Contains(variable)) { return new NumberValue(0); }

            Expression3 derivative = new Expression3();
            // There is no SetNegative call here, unlike the cosine node, because d/du cosh(u) is
            // +sinh(u).
            derivative.Terms.Add(new SinhFuncValue(new List<Expression2> { innerArgument.Clone() }));

            // For example, cosh(2x) gives sinh(2x)·2.
            return new WrappedExpression(new Expression2(derivative).Multiply(innerArgument.Differentiate(variable), false));
        }
    }
}
