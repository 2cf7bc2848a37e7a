/*
 * Shows a session summary as three rings laid out left to right, each with a title above, a
 * percentage ring and a value text below. The first ring shows the whole score against the target,
 * the second the item count as clock text with the target percent, and the third the per-hour
 * score rate as a percentage of the per-hour target. Each ring is built by the same helper, which
 * stacks its three controls and sizes the panel to fit them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using AiChat;
using App;
using App.Controls;
using App.Navigation;
using Chat;

namespace AnswerGrid
{
    internal class ScoreSummaryPage : ResultSection
    {
        private const int RingWidth = 200;
        private const int RingHeight = 200;
        private const int RingMargin = 10;

        public ScoreSummaryPage(SessionResult result)
          : base(result, StringTable.GetString3702())
        {
            AddRings();
        }

        private void AddRings()
        {
            ContentFlow.FlowDirection = FlowDirection.LeftToRight;
            this.AddRing(StringTable.GetString1750(), Summary.ScoreWhole().ToString() + StringTable.GetString5() + (object)Summary.TargetWhole(), Summary.ScorePercentWhole());
            this.AddRing(StringTable.GetString1766(), FormatHelper.ToClockText((long)Summary.ItemCount), Summary.TargetPercentWhole());
            // The rates are read once. For a target of 20 and a score of 15 the pace ring gets 75;
            // a score of 30 against 20 gives 150.
            double target = Summary.TargetPerHour();
            double score = Summary.ScorePerHour();
            // Pace percent is score rate over target rate, truncated toward zero; a zero target
            // would give infinity or NaN in double, so it is shown as zero percent instead.
            int percent = target == 0.0 ? 0 : (int)(score * 100.0 / target);
            this.AddRing(StringTable.GetString2550(), NumericHelpers.FormatNumber(score, 3), percent);
        }

        private void AddRing(string title, string value, int percent)
        {
            Panel panel = new Panel();
            // 10-pixel side margins separate neighbouring rings in the flow.
            panel.Margin = new Padding(10, 0, 10, 0);
            Label titleLabel = ControlFactory.CreateLabel(title, 0, 0, 0, 0, FontSet.MediumBoldFont);
            titleLabel.TextAlign = ContentAlignment.MiddleCenter;
            titleLabel.Width = 200;
            panel.Controls.Add((Control)titleLabel);
            ProgressBar2 ring = new ProgressBar2();
            ring.Width = 200;
            ring.Height = 200;
            ring.Font = new Font(FontSet.MediumFont.FontFamily, 28f, FontStyle.Bold);
            ring.EndCap = 0;
            ring.ShowNeedle = false;
            ring.ForeColor = Theme.DefaultTextColor;
            ring.TrackColor = Theme.DarkGrayShade;
            ring.ProgressColor = Theme.LinkColor;
            ring.Shape = ProgressBar2.ProgressBarShape.RING;
            ring.Minimum = 0;
            ring.Maximum = 100;
            // Value is capped at the Maximum of 100 while the text keeps the real percent, so 150
            // draws a full ring labelled 150 followed by the suffix string.
            ring.Value = Math.Min(100, percent);
            ring.Text = (object)percent + StringTable.GetString1299();
            ProgressBar2 ringControl = ring;
            panel.Controls.Add((Control)ringControl);
            Label valueLabel = ControlFactory.CreateLabel(value, 0, 0, 0, 0, FontSet.MediumBoldFont);
            valueLabel.TextAlign = ContentAlignment.MiddleCenter;
            valueLabel.Width = 200;
            panel.Controls.Add((Control)valueLabel);
            ControlLayoutHelpers.ArrangeChildrenVertically((Control)panel, false);
            this.ContentFlow.Controls.Add((Control)panel);
            // Height comes from the value label's bottom, so it is read only after
            // ArrangeChildrenVertically has placed the label.
            panel.Height = valueLabel.Bottom;
            panel.Width = 200;
        }
    }
}
