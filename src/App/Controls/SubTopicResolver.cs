/*
 * Turns a subtopic name and its text entries into a QuestionPart. CreateSubTopicResult parses the
 * name into the shared static CurrentSubTopic and records the raw entries in SubTopicArgs. It then
 * cleans the entries and dispatches on the subtopic: differentiation builds a substitution report
 * from an Equation, and min/max solves a quadratic.
 */
using App;
using System.Collections.Generic;
using Dialogs;
using App.Controls;

namespace App.Controls
{
    class SubTopicResolver
    {
        public static Dictionary<SubTopics, string[]> SubTopicArgs = new Dictionary<SubTopics, string[]>();

        public static SubTopics CurrentSubTopic = SubTopics.NONE;

        public enum SubTopics
        {
            NONE,
            DIFFERENTIATION,
            MIN_MAX_VALUE,
            INTEGRATION
        }

        public static void SelectSubTopic(string subTopic)
        {
            CurrentSubTopic = ControlExtensions.ParseEnum<SubTopics>(subTopic, true);
        }

        public static QuestionPart CreateSubTopicResult(string subTopic, string[] entries)
        {
            SelectSubTopic(subTopic);
            // The uncleaned entries are stored here, replacing any earlier ones for the same
            // subtopic.
            SubTopicArgs[CurrentSubTopic] = entries;
            entries = MathHelpers.CleanEntries(entries, true);
            // NONE and INTEGRATION fall through to null, and min/max reads only the first cleaned
            // entry.
            return CurrentSubTopic == SubTopics.DIFFERENTIATION ? CreateDifferentiationResult(entries) : CurrentSubTopic == SubTopics.MIN_MAX_VALUE ? CreateMinMaxResult(entries[0]) : null ;
        }

        private static QuestionPart CreateDifferentiationResult(string[] entries)
        {
            // Entries are laid out as the equation at index 0, the target at index 1, and
            // substitutions from index 2 on.
            int count = entries.Length;
            string equationText = entries[0];
            string targetText = entries[1];
            Dictionary<string, Expression2> substitutions = new Dictionary<string, Expression2>();
            if (count > 2)
            {
                for (int index = 2; index < count; index++)
                {
                    // Each substitution is split on the first character of
                    // SolverRouter.InitialPrompt, with the name before it and the expression after
                    // it.
                    string[] parts = entries[index].Trim().Split(SolverRouter.InitialPrompt[0]);
                    // If a name repeats, the later entry overwrites the earlier one.
                    substitutions[parts[0]] = new Expression2(parts[1], true, null, null, false, false, false, StringTable.GetString4());
                }
            }
            Equation equation = new Equation(equationText);
            // The report's steps and result are read back under string-table keys and cast to
            // their expected types.
            Dictionary<string, object> report = equation.BuildSubstitutionReport(targetText, substitutions);
            List<string> steps = (List<string>)report[StringTable.GetString297()];
            string result = (string)report[StringTable.GetString298()];
            return new QuestionPart(steps, result, true);
        }

        /// <summary>
        /// Provides the result for a minimum/maximum value expression.
        /// </summary>
        /// <param name="expression">expression to be evaluated</param>
        /// <returns>result for the minimum/maximum value expression</returns>
        public static QuestionPart CreateMinMaxResult(string expression)
        {
            Equation equation = new Equation(expression);
            // The solved state's Items become the steps and its Title becomes the result.
            DisplayState state = equation.SolveQuadratic();
            List<string> items = state.Items;
            string title = state.Title;
            return new QuestionPart(items, title, true);
        }
    }
}
