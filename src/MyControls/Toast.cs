/*
 * Shows one short-lived coloured panel at a time inside a host control, holding either a text
 * label or a control from the caller, and removes it once its display time has passed. All state
 * is static and shared. ShowText and ShowControl first tear down any toast still showing through
 * ReInitializeToast, build a fresh panel, attach it to the host, place it through
 * CalculateAdjustments and start the shared timer. Each tick then goes to RemoveToast. It adds the
 * interval to the elapsed time and either removes the panel or lets MoveToast shift it by stepX
 * and stepY, which gives the sliding positions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyControls
{
    public class Toast
    {
        /// <summary>
        /// The timer is used to handle displaying time of the Toast
        /// </summary>
        private static bool timerRegistered = false;
        /// <summary>
        /// The one timer shared by every toast. Its interval is the tick size used both for the
        /// elapsed time in RemoveToast and for the step count in CalculateAdjustments. Its Tick
        /// handler is attached on first use in ReInitializeToast, not here.
        /// </summary>
        private static Timer timer = new Timer() { Interval = TIMER_INTERVAL };
        /// <summary>
        /// Read once, when the type is first used, by passing
        /// Localization.Strings.D3022E_ColorString() through ColorTranslator.FromHtml. Every panel
        /// built by IntializePanel gets this colour.
        /// </summary>
        private static Color TOAST_BACK_COLOR = System.Drawing.ColorTranslator.FromHtml(Localization.Strings.D3022E_ColorString());
        /// <summary>
        /// This is a const, so the timer initializer above can use it whatever the order of the
        /// static fields.
        /// </summary>
        private const int TIMER_INTERVAL = 100;

        /// <summary>
        /// The six two-part names, LeftRight through DownTopDiagonal, get non-zero steps and slide
        /// across the host on each tick. The other seven place the panel once and leave it still.
        /// </summary>
        public enum Position
        {
            Center,
            Cursor,
            Left,
            Right,
            Top,
            Down,
            Start,
            LeftRight,
            RightLeft,
            TopDown,
            DownTop,
            TopDownDiagonal,
            DownTopDiagonal
        }
        private static Panel theToastHolder;
        private static Position position = Position.Center;
        public const int LENGTH_LONG = 10000;
        public const int LENGTH_MEDIUM = 6000;
        public const int LENGTH_SHORT = 3000;

        private static int waitTime = LENGTH_MEDIUM;
        /// <summary>
        /// Milliseconds of ticks counted since the current toast was shown. RemoveToast compares it
        /// with waitTime.
        /// </summary>
        private static int timerWaitTime = 0;

        private const int WAIT_TIME_FOR_1000MS = 30;
        /// <summary>
        /// Pixels added to Left and Top on every tick. They are non-zero only for the sliding
        /// positions.
        /// </summary>
        private static int stepX = 0;
        private static int stepY = 0;
        /// <summary>
        /// Displays a string message in a message box styled panel attached to context control. Use this when you are about to display tips or messages to the user
        /// </summary>
        /// <param name="context"></param>
        /// <param name="text"></param>
        /// <param name="waitTime"></param>
        /// <param name="position"></param>
        public static void ShowText(Control context, String text, int waitTime = LENGTH_MEDIUM, Position position = Position.Center)
        {
            // This must run first. It disposes any previous panel and resets the shared fields,
            // which is what keeps toasts to one at a time.
            ReInitializeToast();
            IntializePanel();
            Toast.waitTime = waitTime;
            // The label sits at 5,5 inside the auto-sized panel, so the panel grows to fit the
            // text plus its padding.
            Label myLabel = new Label
            {
                Text = text,
                Left = 5,
                Top = 5,
                Padding = new System.Windows.Forms.Padding(10),
                AutoSize = true,
                ForeColor = Color.White,
                Font = new Font(Localization.Strings._5519_MSSansSerif(), 11.0F, FontStyle.Regular)
            };

            // The label and the panel are attached before CalculateAdjustments, because that
            // method reads the panel's Width and Height to align it within the host.
            theToastHolder.Controls.Add(myLabel);
            context.Controls.Add(theToastHolder);
            Toast.position = position;
            CalculateAdjustments(context);
            // The timer starts only after the panel has been placed, so the first tick moves it
            // from its start position.
            timer.Enabled = true;
            theToastHolder.BringToFront();
        }
        /// <summary>
        /// Displays an initialized control into a panel with similar style as Toast.ShowText. This is usefull to display information in a temporal  manner.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="content"></param>
        /// <param name="waitTime"></param>
        /// <param name="position"></param>
        public static void ShowControl(Control context, Control content, int waitTime = LENGTH_MEDIUM, Position position = Position.Center)
        {
            // Same sequence as ShowText. Here content becomes a child of the panel, so disposing
            // the panel when the toast ends disposes content with it.
            ReInitializeToast();
            IntializePanel();
            Toast.waitTime = waitTime;
            theToastHolder.Controls.Add(content);
            context.Controls.Add(theToastHolder);
            Toast.position = position;
            CalculateAdjustments(context);
            timer.Enabled = true;
            theToastHolder.BringToFront();
        }
        /// <summary>
        /// Calculates the time adjustments in Top and Left directions based the Toast.position value. This is useful for calculated animations.
        /// </summary>
        /// <param name="context"></param>
        private static void CalculateAdjustments(Control context)
        {
            // The number of ticks the toast lives, rounded up. For example, waitTime 6000 with a
            // 100 ms interval gives 60, and 6050 gives 61.
            int timerCounts = Convert.ToInt32(Math.Ceiling(waitTime / (double)TIMER_INTERVAL));
            int totalDifferenceWidth = context.Width - theToastHolder.Width;
            int totalDifferenceHeight = context.Height - theToastHolder.Height;

            int halfDifferenceWidth = (context.Width - theToastHolder.Width) / 2;
            int halfDifferenceHeight = (context.Height - theToastHolder.Height) / 2;

            // Worked example: host 800x600, panel 200x100, waitTime 6000. The difference is 500 in
            // height, so stepY = -500/60, which truncates to -8. The panel starts at Top 500.
            // RemoveToast moves it on ticks 1 to 59 and removes it on tick 60, so it ends near Top
            // 28, not at 0.
            if (position == Position.DownTop)
            {
                stepX = 0;
                stepY = -totalDifferenceHeight / timerCounts;
                theToastHolder.Left = halfDifferenceWidth;
                theToastHolder.Top = totalDifferenceHeight;
            }

            else if (position == Position.TopDown)
            {
                stepX = 0;
                stepY = totalDifferenceHeight / timerCounts;
                theToastHolder.Left = halfDifferenceWidth;
                theToastHolder.Top = 0;
            }

            else if (position == Position.LeftRight)
            {
                // It starts at the left edge and moves right by a whole-pixel step, truncated
                // toward zero. If the panel is as wide as the host, the step is 0 and it stays
                // still.
                stepX = totalDifferenceWidth / timerCounts;
                stepY = 0;

                theToastHolder.Left = 0;
                theToastHolder.Top = halfDifferenceHeight;
            }
            else if (position == Position.RightLeft)
            {
                stepX = -totalDifferenceWidth / timerCounts;
                stepY = 0;

                theToastHolder.Left = totalDifferenceWidth;
                theToastHolder.Top = halfDifferenceHeight;
            }

            else if (position == Position.TopDownDiagonal)
            {
                // Each axis is divided and truncated on its own, so the path may not follow the
                // host's exact diagonal.
                stepX = totalDifferenceWidth / timerCounts;
                stepY = totalDifferenceHeight / timerCounts;
                theToastHolder.Left = 0;
                theToastHolder.Top = 0;
            }

            else if (position == Position.DownTopDiagonal)
            {
                stepX = -totalDifferenceWidth / timerCounts;
                stepY = -totalDifferenceHeight / timerCounts;
                theToastHolder.Left = totalDifferenceWidth;
                theToastHolder.Top = totalDifferenceHeight;
            }

            else
            {
                // Fixed positions leave stepX and stepY unchanged. They start at zero, and
                // ReInitializeToast zeroes them whenever a previous toast existed, so for these
                // positions MoveToast only brings the panel to the front.
                switch (position)
                {
                    case Position.Center:
                        theToastHolder.Left = halfDifferenceWidth;
                        theToastHolder.Top = halfDifferenceHeight;
                        break;
                    case Position.Left:
                        theToastHolder.Left = 0;
                        theToastHolder.Top = halfDifferenceHeight;
                        break;
                    case Position.Right:
                        theToastHolder.Left = totalDifferenceWidth;
                        theToastHolder.Top = halfDifferenceHeight;
                        break;
                    case Position.Top:
                        theToastHolder.Left = halfDifferenceWidth;
                        theToastHolder.Top = 0;
                        break;
                    case Position.Down:
                        theToastHolder.Left = halfDifferenceWidth;
                        theToastHolder.Top = totalDifferenceHeight;
                        break;
                    case Position.Start:
                        theToastHolder.Left = 0;
                        theToastHolder.Top = 0;
                        break;
                    case Position.Cursor:
                        CalculateAdjustmentsForCursor(context);
                        break;
                }
            }
        }
        /// <summary>
        /// Reinitializes values and disposes of the previous toast panel
        /// </summary>
        private static void ReInitializeToast()
        {
            // The flag keeps RemoveToast from being attached more than once. A second subscription
            // would run it twice per tick and halve the display time.
            if (!timerRegistered)
            {
                timer.Tick += RemoveToast;
            }
            timerRegistered = true;
            // The timer is stopped before the old panel is disposed, so no tick reaches a disposed
            // panel. The shared fields then go back to their defaults for the next toast.
            if (theToastHolder != null)
            {
                timer.Enabled = false;
                theToastHolder.Dispose();
                position = Position.Center;
                waitTime = LENGTH_MEDIUM;
                stepX = 0;
                stepY = 0;
                timerWaitTime = 0;

            }
        }
        /// <summary>
        /// Intializes a new Panel to hold the Toast msg
        /// </summary>
        private static void IntializePanel()
        {
            // GrowAndShrink makes the panel fit its single child exactly. Its size is what
            // CalculateAdjustments uses for placement.
            theToastHolder = new Panel
            {
                BackColor = TOAST_BACK_COLOR,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

        }
        private static void CalculateAdjustmentsForCursor(Control context)
        {
            // The cursor is converted to the host's client coordinates and clamped at zero on the
            // top and left only. For example, a client point of (-30, 40) puts the panel at (2,
            // 42).
            Point point = context.PointToClient(Cursor.Position);
            int x = Math.Max(0, point.X);
            int y = Math.Max(0, point.Y);
            theToastHolder.Left = x + 2;
            theToastHolder.Top = y + 2;
        }
        /// <summary>
        /// Removes the toastHolder panel after its time just expires. The display time is Toast.waitTime
        /// </summary>
        static void RemoveToast(object sender, EventArgs args)
        {
            // Each tick adds the timer's interval. With waitTime 3000 and a 100 ms interval, the
            // toast is removed on the 30th tick.
            timerWaitTime += timer.Interval;
            if (timerWaitTime >= waitTime)
            {
                // ReInitializeToast disposes the panel and stops the timer. Clearing the reference
                // afterwards stops the next ReInitializeToast from disposing it again and
                // resetting state a second time.
                ReInitializeToast();
                theToastHolder = null;
                return;
            }
            MoveToast();
        }
        /// <summary>
        /// Updates the display position of the Toast panel. This is usefuly for animations. 
        /// </summary>
        static void MoveToast()
        {
            // The guard covers a panel that has been disposed or cleared between ticks.
            if (theToastHolder == null || theToastHolder.IsDisposed)
            {
                return;
            }
            theToastHolder.Left += stepX;
            theToastHolder.Top += stepY;
            // The panel is raised on every tick, so it stays above controls added to the host
            // after it was shown.
            theToastHolder.BringToFront();
        }
    }
}
