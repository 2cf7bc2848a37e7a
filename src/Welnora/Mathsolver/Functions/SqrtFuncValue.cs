using System;
using System.Collections.Generic;
using App.Charting;
using d;
using Localization;

namespace Welnora.Mathsolver.Functions
{
    internal class SqrtFuncValue : MathBaseFuncValue
    {
        public SqrtFuncValue() { }

        public SqrtFuncValue(List<MathExpression> arguments)
        {
            Arguments.AddRange(arguments);
        }

        /// <summary>
        /// With no argument, a fixed text is shown; inside a radical, a different bracket pair is
        /// used.
        /// </summary>
        public override string ToFormattedString()
        {
            if (Arguments.Count == 0) { return Strings.ygt(); }

            if (InsideRadical) { return Strings.ygu() + Arguments[0].ToFormattedString() + Strings.ygv(); }

            return Strings.ygw() + Arguments[0].ToFormattedString() + Strings.uie();
        }

        public override string ToFormattedString(int level)
        {
            string strResult = GetBaseText();

            if (From != null)
            {
                strResult += Strings.umr() + MathFormatter.SmartText(From.ToFormattedString()) + Strings.uie();
            }

            if (To != null)
            {
                strResult += Strings.umq() + MathFormatter.SmartText(To.ToFormattedString()) + Strings.uie();
            }

            return strResult;
        }

        public override double Evaluate()
        {
            // A negative argument yields NaN from Math.Sqrt rather than throwing.
            return Math.Sqrt(Arguments[0].GetMfNumber());
        }

        public override double Evaluate(Dictionary<string, double> variables)
        {
            return Math.Sqrt(Arguments[0].GetMfNumber(variables));
        }

        public override MathValue Differentiate(string variable)
        {
            // Chain rule: d/dx √u = 1 / (2√u) · u'.
            MathExpression innerArgument = Arguments[0];

            if (!innerArgument.GetMfVariables().Contains(variable)) { return new NumberValue(0); }

            // The sequence starts with 1 as the numerator; the 2 and √u flagged InsideRadical form
            // the denominator.
            ExpressionSequence derivative = new ExpressionSequence(new NumberValue(1));
            SqrtFuncValue dxsqrt;

            derivative.GetComponents().Add(new NumberValue(2) { InsideRadical = true });

            // Clones the argument so the new root does not share this node's tree.
            dxsqrt = new SqrtFuncValue(new List<MathExpression> { innerArgument.Clone() }) { InsideRadical = true };

            derivative.GetComponents().Add(dxsqrt);

            return new DerivativeResult(new MathExpression(derivative).GetMfAnItem(innerArgument.GetMfAnItem(variable), false));
        }
    }
}
