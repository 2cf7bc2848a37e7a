/*
 * Wraps an Expression2 sum as one FunctionValue factor and hands evaluation, variable and
 * function-name lookup, simplification, expansion and differentiation to the wrapped sum. The
 * bracket itself adds only parentheses to both renderings, plus the base class's modifier
 * handling. FlattenTerms lets a caller lift a plain bracket around a single product back into the
 * surrounding product.
 */
using System.Collections.Generic;
using App.Charts.Bars;

namespace AiChat
{
    /// <summary>
    /// A bracketed sum used as one factor of a product.
    /// </summary>
    internal class WrappedExpression : FunctionValue
    {
        private Expression2 content;

        public WrappedExpression(Expression2 content)
        {
            this.content = content;
        }

        public Expression2 Content()
        {
            return content;
        }

        /// <summary>
        /// A plain bracket around a single positive product gives that product's factors;
        /// anything else gives this factor alone.
        /// </summary>
        public List<FunctionValue> FlattenTerms()
        {
            // The bracket can be dissolved only when nothing applies to it as a whole. A modifier
            // or reciprocal would change meaning if the factors were spliced out. A sum of two or
            // more terms, or a term that is not positive, cannot merge into an enclosing product
            // as plain factors.
            if (HasModifier() || IsReciprocal() || content.GetTerms().Count != 1 || !content.GetTerms()[0].IsPositive())
            {
                return new List<FunctionValue> { this };
            }
            // This is a new list over the term's factors, so adding to it leaves the term's own
            // Terms unchanged, but the factor objects themselves are shared with the term.
            return new List<FunctionValue>(content.GetTerms()[0].Terms);
        }

        public override string ToMarkupString()
        {
            return "(" + content.ToString() + ")";
        }

        public override string ToDisplayString()
        {
            return "(" + content.RenderPretty() + ")";
        }

        public override FunctionValue Clone()
        {
            // The sum is cloned as well, so the copy shares no content with this factor, and
            // CopyModifiers carries the base-class modifiers onto the new bracket.
            return CopyModifiers(new WrappedExpression(content.Clone()));
        }

        public override double ValueOrNaN()
        {
            return content.Evaluate();
        }

        public override double EvaluateWithVariables(Dictionary<string, double> variables)
        {
            return content.Evaluate(variables);
        }

        public override List<string> GetVariables()
        {
            // The base class's variables come first, then the sum's, and nothing removes
            // duplicates, so a name found in both appears twice.
            List<string> list = base.GetVariables();
            list.AddRange(content.GetVariables());
            return list;
        }

        public override bool IsNumeric()
        {
            return base.IsNumeric() && content.IsNumeric();
        }

        public override List<string> GetFunctionNames()
        {
            return content.GetFunctionNames();
        }

        public override int Precedence()
        {
            return 4;
        }

        public override FunctionValue Substitute(Dictionary<string, object> values)
        {
            base.Substitute(values);
            content.Evaluate(values);
            return this;
        }

        public override void Simplify(int depth, ValueSink sink)
        {
            // The depth is raised by one so the sum, and anything it reports to the sink, sees the
            // bracket's contents as one level deeper.
            content.Simplify(depth + 1, sink);
        }

        public override void Expand(int depth, ValueSink sink)
        {
            content.Expand(depth + 1, sink);
        }

        protected override FunctionValue DifferentiateValue(string variable)
        {
            return new WrappedExpression(content.Differentiate(variable));
        }
    }
}
