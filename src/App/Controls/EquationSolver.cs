/*
 * Builds step-by-step worked solutions for equations, inequalities, chained inequalities and
 * equation systems, returning each result as a string-keyed dictionary whose keys come from
 * StringTable. A single relation goes through SolveQuadraticEquation (factoring),
 * SolveLinearEquation (isolation or completing the square) or SolveEquation (formula). Each solver
 * first moves everything to one side, sorts by the first variable and records each change through
 * the AddStepLine helpers. SolveWithFallback and SolveFirstSuccessful chain these solvers by
 * reading the success flag stored under GetString82(). SolveTwoTerms isolates one side of a
 * relation and is reused for chains and for each factor, ExplainRange turns two boundary values
 * into an interval answer, and SolveEquationSystem substitutes Equation objects into each other
 * over repeated passes.
 */
using App;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

//ALL THE NEW STEP BY STEP STUFF

namespace App.Controls
{
    //Solving systems
    class EquationSolver
    {
        /// <summary>
        /// Shared static text read once when the type initialises; CreateProblemResult appends it
        /// to the caller's steps for the cancelled case only.
        /// </summary>
        public static string ProblemMessage = StringTable.GetString400();
        /// <summary>
        /// Splits on the first character of MathHelpers.EqualSymbol and solves the first two pieces
        /// with that symbol as the relation. Any pieces after the second are ignored, and input
        /// without that character leaves topSplit with one element, so reading topSplit[1] throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Dictionary<string, Object> SolveFromPair(string x)
        {
            string y = MathHelpers.EqualSymbol;
            string[] topSplit = x.Split(y[0]);
            string z = topSplit[0];
            string right = topSplit[1];

            return SolveTwoTerms(z, right, y);
        }
        /// <summary>
        /// TokenizeExpression yields operands under GetString300() and relation operators under
        /// GetString301(). With two operands this solves one relation. Otherwise the input is
        /// treated as a chain "a op1 b op2 c", and "a op1 b" and "b op2 c" are solved separately,
        /// sharing the middle operand, before the two bounds are joined into one line.
        /// </summary>
        public static Dictionary<string, Object> SolveCompoundExpression(string x)
        {
            Dictionary<string, List<string>> dict = TokenizeExpression(x);
            List<string> equalsSeperated = dict[StringTable.GetString300()];
            List<string> expressions = dict[StringTable.GetString301()];

            // Indices 0 and 1 are read before the branch, so input with fewer than two operands
            // throws here. The chain branch also reads a third operand and a second operator.
            int teq = equalsSeperated.Count();
            string x1 = equalsSeperated[0];
            string x2 = equalsSeperated[1];

            Dictionary<string, Object> guys;
            if (teq == 2)
            {
                guys = SolveTwoTerms(x1, x2, expressions[0]);

                //Now the answer in the expression
                List<string> steps = (List<string>)guys[StringTable.GetString297()];
                // After SolveTwoTerms, GetString302() holds the isolated right-hand value and
                // GetString301() the relation as InvertOperator left it. FormatOperandPair turns
                // the pair into one extra display line, added to the steps list held inside the
                // dictionary that is returned.
                string sky = (string)guys[StringTable.GetString302()];
                string plane = (string)guys[StringTable.GetString301()];
                steps.Add
                    (
                    FormatOperandPair(sky, plane, StringTable.GetString3(), StringTable.GetString3())
                    );
            
                return guys;
            }
            List<string> systemOfEquation = new List<string>();
            // The first line of the chain explanation rebuilds the original input by placing
            // GetString49() between every operand and operator, in source order.
            systemOfEquation.Add(equalsSeperated[0] + StringTable.GetString49()
                + expressions[0] + StringTable.GetString49()
                + equalsSeperated[1] + StringTable.GetString49()
                + expressions[1] + StringTable.GetString49()
                + equalsSeperated[2]);
            systemOfEquation.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString303(), MarkupBuilder.FractionCloseMarkup));
            // The left link "a op1 b" is solved on its own; its steps are appended under a
            // GetString303() heading, and those of the right link follow under GetString304().
            guys = SolveTwoTerms(equalsSeperated[0], equalsSeperated[1]
                , expressions[0]);
            List<string> table = (List<string>)guys[StringTable.GetString297()];
            systemOfEquation.AddRange(table);

            systemOfEquation.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString304(), MarkupBuilder.FractionCloseMarkup));
            Dictionary<string, Object> guys2 = SolveTwoTerms(equalsSeperated[1],
                equalsSeperated[2], expressions[1]);
            List<string> table2 = (List<string>)guys2[StringTable.GetString297()];
            systemOfEquation.AddRange(table2);

            string equation1 = StringTable.GetString3();
            string equation2 = StringTable.GetString3();
            double eq1Y = System.Convert.ToDouble(guys[StringTable.GetString302()]);
            double eq2Y = System.Convert.ToDouble(guys2[StringTable.GetString302()]);
            string c1x = (string)guys[StringTable.GetString301()];
            string c2x = (string)guys2[StringTable.GetString301()];
            // Puts the smaller bound first and swaps the two relations with it, so each relation
            // stays paired with its own bound. Example: if the first link isolates to 7 and the
            // second to 3, then equation1 becomes "3", equation2 becomes "7", and c1x and c2x
            // trade places.
            if (eq1Y > eq2Y)
            {
                equation1 = eq2Y.ToString();
                equation2 = eq1Y.ToString();
                string yk = c1x;
                c1x = c2x;
                c2x = yk;
            }
            else
            {
                equation1 = eq1Y.ToString();
                equation2 = eq2Y.ToString();
            }
            // The combined line reads lower bound, first relation, the isolated variable side
            // taken from the first link, second relation, upper bound. The first relation goes
            // through MathHelpers.InvertOperator with factor -1, the same call used elsewhere when
            // both sides are multiplied by -1, because it now sits to the left of the variable.
            string sugar = equation1 + StringTable.GetString49()
                + MathHelpers.InvertOperator(c1x, -1d)
                + StringTable.GetString49()
                + (string)guys[StringTable.GetString305()]
                + StringTable.GetString49()
                + c2x + StringTable.GetString49() + equation2;

            systemOfEquation.Add(sugar);

            systemOfEquation.Add(
                FormatOperandPair(equation1, c1x, equation2, c2x)
                );

            // The second link's dictionary is returned with its steps and summary overwritten. Its
            // GetString305(), GetString302() and GetString301() entries still describe only the
            // second link.
            guys2[StringTable.GetString297()] = systemOfEquation;
            guys2[StringTable.GetString298()] = sugar;
            return guys2;
        }
        /// <summary>
        /// Isolates a relation x z y, where z is the relation symbol. A side whose lead term is
        /// negative first has SeparateCommonFactor applied and one part carried across. The groups
        /// from SplitSignedTerms are then collected: group 0 of both sides on the left and group 1
        /// on the right. Finally, when the lead coefficient of the left side is not 1, that
        /// coefficient is applied to both sides and to the relation. The result holds the
        /// deduplicated steps, the last step, the final left and right strings, and the possibly
        /// changed relation.
        /// </summary>
        public static Dictionary<string, Object> SolveTwoTerms(string x, string y, string z)
        {
            List<string> steps = new List<string>();
            List<string> x1Steps = new List<string>();
            List<string> x2Steps = new List<string>();

            Expression2 x1Exp = new Expression2(x, true, null, null, false, false, false, StringTable.GetString4());
            Expression2 x2Exp = new Expression2(y, true, null, null, false, false, false, StringTable.GetString4());

            // The first recorded step shows both sides as parsed, before any rearrangement.
            AddStepLine(ref steps, x1Exp.ToString(), x2Exp.ToString(), z);

            // When both sides lead with a negative term, each is split by SeparateCommonFactor.
            // Element 0 of each split stays on its own side, and element 1 crosses to the other
            // side through ReplaceTerm with factor -1. The intermediate line joins both elements
            // of each side with GetString5() so the split is visible.
            if (x1Exp.HasNegativeLeadTerm() && x2Exp.HasNegativeLeadTerm())
            {
                List<Object> x1OExp = x1Exp.SeparateCommonFactor();
                List<Object> x2OExp = x2Exp.SeparateCommonFactor();

                string e1 = TermExpander.JoinSignedTerms(x1OExp[0].ToString(), StringTable.GetString3(), true, false)
                    + StringTable.GetString5()
                    + TermExpander.JoinSignedTerms(StringTable.GetString3(), x1OExp[1].ToString(), false, true);
                string e2 = TermExpander.JoinSignedTerms(x2OExp[0].ToString(), StringTable.GetString3(), true, false)
                    + StringTable.GetString5()
                    + TermExpander.JoinSignedTerms(StringTable.GetString3(), x2OExp[1].ToString(), false, true);
                AddStepLine(ref steps, e1, e2, z);

                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString306(), MarkupBuilder.FractionCloseMarkup));

                x1Exp = ((Expression2)x1OExp[0]).ReplaceTerm((Expression3)x2OExp[1], -1);
                x2Exp = ((Expression2)x2OExp[0]).ReplaceTerm((Expression3)x1OExp[1], -1);
                AddStepLine(ref steps, x1Exp.ToString(), x2Exp.ToString(), z);
            }
            else if (x1Exp.HasNegativeLeadTerm())
            {
                // Only the left side leads negatively: it is split as above, its element 1 moves
                // to the right through ReplaceTerm with -1, and the right side is otherwise kept.
                List<Object> x1OExp = x1Exp.SeparateCommonFactor();
                string e1 = TermExpander.JoinSignedTerms(x1OExp[0].ToString(), StringTable.GetString3(), true, false)
                    + StringTable.GetString5()
                    + TermExpander.JoinSignedTerms(StringTable.GetString3(), x1OExp[1].ToString(), false, true);
                AddStepLine(ref steps, e1, x2Exp.ToString(), z);
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString306(), MarkupBuilder.FractionCloseMarkup));

                x1Exp = (Expression2)x1OExp[0];
                x2Exp = x2Exp.ReplaceTerm((Expression3)x1OExp[1], -1);
                AddStepLine(ref steps, x1Exp.ToString(), x2Exp.ToString(), z);
            }
            else if (x2Exp.HasNegativeLeadTerm())
            {
                // Mirror of the previous case: the right side is split and its element 1 moves
                // onto the left through ReplaceTerm with -1.
                List<Object> x2OExp = x2Exp.SeparateCommonFactor();
                string e2 = TermExpander.JoinSignedTerms(x2OExp[0].ToString(), StringTable.GetString3(), true, false)
                    + StringTable.GetString5()
                    + TermExpander.JoinSignedTerms(StringTable.GetString3(), x2OExp[1].ToString(), false, true);
                AddStepLine(ref steps, x1Exp.ToString(), e2, z);
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString306(), MarkupBuilder.FractionCloseMarkup));

                x1Exp = x1Exp.ReplaceTerm((Expression3)x2OExp[1], -1);
                x2Exp = (Expression2)x2OExp[0];
                AddStepLine(ref steps, x1Exp.ToString(), x2Exp.ToString(), z);
            }

            // Render returns the simplification lines for each side. AddStepLinesPairwise pairs
            // them, repeating the last line of the shorter list, so sides of unequal length still
            // print line by line.
            x1Steps = x1Exp.Render(null, null);
            x2Steps = x2Exp.Render(null, null);
            AddStepLinesPairwise(ref steps, x1Steps, x2Steps, z);


            List<Expression2> x1Coefs = x1Exp.SplitSignedTerms();
            List<Expression2> x2Coefs = x2Exp.SplitSignedTerms();
            // The divide flag makes sure the GetString307() explanation is written at most once,
            // even when both groups need subtraction.
            bool divide = false;
            // Group 0 on both sides gives left minus right. Group 0 only on the right gives its
            // negation on the left. Otherwise the left's own group is kept. When neither side has
            // group 0, the middle branch calls NegateTerms on null and throws
            // NullReferenceException.
            if (x1Coefs[0] != null && x2Coefs[0] != null)
            {
                divide = true;
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString307(), MarkupBuilder.FractionCloseMarkup));
                x1Exp = x1Coefs[0].SubtractExpression(x2Coefs[0]);
            }
            else if (x1Coefs[0] == null)
            {
                x1Exp = x2Coefs[0].NegateTerms();
            }
            else
            {
                x1Exp = x1Coefs[0];
            }


            // Same rule for group 1, collected on the right: right minus left when both have it,
            // the left's group negated when only the left has it, otherwise the right's group
            // unchanged.
            if (x2Coefs[1] != null && x1Coefs[1] != null)
            {
                if (!divide)
                {
                    steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString307(), MarkupBuilder.FractionCloseMarkup));
                }
                x2Exp = x2Coefs[1].SubtractExpression(x1Coefs[1]);
            }
            else if (x2Coefs[1] == null)
            {
                x2Exp = x1Coefs[1].NegateTerms();
            }
            else
            {
                x2Exp = x2Coefs[1];
            }

            AddStepLine(ref steps, x1Exp.ToString(), x2Exp.ToString(), z);


            x1Steps = x1Exp.Render(null, null);
            x2Steps = x2Exp.Render(null, null);
            AddStepLinesPairwise(ref steps, x1Steps, x2Steps, z);


            // The numeric coefficient tx of the first left-hand term comes from
            // ExtractVariablePart followed by Evaluate. A lead coefficient that evaluates to
            // exactly 1 skips the whole scaling block, leaving sides and relation as they are.
            Expression3 lead = x1Exp.GetItems()[0];
            lead.ExtractVariablePart();
            double tx = lead.Evaluate();
            if (tx != 1)
            {
                string hmm = z;
                // The relation is re-derived with InvertOperator(z, tx) before both sides are
                // passed through MultiplyTerm with tx. The extra GetString308() explanation is
                // written only when that call actually changed the relation, which hmm keeps for
                // comparison.
                z = MathHelpers.InvertOperator(z, tx);
                x1Exp = x1Exp.MultiplyTerm(new Expression3(tx.ToString(), null));
                x2Exp = x2Exp.MultiplyTerm(new Expression3(tx.ToString(), null));
                x1Steps = x1Exp.Render(null, null);
                x2Steps = x2Exp.Render(null, null);

                if (hmm != z)
                {
                    steps.Add(MarkupBuilder.ReplaceWithValue(string.Format(StringTable.GetString308(), tx.ToString()
                        , hmm, z), MarkupBuilder.FractionCloseMarkup));
                }
                AddStepLinesPairwise(ref steps, x1Steps, x2Steps, z);
            }

            Dictionary<string, Object> answer = new Dictionary<string, Object>();
            // The stored steps have consecutive repeats removed, while the last-step entry reads
            // the unfiltered list. Both give the same final line, because the filter keeps one
            // copy of every run, including the last.
            answer[StringTable.GetString297()] = RemoveConsecutiveDuplicates(steps);
            answer[StringTable.GetString298()] = steps[steps.Count - 1];
            answer[StringTable.GetString305()] = x1Exp.ToString();
            answer[StringTable.GetString302()] = x2Exp.ToString();
            answer[StringTable.GetString301()] = z;
            return answer;
        }
        /// <summary>
        /// Uses only the first two operands and the first operator, rejoined around GetString22(),
        /// the character the solvers split on. The factoring solver runs first, and the linear
        /// solver is tried only when the factoring flag is 0. The (int) cast works because both
        /// solvers store the flag as a boxed int.
        /// </summary>
        public static Dictionary<string, Object> SolveWithFallback(string x)
        {
            Dictionary<string, List<string>> dict = TokenizeExpression(x);
            List<string> equalsSeperated = dict[StringTable.GetString300()];
            List<string> expressions = dict[StringTable.GetString301()];

            int teq = equalsSeperated.Count();
            string left = equalsSeperated[0];
            string right = equalsSeperated[1];

            string exp = expressions[0];

            Dictionary<string, Object> frick = SolveQuadraticEquation(left + StringTable.GetString22() + right, exp);
            if ((int)frick[StringTable.GetString82()] == 0)
            {
                frick = SolveLinearEquation(left + StringTable.GetString22() + right, exp);
            }

            return frick;
        }
        /// <summary>
        /// Runs the solvers and then takes the earliest one reporting success, checked in the order
        /// quadratic, linear, formula. The formula solver runs only when neither earlier one
        /// succeeded.
        /// </summary>
        public static Dictionary<string, Object> SolveFirstSuccessful(string x)
        {
            // The combined result starts in the failure shape with flag 0. If no solver reports
            // success, the caller receives it unchanged, with an empty step list.
            List<string> combined = new List<string>();
            Dictionary<string, Object> answers = new Dictionary<string, Object>();
            answers[StringTable.GetString82()] = 0;
            answers[StringTable.GetString297()] = combined;
            answers[StringTable.GetString298()] = StringTable.GetString3();
            answers[StringTable.GetString309()] = 0;
            answers[StringTable.GetString310()] = 0;

            List<int> teqs = new List<int>();

            Dictionary<string, Object> check = SolveQuadraticEquation(x, StringTable.GetString22());
            Dictionary<string, Object> check2 = SolveLinearEquation(x, StringTable.GetString22());
            Dictionary<string, Object> check3 = (System.Convert.ToDouble(check[StringTable.GetString82()]) == 1
                || System.Convert.ToDouble(check2[StringTable.GetString82()]) == 1)
                ? null : SolveEquation(x, StringTable.GetString22());

            // The winner's steps are copied into combined, and its summary and both root entries
            // (GetString309() and GetString310()) replace the placeholders. The else-if chain
            // means a later solver is never consulted once an earlier one has succeeded.
            if (System.Convert.ToDouble(check[StringTable.GetString82()]) == 1)
            {
                List<string> answer = (List<string>)check[StringTable.GetString297()];
                teqs.Add(answer.Count());
                combined.AddRange(answer);

                answers[StringTable.GetString82()] = 1;
                answers[StringTable.GetString298()] = check[StringTable.GetString298()];
                answers[StringTable.GetString309()] = check[StringTable.GetString309()];
                answers[StringTable.GetString310()] = check[StringTable.GetString310()];
            }
            else if (System.Convert.ToDouble(check2[StringTable.GetString82()]) == 1)
            {
                List<string> answer = (List<string>)check2[StringTable.GetString297()];
                teqs.Add(answer.Count());
                combined.AddRange(answer);

                answers[StringTable.GetString82()] = 1;
                answers[StringTable.GetString298()] = check2[StringTable.GetString298()];
                answers[StringTable.GetString309()] = check2[StringTable.GetString309()];
                answers[StringTable.GetString310()] = check2[StringTable.GetString310()];
            }
            else if (System.Convert.ToDouble(check3[StringTable.GetString82()]) == 1)
            {
                List<string> answer = (List<string>)check3[StringTable.GetString297()];
                teqs.Add(answer.Count());
                combined.AddRange(answer);

                answers[StringTable.GetString82()] = 1;
                answers[StringTable.GetString298()] = check3[StringTable.GetString298()];
                answers[StringTable.GetString309()] = check3[StringTable.GetString309()];
                answers[StringTable.GetString310()] = check3[StringTable.GetString310()];
            }

            return answers;
        }
        /// <summary>
        /// Solves with the quadratic formula. Everything is moved to one side, the terms are sorted
        /// by the first variable name, and missing degree-1 and constant terms are padded in. a, b
        /// and c are taken from the first three item values, the discriminant template is
        /// evaluated, and both roots are formatted. The parameter y only labels display lines.
        /// Every run that does not throw ends with the success flag set.
        /// </summary>
        public static Dictionary<string, Object> SolveEquation(string x, string y = "=")
        {
            List<string> steps = new List<string>();

            Dictionary<string, Object> answers = new Dictionary<string, Object>();
            answers[StringTable.GetString82()] = 0;
            answers[StringTable.GetString297()] = steps;
            answers[StringTable.GetString298()] = StringTable.GetString3();
            answers[StringTable.GetString309()] = 0;
            answers[StringTable.GetString310()] = 0;


            // Only the first two pieces of the split are used; text after a second separator
            // character is ignored.
            string[] s = x.Split(StringTable.GetString22()[0]);

            Expression2 top = null;
            Expression2 bot = null;
            Expression2 expression = null;
            int tac = s.Length;
            if (tac == 1)
            {
                expression = new Expression2(s[0], true, null, null, false, false, false, StringTable.GetString4());
                AddStepLine(ref steps, expression.ToString(), StringTable.GetString11(), StringTable.GetString22());
            }
            else
            {
                top = new Expression2(s[0], true, null, null, false, false, false, StringTable.GetString4());
                bot = new Expression2(s[1], true, null, null, false, false, false, StringTable.GetString4());

                AddStepLine(ref steps, top.ToString(), bot.ToString(), y);

                // A right side that is a single constant equal to zero is used as is, so no "minus
                // zero" step appears. Any other right side is subtracted from the left.
                if (bot.IsSingleConstant() && bot.SingleConstantValue() == 0)
                {
                    expression = top;
                }
                else
                {
                    expression = top.SubtractExpression(bot);
                }
            }

            // The explanation header is inserted at index 0 so it comes before the step already
            // recorded from the parse.
            steps.Insert(0, MarkupBuilder.ReplaceWithValue(StringTable.GetString311()
                + expression.ToString() + StringTable.GetString312(), MarkupBuilder.FractionCloseMarkup) + MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.GetString313(), MarkupBuilder.ListCloseMarkup), MarkupBuilder.ListItemMarkup));

            // The first variable name drives sorting and every display line. An expression with no
            // variable makes this indexing throw.
            string x1 = expression.GetVariableNames()[0];
            // Render is captured before SortTerms, so the printed lines follow the parsed order.
            // The sort afterwards fixes the order that GetItemValues and GetItemDegrees report.
            List<string> topSteps = expression.Render(null, null);
            expression.SortTerms(x1);
            AddStepLinesFromList(ref steps, topSteps, StringTable.GetString11(), y);

            List<double> xCoefsAfter = expression.GetItemValues();
            List<int> coefsSign = expression.GetItemDegrees();
            int ctAs = xCoefsAfter.Count;

            steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString314(), MarkupBuilder.FractionCloseMarkup));
            steps.Add(StringTable.GetString315());
            steps.Add(StringTable.GetString316() + MarkupBuilder.StepBodyCloseMarkup + StringTable.GetString317());
            steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString318(), MarkupBuilder.FractionCloseMarkup));
            // With fewer than three terms, a degree-1 placeholder built from GetString319() and
            // the variable and/or the constant GetString11() is added, and the terms are re-sorted
            // so teqs[0..2] exist. Example: degrees [2, 0] get only the degree-1 term. Degrees [1,
            // 0] already contain both, so nothing is added and teqs[2] throws below.
            if (ctAs < 3)
            {
                if (!coefsSign.Contains(1))
                {
                    expression.AddTerm((Expression3)(StringTable.GetString319() + x1));
                }
                if (!coefsSign.Contains(0))
                {
                    expression.AddTerm((Expression3)StringTable.GetString11());
                }
                expression.SortTerms(null);
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString320(), MarkupBuilder.FractionCloseMarkup));
                AddStepLine(ref steps, expression.ToString(), StringTable.GetString11(), y);
            }

            List<double> teqs = expression.GetItemValues();

            double a = teqs[0];

            double batur = teqs[1];
            double kb = teqs[2];
            // fourAc holds twice the leading value a. It is the denominator passed to both root
            // templates and shown through the fourAC display string.
            double fourAc = 2
                * a;

            steps.Add(
                string.Format(x1 + StringTable.GetString321() + MarkupBuilder.StepBodyCloseMarkup
                + StringTable.GetString322()
                , a, batur, kb)
                );

            // a, b and c are formatted into the GetString323() template and parsed. Evaluate(null)
            // yields the discriminant and fills first.Context.Lines, which WrapEach then surrounds
            // with the twoB and fourAC text for display.
            Expression2 first = new Expression2(string.Format(StringTable.GetString323(), a, batur, kb),
                true, null, null, false, false, false, StringTable.GetString4());
            double disc = first.Evaluate(null);

            string twoB = StringTable.GetString324() + batur.ToString()
                + MarkupBuilder.StepBodyCloseMarkup
                + StringTable.GetString325();
            string fourAC = StringTable.GetString326() + fourAc.ToString();
            List<string> twoSteps = TermExpander.WrapEach(twoB, first.Context.Lines, fourAC);
            AddStepLinesToList(ref steps, x1, twoSteps, StringTable.GetString22());

            string answer = StringTable.GetString3();
            string one = StringTable.GetString3();
            string two = StringTable.GetString3();
            // For a non-negative discriminant, both roots are evaluated to numbers. Otherwise the
            // square root of its absolute value goes into the GetString330()/GetString331()
            // templates and the roots stay as rendered expressions. Example: disc = -16 gives
            // thing = 4 in either branch.
            if (disc >= 0)
            {
                double thing = System.Math.Sqrt(System.Math.Abs(disc));

                string firstRoot = string.Format(StringTable.GetString327(), batur, thing, fourAc);
                string secondRoot = string.Format(StringTable.GetString328(), batur, thing, fourAc);

                Expression2 firstab = new Expression2(firstRoot, true, null, null, false, false, false, StringTable.GetString4());
                Expression2 secondab = new Expression2(secondRoot, true, null, null, false, false, false, StringTable.GetString4());

                answer = firstab.Evaluate(null).ToString();
                one = secondab.Evaluate(null).ToString();

                twoSteps = new List<string>();
                AddStepLinesPairwise(ref twoSteps, firstab.Context.Lines, secondab.Context.Lines, StringTable.GetString329());
                AddStepLinesToList(ref steps, x1, twoSteps, StringTable.GetString22());

                two = x1 + StringTable.GetString153() + answer + StringTable.GetString329() + one;
                steps.Add(two);
            }
            else
            {
                double thing = System.Math.Sqrt(System.Math.Abs(disc));

                string firstRoot = string.Format(StringTable.GetString330(), batur, thing, fourAc);
                string secondRoot = string.Format(StringTable.GetString331(), batur, thing, fourAc);

                Expression2 firstab = new Expression2(firstRoot, true, null, null, false, false, false, StringTable.GetString4());
                Expression2 secondab = new Expression2(secondRoot, true, null, null, false, false, false, StringTable.GetString4());

                List<string> firstSteps = firstab.Render(null, null);
                List<string> secondSteps = secondab.Render(null, null);
                twoSteps = new List<string>();
                AddStepLinesPairwise(ref twoSteps, firstSteps, secondSteps, StringTable.GetString329());
                AddStepLinesToList(ref steps, x1, twoSteps, StringTable.GetString22());

                answer = firstab.ToString();
                one = secondab.ToString();

                two = x1 + StringTable.GetString153() + answer + StringTable.GetString329() + one;
                steps.Add(two);
            }



            // The roots under GetString309() and GetString310() are numeric strings when disc >= 0
            // and expression text otherwise.
            answers[StringTable.GetString82()] = 1;
            answers[StringTable.GetString298()] = two;
            answers[StringTable.GetString309()] = answer;
            answers[StringTable.GetString310()] = one;

            return answers;
        }
        /// <summary>
        /// After moving everything to one side and making the lead value non-negative, one of three
        /// shapes is handled. A single term gives a fixed answer. An expression left with one term
        /// once its constant is moved is solved through Solver.Reducer. Anything else is solved by
        /// adding the GetString350()/GetString351() term built from the second coefficient and
        /// reducing. For relations other than MathHelpers.EqualSymbol, the answer comes from
        /// ExplainRange instead.
        /// </summary>
        public static Dictionary<string, Object> SolveLinearEquation(string x, string y = "=")
        {
            List<string> steps = new List<string>();

            Dictionary<string, Object> answers = new Dictionary<string, Object>();
            answers[StringTable.GetString82()] = 0;
            answers[StringTable.GetString297()] = steps;
            answers[StringTable.GetString298()] = StringTable.GetString3();
            answers[StringTable.GetString309()] = 0;
            answers[StringTable.GetString310()] = 0;

            string[] s = x.Split(StringTable.GetString22()[0]);
            int piece = s.Length;

            Expression2 top = null;
            Expression2 bot = null;
            Expression2 expression = null;
            if (piece == 1)
            {
                expression = new Expression2(s[0], true, null, null, false, false, false, StringTable.GetString4());
                AddStepLine(ref steps, expression.ToString(), StringTable.GetString11(), y);
            }
            else
            {
                top = new Expression2(s[0], true, null, null, false, false, false, StringTable.GetString4());
                bot = new Expression2(s[1], true, null, null, false, false, false, StringTable.GetString4());

                AddStepLine(ref steps, top.ToString(), bot.ToString(), y);

                if (bot.IsSingleConstant() && bot.SingleConstantValue() == 0)
                {
                    expression = top;
                }
                else
                {
                    expression = top.SubtractExpression(bot);
                }
            }

            steps.Insert(0, MarkupBuilder.ReplaceWithValue(StringTable.GetString311()
                + expression.ToString() + StringTable.GetString49() + y + StringTable.GetString332()
                , MarkupBuilder.FractionCloseMarkup) + MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.GetString333(), MarkupBuilder.ListCloseMarkup), MarkupBuilder.ListItemMarkup));

            string x1 = expression.GetVariableNames()[0];
            List<string> topSteps = expression.Render(null, null);
            expression.SortTerms(x1);
            AddStepLinesFromList(ref steps, topSteps, StringTable.GetString11(), y);

            List<double> xCoefsAfter = expression.GetItemValues();
            List<int> coefsSign = expression.GetItemDegrees();
            // A negative lead value is handled by ReplaceTerm with GetString334() and -1, then the
            // coefficients are re-read. The relation is passed through InvertOperator with -1 only
            // after these display lines are written.
            if (xCoefsAfter[0] < 0)
            {
                expression = expression.ReplaceTerm(new Expression3(StringTable.GetString334(), null), -1);

                AddStepLine(ref steps, MarkupBuilder.ReplaceWithValue(StringTable.GetString335(), MarkupBuilder.FractionCloseMarkup), StringTable.GetString3(), StringTable.GetString3());
                AddStepLine(ref steps, expression.ToString(), StringTable.GetString336(), y);
                AddStepLinesFromList(ref steps
                    , expression.Render(null, null), StringTable.GetString11(), y);
                xCoefsAfter = expression.GetItemValues();
                y = MathHelpers.InvertOperator(y, -1d);
            }
            // A note naming the relation is added for any relation other than GetString22().
            if (!y.Equals(StringTable.GetString22()))
            {
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString337()
                    + y
                    + StringTable.GetString338()
                    , MarkupBuilder.FractionCloseMarkup));
            }

            // x2 keeps a copy of the normalised expression before constants are moved.
            // ExplainRange later evaluates this copy rather than the mutated expression.
            Expression2 x2 = expression.Clone();

            string answer = StringTable.GetString3();

            int ctAs = xCoefsAfter.Count;
            // A single remaining term is compared with zero. Three fixed display lines are
            // written, and the answer becomes GetString340(), or, for an inequality, ExplainRange
            // with both bounds at 0. Both root entries are set to 0 and the method returns early.
            if (ctAs == 1)
            {
                AddStepLine(ref steps, x1 + MarkupBuilder.ReplaceWithValue(StringTable.GetString17(), MarkupBuilder.CellSpacerMarkup)
                    , StringTable.GetString11(), StringTable.GetString22());
                AddStepLine(ref steps, x1, StringTable.GetString339(), StringTable.GetString22());
                AddStepLine(ref steps, x1, StringTable.GetString11(), StringTable.GetString22());

                answer = StringTable.GetString340();
                if (!y.Equals(MathHelpers.EqualSymbol))
                {
                    answer = ExplainRange(x2, 0, 0, y, x1, ref steps);

                }

                answers[StringTable.GetString82()] = 1;
                answers[StringTable.GetString298()] = answer;
                answers[StringTable.GetString309()] = 0;
                answers[StringTable.GetString310()] = 0;
                return answers;
            }

            // The divisor here is the lead value, which the block above has already made
            // non-negative, so y is not changed. The expression goes through MultiplyTerm with
            // that value, and both the coefficients and x2 are refreshed from the result.
            if (xCoefsAfter[0] != 1)
            {
                //Divides everything
                steps.Add(
                    MarkupBuilder.ReplaceWithValue(StringTable.GetString341()
                    + xCoefsAfter[0].ToString()
                    + StringTable.GetString342()
                    + x1
                    + StringTable.GetString343()
                    , MarkupBuilder.FractionCloseMarkup)
                    );

                expression = expression.MultiplyTerm((Expression3)xCoefsAfter[0]);
                AddStepLine(ref steps, expression.ToString(),
                   StringTable.GetString344()
                    + xCoefsAfter[0].ToString(), StringTable.GetString22());

                AddStepLinesFromList(ref steps, expression.Render(null, null), StringTable.GetString11(), StringTable.GetString22());

                xCoefsAfter = expression.GetItemValues();
                x2 = expression.Clone();
            }
            // Reads the degree of the last term from coefsSign, which was captured before any
            // negation or scaling, using the pre-scaling count ctAs. Degree 0 marks a constant
            // that is moved to the right side.
            int finalXIndex = coefsSign[ctAs - 1];

            // answerAfterAdd starts from the parsed GetString11() expression and receives the
            // moved constant through SubtractTerm. The constant is then removed from the item list
            // that GetItems() returns.
            Expression2 answerAfterAdd = new Expression2(StringTable.GetString11(), true, null, null, false, false, false, StringTable.GetString4());
            Solver.Reducer formulaCalc = null;
            if (finalXIndex == 0)
            {
                //Add 2nd
                steps.Add(
                    MarkupBuilder.ReplaceWithValue(StringTable.GetString345()
                    + xCoefsAfter[ctAs - 1].ToString()
                    + StringTable.GetString346()
                    , MarkupBuilder.FractionCloseMarkup)
                    );

                answerAfterAdd.SubtractTerm(expression.GetItems()[ctAs - 1]);
                expression.GetItems().RemoveAt(ctAs - 1);
                answerAfterAdd.Render(null, null);

                AddStepLinesToList(ref steps, expression.ToString(),
                    answerAfterAdd.Render(null, null), StringTable.GetString22());
            }

            // One term left means the variable part stands alone against answerAfterAdd.
            // Reducer.ToString() shows the root form and Reduce() returns a ComplexNumber. The
            // second root entry is the same value prefixed with GetString29(), and ExplainRange
            // receives the negated and plain real parts as bounds.
            if (expression.ItemCount() == 1)
            {
                formulaCalc = new Solver.Reducer(answerAfterAdd);
                ComplexNumber answerAfterRoot = formulaCalc.Reduce();

                AddStepLine(ref steps, x1, MarkupBuilder.StepBodyCloseMarkup + formulaCalc.ToString(), StringTable.GetString22());
                AddStepLine(ref steps, x1, MarkupBuilder.StepBodyCloseMarkup + answerAfterRoot, StringTable.GetString22());
                answer = x1 + StringTable.GetString153() + MarkupBuilder.StepBodyCloseMarkup + answerAfterRoot;

                if (!y.Equals(MathHelpers.EqualSymbol))
                {
                    answer = ExplainRange(x2, -1 * answerAfterRoot.Real, answerAfterRoot.Real, y, x1, ref steps);
                }

                answers[StringTable.GetString82()] = 1;
                answers[StringTable.GetString298()] = answer;
                answers[StringTable.GetString309()] = answerAfterRoot.ToString();
                answers[StringTable.GetString310()] = StringTable.GetString29() + answerAfterRoot.ToString();
                return answers;
            }

            // Two or more terms remain. teqs[1], the second coefficient, drives the rest of the
            // method.
            List<double> teqs = expression.GetItemValues();

            steps.Add
                (
                MarkupBuilder.ReplaceWithValue(
                StringTable.GetString347()
                + x1
                + StringTable.GetString348(), MarkupBuilder.FractionCloseMarkup
                )
                );

            steps.Add
                (MarkupBuilder.ReplaceWithValue(StringTable.GetString349(), MarkupBuilder.FractionCloseMarkup));


            // The absolute value of the second coefficient is wrapped between GetString350() and
            // GetString351() and cast to Expression2. The flattened result is added to both
            // answerAfterAdd and expression so the two sides stay balanced.
            string answerHalfSqNegRaised = StringTable.GetString350()
                + System.Math.Abs(teqs[1])
                + StringTable.GetString351();

            Expression2 answerHalfSquaredNegative = (Expression2)answerHalfSqNegRaised;
            answerHalfSquaredNegative.FlattenTerms();
            steps.Add(
                StringTable.GetString352()
                + answerHalfSqNegRaised
                );

            steps.Add
                (MarkupBuilder.ReplaceWithValue(StringTable.GetString353()
                + answerHalfSqNegRaised
                + StringTable.GetString348(), MarkupBuilder.FractionCloseMarkup));

            answerAfterAdd.AddExpression(answerHalfSquaredNegative);

            answerAfterAdd.Evaluate(null);

            expression.AddExpression(answerHalfSquaredNegative);
            AddStepLinesToList(ref steps, expression.ToString(),
                answerAfterAdd.Context.Lines, StringTable.GetString22());

            // halfUn2 is half of the second coefficient. Example: teqs[1] = 6 gives 3.
            Expression3 halfUn2 = (Expression3)(teqs[1] / 2);
            //Finding root

            AddStepLine(ref steps, StringTable.GetString350() + x1 + halfUn2.ToString() + StringTable.GetString354(),
                answerAfterAdd.ToString(), StringTable.GetString22());


            // RunRule simplifies halfUn2 before it is printed, so the following lines show its
            // reduced form.
            halfUn2.RunRule(null, null);

            formulaCalc = new Solver.Reducer(answerAfterAdd);
            ComplexNumber answerAfterRoot2 = formulaCalc.Reduce();

            steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString355(), MarkupBuilder.FractionCloseMarkup));
            AddStepLine(ref steps, x1 + halfUn2.ToString(),
                MarkupBuilder.StepBodyCloseMarkup + formulaCalc.ToString(), StringTable.GetString22());
            AddStepLine(ref steps, x1 + halfUn2.ToString(),
                MarkupBuilder.StepBodyCloseMarkup + answerAfterRoot2.ToString(), StringTable.GetString22());


            // After FlipSign, the two solutions are the reduced root plus halfUn2 and the negated
            // root plus halfUn2. Example: with a reduced root of 4 and halfUn2 evaluating to -3, a
            // = 4 + (-3) = 1 and b = -4 + (-3) = -7.
            halfUn2.FlipSign();
            AddStepLine(ref steps, x1, halfUn2 + MarkupBuilder.StepBodyCloseMarkup
                + answerAfterRoot2.ToString(), StringTable.GetString22());


            ComplexNumber a = answerAfterRoot2.AddScalar(halfUn2.GetValue());
            ComplexNumber b = answerAfterRoot2.Negate().AddScalar(halfUn2.GetValue());

            AddStepLine(ref steps, x1, a + StringTable.GetString329() + b, StringTable.GetString22());
            // For MathHelpers.EqualSymbol the answer is the last step line, which lists both
            // values. Other relations replace it with ExplainRange's interval using the real
            // parts.
            answer = steps[steps.Count - 1];

            if (!y.Equals(MathHelpers.EqualSymbol))
            {

                answer = ExplainRange(x2, a.Real, b.Real, y, x1, ref steps);
            }

            answers[StringTable.GetString82()] = 1;
            answers[StringTable.GetString309()] = a.ToString();
            answers[StringTable.GetString310()] = b.ToString();
            answers[StringTable.GetString298()] = answer;

            return answers;
        }
        /// <summary>
        /// Solves by factoring. After normalising the sign, a common divisor found by
        /// MathHelpers.Gcd is removed. A single term gives root 0, and AnalyzeStructure supplies
        /// the factors (GetString360()) and a power form (GetString361()). When only one factor
        /// comes back, the dictionary returns with flag 0, so SolveWithFallback and
        /// SolveFirstSuccessful fall through. Otherwise each factor is set to GetString11() and
        /// solved with SolveTwoTerms.
        /// </summary>
        public static Dictionary<string, Object> SolveQuadraticEquation(string x, string y = "=")
        {
            List<string> steps = new List<string>();

            Dictionary<string, Object> answers = new Dictionary<string, Object>();
            answers[StringTable.GetString82()] = 0;
            answers[StringTable.GetString297()] = steps;
            answers[StringTable.GetString298()] = StringTable.GetString3();
            answers[StringTable.GetString309()] = 0;
            answers[StringTable.GetString310()] = 0;

            string[] s = x.Split(StringTable.GetString22()[0]);

            Expression2 top = null;
            Expression2 bot = null;
            Expression2 expression = null;
            int tac = s.Length;
            if (tac == 1)
            {
                expression = new Expression2(s[0], true, null, null, false, false, false, StringTable.GetString4());
                AddStepLine(ref steps, expression.ToString(), StringTable.GetString11(), y);
            }
            else
            {
                top = new Expression2(s[0], true, null, null, false, false, false, StringTable.GetString4());
                bot = new Expression2(s[1], true, null, null, false, false, false, StringTable.GetString4());

                AddStepLine(ref steps, top.ToString(), bot.ToString(), y);

                if (bot.IsSingleConstant() && bot.SingleConstantValue() == 0)
                {
                    expression = top;
                }
                else
                {
                    expression = top.SubtractExpression(bot);
                }
            }

            steps.Insert(0, MarkupBuilder.ReplaceWithValue(StringTable.GetString311()
                + expression.ToString() + StringTable.GetString49() + y + StringTable.GetString332()
                , MarkupBuilder.FractionCloseMarkup) + MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.GetString356(), MarkupBuilder.ListCloseMarkup), MarkupBuilder.ListItemMarkup));

            string x1 = expression.GetVariableNames()[0];
            List<string> topSteps = expression.Render(null, null);
            expression.SortTerms(x1);
            AddStepLinesFromList(ref steps, topSteps, StringTable.GetString11(), y);

            List<double> xCoefsAfter = expression.GetItemValues();

            // Unlike the linear solver, the relation is inverted before the display lines, so they
            // already show the new relation.
            if (xCoefsAfter[0] < 0)
            {
                y = MathHelpers.InvertOperator(y, -1d);

                expression = expression.ReplaceTerm(new Expression3(StringTable.GetString334(), null), -1);

                AddStepLine(ref steps, MarkupBuilder.ReplaceWithValue(StringTable.GetString335(), MarkupBuilder.FractionCloseMarkup), StringTable.GetString3(), StringTable.GetString3());
                AddStepLine(ref steps, expression.ToString(), StringTable.GetString336(), y);
                AddStepLinesFromList(ref steps
                    , expression.Render(null, null), StringTable.GetString11(), y);
                xCoefsAfter = expression.GetItemValues();
            }

            // The gcd of all coefficients is found. Example: [2, 4, 2] gives 2, and the expression
            // goes through MultiplyTerm with 2. A gcd of 1 or less leaves it unchanged.
            int divideBy = MathHelpers.Gcd(xCoefsAfter);
            if (divideBy > 1)
            {
                expression = expression.MultiplyTerm(new Expression3(divideBy.ToString(), null));

                steps.Add(
                    MarkupBuilder.ReplaceWithValue(StringTable.GetString357()
                    + divideBy.ToString()
                    + StringTable.GetString358()
                    , MarkupBuilder.FractionCloseMarkup)
                    );

                AddStepLine(ref steps, expression.ToString(),
                    StringTable.GetString344()
                    + divideBy.ToString(), y);
                expression.Render(null, null);
                AddStepLine(ref steps
                    , expression.ToString(), StringTable.GetString11(), y);
            }

            //If there were no xs left over
            List<Expression2> denomandNumer = null;
            Expression3 powerX = null;
            // A single remaining term can only be zero at the variable's zero. Both roots are
            // stored as 0 and the answer is GetString11().
            if (expression.ItemCount() == 1)
            {
                expression.GetItems()[0].Evaluate();
                steps.Add(
                    string.Concat(x1, MarkupBuilder.ReplaceWithValue(StringTable.GetString17(), MarkupBuilder.CellSpacerMarkup)
                    , StringTable.GetString359())
                    );
                steps.Add(
                    string.Concat(x1, StringTable.GetString359())
                    );

                answers[StringTable.GetString82()] = 1;
                answers[StringTable.GetString298()] = StringTable.GetString11();
                answers[StringTable.GetString309()] = 0;
                answers[StringTable.GetString310()] = 0;
                return answers;
            }

            if (expression.ItemCount() == 2)
            {
                Dictionary<string, Object> formerData = expression.AnalyzeStructure();
                denomandNumer = (List<Expression2>)formerData[StringTable.GetString360()];
                powerX = (Expression3)formerData[StringTable.GetString361()];


                // A single factor means the expression could not be split. The dictionary still
                // carries flag 0 and the steps gathered so far.
                if (denomandNumer.Count == 1)
                {
                    return answers;
                }

                AddStepLine(ref steps, ((Expression2)powerX).ToString(), StringTable.GetString11(), y);
            }
            else
            {
                Dictionary<string, Object> formerData = expression.AnalyzeStructure();
                denomandNumer = (List<Expression2>)formerData[StringTable.GetString360()];
                powerX = (Expression3)formerData[StringTable.GetString361()];

                if (denomandNumer.Count == 1)
                {
                    return answers;
                }

                List<double> xCoefs = expression.GetItemValues();

                // Convert.ToInt32 rounds each coefficient to the nearest integer, so fractional
                // coefficients are factored as rounded values. The search looks for two integers
                // whose product is a·c and whose sum is b. Example: 2x² + 7x + 3 gives product 6
                // and sum 7, matched by 1 and 6.
                Dictionary<string, Object> kaki = FindFactorPairs(System.Convert.ToInt32(xCoefs[0])
                    , System.Convert.ToInt32(xCoefs[1]), System.Convert.ToInt32(xCoefs[2]));
                double a = xCoefs[0] * xCoefs[2];
                double b = xCoefs[1];
                steps.Add(
                    MarkupBuilder.ReplaceWithValue(StringTable.GetString362(), MarkupBuilder.FractionCloseMarkup)
                    );
                steps.Add(
                    StringTable.GetString363()
                    + MarkupBuilder.ReplaceWithValue(StringTable.GetString364()
                    + x1 + StringTable.GetString365(), MarkupBuilder.FractionCloseMarkup)
                    + StringTable.GetString366()
                    + MarkupBuilder.ReplaceWithValue(StringTable.GetString367(), MarkupBuilder.FractionCloseMarkup)
                    + StringTable.GetString153()
                    + xCoefs[0].ToString()
                    + StringTable.GetString4()
                    + xCoefs[2].ToString()
                    + StringTable.GetString153()
                    + a.ToString()
                    );
                steps.Add(
                    StringTable.GetString368()
                    + MarkupBuilder.ReplaceWithValue(StringTable.GetString364()
                    + x1 + StringTable.GetString164(), MarkupBuilder.FractionCloseMarkup)
                    + StringTable.GetString153()
                    + b.ToString()
                    );
                steps.Add(
                    MarkupBuilder.ReplaceWithValue(StringTable.GetString369()
                    + a.ToString()
                    + StringTable.GetString370()
                    + b.ToString()
                    + StringTable.GetString358(), MarkupBuilder.FractionCloseMarkup)
                    );

                // The markup table of candidate pairs is shown, and the matched pair from
                // GetString45() splits the middle term. neg[0] and neg[1] need FindFactorPairs to
                // have found at least one pair; an empty list throws here.
                string hk = kaki[StringTable.GetString371()].ToString();
                List<int> neg = (List<int>)kaki[StringTable.GetString45()];
                steps.Add(hk);
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString372()
                    + xCoefs[1].ToString()
                    + x1
                    + StringTable.GetString373()
                    + (Expression3)string.Concat(neg[0].ToString()
                    , StringTable.GetString4(), x1)
                    + StringTable.GetString329()
                    + (Expression3)string.Concat(neg[1].ToString()
                    , StringTable.GetString4(), x1)
                    , MarkupBuilder.FractionCloseMarkup));

                //Back to normal version
                Expression2 correct = new Expression2(string.Concat(xCoefs[0].ToString(),
                   StringTable.GetString4(), x1, StringTable.GetString374()), null);
                correct.AddTerm(new Expression3(string.Concat(neg[0].ToString(),
                   StringTable.GetString4(), x1), null));
                Expression2 correct2 = new Expression2(string.Concat(neg[1].ToString(),
                   StringTable.GetString4(), x1), null);
                correct2.AddTerm(new Expression3(xCoefs[2].ToString(), null));
                // together is the four-term form a·x·GetString374() + n0·x + n1·x + c, flattened
                // and cleared of zero terms before it is printed.
                Expression2 together = correct.Clone().AddExpression(correct2.Clone());
                together.FlattenTerms();
                together.RemoveZeroTerms();

                AddStepLine(ref steps, together.ToString(), StringTable.GetString11(), y);


                steps.Add(
                    MarkupBuilder.ReplaceWithValue(StringTable.GetString375()
                    , MarkupBuilder.FractionCloseMarkup)
                    );

                // rGCD is the product of the first factor's second item and the second factor's
                // first item. When it differs from together's second item, the grouped line is
                // written with the factors in the other order, so the display matches the split
                // middle term.
                Expression3 rGCD = denomandNumer[0].GetItems()[1].Copy().MultiplyBy(denomandNumer[1].GetItems()[0].Copy());
                rGCD.RunRule(null, null);

                string last = ((Expression2)denomandNumer[1].GetItems()[0]).ToString()
                    + StringTable.GetString350()
                    + denomandNumer[0]
               + StringTable.GetString164()
                    + denomandNumer[1].GetItems()[1]
                    + StringTable.GetString350()
                    + denomandNumer[0]
               + StringTable.GetString164();

                if (!rGCD.Equals(together.GetItems()[1]))
                {
                    last = ((Expression2)denomandNumer[0].GetItems()[0]).ToString()
                    + StringTable.GetString350()
                    + denomandNumer[1]
               + StringTable.GetString164()
                    + denomandNumer[0].GetItems()[1]
                    + StringTable.GetString350()
                    + denomandNumer[1]
               + StringTable.GetString164();
                }
                AddStepLine(ref steps, last, StringTable.GetString11(), y);


                AddStepLine(ref steps, ((Expression2)powerX).ToString(), StringTable.GetString11(), y);
            }

            if (!y.Equals(StringTable.GetString22()))
            {
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString337()
                    + y
                    + StringTable.GetString338()
                    , MarkupBuilder.FractionCloseMarkup));
            }

            Dictionary<string, Object> step1b0 = SolveTwoTerms(denomandNumer[0].ToString(),
                StringTable.GetString11(), StringTable.GetString22());

            Dictionary<string, Object> step1b1 = SolveTwoTerms(denomandNumer[1].ToString(),
                StringTable.GetString11(), StringTable.GetString22());

            steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString376() + denomandNumer[0].ToString() + StringTable.GetString377(), MarkupBuilder.FractionCloseMarkup));
            steps.AddRange((List<string>)step1b0[StringTable.GetString297()]);
            steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString376() + denomandNumer[1].ToString() + StringTable.GetString377(), MarkupBuilder.FractionCloseMarkup));
            steps.AddRange((List<string>)step1b1[StringTable.GetString297()]);

            double da3 = System.Convert.ToDouble(step1b0[StringTable.GetString302()]);
            double db3 = System.Convert.ToDouble(step1b1[StringTable.GetString302()]);
            // Equal roots are printed once with the GetString378() suffix; otherwise both values
            // appear.
            if (da3 == db3)
            {
                steps.Add(string.Concat(x1, StringTable.GetString153(), da3.ToString(), StringTable.GetString378()));
            }
            else
            {
                steps.Add(string.Concat(x1, StringTable.GetString153(), da3.ToString(), StringTable.GetString329(), db3.ToString()));
            }
            string answer1 = StringTable.GetString3();
            // An equality joins each factor's final step line. An inequality passes the normalised
            // expression and both roots to ExplainRange.
            if (y.Equals(MathHelpers.EqualSymbol))
            {
                answer1 = step1b0[StringTable.GetString298()].ToString()
                        + StringTable.GetString329()
                        + step1b1[StringTable.GetString298()].ToString();
            }
            else
            {
                answer1 = ExplainRange(expression, da3, db3, y, x1, ref steps);
            }

            answers[StringTable.GetString82()] = 1;
            answers[StringTable.GetString298()] = answer1;
            answers[StringTable.GetString309()] = da3;
            answers[StringTable.GetString310()] = db3;

            return answers;
        }

        /// <summary>
        /// Builds the interval answer for an inequality whose boundary values are y and z. A
        /// step-recording copy of x is made, creating a StepRecorder when its Context is null.
        /// Strict or inclusive symbols are chosen, the bounds are ordered, and both candidate
        /// intervals are written. The expression is then evaluated at variable = 0 to pick one. The
        /// returned answer is the chosen interval line, and one more FormatOperandPair line is then
        /// appended to steps.
        /// </summary>
        private static string ExplainRange(Expression2 x, double y, double z, string relation, string variable, ref List<string> steps)
        {
            List<string> expf = new List<string>();
            expf.Add(x.ToString() + StringTable.GetString153());
            expf.Add(StringTable.GetString299());
            Expression2 y2 = new Expression2(x.ToString(), true, expf, null, false, false, false, StringTable.GetString4());
            if (y2.Context == null)
            {
                y2.Context = new StepRecorder(y2, true, null, null, false, false, false, StringTable.GetString4());
            }
            else
            {
                y2.Context.IsEnabled = true;
            }

            string sign = MathHelpers.LessSymbol;
            string which = MathHelpers.GreaterSymbol;
            string key = StringTable.GetString3();
            string zero = StringTable.GetString3();

            // A relation containing GetString22() switches both symbols to their inclusive forms.
            if (relation.Contains(StringTable.GetString22()))
            {
                sign = MathHelpers.LessOrEqualSymbol;
                which = MathHelpers.GreaterOrEqualSymbol;
            }

            MathHelpers.InvertOperator(which, -1d);
            MathHelpers.InvertOperator(sign, -1d);

            // process repeats the lower symbol on both sides of the variable and process2 repeats
            // the upper one. Their {0} and {1} placeholders in GetString379()/GetString380()
            // receive the two bounds below.
            string process = StringTable.GetString379() + sign + StringTable.GetString49() + variable + StringTable.GetString49() + sign + StringTable.GetString380();
            string process2 = StringTable.GetString379() + which + StringTable.GetString49() + variable + StringTable.GetString49() + which + StringTable.GetString380();

            // A double root: a relation containing LessSymbol gets only the GetString381() line.
            // Any other relation gets both one-sided lines, and key/zero are set for the final
            // formatted line.
            if (y == z)
            {
                if (relation.Contains(MathHelpers.LessSymbol))
                {
                    steps.Add(StringTable.GetString381());
                }
                else
                {
                    steps.Add(variable + sign + y.ToString() + StringTable.GetString329() + variable
                        + which + y.ToString());
                    steps.Add(string.Format(process2, y, y));
                    key = sign;
                    zero = which;
                }
            }
            else
            {
                // Orders the bounds so y <= z. Example: y = 5 and z = -1 become y = -1 and z = 5.
                if (y > z)
                {
                    double yemp = y;
                    y = z;
                    z = yemp;
                }
                string process3 = string.Format(process, y,
                    z);
                string process4 = string.Format(process2, y, z);

                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString382(), MarkupBuilder.FractionCloseMarkup));
                steps.Add(process3);
                steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString383(), MarkupBuilder.FractionCloseMarkup));
                steps.Add(process4);

                //Local Minimum and Local Maxmimum
                Dictionary<string, double> guys = new Dictionary<string, double>();
                // Zero is the test point. The recorded copy y2 is evaluated with the variable set
                // to 0, and the lines it logs are printed as the check.
                guys[variable] = 0;

                double apple = y2.EvaluateWithLog(guys);

                //Minimum was first
                if (y < 0 && z > 0)
                {
                    // Zero lies strictly between the bounds here. If Compare reports that the
                    // relation holds at 0, the between form process3 is the answer; otherwise the
                    // other form process4 is. key and zero record which symbols the final line
                    // uses.
                    steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString384()
                        + variable + StringTable.GetString359(), MarkupBuilder.FractionCloseMarkup));
                    steps.AddRange(y2.Context.Lines);
                    if (MathHelpers.Compare(apple, 0, relation))
                    {
                        steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString385()
                            + apple.ToString()
                            + StringTable.GetString49()
                            + relation + StringTable.GetString386(), MarkupBuilder.FractionCloseMarkup));
                        steps.Add(process3);
                        key = which;
                        zero = sign;
                    }
                    else
                    {
                        steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString387()
                            + apple.ToString()
                            + StringTable.GetString49()
                            + relation + StringTable.GetString388(), MarkupBuilder.FractionCloseMarkup));
                        steps.Add(process4);
                        key = sign;
                        zero = which;
                    }
                }
                else
                {//Max was first
                    // Zero lies outside or on the bounds, so the choice is reversed: a relation
                    // that holds at 0 selects process4, and one that fails selects process3.
                    steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString389()
                        + variable + StringTable.GetString359(), MarkupBuilder.FractionCloseMarkup));
                    steps.AddRange(y2.Context.Lines);
                    if (MathHelpers.Compare(apple, 0, relation))
                    {
                        steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString385()
                            + apple.ToString()
                            + StringTable.GetString49()
                            + relation + StringTable.GetString386(), MarkupBuilder.FractionCloseMarkup));
                        steps.Add(process4);
                        key = sign;
                        zero = which;
                    }
                    else
                    {
                        steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString387()
                            + apple.ToString()
                            + StringTable.GetString49()
                            + relation + StringTable.GetString390(), MarkupBuilder.FractionCloseMarkup));
                        steps.Add(process3);
                        key = which;
                        zero = sign;
                    }
                }
            }

            // The answer is captured before the FormatOperandPair line is added, so the caller
            // gets the interval line while steps ends with the formatted bounds. In the
            // double-root LessSymbol case, key and zero keep their GetString3() starting values.
            string answer = steps[steps.Count - 1];

            steps.Add(FormatOperandPair(y.ToString(), key, z.ToString(), zero));

            return answer;
        }

        /// <summary>
        /// Searches for two integers whose product is x·z and whose sum is y. Each divisor pair is
        /// written as two table rows with their sums, and the row whose sum matches is marked.
        /// Returns the matching numbers under GetString45() and the table as markup under
        /// GetString371(). If more than one row matches, every match is appended, in row order.
        /// </summary>
        public static Dictionary<string, Object> FindFactorPairs(int x, int y, int z)
        {
            Dictionary<string, Object> guys = new Dictionary<string, Object>();

            List<int> returnThis = new List<int>();
            DataTable answer = new DataTable();
            int allyc = x * z;
            answer.Columns.Add(StringTable.GetString391() + allyc.ToString());
            answer.Columns.Add(StringTable.GetString392());
            answer.Columns.Add(StringTable.GetString393()
                + y.ToString()
                + StringTable.GetString394());

            List<int> fac = MathHelpers.Divisors(allyc);
            //Number of factors 8 -> [1 ,2 4, 8] = 4
            int nou = fac.Count;
            List<int> woah = new List<int>();
            int aie = System.Math.Abs(allyc);
            // woah stores both members of each visited pair, so the reversed pair is skipped.
            // Example: product 6 with divisors [1, 2, 3, 6] gives rows for (1, 6) and (2, 3) only,
            // because 3 and 6 are already recorded.
            for (int i = 0; i < nou; i++)
            {
                int fact = fac[i];
                if (!woah.Contains(fact))
                {
                    woah.Add(fact);
                    int second = aie / fact;
                    woah.Add(second);

                    int fact2 = fact;
                    int second2 = second;
                    // For a negative product the rows are (-d, cofactor) and (d, -cofactor). For a
                    // positive product they are (d, cofactor) and (-d, -cofactor). Example:
                    // product -6 with d = 2 gives rows (-2, 3) with sum 1 and (2, -3) with sum -1.
                    if (allyc < 0)
                    {
                        fact = -1 * fact;
                        second2 = -1 * second2;
                    }
                    else
                    {
                        fact2 = -1 * fact2;
                        second2 = -1 * second2;
                    }

                    int thrid = fact + second;
                    int f5 = fact2 + second2;
                    // Both marker cells start with the HeaderMarkup label. Only the first row
                    // whose sum equals y switches to FooterMarkup, because of the else-if.
                    string last = MarkupBuilder.WrapWithLabels(MarkupBuilder.HeaderMarkup, 0, 0);
                    string last2 = last;

                    if (thrid == y)
                    {
                        returnThis.Add(fact);
                        returnThis.Add(second);
                        last = MarkupBuilder.WrapWithLabels(MarkupBuilder.FooterMarkup, 0, 0);
                    }
                    else if (f5 == y)
                    {
                        returnThis.Add(fact2);
                        returnThis.Add(second2);

                        last2 = MarkupBuilder.WrapWithLabels(MarkupBuilder.FooterMarkup, 0, 0);
                    }

                    answer.Rows.Add(new object[] { fact.ToString() + StringTable.GetString329() + second.ToString(), thrid, last });
                    answer.Rows.Add(new object[] { fact2.ToString() + StringTable.GetString329() + second2.ToString(), f5, last2 });
                }
            }

            guys[StringTable.GetString45()] = returnThis;
            guys[StringTable.GetString371()] =
            MarkupBuilder.ToMarkupTable(answer, StringTable.GetString395(), StringTable.GetString395());

            return guys;
        }

        /// <summary>
        /// Pass-through to SolveEquationSystem.
        /// </summary>
        public static Dictionary<string, Object> SolveEquationSet(string[] equations)
        {
            return SolveEquationSystem(equations);
        }

        /// <summary>
        /// Solves a set of equations by substitution. Entries equal to GetString3() are dropped,
        /// and each Equation is numbered and scored. The system is rejected when any score is 0 or
        /// the count of distinct variables differs from the count of equations. Otherwise it makes
        /// alternating forward and backward passes over the equations sorted by score, until every
        /// equation reports IsTrivial or the pass limit is reached. Each equation's ScaleBy output
        /// is then joined with GetString399().
        /// </summary>
        public static Dictionary<string, Object> SolveEquationSystem(string[] equations)
        {
            Dictionary<string, Object> answers = new Dictionary<string, Object>();

            answers[StringTable.GetString298()] = StringTable.GetString3();

            List<string> steps = new List<string>();
            answers[StringTable.GetString297()] = steps;

            Dictionary<string, double> nsols = new Dictionary<string, double>();

            answers[StringTable.GetString396()] = nsols;

            int numAmumAmum = 0;

            List<string> processedEquations = new List<string>();
            List<Equation> cbs = new List<Equation>();
            List<int> trails = new List<int>();
            Dictionary<int, int> map = new Dictionary<int, int>();

            List<string> equations2 = equations.ToList();
            equations2.RemoveAll(msg => msg == StringTable.GetString3());
            equations = equations2.ToArray();

            int numEquations = equations.Length;

            string itm = numEquations < 2 ?
                StringTable.GetString3() : StringTable.GetString72();
            steps.Add(MarkupBuilder.ReplaceWithValue(string.Format(StringTable.GetString397(),
                numEquations, itm), MarkupBuilder.FractionCloseMarkup) 
                + MarkupBuilder.ReplaceWithValue(StringTable.GetString398(), MarkupBuilder.ListItemMarkup));

            for (int Nil = 0; Nil < numEquations; Nil++)
            {
                numAmumAmum++;
                Equation xie = new Equation(equations[Nil]);
                xie.Degree = numAmumAmum;
                steps.AddRange(xie.CollectSideSteps(true,
                   StringTable.GetString3()));
                // The last line of each equation's display is tagged with its running number,
                // wrapped in StepPrefix and FractionCloseMarkup.
                steps[steps.Count - 1] += MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(numAmumAmum, MarkupBuilder.StepPrefix), MarkupBuilder.FractionCloseMarkup);
                cbs.Add(xie);

                List<string> sfil = xie.AllVariables();
                // The score is the number of variables plus (highest power − 1) × number of
                // equations, so nonlinear equations sort after linear ones. Example: three
                // equations, one with two variables and power 2, scores 2 + 1·3 = 5.
                int o274 = sfil.Count + (xie.MaxPower() - 1)
                    * numEquations;
                trails.Add(o274);
                processedEquations.AddRange(sfil);
                map[Nil] = o274;
                // A score of 0 returns at once, with empty steps apart from the header and no
                // solutions.
                if (o274 == 0)
                {
                    return answers;
                }
            }

            //remove duplicates
            processedEquations = processedEquations.Distinct().ToList();
            // The system is solved only when the number of distinct variables equals the number of
            // equations. Otherwise the partial dictionary is returned, with GetString396() still
            // holding the empty double map.
            if (processedEquations.Count != numEquations)
            {
                return answers;
            }
            List<KeyValuePair<int, int>> myList2 = map.ToList();

            //Sorts them.
            myList2.Sort((x, y) => x.Value.CompareTo(y.Value));
            bool beCalcing = true;
            // Even passes walk the sorted list from index 0 upward and odd passes from the last
            // index down, through check + maxOrMin·i. Example: with three equations, passes visit
            // 0, 1, 2 and then 2, 1, 0.
            int[] iter = new int[2] { 0, numEquations - 1 };

            int[] incr = new int[2] { 1, -1 };
            int loops = 0;
            // The pass limit is 2·n². Example: three equations allow at most 18 passes.
            int kitty = 2 * System.Convert.ToInt32(System.Math.Pow(numEquations, 2));
            while (beCalcing & loops < kitty)
            {
                beCalcing = false;
                // These maps are rebuilt every pass. Each visited equation adds its left side
                // text, right side clone and number, so later equations in the same pass can
                // substitute it.
                Dictionary<string, Expression2> bottoms = new Dictionary<string, Expression2>();
                Dictionary<string, int> tops = new Dictionary<string, int>();
                List<string> zerosSet = new List<string>();

                int modZ = loops % 2;//For count down and get rid of math.abs for loop
                int check = iter[modZ];
                int maxOrMin = incr[modZ];


                for (int i = 0; i < numEquations; i++)
                {
                    KeyValuePair<int, int> first = myList2[check + maxOrMin * i];
                    int first2 = first.Key;
                    int trailN = first.Value;
                    //Finds the equation.
                    Equation thisEquation = cbs[first2];
                    int howMuchIMissIt = thisEquation.AllVariables().Count;
                    // SubstituteAndReport receives what earlier equations in this pass have
                    // published, and the running number is used to label new steps.
                    steps.AddRange(thisEquation.SubstituteAndReport(zerosSet, bottoms, tops, numAmumAmum));

                    string xstring = thisEquation.LeftSide.ToString();
                    zerosSet.Add(xstring);

                    bottoms[xstring] = thisEquation.RightSide.Clone();
                    tops[xstring] = thisEquation.Degree;

                    // Only equations that changed advance the running number, so labels stay
                    // sequential.
                    if (thisEquation.IsChanged)
                    {
                        numAmumAmum++;
                    }

                    // A single non-trivial equation is enough to request another pass.
                    if (!thisEquation.IsTrivial)
                    {
                        beCalcing = true;
                    }
                }

                loops++;
            }
            string matrixString = StringTable.GetString3();

            for (int i = 0; i < numEquations; i++)
            {
                Equation kek = cbs[i];
                if (i == 0)
                {
                    matrixString = kek.ScaleBy(MathHelpers.Precision);
                }
                else
                {
                    matrixString += StringTable.GetString399() + kek.ScaleBy(MathHelpers.Precision);
                }
            }

            //Cleanup
            steps = TermExpander.NormalizeTerms(steps);
            steps.Add(matrixString);

            // On success GetString396() is replaced by the Equation list, where the early returns
            // leave a Dictionary<string, double>. Callers must handle both types under that key.
            answers[StringTable.GetString298()] = matrixString;
            answers[StringTable.GetString396()] = cbs;
            answers[StringTable.GetString297()] = steps;

            return answers;
        }


        /// <summary>
        /// Appends one line of the form left, GetString49(), separator, GetString49(), right. The
        /// list is only added to, never reassigned, so callers see the new line through their own
        /// reference.
        /// </summary>
        public static void AddStepLine(ref List<string> x, string y = ""
            , string z = "", string separator = "=")
        {
            string line = y + StringTable.GetString49() + separator + StringTable.GetString49() + z;
            x.Add(line);
        }
        /// <summary>
        /// Writes one line per entry of y, each against the same right side z. An empty y adds
        /// nothing.
        /// </summary>
        public static void AddStepLinesFromList(ref List<string> x, List<string> y
            , string z, string separator = "=")
        {
            int count = y.Count;

            for (int index = 0; index < count; index++)
            {
                string line = y[index] + StringTable.GetString49() + separator + StringTable.GetString49() + z;
                x.Add(line);
            }
        }
        /// <summary>
        /// Mirror of AddStepLinesFromList: a fixed left side y against each entry of z.
        /// </summary>
        public static void AddStepLinesToList(ref List<string> x, string y, List<string> z
            , string separator = "=")
        {
            int count = z.Count;

            for (int index = 0; index < count; index++)
            {
                string line = y + StringTable.GetString49() + separator + StringTable.GetString49() + z[index];
                x.Add(line);
            }
        }
        /// <summary>
        /// Pairs the two lists line by line, repeating the last line of the shorter one. Example:
        /// three left lines and one right line give three lines, all using the single right line.
        /// An empty list first has GetString3() added to it, which changes the caller's list.
        /// </summary>
        public static void AddStepLinesPairwise(ref List<string> x, List<string> y
            , List<string> z, string separator = "=")
        {
            if (y.Count == 0)
            {
                y.Add(StringTable.GetString3());
            }

            if (z.Count == 0)
            {
                z.Add(StringTable.GetString3());
            }

            int leftCount = y.Count;
            int rightCount = z.Count;
            int total = System.Math.Max(leftCount, rightCount);

            for (int index = 0; index < total; index++)
            {
                string line = y[System.Math.Min(index, leftCount - 1)] + StringTable.GetString49() + separator + StringTable.GetString49() + z[System.Math.Min(index, rightCount - 1)];
                x.Add(line);
            }
        }
        /// <summary>
        /// Keeps the first line of each run of identical neighbours. Example: [a, a, b, a] gives
        /// [a, b, a]. Because k starts as GetString3(), a first line equal to that value is also
        /// dropped.
        /// </summary>
        public static List<string> RemoveConsecutiveDuplicates(List<string> x)
        {

            List<string> enu = new List<string>();

            string k = StringTable.GetString3();

            foreach (string xj in x)
            {
                if (xj != k)
                {
                    enu.Add(xj);
                }
                k = xj;
            }

            return enu;
        }
        /// <summary>
        /// Only UNKNOWN_CANCELLED makes CreateProblemResult append ProblemMessage.
        /// </summary>
        public enum ProblemTypes 
        {
            UNKNOWN_CANCELLED,
            DIVISION_BY_ZERO
        }
        /// <summary>
        /// The flag under GetString82() is stored as the string GetString11() rather than an int.
        /// The problem message, when added, goes into the caller's list before the deduplicated
        /// copy is taken.
        /// </summary>
        public static Dictionary<string, Object> CreateProblemResult(List<string> steps, ProblemTypes theIssue)
        {
            if (theIssue == ProblemTypes.UNKNOWN_CANCELLED)
            {
                steps.Add(EquationSolver.ProblemMessage);
            }

            return new Dictionary<string, Object>
            {
                [StringTable.GetString82()] = StringTable.GetString11(),
                [StringTable.GetString297()] = RemoveConsecutiveDuplicates(steps)
            };
        }

        /// <summary>
        /// Scans character by character. Runs of GreaterSymbol/LessSymbol characters build an
        /// operator, and EqualSymbol closes one immediately. Each closed operator also closes the
        /// operand before it. Example: "2x+1&lt;=5" gives operands ["2x+1", "5"] and operators
        /// ["&lt;="]. The trailing operand is always added, so there is one more operand than
        /// operators.
        /// </summary>
        public static Dictionary<string, List<string>> TokenizeExpression(string x)
        {
            Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
            List<string> denomslst = new List<string>();
            List<string> denomslstfinal = new List<string>();
            int lenx = x.Length;

            string negationByAMum;
            negationByAMum = StringTable.GetString3();

            string bj7 = StringTable.GetString3();

            string percents = MathHelpers.GreaterSymbol;
            string percents2 = MathHelpers.LessSymbol;
            string percent22 = MathHelpers.EqualSymbol;
            for (int gesture = 0; gesture < lenx; gesture++)
            {
                string nao = x[gesture].ToString();
                if (nao == percents || nao == percents2)
                {
                    bj7 += nao;
                }
                else if (nao == percent22)
                {
                    bj7 += nao;
                    denomslstfinal.Add(bj7);
                    bj7 = StringTable.GetString3();

                    denomslst.Add(negationByAMum);
                    negationByAMum = StringTable.GetString3();
                }
                else
                {
                    // A pending operator made only of comparison characters is closed here, when
                    // the next ordinary character arrives, for example "<" followed by "x".
                    if (!bj7.Equals(StringTable.GetString3()))
                    {
                        denomslstfinal.Add(bj7);
                        bj7 = StringTable.GetString3();

                        denomslst.Add(negationByAMum);
                        negationByAMum = StringTable.GetString3();
                    }
                    negationByAMum += nao;
                }
            }
            denomslst.Add(negationByAMum);
            dictionary[StringTable.GetString300()] = denomslst;
            dictionary[StringTable.GetString301()] = denomslstfinal;
            return dictionary;
        }
        /// <summary>
        /// Formats two value/relation pairs into one display line. A value whose relation contains
        /// EqualSymbol gets three markup layers; any other relation not equal to GetString3() gets
        /// DataCellMarkup only. Greater and Less relations place the padding and markup on opposite
        /// sides of the value. A first relation containing neither symbol leaves the first value
        /// out, because steeldog starts from GetString3().
        /// </summary>
        public static string FormatOperandPair(string yellowJackient, string word, string aces = ""
            , string walk = "")
        {
            if (word.Contains(MathHelpers.EqualSymbol))
            {
                yellowJackient = MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(
                    yellowJackient, MarkupBuilder.SuperscriptMarkup), MarkupBuilder.CellMarkupAlt), MarkupBuilder.DataCellMarkup);
            }
            else if (!word.Equals(StringTable.GetString3()))
            {
                yellowJackient = MarkupBuilder.ReplaceWithValue(yellowJackient, MarkupBuilder.DataCellMarkup);
            }

            if (walk.Contains(MathHelpers.EqualSymbol))
            {
                aces = MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(aces, MarkupBuilder.SuperscriptMarkup), MarkupBuilder.CellMarkupAlt), MarkupBuilder.DataCellMarkup);
            }
            else if (!walk.Equals(StringTable.GetString3()))
            {
                aces = MarkupBuilder.ReplaceWithValue(aces, MarkupBuilder.DataCellMarkup);
            }

            // pie is GetString3() left-padded to at least ten characters with the first character
            // of GetString29(). It is used as fixed spacing around each value.
            string pie = StringTable.GetString3().PadLeft(10, StringTable.GetString29()[0]);
            string steeldog = StringTable.GetString3();
            if (word.Contains(MathHelpers.GreaterSymbol))
            {
                steeldog = string.Concat(pie
                                   , yellowJackient, MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(string.Concat(pie, MarkupBuilder.StepBodyMarkup), MarkupBuilder.ListCloseMarkup), MarkupBuilder.FractionCloseMarkup));
            }
            else if (word.Contains(MathHelpers.LessSymbol))
            {
                steeldog = string.Concat((MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(MarkupBuilder.StepHeaderCloseMarkup
                    + pie, MarkupBuilder.ListCloseMarkup), MarkupBuilder.FractionCloseMarkup)), yellowJackient, pie);
            }
            if (walk.Contains(MathHelpers.GreaterSymbol))
            {
                steeldog = string.Concat(steeldog
                            , aces, MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(string.Concat(pie, MarkupBuilder.StepBodyMarkup), MarkupBuilder.ListCloseMarkup), MarkupBuilder.FractionCloseMarkup));
            }
            else if (walk.Contains(MathHelpers.LessSymbol))
            {
                steeldog = string.Concat(steeldog
                            , MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(MarkupBuilder.StepHeaderCloseMarkup
                    + pie, MarkupBuilder.ListCloseMarkup), MarkupBuilder.FractionCloseMarkup), aces, pie);
            }

            return steeldog;
        }
    }
}
