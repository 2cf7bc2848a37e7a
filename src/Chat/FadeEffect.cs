using System;
using System.Windows.Forms;

namespace Chat
{
    /// <summary>
    /// Timer-driven opacity fade of a form: FadeIn brings the form from clear to opaque and shows
    /// the given controls.
    /// </summary>
    internal class FadeEffect
    {
        private const int TickMs = 15;
        private readonly Form form;
        private readonly Control[] controls;
        private readonly int durationMs;
        private readonly Timer timer;
        private double startOpacity;
        private double targetOpacity = 1.0;
        private int elapsedMs;

        public FadeEffect(Form form, Control[] controls, int durationMs)
        {
            this.form = form;
            this.controls = controls;
            // At least 1 ms so the progress division never divides by zero.
            this.durationMs = Math.Max(1, durationMs);
            this.timer = new Timer { Interval = TickMs };
            this.timer.Tick += Timer_Tick;
        }

        public void FadeIn()
        {
            // Starting from 0 makes FadeTo interpolate from fully clear to opaque.
            form.Opacity = 0;
            FadeTo(1.0);
        }

        private void FadeTo(double opacity)
        {
            startOpacity = form.Opacity;
            targetOpacity = opacity;
            elapsedMs = 0;
            // The controls are shown when the fade starts, while the form is still clear.
            if (opacity >= 1.0) SetControlsVisible(true);
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            elapsedMs += TickMs;
            // Progress counts ticks, not clock time, so late ticks stretch the fade; a duration of
            // 300 reaches 1.0 after 20 ticks of 15 ms.
            double progress = Math.Min(1.0, (double)elapsedMs / durationMs);
            form.Opacity = startOpacity + (targetOpacity - startOpacity) * progress;
            if (progress < 1.0) return;
            timer.Stop();
        }

        private void SetControlsVisible(bool visible)
        {
            foreach (Control control in controls) control.Visible = visible;
        }
    }
}
