/*
 * A self-drawn on/off switch: optional text on the left and a pill-shaped track with a round knob
 * on the right, over a rounded background. Clicking flips IsOn and raises the click; hover events
 * set hovered and the cursor, then call FormatButton. Each paint computes the layout from padding,
 * radius and the measured text, and resizes the control. It then draws the track, knob and on/off
 * label through DrawToggle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using d;
using Localization;

namespace App.Banners
{
	class ToggleSwitch : ToggleButtonGroup
	{
		#region Private Declarations

		/// <summary>
		/// Backing fields. OffColor maps to toggleOnOffColor and OnColor to toggleOffOnColor, so
		/// the field names read opposite to the properties.
		/// </summary>
		private Color toggleOnOffColor;
		private Color toggleOffOnColor;
		private Color toggleHandleColor;
		private string toggleOnText;
		private string toggleOffText;
		private int togglePadding;
		private bool toggled;

		#endregion

		#region Properties

		/// <summary>
		/// Inset of the knob from the track edge, in pixels; the constructor sets it to 6.
		/// </summary>
		public int KnobInset
		{
			get => togglePadding; set => togglePadding = value;
		}

		public string OnText
		{
			get => toggleOnText; set => toggleOnText = value;
		}

		public string OffText
		{
			get => toggleOffText; set => toggleOffText = value;
		}

		public Color OffColor
		{
			get => toggleOnOffColor; set => toggleOnOffColor = value;
		}

		public Color OnColor
		{
			get => toggleOffOnColor; set => toggleOffOnColor = value;
		}

		public Color KnobColor
		{
			get => toggleHandleColor; set => toggleHandleColor = value;
		}

		public bool IsOn
		{
			get => toggled; set => toggled = value;
		}

		#endregion

		public ToggleSwitch(string text = null, int radius = 26)
		{
			// Default colours and labels come from Strings; the colours are parsed as HTML colour
			// strings by ColorTranslator.FromHtml.
			toggleOnOffColor = ColorTranslator.FromHtml(Strings.sfw());
			toggleOffOnColor = ColorTranslator.FromHtml(Strings.slz());
			toggleHandleColor = ColorTranslator.FromHtml(Strings.tke());
			toggleOnText = Strings.tkf();
			toggleOffText = Strings.tkg();
			togglePadding = 6;
			this.text = text;
			this.radius = radius;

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
			// The state flips before RaiseClick, so click handlers see the new value.
			toggled = toggled == false ? true : false;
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
			int overallWidth = padding;
			int overallHeight = height;
			// The track is 2.2 radii wide and one radius tall; radius 26 gives 57 (truncated from
			// 57.2) by 26. The overall width is padding + 57 + text width + padding.
			int toggleWidth = (int)(radius * 2.2);
			int toggleHeight = radius;
			overallWidth = overallWidth + toggleWidth;

			int textWidth = 0;
			if (!string.IsNullOrEmpty(text))
			{
				textWidth = System.Convert.ToInt32(TextRenderer.MeasureText(text, currentFont).Width);
				overallWidth = overallWidth + textWidth;
			}

			overallWidth = overallWidth + padding;
			GraphicsPath backPath = CustomGraphics.RoundRectangle(0, 0, overallWidth - 1, overallHeight - 1, borderCurvature, borderCurvature);

			_ctrl.Width = overallWidth;
			_ctrl.Height = overallHeight;

			Brush b = GetBackColor();
			g.FillPath(b, backPath);

			//draw text
			if (!string.IsNullOrEmpty(text))
			{
				Rectangle textxBounds = new Rectangle(startX, startY, textWidth, overallHeight);
				TextRenderer.DrawText(g, text, currentFont, textxBounds, currentTextColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
				startX += textWidth;
			}

			//draw toggle
			Rectangle toggleBounds = new Rectangle(startX, padding, toggleWidth, toggleHeight);
			// The track sits right after the text, offset down by padding.
			DrawToggle(g, toggleBounds);

			backPath.Dispose(); backPath = null;
			b.Dispose(); b = null;
		}

		private void DrawToggle(Graphics g, Rectangle r)
		{
			// A corner radius of half the height turns the track into a pill.
			int r2 = r.Height / 2; // sets corner radius 
			GraphicsPath backPath = CustomGraphics.RoundedRect(r, r2, true, true, true, true);
			SolidBrush b1 = new SolidBrush(IsOn ? toggleOffOnColor : toggleOnOffColor);

			g.FillPath(b1, backPath);

			int padding = togglePadding;
			int x = padding;
			int y = padding;
			// The knob side is the track height minus twice the inset, but at least 4; for
			// example, 26 − 12 = 14.
			int hEdge = Math.Max(4, r.Height - 2 * padding);
			int halfHEdge = hEdge / 2;
			// On puts the knob at the right end and off at the left. With width 57 and inset 6,
			// the left edge is 57 − 6 − 14 = 37 when on and 6 when off, both offset by r.X.
			int left = IsOn ? r.Width - x - hEdge : x;
			GraphicsPath displayButtonPath = CustomGraphics.RoundedRect(new Rectangle(left + r.X, y + r.Y, hEdge, hEdge), halfHEdge, true, true, true, true);
			SolidBrush toggleHandleBrush = new SolidBrush(toggleHandleColor);
			g.FillPath(toggleHandleBrush, displayButtonPath);

			toggleHandleBrush.Dispose();
			displayButtonPath.Dispose();
			b1.Dispose();
			backPath.Dispose();

			string toggleText = IsOn ? toggleOnText : toggleOffText;
			// Reading Length means OnText and OffText must not be null here; an empty label skips
			// the text.
			if (toggleText.Length == 0)
			{
				return;
			}

			int padding2 = Math.Min(6, r.Height / 2);

			// The label sits opposite the knob: left-aligned after padding2 when on, right-aligned
			// when off. padding2 is min(6, half the height), which is 6 for height 26.
			int left2 = IsOn ? padding2 + r.X : r.X;
			Rectangle textBounds = new Rectangle(left2, r.Y, r.Width - padding2, r.Height);
			// The label uses ActiveFont rather than currentFont, and EndEllipsis trims a label too
			// long for the track.
			TextRenderer.DrawText(g, toggleText, ActiveFont, textBounds, currentTextColor, Color.Transparent, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding | (IsOn ? TextFormatFlags.Default : TextFormatFlags.Right) | TextFormatFlags.EndEllipsis);
		}

		#region Public Methods

		public override void Redraw()
		{
			if ((_ctrl == null) || (_ctrl.IsDisposed))
			{
				return;
			}

			_ctrl.Invalidate(); // Force paint.
			// After the invalidate, Redraw paints at once through CreateGraphics and disposes the
			// Graphics.
			Graphics g = _ctrl.CreateGraphics();
			Draw(g);
			g.Dispose();
		}

		#endregion
	}
}
