/*
 * Moves Windows Forms controls frame by frame. SlideLeftRight moves two controls along Top itself.
 * SlideIn and SlideInNext only compute the next positions and return them under the STRINGS keys;
 * the caller applies them and calls again until MOVEDONE_EVENT is 1. GrowOutControl runs its own
 * timer: the target goes in the timer's Tag, the timer-to-control pair goes in ctrlTag, and the
 * shared tick handler resizes the control about its centre until it snaps to the target and the
 * timer is disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenteVia
{
    // THESE METHODS ARE USED TO MOVE IN/OUT AND GROW CONTROLS

    public static class ControlSlideStyle
    {
        /// <summary>
        /// The last nudge given to the outgoing control when SlideIn finishes.
        /// </summary>
        private const int MOVE_DOWN_STEP = 10;

        /// <summary>
        /// Serves both as the grow timer interval in milliseconds and as the minimum growth per
        /// side per tick.
        /// </summary>
        private const int MOVE_UP_STEP = 2;

        private const int GROWTH_STEP = 20;

        /// <summary>
        /// Moves both controls by movStep on every call, and InCtrl stops at marginSize once the
        /// next step would pass it. Done is reported only when InCtrl is in place and OutCtrl has
        /// fully left the parent; OutCtrl is then parked extraHidden pixels past the edge. movStep
        /// must be non-zero, since a zero step never finishes.
        /// </summary>
        public static Dictionary<string, int> SlideLeftRight(Control InCtrl, Control OutCtrl, int movStep, int marginSize, int parentHeight, int extraHidden, Control ctrl1, Control ctrl2)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();

            int doneStatus = 0;

            int newTop = InCtrl.Top + movStep;
            bool inCtrlTopDone = false;

            OutCtrl.Top = OutCtrl.Top + movStep;

            // Example: Top 25, movStep -20 and margin 10 give newTop 5, which passes 10 moving up,
            // so Top is set to 10.
            if ((movStep < 0 && newTop < marginSize) || (movStep > 0 && newTop > marginSize))
            {
                InCtrl.Top = marginSize;
                inCtrlTopDone = true;
            }
            else
            {
                InCtrl.Top = newTop;
            }

            if (inCtrlTopDone)
            {
                if ((movStep < 0 && OutCtrl.Top < (-1) * OutCtrl.Height) || (movStep > 0 && OutCtrl.Top > parentHeight))
                {
                    if (movStep < 0)
                    {
                        OutCtrl.Top = (-1) * OutCtrl.Height - extraHidden;
                    }
                    else
                    {
                        OutCtrl.Top = parentHeight + extraHidden;
                    }

                    doneStatus = 1;
                }
            }

            result[STRINGS.MOVEDONE_EVENT] = doneStatus;

            return result;
        }

        /// <summary>
        /// Returns the next positions without moving anything. OutCtrl gets the same offsets as
        /// InCtrl, so the pair travels together. Within one step of the finish, InCtrl is snapped
        /// there, OutCtrl gets one MOVE_DOWN_STEP nudge and done is set. Every call fills all five
        /// keys.
        /// </summary>
        public static Dictionary<string, int> SlideIn(Control InCtrl, Control OutCtrl, Control parentCtrl, int movStep, double finishLeft, double finishTop)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();

            int doneStatus = 0;

            double lengthX = InCtrl.Left - finishLeft;
            double lengthY = InCtrl.Top - finishTop;

            double length = Math.Round(Math.Sqrt(lengthX * lengthX + lengthY * lengthY));

            // Example: 100 px from the target at step 10 gives 10 repeats, so each offset is one
            // tenth of the remaining distance. The length is taken as at least 1, so the division
            // stays finite when already at the finish.
            double repeatCount = Math.Max(length, 1) / movStep;

            // Example: InCtrl at Left 100, Top 0, with the finish at 0,0 and step 10, gives
            // repeatCount 10, leftOffset -10 and topOffset 0. Convert.ToInt32 rounds halves to
            // even.
            int leftOffset = -Convert.ToInt32((InCtrl.Left - finishLeft) / repeatCount);
            int topOffset = Convert.ToInt32(-(InCtrl.Top - finishTop) / repeatCount);

            if (length > movStep)
            {
                result[STRINGS.OUTCONTROL_TOP_KEY] = OutCtrl.Top + topOffset;
                result[STRINGS.OUTCONTROL_LEFT_KEY] = OutCtrl.Left + leftOffset;

                result[STRINGS.INCONTROL_TOP_KEY] = InCtrl.Top + topOffset;
                result[STRINGS.INCONTROL_LEFT_KEY] = InCtrl.Left + leftOffset;
            }
            else
            {
                result[STRINGS.INCONTROL_TOP_KEY] = Convert.ToInt32(finishTop);
                result[STRINGS.INCONTROL_LEFT_KEY] = Convert.ToInt32(finishLeft);

                // The nudge follows the sign of the offset on each axis; a zero offset leaves that
                // coordinate unchanged.
                if(leftOffset < 0)
                {
                    result[STRINGS.OUTCONTROL_LEFT_KEY] = OutCtrl.Left - MOVE_DOWN_STEP; 
                }
                else if (leftOffset > 0)
                {
                    result[STRINGS.OUTCONTROL_LEFT_KEY] = OutCtrl.Left + MOVE_DOWN_STEP;
                }
                else
                {
                    result[STRINGS.OUTCONTROL_LEFT_KEY] = OutCtrl.Left;
                }


                if (topOffset < 0)
                {
                    result[STRINGS.OUTCONTROL_TOP_KEY] = OutCtrl.Top - MOVE_DOWN_STEP; 
                }
                else if (topOffset > 0)
                {
                    result[STRINGS.OUTCONTROL_TOP_KEY] = OutCtrl.Top + MOVE_DOWN_STEP;
                }
                else
                {
                    result[STRINGS.OUTCONTROL_TOP_KEY] = OutCtrl.Top;
                }

                doneStatus = 1;
            }

            result[STRINGS.MOVEDONE_EVENT] = doneStatus;

            return result;
        }

        /// <summary>
        /// Same stepping as SlideIn for a single control; the result holds only the InCtrl keys and
        /// the done flag.
        /// </summary>
        public static Dictionary<string, int> SlideInNext(Control InCtrl, Control parentCtrl, int movStep, double finishLeft, double finishTop)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();

            int doneStatus = 0;

            double lengthX = InCtrl.Left - finishLeft;
            double lengthY = InCtrl.Top - finishTop;

            double length = Math.Round(Math.Sqrt(lengthX * lengthX + lengthY * lengthY));

            double repeatCount = Math.Max(length, 1) / movStep;

            int leftOffset = -Convert.ToInt32((InCtrl.Left - finishLeft) / repeatCount);
            int topOffset = Convert.ToInt32(-(InCtrl.Top - finishTop) / repeatCount);

            if (length > movStep)
            {
                result[STRINGS.INCONTROL_TOP_KEY] = InCtrl.Top + topOffset;
                result[STRINGS.INCONTROL_LEFT_KEY] = InCtrl.Left + leftOffset;
            }
            else
            {
                result[STRINGS.INCONTROL_TOP_KEY] = Convert.ToInt32(finishTop);
                result[STRINGS.INCONTROL_LEFT_KEY] = Convert.ToInt32(finishLeft);

                doneStatus = 1;
            }

            result[STRINGS.MOVEDONE_EVENT] = doneStatus;

            return result;
        }

        /// <summary>
        /// Lets the single static tick handler find which control a timer animates; an entry is
        /// removed when its animation ends.
        /// </summary>
        private static Dictionary<System.Windows.Forms.Timer, Control> ctrlTag = new Dictionary<System.Windows.Forms.Timer, Control>();

        /// <summary>
        /// Only starts the animation and returns at once. A smaller final width shrinks the
        /// control, which is hidden when it finishes.
        /// </summary>
        public static void GrowOutControl(Control ctrToMove, int finalWidth, int finalHeight, int finalLeft, int finalTop)
        {
            System.Windows.Forms.Timer growTimer = new System.Windows.Forms.Timer();
            growTimer.Interval = MOVE_UP_STEP;

            Dictionary<string, int> tagMap = new Dictionary<string, int>();
            tagMap[STRINGS.FINALWIDTH_KEY] = finalWidth;
            tagMap[STRINGS.FINALHEIGHT_KEY] = finalHeight;
            tagMap[STRINGS.FINALLEFT_KEY] = finalLeft;
            tagMap[STRINGS.FINALTOP_KEY] = finalTop;

            // The per-tick change is 1/20 of the size difference, at least 2 px. Example: growing
            // from 100 to 500 gives 20 px per side per tick. For the height, a difference under 20
            // gives 0, so the sign is 0 and the growth is 0; the width sign uses the full difference.
            int widthDiff = (finalWidth - ctrToMove.Width) / GROWTH_STEP;
            int heightDiff = (finalHeight - ctrToMove.Height) / GROWTH_STEP;

            tagMap[STRINGS.WIDTH_GROWTH_KEY] = Math.Sign(finalWidth - ctrToMove.Width) * Convert.ToInt32(Math.Max(MOVE_UP_STEP, Math.Abs(widthDiff)));
            tagMap[STRINGS.HEIGHT_GROWTH_KEY] = Math.Sign(heightDiff) * Convert.ToInt32(Math.Max(MOVE_UP_STEP, Math.Abs(heightDiff)));

            ctrToMove.Visible = true;
            growTimer.Tag = tagMap;

            ctrlTag[growTimer] = ctrToMove;
            growTimer.Tick += GrowTimer_Tick;

            growTimer.Enabled = true;
        }

        private static void GrowTimer_Tick(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)sender;
            Control ctrToMove = ctrlTag[timer];

            Dictionary<string, int> tagMap = (Dictionary<string, int>)timer.Tag;

            int wPixelGrowth = tagMap[STRINGS.WIDTH_GROWTH_KEY];
            int hPixelGrowth = tagMap[STRINGS.HEIGHT_GROWTH_KEY];

            int finalWidth = tagMap[STRINGS.FINALWIDTH_KEY];
            int finalHeight = tagMap[STRINGS.FINALHEIGHT_KEY];

            int finalLeft = tagMap[STRINGS.FINALLEFT_KEY];
            int finalTop = tagMap[STRINGS.FINALTOP_KEY];

            // Growth ends when the next tick would reach the final width; shrinking ends once the
            // width is already at or below it. Only width decides the end. Example: 510 shrinking
            // to 100 at -20 per side goes 470, …, 110, 70, then snaps to 100. A zero width growth
            // finishes on the first tick.
            if ((wPixelGrowth > 0 && ((ctrToMove.Width + 2 * wPixelGrowth) >= finalWidth)) ||
                (wPixelGrowth <= 0 && (ctrToMove.Width) <= finalWidth))
            {

                if (wPixelGrowth < 0)
                {
                    ctrToMove.Visible = false;
                }

                ctrToMove.Width = finalWidth;
                ctrToMove.Height = finalHeight;

                ctrToMove.Left = finalLeft;
                ctrToMove.Top = finalTop;

                timer.Enabled = false;
                ctrlTag.Remove(timer);
                timer.Dispose();
            }
            else
            {
                // Size changes by twice the growth while Left and Top shift by the growth the
                // other way, which keeps the centre fixed. When growing, Left and Top are not
                // allowed below the final values.
                if (wPixelGrowth <= 0)
                {
                    ctrToMove.Width = ctrToMove.Width + 2 * wPixelGrowth;
                    ctrToMove.Height = ctrToMove.Height + 2 * hPixelGrowth;

                    ctrToMove.Left = ctrToMove.Left - wPixelGrowth;
                    ctrToMove.Top = ctrToMove.Top - hPixelGrowth;
                }
                else
                {
                    ctrToMove.Width = ctrToMove.Width + 2 * wPixelGrowth;
                    ctrToMove.Height = ctrToMove.Height + 2 * hPixelGrowth;

                    ctrToMove.Left = Math.Max(ctrToMove.Left - wPixelGrowth, finalLeft);
                    ctrToMove.Top = Math.Max(ctrToMove.Top - hPixelGrowth, finalTop);
                }

            }
        }
    }
}
