/*
 * Draws a search box as one control: a rounded text area on the left holding a
 * TextBoxWithPlaceholder, and a rounded button taking the right 30% of the width with the
 * control's Text centred on it. Property setters and mouse handlers repaint at once through
 * Render. The button's current fill lives in ButtonColorAct, which hovering darkens, pressing sets
 * to ClickColor and leaving restores. Click events are passed on only when the cursor is over the
 * button part.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace NiceViews
{
	public class SearchPanel:Control
	{
		public int Spacing {
			get { return _spacing; }
			set { 
				_spacing = value;
			Render();
			}
		}
		public Color ClickColor {
			get { return _clickColor; }
			set { 
				_clickColor = value;
			Render();
			}	
		}
		public Color TextBoxColor {
			get { return _textBoxColor; }
			set { 
				_textBoxColor = value;
				Render();
			}
		}
		public Color ButtonColor {
			get { return _buttonColor; }
			set { 
				_buttonColor = value;
				// Resets the live fill too, so any hover or press shade in effect is dropped when
				// the colour changes.
				ButtonColorAct=_buttonColor;
				Render();
			}
		}
		public int Radius {
			get { return _radius; }
			set { 
				_radius = value;
			Render();
			}
		}
		public TextBoxWithPlaceholder TextBox {
			get { return _textBox;}
		}
		int _radius = 4;
		Color _textBoxColor = Color.White;
		Color _buttonColor = Color.DarkGray;
		Color _clickColor = Color.Orange;
		int boxSizePercent = 30;
		TextBoxWithPlaceholder _textBox;
		int _spacing=4;
		
		public SearchPanel()
		{
			// RenderTextBox overwrites this width, position and font on every draw.
			_textBox = new TextBoxWithPlaceholder{Font=this.Font,Width=20,BorderStyle = System.Windows.Forms.BorderStyle.None};
			Controls.Add(_textBox);
		}

		private Color ButtonColorAct = Color.DarkGray;
		
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			
			if(CursorOnButton())
			{
				ButtonColorAct = ControlPaint.Dark(_buttonColor, 0.1f);
				Render();
				cEntered=true;
			}
				
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			
			base.OnMouseLeave(e);
			
			ButtonColorAct = _buttonColor;
			Render();
			cEntered=false;
			
			
		}
		
		/// <summary>
		/// Marks that the hover shade is applied, so OnMouseMove recolours only on first reaching
		/// the button and not on every move.
		/// </summary>
		bool cEntered;
		protected override void OnMouseMove(MouseEventArgs e)
		{
		
			base.OnMouseMove(e);
		
			if (!cEntered && CursorOnButton())
			{
				ButtonColorAct = ControlPaint.Dark(_buttonColor, 0.1f);
				Render();
				cEntered=true;
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			
			base.OnMouseUp(e);
			
			if(CursorOnButton())
			{
				// After release the button shows the hover shade, not the base colour, since the
				// cursor is still over it.
				ButtonColorAct = ControlPaint.Dark(_buttonColor, 0.1f);
				Render();
				
			}
			
		}
		/// <summary>
		/// Clicks on the text area are swallowed, so Click and MouseClick subscribers only hear
		/// about the button.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if(!CursorOnButton())
				return;
			base.OnClick(e);
		}
		
		protected override void OnMouseClick(MouseEventArgs e)
		{
			if(!CursorOnButton())
				return;
			base.OnMouseClick(e);
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			// The colour check avoids redrawing when the press colour is already shown.
			if(!ButtonColorAct.Equals(_clickColor)&&CursorOnButton())
			{
				ButtonColorAct = _clickColor;
				Render();
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			
			
			base.OnPaint(e);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			Render(e.Graphics);
		
			
		}
	
	
		/// <summary>
		/// Draws outside of OnPaint so property and hover changes show at once; the Graphics from
		/// CreateGraphics is disposed once drawing ends.
		/// </summary>
		private void Render()
		{
			using (Graphics graph = CreateGraphics())
			{
				Render(graph);
			}
		}
		
	
	
		private void Render(Graphics graph)
		{			
			
			RenderTextBox(graph);
			RenderButton(graph);
			

		}
		

		private void RenderTextBox(Graphics graph)
		{
			// Example: Width 200 gives a 60-pixel button starting at x 140, so this area is 140
			// wide; with the default spacing and radius of 4 the text box gets Left 4 and Width
			// 140 - 4 - 4 = 132, centred vertically.
			int path_width = this.Width-(this.Width*boxSizePercent)/100;
			
			GraphicsPath path = CustomGraphics.RoundedRect(new Rectangle(0, 0, path_width-1, Height-1), _radius, true, false, false, true);
			SolidBrush brush = new SolidBrush(_textBoxColor);
			
			graph.FillPath(brush, path);
			
			int max=Math.Max(_spacing,_radius);
			_textBox.Width=path_width-_spacing-max;
			_textBox.Font=this.Font;
			_textBox.Left = max;
			_textBox.Top = (Height - _textBox.Height) / 2;
			
			brush.Dispose();
			path.Dispose();
		}
		
		private void RenderButton(Graphics graph)
		{
			int width=(this.Width*boxSizePercent)/100;
			int path_width = this.Width-width;
			
			var rect = new Rectangle(path_width, 0, width, Height);
			GraphicsPath path =CustomGraphics.RoundedRect(rect, _radius, false , true,true,false);
			SolidBrush brush = new SolidBrush(ButtonColorAct);
			
			graph.FillPath(brush, path);
			
			if (Text.Length > 0)
			{	
				TextRenderer.DrawText(graph, Text, this.Font, rect, this.ForeColor, Color.Transparent, 
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
			
			brush.Dispose();
			path.Dispose();
		}
		
		/*** Private Functions ***/
		
		bool CursorOnButton()
		{
			int path_width = this.Width-(this.Width*boxSizePercent)/100;
			// Only the horizontal position is tested: any point at or right of the split between
			// the two areas counts, whatever its height.
			return this.PointToClient(Cursor.Position).X >= path_width;
		}

	}
}
