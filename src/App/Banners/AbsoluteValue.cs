/*
 * Function nodes for a symbolic solver: sine, cosine, tangent and their inverses, exponential,
 * square and cube roots, logarithm and absolute value. Each is an Operation that holds its
 * argument in Left. Evaluate reduces Left to one number with SumCoefficients and applies the
 * matching System.Math function; the trig nodes convert between degrees and radians when
 * DefaultAngleUnit is DEGREE. ResolveVariable builds the chain-rule derivative with respect to a
 * variable and fills the caller's parameters list with the expanded terms, mostly through
 * TermExpander.ExpandSingle. BuildEquation writes the inverse relation, pairing each node with the
 * node that undoes it when solving for Left.
 */
using System.Collections.Generic;

namespace App.Controls.Solver
{
	/// <summary>
	/// Function node for sine. Evaluate treats the argument as degrees when the angle unit is
	/// DEGREE, otherwise as radians.
	/// </summary>
	class Sine : Operation
	{
		/// <summary>
		/// Every node passes its argument and a marker to the Operation base. The double and string
		/// overloads first turn the value into an Expression2 through its explicit conversions.
		/// </summary>
		public Sine(Expression2 arg) : base(arg, Expression2.MinusMarker)
		{
		}

		public Sine(double doubleArg) : base((Expression2)doubleArg, Expression2.MinusMarker)
		{
		}

		public Sine(string strArg) : base((Expression2)strArg, Expression2.MinusMarker)
		{
		}

		public override double Evaluate()
		{
			// Left is reduced to one number before the trig call. For example, with DEGREE and a
			// sum of 90, the value becomes 90·π/180 = π/2 and the result is 1.
			double value = Left.SumCoefficients();
			if (DefaultAngleUnit == AngleUnit.DEGREE)
			{
				value = value * System.Math.PI / 180.0;
			}

			return System.Math.Sin(value);
		}

		public static explicit operator double(Sine arg)
		{
			// The explicit double conversion goes through the base EvaluateWith with a null
			// argument rather than calling Evaluate directly.
			return arg.EvaluateWith(null);
		}

		public Sine Copy()
		{
			// Left is handed to the new node without a Clone call here.
			return new Sine(Left);
		}

		/// <summary>
		/// Chain rule: d/dvar sin(u) = u' * cos(u). When the argument does not contain var, the
		/// result is 0.
		/// </summary>
		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			// An argument that does not contain var makes the whole node a constant, so its
			// derivative is 0.
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Expression2 inner = Left.Clone();
			// The cosine is built from a second clone, so the GetRenderedTerms calls on inner
			// below do not touch it.
			Cosine derivative = new Cosine(inner.Clone());
			// A bare-variable argument has derivative 1, so cos(u) alone is appended;
			// GetRenderedTerms still runs on inner and its return value is dropped. This branch
			// appends, so the caller must pass a non-null list.
			if (inner.ToString() == var)
			{
				inner.GetRenderedTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				// Otherwise the rendered terms of u are expanded against cos(u). The result
				// replaces the caller's list through the ref parameter, dropping anything it held
				// before.
				parameters = TermExpander.ExpandSingle(inner.GetRenderedTerms(var), derivative.ToString(), typeof(Expression3), true, false);
			}

			Expression2 ret = null;
			// The unit test runs on the clone that GetRenderedTerms was called on, so a unit
			// factor is left out of the product.
			if (inner.IsSingleNegated())
			{
				ret = new Expression2(derivative.ToString(), null);
			}
			else
			{
				// For any other argument, the result comes from inner with cos(u) supplied to
				// ReplaceTermWith.
				ret = inner.ReplaceTermWith((Expression2)derivative.ToString(), -1, false);
			}

			return ret;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			// Solving sin(u) = C for the argument gives Left, then the relation symbol var, then
			// the ArcSine of C.
			return new Equation(Left + var + (new ArcSine(C)).ToString());
		}
	}

	/// <summary>
	/// Inverse sine node. Math.Asin returns radians, and Evaluate converts them to degrees under
	/// DEGREE.
	/// </summary>
	class ArcSine : Operation
	{
		public ArcSine(Expression2 arg) : base(arg, Expression2.TrigMarker)
		{
		}

		public ArcSine(double doubleArg) : base((Expression2)doubleArg, Expression2.TrigMarker)
		{
		}

		public ArcSine(string strArg) : base((Expression2)strArg, Expression2.TrigMarker)
		{
		}

		public override double Evaluate()
		{
			// Math.Asin gives NaN for a sum outside [-1, 1]. For example, 0.5 gives π/6, which
			// becomes 30 under DEGREE.
			double value = System.Math.Asin(Left.SumCoefficients());
			if (DefaultAngleUnit == AngleUnit.DEGREE)
			{
				value = value * 180.0 / System.Math.PI;
			}

			return value;
		}

		public static explicit operator double(ArcSine arg)
		{
			return arg.EvaluateWith(null);
		}

		public ArcSine Copy()
		{
			return new ArcSine(Left);
		}

		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Expression2 inner = Left.Clone();
			// Builds 1/√(1 − u²). The square root is a Reducer node, and its string form is parsed
			// back into an Expression2 before the division.
			Expression2 derivative = (Expression2)1D;
			derivative = derivative.SubtractExpression(Left.Clone().Pow(2.0));
			derivative = (Expression2)new Reducer(derivative).ToString();
			derivative = ((Expression2)1D).DivideBy(derivative);
			// Uses the same bare-variable and expansion split as Sine.ResolveVariable, with 1/√(1
			// − u²) in place of cos(u).
			if (inner.ToString() == var)
			{
				inner.GetRenderedTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = TermExpander.ExpandSingle(inner.GetRenderedTerms(var), derivative.ToString(), typeof(Expression3), true, false);
			}

			Expression2 ret = null;
			// Unlike Sine, the single-negated case returns the derivative object itself instead of
			// a new Expression2 built from its string.
			if (inner.IsSingleNegated())
			{
				ret = derivative;
			}
			else
			{
				ret = inner.ReplaceTermWith((Expression2)derivative.ToString(), -1, false);
			}

			return ret;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			// Solving arcsin(u) = C gives u = sin(C); var is the relation symbol placed between
			// the two sides, "=" by default.
			return new Equation(Left + var + (new Sine(C)).ToString());
		}
	}

	/// <summary>
	/// Cosine node; like Sine, it reads the argument as degrees under DEGREE.
	/// </summary>
	class Cosine : Operation
	{
		public Cosine(Expression2 arg) : base(arg, Expression2.MultiplyMarker)
		{
		}

		public Cosine(double doubleArg) : base((Expression2)doubleArg, Expression2.MultiplyMarker)
		{
		}

		public Cosine(string strArg) : base((Expression2)strArg, Expression2.MultiplyMarker)
		{
		}

		public override double Evaluate()
		{
			double value = Left.SumCoefficients();
			// For example, DEGREE with a sum of 60 gives π/3, and Math.Cos returns about 0.5.
			if (DefaultAngleUnit == AngleUnit.DEGREE)
			{
				value = value * System.Math.PI / 180.0;
			}

			return System.Math.Cos(value);
		}

		public static explicit operator double(Cosine arg)
		{
			return arg.EvaluateWith(null);
		}

		public Cosine Copy()
		{
			return new Cosine(Left);
		}

		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Expression2 inner = Left.Clone();
			// The derivative of cos(u) is −sin(u). The sine is built from a separate clone, and
			// the minus sign is carried by negating inner before the product is formed.
			Sine derivative = new Sine(inner.Clone());
			inner = inner.NegateSelf();
			if (inner.ToString() == var)
			{
				inner.GetRenderedTerms(var);
				// For a bare variable, sin(u) is negated in the recorded parameter so that it
				// keeps the negative sign.
				parameters.Add(((Expression2)derivative.ToString()).NegateSelf().ToString());
			}
			else
			{
				parameters = TermExpander.ExpandSingle(inner.GetRenderedTerms(var), derivative.ToString(), typeof(Expression3), true, false);
			}

			Expression2 ret = null;
			// In the single-negated case, the sign is applied to the sine itself through
			// NegateSelf on a fresh Expression2.
			if (inner.IsSingleNegated())
			{
				ret = new Expression2(derivative.ToString(), null);
				ret = ret.NegateSelf();
			}
			else
			{
				ret = inner.ReplaceTermWith((Expression2)derivative.ToString(), -1, false);
			}

			return ret;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			// cos(u) = C becomes u = arccos(C).
			return new Equation(Left + var + (new ArcCosine(C)).ToString());
		}
	}

	/// <summary>
	/// Inverse cosine node. Its result lies in [0, π] radians, or [0, 180] under DEGREE.
	/// </summary>
	class ArcCosine : Operation
	{
		public ArcCosine(Expression2 arg) : base(arg, Expression2.ParenLeftMarker)
		{
		}

		public ArcCosine(double doubleArg) : base((Expression2)doubleArg, Expression2.ParenLeftMarker)
		{
		}

		public ArcCosine(string strArg) : base((Expression2)strArg, Expression2.ParenLeftMarker)
		{
		}

		public override double Evaluate()
		{
			// Math.Acos returns NaN outside [-1, 1]. A sum of 0 gives π/2, which is 90 under
			// DEGREE.
			double value = System.Math.Acos(Left.SumCoefficients());
			if (DefaultAngleUnit == AngleUnit.DEGREE)
			{
				value = value * 180.0 / System.Math.PI;
			}

			return value;
		}

		public static explicit operator double(ArcCosine arg)
		{
			return arg.EvaluateWith(null);
		}

		public ArcCosine Copy()
		{
			return new ArcCosine(Left);
		}

		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Expression2 inner = Left.Clone();
			Expression2 derivative = (Expression2)1D;
			derivative = derivative.SubtractExpression(Left.Clone().Pow(2.0));
			derivative = (Expression2)new Reducer(derivative).ToString();
			derivative = ((Expression2)1D).DivideBy(derivative);
			// The same 1/√(1 − u²) as ArcSine, negated once here so that both branches below carry
			// the minus sign.
			derivative = derivative.NegateSelf();
			if (inner.ToString() == var)
			{
				inner.GetRenderedTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = TermExpander.ExpandSingle(inner.GetRenderedTerms(var), derivative.ToString(), typeof(Expression3), true, false);
			}

			Expression2 ret = null;
			if (inner.IsSingleNegated())
			{
				ret = derivative;
			}
			else
			{
				ret = inner.ReplaceTermWith((Expression2)derivative.ToString(), -1, false);
			}

			return ret;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			// arccos(u) = C becomes u = cos(C).
			return new Equation(Left + var + (new Cosine(C)).ToString());
		}
	}

	/// <summary>
	/// Tangent node; the argument is read as degrees under DEGREE.
	/// </summary>
	class Tangent : Operation
	{
		public Tangent(Expression2 arg) : base(arg, Expression2.DivideMarker)
		{
		}

		public Tangent(double doubleArg) : base((Expression2)doubleArg, Expression2.DivideMarker)
		{
		}

		public Tangent(string strArg) : base((Expression2)strArg, Expression2.DivideMarker)
		{
		}

		public override double Evaluate()
		{
			double value = Left.SumCoefficients();
			if (DefaultAngleUnit == AngleUnit.DEGREE)
			{
				value = value * System.Math.PI / 180.0;
			}

			// For example, 45 degrees becomes π/4 and the result is about 1. Near odd multiples of
			// 90 degrees, Math.Tan returns very large values.
			return System.Math.Tan(value);
		}

		public static explicit operator double(Tangent arg)
		{
			return arg.EvaluateWith(null);
		}

		public Tangent Copy()
		{
			return new Tangent(Left);
		}

		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Expression2 inner = Left.Clone();
			// The derivative is 1/cos²(u), formed by squaring a Cosine node's string and dividing
			// 1 by it.
			Expression2 derivative = (Expression2)(new Cosine(inner.Clone())).ToString();
			derivative = ((Expression2)1D).DivideBy(derivative.Pow(2.0));
			if (inner.ToString() == var)
			{
				inner.GetRenderedTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = TermExpander.ExpandSingle(inner.GetRenderedTerms(var), derivative.ToString(), typeof(Expression3), true, false);
			}

			Expression2 ret = null;
			if (inner.IsSingleNegated())
			{
				ret = new Expression2(derivative.ToString(), null);
			}
			else
			{
				ret = inner.ReplaceTermWith((Expression2)derivative.ToString(), -1, false);
			}

			return ret;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			// tan(u) = C becomes u = arctan(C).
			return new Equation(Left + var + (new ArcTangent(C)).ToString());
		}
	}

	/// <summary>
	/// Inverse tangent node. Math.Atan accepts any sum and returns a value in (−π/2, π/2), or (−90,
	/// 90) under DEGREE.
	/// </summary>
	class ArcTangent : Operation
	{
		public ArcTangent(Expression2 arg) : base(arg, Expression2.ParenRightMarker)
		{
		}

		public ArcTangent(double doubleArg) : base((Expression2)doubleArg, Expression2.ParenRightMarker)
		{
		}

		public ArcTangent(string strArg) : base((Expression2)strArg, Expression2.ParenRightMarker)
		{
		}

		public override double Evaluate()
		{
			// For example, a sum of 1 gives π/4, which becomes 45 under DEGREE.
			double value = System.Math.Atan(Left.SumCoefficients());
			if (DefaultAngleUnit == AngleUnit.DEGREE)
			{
				value = value * 180.0 / System.Math.PI;
			}

			return value;
		}

		public static explicit operator double(ArcTangent arg)
		{
			return arg.EvaluateWith(null);
		}

		public ArcTangent Copy()
		{
			return new ArcTangent(Left);
		}

		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Expression2 inner = Left.Clone();
			Expression2 derivative = (Expression2)1D;
			// The derivative is 1/(1 + u²); no square root is needed, so no Reducer is involved.
			derivative = derivative.AddExpression(Left.Clone().Pow(2.0));
			derivative = ((Expression2)1D).DivideBy(derivative);
			if (inner.ToString() == var)
			{
				inner.GetRenderedTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = TermExpander.ExpandSingle(inner.GetRenderedTerms(var), derivative.ToString(), typeof(Expression3), true, false);
			}

			Expression2 ret = null;
			if (inner.IsSingleNegated())
			{
				ret = derivative;
			}
			else
			{
				ret = inner.ReplaceTermWith((Expression2)derivative.ToString(), -1, false);
			}

			return ret;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			// arctan(u) = C becomes u = tan(C).
			return new Equation(Left + var + (new Tangent(C)).ToString());
		}
	}

	/// <summary>
	/// Exponential node e^u. Evaluate applies Math.Exp to the summed argument, with no angle
	/// handling.
	/// </summary>
	class Exponential : Operation
	{
		public Exponential(Expression2 arg) : base(arg, Expression2.PlusMarker)
		{
		}

		public Exponential(double doubleArg) : base((Expression2)doubleArg, Expression2.PlusMarker)
		{
		}

		public Exponential(string strArg) : base((Expression2)strArg, Expression2.PlusMarker)
		{
		}

		public override double Evaluate()
		{
			return System.Math.Exp(Left.SumCoefficients());
		}

		public static explicit operator double(Exponential arg)
		{
			return arg.EvaluateWith(null);
		}

		public Exponential Copy()
		{
			return new Exponential(Left);
		}

		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			// e^u is its own derivative, so this node's own string form stands in for the outer
			// factor in every branch below.
			Expression2 inner = Left.Clone();
			if (inner.ToString() == var)
			{
				inner.GetRenderedTerms(var);
				parameters.Add(ToString());
			}
			else
			{
				parameters = TermExpander.ExpandSingle(inner.GetRenderedTerms(var), ToString(), typeof(Expression3), true, false);
			}

			Expression2 ret = null;
			if (inner.IsSingleNegated())
			{
				ret = new Expression2(ToString(), null);
			}
			else
			{
				ret = inner.ReplaceTermWith((Expression2)ToString(), -1, false);
			}

			return ret;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			// e^u = C becomes u = ln(C). The Logarithm gets no base, so SetBase makes it natural.
			return new Equation(Left + var + (new Logarithm(C)).ToString());
		}
	}

	/// <summary>
	/// Square root node. Evaluate returns NaN for a negative argument. Reduce covers
	/// that case.
	/// </summary>
	class Reducer : Operation
	{
		public Reducer(Expression2 arg) : base(arg, Expression2.PowerMarker)
		{
		}

		public Reducer(double doubleArg) : base((Expression2)doubleArg, Expression2.PowerMarker)
		{
		}

		public Reducer(string strArg) : base((Expression2)strArg, Expression2.PowerMarker)
		{
		}

		public override double Evaluate()
		{
			return System.Math.Sqrt(Left.SumCoefficients());
		}

		/// <summary>
		/// Returns the root as a complex number. A positive sum gives a real root and anything else
		/// an imaginary one; for example, −9 gives (0, 3) and 0 gives (0, 0).
		/// </summary>
		public ComplexNumber Reduce()
		{
			double value = Left.SumCoefficients();
			double root = System.Math.Sqrt(System.Math.Abs(value));

			if (value > 0.0)
			{
				return new ComplexNumber(root, 0.0);
			}
			else
			{
				return new ComplexNumber(0.0, root);
			}
		}

		public override Expression2 GetOperand()
		{
			// Returns the root as the power u^0.5, which ResolveVariable uses.
			return Left.Clone().Pow(0.5);
		}

		/// <summary>
		/// Tries to write the root as a single term. A constant argument is evaluated outright. For
		/// a one-item, one-term argument whose first Factors2 entry is an even constant, that
		/// exponent is halved: x^4 becomes x^2, and x^2 gets a null exponent. Any other shape
		/// returns null, so callers must handle a null term.
		/// </summary>
		public override Expression3 GetTerm()
		{
			if (Left.IsSingleConstant())
			{
				return new Expression3(EvaluateWith(null).ToString(), null);
			}

			if ((Left.ItemCount() == 1) && (Left.GetItems()[0].TermCount() == 1))
			{
				Expression2 exponent = Left.GetItems()[0].Factors2()[0];
				if ((exponent != null) && (exponent.IsSingleConstant()) && ((exponent.SingleConstantValue() % 2) == 0.0))
				{
					Expression3 arg = Left.GetItems()[0].Copy();

					// Convert.ToInt32 throws OverflowException for exponents outside the int
					// range. An exponent of 0 passes the evenness test and stays 0.
					int value = System.Convert.ToInt32(exponent.SingleConstantValue()) / 2;
					if (value == 1)
					{
						exponent = null;
					}
					else
					{
						exponent = (Expression2)(double)value;
					}

					// The change is made on the result of Copy(), not on the item reached through
					// Left.
					arg.Factors2()[0] = exponent;
					return arg;
				}
			}

			return null;
		}

		public static explicit operator double(Reducer arg)
		{
			return arg.EvaluateWith(null);
		}

		public Reducer Copy()
		{
			return new Reducer(Left);
		}

		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Left.Clone();
			// The root is handled as u^0.5: the rendered terms of that power become the parameters
			// list, and the power itself is returned.
			Expression2 power = GetOperand();

			parameters = power.GetRenderedTerms(var);
			return power;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			Expression2 result = C.Clone();
			// √u = C becomes u = C².
			result = result.Pow(2.0);

			return new Equation(Left + var + result.ToString());
		}
	}

	/// <summary>
	/// Cube root node.
	/// </summary>
	class CubeRoot : Operation
	{
		public CubeRoot(Expression2 arg) : base(arg, Expression2.RootMarker)
		{
		}

		public CubeRoot(double doubleArg) : base((Expression2)doubleArg, Expression2.RootMarker)
		{
		}

		public CubeRoot(string strArg) : base((Expression2)strArg, Expression2.RootMarker)
		{
		}

		public override double Evaluate()
		{
			// 1.0 / 3 keeps the exponent in floating point; integer 1 / 3 would be 0. Math.Pow
			// returns NaN for a negative base with this fractional exponent, so −8 gives NaN while
			// 8 gives about 2.
			return System.Math.Pow(Left.SumCoefficients(), (1.0 / 3));
		}

		public static explicit operator double(CubeRoot arg)
		{
			return arg.EvaluateWith(null);
		}

		public CubeRoot Copy()
		{
			return new CubeRoot(Left);
		}

		public override Expression2 GetOperand()
		{
			// Returns u^(1/3), the power form that ResolveVariable uses.
			return Left.Clone().Pow(1.0 / 3);
		}

		/// <summary>
		/// Same folding as Reducer, but for exponents divisible by 3. x^6 becomes x^2.
		/// </summary>
		public override Expression3 GetTerm()
		{
			if (Left.IsSingleConstant())
			{
				return new Expression3(EvaluateWith(null).ToString(), null);
			}

			if ((Left.ItemCount() == 1) && (Left.GetItems()[0].TermCount() == 1))
			{
				Expression2 exponent = Left.GetItems()[0].Factors2()[0];
				// Any constant exponent divisible by 3 passes this test, including 0 and negatives
				// such as −3, which becomes −1.
				if ((exponent != null) && (exponent.IsSingleConstant()) && ((exponent.SingleConstantValue() % 3) == 0.0))
				{
					Expression3 arg = Left.GetItems()[0].Copy();

					int value = System.Convert.ToInt32(exponent.SingleConstantValue()) / 3;
					if (value == 1)
					{
						exponent = null;
					}
					else
					{
						exponent = (Expression2)(double)value;
					}

					arg.Factors2()[0] = exponent;
					return arg;
				}
			}

			return null;
		}

		/// <summary>
		/// The root is rewritten as u^(1/3) and handled like Reducer.Differentiate.
		/// </summary>
		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Left.Clone();
			Expression2 power = GetOperand();

			parameters = power.GetRenderedTerms(var);
			return power;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			Expression2 result = C.Clone();
			// ∛u = C becomes u = C³.
			result = result.Pow(3.0);

			return new Equation(Left + var + result.ToString());
		}
	}

	/// <summary>
	/// Logarithm node whose base is held in Right; IsUnary marks a natural log.
	/// </summary>
	class Logarithm : Operation
	{
		/// <summary>
		/// A shared e value used as the default base.
		/// </summary>
		static Expression2 NaturalBase;

		static Logarithm()
		{
			// Stores e as an Expression2 through the conversion from double.
			NaturalBase = (Expression2)System.Math.Exp(1.0);
		}

		public Logarithm(Expression2 arg, Expression2 argBase = null) : base(arg, Expression2.LogMarker)
		{
			// Each constructor fixes the base and IsUnary through SetBase.
			SetBase(argBase);
		}

		public Logarithm(double doubleArg, Expression2 argBase = null) : base((Expression2)doubleArg, Expression2.LogMarker)
		{
			SetBase(argBase);
		}

		public Logarithm(string strArg, Expression2 argBase = null) : base((Expression2)strArg, Expression2.LogMarker)
		{
			SetBase(argBase);
		}

		void SetBase(Expression2 base1)
		{
			// A null base means a natural log: Right becomes e and IsUnary is set.
			if (base1 == null)
			{
				Right = NaturalBase;
				IsUnary = true;
			}
			else
			{
				Right = base1;
				// A constant base within 7 decimals of e is also treated as natural; for example,
				// 2.71828183 rounds to 2.7182818, the same as e. Base 10 leaves IsUnary false.
				if ((Right.IsSingleConstant()) && (System.Math.Round(Right.SingleConstantValue(), 7) == System.Math.Round(System.Math.Exp(1.0), 7)))
				{
					IsUnary = true;
				}
				else
				{
					IsUnary = false;
				}
			}
		}

		public override double Evaluate()
		{
			// Uses the summed base, so base 10 with argument 100 gives 2. A base of 1 or a
			// negative argument gives NaN, and an argument of 0 gives negative infinity for a base
			// above 1.
			return System.Math.Log(Left.SumCoefficients(), Right.SumCoefficients());
		}

		public static explicit operator double(Logarithm arg)
		{
			return arg.EvaluateWith(null);
		}

		public Logarithm Copy()
		{
			// Right is passed along, so the copy keeps the base, and SetBase recomputes IsUnary.
			return new Logarithm(Left, Right);
		}

		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Expression2 derivative = null;
			Expression2 inner = Left.Clone();
			List<string> param = inner.GetRenderedTerms(var);
			Expression2 baseLog = null;

			// For a general base, the derivative is u'/(u·ln b), where ln b is a unary Logarithm
			// of the base rendered to a string.
			if (!IsUnary)
			{
				baseLog = (Expression2)new Logarithm(Right.Clone()).ToString();
				// parameters is replaced with the rendered terms of u expanded against 1/(u·ln b).
				parameters = TermExpander.ExpandSingle(param, ((Expression2)1D).DivideBy(Left.Clone().ReplaceTermWith(baseLog, -1, false)).ToString(), typeof(Expression3), false, false);
				// The divisor is u times ln(b): ReplaceTermWith multiplies each term of u by the
				// factor.
				derivative = inner.DivideBy(Left.Clone().ReplaceTermWith(baseLog, -1, true));
			}
			else
			{
				// For a natural log, the divisor is u alone, giving u'/u.
				parameters = TermExpander.ExpandSingle(param, ((Expression2)1D).DivideBy(Left.Clone()).ToString(), typeof(Expression3), false, false);
				derivative = inner.DivideBy(Left.Clone());
			}

			return derivative;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			Expression2 result = null;
			// ln(u) = C becomes u = e^C through an Exponential node; for any other base, log_b(u)
			// = C becomes u = b^C.
			if (IsUnary)
			{
				result = new Expression2(new Exponential(C.Clone()).ToString(), null);
			}
			else
			{
				result = Right.Clone().Pow(C.Clone());
			}

			return new Equation(Left + var + result.ToString());
		}
	}

	/// <summary>
	/// Absolute value node.
	/// </summary>
	class Absolute : Operation
	{
		public Absolute(Expression2 arg) : base(arg, Expression2.AbsMarker)
		{
		}

		public Absolute(double doubleArg) : base((Expression2)doubleArg, Expression2.AbsMarker)
		{
		}

		public Absolute(string strArg) : base((Expression2)strArg, Expression2.AbsMarker)
		{
		}

		public override double Evaluate()
		{
			return System.Math.Abs(Left.SumCoefficients());
		}

		public static explicit operator double(Absolute arg)
		{
			return arg.EvaluateWith(null);
		}

		public Absolute Copy()
		{
			return new Absolute(Left);
		}

		public override Expression2 ResolveVariable(string var, ref List<string> parameters)
		{
			if (!Left.ContainsVariable(var))
			{
				return (Expression2)0D;
			}

			Expression2 inner = Left.Clone();
			Expression2 derivative = Left.Clone();
			// The derivative factor is u/|u|, the sign of u, with |u| written from a copy of this
			// node. It is undefined at u = 0.
			derivative = derivative.DivideBy((Expression2)Copy().ToString());
			if (inner.ToString() == var)
			{
				inner.GetRenderedTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = TermExpander.ExpandSingle(inner.GetRenderedTerms(var), derivative.ToString(), typeof(Expression3), true, false);
			}

			Expression2 ret = null;
			if (inner.IsSingleNegated())
			{
				ret = new Expression2(derivative.ToString(), null);
			}
			else
			{
				ret = inner.ReplaceTermWith((Expression2)derivative.ToString(), -1, false);
			}

			return ret;
		}

		public override Equation BuildEquation(Expression2 C, string var = "=")
		{
			// Writes Left, the relation symbol and C, with no inverse function around C.
			return new Equation(Left + var + C);
		}
	}
}
