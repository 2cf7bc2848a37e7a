/*
 * A formula factor that stands for a fixed named number. It is written by its name, and it
 * evaluates to its stored value whatever variables are given.
 */
using System.Collections.Generic;

namespace AiChat
{
    /// <summary>
    /// A named constant such as π, written by its name and evaluated to its value.
    /// </summary>
    internal class ConstantValue : FunctionValue
    {
        private string name;

        private double value;

        public ConstantValue(string name, double value)
        {
            this.name = name;
            this.value = value;
        }

        public override string ToMarkupString()
        {
            return name;
        }

        public override FunctionValue Clone()
        {
            // The copy keeps the name and value, and is passed through CopyModifiers.
            return CopyModifiers(new ConstantValue(name, value));
        }

        public override double ValueOrNaN()
        {
            return value;
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            // The variables are ignored, so the constant never depends on them.
            return value;
        }

        public override int Precedence()
        {
            return 1;
        }
    }
}
