using AiChat;

namespace App.Charts.Bars
{
    /// <summary>
    /// 线性缓动
    /// </summary>
    internal class LinearEasing : EasingCurve
    {
        /// <summary>
        /// 线性缓动
        /// </summary>
        /// <param name="controlPoints">控制点列表</param>
        public LinearEasing(float[] controlPoints) : base(controlPoints)
        {
        }
        /// <summary>
        /// 参数化计算
        /// </summary>
        /// <param name="t">参数值</param>
        /// <returns>X和Y</returns>
        public override float[] SamplePoint(float t)
        {
            // Identity map: x and y both equal t, so the table gives a straight-line progression.
            return new float[2]
            {
        t,
        t
            };
        }
        /// <summary>
        /// 创建相同的缓动
        /// </summary>
        /// <returns>相同的缓动</returns>
        public override EasingCurve Copy()
        {
            // Copies the precomputed range settings too, so the copy's lookup table matches this
            // one.
            LinearEasing copy = new LinearEasing(ControlPoints);
            copy.Precompute(SampleCount, StepSize, StartValue, EndValue);
            return copy;
        }
    }
}
