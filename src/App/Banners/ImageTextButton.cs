/*
 * A self-drawn button showing an optional image followed by optional text on a rounded background.
 * The constructor creates a bare Control and hooks its paint, mouse and click events. Mouse enter
 * and leave set hovered and the cursor, then call FormatButton. Each paint measures the content,
 * fills the background, draws the image and then the text, and resizes the control to fit.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using d;

namespace App.Banners
{
	class ImageTextButton : ToggleButtonGroup
	{
		public ImageTextButton(string text = null, Image image = null, int radius = 26)
		{
			this.text = text;
			this.radius = radius;

			FormatButton(image);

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

			// These assignments come after FormatButton(image), so they set the starting colours.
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
			hovered = false;
			_ctrl.Cursor = Cursors.Default;
			FormatButton();
		}

		private void Control_MouseEnter(object sender, System.EventArgs e)
		{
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
			// Width is padding + image width + measured text width + padding; for example, 8 + 16
			// + 40 + 8 = 72. The height stays fixed.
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

			overallWidth = overallWidth + padding;
			GraphicsPath path = CustomGraphics.RoundRectangle(0, 0, overallWidth - 1, overallHeight - 1, borderCurvature, borderCurvature);
			Brush b = GetBackColor();
			g.FillPath(b, path);

			//Draw image
			if (_image != null)
			{
				// The image is vertically centred and tinted with the text colour when
				// GetImageState returns true.
				g.DrawImage(GetImageState() ? CustomGraphics.Tint(_image, currentTextColor) : _image, new PointF(startX, (overallHeight - _image.Height) / 2));
				startX = startX + _image.Width;
			}

			//Draw text
			if (!string.IsNullOrEmpty(text))
			{
				Rectangle textBounds = new Rectangle(startX, startY, textWidth, overallHeight);
				TextRenderer.DrawText(g, text, currentFont, textBounds, currentTextColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}

			// The control is resized after drawing, so its size follows the latest content.
			_ctrl.Width = overallWidth;
			_ctrl.Height = overallHeight;

			b.Dispose();
		}

		#region Public Methods

		public override void Redraw()
		{
			if ((_ctrl == null) || (_ctrl.IsDisposed))
			{
				return;
			}

			_ctrl.Invalidate(); // Force paint.
			// Besides invalidating, Redraw paints at once through a Graphics from CreateGraphics,
			// which is disposed after use.
			Graphics g = _ctrl.CreateGraphics();
			Draw(g);
			g.Dispose();
		}

		#endregion
	}
}
