/*
 * Provides the shared base for function-style expression values that keep their operands in an
 * Arguments list. Display, markup and plain-text output start from a name derived from the
 * concrete class, then add optional argument and exponent parts and the joined argument list.
 * Copying, structural equality, variable collection and simplification all work argument by
 * argument. CreateByName and Clone create concrete subclasses by reflection, passing the argument
 * list to their constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AiChat;
using App;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
	internal abstract class MathBaseFuncValue : FunctionValue
	{
		/// <summary>
		/// The list is created with the instance and its setter is private, so subclasses add to it
		/// in their constructors instead of replacing it.
		/// </summary>
		public List<Expression2> Arguments
		{
			get { return this.arguments; }
			private set { this.arguments = value; }
		}

		/// <summary>
		/// Lowercases the runtime type name and drops its last nine characters, so a class named
		/// SinFuncValue yields "sin". A type name shorter than nine characters makes Substring
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		public virtual string FunctionName()
		{
			string text = this.GetType().Name.ToLower();
			text = text.Substring(0, text.Length - 9);
			return text;
		}

		public override string ToDisplayString()
		{
			string text = this.FunctionName();
			if (this.Arguments.Count == 0)
			{
				return text;
			}
			// Each argument is rendered with RenderPretty and the results are joined with one
			// separator between two delimiters; with no arguments the bare name is returned.
			return text + StringTable.xka() + string.Join(StringTable.GetString68(), this.Arguments.Select((x) => x.RenderPretty())) + StringTable.xkb();
		}

		public override string ToMarkupString()
		{
			string text = this.FunctionName();
			if (this.Arguments.Count == 0)
			{
				return text;
			}
			return text + StringTable.GetString350() + string.Join(StringTable.GetString68(), this.Arguments.Select((x) => x.ToString())) + StringTable.GetString164();
		}

		/// <summary>
		/// Adds a prefix, then optional argument and exponent parts, each passed through
		/// NumberFormatter, before the argument list. This uses the same delimiters as
		/// ToDisplayString, while BuildDescription uses a different pair.
		/// </summary>
		public override string RenderPretty(int type)
		{
			string text = StringTable.GetString59() + this.FunctionName();
			if (this.Argument() != null)
			{
				text = text + StringTable.uij() + NumberFormatter.Format(this.Argument().RenderPretty()) + StringTable.udw();
			}
			if (this.Exponent() != null)
			{
				text = text + StringTable.uii() + NumberFormatter.Format(this.Exponent().RenderPretty()) + StringTable.udw();
			}
			if (this.Arguments.Count == 0)
			{
				return text;
			}
			text = text + StringTable.xka() + string.Join(StringTable.GetString68(), this.Arguments.Select((x) => x.RenderPretty())) + StringTable.xkb();
			return text;
		}

		/// <summary>
		/// Clones every argument, then creates the same runtime type through its constructor that
		/// takes the argument list, and copies modifiers onto the result. A subclass without such a
		/// constructor makes Activator throw MissingMethodException.
		/// </summary>
		public override FunctionValue Clone()
		{
			List<Expression2> list = new List<Expression2>();
			foreach (Expression2 argument in this.Arguments)
			{
				list.Add(argument.Clone());
			}
			MathBaseFuncValue mathBaseFuncValue = Activator.CreateInstance(this.GetType(), new object[]
			{
				list
			}) as MathBaseFuncValue;
			if (mathBaseFuncValue != null)
			{
				return this.CopyModifiers(mathBaseFuncValue);
			}
			return null;
		}

		/// <summary>
		/// Builds a full type name from this class's namespace and funcType joined with table
		/// strings, and looks it up in the executing assembly without regard to case and without
		/// throwing on a miss.
		/// </summary>
		public static MathBaseFuncValue CreateByName(string funcType, List<Expression2> values)
		{
			string name = typeof(MathBaseFuncValue).Namespace + StringTable.GetString18() + funcType + StringTable.xkc();
			Type type = Assembly.GetExecutingAssembly().GetType(name, false, true);
			// The result is null when no type is found or the type does not derive from this
			// class; otherwise the subclass is created with values passed to its constructor.
			if (type != null)
			{
				if (typeof(MathBaseFuncValue).IsAssignableFrom(type))
				{
					MathBaseFuncValue mathBaseFuncValue = Activator.CreateInstance(type, new object[]
					{
						values
					}) as MathBaseFuncValue;
					if (mathBaseFuncValue != null)
					{
						return mathBaseFuncValue;
					}
					return null;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		public override List<string> GetVariables()
		{
			List<string> list = new List<string>();
			foreach (Expression2 argument in this.Arguments)
			{
				list.AddRange(argument.GetVariables());
			}
			// Merges the arguments' variable names, drops duplicates and sorts them, so arguments
			// with names b, a and b give [a, b].
			return list.Distinct<string>().OrderBy((x) => x).ToList<string>();
		}

		/// <summary>
		/// A function with no arguments counts as not constant; otherwise every argument must be
		/// constant.
		/// </summary>
		public override bool IsConstant()
		{
			if (this.Arguments.Count == 0)
			{
				return false;
			}
			foreach (Expression2 argument in this.Arguments)
			{
				if (!argument.IsConstant())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Calls Evaluate on each argument with the given variables, discards the results and
		/// returns this same instance.
		/// </summary>
		public override FunctionValue Substitute(Dictionary<string, object> variables)
		{
			int count = this.Arguments.Count;
			for (int i = 0; i < count; i++)
			{
				this.Arguments[i].Evaluate(variables);
			}
			return this;
		}

		/// <summary>
		/// Equal only when the runtime types match exactly and the arguments are equal pairwise in
		/// the same order, so the same arguments in a different order are not equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || obj.GetType() != this.GetType())
			{
				return false;
			}
			MathBaseFuncValue mathBaseFuncValue = (MathBaseFuncValue)obj;
			if (this.Arguments.Count != mathBaseFuncValue.Arguments.Count)
			{
				return false;
			}
			int count = this.Arguments.Count;
			for (int i = 0; i < count; i++)
			{
				if (!this.Arguments[i].Equals(mathBaseFuncValue.Arguments[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override void Simplify(int type, ValueSink oc)
		{
			int count = this.Arguments.Count;
			for (int i = 0; i < count; i++)
			{
				this.Arguments[i].Simplify(type, oc);
			}
		}

		public override void Expand(int type, ValueSink oc)
		{
			int count = this.Arguments.Count;
			for (int i = 0; i < count; i++)
			{
				this.Arguments[i].Expand(type, oc);
			}
		}

		public override int Precedence()
		{
			return 3;
		}

		/// <summary>
		/// Returns a new list of each argument's Differentiate result for variableName, in argument
		/// order.
		/// </summary>
		public List<Expression2> MapArguments(string variableName)
		{
			List<Expression2> list = new List<Expression2>();
			foreach (Expression2 argument in this.Arguments)
			{
				list.Add(argument.Differentiate(variableName));
			}
			return list;
		}

		/// <summary>
		/// Same output as RenderPretty except for the pair of strings around the argument list.
		/// </summary>
		protected string BuildDescription(int type)
		{
			string text = StringTable.GetString59() + this.FunctionName();
			if (this.Argument() != null)
			{
				text = text + StringTable.uij() + NumberFormatter.Format(this.Argument().RenderPretty()) + StringTable.udw();
			}
			if (this.Exponent() != null)
			{
				text = text + StringTable.uii() + NumberFormatter.Format(this.Exponent().RenderPretty()) + StringTable.udw();
			}
			if (this.Arguments.Count == 0)
			{
				return text;
			}
			text = text + StringTable.udv() + string.Join(StringTable.GetString68(), this.Arguments.Select(x => x.RenderPretty())) + StringTable.udw();
			return text;
		}

		/// <summary>
		/// Plain-text form: name, then exponent part, then argument part, then the argument list,
		/// with the prefix rule below applied last.
		/// </summary>
		protected string BuildPlainDescription(int type)
		{
			string text = this.FunctionName();
			if (this.Exponent() != null)
			{
				text = text + StringTable.GetString165() + this.Exponent().ToString() + StringTable.GetString164();
			}
			if (this.Argument() != null)
			{
				text = text + StringTable.GetString166() + this.Argument().ToString() + StringTable.GetString164();
			}
			if (this.Arguments.Count > 0)
			{
				text = text + StringTable.GetString350() + string.Join(StringTable.GetString68(), this.Arguments.Select((x) => x.ToString())) + StringTable.GetString164();
			}
			// If IsReciprocal() is true, one prefix is always added; otherwise the other prefix is added
			// only when type is positive.
			if (!this.IsReciprocal())
			{
				if (type > 0)
				{
					text = StringTable.GetString4() + text;
				}
			}
			else
			{
				text = StringTable.GetString5() + text;
			}
			return text;
		}

		/// <summary>
		/// Like IsConstant, this is false when there are no arguments and true only
		/// if every argument passes IsNumeric().
		/// </summary>
		public override bool IsNumeric()
		{
			if (this.Arguments.Count == 0)
			{
				return false;
			}
			foreach (Expression2 argument in this.Arguments)
			{
				if (!argument.IsNumeric())
				{
					return false;
				}
			}
			return true;
		}

		protected MathBaseFuncValue()
		{
		}

		/// <summary>
		/// Starts empty, so an instance created by the protected constructor has no arguments until
		/// a subclass adds them.
		/// </summary>
		private List<Expression2> arguments = new List<Expression2>();
	}
}
