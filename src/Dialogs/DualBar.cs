/*
 * Draws a horizontal bar split at Percent into a left and a right rounded segment, each with its
 * own fill color and centred text. OnPaint and the text setters both go through Draw, which
 * renders the left part and then the right. The text setters paint at once onto a temporary
 * Graphics rather than waiting for an invalidation. A segment with no width is skipped, so at 0
 * only the right part is drawn and at 100 only the left. Label text uses the segment's border
 * color, or a contrast color picked against the fill when that is Color.Empty.
 */
using App;
using App.Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace Dialogs
{
	internal class DualBar : System.Windows.Forms.Control
	{
		public int BorderRadius
		{
			get { return this.borderRadius; }
			set
			{
				this.borderRadius = value;
				this.Invalidate();
			}
		}
		public int Percent
		{
			get { return this.percent; }
			set
			{
				// Values outside 0..100 are ignored, which keeps the previous percent and causes
				// no repaint.
				if (value < 0 || value > 100)
				{
					return;
				}
				this.percent = value;
				this.Invalidate();
			}
		}
		public System.Drawing.Color LeftColor
		{
			get { return this.leftColor; }
			set { this.leftColor = value; }
		}
		public System.Drawing.Color RightColor
		{
			get { return this.rightColor; }
			set { this.rightColor = value; }
		}
		public System.Drawing.Color LeftBorderColor
		{
			get { return this.leftBorderColor; }
			set { this.leftBorderColor = value; }
		}
		public System.Drawing.Color RightBorderColor
		{
			get { return this.rightBorderColor; }
			set { this.rightBorderColor = value; }
		}
		public string LeftText
		{
			get { return this.leftText; }
			set
			{
				this.leftText = value;
				this.Redraw();
			}
		}
		public string RightText
		{
			get { return this.rightText; }
			set
			{
				this.rightText = value;
				this.Redraw();
			}
		}
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);
			this.Draw(e.Graphics);
		}

		private void Redraw()
		{
			// Paints at once on a temporary Graphics, which is disposed after drawing.
			System.Drawing.Graphics graphics = this.CreateGraphics();
			this.Draw(graphics);
			graphics.Dispose();
		}
		private void Draw(System.Drawing.Graphics graphics)
		{
			graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			this.DrawLeft(graphics);
			this.DrawRight(graphics);
		}

		private void DrawLeft(System.Drawing.Graphics graphics)
		{
			if (this.percent == 0)
			{
				return;
			}
			// A width of 200 at 50 percent gives 200*50/100-1 = 99; at 100 percent it gives 199,
			// and the extra decrement makes it 198.
			int leftWidth = this.Width * this.percent / 100 - 1;
			if (this.percent == 100)
			{
				leftWidth--;
			}
			Rectangle rectangle = new Rectangle(0, 0, leftWidth, this.Height - 1);
			// Two corner flags are fixed true and the other two follow percent == 100, so the
			// rounding on those sides changes only when the left segment fills the whole bar.
			GraphicsPath graphicsPath = ImageExtensions.CreateRoundedRectPath(rectangle, this.borderRadius, true, this.percent == 100, this.percent == 100, true);
			SolidBrush solidBrush = new SolidBrush(this.leftColor);
			graphics.FillPath(solidBrush, graphicsPath);
			Color color = (this.leftBorderColor == Color.Empty) ? ImageExtensions.PickContrastColor(this.leftColor, null, null) : this.leftBorderColor;
			this.DrawLabel(graphics, this.leftText, color, rectangle);
			solidBrush.Dispose();
			graphicsPath.Dispose();
		}

		private void DrawRight(System.Drawing.Graphics graphics)
		{
			if (this.percent == 100)
			{
				return;
			}
			// The right segment starts where the left segment's undecremented span ends: a width
			// of 200 at 50 percent gives left 100 and width 200-100-1 = 99.
			int left = this.Width * this.percent / 100;
			int width = this.Width - left - 1;
			Rectangle rectangle = new Rectangle(left, 0, width, this.Height - 1);
			// Here the flags that vary follow percent == 0, which is when the right segment is the
			// whole bar.
			GraphicsPath graphicsPath = ImageExtensions.CreateRoundedRectPath(rectangle, this.borderRadius, this.percent == 0, true, true, this.percent == 0);
			SolidBrush solidBrush = new SolidBrush(this.rightColor);
			graphics.FillPath(solidBrush, graphicsPath);
			Color color = (this.rightBorderColor == Color.Empty) ? ImageExtensions.PickContrastColor(this.rightColor, null, null) : this.rightBorderColor;
			this.DrawLabel(graphics, this.rightText, color, rectangle);
			solidBrush.Dispose();
			graphicsPath.Dispose();
		}
		private void DrawLabel(System.Drawing.Graphics graphics, string text, System.Drawing.Color color, System.Drawing.Rectangle bounds)
		{
			// Empty text draws nothing, so the segment keeps only its fill.
			if (text.Length == 0)
			{
				return;
			}
			System.Windows.Forms.TextRenderer.DrawText(graphics, text, this.Font, bounds, color, System.Drawing.Color.Transparent, System.Windows.Forms.TextFormatFlags.HorizontalCenter | System.Windows.Forms.TextFormatFlags.VerticalCenter);
		}
		
		private string leftText = StringTable.GetString3();
		private string rightText = StringTable.GetString3();
		private System.Drawing.Color leftColor = System.Drawing.Color.DarkGray;
		private System.Drawing.Color rightColor = System.Drawing.Color.LightBlue;
		private System.Drawing.Color leftBorderColor = System.Drawing.Color.Empty;
		private System.Drawing.Color rightBorderColor = System.Drawing.Color.Empty;
		private int percent = 50;
		private int borderRadius = 4;
	}
}
