/*
 * Draws the vertical axis of a plot: horizontal minor grid lines, major mark lines with tick
 * stubs, labels, an origin label and a rotated title, plus conversion from pixel y to data y. It
 * does nothing when gkz() is false and switches to category mode when the gld() map has entries,
 * drawing marks only at the map's keys with the map's strings as labels. Positions count up from
 * the origin gke.gsc(), so higher values have smaller pixel y, and are clipped to the rectangle
 * gke.gsb(). ApplyRange offsets the origin so the range start lands on the bottom edge, and
 * ExportRange reads the range back.
 */
using GameCore;
using SkiaSharp;
using System;
using System.Linq;

namespace App.Charting
{
	internal class VerticalAxis : AxisBase
	{
		public VerticalAxis(PlotArea plotSettings) : base(plotSettings)
		{
		}
		/// <summary>
		/// In category mode DrawCategoryLines draws the marks and the axis line and the method
		/// returns, so no minor grid or regular spacing is used.
		/// </summary>
		protected override void DrawGridLines(SKCanvas canvas)
		{
			if (!this.gkz())
			{
				return;
			}
			if (this.gld().Count > 0)
			{
				this.DrawCategoryLines(canvas);
				return;
			}
			PlotArea plotSettings = this.gke;
			SKPoint dataOrigo = plotSettings.gsc();
			SKRect plotRect = plotSettings.gsb();
			SKPoint pt2d = new SKPoint(dataOrigo.X, plotRect.Top);
			SKPoint pt2 = new SKPoint(dataOrigo.X, plotRect.Bottom);
			SKPaint axisPaint = this.glf();
			SKPaint gridPaint = this.glh();
			SKPaint markPaint = this.glg();
			bool flag = true;
			int num = 0;
			// Minor lines follow the same rule as on the horizontal axis: only with gjz set and
			// gjy above 1, skipping every gjy-th step; the upward row is dataOrigo.Y minus the
			// offset because pixel y grows downward.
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
						SKPoint gp1x1 = new SKPoint(plotRect.Left, dataOrigo.Y - (float)num * gridOffsetPerIndex);
						SKPoint gp1x2 = new SKPoint(plotRect.Right, dataOrigo.Y - (float)num * gridOffsetPerIndex);
						SKPoint gp1x3 = new SKPoint(plotRect.Left, dataOrigo.Y + (float)num * gridOffsetPerIndex);
						SKPoint gp1x4 = new SKPoint(plotRect.Right, dataOrigo.Y + (float)num * gridOffsetPerIndex);
						if (plotRect.Contains(gp1x1))
						{
							canvas.DrawLine(gp1x1, gp1x2, gridPaint);
						}
						if (plotRect.Contains(gp1x3))
						{
							canvas.DrawLine(gp1x3, gp1x4, gridPaint);
						}
						flag = (gp1x1.Y >= plotRect.Top || gp1x3.Y <= plotRect.Bottom);
					}
				}
			}
			// Step 0 is the origin and is drawn once, only when gsl() is true; the loop ends when
			// both the upward and downward rows are outside the rectangle or after 10000 steps.
			num = -1;
			flag = true;
			while (flag && num < 10000)
			{
				num++;
				if (num != 0 || plotSettings.gsl())
				{
				float dX2 = (float)num * this.gjx;
					SKPoint po1x1 = new SKPoint(plotRect.Left, dataOrigo.Y - dX2);
					SKPoint po2x1 = new SKPoint(plotRect.Right, dataOrigo.Y - dX2);
					SKPoint po1x2 = new SKPoint(plotRect.Left, dataOrigo.Y + dX2);
					SKPoint po2x2 = new SKPoint(plotRect.Right, dataOrigo.Y + dX2);
					if (plotRect.Contains(po1x1))
					{
						if (this.gky())
						{
							canvas.DrawLine(po1x1, po2x1, markPaint);
						}
						// Stubs of length gkm() point inward from the left and right edges whether
						// or not the full line is drawn.
						canvas.DrawLine(po1x1.X, po1x1.Y, po1x1.X + this.gkm(), po1x1.Y, markPaint);
						canvas.DrawLine(po2x1.X, po2x1.Y, po2x1.X - this.gkm(), po2x1.Y, markPaint);
					}
					if (num != 0)
					{
						if (plotRect.Contains(po1x2))
						{
							if (this.gky())
							{
								canvas.DrawLine(po1x2, po2x2, markPaint);
							}
							canvas.DrawLine(po1x2.X, po1x2.Y, po1x2.X + this.gkm(), po1x2.Y, markPaint);
							canvas.DrawLine(po2x2.X, po2x2.Y, po2x2.X - this.gkm(), po2x2.Y, markPaint);
						}
						flag = (po1x1.Y >= plotRect.Top || po1x2.Y <= plotRect.Bottom);
					}
				}
			}
			if (!plotSettings.gsl() && plotRect.Contains(pt2d))
			{
				canvas.DrawLine(pt2d, pt2, axisPaint);
			}
		}
		/// <summary>
		/// Draws one mark per key of gld(), converting the key to pixels as origin y minus key
		/// times gsd().Y; e.g. origin 300, scale 20 and key 2.5 give y 250. Keys outside the
		/// rectangle are skipped.
		/// </summary>
		protected void DrawCategoryLines(SKCanvas canvas)
		{
			PlotArea plotSettings = this.gke;
			SKPoint dataOrigo = plotSettings.gsc();
			SKRect plotRect = plotSettings.gsb();
			SKPoint pt2d = new SKPoint(dataOrigo.X, plotRect.Top);
			SKPoint pt2 = new SKPoint(dataOrigo.X, plotRect.Bottom);
			SKPaint axisPaint = this.glf();
			SKPaint markPaint = this.glg();
			foreach (float category in this.gld().Keys)
			{
				float dY = dataOrigo.Y - category * plotSettings.gsd().Y;
				SKPoint po1 = new SKPoint(plotRect.Left, dY);
				SKPoint po2 = new SKPoint(plotRect.Right, dY);
				if (plotRect.Contains(po1))
				{
					if (this.gky())
					{
						canvas.DrawLine(po1, po2, markPaint);
					}
					canvas.DrawLine(po1.X, po1.Y, po1.X + this.gkm(), po1.Y, markPaint);
					canvas.DrawLine(po2.X, po2.Y, po2.X - this.gkm(), po2.Y, markPaint);
				}
			}
			if (!plotSettings.gsl() && plotRect.Contains(pt2d))
			{
				canvas.DrawLine(pt2d, pt2, axisPaint);
			}
		}
		/// <summary>
		/// labelRect's left edge follows the last label drawn and its width is the widest label so
		/// far; the title is placed from its left edge.
		/// </summary>
		protected override void DrawLabels(SKCanvas canvas)
		{
			if (!this.gkz())
			{
				return;
			}
			PlotArea plotSettings = this.gke;
			SKPoint dataOrigo = plotSettings.gsc();
			SKRect plotRect = plotSettings.gsb();
			SKRect textRect = new SKRect(plotRect.Left - 1f, plotRect.Top - 1f, plotRect.Width + 1f + plotRect.Left, plotRect.Height + 1f + plotRect.Top);
			SKPoint pt2d = new SKPoint(dataOrigo.X, plotRect.Top);
			if (plotSettings.gsl())
			{
				pt2d = new SKPoint(plotRect.Left, plotRect.Top);
			}
			SKRect labelRect = new SKRect(pt2d.X, pt2d.Y, pt2d.X, pt2d.Y);
			SKPaint textPaint = this.gli();
			bool flag = true;
			int num = 0;
			// In category mode the labels come from gld() in key enumeration order, one per loop
			// step, instead of from gkn(num).
			bool flag2 = this.gld().Count > 0;
			System.Collections.Generic.List<float> yValues = System.Linq.Enumerable.ToList<float>(this.gld().Keys);
			while (flag && num < 10000)
			{
				num++;
				float dY = (float)num * this.gjx;
				SKPoint tp1 = new SKPoint(plotRect.Left, dataOrigo.Y - dY);
				SKPoint tp2 = new SKPoint(plotRect.Left, dataOrigo.Y + dY);
				if (flag2)
				{
					// num starts at 1, so num - 1 indexes yValues from 0; the loop breaks after
					// the last key, so it runs exactly yValues.Count times and these labels skip
					// the textRect check.
					float cv = yValues[num - 1];
					float yValue = dataOrigo.Y - cv * plotSettings.gsd().Y;
					tp1 = new SKPoint(plotRect.Left, yValue);
					string s = this.gld()[yValues[num - 1]];
					SKSize sizeX = d.TextMeasurer.elu(s, this.gki, 2f, 0f);
					// Labels end gjq plus 2 left of pt2d.X, with the baseline half a text height
					// below the mark so the text sits roughly centered on it.
					SKPoint tX = new SKPoint(pt2d.X - sizeX.Width - this.gjq - 2f, tp1.Y + sizeX.Height / 2f);
					if (!plotSettings.gsl())
					{
						// With gsl() false the x is clamped to lie between one label width left of
						// the left edge and one label width plus gjq left of the right edge.
						tX = new SKPoint(Math.Min(tX.X, plotRect.Right - sizeX.Width - this.gjq), tX.Y);
						tX = new SKPoint(Math.Max(tX.X, plotRect.Left - sizeX.Width - 4f), tX.Y);
					}
					labelRect = new SKRect(tX.X, tX.Y, Math.Max(sizeX.Width, labelRect.Width) + tX.X, sizeX.Height + tX.Y);
					canvas.DrawText(s, tX, textPaint);
					if (num != yValues.Count)
					{
						continue;
					}
					break;
				}
				else
				{
					if (textRect.Contains(tp1))
					{
						string s = this.gkn(num);
						SKSize sizeX = d.TextMeasurer.elu(s, this.gki, 2f, 0f);
						SKPoint tX = new SKPoint(pt2d.X - sizeX.Width - this.gjq - 2f, tp1.Y + sizeX.Height / 2f);
						if (!plotSettings.gsl())
						{
							tX = new SKPoint(Math.Min(tX.X, plotRect.Right - sizeX.Width - this.gjq), tX.Y);
							tX = new SKPoint(Math.Max(tX.X, plotRect.Left - sizeX.Width - 4f), tX.Y);
						}
						labelRect = new SKRect(tX.X, tX.Y, Math.Max(sizeX.Width, labelRect.Width) + tX.X, sizeX.Height + tX.Y);
						canvas.DrawText(s, tX, textPaint);
					}
					if (textRect.Contains(tp2))
					{
						string text = this.gkn(-num);
						SKSize sizeX2 = d.TextMeasurer.elu(text, textPaint, 2f, 0f);
						SKPoint tX2 = new SKPoint(pt2d.X - sizeX2.Width - this.gjq - 2f, tp2.Y + sizeX2.Height / 2f);
						if (!plotSettings.gsl())
						{
							tX2 = new SKPoint(Math.Min(tX2.X, plotRect.Right - sizeX2.Width - this.gjq), tX2.Y);
							tX2 = new SKPoint(Math.Max(tX2.X, plotRect.Left - sizeX2.Width - 4f), tX2.Y);
						}
						labelRect = new SKRect(tX2.X, tX2.Y, Math.Max(sizeX2.Width, labelRect.Width) + tX2.X, sizeX2.Height + tX2.Y);
						canvas.DrawText(text, tX2, textPaint);
					}
					// Stops once the upward row is above the top and the downward row is below the
					// bottom.
					flag = (tp1.Y >= plotRect.Top || tp2.Y <= plotRect.Bottom);
				}
			}
			string x = Localization.Strings.sfh();
			SKSize size = d.TextMeasurer.elu(x, textPaint);
			// The origin label is drawn left of the plot at the origin's height only in numeric
			// mode with gsl() true, and only when that height is inside the rectangle.
			if (!flag2 && plotSettings.gsl())
			{
				SKPoint lp = new SKPoint(plotSettings.gsb().Left - this.gjq - size.Width - 2f, dataOrigo.Y - size.Height / 2f);
				if (plotRect.Contains(new SKPoint(pt2d.X, lp.Y)))
				{
					canvas.DrawText(x, lp, textPaint);
				}
			}
			float maxX = this.gkn();
			if (!string.IsNullOrEmpty(this.gkd))
			{
				SKPaint textPaint2 = this.glj();
				SKSize size2 = d.TextMeasurer.elu(this.gkd, textPaint2);
				// The title is rotated -90 degrees about textPoint, so its width runs vertically;
				// by default it sits half a text height left of the labels near the top, with
				// gsl() true it is centered vertically and placed from the left edge using maxX,
				// and otherwise it is moved inside the right edge when it would stick out past it.
				SKPoint textPoint = new SKPoint(labelRect.Left - size2.Height * 0.5f, plotRect.Top + size2.Width / 2f + 16f);
				if (plotSettings.gsl())
				{
					textPoint = new SKPoint(plotSettings.gsb().Left - maxX + size2.Height / 2f + 8f, plotSettings.gsb().Top + plotSettings.gsb().Height / 2f);
				}
				else if (!(textPoint.X - size2.Height / 2f < plotRect.Left) && textPoint.X + size2.Height / 2f > plotRect.Right)
				{
					textPoint = new SKPoint(plotRect.Right - size2.Height * 1.5f, textPoint.Y);
				}
				// p1 offsets the text by half its size so it is centered on textPoint after
				// rotation; Save and Restore keep the rotation from affecting later drawing.
				SKPoint p1 = new SKPoint(textPoint.X - size2.Width / 2f, textPoint.Y - size2.Height / 2f);
				canvas.Save();
				canvas.RotateDegrees(-90f, textPoint.X, textPoint.Y);
				canvas.DrawText(this.gkd, p1, textPaint2);
				canvas.Restore();
			}
		}
		/// <summary>
		/// Pixel y grows downward, so the value is origin y minus pixel y, divided by gll(); e.g.
		/// origin 300, gll() 25 and pixel 200 give 4.
		/// </summary>
		public override float PixelToValue(float yValue)
		{
			PlotArea plotSettings = this.gke;
			float num = plotSettings.gsc().Y;
			return (num - yValue) / this.gll();
		}
		/// <summary>
		/// gjx becomes the plot height divided by gho(), at least 1, and the origin is offset from
		/// the bottom edge by ghk() times gll(), so value ghk() lands on the bottom edge.
		/// </summary>
		public override void ApplyRange(AxisRange oldValues)
		{
			this.gkd = oldValues.ghj();
			this.gjx = Math.Max(1f, this.gke.gsb().Height / oldValues.gho());
			this.gkc = oldValues.ghm();
			float origoY = this.gke.gsb().Bottom + this.gll() * oldValues.ghk();
			this.gke.gsb(new SKPoint(this.gke.gsc().X, origoY));
		}
		/// <summary>
		/// The bottom-edge value is the origin's distance below the bottom in data units, and the
		/// top-edge value adds the number of gjx steps in the height times gkc; e.g. height 300,
		/// gjx 60, gkc 2 and bottom value 0 give a top of 10.
		/// </summary>
		public override AxisRange ExportRange()
		{
			AxisRange oldValues = new AxisRange(Localization.Strings.sez(), -2f, 8f, 1f);
			oldValues.ghj(this.gkd);
			float shiftX = (this.gke.gsc().Y - this.gke.gsb().Bottom) / this.gll();
			oldValues.ghj((float)Math.Round((double)shiftX, 4, MidpointRounding.AwayFromZero));
			float maxValue = this.gke.gsb().Height / this.gjx * this.gkc + shiftX;
			oldValues.ghk((float)Math.Round((double)maxValue, 4, MidpointRounding.AwayFromZero));
			oldValues.ghl((float)Math.Round((double)this.gkc, 5));
			return oldValues;
		}
		/// <summary>
		/// Returns the horizontal space the axis needs: the width of gle() in the label paint plus
		/// 16, plus the title paint's text height, because the title is drawn rotated.
		/// </summary>
		public override float MeasureLabelWidth()
		{
			string x = Localization.Strings.sfh();
			SKSize size = d.TextMeasurer.elu(this.gle(), this.gli());
			SKSize size2 = d.TextMeasurer.elu(x, this.glj());
			return 0f + (size.Width + 16f + size2.Height);
		}
	}
}
