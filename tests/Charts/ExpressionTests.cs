/*
 * Checks the expression tree that ChangeTracker parses. Parse takes the left side of the parsed
 * equation as an Expression2, and At binds x to a value. The tests evaluate, differentiate,
 * normalize and round expressions, comparing results to ten decimal places.
 */
using System.Collections.Generic;
using AiChat;
using Xunit;

namespace Tests.Charts
{
    public class ExpressionTests
    {
        /// <summary>
        /// The tests pass bare expressions, and each is read back from the left side of the
        /// equation.
        /// </summary>
        private static Expression2 Parse(string text)
        {
            return new ChangeTracker(text).GetEquation().GetLeft();
        }

        private static Dictionary<string, double> At(double x)
        {
            return new Dictionary<string, double> { { "x", x } };
        }

        [Fact]
        public void A_polynomial_evaluates_and_differentiates()
        {
            Expression2 expression = Parse("3x^2+2x-1");

            // At x = 2: 3·4 + 2·2 − 1 = 15.
            Assert.Equal(15.0, expression.Evaluate(At(2)), 10);
            // d/dx = 6x + 2
            Assert.Equal(14.0, expression.Differentiate("x").Evaluate(At(2)), 10);
            // At x = 0 only the constant 2 of 6x + 2 is left.
            Assert.Equal(2.0, expression.Differentiate("x").Evaluate(At(0)), 10);
        }

        [Fact]
        public void A_divisor_uses_the_quotient_rule()
        {
            // d/dx (x+1)/x = -1/x^2
            Expression2 expression = Parse("(x+1)/x");

            // (2 + 1) / 2 = 1.5, and −1 / 2² = −0.25.
            Assert.Equal(1.5, expression.Evaluate(At(2)), 10);
            Assert.Equal(-0.25, expression.Differentiate("x").Evaluate(At(2)), 10);
        }

        [Fact]
        public void A_function_of_the_variable_uses_the_chain_rule()
        {
            // d/dx sin(x^2) = 2x cos(x^2)
            Expression2 argument = Parse("x^2");
            // The sine node is built directly from SinFuncValue over the parsed argument, without
            // going through the parser.
            Expression2 expression = new Expression2(new App.Charts.Bars.Expression3(new Welnora.Mathsolver.Functions.SinFuncValue(new List<Expression2> { argument })));

            // At x = 1.2 the argument is 1.2² = 1.44.
            Assert.Equal(System.Math.Sin(1.44), expression.Evaluate(At(1.2)), 10);
            Assert.Equal(2 * 1.2 * System.Math.Cos(1.44), expression.Differentiate("x").Evaluate(At(1.2)), 10);
        }

        [Fact]
        public void Simplifying_adds_like_terms()
        {
            Expression2 expression = Parse("2x+3x-5x+4");

            // The x coefficients are 2 + 3 − 5 = 0, so after normalizing only the constant 4 is
            // left.
            expression.Normalize();

            Assert.Single(expression.GetTerms());
            Assert.True(expression.IsConstant());
            Assert.Equal(4.0, expression.Evaluate(), 10);
        }

        [Fact]
        public void Round_keeps_the_digits_asked_for_and_is_no_number_for_a_count_out_of_range()
        {
            // 1.26 kept to one digit is 1.3; a digit count of 20 gives NaN rather than an
            // exception.
            Assert.Equal(1.3, Parse("round(x,1)").Evaluate(At(1.26)), 10);
            Assert.True(double.IsNaN(Parse("round(x,20)").Evaluate(At(1.26))));
        }

        [Fact]
        public void Round_is_flat_between_its_steps_so_its_derivative_is_zero()
        {
            // At 1.3 the expression is round(1.69) = 2, and it is constant around that point.
            Assert.Equal(0.0, Parse("round(x*x)").Differentiate("x").Evaluate(At(1.3)), 10);
        }
    }
}
