/*
 * Works out control positions for ScreenSlide. SlideStyle holds the start and end points and the
 * iteration and time counters, and its Start places the container at startPoint. StraitSlide moves
 * the control along the straight line with AnimationStyle's decelerating motion, so it starts fast
 * and settles on endPoint as elapsed time reaches totalTime.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Animation
{
    public class SlideStyle
    {
        protected Control container;
        protected int maxIteration;
        protected int lastIteration;
        protected int interval;
        protected int elaspedTime;
        protected int totalTime;

        protected double totalDistance;
        protected double acceleration;
        protected double initialVelocity;

        protected Point startPoint;
        protected Point endPoint;
        protected Point currentPoint;

        public SlideStyle() { }

        public virtual void Start(Control container, Point startPoint, Point endPoint, int maxIter, int interval, int totalTime)
        {
            this.container = container;
            this.startPoint = startPoint;
            this.endPoint = endPoint;

            this.maxIteration = maxIter;
            this.lastIteration = 0;

            this.interval = interval;
            this.totalTime = totalTime;

            this.totalDistance = EuclideanDistance(startPoint, endPoint);
            this.currentPoint = startPoint;

            this.container.Left = startPoint.X;
            this.container.Top = startPoint.Y;
            this.elaspedTime = 0;
        }

        public static float EuclideanDistance(Point p1, Point p2)
        {
            return (float)Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        public virtual void Move()
        {
            if (this.HasEnded())
                return;

            this.lastIteration++;
            this.elaspedTime += this.interval;
        }

        /// <summary>
        /// Zeroing maxIteration makes HasEnded true until Start runs again.
        /// </summary>
        public void Refresh()
        {
            this.lastIteration = 0;
            this.maxIteration = 0;
            this.elaspedTime = 0;
            this.acceleration = 0;
            this.initialVelocity = 0;
        }

        public bool HasEnded() { return this.lastIteration >= this.maxIteration; }
    }

    public class StraitSlide : SlideStyle
    {
        private double sina;
        private double cosa;

        public StraitSlide() { }

        public override void Start(Control container, Point startPoint, Point endPoint, int maxIter, int interval, int totalTime)
        {
            base.Start(container, startPoint, endPoint, maxIter, interval, totalTime);

            this.totalDistance = EuclideanDistance(startPoint, endPoint);
            acceleration = AnimationStyle.ComputeAcceleration(this.totalDistance, totalTime);

            this.initialVelocity = AnimationStyle.ComputeInitialVelocity(totalDistance, totalTime, true);

            // sina and cosa form the unit direction from start to end. From (0,0) to (300,400) the
            // distance is 500, cosa 0.6 and sina 0.8; with totalTime 300 ms, at 60 ms dist =
            // 3333.3·0.06 - 5555.6·0.0036 = 180, which places the control at (108, 144).
            double diffX = endPoint.X - startPoint.X;
            double diffY = endPoint.Y - startPoint.Y;
            sina = diffY / totalDistance;
            cosa = diffX / totalDistance;
        }

        public override void Move()
        {
            base.Move(); //increase lastIteration, increase elapsedTime

            double dist = AnimationStyle.CurrentDistance(initialVelocity, acceleration, elaspedTime);

            double curX = this.startPoint.X + dist * cosa;
            double curY = this.startPoint.Y + dist * sina;

            // Casting truncates toward zero, so a position can fall short by up to a pixel;
            // ScreenSlide.Stop sets the exact end point.
            this.container.Left = (int)curX;
            this.container.Top = (int)curY;

        }

    }
}
