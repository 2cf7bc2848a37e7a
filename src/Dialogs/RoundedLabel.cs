/*
 * A label that paints a rounded bubble behind its text: OnPaint draws the fill and the border
 * first, then lets Label draw the text on top.
 */
using App.Controls;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace Dialogs
{
	// RoundedLabel
	///////////////////////////////////////////////////////////////////
	//
	//	Represents ui for placing a container in bubble-like looking rectangle
	//  Use filling color to make it behave like a container and produce filled border
	//
	internal class RoundedLabel : Label
	{
		private Color fillColor = Color.Beige;

		private Color borderColor = Color.Empty;

		private float borderWidth = 2F;

		private float cornerRadius = 0.5F;

		public Color FillColor
		{
			get
			{
				return this.fillColor;
			}
			set
			{
				this.fillColor = value;
				base.Invalidate();
			}
		}

		public Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				this.borderColor = value;
				base.Invalidate();
			}
		}

		public float BorderWidth
		{
			get
			{
				return this.borderWidth;
			}
			set
			{
				this.borderWidth = value;
				base.Invalidate();
			}
		}

		public float CornerRadius
		{
			get
			{
				return this.cornerRadius;
			}
			set
			{
				this.cornerRadius = value;
				base.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			this.DrawBubble(graphics);
			base.OnPaint(e);
		}

		private void DrawBubble(Graphics graphics)
		{
			// Half the border width is inset on every side because the pen is centred on the path,
			// which keeps the stroke inside the client area.
			float inset = this.borderWidth / 2f;
			float size = (float)Math.Min(base.ClientSize.Width, base.ClientSize.Height) - 2f * inset;
			// CornerRadius is a fraction of the shorter side: a 100×40 label with a border of 2
			// has inset 1 and size 38, so a CornerRadius of 0.5 gives a radius of 19.
			float radius = this.cornerRadius * size;
			GraphicsPath graphicsPath = ImageExtensions.CreateRoundedRectanglePath(inset, inset, (float)base.ClientSize.Width - 2f * inset, (float)base.ClientSize.Height - 2f * inset, radius, radius);
			// Setting the fill or the border to Color.Empty skips that part, so the default empty
			// border draws nothing.
			if (!this.fillColor.Equals(Color.Empty))
			{
				using (SolidBrush brush = new SolidBrush(this.fillColor))
				{
					graphics.FillPath(brush, graphicsPath);
				}
			}
			if (!this.borderColor.Equals(Color.Empty))
			{
				using (Pen pen = new Pen(this.borderColor))
				{
					pen.Width = this.borderWidth;
					pen.Alignment = PenAlignment.Center;
					graphics.DrawPath(pen, graphicsPath);
				}
			}
			graphicsPath.Dispose();
		}
	}
}
