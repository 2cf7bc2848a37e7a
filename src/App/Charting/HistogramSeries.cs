/*
 * Buckets a sequence of numbers into equal-width bins and draws one filled, optionally outlined,
 * rectangle per bin on a SkiaSharp canvas. LoadValues sets MinValue, MaxValue, BinWidth and the
 * Bins counts, and the drawing and bounds methods read those fields, so values must be loaded (or
 * Bins set) before anything is drawn. Bar heights are bin counts multiplied by BarScale, and the
 * bounds methods report the same scaled counts so an axis range fitted to them covers the bars.
 * The paints come from the base-class fields grj and grl, whose color and width are overwritten on
 * each draw.
 */
using GameCore;
using SkiaSharp;
using System.Collections.Generic;
using System;
using System.Linq;

namespace App.Charting
{
	internal class HistogramSeries : ChartSeries
	{
		public int BinCount
		{
			get { return this.binCount; }
			set { this.binCount = value; }
		}

		public HistogramSeries()
		{
			this.binCount = 10;
			this.binWidth = 1f;
			this.bins = new int[0];
			this.labels = new List<string>();
			this.maxValue = 1f;
			this.barScale = 1f;
			this.fillColor = SKColors.GreenYellow;
			this.strokeColor = SKColors.Black;
			this.strokeWidth = 1f;
		}
		/// <summary>
		/// Sets the same defaults as the parameterless constructor, then bins aValues into aBars
		/// bins; an empty sequence leaves the defaults, so Bins stays empty and drawing does
		/// nothing.
		/// </summary>
		public HistogramSeries(IEnumerable<double> aValues, int aBars)
		{
			this.binCount = 10;
			this.binWidth = 1f;
			this.bins = new int[0];
			this.labels = new List<string>();
			this.maxValue = 1f;
			this.barScale = 1f;
			this.fillColor = SKColors.GreenYellow;
			this.strokeColor = SKColors.Black;
			this.strokeWidth = 1f;
			this.LoadValues(aValues, aBars);
		}

		public float BinWidth
		{
			get { return this.binWidth; }
			set { this.binWidth = value; }
		}

		public int[] Bins
		{
			get { return this.bins; }
			set { this.bins = value; }
		}

		public List<string> Labels
		{
			get { return this.labels; }
			set { this.labels = value; }
		}

		public float MinValue
		{
			get { return this.minValue; }
			set { this.minValue = value; }
		}

		public float MaxValue
		{
			get { return this.maxValue; }
			set { this.maxValue = value; }
		}

		public float BarScale
		{
			get { return this.barScale; }
			set { this.barScale = value; }
		}

		public SKColor FillColor
		{
			get { return this.fillColor; }
			set { this.fillColor = value; }
		}

		public SKColor StrokeColor
		{
			get { return this.strokeColor; }
			set { this.strokeColor = value; }
		}

		public float StrokeWidth
		{
			get { return this.strokeWidth; }
			set { this.strokeWidth = value; }
		}

		/// <summary>
		/// Empty input returns before any field changes, leaving earlier bins in place. Otherwise
		/// the range is split evenly: values 0, 2.5 and 10 with aBars 4 give BinWidth 2.5 and
		/// indices 0, 1 and 4, with 4 clamped to 3, so Bins becomes [1, 1, 0, 1].
		/// </summary>
		public void LoadValues(IEnumerable<double> aValues, int aBars)
		{
			if (aValues.Count<double>() == 0)
			{
				return;
			}
			this.MinValue = (float)aValues.Min();
			this.MaxValue = (float)aValues.Max();
			this.BinCount = aBars;
			this.BinWidth = (this.MaxValue - this.MinValue) / (float)this.BinCount;
			// When all values are equal the width would be zero; 1 is used so drawn bars still
			// have a size, and every value then lands in bin 0 because value minus MinValue is 0.
			if (this.BinWidth == 0f)
			{
				this.BinWidth = 1f;
			}
			// A fresh array is allocated on each load, so counts never accumulate across calls.
			this.Bins = new int[this.BinCount];
			this.Labels.Clear();
			foreach (double value in aValues)
			{
				// The maximum value would compute index BinCount, so Min places it in the last
				// bin.
				int binIndex = this.BinWidth > 0f ? Math.Min(this.BinCount - 1, (int)((value - (double)this.MinValue) / (double)this.BinWidth)) : 0;
				this.Bins[binIndex]++;
			}
		}

		/// <summary>
		/// Returns null, meaning no outline, when the stroke color is SKColor.Empty or the width is
		/// not positive; otherwise it reuses the base-class paint grl after setting its color and
		/// width.
		/// </summary>
		private SKPaint GetStrokePaint()
		{
			if (this.StrokeColor.Equals(SKColor.Empty) || this.StrokeWidth <= 0f)
			{
				return null;
			}
			SKPaint strokePaint = this.grl;
			strokePaint.Color = this.StrokeColor;
			strokePaint.StrokeWidth = this.StrokeWidth;
			return strokePaint;
		}
		/// <summary>
		/// Each bar's left edge is MinValue + i * BinWidth in data units, scaled by gsd() and
		/// offset by gsc() into pixels; y is subtracted because pixel y grows downward. E.g. count
		/// 3, BarScale 1, gsd().Y 10 and gsc().Y 200 give a bar from y 170 to 200.
		/// </summary>
		protected override void DrawBars(SKCanvas canvas, PlotArea plotSettings, HorizontalAxis xAxis, VerticalAxis yAxis)
		{
			if (this.Bins.Length == 0)
			{
				return;
			}
			SKPaint fillPaint = this.grj;
			fillPaint.Color = this.FillColor;
			float width = this.BinWidth * plotSettings.gsd().X;
			SKPaint strokePaint = this.GetStrokePaint();
			// The loop runs to BinCount, so when Bins is assigned directly its length must be at
			// least BinCount.
			for (int i = 0; i < this.BinCount; i++)
			{
				float xValue = this.MinValue + (float) i * this.BinWidth;
				float yValue = (float)this.Bins[i] * this.BarScale;
				float xReal = xValue * plotSettings.gsd().X + plotSettings.gsc().X;
				float yReal = plotSettings.gsc().Y - yValue * plotSettings.gsd().Y;
				SKRect rect = new SKRect(xReal, yReal, width + xReal, yValue * plotSettings.gsd().Y + yReal);
				canvas.DrawRect(rect, fillPaint);
				if (strokePaint != null)
				{
					// The outline is drawn after the fill so it stays visible on top of it.
					canvas.DrawRect(rect.Left, rect.Top, rect.Width, rect.Height, strokePaint);
				}
			}
		}

		/// <summary>
		/// Paints the whole plotRect with the series fill and outline, independent of the bin
		/// counts; the bins only have to be non-empty.
		/// </summary>
		public override void DrawArea(SKCanvas canvas, SKRect plotRect)
		{
			if (this.Bins.Length == 0)
			{
				return;
			}
			SKPaint fillPaint = this.grj;
			fillPaint.Color = this.FillColor;
			SKPaint strokePaint = this.GetStrokePaint();
			canvas.DrawRect(plotRect, fillPaint);
			if (strokePaint != null)
			{
				canvas.DrawRect(plotRect.Left, plotRect.Top, plotRect.Width, plotRect.Height, strokePaint);
			}
		}

		/// <summary>
		/// Reports MinValue on x and the smallest scaled count on y; with no bins y is 0.
		/// </summary>
		public override SKPoint GetMinPoint(AxisRange oldValues)
		{
			if (this.Bins.Length == 0)
			{
				return new SKPoint(this.MinValue, 0f);
			}
			float yValue = new List<int>(this.Bins).Min() * this.BarScale;
			return new SKPoint(this.MinValue,yValue);
		}

		public override SKPoint GetMaxPoint(AxisRange oldValues)
		{
			if (this.Bins.Length == 0)
			{
				return new SKPoint(this.MaxValue, 0f);
			}
			float yValue = new List<int>(this.Bins).Max() * this.BarScale;
			return new SKPoint(this.MaxValue, yValue);
		}

		/// <summary>
		/// Combines the extremes of GetMinPoint and GetMaxPoint into one rectangle, with left and
		/// top holding the minima and right and bottom the maxima.
		/// </summary>
		public override SKRect GetBounds(AxisRange oldValues)
		{
			if (this.Bins.Length == 0)
			{
				return new SKRect(this.MinValue, 0f, this.MaxValue, 0f);
			}
			float num = new List<int>(this.Bins).Min() * this.BarScale;
			float num2 = new List<int>(this.Bins).Max() * this.BarScale;
			return new SKRect(this.MinValue, num, this.MaxValue, num2);
		}

		private int binCount;

		private float binWidth;

		private int[] bins;

		private List<string> labels;

		private float minValue;

		private float maxValue;

		private float barScale;

		private SKColor fillColor;

		private SKColor strokeColor;

		private float strokeWidth;
	}
}
