/*
 * Maps an integer position to an eased value by sampling a parametric curve once into a lookup
 * table and then reading from that table. A subclass supplies SamplePoint, which turns a parameter
 * t in [0,1] into an (x, y) pair. Precompute walks t in sampleCount steps, scales x to an integer
 * key snapped to StepSize, and stores y blended between StartValue and EndValue. ValueAt snaps and
 * clamps its argument the same way, then walks down to the nearest stored key. The constructor
 * calls Precompute, so the subclass's SamplePoint runs before the subclass constructor body; the
 * static factories build cubic Bézier presets.
 */
using App.Charts.Bars;
using System;
using System.Collections.Generic;

namespace AiChat
{
    /// <summary>
    /// 缓动
    /// </summary>
    internal abstract class EasingCurve
    {
        /// <summary>
        /// 默认采样数量
        /// </summary>
        protected int DefaultSampleCount = 1000;
        /// <summary>
        /// 控制点列表
        /// </summary>
        protected float[] ControlPoints;
        //缓动公式相关存储

        #region
        /// <summary>
        /// 当前的缓动值的序列集合
        /// </summary>
        protected Dictionary<int, float> LookupTable;
        /// <summary>
        /// 采样范围
        /// </summary>
        protected int SampleCount = 1;
        /// <summary>
        /// 步长
        /// </summary>
        protected int StepSize = 1;
        /// <summary>
        /// 序列最大键
        /// </summary>
        protected int MaxKey = 1000;
        /// <summary>
        /// 序列最小键
        /// </summary>
        protected int MinKey = 10000000;
        /// <summary>
        /// 缓动域最小值
        /// </summary>
        protected float StartValue;
        /// <summary>
        /// 缓动域最大值
        /// </summary>
        protected float EndValue;
        #endregion

        /// <summary>
        /// 参数化计算
        /// </summary>
        /// <param name="t">参数值</param>
        /// <returns>X和Y</returns>
        public abstract float[] SamplePoint(float t);
        /// <summary>
        /// 创建相同的缓动
        /// </summary>
        /// <returns>相同的缓动</returns>
        public abstract EasingCurve Copy();

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="controlPoints">控制点列表</param>
        public EasingCurve(float[] controlPoints)
        {
            // ControlPoints must be assigned before the Precompute call below, because Precompute
            // calls the overridden SamplePoint, which reads it while the subclass constructor has
            // not yet run.
            this.ControlPoints = controlPoints;
            this.LookupTable = new Dictionary<int, float>();
            // Builds the default table: keys from 0 to 1000 on a step of 1, with values blended
            // between 0 and 1.
            this.Precompute(1000, 1, 0.0f, 1f);
        }
        /// <summary>
        /// 缓动步长
        /// </summary>
        /// <returns>步长</returns>
        public int Step()
        {
            // Every key in the table is a multiple of this value, and ValueAt rounds positions
            // down to it.
            return this.StepSize;
        }
        /// <summary>
        /// 缓动域最小值
        /// </summary>
        /// <returns>最小值</returns>
        public float Start()
        {
            return this.StartValue;
        }
        /// <summary>
        /// 缓动域最大值
        /// </summary>
        /// <returns>最大值</returns>
        public float End()
        {
            return this.EndValue;
        }
        /// <summary>
        /// 创建新的区间的缓动序列集合（最理想的状态下缓动集合应全部映射为0-1的浮点数）
        /// </summary>
        /// <param name="sampleCount">正整数范围</param>
        /// <param name="stepSize">步长</param>
        /// <param name="startValue">最小值（0-1）</param>
        /// <param name="endValue">最大值（0-1）</param>
        public void Precompute(int sampleCount = 1000, int stepSize = 1, float startValue = 0.0f, float endValue = 1f)
        {
            this.StartValue = startValue;
            this.EndValue = endValue;
            this.SampleCount = sampleCount;
            this.StepSize = stepSize;
            this.LookupTable = new Dictionary<int, float>();
            // MaxKey and MinKey are reset to opposite extremes so that the first stored key sets
            // both.
            this.MaxKey = 0;
            this.MinKey = int.MaxValue;
            // Runs sampleCount + 1 times so that t reaches both 0 and exactly 1. With a
            // sampleCount of zero, t is 0f/0f, which is NaN.
            for (int index = 0; index <= sampleCount; ++index)
            {
                float t = (float)index / (float)sampleCount;
                float[] point = this.SamplePoint(t);
                // x is scaled to the integer range and truncated toward zero; for example, x =
                // 0.4567 with sampleCount 1000 gives key 456.
                int key = (int)(point[0] * sampleCount);
                // Integer division snaps the key down to a multiple of stepSize, so key 456 with
                // stepSize 10 becomes 450; a stepSize of zero throws DivideByZeroException.
                int stepKey = key / stepSize * stepSize;
                // When several samples land on the same snapped key, only the first one (smallest
                // t) is kept.
                if (!this.LookupTable.ContainsKey(stepKey))
                {
                    float progress = point[1];
                    // Linear blend: progress 0 gives startValue and progress 1 gives endValue.
                    // With start 0.2, end 0.8 and progress 0.5 the value is 0.5; progress outside
                    // [0,1] lands outside the range.
                    float value = (1f - progress) * startValue + progress * endValue;
                    this.LookupTable.Add(stepKey, value);
                    this.MaxKey = Math.Max(this.MaxKey, stepKey);
                    this.MinKey = Math.Min(this.MinKey, stepKey);
                }
            }
        }
        /// <summary>
        /// 转换值
        /// </summary>
        /// <param name="position">基于新的范围的值</param>
        /// <returns>线性动画缓动值</returns>
        public float ValueAt(int position)
        {
            // Snaps the position onto the same step grid used by Precompute; for example, 457 with
            // step 10 becomes 450.
            position = position / this.StepSize * this.StepSize;
            // Clamps into the stored key range, so positions below or above the sampled extent
            // return the values at the ends.
            position = Math.Max(this.MinKey, Math.Min(position, this.MaxKey));
            // Keys between MinKey and MaxKey can be missing when x jumps by more than one step
            // between samples, so this loop steps down to the nearest lower stored key. MinKey is
            // always a stored key on the grid, so the loop stops there at the latest.
            while (!this.LookupTable.ContainsKey(position) && position > this.MinKey)
                position -= this.StepSize;
            return this.LookupTable[position];
        }
        /// <summary>
        /// 标准缓动
        /// </summary>
        /// <returns>标准缓动</returns>
        public static EasingCurve Ease()
        {
            // Each preset passes two control points as x1, y1, x2, y2; the endpoints (0,0) and
            // (1,1) are built into CubicBezierEasing.SamplePoint.
            return new CubicBezierEasing(new float[]
      {
        0.25f,
        0.1f,
        0.25f,
        1f
      });
        }
        /// <summary>
        /// 缓动进入
        /// </summary>
        /// <returns>缓动进入</returns>
        public static EasingCurve EaseIn()
        {
            return new CubicBezierEasing(new float[]
      {
        0.42f,
        0.0f,
        1f,
        1f
      });
        }
        /// <summary>
        /// 强缓动进入
        /// </summary>
        /// <returns>强缓动进入</returns>
        public static EasingCurve EaseInStrong()
        {
            // Both y control values are 0, so y reduces to t³ and stays low until late in the
            // curve.
            return new CubicBezierEasing(new float[]
      {
        0.7f,
        0.0f,
        0.84f,
        0.0f
      });
        }
        /// <summary>
        /// 缓动退出
        /// </summary>
        /// <returns>缓动退出</returns>
        public static EasingCurve EaseOut()
        {
            return new CubicBezierEasing(new float[]
      {
        0.0f,
        0.0f,
        0.58f,
        1f
      });
        }
        /// <summary>
        /// 缓动进入退出
        /// </summary>
        /// <returns>缓动进入退出</returns>
        public static EasingCurve EaseInOut()
        {
            return new CubicBezierEasing(new float[]
      {
        0.42f,
        0.0f,
        0.58f,
        1f
      });
        }
        /// <summary>
        /// 平滑缓动退出
        /// </summary>
        /// <returns>平滑缓动退出</returns>
        public static EasingCurve EaseOutSmooth()
        {
            return new CubicBezierEasing(new float[]
      {
        0.16f,
        1f,
        0.3f,
        1f
      });
        }
        /// <summary>
        /// 强缓动进入退出
        /// </summary>
        /// <returns>强缓动进入退出</returns>
        public static EasingCurve EaseInOutStrong()
        {
            return new CubicBezierEasing(new float[]
      {
        0.76f,
        0.0f,
        0.24f,
        1f
      });
        }
        /// <summary>
        /// 回弹缓动进入退出
        /// </summary>
        /// <returns>回弹缓动进入退出</returns>
        public static EasingCurve EaseInOutBack()
        {
            // Y control values below 0 and above 1 make the eased value dip below StartValue and
            // rise past EndValue.
            return new CubicBezierEasing(new float[]
      {
        0.68f,
        -0.6f,
        0.32f,
        1.6f
      });
        }
        /// <summary>
        /// 过冲缓动进入
        /// </summary>
        /// <returns>过冲缓动进入</returns>
        public static EasingCurve EaseInOvershoot()
        {
            return new CubicBezierEasing(new float[]
      {
        0.99f,
        0.0f,
        0.72f,
        1.6f
      });
        }
    }
}
