/*
 * Turns a topic name into a SubTopics value stored in the shared CurrentSubTopic. It records the
 * raw entries for that subtopic, cleans them, and solves the first entry with the EquationSolver
 * routine for that subtopic. The resulting lines and answer are wrapped in a numbered QuestionPart
 * with no panel.
 */
using System.Collections.Generic;
using Dialogs;

namespace App.Controls
{
    internal class SubTopicRouter
    {
        public static Dictionary<SubTopics, string[]> AnswersByTopic = new Dictionary<SubTopics, string[]>();

        public static SubTopics CurrentSubTopic = SubTopics.NONE;

        public enum SubTopics
        {
            NONE,
            LINEAR_INEQUALITY,
            QUADRATIC_INEQUALITY
        }

        public static void SelectSubTopic(string topic)
        {
            CurrentSubTopic = ControlExtensions.ParseEnum<SubTopics>(topic, true);
        }

        public static QuestionPart GetQuestion(string topic, string[] entries)
        {
            SelectSubTopic(topic);
            // The raw entries are stored before CleanEntries runs, replacing whatever this
            // subtopic held before.
            AnswersByTopic[CurrentSubTopic] = entries;
            entries = MathHelpers.CleanEntries(entries, true);
            if (CurrentSubTopic == SubTopics.LINEAR_INEQUALITY)
            {
                // Only the first cleaned entry is solved, so the cleaned array must have at least
                // one element.
                return BuildLinearQuestion(entries[0]);
            }
            if (CurrentSubTopic == SubTopics.QUADRATIC_INEQUALITY)
            {
                return BuildQuadraticQuestion(entries[0]);
            }
            // NONE returns null.
            return null;
        }

        private static QuestionPart BuildLinearQuestion(string expression)
        {
            Dictionary<string, object> result = EquationSolver.SolveCompoundExpression(expression);
            // The solver's dictionary must hold a List<string> and a string under these keys, or
            // the lookup or the cast throws.
            List<string> lines = (List<string>)result[StringTable.GetString297()];
            string answer = (string)result[StringTable.GetString298()];
            return new QuestionPart(lines, answer, true, null);
        }

        private static QuestionPart BuildQuadraticQuestion(string expression)
        {
            Dictionary<string, object> result = EquationSolver.SolveWithFallback(expression);
            List<string> lines = (List<string>)result[StringTable.GetString297()];
            string answer = (string)result[StringTable.GetString298()];
            return new QuestionPart(lines, answer, true, null);
        }
    }
}
