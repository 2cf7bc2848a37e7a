/*
 * Static handlers shaped like `(object sender, EventArgs e)` that re-lay-out a WinForms control's
 * children, or its parent, whenever the control raises the event they are attached to. They cover
 * proportional sharing of space along one axis, stretching every child or only the last one,
 * centering, right alignment, and growing the parent to fit. Each handler casts the sender to
 * `Control`, reads its `ClientSize`, `Padding` and `Controls`, and writes
 * `Left`/`Top`/`Width`/`Height`. The Minimum and Maximum variants first rewrite `MinimumSize` or
 * `MaximumSize` to the new value, so that the size assignment after it is not clamped by the old
 * limit. `GetWidthBeforeLastChild` and `GetHeightBeforeLastChild` measure the space used before
 * the last child, with a separate rule for an exact `FlowLayoutPanel`. The Stretch and
 * FitParent/FillParent handlers share them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>
    /// Holds no state besides the two thresholds below, so one handler can be attached to any
    /// number of controls at the same time.
    /// </summary>
    public static class ControlLayoutHelpers
    {
        /// <summary>
        /// Width or height below which the Fit, SizeFlow and Stretch handlers return without
        /// touching anything. With 2, a container that is 0 or 1 pixel wide is ignored.
        /// </summary>
        private static int MINIMUM_DIFFERENCE_TO_TRIGGER = 2;
        /// <summary>
        /// Lower bound applied with `Math.Max` to computed sizes, so a proportional share that
        /// rounds to 0, or a subtraction that goes negative, becomes 1 pixel instead.
        /// </summary>
        private static int MINIMUM_RESIZED_SIZE = 1;

        /*
        # 
        # Anchor
        #
        */
        public static void FitChildrenWidth(object sender,
                                    EventArgs e)
        {
            // Rescales every child's width in proportion to its current width so the children fill
            // the client width, then packs them edge to edge from the first child's `Left`.
            // Example: client width 300, children at Left 10 width 100 and Left 120 width 50. The
            // gaps are 10 and 10, so the available width is 280 and the widths sum to 150. New
            // widths are 100*280/150≈187 and 50*280/150≈93, placed at 10–197 and 197–290.
            Control cttControl = (Control)sender;
            int left = cttControl.ClientSize.Width;

            // Nothing happens with no children or a width below the threshold. The guard also
            // keeps `Controls[0]` further down from being read on an empty collection.
            if ((cttControl.Controls.Count == 0) || (cttControl.Width < MINIMUM_DIFFERENCE_TO_TRIGGER)) { return; }

            int ctlPaddingLeft = cttControl.Padding.Left;
            int ctlPaddingRight = cttControl.Padding.Right;

            int leftAvailable = left;
            int cttCount = cttControl.Controls.Count;
            double sumChildrenWidth = 0.0;
            int sumHorizontalMargins = 0;
            int lastRight = 0;
            for (int i = 0; i < cttCount; i++)
            {
                Control child = cttControl.Controls[i];
                sumChildrenWidth += child.Width;
                sumHorizontalMargins += child.Margin.Left + child.Margin.Right;
                // Subtracts the gap before each child, measured from the previous child's `Right`
                // (0 for the first). This assumes the collection is ordered left to right. An
                // overlapping child makes the difference negative and adds width back.
                leftAvailable -= (child.Left - lastRight);
                lastRight = child.Right;
            }
            // Layout restarts at the first child's current `Left`, so the leading gap is kept
            // while later children are placed with no gap.
            int startX = cttControl.Controls[0].Left;
            for (int i = 0; i < cttCount; i++)
            {
                // The sum is 0 only when every child has zero width. Skipping then avoids dividing
                // by zero, which would give NaN or infinity and make `Convert.ToInt32` throw.
                if (sumChildrenWidth != 0)
                {
                    Control child = cttControl.Controls[i];
                    // `child.Width * leftAvailable` is integer math before the division by the
                    // double sum. `Convert.ToInt32` rounds to nearest (ties to even), so rounded
                    // widths can miss the available total by a pixel or two.
                    child.Width = Math.Max(MINIMUM_RESIZED_SIZE, Convert.ToInt32(child.Width * leftAvailable / sumChildrenWidth));
                    child.Left = startX;
                    // `Right` already reflects the width just set, so the next child starts
                    // exactly where this one ends.
                    startX = child.Right;
                }
            }
        }

        public static void FitChildrenMinimumWidth(object sender,
                                    EventArgs e)
        {
            // Same proportional scheme as `FitChildrenWidth`, but each child's share is weighted
            // by its `MinimumSize.Width`. That minimum is then overwritten with the share, and
            // `Width` is set to it. Because the minimums are rewritten, the next call weighs by
            // the previous call's results, so the ratio between children is kept across resizes. A
            // child whose minimum width is 0 gets 1 pixel.
            Control cttControl = (Control)sender;
            int left = cttControl.ClientSize.Width;

            if ((cttControl.Controls.Count == 0) || (cttControl.Width < MINIMUM_DIFFERENCE_TO_TRIGGER)) { return; }

            int ctlPaddingLeft = cttControl.Padding.Left;
            int ctlPaddingRight = cttControl.Padding.Right;

            int leftAvailable = left;
            int cttCount = cttControl.Controls.Count;
            double sumChildrenWidth = 0.0;
            int sumHorizontalMargins = 0;
            int lastRight = 0;
            for (int i = 0; i < cttCount; i++)
            {
                Control child = cttControl.Controls[i];
                sumChildrenWidth += child.MinimumSize.Width;
                sumHorizontalMargins += child.Margin.Left + child.Margin.Right;
                leftAvailable -= (child.Left - lastRight);
                lastRight = child.Right;
            }
            int startX = cttControl.Controls[0].Left;
            for (int i = 0; i < cttCount; i++)
            {
                // When every `MinimumSize.Width` is 0 the sum is 0 and no child is changed.
                if (sumChildrenWidth != 0)
                {
                    Control child = cttControl.Controls[i];
                    // The minimum is written before `Width`, so a smaller new width is not pushed
                    // back up by a larger old minimum.
                    child.MinimumSize = new Size(Math.Max(MINIMUM_RESIZED_SIZE, Convert.ToInt32(child.MinimumSize.Width * leftAvailable / sumChildrenWidth)), child.MinimumSize.Height);
                    child.Width = child.MinimumSize.Width;
                    child.Left = startX;
                    startX = child.Right;
                }
            }
        }

        public static void FitChildrenMaximumWidth(object sender,
                                    EventArgs e)
        {
            // Same proportional scheme, weighted by `MaximumSize.Width`, which in WinForms is 0
            // when no limit is set. If all maximums are 0 nothing changes. A child with maximum 0
            // among others is given a maximum of 1 pixel, which then holds it at that width.
            Control cttControl = (Control)sender;
            int left = cttControl.ClientSize.Width;

            if ((cttControl.Controls.Count == 0) || (cttControl.Width < MINIMUM_DIFFERENCE_TO_TRIGGER)) { return; }

            int ctlPaddingLeft = cttControl.Padding.Left;
            int ctlPaddingRight = cttControl.Padding.Right;

            int leftAvailable = left;
            int cttCount = cttControl.Controls.Count;
            double sumChildrenWidth = 0.0;
            int sumHorizontalMargins = 0;
            int lastRight = 0;
            for (int i = 0; i < cttCount; i++)
            {
                Control child = cttControl.Controls[i];
                sumChildrenWidth += child.MaximumSize.Width;
                sumHorizontalMargins += child.Margin.Left + child.Margin.Right;
                leftAvailable -= (child.Left - lastRight);
                lastRight = child.Right;
            }
            int startX = cttControl.Controls[0].Left;
            for (int i = 0; i < cttCount; i++)
            {
                if (sumChildrenWidth != 0)
                {
                    Control child = cttControl.Controls[i];
                    // The maximum is written before `Width`, so a larger new width is not cut back
                    // by a smaller old maximum.
                    child.MaximumSize = new Size(Math.Max(MINIMUM_RESIZED_SIZE, Convert.ToInt32(child.MaximumSize.Width * leftAvailable / sumChildrenWidth)), child.MaximumSize.Height);
                    child.Width = child.MaximumSize.Width;
                    child.Left = startX;
                    startX = child.Right;
                }
            }
        }

        public static void FitChildrenHeight(object sender,
                                    EventArgs e)
        {
            // Vertical counterpart of `FitChildrenWidth`, weighted by current height. It also
            // subtracts every child's top and bottom margins from the available height. Example:
            // client height 200, children at Top 0 and Top 60, each 50 high with margins 3/3. Gaps
            // are 0 and 10, leaving 190, and margins 12, leaving 178. Each child becomes
            // 50*178/100=89 high and they stack at 0–89 and 89–178.
            Control cttControl = (Control)sender;
            int top = cttControl.ClientSize.Height;
            int topPadding = cttControl.Padding.Top;
            int bottomPadding = cttControl.Padding.Bottom;

            int topAvailable = top;
            if (cttControl.Controls.Count == 0 || cttControl.Height < MINIMUM_DIFFERENCE_TO_TRIGGER) { return; }

            int cttCount = cttControl.Controls.Count;
            double sumChildrenHeight = 0;
            int sumVerticalMargins = 0;
            int lastBottom = 0;
            for (int i = 0; i < cttCount; i++)
            {
                Control child = cttControl.Controls[i];
                sumChildrenHeight += child.Height;
                sumVerticalMargins += child.Margin.Top + child.Margin.Bottom;
                topAvailable -= (child.Top - lastBottom);
                lastBottom = child.Bottom;
            }
            // The margins are taken out of the space to share, but children are stacked without
            // them, so that space ends up below the last child.
            topAvailable -= sumVerticalMargins;
            int startY = cttControl.Controls[0].Top;
            for (int i = 0; i < cttCount; i++)
            {
                if (sumChildrenHeight != 0)
                {
                    Control child = cttControl.Controls[i];
                    child.Height = Math.Max(MINIMUM_RESIZED_SIZE, Convert.ToInt32(child.Height * topAvailable / sumChildrenHeight));
                    child.Top = startY;
                    startY = child.Bottom;
                }
            }
        }

        public static void FitChildrenMinimumHeight(object sender,
                                    EventArgs e)
        {
            // Vertical proportional fit weighted by `MinimumSize.Height`. Each minimum height is
            // rewritten to the new share before `Height` is set, so later calls keep the same
            // ratio. If all minimum heights are 0 nothing changes.
            Control cttControl = (Control)sender;
            int top = cttControl.ClientSize.Height;
            int topPadding = cttControl.Padding.Top;
            int bottomPadding = cttControl.Padding.Bottom;

            int topAvailable = top;
            if (cttControl.Controls.Count == 0 || cttControl.Height < MINIMUM_DIFFERENCE_TO_TRIGGER) { return; }

            int cttCount = cttControl.Controls.Count;
            double sumChildrenHeight = 0;
            int sumVerticalMargins = 0;
            int lastBottom = 0;
            for (int i = 0; i < cttCount; i++)
            {
                Control child = cttControl.Controls[i];
                sumChildrenHeight += child.MinimumSize.Height;
                sumVerticalMargins += child.Margin.Top + child.Margin.Bottom;
                topAvailable -= (child.Top - lastBottom);
                lastBottom = child.Bottom;
            }
            topAvailable -= sumVerticalMargins;
            int startY = cttControl.Controls[0].Top;
            for (int i = 0; i < cttCount; i++)
            {
                if (sumChildrenHeight != 0)
                {
                    Control child = cttControl.Controls[i];
                    // Only the height part of `MinimumSize` changes; the width part is copied from
                    // the current value.
                    child.MinimumSize = new Size(child.MinimumSize.Width, Math.Max(MINIMUM_RESIZED_SIZE, Convert.ToInt32(child.MinimumSize.Height * topAvailable / sumChildrenHeight)));
                    child.Height = child.MinimumSize.Height;
                    child.Top = startY;
                    startY = child.Bottom;
                }
            }
        }

        public static void FitChildrenMaximumHeight(object sender,
                                    EventArgs e)
        {
            // Vertical proportional fit weighted by `MaximumSize.Height`, writing the new maximum
            // before `Height`. If every maximum height is 0 (no limit) nothing changes, and a
            // child with 0 among others is capped at 1 pixel.
            Control cttControl = (Control)sender;
            int top = cttControl.ClientSize.Height;
            int topPadding = cttControl.Padding.Top;
            int bottomPadding = cttControl.Padding.Bottom;

            int topAvailable = top;
            if (cttControl.Controls.Count == 0 || cttControl.Height < MINIMUM_DIFFERENCE_TO_TRIGGER) { return; }

            int cttCount = cttControl.Controls.Count;
            double sumChildrenHeight = 0;
            int sumVerticalMargins = 0;
            int lastBottom = 0;
            for (int i = 0; i < cttCount; i++)
            {
                Control child = cttControl.Controls[i];
                sumChildrenHeight += child.MaximumSize.Height;
                sumVerticalMargins += child.Margin.Top + child.Margin.Bottom;
                topAvailable -= (child.Top - lastBottom);
                lastBottom = child.Bottom;
            }
            topAvailable -= sumVerticalMargins;
            int startY = cttControl.Controls[0].Top;
            for (int i = 0; i < cttCount; i++)
            {
                if (sumChildrenHeight != 0)
                {
                    Control child = cttControl.Controls[i];
                    child.MaximumSize = new Size(child.MaximumSize.Width, Math.Max(MINIMUM_RESIZED_SIZE, Convert.ToInt32(child.MaximumSize.Height * topAvailable / sumChildrenHeight)));
                    child.Height = child.MaximumSize.Height;
                    child.Top = startY;
                    startY = child.Bottom;
                }
            }
        }

        public static void SizeFlowChildrenWidth(object sender,
                                    EventArgs e)
        {
            // Gives every child the same width: client width minus the child's own side inset,
            // leaving positions alone. Example: 300-wide plain panel, child at Left 8 becomes
            // 300−16=284 wide, leaving 8 pixels on each side. In a `FlowLayoutPanel` with margins
            // 3+3 it becomes 294.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Width >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int left = cttControl.ClientSize.Width;
                int ctlPaddingLeft = cttControl.Padding.Left;
                int ctlPaddingRight = cttControl.Padding.Right;
                int leftAvailable = left;
                // Exact type comparison, so a class derived from `FlowLayoutPanel` takes the
                // non-flow branch that uses twice `Left`.
                bool currentControlTypeIsFlow = (cttControl.GetType() == typeof(FlowLayoutPanel));
                foreach (Control child in cttControl.Controls)
                {
                    int childSideMargin = (currentControlTypeIsFlow) ? (child.Margin.Left + child.Margin.Right) : (2 * child.Left);
                    child.Width = Math.Max(MINIMUM_RESIZED_SIZE, (leftAvailable - childSideMargin));
                }
            }
        }

        public static void SizeFlowChildrenMinimumWidth(object sender,
                                    EventArgs e)
        {
            // Like `SizeFlowChildrenWidth`, but first removes the sender's left and right padding,
            // and also writes `MinimumSize.Width`. Example: client width 300, padding 5+5, flow
            // child margins 3+3 gives 284.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Width >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int left = cttControl.ClientSize.Width;
                int sidePadding = cttControl.Padding.Left + cttControl.Padding.Right;
                int processedWidth = left - sidePadding;

                bool currentControlTypeIsFlow = (cttControl.GetType() == typeof(FlowLayoutPanel));
                foreach (Control child in cttControl.Controls)
                {
                    int childSideMargin = (currentControlTypeIsFlow) ? (child.Margin.Left + child.Margin.Right) : (2 * child.Left);
                    int childWidth = processedWidth - childSideMargin;
                    // The child is only touched when its minimum width differs from the target, so
                    // repeated events at the same size change nothing.
                    if (child.MinimumSize.Width != childWidth)
                    {
                        child.MinimumSize = new Size(Math.Max(MINIMUM_RESIZED_SIZE, childWidth), child.MinimumSize.Height);
                        child.Width = childWidth;
                    }
                }
            }
        }

        public static void SizeFlowChildrenMaximumWidth(object sender,
                                    EventArgs e)
        {
            // Same width rule as `SizeFlowChildrenWidth`, but it stores the result (at least 1) as
            // `MaximumSize.Width` before assigning `Width`, so a wider target is not clipped by an
            // old maximum.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Width >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int left = cttControl.ClientSize.Width;
                int ctlPaddingLeft = cttControl.Padding.Left;
                int ctlPaddingRight = cttControl.Padding.Right;
                int leftAvailable = left;
                bool currentControlTypeIsFlow = (cttControl.GetType() == typeof(FlowLayoutPanel));
                foreach (Control child in cttControl.Controls)
                {
                    int childSideMargin = (currentControlTypeIsFlow) ? (child.Margin.Left + child.Margin.Right) : (2 * child.Left);
                    child.MaximumSize = new Size(Math.Max(MINIMUM_RESIZED_SIZE, (leftAvailable - childSideMargin)), child.MaximumSize.Height);
                    child.Width = (leftAvailable - childSideMargin);
                }
            }
        }

        public static void SizeFlowChildrenHeight(object sender,
                                    EventArgs e)
        {
            // Gives every child the same height: client height minus top+bottom margins for an
            // exact `FlowLayoutPanel`, otherwise minus twice the child's `Top`. Vertical positions
            // are not changed.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Height >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int top = cttControl.ClientSize.Height;
                int ctlPaddingTop = cttControl.Padding.Top;
                int ctlPaddingBottom = cttControl.Padding.Bottom;
                int topAvailable = top;
                bool currentControlTypeIsFlow = (cttControl.GetType() == typeof(FlowLayoutPanel));
                foreach (Control child in cttControl.Controls)
                {
                    int childVerticalMargin = (currentControlTypeIsFlow) ? (child.Margin.Top + child.Margin.Bottom) : (2 * child.Top);
                    child.Height = Math.Max(MINIMUM_RESIZED_SIZE, (topAvailable - childVerticalMargin));
                }
            }
        }

        public static void SizeFlowChildrenMinimumHeight(object sender,
                                    EventArgs e)
        {
            // Vertical rule of `SizeFlowChildrenHeight`, also storing the result (at least 1) as
            // `MinimumSize.Height` before setting `Height`.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Height >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int top = cttControl.ClientSize.Height;
                int ctlPaddingTop = cttControl.Padding.Top;
                int ctlPaddingBottom = cttControl.Padding.Bottom;
                int topAvailable = top;
                bool currentControlTypeIsFlow = (cttControl.GetType() == typeof(FlowLayoutPanel));
                foreach (Control child in cttControl.Controls)
                {
                    int childVerticalMargin = (currentControlTypeIsFlow) ? (child.Margin.Top + child.Margin.Bottom) : (2 * child.Top);
                    child.MinimumSize = new Size(child.MinimumSize.Width, Math.Max(MINIMUM_RESIZED_SIZE, (topAvailable - childVerticalMargin)));
                    child.Height = (topAvailable - childVerticalMargin);
                }
            }
        }

        public static void SizeFlowChildrenMaximumHeight(object sender,
                                    EventArgs e)
        {
            // Vertical rule of `SizeFlowChildrenHeight`, also storing the result (at least 1) as
            // `MaximumSize.Height` before setting `Height`.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Height >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int top = cttControl.ClientSize.Height;
                int ctlPaddingTop = cttControl.Padding.Top;
                int ctlPaddingBottom = cttControl.Padding.Bottom;
                int topAvailable = top;
                bool currentControlTypeIsFlow = (cttControl.GetType() == typeof(FlowLayoutPanel));
                foreach (Control child in cttControl.Controls)
                {
                    int childVerticalMargin = (currentControlTypeIsFlow) ? (child.Margin.Top + child.Margin.Bottom) : (2 * child.Top);
                    child.MaximumSize = new Size(child.MaximumSize.Width, Math.Max(MINIMUM_RESIZED_SIZE, (topAvailable - childVerticalMargin)));
                    child.Height = (topAvailable - childVerticalMargin);
                }
            }
        }

        public static void StretchLastChildWidth(object sender,
                                    EventArgs e)
        {
            // Widens the last child to take whatever padded client width `GetWidthBeforeLastChild`
            // reports as unused. Example: `FlowLayoutPanel` flowing LeftToRight, client width 400,
            // no padding, two visible children of width 100 with margins 3+3, last child margins
            // 3+3. Used width is 106+106+6=218, so the last child becomes 182 wide.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Width >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int left = cttControl.ClientSize.Width;
                int sidePadding = cttControl.Padding.Left + cttControl.Padding.Right;
                int processedWidth = left - sidePadding;
                Control lastControl;
                int totalWidthOfOthers = GetWidthBeforeLastChild(cttControl, out lastControl);
                int diffBetweenLastControlAndOthers = processedWidth - totalWidthOfOthers;
                // With no width left, the last child keeps its size here. The Minimum and Maximum
                // variants below clamp to 1 pixel instead.
                if (diffBetweenLastControlAndOthers <= 0) { return; }
                lastControl.Width = Math.Max(MINIMUM_RESIZED_SIZE, (diffBetweenLastControlAndOthers));
            }
        }

        public static void StretchLastChildMinimumWidth(object sender,
                                        EventArgs e)
        {
            // Same remainder as `StretchLastChildWidth`, written to the last child's
            // `MinimumSize.Width` and then `Width`. There is no early return, so a non-positive
            // remainder gives a 1-pixel minimum.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Width >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int left = cttControl.ClientSize.Width;
                int sidePadding = cttControl.Padding.Left + cttControl.Padding.Right;
                int processedWidth = left - sidePadding;
                Control lastControl;
                int totalWidthOfOthers = GetWidthBeforeLastChild(cttControl, out lastControl);
                int diffBetweenLastControlAndOthers = processedWidth - totalWidthOfOthers;
                lastControl.MinimumSize = new Size(Math.Max(MINIMUM_RESIZED_SIZE, (diffBetweenLastControlAndOthers)), lastControl.MinimumSize.Height);
                lastControl.Width = lastControl.MinimumSize.Width;
            }
        }

        public static void StretchLastChildMaximumWidth(object sender,
                                        EventArgs e)
        {
            // Same remainder, written to the last child's `MaximumSize.Width` and then `Width`. A
            // non-positive remainder gives a 1-pixel maximum.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Width >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int left = cttControl.ClientSize.Width;
                int sidePadding = cttControl.Padding.Left + cttControl.Padding.Right;
                int processedWidth = left - sidePadding;
                Control lastControl;
                int totalWidthOfOthers = GetWidthBeforeLastChild(cttControl, out lastControl);
                int diffBetweenLastControlAndOthers = processedWidth - totalWidthOfOthers;
                lastControl.MaximumSize = new Size(Math.Max(MINIMUM_RESIZED_SIZE, (diffBetweenLastControlAndOthers)), lastControl.MaximumSize.Height);
                lastControl.Width = lastControl.MaximumSize.Width;
            }
        }

        public static void StretchLastChildHeight(object sender,
                                       EventArgs e)
        {
            // Vertical stretch of the last child using `GetHeightBeforeLastChild`.
            // `processedWidth` and `totalWidthOfOthers` hold heights here. Unlike the width
            // version there is no early return, so no space left means a height of 1.
            Control cttControl = (Control)sender;
            int cttControlCount = cttControl.Controls.Count;
            if (cttControl.Controls.Count > 0 && cttControl.Height >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int top = cttControl.ClientSize.Height;
                int sidePadding = cttControl.Padding.Top + cttControl.Padding.Bottom;
                int processedWidth = top - sidePadding;
                Control lastControl;
                int totalWidthOfOthers = GetHeightBeforeLastChild(cttControl, out lastControl);
                int diffBetweenLastControlAndOthers = processedWidth - totalWidthOfOthers;
                lastControl.Height = Math.Max(MINIMUM_RESIZED_SIZE, (diffBetweenLastControlAndOthers));
            }
        }

        public static void StretchLastChildMinimumHeight(object sender,
                                       EventArgs e)
        {
            // Vertical remainder written to the last child's `MinimumSize.Height`, then `Height`.
            // A non-positive remainder gives 1.
            Control cttControl = (Control)sender;
            int cttControlCount = cttControl.Controls.Count;
            if (cttControl.Controls.Count > 0 && cttControl.Height >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int top = cttControl.ClientSize.Height;
                int sidePadding = cttControl.Padding.Top + cttControl.Padding.Bottom;
                int processedWidth = top - sidePadding;
                Control lastControl;
                int totalWidthOfOthers = GetHeightBeforeLastChild(cttControl, out lastControl);
                int diffBetweenLastControlAndOthers = processedWidth - totalWidthOfOthers;
                lastControl.MinimumSize = new Size(lastControl.MinimumSize.Width, Math.Max(MINIMUM_RESIZED_SIZE, (diffBetweenLastControlAndOthers)));
                lastControl.Height = lastControl.MinimumSize.Height;
            }
        }

        public static void StretchLastChildMaximumHeight(object sender,
                                        EventArgs e)
        {
            // Vertical remainder written to the last child's `MaximumSize.Height`, then `Height`.
            // A non-positive remainder gives 1.
            Control cttControl = (Control)sender;
            int cttControlCount = cttControl.Controls.Count;
            if (cttControl.Controls.Count > 0 && cttControl.Height >= MINIMUM_DIFFERENCE_TO_TRIGGER)
            {
                int top = cttControl.ClientSize.Height;
                int sidePadding = cttControl.Padding.Top + cttControl.Padding.Bottom;
                int processedWidth = top - sidePadding;
                Control lastControl;
                int totalWidthOfOthers = GetHeightBeforeLastChild(cttControl, out lastControl);
                int diffBetweenLastControlAndOthers = processedWidth - totalWidthOfOthers;
                lastControl.MaximumSize = new Size(lastControl.MaximumSize.Width, Math.Max(MINIMUM_RESIZED_SIZE, (diffBetweenLastControlAndOthers)));
                lastControl.Height = lastControl.MaximumSize.Height;
            }
        }

        #region "Private Methods"
        private static int GetWidthBeforeLastChild(Control cttControl, out Control lastControl)
        {
            // Returns the width in use up to the start of the last child and outputs that child.
            // For an exact `FlowLayoutPanel`, the last child is the last in the collection. The
            // result is margins plus width of each earlier visible child, counted only when
            // `FlowDirection` is `LeftToRight`, plus the last child's own margins. Otherwise the
            // child with the greatest `Left` is chosen and the result is its `Left` plus its side
            // margins. `lowestXFound` holds the largest `Left` seen; its start value is replaced
            // because index 0 always matches.
            int lowestXFound = -100;
            int index = 0;
            int cttControlCount = cttControl.Controls.Count;
            int result = 0;

            if (cttControl.GetType() == typeof(FlowLayoutPanel))
            {
                // The flow branch needs at least one child; callers in this class check
                // `Controls.Count > 0` on the container first.
                lastControl = cttControl.Controls[cttControlCount - 1];
                FlowDirection ctlFlowDirection = ((FlowLayoutPanel)cttControl).FlowDirection;
                for (int i = 0; i < (cttControlCount - 1); i++)
                {
                    Control childControl = cttControl.Controls[i];
                    if (childControl.Visible && ctlFlowDirection == FlowDirection.LeftToRight)
                    {
                        result += (childControl.Margin.Left + childControl.Margin.Right + childControl.Width);
                    }
                }
                result += (lastControl.Margin.Left + lastControl.Margin.Right);
            }
            else
            {
                // Placeholder replaced by the first child whenever the collection has any. With no
                // children the result comes from this new control's margins and `Left`.
                lastControl = new Control();
                foreach (Control childControl in cttControl.Controls)
                {
                    // `>=` lets a later child with the same `Left` win, so ties go to the one
                    // further along the collection.
                    if (index == 0 || childControl.Left >= lowestXFound)
                    {
                        lowestXFound = childControl.Left;
                        lastControl = childControl;
                    }
                    index++;
                }

                result = (lastControl.Margin.Left + lastControl.Margin.Right + lastControl.Left);
            }

            return result;
        }

        private static int GetHeightBeforeLastChild(Control cttControl, out Control lastControl)
        {
            // Vertical counterpart of `GetWidthBeforeLastChild`. The flow branch counts earlier
            // visible children's heights plus vertical margins only when `FlowDirection` is
            // `TopDown`. The other branch picks the child with the greatest `Top` (ties to the
            // later one) and returns its `Top` plus its vertical margins.
            int lowestXFound = -100;
            int index = 0;
            int cttControlCount = cttControl.Controls.Count;
            int result = 0;

            if (cttControl.GetType() == typeof(FlowLayoutPanel))
            {
                lastControl = cttControl.Controls[cttControlCount - 1];
                FlowDirection ctlFlowDirection = ((FlowLayoutPanel)cttControl).FlowDirection;
                for (int i = 0; i < (cttControlCount - 1); i++)
                {
                    Control childControl = cttControl.Controls[i];
                    if (childControl.Visible && ctlFlowDirection == FlowDirection.TopDown)
                    {
                        result += (childControl.Margin.Top + childControl.Margin.Bottom + childControl.Height);
                    }
                }
                result += (lastControl.Margin.Top + lastControl.Margin.Bottom);
            }
            else
            {
                lastControl = new Control();
                foreach (Control childControl in cttControl.Controls)
                {
                    if (index == 0 || childControl.Top >= lowestXFound)
                    {
                        lowestXFound = childControl.Top;
                        lastControl = childControl;
                    }
                    index++;
                }

                result = (lastControl.Margin.Top + lastControl.Margin.Bottom + lastControl.Top);
            }

            return result;
        }
        #endregion

        /*
        # 
        # Center
        #
        */
        public static void CenterFirstChildHorizontally(object sender, EventArgs e)
        {
            // Puts the first child in the horizontal middle of the padded client width, counting
            // its margins as part of its width. Example: client 300, padding 0, width 100, margins
            // 3+3 gives Left = (300−106)/2 = 97 (integer division). Only `Width >= 1` is required
            // here, and a child wider than the space gets a negative `Left`.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Width >= 1)
            {
                Control child = cttControl.Controls[0];
                int availableWidth = cttControl.ClientSize.Width;
                int availablePadding = cttControl.Padding.Left + cttControl.Padding.Right;
                int leftAvailable = availableWidth - availablePadding;
                child.Left = (leftAvailable - (child.Width + child.Margin.Left + child.Margin.Right)) / 2;
            }
        }

        public static void CenterFirstChildVertically(object sender, EventArgs e)
        {
            // Vertical counterpart: first child's `Top` becomes half of the padded client height
            // left after its height and vertical margins.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Height >= 1)
            {
                Control child = cttControl.Controls[0];
                int availableHeight = cttControl.ClientSize.Height;
                int availablePadding = cttControl.Padding.Top + cttControl.Padding.Bottom;
                int topAvailable = availableHeight - availablePadding;
                child.Top = (topAvailable - (child.Height + child.Margin.Top + child.Margin.Bottom)) / 2;
            }
        }

        public static void CenterChildrenVertically(object sender, EventArgs e)
        {
            // Centers every child vertically on its own, ignoring the others. Children of equal
            // height end up at the same `Top`, and horizontal positions are untouched.
            Control cttControl = (Control)sender;
            int cttControlCount = cttControl.Controls.Count;
            if (cttControlCount > 0 && cttControl.Height >= 1)
            {
                for (int i = 0; i < cttControlCount; i++)
                {
                    Control child = cttControl.Controls[i];
                    int availableHeight = cttControl.ClientSize.Height;
                    int availablePadding = cttControl.Padding.Top + cttControl.Padding.Bottom;
                    int topAvailable = availableHeight - availablePadding;
                    child.Top = (topAvailable - (child.Height + child.Margin.Top + child.Margin.Bottom)) / 2;
                }
            }
        }

        /*
        # 
        # AnchorAndCenter
        #
        */
        public static void FillFirstChildWidth(object sender, EventArgs e)
        {
            // Resizes the first child so its width keeps the same share of the padded client width
            // it had of its width plus twice its `Left`, then centers it. Example: no padding or
            // margins, client 300, Left 20, Width 160 gives total 200, new width 300*160/200=240,
            // and Left (300−240)/2=30. The side gap stays at 10% each.
            Control cttControl = (Control)sender;
            if (cttControl.Controls.Count > 0 && cttControl.Width > 0)
            {
                Control child = cttControl.Controls[0];
                int availableWidth = cttControl.ClientSize.Width;
                int availablePadding = cttControl.Padding.Left + cttControl.Padding.Right;
                int leftAvailable = availableWidth - availablePadding;
                int originalLeft = child.Left;
                int originalWidth = child.Width;
                int originalTotalWidth = child.Width + (2 * originalLeft);
                // With a zero total the division below is an integer division by zero, which would
                // throw, so the handler stops.
                if (originalTotalWidth == 0) { return; }
                // Multiplying before dividing keeps integer precision. The margins are taken from
                // the space before scaling.
                child.Width = Math.Max(MINIMUM_RESIZED_SIZE, ((leftAvailable - (child.Margin.Left + child.Margin.Right)) * child.Width) / originalTotalWidth);
                child.Left = (leftAvailable - (child.Width + child.Margin.Left + child.Margin.Right)) / 2;
            }
        }

        public static void FillChildrenWidth(object sender, EventArgs e)
        {
            // Applies the `FillFirstChildWidth` rule to every child independently. A child with a
            // zero total is skipped with `continue`, so the rest are still resized.
            Control cttControl = (Control)sender;
            int cttControlCount = cttControl.Controls.Count;
            if (cttControlCount > 0 && cttControl.Width > 0)
            {
                for (int i = 0; i < cttControlCount; i++)
                {
                    Control child = cttControl.Controls[i];
                    int availableWidth = cttControl.ClientSize.Width;
                    int availablePadding = cttControl.Padding.Left + cttControl.Padding.Right;
                    int leftAvailable = availableWidth - availablePadding;
                    int originalLeft = child.Left;
                    int originalWidth = child.Width;
                    int originalTotalWidth = child.Width + (2 * originalLeft);
                    if (originalTotalWidth == 0) { continue; }
                    child.Width = Math.Max(MINIMUM_RESIZED_SIZE, ((leftAvailable - (child.Margin.Left + child.Margin.Right)) * child.Width) / originalTotalWidth);
                    child.Left = (leftAvailable - (child.Width + child.Margin.Left + child.Margin.Right)) / 2;
                }
            }
        }

        /*
        # 
        # RightToLeftJustify
        #
        */
        public static void AlignLastChildToRight(object sender, EventArgs e)
        {
            // Moves the last child in the collection so its `Right` equals client width minus both
            // paddings. Example: client 300, padding 5+5, Right 250 gives an offset of 40 and a
            // new Right of 290. There is no width threshold, and only `Left` changes.
            Control cttControl = (Control)sender;
            int cttControlCount = cttControl.Controls.Count;
            if (cttControlCount > 0)
            {
                Control lastControl = cttControl.Controls[cttControlCount - 1];
                int lastRight = lastControl.Right;
                int availableWidth = cttControl.ClientSize.Width;
                int availablePadding = cttControl.Padding.Left + cttControl.Padding.Right;
                int difference = availableWidth - availablePadding - lastRight;
                lastControl.Left += difference;
            }
        }

        public static void FitParentHeightToChildren(object sender, EventArgs e)
        {
            // Sets the sender's parent (not the sender) to the tallest child `Bottom` inside the
            // sender; `maxWidth` holds that height. Child coordinates are relative to the sender,
            // so the sender's own `Top` is not added. The sender must have a `Parent`.
            Control cttControl = (Control)sender;
            int cttControlCount = cttControl.Controls.Count;
            int maxWidth = 0;
            if (cttControlCount > 0)
            {
                foreach (object childControl in cttControl.Controls)
                {
                    maxWidth = Math.Max(((Control)childControl).Bottom, maxWidth);
                }
                cttControl.Parent.Height = maxWidth;
            }
        }
        public static void FitParentWidthToChildren(object sender, EventArgs e)
        {
            // Sets the sender's parent width to the largest child `Right` inside the sender, under
            // the same rules as `FitParentHeightToChildren`; the sender must have a `Parent`.
            Control cttControl = (Control)sender;
            int cttControlCount = cttControl.Controls.Count;
            int maxWidth = 0;
            if (cttControlCount > 0)
            {
                foreach (object childControl in cttControl.Controls)
                {
                    maxWidth = Math.Max(((Control)childControl).Right, maxWidth);
                }
                cttControl.Parent.Width = maxWidth;
            }
        }

        public static void FitParentHeight(object sender, EventArgs e)
        {
            // Makes the parent as tall as the sender's `Bottom`. For an exact `FlowLayoutPanel`
            // parent it uses the height the parent's children before its last one take, plus the
            // sender's client height. That matches the layout only when the sender is the parent's
            // last child.
            Control cttControl = (Control)sender;
            if (cttControl.Parent == null) { return; }
            int bottom = cttControl.Bottom;
            if (cttControl.Parent.GetType() == typeof(FlowLayoutPanel))
            {
                Control lastControl;
                // Example with a TopDown flow parent: two earlier visible children 40 high with
                // margins 3+3, and sender margins 3+3 with client height 50, give 46+46+6+50 =
                // 148.
                bottom = GetHeightBeforeLastChild(cttControl.Parent, out lastControl) + cttControl.ClientSize.Height;
            }
            cttControl.Parent.Height = bottom;
        }

        public static void FitParentWidth(object sender, EventArgs e)
        {
            // Makes the parent as wide as the sender's `Right`. For an exact `FlowLayoutPanel`
            // parent it uses the width before the parent's last child plus the sender's client
            // width, which assumes the sender is that last child.
            Control cttControl = (Control)sender;
            if (cttControl.Parent == null) { return; }
            int right = cttControl.Right;
            if (cttControl.Parent.GetType() == typeof(FlowLayoutPanel))
            {
                Control lastControl;
                right = GetWidthBeforeLastChild(cttControl.Parent, out lastControl) + cttControl.ClientSize.Width;

            }
            cttControl.Parent.Width = right;
        }

        public static void FillParentWidth(object sender, EventArgs e)
        {
            // Makes the sender as wide as the parent's client area. For an exact `FlowLayoutPanel`
            // parent, the width the helper reports as used before the last child is removed first.
            // `MinimumSize.Width` is set to the same value before `Width`, so it is not clamped by
            // a larger old minimum. Returns at once when there is no parent.
            Control cttControl = (Control)sender;
            if (cttControl.Parent == null) { return; }

            int parentWidth = cttControl.Parent.ClientSize.Width;
            if (cttControl.Parent.GetType() == typeof(FlowLayoutPanel))
            {
                Control lastControl;
                parentWidth -= GetWidthBeforeLastChild(cttControl.Parent, out lastControl);
            }

            cttControl.MinimumSize = new Size(parentWidth, cttControl.MinimumSize.Height);
            cttControl.Width = parentWidth;
        }


        public static void FitWebBrowserHeight(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // Meant for `DocumentCompleted`: sets the browser's height to the body's full scroll
            // height so the page is shown at its natural height. It returns early when there is no
            // text, no document or body, or the height already matches, which avoids a redundant
            // resize.
            WebBrowser cttControl = (WebBrowser)sender;
            if (string.IsNullOrEmpty(cttControl.DocumentText)) { return; }
            if (cttControl.Document == null || cttControl.Document.Body == null) { return; }

            int webheight = cttControl.Document.Body.ScrollRectangle.Height;
            if (webheight == cttControl.Height) { return; }
            cttControl.Height = webheight; ;
        }

        /*
        # 
        # TopDown
        #
        */
        /// <summary>
        /// Modifies the left coord of each child control based on the Left value of the first control. If resizeContainer is True it resizes the width of the container based on the sum of the Left values
        /// </summary>
        ///<param name="resizeContainer">Resizes the container to fit the children</param>
        public static void ArrangeChildrenHorizontally(Control container, bool resizeContainer = true)
        {
            // Treats each child's current `Left` as the gap after the previous child's `Right` (0
            // for the first) and chains the children left to right. Example: Lefts 5, 10, 10 with
            // widths 50, 40, 30 give 5–55, 65–105 and 115–145, and a container width of 145+5=150.
            // Calling it a second time offsets children again (the second moves to 55+65=120),
            // since their `Left` no longer holds a gap.
            if (container.Controls.Count > 0)
            {
                int left = 0;
                foreach (Control child in container.Controls)
                {
                    child.Left = left + child.Left;
                    left = child.Right;
                }
                if (resizeContainer)
                {
                    // Adds the first child's `Left` after the last child, so the trailing space
                    // matches the leading one.
                    container.Width = left + container.Controls[0].Left;
                }
            }
        }

        /// <summary>
        /// Modifies the top coord of each child control based on the Top value of the first control. If resizeContainer is True it resizes the height of the container based on the sum of the Top values
        /// </summary>
        ///<param name="resizeContainer">Resizes the container to fit the children</param>
        public static void ArrangeChildrenVertically(Control container, bool resizeContainer = true)
        {
            // Vertical counterpart: each child's current `Top` is read as the gap below the
            // previous child's `Bottom`. The optional container height is the last `Bottom` plus
            // the first child's `Top`. It is not repeatable for the same reason as the horizontal
            // version.
            if (container.Controls.Count > 0)
            {
                int top = 0;
                foreach (Control child in container.Controls)
                {
                    child.Top = top + child.Top;
                    top = child.Bottom;
                }
                if (resizeContainer)
                {
                    container.Height = top + container.Controls[0].Top;
                }
            }
        }

        /*
        # 
        # LeftToRight
        #
        */
        public static void AlignNextSiblingLeft(object sender, EventArgs e)
        {
            // Places the sibling that follows the sender in its parent's `Controls` order so it
            // starts at the sender's `Right`. Nothing happens without a parent or when the sender
            // is the last child. Vertical position is untouched.
            Control _this = sender as Control;
            if (_this.Parent == null) { return; }
            Control parent = _this.Parent;
            int controlsSize = parent.Controls.Count;
            int controlIndex = parent.Controls.IndexOf(_this);
            if (controlIndex + 1 == controlsSize) { return; }
            parent.Controls[controlIndex + 1].Left = _this.Right;
        }

        public static void AutoSizeToText(object sender, EventArgs e)
        {
            // Sizes the control to its `Text` measured with its own `Font`. `Convert.ToInt32`
            // rounds the float measurements, then 10 pixels are added to the height and 15 to the
            // width. Example: a measurement of 72.4×15.6 gives 87×26. The `Graphics` is disposed
            // by the `using` block as soon as the measurement is taken.
            Control cttControl = (Control)sender;
            int wControlPadding = 10;
            SizeF wControlTextSize;
            using (Graphics wGraphics = cttControl.CreateGraphics())
            {
                wControlTextSize = wGraphics.MeasureString(cttControl.Text, cttControl.Font);
            }
            int wWidth = Convert.ToInt32(wControlTextSize.Width) + wControlPadding + 5;
            int wHeight = Convert.ToInt32(wControlTextSize.Height) + wControlPadding;
            cttControl.Width = wWidth;
            cttControl.Height = wHeight;
        }
    }
}
