/*
 * Wipes from the old image to the new one with an angled banner, drawn by
 * ImageExtensions.DrawDiagonalBanner when the banner is coloured and by DrawSplitBanner otherwise.
 * Initialize sets the wipe width to the full or half image width, divides it into TotalSteps + 1
 * equal parts, and solves for the banner angle. Each Advance passes CurrentStep * stepWidth as the
 * offset, so the wipe moves linearly with no easing. Direction < 0 is passed to the drawing helper
 * as a flag.
 */
using System;
using System.Drawing;

namespace App.Editors
{
    public class WipeTransition : App.Controls.AnimationBase
    {
        private float bannerAngle;
        private float stepWidth;
        private float wipeWidth;
        private Color bannerColor = Color.Gray;
        private bool coloredBanner;
        public WipeTransition(int direction, bool coloredBanner = false, Color? color = null) : base(direction)
        {
            this.bannerColor = color ?? bannerColor;
            this.coloredBanner = coloredBanner;
        }
        public override void Initialize(System.Windows.Forms.PictureBox picture, Image fromImage, Image toImage, int totalSteps, int stepAmount, int duration)
        {
            base.Initialize(picture, fromImage, toImage, totalSteps, stepAmount, duration);
            wipeWidth = coloredBanner ? ToImage.Width : ToImage.Width / 2f;
            // Example: a coloured banner on a 400-wide image with 9 steps gives stepWidth 40. The
            // last step then reaches offset 360, not the full 400.
            stepWidth = wipeWidth / (TotalSteps + 1);
            bannerAngle = ComputeBannerAngle();
        }
        public override void Advance()
        {
            base.Advance();
            float offset = CurrentStep * stepWidth;
            if (Picture.Image != null)
            {
                Picture.Image.Dispose();
            }
            if (coloredBanner)
            {
                Picture.Image = App.Controls.ImageExtensions.DrawDiagonalBanner(FromImage, ToImage, bannerColor, offset, wipeWidth, bannerAngle, Direction < 0);
            }
            else Picture.Image = App.Controls.ImageExtensions.DrawSplitBanner(FromImage, ToImage, offset, wipeWidth, bannerAngle, Direction < 0);
        }
        /// <summary>
        /// Newton's method for g in g - pi/4 - (pi/4) * h / (w * tan g) = 0, with derivative 1 +
        /// (pi/4) * h / (w * sin^2 g). It starts at pi/4 + 0.1, runs at most 30 iterations, and
        /// stops when a step changes g by less than 0.0001 radians. It returns degrees.
        /// </summary>
        private float ComputeBannerAngle()
        {
            float width = wipeWidth;
            float height = ToImage.Height;
            var tolerance = 0.0001;
            var quarterPi = (float)(Math.PI / 4);
            var guess = quarterPi + 0.1F;
            var maxIterations = 30;
            var iteration = 0;
            while (iteration < maxIterations)
            {
                iteration++;
                var error = guess - quarterPi - quarterPi * height / (width * (float)Math.Tan(guess));
                var derivative = 1.0F + quarterPi * height / (width * (float)Math.Pow(Math.Sin(guess), 2));
                var next = guess - (float)(error / derivative);
                var change = guess - next;
                guess = next;
                if (Math.Abs(change) < tolerance) break;
            }
            return guess * 180F / (float)Math.PI;
        }
    }
}
