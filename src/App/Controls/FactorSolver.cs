/*
 * Factorises a one-variable polynomial by testing rational roots −q/p built from divisors of its
 * first and last coefficients, turning each root into a linear factor. When those factors do not
 * rebuild the polynomial, it divides by their product with DivideWithSteps, then either recurses
 * on the quotient or keeps the quotient as a factor. DivideWithSteps performs polynomial long
 * division with working lines. RemainderWithSteps applies the remainder theorem for linear
 * divisors, using EquationSolver to find the root. Results come back in string-keyed dictionaries
 * that share StringTable keys, and SortTerms reorders the input expressions in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;



namespace App.Controls
{
    /// <summary>
    /// Provides utility methods for factorising and dividing polynomial expressions with working steps.
    /// </summary>
    class FactorSolver
    {
     /// <summary>
     /// The result is filled before any work, so early exits return a factor list holding a clone
     /// of the input, with the input itself as the product.
     /// </summary>
     public static Dictionary<string, object> FactorizeWithSteps(Expression2 expression)
     {
      List<string> steps = new List<string>();
      Dictionary<string, object> result = new Dictionary<string, object>();
      List<Expression2> factors = new List<Expression2>();
      result[StringTable.GetString360()] = factors;
      result[StringTable.GetString361()] = (Expression3)expression;
      result[StringTable.GetString297()] = steps;
      List<string> variables = expression.GetVariableNames();
      // Gives up for an invalid degree or for anything other than exactly one variable, such as
      // x·y + 1.
      if (!expression.HasValidDegree() || variables.Count != 1)
      {
       factors.Add(expression.Clone());
       return result;
      }
      // After sorting, the first item's value is taken as the leading coefficient and the last as
      // the constant. Convert.ToInt32 rounds non-integers to the nearest integer with ties to
      // even, so 2.5 becomes 2.
      expression.SortTerms(null);
      string variable = variables[0];
      Dictionary<string, double> values = new Dictionary<string, double>();
      List<double> coefficients = expression.GetItemValues();
      int degree = expression.MaxItemDegree();
      int termCount = expression.ItemCount();
      int leading = Convert.ToInt32(coefficients[0]);
      int constant = Convert.ToInt32(coefficients[termCount - 1]);
      List<int> leadingDivisors = MathHelpers.Negate(MathHelpers.Divisors(leading), true);
      List<int> constantDivisors = MathHelpers.Negate(MathHelpers.Divisors(constant), true);
      int found = 0;
      Expression3 product = null;
      List<double> tried = new List<double>();
      int factorCount;
      Expression2 divisor, remainder, quotient;
      foreach (int p in leadingDivisors)
      {
       foreach (int q in constantDivisors)
       {
        // Each pair is reduced by its gcd before the root −q/p is formed. For 2x² − x − 3, p = 2
        // with q = −3 gives 1.5 and the factor 2x−3, and p = 1 with q = 1 gives −1 and a factor
        // with constant 1.
        int gcd = MathHelpers.Gcd(new List<int> { p, q });
        int leadingPart = p / gcd;
        int constantPart = q / gcd;
        double root = -1.0 * constantPart / leadingPart;
        // Equivalent pairs give the same root, so each root is tested once. A repeated root
        // therefore yields a single factor here, and its multiplicity comes back through the
        // division step.
        if (tried.Contains(root))
        {
         continue;
        }
        if (found == degree)
        {
         break;
        }
        tried.Add(root);
        values[variable] = root;
        // Rounding to 10 places absorbs floating-point error in the evaluation.
        if (Math.Round(expression.Clone().Evaluate(values), 10) == 0.0)
        {
         string coefficientText = leadingPart.ToString();
         string constantText = constantPart.ToString();
         // Coefficients of 1 and −1 are written with StringTable texts instead of digits. A
         // non-negative constant gets a StringTable prefix, while a negative one keeps the minus
         // sign from ToString.
         if (leadingPart == 1)
         {
          coefficientText = StringTable.GetString3();
         }
         if (leadingPart == -1)
         {
          coefficientText = StringTable.GetString29();
         }
         if (constantPart >= 0)
         {
          constantText = StringTable.GetString24() + constantPart.ToString();
         }
         Expression2 factor = new Expression2(coefficientText + variable + constantText, true);
         factors.Add(factor);
         found++;
        }
       }
       if (found == degree)
       {
        break;
       }
      }
      // product stays null when no root was found, which is why the empty-factors check below
      // returns before product is used.
      factorCount = factors.Count;
      for (int i = 0; i < factorCount; i++)
      {
       if (i == 0)
       {
        product = (Expression3)factors[i];
       }
       else
       {
        product = product.MultiplyBy((Expression3)factors[i]);
       }
      }
      if (factors.Count == 0)
      {
       factors.Add(expression.Clone());
       return result;
      }
      // When every root is found and the leading coefficients agree, the product of the linear
      // factors is returned as the result.
      if (factorCount == degree && Math.Round(LeadingValue(product) - coefficients[0], MathHelpers.Precision) == 0.0)
      {
       result[StringTable.GetString360()] = factors;
       result[StringTable.GetString361()] = product;
       return result;
      }
      // Otherwise the expanded product divides the original polynomial. For x³ − 3x + 2, the roots
      // 1 and −2 give x² + x − 2, and the division returns the quotient x − 1 with remainder 0.
      Expression3 expanded = product.Copy();
      expanded.RunRule(null, null);
      divisor = (Expression2)expanded.Values2()[0];
      divisor.Render(null, null);
      Expression2 dividend = expression.Clone();
      Dictionary<string, object> division = FactorSolver.DivideWithSteps(dividend, divisor);
      remainder = (Expression2)division[StringTable.syr()];
      quotient = (Expression2)division[StringTable.sys()];
      quotient.MaxItemDegree();
      // A remainder that is not a zero constant leaves the quotient as one more factor, without
      // factorising it further.
      if (!remainder.IsSingleConstant() || Math.Round(remainder.SingleConstantValue(), MathHelpers.Precision) != 0.0)
      {
       product = product.MultiplyBy((Expression3)quotient);
       factors.Add(quotient);
      }
      else
      {
       // A zero remainder sends the quotient through this method again; for x³ − 3x + 2, the
       // recursion on x − 1 adds the repeated factor.
       List<Expression2> subFactors = (List<Expression2>)FactorSolver.FactorizeWithSteps(quotient)[StringTable.GetString360()];
       factorCount = subFactors.Count;
       for (int j = 0; j < factorCount; j++)
       {
        product = product.MultiplyBy((Expression3)subFactors[j]);
       }
       factors.AddRange(subFactors);
      }
      // factors is the same list stored under GetString360 at the start, so the entries added
      // since then already appear in the result.
      result[StringTable.GetString361()] = product;
      return result;
     }

     /// <summary>
     /// Expands the product and sorts it so that the first item's value is its leading coefficient,
     /// which is compared with the original's to check that the linear factors reproduce its
     /// scaling.
     /// </summary>
     private static double LeadingValue(Expression3 product)
     {
      Expression3 expanded = product.Copy();
      expanded.RunRule(null, null);
      Expression2 multiplied = (Expression2)expanded.Values2()[0];
      multiplied.Render(null, null);
      multiplied.SortTerms(null);
      return multiplied.GetItemValues()[0];
     }

     /// <summary>
     /// Divides one expression by another using long division and returns the result as a Dictionary object.
     /// </summary>
     /// <param name="dividend">The dividend.</param>
     /// <param name="divisor">The divisor.</param>
     /// <returns>A Dictionary object containing the step-by-step division process.</returns>
     public static Dictionary<string, object> DivideWithSteps(Expression2 dividend, Expression2 divisor)
     {
      List<string> steps = new List<string>();
      Dictionary<string, object> result = new Dictionary<string, object>();
      // These defaults are what an early exit returns: no quotient, the dividend as remainder, and
      // a status flag of 0 that becomes 1 only after a completed division.
      result[StringTable.sys()] = null;
      result[StringTable.syr()] = dividend;
      result[StringTable.GetString297()] = steps;
      result[StringTable.GetString298()] = StringTable.GetString3();
      result[StringTable.GetString82()] = 0;
      int dividendDegree = dividend.MaxItemDegree();
      int divisorDegree = divisor.MaxItemDegree();
      // SortTerms reorders the caller's expressions in place, so the leading items are read from
      // index 0 below.
      dividend.SortTerms(null);
      divisor.SortTerms(null);
      steps.Add(divisor?.ToString() + StringTable.GetString49() + MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.GetString49() + dividend?.ToString(), MarkupBuilder.DivisionLineMarkup), MarkupBuilder.DataRowMarkup));
      // No division is attempted when the divisor's degree is higher, for example x divided by x².
      if (!dividend.HasValidDegree() || !divisor.HasValidDegree() || divisorDegree > dividendDegree)
      {
       return result;
      }
      Expression3 leadingDivisor = divisor.GetItems()[0].Copy();
      Expression2 remainder = dividend;
      Expression2 quotient = null;
      bool running = true;
      // The iteration cap ends the loop even if the remainder's degree never drops.
      int maxIterations = 100000;
      int iterations = 0;
      while (running && iterations < maxIterations)
      {
       iterations++;
       Expression3 term = dividend.GetItems()[0].Copy().DivideBy(leadingDivisor);
       term.RunRule(null, null);
       if (quotient == null)
       {
        quotient = (Expression2)term;
       }
       else
       {
        quotient = quotient.AddTerm(term);
       }
       quotient.Render(null, null);
       // product is what gets subtracted from the remainder, and each pass logs it and the new
       // remainder as a pair of working lines.
       Expression2 product = divisor.ReplaceTerm(term, -1);
       product.Render(null, null);
       steps.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ReplaceWithValue(MarkupBuilder.AppendPadding(StringTable.GetString29(), 3) + product.ToString(), MarkupBuilder.DataHeaderCloseMarkup));
       remainder = remainder.SubtractExpression(product);
       remainder.Render(null, null);
       steps.Add(MarkupBuilder.ReplaceWithValue(remainder.ToString(), MarkupBuilder.DivisionLineMarkup));
       // The loop ends once the remainder's degree falls below the divisor's. It always runs at
       // least once, so quotient is set by the time the summary is built.
       if (remainder.MaxItemDegree() < divisorDegree)
       {
        running = false;
       }
      }
      string summary = StringTable.syt() + quotient.ToString() + StringTable.syu() + remainder.ToString();
      // Inserting the quotient at index 0 places it above the division layout written so far.
      steps.Insert(0, quotient.ToString());
      result[StringTable.syr()] = remainder;
      result[StringTable.sys()] = quotient;
      result[StringTable.GetString298()] = summary;
      result[StringTable.GetString82()] = 1;
      return result;
     }

     /// <summary>
     /// Solves divisor = 0 for its root, evaluates argument at that root, then evaluates the
     /// polynomial at the result. For P(x) = x² + 1, divisor x − 2 and argument x, the root 2 gives
     /// P(2) = 5. Only divisors of degree 1 are handled.
     /// </summary>
     public static Dictionary<string, object> RemainderWithSteps(Expression2 polynomial, Expression2 divisor, string argument, string name = "P")
     {
      List<string> steps = new List<string>();
      Dictionary<string, object> result = new Dictionary<string, object>();
      result[StringTable.syr()] = polynomial;
      result[StringTable.GetString297()] = steps;
      result[StringTable.GetString298()] = StringTable.GetString3();
      result[StringTable.GetString82()] = 0;
      int polynomialDegree = polynomial.MaxItemDegree();
      int divisorDegree = divisor.MaxItemDegree();
      polynomial.SortTerms(null);
      divisor.SortTerms(null);
      if (!polynomial.HasValidDegree() || !divisor.HasValidDegree() || divisorDegree > polynomialDegree || divisorDegree != 1)
      {
       return result;
      }
      Expression2 argumentExpression = new Expression2(argument, true);
      // The argument is evaluated with the polynomial's first variable, so it must be written in
      // that variable.
      string variable = polynomial.GetVariableNames()[0];
      string callText = name + StringTable.GetString350() + argument + StringTable.GetString164();
      string divisorText = divisor?.ToString();
      steps.Add(callText + StringTable.GetString153() + polynomial?.ToString());
      steps.Add(MarkupBuilder.ReplaceWithValue(StringTable.syv(), MarkupBuilder.FractionCloseMarkup));
      steps.Add(StringTable.syw() + callText + StringTable.syx() + divisorText + StringTable.GetString359());
      Dictionary<string, object> solution = EquationSolver.SolveTwoTerms(divisorText, StringTable.GetString11(), StringTable.GetString22());
      List<string> solutionSteps = (List<string>)solution[StringTable.GetString297()];
      steps.AddRange(solutionSteps);
      string root = (string)solution[StringTable.GetString302()];
      Dictionary<string, double> values = new Dictionary<string, double>();
      values[variable] = Convert.ToDouble(root);
      Expression2 evaluated = new Expression2(argumentExpression.ToString(), true);
      double argumentValue = evaluated.EvaluateWithLog(values);
      // The first logged line of each evaluation is dropped before the rest is wrapped, so an
      // empty log would throw here.
      evaluated.Context.Lines.RemoveAt(0);
      List<string> argumentSteps = evaluated.Context.Lines;
      steps.AddRange(TermExpander.WrapEach(StringTable.syy() + name + StringTable.GetString350(), argumentSteps, StringTable.GetString164()));
      values[variable] = argumentValue;
      Expression2 evaluatedPolynomial = new Expression2(polynomial?.ToString(), true);
      double remainderValue = evaluatedPolynomial.EvaluateWithLog(values);
      evaluatedPolynomial.Context.Lines.RemoveAt(0);
      steps.AddRange(TermExpander.WrapEach(name + StringTable.GetString350() + argumentValue.ToString() + StringTable.syz(), evaluatedPolynomial.Context.Lines, StringTable.GetString3()));
      // On success the remainder is stored as text, whereas an early exit leaves the polynomial
      // object under the same key.
      result[StringTable.syr()] = remainderValue.ToString();
      result[StringTable.GetString298()] = remainderValue.ToString();
      result[StringTable.GetString82()] = 1;
      return result;
     }
    }
}
