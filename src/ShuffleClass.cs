/*
 * Extension and static helpers for randomness and integer ranges: a Fisher–Yates shuffle, an
 * Equals-based index search, stepped integer ranges, digit-based rounding, normal samples and
 * random strings. The shuffle with seed 0, RandNormal and RandomString draw from one shared static
 * Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

public static class ShuffleClass
{
    static public Random random = new Random();

    /// <summary>
    /// Returns a shuffled array copy. A nonzero seed gives a repeatable order.
    /// </summary>
    public static IEnumerable<T> ShuffleByFY<T>(this IEnumerable<T> InitAry, int seed = 0)
    {
        T[] ary = InitAry.ToArray();
        int N = ary.Count();
        Random _randNum;
        if (seed==0) { _randNum = random; }
        else { _randNum = new Random(seed); }
        for (int i = 0; i < N; i++)
        {
            // Position i swaps with a uniform pick from i..N-1, itself included, so every
            // permutation is equally likely.
            int pos = _randNum.Next(i, N);
            if (i != pos)
            {
                T thisItem= ary[i];
                ary[i] = ary[pos];
                ary[pos] = thisItem;
            }
        }
        return ary;
    }

    public static int IndexOfThis<T>(this IEnumerable<T> InitAry,T anItem)
    {
        int N = 0;
        foreach (T item in InitAry)
        {
            if (item.Equals(anItem)) { return N; }
            N++;
        }
        return -1;
    }
    public static int[] RangeFrom(this int endNum)
    {
        return RangeFromSub(1, endNum, 1);
    }
    public static int[] RangeFrom(this int endNum, int startNum)
    {
        return RangeFromSub(startNum, endNum, 1);
    }
    public static int[] RangeFrom(this int endNum, int startNum, int step)
    {
        return RangeFromSub(startNum, endNum, step);
    }
    private static int[] RangeFromSub(int startNum, int endNum, int step)
    {
        // The count is the distance divided by step, plus one, and the sign of end minus start
        // sets the direction. Examples: 10.RangeFrom(2, 3) gives 2, 5, 8, and 1.RangeFrom(5) gives
        // 5, 4, 3, 2, 1.
        int num = Math.Abs(endNum - startNum) / step + 1;
        int num2 = ((num != 1) ? Math.Sign(endNum - startNum) : 1);
        int[] array = new int[num];
        int num3 = 0;
        for (int i = startNum; num3 < num; i += step * num2)
        {
            array[num3] = i;
            num3++;
        }

        return array;
    }

    public static decimal RoundOff(this decimal num, int dp)
    {
        // Rounds through double, so the result carries double precision.
        return Convert.ToDecimal(RoundOff(Convert.ToDouble(num), dp));
    }

   
    public static double RoundOff(this double num, int dp)
    {
        // Copies the invariant-culture digits after the Localization.Strings.sez() prefix,
        // skipping the first code point 46 and inserting Localization.Strings.sfo() before the
        // first digit after it. It stops after dp such digits.
        string num2 = num.ToString(CultureInfo.InvariantCulture);
        int length = num2.Length;
        string text = Localization.Strings.sez();
        int num3 = 0;
        bool flag = false;
        double num4 = 0.0;
        for (int i = 0; i < length; i++)
        {
            int utf = char.ConvertToUtf32(num2, i);
            if (!flag&& utf == 46)
            {
                flag = true;
                continue;
            }
            if (flag && num3 == dp)
            {
                // A first dropped digit with code point below 53 just truncates; otherwise num4
                // adds one unit of the last kept place, signed like num.
                if (utf < 53)
                {
                    break;
                }
                num4 = Math.Pow(10.0, -dp) * (num < 0 ? -1 : 1);
                break;
            }

            if (flag && num3 == 0)
            {
                text += Localization.Strings.sfo();
            }

            text += num2[i].ToString();
            if (flag)
            {
                num3++;
            }
        }
        return Convert.ToDouble(text, CultureInfo.InvariantCulture) + num4;
    }

    public static double RandNormal(double mean, double stddev)
    {

        double u1 = 1.0 - random.NextDouble(); //uniform(0,1] random doubles
        double u2 = 1.0 - random.NextDouble();
        // Box–Muller transform, keeping only the cosine sample.
        double randStdNormal = Math.Sqrt(-2.0 * Math.Log(u1)) *
                     Math.Cos(2.0 * Math.PI * u2); //random normal(0,1)
        double randNormal =
                     mean + stddev * randStdNormal; //random normal(mean,stdDev^2)
        return randNormal;
    }
    public static string RandomString(int length=20)
    {
        StringBuilder result = new StringBuilder();
        // Each character is drawn uniformly from the Localization.Strings.soj() string.
        string chars = Localization.Strings.soj();
        int charsLength = chars.Length;
        for (int i = 0; i < length; i++)
            result.Append(chars[random.Next(0, charsLength)]);
        return result.ToString();
    }
}
