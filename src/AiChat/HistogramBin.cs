/*
 * Holds one histogram bin: a lower edge, an upper edge and a frequency, all fixed at construction,
 * with Width derived as upper minus lower. Frequency is a double so that equal-count binning can
 * store fractional shares.
 */
namespace AiChat
{
    internal class HistogramBin
    {
        /// <summary>
        /// 下界
        /// </summary>
        private double lower;
        /// <summary>
        /// 上界
        /// </summary>
        private double upper;
        /// <summary>
        /// 频数
        /// </summary>
        private double frequency;
        public double LowerBound()
        {
            return this.lower;
        }
        public double UpperBound()
        {
            return this.upper;
        }
        public double Frequency()
        {
            return this.frequency;
        }
        public double Width()
        {
            return this.upper - this.lower;
        }
        /// <summary>
        /// 数值直方柱的逻辑封装实例化
        /// </summary>
        /// <param name="lower">下界</param>
        /// <param name="upper">上界</param>
        /// <param name="frequency">频数</param>
        public HistogramBin(double lower, double upper, double frequency)
        {
            this.lower = lower;
            this.upper = upper;
            this.frequency = frequency;
        }
    }
}
