using System.Collections.Generic;

using Controls2;
using Localization;

namespace App.Banners
{
	/// <summary>
	/// Function node for sine. Evaluate treats the argument as degrees when DegRadConversion is
	/// Deg, otherwise as radians.
	/// </summary>
	class Sine : Function
	{
		public Sine(Expression arg) : base(arg, Expression.SineFunction)
		{
		}

		public Sine(double doubleArg) : base(doubleArg, Expression.SineFunction)
		{
		}

		public Sine(string strArg) : base(strArg, Expression.SineFunction)
		{
		}

		public override double Evaluate()
		{
			double value = Mathematical.ToDouble();
			// In degree mode the argument is converted to radians before Math.Sin, so 90 in Deg
			// mode evaluates as sin(pi/2) = 1.
			if (DegRadConversion == DegRad.Deg)
			{
				value = value * System.Math.PI / 180.0;
			}

			return System.Math.Sin(value);
		}

		public static explicit operator double(Sine arg)
		{
			return arg.GetValue();
		}

		public Sine Copy()
		{
			return new Sine(Mathematical);
		}

		/// <summary>
		/// Chain rule: d/dvar sin(u) = u' * cos(u). When the argument does not contain var, the
		/// result is whatever Strings.sfh() yields.
		/// </summary>
		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Expression inner = Mathematical.Clone();
			Cosine derivative = new Cosine(inner.Clone());
			// When the argument is exactly the variable, u' is 1, so cos(u) is appended to
			// parameters as it stands instead of being combined with the inner terms.
			if (inner.ToString() == var)
			{
				inner.DifferentiateTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = Transformer.Combine(inner.DifferentiateTerms(var), derivative.ToString(), typeof(ExpressionNode), true, false);
			}

			Expression ret = null;
			// IsOne is checked on the clone that DifferentiateTerms was called on, so a unit
			// factor is left out of the product.
			if (inner.IsOne())
			{
				ret = new Expression(derivative.ToString(), null);
			}
			else
			{
				ret = new Expression(inner.ToFactorString() + Strings.sfa() + derivative.ToString(), null);
			}

			return ret;
		}

		/// <summary>
		/// Inverts sin(arg) = C into arg = arcsin(C). Only the principal branch is produced.
		/// </summary>
		public override Equation ToEquation(Expression C, string var = "=")
		{
			return new Equation(Mathematical + var + (new ArcSine(C)).ToString());
		}
	}

	/// <summary>
	/// Inverse sine node. In degree mode the result is converted from radians to degrees after
	/// Math.Asin.
	/// </summary>
	class ArcSine : Function
	{
		public ArcSine(Expression arg) : base(arg, Expression.ArcSineFunction)
		{
		}

		public ArcSine(double doubleArg) : base(doubleArg, Expression.ArcSineFunction)
		{
		}

		public ArcSine(string strArg) : base(strArg, Expression.ArcSineFunction)
		{
		}

		public override double Evaluate()
		{
			// Math.Asin returns NaN for an argument outside [-1, 1].
			double value = System.Math.Asin(Mathematical.ToDouble());
			if (DegRadConversion == DegRad.Deg)
			{
				value = value * 180.0 / System.Math.PI;
			}

			return value;
		}

		public static explicit operator double(ArcSine arg)
		{
			return arg.GetValue();
		}

		public ArcSine Copy()
		{
			return new ArcSine(Mathematical);
		}

		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Expression inner = Mathematical.Clone();
			// Builds 1/sqrt(1 - u^2), the derivative of arcsin(u), before the chain-rule factor is
			// applied.
			Expression derivative = new Expression(Strings.sfk(), null);
			derivative = derivative.Subtract(Mathematical.Clone().Pow(2.0));
			derivative = new SquareRoot(derivative).ToString();
			derivative = derivative.Reciprocal();
			if (inner.ToString() == var)
			{
				inner.DifferentiateTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = Transformer.Combine(inner.DifferentiateTerms(var), derivative.ToString(), typeof(ExpressionNode), true, false);
			}

			Expression ret = null;
			if (inner.IsOne())
			{
				ret = derivative;
			}
			else
			{
				ret = new Expression(inner.ToFactorString() + Strings.sfa() + derivative.ToString(), null);
			}

			return ret;
		}

		/// <summary>
		/// arcsin(arg) = C inverts to arg = sin(C).
		/// </summary>
		public override Equation ToEquation(Expression C, string var = "=")
		{
			return new Equation(Mathematical + var + (new Sine(C)).ToString());
		}
	}

	/// <summary>
	/// Cosine node. In degree mode the argument is converted to radians before Math.Cos.
	/// </summary>
	class Cosine : Function
	{
		public Cosine(Expression arg) : base(arg, Expression.CosineFunction)
		{
		}

		public Cosine(double doubleArg) : base(doubleArg, Expression.CosineFunction)
		{
		}

		public Cosine(string strArg) : base(strArg, Expression.CosineFunction)
		{
		}

		public override double Evaluate()
		{
			double value = Mathematical.ToDouble();
			if (DegRadConversion == DegRad.Deg)
			{
				value = value * System.Math.PI / 180.0;
			}

			return System.Math.Cos(value);
		}

		public static explicit operator double(Cosine arg)
		{
			return arg.GetValue();
		}

		public Cosine Copy()
		{
			return new Cosine(Mathematical);
		}

		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Expression inner = Mathematical.Clone();
			Sine derivative = new Sine(inner.Clone());
			// The inner expression is negated before differentiation, so the chain-rule factor
			// carries the minus sign of d/du cos(u) = -sin(u).
			inner = inner.Negate();
			if (inner.ToString() == var)
			{
				inner.DifferentiateTerms(var);
				// For a bare variable, sfz() is prepended to sin(u) in the recorded parameter so
				// that it keeps the negative sign.
				parameters.Add(Strings.sfz() + derivative.ToString());
			}
			else
			{
				parameters = Transformer.Combine(inner.DifferentiateTerms(var), derivative.ToString(), typeof(ExpressionNode), true, false);
			}

			Expression ret = null;
			if (inner.IsOne())
			{
				// A unit factor leaves only sin(u), so the sign is applied here by negation.
				ret = new Expression(derivative.ToString(), null);
				ret = ret.Negate();
			}
			else
			{
				ret = new Expression(inner.ToFactorString() + Strings.sfa() + derivative.ToString(), null);
			}

			return ret;
		}

		public override Equation ToEquation(Expression C, string var = "=")
		{
			return new Equation(Mathematical + var + (new ArcCosine(C)).ToString());
		}
	}

	/// <summary>
	/// Inverse cosine node. The result is converted to degrees in degree mode, and Math.Acos gives
	/// NaN outside [-1, 1].
	/// </summary>
	class ArcCosine : Function
	{
		public ArcCosine(Expression arg) : base(arg, Expression.ArcCosineFunction)
		{
		}

		public ArcCosine(double doubleArg) : base(doubleArg, Expression.ArcCosineFunction)
		{
		}

		public ArcCosine(string strArg) : base(strArg, Expression.ArcCosineFunction)
		{
		}

		public override double Evaluate()
		{
			double value = System.Math.Acos(Mathematical.ToDouble());
			if (DegRadConversion == DegRad.Deg)
			{
				value = value * 180.0 / System.Math.PI;
			}

			return value;
		}

		public static explicit operator double(ArcCosine arg)
		{
			return arg.GetValue();
		}

		public ArcCosine Copy()
		{
			return new ArcCosine(Mathematical);
		}

		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Expression inner = Mathematical.Clone();
			Expression derivative = new Expression(Strings.sfk(), null);
			derivative = derivative.Subtract(Mathematical.Clone().Pow(2.0));
			derivative = new SquareRoot(derivative).ToString();
			derivative = derivative.Reciprocal();
			// The derivative of arccos(u) is -1/sqrt(1 - u^2), the arcsin form negated.
			derivative = derivative.Negate();
			if (inner.ToString() == var)
			{
				inner.DifferentiateTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = Transformer.Combine(inner.DifferentiateTerms(var), derivative.ToString(), typeof(ExpressionNode), true, false);
			}

			Expression ret = null;
			if (inner.IsOne())
			{
				ret = derivative;
			}
			else
			{
				ret = new Expression(inner.ToFactorString() + Strings.sfa() + derivative.ToString(), null);
			}

			return ret;
		}

		public override Equation ToEquation(Expression C, string var = "=")
		{
			return new Equation(Mathematical + var + (new Cosine(C)).ToString());
		}
	}

	/// <summary>
	/// Tangent node. In degree mode the argument is converted to radians. Near odd multiples of 90
	/// degrees the result grows very large rather than failing.
	/// </summary>
	class Tangent : Function
	{
		public Tangent(Expression arg) : base(arg, Expression.TangentFunction)
		{
		}

		public Tangent(double doubleArg) : base(doubleArg, Expression.TangentFunction)
		{
		}

		public Tangent(string strArg) : base(strArg, Expression.TangentFunction)
		{
		}

		public override double Evaluate()
		{
			double value = Mathematical.ToDouble();
			if (DegRadConversion == DegRad.Deg)
			{
				value = value * System.Math.PI / 180.0;
			}

			return System.Math.Tan(value);
		}

		public static explicit operator double(Tangent arg)
		{
			return arg.GetValue();
		}

		public Tangent Copy()
		{
			return new Tangent(Mathematical);
		}

		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Expression inner = Mathematical.Clone();
			Expression derivative = (new Cosine(inner.Clone())).ToString();
			// Builds 1/cos(u)^2, the derivative of tan(u).
			derivative = derivative.Pow(2.0).Reciprocal();
			if (inner.ToString() == var)
			{
				inner.DifferentiateTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = Transformer.Combine(inner.DifferentiateTerms(var), derivative.ToString(), typeof(ExpressionNode), true, false);
			}

			Expression ret = null;
			if (inner.IsOne())
			{
				ret = new Expression(derivative.ToString(), null);
			}
			else
			{
				ret = new Expression(inner.ToFactorString() + Strings.sfa() + derivative.ToString(), null);
			}

			return ret;
		}

		public override Equation ToEquation(Expression C, string var = "=")
		{
			return new Equation(Mathematical + var + (new ArcTangent(C)).ToString());
		}
	}

	/// <summary>
	/// Inverse tangent node. It is defined for every real argument, and the result is converted to
	/// degrees in degree mode.
	/// </summary>
	class ArcTangent : Function
	{
		public ArcTangent(Expression arg) : base(arg, Expression.ArcTangentFunction)
		{
		}

		public ArcTangent(double doubleArg) : base(doubleArg, Expression.ArcTangentFunction)
		{
		}

		public ArcTangent(string strArg) : base(strArg, Expression.ArcTangentFunction)
		{
		}

		public override double Evaluate()
		{
			double value = System.Math.Atan(Mathematical.ToDouble());
			if (DegRadConversion == DegRad.Deg)
			{
				value = value * 180.0 / System.Math.PI;
			}

			return value;
		}

		public static explicit operator double(ArcTangent arg)
		{
			return arg.GetValue();
		}

		public ArcTangent Copy()
		{
			return new ArcTangent(Mathematical);
		}

		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Expression inner = Mathematical.Clone();
			Expression derivative = new Expression(Strings.sfk(), null);
			// Builds 1/(1 + u^2), the derivative of arctan(u).
			derivative = derivative.Add(Mathematical.Clone().Pow(2.0));
			derivative = derivative.Reciprocal();
			if (inner.ToString() == var)
			{
				inner.DifferentiateTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = Transformer.Combine(inner.DifferentiateTerms(var), derivative.ToString(), typeof(ExpressionNode), true, false);
			}

			Expression ret = null;
			if (inner.IsOne())
			{
				ret = derivative;
			}
			else
			{
				ret = new Expression(inner.ToFactorString() + Strings.sfa() + derivative.ToString(), null);
			}

			return ret;
		}

		public override Equation ToEquation(Expression C, string var = "=")
		{
			return new Equation(Mathematical + var + (new Tangent(C)).ToString());
		}
	}

	/// <summary>
	/// Exponential node e^u. It ignores degree/radian mode.
	/// </summary>
	class Exponential : Function
	{
		public Exponential(Expression arg) : base(arg, Expression.ExponentialFunction)
		{
		}

		public Exponential(double doubleArg) : base(doubleArg, Expression.ExponentialFunction)
		{
		}

		public Exponential(string strArg) : base(strArg, Expression.ExponentialFunction)
		{
		}

		public override double Evaluate()
		{
			return System.Math.Exp(Mathematical.ToDouble());
		}

		public static explicit operator double(Exponential arg)
		{
			return arg.GetValue();
		}

		public Exponential Copy()
		{
			return new Exponential(Mathematical);
		}

		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Expression inner = Mathematical.Clone();
			// d/dvar e^u = u' * e^u, so the node's own text is reused as the derivative.
			if (inner.ToString() == var)
			{
				inner.DifferentiateTerms(var);
				parameters.Add(ToString());
			}
			else
			{
				parameters = Transformer.Combine(inner.DifferentiateTerms(var), ToString(), typeof(ExpressionNode), true, false);
			}

			Expression ret = null;
			if (inner.IsOne())
			{
				ret = new Expression(ToString(), null);
			}
			else
			{
				// This branch uses ToString rather than ToFactorString, unlike the other
				// functions.
				ret = new Expression(inner.ToString() + Strings.sfa() + ToString(), null);
			}

			return ret;
		}

		/// <summary>
		/// e^arg = C inverts to arg = ln(C) through a natural-base Logarithm.
		/// </summary>
		public override Equation ToEquation(Expression C, string var = "=")
		{
			return new Equation(Mathematical + var + (new Logarithm(C)).ToString());
		}
	}

	/// <summary>
	/// Square root node. Evaluate returns NaN for a negative argument. ComplexSquareRoot covers
	/// that case.
	/// </summary>
	class SquareRoot : Function
	{
		public SquareRoot(Expression arg) : base(arg, Expression.SquareRootFunction)
		{
		}

		public SquareRoot(double doubleArg) : base(doubleArg, Expression.SquareRootFunction)
		{
		}

		public SquareRoot(string strArg) : base(strArg, Expression.SquareRootFunction)
		{
		}

		public override double Evaluate()
		{
			return System.Math.Sqrt(Mathematical.ToDouble());
		}

		/// <summary>
		/// Returns sqrt(|v|) as a real part when v &gt; 0, otherwise as an imaginary part. -4 gives
		/// 0 + 2i, and 0 gives 0 + 0i.
		/// </summary>
		public Complex ComplexSquareRoot()
		{
			double value = Mathematical.ToDouble();
			double root = System.Math.Sqrt(System.Math.Abs(value));

			if (value > 0.0)
			{
				return new Complex(root, 0.0);
			}
			else
			{
				return new Complex(0.0, root);
			}
		}

		public Expression HalfPower()
		{
			return Mathematical.Clone().Pow(0.5);
		}

		/// <summary>
		/// Folds a numeric argument to its value. A single factor with an even numeric exponent is
		/// halved, so x^4 becomes x^2 and x^2 becomes x. Returns null when no rule applies.
		/// </summary>
		public override ExpressionNode Simplify()
		{
			if (Mathematical.IsNumber())
			{
				return new ExpressionNode(base.GetValue(null).ToString(), null);
			}

			if ((Mathematical.TermCount() == 1) && (Mathematical.Terms()[0].FactorCount() == 1))
			{
				Expression exponent = Mathematical.Terms()[0].Exponents()[0];
				// An odd or non-numeric exponent is left alone, because halving it would not give
				// an integer power.
				if ((exponent != null) && (exponent.IsNumber()) && ((exponent.NumberValue() % 2) == 0.0))
				{
					ExpressionNode arg = Mathematical.Terms()[0].Clone();

					int value = System.Convert.ToInt32(exponent.NumberValue()) / 2;
					// Exponent 1 is stored as null, meaning no explicit power.
					if (value == 1)
					{
						exponent = null;
					}
					else
					{
						exponent = value;
					}

					arg.Exponents()[0] = exponent;
					return arg;
				}
			}

			return null;
		}

		public static explicit operator double(SquareRoot arg)
		{
			return arg.GetValue();
		}

		public SquareRoot Copy()
		{
			return new SquareRoot(Mathematical);
		}

		/// <summary>
		/// The root is rewritten as u^0.5 and that power is differentiated term by term. The
		/// returned expression is the rewritten power, and the term derivatives go out through
		/// parameters.
		/// </summary>
		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Mathematical.Clone();
			Expression power = HalfPower();

			parameters = power.DifferentiateTerms(var);
			return power;
		}

		/// <summary>
		/// sqrt(arg) = C becomes arg = C^2, which can add a root for negative C.
		/// </summary>
		public override Equation ToEquation(Expression C, string var = "=")
		{
			Expression result = C.Clone();
			result = result.Pow(2.0);

			return new Equation(Mathematical + var + result.ToString());
		}
	}

	/// <summary>
	/// Cube root node computed as Math.Pow(v, 1/3), which gives NaN for negative v instead of a
	/// negative real root.
	/// </summary>
	class CubeRoot : Function
	{
		public CubeRoot(Expression arg) : base(arg, Expression.CubeRootFunction)
		{
		}

		public CubeRoot(double doubleArg) : base(doubleArg, Expression.CubeRootFunction)
		{
		}

		public CubeRoot(string strArg) : base(strArg, Expression.CubeRootFunction)
		{
		}

		public override double Evaluate()
		{
			return System.Math.Pow(Mathematical.ToDouble(), (1.0 / 3));
		}

		public static explicit operator double(CubeRoot arg)
		{
			return arg.GetValue();
		}

		public CubeRoot Copy()
		{
			return new CubeRoot(Mathematical);
		}

		public override Expression CubeRootExponent()
		{
			return Mathematical.Clone().Pow(1.0 / 3);
		}

		/// <summary>
		/// Same folding as SquareRoot, but for exponents divisible by 3. x^6 becomes x^2.
		/// </summary>
		public override ExpressionNode Simplify()
		{
			if (Mathematical.IsNumber())
			{
				return new ExpressionNode(base.GetValue(null).ToString(), null);
			}

			if ((Mathematical.TermCount() == 1) && (Mathematical.Terms()[0].FactorCount() == 1))
			{
				Expression exponent = Mathematical.Terms()[0].Exponents()[0];
				if ((exponent != null) && (exponent.IsNumber()) && ((exponent.NumberValue() % 3) == 0.0))
				{
					ExpressionNode arg = Mathematical.Terms()[0].Clone();

					int value = System.Convert.ToInt32(exponent.NumberValue()) / 3;
					if (value == 1)
					{
						exponent = null;
					}
					else
					{
						exponent = value;
					}

					arg.Exponents()[0] = exponent;
					return arg;
				}
			}

			return null;
		}

		/// <summary>
		/// The root is rewritten as u^(1/3) and handled like SquareRoot.Differentiate.
		/// </summary>
		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Mathematical.Clone();
			Expression power = CubeRootExponent();

			parameters = power.DifferentiateTerms(var);
			return power;
		}

		public override Equation ToEquation(Expression C, string var = "=")
		{
			Expression result = C.Clone();
			result = result.Pow(3.0);

			return new Equation(Mathematical + var + result.ToString());
		}
	}

	/// <summary>
	/// Logarithm node with an optional base. A null base means the natural log.
	/// </summary>
	class Logarithm : Function
	{
		static Expression NaturalBase;

		static Logarithm()
		{
			// Stores e as an Expression through an implicit conversion from double.
			NaturalBase = System.Math.Exp(1.0);
		}

		public Logarithm(Expression arg, Expression argBase = null) : base(arg, Expression.LogarithmFunction)
		{
			SetBase(argBase);
		}

		public Logarithm(double doubleArg, Expression argBase = null) : base(doubleArg, Expression.LogarithmFunction)
		{
			SetBase(argBase);
		}

		public Logarithm(string strArg, Expression argBase = null) : base(strArg, Expression.LogarithmFunction)
		{
			SetBase(argBase);
		}

		void SetBase(Expression base1)
		{
			if (base1 == null)
			{
				LogBase = NaturalBase;
				IsNaturalLog = true;
			}
			else
			{
				LogBase = base1;
				// A numeric base equal to e after rounding to 7 decimals is also treated as the
				// natural log, so that the 1/(u ln b) factor is skipped.
				if ((LogBase.IsNumber()) && (System.Math.Round(LogBase.NumberValue(), 7) == System.Math.Round(System.Math.Exp(1.0), 7)))
				{
					IsNaturalLog = true;
				}
				else
				{
					IsNaturalLog = false;
				}
			}
		}

		public override double Evaluate()
		{
			// Uses Math.Log(value, base). It gives NaN for a non-positive argument or an invalid
			// base.
			return System.Math.Log(Mathematical.ToDouble(), LogBase.ToDouble());
		}

		public static explicit operator double(Logarithm arg)
		{
			return arg.GetValue();
		}

		public Logarithm Copy()
		{
			return new Logarithm(Mathematical, LogBase);
		}

		/// <summary>
		/// d/dvar log_b(u) = u' / (u ln b). The ln b factor is dropped when the log is natural.
		/// </summary>
		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Expression derivative = null;
			Expression inner = Mathematical.Clone();
			List<string> param = inner.DifferentiateTerms(var);
			Expression baseLog = null;

			if (!IsNaturalLog)
			{
				baseLog = new Logarithm(LogBase.Clone()).ToString();
				parameters = Transformer.Combine(param, Strings.tff() + Mathematical + Strings.sfa() + baseLog.ToString() + Strings.sle(), typeof(ExpressionNode), false, false);
				// The divisor is u times ln(b). The extra Add arguments select how the factor is
				// joined; their meaning is defined in Expression.
				derivative = inner.Divide(Mathematical.Clone().Add(baseLog, -1, true));
			}
			else
			{
				parameters = Transformer.Combine(param, Strings.tff() + Mathematical + Strings.sle(), typeof(ExpressionNode), false, false);
				derivative = inner.Divide(Mathematical.Clone());
			}

			return derivative;
		}

		/// <summary>
		/// log(arg) = C becomes arg = e^C for the natural log, or arg = base^C otherwise.
		/// </summary>
		public override Equation ToEquation(Expression C, string var = "=")
		{
			Expression result = null;
			if (IsNaturalLog)
			{
				result = new Expression(new Exponential(C.Clone()).ToString(), null);
			}
			else
			{
				result = LogBase.Clone().RaiseTo(C.Clone());
			}

			return new Equation(Mathematical + var + result.ToString());
		}
	}

	/// <summary>
	/// Absolute value node. It ignores degree/radian mode.
	/// </summary>
	class AbsoluteValue : Function
	{
		public AbsoluteValue(Expression arg) : base(arg, Expression.AbsoluteValueFunction)
		{
		}

		public AbsoluteValue(double doubleArg) : base(doubleArg, Expression.AbsoluteValueFunction)
		{
		}

		public AbsoluteValue(string strArg) : base(strArg, Expression.AbsoluteValueFunction)
		{
		}

		public override double Evaluate()
		{
			return System.Math.Abs(Mathematical.ToDouble());
		}

		public static explicit operator double(AbsoluteValue arg)
		{
			return arg.GetValue();
		}

		public AbsoluteValue Copy()
		{
			return new AbsoluteValue(Mathematical);
		}

		public override Expression Differentiate(string var, ref List<string> parameters)
		{
			if (!Mathematical.ContainsVariable(var))
			{
				return Strings.sfh();
			}

			Expression inner = Mathematical.Clone();
			Expression derivative = Mathematical.Clone();
			// d|u|/du = u/|u|, which is undefined where u = 0.
			derivative = derivative.Divide(Copy().ToString());
			if (inner.ToString() == var)
			{
				inner.DifferentiateTerms(var);
				parameters.Add(derivative.ToString());
			}
			else
			{
				parameters = Transformer.Combine(inner.DifferentiateTerms(var), derivative.ToString(), typeof(ExpressionNode), true, false);
			}

			Expression ret = null;
			if (inner.IsOne())
			{
				ret = new Expression(derivative.ToString(), null);
			}
			else
			{
				ret = new Expression(inner.ToFactorString() + Strings.sfa() + derivative.ToString(), null);
			}

			return ret;
		}

		/// <summary>
		/// Inversion keeps |arg| = C and does not split into ±C.
		/// </summary>
		public override Equation ToEquation(Expression C, string var = "=")
		{
			return new Equation(Mathematical + var + C);
		}
	}
}
