/*
 * A function node of the expression tree that has no numeric value: both Evaluate overloads return
 * NaN. It is shown as formatted text built from its arguments, with the From and To parts added
 * when they are set. Differentiating wraps the results of Differentiate2 in a new node of the same
 * type.
 */
using System.Collections.Generic;
using App.Charting;
using d;
using Localization;

namespace Welnora.Mathsolver.Functions
{
    internal class MatrixFuncValue : MathBaseFuncValue
    {
        public MatrixFuncValue() { }

        public MatrixFuncValue(List<MathExpression> arguments)
        {
            Arguments.AddRange(arguments);
        }

        public override double Evaluate()
        {
            return double.NaN;
        }

        public override double Evaluate(Dictionary<string, double> variables)
        {
            return double.NaN;
        }

        public override string ToFormattedString(int level)
        {
            // With fewer than three arguments, or a first or second argument that is not a matrix,
            // the node falls back to ToString(level).
            if (Arguments.Count < 3 || !Arguments[0].IsMatrix() || !Arguments[1].IsMatrix()) { return ToString(level); }

            string strResult = MathFormatter.SmartText(Arguments, Strings.ygs());

            // From and To are each passed through SmartText and placed between their own opening
            // string and a shared closing string.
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

        public override MathValue Differentiate(string variable)
        {
            return new MatrixFuncValue(Differentiate2(variable));
        }
    }
}
