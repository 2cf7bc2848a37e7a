using System.Collections.Generic;
using System.Linq;
using App;
using Welnora.Mathsolver;

namespace AiChat
{
    /// <summary>
    /// A typed formula: one expression on its own (a function of x), or two sides joined by a
    /// relation such as = or &lt;.
    /// </summary>
    internal class Equation
    {
        private Expression2 left;

        private Expression2 right;

        private MathEquality relation;

        public Equation(Expression2 left)
        {
            this.left = left;
            relation = MathEquality.Equal;
        }

        public Equation(Expression2 left, MathEquality relation, Expression2 right)
        {
            this.left = left;
            this.relation = relation;
            this.right = right;
        }

        public Expression2 GetLeft()
        {
            return left;
        }

        public Expression2 GetRight()
        {
            return right;
        }

        public MathEquality GetRelation()
        {
            return relation;
        }

        /// <summary>
        /// True for a lone expression with no relation.
        /// </summary>
        public bool IsFunction()
        {
            return right == null;
        }

        /// <summary>
        /// True for two sides joined by a relation.
        /// </summary>
        public bool IsImplicit()
        {
            return right != null;
        }

        /// <summary>
        /// Whether the formula gives y as a function of x: a lone expression without y, or y
        /// alone on one side and not on the other.
        /// </summary>
        public bool CanSolveForX()
        {
            if (right == null)
            {
                return !left.GetVariables().Contains(StringTable.GetString199());
            }
            return IsSolvedFor(StringTable.GetString199());
        }

        /// <summary>
        /// Whether x stands alone on one side and not on the other, as in x = 3.
        /// </summary>
        public bool CanSolveForY()
        {
            return right != null && IsSolvedFor(StringTable.GetString39());
        }

        /// <summary>
        /// The side opposite the lone variable name.
        /// </summary>
        public Expression2 SolveFor(string name)
        {
            if (IsVariable(left, name))
            {
                return right.Clone();
            }
            return left.Clone();
        }

        public List<string> GetVariables()
        {
            List<string> names = left.GetVariables();
            if (right != null)
            {
                names.AddRange(right.GetVariables());
            }
            return names.Distinct().OrderBy(name => name).ToList();
        }

        public void Simplify()
        {
            left.Normalize();
            right?.Normalize();
        }

        private bool IsSolvedFor(string name)
        {
            return (IsVariable(left, name) && !right.GetVariables().Contains(name)) || (IsVariable(right, name) && !left.GetVariables().Contains(name));
        }

        private static bool IsVariable(Expression2 side, string name)
        {
            return side.GetTerms().Count == 1 && side.GetTerms()[0].IsPositive() && side.GetTerms()[0].IsSingleOperand() && side.ToString() == name;
        }

        public override string ToString()
        {
            if (right == null)
            {
                return left.ToString();
            }
            return left.ToString() + RelationText() + right.ToString();
        }

        private string RelationText()
        {
            switch (relation)
            {
                case MathEquality.LessThan:
                    return "<";
                case MathEquality.LessThanOrEqual:
                    return "<=";
                case MathEquality.GreaterThan:
                    return ">";
                case MathEquality.GreaterThanOrEqual:
                    return ">=";
                default:
                    return "=";
            }
        }
    }
}
