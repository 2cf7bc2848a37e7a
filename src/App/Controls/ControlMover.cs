/*
 * Base mover that records a start point, an end point and a step plan for a control, and counts
 * the steps taken. Start places the control at the start point and must come before Step. Step
 * only advances CurrentStep and adds StepSize to Travelled; actually moving the control is left to
 * subclasses. Reset zeroes the counters and motion values, so IsFinished is true until the next
 * Start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
    public class ControlMover
    {
        protected System.Windows.Forms.Control Target;
        protected int TotalSteps;
        protected int CurrentStep;
        protected int StepSize;
        protected int Travelled;
        protected int Duration;
        protected double Distance;
        protected double Acceleration;
        protected double Velocity;
        protected System.Drawing.Point Start2;
        protected System.Drawing.Point End;
        protected Point Current;
        public ControlMover()
        {
        }

        public virtual void Start(System.Windows.Forms.Control target, System.Drawing.Point start, System.Drawing.Point end, int totalSteps, int stepSize, int duration)
        {
            Target = target;
            Start2 = start;
            End = end;
            TotalSteps = totalSteps;
            CurrentStep = 0;
            StepSize = stepSize;
            Duration = duration;
            Distance = ControlMover.DistanceBetween(start, end);
            Current = start;
            target.Left = start.X;
            target.Top = start.Y;
            Travelled = 0;
        }

        /// <summary>
        /// Euclidean distance; for example, (0,0) to (3,4) gives 5.
        /// </summary>
        public static float DistanceBetween(System.Drawing.Point first, System.Drawing.Point second)
        {
            return (float)Math.Sqrt(Math.Pow(first.X - second.X, 2) + Math.Pow(first.Y - second.Y, 2));
        }

        public virtual void Step()
        {
            if (this.IsFinished()) return;
            CurrentStep++;
            // ControlAnimator passes its 20 ms tick interval as StepSize, so there Travelled holds
            // elapsed milliseconds rather than pixels.
            Travelled += StepSize;
        }
        public void Reset()
        {
            CurrentStep = 0;
            TotalSteps = 0;
            Travelled = 0;
            Acceleration = 0.0;
            Velocity = 0.0;
        }
        public bool IsFinished()
        {
            return CurrentStep >= TotalSteps;
        }
    }
}
