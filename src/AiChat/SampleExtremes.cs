/*
 * Computes the minimum, maximum, count and arithmetic mean of an int, float or double array in one
 * pass, widening each element to double. The three constructors differ only in element type.
 * Results are stored once and read through accessors, and the float accessors cast the stored
 * doubles.
 */
using System;

namespace AiChat
{
    internal class SampleExtremes
    {
        /// <summary>
        /// 最小值
        /// </summary>
        private double minimum;
        /// <summary>
        /// 最大值
        /// </summary>
        private double maximum;
        /// <summary>
        /// 样本数量
        /// </summary>
        private int length;
        /// <summary>
        /// 平均值
        /// </summary>
        private double mean;
        /// <param name="values">int型数据</param>

        public SampleExtremes(int[] values)
        {
            // flag marks whether the first element has been seen, so that minimum and maximum
            // start from real data rather than a sentinel.
            bool flag = false;
            double sum = 0.0;
            this.length = values.Length;
            foreach (int item in values)
            {
                // Each int is converted to float before widening to double, so ints beyond
                // 16,777,216 in magnitude can be rounded; for example, 16,777,217 becomes
                // 16,777,216.
                float value = (float)item;
                sum += (double)value;
                if (!flag)
                {
                    this.minimum = (double)value;
                    this.maximum = (double)value;
                    flag = true;
                }
                else
                {
                    this.minimum = Math.Min(this.minimum, (double)value);
                    this.maximum = Math.Max(this.maximum, (double)value);
                }
            }
            // For an empty array the loop does nothing, minimum and maximum stay 0, and the mean
            // is 0.0/0, which is NaN.
            this.mean = sum / (double)this.length;
        }
        /// <param name="values">float型数据</param>

        public SampleExtremes(float[] values)
        {
            bool flag = false;
            double sum = 0.0;
            this.length = values.Length;
            foreach (float value in values)
            {
                sum += (double)value;
                if (!flag)
                {
                    this.minimum = (double)value;
                    this.maximum = (double)value;
                    flag = true;
                }
                else
                {
                    this.minimum = Math.Min(this.minimum, (double)value);
                    this.maximum = Math.Max(this.maximum, (double)value);
                }
            }
            // Same arithmetic as the int overload; for example, {2, 5, -1} gives minimum -1,
            // maximum 5 and mean 6/3 = 2.
            this.mean = sum / (double)this.length;
        }
        /// <param name="values">double型数据</param>
        public SampleExtremes(double[] values)
        {
            bool flag = false;
            double sum = 0.0;
            this.length = values.Length;
            foreach (double value in values)
            {
                sum += value;
                if (!flag)
                {
                    this.minimum = value;
                    this.maximum = value;
                    flag = true;
                }
                else
                {
                    this.minimum = Math.Min(this.minimum, value);
                    this.maximum = Math.Max(this.maximum, value);
                }
            }
            this.mean = sum / (double)this.length;
        }

        public double Minimum()
        {
            return this.minimum;
        }

        public double Maximum()
        {
            return this.maximum;
        }

        public int Length()
        {
            return this.length;
        }
        public double Mean()
        {
            return this.mean;
        }
        public float MinimumFloat()
        {
            return (float)this.minimum;
        }
        public float MaximumFloat()
        {
            return (float)this.maximum;
        }
        public float MeanFloat()
        {
            return (float)this.mean;
        }
    }
}
