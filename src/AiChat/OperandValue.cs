using System.Collections.Generic;

namespace AiChat
{
    /// <summary>
    /// A variable factor, such as x.
    /// </summary>
    internal class OperandValue : FunctionValue
    {
        private string name;

        public OperandValue(string name)
        {
            this.name = name;
        }

        public override string ToMarkupString()
        {
            return name;
        }

        public override FunctionValue Clone()
        {
            return CopyModifiers(new OperandValue(name));
        }

        /// <summary>
        /// A variable has no value of its own.
        /// </summary>
        public override double ValueOrNaN()
        {
            return double.NaN;
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            double value;
            if (variables.TryGetValue(name, out value))
            {
                return value;
            }
            return double.NaN;
        }

        public override List<string> GetVariables()
        {
            List<string> list = base.GetVariables();
            list.Add(name);
            return list;
        }

        public override bool IsLinearTerm()
        {
            return true;
        }

        /// <summary>
        /// The power of the variable: 1 without an exponent, the exponent when it is a constant.
        /// </summary>
        public override int GetDegree()
        {
            if (!HasExponent())
            {
                return 1;
            }
            if (Exponent().IsConstant())
            {
                return (int)Exponent().Evaluate();
            }
            return -1;
        }

        public override int Precedence()
        {
            return 2;
        }

        /// <summary>
        /// A number given for the variable becomes a number factor and an Expression2 becomes a
        /// bracketed sum; both keep this factor's exponent and reciprocal flag.
        /// </summary>
        public override FunctionValue Substitute(Dictionary<string, object> values)
        {
            base.Substitute(values);
            object value;
            if (!values.TryGetValue(name, out value))
            {
                return this;
            }
            if (value is Expression2 expression)
            {
                return CopyModifiers(new WrappedExpression(expression.Clone()));
            }
            return CopyModifiers(new NumberValue(System.Convert.ToDouble(value)));
        }

        protected override FunctionValue DifferentiateValue(string variable)
        {
            return new NumberValue(name == variable ? 1.0 : 0.0);
        }
    }
}
