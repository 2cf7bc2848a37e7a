/*
 * Shows a large modal of statistic cards for a PageMetrics instance; each card pairs a title, a
 * value badge, a description and a ring gauge. ShowStats stores the metrics and the dialog in
 * fields, then calls the card builders in a fixed order that decides the on-screen order. Two
 * cards are skipped when their denominator is 1 or less. Most cards show two counts joined by a
 * separator and a whole-number percentage. A save button captures the dialog's content panel as an
 * image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Dialogs;

namespace Chat
{
   class LectureStatsDialog
   {
      /// <summary>
      /// This text goes in front of the stats suffix to form the dialog title.
      /// </summary>
      private string titlePrefix;
      /// <summary>
      /// Set by ShowStats and read by every card builder and by the save handler, so ShowStats must
      /// run first.
      /// </summary>
      private PageMetrics metrics;
      private ModalDialog dialog;

      public LectureStatsDialog(string name)
      {
         titlePrefix = name;
      }

      public void ShowStats(PageMetrics pageMetrics)
      {
         metrics = pageMetrics;
         dialog = ControlFactory.CreateModal(NiceViews.ModalSize.LARGE, NiceViews.ModalSize.LARGE);

         // Every card gets the same width factor of 0.5.
         float widthFactor = 0.5f;
         // The call order, not the order of methods in the file, sets the card order: 1, 7, 8, 9,
         // 10, 12, 14, 2, 3.
         AddMetric1Card(widthFactor);
         AddMetric7Card(widthFactor);
         AddMetric8Card(widthFactor);
         AddMetric9Card(widthFactor);
         AddMetric10Card(widthFactor);
         AddMetric12Card(widthFactor);
         AddMetric14Card(widthFactor);
         AddMetric2Card(widthFactor);
         AddMetric3Card(widthFactor);

         string title = titlePrefix + StringTable.StatsTitleSuffix();
         dialog.Title = title;
         dialog.AddCancelButton(StringTable.GetString10());
         dialog.PrependActionButton(StringTable.SaveImageText(), null,
            OnSaveImageClicked, StringTable.GetString3(), StringTable.GetString3());
         dialog.AccentColor = Color.White;
         dialog.ShowDialog();
      }

      private void AddMetric1Card(float widthFactor)
      {
         // Metric1 is already a percentage, so it is divided by 100 for the progress; for example,
         // 42 gives 0.42 and a ring value of 42.
         dialog.AddControl(CreateStatCard(StringTable.StatCardTitle1(),
            metrics.Metric1 + StringTable.PercentSuffix(),
            StringTable.StatCardDescription1(), metrics.Metric1 / 100f,
            metrics.Metric1 + StringTable.PercentSuffix()),
            widthFactor);
      }

      private void AddMetric7Card(float widthFactor)
      {
         // Multiplying by 1f forces float division; for example, 3 of 4 gives a ratio of 0.75, the
         // text 75 plus the suffix, and a ring value of 75.
         float ratio = metrics.Metric7 * 1f / metrics.Metric5;
         string percentText = ((int)(100f * ratio)) + StringTable.PercentSuffix();
         string valueText = metrics.Metric7 + StringTable.GetString5() + metrics.Metric5;
         dialog.AddControl(CreateStatCard(StringTable.StatCardTitle2(), valueText, StringTable.StatCardDescription2(), ratio, percentText), widthFactor);
      }

      private void AddMetric9Card(float widthFactor)
      {
         // Metric9 and Metric10 are both measured against Metric11.
         float ratio = metrics.Metric9 * 1f / metrics.Metric11;
         string percentText = ((int)(100f * ratio)) + StringTable.PercentSuffix();
         string valueText = metrics.Metric9 + StringTable.GetString5() + metrics.Metric11;
         dialog.AddControl(CreateStatCard(StringTable.StatCardTitle3(), valueText, StringTable.StatCardDescription3(), ratio, percentText), widthFactor);
      }

      private void AddMetric10Card(float widthFactor)
      {
         float ratio = metrics.Metric10 * 1f / metrics.Metric11;
         string percentText = ((int)(100f * ratio)) + StringTable.PercentSuffix();
         string valueText = metrics.Metric10 + StringTable.GetString5() + metrics.Metric11;
         dialog.AddControl(CreateStatCard(StringTable.StatCardTitle4(), valueText, StringTable.StatCardDescription4(), ratio, percentText), widthFactor);
      }

      private void AddMetric12Card(float widthFactor)
      {
         // The card is skipped when Metric13 is 1 or less, so it appears only when the denominator
         // is at least 2.
         if (metrics.Metric13 <= 1) return;

         float ratio = metrics.Metric12 * 1f / metrics.Metric13;
         string percentText = ((int)(100f * ratio)) + StringTable.PercentSuffix();
         string valueText = metrics.Metric12 + StringTable.GetString5() + metrics.Metric13;
         dialog.AddControl(CreateStatCard(StringTable.StatCardTitle5(), valueText, StringTable.StatCardDescription5(), ratio, percentText), widthFactor);
      }

      private void AddMetric14Card(float widthFactor)
      {
         // The card is skipped when Weight is 1 or less.
         if (metrics.Weight <= 1) return;

         // The ratio is capped at 1, so a Metric14 above Weight shows a full ring; for example,
         // 150 over 100 gives 1 and the text 100.
         float ratio = Math.Min(1f, (float)(metrics.Metric14 * 1f / metrics.Weight));
         string percentText = ((int)(100f * ratio)) + StringTable.PercentSuffix();
         // The badge shows the raw duration, while the ring shows the capped ratio.
         string valueText = FormatHelper.ToShortDuration(metrics.Metric14);
         dialog.AddControl(CreateStatCard(StringTable.StatCardTitle6(), valueText, StringTable.StatCardDescription6(), ratio, percentText), widthFactor);
      }

      private void AddMetric8Card(float widthFactor)
      {
         float ratio = metrics.Metric8 * 1f / metrics.Metric6;
         string percentText = ((int)(100f * ratio)) + StringTable.PercentSuffix();
         string valueText = metrics.Metric8 + StringTable.GetString5() + metrics.Metric6;
         dialog.AddControl(CreateStatCard(StringTable.StatCardTitle7(), valueText, StringTable.StatCardDescription7(), ratio, percentText), widthFactor);
      }

      private void AddMetric2Card(float widthFactor)
      {
         // Progress is fixed at 1, so this ring is always full and its text is Metric2 as clock
         // time.
         dialog.AddControl(CreateStatCard(StringTable.StatCardTitle8(),
         FormatHelper.ToShortDuration(metrics.Metric2),
         StringTable.StatCardDescription8(), 1f,
         FormatHelper.ToClockText((long)metrics.Metric2)),
         widthFactor);
      }

      private void AddMetric3Card(float widthFactor)
      {
         // Metric3 is measured against Metric2, the duration shown on the card added just before
         // it.
         dialog.AddControl(CreateStatCard(StringTable.StatCardTitle9(),
            FormatHelper.ToShortDuration(metrics.Metric3),
            StringTable.StatCardDescription9(),
            metrics.Metric3 * 1f / metrics.Metric2,
            FormatHelper.ToClockText((long)metrics.Metric3)),
            widthFactor);
      }

      /// <summary>
      /// Builds one card panel. Child positions are fixed at creation, except the ring position and
      /// the description width, which follow the panel width on resize.
      /// </summary>
      private Control CreateStatCard(string title, string value, string description, float progress, string progressText)
      {
         int padding = 16;
         RoundedPanel panel = new RoundedPanel();
         panel.CornerRadius = padding;
         panel.FillColor = Color.WhiteSmoke;
         panel.BorderWidth = 0;
         System.Windows.Forms.Label titleLabel = ControlFactory.CreateLabel(title, padding, padding,
            100, 40, FontSet.MediumBoldFont);
         titleLabel.AutoSize = true;
         titleLabel.ForeColor = Theme.SecondaryColor;
         panel.Controls.Add(titleLabel);

         RoundedLabel valueBadge = ControlFactory.CreateTextBadge(value, Color.White, FontSet.MediumBoldFont);
         valueBadge.Left = padding;
         // The badge sits half a padding (8) below the bottom of the title.
         valueBadge.Top = titleLabel.Bottom + padding / 2;
         panel.Controls.Add(valueBadge);

         System.Windows.Forms.Label valueLabel = ControlFactory.CreateLabel(description,
            valueBadge.Bottom + padding / 2, padding, 100, 60, FontSet.MediumFont);
         valueLabel.AutoSize = true;
         valueLabel.AutoEllipsis = false;
         panel.Controls.Add(valueLabel);

         int ringSize = 120;
         // The ring is 120 square at a top of padding; its Left is set only in OnPanelResized.
         ProgressBar2 progressBar = new ProgressBar2() { Width = ringSize, Height = ringSize,
            Top = padding, Font = FontSet.MediumBoldFont };
         progressBar.EndCap = 0;
         progressBar.ShowNeedle = false;
         progressBar.ForeColor = Theme.DefaultTextColor;
         progressBar.TrackColor = Theme.DarkGrayShade;
         progressBar.ProgressColor = Theme.SecondaryColor;
         progressBar.Shape = ProgressBar2.ProgressBarShape.RING;
         progressBar.ArcSize = 10;
         progressBar.Minimum = 0;
         progressBar.Maximum = 100;
         // The ring runs from 0 to 100, so progress is scaled and truncated; for example, 0.756
         // becomes 75.
         progressBar.Value = (int)(progress * 100f);
         progressBar.Text = progressText;

         panel.Controls.Add(progressBar);
         // The height fits the ring plus padding above and below: 120 + 2 * 16 = 152.
         panel.Height = ringSize + padding * 2;
         panel.Resize += OnPanelResized;
         // This runs after every child is added, so each one takes the panel's fill color.
         foreach (Control child in panel.Controls)
         {
            child.BackColor = panel.FillColor;
         }

         return panel;

         void OnPanelResized(object sender, EventArgs args)
         {
            int width = panel.Width;
            // Pins the ring to the right edge; for example, a width of 400 gives Left = 400 - 120
            // - 16 = 264.
            progressBar.Left = width - progressBar.Width - padding;
            // The description width stops one padding short of the ring. A height of 0 sets no
            // height limit, so the auto-sized label wraps onto more lines.
            valueLabel.MaximumSize = new Size(progressBar.Left -
               valueLabel.Left - padding, 0);
         }
      }

      private void OnSaveImageClicked(object sender, EventArgs args)
      {
         // Captures the content panel, which holds every card, as an image named by
         // StatsImageName.
         ImageExtensions.SaveControlImage(dialog.GetContentPanel(), StringTable.StatsImageName(), true, true);
      }
   }
}
