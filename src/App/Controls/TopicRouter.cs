/*
 * Sends a maths question, chosen by sub-topic name, to the matching solver and wraps the solver's
 * steps and answer in a QuestionPart. Solve parses the name into CurrentSubTopic, stores the raw
 * arguments for that sub-topic, cleans them through MathHelpers.CleanEntries and then branches.
 * NONE, EXPANSION and any other sub-topic without a branch give null. Most solvers return a result
 * indexed by two StringTable keys, one for the list of rules used and one for the answer text. All
 * state is static and shared, so each call overwrites CurrentSubTopic.
 */
using System.Collections.Generic;
using System.Linq;

using System;
using System.Runtime;

using Dialogs;
using App;

namespace App.Controls
{
    class TopicRouter
    {
        public enum SubTopics
        {
            NONE,
            EVALUATION,
            SIMPLIFY,
            EXPANSION,
            FACTORISATION,
            LINEAR,
            QUADRATIC,
            SIMULTANEOUS,
            CHANGE_OF_SUBJECT
        }

        public static Dictionary<SubTopics, string[]> SubTopicArguments = new Dictionary<SubTopics, string[]>();
        public static SubTopics CurrentSubTopic = SubTopics.NONE;
        private static string separator = StringTable.GetString22();

        public static void SetSubTopic(string subTopic)
        {
            CurrentSubTopic = ControlExtensions.ParseEnum<SubTopics>(subTopic, true);
        }

        public static QuestionPart Solve(string subTopic, string[] arguments)
        {
            TopicRouter.SetSubTopic(subTopic);
            // The uncleaned arguments are kept. A later call for the same sub-topic replaces them.
            TopicRouter.SubTopicArguments[TopicRouter.CurrentSubTopic] = arguments;

            arguments = MathHelpers.CleanEntries(arguments, true);
            int count = arguments.Count();

            if (TopicRouter.CurrentSubTopic == TopicRouter.SubTopics.EVALUATION)
            {
                return TopicRouter.Evaluate(arguments);
            }
            else if (TopicRouter.CurrentSubTopic == TopicRouter.SubTopics.SIMPLIFY)
            {
                // These branches use only the first cleaned argument. If cleaning leaves no
                // entries, indexing [0] throws.
                return TopicRouter.Simplify(arguments[0]);
            }
            else if (TopicRouter.CurrentSubTopic == TopicRouter.SubTopics.LINEAR)
            {
                return TopicRouter.SolveLinear(arguments[0]);
            }
            else if (TopicRouter.CurrentSubTopic == TopicRouter.SubTopics.FACTORISATION)
            {
                return TopicRouter.Factorise(arguments[0]);
            }
            else if (TopicRouter.CurrentSubTopic == TopicRouter.SubTopics.QUADRATIC)
            {
                return TopicRouter.SolveQuadratic(arguments[0]);
            }
            else if (TopicRouter.CurrentSubTopic == TopicRouter.SubTopics.CHANGE_OF_SUBJECT)
            {
                // The first argument is parsed as the equation, and the second is passed to
                // SolveSteps, so at least two entries are needed.
                return TopicRouter.ChangeSubject(arguments);
            }
            else if (TopicRouter.CurrentSubTopic == TopicRouter.SubTopics.SIMULTANEOUS)
            {
                return TopicRouter.SolveSimultaneous(arguments);
            }

            return null;
        }

        private static QuestionPart SolveSimultaneous(string[] equations)
        {
            var result = EquationSolver.SolveEquationSet(equations);
            // The casts throw if the solver stores other types under these keys.
            List<string> rulesUsedList = (List<string>)result[StringTable.GetString297()];
            string answer = (string)result[StringTable.GetString298()];

            return new QuestionPart(rulesUsedList, answer);
        }
        private static QuestionPart ChangeSubject(string[] arguments)
        {
            Equation equation = new Equation(arguments[0]);
            List<string> steps = equation.SolveSteps(arguments[1]);
            string answer = equation.ToString();

            return new QuestionPart(steps, answer);
        }
        private static QuestionPart SolveQuadratic(string equation)
        {
            var result = EquationSolver.SolveFirstSuccessful(equation);
            List<string> rulesUsedList = (List<string>)result[StringTable.GetString297()];
            string answer = (string)result[StringTable.GetString298()];

            return new QuestionPart(rulesUsedList, answer);
        }
        private static QuestionPart Factorise(string expressionText)
        {
            Expression2 expression = new Expression2(expressionText, true, null, null, false, false, false, StringTable.GetString4());
            var result = expression.DescribeStructure();
            List<string> rulesUsedList = (List<string>)result[StringTable.GetString297()];
            string answer = (string)result[StringTable.GetString298()];

            return new QuestionPart(rulesUsedList, answer, false);
        }
        private static QuestionPart SolveLinear(string equation)
        {
            var result = EquationSolver.SolveFromPair(equation);
            List<string> rulesUsedList = (List<string>)result[StringTable.GetString297()];
            string answer = (string)result[StringTable.GetString298()];

            return new QuestionPart(rulesUsedList, answer);
        }
        private static QuestionPart Simplify(string expressionText)
        {
            var prereqs = new List<string>();
            prereqs.Add(StringTable.GetString299());
            var expression = new Expression2(expressionText, true, prereqs, null, false, false, false, StringTable.GetString4());
            // The rendered forms of the expression serve as the working steps, and its string form
            // is the answer.
            return new QuestionPart(expression.GetRenderedForms(), expression.ToString());
        }

        private static QuestionPart Evaluate(string[] arguments)
        {
            int count = arguments.Count();
            var expressionText = arguments[0];
            Dictionary<string, double> values = new Dictionary<string, double>();
            // Argument 0 is the expression and each later argument is a name/value pair. One
            // substring is replaced, then the text is split on the first character of separator.
            // If a name repeats, the later value wins. An entry without the separator has no
            // parts[1] and throws.
            for (int i = 1; i < count; ++i)
            {
                var parts = arguments[i].Replace(StringTable.GetString49(), StringTable.GetString3()).Split(separator[0]);
                values[parts[0]] = Convert.ToDouble(parts[1]);
            }
            var prereqs = new List<string>();
            prereqs.Add(StringTable.GetString299());
            var expression = new Expression2(expressionText, true, prereqs, null, false, false, false, MathHelpers.ColonSymbol);
            // The lines logged in the expression's context during evaluation become the working
            // shown with the result.
            string resultText = expression.EvaluateWithLog(values).ToString();
            return new QuestionPart(expression.Context.Lines, resultText, false);
        }
    }
}
