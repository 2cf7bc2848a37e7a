/*
 * Uses the same self-drawn layout as the image-and-text button, but with ShowBackColor off and no
 * background fill, so only the image and text are drawn. Hover events are ignored while
 * ButtonEnabled is false, which leaves the hovered flag, cursor and format of a disabled button
 * unchanged.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using d;

namespace App.Banners
{
	class TextButton : ToggleButtonGroup
	{
		public TextButton(string text = null, Image image = null, int radius = 26)
		{
			this.text = text;
			this.radius = radius;

			FormatButton(image);
			ShowBackColor = false;

			_ctrl = new Control()
			{
				Height = height,
				Margin = new Padding(0),
				Padding = new Padding(0)
			};

			_ctrl.Paint += new PaintEventHandler(Control_Paint);
			_ctrl.MouseEnter += Control_MouseEnter;
			_ctrl.MouseLeave += Control_MouseLeave;
			_ctrl.Click += Control_Click;

			currentBackColor = HoverBackColor;
			currentTextColor = HoverTextColor;
		}

		private void Control_Paint(object sender, PaintEventArgs e)
		{
			Draw(e.Graphics);
		}

		private void Control_Click(object sender, System.EventArgs e)
		{
			RaiseClick();
		}

		private void Control_MouseLeave(object sender, System.EventArgs e)
		{
			if (!ButtonEnabled)
			{
				return;
			}

			hovered = false;
			_ctrl.Cursor = Cursors.Default;
			FormatButton();
		}

		private void Control_MouseEnter(object sender, System.EventArgs e)
		{
			if (!ButtonEnabled)
			{
				return;
			}

			hovered = true;
			_ctrl.Cursor = Cursors.Hand;
			FormatButton();
		}

		private void Draw(Graphics g)
		{
			g.SmoothingMode = SmoothingMode.HighQuality;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			CalculateDimensions();

			int startX = padding;
			int startY = 0;
			int overallWidth = padding;
			int overallHeight = height;

			if (_image != null)
			{
				overallWidth = overallWidth + _image.Width;
			}

			int textWidth = 0;
			if (!string.IsNullOrEmpty(text))
			{
				textWidth = System.Convert.ToInt32(TextRenderer.MeasureText(text, currentFont).Width);
				overallWidth = overallWidth + textWidth;
			}

			// The width still counts padding, image, text and padding, but nothing fills that
			// area. The sizes only place the text and size the control.
			overallWidth = overallWidth + padding;

			//Draw image
			if (_image != null)
			{
				g.DrawImage(GetImageState() ? CustomGraphics.Tint(_image, currentTextColor) : _image, new PointF(startX, (overallHeight - _image.Height) / 2));
				startX = startX + _image.Width;
			}

			//Draw text
			if (!string.IsNullOrEmpty(text))
			{
				Rectangle textBounds = new Rectangle(startX, startY, textWidth, overallHeight);
				TextRenderer.DrawText(g, text, currentFont, textBounds, currentTextColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}

			// The control is resized after drawing, so it tracks the measured content.
			_ctrl.Width = overallWidth;
			_ctrl.Height = overallHeight;
		}

		#region Public Methods

		public override void Redraw()
		{
			// Invalidates, then paints immediately through a Graphics from CreateGraphics, which
			// is disposed afterwards.
			_ctrl.Invalidate(); // Force paint.
			Graphics g = _ctrl.CreateGraphics();
			Draw(g);
			g.Dispose();
		}

		#endregion
	}
}
