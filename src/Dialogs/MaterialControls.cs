/*
 * Custom-painted WinForms controls that all draw their own shapes in OnPaint after the base
 * painting. They are a right-triangle gauge filled in proportion to a value, a label and a flow
 * panel with a dot in each corner, a six-sided pipe panel with a path gradient and an optional
 * lettered prefix, a round toggle that can show a picture and a blocked cross, and a panel that
 * lists numbered strings with selection and highlighting. Properties keep plain fields, and some
 * setters call Invalidate so the change shows on the next paint. Geometry helpers come from
 * ImageExtensions and two measured strings come from StringTable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using App;
using App.Controls;

namespace Dialogs
{

	/// <summary>
	/// Gauge shaped as a right triangle: the full triangle is painted in the track color, then a
	/// similar smaller triangle from the low corner is painted in the value color, and the
	/// control's Text is drawn over both.
	/// </summary>
	internal class TriangleGauge : Control
	{
		/// <summary>
		/// Chooses which way the triangle's slope rises; false sends both polygons through the
		/// ImageExtensions mirror and translate helpers.
		/// </summary>
		private bool risingToRight=true;

		private Color valueColor=Color.Orange;
		private Color trackColor=Color.Gray;

		private int maximum=100;

		private int minimum=0;
		private int currentValue=0;

		public bool RisingToRight { get{return risingToRight;} set{risingToRight=value; Invalidate();} }

		public int Minimum { get{return minimum;} set{minimum=value; Invalidate();} }

		public int Maximum { get{return maximum;} set{maximum=value; Invalidate();} }

		/// <summary>
		/// Values outside minimum..maximum are ignored and the previous value stays.
		/// </summary>
		public int Value { get{return currentValue;} set{ if(value<minimum || value>maximum)return; currentValue=value; } }

		public Color ValueColor { get{return valueColor;} set{valueColor=value; Invalidate();} }

		public Color TrackColor { get{return trackColor;} set{trackColor=value; Invalidate();} }

		public TriangleGauge()
		{
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			
			// Base painting runs first so the gauge polygons land on top of the background.
			base.OnPaint(e);

			PaintGauge(e.Graphics);
		}
		void PaintGauge(Graphics g)
		{
			// Corners bottom-left, bottom-right and top-right, so the slope climbs from left to
			// right.
			PointF[] edges={
			new PointF(0,Height), 
			new PointF(Width,Height),
			new PointF(Width,0)};
			if(!risingToRight)edges=ImageExtensions.TranslatePoints(ImageExtensions.MirrorPoints(edges, new PointF(0,0), 1), new PointF(Width,0));

			SolidBrush solid_bg=new SolidBrush(trackColor);

			g.SmoothingMode =SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			g.FillPolygon(solid_bg, edges);

			// At the minimum nothing is filled, which also skips the width computation.
			if(currentValue>minimum)
			{
				// Integer arithmetic; with Minimum 0, Maximum 100, Value 25 and a 200x80 control,
				// areaWidth is 25*200/100 = 50.
				int areaWidth=(currentValue-minimum)*Width/(maximum-minimum);
				// Keeps the filled part similar to the whole triangle: 80*50/200 = 20, giving
				// corners (0,80), (50,80), (50,60).
				int areaHeight=Height*areaWidth/Width;

				PointF[] edges2={
				new PointF(0,Height), 
				new PointF(areaWidth,Height),
				new PointF(areaWidth,Height-areaHeight)};
				if(!risingToRight)edges2=ImageExtensions.TranslatePoints(ImageExtensions.MirrorPoints(edges2, new PointF(0,0), 1), new PointF(Width,0));

				SolidBrush solid_fg=new SolidBrush(valueColor);

				g.FillPolygon(solid_fg, edges2);
				solid_fg.Dispose();
			}

			// Text is drawn after both fills so it stays readable on top of them.
			PaintText(g);

			solid_bg.Dispose();
		}
		void PaintText(Graphics g)
		{
			// The text box is shifted a sixth of the size right and down, toward the wide end of
			// the triangle; the mirrored case shifts it left instead.
			Rectangle area=new Rectangle(Width/6,Height/6,Width,Height);
			if(!risingToRight)area=new Rectangle(-Width/6,Height/6,Width,Height);
			TextRenderer.DrawText(g, Text, Font, area, ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter|TextFormatFlags.VerticalCenter);
		}
	}

	/// <summary>
	/// Label that paints four filled dots of DotRadius, inset by DotMargin from each corner, over
	/// its normal label rendering.
	/// </summary>
	internal class CornerDotsLabel : Label
	{
		Color dotColor=Color.DarkGray;

		int dotRadius=4;
		int dotMargin=4;

		public int DotRadius { get{return dotRadius;} set{dotRadius=value; Invalidate();} }

		public int DotMargin { get{return dotMargin;} set{dotMargin=value;} }

		public Color DotColor { get{return dotColor;} set{dotColor=value; Invalidate();} }

		public CornerDotsLabel()
		{
		}
		protected override void OnPaint(PaintEventArgs e){
			
			base.OnPaint(e);
			
			PaintDots(e.Graphics); }
		void PaintDots(Graphics g)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			// With radius 4 and margin 4 on a 100-wide label, the dots are 8x8 and the right-hand
			// ones start at x = 100-8-4 = 88.
			int size=dotRadius*2;
			Rectangle c1=new Rectangle(dotMargin,dotMargin,size,size);
			Rectangle c2=new Rectangle(Width-size-dotMargin,dotMargin,size,size);
			Rectangle c3=new Rectangle(Width-size-dotMargin,Height-size-dotMargin,size,size);
			Rectangle c4=new Rectangle(dotMargin,Height-size-dotMargin,size,size);

			SolidBrush solidBrush=new SolidBrush(dotColor);

			g.FillEllipse(solidBrush, c1);
			g.FillEllipse(solidBrush, c2);
			g.FillEllipse(solidBrush, c3);
			g.FillEllipse(solidBrush, c4);
			
			solidBrush.Dispose();
		}
	}

	/// <summary>
	/// Needed for corner painting.
	/// </summary>
	internal class CornerDotsPanel : FlowLayoutPanel
	{
		/// <summary>
		/// Same corner-dot painting as CornerDotsLabel, applied to a flow layout panel.
		/// </summary>
		Color dotColor=Color.DarkGray;

		int dotRadius=4;
		int dotMargin=4;

		public int DotRadius { get{return dotRadius;} set{dotRadius=value; Invalidate();} }

		public int DotMargin { get{return dotMargin;} set{dotMargin=value;} }

		public Color DotColor { get{return dotColor;} set{dotColor=value; Invalidate();} }

		public CornerDotsPanel()
		{
		}
		protected override void OnPaint(PaintEventArgs e){
			
			base.OnPaint(e);
			
			PaintDots(e.Graphics); }
		void PaintDots(Graphics g)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			int size=dotRadius*2;
			Rectangle c1=new Rectangle(dotMargin,dotMargin,size,size);
			// ClientSize is used so the right and bottom dots sit inside the client area rather
			// than under the panel border.
			Rectangle c2=new Rectangle(ClientSize.Width-size-dotMargin,dotMargin,size,size);
			Rectangle c3=new Rectangle(ClientSize.Width-size-dotMargin,ClientSize.Height-size-dotMargin,size,size);
			Rectangle c4=new Rectangle(dotMargin,ClientSize.Height-size-dotMargin,size,size);

			SolidBrush solidBrush=new SolidBrush(dotColor);

			g.FillEllipse(solidBrush, c1);
			g.FillEllipse(solidBrush, c2);
			g.FillEllipse(solidBrush, c3);
			g.FillEllipse(solidBrush, c4);
			
			solidBrush.Dispose();
		}
	}

	/// <summary>
	/// Panel drawn as a horizontal pipe: a six-sided shape with pointed left and right ends, filled
	/// with a path gradient, outlined, and optionally joined to neighbours by short stub lines at
	/// mid-height. Text and an optional letter prefix are drawn inside it.
	/// </summary>
	internal class TrapezoidPanel : Panel
	{
		bool pipeDisabled=false;
		/// <summary>
		/// Turning the pipe off also resets the fill to the base color; PaintPipe then returns at
		/// once, so only the plain panel is painted.
		/// </summary>
		[Category("Material") ,Description("Pipe is non deformable if enabled.") ,DefaultValue(typeof(bool),"false"),DisplayName("Disable Pipe Edges")]
		public bool PipeDisabled { get{return pipeDisabled;} set{pipeDisabled=value; if(value)currentColor=baseColor; Invalidate();} }

		bool hoverEnabled=true;
		[Category("Material"),DefaultValue(typeof(bool),"true")]
		public bool HoverEnabled { get{return hoverEnabled;} set{hoverEnabled=value; currentColor=baseColor; Invalidate();} }

		int panelNumber=-1;
		[Category("Material"),DefaultValue(typeof(int),"-1"), Description("Sets the number of panel.")]
		public int PanelNumber { get{return panelNumber;} set{panelNumber=value;} }

		int edgeAngle=30;
		[Category("Material"),DefaultValue(typeof(int),"30"), Description("Sets the angle of the pipe edges.")]
		public int EdgeAngle { get{return edgeAngle;} set{edgeAngle=value;} }

		int borderWidth=2;
		[Category("Material"),DefaultValue(typeof(int),"2")]
		public int BorderWidth { get{return borderWidth;} set{borderWidth=value;} }

		int leftEdge=2;
		[Category("Material"),DefaultValue(typeof(int),"2")]
		public int LeftEdge { get{return leftEdge;} set{leftEdge=value;} }

		int rightEdge=2;
		[Category("Material"),DefaultValue(typeof(int),"2")]
		public int RightEdge { get{return rightEdge;} set{rightEdge=value;} }

		Color borderColor=Color.Orange;
		[Category("Material"),DefaultValue(typeof(Color), "Orange")]
		public Color BorderColor { get{return borderColor;} set{borderColor=value;} }

		Color baseColor=Color.DarkBlue;
		[Category("Material"),DefaultValue(typeof(Color), "DarkBlue")]
		public Color BaseColor { get{return baseColor;} set{baseColor=value; currentColor=baseColor; Invalidate();} }

		/// <summary>
		/// Fill color actually painted; it switches between baseColor and hoverColor on mouse enter
		/// and leave.
		/// </summary>
		Color currentColor=Color.DarkBlue;

		Color hoverColor=Color.DarkOrange;
		[Category("Material"),DefaultValue(typeof(Color), "DarkOrange")]
		public Color HoverColor { get{return hoverColor;} set{hoverColor=value;} }

		Color prefixColor=Color.Orange;
		[Category("Material"),DefaultValue(typeof(Color), "Orange")]
		public Color PrefixColor { get{return prefixColor;} set{prefixColor=value;} }

		/// <summary>
		/// Left empty, the gradient center is derived from currentColor; any other color overrides
		/// that.
		/// </summary>
		public Color GradientCenterColor=Color.Empty;

		public Color GradientEdgeColor=Color.Empty;

		/// <summary>
		/// Width between the left and right stub edges.
		/// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int InnerWidth { get{return Width-leftEdge-rightEdge;} }

		public TrapezoidPanel()
		{
			
		}
		/// <summary>
		/// Text is painted inside the pipe, so a text change needs a repaint.
		/// </summary>
		protected override void OnTextChanged(EventArgs e){
			
			Invalidate();
			base.OnTextChanged(e);
		}
		/// <summary>
		/// The hover color is painted at once through Repaint; with hover disabled the method
		/// returns before base.OnMouseEnter, so MouseEnter is not raised.
		/// </summary>
		protected override void OnMouseEnter(EventArgs e){
			
			if(!hoverEnabled)return; currentColor=hoverColor; Repaint(); base.OnMouseEnter(e);
		}
		protected override void OnMouseLeave(EventArgs e){
			
			if(!hoverEnabled)return; currentColor=baseColor; Repaint(); base.OnMouseLeave(e);
		}
		protected override void OnPaint(PaintEventArgs e){
			
			base.OnPaint(e);
			
			PaintPipe(e.Graphics); }
		void PaintPipe(Graphics g)
		{
			// A disabled pipe draws nothing extra, not even the text.
			if(pipeDisabled)return;

			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			Pen border=new Pen(borderColor);
			border.Width=borderWidth;
			border.Alignment=PenAlignment.Inset;

			// y is the vertical middle row where the pointed ends and the stub lines meet.
			int width=InnerWidth-1;
			int y=(Height-1)/2;

			// A stub line is only drawn when its edge is at least 2 pixels wide.
			if(leftEdge>=2)g.DrawLine(border, new Point(0,y), new Point(leftEdge,y));
			if(rightEdge>=2)g.DrawLine(border, new Point(Width-rightEdge,y), new Point(Width,y));

			// Horizontal run of each slanted side from the middle to the top. With Height 41, y is
			// 20 and a 30 degree angle gives 20*tan(30°) ≈ 11.5, rounded to 12.
			int height=Convert.ToInt32(y*Math.Tan(edgeAngle*Math.PI/180.0));

			// Hexagon in order: left point, top-left, top-right, right point, bottom-right,
			// bottom-left. For width 200 and edges of 2 the points are (2,20), (14,0), (186,0),
			// (198,20), (186,41) and (14,41).
			List<Point> ep=new List<Point>();
			ep.Add(new Point(leftEdge,y));
			ep.Add(new Point(leftEdge+height,0));
			ep.Add(new Point(Width-rightEdge-height,0));
			ep.Add(new Point(Width-rightEdge,y));
			ep.Add(new Point(Width-rightEdge-height,Height));
			ep.Add(new Point(leftEdge+height,Height));

			GraphicsPath gp=new GraphicsPath();
			gp.AddPolygon(ep.ToArray());
			PathGradientBrush brush=new PathGradientBrush(gp);
			// The default gradient runs from a slightly lightened center to a darker edge of the
			// current fill color.
			brush.CenterColor=GradientCenterColor.IsEmpty?ControlPaint.Light(currentColor,0.1f):GradientCenterColor;
			brush.CenterPoint=new System.Drawing.PointF(leftEdge+width/2, y);
			brush.SurroundColors = new Color[] { GradientEdgeColor.IsEmpty?ControlPaint.Dark(currentColor,0.2f):GradientEdgeColor };
			g.FillPolygon(brush, ep.ToArray());
			g.DrawPolygon(border, ep.ToArray());

			// The text box runs between the slanted sides: in the example it starts at x 14 and is
			// 195-24 = 171 wide.
			PaintText(g, new Rectangle(leftEdge+height,0,width-2*height,Height));

			gp.Dispose();
			border.Dispose();
			brush.Dispose();
		}
		void PaintText(Graphics g, Rectangle r)
		{
			if(Text.Length==0)return;

			// A negative panel number means no prefix, so the text is centered and wrapped in the
			// whole box.
			if(panelNumber<0)
			{

				TextRenderer.DrawText(g, Text, Font, r, ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter|TextFormatFlags.VerticalCenter|TextFormatFlags.WordBreak);

				return;
			}

			// Adding 65 to the number gives a letter, 0 → 'A' and 1 → 'B', followed by the string
			// from StringTable.sub().
			String p=((char)(panelNumber+65)).ToString()+StringTable.sub();
			int pw=TextRenderer.MeasureText(p, Font).Width;
			Rectangle pr=new Rectangle(r.X,r.Y,pw,r.Height);
			// The measured prefix width is taken off the left of the box, so the main text starts
			// after the prefix.
			r=new Rectangle(r.X+pw,r.Y,r.Width-pw,r.Height);

			TextRenderer.DrawText(g, p, Font, pr, prefixColor, Color.Transparent, TextFormatFlags.VerticalCenter);
			TextRenderer.DrawText(g, Text, Font, r, ForeColor, Color.Transparent, TextFormatFlags.VerticalCenter|TextFormatFlags.WordBreak);
		}
		/// <summary>
		/// Paints through CreateGraphics straight away instead of waiting for the paint queue; the
		/// base panel is not repainted first.
		/// </summary>
		void Repaint()
		{
			Graphics g=CreateGraphics();
			PaintPipe(g);
			g.Dispose();
		}
	}

	/// <summary>
	/// Round button-like panel that shows a fill that changes on hover, an inset picture, centered
	/// text and a red cross while blocked.
	/// </summary>
	internal class CircleToggle : Panel
	{
		Color baseColor=Color.DarkBlue;
		[Category("Material"),DefaultValue(typeof(Color), "DarkBlue")]
		public Color BaseColor { get{return baseColor;} set{baseColor=value;} }

		Color borderColor=Color.Orange;
		[Category("Material"),DefaultValue(typeof(Color), "Orange")]
		public Color BorderColor { get{return borderColor;} set{borderColor=value;} }

		Color hoverColor=Color.DarkOrange;
		[Category("Material"),DefaultValue(typeof(Color), "DarkOrange")]
		public Color HoverColor { get{return hoverColor;} set{hoverColor=value;} }

		Image picture;
		[Category("Material"),DefaultValue(typeof(Image), "null")]
		public Image Picture { get{return picture;} set{picture=value;} }

		bool hovered=false;

		bool hoverEnabled=true;
		[Category("Material"),DefaultValue(typeof(bool), "true")]
		public bool HoverEnabled { get{return hoverEnabled;} set{ hoverEnabled=value; hovered=false;  Invalidate(); } }

		bool blocked=false;
		[DefaultValue(false)]
		public bool Blocked
		{
			get{return blocked;}
			set
			{
				// Blocking clears any hover state and disables the control, so it stops taking
				// input until unblocked.
				blocked=value; if(blocked)hovered=false; Enabled=!blocked; Invalidate();
			}
		}

		public CircleToggle()
		{
		}
		protected override void OnMouseEnter(EventArgs e){
			
			// Hover changes are ignored while hover is off or the control is blocked, and
			// base.OnMouseEnter is then not called.
			if(!hoverEnabled || blocked)return; hovered=true; Invalidate(); base.OnMouseEnter(e);
		}
		protected override void OnMouseLeave(EventArgs e){
			
			if(!hoverEnabled || blocked)return; hovered=false; Invalidate(); base.OnMouseLeave(e);
		}
		protected override void OnPaint(PaintEventArgs e){
			
			base.OnPaint(e);
			
			PaintCircle(e.Graphics); }

		void PaintCircle(Graphics g)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// The fill and border use the whole client rectangle, while r is the largest centered
			// square used for the picture and the cross.
			Rectangle boundingRect=new Rectangle(0,0,Width,Height);
			int boundingSize=Math.Min(Width,Height);

			Rectangle r=new Rectangle((Width-boundingSize)/2,(Height-boundingSize)/2,boundingSize,boundingSize);

			SolidBrush solid=new SolidBrush(hovered?hoverColor:baseColor);
			Pen border=new Pen(borderColor);
			border.Width=2;
			border.Alignment=PenAlignment.Inset;

			g.FillEllipse(solid, boundingRect);
			g.DrawEllipse(border, boundingRect);

			if(picture!=null)
			{
				// Inset that fits a square inside the circle of diameter boundingSize: for 100 it
				// is 50*(1-1/√2) ≈ 14.6, rounded to 15, leaving a 70x70 picture box.
				int gap=Convert.ToInt32(boundingSize/2.0*(1.0-1.0/Math.Sqrt(2.0)));
				Rectangle r2=new Rectangle(r.X+gap,r.Y+gap,r.Width-2*gap,r.Height-2*gap);
				
				ImageExtensions.DrawImageFitted(g, picture, r2);
			}

			// The cross is drawn last so it covers the picture and the text.
			PaintText(g); PaintCross(g, r);

			solid.Dispose();
			border.Dispose();
		}
		/// <summary>
		/// Draws two 6-pixel red diagonals corner to corner across the square, only while blocked.
		/// </summary>
		void PaintCross(Graphics g, Rectangle r)
		{
			if(!blocked)return;

			Pen error=new Pen(Color.Red);
			error.Width=6;
			error.Alignment=PenAlignment.Inset;
			Point p1=new Point(r.X,r.Y);
			Point p2=new Point(r.X+r.Width,r.Y+r.Height);
			Point p3=new Point(r.X,r.Y+r.Height);
			Point p4=new Point(r.X+r.Width,r.Y);
			
			g.DrawLine(error, p1, p2);
			g.DrawLine(error, p3, p4);
			
			error.Dispose();
		}
		void PaintText(Graphics g)
		{
			if(Text.Length==0)return;

			Rectangle r=new Rectangle(0,0,Width,Height);

			TextRenderer.DrawText(g, Text,Font, r, ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter|TextFormatFlags.VerticalCenter);
		}
	}

	/// <summary>
	/// Panel that paints its Items as equal-height rows in a bordered box. Each row has a 1-based
	/// number, a dot and the item text. One row can be marked by SelectedIndex, and any indices in
	/// HighlightedIndices use the highlight text color.
	/// </summary>
	internal class SelectableListPanel : Panel
	{
		List<string> items=new List<string>();
		/// <summary>
		/// Item indices whose text and dot use highlightTextColor instead of ForeColor.
		/// </summary>
		List<int> highlighted=new List<int>();

		Color selectionColor=Color.DarkOrange;
		[Category("Material"),DefaultValue(typeof(Color), "DarkOrange")]
		public Color SelectionColor { get{return selectionColor;} set{selectionColor=value;} }

		Color borderColor=Color.Orange;
		[Category("Material"),DefaultValue(typeof(Color), "Orange")]
		public Color BorderColor { get{return borderColor;} set{borderColor=value;} }

		Color backgroundColor=Color.DarkBlue;
		[Category("Material"),DefaultValue(typeof(Color), "DarkBlue")]
		public Color BackgroundColor { get{return backgroundColor;} set{backgroundColor=value;} }

		Color highlightTextColor=Color.White;
		[Category("Material"),DefaultValue(typeof(Color), "White")]
		public Color HighlightTextColor { get{return highlightTextColor;} set{highlightTextColor=value;} }

		int borderWidth=2;
		int cornerRadius=4;

		int selectedIndex=-1;
		[Category("Material"),DefaultValue(typeof(int), "-1"), Description("Checked(-1) to none(n-1)")]
		public int SelectedIndex { get{return selectedIndex;} set{selectedIndex=value; Invalidate();} }

		bool reverseOrder=false;
		[DefaultValue(false)]
		public bool ReverseOrder {
			get{return reverseOrder;} set{reverseOrder=value;} }

		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<int> HighlightedIndices {
			get{return highlighted;} set{highlighted=value;} }

		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<string> Items {
			get{return items;} set{items=value; Invalidate();} }

		public SelectableListPanel()
		{
		}
		protected override void OnPaint(PaintEventArgs e){
			
			base.OnPaint(e);
			
			PaintItems(e.Graphics); }

		void PaintItems(Graphics g)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			SolidBrush bg=new SolidBrush(backgroundColor);
			Pen outline=new Pen(borderColor);
			outline.Width=borderWidth;
			outline.Alignment=PenAlignment.Inset;

			g.FillRectangle(bg, new Rectangle(0,0,Width,Height));
			g.DrawRectangle(outline, new Rectangle(0,0,Width,Height));

			int count=items.Count;
			
			// Reverse order puts item count-1 in the top row and item 0 in the bottom row. The row
			// position (order) and the item index stay separate so numbers and selection follow
			// the item.
			for(int i=0 ; i<count ; i++) if(reverseOrder)PaintItem(g, count-i-1, i);
			else PaintItem(g, i, i);

			bg.Dispose();
			outline.Dispose();
		}
		void PaintItem(Graphics g, int i, int order)
		{
			// Measured from the item count so the number column fits the widest number, for
			// example "12" when there are 12 items.
			int numberwidth=TextRenderer.MeasureText(items.Count.ToString(), Font).Width;

			// Only called with at least one item, so the division is safe; a height of 104 with 4
			// items and border 2 gives 100/4 = 25 per row.
			int h=(Height-2*borderWidth)/items.Count;
			// Half the width of the StringTable.thf() text is used as both the dot diameter and
			// the dot column width.
			int txt=TextRenderer.MeasureText(StringTable.thf(), Font).Width/2;

			int y=h*order;
			// Only the first row is pushed below the top border: rows then start at y 2, 25, 50
			// and 75.
			if(order==0)y+=borderWidth;
			int w=Width-2*borderWidth;

			Rectangle r1=new Rectangle(borderWidth,y,numberwidth,h);
			Rectangle r2=new Rectangle(borderWidth+numberwidth,y+(h-txt)/2,txt,txt);
			// Columns from left: number, dot (vertically centered in the row) and item text.
			Rectangle r3=new Rectangle(borderWidth+numberwidth+txt,y,Width-numberwidth-txt,h);

			Color textcolor=highlighted.Contains(i)?highlightTextColor:ForeColor;

			SolidBrush txtbrush=new SolidBrush(textcolor);

			// The selected row gets a rounded rectangle in the selection color behind its
			// contents, inset 2 pixels from the border on each side.
			if(selectedIndex==i)
			{
				SolidBrush checkbrush=new SolidBrush(selectionColor);
				GraphicsPath checkgp=ImageExtensions.CreateRoundedRectPath(new Rectangle(borderWidth+2,y,w-4,h), cornerRadius, true, true, true, true);

				g.FillPath(checkbrush, checkgp);

				checkbrush.Dispose();
			}

			// Items are shown numbered from 1, though indices stay 0-based.
			TextRenderer.DrawText(g, (i+1).ToString(), Font, r1, textcolor, Color.Transparent, TextFormatFlags.VerticalCenter);
			g.FillEllipse(txtbrush, r2);
			TextRenderer.DrawText(g, items[i], Font, r3, textcolor, Color.Transparent, TextFormatFlags.VerticalCenter);

			txtbrush.Dispose();
		}
	}
}
