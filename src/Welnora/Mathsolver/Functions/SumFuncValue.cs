/*
 * Summation node: the body is the first argument, From is the lower bound, and To is the upper
 * bound. InfiniteFrom and InfiniteTo are true when their bound takes part in the sum. Both
 * Evaluate overloads return NaN. Accumulate gives the number by setting the index variable to each
 * integer from the lower bound to the upper bound and adding the body's values. IsIndexedSum,
 * HasSimpleBounds and IsDerivable test whether the body and bounds reduce to numbers. The string
 * methods lay out the name, bounds and arguments as formatted or plain text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Charting;
using d;
using Localization;

namespace Welnora.Mathsolver.Functions
{
    internal class SumFuncValue : WrapFuncValue
    {
        public SumFuncValue() { }

        public SumFuncValue(List<MathExpression> arguments)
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

        public override double EvaluateDefault()
        {
            return CalculateNumberSub(new Dictionary<string, double>());
        }

        public override bool IsIndexedSum()
        {
            // Only a sum with one argument can qualify.
            if (Arguments.Count != 1) { return false; }

            MathExpression mainArgument = Arguments[0];
            List<string> vars = mainArgument.GetMfVariables();

            // The body may use at most one variable, the index.
            if (vars.Count > 1) { return false; }

            if (vars.Count == 1)
            {
                mainArgument = mainArgument.Clone();

                // Sets the single variable to 1 in the clone and requires the body then to count
                // as a number.
                mainArgument.SetMfValues(new Dictionary<string, object> { { vars[0], 1 } });

                if (!mainArgument.IsMfNumber()) { return false; }
            }
            else
            {
                // A body with no variables only needs to be a number, and its bounds are not
                // checked.
                if (!mainArgument.IsMfNumber()) { return false; }

                return true;
            }

            // With an index variable, both bounds must be in use and the upper bound must be a
            // number.
            if (!InfiniteTo || !InfiniteFrom) { return false; }

            if (!To.IsMfNumber()) { return false; }

            Dictionary<string, MathExpression> assignedVariable = From.GetMfAssignedVariable();

            // A bare number as From counts as an assignment to the body's variable, so From 1 acts
            // like k = 1.
            if (assignedVariable.Count == 0 && From.IsMfNumber()) // From is only number
            {
                assignedVariable[vars[0]] = From.Clone();
            }

            if (assignedVariable.Count == 0) { return false; }

            // The assigned name must match the body's variable: a body in k with From n = 1 fails.
            if (!assignedVariable.Keys.ElementAt(0).Equals(vars[0])) { return false; }

            if (!assignedVariable.Values.ElementAt(0).IsMfNumber()) { return false; }

            return true;
        }

        public override double Accumulate(Dictionary<string, double> variables)
        {
            MathExpression mainArgument = Arguments[0];

            // A constant body without both bounds returns its value once; with bounds it is added
            // once per term in the loop below.
            if (mainArgument.IsMfNumber() && (!InfiniteFrom || !InfiniteTo)) { return mainArgument.GetMfNumber(); }

            List<string> vars = mainArgument.GetMfVariables();
            Dictionary<string, MathExpression> assignedVariable = From.GetMfAssignedVariable();

            if (assignedVariable.Count == 0 && From.IsMfNumber()) // From is only number
            {
                // With no body variable a placeholder key is used, so the loop still runs and adds
                // the constant once per index.
                assignedVariable[vars.Count > 0 ? vars[0] : string.Empty] = From.Clone();
            }

            if (assignedVariable.Count == 0) { return double.NaN; }

            string key = assignedVariable.Keys.ElementAt(0);
            // Both bounds are truncated to int, and the upper index is capped at 1,000,000: To 2.7
            // gives 2, and To 2,000,000 stops at 1,000,000.
            int from = (int)assignedVariable.Values.ElementAt(0).GetMfNumber(variables);
            int to = Math.Min(1000000, (int)To.GetMfNumber(variables));
            // The index is written into a copy of the dictionary, so the caller's dictionary stays
            // unchanged.
            Dictionary<string, double> variables2 = new Dictionary<string, double>(variables);
            double finalValue = 0;


            // A body of k² from k = 1 to 3 gives 1 + 4 + 9 = 14; an upper bound below the lower
            // one skips the loop and leaves 0.
            for (int i = from; i <= to; ++i)
            {
                variables2[key] = i;

                finalValue += mainArgument.GetMfNumber(variables2);
            }

            if (AverageNumber) { finalValue = 1 / finalValue; }

            return finalValue;
        }

        public override MathValue Differentiate(string variable)
        {
            return new SumFuncValue(Differentiate2(variable));
        }

        public override MathValue Reduce(string strValue)
        {
            return WMm(strValue);
        }

        public override string ToFormattedString()
        {
            string strArguments = GetFunctionName();

            if (Arguments.Count == 0) { return strArguments; }

            // This form shows the name and the arguments joined by a separator inside opening and
            // closing strings, without the bounds.
            return strArguments + Strings.uid() + string.Join(Strings.shm(), Arguments.Select(a => a.ToFormattedString())) + Strings.uie();
        }

        public override string ToPlainString()
        {
            string strArguments = GetFunctionName();

            if (Arguments.Count == 0) { return strArguments; }

            return strArguments + string.Join(Strings.shm(), Arguments.Select(a => a.ToString()));
        }

        public override string ToFormattedString(int level)
        {
            // Unlike the parameterless overload, this form puts a prefix first and adds From and
            // To, each passed through SmartText, before the arguments.
            string strArguments = Strings.shd() + GetFunctionName();

            if (From != null)
            {
                strArguments += Strings.umr() + MathFormatter.SmartText(From.ToFormattedString()) + Strings.uie();
            }

            if (To != null)
            {
                strArguments += Strings.umq() + MathFormatter.SmartText(To.ToFormattedString()) + Strings.uie();
            }

            if (Arguments.Count == 0) { return strArguments; }

            strArguments += Strings.uid() + string.Join(Strings.shm(), Arguments.Select(a => a.ToFormattedString())) + Strings.uie();

            return strArguments;
        }

        public override string ToPlainString(int level)
        {
            string strArguments = GetFunctionName();

            if (To != null)
            {
                // The plain form lists To before From, then the arguments; a level above zero adds
                // one prefix, and AverageNumber adds a different prefix at any level.
                strArguments += Strings.slf() + To.ToString() + Strings.sle();
            }

            if (From != null)
            {
                strArguments += Strings.slg() + From.ToString() + Strings.sle();
            }

            if (Arguments.Count > 0)
            {
                strArguments += Strings.ssi() + string.Join(Strings.shm(), Arguments.Select(a => a.ToString())) + Strings.sle();
            }

            if (!AverageNumber)
            {
                if (level > 0)
                {
                    strArguments = Strings.sfa() + strArguments;
                }
            }
            else { strArguments = Strings.sfb() + strArguments; }

            return strArguments;
        }

        /// <summary>
        /// True when the lower bound is in use and is either a plain number or an assignment whose
        /// value is a number or satisfies IsMfNumberOrMfOmega.
        /// </summary>
        public bool HasSimpleBounds()
        {
            if (!InfiniteFrom) { return false; }

            Dictionary<string, MathExpression> assignedVariable = From.GetMfAssignedVariable();

            if (assignedVariable.Count == 0 && From.IsMfNumber()) { return true; } // From is only number
            if (assignedVariable.Count == 0) { return false; }

            return assignedVariable.Values.ElementAt(0).IsMfNumberOrMfOmega();
        }

        public override bool IsDerivable()
        {
            // The upper bound must either be unused or be a number, or satisfy
            // IsMfNumberOrMfOmega.
            return CommonCan() && HasSimpleBounds() && (!InfiniteTo || To.IsMfNumberOrMfOmega());
        }

        public override List<string> GetVariables()
        {
            if (Arguments.Count == 0) { return new List<string>(); }

            // Returns only the body's variables; GetMfVariableNames adds the variables of the
            // bounds.
            return Arguments[0].GetVariables();
        }

        public override List<string> GetMfVariableNames()
        {
            List<string> variables = GetVariables();

            if (InfiniteTo) { variables.AddRange(To.GetVariables()); }

            if (InfiniteFrom)
            {
                Dictionary<string, MathExpression> assignedVariable = From.GetMfAssignedVariable();

                if (assignedVariable.Count > 0)
                {
                    variables.AddRange(assignedVariable.Values.ElementAt(0).GetVariables());
                    // The index variable is removed after the lower bound's variables are added: a
                    // body k·n with From k = 1 and To m gives m and n.
                    variables.Remove(assignedVariable.Keys.ElementAt(0));
                }
            }

            return variables.Distinct().OrderBy(v => v).ToList();
        }
    }
}
