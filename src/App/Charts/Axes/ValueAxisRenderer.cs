/*
 * Draws a vertical value axis for a plot area and converts between its pixel layout and range
 * settings. DrawMajorTicks paints horizontal lines and edge tick marks, and DrawMinorTicks paints
 * the numeric or custom labels and the rotated title. Both step outward from the origin in both
 * directions by axisLength pixels until neither direction is inside the bounds, capped at 10000
 * steps. When CustomLabels has entries, lines and labels go at its keys instead. GetRange and
 * SetRange are inverses through origin Y, the bounds and GetTickCount().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AiChat;
using Dialogs;
using SkiaSharp;

namespace App.Charts.Axes
{
  internal class ValueAxisRenderer : AxisBase
  {
    public ValueAxisRenderer(PlotArea area)
      : base(area)
    {
    }

    protected override void DrawMajorTicks(SkiaSharp.SKCanvas canvas)
    {
      if (!ShowGridLines()) return;
      if (CustomLabels().Count > 0)
      {
        DrawCategoryGrid(canvas);
        return;
      }

      PlotArea area = plotArea;
      SKPoint origin = area.Origin();
      SKRect bounds = area.Bounds();

      SKPoint axisTop = new SKPoint(origin.X, bounds.Top);
      SKPoint axisBottom = new SKPoint(origin.X, bounds.Bottom);

      SKPaint majorPaint = GetMajorPaint();
      SKPaint gridPaint = GetGridPaint();
      SKPaint minorPaint = GetMinorPaint();

      bool more = true;
      int step = 0;

      // Finer grid lines are drawn every GetMajorSpacing() pixels, skipping each step that is a
      // multiple of majorTickCount; with majorTickCount 5, steps 1-4, 6-9 and so on are drawn
      // above and below the origin.
      if (this.showMajorTicks && this.majorTickCount > 1)
      {
        float spacing = GetMajorSpacing();
        more = true;
        step = 0;
        while (more && step < 10000)
        {
          step++;
          if (step % this.majorTickCount != 0)
          {
            SKPoint upperLeft = new SKPoint(bounds.Left, origin.Y - step * spacing);
            SKPoint upperRight = new SKPoint(bounds.Right, origin.Y - step * spacing);
            SKPoint lowerLeft = new SKPoint(bounds.Left, origin.Y + step * spacing);
            SKPoint lowerRight = new SKPoint(bounds.Right, origin.Y + step * spacing);

            if (bounds.Contains(upperLeft)) canvas.DrawLine(upperLeft, upperRight, gridPaint);
            if (bounds.Contains(lowerLeft)) canvas.DrawLine(lowerLeft, lowerRight, gridPaint);

            more = upperLeft.Y >= bounds.Top || lowerLeft.Y <= bounds.Bottom;
          }
        }
      }

      // Starting at -1 makes the first pass step 0, the origin line, which is drawn only when
      // area.IsEnabled(); otherwise the vertical axis line at the end is drawn instead.
      step = -1;
      more = true;
      while (more && step < 10000)
      {
        step++;
        if (step != 0 || area.IsEnabled())
        {
          float offset = step * axisLength;
          SKPoint upperLeft = new SKPoint(bounds.Left, origin.Y - offset);
          SKPoint upperRight = new SKPoint(bounds.Right, origin.Y - offset);
          SKPoint lowerLeft = new SKPoint(bounds.Left, origin.Y + offset);
          SKPoint lowerRight = new SKPoint(bounds.Right, origin.Y + offset);

          if (bounds.Contains(upperLeft))
          {
            if (ShowMinorTicks()) canvas.DrawLine(upperLeft, upperRight, minorPaint);
            canvas.DrawLine(upperLeft.X, upperLeft.Y, upperLeft.X + TickLength(), upperLeft.Y, minorPaint);
            canvas.DrawLine(upperRight.X, upperRight.Y, upperRight.X - TickLength(), upperRight.Y, minorPaint);
          }

          // At step 0 the upper and lower lines coincide, so the lower one is skipped there. The
          // end test also sits here, so step 0 never stops the loop.
          if (step != 0)
          {
            if (bounds.Contains(lowerLeft))
            {
              if (ShowMinorTicks()) canvas.DrawLine(lowerLeft, lowerRight, minorPaint);
              canvas.DrawLine(lowerLeft.X, lowerLeft.Y, lowerLeft.X + TickLength(), lowerLeft.Y, minorPaint);
              canvas.DrawLine(lowerRight.X, lowerRight.Y, lowerRight.X - TickLength(), lowerRight.Y, minorPaint);
            }

            more = upperLeft.Y >= bounds.Top || lowerLeft.Y <= bounds.Bottom;
          }
        }
      }

      if (!area.IsEnabled() && bounds.Contains(axisTop)) canvas.DrawLine(axisTop, axisBottom, majorPaint);
    }

    protected void DrawCategoryGrid(SKCanvas canvas)
    {
      PlotArea area = plotArea;
      SKPoint origin = area.Origin();
      SKRect bounds = area.Bounds();

      SKPoint axisLeft = new SKPoint(origin.X, bounds.Top);
      SKPoint axisRight = new SKPoint(origin.X, bounds.Bottom);
      SKPaint majorPaint = GetMajorPaint();
      SKPaint minorPaint = GetMinorPaint();

      foreach (float key in CustomLabels().Keys)
      {
        // Each key is a data value converted to pixels: origin Y 400, vertical scale 20 and key 3
        // put the line at Y 340. Keys outside the bounds are skipped.
        float lineY = area.Origin().Y - key * area.Scale().Y;

        SKPoint left = new SKPoint(bounds.Left, lineY);
        SKPoint right = new SKPoint(bounds.Right, lineY);

        if (bounds.Contains(left))
        {
          if (ShowMinorTicks()) canvas.DrawLine(left, right, minorPaint);
          canvas.DrawLine(left.X, left.Y, left.X + TickLength(), left.Y, minorPaint);
          canvas.DrawLine(right.X, right.Y, right.X - TickLength(), right.Y, minorPaint);
        }
      }

      if (!area.IsEnabled() && bounds.Contains(axisLeft)) canvas.DrawLine(axisLeft, axisRight, majorPaint);
    }

    protected override void DrawMinorTicks(SKCanvas canvas)
    {
      if (!ShowGridLines()) return;

      PlotArea area = plotArea;
      SKPoint origin = area.Origin();
      SKRect bounds = area.Bounds();
      // The label test area is one pixel larger on every side, so steps lying exactly on an edge
      // still get a label.
      SKRect hitBounds = new SKRect(bounds.Left - 1f, bounds.Top - 1, bounds.Width + 1 + bounds.Left, bounds.Height + 1 + bounds.Top);
      SKPoint anchor = new SKPoint(origin.X, bounds.Top);
      // Labels are right-aligned against this anchor, which is the axis line when the area is not
      // enabled and the left edge of the bounds when it is.
      if (area.IsEnabled()) anchor = new SKPoint(bounds.Left, bounds.Top);

      // Each drawn label replaces this box while the widest width seen is kept; the title is later
      // placed to the left of it.
      SKRect labelBounds = new SKRect(anchor.X, anchor.Y, anchor.X, anchor.Y);

      SKPaint paint = GetLabelPaint();

      bool more = true;
      int step = 0;
      bool hasCustom = CustomLabels().Count > 0;

      List<float> keys = CustomLabels().Keys.ToList();

      while (more && step < 10000)
      {
        step++;
        float offset = step * axisLength;
        SKPoint upper = new SKPoint(bounds.Left, origin.Y - offset);
        SKPoint lower = new SKPoint(bounds.Left, origin.Y + offset);

        if (hasCustom)
        {
          // With custom labels, step - 1 indexes the keys in order, each key gets one label at its
          // converted Y regardless of bounds, and the loop breaks after the last key.
          float key = keys[step - 1];
          float keyY = area.Origin().Y - key * area.Scale().Y;
          
          upper = new SKPoint(bounds.Left, keyY);

          string customText = CustomLabels()[keys[step - 1]];
          SKSize customSize = SvgHelpers.MeasureTextWithPadding(customText, labelPaint, 2f, 0f);
          // The label's right edge sits majorLineWidth + 2 pixels left of the anchor, and its
          // baseline is half its height below the line; for example, anchor X 60, width 30 and
          // majorLineWidth 1 give X 27.
          SKPoint customPoint = new SKPoint(anchor.X - customSize.Width - majorLineWidth - 2, upper.Y + customSize.Height / 2);
          if (!area.IsEnabled())
          {
            // When the area is not enabled, the label is first kept from running past the right
            // edge and then kept within its width plus 4 pixels outside the left edge; the second
            // clamp wins when the two conflict.
            customPoint = new SKPoint(Math.Min(customPoint.X, bounds.Right - customSize.Width - majorLineWidth), customPoint.Y);
            customPoint = new SKPoint(Math.Max(customPoint.X, bounds.Left - customSize.Width - 4), customPoint.Y);
          }
          labelBounds = new SKRect(customPoint.X, customPoint.Y, Math.Max(customSize.Width, labelBounds.Width) + customPoint.X, customSize.Height + customPoint.Y);
          canvas.DrawText(customText, customPoint.X, customPoint.Y, paint);

          if (step == keys.Count) break;
          continue;
        }

        if (hitBounds.Contains(upper))
        {
          string upperText = FormatTick(step);
          SKSize upperSize = SvgHelpers.MeasureTextWithPadding(upperText, labelPaint, 2f, 0f);
          SKPoint upperPoint = new SKPoint(anchor.X - upperSize.Width - majorLineWidth - 2, upper.Y + upperSize.Height / 2);

          if (!area.IsEnabled())
          {
            upperPoint = new SKPoint(Math.Min(upperPoint.X, bounds.Right - upperSize.Width - majorLineWidth), upperPoint.Y);
            upperPoint = new SKPoint(Math.Max(upperPoint.X, bounds.Left - upperSize.Width - 4), upperPoint.Y);
          }

          labelBounds = new SKRect(upperPoint.X, upperPoint.Y, Math.Max(upperSize.Width, labelBounds.Width) + upperPoint.X, upperSize.Height + upperPoint.Y);
          canvas.DrawText(upperText, upperPoint.X, upperPoint.Y, paint);
        }

        if (hitBounds.Contains(lower))
        {
          string lowerText = FormatTick(-step);
          SKSize lowerSize = SvgHelpers.MeasureTextWithPadding(lowerText, paint, 2f, 0f);
          SKPoint lowerPoint = new SKPoint(anchor.X - lowerSize.Width - majorLineWidth - 2, lower.Y + lowerSize.Height / 2);

          if (!area.IsEnabled())
          {
            lowerPoint = new SKPoint(Math.Min(lowerPoint.X, bounds.Right - lowerSize.Width - majorLineWidth), lowerPoint.Y);
            lowerPoint = new SKPoint(Math.Max(lowerPoint.X, bounds.Left - lowerSize.Width - 4), lowerPoint.Y);
          }

          labelBounds = new SKRect(lowerPoint.X, lowerPoint.Y, Math.Max(lowerSize.Width, labelBounds.Width) + lowerPoint.X, lowerSize.Height + lowerPoint.Y);
          canvas.DrawText(lowerText, lowerPoint.X, lowerPoint.Y, paint);
        }

        more = upper.Y >= bounds.Top || lower.Y <= bounds.Bottom;
      }

      // The loop starts at step 1, so the origin gets this separate string, which is shown only
      // for numeric labels on an enabled area.
      string result = StringTable.GetString11();
      SKSize size = SvgHelpers.MeasureTextSize(result, paint);
      if (!hasCustom && area.IsEnabled())
      {
        SKPoint point = new SKPoint(area.Bounds().Left - majorLineWidth - size.Width - 2, origin.Y - size.Height / 2);
        if (bounds.Contains(new SKPoint(anchor.X, point.Y))) canvas.DrawText(result, point.X, point.Y, paint);
      }

      float length = GetLength();
      if (!string.IsNullOrEmpty(this.title))
      {
        SKPaint titlePaint = GetTitlePaint();

        SKSize titleSize = SvgHelpers.MeasureTextSize(this.title, titlePaint);
        // The title is drawn rotated, so its height is its horizontal extent; by default it sits
        // half that height left of the labels and near the top of the bounds.
        SKPoint center = new SKPoint(labelBounds.Left - titleSize.Height * 0.5f, bounds.Top + titleSize.Width / 2 + 16);
        if (area.IsEnabled())
        {
          center = new SKPoint(area.Bounds().Left - length + (titleSize.Height / 2 + 8), area.Bounds().Top + area.Bounds().Height / 2);
        }
        else if (center.X - titleSize.Height / 2 >= bounds.Left && center.X + titleSize.Height / 2 > bounds.Right)
        {
          // A title that would start inside the bounds but end past the right edge is moved to one
          // and a half heights left of that edge.
          center = new SKPoint(bounds.Right - titleSize.Height * 1.5f, center.Y);
        }

        SKPoint textOrigin = new SKPoint(center.X - titleSize.Width / 2, center.Y - titleSize.Height / 2);
        canvas.Save();
        canvas.RotateDegrees(-90, center.X, center.Y);
        canvas.DrawText(this.title, textOrigin.X, textOrigin.Y, titlePaint);
        canvas.Restore();
      }
    }

    public override float ToPosition(float position)
    {
      // Converts a pixel Y to a data value by dividing the pixels above the origin by
      // GetTickCount(); origin Y 400, position 300 and GetTickCount() 50 give 2.
      return (plotArea.Origin().Y - position) / GetTickCount();
    }

    public override AxisScale GetRange()
    {
      AxisScale settings = new AxisScale(StringTable.GetString3(), -2f, 8f, 1f);
      settings.Label(this.title);

      float minimum;
      // The minimum is the data value at the bottom edge: origin Y 300, bottom 400 and
      // GetTickCount() 50 give -2.
      minimum = (plotArea.Origin().Y - plotArea.Bounds().Bottom) / GetTickCount();
      settings.Minimum((float)Math.Round(minimum, 4, MidpointRounding.AwayFromZero));

      float maximum;
      // The maximum adds the number of axisLength steps that fit in the height times the tick
      // interval; height 400, axisLength 50 and interval 1 give 8 + (-2) = 6. Rounding to four
      // places trims float noise.
      maximum = plotArea.Bounds().Height / this.axisLength * this.tickInterval + minimum;
      settings.Maximum((float)Math.Round(maximum, 4, MidpointRounding.AwayFromZero));

      settings.Step((float)Math.Round(this.tickInterval, 5));
      return settings;
    }

    public override void SetRange(AxisScale settings)
    {
      this.title = settings.Label();
      // Pixels per tick are the height divided by the fractional tick count, kept at least 1 so
      // the stepping loops that use axisLength always advance.
      this.axisLength = Math.Max(1f, plotArea.Bounds().Height / settings.FractionalTickCount());
      this.tickInterval = settings.Step();

      // Moves the origin so the bottom edge shows settings.Minimum; this is the inverse of the
      // minimum computed in GetRange.
      float originY = plotArea.Bounds().Bottom + GetTickCount() * settings.Minimum();
      // Example: bottom 400, GetTickCount() 50 and minimum -2 give origin Y 300, which GetRange
      // maps back to -2.
      plotArea.Origin(new SKPoint(plotArea.Origin().X, originY));
    }

    public override float GetLength()
    {
      string text = StringTable.GetString11();
      SKSize formatSize = SvgHelpers.MeasureTextSize(NumberFormat(), GetLabelPaint());
      SKSize textSize = SvgHelpers.MeasureTextSize(text, GetTitlePaint());
      // The reserved width is 16 pixels plus the width of a NumberFormat() sample in the label
      // paint and the height of the string-table text in the title paint.
      return 16f + (formatSize.Width + textSize.Height);
    }
  }
}
