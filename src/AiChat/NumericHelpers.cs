/*
 * Small numeric utilities. They format a double to a limited number of places, with StringTable
 * strings for NaN and the infinities. They also evaluate a fixed rational function, count
 * occurrences of each value, and test whether a double is whole; SampleStatistics uses that last
 * test.
 */
using System.Collections.Generic;
using System.Linq;
using App;

namespace AiChat
{
    internal class NumericHelpers
    {
        /// <summary>
        /// 按规则显示
        /// </summary>
        /// <param name="value">小数</param>
        /// <param name="digits">保留位数</param>
        /// <returns>格式化后的字符串</returns>
        public static string FormatNumber(double value, int digits = 5)
        {
            if (double.IsNaN(value))
                return StringTable.tuz();
            if (double.IsPositiveInfinity(value))
                return StringTable.tva();
            if (double.IsNegativeInfinity(value))
                return StringTable.tvb();
            // Magnitudes below 1 use a StringTable format followed by digits zero placeholders,
            // then trailing zeros and a trailing dot are trimmed.
            if (System.Math.Abs(value) < 1.0)
                return value.ToString(StringTable.svq() + new string('0', digits)).TrimEnd(new char[1] { '0' }).TrimEnd(new char[1] { '.' });
            else if (System.Math.Abs(value) > 1e6)
                return value.ToString(StringTable.tvc());

            //按整数部分的位数保留剩余的小数位
            int integerDigits = (int)System.Math.Floor(System.Math.Log10(System.Math.Abs(value))) + 1;
            // For example, 123.456 with digits 5 gives Log10 ≈ 2.09, floor 2 and integerDigits 3,
            // leaving 2 optional decimal places; magnitudes of 100000 or more get none.
            int decimals = System.Math.Max(0, digits - integerDigits);
            return value.ToString(StringTable.svq() + new string('#', decimals));
        }
        /// <summary>
        /// 计算有理函数的值
        /// </summary>
        /// <param name="x">自变量</param>
        /// <returns>函数值</returns>
        public static double EvaluateRational(double x)
        {
            // A cubic numerator over a quartic denominator; for example, x = 0 gives 0 and x = 1
            // gives 7130/4302 ≈ 1.657.
            double temp1 = 5.0 * x * (1302.0 * x * x - 573.0 * x + 697.0);
            double temp2 = 6.0 * (1085.0 * System.Math.Pow(x, 4.0) - 1020.0 * System.Math.Pow(x, 3.0) + 910.0 * System.Math.Pow(x, 2.0) - 285.0 * x + 27.0);
            return temp1 / temp2;
        }
        /// <summary>
        /// 统计数字出现的次数
        /// </summary>
        /// <param name="values">数字列表</param>
        /// <returns>key:出现次数>0的数字;value:出现的次数</returns>
        public static Dictionary<double, int> CountFrequencies(IEnumerable<double> values)
        {
            Dictionary<double, int> dictionary = new Dictionary<double, int>();
            foreach (double key in values)
            {
                // Keys compare by exact double equality, so values that differ only by rounding
                // are counted separately.
                if (dictionary.ContainsKey(key))
                    dictionary[key] += 1;
                else
                    dictionary[key] = 1;
            }
            return dictionary;
        }
        /// <summary>
        /// 判断是否为离散的整数
        /// </summary>
        /// <param name="value">待检验的数</param>
        /// <returns>是否完全等于整数</returns>
        public static bool IsWhole(double value)
        {
            // Whole values and the infinities return true; NaN returns false because NaN == NaN is
            // false.
            return System.Math.Floor(value) == System.Math.Ceiling(value);
        }
    }
}
