/*
 * Evaluates a quadratic Bézier running from (0,0) through one control point (ControlPoints[0],
 * ControlPoints[1]) to (1,1), giving EasingCurve the points for its lookup table. Copy rebuilds
 * the table with the same settings.
 */
using AiChat;

namespace App.Charts.Bars
{
    /// <summary>
    /// 二次贝塞尔缓动
    /// </summary>
    internal class QuadraticBezierEasing : EasingCurve
    {
        /// <summary>
        /// 二次贝塞尔缓动
        /// </summary>
        /// <param name="controlPoints">控制点列表</param>
        public QuadraticBezierEasing(float[] controlPoints) : base(controlPoints)
        {
        }
        /// <summary>
        /// 参数化计算
        /// </summary>
        /// <see href="http://en.wikipedia.org/wiki/B%C3%A9zier_curve" />参考网站
        /// <param name="t">参数值</param>
        /// <returns>X和Y</returns>
        public override float[] SamplePoint(float t)
        {
            float rest = 1f - t;
            // The P0 term vanishes and P2 = (1,1) contributes t². For control (0.5, 0) at t = 0.5:
            // x = 0.5·0.5 + 0.25 = 0.5, and y = 0.25.
            float pointX = 2f * rest * t * this.ControlPoints[0] + t * t;
            float pointY = 2f * rest * t * ControlPoints[1] + t * t;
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
            // The copy shares the control point array with the original, then rebuilds its table
            // with the same sample count, step and range.
            QuadraticBezierEasing copy = new QuadraticBezierEasing(ControlPoints);
            copy.Precompute(SampleCount, StepSize, StartValue, EndValue);
            return copy;
        }
    }
}
