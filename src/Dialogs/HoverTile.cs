/*
 * Builds a round clickable tile from three controls: an ellipse panel that holds an icon in its
 * upper part and a pie-shaped label below it. All three controls share the same enter, leave and
 * click wiring, so the tile reacts as one surface. Hovering darkens both fills unless EnterHandler
 * is set. Leaving or hiding the tile restores PanelColor and LabelColor unless LeaveHandler is
 * set, in which case that handler runs instead.
 */
using App.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;
namespace Dialogs
{
	// HoverTile
	///////////////////////////////////////////////////////////////////
	//
	//	Represents handy ui to create slim round button with an image
	// to show. Use color and eventhandler for better look
	//
	internal class HoverTile
	{
		public Color LabelColor = Color.Empty;

		public Color PanelColor = Color.Empty;

		public EllipsePanel panel;

		public PiePanel label;

		public PictureBox icon;

		private int width;

		private int height;

		private int margin = 5;

		private Color defaultPanelColor = Color.Gray;

		private Color defaultLabelColor = Color.DarkGray;

		public EventHandler EnterHandler;

		public EventHandler LeaveHandler;

		public HoverTile(int width, int height, string text = "", Image image = null, Color? panelColor = default, Color? labelColor = default, EventHandler onClick = null)
		{
			this.width = width;
			this.height = height;
			this.panel = new EllipsePanel
			{
				Width = width,
				Height = height,
				Cursor = Cursors.Hand
			};
			this.panel.StrokeWidth = 3;
			this.panel.FillColor = panelColor ?? this.defaultPanelColor;
			this.label = new PiePanel
			{
				TextAlign = ContentAlignment.MiddleCenter,
				Width = width,
				Height = height / 2,
				Top = width / 2
			};
			this.label.StartAngle = 180f;
			// The pie is laid out against the full tile height and shifted up by width/2, which
			// matches Top = width/2, so the label paints the part of the ellipse that falls inside
			// it.
			this.label.PieBounds = new Rectangle(0, -width / 2, width, height);
			this.label.Text = text;
			this.label.FillColor = (labelColor ?? this.defaultLabelColor);
			// The icon sits 2*margin = 10 from the top with a height of height/2 - 20, so a
			// 100-high tile gives a 30-high icon.
			this.icon = new PictureBox
			{
				SizeMode = PictureBoxSizeMode.Zoom,
				Width = width,
				Top = 2 * this.margin,
				Height = height / 2 - 4 * this.margin,
				BackColor = Color.Transparent
			};
			this.LabelColor = (labelColor ?? this.defaultLabelColor);
			this.PanelColor = (panelColor ?? this.defaultPanelColor);
			if (image != null)
			{
				this.icon.Image = image;
			}
			this.panel.Controls.Add(this.icon);
			this.panel.Controls.Add(this.label);
			this.panel.MouseEnter += this.OnMouseEnter;
			this.panel.MouseLeave += this.OnMouseLeave;
			this.label.MouseLeave += this.OnMouseLeave;
			this.label.MouseEnter += this.OnMouseEnter;
			this.icon.MouseLeave += this.OnMouseLeave;
			this.icon.MouseEnter += this.OnMouseEnter;
			this.panel.VisibleChanged += this.OnPanelVisibleChanged;
			this.AddClickHandler(onClick);
		}

		private void OnPanelVisibleChanged(object sender, EventArgs e)
		{
			if (!this.panel.Visible)
			{
				EventHandler eventHandler = this.LeaveHandler;
				if (eventHandler == null)
				{
					this.ApplyNormalColors();
					return;
				}
				eventHandler(sender, e);
			}
		}

		private void OnMouseLeave(object sender, EventArgs e)
		{
			Point point = this.panel.PointToClient(Cursor.Position);
			int pointX = point.X;
			int pointY = point.Y;
			// Moving from the panel onto its icon or label raises MouseLeave while the pointer is
			// still on the tile. Colors therefore reset only once the cursor, in panel
			// coordinates, is outside the panel, and the first two pixels at the top and left
			// count as outside.
			if (pointX < 2 || pointX >= this.panel.Width || pointY < 2 || pointY >= this.panel.Height)
			{
				EventHandler eventHandler = this.LeaveHandler;
				if (eventHandler == null)
				{
					this.ApplyNormalColors();
					return;
				}
				eventHandler(sender, e);
			}
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			EventHandler eventHandler = this.EnterHandler;
			if (eventHandler == null)
			{
				this.ApplyHoverColors();
				return;
			}
			eventHandler(sender, e);
		}

		private void ApplyNormalColors()
		{
			this.panel.FillColor = this.PanelColor;
			this.label.FillColor = this.LabelColor;
		}

		private void ApplyHoverColors()
		{
			// Darkens by 10 percent without changing PanelColor and LabelColor, which
			// ApplyNormalColors later restores.
			this.panel.FillColor = ControlPaint.Dark(this.PanelColor, 0.1f);
			this.label.FillColor = ControlPaint.Dark(this.LabelColor, 0.1f);
		}

		public void AddClickHandler(EventHandler handler)
		{
			// Null is ignored. Each call adds another subscription on all three controls, so a
			// handler added twice runs twice per click.
			if (handler == null)
			{
				return;
			}
			this.panel.Click += handler;
			this.label.Click += handler;
			this.icon.Click += handler;
		}
	}
}
