/*
 * Moves a control from startPoint to endPoint over Duration milliseconds by driving a ControlMover
 * from a WinForms timer. Begin places the control at the start, sets the tick count to Duration /
 * 20, starts the mover and enables the timer. Each tick calls mover.Step, and after totalTicks
 * ticks Finish snaps the control to the end point, disposes the timer, resets the mover and raises
 * completed. FirstInterval lets the first tick wait longer than the 20 ms step. Once Finish has
 * run the timer is null, so Pause and Resume do nothing.
 */
using System;

namespace App.Controls
{
    public class ControlAnimator
    {
        public int Duration = 300;
        public int FirstInterval;
        private System.Windows.Forms.Control control;
        private System.EventHandler completed;
        private ControlMover mover;
        private System.Drawing.Point startPoint;
        private System.Drawing.Point endPoint;
        private System.Windows.Forms.Timer timer;
        private readonly int stepInterval = 20;
        private int tickCount;
        private int totalTicks;
        private bool finished = false;
        public bool IsFinished()
        {
            return this.finished;
        }
        public ControlAnimator(System.Windows.Forms.Control control, System.Drawing.Point startPoint, System.Drawing.Point endPoint, ControlMover mover, System.EventHandler completed = null)
        {
            this.control = control;
            this.completed = completed;
            this.mover = mover;
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            timer = new System.Windows.Forms.Timer();
            timer.Tick += this.OnTimerTick;
        }
        private void OnTimerTick(Object sender, EventArgs e)
        {
            // The longer first delay applies only once. After it, the timer returns to the regular
            // step interval.
            if (FirstInterval > 0)
            {
                timer.Interval = stepInterval;
                FirstInterval = 0;
            }

            tickCount++;
            // Stopping the timer during the step and enabling it again restarts its interval count
            // after the step has finished.
            timer.Enabled = false;
            mover.Step();
            timer.Enabled = true;
            if (tickCount >= totalTicks)
            {
                this.Finish();
            }
        }
        public void Begin()
        {
            timer.Interval = FirstInterval > 0 ? FirstInterval : stepInterval;
            control.Left = startPoint.X;
            control.Top = startPoint.Y;
            // When start and end coincide, the mover is never started, but completed still fires
            // through Finish.
            if (ControlMover.DistanceBetween(startPoint, endPoint) == 0)
            {
                this.Finish();
                return;
            }

            // Integer division: the default 300 ms gives 15 ticks, and 310 ms also gives 15. A
            // Duration under 20 gives 0, so the first tick finishes the animation.
            totalTicks = Duration / stepInterval;
            mover.Start(control, startPoint, endPoint, totalTicks, stepInterval, Duration);
            timer.Enabled = true;
        }
        public void Finish()
        {
            control.Left = endPoint.X;
            control.Top = endPoint.Y;
            timer.Enabled = false;
            timer.Dispose();
            timer = null;
            tickCount = 0;
            mover.Reset(); // reset
            if (completed != null)
            {
                completed.Invoke(control, null);
            }
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            // Set after the completed callback runs, so a handler still sees IsFinished as false.
            finished = true;
        }
        public void Pause()
        {
            if (timer == null) return;
            timer.Enabled = false;
        }
        public void Resume()
        {
            if (timer == null) return;
            timer.Enabled = true;
        }
    }
}
