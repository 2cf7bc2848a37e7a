/*
 * Computes descriptive statistics for a sample expected in ascending order. Both constructors
 * funnel into Initialize, which fills the protected fields that the accessors return. Order
 * statistics are read by position and mode counting looks at adjacent runs, so both rely on that
 * ordering; moments are computed in a second pass after the mean. When any value is non-integer,
 * the counted modes are replaced by a single mode estimated from an equal-width Histogram. Static
 * helpers cover quantiles, standard deviations, the trimean and absolute-deviation statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using Welnora.Maths;

namespace AiChat
{
    internal class SampleStatistics
    {
        protected int SampleSize; //Count
        protected double MinimumValue;
        protected double MaximumValue;
        protected double SumValue; //Sum
        protected double MeanValue;
        protected double VarianceValue;
        protected double StdDevValue;
        protected double SampleVarianceValue;
        /// <summary>
        /// 离散序列是否为无小数的整数列
        /// </summary>
        protected bool AllIntegers = true;
        protected double CoeffVariationValue;
        protected double SkewnessValue;
        protected double KurtosisValue;
        protected double ExcessKurtosisValue;
        protected double RangeValue;
        protected double MeanDeviationValue;
        /// <summary>
        /// 序列众数值出现的次数
        /// </summary>
        protected int ModeValue;
        /// <summary>
        /// Holds at most maxModes values; for non-integer samples it is cleared and holds the
        /// single histogram estimate.
        /// </summary>
        protected System.Collections.Generic.List<double> ModeList = new System.Collections.Generic.List<double>();
        protected double MedianValue;
        protected double Q1Value;
        protected double Q2Value;
        protected double Q3Value;
        protected double IqrValue;
        /// <summary>
        /// 序列是否全部为整数
        /// </summary>
        public bool IsInteger()
        {
            return this.AllIntegers;
        }
        /// <summary>
        /// 序列样本数量
        /// </summary>
        public int Count()
        {
            return this.SampleSize;
        }
        /// <summary>
        /// 序列最小值
        /// </summary>
        public double Minimum()
        {
            return this.MinimumValue;
        }
        /// <summary>
        /// 序列最大值
        /// </summary>
        public double Maximum()
        {
            return this.MaximumValue;
        }
        /// <summary>
        /// 序列的和
        /// </summary>
        public double Sum()
        {
            return this.SumValue;
        }
        /// <summary>
        /// 序列的算术平均值
        /// </summary>
        public double Mean()
        {
            return this.MeanValue;
        }
        /// <summary>
        /// 序列的方差
        /// </summary>
        public double Variance()
        {
            return this.VarianceValue;
        }
        /// <summary>
        /// 序列的标准差
        /// </summary>
        public double StandardDeviation()
        {
            return this.StdDevValue;
        }




        /// <summary>
        /// 序列的样本方差
        /// </summary>
        public double SampleVariance()
        {
            return this.SampleVarianceValue;
        }
        /// <summary>
        /// 序列的离散系数（百分比）
        /// </summary>
        public double CoefficientOfVariation()
        {
            return this.CoeffVariationValue;
        }
        /// <summary>
        /// 序列的偏度
        /// </summary>
        public double Skewness()
        {
            return this.SkewnessValue;
        }
        /// <summary>
        /// 序列的峰度
        /// </summary>
        public double Kurtosis()
        {
            return this.KurtosisValue;
        }
        /// <summary>
        /// 序列的超额峰度
        /// </summary>
        public double ExcessKurtosis()
        {
            return this.ExcessKurtosisValue;
        }
        /// <summary>
        /// 序列的极差
        /// </summary>
        public double Range()
        {
            return this.RangeValue;
        }
        /// <summary>
        /// 序列的平均差
        /// </summary>
        public double MeanDeviation()
        {
            return this.MeanDeviationValue;
        }
        /// <summary>
        /// 序列众数值出现的次数
        /// </summary>
        protected int Mode()
        {
            return this.ModeValue;
        }
        /// <summary>
        /// 所有发生的众数（可能有多个）
        /// </summary>
        public System.Collections.Generic.List<double> Modes()
        {
            return this.ModeList;
        }
        /// <summary>
        /// 序列的中位数
        /// </summary>
        public double Median()
        {
            return this.MedianValue;
        }
        /// <summary>
        /// 序列的1/4位
        /// </summary>
        public double FirstQuartile()
        {
            return this.Q1Value;
        }
        /// <summary>
        /// 序列的2/4位
        /// </summary>
        public double SecondQuartile()
        {
            return this.Q2Value;
        }
        /// <summary>
        /// 序列的3/4位
        /// </summary>
        public double ThirdQuartile()
        {
            return this.Q3Value;
        }
        /// <summary>
        /// 序列的四分位距
        /// </summary>
        public double InterquartileRange()
        {
            return this.IqrValue;
        }
        /// <summary>
        /// 实例化统计分布
        /// </summary>
        /// <param name="values">已按升序排列的序列</param>
        /// <param name="maxModes">众数序列最大能存储的数量</param>
        public SampleStatistics(double[] values, int maxModes = 3)
        {
            this.Initialize(values, maxModes);
        }
        /// <summary>
        /// 实例化统计分布
        /// </summary>
        /// <param name="values">已按升序排列的序列</param>
        /// <param name="maxModes">众数序列最大能存储的数量</param>
        public SampleStatistics(System.Collections.Generic.List<double> values, int maxModes = 3)
        {
            this.Initialize(values.ToArray(), maxModes);
        }
        /// <summary>
        /// 计算统计分布
        /// </summary>
        /// <param name="values">已按升序排列的序列</param>
        /// <param name="maxModes">众数序列最大能存储的数量</param>
        private void Initialize(double[] values, int maxModes = 3)
        {
            this.SampleSize = values.Length;
            // With no values every statistic keeps its default and ModeList stays empty, so
            // LastMode returns NaN.
            if (this.SampleSize == 0) return; //没有样本
            // Minimum and maximum are taken from the two ends, which relies on ascending input.
            this.MinimumValue = values[0];
            this.MaximumValue = values[this.SampleSize - 1];
            this.RangeValue = this.MaximumValue - this.MinimumValue;
            // Quantile interpolates between neighbours. For {1,2,3,4}, the median sits at position
            // 1.5 and gives 2.5, Q1 sits at 0.75 and gives 1.75, and Q3 sits at 2.25 and gives
            // 3.25.
            this.MedianValue = SampleStatistics.Quantile(values, 0.5);
            this.Q1Value = SampleStatistics.Quantile(values, 0.25);
            this.Q2Value = this.MedianValue;
            this.Q3Value = SampleStatistics.Quantile(values, 0.75);
            this.IqrValue = this.Q3Value - this.Q1Value;
            //计算统计量
            System.Collections.Generic.Dictionary<double, int> d = new System.Collections.Generic.Dictionary<double, int>();
            double previous = double.MinValue;
            double cubeSum = 0.0;
            double fourthSum = 0.0;
            for (int index = 0; index < this.SampleSize; ++index)
            {
                double value = values[index];
                this.AllIntegers = this.AllIntegers && NumericHelpers.IsWhole(value);
                this.SumValue += value;
                // Counts runs of equal adjacent values. A value that reappears after a different
                // one resets its count to 1, so the counts hold only for sorted input.
                if (index == 0 || value != previous)
                    d[value] = 1;
                else
                    d[value] += 1;
                previous = value;
            }
            List<KeyValuePair<double, int>> list = d.ToList<KeyValuePair<double, int>>();
            // Sorts by count, highest first. ModeValue is the top count, and ModeList takes keys
            // tied at that count, in sorted-list order, up to maxModes; List.Sort is unstable, so
            // ties are not kept in key order. For example, {1,2,2,3,3} gives ModeValue 2 and modes
            // 2 and 3.
            list.Sort((p, q) => q.Value.CompareTo(p.Value));
            this.ModeValue = list[0].Value;
            foreach (KeyValuePair<double, int> keyValuePair in list)
            {
                if (keyValuePair.Value == this.ModeValue)
                {
                    if (this.ModeList.Count < maxModes)
                        this.ModeList.Add(keyValuePair.Key);
                    else
                        break;
                }
                else
                    break;
            }
            this.MeanValue = this.SumValue / (double)this.SampleSize;
            this.VarianceValue = 0.0;
            this.MeanDeviationValue = 0.0;
            for (int index = 0; index < this.SampleSize; ++index)
            {
                double value = values[index];
                // The second pass sums deviations from the mean raised to the second, third and
                // fourth powers, plus their absolute values.
                cubeSum += Math.Pow(value - this.MeanValue, 3.0);
                fourthSum += Math.Pow(value - this.MeanValue, 4.0);
                this.VarianceValue += Math.Pow(value - this.MeanValue, 2.0);
                this.MeanDeviationValue += Math.Abs(value - this.MeanValue);
            }
            double thirdMoment = cubeSum / (double)this.SampleSize;
            double fourthMoment = fourthSum / (double)this.SampleSize;
            // Sample variance divides by n−1 and population variance by n; with a single value the
            // n−1 division is 0.0/0, which gives NaN.
            this.SampleVarianceValue = this.VarianceValue / (double)(this.SampleSize - 1);
            this.VarianceValue /= (double)this.SampleSize;
            this.StdDevValue = Math.Sqrt(this.VarianceValue);
            this.MeanDeviationValue /= (double)this.SampleSize;
            // The coefficient of variation is a percentage; with a mean of 0 the double division
            // gives infinity or NaN.
            this.CoeffVariationValue = this.StdDevValue * 100.0 / this.MeanValue;
            // Skewness and kurtosis divide the population moments by powers of the population
            // standard deviation; excess kurtosis subtracts 3, the kurtosis of a normal
            // distribution.
            this.SkewnessValue = thirdMoment / Math.Pow(this.StdDevValue, 3.0);
            this.KurtosisValue = fourthMoment / Math.Pow(this.StdDevValue, 4.0);
            this.ExcessKurtosisValue = this.KurtosisValue - 3.0;
            // Integer samples keep the exactly counted modes.
            if (this.AllIntegers) return;
            //非整数序列按直方图估计众数
            this.ModeList.Clear();
            // Sturges' rule, 1 + floor(log2 n); for example, n = 20 gives 1 + 4 = 5 bins.
            int binCount = 1 + (int)Math.Log((double)values.Count(), 2.0);
            Tuple<double, int> tuple = SampleStatistics.HistogramMode(new Histogram(values, binCount, BinningMethod.EqualWidth));
            this.ModeList.Add(tuple.Item1);
            // ModeValue becomes the peak bin's frequency, truncated to an int.
            this.ModeValue = tuple.Item2;
        }
        /// <summary>
        /// 计算无偏样本标准差
        /// </summary>
        /// <param name="values">样本</param>
        /// <returns>无偏标准差</returns>
        /// <exception cref="T:System.ArgumentException">向量个数比2还少</exception>
        public static double SampleStandardDeviation(double[] values)
        {
            if (values == null || values.Length < 2)
                throw new ArgumentException(StringTable.udq());
            // Two-pass standard deviation with the n−1 divisor. For {2,4,4,4,5,5,7,9} the mean is
            // 5 and the squared deviations sum to 32, giving sqrt(32/7) ≈ 2.138.
            double mean = values.Average();
            return Math.Sqrt(values.Sum(value => (value - mean) * (value - mean)) / (double)(values.Length - 1));
        }
        /// <summary>
        /// 计算标准差
        /// </summary>
        /// <param name="values">样本</param>
        /// <returns>标准差</returns>
        /// <exception cref="T:System.ArgumentException">向量个数比2还少</exception>
        public static double PopulationStandardDeviation(double[] values)
        {
            if (values == null || values.Length < 2)
                throw new ArgumentException(StringTable.udq());
            // Same sum divided by n, so the sample above gives sqrt(32/8) = 2; fewer than two
            // values are still rejected.
            double mean = values.Average();
            return Math.Sqrt(values.Sum(value => (value - mean) * (value - mean)) / (double)values.Length);
        }
        /// <summary>
        /// 按概率计算样本的分位数
        /// </summary>
        /// <param name="values">已排序的样本</param>
        /// <param name="probability">概率</param>
        /// <returns>分位数</returns>
        public static double Quantile(double[] values, double probability)
        {
            // Linear interpolation at position p·(n−1), where p = 0 returns the first element and
            // p = 1 the last. Probabilities outside [0,1], or an empty array, index past the array
            // and throw IndexOutOfRangeException.
            double d = probability * (double)(values.Length - 1);
            int index1 = (int)Math.Floor(d);
            int index2 = (int)Math.Ceiling(d);
            double x1 = values[index1];
            double x2 = values[index2];
            return x1 + (x2 - x1) * (d - (double)index1);
        }
        /// <summary>
        /// 获取主要的统计值
        /// </summary>
        public Dictionary<string, double> ToDictionary()
        {
            // Keys come from StringTable. Modes()[0] needs at least one mode, which exists when
            // the sample was non-empty and maxModes is positive.
            return new Dictionary<string, double>()
      {
        [StringTable.szc()] = this.Mean(),
        [StringTable.szg()] = this.Median(),
        [StringTable.szp()] = this.Modes()[0],
        [StringTable.szv()] = this.Variance(),
        [StringTable.udr()] = this.Skewness(),
        [StringTable.uds()] = this.ExcessKurtosis()
      };
        }
        /// <summary>
        /// 由直方图估计众数
        /// </summary>
        /// <param name="histogram">直方图存储的数据</param>
        /// <returns>估计的众数+最大频数</returns>
        public static Tuple<double, int> HistogramMode(Histogram histogram)
        {
            HistogramBin[] bins = histogram.Bins();
            List<HistogramBin> list = bins.ToList<HistogramBin>();
            // A copy is sorted by frequency, highest first, and IndexOf then finds the peak's
            // position in the original order by reference.
            list.Sort((p, q) => q.Frequency().CompareTo(p.Frequency()));
            HistogramBin peak = list[0];
            int index = Array.IndexOf(bins, peak);
            double peakFrequency = peak.Frequency();
            double previousFrequency = 0.0;
            double nextFrequency = 0.0;
            if (index > 0)
                previousFrequency = bins[index - 1].Frequency();
            if (index < bins.Length - 1)
                nextFrequency = bins[index + 1].Frequency();
            // Interpolates the mode inside the peak bin as L + (f − f₋)·w / (2f − f₋ − f₊), with a
            // missing neighbour counted as 0. For example, bin [10,12) with frequency 8 and
            // neighbours 2 and 4 gives 10 + 6·2/10 = 11.2.
            return new Tuple<double, int>(peak.LowerBound() + (peakFrequency - previousFrequency) * peak.Width() / (2.0 * peakFrequency - previousFrequency - nextFrequency), (int)peak.Frequency());
        }
        /// <summary>
        /// 计算三均值
        /// </summary>
        /// <param name="values">数字序列</param>
        public static double Trimean(double[] values)
        {
            // Computes (Q1 + 2·median + Q3) / 4; for example, {1,2,3,4} gives (1.75 + 5 + 3.25) /
            // 4 = 2.5.
            return (SampleStatistics.Quantile(values, 0.25) + 2.0 * SampleStatistics.Quantile(values, 0.5) + SampleStatistics.Quantile(values, 0.75)) / 4.0;
        }
        /// <summary>
        /// 计算各值与中心统计量的绝对偏差，再对偏差求同一统计量
        /// </summary>
        /// <param name="values">数据</param>
        /// <param name="statistic">计算统计量的方法</param>
        /// <returns>绝对偏差的统计量</returns>
        public static double ComputeDeviationStatistic(double[] values, Func<double[], double> statistic)
        {
            // A single value is returned as it is, not as a zero deviation.
            if (values.Length == 1) return values[0];
            double center = statistic(values);
            List<double> doubleList = new List<double>();
            foreach (double value in values)
                doubleList.Add(Math.Abs(value - center));
            // The deviations are sorted because statistics such as Quantile expect ascending
            // input; the first call receives values as given.
            doubleList.Sort();
            return statistic(doubleList.ToArray());
        }
        /// <summary>
        /// 计算中位数绝对偏差，可作为离群值的依据
        /// </summary>
        /// <see href="http://en.wikipedia.org/wiki/Median_absolute_deviation#Relation_to_standard_deviation" />
        /// <param name="values">输入的数据集</param>
        /// <returns>中位数绝对偏差</returns>
        public static double MedianAbsoluteDeviation(double[] values)
        {
            // For example, {1,2,3,4,100} has median 3; the deviations sort to 0,1,1,2,97, whose
            // median is 1.
            return SampleStatistics.ComputeDeviationStatistic(values, sample => SampleStatistics.Quantile(sample, 0.5));
        }
        /// <summary>
        /// 返回最后一个众数
        /// </summary>
        /// <returns>没有众数时为NaN</returns>
        public double LastMode()
        {
            if (this.Modes().Count == 0) return double.NaN;
            return this.Modes()[this.Modes().Count - 1];
        }
    }
}
