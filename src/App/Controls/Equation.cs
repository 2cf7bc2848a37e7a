/*
 * Parses one equation or inequality into a left and a right expression, then rewrites it step by
 * step and records each intermediate form as a display line. SolveSteps drives the main path. It
 * factors common terms through CollectSideSteps and ExplainCommonTerms, gathers terms with the
 * target variable on the left through IsolateTerms, and expands square and cube terms with
 * ExpandSquares. It then completes the square, divides out a shared factor, or stops. Most methods
 * assign new values to LeftSide and RightSide, so call order decides what later steps see.
 * SubstituteAndReport and ExplainSolutionSteps plug in known values across a system, while
 * BuildSubstitutionReport, SolveQuadratic and EvaluateAt read the right side without assigning
 * either side.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Controls {
    /// <summary>
    /// Holds one relation as two parsed sides plus the separator text between them. The flags below
    /// carry solving progress between calls. CloneEquation rebuilds an instance from text, so a
    /// clone starts with every flag at its default.
    /// </summary>
    class Equation {
        /// <summary>
        /// Both sides are replaced by most rewriting methods. ToString reads them, so each recorded
        /// step shows their value at the moment it is added.
        /// </summary>
        public Expression2 LeftSide;
        public Expression2 RightSide;
        /// <summary>
        /// Assigned only by the constructor, from the separator it found; nothing here changes it
        /// afterwards.
        /// </summary>
        public EquationTypeByEquality Kind;
        public bool IsNormalized = false;
        /// <summary>
        /// Only IsSimpleLinear sets this, and nothing in this class clears it once it is true.
        /// </summary>
        public bool IsTrivial = false;
        /// <summary>
        /// Set by ExplainSolutionSteps after it runs SolveSteps. Once true, ExplainSolutionSteps
        /// returns no steps, and SubstituteAndReport re-solves for the left side's text instead.
        /// </summary>
        public bool IsSolved = false;
        /// <summary>
        /// Backing value for Degree. FormatDegreeNote reads it directly.
        /// </summary>
        private int degree;
        /// <summary>
        /// Written by the Degree setter on every assignment. SubstituteAndReport clears it at its
        /// start, so afterwards it tells whether that call moved Degree.
        /// </summary>
        public bool IsChanged = false;
        /// <summary>
        /// The constructor always overwrites this initial value. It is placed between the sides by
        /// ToString, CloneEquation and the step-line helpers.
        /// </summary>
        public string separator = StringTable.GetString3();
        /// <summary>
        /// BOTH only has a meaning in FindTermIndex. MoveAllTo does nothing for it, and MoveTerms
        /// treats any value other than LEFT as a move out of the right side.
        /// </summary>
        public enum Sides {
            LEFT,
            RIGHT,
            BOTH
        }
        /// <summary>
        /// Selects which terms IsolateTerms keeps on the left: every term, every term with an
        /// unknown, or only terms containing one named variable.
        /// </summary>
        public enum WhatStaysLeft {
            ALL_TERMS,
            ALL_UNKNOWNS,
            ONE_UNKNOWN
        }
        public enum EquationTypeByEquality {
            EQUATION,
            INEQUALITY
        }

        public int Degree
        {
            get
            {
                return degree;
            }
            set
            {
                // Only a positive value that differs from the current one is stored. Starting from
                // 2, setting 3 stores it and sets IsChanged. Setting 3 again, or setting 0, keeps
                // 3 and clears IsChanged.
                if (value > 0 && value != degree)
                {
                    degree = value;
                    IsChanged = true;
                }
                else
                    IsChanged = false;
            }
        }

        public Equation(string text)
        {
            // FindSeparator picks the first relation symbol present in the text. When it finds
            // none, it returns StringTable.GetString3().
            separator = FindSeparator(text);
            if (separator == StringTable.GetString3())
            {
                // With no symbol in the input, the text gets the GetString22 separator and
                // GetString11 as its right side, so the split below always yields at least two
                // parts.
                separator = StringTable.GetString22();
                text = text + separator + StringTable.GetString11();
            }
            // Only the first two parts are used, so any text after a second copy of the separator
            // is dropped.
            string[] sides = text.Split(new string[1] {
                separator
            }, StringSplitOptions.None);
            LeftSide = new Expression2(sides[0], true, null, null, false, false, false, StringTable.GetString4());
            RightSide = new Expression2(sides[1], true, null, null, false, false, false, StringTable.GetString4());
            // Only the GetString22 separator counts as an equation; every other separator makes
            // the instance an inequality.
            if (separator == StringTable.GetString22()) Kind = EquationTypeByEquality.EQUATION;
            else Kind = EquationTypeByEquality.INEQUALITY;
        }

        /// <summary>
        /// Solves for variable by running the rewriting passes in a fixed order and returns every
        /// recorded line. LeftSide and RightSide hold the final form afterwards. Exits return
        /// through TermExpander.NormalizeTerms, except the early exit below.
        /// </summary>
        public List<string> SolveSteps(string variable) {
            List<string> steps = new List<string>();
            steps.AddRange(CollectSideSteps(true, variable));
            // Gathers every term containing variable on the left and every other term on the
            // right, so the passes that follow see a single left-hand polynomial.
            steps.AddRange(IsolateTerms(WhatStaysLeft.ONE_UNKNOWN, variable));
            // Used to detect whether either expansion pass added lines. Only then does isolation
            // run a second time.
            int countBefore = steps.Count;
            steps.AddRange(ExpandSquares(variable, Expression3.TermItemType.SQR));
            steps.AddRange(ExpandSquares(variable, Expression3.TermItemType.SQR3));
            if (steps.Count > countBefore) steps.AddRange(IsolateTerms(WhatStaysLeft.ONE_UNKNOWN, variable));
            // Stops when the left side is already exactly the variable, or no longer contains it.
            // These steps skip the NormalizeTerms call made on every later exit.
            if ((LeftSide.ToString() == variable) || (!(LeftSide.ContainsVariable(variable)))) return steps;
            // Split from the left side as it stands here. The fallback near the end uses this list
            // even if the branch below replaces LeftSide.
            List<Expression2> parts = LeftSide.SplitTermsByVariable(variable);
            Expression2 collected = LeftSide.CollectByPower(variable);
            List<int> powers = collected.GetTermValues(variable);
            // Sorted ascending, so the tests below compare only the extremes. For example, [1, 2,
            // 3] passes the first test, while [1, 3] fails because it has two entries.
            powers.Sort();
            // Three distinct powers running from 1 to 3, with a right side that IsSingleRoot
            // accepts. Both sides are multiplied by the variable and the left is re-isolated and
            // re-collected.
            if (((powers.Count == 3) && (powers[0] == 1) && (powers[2] == 3)) && (RightSide.IsSingleRoot())) {
                collected = collected.MultiplyTerm(new Expression3(variable, null));
                RightSide = RightSide.MultiplyTerm(new Expression3(variable, null));
                EquationSolver.AddStepLinesPairwise(ref steps, collected.Render(null, null), RightSide.Render(null, null), separator);
                LeftSide = collected;
                steps.AddRange(IsolateTerms(WhatStaysLeft.ONE_UNKNOWN, variable));
                collected = LeftSide.CollectByPower(variable);
                powers = collected.GetTermValues(variable);
                powers.Sort();
            }
            // Exactly the powers 1 and 2 remain, so the equation is solved by completing the
            // square. The method always returns from inside this branch.
            if (((powers.Count == 2) && (powers[0] == 1) && (powers[1] == 2))) {
                LeftSide = collected;
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString401(), MarkupBuilder.FractionCloseMarkup) + MarkupBuilder.ReplaceWithValue(StringTable.GetString402(), MarkupBuilder.ListItemMarkup) + MarkupBuilder.ReplaceWithValue(StringTable.GetString403(), MarkupBuilder.FractionCloseMarkup));
                // The first two substituted terms drive the rest of the branch, so at least two
                // must come back.
                List<Expression3> terms = LeftSide.GetSubstitutedTerms(variable);
                Expression3 first = terms[0];
                Expression3 second = terms[1];
                // When the first term is not a single one, both sides are multiplied by it before
                // the square is built.
                if (!(first.IsSingleOne())) {
                    LeftSide = LeftSide.MultiplyTerm(first);
                    RightSide = RightSide.MultiplyTerm(first);
                    // Single-term factors are shown by rendering the sides. Otherwise the new left
                    // side is written out as the variable plus the simplified quotient
                    // second/first times the variable.
                    if (first.IsSingleTerm() && second.IsSingleTerm()) {
                        EquationSolver.AddStepLinesPairwise(ref steps, LeftSide.Render(null, null), RightSide.Render(null, null), separator);
                    }
                    else {
                        List<string> lines = new List<string>();
                        lines.Add(LeftSide.ToString());
                        LeftSide = new Expression2(variable + MarkupBuilder.ReplaceWithValue(StringTable.GetString17(), MarkupBuilder.CellSpacerMarkup), null);
                        Expression3 quotient = second.DivideBy(first);
                        quotient.RunRule(null, null);
                        Expression3 product = quotient.MultiplyBy((Expression3)variable);
                        LeftSide.AddTerm(product);
                        lines.Add(LeftSide.ToString());
                        EquationSolver.AddStepLinesPairwise(ref steps, lines, RightSide.Render(null, null), separator);
                    }
                    // Re-read from the rewritten left side, because scaling changed the linear
                    // term.
                    second = LeftSide.GetSubstitutedTerms(variable)[1];
                }
                _ = second.Sign2();
                // Copied before its sign is forced to plus, so half keeps the original sign for
                // the bracket and the final subtraction.
                Expression3 half = second.Copy();
                second.Sign2(MathHelpers.PlusSymbol);
                // The square added to both sides is built from the coefficient divided by the
                // fixed term and then squared. Its sign does not depend on the sign of the linear
                // term.
                Expression2 square = (Expression2)second.Copy().DivideBy(new Expression3(StringTable.GetString17(), null));
                square.Render(null, null);
                square = (Expression2)((Expression3)square).MultiplyBy((Expression3)square);
                // The same square is added to both sides, which keeps the relation balanced.
                LeftSide = LeftSide.AddExpression(square);
                RightSide = RightSide.AddExpression(square);
                EquationSolver.AddStepLinesToList(ref steps, LeftSide.ToString(), RightSide.Render(null, null), separator);
                // Divided by the GetString17 term and simplified by RunRule, giving the constant
                // that goes inside the bracket.
                half = half.DivideBy(new Expression3(StringTable.GetString17(), null));
                half.RunRule(null, null);
                // Records the bracketed form, wrapped in GetString350 and GetString354. The next
                // assignment drops the wrapping, leaving variable plus half for the root step.
                LeftSide = new Expression2(StringTable.GetString350() + variable + half.ToString() + StringTable.GetString354(), null);
                EquationSolver.AddStepLine(ref steps, LeftSide.ToString(), RightSide.ToString(), separator);
                LeftSide = new Expression2(variable + half.ToString(), null);
                // A purely constant right side is reduced by Solver.Reducer to a ComplexNumber,
                // and its text replaces the side. Any other right side is only wrapped in
                // DataTableMarkup before half is subtracted.
                if (RightSide.IsSingleConstant()) {
                    var reducer = new Solver.Reducer(RightSide);
                    ComplexNumber root = reducer.Reduce();
                    RightSide = new Expression2(root.ToString(), null);
                    EquationSolver.AddStepLine(ref steps, LeftSide.ToString(), RightSide.ToString(), separator);
                    // Subtracting half from the right leaves the variable alone on the left.
                    RightSide = RightSide.SubtractTerm(half);
                    LeftSide = (Expression2)variable;
                    EquationSolver.AddStepLinesToList(ref steps, LeftSide.ToString(), RightSide.Render(null, null), separator);
                }
                else {
                    RightSide = new Expression2(MarkupBuilder.ReplaceWithValue(RightSide.ToString(), MarkupBuilder.DataTableMarkup), null);
                    EquationSolver.AddStepLine(ref steps, LeftSide.ToString(), RightSide.ToString(), separator);
                    RightSide = RightSide.SubtractTerm(half);
                    LeftSide = (Expression2)variable;
                    EquationSolver.AddStepLinesToList(ref steps, LeftSide.ToString(), RightSide.Render(null, null), separator);
                }
                steps = TermExpander.NormalizeTerms(steps);
                return steps;
            }
            int count = parts.Count;
            // The shared-factor fallback only applies when the first and last split parts are
            // equal. Otherwise the steps so far are returned unchanged.
            if (!(parts[0].Equals(parts[count - 1]))) {
                steps = TermExpander.NormalizeTerms(steps);
                return steps;
            }
            Expression2 common = parts[0];
            Expression2 rest = null;
            // The variable divided by the common part becomes the new left side once the rest of
            // the left side has been moved over.
            Expression2 unknown = new Expression2(variable, true, null, null, false, false, false, StringTable.GetString4()).DivideBy(common);
            rest = LeftSide.SubstituteVariable(variable);
            rest.Render(null, null);
            // Shows the left with the common part replaced by rest, then keeps only unknown on the
            // left and multiplies the right side by rest.
            LeftSide = unknown.ReplaceTermWith(rest, -1, true);
            steps.Add(ToString());
            LeftSide = unknown;
            RightSide = RightSide.MultiplyExpression(rest);
            EquationSolver.AddStepLinesToList(ref steps, LeftSide.ToString(), RightSide.Render(null, null), separator);
            // Unless common is a single negated term, it is negated and the right side is divided
            // by it, leaving only the variable on the left.
            if (!(common.IsSingleNegated())) {
                common = common.Negated();
                common.Render(null, null);
                LeftSide = new Expression2(variable, true, null, null, false, false, false, StringTable.GetString4());
                RightSide = RightSide.DivideBy(common);
                EquationSolver.AddStepLinesToList(ref steps, LeftSide.ToString(), RightSide.Render(null, null), separator);
            }
            // A right side with no variables left is evaluated and the final line is recorded.
            if ((RightSide.GetVariableNames()).Count == 0) {
                RightSide.Evaluate(null);
                steps.Add(ToString());
            }
            steps = TermExpander.NormalizeTerms(steps);
            return steps;
        }

        /// <summary>
        /// Sorts the terms of both sides in place. No step line is recorded.
        /// </summary>
        public void ResetSides() {
            LeftSide.SortTerms(null);
            RightSide.SortTerms(null);
        }

        /// <summary>
        /// Moves terms across the separator so the chosen kind stays on the left, then records the
        /// new form. Left term i and right term i are handled together. variable is read only in
        /// ONE_UNKNOWN mode.
        /// </summary>
        public List<string> IsolateTerms(WhatStaysLeft mode = WhatStaysLeft.ALL_UNKNOWNS, string variable = "") {
            List<string> steps = new List<string>();
            // The opening collection is always called with StringTable.GetString3(), not with
            // variable.
            steps = CollectSideSteps(true, StringTable.GetString3());
            Expression2 kept = new Expression2(StringTable.GetString11(), true, null, null, false, false, false, StringTable.GetString4());
            Expression2 moved = new Expression2(StringTable.GetString11(), true, null, null, false, false, false, StringTable.GetString4());
            // Both accumulators are parsed from GetString11 and then have their first item
            // removed, so terms are collected starting from that emptied list.
            kept.GetItems().RemoveAt(0);
            moved.GetItems().RemoveAt(0);
            int leftCount = LeftSide.ItemCount();
            int rightCount = RightSide.ItemCount();
            int maxCount = Math.Max(leftCount, rightCount);
            for (int i = 0; i < maxCount; i++) {
                Expression3 leftTerm = null;
                Expression3 rightTerm = null;
                if (i < leftCount) leftTerm = LeftSide.GetItems()[i];
                if (i < rightCount) rightTerm = RightSide.GetItems()[i];
                // ALL_TERMS keeps left terms as they are and brings each right term over with a
                // minus sign. The right side then becomes GetString11.
                if (mode == WhatStaysLeft.ALL_TERMS) {
                    if (!(leftTerm == null)) kept.AddTerm(leftTerm);
                    if (!(rightTerm == null)) kept.SubtractTerm(rightTerm);
                    continue;
                }
                // In ALL_UNKNOWNS mode, a term with an unknown stays left, with right ones
                // negated, and every other term goes right, with left ones negated. For left [2x,
                // 3] and right [5], where only 2x reports an unknown, kept is 2x and moved is +5
                // then -3.
                if (mode == WhatStaysLeft.ALL_UNKNOWNS) {
                    if ((!(leftTerm == null)) && leftTerm.HasUnknown()) kept.AddTerm(leftTerm);
                    else if (!(leftTerm == null)) moved.SubtractTerm(leftTerm.Copy());
                    if ((!(rightTerm == null)) && rightTerm.HasUnknown()) kept.SubtractTerm(rightTerm);
                    else if (!(rightTerm == null)) moved.AddTerm(rightTerm);
                    continue;
                }
                // ONE_UNKNOWN applies the same split, but tests ContainsVariable for the named
                // variable instead of HasUnknown.
                if ((!(leftTerm == null)) && leftTerm.ContainsVariable(variable)) kept.AddTerm(leftTerm);
                else if (!(leftTerm == null)) moved.SubtractTerm(leftTerm.Copy());
                if ((!(rightTerm == null)) && rightTerm.ContainsVariable(variable)) kept.SubtractTerm(rightTerm.Copy());
                else if (!(rightTerm == null)) moved.AddTerm(rightTerm);
            }
            // With nothing kept on the left, the equation is left as it was and only the opening
            // collection steps are returned.
            if (kept.ItemCount() == 0) return steps;
            // An empty right side is replaced by an expression parsed from GetString11, so the
            // relation never prints with a blank side.
            if (moved.ItemCount() == 0) moved = new Expression2(StringTable.GetString11(), true, null, null, false, false, false, StringTable.GetString4());
            LeftSide = kept;
            RightSide = moved;
            steps.Add(ToString());
            steps.AddRange(CollectSideSteps(false, StringTable.GetString3()));
            return steps;
        }

        /// <summary>
        /// When explainCommon is true, ExplainCommonTerms runs first and may rewrite the sides. The
        /// current sides are then appended as paired lines.
        /// </summary>
        public List<string> CollectSideSteps(bool explainCommon = true, string variable = "") {
            List<string> steps = new List<string>();
            if (explainCommon) steps = ExplainCommonTerms(variable);
            EquationSolver.AddStepLinesPairwise(ref steps, LeftSide.Render(null, null), RightSide.Render(null, null), separator);
            return steps;
        }

        /// <summary>
        /// The body is empty, so calling it has no effect.
        /// </summary>
        public void NoOpMark(string text) {
        }

        /// <summary>
        /// Removes square (SQR) or cube (SQR3) terms in variable by moving each term alone to the
        /// left and dividing both sides by its power. The work is done on a copy and the sides are
        /// only adopted when no such term remains. Any other type returns no steps.
        /// </summary>
        public List<string> ExpandSquares(string variable, Expression3.TermItemType type) {
            List<string> steps = new List<string>();
            double power = 0D;
            if (type == Expression3.TermItemType.SQR) power = 2D;
            else if (type == Expression3.TermItemType.SQR3) power = 3D;
            else return steps;
            if (FindTermIndex(type, Sides.BOTH, variable) < 0) return steps;
            bool changed = true;
            // Working on a copy means a failed expansion leaves LeftSide, RightSide and the
            // returned steps untouched.
            Equation copy = CloneEquation();
            int rounds = 0;
            // Caps the loop at three expanded terms. Without a cap, a rewrite that keeps producing
            // a matching term would never stop.
            int maxRounds = 3;
            while (changed && (rounds < maxRounds)) {
                changed = false;
                if (copy.FindTermIndex(type, Sides.BOTH, variable) < 0) break;
                // Everything is moved right first. The first matching term is then moved back
                // alone, so the left side holds that single term.
                copy.MoveAllTo(Sides.RIGHT);
                copy.RightSide.Render(null, null);
                int index = copy.FindTermIndex(type, Sides.RIGHT, variable);
                if (index >= 0) {
                    rounds++;
                    copy.MoveTerms(index, 1, Sides.RIGHT, Sides.LEFT);
                    copy.LeftSide.Render(null, null);
                    copy.Normalize();
                    steps.Add(copy.ToString());
                    steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString404()+power.ToString()+ StringTable.GetString358(), MarkupBuilder.FractionCloseMarkup));
                    // SubtractConstant routes through SubtractTerm, which divides both sides by
                    // the value. Here that value is 2 for SQR and 3 for SQR3.
                    copy.SubtractConstant(power);
                    steps.Add(copy.ToString());
                    steps.AddRange(copy.CollectSideSteps(true, StringTable.GetString3()));
                    changed = true;
                }
            }
            // The copy's sides are adopted only if at least one round ran and no matching term
            // remains. For example, a fourth matching term left after three rounds discards all
            // recorded steps.
            if ((rounds > 0) && (copy.FindTermIndex(type, Sides.BOTH, variable) < 0)) {
                LeftSide = copy.LeftSide;
                RightSide = copy.RightSide;
            }
            else steps.Clear();
            return steps;
        }

        /// <summary>
        /// Drops zero terms from both sides in place. No step line is recorded.
        /// </summary>
        public void Normalize() {
            LeftSide.RemoveZeroTerms();
            RightSide.RemoveZeroTerms();
        }

        /// <summary>
        /// Subtracts the moving side from the other side and then empties it. It is skipped when
        /// the moving side IsSingleRoot, and it does nothing for BOTH.
        /// </summary>
        public void MoveAllTo(Sides side) {
            if (side == Sides.RIGHT) {
                if (!(LeftSide.IsSingleRoot())) {
                    RightSide.SubtractExpression(LeftSide);
                    LeftSide.RemoveTerms(0, LeftSide.ItemCount());
                }
            }
            else if (side == Sides.LEFT) {
                if (!(RightSide.IsSingleRoot())) {
                    LeftSide.SubtractExpression(RightSide);
                    RightSide.RemoveTerms(0, RightSide.ItemCount());
                }
            }
        }

        public void MoveTerms(int start, int count, Sides from, Sides to) {
            if (from == Sides.LEFT) {
                // Takes the terms before removing them, because TakeTerms reads the very range
                // that RemoveTerms deletes.
                RightSide.SubtractExpression(LeftSide.TakeTerms(start, count));
                LeftSide.RemoveTerms(start, count);
            }
            else {
                LeftSide.SubtractExpression(RightSide.TakeTerms(start, count));
                RightSide.RemoveTerms(start, count);
            }
        }

        /// <summary>
        /// For LEFT or RIGHT, returns the index of the first flagged term at or after start within
        /// that side. For BOTH, the left flags are followed by the right flags, so with left
        /// [false, true] and right [true] the result is 1. An index at or beyond the left count
        /// points into the right side.
        /// </summary>
        public int FindTermIndex(Expression3.TermItemType type, Sides side, string variable = "", int start = 0) {
            if (side == Sides.RIGHT) return RightSide.GetTermFlags(type, variable).IndexOf(true, start);
            else if (side == Sides.LEFT) return LeftSide.GetTermFlags(type, variable).IndexOf(true, start);
            List<bool> flags = LeftSide.GetTermFlags(type, variable);
            flags.AddRange(RightSide.GetTermFlags(type, variable));
            return flags.IndexOf(true, start);
        }

        /// <summary>
        /// Despite the name, divides both sides by divisor and records the resulting equation as
        /// one line.
        /// </summary>
        public List<string> SubtractTerm(Expression2 divisor) {
            List<string> steps = new List<string>();
            LeftSide = LeftSide.DivideBy(divisor);
            RightSide = RightSide.DivideBy(divisor);
            steps.Add(ToString());
            return steps;
        }

        /// <summary>
        /// Converts the number to an Expression2 and divides both sides by it through SubtractTerm.
        /// </summary>
        public List<string> SubtractConstant(double value) {
            return SubtractTerm((Expression2)value);
        }

        /// <summary>
        /// When a side has a negative lead term, splits it with SeparateCommonFactor into a
        /// remaining expression ([0]) and a factor term ([1]). It shows the factored form, then
        /// moves each factor onto the opposite side. If variable is non-empty and no split factor
        /// contains it, nothing changes and no steps are returned.
        /// </summary>
        public List<string> ExplainCommonTerms(string variable="") {
            List<string> steps = new List<string>();
            // Both sides are split, and after the explanation line each side receives the other
            // side's factor via ReplaceTerm with -1.
            if (LeftSide.HasNegativeLeadTerm() && RightSide.HasNegativeLeadTerm()) {
                List<object> leftParts = LeftSide.SeparateCommonFactor();
                List<object> rightParts = RightSide.SeparateCommonFactor();
                // With both sides split, the early exit needs both factors to lack the variable.
                // One factor containing it is enough to go on.
                if (variable.Length>0 && !((Expression3)leftParts[1]).ContainsVariable(variable) && !((Expression3)rightParts[1]).ContainsVariable(variable))
                {
                    return steps;
                }
                string leftText = TermExpander.JoinSignedTerms(leftParts[0].ToString(), StringTable.GetString3(), true, false) + StringTable.GetString5() + TermExpander.JoinSignedTerms(StringTable.GetString3(), leftParts[1].ToString(), false, true);
                string rightText = TermExpander.JoinSignedTerms(rightParts[0].ToString(), StringTable.GetString3(), true, false) + StringTable.GetString5() + TermExpander.JoinSignedTerms(StringTable.GetString3(), rightParts[1].ToString(), false, true);
                EquationSolver.AddStepLine(ref steps, leftText, rightText, separator);
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString306(), MarkupBuilder.FractionCloseMarkup));
                LeftSide = (Expression2)leftParts[0];
                RightSide = (Expression2)rightParts[0];
                LeftSide = LeftSide.ReplaceTerm((Expression3)rightParts[1], -1);
                RightSide = RightSide.ReplaceTerm((Expression3)leftParts[1], -1);
                EquationSolver.AddStepLine(ref steps, LeftSide.ToString(), RightSide.ToString(), separator);
            }
            else if (LeftSide.HasNegativeLeadTerm()) {
                List<object> leftParts = LeftSide.SeparateCommonFactor();
                if (variable.Length>0 && !((Expression3)leftParts[1]).ContainsVariable(variable))
                {
                    return steps;
                }
                string leftText = TermExpander.JoinSignedTerms(leftParts[0].ToString(), StringTable.GetString3(), true, false) + StringTable.GetString5() + TermExpander.JoinSignedTerms(StringTable.GetString3(), leftParts[1].ToString(), false, true);
                EquationSolver.AddStepLine(ref steps, leftText, RightSide.ToString(), separator);
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString306(), MarkupBuilder.FractionCloseMarkup));
                LeftSide = (Expression2)leftParts[0];
                RightSide = RightSide.ReplaceTerm((Expression3)leftParts[1], -1);
                EquationSolver.AddStepLine(ref steps, LeftSide.ToString(), RightSide.ToString(), separator);
            }
            else if (RightSide.HasNegativeLeadTerm()) {
                List<object> rightParts = RightSide.SeparateCommonFactor();
                if (variable.Length>0 && !((Expression3)rightParts[1]).ContainsVariable(variable))
                {
                    return steps;
                }
                string rightText = TermExpander.JoinSignedTerms(rightParts[0].ToString(), StringTable.GetString3(), true, false) + StringTable.GetString5() + TermExpander.JoinSignedTerms(StringTable.GetString3(), rightParts[1].ToString(), false, true);
                EquationSolver.AddStepLine(ref steps, LeftSide.ToString(), rightText, separator);
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString306(), MarkupBuilder.FractionCloseMarkup));
                LeftSide = LeftSide.ReplaceTerm((Expression3)rightParts[1], -1);
                RightSide = (Expression2)rightParts[0];
                EquationSolver.AddStepLine(ref steps, LeftSide.ToString(), RightSide.ToString(), separator);
            }
            return steps;
        }

        /// <summary>
        /// The larger of the two sides' MaxDegree values.
        /// </summary>
        public int MaxPower() {
            return Math.Max(LeftSide.MaxDegree(), RightSide.MaxDegree());
        }

        /// <summary>
        /// Symbols are tested in a fixed order and the first one contained wins. Text containing
        /// both GreaterOrEqualSymbol and EqualSymbol therefore returns GreaterOrEqualSymbol. With
        /// no symbol found, StringTable.GetString3() is returned.
        /// </summary>
        public static string FindSeparator(string text) {
            if (text.Contains(MathHelpers.GreaterOrEqualSymbol)) return MathHelpers.GreaterOrEqualSymbol;
            if (text.Contains(MathHelpers.LessOrEqualSymbol)) return MathHelpers.LessOrEqualSymbol;
            if (text.Contains(MathHelpers.GreaterSymbol)) return MathHelpers.GreaterSymbol;
            if (text.Contains(MathHelpers.LessSymbol)) return MathHelpers.LessSymbol;
            if (text.Contains(MathHelpers.EqualSymbol)) return MathHelpers.EqualSymbol;
            return StringTable.GetString3();
        }

        /// <summary>
        /// Union removes duplicates and lists the left side's names first. Other methods rely on
        /// that order when they take element 0.
        /// </summary>
        public List<string> AllVariables() {
            return LeftSide.GetVariableNames().Union(RightSide.GetVariableNames()).ToList();
        }

        /// <summary>
        /// True when at most one variable appears and the left side is a single UNKNOWN-flagged
        /// term that evaluates to 1. The result is cached in IsTrivial, so a true answer is never
        /// recomputed.
        /// </summary>
        public bool IsSimpleLinear() {
            if (IsTrivial) return IsTrivial;
            var variables = AllVariables();
            // The ItemCount check comes before indexing the flags and items at 0, so the
            // short-circuit keeps that indexing within range.
            if (variables.Count<=1 && LeftSide.ItemCount()==1 && LeftSide.GetTermFlags(Expression3.TermItemType.UNKNOWN, StringTable.GetString3())[0] && LeftSide.GetItems()[0].Evaluate()== 1)
            {
                IsTrivial = true;
            }
            return IsTrivial;
        }

        /// <summary>
        /// Used while solving a system. It substitutes the already-known variables this equation
        /// shares, solves for what remains, and tags the last line with Degree = level + 1. If
        /// every variable is already known, only IsSimpleLinear runs and no steps are returned.
        /// </summary>
        public List<string> SubstituteAndReport(List<string> known, Dictionary<string, Expression2> values, Dictionary<string, int> degrees, int level = 0) {
            IsChanged = false;
            List<string> steps = new List<string>();
            List<string> names = AllVariables();
            List<string> shared = names.Intersect(known).ToList();
            // Intersect and Union both remove duplicates, so equal counts mean every variable here
            // is in known.
            if (shared.Count != names.Count) {
                if (shared.Count > 0) {
                    steps.Add(MarkupBuilder.ReplaceWithValue(FormatDegreeNote(shared, degrees), MarkupBuilder.FractionCloseMarkup));
                    // Bindings follow the order of known, not of this equation's variables, and
                    // each one records its own line.
                    for (int i = 0; i < known.Count; i++) {
                        var name = known[i];
                        if (!shared.Contains(name)) continue;
                        LeftSide.BindVariables(values, name);
                        RightSide.BindVariables(values, name);
                        steps.Add(ToString());
                    }
                    // An already solved equation is re-solved for its left side's text. Otherwise
                    // ExplainSolutionSteps picks the first unknown left.
                    if (IsSolved) {
                        steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString405(), MarkupBuilder.FractionCloseMarkup));
                        steps.AddRange(SolveSteps(LeftSide.ToString()));
                    }
                    else steps.AddRange(ExplainSolutionSteps(known));
                    Degree = level + 1;
                    // Appends the step marker for Degree to the last line. Each branch has added
                    // at least one line by now, so the index is valid.
                    steps[steps.Count - 1]+=(MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(Degree, MarkupBuilder.StepPrefix),MarkupBuilder.FractionCloseMarkup));
                }
                else if (!IsSolved) {
                    steps.AddRange(ExplainSolutionSteps(known));
                    Degree = level + 1;
                    steps[steps.Count - 1] += (MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(Degree, MarkupBuilder.StepPrefix), MarkupBuilder.FractionCloseMarkup));
                }
            }
            IsSimpleLinear();
            return steps;
        }

        /// <summary>
        /// Returns nothing once IsSolved is set. Otherwise it solves for the first variable not in
        /// known, which comes from AllVariables order, and marks the equation solved.
        /// </summary>
        public List<string> ExplainSolutionSteps(List<string> known) {
            List<string> steps = new List<string>();
            if (IsSolved) return steps;
            List<string> remaining = AllVariables();
            int total = remaining.Count;
            remaining.RemoveAll(name => known.Contains(name));
            string target = remaining[0];
            // A single-variable equation gets the GetString406 introduction. Otherwise
            // GetString407 is formatted with the target, the GetString408 text and Degree.
            if (total == 1) steps.Add(MarkupBuilder.ReplaceWithValue(string.Format(StringTable.GetString406(), target), MarkupBuilder.FractionCloseMarkup));
            else steps.Add(MarkupBuilder.ReplaceWithValue(string.Format(StringTable.GetString407(), target, StringTable.GetString408(), Degree), MarkupBuilder.FractionCloseMarkup));
            steps.AddRange(SolveSteps(target));
            IsSolved = true;
            ToString();
            return steps;
        }

        /// <summary>
        /// Builds one sentence listing each name with its degree from degrees, so every name must
        /// be a key there. The sentence ends with this equation's own degree. For three names the
        /// shape is GetString372 d0, GetString399 d1, GetString329 d2, GetString409 own,
        /// GetString358. A single name uses the first and last pieces together.
        /// </summary>
        string FormatDegreeNote(List<string> names, Dictionary<string, int> degrees) {
            string text = StringTable.GetString3();
            int count = names.Count;
            string ownDegree = StringTable.GetString408() + degree.ToString();
            for (int i = 0; i < count; i++) {
                string name = names[i];
                int nameDegree = degrees[name];
                string degreeText = StringTable.GetString408() + nameDegree.ToString();
                if (i == 0 && count == 1)
                    text = StringTable.GetString372() + degreeText + StringTable.GetString409() + ownDegree + StringTable.GetString358();
                else if (i == 0)
                    text = StringTable.GetString372() + degreeText;
                else if (i == count - 1)
                    text = text + StringTable.GetString329() + degreeText + StringTable.GetString409() + ownDegree + StringTable.GetString358();
                else
                    text = text + StringTable.GetString399() + degreeText;
            }
            return text;
        }

        /// <summary>
        /// Returns a dictionary keyed by StringTable entries: the lines, the result text, the
        /// variable and the left side's text. It describes the right side in terms of variable and,
        /// when values are given, substitutes them and evaluates. LeftSide and RightSide are not
        /// reassigned.
        /// </summary>
        public Dictionary<string, object> BuildSubstitutionReport(string variable, Dictionary<string, Expression2> values = null) {
            var leftText = LeftSide.ToString();
            var lines = new List<string>();
            string result = StringTable.GetString3();
            var report = new Dictionary<string, object>();
            // The lines list is stored before anything else, so the early return below still hands
            // back the list it filled.
            report[StringTable.GetString297()]=lines;
            report[StringTable.GetString298()] = result;
            report[StringTable.GetString410()] = variable;
            report[StringTable.GetString411()] = leftText;
            Expression2 expression = RightSide.Clone();
            // When variable equals GetString3, the right side's first variable is used instead.
            // With no variables at all, the report is a single GetString11 line and result.
            if(variable==StringTable.GetString3())
            {
                var names = expression.GetVariableNames();
                if (names.Count==0)
                {
                    lines.Add(StringTable.GetString11());
                    report[StringTable.GetString298()] = StringTable.GetString11();
                    return report;
                }
                else
                {
                    variable = names[0];
                }
            }
            report[StringTable.GetString410()] = variable;
            report[StringTable.GetString411()] = leftText;
            lines.Add(ToString());
            string header = MarkupBuilder.ReplaceMarkers(leftText, variable, StringTable.GetString3());
            lines.Add(header);
            var rendered = expression.GetRenderedTerms(variable);
            rendered = TermExpander.WrapEach(StringTable.GetString299(), rendered, StringTable.GetString3());
            lines.AddRange(rendered);
            if(values!=null && values.Count>0)
            { 
                // Re-parsed from text, so binding values works on a fresh expression rather than
                // on the clone rendered above.
                expression = new Expression2(expression.ToString(), true, null, null, false, false, false, StringTable.GetString4());
                lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString412() + MarkupBuilder.JoinPairs(values), MarkupBuilder.FractionCloseMarkup));
                expression.BindVariables(values, StringTable.GetString3());
                List<string> substituted=new List<string>();
                // Fully bound, the expression is evaluated and its logged lines are shown.
                // Otherwise only its rendered form is shown.
                if(expression.GetVariableNames().Count==0)
                {
                    expression.Evaluate(null);
                    substituted = TermExpander.WrapEach(StringTable.GetString299(), expression.Context.Lines, StringTable.GetString3());
                }
                else substituted = TermExpander.WrapEach(StringTable.GetString299(), expression.Render(null, null), StringTable.GetString3());
                lines.AddRange(substituted);
            }
            report[StringTable.GetString298()] = expression.ToString();
            report[StringTable.GetString297()] = lines;
            return report;
        }

        /// <summary>
        /// Sets the right side (one variable) to zero and solves that, then checks each root by
        /// evaluating the zeroed expression and the original right side, and labels the sign of
        /// each value. The lines go to Items, the last line to Title, and the numbers to Tag. Any
        /// other variable count returns an empty DisplayState.
        /// </summary>
        public DisplayState SolveQuadratic() {
            var state = new DisplayState();
            List<string> lines = new List<string>();
            Expression2 expression = RightSide.Clone();
            List<string> names = RightSide.GetVariableNames();
            if (names.Count != 1) return state;
            string name = names[0];
            string left = LeftSide.ToString();
            lines.Add(ToString());
            lines.Add(MarkupBuilder.ReplaceMarkers(left, name, StringTable.GetString3()));
            List<string> rendered = expression.GetRenderedTerms(name);
            rendered = TermExpander.WrapEach(StringTable.GetString299(), rendered, StringTable.GetString3());
            rendered.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString413(), MarkupBuilder.FractionCloseMarkup));
            rendered.Add(MarkupBuilder.ReplaceMarkers(left, name, StringTable.GetString11()));
            lines.AddRange(rendered);
            Expression2 check = new Expression2(expression.ToString(), true, null, null, false, false, false, StringTable.GetString4());
            List<string> checkTerms = check.GetRenderedTerms(name);
            checkTerms = TermExpander.WrapEach(StringTable.GetString299(), checkTerms, StringTable.GetString3());
            string header = MarkupBuilder.ReplaceMarkers(MarkupBuilder.ReplaceWithValue(StringTable.GetString17(), MarkupBuilder.CellSpacerMarkup) + left, name + MarkupBuilder.ReplaceWithValue(StringTable.GetString17(), MarkupBuilder.CellSpacerMarkup), StringTable.GetString3());
            checkTerms.Insert(0, header);
            // A new equation is built from the right side's text plus GetString414, so its left
            // side holds the expression being solved.
            Equation zeroed = new Equation(expression.ToString() + StringTable.GetString414());
            Dictionary<string, double> values = new Dictionary<string, double>();
            List<double> results = new List<double>();
            // A highest power of 2 selects the quadratic solver. Any other maximum goes to
            // SolveSteps in the else branch.
            if (zeroed.LeftSide.GetTermValues(name).Max() == 2) {
                Dictionary<string, object> solution = EquationSolver.SolveQuadraticEquation(zeroed.ToString(), StringTable.GetString22());
                // When the GetString82 entry of the solution is 0, the linear solver is used
                // instead, and its result replaces the quadratic one.
                if (Convert.ToDouble(solution[StringTable.GetString82()]) == 0) {
                    solution = EquationSolver.SolveLinearEquation(zeroed.ToString(), StringTable.GetString22());
                }
                lines.AddRange((List<string>)solution[StringTable.GetString297()]);
                // Both roots are read even when they coincide. firstValue and secondValue are the
                // zeroed expression evaluated at each root.
                double root1 = Convert.ToDouble(solution[StringTable.GetString309()]);
                double root2 = Convert.ToDouble(solution[StringTable.GetString310()]);
                values[name] = root1;
                Expression2 firstCheck = new Expression2(zeroed.LeftSide.ToString(), true, null, null, false, false, false, StringTable.GetString4());
                double firstValue = firstCheck.EvaluateWithLog(values);
                values[name] = root2;
                Expression2 secondCheck = new Expression2(zeroed.LeftSide.ToString(), true, null, null, false, false, false, StringTable.GetString4());
                double secondValue = secondCheck.EvaluateWithLog(values);
                string firstSign = DescribeSign(root1);
                string secondSign = DescribeSign(root2);
                // Equal roots produce one check block, and Tag receives [root, value].
                if (root1 == root2) {
                    lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString415()+name+StringTable.GetString153()+root1.ToString()+StringTable.GetString416(), MarkupBuilder.FractionCloseMarkup));
                    lines.AddRange(checkTerms);
                    values[name] = root1;
                    check.Context.Prefixes.Add(StringTable.GetString299());
                    double checkValue = check.EvaluateWithLog(values);
                    check.Context.Lines.Insert(1, header);
                    lines.AddRange(check.Context.Lines);
                    firstSign = DescribeSign(checkValue);
                    lines.Add(FormatCheckLine(root1,checkValue,name,left,firstSign));
                    lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString412()+name+StringTable.GetString153()+root1.ToString()+StringTable.GetString417(), MarkupBuilder.FractionCloseMarkup));
                    firstCheck.Context.Lines.RemoveAt(0);
                    lines.AddRange(TermExpander.WrapEach(StringTable.GetString299(), firstCheck.Context.Lines, StringTable.GetString3()));
                    lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString418()+firstSign+ StringTable.GetString419(),MarkupBuilder.FractionCloseMarkup));
                    lines.Add(string.Format(StringTable.GetString420(), root1, firstValue, firstSign));
                    results.Add(root1);
                    results.Add(firstValue);
                }
                else {
                    // Parsed from check's text before check is evaluated, so the second root gets
                    // its own Context log.
                    Expression2 secondExpression = new Expression2(check.ToString(), true, null, null, false, false, false, StringTable.GetString4());
                    lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString415()+name+StringTable.GetString153()+root1.ToString()+StringTable.GetString416(), MarkupBuilder.FractionCloseMarkup));
                    lines.AddRange(checkTerms);
                    check.Context.Prefixes.Add(StringTable.GetString299());
                    values[name] = root1;
                    double checkValue = check.EvaluateWithLog(values);
                    // The first logged line is replaced by an introduction naming the root, and
                    // the header goes into the second position.
                    check.Context.Lines.RemoveAt(0);
                    check.Context.Lines.Insert(0, MarkupBuilder.ReplaceWithValue(StringTable.GetString412()+name+ StringTable.GetString153()+root1.ToString()+StringTable.GetString358(), MarkupBuilder.FractionCloseMarkup));
                    check.Context.Lines.Insert(1, header);
                    lines.AddRange(check.Context.Lines);
                    firstSign = DescribeSign(checkValue);
                    lines.Add(FormatCheckLine(root1,checkValue,name,left,firstSign));
                    lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString412()+name+StringTable.GetString153()+root1.ToString()+StringTable.GetString417(), MarkupBuilder.FractionCloseMarkup));
                    firstCheck.Context.Lines.RemoveAt(0);
                    lines.AddRange(TermExpander.WrapEach(left + StringTable.GetString153(), firstCheck.Context.Lines, StringTable.GetString3()));
                    lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString412()+name+StringTable.GetString153()+root2.ToString(), MarkupBuilder.FractionCloseMarkup));
                    secondExpression.Context.Prefixes.Add(StringTable.GetString299());
                    values[name] = root2;
                    checkValue = secondExpression.EvaluateWithLog(values);
                    secondExpression.Context.Lines.RemoveAt(0);
                    secondExpression.Context.Lines.Insert(0, header);
                    lines.AddRange(secondExpression.Context.Lines);
                    secondSign = DescribeSign(checkValue);
                    lines.Add(FormatCheckLine(root2,checkValue,name,left,secondSign));
                    lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString412()+name+StringTable.GetString153()+root2.ToString()+StringTable.GetString417(), MarkupBuilder.FractionCloseMarkup));
                    secondCheck.Context.Lines.RemoveAt(0);
                    lines.AddRange(TermExpander.WrapEach(StringTable.GetString299(), secondCheck.Context.Lines, StringTable.GetString3()));
                    lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString421(),MarkupBuilder.FractionCloseMarkup));
                    lines.Add(string.Format(StringTable.GetString422(), root1, firstValue, firstSign, root2, secondValue, secondSign));
                    // Two distinct roots give Tag the values [root1, value1, root2, value2].
                    results.Add(root1);
                    results.Add(firstValue);
                    results.Add(root2);
                    results.Add(secondValue);
                }
            }
            else {
                lines.AddRange(zeroed.SolveSteps(name));
                double root = Convert.ToDouble(zeroed.RightSide.ToString());
                values[name] = root;
                Expression2 rootCheck = new Expression2(RightSide.ToString(), true, null, null, false, false, false, StringTable.GetString4());
                // Evaluates the original right side, not the zeroed one, at the root. That value
                // is what Tag reports next to the root.
                double rootValue = rootCheck.EvaluateWithLog(values);
                lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString415()+name+StringTable.GetString153()+root.ToString()+StringTable.GetString423(),MarkupBuilder.FractionCloseMarkup));
                lines.AddRange(checkTerms);
                check.Context.Prefixes.Add(StringTable.GetString299());
                double checkValue = check.EvaluateWithLog(values);
                check.Context.Lines.Insert(1, header);
                lines.AddRange(check.Context.Lines);
                string sign = DescribeSign(checkValue);
                lines.Add(FormatCheckLine(root,checkValue,name,left,sign));
                lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString412()+name+StringTable.GetString153()+root.ToString()+StringTable.GetString417(), MarkupBuilder.FractionCloseMarkup));
                rootCheck.Context.Lines.RemoveAt(0);
                lines.AddRange(TermExpander.WrapEach(left + StringTable.GetString153(), rootCheck.Context.Lines, StringTable.GetString3()));
                lines.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString418()+sign+ StringTable.GetString419(),MarkupBuilder.FractionCloseMarkup));
                lines.Add(string.Format(StringTable.GetString420(), root, rootValue, sign));
                results.Add(root);
                results.Add(rootValue);
            }
            state.Items = lines;
            state.Title = lines[lines.Count - 1];
            state.Tag = results;
            return state;
        }

        /// <summary>
        /// Evaluates the right side at each point and returns the values in the same order, so an
        /// empty input gives an empty array. A right side with two or more variables returns null.
        /// With no variable, the point is bound under StringTable.GetString3().
        /// </summary>
        public double[] EvaluateAt(double[] points) {
            List<string> names = RightSide.GetVariableNames();
            if (names.Count > 1) return null;
            string name;
            if (names.Count == 0) name = StringTable.GetString3();
            else name = names[0];
            int count = points.Length;
            double[] results = new double[count];
            Dictionary<string, double> values = new Dictionary<string, double>();
            for (int i = 0; i < count; i++) {
                double point = points[i];
                values[name] = point;
                // Re-parsed for every point, so each evaluation starts from the unbound right
                // side.
                Expression2 expression = new Expression2(RightSide.ToString(), true, null, null, false, false, false, StringTable.GetString4());
                double value = expression.Evaluate(values);
                results[i] = value;
            }
            return results;
        }

        /// <summary>
        /// Works on a clone and leaves this equation unchanged. The target defaults to GetString39,
        /// or to the first right-side variable when there is more than one. The right side with
        /// term replaced is subtracted from replacement, and that is added to the right side with
        /// the target replaced. The left side must have at least one variable, since element 0 is
        /// read.
        /// </summary>
        public Equation Substitute(string term, string replacement) {
            List<string> rightNames = RightSide.GetVariableNames();
            List<string> leftNames = LeftSide.GetVariableNames();
            string leftName = leftNames[0];
            string target = StringTable.GetString39();
            if (rightNames.Count > 1) target = rightNames[0];
            Equation result = CloneEquation();
            result.RightSide.GetRenderedTerms(target);
            Expression2 source = result.RightSide;
            Expression2 divisor = source.Clone();
            divisor = divisor.ReplaceTerm(new Expression3(term, null), -1);
            Expression2 replaced = new Expression2(replacement, null);
            replaced = replaced.SubtractExpression(divisor);
            result.RightSide = source.ReplaceTerm(new Expression3(target, null), -1).AddExpression(replaced);
            return result;
        }

        /// <summary>
        /// Same as Substitute, except the cloned right side is first passed through Negated and
        /// then NegateTerms before the replacements.
        /// </summary>
        public Equation SubstituteNegated(string term, string replacement) {
            List<string> rightNames = RightSide.GetVariableNames();
            List<string> leftNames = LeftSide.GetVariableNames();
            string leftName = leftNames[0];
            string target = StringTable.GetString39();
            if (rightNames.Count > 1) target = rightNames[0];
            Equation result = CloneEquation();
            result.RightSide.GetRenderedTerms(target);
            Expression2 source = result.RightSide;
            source = source.Negated();
            source = source.NegateTerms();
            Expression2 divisor = source.Clone();
            divisor = divisor.ReplaceTerm(new Expression3(term, null), -1);
            Expression2 replaced = new Expression2(replacement, null);
            replaced = replaced.SubtractExpression(divisor);
            result.RightSide = source.ReplaceTerm(new Expression3(target, null), -1).AddExpression(replaced);
            return result;
        }

        /// <summary>
        /// Fills the GetString424 template by replacing the GetString425 to GetString428 markers,
        /// then picks the relation text by the sign of value. Zero is an exact test, so 1e-12
        /// counts as positive.
        /// </summary>
        static string FormatCheckLine(double root, double value, string name, string left, string sign) {
            string text = StringTable.GetString424();
            text = text.Replace(StringTable.GetString425(), left).Replace(StringTable.GetString426(), name).Replace(StringTable.GetString427(), sign).Replace(StringTable.GetString428(), root.ToString());
            if (value == 0)
                return text.Replace(StringTable.GetString429(), StringTable.GetString22());
            else if (value > 0)
                return text.Replace(StringTable.GetString429(), StringTable.GetString180());
            else
                return text.Replace(StringTable.GetString429(), StringTable.GetString182());
        }

        /// <summary>
        /// Three-way label on an exact comparison with zero, so any nonzero value, however small,
        /// gets the positive or negative label.
        /// </summary>
        static string DescribeSign(double value) {
            if (value == 0)
                return StringTable.GetString430();
            else if (value > 0)
                return StringTable.GetString431();
            else
                return StringTable.GetString432();
        }

        /// <summary>
        /// Applies the precision to a clone and returns its text, so this equation's sides keep
        /// their own precision.
        /// </summary>
        public string ScaleBy(int precision) {
            Equation copy = CloneEquation();
            copy.LeftSide.SetPrecision(precision);
            copy.RightSide.SetPrecision(precision);
            return copy.ToString();
        }

        /// <summary>
        /// Joins the sides with separator, padded on each side by GetString49. Step lines and
        /// CloneEquation both rely on this text format.
        /// </summary>
        public override string ToString() {
            return LeftSide.ToString() + StringTable.GetString49() + separator + StringTable.GetString49() + RightSide.ToString();
        }

        /// <summary>
        /// Rebuilds an equation by re-parsing ToString's text. The copy shares no expression
        /// objects with this one, its Kind comes from the separator again, and IsSolved, IsTrivial,
        /// IsChanged and Degree are back at their defaults.
        /// </summary>
        public Equation CloneEquation() {
            return new Equation(LeftSide.ToString() + StringTable.GetString49() + separator + StringTable.GetString49() + RightSide.ToString());
        }
    }
}
