/*
 * Checks the solver's expression classes on single values: a complex square root, logarithms with
 * and without a base, sine in degree mode, and the splitting of worked steps into sections.
 */
using System.Collections.Generic;
using App.Controls;
using App.Controls.Solver;
using Xunit;

namespace Tests.Controls
{
    public class SolverTests
    {
        [Fact]
        public void Square_root_of_a_negative_number_is_imaginary()
        {
            // The square root of -4 is 0 + 2i.
            ComplexNumber root = new Reducer((Expression2)(-4D)).Reduce();
            Assert.Equal(0D, root.Real);
            Assert.Equal(2D, root.Imaginary);
        }

        [Fact]
        public void A_logarithm_uses_its_base_and_falls_back_to_the_natural_one()
        {
            // Log base 2 of 8 is 3, compared to six decimal places; no variables are needed, so
            // the dictionary is empty.
            Assert.Equal(3D, new Logarithm((Expression2)8D, (Expression2)2D).EvaluateWith(new Dictionary<string, double>()), 6);
            Assert.Equal(1D, new Logarithm((Expression2)System.Math.E).EvaluateWith(new Dictionary<string, double>()), 6);
        }

        [Fact]
        public void Sine_reads_its_argument_in_degrees_in_degree_mode()
        {
            // The angle unit is static, so the finally block puts radians back for the other
            // tests.
            Operation.SetAngleUnit(Operation.AngleUnit.DEGREE);
            try
            {
                // In degrees, sin 90° is 1.
                Assert.Equal(1D, new Sine((Expression2)90D).EvaluateWith(new Dictionary<string, double>()), 6);
            }
            finally
            {
                Operation.SetAngleUnit(Operation.AngleUnit.RADIAN);
            }
        }

        // An empty step gets a section of its own, and the steps beside it keep their lines.
        [Fact]
        public void Stepwise_workings_with_an_empty_first_step_keep_the_next_step_whole()
        {
            List<string> lines = new List<string> { "a", "b", "c" };

            MarkupBuilder.BuildStepwiseWorkings(ref lines, new List<int> { 0, 3 });

            Assert.Equal(4, lines.Count);
            Assert.EndsWith("a", lines[1]);
            Assert.Equal("c" + App.StringTable.SectionClose(), lines[3]);
        }
    }
}
