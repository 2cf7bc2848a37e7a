/*
 * Moves and resizes WinForms controls step by step. SlideMenus, PlaceAroundCenter and
 * PlaceAroundPoint each compute one step per call and report completion through the
 * "move_new_question" entry of the returned dictionary (1 when done, 0 otherwise). SlideMenus
 * moves the controls itself, while the Place methods return coordinates for the caller to apply.
 * AnimateResize starts its own Timer, stores the goal values in the timer's Tag and the target
 * control in the static activeResizes map. OnResizeTick then resizes the control around its centre
 * until it reaches the goal, and finally removes and disposes the timer.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Admissions
{
    public static class ControlAnimator
    {
        private const int NudgeDistance = 10;
        private const int MinimumStep = 2;
        private const int StepCount = 20;

        /// <summary>
        /// Moves current and next vertically by step on every call. Current stops exactly at
        /// targetTop once it would pass it. After that, completion waits until next is fully past
        /// the edge (above -next.Height going up, below boundary going down); next is then parked
        /// gap pixels beyond that edge. Example: step -20, current.Top 15, targetTop 0 gives newTop
        /// -5, so current snaps to 0.
        /// </summary>
        public static Dictionary<string, int> SlideMenus(Control current, Control next, int step, int targetTop, int boundary, int gap, Control previousMenu, Control nextMenu)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            int finished = 0;
            int newTop = current.Top + step;
            bool reachedTarget = false;
            next.Top += step;
            if (step < 0 && newTop < targetTop || step > 0 && newTop > targetTop)
            {
                current.Top = targetTop;
                reachedTarget = true;
            }
            else
            {
                current.Top = newTop;
            }

            if (reachedTarget)
            {
                // Next's position is only checked once current has reached its target in this same
                // call.
                if (step < 0 && next.Top < -next.Height || step > 0 && next.Top > boundary)
                {
                    if (step < 0)
                    {
                        next.Top = -next.Height - gap;
                    }
                    else
                    {
                        next.Top = boundary + gap;
                    }

                    finished = 1;
                }
            }


            result["move_new_question"] = finished;
            return result;
        }

        /// <summary>
        /// Steps current toward (targetX, targetY) by about speed pixels and shifts next by the
        /// same offset. Example: current at (0,0), target (30,40), speed 10: distance 50, stepRatio
        /// 5, moveX 6, moveY 8, a step of length 10.
        /// </summary>
        public static Dictionary<string, int> PlaceAroundCenter(Control current, Control next, Control center, int speed, double targetX, double targetY)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            int finished = 0;
            double deltaX = (double)current.Left - targetX;
            double deltaY = (double)current.Top - targetY;
            double distance = Math.Round(Math.Sqrt(deltaX * deltaX + deltaY * deltaY));
            double stepRatio = distance / speed;
            // stepRatio is zero only when the rounded distance is 0; the guard then leaves the
            // step at zero instead of dividing by zero.
            int moveX = stepRatio == 0 ? 0 : -Convert.ToInt32(((double)current.Left - targetX) / stepRatio);
            int moveY = stepRatio == 0 ? 0 : Convert.ToInt32(-((float)current.Top - targetY) / stepRatio);
            if (distance > speed)
            {
                result["new_pos_y"] = next.Top + moveY;
                result["new_pos_x"] = next.Left + moveX;
                result["current_position_y"] = current.Top + moveY;
                result["current_position_x"] = current.Left + moveX;
            }
            else
            {
                // Within one step of the target, current snaps exactly onto it.
                result["current_position_y"] = Convert.ToInt32(targetY);
                result["current_position_x"] = Convert.ToInt32(targetX);
                // The sign of the last computed step decides the direction of a fixed 10-pixel
                // nudge for next, on each axis separately.
                if (moveX < 0)
                {
                    result["new_pos_x"] = next.Left - 10;
                }
                else if (moveX > 0)
                {
                    result["new_pos_x"] = next.Left + 10;
                }
                else
                {
                    result["new_pos_x"] = next.Left;
                }

                if (moveY < 0)
                {
                    result["new_pos_y"] = next.Top - 10;
                }
                else if (moveY > 0)
                {
                    result["new_pos_y"] = next.Top + 10;
                }
                else
                {
                    result["new_pos_y"] = next.Top;
                }

                finished = 1;
            }

            result["move_new_question"] = finished;
            return result;
        }

        /// <summary>
        /// Same stepping rule as PlaceAroundCenter, but it only returns the position of current.
        /// </summary>
        public static Dictionary<string, int> PlaceAroundPoint(Control current, Control next, int speed, double targetX, double targetY)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            int finished = 0;
            double deltaX = (double)current.Left - targetX;
            double deltaY = (double)current.Top - targetY;
            double distance = Math.Round(Math.Sqrt(deltaX * deltaX + deltaY * deltaY));
            double stepRatio = distance / (double)speed;
            int moveX = stepRatio == 0 ? 0 : -Convert.ToInt32(((float)current.Left - targetX) / stepRatio);
            int moveY = stepRatio == 0 ? 0 : Convert.ToInt32(-((float)current.Top - targetY) / stepRatio);
            if (distance > speed)
            {
                result["current_position_y"] = current.Top + moveY;
                result["current_position_x"] = current.Left + moveX;
            }
            else
            {
                result["current_position_y"] = Convert.ToInt32(targetY);
                result["current_position_x"] = Convert.ToInt32(targetX);
                finished = 1;
            }

            result["move_new_question"] = finished;
            return result;
        }

        /// <summary>
        /// The per-tick step is a twentieth of the size difference, at least 2 pixels, signed by
        /// direction. Example: width 100 to 300 gives (300-100)/20 = 10 per tick; 100 to 120 gives
        /// 1, which is raised to 2.
        /// </summary>
        public static void AnimateResize(Control target, int width, int height, int left, int top)
        {
            Timer timer = new Timer();
            // WinForms timers raise Tick on the UI thread, so the handler can change control
            // properties directly.
            timer.Interval = 2;
            Dictionary<string, int> state = new Dictionary<string, int>();
            state["goal_width"] = width;
            state["goal_height"] = height;
            state["goal_left"] = left;
            state["goal_top"] = top;
            int widthStep = (width - target.Width) / 20;
            int heightStep = (height - target.Height) / 20;
            state["width_total_increment"] = Math.Sign(width - target.Width) * Convert.ToInt32(Math.Max(2, Math.Abs((float)widthStep)));
            state["height_total_increment"] = Math.Sign(heightStep) * Convert.ToInt32(Math.Max(2, Math.Abs((float)heightStep)));
            // Shown before the first tick so a growing control is visible from the start; a
            // shrinking one is hidden on its final tick.
            target.Visible = true;
            timer.Tag = state;
            // Lets the single shared Tick handler find the control that belongs to each timer; the
            // entry is removed when that resize finishes.
            activeResizes[timer] = target;
            timer.Tick += OnResizeTick;
            timer.Enabled = true;
        }

        /// <summary>
        /// Each tick changes width and height by twice the step and moves Left and Top back by one
        /// step, so the control resizes around its centre. Only width decides completion: growth
        /// stops once one more step would reach the goal width, and shrinking stops at or below it.
        /// At that point all four goal values are applied exactly.
        /// </summary>
        private static void OnResizeTick(object sender, EventArgs e)
        {
            Timer timer = (Timer)sender;
            Control target = activeResizes[timer];
            Dictionary<string, int> state = (Dictionary<string, int>)timer.Tag;
            int widthStep = state["width_total_increment"];
            int heightStep = state["height_total_increment"];
            int goalWidth = state["goal_width"];
            int goalHeight = state["goal_height"];
            int goalLeft = state["goal_left"];
            int goalTop = state["goal_top"];
            if (widthStep > 0 && target.Width + 2 * widthStep >= goalWidth || widthStep <= 0 && target.Width <= goalWidth)
            {
                if (widthStep < 0)
                {
                    target.Visible = false;
                }

                target.Width = goalWidth;
                target.Height = goalHeight;
                target.Left = goalLeft;
                target.Top = goalTop;
                timer.Enabled = false;
                activeResizes.Remove(timer);
                timer.Dispose();
            }
            else
            {
                if (widthStep <= 0)
                {

                    target.Width += 2 * widthStep;
                    target.Height += 2 * heightStep;
                    target.Left -= widthStep;
                    target.Top -= heightStep;
                }
                else
                {
                    target.Width += 2 * widthStep;
                    target.Height += 2 * heightStep;
                    // While growing, Left and Top never drop below the goal position.
                    target.Left = Math.Max(target.Left - widthStep, goalLeft);
                    target.Top = Math.Max(target.Top - heightStep, goalTop);
                }
            }
        }

        /// <summary>
        /// Shared by every running resize, keyed by its timer.
        /// </summary>
        private static Dictionary<Timer, Control> activeResizes = new Dictionary<Timer, Control>();
    }
}
