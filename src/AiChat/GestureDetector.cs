/*
 * Turns raw WinForms mouse events into gesture events: press, drag start, drag deltas, release,
 * wheel zoom factor, tap and double tap. ProcessMotion is the single entry point. It keeps the
 * press point, last position and running totals in fields, and moves between idle, pressed and
 * moving states. A release goes through DetectTap, which either raises Tapped at once or, when
 * Enabled is set, arms a one-shot timer so that a second quick tap can become DoubleTapped. The
 * timer leads to FireDelayedTap, which raises the held single tap only if no double tap or new
 * press came first.
 */
using System;
using System.Linq;
using Dialogs;
using System.Drawing;

namespace AiChat
{
    internal class GestureDetector
    {
        /// <summary>
        /// Longest press-to-release time, in milliseconds, that still counts as a tap.
        /// </summary>
        public long TapTimeout = 250;
        /// <summary>
        /// Milliseconds the timer waits after a first tap for a second one.
        /// </summary>
        public long DoubleTapInterval = 150;
        /// <summary>
        /// Farthest distance in pixels between the press and release points for a tap.
        /// </summary>
        public float TapDistance = 10;
        private System.Drawing.Drawing2D.Matrix transform = new System.Drawing.Drawing2D.Matrix();
        private float scale = 1;
        public enum MotionEventAction
        {
            Down = 0,
            Up = 1,
            Move = 2,
            Wheel = 3,
            Leave = 4,
            Enter = 5,
        }
        private const int StateIdle = 0;
        private const int StateMoving = 1;
        private const int StateZooming = 2;
        private const int StatePressed = 3;
        private int state = 0;
        private float pressX = 0;
        private float pressY = 0;
        private long pressTime = 0;
        private int currentX = 0;
        private int currentY = 0;
        private int previousX = 0;
        private int previousY = 0;
        private float lastX = 0;
        private float lastY = 0;
        private float deltaX = 0;
        private float deltaY = 0;
        private float totalX = 0;
        private float totalY = 0;
        private bool dragStarted = false;
        private PointF tapLocation;
        /// <summary>
        /// Set by a first tap while Enabled, and cleared by a second tap, a failed tap,
        /// FireDelayedTap or Reset.
        /// </summary>
        private bool waitingForDoubleTap = false;
        private bool enabled = false;
        public float PressX { get { return pressX; } }
        public float PressY { get { return pressY; } }
        public int CurrentX { get { return currentX; } }
        public int CurrentY { get { return currentY; } }
        public int PreviousX { get { return previousX; } }
        public int PreviousY { get { return previousY; } }
        public float LastX { get { return lastX; } }
        public float LastY { get { return lastY; } }
        public float DeltaX { get { return deltaX; } }
        public float DeltaY { get { return deltaY; } }
        public float TotalX { get { return totalX; } }
        public float TotalY { get { return totalY; } }
        public PointF TapLocation { get { return tapLocation; } }
        /// <summary>
        /// ToFileTime counts 100-nanosecond ticks, so dividing by 10000 gives milliseconds:
        /// 2,500,000 ticks is 250 ms.
        /// </summary>
        public long PressDuration { get { return (DateTime.Now.ToFileTime() - pressTime) / 10000; } }
        public bool Enabled { get { return enabled; } set { enabled = value; } }
        System.Timers.Timer timer;
        private System.Threading.SynchronizationContext tapContext;
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is one-shot. It raises Elapsed on a thread-pool thread, so the delayed tap
            // is posted back to the context that started the timer when one is available.
            timer.Stop();
            var context = tapContext;
            if (context != null) context.Post(_ => FireDelayedTap(), null);
            else FireDelayedTap();
        }
        public event Action<float, float> Dragged;
        public event Action<float, float> Tapped;
        public event Action<float, float> DoubleTapped;
        public event Action<float, float> Released;
        public event Action<float, float> Pressed;
        public event Action<float, float> DragStarted;
        public event Action<float, float, float> WheelScrolled;
        public GestureDetector()
        {
            timer = new System.Timers.Timer();
            timer.Elapsed += OnTimerElapsed;
        }
        /// <summary>
        /// Returns false only for a move while idle, that is, pointer motion with no press in
        /// progress.
        /// </summary>
        public bool ProcessMotion(System.Windows.Forms.MouseEventArgs e, MotionEventAction action)
        {
            previousX = currentX;
            previousY = currentY;
            currentX = e.X;
            currentY = e.Y;
            switch (action)
            {
                case MotionEventAction.Down:
                    // Pressed and the press timestamp belong only to a press that starts from
                    // idle; a Down while already pressed or moving just moves the press point.
                    int previousState = state;
                    state = StatePressed;
                    lastX = e.X;
                    lastY = e.Y;
                    pressX = lastX;
                    pressY = lastY;
                    if (previousState == StateIdle)
                    {
                        pressTime = DateTime.Now.ToFileTime();
                        Pressed?.Invoke(lastX, lastY);
                    }
                    break;
                case MotionEventAction.Up:
                    state = StateIdle;
                    lastX = 0;
                    lastX = 0;
                    deltaX = 0;
                    deltaY = 0;
                    dragStarted = false;
                    // DetectTap must run before pressX, pressY and pressTime are cleared, because
                    // it measures distance and time from the press.
                    DetectTap(e.X, e.Y);
                    pressX = 0;
                    pressY = 0;
                    break;
                case MotionEventAction.Move:
                    if (state == StateIdle) return false;
                    state = StateMoving;
                    deltaX = e.X - lastX;
                    deltaY = e.Y - lastY;
                    break;
                case MotionEventAction.Wheel:
                    // A delta of 120 on a 1920-pixel working area gives 1 + 120/1920 = 1.0625, and
                    // -120 gives 0.9375. It returns before the shared state handling, so wheel
                    // input leaves drag state untouched.
                    float delta = e.Delta;
                    int screenWidth = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
                    float factor = 1 + delta / screenWidth;
                    WheelScrolled?.Invoke(factor, e.X, e.Y);
                    return true;
                default:
                    break;
            }
            if (state == StateMoving)
            {
                totalX += deltaX;
                totalY += deltaY;
                // The threshold tests the previous position against the press point. Pressing at
                // (100,100) and moving to (103,100) gives 0, so nothing is raised; a next move to
                // (104,100) gives 3 > 2 and raises DragStarted and Dragged(1, 0).
                if (Math.Sqrt(Math.Pow(lastX - pressX, 2) + Math.Pow(lastY - pressY, 2)) > 2)
                {
                    if (!dragStarted)
                    {
                        dragStarted = true;
                        DragStarted?.Invoke(e.X, e.Y);
                    }
                    transform.Translate(deltaX, deltaY, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                    Dragged?.Invoke(deltaX, deltaY);
                }
                lastX = e.X;
                lastY = e.Y;
            }
            // Reached only after Up, since Move returns earlier when idle; totals and press time
            // are cleared for the next gesture.
            if (state == StateIdle)
            {
                Released?.Invoke(e.X, e.Y);
                totalX = 0;
                totalY = 0;
                pressTime = 0;
            }
            return true;
        }
        private void DetectTap(float x, float y)
        {
            double distance = Math.Sqrt(Math.Pow(x - pressX, 2) + Math.Pow(y - pressY, 2));
            long elapsed = (DateTime.Now.ToFileTime() - pressTime) / 10000;
            tapLocation = new PointF(x, y);
            // A release that fails either limit cancels any pending double tap, so a drag between
            // two clicks does not pair them.
            if (distance <= TapDistance && elapsed <= TapTimeout)
            {
                if (!Enabled)
                {
                    Tapped?.Invoke(x, y);
                }
                else
                {
                    // The timer still elapses after a double tap, but FireDelayedTap then finds
                    // the flag cleared and raises nothing.
                    if (waitingForDoubleTap)
                    {
                        waitingForDoubleTap = false;
                        DoubleTapped?.Invoke(x, y);
                    }
                    else
                    {
                        if (!waitingForDoubleTap)
                        {
                            waitingForDoubleTap = true;
                            // The context that is current at the first tap is where OnTimerElapsed
                            // posts the delayed tap.
                            tapContext = System.Threading.SynchronizationContext.Current;
                            timer.Interval = DoubleTapInterval;
                            timer.Start();
                        }
                    }
                }
            }
            else
            {
                waitingForDoubleTap = false;
            }
        }
        private void FireDelayedTap()
        {
            // Either a double tap consumed the first tap or a new press is under way; the held tap
            // is dropped.
            if (!waitingForDoubleTap) return;
            if (state != StateIdle) return;
            waitingForDoubleTap = false;
            Tapped?.Invoke(tapLocation.X, tapLocation.Y);
        }
        public void Reset()
        {
            // Leaves press state and the armed timer alone; an elapse afterwards raises nothing
            // because the flag is cleared.
            scale = 1;
            totalX = 0; totalY = 0;
            transform = new System.Drawing.Drawing2D.Matrix();
            waitingForDoubleTap = false;
        }
    }
}
