/*
 * Routes a question or typed input to a topic's solver through static state that SelectTopic
 * writes and SolveParts reads. SelectTopic parses the topic name, stores the sub-topic and
 * arguments, resets the default angle unit and hands the sub-topic to that topic's handler.
 * SolveParts then strips angle-unit directives and sends the remaining parts to the same topic's
 * solver. It returns null for an unrouted topic or any exception. AutoDetectSolver skips the topic
 * choice and picks a solver from the shape of the input. Because the state is static, another
 * SelectTopic between the two calls changes which solver runs.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App.Controls;
using Dialogs;
using static App.StringTable;
#endregion



namespace App.Controls
{
    class SolverRouter
    {
        #region Fields
        /// <summary>
        /// NONE, INDICES_LOG_SURD and MATRIX_DETERMINANT have no case in SelectTopic or SolveParts,
        /// so SolveParts returns null for them.
        /// </summary>
        public enum Topics
        {
            NONE,
            MATH_OPERATION, NUMBER_BASES,
            ALGEBRA, POLYNOMIAL, INDICES_LOG_SURD, INEQUALITY,
            GRAPHS, MATRIX_DETERMINANT, CALCULUS, STATISTICS
        }
        public const string ExampleHint = "Or see an example";
        /// <summary>
        /// Written only by SelectTopic and read by SolveParts, so SelectTopic must run first.
        /// </summary>
        static Topics currentTopic = Topics.NONE;
        static string currentInput = GetString3();
        static List<string> currentArguments = new List<string>();
        public static string InitialPrompt = GetString22();
        #endregion

        #region Properties
        public static Topics CurrentTopic()
        {
            return currentTopic;
        }
        public static string CurrentInput()
        {
            return currentInput;
        }
        public static List<string> CurrentArguments()
        {
            return currentArguments;
        }
        #endregion

        #region Methods
        public static void SelectTopic(string topic, string subTopic, List<string> arguments)
        {
            // The list of arguments is stored by reference as given.
            currentTopic = ControlExtensions.ParseEnum<Topics>(topic, true);
            currentInput = subTopic;
            currentArguments = arguments;
            // Starts from the last angle unit used; only MATH_OPERATION then forces degrees and
            // CALCULUS radians.
            Operation.DefaultAngleUnit = Operation.LastAngleUnit;
            switch (currentTopic)
            {
                case Topics.MATH_OPERATION:
                    {
                        TopicHandler.SetTopic(subTopic);
                        Operation.DefaultAngleUnit = Operation.AngleUnit.DEGREE;
                    }
                    break;
                case Topics.NUMBER_BASES:
                    {
                        BaseArithmetic.SetOperation(subTopic);
                    }
                    break;
                case Topics.STATISTICS:
                    {
                        StatisticsTopics.SetSubTopic(subTopic);
                    }
                    break;
                case Topics.ALGEBRA:
                    {
                        TopicRouter.SetSubTopic(subTopic);
                    }
                    break;
                case Topics.INEQUALITY:
                    {
                        SubTopicRouter.SelectSubTopic(subTopic);
                    }
                    break;
                case Topics.POLYNOMIAL:
                    {
                        TopicSolver.SetSubTopic(subTopic);
                    }
                    break;
                case Topics.CALCULUS:
                    {
                        SubTopicResolver.SelectSubTopic(subTopic);
                        Operation.DefaultAngleUnit = Operation.AngleUnit.RADIAN;
                    }
                    break;
                case Topics.GRAPHS:
                    {
                        GraphBuilder.SetSubTopic(subTopic);
                    }
                    break;
            }
        }

        /// <summary>
        /// Normalizes the text and splits it on ';', so a;b gives parts a and b; the question's
        /// Category, Level and Choices then select the topic, and Level is passed again as the
        /// sub-topic.
        /// </summary>
        public static QuestionPart SolveFromText(Question question, string text)
        {
            text = NormalizeInput(text);
            string[] parts = text.Split(new char[] { ';' });
            SelectTopic(question.Category, question.Level, question.Choices);
            return SolveParts(parts, question.Level);
        }

        public static QuestionPart SolveFromParts(Question question, string[] parts)
        {
            SelectTopic(question.Category, question.Level, question.Choices);
            return SolveParts(parts, question.Level);
        }
        /// <summary>
        /// Any exception from directive handling or a solver is swallowed and, like an unrouted
        /// topic, yields null, so callers must treat null as no answer.
        /// </summary>
        public static QuestionPart SolveParts(string[] parts, string subTopic)
        {
            try
            {
                // Directives are removed first so that solvers receive only data parts.
                parts = ApplyAngleUnitDirectives(parts);
                switch (currentTopic)
                {
                    case Topics.MATH_OPERATION: return TopicHandler.ProcessTopic(subTopic, parts);
                    case Topics.NUMBER_BASES: return BaseArithmetic.Execute(subTopic, parts);
                    case Topics.STATISTICS: return StatisticsTopics.RunTopic(subTopic, parts);
                    case Topics.ALGEBRA: return TopicRouter.Solve(subTopic, parts);
                    case Topics.INEQUALITY: return SubTopicRouter.GetQuestion(subTopic, parts);
                    case Topics.POLYNOMIAL: return TopicSolver.SolveTopic(subTopic, parts);
                    case Topics.CALCULUS: return SubTopicResolver.CreateSubTopicResult(subTopic, parts);
                    case Topics.GRAPHS: return GraphBuilder.BuildTopic(subTopic, parts);
                    default: break;
                }
            }
            catch { }
            return null;
        }

        public static Panel CreateWorkPanel()
        {
            return new Panel() { Width = 800, Height = 500 };
        }
        /// <summary>
        /// Each part matching the angle pattern sets the unit and is dropped: group 2 starting with
        /// DegreePrefix() means degrees, anything else radians. When several directives appear the
        /// last one wins, since each calls SetAngleUnit in turn.
        /// </summary>
        static string[] ApplyAngleUnitDirectives(string[] parts)
        {
            List<string> remaining = new List<string>();
            foreach (string part in parts)
            {
                Match match = Regex.Match(part, AngleUnitPattern(), RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    Operation.SetAngleUnit(match.Groups[2].Value.StartsWith(DegreePrefix(), StringComparison.OrdinalIgnoreCase) ? Operation.AngleUnit.DEGREE : Operation.AngleUnit.RADIAN);
                }
                else
                {
                    remaining.Add(part);
                }
            }
            return remaining.ToArray();
        }
        /// <summary>
        /// Wraps every match of the highlight pattern with GetString350() before it and
        /// GetString164() after it; input with no match comes back unchanged.
        /// </summary>
        public static string NormalizeInput(string text)
        {
            text = Regex.Replace(text, HighlightPattern(), match => GetString350() + match.Value + GetString164());
            return text;
        }

        /// <summary>
        /// Picks a solver from the shape of the input, and returns null when none fits or an
        /// attempt throws.
        /// </summary>
        public static QuestionPart AutoDetectSolver(string text)
        {
            // Input matching the unsupported pattern is rejected before any parsing.
            if (Regex.IsMatch(text, UnsupportedInputPattern())) return null;
            string expression = MathHelpers.StripPlaceholder(NormalizeInput(text));
            // The separator test reads the raw text, while the solvers receive the normalized,
            // stripped expression.
            if (Equation.FindSeparator(text).Length == 0)
            {
                try
                {
                    Expression2 parsed = new Expression2(expression, true, null, null, false, false, false, GetString4());
                    // Zero variables goes to the calculator in degrees and one to three to
                    // simplification; four or more falls through to null.
                    int variableCount = parsed.GetVariableNames().Count;
                    if (variableCount == 0)
                    {
                        Operation.SetAngleUnit(Operation.AngleUnit.DEGREE);
                        string subTopic = TopicHandler.SubTopics.CALCULATOR.ToString();
                        return TopicHandler.ProcessTopic(subTopic, new string[] { expression });
                    }
                    else if (variableCount < 4)
                    {
                        return TopicRouter.Solve(TopicRouter.SubTopics.SIMPLIFY.ToString(), new string[] { expression });
                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    string[] equations = expression.Split(new char[] { ';' });
                    // A single equation is routed by its highest power, 1 to linear and 2 to
                    // quadratic, while 0 or any other power gives null; several ';' parts go to
                    // the simultaneous solver.
                    if (equations.Length == 1)
                    {
                        Equation equation = new Equation(equations[0]);
                        int power = equation.MaxPower();
                        if (power == 0) return null;
                        else if (power == 1) return TopicRouter.Solve(TopicRouter.SubTopics.LINEAR.ToString(), new string[] { equations[0] });
                        else if (power == 2) return TopicRouter.Solve(TopicRouter.SubTopics.QUADRATIC.ToString(), new string[] { equations[0] });
                    }
                    else return TopicRouter.Solve(TopicRouter.SubTopics.SIMULTANEOUS.ToString(), equations);
                }
                catch { }
            }
            return null;
        }
        #endregion
    }
}
