/*
 * Groups a sequence of doubles into equal-width bins and paints each bin's count as a bar on a
 * plot area, and reports the data extent the axes need. The values constructor sets the same
 * defaults as the parameterless one and then calls BinData. BinData fills Minimum, Maximum,
 * BinCount, BinWidth and Counts, and Draw, DrawItem and the extent methods only read that state.
 * The shared fillPaint and strokePaint objects are reused on every draw, with their color and
 * width set again from the current settings each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AiChat;
using SkiaSharp;

namespace App.Charts.Axes
{
  internal partial class HistogramSeries : DiagramItem
  {
    public int BinCount()
    {
      return this.binCount;
    }

    public void BinCount(int value)
    {
      this.binCount = value;
    }

    public float BinWidth()
    {
      return this.binWidth;
    }

    public void BinWidth(float value)
    {
      this.binWidth = value;
    }

    public int[] Counts()
    {
      return this.counts;
    }

    public void Counts(int[] value)
    {
      this.counts = value;
    }

    public List<string> Labels()
    {
      return this.labels;
    }

    public void Labels(List<string> value)
    {
      this.labels = value;
    }

    public float Minimum()
    {
      return this.minimum;
    }

    public void Minimum(float value)
    {
      this.minimum = value;
    }

    public float Maximum()
    {
      return this.maximum;
    }

    public void Maximum(float value)
    {
      this.maximum = value;
    }

    public float Scale()
    {
      return this.scale;
    }

    public void Scale(float value)
    {
      this.scale = value;
    }

    public SKColor FillColor()
    {
      return this.fillColor;
    }

    public void FillColor(SKColor value)
    {
      this.fillColor = value;
    }

    public SKColor StrokeColor()
    {
      return this.strokeColor;
    }

    public void StrokeColor(SKColor value)
    {
      this.strokeColor = value;
    }

    public float StrokeWidth()
    {
      return this.strokeWidth;
    }

    public void StrokeWidth(float value)
    {
      this.strokeWidth = value;
    }

    public HistogramSeries()
    {
      this.binCount = 10;
      this.binWidth = 1f;
      this.counts = new int[0];
      this.labels = new List<string>();
      this.maximum = 1f;
      this.scale = 1f;
      this.fillColor = SKColors.GreenYellow;
      this.strokeColor = SKColors.Black;
      this.strokeWidth = 1f;
    }

    public HistogramSeries(IEnumerable<double> values, int bins)
    {
      this.binCount = 10;
      this.binWidth = 1f;
      this.counts = new int[0];
      this.labels = new List<string>();
      this.maximum = 1f;
      this.scale = 1f;
      this.fillColor = SKColors.GreenYellow;
      this.strokeColor = SKColors.Black;
      this.strokeWidth = 1f;
      this.BinData(values, bins);
    }

    public void BinData(IEnumerable<double> values, int bins)
    {
      // An empty sequence returns before any state changes, so earlier bins and labels stay in
      // place; on a fresh instance Counts stays empty and both draw methods then draw nothing.
      if (values.Count() == 0) return;

      this.Minimum((float)values.Min());
      this.Maximum((float)values.Max());
      this.BinCount(bins);

      // Bins are equal width over [min, max]. When all values are equal, the range is zero, so the
      // default width of 1 is used instead.
      this.BinWidth((this.Maximum() - this.Minimum()) / this.BinCount());
      if (this.BinWidth() == 0f) this.BinWidth(1f);
      this.Counts(new int[this.BinCount()]);
      this.Labels().Clear();

      foreach (double value in values)
      {
        // Each value maps to floor((value - Minimum) / BinWidth), clamped so the maximum lands in
        // the last bin rather than one past it. Example: min 0, max 10 and 5 bins give width 2;
        // value 3 goes to bin 1, and value 10 computes 5, which is clamped to 4.
        int index = Math.Max(0, Math.Min(this.BinCount() - 1, (int)((value - this.Minimum()) / this.BinWidth())));
        this.Counts()[index]++;
      }
    }

    private SKPaint GetStrokePaint()
    {
      // Returns null when there is no stroke color or the width is not positive, and callers then
      // draw fills only.
      if (this.StrokeColor().Equals(SKColor.Empty) || this.StrokeWidth() <= 0) return null;

      SKPaint paint = this.strokePaint;
      paint.Color = this.StrokeColor();
      paint.StrokeWidth = this.StrokeWidth();
      return paint;
    }

    protected override void Draw(SKCanvas canvas, PlotArea area, HorizontalAxis horizontalAxis, ValueAxisRenderer valueAxis)
    {
      if (this.Counts().Length == 0) return;

      SKPaint fill = this.fillPaint;
      fill.Color = this.FillColor();

      // Bar width in pixels is the data-space bin width times the horizontal scale, so it is the
      // same for every bar.
      float barWidth = this.BinWidth() * area.Scale().X;
      SKPaint stroke = this.GetStrokePaint();

      for (int bin = 0; bin < this.BinCount(); bin++)
      {
        // Example: Minimum 0, BinWidth 2, bin 1, count 3, Scale 1 and vertical scale 10 put the
        // bar's left edge at data x 2 and its top 30 pixels above origin Y. Because screen Y grows
        // downward, its bottom lands exactly on the origin line.
        float binStart = this.Minimum() + bin * this.BinWidth();
        float height = this.Counts()[bin] * this.Scale();
        float left = binStart * area.Scale().X + area.Origin().X;
        float top = area.Origin().Y - height * area.Scale().Y;

        SKRect rect = new SKRect(left, top, barWidth + left, height * area.Scale().Y + top);
        canvas.DrawRect(rect, fill);

        // The outline is drawn after the fill so it sits on top of the same rectangle.
        if (stroke != null) canvas.DrawRect(rect.Left, rect.Top, rect.Width, rect.Height, stroke);
      }
    }

    public override void DrawItem(SKCanvas canvas, SKRect rect)
    {
      if (this.Counts().Length == 0) return;

      SKPaint fill = this.fillPaint;
      fill.Color = this.FillColor();

      SKPaint stroke = this.GetStrokePaint();
      canvas.DrawRect(rect, fill);

      if (stroke != null) canvas.DrawRect(rect.Left, rect.Top, rect.Width, rect.Height, stroke);
    }

    public override SKPoint GetMinPoint(AxisScale axis)
    {
      // Without bins the vertical extent is 0; otherwise it is the smallest scaled count, which is
      // 0 only when some bin is empty.
      if (this.Counts().Length == 0) return new SKPoint(Minimum(), 0);
      float value = (float)this.Counts().Min() * this.Scale();
      return new SKPoint(this.Minimum(), value);
    }

    public override SKPoint GetMaxPoint(AxisScale axis)
    {
      if (this.Counts().Length == 0) return new SKPoint(this.Maximum(), 0);
      float value = (float)this.Counts().Max() * this.Scale();
      return new SKPoint(this.Maximum(), value);
    }

    public override SKRect GetBounds5(AxisScale axis)
    {
      // X spans Minimum to Maximum and Y spans the smallest to the largest scaled count; counts
      // [2, 5, 1] with Scale 1 give 1 to 5.
      if (this.Counts().Length == 0) return new SKRect(this.Minimum(), 0, this.Maximum(), 0);

      float low = (float)this.Counts().Min() * this.Scale();
      float high = (float)this.Counts().Max() * this.Scale();
      return new SKRect(this.Minimum(), low, this.Maximum(), high);
    }
  }
}
