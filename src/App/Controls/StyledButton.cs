/*
 * A horizontal slider whose progress, kept between 0 and 100, maps linearly onto a width between a
 * current and a maximum width. Mouse down, or a drag with the left button, turns the pointer's x
 * position into a progress rounded to a multiple of Step. ValueChanged is raised only when that
 * value changes. SetProgress sets the progress from code without raising the event.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>
    /// Slider that picks a width between the current width and the maximum width. A click or drag
    /// sets the progress from 0 to 100 in multiples of Step; the bar shows it with the Text on top.
    /// </summary>
    public class StyledButton : Control
    {
        private int progress;
        private int currentWidth;
        private int maximumWidth;

        public Color BarColor { get; set; } = Color.SteelBlue;
        public Color TrackColor { get; set; } = Color.Gainsboro;
        public int Step { get; set; } = 1;

        public event EventHandler ValueChanged;

        public StyledButton()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public void SetProgress(int value)
        {
            progress = Math.Max(0, Math.Min(100, value));
            Invalidate();
        }

        public void SetCurrentWidth(int value) { currentWidth = value; }
        public void SetMaximumWidth(int value) { maximumWidth = value; }

        public int GetSelectedWidth()
        {
            // Example: current 200, maximum 400 and progress 25 give 200 + 200 * 25 / 100 = 250.
            // Multiplying before dividing keeps small progress values from rounding away.
            return currentWidth + (maximumWidth - currentWidth) * progress / 100;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            SetFromPosition(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left) SetFromPosition(e.X);
        }

        private void SetFromPosition(int x)
        {
            // A Step below 1 is treated as 1 so the rounding below always uses a positive step.
            int step = Math.Max(1, Step);
            // Example: width 200, x 73 and Step 10 give 100 * 73 / 200 = 36.5, and 3.65 rounds to
            // 4, so the result is 40.
            int value = (int)Math.Round(100.0 * x / Math.Max(1, Width) / step) * step;
            // Dragging past either end of the control gives values outside 0 to 100, which are
            // clamped here.
            value = Math.Max(0, Math.Min(100, value));
            // Stopping on an unchanged value keeps repeated mouse moves within one step from
            // raising ValueChanged again.
            if (value == progress) return;
            SetProgress(value);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            float radius = Height / 2f;
            using (GraphicsPath track = ImageExtensions.CreateRoundedRectanglePath(0, 0, Width - 1, Height - 1, radius, radius))
            using (SolidBrush brush = new SolidBrush(TrackColor))
            {
                e.Graphics.FillPath(brush, track);
            }
            // The bar covers the same fraction of the track; width 201 at progress 50 gives 100.
            int barWidth = (Width - 1) * progress / 100;
            if (barWidth > 0)
            {
                // The first radius is capped at half the bar's width so a narrow bar near zero
                // progress does not get corners wider than itself.
                using (GraphicsPath bar = ImageExtensions.CreateRoundedRectanglePath(0, 0, barWidth, Height - 1, Math.Min(radius, barWidth / 2f), radius))
                using (SolidBrush brush = new SolidBrush(BarColor))
                {
                    e.Graphics.FillPath(brush, bar);
                }
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
