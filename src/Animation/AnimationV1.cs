using System;
using System.Drawing;
using System.Windows.Forms;

namespace Animation
{
    /// <summary>
    /// Easy to use and reuse animation component for controls
    /// </summary>
    public class ControlAnimation
    {
        /// <summary>
        /// Switches a container's content and animates the change by moving snapshots of the old
        /// and new content in a PictureBox laid over it.
        /// </summary>
        Control parentContainer, childContainer;
        PictureBox animationContainer;

        EventHandler doneEventHandler, startEventHandler;

        /// <summary>
        /// How long will the animation take, in milliseconds,
        /// </summary>
        public int TOTAL_TIME = 200;//in milliseconds
        /// <summary>
        /// How long will the delay between two subsequents frames, in milliseconds
        /// </summary>
        public int DELAY_TIME = 0; //in milliseconds

        AnimationStyle style;

        private Image firstPage;
        private Image secondPage;
        Timer timer;

        int UPDATE_TIME = 20;
        int timer_step_counter = 0;
        int max_timer_steps;

        /// <summary>
        /// Initializes
        /// </summary>
        /// <param name="parentContainer">The Parent Control, who holds both the parent and child as his children</param>
        /// <param name="childContainer">The child in the animation</param>
        /// <param name="style">The style of animation, wheter push, rubberbound, other events</param>
        /// <param name="doneEventHandler">An event handler to handle events after then animation stops</param>
        public ControlAnimation(Control parentContainer, Control childContainer, AnimationStyle style, EventHandler doneEventHandler = null, EventHandler startEventHandler = null)
        {
            this.parentContainer = parentContainer;
            this.childContainer = childContainer;

            this.doneEventHandler = doneEventHandler;
            this.startEventHandler = startEventHandler;

            this.style = style;

            // The old content is captured before the swap, since the swap replaces what the parent
            // shows.
            this.firstPage = CustomGraphics.ExtractImage(parentContainer);

            //Create the animation holder , position it exactly on top of the old parent, and add a clone image of it.
            animationContainer = new PictureBox
            {
                Width = parentContainer.Width,
                Height = parentContainer.Height,
                Top = parentContainer.Top,
                Left = parentContainer.Left,
                SizeMode = PictureBoxSizeMode.Normal,
                BackgroundImageLayout = ImageLayout.None
            };
            animationContainer.Image = firstPage.Clone() as Image;

            // The overlay goes into the parent's own parent at the same bounds, so it hides the
            // swap happening underneath.
            parentContainer.Parent.Controls.Add(animationContainer);
            animationContainer.BringToFront();

            parentContainer.Controls.Clear();
            parentContainer.Controls.Add(childContainer);

            if (startEventHandler != null)
            {
                startEventHandler(this, null);
            }

            // Captured after the child is added and the start handler has run, so changes made in
            // the handler appear in the final frame.
            this.secondPage = CustomGraphics.ExtractImage(parentContainer);
            this.timer = new Timer();
            timer.Tick += TimeToMove;


        }
        /// <summary>
        /// On Move callback. IT has the role of updating the images of the animation holder, to give the perception of movement. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeToMove(object sender, EventArgs e)
        {
            // A delay only affects the first tick. After it the normal interval is restored and
            // the delay is cleared, so it is spent once.
            if (DELAY_TIME > 0)
            {
                timer.Interval = UPDATE_TIME;
                DELAY_TIME = 0;
            }
            timer_step_counter++;//Increment the timer step counter
            timer.Enabled = false; //Disable the timer
            style.Move(); //Move the images in the animation holder accross, based on style
            if (timer_step_counter >= max_timer_steps) // if maximum seconds has been reached
            {
                Stop(); // Stop the animation
            }
            else
            {
                timer.Enabled = true; //Restart the timer
            }

        }

        /// <summary>
        /// Starts the animation
        /// </summary>
        public void Start()
        {
            timer.Interval = DELAY_TIME > 0 ? DELAY_TIME : UPDATE_TIME; //Set the update  interval
            // Integer division: 200 ms at 20 ms gives 10 steps. A TOTAL_TIME below UPDATE_TIME
            // gives 0, and the animation stops after one move.
            max_timer_steps = TOTAL_TIME / UPDATE_TIME; //Caclulcate the maximum number of steps the image must be moved, in order to complete the transition
            animationContainer.BringToFront(); //Ensure the animation container is the one in top
            // The style gets the step count and timings before the first tick so it can work out
            // its per-step motion.
            style.Start(animationContainer, firstPage, secondPage, max_timer_steps, UPDATE_TIME, TOTAL_TIME); //Start the style animation: usefull in styles like Elastic/Rubberbound, to calculate the equation constants
            timer.Enabled = true; //Initialize the Timer.
        }
        /// <summary>
        /// Cleans up after the animation, properly disposes of the objects
        /// </summary>
        public void Stop()
        {
            if (timer == null) return;
            timer.Enabled = false;

            // The timer is set to null after disposal, so Start cannot be called again after Stop.
            timer.Dispose();
            timer = null;

            timer_step_counter = 0;
            if (animationContainer.Image != null)
            {
                animationContainer.Image.Dispose();
            }
            if (animationContainer.BackgroundImage != null)
            {
                animationContainer.BackgroundImage.Dispose();
            }
            animationContainer.Dispose();
            firstPage.Dispose();
            secondPage.Dispose();

            // The style is reset before the done handler runs so the same style object can start a
            // new animation.
            style.Refresh();

            if (doneEventHandler != null)
            {
                doneEventHandler(parentContainer, null);
            }

            // Forces collection of the large snapshot bitmaps released just above.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
    /// <summary>
    /// A class dedicated for image only animations
    /// </summary>
    public class ImageAnimation
    {
        /// <summary>
        /// Animates between two images inside an existing PictureBox. The container stays in place,
        /// and on completion it shows secondPage.
        /// </summary>
        PictureBox animationContainer;
        private Image firstPage;
        private Image secondPage;
        private Boolean clearContainer; //Whether to clear or not
        EventHandler doneEventHandler;

        AnimationStyle style;

        Timer timer;
        public bool HasStopped { get { return _hasStopped; } }

        private bool _hasStopped;

        int UPDATE_TIME = 20;
        int timer_step_counter = 0;
        int max_timer_steps = 0;

        /// <summary>
        /// The length/how long will the animation, in miliseconds
        /// </summary>
        public int TOTAL_TIME = 200;//in milliseconds
        /// <summary>
        /// How long would the delay between two subsequent frames, in milliseconds
        /// </summary>
        public int DELAY_TIME = 0; //in milliseconds

        /// <summary>
        /// The initializer for the animation of the images.
        /// </summary>
        /// <param name="animationContainer">The animation holder, the resulting image will be displayed here.</param>
        /// <param name="firstPage">The first Image. This will be moves off the screen</param>
        /// <param name="secondPage">The second Image. This will be moved to the animation holder, incrementally</param>
        /// <param name="style">The style to be used during animation: wheter rubberbound, push, etc...</param>
        /// <param name="doneEventHandler">Event handler after the animation has finished</param>
        /// <param name="clearContainer">If the animation holder must bedisposed or left alone. If left alone, the animation should start from the image in the animation holder.</param>
        public ImageAnimation(PictureBox animationContainer, Image firstPage, Image secondPage, AnimationStyle style, EventHandler doneEventHandler = null, Boolean clearContainer = false)
        {
            this.animationContainer = animationContainer;

            //Resize the images to fit into the animationContainer picture box
            firstPage = CustomGraphics.ResizeImage(firstPage, animationContainer.Size, false);
            secondPage = CustomGraphics.ResizeImage(secondPage, animationContainer.Size, false);

            this.firstPage = firstPage;
            this.secondPage = secondPage;

            this.clearContainer = clearContainer;
            this.doneEventHandler = doneEventHandler;

            this.style = style;

            this.timer = new Timer();
            timer.Tick += TimeToMove;
            timer.Interval = UPDATE_TIME;



        }
        /// <summary>
        /// On Move callback function.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeToMove(object sender, EventArgs e)
        {
            if (DELAY_TIME > 0)
            {
                timer.Interval = UPDATE_TIME;
                DELAY_TIME = 0;
            }

            this.timer_step_counter++;//Increment the timer step counter
            timer.Enabled = false;//Disable the timer
            style.Move();//The animation style command to move the image accordingly
            // Unlike ControlAnimation, the timer is re-enabled before the step check. Stop then
            // disables and disposes it within the same tick.
            timer.Enabled = true;//Reenable the timer
            if (timer_step_counter >= max_timer_steps)// If the maximum number of steps has been reached, then stop the animation process
            {
                Stop();
            }

        }

        /// <summary>
        /// Start the animation
        /// </summary>
        public void Start()
        {
            this.timer.Interval = DELAY_TIME > 0 ? DELAY_TIME : UPDATE_TIME;
            this.max_timer_steps = TOTAL_TIME / UPDATE_TIME;
            this.style.Start(animationContainer, firstPage, secondPage, max_timer_steps, UPDATE_TIME, TOTAL_TIME);
            this.timer.Enabled = true;
        }

        /// <summary>
        /// Ends the animation, releases reousrces
        /// </summary>
        public void Stop()
        {
            if (this.timer == null) return;
            this.timer.Enabled = false;

            timer.Dispose();
            timer = null;

            this.timer_step_counter = 0;
            // Images already in the container are disposed only when clearContainer is set.
            // Otherwise the caller keeps ownership of them.
            if (clearContainer && animationContainer.Image != null)
            {
                animationContainer.Image.Dispose();
            }
            if (clearContainer && animationContainer.BackgroundImage != null)
            {
                animationContainer.BackgroundImage.Dispose();
            }

            // secondPage is not disposed. It becomes the container's displayed image.
            this.firstPage.Dispose();
            animationContainer.Image = secondPage;
            this.style.Refresh();

            if (doneEventHandler != null)
            {
                doneEventHandler(animationContainer, null);
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
            this._hasStopped = true;
        }

        public void Pause()
        {
            // After Stop the timer is null, so Pause and Continue do nothing then.
            if (this.timer == null)
            {
                return;
            }
            this.timer.Enabled = false;
        }

        public void Continue()
        {
            if (this.timer == null)
            {
                return;
            }
            this.timer.Enabled = true;
        }
    }
}
