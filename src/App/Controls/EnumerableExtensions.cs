/*
 * Extension and static helpers: shuffling a sequence into an array, finding an item's position,
 * building inclusive integer ranges, cutting a number to a count of decimals by walking its text,
 * drawing normally distributed values, and building random strings. `SharedRandom` is the one
 * `Random` instance used by `NextGaussian`, `RandomString`, and by `Shuffle` when its seed is 0,
 * so all of them advance the same sequence.
 */
using System;

namespace App.Controls
{
    public static class EnumerableExtensions
    {
        public static System.Collections.Generic.IEnumerable<T> Shuffle<T>(this System.Collections.Generic.IEnumerable<T> source, int seed = 0)
        {
            // Fisher–Yates: position i swaps with a random index in [i, count). The source is
            // copied by `ToArray`, and a nonzero seed makes the order repeatable.
            T[] array = System.Linq.Enumerable.ToArray(source);
            int count = System.Linq.Enumerable.Count(array);
            Random random = (seed == 0) ? SharedRandom : new Random(seed);
            for (int i = 0; i < count; i++)
            {
                int swapIndex = random.Next(i, count);
                if (i != swapIndex)
                {
                    T val = array[i];
                    array[i] = array[swapIndex];
                    array[swapIndex] = val;
                }
            }
            return array;
        }
        public static int IndexOf<T>(this System.Collections.Generic.IEnumerable<T> source, T value)
        {
            // Zero-based position of the first item equal under the default comparer, or −1 when
            // none matches. Enumeration stops at the match.
            int result = 0;
            foreach (T item in source)
            {
                if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(item, value)) { return result; }
                result++;
            }
            return -1;
        }
        public static int[] Range(this int end) { return BuildRange(1, end, 1); }
        public static int[] Range(this int end, int start) { return BuildRange(start, end, 1); }
        public static int[] Range(this int end, int start, int step) { return BuildRange(start, end, step); }
        private static int[] BuildRange(int start, int end, int step)
        {
            // Inclusive steps from start toward end, with direction taken from the sign.
            // 10.Range(1, 3) gives length 9/3+1=4 (1, 4, 7, 10). 3.Range(7, 2) gives 7, 5, 3.
            // 0.Range() gives 1, 0.
            int length = (Math.Abs(end - start) / step) + 1;
            int direction = (length == 1) ? 1 : Math.Sign(end - start);
            int[] array = new int[length];
            int index = 0;
            int i = start;
            while (index < length)
            {
                array[index] = i;
                index++;
                i += step * direction;
            }
            return array;
        }

        /// <summary>
        /// Goes through double, so decimal digits beyond double precision are lost before cutting.
        /// </summary>
        public static decimal TruncateDecimal(this decimal value, int decimals) { return Convert.ToDecimal(TruncateDouble((double)value, decimals)); }
        /// <summary>
        /// Cuts the value after the given number of decimals by working on its text. When the first
        /// dropped digit is 5 or more (character code 53 or above), it moves the result one unit
        /// away from zero in the last kept place.
        /// </summary>
        public static double TruncateDouble(this double value, int decimals)
        {
            // Uses invariant-culture text so the separator checked below does not depend on the
            // current culture. The rounding step is added as a double, so the result can carry
            // binary error.
            string text = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            int length = text.Length;
            string result = StringTable.GetString3();
            int decimalCount = 0;
            bool pastPoint = false;
            double roundUp = 0;
            for (int i = 0; i < length; i++)
            {
                int code = char.ConvertToUtf32(text, i);
                if (!pastPoint && code == 46) { pastPoint = true; }
                else
                {
                    if (pastPoint && decimalCount == decimals) { if (code >= 53) { roundUp = Math.Sign(value) * Math.Pow(10, -decimals); } break; }
                    if (pastPoint && decimalCount == 0) { result += StringTable.GetString18(); }
                    result += text[i];
                    if (pastPoint) { decimalCount++; }
                }
            }
            return Convert.ToDouble(result, System.Globalization.CultureInfo.InvariantCulture) + roundUp;
        }

        /// <param name="mean">Media</param>
        /// <param name="standardDeviation">Desviación Estándar</param>
        public static double NextGaussian(double mean, double standardDeviation)
        {
            // Box–Muller transform. `1 − NextDouble()` lies in (0, 1], so `Log` never receives 0.
            double num = 1 - SharedRandom.NextDouble();
            double num2 = 1 - SharedRandom.NextDouble();
            return (Math.Sqrt(-2 * Math.Log(num)) * Math.Cos(2 * Math.PI * num2) * standardDeviation) + mean;
        }

        public static string RandomString(int length = 20)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Each character is drawn uniformly, with repetition, from the `StringTable` string; a
            // length of 0 returns an empty string.
            string str = StringTable.GetString247();
            int len = str.Length;
            for (int i = 0; i < length; i++)
            {
                int idx = SharedRandom.Next(0, len);
                builder.Append(str[idx]);
            }
            return builder.ToString();
        }
        /// <summary>
        /// Public and writable, so replacing it changes the random source for every helper above.
        /// </summary>
        public static Random SharedRandom = new Random();
    }
}
