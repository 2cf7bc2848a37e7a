/*
 * Shows one toast as a borderless topmost form holding an icon, a bold title and a wrapped
 * message, sized from the message within the given height limits. ShowAt picks an off-screen point
 * and slides the form in with a ControlAnimator, starting the close timer only once it arrives;
 * Dismiss, from the timer or a click, slides it back to that point. When the slide ends a
 * CloseHandler releases form, timer and pen, invokes the message callback if Dismiss got true, as
 * clicks pass, and hands the index to the owner's close handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using App.Controls;
using App.Editors;

namespace Dialogs
{
    class ToastNotification
    {
        #region 字段定义

        private const int iconSize = 40;
        private const int titleHeight = 20;
        private readonly int index;
        private readonly ToastMessage options;
        private readonly int width;
        private readonly int minHeight;
        private readonly int maxHeight;
        private readonly int height;
        private readonly Font font;
        private readonly int textHeight;
        private const int margin = 4;
        /// <summary>
        /// Set in ShowAt and used as both the start of the slide-in and the end of the slide-out.
        /// </summary>
        private Point hiddenLocation;
        private ControlMover mover;
        private readonly Color backColor = Color.White;
        private Timer closeTimer;
        private bool closing;
        private Form form;
        private readonly Action<int> closeHandler;
        private Pen borderPen;
        #endregion

        public ToastNotification(int index, ToastMessage option, Font titleFont,
            int width, int minHeight, int maxHeight, Action<int> closeHandler)
        {
            this.index = index;
            options = option;
            font = titleFont;
            this.width = width;
            this.minHeight = minHeight;
            this.maxHeight = maxHeight;
            this.closeHandler = closeHandler;
            // The message is measured at the text label's width to get its wrapped height.
            textHeight = ImageExtensions.MeasureTextFitted(option.Message, titleFont, new Size(width - 3 * margin - iconSize, 0)).Height;

            // Example with margin 4 and title 20: a 30-pixel message gives 58, raised to a minimum
            // of 60, so the text label gets 60 - 20 - 8 = 32; a 200-pixel message gives 228, cut
            // to a maximum of 120, leaving 92 with the overflow ending in an ellipsis.
            int height = textHeight + titleHeight + margin * 2;
            this.height = Math.Max(minHeight, Math.Min(maxHeight, height));
            textHeight = this.height - titleHeight - margin * 2;
            // This replaces the White initializer; the same accent is also used as the title
            // color.
            backColor = ImageExtensions.BlendColorWithWhite(option.AccentColor, 0.85f);
            BuildForm();
            mover = new LinearMover();
        }

        public int GetHeight()
        {
            return height;
        }

        private void BuildForm()
        {
            borderPen = new Pen(Color.DarkGray, 2);
            form = new Form
            {
                Width = width,
                Height = height,
                BackColor = backColor,
                FormBorderStyle = FormBorderStyle.None,
                ShowIcon = false,
                ShowInTaskbar = false,
                TopMost = true,
            };
            form.Paint += OnFormPaint;
            var iconBox = new PictureBox
            {
                Width = iconSize,
                Height = iconSize,
                Top = margin,
                Left = margin,
                SizeMode = PictureBoxSizeMode.Zoom,
            };
            if (options.Icon != null)
            {
                iconBox.Image = options.Icon;
            }

            form.Controls.Add(iconBox);

            // With width 300 the icon ends at 44, so both labels start at 48 and are 300 - 8 - 44
            // = 248 wide, ending 4 pixels short of the edge.
            var titleLabel = new Label
            {
                Width = width - 2 * margin - iconBox.Right,
                Height = titleHeight,
                Top = margin,
                Left = iconBox.Right + margin,
                Font = new Font(font, FontStyle.Bold),
                ForeColor = options.AccentColor,
                TextAlign = ContentAlignment.MiddleLeft,
                Text = options.Title,
                AutoEllipsis = true
            };
            form.Controls.Add(titleLabel);

            var textLabel = new Label
            {
                Width = width - 2 * margin - iconBox.Right,
                Height = textHeight,
                Top = titleLabel.Bottom,
                Left = iconBox.Right + margin,
                Font = font,
                ForeColor = Color.Black,
                TextAlign = ContentAlignment.TopLeft,
                Text = options.Message,
                AutoEllipsis = true
            };
            form.Controls.Add(textLabel);

            // Child controls take their own clicks, so each one is wired to the same dismissal as
            // the form.
            form.Click += OnFormClick;
            iconBox.Click += OnIconClick;
            titleLabel.Click += OnTitleClick;
            textLabel.Click += OnTextClick;
            form.FormClosed += OnFormClosed;

            // Not started here; OnShowComplete starts it after the slide-in.
            closeTimer = new Timer
            {
                Interval = options.Duration
            };
            closeTimer.Tick += OnCloseTimerTick;
        }

        private void CloseByClick()
        {
            Dismiss(true);
        }

        public void Dismiss(bool handle)
        {
            // Each call records its own click flag, but only the first call gets past the closing
            // check, so a click during a timer slide-out does not invoke the callback.
            CloseHandler methodClass = new CloseHandler();
            methodClass.owner = this;
            methodClass.immediate = handle;
            if (closing)
            {
                return;
            }
            closeTimer.Stop();
            closing = true;
            // Slides from wherever the form is now to the hidden point; the completion handler
            // does the cleanup.
            ControlAnimator animator = new ControlAnimator(form, form.Location, hiddenLocation, mover, methodClass.OnSlideComplete);
            animator.Begin();
        }

        public void Release()
        {
            if (form != null)
            {
                // TopMost is cleared before the form is disposed; each part is null-checked before
                // disposal.
                form.TopMost = false;
                form.Dispose();
            }
            if (closeTimer != null)
            {
                closeTimer.Stop();
                closeTimer.Dispose();
            }
            if (borderPen != null)
            {
                borderPen.Dispose();
            }
        }

        public void ShowAt(Point ph)
        {
            // The anchor is the toast's bottom-left corner; the form's top is placed height pixels
            // above it.
            Point phOfGround = new Point(ph.X, ph.Y - height);
            Rectangle rectangle = Screen.PrimaryScreen.WorkingArea;
            int centerX = rectangle.Width / 2;
            int phOfGroundX = phOfGround.X + width / 2;
            // Entry side: within 20 pixels of the working area's horizontal centre the toast drops
            // from above, left of x 100 it enters from the left, otherwise from the right. Example
            // on a 1920-wide area with a 300-wide toast: x 810 centres at 960, so it comes from
            // (810, -height - 10); x 50 comes from (-310, top).
            if (Math.Abs(centerX - phOfGroundX) < 20)
            {
                hiddenLocation = new Point(centerX - width / 2, -height - 10);
            }
            else if (phOfGround.X < 100)
            {
                hiddenLocation = new Point(-width - 10, phOfGround.Y);
            }
            else
            {
                hiddenLocation = new Point(rectangle.Width + 10, phOfGround.Y);
            }

            form.Show();
            ControlAnimator sPosAni = new ControlAnimator(form, hiddenLocation, phOfGround, mover, OnShowComplete);
            sPosAni.Begin();
        }

        private void OnFormPaint(object sender, PaintEventArgs x)
        {
            Control control = (Control)sender;
            if (borderPen != null)
            {
                x.Graphics.DrawRectangle(borderPen, control.ClientRectangle);
            }
        }

        private void OnFormClick(object sender, EventArgs x)
        {
            CloseByClick();
        }

        private void OnIconClick(object sender, EventArgs x)
        {
            CloseByClick();
        }

        private void OnTitleClick(object sender, EventArgs x)
        {
            CloseByClick();
        }

        private void OnTextClick(object sender, EventArgs x)
        {
            CloseByClick();
        }

        private void OnFormClosed(object sender, FormClosedEventArgs x)
        {
            if (closeTimer != null)
            {
                closeTimer.Dispose();
            }
        }

        private void OnCloseTimerTick(object sender, EventArgs x)
        {
            closeTimer.Stop();
            // A timer dismissal passes false, so the message callback is not invoked.
            Dismiss(false);
        }

        private void OnShowComplete(object sender, EventArgs x)
        {
            closeTimer.Start();
        }

        /// <summary>
        /// Carries the toast and the click flag of one dismissal to the slide-out completion.
        /// </summary>
        sealed class CloseHandler
        {
            internal ToastNotification owner;
            internal bool immediate;

            internal void OnSlideComplete(object sender, EventArgs x)
            {
                // The form is released before the callback runs, and only then is the owner given
                // the index.
                owner.Release();
                if (immediate)
                {
                    var handle = owner.options.Callback;
                    handle?.Invoke(owner.options.Tag);
                }
                owner.closeHandler?.Invoke(owner.index);
            }
        }
    }
}
