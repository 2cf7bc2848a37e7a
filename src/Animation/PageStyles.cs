/*
 * Draws a transition between two page images on a PictureBox, one frame per Move call.
 * AnimationStyle holds what every effect shares: the canvas, both pages, an iteration counter,
 * elapsed time and a direction reduced to -1 or 1. Start must run before Move, and each subclass's
 * Start and Move call the base first, so the counters are set or advanced before the frame is
 * drawn. PageRotate and PageSlide follow a decelerating motion derived from totalTime, while
 * PageFlip and PageSquareOut step linearly with the iteration number. Frames are built by
 * CustomGraphics and assigned to the canvas, and Refresh resets the counters for reuse.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;

namespace Animation
{
    public class AnimationStyle
    {
        protected PictureBox canvas;
        protected Image firstPage;
        protected Image secondPage;
        protected int maxIteration;
        protected int lastIteration;
        protected int totalTime;
        /// <summary>
        /// Milliseconds played so far; it grows by interval on each counted Move and feeds the
        /// motion formulas.
        /// </summary>
        protected int elaspedTime;
        protected int interval;

        /// <summary>
        /// Frame bitmap built by PageRotate and PageSlide while it is shown on the canvas; Move
        /// replaces it and Refresh detaches and disposes it.
        /// </summary>
        protected Image tempImage;

        protected int direction;
        /// <summary>
        /// Write-only: any negative value becomes -1, and zero or positive becomes 1, so subclasses
        /// can multiply distances by direction or test its sign.
        /// </summary>
        public int Direction
        {
            set
            {
                direction = value < 0 ? -1 : 1;
            }
        }

        public AnimationStyle(int direction)
        {
            this.Direction = direction;
        }

        /// <summary>
        /// Stores the canvas, pages and timing and zeroes both counters, so calling it again
        /// restarts the animation from its first frame.
        /// </summary>
        public virtual void Start(PictureBox canvas, Image page1, Image page2, int maxIter, int interval, int totalTime)
        {
            this.canvas = canvas;
            this.firstPage = page1;
            this.secondPage = page2;

            this.maxIteration = maxIter;
            this.interval = interval;
            this.totalTime = totalTime;

            this.elaspedTime = 0;
            this.lastIteration = 0;
        }

        /// <summary>
        /// True once maxIteration frames have been counted; with maxIter 0 it is true from the
        /// start.
        /// </summary>
        public bool HasEnded()
        {
            return lastIteration >= maxIteration;
        }

        /// <summary>
        /// After the end the counters stay frozen, and the subclass Move methods still draw, so
        /// extra calls repeat the final frame.
        /// </summary>
        public virtual void Move()
        {
            if (this.HasEnded())
                return;

            this.lastIteration++;
            this.elaspedTime += this.interval;
        }

        /// <summary>
        /// Together with ComputeInitialVelocity this picks u = 2d/T and a = -2d/T², so the distance
        /// u·t + a·t²/2 reaches d exactly at t = T with zero speed. Example: d = 90 and T = 300 ms
        /// give T = 0.3 s, u = 600 per second and a = -2000 per second squared.
        /// </summary>
        public static double ComputeAcceleration(double distance, double time, bool inMiliSecond = true)
        {
            if (inMiliSecond)
                time /= 1000; //convert milisecond to second

            return -2 * distance / Math.Pow(time, 2);
        }

        public static double ComputeInitialVelocity(double distance, double time, bool inMiliSecond = true)
        {
            if (inMiliSecond)
                time /= 1000;

            return 2 * distance / time;
        }

        /// <summary>
        /// Distance covered after time. For 90 over 300 ms, t = 150 ms gives 600·0.15 - 1000·0.0225
        /// = 67.5. The Max clamp stops the result going negative once t passes twice the total
        /// time, where the parabola drops below zero.
        /// </summary>
        public static double CurrentDistance(double u, double a, double time, bool inMiliSecond = true)
        {
            if (inMiliSecond)
                time /= 1000; //convert milisecond to second

            return Math.Max(0, u * time + 0.5 * a * time * time);
        }

        public void Refresh()
        {
            elaspedTime = 0;
            lastIteration = 0;
            if (tempImage != null)
            {
                // The canvas reference is cleared first when it still shows the cached frame, so
                // the PictureBox is not left holding a disposed image; images placed on the canvas
                // some other way are left alone.
                if (canvas.Image == tempImage) canvas.Image = null;
                tempImage.Dispose();
                tempImage = null;
            }
        }

        /// <summary>
        /// Disposes the image but leaves the reference on the canvas, so callers assign a new image
        /// straight after.
        /// </summary>
        protected void ClearCanvasImage()
        {
            if (canvas.Image != null)
                canvas.Image.Dispose();
        }

        protected void ClearCanvasBackImage()
        {
            if (canvas.BackgroundImage != null)
                canvas.BackgroundImage.Dispose();
        }

        /// <summary>
        /// Chooses PageSlide's travel: canvas height, canvas width or the canvas diagonal.
        /// </summary>
        public enum SlidePath { Vertical, Horizontal, Diagonal };
    }

    /// <summary>
    /// Rotates the first page off the second through 90 degrees, with the sign of the angle set by
    /// direction.
    /// </summary>
    public class PageRotate : AnimationStyle
    {
        double initialVelocity;
        double acceleration;
        double totalDistance = 90;//degree
        public PageRotate(int direction) : base(direction) { }

        public override void Start(PictureBox canvas, Image page1, Image page2, int maxIter, int interval, int totalTime)
        {
            base.Start(canvas, page1, page2, maxIter, interval, totalTime);
            // Both values come from totalTime, so the angle reaches 90 degrees as elapsed time
            // reaches totalTime.
            acceleration = ComputeAcceleration(totalDistance, totalTime);
            initialVelocity = ComputeInitialVelocity(totalDistance, totalTime);
        }

        private double CurrentDistance()
        {
            return CurrentDistance(initialVelocity, acceleration, this.elaspedTime);
        }

        public override void Move()
        {
            base.Move();

            // The previous frame is disposed, and each new frame starts from a fresh clone of the
            // second page, so the rotated first page is drawn over an unchanged background.
            double dist = direction * CurrentDistance();
            if (tempImage != null)
            {
                tempImage.Dispose();
                canvas.Image.Dispose();
            }

            tempImage = (Image)secondPage.Clone();
            Graphics gr1 = Graphics.FromImage(tempImage);
            // The rotation pivot is the top-left corner.
            CustomGraphics.RotateGraphics(gr1, firstPage, (float)dist, new Point(0, 0));
            canvas.Image = tempImage;

            gr1.Dispose();
        }

    }

    /// <summary>
    /// Flips the first page to reveal the second, either with a coloured back drawn by
    /// FlipBlankBackPage or through FlipColumnPage; the flip distance grows by a fixed step per
    /// iteration.
    /// </summary>
    public class PageFlip : AnimationStyle
    {
        private Color blankColor = Color.Gray;
        private bool backPageBlank = false;
        private float sngPageRotAngle;
        private float distance;
        private float totalDistance;

        public PageFlip(int direction, bool backPageBlank = false, Color? blankColor = null) : base(direction)
        {
            this.blankColor = blankColor ?? this.blankColor;
            this.backPageBlank = backPageBlank;
        }

        public override void Start(PictureBox canvas, Image page1, Image page2, int maxIter, int interval, int totalTime)
        {
            base.Start(canvas, page1, page2, maxIter, interval, totalTime);

            // A blank back travels the full page width, otherwise half the width.
            totalDistance = backPageBlank ? this.secondPage.Width :
               this.secondPage.Width / 2f;

            // Dividing by maxIteration + 1 makes the last frame stop one step short. Width 800
            // without a blank back gives totalDistance 400, and 15 iterations give steps of 25,
            // ending at 375.
            distance = totalDistance / (this.maxIteration + 1);
            // The angle depends only on page size and flip distance, so it is solved once here
            // rather than per frame.
            sngPageRotAngle = GetPageRotationAngle();
        }

        public override void Move()
        {
            base.Move();
            float actDist = this.lastIteration * distance;

            // The previous frame returned by CustomGraphics is disposed before it is replaced.
            if (this.canvas.Image != null)
                this.canvas.Image.Dispose();

            if (backPageBlank)
                this.canvas.Image = CustomGraphics.FlipBlankBackPage(
                        this.firstPage, this.secondPage, blankColor,
                        actDist, totalDistance, sngPageRotAngle,
                        this.direction < 0
                    );
            else
                this.canvas.Image = CustomGraphics.FlipColumnPage(
                        this.firstPage, this.secondPage,
                        actDist, totalDistance, sngPageRotAngle,
                        this.direction < 0
                    );
        }

        /// <summary>
        /// Newton's method on f(x) = x - π/4 - (π/4)·h/(k·tan x), whose derivative is 1 +
        /// (π/4)·h/(k·sin²x). It starts at π/4 + 0.1, runs at most 30 steps, stops once a step is
        /// under 0.0001 and returns x in degrees. With h equal to k the root is about 1.143 rad,
        /// roughly 65.5 degrees.
        /// </summary>
        private float GetPageRotationAngle()
        {
            float k = totalDistance;
            float h = this.secondPage.Height;
            double mxErr = 0.0001;
            float t = (float)Math.PI / 4;
            float x = t + 0.1f;
            int it = 30;
            for (int counter = 0; counter < it; counter++)
            {
                float y = x - t - t * h / (k * (float)Math.Tan(x));
                float d1y = 1 + t * h / (k * (float)Math.Pow(Math.Sin(x), 2));
                float newX = x - y / d1y;
                float err = x - newX;

                x = newX;
                if (Math.Abs(err) < mxErr)
                    break;

            }
            return x * 180 / (float)Math.PI;
        }
    }

    /// <summary>
    /// Shrinks one page toward the centre while the other shows as a centred background, and with
    /// swapBoth also resizes the background page in the opposite sense.
    /// </summary>
    public class PageSquareOut : AnimationStyle
    {
        int startingOutWidth = 10;
        int outInterWidth = 10;
        int outInterHeight = 10;
        int inInterWidth;
        int inInterHeight;
        bool swapBoth;

        public PageSquareOut(int direction, bool swapBoth = false) : base(direction)
        {
            this.swapBoth = swapBoth;
        }

        public override void Start(PictureBox canvas, Image page1, Image page2, int maxIter, int interval, int totalTime)
        {
            base.Start(canvas, page1, page2, maxIter, interval, totalTime);
            int canWidth = canvas.Width;
            int canHeight = canvas.Height;

            // Steps are set on the canvas's shorter side so that it goes from full size to about
            // startingOutWidth in maxIter steps, and the other side scales by the aspect ratio. A
            // canvas of 800×600 with maxIter 15 gives outInterHeight 590/15 = 39, outInterWidth
            // 52, inInterHeight 10 and inInterWidth 13.
            if (canWidth > canHeight)
            {
                // Math.Max keeps maxIter 0 from dividing by zero; integer division truncates, so
                // the last size lands near the target but not exactly on it.
                outInterHeight = (canHeight - startingOutWidth)/ Math.Max(1, maxIter);
                outInterWidth = canWidth * outInterHeight / canHeight;
                inInterHeight = startingOutWidth;
                inInterWidth = canWidth * inInterHeight / canHeight;
            }
            else
            {
                outInterWidth = (canWidth - startingOutWidth)/ Math.Max(1, maxIter);
                outInterHeight = canHeight * outInterWidth / canWidth;
                inInterWidth = startingOutWidth;
                inInterHeight = canHeight * inInterWidth / canWidth;
            }
           

            // Centring both images keeps the resized page centred over the background.
            canvas.SizeMode = PictureBoxSizeMode.CenterImage;
            canvas.BackgroundImageLayout = ImageLayout.Center;
            // The background is the page that remains: the second when the first shrinks away, the
            // first when the second grows in. It is a clone, so it can later be disposed without
            // disposing the source page.
            if (direction >= 0)
                canvas.BackgroundImage = this.secondPage.Clone() as Image;
            else
                canvas.BackgroundImage = this.firstPage.Clone() as Image;
           
        }

        public override void Move()
        {
            base.Move();

            // Out sizes count down from the first page's dimensions and in sizes count up from the
            // starting inner size. For an 800×600 page with the steps above, iteration 15 gives
            // out 20×15 and in 793×595.
            int outW = this.firstPage.Width - outInterWidth * lastIteration;
            int outH = this.firstPage.Height - outInterHeight * lastIteration;
            int inW = inInterWidth + outInterWidth * lastIteration;
            int inH = inInterHeight + outInterHeight * lastIteration;
            
            ClearCanvasImage();
            // Direction 0 or above shows the first page shrinking on top; below 0 shows the second
            // page growing on top.
            if (direction >= 0)
            {
                canvas.Image = CustomGraphics.ResizeImage(this.firstPage, new Size(outW, outH), true);

                if (swapBoth)
                {
                    ClearCanvasBackImage();
                    canvas.BackgroundImage = CustomGraphics.ResizeImage(this.secondPage, new Size(inW, inH), true);
                }
            }
            else
            {
                canvas.Image = CustomGraphics.ResizeImage(this.secondPage, new Size(inW, inH), true);

                if (swapBoth)
                {
                    ClearCanvasBackImage();
                    canvas.BackgroundImage = CustomGraphics.ResizeImage(this.firstPage, new Size(outW, outH), true);
                }            
            }

        }
    }

    /// <summary>
    /// Slides pages across the canvas along a SlidePath with the decelerating motion, moving only
    /// one page, or both together when swapBoth is set.
    /// </summary>
    public class PageSlide : AnimationStyle 
    {
        double initialVelocity;
        double acceleration;
        SlidePath slidePath;
        double totalDistance = 90;
        bool swapBoth;

        double totalHeight;
        double totalWidth;
        double angle;
        double sinAngle;
        double cosAngle;

        public PageSlide(int direction, SlidePath slidePath,bool swapBoth = false) : base(direction) 
        {
            this.slidePath = slidePath;
            this.swapBoth = swapBoth;
        }

        public override void Start(PictureBox canvas, Image page1, Image page2, int maxIter, int interval, int totalTime)
        {
            base.Start(canvas, page1, page2, maxIter, interval, totalTime);

            int width = canvas.Width;
            int height = canvas.Height;
            // Travel in pixels depends on the path; Diagonal uses the canvas diagonal, for example
            // 1000 on an 800×600 canvas.
            if (this.slidePath == SlidePath.Vertical)
                totalDistance = height;
            else if (this.slidePath == SlidePath.Horizontal)
                totalDistance = width;
            else
                totalDistance = Math.Sqrt(width * width + height * height);
            
            acceleration = ComputeAcceleration(totalDistance, totalTime);
            initialVelocity = ComputeInitialVelocity(totalDistance, totalTime);
            
            // atan(width/height) makes sinAngle = width/diagonal and cosAngle = height/diagonal,
            // so moving dist along the diagonal shifts x by dist·sinAngle and y by dist·cosAngle;
            // on 800×600, full travel of 1000 moves a page by (800, 600).
            angle = Math.Atan((double) width/height);
            sinAngle = Math.Sin(angle);
            cosAngle = Math.Cos(angle);
        }

        private double CurrentDistance()
        {
            return CurrentDistance(initialVelocity, acceleration, this.elaspedTime);
        }

        public override void Move()
        {
            base.Move();

            double dist = direction * CurrentDistance();
            // The previous frame is disposed and a new frame sized to the first page is built on
            // each call.
            if (tempImage != null)
            {
                tempImage.Dispose();
            }

            tempImage = new Bitmap(firstPage.Width, firstPage.Height);
            Graphics gr1 = Graphics.FromImage(tempImage);
            
            // A page whose point stays at (0,0) remains still.
            Point startPoint1 = new Point(0, 0);
            Point startPoint2 = new Point(0, 0);
            Size size = new Size(firstPage.Width, firstPage.Height);

            if (this.slidePath == SlidePath.Vertical)
            {
                // For direction 0 or above the first page moves out by dist and, with swapBoth,
                // the second follows one full distance behind. Below 0 dist is negative, so the
                // second page enters from totalDistance toward 0, and with swapBoth the first page
                // leaves the other way. Horizontal, width 800, dist -200 puts the second page at x
                // 600.
                if (direction >= 0)
                {
                    startPoint1 = new Point(0, (int)dist);
                    if (swapBoth)
                        startPoint2 = new Point(0, (int)dist - (int)totalDistance);
                }
                else
                {
                    startPoint2 = new Point(0, (int)totalDistance + (int)dist);
                    if (swapBoth)
                        startPoint1 = new Point(0, (int) dist);
                }
            }
            else if (this.slidePath == SlidePath.Horizontal)
            {
                if (direction >= 0)
                {
                    startPoint1 = new Point((int)dist, 0);
                    if (swapBoth)
                        startPoint2 = new Point((int)dist - (int)totalDistance, 0);
                }
                else
                {
                    startPoint2 = new Point((int)totalDistance + (int)dist, 0);
                    if (swapBoth)
                        startPoint1 = new Point((int)dist, 0);
                }
            }
            else //diagonal
            {
                if (direction >= 0)
                {
                    startPoint1 = new Point((int)(dist * sinAngle), (int)(dist*cosAngle));
                    if (swapBoth)
                    {
                        double tmp = dist - totalDistance;
                        startPoint2 = new Point((int)(tmp * sinAngle), (int)(tmp * cosAngle));
                    }
                }
                else
                {
                    double tmp = totalDistance + dist;
                    startPoint2 = new Point((int)(tmp * sinAngle), (int)(tmp * cosAngle));
                    if (swapBoth)
                        startPoint1 = new Point((int)(dist * sinAngle), (int)(dist*cosAngle));
                }
            }


            Rectangle rect1 = new Rectangle(startPoint1, size);
            Rectangle rect2 = new Rectangle(startPoint2, size);

            // Draw order puts the moving page on top: the first page for direction 0 or above, the
            // second otherwise.
            if (direction >= 0)
            {
                CustomGraphics.InsertImage(gr1, secondPage, rect2);
                CustomGraphics.InsertImage(gr1, firstPage, rect1);
            }
            else
            {
                CustomGraphics.InsertImage(gr1, firstPage, rect1);
                CustomGraphics.InsertImage(gr1, secondPage, rect2);
            }

            gr1.Dispose();
            canvas.Image = tempImage;
        }
    }
}
