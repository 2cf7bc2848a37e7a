using System.Collections.Generic;
using System.Linq;
using App.Charts.Bars;
using Welnora.Mathsolver;

namespace AiChat
{
    /// <summary>
    /// The values a committed notepad entry defines. An entry of the form name = expression defines
    /// that name once every variable of the expression has a known value.
    /// </summary>
    internal class ChangeValues
    {
        private ChangeTracker tracker;

        private Dictionary<string, double> knownValues = new Dictionary<string, double>();

        public ChangeValues(ChangeTracker tracker)
        {
            this.tracker = tracker;
        }

        public void SetValues(Dictionary<string, double> values)
        {
            knownValues = values;
        }

        /// <summary>
        /// A name used on its own right side, as in a = a + 1, defines nothing.
        /// </summary>
        public Dictionary<string, double> GetValues()
        {
            Dictionary<string, double> values = new Dictionary<string, double>();
            if (!tracker.IsRelation())
            {
                return values;
            }
            Equation equation = tracker.GetEquation();
            List<Expression3> terms = equation.GetLeft().GetTerms();
            if (equation.GetRelation() != MathEquality.Equal || terms.Count != 1 || !terms[0].IsSingleOperand())
            {
                return values;
            }
            string name = equation.GetLeft().ToString();
            if (equation.GetRight().GetVariables().Any(variable => variable == name || !knownValues.ContainsKey(variable)))
            {
                return values;
            }
            values[name] = equation.GetRight().Evaluate(knownValues);
            return values;
        }
    }
}
