/*
 * Draws the horizontal axis of a plot: vertical minor grid lines, major mark lines with tick
 * stubs, numeric labels, an origin label and a title, plus conversion from pixel x to data x.
 * Every position is measured from the origin point returned by gke.gsc() and clipped to the
 * rectangle from gke.gsb(). The drawing loops step outward from the origin in both directions at
 * once and stop when both sides have left the rectangle, capped at 10000 steps. ApplyRange turns
 * an AxisRange into the pixel spacing gjx, gkc and a new origin point passed to gke.gsb, and
 * ExportRange computes an AxisRange back from those.
 */
using GameCore;
using SkiaSharp;
using System;

namespace App.Charting
{
	internal class HorizontalAxis : AxisBase
	{
		public HorizontalAxis(PlotArea plotSettings) : base(plotSettings)
		{
		}
		/// <summary>
		/// Minor lines are drawn first, then major marks, then the axis line, so later strokes
		/// paint over earlier ones.
		/// </summary>
		protected override void DrawGridLines(SKCanvas canvas)
		{
			PlotArea plotSettings = this.gke;
			SKPoint dataOrigo = plotSettings.gsc();
			SKRect plotRect = plotSettings.gsb();
			SKPoint pt2d = new SKPoint(plotRect.Left, dataOrigo.Y);
			SKPoint pt2 = new SKPoint(plotRect.Right, dataOrigo.Y);
			SKPaint axisPaint = this.glf();
			SKPaint gridPaint = this.glh();
			SKPaint markPaint = this.glg();
			bool flag = true;
			int num = 0;
			// Minor lines are drawn only when gjz is set and gjy exceeds 1, and every gjy-th step
			// is skipped; with gjy 5, steps 1 to 4 and 6 to 9 are drawn while 5 and 10 are not.
			if (this.gjz && this.gjy > 1)
			{
				float gridOffsetPerIndex = this.glk();
				flag = true;
				num = 0;
				while (flag && num < 10000)
				{
					num++;
					if (num % this.gjy != 0)
					{
						float dX = (float)num * gridOffsetPerIndex;
						SKPoint gp1x1 = new SKPoint(dataOrigo.X + dX, plotRect.Top);
						SKPoint gp1x2 = new SKPoint(dataOrigo.X + dX, plotRect.Bottom);
						SKPoint gp1x3 = new SKPoint(dataOrigo.X - dX, plotRect.Top);
						SKPoint gp1x4 = new SKPoint(dataOrigo.X - dX, plotRect.Bottom);
						if (plotRect.Contains(gp1x1))
						{
							canvas.DrawLine(gp1x1, gp1x2, gridPaint);
						}
						if (plotRect.Contains(gp1x3))
						{
							canvas.DrawLine(gp1x3, gp1x4, gridPaint);
						}
						// The loop continues while either the right or the left position is still
						// within the rectangle horizontally; the 10000 cap bounds it when the
						// spacing is zero.
						flag = (gp1x1.X <= plotRect.Right || gp1x3.X >= plotRect.Left);
					}
				}
			}
			// num starts at -1 so the first pass is step 0; the mark at the origin itself is drawn
			// only when gsl() is true, and the mirrored left copy is skipped for step 0 so it is
			// not drawn twice.
			num = -1;
			flag = true;
			while (flag && num < 10000)
			{
				num++;
				if (num != 0 || plotSettings.gsl())
				{
				float dX2 = (float)num * this.gjx;
					SKPoint po1x1 = new SKPoint(dataOrigo.X + dX2, plotRect.Top);
					SKPoint po2x1 = new SKPoint(dataOrigo.X + dX2, plotRect.Bottom);
					SKPoint po1x2 = new SKPoint(dataOrigo.X - dX2, plotRect.Top);
					SKPoint po2x2 = new SKPoint(dataOrigo.X - dX2, plotRect.Bottom);
					if (plotRect.Contains(po1x1))
					{
						if (this.gky())
						{
							canvas.DrawLine(po1x1, po2x1, markPaint);
						}
						// Short stubs of length gkm() are drawn inward from both the top and
						// bottom edges whether or not the full line is drawn through gky().
						canvas.DrawLine(po1x1.X, po1x1.Y, po1x1.X, po1x1.Y + this.gkm(), markPaint);
						canvas.DrawLine(po1x1.X, po2x1.Y, po1x1.X, po2x1.Y - this.gkm(), markPaint);
					}
					if (num != 0)
					{
						if (plotRect.Contains(po1x2))
						{
							if (this.gky())
							{
								canvas.DrawLine(po1x2, po2x2, markPaint);
							}
							canvas.DrawLine(po1x2.X, po1x2.Y, po1x2.X, po1x2.Y + this.gkm(), markPaint);
							canvas.DrawLine(po1x2.X, po2x2.Y, po1x2.X, po2x2.Y - this.gkm(), markPaint);
						}
						flag = (po1x1.X <= plotRect.Right || po1x2.X >= plotRect.Left);
					}
				}
			}
			// The axis line at the origin's y is drawn only when gsl() is false and that y lies
			// inside the rectangle.
			if (!plotSettings.gsl() && plotRect.Contains(pt2d))
			{
				canvas.DrawLine(pt2d, pt2, axisPaint);
			}
		}
		/// <summary>
		/// textRect widens the plot rectangle by 1 pixel on each side so labels at the exact edges
		/// still count as inside. Each label is centered on its mark, gjq plus its height plus 4
		/// below the row pt2d, which is the origin's y or, when gsl() is true, the bottom edge.
		/// </summary>
		protected override void DrawLabels(SKCanvas canvas)
		{
			PlotArea plotSettings = this.gke;
			SKPoint dataOrigo = plotSettings.gsc();
			SKRect plotRect = plotSettings.gsb();
			SKRect textRect = new SKRect(plotRect.Left - 1f, plotRect.Top - 1f, plotRect.Width + 1f + plotRect.Left, plotRect.Height + 1f + plotRect.Top);
			SKPoint pt2d = new SKPoint(plotRect.Left, dataOrigo.Y);
			if (plotSettings.gsl())
			{
				pt2d = new SKPoint(plotRect.Left, plotRect.Bottom);
			}
			SKPaint textPaint = this.gli();
			SKPoint lowest = pt2d;
			bool flag = true;
			int num = 0;
			while (flag && num < 10000)
			{
				num++;
				float dX = (float)num * this.gjx;
				SKPoint tp1x1 = new SKPoint(dataOrigo.X + dX, plotRect.Top);
				SKPoint tp1x2 = new SKPoint(dataOrigo.X - dX, plotRect.Top);
				if (textRect.Contains(tp1x1))
				{
					string s = this.gkn(num);
					SKSize sizeX1 = d.TextMeasurer.elu(s, textPaint);
					SKPoint tX1 = new SKPoint(tp1x1.X - sizeX1.Width / 2f, pt2d.Y + this.gjq + sizeX1.Height + 4f);
					// With gsl() false the label follows the origin line but is clamped between
					// just above the top edge and one text height plus 4 below the bottom, so it
					// stays next to the plot when the origin is off-screen.
					if (!plotSettings.gsl())
					{
						tX1 = new SKPoint(tX1.X, Math.Min(tX1.Y, plotRect.Bottom + sizeX1.Height + 4f));
						tX1 = new SKPoint(tX1.X, Math.Max(tX1.Y, plotRect.Top - 4f));
					}
					// lowest keeps the last drawn label position, which later places the title
					// beneath the labels.
					lowest = tX1;
					canvas.DrawText(s, tX1, textPaint);
				}
				if (textRect.Contains(tp1x2))
				{
					string text = this.gkn(-num);
					SKSize sizeX2 = d.TextMeasurer.elu(text, textPaint);
					SKPoint tX2 = new SKPoint(tp1x2.X - sizeX2.Width / 2f, pt2d.Y + this.gjq + sizeX2.Height + 4f);
					if (!plotSettings.gsl())
					{
						tX2 = new SKPoint(tX2.X, Math.Min(tX2.Y, plotRect.Bottom + sizeX2.Height + 4f));
						tX2 = new SKPoint(tX2.X, Math.Max(tX2.Y, plotRect.Top - 4f));
					}
					lowest = tX2;
					canvas.DrawText(text, tX2, textPaint);
				}
				flag = (tp1x1.X <= plotRect.Right || tp1x2.X >= plotRect.Left);
			}
			// The origin label goes left of and below the origin when gsl() is false, or centered
			// under the origin at the bottom row when gsl() is true.
			string x = Localization.Strings.sfh();
			SKSize size = d.TextMeasurer.elu(x, textPaint);
			SKPoint lp = new SKPoint(dataOrigo.X - size.Width - this.gjq - 2f, dataOrigo.Y + this.gjq + size.Height + 4f);
			if (textRect.Contains(new SKPoint(lp.X, plotRect.Top)))
			{
				if (!plotSettings.gsl())
				{
					lp = new SKPoint(lp.X, Math.Min(lp.Y, plotRect.Bottom + size.Height + 4f));
					lp = new SKPoint(lp.X, Math.Max(lp.Y, plotRect.Top - 4f));
					canvas.DrawText(x, lp, textPaint);
				}
				else
				{
					lp = new SKPoint(dataOrigo.X - size.Width / 2f, pt2d.Y + this.gjq + size.Height + 4f);
					if (textRect.Contains(dataOrigo.X, plotRect.Bottom - this.gjq))
					{
						canvas.DrawText(x, lp, textPaint);
					}
				}
			}
			// The title gkd is centered horizontally one text height plus 4 below lowest; with
			// gsl() true it goes a label height plus 24 below the row instead, otherwise it is
			// pulled back up when it would fall past the bottom or pushed down when it would rise
			// above the top.
			if (!string.IsNullOrEmpty(this.gkd))
			{
				SKPaint txtPaint = this.glj();
				SKSize textSize = d.TextMeasurer.elu(this.gkd, txtPaint);
				SKPoint textPoint = new SKPoint(plotRect.Left + plotRect.Width / 2f - textSize.Width / 2f, lowest.Y + textSize.Height + 4f);
				if (plotSettings.gsl())
				{
					textPoint = new SKPoint(textPoint.X, pt2d.Y + size.Height + 24f);
				}
				else if (textPoint.Y > plotRect.Bottom)
				{
					float topPoint = Math.Min(pt2d.Y, lowest.Y) + size.Height + 8f;
					textPoint = new SKPoint(textPoint.X, topPoint);
				}
				else if (textPoint.Y - textSize.Height < plotRect.Top)
				{
					textPoint = new SKPoint(textPoint.X, plotRect.Top + textSize.Height + 4f);
				}
				canvas.DrawText(this.gkd, textPoint, txtPaint);
			}
		}
		/// <summary>
		/// Pixels right of the origin divided by gll(); e.g. origin at 100, gll() 20 and pixel 160
		/// give 3.
		/// </summary>
		public override float PixelToValue(float xValue)
		{
			PlotArea plotSettings = this.gke;
			float x = plotSettings.gsc().X;
			return (xValue - x) / this.gll();
		}
		/// <summary>
		/// Sets the title, the spacing gjx as plot width divided by gho() but at least 1, and gkc,
		/// then offsets the origin from the left edge by gll() times ghk(), so value ghk() lands on
		/// the left edge; gll() is read after gjx and gkc are updated.
		/// </summary>
		public override void ApplyRange(AxisRange oldValues)
		{
			this.gkd = oldValues.ghj();
			this.gjx = Math.Max(1f, this.gke.gsb().Width / oldValues.gho());
			this.gkc = oldValues.ghm();
			float origoX = this.gke.gsb().Left - this.gll() * oldValues.ghk();
			this.gke.gsb(new SKPoint(origoX, this.gke.gsc().Y));
		}
		/// <summary>
		/// The left-edge value is the origin's distance left of the edge in data units, and the
		/// right-edge value adds the number of gjx spacings across the width times gkc. E.g. width
		/// 400, gjx 50, gkc 0.5 and left value -1 give 8 * 0.5 - 1 = 3. Edge values are rounded to
		/// 4 decimals away from zero, gkc to 5.
		/// </summary>
		public override AxisRange ExportRange()
		{
			AxisRange oldValues = new AxisRange(Localization.Strings.sez(), -2f, 8f, 1f);
			oldValues.ghj(this.gkd);
			oldValues.ghl((float)Math.Round((double)this.gkc, 5));
			float shiftX = (this.gke.gsb().Left - this.gke.gsc().X) / this.gll();
			oldValues.ghj((float)Math.Round((double)shiftX, 4, MidpointRounding.AwayFromZero));
			float maxValue = this.gke.gsb().Width / this.gjx * this.gkc + shiftX;
			oldValues.ghk((float)Math.Round((double)maxValue, 4, MidpointRounding.AwayFromZero));
			return oldValues;
		}
		/// <summary>
		/// Returns the vertical space the axis needs: the sample label's height in the gsn() paint
		/// plus 16, plus its height in the gso() paint plus 2.
		/// </summary>
		public override float MeasureLabelHeight()
		{
			string x = Localization.Strings.sfh();
			SKSize size = d.TextMeasurer.elu(x, this.gke.gsn());
			SKSize size2 = d.TextMeasurer.elu(x, this.gke.gso());
			return size.Height + 16f + (size2.Height + 2f);
		}
	}
}
