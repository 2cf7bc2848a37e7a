using Dialogs;
using System.Collections.Generic;



namespace App.Controls
{
    /// <summary>
    /// Represents the logic for polynomial division topics.
    /// </summary>
    class TopicSolver
    {
     public enum SubTopics
     {
      NONE,
      LONG_DIVISION,
      REMAINDER
     };

     public static Dictionary<SubTopics, string[]> TopicInputs = new Dictionary<SubTopics, string[]>();

     public static SubTopics CurrentSubTopic = SubTopics.NONE;

     /// <summary>
     /// Determines the subtopic based on the given input string.
     /// </summary>
     /// <param name="topic">The input string.</param>
     public static void SetSubTopic(string topic)
     {
      CurrentSubTopic = ControlExtensions.ParseEnum<SubTopics>(topic, true);
     }

     /// <summary>
     /// Solves the question for the subtopic named by the given input string.
     /// </summary>
     /// <param name="topic">The input string.</param>
     /// <param name="inputs">An array of strings containing the question's inputs.</param>
     /// <returns>The solved question part, or null when the subtopic is not handled.</returns>
     public static QuestionPart SolveTopic(string topic, string[] inputs)
     {
      TopicSolver.SetSubTopic(topic);
      // The raw inputs are stored under the subtopic before they are cleaned.
      TopicInputs[TopicSolver.CurrentSubTopic] = inputs;
      inputs = MathHelpers.CleanEntries(inputs, true);
      if (TopicSolver.CurrentSubTopic == SubTopics.LONG_DIVISION)
      {
       return TopicSolver.SolveLongDivision(inputs);
      }
      if (TopicSolver.CurrentSubTopic == SubTopics.REMAINDER)
      {
       return TopicSolver.SolveRemainder(inputs);
      }
      // Any other topic text, including NONE, produces no question part.
      return null;
     }

     public static QuestionPart SolveLongDivision(string[] inputs)
     {
      Expression2 dividend = new Expression2(inputs[0], false);
      Expression2 divisor = new Expression2(inputs[1], false);
      Dictionary<string, object> division = FactorSolver.DivideWithSteps(dividend, divisor);
      List<string> steps = (List<string>)division[StringTable.GetString297()];
      string answer = (string)division[StringTable.GetString298()];
      return new QuestionPart(steps, answer)
      {
       Prefix = StringTable.sza()
      };
     }

     public static QuestionPart SolveRemainder(string[] inputs)
     {
      // Input of the form "Q(2x)=..." is split at the first character of the separator string. The
      // text after the last separator is the polynomial. The head gives the name from its first
      // character and the argument from between the brackets, assuming a one-character name.
      string[] parts = inputs[0].Split(StringTable.GetString22()[0]);
      int partCount = parts.Length;
      Expression2 polynomial = new Expression2(parts[partCount - 1], true);
      Expression2 divisor = new Expression2(inputs[1], true);
      // With no named head, the argument is the divisor's variable, so P(x) is evaluated at the
      // divisor's root.
      string argument = divisor.GetVariableNames()[0];
      string name = StringTable.srq();
      if (partCount > 1)
      {
       string head = parts[0];
       name = head.Substring(0, 1);
       argument = head.Substring(2, head.Length - 3);
      }
      Dictionary<string, object> result = FactorSolver.RemainderWithSteps(polynomial, divisor, argument, name);
      List<string> steps = (List<string>)result[StringTable.GetString297()];
      string answer = (string)result[StringTable.GetString298()];
      return new QuestionPart(steps, answer, true);
     }
    }
}
