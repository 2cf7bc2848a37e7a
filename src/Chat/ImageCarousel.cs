/*
 * Runs a timed slideshow inside a host control. The constructor turns each dictionary into an
 * ImageItem. When there is at least one, it builds a picture box above a centred row of clickable
 * dots and creates a stopped timer. Restart shows the first slide, and it starts the timer when
 * there is more than one. Each tick or dot click picks a new index, and StartTransition animates
 * to that slide. OnTransitionFinished then recolours the dots and re-arms the timer. Hovering the
 * picture pauses, leaving resumes, clicking opens the current slide's source, and Release stops
 * the timer and disposes the dots.
 */
using System.Collections.Generic;

namespace Chat
{
    class ImageCarousel
    {
/// <summary>
/// True when the constructor got no entries; nothing else is built then, so the timer, picture box,
/// animator and dots stay unset.
/// </summary>
public bool IsEmpty()
{
    return items.Count == 0;
}
        private List<CarouselItem> items = new List<CarouselItem>();
        /// <summary>
        /// Slide delay in milliseconds (10000 = 10 s); it is copied into the timer only in
        /// BuildLayout, so later changes do not reach an existing timer.
        /// </summary>
        public int SlideInterval = 10000;
        /// <summary>
        /// Height of the dot strip under the picture; the picture gets the host height minus this
        /// value.
        /// </summary>
        int navigationHeight = 50;
        /// <summary>
        /// Each dot is 20 px square with a 2 px margin on every side, so it takes 24 px in the row.
        /// </summary>
        int dotSize = 20;
        int dotMargin = 2;
        private System.Windows.Forms.Control host;
        private System.Collections.Generic.List<App.Controls.EllipsePanel> dots = new System.Collections.Generic.List<App.Controls.EllipsePanel>();
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.FlowLayoutPanel dotPanel;
        private System.Windows.Forms.Timer timer;
        private System.Drawing.Color dotColor;
        private System.Drawing.Color activeDotColor;
        public App.Controls.AnimationBase Animator;
        private App.Controls.PictureTransition transition;
        /// <summary>
        /// currentIndex is the slide being shown or animated to, and previousIndex is the slide
        /// whose dot is lit; the two match again once a transition finishes.
        /// </summary>
        private int currentIndex;
        private int previousIndex;
        /// <summary>
        /// Set for the whole of a transition; while it is set, ticks, dot clicks and picture clicks
        /// are ignored.
        /// </summary>
        private bool isAnimating;
        private bool isPaused = false;
        private int itemCount = 0;
        public ImageCarousel(System.Windows.Forms.Control x, List<Dictionary<string, string>> y, System.Drawing.Color z, System.Drawing.Color ai)
        {
            this.items = new System.Collections.Generic.List<CarouselItem>();
            foreach (Dictionary<string, string> entry in y)
            {
                this.items.Add(new App.Pages.ImageItem(entry));
            }
            this.host = x;
            this.dotColor = z;
            this.activeDotColor = ai;
            this.itemCount = y.Count;
            if (y.Count == 0)
            {
                return;
            }
            this.Animator = new App.Editors.ZoomToFit(1, true);
            this.BuildLayout();
        }
        public void BuildLayout()
        {
            var container = this.host;
            container.Controls.Clear();
            int width = this.host.Width;
            // For example, a 400×300 host gives a 400×250 picture, with the navigation strip
            // placed at top 250.
            int height = this.host.Height - this.navigationHeight;
            var picture = new System.Windows.Forms.PictureBox();
            picture.Width = width;
            picture.Height = height;
            picture.Margin = new System.Windows.Forms.Padding(0);
            picture.Top = 0;
            picture.Left = 0;
            picture.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox = picture;
            this.pictureBox.Click += this.OnPictureClick;
            this.pictureBox.MouseEnter += this.OnPictureMouseEnter;
            this.pictureBox.MouseLeave += this.OnPictureMouseLeave;
            var navigation = this.BuildNavigation();
            navigation.Top = height;
            container.Controls.Add(this.pictureBox);
            container.Controls.Add(navigation);
            // The timer is created stopped; StartTransition clones the picture box image, which is
            // first set by Restart.
            this.timer = new System.Windows.Forms.Timer();
            this.timer.Interval = this.SlideInterval;
            this.timer.Tick += this.OnTimerTick;
        }
        private void OnPictureMouseLeave(object x, System.EventArgs y)
        {
            this.Resume();
        }
        private void OnPictureMouseEnter(object x, System.EventArgs y)
        {
            this.Pause();
        }
        private System.Windows.Forms.Panel BuildNavigation()
        {
            var panel = new System.Windows.Forms.Panel();
            panel.Width = this.host.Width;
            panel.Height = this.navigationHeight;
            panel.Margin = new System.Windows.Forms.Padding(0);
            panel.Left = 0;
            System.Windows.Forms.FlowLayoutPanel flow = new System.Windows.Forms.FlowLayoutPanel();
            flow.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            flow.AutoSize = true;
            flow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.dotPanel = flow;
            int count = this.items.Count;
            for (int index = 0; index < count; index++)
            {
                var dot = new App.Controls.EllipsePanel(this.dotColor);
                dot.Width = this.dotSize;
                dot.Height = this.dotSize;
                dot.Margin = new System.Windows.Forms.Padding(this.dotMargin);
                dot.Tag = index;
                dot.AutoSize = false;
                dot.Cursor = System.Windows.Forms.Cursors.Hand;
                dot.Click += this.OnDotClick;
                this.dotPanel.Controls.Add(dot);
                this.dots.Add(dot);
            }
            panel.Controls.Add(this.dotPanel);
            // Centres the auto-sized dot row: three 24 px dots make a 72 px row, which in a 400 px
            // panel starts at 164.
            this.dotPanel.Left = (panel.Width - this.dotPanel.Width) / 2;
            this.dotPanel.Top = (panel.Height - this.dotPanel.Height) / 2;
            return panel;
        }
        private void SetDotState(App.Controls.EllipsePanel x, bool y = false)
        {
            System.Drawing.Color color = y ? this.activeDotColor : this.dotColor;
            x.FillColor = color;
        }
        private void OnDotClick(object x, System.EventArgs y)
        {
            var control = x as System.Windows.Forms.Control;
            int index = (int)control.Tag;
            this.ShowSlide(index);
        }
        private void OnPictureClick(object x, System.EventArgs y)
        {
            this.OpenCurrentLink();
        }
        /// <summary>
        /// Clicks during a transition are ignored. A source that passes the whole-match test, the
        /// same test ImageItem uses to set the link kind, goes to Process.Start, and any other
        /// non-empty source goes to in-app navigation.
        /// </summary>
        private void OpenCurrentLink()
        {

            if (this.isAnimating || this.IsEmpty())
            {
                return;
            }
            string source = this.GetSlideSource(this.currentIndex);
            if (source.Length == 0)
            {
                return;
            }
            if (App.Controls.StringHelpers.IsWholeMatch(source))
            {
                System.Diagnostics.Process.Start(source);
                return;
            }
            if (source.Length > 0)
            {
                App.Navigation.ActivityNames.TryNavigate(source, App.StringTable.GetString3());
            }
        }
        private void OnTimerTick(object x, System.EventArgs y)
        {
            this.ShowNext();
        }
        private void OnTransitionFinished(object x, System.EventArgs y)
        {
            // Dots are recoloured before previousIndex moves, because the old lit dot is found
            // through it. The timer is re-armed here and not in StartTransition, so the next
            // interval counts from the end of the animation.
            this.isAnimating = false;
            this.SetDotState(this.dots[this.previousIndex]);
            this.SetDotState(this.dots[this.currentIndex], true);
            this.previousIndex = this.currentIndex;
            if (!this.isPaused)
            {
                this.timer.Enabled = true;
            }
        }
        private void ShowSlide(int x)
        {
            // Clicking the dot of the slide already shown does nothing; tags run from 0 to count −
            // 1, so the modulo leaves a dot index unchanged.
            if (this.isAnimating || this.isPaused || x == this.currentIndex)
            {
                return;
            }
            this.currentIndex = x % this.itemCount;
            this.StartTransition();
        }
        private void ShowNext()
        {
            if (this.isAnimating || this.isPaused)
            {
                return;
            }
            // Wraps to the first slide: with three slides, index 2 moves to 0.
            this.currentIndex = (this.currentIndex + 1) % this.itemCount;
            this.StartTransition();
        }
        private void StartTransition()
        {
            // Stopping the timer keeps a tick from starting a second transition while this one
            // runs.
            this.timer.Enabled = false;
            this.isAnimating = true;
            var previousImage = this.pictureBox.Image.Clone() as System.Drawing.Image;
            System.Drawing.Image nextImage = this.GetSlideImage(this.currentIndex);
            // The direction is the negated index difference: moving from 0 to 2 gives −2, while
            // wrapping from 2 to 0 gives +2.
            this.Animator.SetDirection(-(this.currentIndex - this.previousIndex));
            App.Controls.PictureTransition pictureTransition = new App.Controls.PictureTransition(this.pictureBox, previousImage, nextImage, this.Animator, this.OnTransitionFinished, false);
            this.transition = pictureTransition;
            this.transition.Start();
        }
        public void Restart()
        {
            var current = this.transition;
            // A running transition is finished first, and the dot of the slide it left is reset;
            // then slide 0 is shown fitted to the picture box and its dot lit.
            if (current != null && !current.IsFinished())
            {
                this.transition.Finish();
                this.SetDotState(this.dots[this.previousIndex]);
            }
            this.currentIndex = 0;
            this.previousIndex = 0;
            this.pictureBox.Image = this.GetSlideImage(this.currentIndex, true);
            this.isPaused = false;
            this.isAnimating = false;
            if (this.itemCount > 1)
            {
                this.timer.Enabled = true;
            }
            this.SetDotState(this.dots[0], true);
        }
        public void Pause()
        {
            this.timer.Enabled = false;
            this.isPaused = true;
        }
        public void Resume()
        {
            this.isPaused = false;
            // While a transition runs the timer stays off; OnTransitionFinished turns it on when
            // the animation ends, because isPaused is now false.
            if (!this.isAnimating && this.itemCount > 1)
            {
                this.timer.Enabled = true;
            }
        }
        private System.Drawing.Image GetSlideImage(int x, bool y = false)
        {
            var item = this.items[x];
            int index = x;
            System.Drawing.Size size;
            // Only Restart asks for a fitted image; transitions pass a 0×0 size, which ImageItem
            // treats as no resize.
            if (!y)
            {
                System.Drawing.Size empty;
                empty = new System.Drawing.Size();
                size = empty;
            }
            else
            {
                size = this.pictureBox.Size;
            }
            return item.GetImage(index, size);
        }
        private string GetSlideSource(int x)
        {
            return this.items[x].GetSource();
        }
        public void Release()
        {
            // Stops and disposes the timer and disposes every dot; the picture box and navigation
            // panel stay in the host.
            this.timer.Enabled = false;
            this.timer.Dispose();
            foreach (App.Controls.EllipsePanel dot in this.dots)
            {
                dot.Dispose();
            }
            this.dots.Clear();
        }
    }
}
