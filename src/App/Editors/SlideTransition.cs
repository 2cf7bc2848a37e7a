/*
 * Slides the outgoing and incoming images past each other along a vertical, horizontal or diagonal
 * path, slowing to rest. Initialize sets the travel distance to the picture box's height, width or
 * diagonal, then derives velocity, deceleration and the diagonal's sine and cosine. Each Advance
 * computes a signed offset, draws both images onto a new bitmap at shifted positions and displays
 * it. Going forward, the old image moves off and uncovers the new one, which stays put. Going
 * backward, the new image comes in from one travel distance away and covers the old one. pushOther
 * makes the second image move as well.
 */
using System;
using System.Drawing;

namespace App.Editors
{
    public class SlideTransition : App.Controls.AnimationBase
    {
        private double velocity;
        private double acceleration;
        private double distance = 90;
        private App.Controls.AnimationBase.SlidePath path;
        private bool pushOther;
        private double diagonalAngle;
        private double diagonalSin;
        private double diagonalCos;
        public SlideTransition(int direction, App.Controls.AnimationBase.SlidePath path, bool pushOther = false) : base(direction)
        {
            this.path = path;
            this.pushOther = pushOther;
        }
        public override void Initialize(System.Windows.Forms.PictureBox picture, Image fromImage, Image toImage, int totalSteps, int stepAmount, int duration)
        {
            base.Initialize(picture, fromImage, toImage, totalSteps, stepAmount, duration);
            int width = picture.Width;
            int height = picture.Height;
            if (path == App.Controls.AnimationBase.SlidePath.Vertical)
            {
                distance = height;
            }
            else if (path == App.Controls.AnimationBase.SlidePath.Horizontal)
            {
                distance = width;
            }
            else
            {
                distance = Math.Sqrt(width * width + height * height);
            }
            acceleration = App.Controls.AnimationBase.AccelerationFromDistance(distance, (double)duration);
            velocity = App.Controls.AnimationBase.VelocityFromDistance(distance, (double)duration);
            // The angle is measured from the vertical, so sin gives the x share and cos the y
            // share. For a 400x300 box the diagonal is 500, sin is 0.8 and cos is 0.6, so the full
            // offset lands at (400, 300), the far corner.
            diagonalAngle = Math.Atan((double)width / (double)height);
            diagonalSin = Math.Sin(diagonalAngle);
            diagonalCos = Math.Cos(diagonalAngle);
        }
        private double CurrentOffset()
        {
            return App.Controls.AnimationBase.DistanceAtTime(velocity, acceleration, Elapsed);
        }

        public override void Advance()
        {
            base.Advance();
            // Negative when Direction is backward, so the offset grows toward negative values.
            double offset = Direction * CurrentOffset();
            if (Frame != null)
            {
                Frame.Dispose();
            }
            // The frame takes FromImage's size, while distance comes from the picture box's size.
            Frame = new System.Drawing.Bitmap(FromImage.Width, FromImage.Height);
            var graphics = Graphics.FromImage(Frame);
            var fromLocation = new Point(0, 0);
            var toLocation = new Point(0, 0);
            var size = new Size(FromImage.Width, FromImage.Height);
            Rectangle fromRect, toRect;
            if (path == App.Controls.AnimationBase.SlidePath.Vertical)
            {
                if (Direction >= 0)
                {
                    fromLocation = new Point(0, (int)offset);
                    // With pushOther, the new image trails the old one by exactly one distance, so
                    // the two stay edge to edge.
                    if (pushOther) toLocation = new Point(0, (int)offset - (int)distance);
                }
                else
                {
                    // Example: distance 300 and offset -100 put the new image at 200. It reaches 0
                    // once the offset reaches -300.
                    toLocation = new Point(0, (int)distance + (int)offset);
                    if (pushOther) fromLocation = new Point(0, (int)offset);
                }
            }
            else if (path == App.Controls.AnimationBase.SlidePath.Horizontal)
            {
                if (Direction >= 0)
                {
                    fromLocation = new Point((int)offset, 0);
                    if (pushOther) toLocation = new Point((int)offset - (int)distance, 0);
                }
                else
                {
                    toLocation = new Point((int)distance + (int)offset, 0);
                    if (pushOther) fromLocation = new Point((int)offset, 0);
                }
            }
            else
            { // Slide diagonally
                if (Direction >= 0)
                {
                    fromLocation = new Point((int)(offset * diagonalSin), (int)(offset * diagonalCos));
                    if (pushOther)
                    {
                        // Keeps the new image one full diagonal behind the old one along the same
                        // direction.
                        var behind = offset - distance;
                        toLocation = new Point((int)(behind * diagonalSin), (int)(behind * diagonalCos));
                    }
                }
                else
                {
                    var ahead = distance + offset;
                    toLocation = new Point((int)(ahead * diagonalSin), (int)(ahead * diagonalCos));
                    if (pushOther) fromLocation = new Point((int)(offset * diagonalSin), (int)(offset * diagonalCos));
                }
            }
            fromRect = new Rectangle(fromLocation, size);
            toRect = new Rectangle(toLocation, size);

            // Drawing order decides which image is on top: the old one when going forward, the new
            // one when going backward.
            if (Direction >= 0)
            {
                App.Controls.ImageExtensions.DrawImageFitted(graphics, ToImage, toRect);
                App.Controls.ImageExtensions.DrawImageFitted(graphics, FromImage, fromRect);
            }
            else
            {
                App.Controls.ImageExtensions.DrawImageFitted(graphics, FromImage, fromRect);
                App.Controls.ImageExtensions.DrawImageFitted(graphics, ToImage, toRect);
            }
            graphics.Dispose();
            Picture.Image = Frame;
        }
    }
}
