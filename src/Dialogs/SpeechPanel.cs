/*
 * Paints a FlowLayoutPanel as a speech bubble: a rounded body in the fill color with a triangular
 * tail at its top-left or top-right corner. The padding is derived from the tail width and corner
 * radius so child controls flow inside the body, clear of the tail and corners, and the setters
 * that change either value or the tail side recompute it. OnPaint draws only the bubble.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using App.Controls;

namespace Dialogs
{
    internal class SpeechPanel : FlowLayoutPanel
    {
        #region 字段相关定义

        private int cornerRadius = 10;
        private int tailWidth = 20;
        private int tailHeight = 20;
        private bool omitTailFill = false;

        #endregion

        #region 属性相关定义

        private Color fillColor = Color.LightGray;
        private bool tailOnLeft = true;

        public int CornerRadius
        {
            get
            {
                return cornerRadius;
            }
            set
            {
                cornerRadius = value;
                UpdatePadding();
            }
        }

        public int TailWidth
        {
            get
            {
                return tailWidth;
            }
            set
            {
                tailWidth = value;
                UpdatePadding();
            }
        }

        /// <summary>
        /// Tail height plays no part in the padding, so this setter leaves it alone.
        /// </summary>
        public int TailHeight
        {
            get
            {
                return tailHeight;
            }
            set
            {
                tailHeight = value;
            }
        }

        public Color FillColor
        {
            get
            {
                return fillColor;
            }
            set
            {
                fillColor = value;
            }
        }

        public bool TailOnLeft
        {
            get
            {
                return tailOnLeft;
            }
            set
            {
                tailOnLeft = value;
                UpdatePadding();
            }
        }

        public bool OmitTailFill
        {
            get
            {
                return omitTailFill;
            }
            set
            {
                omitTailFill = value;
            }
        }
        #endregion

        public SpeechPanel() : base()
        {
            // The minimum size comes from the default tail size, 80 by 40, and later tail changes
            // do not update it.
            this.MinimumSize = new Size(4 * tailWidth, 2 * tailHeight);

            UpdatePadding();
        }

        protected override void OnControlAdded(ControlEventArgs x)
        {
            base.OnControlAdded(x);
        }

        protected override void OnPaint(PaintEventArgs x)
        {
            DrawBubble(x.Graphics);
        }

        private void DrawBubble(Graphics x)
        {
            SolidBrush sColor = new SolidBrush(fillColor);
            if (tailOnLeft)
            {
                // The tail's top edge spans the first tailWidth pixels and its vertical edge lies
                // along the body's left side, so its point is at the top-left corner.
                Point[] points = new Point[3];
                points[0] = new Point(0, 0);
                points[1] = new Point(tailWidth, 0);
                points[2] = new Point(tailWidth, tailHeight);

                // The body starts at tailWidth and fills the rest of the client area, less one
                // pixel so it stays inside.
                GraphicsPath graphicsPath =
                    ImageExtensions.CreateRoundedRectPath(new Rectangle(
                        tailWidth, 0,
                        this.ClientRectangle.Width - tailWidth - 1,
                        this.ClientRectangle.Height - 1), cornerRadius,
                        false, true, true, true);
                x.FillPath(sColor, graphicsPath);
                // With OmitTailFill set, only the body is filled.
                if (!omitTailFill)
                {
                    x.FillPolygon(sColor, points);
                }
                graphicsPath.Dispose();
            }
            else
            {
                // Mirror of the left case: the triangle sits in the last tailWidth pixels with its
                // point at the top-right corner, and the body takes the remaining width.
                Point[] points =
                {
                    new Point(this.ClientRectangle.Width - tailWidth - 1, 0),
                    new Point(this.ClientRectangle.Width - 1, 0),
                    new Point(this.ClientRectangle.Width - tailWidth - 1, tailHeight)
                };
                GraphicsPath graphicsPath = ImageExtensions.CreateRoundedRectPath(new Rectangle(
                    0, 0,
                    this.ClientRectangle.Width - tailWidth - 1,
                    this.ClientRectangle.Height - 1), cornerRadius,
                    true, false, true, true);
                x.FillPath(sColor, graphicsPath);
                if (!omitTailFill)
                {
                    x.FillPolygon(sColor, points);
                }
                graphicsPath.Dispose();
            }
            sColor.Dispose();
        }

        private void UpdatePadding()
        {
            if (tailOnLeft)
            {
                // Example with tailWidth 20 and cornerRadius 10: padding is 30 on the tail side
                // and 10 on the others.
                this.Padding = new Padding(tailWidth + cornerRadius, cornerRadius, cornerRadius, cornerRadius);
            }
            else
            {
                this.Padding = new Padding(cornerRadius, cornerRadius, tailWidth + cornerRadius, cornerRadius);
            }
        }
    }
}
