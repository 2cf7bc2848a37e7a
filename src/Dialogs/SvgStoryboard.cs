using AiChat;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Welnora.SVGraphics;

namespace Dialogs
{
    /// <summary>
    /// One animation track of an element: a scale about its centre or a rotation about a point,
    /// eased over a time window. Times are in milliseconds from when the track joined its
    /// storyboard.
    /// </summary>
    internal class ElementQuery
    {
        private SvgElement element;
        private Action<int, int> progressHandler;
        private Action finishedHandler;
        private int start;
        private int duration;
        private EasingCurve curve;
        private bool rotating;
        private float targetScaleX = 1f;
        private float targetScaleY = 1f;
        private float targetAngle;
        private SKPoint centre;
        private float appliedScaleX = 1f;
        private float appliedScaleY = 1f;
        private float appliedAngle;
        private bool finished;

        public ElementQuery(SvgElement element)
        {
            this.element = element;
        }

        public void SetProgressHandler(Action<int, int> handler)
        {
            progressHandler = handler;
        }

        public void SetFinishedHandler(Action handler)
        {
            finishedHandler = handler;
        }

        public void Scale(float scaleX, float scaleY, int startMs, int durationMs, EasingCurve easing)
        {
            rotating = false;
            targetScaleX = scaleX;
            targetScaleY = scaleY;
            start = startMs;
            duration = durationMs;
            curve = easing;
        }

        public void Rotate(float angle, int startMs, int durationMs, SKPoint center, EasingCurve easing)
        {
            rotating = true;
            targetAngle = angle;
            centre = center;
            start = startMs;
            duration = durationMs;
            curve = easing;
        }

        public int GetEnd()
        {
            return start + duration;
        }

        public bool IsFinished()
        {
            return finished;
        }

        /// <summary>
        /// Brings the element to its state at the given time. Only the change since the last tick
        /// is applied, so the element's other transforms stay as they are. The progress handler
        /// gets the time and the track's end; the finished handler runs once, at the end.
        /// </summary>
        public void Tick(int elapsed)
        {
            if (finished)
            {
                return;
            }
            if (elapsed >= start)
            {
                float t = duration <= 0 ? 1f : Math.Min(1f, (elapsed - start) / (float)duration);
                // The curves are sampled over 0..1000 and give 0..1.
                float eased = curve == null ? t : curve.ValueAt((int)(t * 1000));
                if (rotating)
                {
                    float angle = targetAngle * eased;
                    element.Rotate(angle - appliedAngle, centre, true, true);
                    appliedAngle = angle;
                }
                else
                {
                    float scaleX = 1f + (targetScaleX - 1f) * eased;
                    float scaleY = 1f + (targetScaleY - 1f) * eased;
                    if (scaleX != appliedScaleX || scaleY != appliedScaleY)
                    {
                        element.Scale(scaleX / appliedScaleX, scaleY / appliedScaleY, SVGContentAlignment.MiddleCenter, true);
                        appliedScaleX = scaleX;
                        appliedScaleY = scaleY;
                    }
                }
            }
            progressHandler?.Invoke(elapsed, GetEnd());
            if (elapsed >= GetEnd())
            {
                finished = true;
                finishedHandler?.Invoke();
            }
        }
    }

    /// <summary>
    /// Timer-driven timeline over element tracks. Each tick moves every track by the interval;
    /// tracks added while playing start at that moment. It stops and reports the end once every
    /// track has finished.
    /// </summary>
    internal class SvgStoryboard
    {
        private Timer timer = new Timer();
        private List<KeyValuePair<ElementQuery, int>> queries = new List<KeyValuePair<ElementQuery, int>>();
        private int elapsed;
        private Action<int, int> progressHandler;
        private Action finishedHandler;

        public SvgStoryboard()
        {
            timer.Interval = 16;
            timer.Tick += OnTick;
        }

        public void SetInterval(int ms)
        {
            timer.Interval = ms;
        }

        public void SetProgressHandler(Action<int, int> handler)
        {
            progressHandler = handler;
        }

        public void SetFinishedHandler(Action handler)
        {
            finishedHandler = handler;
        }

        public void Add(ElementQuery query)
        {
            queries.Add(new KeyValuePair<ElementQuery, int>(query, elapsed));
        }

        public void Play()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        private void OnTick(object sender, EventArgs e)
        {
            elapsed += timer.Interval;
            // A copy is walked, since finished handlers may add tracks.
            foreach (KeyValuePair<ElementQuery, int> entry in queries.ToList())
            {
                entry.Key.Tick(elapsed - entry.Value);
            }
            int total = queries.Count == 0 ? 0 : queries.Max(entry => entry.Value + entry.Key.GetEnd());
            progressHandler?.Invoke(elapsed, total);
            if (queries.All(entry => entry.Key.IsFinished()))
            {
                timer.Stop();
                finishedHandler?.Invoke();
            }
        }
    }
}
