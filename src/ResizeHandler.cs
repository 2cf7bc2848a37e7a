/*
 * Lays out the children of WinForms containers from event handlers that cast the sender to Control
 * and rewrite child Width, Height, Left, Top, MinimumSize or MaximumSize. One group scales all
 * children proportionally into the client area and packs them edge to edge. Another stretches
 * every child, or only the last one, to fill that area, and a third centers children. Further
 * handlers are attached to a child instead and resize its parent or move a sibling; they reuse
 * FindPrecedingWidths and FindPrecedingHeights, which the stretch-last handlers also use to
 * measure the space before the last child. The proportional and stretch handlers skip containers
 * smaller than the shared smallWidth threshold, and StackHorizontally and StackVertically are
 * plain methods called directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public static class ResizeHandler
{
    /// <summary>
    /// Scales every child's width by one common factor so the widths fill the client width left
    /// after the gaps, then packs the children left to right from the first child's Left. The gap
    /// arithmetic relies on Controls order matching left-to-right order. Example: client 300,
    /// children at Left 10 width 100 and Left 120 width 50 give gaps 10+10, refW 280 and sum 150,
    /// so the new widths are 187 and 93, placed at 10 and 197. Packing removes the inner gaps, so a
    /// later pass subtracts only the leading offset.
    /// </summary>
    public static void ResizeWidthProp_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int clientW = sa.ClientSize.Width;
        // With no children, or a container narrower than smallWidth, nothing is resized.
        if (sa.Controls.Count == 0 || sa.Width < smallWidth) { return; }
        int left = sa.Padding.Left;
        int right = sa.Padding.Right;
        int refW = clientW;
        int N = sa.Controls.Count;
        double sum = 0;
        int prevMarginSum = 0;
        int prevX = 0;
        // calc total of widths & subtract gaps between controls:
        for (int i = 0; i < N; i++)
        {
            Control c = sa.Controls[i];
            sum += c.Width;
            prevMarginSum += (c.Margin.Left + c.Margin.Right);
            // The gap runs from the previous child's Right (0 before the first child) to this
            // child's Left, so the first child's offset from the client edge is subtracted too.
            refW -= (c.Left - prevX);
            prevX = c.Right;
        }
        // Packing starts at the first child's current Left, which keeps the leading offset that
        // was subtracted above.
        int currX = sa.Controls[0].Left;
        for (int i = 0; i < N; i++)
        {
            // A zero total would divide by zero; in that case every child is left as it is.
            if (sum != 0)
            {
                Control c = sa.Controls[i];
                // Convert.ToInt32 rounds the double quotient to the nearest integer, and the floor
                // of 1 keeps every child at least one pixel wide even when refW is zero or
                // negative.
                c.Width = Math.Max(1, Convert.ToInt32((c.Width * refW) / sum));
                c.Left = currX;
                // Each child starts exactly at the previous child's new Right, so no gap is left
                // between children.
                currX = c.Right;
            }
        }
    }

    /// <summary>
    /// Uses the same proportional scheme, but the ratio comes from each child's MinimumSize.Width
    /// and the scaled value is written back as the new minimum. The minimum widths therefore keep
    /// their proportions across passes, while the gaps still come from the actual positions. If
    /// every child has a minimum width of 0, sum is 0 and nothing changes.
    /// </summary>
    public static void ResizeMinWidthProp_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int clientW = sa.ClientSize.Width;
        if (sa.Controls.Count == 0 || sa.Width < smallWidth) { return; }
        int left = sa.Padding.Left;
        int right = sa.Padding.Right;
        int refW = clientW;
        int N = sa.Controls.Count;
        double sum = 0;
        int prevMarginSum = 0;
        int prevX = 0;
        // calc total of widths & subtract gaps between controls:
        for (int i = 0; i < N; i++)
        {
            Control c = sa.Controls[i];
            sum += c.MinimumSize.Width;
            prevMarginSum += (c.Margin.Left + c.Margin.Right);
            refW -= (c.Left - prevX);
            prevX = c.Right;
        }
        int currX = sa.Controls[0].Left;
        for (int i = 0; i < N; i++)
        {
            if (sum != 0)
            {
                Control c = sa.Controls[i];
                c.MinimumSize = new Size(Math.Max(1, Convert.ToInt32((c.MinimumSize.Width * refW) / sum)), c.MinimumSize.Height);
                // Width follows the new minimum so that c.Right, which places the next child,
                // reflects the new size.
                c.Width=c.MinimumSize.Width;
                c.Left = currX;
                currX = c.Right;
            }
        }
    }
        /// <summary>
        /// Same as ResizeMinWidthProp_OnResize, but driven by and written to MaximumSize.Width,
        /// with Width then set to that maximum.
        /// </summary>
        public static void ResizeMaxWidthProp_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int clientW = sa.ClientSize.Width;
        if (sa.Controls.Count == 0 || sa.Width < smallWidth) { return; }
        int left = sa.Padding.Left;
        int right = sa.Padding.Right;
        int refW = clientW;
        int N = sa.Controls.Count;
        double sum = 0;
        int prevMarginSum = 0;
        int prevX = 0;
        // calc total of widths & subtract gaps between controls:
        for (int i = 0; i < N; i++)
        {
            Control c = sa.Controls[i];
            sum += c.MaximumSize.Width;
            prevMarginSum += (c.Margin.Left + c.Margin.Right);
            refW -= (c.Left - prevX);
            prevX = c.Right;
        }
        int currX = sa.Controls[0].Left;
        for (int i = 0; i < N; i++)
        {
            if (sum != 0)
            {
                Control c = sa.Controls[i];
                c.MaximumSize = new Size(Math.Max(1, Convert.ToInt32((c.MaximumSize.Width * refW) / sum)), c.MaximumSize.Height);
                c.Width = c.MaximumSize.Width;
                c.Left = currX;
                currX = c.Right;
            }
        }
    }

    /// <summary>
    /// Vertical counterpart of ResizeWidthProp_OnResize: heights are scaled to fill the client
    /// height and children are packed top to bottom from the first child's Top. The smallWidth
    /// threshold is compared against the container's height.
    /// </summary>
    public static void ResizeHeightProp_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int clientH = sa.ClientSize.Height;
        int top = sa.Padding.Top;
        int bottom = sa.Padding.Bottom;
        int refH = clientH;
        if (sa.Controls.Count == 0 || sa.Height < smallWidth) { return; }
        int N = sa.Controls.Count;
        double sum = 0;
        int prevMarginSum = 0;
        int prevY = 0;
        // calc total of heights & subtract gaps between controls:
        for (int i = 0; i < N; i++)
        {
            Control c = sa.Controls[i];
            sum += c.Height;
            prevMarginSum += (c.Margin.Top + c.Margin.Bottom);
            refH -= (c.Top - prevY);
            prevY = c.Bottom;
        }
        // The height variants also remove every child's top and bottom margins from the space to
        // share. For example, client 200, the first child at Top 10, no inner gaps and two
        // children with 3+3 margins give refH = 200 - 10 - 12 = 178.
        refH -= prevMarginSum;
        int currY = sa.Controls[0].Top;
        for (int i = 0; i < N; i++)
        {
            if (sum != 0)
            {
                Control c = sa.Controls[i];
                c.Height = Math.Max(1, Convert.ToInt32((c.Height * refH) / sum));
                c.Top = currY;
                currY = c.Bottom;
            }
        }
    }
    /// <summary>
    /// Proportional scheme over MinimumSize.Height: the scaled minimum is written back, Height is
    /// set to it, and the children are repacked downwards.
    /// </summary>
    public static void ResizeMinHeightProp_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int clientH = sa.ClientSize.Height;
        int top = sa.Padding.Top;
        int bottom = sa.Padding.Bottom;
        int refH = clientH;
        if (sa.Controls.Count == 0 || sa.Height < smallWidth) { return; }
        int N = sa.Controls.Count;
        double sum = 0;
        int prevMarginSum = 0;
        int prevY = 0;
        // calc total of heights & subtract gaps between controls:
        for (int i = 0; i < N; i++)
        {
            Control c = sa.Controls[i];
            sum += c.MinimumSize.Height;
            prevMarginSum += (c.Margin.Top + c.Margin.Bottom);
            refH -= (c.Top - prevY);
            prevY = c.Bottom;
        }
        refH -= prevMarginSum;
        int currY = sa.Controls[0].Top;
        for (int i = 0; i < N; i++)
        {
            if (sum != 0)
            {
                Control c = sa.Controls[i];
                c.MinimumSize = new Size(c.MinimumSize.Width, Math.Max(1, Convert.ToInt32((c.MinimumSize.Height * refH) / sum)));
                c.Height = c.MinimumSize.Height;
                c.Top = currY;
                currY = c.Bottom;
            }
        }
    }
    /// <summary>
    /// Same as ResizeMinHeightProp_OnResize, using MaximumSize.Height.
    /// </summary>
    public static void ResizeMaxHeightProp_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int clientH = sa.ClientSize.Height;
        int top = sa.Padding.Top;
        int bottom = sa.Padding.Bottom;
        int refH = clientH;
        if (sa.Controls.Count == 0 || sa.Height < smallWidth) { return; }
        int N = sa.Controls.Count;
        double sum = 0;
        int prevMarginSum = 0;
        int prevY = 0;
        // calc total of heights & subtract gaps between controls:
        for (int i = 0; i < N; i++)
        {
            Control c = sa.Controls[i];
            sum += c.MaximumSize.Height;
            prevMarginSum += (c.Margin.Top + c.Margin.Bottom);
            refH -= (c.Top - prevY);
            prevY = c.Bottom;
        }
        refH -= prevMarginSum;
        int currY = sa.Controls[0].Top;
        for (int i = 0; i < N; i++)
        {
            if (sum != 0)
            {
                Control c = sa.Controls[i];
                c.MaximumSize = new Size(c.MaximumSize.Width, Math.Max(1, Convert.ToInt32((c.MaximumSize.Height * refH) / sum)));
                c.Height = c.MaximumSize.Height;
                c.Top = currY;
                currY = c.Bottom;
            }
        }
    }


    /// <summary>
    /// Gives every child the full client width minus its own horizontal spacing; each child keeps
    /// its Left.
    /// </summary>
    public static void StretchAllWidth_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Width >= smallWidth)
        {
            int clientW = sa.ClientSize.Width;
            int left = sa.Padding.Left;
            int right = sa.Padding.Right;
            int refW = clientW ;
            Type tparent = sa.GetType();
            bool isFlowPanel = (tparent == typeof(FlowLayoutPanel));
            foreach (Control c in sa.Controls)
            {
                // In a FlowLayoutPanel the spacing is the child's margins; elsewhere it is twice
                // the child's Left, so the child gets as much room on the right as it has on the
                // left. Example: client 300 and a child at Left 12 give width 276. The exact type
                // comparison sends classes derived from FlowLayoutPanel down the 2*Left path.
                int cMargins = (isFlowPanel) ? (c.Margin.Left + c.Margin.Right) : 2 * c.Left;
                c.Width = Math.Max(1, refW - cMargins);
            }
        }
    }
    /// <summary>
    /// Like StretchAllWidth_Resize, but the container's left and right padding are also removed and
    /// the width is applied through MinimumSize.
    /// </summary>
    public static void StretchAllMinWidth_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Width >= smallWidth)
        {
            int clientW = sa.ClientSize.Width;
            int left = sa.Padding.Left;
            int right = sa.Padding.Right;
            int padding = left + right;
            int iRefW = clientW - padding;
            Type tparent = sa.GetType();
            bool isFlowPanel = (tparent == typeof(FlowLayoutPanel));
            foreach (Control c in sa.Controls)
            {
                int cMargins = (isFlowPanel) ? (c.Margin.Left + c.Margin.Right) : 2 * c.Left;
                int newW = iRefW - cMargins;
                // Only children whose minimum width differs are touched, so an unchanged layout
                // makes no assignments.
                if(c.MinimumSize.Width!=newW)
                {
                    c.MinimumSize = new Size(Math.Max(1, newW), c.MinimumSize.Height);
                    c.Width = newW;
                }
          }
        }
    }
        /// <summary>
        /// Like StretchAllWidth_Resize, applying the stretched width as MaximumSize.Width and then
        /// as Width.
        /// </summary>
        public static void StretchAllMaxWidth_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Width >= smallWidth)
        {
            int clientW = sa.ClientSize.Width;
            int left = sa.Padding.Left;
            int right = sa.Padding.Right;
            int refW = clientW;
            Type tparent = sa.GetType();
            bool isFlowPanel = (tparent == typeof(FlowLayoutPanel));
            foreach (Control c in sa.Controls)
            {
                int cMargins = (isFlowPanel) ? (c.Margin.Left + c.Margin.Right) : 2 * c.Left;
                c.MaximumSize = new Size(Math.Max(1, refW - cMargins), c.MaximumSize.Height);
                c.Width = refW - cMargins;
            }
        }
    }

    /// <summary>
    /// Vertical counterpart: each child's height becomes the client height minus its top and bottom
    /// margins in a FlowLayoutPanel, or minus twice its Top elsewhere.
    /// </summary>
    public static void StretchAllHeight_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Height >= smallWidth)
        {
            int clientH = sa.ClientSize.Height;
            int top = sa.Padding.Top;
            int bottom = sa.Padding.Bottom;
            int refH = clientH;
            Type tparent = sa.GetType();
            bool isFlowPanel = (tparent == typeof(FlowLayoutPanel));
            foreach (Control c in sa.Controls)
            {
                int cMargins = (isFlowPanel) ? (c.Margin.Top + c.Margin.Bottom) : 2 * c.Top;
                c.Height = Math.Max(1, refH - cMargins);
            }
        }
    }
    /// <summary>
    /// Same as StretchAllHeight_Resize, written through MinimumSize.Height.
    /// </summary>
    public static void StretchAllMinHeight_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Height >= smallWidth)
        {
            int clientH = sa.ClientSize.Height;
            int top = sa.Padding.Top;
            int bottom = sa.Padding.Bottom;
            int refH = clientH;
            Type tparent = sa.GetType();
            bool isFlowPanel = (tparent == typeof(FlowLayoutPanel));
            foreach (Control c in sa.Controls)
            {
                int cMargins = (isFlowPanel) ? (c.Margin.Top + c.Margin.Bottom) : 2 * c.Top;
                c.MinimumSize= new Size(c.MinimumSize.Width, Math.Max(1, refH - cMargins));
                c.Height = refH - cMargins;
            }
        }
    }
        /// <summary>
        /// Same as StretchAllHeight_Resize, written through MaximumSize.Height.
        /// </summary>
        public static void StretchAllMaxHeight_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Height >= smallWidth)
        {
            int clientH = sa.ClientSize.Height;
            int top = sa.Padding.Top;
            int bottom = sa.Padding.Bottom;
            int refH = clientH;
            Type tparent = sa.GetType();
            bool isFlowPanel = (tparent == typeof(FlowLayoutPanel));
            foreach (Control c in sa.Controls)
            {
                int cMargins = (isFlowPanel) ? (c.Margin.Top + c.Margin.Bottom) : 2 * c.Top;
                c.MaximumSize = new Size(c.MaximumSize.Width, Math.Max(1, refH - cMargins));
                c.Height = refH - cMargins;
            }
        }
    }

    /// <summary>
    /// Widens only the last child so that it ends at the client width minus padding.
    /// FindPrecedingWidths picks that child and reports how much width is already taken before and
    /// around it. Example: client 300, no padding and a non-flow container whose rightmost child
    /// sits at Left 200 with zero margins give width 100.
    /// </summary>
    public static void StretchLastWidth_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Width >= smallWidth)
        {
            int clientW = sa.ClientSize.Width;
            int left = sa.Padding.Left;
            int right = sa.Padding.Right;
            int padding = left + right;
            int refW = clientW - padding;
            Control lastControl;
            int margin = FindPrecedingWidths(sa, out lastControl);
            int widthRemaining = refW - margin;
            // When no width is left, the last child keeps its current width.
            if (widthRemaining <= 0) { return; }
            lastControl.Width = Math.Max(1, refW- margin);
        }
    }
    /// <summary>
    /// Same computation as StretchLastWidth_Resize, applied as MinimumSize.Width; there is no
    /// remaining-width check, so a non-positive result is floored at 1.
    /// </summary>
    public static void StretchLastMinWidth_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Width >= smallWidth)
        {
            int clientW = sa.ClientSize.Width;
            int left = sa.Padding.Left;
            int right = sa.Padding.Right;
            int padding = left + right;
            int refW = clientW - padding;
            Control lastControl;
            int margin = FindPrecedingWidths(sa, out lastControl);
            lastControl.MinimumSize = new Size(Math.Max(1, refW - margin), lastControl.MinimumSize.Height);
            lastControl.Width = lastControl.MinimumSize.Width;
        }
    }
        /// <summary>
        /// Same as StretchLastMinWidth_Resize, applied through MaximumSize.Width.
        /// </summary>
        public static void StretchLastMaxWidth_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Width >= smallWidth)
        {
            int clientW = sa.ClientSize.Width;
            int left = sa.Padding.Left;
            int right = sa.Padding.Right;
            int padding = left + right;
            int refW = clientW - padding;
            Control lastControl;
            int margin = FindPrecedingWidths(sa, out lastControl);
            lastControl.MaximumSize = new Size(Math.Max(1, refW - margin),lastControl.MaximumSize.Height);
            lastControl.Width = lastControl.MaximumSize.Width;
        }
    }

    /// <summary>
    /// Vertical counterpart of StretchLastWidth_Resize using FindPrecedingHeights; a non-positive
    /// remainder gives the last child height 1 instead of leaving it unchanged.
    /// </summary>
    public static void StretchLastHeight_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int N = sa.Controls.Count;
        if (sa.Controls.Count > 0 && sa.Height >= smallWidth)
        {
            int clientH = sa.ClientSize.Height;
            int top = sa.Padding.Top;
            int bottom = sa.Padding.Bottom;
            int padding = top + bottom;
            int refH = clientH - padding;
            Control lastControl;
            int margin= FindPrecedingHeights(sa, out lastControl);
            int heightRemaining = refH - margin;
            lastControl.Height = Math.Max(1, heightRemaining);
        }
    }
    /// <summary>
    /// Same as StretchLastHeight_Resize, applied through MinimumSize.Height before Height follows
    /// it.
    /// </summary>
    public static void StretchLastMinHeight_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int N = sa.Controls.Count;
        if (sa.Controls.Count > 0 && sa.Height >= smallWidth)
        {
            int clientH = sa.ClientSize.Height;
            int top = sa.Padding.Top;
            int bottom = sa.Padding.Bottom;
            int padding = top + bottom;
            int refH = clientH - padding;
            Control lastControl;
            int margin = FindPrecedingHeights(sa, out lastControl);
            lastControl.MinimumSize = new Size(lastControl.MinimumSize.Width, Math.Max(1, refH - margin));
            lastControl.Height = lastControl.MinimumSize.Height;
        }
    }
    /// <summary>
    /// Same as StretchLastHeight_Resize, applied through MaximumSize.Height before Height follows
    /// it.
    /// </summary>
    public static void StretchLastMaxHeight_Resize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int N = sa.Controls.Count;
        if (sa.Controls.Count > 0 && sa.Height >= smallWidth)
        {
            int clientH = sa.ClientSize.Height;
            int top = sa.Padding.Top;
            int bottom = sa.Padding.Bottom;
            int padding = top + bottom;
            int refH = clientH - padding;
            Control lastControl;
            int margin = FindPrecedingHeights(sa, out lastControl);
            lastControl.MaximumSize = new Size(lastControl.MaximumSize.Width, Math.Max(1, refH - margin));
            lastControl.Height = lastControl.MaximumSize.Height;
        }
    }

    /// <summary>
    /// Chooses the child to stretch and returns the width that child cannot use. In a
    /// FlowLayoutPanel the chosen child is the last in Controls, and the result is its own
    /// horizontal margins plus, when FlowDirection is LeftToRight, the width and margins of each
    /// earlier visible child. Example: earlier children 50 and 60 wide with 3+3 margins and last
    /// margins 3+3 give 56 + 66 + 6 = 128. In any other container the child with the greatest Left
    /// is taken, later ones winning ties, and the result is its Left plus its margins.
    /// </summary>
    private static int FindPrecedingWidths(Control sa, out Control lastControl)
    {
        int maxLeft = -100;
        int cnt = 0;  int N = sa.Controls.Count;
        int precedingWidths = 0;
        if (sa.GetType() == typeof(FlowLayoutPanel))
        {
            lastControl = sa.Controls[N - 1];
            FlowDirection flowDirection = ((FlowLayoutPanel)sa).FlowDirection;
            for (int i = 0; i < N - 1; i++)
            {
                Control c = sa.Controls[i];
                if(c.Visible && flowDirection==FlowDirection.LeftToRight)
                {
                    precedingWidths += c.Margin.Left + c.Margin.Right + c.Width;
                }
            }
            precedingWidths += lastControl.Margin.Left + lastControl.Margin.Right;
        }
        else
        {
            // The placeholder is replaced whenever there is a child, because cnt == 0 makes the
            // first child the initial candidate whatever its Left, even one below -100.
            lastControl = new Control();
            foreach (Control c2 in sa.Controls)
            {
                if (cnt == 0 || c2.Left >= maxLeft)
                {
                    maxLeft = c2.Left;
                    lastControl = c2;
                }
                ++cnt;
            }
            precedingWidths += lastControl.Margin.Left + lastControl.Margin.Right + lastControl.Left;
        }
        return precedingWidths;
    }
    /// <summary>
    /// Vertical counterpart of FindPrecedingWidths. In a FlowLayoutPanel, earlier visible heights
    /// and margins count only when FlowDirection is TopDown; elsewhere the child with the greatest
    /// Top is chosen and its Top plus vertical margins are returned.
    /// </summary>
    private static int FindPrecedingHeights(Control sa, out Control lastControl)
    {
        int maxTop = -100;
        int cnt = 0; int N = sa.Controls.Count;
        int precedingHeights = 0;
        if (sa.GetType() == typeof(FlowLayoutPanel))
        {
            lastControl = sa.Controls[N - 1];
            FlowDirection flowDirection = ((FlowLayoutPanel)sa).FlowDirection;
            for (int i = 0; i < N - 1; i++)
            {
                Control c = sa.Controls[i];
                if (c.Visible && flowDirection==FlowDirection.TopDown)
                {
                    precedingHeights += c.Margin.Top + c.Margin.Bottom + c.Height;
                }
            }
            precedingHeights += lastControl.Margin.Top + lastControl.Margin.Bottom;
        }
        else
        {
            lastControl = new Control();
            foreach (Control c2 in sa.Controls)
            {
                if (cnt == 0 || c2.Top >= maxTop)
                {
                    maxTop = c2.Top;
                    lastControl = c2;
                }
                ++cnt;
            }
            precedingHeights += lastControl.Margin.Top + lastControl.Margin.Bottom + lastControl.Top;
        }
        return precedingHeights;
    }
    
    /// <summary>
    /// Centers only the first child horizontally: Left = (client width − padding − child width −
    /// margins) / 2, using integer division. Example: client 300, no padding or margins and width
    /// 100 give Left 100. A child wider than the space gets a negative Left.
    /// </summary>
    public static void CenterWidth_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Width >= 1)
        {
            Control c = sa.Controls[0];
            int clientW = sa.ClientSize.Width;
            int left = sa.Padding.Left;
            int right = sa.Padding.Right;
            int padding = left + right;
            int refW = clientW - padding;
            c.Left = (refW - (c.Width + c.Margin.Left + c.Margin.Right)) / 2;
        }
    }
    /// <summary>
    /// Vertical counterpart for the first child, setting Top by the same formula.
    /// </summary>
    public static void CenterHeight_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Height >= 1)
        {
            Control c = sa.Controls[0];
            int clientH = sa.ClientSize.Height;
            int top = sa.Padding.Top;
            int bottom = sa.Padding.Bottom;
            int padding = top + bottom;
            int refH = clientH - padding;
            c.Top = (refH - (c.Height + c.Margin.Top + c.Margin.Bottom)) / 2;
        }
    }
    /// <summary>
    /// Applies the CenterHeight_OnResize formula to every child, each independently of the others;
    /// Left is untouched.
    /// </summary>
    public static void CenterAllHeight_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int N = sa.Controls.Count;
        if (N > 0 && sa.Height >= 1)
        {
            for (int i = 0; i < N; i++)
            {
                Control c = sa.Controls[i];
                int clientH = sa.ClientSize.Height;
                int top = sa.Padding.Top;
                int bottom = sa.Padding.Bottom;
                int padding = top + bottom;
                int refH = clientH - padding;
                c.Top = (refH - (c.Height + c.Margin.Top + c.Margin.Bottom)) / 2;
            }
        }
    }

    /// <summary>
    /// Rescales the first child so its width keeps the share of (width + 2×Left) it had before,
    /// then centers it. Example: width 100 at Left 50 is half of 200; with client 400 and no
    /// padding or margins the width becomes 400*100/200 = 200 and Left becomes (400−200)/2 = 100,
    /// which keeps the half share for the next pass.
    /// </summary>
    public static void CenterWidthWithProp_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        if (sa.Controls.Count > 0 && sa.Width > 0)
        {
            Control myctrl = sa.Controls[0];
            int clientW = sa.ClientSize.Width;
            int left = sa.Padding.Left;
            int right = sa.Padding.Right;
            int padding = left + right;
            int refW = clientW - padding;
            int offSetOfCtrl = myctrl.Left;
            int fullWithOfCtrl = myctrl.Width + 2 * offSetOfCtrl;
            // The multiplication happens before the integer division, so the ratio is not
            // truncated to zero first.
            myctrl.Width = Math.Max(1, (refW - (myctrl.Margin.Left + myctrl.Margin.Right)) * myctrl.Width / fullWithOfCtrl);
            myctrl.Left = (refW - (myctrl.Width + myctrl.Margin.Left + myctrl.Margin.Right)) / 2;
        }
    }
    /// <summary>
    /// Applies the CenterWidthWithProp_OnResize scaling and centering to each child separately.
    /// </summary>
    public static void CenterAllWidthWithProp_OnResize(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int N = sa.Controls.Count;
        if (N > 0 && sa.Width > 0)
        {
            for(int i = 0; i < N; i++)
            {
                Control myctrl = sa.Controls[i];
                int clientW = sa.ClientSize.Width;
                int left = sa.Padding.Left;
                int right = sa.Padding.Right;
                int padding = left + right;
                int refW = clientW - padding;
                int offSetOfCtrl = myctrl.Left;
                int fullWithOfCtrl = myctrl.Width + 2 * offSetOfCtrl;
                myctrl.Width = Math.Max(1, (refW - (myctrl.Margin.Left + myctrl.Margin.Right)) * myctrl.Width / fullWithOfCtrl);
                myctrl.Left = (refW - (myctrl.Width + myctrl.Margin.Left + myctrl.Margin.Right)) / 2;
            }
        }
    }


    /// <summary>
    /// Shifts the last child in Controls so its Right lands on the client width minus the total
    /// padding, without changing its width. Example: client 300, no padding and Right 250 move the
    /// child 50 to the right.
    /// </summary>
    public static void DockLastControlRight(object sender, EventArgs e)
    {
        Control sa = (Control)sender;
        int l = sa.Controls.Count;
        if (l > 0)
        {
            Control c = sa.Controls[l - 1];
            int clientW = sa.ClientSize.Width;
            int left = sa.Padding.Left;
            int right = sa.Padding.Right;
            int padding = left + right;
            int reqWidth = clientW - padding;
            int currWidthOfControl = c.Right;
            int diff = reqWidth - currWidthOfControl;
            c.Left = c.Left + diff;
        }
    }
    /// <summary>
    /// Sets the height of the sender's parent, not of the sender, to the greatest Bottom among the
    /// sender's children.
    /// </summary>
    public static void WrapHeight_OnResize(object sender, EventArgs e)
    {
        Control ctrl = (Control)sender;
        int l = ctrl.Controls.Count;
        int bottom = 0;
        if (l > 0)
        {
            foreach (Control c in ctrl.Controls)
            {
                bottom = Math.Max(c.Bottom, bottom);
            }
            ctrl.Parent.Height = bottom;
        }
    }
    /// <summary>
    /// Width counterpart of WrapHeight_OnResize, using the greatest child Right.
    /// </summary>
    public static void WrapWidth_OnResize(object sender, EventArgs e)
    {
        Control ctrl = (Control)sender;
        int l = ctrl.Controls.Count;
        int right = 0;
        if (l > 0)
        {
            foreach (Control c in ctrl.Controls)
            {
                right = Math.Max(c.Right, right);
            }
            ctrl.Parent.Width= right;
        }
    }
    /// <summary>
    /// Attached to a child, this sets the parent's height to the child's Bottom. In a
    /// FlowLayoutPanel it instead uses the height FindPrecedingHeights reports for the parent plus
    /// this child's client height, and FindPrecedingHeights adds the margins of the parent's last
    /// child, whichever control that is.
    /// </summary>
    public static void WrapHeightByChild_0nResize(object sender, EventArgs e)
    {
        Control ctrl = (Control)sender;
        if (ctrl.Parent == null) { return; }
        int bottom = ctrl.Bottom;
        if (ctrl.Parent.GetType() == typeof(FlowLayoutPanel))
        {
            Control c;
            int preceedingHeights = FindPrecedingHeights(ctrl.Parent, out c);
            int ctrlHeight = ctrl.ClientSize.Height;
            bottom = preceedingHeights + ctrlHeight;
        }
        ctrl.Parent.Height = bottom;
    }

    /// <summary>
    /// Width counterpart of WrapHeightByChild_0nResize, using FindPrecedingWidths and the child's
    /// client width.
    /// </summary>
    public static void WrapWidthByChild_0nResize(object sender, EventArgs e)
    {
        Control ctrl = (Control)sender;
        if (ctrl.Parent == null) { return; }
        int right = ctrl.Right;
        if (ctrl.Parent.GetType() == typeof(FlowLayoutPanel))
        {
            Control c;
            int preceedingWidths = FindPrecedingWidths(ctrl.Parent, out c);
            int ctrlWidth = ctrl.ClientSize.Width;
            right = preceedingWidths + ctrlWidth;
        }
        ctrl.Parent.Width = right;
    }
    /// <summary>
    /// Attached to a child, this makes the child and its minimum width as wide as the parent's
    /// client area. In a FlowLayoutPanel it subtracts the width FindPrecedingWidths reports for the
    /// parent's layout.
    /// </summary>
    public static void StretchChildWidth_0nResize(object sender, EventArgs e)
    {
        Control ctrl = (Control)sender;
        if (ctrl.Parent == null) { return; }
        int clientW = ctrl.Parent.ClientSize.Width;
        if (ctrl.Parent.GetType() == typeof(FlowLayoutPanel))
        {
            Control c;
            int preceedingWidths = FindPrecedingWidths(ctrl.Parent, out c);
            clientW -= preceedingWidths;
        }
        ctrl.MinimumSize = new Size(clientW, ctrl.MinimumSize.Height);
        ctrl.Width = clientW;
    }


    /// <summary>
    /// Sets the browser's height to the scroll height of the loaded document's body.
    /// </summary>
    public static void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
        WebBrowser browser = (WebBrowser)sender;

        // Nothing is done when there is no document text or no body element.
        if (string.IsNullOrEmpty(browser.DocumentText))
            return;
        if (browser.Document == null || browser.Document.Body == null)
            return;

        int idealHeight = browser.Document.Body.ScrollRectangle.Height;
        // An equal height is skipped, so no assignment is made that would change nothing.
        if (idealHeight == browser.Height)
            return;
        browser.Height = idealHeight;
    }
    /// <summary>
    /// Lays children out left to right, treating each child's current Left as its gap after the
    /// previous child's Right. Example: children at Left 5 width 50 and Left 5 width 40 end up at
    /// 5..55 and 60..100, and wrapping sets the container width to 100 + 5. Positions are computed
    /// from their current values, so a second call moves the children further.
    /// </summary>
    public static void StackHorizontally(Control ctrl ,bool wrapParent=true)
    {
        if (ctrl.Controls.Count > 0)
        {
            int top = 0;
            foreach (Control c in ctrl.Controls)
            {
                c.Left = top + c.Left;
                top = c.Right;
            }
            if (wrapParent) { ctrl.Width = top + ctrl.Controls[0].Left; }
        }
    }
    /// <summary>
    /// Vertical counterpart of StackHorizontally using Top and Bottom.
    /// </summary>
    public static void StackVertically(Control ctrl,bool wrapParent=true)
    {
        if (ctrl.Controls.Count > 0)
        {
            int top = 0;
            foreach (Control c in ctrl.Controls)
            {
                c.Top = top + c.Top;
                top = c.Bottom;
            }
            if (wrapParent) { ctrl.Height= top + ctrl.Controls[0].Top; }
        }
    }
    /// <summary>
    /// Pixel threshold below which the proportional and stretch handlers leave children alone; it
    /// is compared to heights as well as widths.
    /// </summary>
    private static int smallWidth = 2;
    private static int minSize = 1;
    /// <summary>
    /// Attached to a child, this moves the next sibling in the parent's Controls order so it starts
    /// at this child's Right. A last child, or a sender with no parent, changes nothing.
    /// </summary>
    public static void PushNextSiblingRight_Resize(object sender, EventArgs e)
    {
        Control sa = sender as Control;
        if (sa.Parent==null) { return ; }
        Control p = sa.Parent;
        int N = p.Controls.Count;
        int pos = p.Controls.IndexOf(sa);
        if(pos+1==N) { return; }
        p.Controls[pos + 1].Left = sa.Right;
    }

    /// <summary>
    /// Sizes the control to its text as measured with its own font: width is the measured width +
    /// 15 and height is the measured height + 10. Example: an 80.4×15.2 measurement gives 95×25.
    /// </summary>
    public static void TextOnChange(object sender, EventArgs e)
    {
        Control ctrl = (Control)sender;
        int xMargin = 10;
        SizeF tempSize;
        // The Graphics object is created only for measuring and is disposed by the using block.
        using (Graphics tempGraphics = ctrl.CreateGraphics())
        {
            tempSize = tempGraphics.MeasureString(ctrl.Text, ctrl.Font);
        }
        int x = Convert.ToInt32(tempSize.Width) + xMargin + 5;
        int y = Convert.ToInt32(tempSize.Height) + xMargin;
        ctrl.Width = x;
        ctrl.Height = y;
    }
}
