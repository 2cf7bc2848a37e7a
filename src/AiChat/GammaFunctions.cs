/*
 * Provides special functions on doubles. Gamma uses the Lanczos series, with reflection for small
 * arguments. Factorial uses a product loop for whole numbers and defers to Gamma otherwise.
 * Digamma uses a recurrence followed by an asymptotic series. Every Gamma call shares the
 * coefficient table.
 */
using System;

namespace AiChat
{
    internal class GammaFunctions
    {
        /// <summary>
        /// 伽马函数（Lanczos近似）
        /// </summary>
        /// <param name="x">自变量</param>
        /// <returns>伽马函数值</returns>
        public static double Gamma(double x)
        {
            if (x < 0.5)
            {
                // The reflection formula Γ(x)Γ(1−x) = π / sin(πx) moves x < 0.5 into the range
                // where the series applies; at non-positive integers Gamma has poles.
                return Math.PI / (Math.Sin(Math.PI * x) * Gamma(1.0 - x));
            }

            // The series is written for Γ(x+1), so x is shifted down by one first.
            x--;
            double sum = 0.9999999999998099;
            for (var i = 0; i < LanczosCoefficients.Length; i++)
                sum += LanczosCoefficients[i] / (x + i + 1d);

            double t = x + LanczosCoefficients.Length - 0.5;
            return Math.Sqrt(2.0 * Math.PI) * Math.Pow(t, x + 0.5) * Math.Exp(-t) * sum;
        }
        /// <summary>
        /// 阶乘，非整数时按伽马函数计算
        /// </summary>
        /// <param name="x">自变量</param>
        public static double Factorial(double x)
        {
            if (x < 0d) return double.NaN;
            if (x == 0d) return 1d;

            // Handle the integer case
            if (Math.Floor(x) == Math.Ceiling(x))
            {
                // Whole numbers use an exact product loop; the double result overflows to infinity
                // beyond 170!.
                int v = (int)x;
                double r = 1;
                for (int i = 1; i <= v; ++i)
                    r *= i;
                return r;
            }

            return Gamma(x + 1d);
        }
        /// <summary>
        /// 双伽马函数
        /// </summary>
        /// <param name="x">自变量</param>
        /// <returns>双伽马函数值</returns>
        public static double Digamma(double x)
        {
            if (x <= 0d)
                return double.NegativeInfinity;

            // The recurrence ψ(x) = ψ(x+1) − 1/x lifts 0 < x < 1 above 1.
            if (x < 1d) return Digamma(1d + x) - 1d / x;

            double s = 0d;
            // Applies the same recurrence until x is at least 10, where the series ln x − 1/(2x) −
            // 1/(12x²) + 1/(120x⁴) below is accurate enough.
            while (x < 10d)
            {
                s -= 1.0 / x;
                x += 1d;
            }
            double num = 1 / x;
            double num2 = num * num;
            s += Math.Log(x) - 0.5 * num - num2 / 12 + (num2 * num2) / 120;

            return s;
        }
        private static readonly double[] LanczosCoefficients = new double[8]
  {
      676.52036812188509,
      -1259.1392167224028,
      771.32342877765313,
      -176.61502916214059,
      12.507343278686905,
      -0.13857109526572012,
      9.9843695780195716E-6,
      1.5056327351493116E-7
  };
    }
}
