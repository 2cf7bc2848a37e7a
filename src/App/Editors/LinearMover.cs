/*
 * Moves a control along the straight line from its start to its end, slowing to rest. Start
 * derives a velocity and deceleration that cover the full length at exactly duration. Each Step
 * turns the elapsed Travelled time into a distance and positions the control along the unit
 * direction vector.
 */
namespace App.Editors
{
    public class LinearMover : App.Controls.ControlMover
    {
        private double directionY;
        private double directionX;
        public LinearMover()
        { }

        public override void Start(System.Windows.Forms.Control target, System.Drawing.Point start, System.Drawing.Point end, int totalSteps, int stepSize, int duration)
        {
            base.Start(target, start, end, totalSteps, stepSize, duration);

            this.Distance = App.Controls.ControlMover.DistanceBetween(start, end);
            // The result is in pixels per second squared, because the helpers convert duration
            // from milliseconds to seconds.
            this.Acceleration = App.Controls.AnimationBase.AccelerationFromDistance(this.Distance, duration);
            this.Velocity = App.Controls.AnimationBase.VelocityFromDistance(this.Distance, duration);
            var deltaX = end.X - start.X;
            var deltaY = end.Y - start.Y;
            // For example, (0,0) to (30,40) gives Distance 50 and a direction of (0.6, 0.8). The
            // int delta divided by the double Distance is floating-point division.
            this.directionY = deltaY / this.Distance;
            this.directionX = deltaX / this.Distance;
        }
        public override void Step()
        {
            base.Step();

            // Travelled is treated as elapsed milliseconds, which matches how ControlAnimator sets
            // the step size.
            double travelled = App.Controls.AnimationBase.DistanceAtTime(this.Velocity, this.Acceleration, this.Travelled);
            double left = this.Start2.X + travelled * this.directionX;
            double top = this.Start2.Y + travelled * this.directionY;
            // The casts truncate toward zero, so positions can lag by up to a pixel.
            this.Target.Left = (int)left;
            this.Target.Top = (int)top;
        }
    }
}
