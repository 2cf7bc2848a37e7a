/*
 * Draws a horizontal value axis for a plot area with SkiaSharp and converts between pixel X and
 * axis values. SetRange stores the pixels per tick, the tick interval and the title, then moves
 * the plot origin's X so the scale minimum lands on the left edge; GetRange and ToPosition invert
 * that mapping. DrawMajorTicks renders vertical grid lines, tick marks and the axis line, and
 * DrawMinorTicks renders the tick labels, the origin label and the title. Both drawing methods
 * step outward from the origin in both directions until both sides leave the plot bounds, with
 * 10000 steps as a hard cap, and read plot.IsEnabled() to choose between labels on the bounds'
 * bottom edge and labels following the origin's Y.
 */
using System;
using System.Drawing.Drawing2D;
using System.Linq;
using SkiaSharp;
using AiChat;
using Dialogs;

namespace App.Charts.Axes
{
    /// <summary>
    /// 水平方向坐标轴刻度的图形
    /// </summary>
    internal class HorizontalAxis : AxisBase
    {
        public HorizontalAxis(PlotArea plot) : base(plot)
        {
        }

        protected override void DrawMajorTicks(SKCanvas g)
        {
            PlotArea plot = plotArea;
            SKPoint po = plot.Origin();
            SKRect rect = plot.Bounds();
            SKPoint axisStart = new SKPoint(rect.Left, po.Y);
            SKPoint axisEnd = new SKPoint(rect.Right, po.Y);
            var majorPaint = GetMajorPaint();
            var gridPaint = GetGridPaint();
            var minorPaint = GetMinorPaint();
            bool draw = true;
            int i = 0;
            // Fine grid lines: every majorTickCount-th step is skipped, so with majorTickCount 5
            // lines are drawn at steps 1-4, 6-9 and so on, on both sides of the origin.
            if (showMajorTicks && majorTickCount > 1)
            {
                float spacing = GetMajorSpacing();
                draw = true;
                i = 0;
                while (draw && i < 10000)
                {
                    i++;
                    if (i % majorTickCount != 0)
                    {
                        float pxOffset = i * spacing;
                        var top = new SKPoint(po.X + pxOffset, rect.Top);
                        var bottom = new SKPoint(po.X + pxOffset, rect.Bottom);
                        var topv = new SKPoint(po.X - pxOffset, rect.Top);
                        var bottomv = new SKPoint(po.X - pxOffset, rect.Bottom);
                        // top lies on rect.Top, so this test effectively checks whether the line's
                        // X falls within the bounds' horizontal span; the same holds for the
                        // mirrored topv.
                        if (rect.Contains(top))
                            g.DrawLine(top, bottom, gridPaint);
                        if (rect.Contains(topv))
                            g.DrawLine(topv, bottomv, gridPaint);
                        //如果坐标点2边均已超出屏幕,就停止循环
                        draw = top.X <= rect.Right || topv.X >= rect.Left;
                    }
                }
            }

            // Starting at -1 makes the first pass i = 0, the vertical line through the origin
            // itself, which is drawn only when plot.IsEnabled() is true and skipped entirely
            // otherwise.
            i = -1;
            draw = true;
            while (draw && i < 10000)
            {
                i++;
                if (i != 0 || plot.IsEnabled())
                {
                    // Steps are axisLength pixels apart; SetRange keeps axisLength at least 1, so
                    // the offsets keep growing and the stop test below eventually ends the loop.
                    float pxOffset = i * axisLength;
                    var top = new SKPoint(po.X + pxOffset, rect.Top);
                    var bottom = new SKPoint(po.X + pxOffset, rect.Bottom);
                    var topv = new SKPoint(po.X - pxOffset, rect.Top);
                    var bottomv = new SKPoint(po.X - pxOffset, rect.Bottom);
                    if (rect.Contains(top))
                    {
                        if (ShowMinorTicks())
                            g.DrawLine(top, bottom, minorPaint);
                        // Short tick marks of TickLength() pixels are drawn inward from the top
                        // and bottom edges whether or not the full-height line is shown.
                        g.DrawLine(top.X, top.Y, top.X, top.Y + TickLength(), minorPaint);
                        g.DrawLine(top.X, bottom.Y, top.X, bottom.Y - TickLength(), minorPaint);
                    }
                    // At i = 0 the mirrored point equals the origin point, so this guard keeps the
                    // origin line from being drawn twice; the stop test sits here too, so it is
                    // first evaluated at i = 1.
                    if (i != 0)
                    {
                        if (rect.Contains(topv))
                        {
                            if (ShowMinorTicks())
                                g.DrawLine(topv, bottomv, minorPaint);
                            g.DrawLine(topv.X, topv.Y, topv.X, topv.Y + TickLength(), minorPaint);
                            g.DrawLine(topv.X, bottomv.Y, topv.X, bottomv.Y - TickLength(), minorPaint);
                        }
                        draw = top.X <= rect.Right || topv.X >= rect.Left;
                    }
                }
            }

            // With IsEnabled() false, the horizontal axis line is drawn at the origin's Y across
            // the full width, but only if that Y lies inside the bounds.
            if (!plot.IsEnabled() && rect.Contains(axisStart))
                g.DrawLine(axisStart, axisEnd, majorPaint);
        }

        protected override void DrawMinorTicks(SKCanvas g)
        {
            PlotArea plot = plotArea;
            SKPoint po = plot.Origin();
            SKRect rect = plot.Bounds();
            // Bounds inflated by 1 pixel on every side, so labels sitting exactly on an edge still
            // pass the containment tests.
            SKRect viewRect = new SKRect(rect.Left - 1, rect.Top - 1, rect.Width + 1 + rect.Left, rect.Height + 1 + rect.Top);

            // Reference Y for the label row: the origin's Y, or the bounds' bottom edge when
            // IsEnabled() is true.
            SKPoint axisXPoint = new SKPoint(rect.Left, po.Y);
            if (plot.IsEnabled())
                axisXPoint = new SKPoint(rect.Left, rect.Bottom);


            var valuePaint = GetLabelPaint();
            // ptx ends up holding the position of the last label drawn and later places the title
            // below the label row; if no label is drawn it stays at axisXPoint.
            var ptx = axisXPoint;
            bool draw = true;
            for (int i = 1; draw && i <= 10000; i++)
            {
                float pxOffset = (i * axisLength);
                var pt = new SKPoint(po.X + pxOffset, rect.Top);
                var ptv = new SKPoint(po.X - pxOffset, rect.Top);
                if (viewRect.Contains(pt))
                {
                    //绘制文字
                    string str = FormatTick(i);
                    SKSize strSize = SvgHelpers.MeasureTextSize(str, valuePaint);
                    var strPt = new SKPoint(pt.X - strSize.Width / 2, axisXPoint.Y + majorLineWidth + strSize.Height + 4);
                    if (!plot.IsEnabled())
                    {
                        // Clamps the baseline between rect.Top - 4 and rect.Bottom + height + 4 so
                        // labels stay beside the plot when the origin is off screen; with Top 0,
                        // Bottom 300, height 12, majorLineWidth 1 and origin Y 500, the baseline
                        // 517 becomes 316.
                        strPt = new SKPoint(strPt.X, Math.Min(strPt.Y, rect.Bottom + strSize.Height + 4));
                        strPt = new SKPoint(strPt.X, Math.Max(strPt.Y, rect.Top - 4));
                    }
                    ptx = strPt;
                    g.DrawText(str, strPt, valuePaint);
                }
                if (viewRect.Contains(ptv))
                {
                    //绘制文字
                    string str = FormatTick(-i);
                    SKSize strSize = SvgHelpers.MeasureTextSize(str, valuePaint);
                    var strPt = new SKPoint(ptv.X - strSize.Width / 2, axisXPoint.Y + majorLineWidth + strSize.Height + 4);
                    if (!plot.IsEnabled())
                    {
                        strPt = new SKPoint(strPt.X, Math.Min(strPt.Y, rect.Bottom + strSize.Height + 4));
                        strPt = new SKPoint(strPt.X, Math.Max(strPt.Y, rect.Top - 4));
                    }

                    ptx = strPt;
                    g.DrawText(str, strPt, valuePaint);
                }

                //如果坐标点2边均已超出屏幕,就停止循环
                draw = pt.X <= rect.Right || ptv.X >= rect.Left;
            }

            // Label for the origin itself, placed left of the origin by its own width plus
            // majorLineWidth plus 2 pixels and drawn only when that X is inside the inflated
            // bounds.
            string ruleName = StringTable.GetString11();
            SKSize szRuleName = SvgHelpers.MeasureTextSize(ruleName, valuePaint);
            var ptxy = new SKPoint(po.X - szRuleName.Width - majorLineWidth - 2, po.Y + majorLineWidth + szRuleName.Height + 4);
            if (viewRect.Contains(new SKPoint(ptxy.X, rect.Top)))
            {
                if (!plot.IsEnabled())
                {
                    ptxy = new SKPoint(ptxy.X, Math.Min(ptxy.Y, rect.Bottom + szRuleName.Height + 4));
                    ptxy = new SKPoint(ptxy.X, Math.Max(ptxy.Y, rect.Top - 4));
                    g.DrawText(ruleName, ptxy, valuePaint);
                }
                else
                {
                    // With IsEnabled() true it is re-centered under the origin on the bottom label
                    // row, and is drawn only if the origin column just above the bottom edge is
                    // visible.
                    ptxy = new SKPoint(po.X - szRuleName.Width / 2, axisXPoint.Y + majorLineWidth + szRuleName.Height + 4);
                    if (viewRect.Contains(po.X, rect.Bottom - majorLineWidth))
                    {
                        g.DrawText(ruleName, ptxy, valuePaint);
                    }
                }
            }

            //绘制轴标题
            if (!string.IsNullOrEmpty(title))
            {
                var labPaint = GetTitlePaint();
                //绘制坐标标题
                SKSize strSize = SvgHelpers.MeasureTextSize(title, labPaint);
                // The title is centered on the bounds and placed one title height plus 4 pixels
                // below the last label row.
                var ptab = new SKPoint(rect.Left + rect.Width / 2 - strSize.Width / 2, ptx.Y + strSize.Height + 4);

                if (plot.IsEnabled())
                {
                    ptab = new SKPoint(ptab.X, axisXPoint.Y + szRuleName.Height + 24);
                }
                else if (ptab.Y > rect.Bottom)
                {
                    // If that pushes it below the bounds, it is pulled back up to just below
                    // whichever of the axis and the label row is higher on screen.
                    float newy = Math.Min(axisXPoint.Y, ptx.Y) + szRuleName.Height + 8;
                    ptab = new SKPoint(ptab.X, newy);
                }
                else if (ptab.Y - strSize.Height < rect.Top)
                {
                    ptab = new SKPoint(ptab.X, rect.Top + strSize.Height + 4);
                }
                g.DrawText(title, ptab, labPaint);
            }
        }

        /// <summary>
        /// Inverse of the origin placement in SetRange: with origin X 130 and GetTickCount() 40,
        /// pixel 50 maps to (50 - 130) / 40 = -2.
        /// </summary>
        public override float ToPosition(float pixel)
        {
            PlotArea plot = plotArea;
            // This divides by GetTickCount(). SetRange and GetRange use the same divisor
            // to place the origin and to recover the minimum, so the three must stay consistent.
            return (pixel - plot.Origin().X) / GetTickCount();
        }

        public override void SetRange(AxisScale scale)
        {
            title = scale.Label();
            // Clamped to at least 1 pixel so that the tick loops always move forward and the
            // division in GetRange never divides by zero.
            axisLength = Math.Max(1f, plotArea.Bounds().Width / scale.FractionalTickCount());
            tickInterval = scale.Step();
            // Shifts only the origin's X so the scale minimum maps to the left edge: with Left 50,
            // GetTickCount() 40 and Minimum -2, originX is 50 + 80 = 130.
            float originX = plotArea.Bounds().Left - GetTickCount() * scale.Minimum();
            plotArea.Origin(new SKPoint(originX, plotArea.Origin().Y));
        }

        public override AxisScale GetRange()
        {
            // Label, step, minimum and maximum are all overwritten below.
            var scale = new AxisScale(StringTable.GetString3(), -2f, 8f, 1f);
            scale.Label(title);
            scale.Step((float)Math.Round(tickInterval, 5));
            // The minimum is recovered by inverting SetRange's origin formula; rounding to 4
            // places turns float noise such as -1.99999 back into -2.
            float min = (plotArea.Bounds().Left - plotArea.Origin().X) / GetTickCount();
            scale.Minimum((float)Math.Round(min, 4, MidpointRounding.AwayFromZero));
            // Ticks across the width times the interval, offset by the minimum: width 400,
            // axisLength 40, interval 1 and minimum -2 give 8.
            float max = plotArea.Bounds().Width / axisLength * tickInterval + min;
            scale.Maximum((float)Math.Round(max, 4, MidpointRounding.AwayFromZero));
            return scale;
        }

        public override float GetLength()
        {
            // The same string is measured in both text paints, so the reserved height follows both
            // font sizes.
            string v = StringTable.GetString11();
            SKSize size = SvgHelpers.MeasureTextSize(v, plotArea.GetPrimaryTextPaint());
            SKSize size2 = SvgHelpers.MeasureTextSize(v, plotArea.GetSecondaryTextPaint());
            return size.Height + 16 + (size2.Height + 2);
        }
    }
}
