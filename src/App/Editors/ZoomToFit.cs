/*
 * Zooms between two images in a PictureBox. Going forward, the old image shrinks in the foreground
 * over the new image in the background. Going backward, the new image grows in the foreground over
 * the old one. Initialize derives per-step width and height increments from the box's shorter side
 * while keeping its aspect ratio, centres the layout and sets a clone of the background image.
 * Each Advance disposes the current foreground and replaces it with a resized copy, and it also
 * resizes the background when zoomBackground is set.
 */
using System.Drawing;

namespace App.Editors
{
    public class ZoomToFit : App.Controls.AnimationBase
    {
        private int margin = 10;
        private int stepWidth = 10;
        private int stepHeight = 10;
        private int startWidth = 0;
        private int startHeight = 0;
        private bool zoomBackground;
        public ZoomToFit(int direction, bool zoomBackground = false) : base(direction)
        {
            this.zoomBackground = zoomBackground;
        }
        public override void Initialize(System.Windows.Forms.PictureBox picture, Image fromImage, Image toImage, int totalSteps, int stepAmount, int duration)
        {
            base.Initialize(picture, fromImage, toImage, totalSteps, stepAmount, duration);

            int width = picture.Width;
            int height = picture.Height;
            if (width > height)
            {
                // Example: a 400x300 box with margin 10 and 10 steps gives stepHeight 29,
                // stepWidth 38 (integer division), startHeight 10 and startWidth 13. A totalSteps
                // of 0 would throw on division.
                stepHeight = ((height) - margin) / totalSteps;
                stepWidth = width * stepHeight / height;
                startHeight = margin;
                startWidth = width * startHeight / height;
            }
            else
            {
                stepWidth = ((width) - margin) / totalSteps;
                stepHeight = height * stepWidth / width;
                startWidth = margin;
                startHeight = height * startWidth / width;
            }
            picture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            picture.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;

            if (Direction >= 0)
            {
                picture.BackgroundImage = (ToImage.Clone() as Image);
            }
            else picture.BackgroundImage = (FromImage.Clone() as Image);
        }
        public override void Advance()
        {
            base.Advance();

            // The shrinking size counts down from FromImage's size, and the growing size counts up
            // from the margin-based start. With the 300-high example, the growing height reaches
            // 10 + 290 = 300 at the last step.
            int shrinkWidth = FromImage.Width - stepWidth * CurrentStep;
            int shrinkHeight = FromImage.Height - stepHeight * CurrentStep;
            int growWidth = startWidth + stepWidth * CurrentStep;
            int growHeight = startHeight + stepHeight * CurrentStep;

            // The old foreground is freed before a new resized copy takes its place, because each
            // Advance allocates a new image.
            DisposePicture();

            if (Direction >= 0)
            {
                Picture.Image = App.Controls.ImageExtensions.ResizeImage(FromImage, new Size(shrinkWidth, shrinkHeight), true);
                if (zoomBackground)
                {
                    DisposeBackground();
                    Picture.BackgroundImage = App.Controls.ImageExtensions.ResizeImage(ToImage, new Size(growWidth, growHeight), true);
                }
            }
            else
            {
                Picture.Image = App.Controls.ImageExtensions.ResizeImage(ToImage, new Size(growWidth, growHeight), true);
                if (zoomBackground)
                {
                    DisposeBackground();
                    Picture.BackgroundImage = App.Controls.ImageExtensions.ResizeImage(FromImage, new Size(shrinkWidth, shrinkHeight), true);
                }
            }
        }
    }
}
