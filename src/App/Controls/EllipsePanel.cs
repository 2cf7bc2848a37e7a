using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>
    /// Panel painted as an ellipse, with an optional border, image and centred text.
    /// </summary>
    public class EllipsePanel : Panel
    {
        public Color FillColor
        {
            set
            {
                // Transparent is ignored and the previous fill is kept.
                if (value == Color.Transparent)
                {
                    return;
                }
                fillColor = value;
                this.Invalidate();
            }
            get
            {
                return fillColor;
            }
        }

        public Color BorderColor
        {
            set
            {
                borderColor = value;
                this.Invalidate();
            }
            get
            {
                return borderColor;
            }
        }

        /// <summary>
        /// The setter does not invalidate, so a new width appears only on the next repaint.
        /// </summary>
        public int StrokeWidth
        {
            set
            {
                strokeWidth = value;
            }
            get
            {
                return strokeWidth;
            }
        }

        private Color fillColor = Color.Gray;
        /// <summary>
        /// Color.Empty means no border is drawn.
        /// </summary>
        private Color borderColor = Color.Empty;
        private int strokeWidth = 2;

        private Image image;

        public EllipsePanel(Color? color = null)
        {
            // UserPaint with double buffering paints everything in OnPaint, and ResizeRedraw
            // repaints the panel whenever it is resized.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // A null argument keeps the default gray. Passing Transparent also leaves gray,
            // because the setter ignores it.
            Color initialColor = color ?? fillColor;
            FillColor = initialColor;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            PaintEllipse(e.Graphics);
        }

        private void PaintEllipse(Graphics g)
        {
            SolidBrush solidBrush = new SolidBrush(fillColor);
            // Subtracting 1 keeps the right and bottom edges inside the client area; for example,
            // a 100x50 panel gives a 99x49 rectangle.
            Rectangle r = new Rectangle(new System.Drawing.Point(0, 0), new System.Drawing.Size(this.Width - 1, Height - 1));

            g.FillEllipse(solidBrush, r);
            solidBrush.Dispose();

            if (borderColor != Color.Empty)
            {
                // Inset alignment draws the stroke inside r, so the border is not clipped at the
                // panel edge.
                Pen pen = new Pen(borderColor, strokeWidth)
                {
                    Alignment = System.Drawing.Drawing2D.PenAlignment.Inset
                };
                g.DrawEllipse(pen, r);
                pen.Dispose();
            }

            if (image != null)
                ImageExtensions.DrawImageFitted(g, image, r);

            // Text is drawn last, so it sits above the fill, border and image.
            if (this.Text.Length > 0)
                TextRenderer.DrawText(g, this.Text, this.Font, r, ForeColor, Color.Transparent, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }
    }
}
