using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using SkiaSharp;

namespace AiChat
{
    /// <summary>
    /// Shows a DiagramPanel drawn to the control's size, with a row of tool buttons at the top
    /// right. The last button is the settings button, which raises SettingsClicked.
    /// </summary>
    internal class ChartControl : UserControl
    {
        private DiagramPanel graph = new DiagramPanel();

        private List<IconButton> buttons = new List<IconButton>();

        private ToolTip hoverTip = new ToolTip();

        private bool drawLabels;

        private bool hovering;

        private Point mouse;

        private PointF hoverPoint;

        public event Action SettingsClicked;

        /// <summary>
        /// Gives the tooltip text for a point in axis values; an empty text shows no tooltip.
        /// </summary>
        public Func<float, float, string> HoverText { get; set; }

        /// <summary>
        /// The last mouse position over the chart, in axis values.
        /// </summary>
        public PointF HoverPoint
        {
            get { return hoverPoint; }
        }

        public ChartControl()
        {
            DoubleBuffered = true;
            // The settings button's art is a blank placeholder.
            buttons.Add(new IconButton { OnClick = () => SettingsClicked?.Invoke() });
        }

        public DiagramPanel GetGraph()
        {
            return graph;
        }

        public List<IconButton> GetButtons()
        {
            return buttons;
        }

        /// <summary>
        /// The font of the chart title.
        /// </summary>
        public void SetLabelFont(Font font)
        {
            graph.Plot().SecondaryTypeface(SKTypeface.FromFamilyName(font.FontFamily.Name, font.Bold ? SKFontStyle.Bold : SKFontStyle.Normal));
            graph.Plot().SecondaryFontSize((int)font.Size);
            Redraw();
        }

        /// <summary>
        /// Whether the axis values under the mouse are written next to it.
        /// </summary>
        public void SetDrawLabels(bool value)
        {
            drawLabels = value;
        }

        public void Redraw()
        {
            LayoutButtons();
            Invalidate();
        }

        /// <summary>
        /// Draws the chart into a bitmap of the given width, keeping the control's proportions.
        /// </summary>
        public Bitmap CaptureImage(int width)
        {
            int height = Math.Max(1, width * Height / Math.Max(1, Width));
            using (SKBitmap bitmap = Render(width, height))
            {
                return bitmap.ToBitmap();
            }
        }

        /// <summary>
        /// Puts the two axis ranges on the clipboard as JSON, x first.
        /// </summary>
        public void SaveSizeToJson()
        {
            Clipboard.SetText(JsonConvert.SerializeObject(new List<string> { graph.StartHandle().GetRange().ToJson(), graph.EndHandle().GetRange().ToJson() }));
        }

        private SKBitmap Render(int width, int height)
        {
            SKRect area = graph.ApplyPlotLayout(width - Padding.Horizontal, height - Padding.Vertical, 0.8f);
            return graph.RenderBitmap(area, width, height, 1f);
        }

        /// <summary>
        /// Buttons sit right to left from the top right corner, the first in the list rightmost.
        /// </summary>
        private void LayoutButtons()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                Control icon = buttons[i].Icon();
                if (icon.Parent != this)
                {
                    Controls.Add(icon);
                }
                icon.Left = Width - (i + 1) * (IconButton.IconWidth + IconButton.IconSpacing);
                icon.Top = IconButton.IconSpacing;
            }
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                if (!buttons.Exists(button => button.Icon() == Controls[i]))
                {
                    Controls.RemoveAt(i);
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Redraw();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            using (SKBitmap bitmap = Render(Width, Height))
            using (Bitmap image = bitmap.ToBitmap())
            {
                e.Graphics.DrawImage(image, 0, 0);
            }
            if (drawLabels && hovering)
            {
                string text = NumberFormatter.Format(hoverPoint.X, 4) + ", " + NumberFormatter.Format(hoverPoint.Y, 4);
                using (Brush brush = new SolidBrush(ForeColor))
                {
                    e.Graphics.DrawString(text, Font, brush, mouse.X + 12, mouse.Y + 12);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            hovering = true;
            mouse = e.Location;
            hoverPoint = new PointF(graph.StartHandle().ToPosition(e.X), graph.EndHandle().ToPosition(e.Y));
            if (HoverText != null)
            {
                string text = HoverText(hoverPoint.X, hoverPoint.Y);
                if (!string.IsNullOrEmpty(text))
                {
                    hoverTip.Show(text, this, e.X + 12, e.Y + 12);
                }
            }
            if (drawLabels)
            {
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hovering = false;
            hoverTip.Hide(this);
            Invalidate();
        }
    }
}
