using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace AiChat
{
    /// <summary>
    /// Represents a graph axis. This class is used for creating sliders and defining graph axes.
    /// </summary>
    class AxisScale
    {   
        private const string LabelKey = "label";

        private const string MinKey = "min";

        private const string MaxKey = "max";

        private const string StepKey = "step";

        private string label = App.StringTable.GetString3();

        private float minimum = -2;

        private float maximum = 8;

        private float step = 1;

        /// <summary>
        /// gets or sets the label of the axis. General used for units.
        /// </summary>
        public string Label()
        {
            return label;
        }

        /// <summary>
        /// gets or sets the label of the axis. General used for units.
        /// </summary>
        public void Label(string value)
        {
            label = value;
        }

        /// <summary>
        /// gets or sets the minimum value of the axis
        /// </summary>
        public float Minimum()
        {
            return minimum;
        }

        /// <summary>
        /// gets or sets the minimum value of the axis
        /// </summary>
        public void Minimum(float value)
        {
            minimum = value;
        }

        /// <summary>
        /// gets or sets the maximum value of the axis
        /// </summary>
        public float Maximum()
        {
            return maximum;
        }

        /// <summary>
        /// gets or sets the maximum value of the axis
        /// </summary>
        public void Maximum(float value)
        {
            maximum = value;
        }

        /// <summary>
        /// gets or sets the step size when creating a slider
        /// </summary>
        public float Step()
        {
            return step;
        }

        /// <summary>
        /// gets or sets the step size when creating a slider
        /// </summary>
        public void Step(float value)
        {
            // Zero or negative steps are ignored so the divisions in TickCount and
            // FractionalTickCount keep a positive divisor.
            if (value <= 0) return;
            step = value;
        }

        public const int MaxTickCount = 50;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="label">label, default is empty</param>
        /// <param name="minimum">minimum value, default is -2</param>
        /// <param name="maximum">maximum value, default is 8</param>
        /// <param name="step">step size, default is 1</param>
        public AxisScale(string label = "", float minimum = -2, float maximum = 8, float step = 1)
        {
            this.label = label;
            this.minimum = minimum;
            this.maximum = maximum;
            this.step = step;
        }

        /// <summary>
        /// the number of steps in the axis
        /// </summary>
        public int TickCount()
        {
            // Whole steps, clamped to 1..MaxTickCount. For example, -2..8 with step 1 gives 10,
            // and 0..10 with step 0.1 gives 100, clamped to 50.
            return Math.Min(Math.Max(1, Convert.ToInt32(Math.Floor((maximum - minimum) / step))), MaxTickCount);
        }

        /// <summary>
        /// the number of steps in the axis, including partial steps
        /// </summary>
        public float FractionalTickCount()
        {
            // Same clamp as TickCount, but partial steps are kept. For example, 0..2.5 with step 1
            // gives 2.5.
            return Math.Min(Math.Max(1, (maximum - minimum) / step), MaxTickCount);
        }

        /// <summary>
        /// Copies values from another axis
        /// </summary>
        /// <param name="other">the other axis</param>
        public void CopyFrom(AxisScale other)
        {
            // Only the label goes through its setter. The step is copied straight into the field,
            // so the positive check in Step(float) is not applied here.
            Label(other.Label());
            minimum = other.Minimum();
            maximum = other.Maximum();
            step = other.Step();
        }

        /// <summary>
        /// creates a copy of this axis
        /// </summary>
        public AxisScale Clone()
        {
            return new AxisScale(label, minimum, maximum, step);
        }

        /// <summary>
        /// Creates a simple string representation of this axis
        /// </summary>
        public override string ToString()
        {   
            return String.Format(App.StringTable.uiv(), minimum, step, maximum);
        }

        /// <summary>
        /// Creates a reasonable axis, given a suggested minimum, maximum, and the number of steps desired
        /// </summary>
        /// <param name="min">suggested minimum value</param>
        /// <param name="max">suggested maximum value</param>
        /// <param name="steps">number of steps desired</param>
        /// <param name="alignToStep">whether or not the smallest value should be a multiple of the step size.</param>
        /// <returns>a new axis</returns>
        public static AxisScale CreateNice(float min, float max, float steps = 10, bool alignToStep = true)
        {   
            // Raw interval before rounding. For example, min 0, max 37 and 10 steps give 3.7.
            float interval = (max - min) / steps;

            // Equal min and max would make Log10 of zero below, so a default axis (-2..8, step 1)
            // is returned instead.
            if (interval == 0) return new AxisScale(App.StringTable.GetString3());

            // Splits the interval into a power of ten and a fraction in [1, 10). For example, 3.7
            // gives exponent 0 and fraction 3.7.
            double exponent = Math.Floor(Math.Log10(interval));
            double fraction = interval / Math.Pow(10, exponent);
            
            // Rounds the fraction up to 1, 2, 4, 5 or 10 times the power of ten. For example, 3.7
            // becomes 4, and 0.043 becomes 0.05.
            if (fraction > 5) interval = Convert.ToSingle(10 * Math.Pow(10, exponent));
            else if(fraction > 4) interval = Convert.ToSingle(5 * Math.Pow(10, exponent));
            else if (fraction > 2) interval = Convert.ToSingle(4 * Math.Pow(10, exponent));
            else if (fraction > 1) interval = Convert.ToSingle(2 * Math.Pow(10, exponent));
            else interval = Convert.ToSingle(1 * Math.Pow(10, exponent));

            // Pads one interval below the suggested minimum.
            float lower = min - interval;
            
            // A non-negative lower bound is stepped down by up to two more intervals. The result
            // is kept only if it crosses below zero; otherwise the padded value is restored. For
            // example, min 5 with interval 4 gives 1, then -3, and -3 is kept.
            if (alignToStep && lower >= 0)
            {
                float original = lower;
                for (int i = 0; i < 2; i++)
                {
                    lower -= interval;

                    if (lower < 0) break;
                }
                if (lower > 0) lower = original;
            }

            // Pads one interval above the suggested maximum.
            float upper = max + interval;

            // Lower is floored and upper is rounded, both to multiples of the interval. For
            // example, -3/4 floors to -1, giving -4, and 41/4 rounds to 10, giving 40, which is
            // below max plus one interval.
            lower = Convert.ToSingle(Math.Floor(lower / interval)) * interval;
            upper = Convert.ToSingle(Math.Round(upper / interval)) * interval;

            return new AxisScale(App.StringTable.GetString3(), lower, upper, interval);
        }

        /// <summary>
        /// Converts the axis to a JSON string
        /// </summary>
        public string ToJson()
        {
            // FromJson reads back these same four keys, so a key changed here must change there
            // too.
            return JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                { App.StringTable.uiw(), label },
                { App.StringTable.GetString264(), minimum },
                { App.StringTable.udm(), maximum },
                { App.StringTable.uix(), step }
            });
        }

        /// <summary>
        /// populates the axis from a JSON string
        /// </summary>
        public void FromJson(string json)
        {
            // A missing key throws when indexed. The step read here bypasses the positive check in
            // Step(float).
            Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            
            label = values[App.StringTable.uiw()].ToString();
            minimum = Convert.ToSingle(values[App.StringTable.GetString264()]);
            maximum = Convert.ToSingle(values[App.StringTable.udm()]);
            step = Convert.ToSingle(values[App.StringTable.uix()]);
        }

        /// <summary>
        /// Attempts to zoom the axis by a factor, but keeps the total number of steps below a limit
        /// </summary>
        /// <param name="factor">Zoom factor. Multiplicative</param>
        /// <param name="maxSteps">maximum number of steps</param>
        public void Zoom(float factor, int maxSteps)
        {
            // A factor above 1 narrows the range around its centre, and a factor below 1 widens
            // it. For example, 0..10 with factor 1.2 gives change 1, so the range becomes 1..9.
            float range = maximum - minimum;
            float change = (factor * range - range) / 2;
            maximum -= change;
            minimum += change;

            // The step is halved or doubled once per call, not repeatedly. Because TickCount never
            // exceeds 50, the doubling only happens when maxSteps is below 50.
            int count = TickCount();
            
            if (count < 2) step /= 2;
            if (count > maxSteps) step *= 2;
        }

    }
}
