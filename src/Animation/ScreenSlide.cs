/*
 * Moves a control from startPoint to endPoint with a WinForms timer that calls a SlideStyle's Move
 * on each tick. ScreenSlide owns the timing: an optional one-time delay, then a tick every
 * INTERVAL ms for TOTAL_TIME / INTERVAL ticks, while the style works out positions. Stop snaps the
 * control to endPoint, releases the timer, resets the style and raises the done handler; after
 * that, Pause and Continue do nothing.
 */
using System;
using System.Windows.Forms;
using Animation;
using System.Drawing;

namespace Animation
{
    public class ScreenSlide
    {
        private Control animationContainer;
        private EventHandler doneEventHandler;
        private SlideStyle style;
        private Point startPoint;
        private Point endPoint;
        private Timer timer;

        private const int INTERVAL = 20; //20 ms
        public int TOTAL_TIME = 300; //300 ms
        public int DELAY_TIME = 0 ; //delay before the sliding

        private int lastIteration;
        private int maxIteration;
        private bool stopped = false;

        public bool HasStopped
        {
            get { return stopped; }
        }

        public ScreenSlide(Control animationContainer, Point startPoint, Point endPoint, SlideStyle style, EventHandler doneEventHandler = null)
        {
            this.animationContainer = animationContainer;
            this.doneEventHandler = doneEventHandler;
            this.style = style;
            this.startPoint = startPoint;
            this.endPoint = endPoint;

            this.timer = new Timer();
            this.timer.Tick += this.Timer_Tick;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The first tick after a delay switches to the normal interval and clears DELAY_TIME,
            // so the delay applies only once.
            if (DELAY_TIME > 0)
            {
                timer.Interval = INTERVAL;
                DELAY_TIME = 0;
            }

            lastIteration++;
            // Disabling and re-enabling restarts the timer's count, so the next tick comes one
            // interval after Move finishes.
            timer.Enabled = false;
            style.Move();
            timer.Enabled = true;

            if (lastIteration >= maxIteration)
                Stop();
        }

        public void Start()
        {
            timer.Interval = DELAY_TIME > 0 ? DELAY_TIME : INTERVAL;

            animationContainer.Left = startPoint.X;
            animationContainer.Top = startPoint.Y;

            float diff = SlideStyle.EuclideanDistance(startPoint, endPoint);
            // Equal points end at once, still raising the done handler, without starting the
            // style.
            if (diff == 0)
            {
                Stop();
                return;
            }

            // 300 / 20 gives 15 ticks; integer division drops any remainder of TOTAL_TIME.
            maxIteration = TOTAL_TIME / INTERVAL;
            style.Start(animationContainer, startPoint, endPoint, maxIteration, INTERVAL, TOTAL_TIME);
            timer.Enabled = true;
        }

        public void Stop()
        {
            // A null timer means Stop already ran, so repeated calls do nothing.
            if (timer == null) return;
            animationContainer.Left = endPoint.X;
            animationContainer.Top = endPoint.Y;

            timer.Enabled = false;
            timer.Dispose();
            timer = null;
            lastIteration = 0;
            style.Refresh();

            if (doneEventHandler != null)
                doneEventHandler.Invoke(animationContainer, null);

            GC.Collect();
            GC.WaitForPendingFinalizers();

            stopped = true;
        }

        public void Pause()
        {
            if (timer == null)  return;
            timer.Enabled = false;
        }

        public void Continue()
        {
            if (timer == null) return;
            timer.Enabled = true;
        }
    }
}
