/*
 * Square-root node: returns Math.Sqrt of its first argument, which is NaN for a negative value. It
 * renders as the function name around the pretty-printed argument. Its derivative is built as the
 * product 1 · (1/2) · (1/√u), then multiplied by the argument's derivative.
 */
using System;
using System.Collections.Generic;
using AiChat;
using App;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
    internal class SqrtFuncValue : MathBaseFuncValue
    {
        public SqrtFuncValue() { }

        public SqrtFuncValue(List<Expression2> arguments)
        {
            Arguments.AddRange(arguments);
        }

        /// <summary>
        /// With no argument, only the name is shown.
        /// </summary>
        public override string ToDisplayString()
        {
            if (Arguments.Count == 0) { return FunctionName(); }

            return FunctionName() + StringTable.xka() + Arguments[0].RenderPretty() + StringTable.xkb();
        }

        public override string RenderPretty(int level)
        {
            // The Argument() and Exponent() parts are appended only when they are present, each
            // formatted by NumberFormatter and closed by the same string.
            string strResult = ToDisplayString();

            if (Argument() != null)
            {
                strResult += StringTable.umr() + NumberFormatter.Format(Argument().RenderPretty()) + StringTable.udw();
            }

            if (Exponent() != null)
            {
                strResult += StringTable.umq() + NumberFormatter.Format(Exponent().RenderPretty()) + StringTable.udw();
            }

            return strResult;
        }

        public override double ValueOrNaN()
        {
            return Math.Sqrt(Arguments[0].Evaluate());
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            return Math.Sqrt(Arguments[0].Evaluate(variables));
        }

        protected override FunctionValue DifferentiateValue(string variable)
        {
            Expression2 innerArgument = Arguments[0];

            // An argument that does not contain the variable gives the constant 0 as the
            // derivative.
            if (!innerArgument.GetVariables().Contains(variable)) { return new NumberValue(0); }

            // The sequence starts with 1 as the numerator; the 2 and √u flagged reciprocal form
            // the denominator.
            Expression3 derivative = new Expression3(new NumberValue(1));
            SqrtFuncValue dxsqrt;

            NumberValue two = new NumberValue(2);
            // For √(4x), the product 1 · (1/2) · (1/√(4x)) times the argument's derivative 4 gives
            // 4 / (2√(4x)).
            two.SetReciprocal(true);
            derivative.Terms.Add(two);

            dxsqrt = new SqrtFuncValue(new List<Expression2> { innerArgument.Clone() });
            dxsqrt.SetReciprocal(true);

            derivative.Terms.Add(dxsqrt);

            return new WrappedExpression(new Expression2(derivative).Multiply(innerArgument.Differentiate(variable), false));
        }
    }
}
