/*
 * Holds a histogram's bin count and width, its per-bin counts and labels, its minimum, maximum and
 * scale, and its SkiaSharp fill and stroke styling.
 */
using System.Collections.Generic;
using SkiaSharp;

namespace App.Charts.Axes
{
  internal partial class HistogramSeries
  {
    private int binCount;

    private float binWidth;

    private int[] counts;

    private List<string> labels;

    private float minimum;

    private float maximum;

    private float scale;

    private SKColor fillColor;

    private SKColor strokeColor;

    private float strokeWidth;
  }
}
