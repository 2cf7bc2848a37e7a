/*
 * Holds the shared state for image transitions shown in a PictureBox: the outgoing and incoming
 * images, a step counter, and an elapsed time that grows by a fixed amount on each step. A
 * subclass calls Initialize once and then Advance repeatedly until IsFinished is true, and it
 * turns Elapsed into a position through DistanceAtTime. The static helpers model motion that slows
 * to rest. The velocity and acceleration they return make the distance reach its target exactly at
 * the given time.
 */
using System;
using System.Drawing;

namespace App.Controls
{
    public class AnimationBase
    {
        public enum SlidePath
        {
            Vertical,
            Horizontal,
            Diagonal
        }

        protected System.Windows.Forms.PictureBox Picture = null;
        protected Image FromImage = null;
        protected Image ToImage = null;
        protected int TotalSteps;
        protected int CurrentStep;
        protected int Duration;
        protected int Elapsed;
        protected int StepAmount;
        protected Image Frame = null;
        protected int Direction;
        /// <summary>
        /// Zero counts as forward, so Direction is only ever -1 or 1, and subclasses can multiply
        /// offsets by it.
        /// </summary>
        public void SetDirection(int direction)
        {
            Direction = direction < 0 ? -1 : 1; // Choose a value according to its sign
        }
        public AnimationBase(int direction)
        {
            SetDirection(direction);
        }
        public virtual void Initialize(System.Windows.Forms.PictureBox picture, Image fromImage, Image toImage, int totalSteps, int stepAmount, int duration)
        {
            Picture = picture;
            FromImage = fromImage;
            ToImage = toImage;
            TotalSteps = totalSteps;
            StepAmount = stepAmount;
            Duration = duration;
            Elapsed = 0;
            CurrentStep = 0;
        }
        public bool IsFinished()
        {
            return (CurrentStep >= TotalSteps);
        }
        public virtual void Advance()
        {
            // Once the step count is reached, further calls change nothing, so Elapsed stops at
            // TotalSteps * StepAmount.
            if (this.IsFinished()) return;
            CurrentStep++;
            Elapsed += StepAmount;
        }

        /// <summary>
        /// Paired with VelocityFromDistance, this gives a uniform slowdown that stops after the
        /// distance. Example: distance 100 over 500 ms is t = 0.5 s, so acceleration is -800 and
        /// velocity is 400.
        /// </summary>
        public static double AccelerationFromDistance(double distance, double time, bool inMilliseconds = true)
        {
            if (inMilliseconds) time /= 1000.0;
            return -2.0 * distance / Math.Pow(time, 2);
        }
        public static double VelocityFromDistance(double distance, double time, bool inMilliseconds = true)
        {
            if (inMilliseconds) time /= 1000.0;
            return 2.0 * distance / time;
        }
        public static double DistanceAtTime(double velocity, double acceleration, double time, bool inMilliseconds = true)
        {
            if (inMilliseconds) time /= 1000.0;
            // With the example values, t = 0.25 gives 100 - 25 = 75 and t = 0.5 gives exactly 100.
            // Max only stops results from going below zero. It does not cap values at the target
            // distance.
            return Math.Max(0, velocity * time + 0.5 * acceleration * time * time);
        }

        /// <summary>
        /// Rewinds the counters so Advance can run the transition again with the same images.
        /// </summary>
        public void Reset()
        {
            Elapsed = 0;
            CurrentStep = 0;
            if (Frame != null) Frame.Dispose();
        }

        /// <summary>
        /// Relies on Initialize having set Picture.
        /// </summary>
        protected void DisposePicture()
        {
            if (Picture.Image != null)
            {
                Picture.Image.Dispose();
            }
        }
        protected void DisposeBackground()
        {
            if (Picture.BackgroundImage != null)
            {
                Picture.BackgroundImage.Dispose();
            }
        }
    }
}
