/*
 * Base for function values that wrap an expression instead of computing a number. Numeric
 * evaluation always gives NaN, rendering goes through the base description builders, and
 * WrapFirstArgument turns a copy of the first argument into a WrappedExpression.
 */
using System.Collections.Generic;
using System.Linq;
using AiChat;
using App;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
	internal abstract class WrapFuncValue : MathBaseFuncValue
	{
		public WrapFuncValue()
		{
		}

		/// <summary>
		/// Copies the given expressions into Arguments, matching the list constructor that
		/// CreateByName and Clone call by reflection.
		/// </summary>
		public WrapFuncValue(List<Expression2> values)
		{
			this.Arguments.AddRange(values);
		}

		/// <summary>
		/// Both numeric paths return NaN whatever the arguments or variables are.
		/// </summary>
		public override double ValueOrNaN()
		{
			return double.NaN;
		}

		public override double EvaluateWithVariables(Dictionary<string, double> variables)
		{
			return double.NaN;
		}

		public FunctionValue WrapFirstArgument(string param)
		{
			// Wraps a clone, so the result shares no argument objects with this instance; with no
			// arguments the list indexer throws ArgumentOutOfRangeException.
			return new WrappedExpression(this.Arguments[0].Clone());
		}

		public FunctionValue SubstituteVariable(string besideCharacter)
		{
			return this.WrapFirstArgument(besideCharacter);
		}

		public override string ToDisplayString()
		{
			string text = this.FunctionName();
			if (this.Arguments.Count == 0)
			{
				return text;
			}
			return text + StringTable.udv() + string.Join(StringTable.GetString68(), this.Arguments.Select((x) => x.RenderPretty())) + StringTable.udw();
		}

		/// <summary>
		/// Unlike ToDisplayString, the joined arguments follow the name directly, with no
		/// delimiters around them.
		/// </summary>
		public override string ToMarkupString()
		{
			string text = this.FunctionName();
			if (this.Arguments.Count == 0)
			{
				return text;
			}
			return text + string.Join(StringTable.GetString68(), this.Arguments.Select((x) => x.ToString()));
		}

		/// <summary>
		/// Pretty output uses BuildDescription and plain output uses BuildPlainDescription, so
		/// these two forms follow the base class's prefix and ordering rules.
		/// </summary>
		public override string RenderPretty(int type)
		{
			return this.BuildDescription(type);
		}

		public override string Render(int type)
		{
			return this.BuildPlainDescription(type);
		}
	}
}
