/*
 * Approximates the definite integral of a function from one bound to another with composite
 * Simpson weights over Segments equal subintervals. Samples that are NaN or infinite are skipped,
 * and the result is NaN only when every sample was invalid.
 */
using App;
using System;
using System.Linq;

namespace Dialogs
{
    class SimpsonIntegrator
    {
        int segments = 2;

        public int Segments
        {
            get { return segments; }
            set { segments = value; }
        }

        /// <summary>
        /// The constructor always assigns Segments, defaulting to 40, so the field initializer of 2
        /// is replaced on every construction.
        /// </summary>
        public SimpsonIntegrator(int segmentCount = 40)
        {
            Segments = segmentCount;
        }

        public double Integrate(Func<double, double> function, double from, double to)
        {
            double sum = 0;
            // Weights run 1, 4, 2, 4, …, 4, 1, and the sum is scaled by step/3. Example: x squared
            // from 0 to 2 with 2 segments gives step 1 and sum 0+4+4=8, so the result is 8/3.
            double step = (to - from) / Segments;
            bool allInvalid = true;
            for (int i = 0; i <= Segments; i++)
            {
                double position = from + (i * step);
                double value = function(position);
                if (!(double.IsNaN(value) || double.IsInfinity(value)))
                {
                    allInvalid = false;
                    if (i == 0 || i == Segments)
                    {
                        sum += value;
                    }
                    else if (i % 2 == 1)
                    {
                        sum += (value * 4);
                    }
                    else
                    {
                        sum += (value * 2);
                    }
                }
            }

            if (allInvalid)
            {
                return double.NaN;
            }
            return (sum * step) / 3;
        }
    }
}
