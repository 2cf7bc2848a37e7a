/*
 * Rotates the outgoing image over the incoming one. The angle eases from 0 to 90 degrees over
 * duration and is signed by Direction. Each Advance clones ToImage as a new frame, draws FromImage
 * rotated onto it at the origin, and displays that frame.
 */
using System.Drawing;

namespace App.Editors
{
    public class ScaleTransition : App.Controls.AnimationBase
    {
        private double angle = 90;

        private double velocity;
        private double acceleration;
        public ScaleTransition(int direction) : base(direction)
        {
        }

        public override void Initialize(System.Windows.Forms.PictureBox picture, Image fromImage, Image toImage, int totalSteps, int stepAmount, int duration)
        {
            base.Initialize(picture, fromImage, toImage, totalSteps, stepAmount, duration);
            // The 90-degree angle is treated as a distance, so DistanceAtTime returns degrees
            // turned so far.
            acceleration = App.Controls.AnimationBase.AccelerationFromDistance(this.angle, (double)duration);
            velocity = App.Controls.AnimationBase.VelocityFromDistance(this.angle, (double)duration);
        }
        private double CurrentAngle()
        {
            return App.Controls.AnimationBase.DistanceAtTime(velocity, acceleration, Elapsed);
        }
        public override void Advance()
        {
            base.Advance();
            var currentAngle = Direction * CurrentAngle();
            // On the first Advance, Frame is still null, so the image the picture box already
            // shows is left alone.
            if (Frame != null)
            {
                Frame.Dispose();
                Picture.Image.Dispose();
            }
            Frame = (Image)ToImage.Clone();
            var graphics = Graphics.FromImage(Frame);
            App.Controls.ImageExtensions.DrawRotatedImage(graphics, FromImage, (float)currentAngle, new System.Drawing.Point(0, 0));
            Picture.Image = Frame;
            graphics.Dispose();
        }
    }
}
