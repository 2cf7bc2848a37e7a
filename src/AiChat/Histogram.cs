/*
 * Groups a sequence of doubles into bins. Equal-width binning counts how many values fall in each
 * bin, while equal-count binning places edges at quantiles of the sorted values. Fill records the
 * method and dispatches; each fill routine replaces the bins and sets minimum and maximum.
 * MergeSparseBins afterwards folds empty bins into the next nonempty one. The parameterless
 * constructor leaves an empty array, so BinCount is 0 until Fill runs.
 */
using Welnora.Maths;
using System.Collections.Generic;
using System.Linq;

namespace AiChat
{
    internal class Histogram
    {
        private Welnora.Maths.BinningMethod method;
        private double minimum;
        private double maximum;
        private HistogramBin[] bins;
        public Welnora.Maths.BinningMethod Method()
        {
            return this.method;
        }
        public double Minimum()
        {
            return this.minimum;
        }
        public double Maximum()
        {
            return this.maximum;
        }
        public HistogramBin[] Bins()
        {
            return this.bins;
        }
        public int BinCount()
        {
            return this.bins.Length;
        }
        public Histogram()
        {
            this.bins = new HistogramBin[0];
        }
        /// <param name="values">所有的数字</param>
        /// <param name="binCount">直方柱数量</param>
        /// <param name="binningMethod">直方柱值的分配模式</param>
        public Histogram(IEnumerable<double> values, int binCount, Welnora.Maths.BinningMethod binningMethod = Welnora.Maths.BinningMethod.EqualWidth)
        {
            this.Fill(values, binCount, binningMethod);
        }
        /// <param name="values">所有的数字</param>
        /// <param name="binCount">直方柱数量</param>
        /// <param name="binningMethod">直方柱值的分配模式</param>
        public void Fill(IEnumerable<double> values, int binCount, Welnora.Maths.BinningMethod binningMethod)
        {
            this.method = binningMethod;
            if (binningMethod == Welnora.Maths.BinningMethod.EqualWidth)
            {
                this.FillEqualWidth(values, binCount);
            }
            else
            {
                this.FillEqualCount(values, binCount);
            }
        }
        /// <param name="values">所有的数字</param>
        /// <param name="binCount">直方柱数量</param>
        private void FillEqualWidth(IEnumerable<double> values, int binCount)
        {
            int count = values.Count<double>();
            // Bins are capped at the number of values. The sequence is enumerated several times
            // (Count, Min, Max, foreach), and empty input makes Min throw
            // InvalidOperationException.
            binCount = System.Math.Min(binCount, count);
            double min = values.Min<double>();
            double max = values.Max<double>();
            double width = (max - min) / (double)binCount;
            int[] counts = new int[binCount];
            // When all values are equal, the width is 0 and cannot be divided by, so everything
            // goes into the first bin.
            if (width == 0.0)
            {
                counts[0] = count;
            }
            else
            {
                foreach (double value in values)
                {
                    // The maximum value maps to index binCount, so it is clamped into the last
                    // bin. For min 0, max 10 and 5 bins (width 2), value 10 maps to 5 and then 4,
                    // and value 3.9 maps to 1.
                    int index = System.Math.Min(binCount - 1, (int)((value - min) / width));
                    counts[index]++;
                }
            }
            this.bins = new HistogramBin[binCount];
            for (int index = 0; index < binCount; ++index)
            {
                this.bins[index] = new HistogramBin(min + width * (double)index, min + width * (double)(index + 1), (double)counts[index]);
            }
            this.minimum = min;
            this.maximum = max;
        }
        /// <param name="values">所有的数字</param>
        /// <param name="binCount">直方柱数量</param>
        private void FillEqualCount(IEnumerable<double> values, int binCount)
        {
            // A sorted copy is needed because Quantile reads ascending input by position.
            List<double> list = values.ToList<double>();
            list.Sort();
            double[] array = list.ToArray();
            int count = list.Count;
            this.minimum = list[0];
            this.maximum = list[count - 1];
            // Every bin gets the same frequency, count divided by binCount; for example, 10 values
            // in 4 bins gives 2.5 each, so frequencies can be fractional.
            double frequency = (double)count / (double)binCount;
            this.bins = new HistogramBin[binCount];
            this.bins = new HistogramBin[binCount];
            // Edges run from quantile 0 (the minimum) to quantile 1 (the maximum), and each bin's
            // lower edge is the previous bin's upper edge.
            double lower = SampleStatistics.Quantile(array, 0.0);
            for (int index = 0; index < binCount; ++index)
            {
                double upper = SampleStatistics.Quantile(array, (double)(index + 1) / (double)binCount);
                this.bins[index] = new HistogramBin(lower, upper, frequency);
                lower = upper;
            }
        }
        /// <summary>
        /// 合并频数为0的直方柱
        /// </summary>
        public void MergeSparseBins()
        {
            List<HistogramBin> binList = new List<HistogramBin>();
            double lower = 0.0;
            double upper = 0.0;
            // Frequencies accumulate across empty bins. When the running total turns positive, one
            // bin is emitted spanning from the first absorbed lower edge to the current upper
            // edge. Frequencies 3, 0, 0, 2 become two bins holding 3 and 2; trailing empty bins
            // are dropped.
            double frequency = 0.0;
            int index1 = 0;
            foreach (HistogramBin bin in this.bins)
            {
                // Only the first bin's own lower edge is read; later lower edges come from the
                // upper edge of the last emitted bin.
                if (index1 == 0)
                    lower = bin.LowerBound();
                upper = bin.UpperBound();
                frequency += bin.Frequency();
                if (frequency > 0.0)
                {
                    binList.Add(new HistogramBin(lower, upper, frequency));
                    frequency = 0.0;
                    lower = upper;
                }
                ++index1;
            }
            this.bins = binList.ToArray();
        }
    }
}
