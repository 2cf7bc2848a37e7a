/*
 * Evaluates a cubic Bézier whose endpoints are fixed at (0,0) and (1,1), with the two inner
 * control points taken from the array as x1, y1, x2, y2. It supplies the points EasingCurve stores
 * in its lookup table. Copy rebuilds the table using the original's sample count, step and value
 * range.
 */
using AiChat;

namespace App.Charts.Bars
{
    /// <summary>
    /// 三次贝塞尔缓动
    /// </summary>
    internal class CubicBezierEasing : EasingCurve
    {
        /// <summary>
        /// 三次贝塞尔缓动
        /// </summary>
        /// <param name="controlPoints">两个控制点的X、Y</param>
        public CubicBezierEasing(float[] controlPoints) : base(controlPoints)
        {
        }
        /// <summary>
        /// 参数化计算
        /// </summary>
        /// <param name="t">参数值</param>
        /// <returns>X和Y</returns>
        public override float[] SamplePoint(float t)
        {
            float rest = 1f - t;
            float[] first = new float[] { ControlPoints[0], ControlPoints[1] };
            float[] second = new float[] { ControlPoints[2], ControlPoints[3] };
            // Bernstein form in which P0 = (0,0) drops out and P3 = (1,1) contributes t³. For
            // control values 0.42, 0, 0.58, 1 at t = 0.5: x = 0.375·0.42 + 0.375·0.58 + 0.125 =
            // 0.5.
            float pointX = 3f * rest * rest * t * first[0] + 3f * rest * t * t * second[0] + t * t * t;
            float pointY = 3f * rest * rest * t * first[1] + 3f * rest * t * t * second[1] + t * t * t;
            return new float[]
      {
        pointX,
        pointY
      };
        }
        /// <summary>
        /// 创建相同的缓动
        /// </summary>
        /// <returns>相同的缓动</returns>
        public override EasingCurve Copy()
        {
            // The new instance receives the same ControlPoints array reference as the original.
            CubicBezierEasing copy = new CubicBezierEasing(ControlPoints);
            copy.Precompute(SampleCount, StepSize, StartValue, EndValue);
            return copy;
        }
    }
}
