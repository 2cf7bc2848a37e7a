/*
 * Animates an SvgPanel's view matrix from a start point toward an end point over a set duration,
 * decelerating to rest while zooming in equal multiplicative steps. RaiseFrame starts the run.
 * Each timer tick then stops the timer, rebuilds the matrix from the one captured at construction,
 * reports progress, renders, and schedules the next tick until the elapsed time reaches the
 * duration. The optional CallbackSet handlers are attached as the frame, progress, finish and
 * dispose events. Cancel marks the run finished, stops the timer, raises the dispose handlers and
 * disposes the timer.
 */
using SkiaSharp;

namespace AiChat
{
    class KineticScroller
    {
        SvgPanel panel;
        SKPoint startPoint, endPoint;
        float targetScale;
        int duration;

        /// <summary>
        /// Milliseconds between frames; the same amount is added to elapsed on each frame.
        /// </summary>
        int interval = 50;
        int frameTotal = 1;
        float scaleStep = 1f;

        float deceleration, initialSpeed, distance;
        /// <summary>
        /// Every frame starts again from this matrix, so translations and scales do not build up
        /// from frame to frame.
        /// </summary>
        SKMatrix startMatrix;

        // Action lifecycle
        System.Timers.Timer timer;
        /// <summary>
        /// Once this is set, ScheduleNextFrame no longer restarts the timer.
        /// </summary>
        bool finished;
        int elapsed, frameCount;

        // Action events
        event System.Action frameHandlers;
        event System.Action finishHandlers;
        event System.Action<int, int> progressHandlers;
        event System.Action disposeHandlers;

        public KineticScroller(SvgPanel panel, SKPoint start, SKPoint end, float scale, int duration, CallbackSet callbacks)
        {
            this.panel = panel;
            startPoint = start;
            endPoint = end;
            targetScale = scale;
            startMatrix = panel.Matrix;
            distance = (float)System.Math.Sqrt(System.Math.Pow(start.X - end.X, 2) + System.Math.Pow(start.Y - end.Y, 2));
            this.duration = duration;

            if (callbacks != null)
            {
                if (callbacks.ShowHandler != null)
                {
                    this.AddFrameHandler(callbacks.ShowHandler);
                }
                if (callbacks.MoveHandler != null)
                {
                    this.AddProgressHandler(callbacks.MoveHandler);
                }

                if (callbacks.HideHandler != null)
                {
                    AddFinishHandler(callbacks.HideHandler);
                }
                if (callbacks.ResetHandler != null)
                {
                    AddDisposeHandler(callbacks.ResetHandler);
                }
            }

            // Example: a distance of 100 over 500 ms gives a speed of 400 per second and a
            // deceleration of -800, so the motion comes to rest exactly at the end point.
            deceleration = Deceleration(distance, duration);
            initialSpeed = InitialSpeed(distance, duration);

            // Example: 500 ms gives 10 frames, and a scale of 2 gives a step of 2^0.1 (about
            // 1.0718), which reaches 2 on frame 10.
            frameTotal = (int)System.Math.Ceiling((float)duration / interval);
            scaleStep = (float)System.Math.Pow(scale, 1f / frameTotal);

            timer = new System.Timers.Timer();
            timer.Elapsed += OnTimerElapsed;
        }

        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first makes each tick run exactly one frame; the next tick comes only from
            // ScheduleNextFrame.
            timer.Stop();
            AdvanceFrame();
        }

        /// <summary>
        /// Must be called once to start the animation. Frame handlers fire only here, not on every
        /// tick.
        /// </summary>
        public void RaiseFrame()
        {
            frameHandlers?.Invoke();
            ScheduleNextFrame();
        }

        private void ScheduleNextFrame()
        {
            if (finished)
            {
                return;
            }

            timer.Interval = interval;
            timer.Start();
        }

        private void AdvanceFrame()
        {
            frameCount++;
            elapsed += interval;

            // Clamping makes the last frame land exactly on the duration: 120 ms runs frames at
            // 50, 100 and 120, which is frameTotal = 3.
            elapsed = System.Math.Min(elapsed, duration);

            float progress, x, y, dx, dy;

            progress = DistanceAt(initialSpeed, deceleration, elapsed);
            // With zero distance, progress stays 0 and only the zoom is animated.
            if (distance > 0)
            {
                progress /= distance;
            }

            x = startPoint.X + progress * (endPoint.X - startPoint.X);
            y = startPoint.Y + progress * (endPoint.Y - startPoint.Y);

            dx = x - startPoint.X;
            dy = y - startPoint.Y;

            // The scale is computed from the frame count, not multiplied step by step, because the
            // matrix is rebuilt from startMatrix each frame.
            float scale = (float)System.Math.Pow(scaleStep, frameCount);
            SKMatrix matrix = new SKMatrix(startMatrix.Values);
            matrix = Dialogs.MatrixHelper.Translate(matrix, dx, dy);
            // Zooming around the current point keeps that point fixed on screen while the scale
            // changes.
            matrix = Dialogs.MatrixHelper.Scale(matrix, scale, scale, x, y);

            this.panel.Matrix = matrix;
            progressHandlers?.Invoke(elapsed, duration);

            if (elapsed < duration)
            {
                ScheduleNextFrame();
                this.panel.Render(true);
            }
            else
            {
                // On the last frame, the panel renders before finished is set and the finish
                // handlers run.
                this.panel.Render(true);
                finished = true;
                finishHandlers?.Invoke();
            }
        }

        public void Cancel()
        {
            // Setting finished first stops the timer from being restarted if a frame is in
            // progress.
            finished = true;
            this.timer.Stop();

            disposeHandlers?.Invoke();

            if (timer != null)
            {
                timer.Dispose();
            }
        }

        public bool HasFinished()
        {
            return finished;
        }

        #region Graph math

        // Distance = velocity * time + 0.5 * acceleration * time^2

        public static float Deceleration(float distance, float duration)
        {
            // Converts milliseconds to seconds. This acceleration takes the starting speed
            // linearly down to zero at the duration, so the distance covered equals the full
            // distance.
            duration /= 1000;
            return -2 * distance / (float)System.Math.Pow(duration, 2);
        }

        public static float InitialSpeed(float distance, float duration)
        {
            duration /= 1000;
            return 2 * distance / duration;
        }

        public static float DistanceAt(float speed, float acceleration, float time)
        {
            // Example with speed 400 and acceleration -800: at 250 ms, 400*0.25 - 0.5*800*0.0625 =
            // 75, which is 75% of a distance of 100. Negative results are clamped to 0.
            time /= 1000;

            return System.Math.Max(0, speed * time + 0.5f * acceleration * time * time);
        }

        #endregion

        // Event registration for action states
        #region Action events

        public void AddFrameHandler(System.Action handler)
        {
            frameHandlers += handler;
        }

        public void RemoveFrameHandler(System.Action handler)
        {
            frameHandlers -= handler;
        }

        public void AddFinishHandler(System.Action handler)
        {
            finishHandlers += handler;
        }

        public void RemoveFinishHandler(System.Action handler)
        {
            finishHandlers -= handler;
        }

        public void AddProgressHandler(System.Action<int, int> handler)
        {
            progressHandlers += handler;
        }

        public void RemoveProgressHandler(System.Action<int, int> handler)
        {
            progressHandlers -= handler;
        }

        public void AddDisposeHandler(System.Action handler)
        {
            disposeHandlers += handler;
        }

        public void RemoveDisposeHandler(System.Action handler)
        {
            disposeHandlers -= handler;
        }

        #endregion
    }
}
