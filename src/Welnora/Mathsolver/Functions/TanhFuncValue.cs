/*
 * Hyperbolic tangent node: returns Math.Tanh of its first argument and differentiates to (1 −
 * tanh²(u)) times the argument's derivative. The factor is built as the number 1 followed by a
 * negated term that holds tanh² of a copy of the argument.
 */
using System;
using System.Collections.Generic;
using AiChat;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
    internal class TanhFuncValue : MathBaseFuncValue
    {
        public TanhFuncValue() { }

        public TanhFuncValue(List<Expression2> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double ValueOrNaN()
        {
            return Math.Tanh(Arguments[0].Evaluate());
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            return Math.Tanh(Arguments[0].Evaluate(variables));
        }

        protected override FunctionValue DifferentiateValue(string variable)
        {
            Expression2 innerArgument = Arguments[0];

            // An argument without the variable gives the constant 0 as the derivative.
            if (!innerArgument.GetVariables().Contains(variable)) { return new NumberValue(0); }

            Expression3 power = new Expression3();

            // The tanh² term is subtracted from the leading 1 to form the factor before
            // multiplying by u'.
            power.SetNegative();

            TanhFuncValue tanh = new TanhFuncValue(new List<Expression2> { innerArgument.Clone() });

            // An exponent of 2 raises this tanh copy to the square.
            tanh.Exponent(new Expression2(2));
            power.Terms.Add(tanh);

            // The negated tanh² term is appended after this leading 1, which forms 1 − tanh²(u).
            Expression2 derivative = new Expression2(1);

            derivative.GetTerms().Add(power);

            // For tanh(3x), the result is (1 − tanh²(3x)) · 3.
            return new WrappedExpression(derivative.Multiply(innerArgument.Differentiate(variable), false));
        }
    }
}
