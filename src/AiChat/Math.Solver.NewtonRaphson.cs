/*
 * Finds a root by Newton-Raphson iteration, where the callback returns the function value and its
 * derivative at a point as Item1 and Item2. Solve steps x − f(x)/f′(x) until a step is no larger
 * than Tolerance or the count exceeds MaxIterations. Converged records whether the last step met
 * the tolerance.
 */
namespace AiChat
{
    internal class NewtonSolver
    {
        private bool convert_to_int;
        private bool sucssfullyResolved;

        /// <summary>
        /// The constructor's default of 50 replaces this initial 30.
        /// </summary>
        public int MaxIterations { set; get; } = 30;
        public bool RoundToInteger { get => convert_to_int; set => convert_to_int = value; }
        public bool Converged => this.sucssfullyResolved;

        public double Tolerance = 0.0000001;

        public NewtonSolver(int iterations = 50)
        {
            MaxIterations = iterations;
        }
        public double Solve(System.Func<double, System.Tuple<double, double>> func, double initial)
        {
            double X0 = initial;
            double X1 = X0;
            // dif starts above Tolerance so the loop runs at least once, and count <=
            // MaxIterations allows MaxIterations + 1 steps.
            int count = 0; double dif = Tolerance * 100;
            for (; count <= MaxIterations && dif > Tolerance; count++)
            {
                System.Tuple<double, double> gres = func.Invoke(X0);
                double fx = gres.Item1;
                double fdx = gres.Item2;
                double diver = fx / fdx;

                double calcX;
                // On NaN or infinity, nudge the estimate by a small random step;
                if (double.IsNaN(diver) || double.IsInfinity(diver))
                {
                    // The nudge is always forward, between 0.0001 and 0.1001, and happens for
                    // example when f′(x) is 0.
                    calcX = X0 + (0.0001 + rd.NextDouble() * 0.1);
                }
                else
                {
                    calcX = X0 - diver;
                }

                // The step size is measured before any rounding. Example: f = x² − 2 with f′ = 2x,
                // starting from 1, goes to 1.5 and then 1.41667, and stops once a step falls below
                // 1e-7.
                dif = System.Math.Abs(calcX - X1);
                X0 = calcX;
                X1 = calcX;
                if (RoundToInteger)
                {
                    X0 = (int)System.Math.Round(X0);
                }
            }
            sucssfullyResolved = dif <= Tolerance;
            return X0;
        }

        // System Object;
        static System.Random rd = new System.Random();
    }
}
