/*
 * Draws a rectangle split by its two diagonals into four colored triangles, above a bar and a
 * strip with two corner circles, and tracks which triangle the pointer is over. WheelCanvas holds
 * the geometry, colors and labels, and paints itself either directly or through a bitmap placed at
 * its Left and Top. WheelPanel wraps one canvas and keeps the base colors. It tests points against
 * the same diagonals and darkens the hovered triangle by handing the canvas a modified copy of the
 * colors. Incoming points are in the host's coordinates and are shifted by the panel's left and
 * top before any section test.
 */
using Admissions;
using App;

namespace Chat
{
    using System.Drawing;
    using System.Windows.Forms;

    internal class WheelPanel
    {

        public WheelCanvas canvas;
        public Control host;
        private int left;
        private int top;
        private int width;
        private int height;
        private bool hovering;
        /// <summary>
        /// These are the base colors without hover darkening. After construction this is the very
        /// array the canvas holds, until RotateSections replaces it.
        /// </summary>
        private Color[] sectionColors;

        /// <summary>
        /// These fields describe the two diagonals of the playable area as y = m·x + n in local
        /// coordinates, with y growing downward. The first diagonal runs from the top-left corner
        /// to the bottom-right, the second from the bottom-left to the top-right.
        /// </summary>
        private double diagonalSlope;
        private double antiDiagonalSlope;
        private double diagonalOffset;
        private double antiDiagonalOffset;

        /// <summary>
        /// The section index runs from 0 to 3 in canvas color order: 0 is the left-edge triangle, 1
        /// the top, 2 the right and 3 the bottom. It keeps its last value while the pointer is
        /// outside.
        /// </summary>
        private int hoveredSection;
        public int GetHoveredSection() { return this.hoveredSection; }
        public int GetWidth() { return this.width; }
        public int GetHeight() { return this.height; }
        public int GetLeft() { return this.left; }
        public int GetTop() { return this.top; }
        public Point GetLocation() { return new Point(this.left, this.top); }
        public Size GetSize() { return new Size(this.width, this.height); }

        // Constructor
        public WheelPanel(Control control, int width, int height, int radius, int labelHeight, int x, int y)
        {
            this.host = control;

            this.left = x;
            this.top = y;
            this.width = width;
            this.height = height;

            this.canvas = new WheelCanvas
            {
                Width = width,
                Height = height,
                Left = x,
                Top = y,
                ForeColor = Color.White,
                Font = FontSet.MediumBoldFont
            };
            // Padding and bar height are set before InitializeLines, because the playable height
            // used for the slopes depends on both.
            this.canvas.SetEdgePadding(radius / 2);
            this.canvas.SetBarHeight(labelHeight);

            this.sectionColors = canvas.GetSectionColors();
            this.InitializeLines();
        }

        private void InitializeLines()
        {
            // For example, a width of 200 and a playable height of 100 give slopes of 0.5 and -0.5
            // and offsets of 0 and 100.
            this.diagonalSlope = (double)canvas.GetPlayableHeight() / canvas.GetWidth();
            this.antiDiagonalSlope = -this.diagonalSlope;
            this.antiDiagonalOffset = canvas.GetPlayableHeight();
            this.diagonalOffset = 0;
        }

        // Draw method
        public void Draw(Graphics graphics)
        {
            canvas.DrawRendered(graphics);
        }

        // Tap method
        public bool ContainsPoint(Point point)
        {

            int x = point.X;
            int y = point.Y;

            x -= this.left;
            y -= this.top;

            // The bounds are strict and cover only the playable area, so points on its edges or
            // over the bar and corner strip count as outside.
            return x > 0 && x < this.canvas.GetWidth() && y > 0 && y < this.canvas.GetPlayableHeight();
        }



        public Point ToLocalPoint(Point point)
        {
            return new Point(point.X - this.left, point.Y - this.top);
        }

        public bool HandleHover(Point point)
        {
            this.hovering = ContainsPoint(point);
            if (!this.hovering)
            {
                // Leaving the area restores the undarkened colors on the canvas.
                canvas.SetSectionColors(sectionColors);
            }
            else
            {
                Point transformed = ToLocalPoint(point);
                UpdateHoveredSection(transformed);
            }
            return this.hovering;
        }

        public void UpdateHoveredSection(Point point)
        {
            bool overLine = this.IsAboveLine(this.diagonalSlope, this.diagonalOffset, point);
            bool underLine = this.IsAboveLine(this.antiDiagonalSlope, this.antiDiagonalOffset, point);
            // Traced with the 200 by 100 example: point (150, 40) lies above the first diagonal,
            // since 75 > 40, but not above the second, since 25 > 40 fails. That gives section 2,
            // the right-edge triangle.
            if (overLine)
            {
                if (underLine)
                {
                    hoveredSection = 1;
                }
                else
                {
                    hoveredSection = 2;
                }
            }
            else
            {
                if (underLine)
                {
                    hoveredSection = 0;
                }
                else
                {
                    hoveredSection = 3;
                }
            }

            // A copy is darkened so that the base colors, which the canvas may share, stay
            // unchanged and can be restored later.
            Color[] colors = this.CopyColors();
            colors[this.hoveredSection] = ControlPaint.Dark(colors[this.hoveredSection]);
            canvas.SetSectionColors(colors);
        }

        public void HoverAt(Point point)
        {
            // Unlike HandleHover, this makes no containment check, so points outside the area
            // still pick a section from the two line tests.
            Point transformed = ToLocalPoint(point);
            UpdateHoveredSection(transformed);
        }

        private Color[] CopyColors()
        {
            return new Color[] { sectionColors[0], sectionColors[1], sectionColors[2], sectionColors[3] };
        }

        private bool IsAboveLine(double m, double n, Point p)
        {
            // Screen y grows downward, so a point counts as above the line when its y is smaller
            // than the line's y at the same x.
            return (m * p.X + n) > p.Y;
        }

        public bool IsWithinBounds(Ticker ticker)
        {
            return (this.left - ticker.OffsetX) <= ticker.LabelWidth;
        }

        public void SetLabels(string[] keywordList)
        {
            this.canvas.SetSectionLabels(keywordList);
        }

        public void RotateSections()
        {
            // Colors shift by one place: triangle 0 takes the old index 1 color, and the old index
            // 0 color moves to triangle 3. Handing the base colors to the canvas also drops any
            // hover darkening.
            Color[] moveColor = new Color[] { sectionColors[1], sectionColors[2], sectionColors[3], sectionColors[0] };
            sectionColors = moveColor;
            canvas.SetSectionColors(sectionColors);
        }
    }

    /// <summary>
    /// Paints three bands from the top: the playable area with four sections, then a bar of
    /// barHeight, then a strip twice edgePadding tall that holds the corner circles.
    /// </summary>
    internal class WheelCanvas : Control
    {
        private int rotation = 0;
        public int GetWidth()
        {
            return this.Width;
        }
        public int GetPlayableHeight()
        {
            // For example, a height of 200 with a bar of 30 and padding of 10 leaves 150.
            return this.Height - this.barHeight - 2 * this.edgePadding;
        }
        public int GetEdgePadding()
        {
            return this.edgePadding;
        }
        public void SetEdgePadding(int value)
        {
            this.edgePadding = value;
            this.Invalidate();
        }
        public int GetBarHeight()
        {
            return this.barHeight;
        }
        public void SetBarHeight(int value)
        {
            this.barHeight = value;
            this.Invalidate();
        }
        public int GetCornerInset()
        {
            return this.cornerInset;
        }
        public void SetCornerInset(int value)
        {
            this.cornerInset = value;
            this.Invalidate();
        }
        public Color GetPrimaryCornerColor()
        {
            return this.primaryCornerColor;
        }
        public void SetPrimaryCornerColor(Color value)
        {
            this.primaryCornerColor = value;
            this.Invalidate();
        }
        public Color GetSecondaryCornerColor()
        {
            return this.secondaryCornerColor;
        }
        public void SetSecondaryCornerColor(Color value)
        {
            this.secondaryCornerColor = value;
            this.Invalidate();
        }
        public Color GetBarColor()
        {
            return this.barColor;
        }
        public void SetBarColor(Color value)
        {
            this.barColor = value;
            this.Invalidate();
        }
        public Color[] GetSectionColors()
        {
            return this.sectionColors;
        }
        public void SetSectionColors(Color[] value)
        {
            this.sectionColors = value;
            this.Invalidate();
        }
        public string[] GetSectionLabels()
        {
            return this.sectionLabels;
        }
        public void SetSectionLabels(string[] value)
        {
            // Unlike the other setters this does not invalidate, so new labels show only at the
            // next repaint or render.
            this.sectionLabels = value;
        }
        private int edgePadding = 10;
        private int cornerInset = 10;
        private int barHeight = 30;

        private Color primaryCornerColor = ColorTranslator.FromHtml(StringTable.GetString26());
        private Color secondaryCornerColor = ColorTranslator.FromHtml(StringTable.GetCornerInnerColor());
        private Color barColor = ColorTranslator.FromHtml(StringTable.GetString185());

        /// <summary>
        /// Colors and labels start from StringTable entries, and the color strings are parsed as
        /// HTML color notation.
        /// </summary>
        private Color[] sectionColors = new Color[] { ColorTranslator.FromHtml(StringTable.GetSectionColor1()), ColorTranslator.FromHtml(StringTable.GetSectionColor2()), ColorTranslator.FromHtml(StringTable.GetSectionColor3()), ColorTranslator.FromHtml(StringTable.GetSectionColor4()) };
        private string[] sectionLabels = new string[] { StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3() };

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.OnPaint(e.Graphics);
        }
        private void DrawCorners(Graphics gr)
        {
            int diameter = 2 * this.edgePadding;
            // The outer circle is twice the padding wide. The inner circle is offset by half the
            // padding and twice that offset wide. With padding 10 the outer circle is 20 wide and
            // the inner 10 wide at offset 5, so it is centered; with odd padding, integer division
            // leaves it slightly off center.
            int smallDiameter = this.edgePadding / 2;
            int sd = 2 * smallDiameter;

            SolidBrush colorBrush = new SolidBrush(this.primaryCornerColor);
            SolidBrush toneBrush = new SolidBrush(this.secondaryCornerColor);

            // Both outer circles sit in the bottom strip, cornerInset in from the left and right
            // edges.
            Rectangle pointZeroRec = new Rectangle(this.cornerInset, this.Height - diameter, diameter, diameter);
            Rectangle pointOneRec = new Rectangle(this.Width - this.cornerInset - diameter, this.Height - diameter, diameter, diameter);

            Rectangle smallZeroRec = new Rectangle(this.cornerInset + smallDiameter, this.Height - diameter + smallDiameter, sd, sd);
            Rectangle smallOneRec = new Rectangle(this.Width - this.cornerInset - diameter + smallDiameter, this.Height - diameter + smallDiameter, sd, sd);

            gr.FillEllipse(colorBrush, pointZeroRec);
            gr.FillEllipse(toneBrush, smallZeroRec);

            gr.FillEllipse(colorBrush, pointOneRec);
            gr.FillEllipse(toneBrush, smallOneRec);

            colorBrush.Dispose();
            toneBrush.Dispose();
        }

        private void DrawBar(Graphics gr)
        {
            int diameter = 2 * this.edgePadding;

            SolidBrush speedBrush = new SolidBrush(this.barColor);

            // The bar sits directly above the bottom strip of height 2 * edgePadding.
            Rectangle speedRec = new Rectangle(0, this.Height - diameter - this.barHeight, this.Width, this.barHeight);

            gr.FillRectangle(speedBrush, speedRec);

            speedBrush.Dispose();
        }

        private void DrawSections(Graphics gr)
        {
            int plxWidth = this.Width;
            int plxHeight = this.Height - this.barHeight - this.edgePadding * 2;

            Point zeroPoint = new Point(0, 0);
            Point onePoint = new Point(zeroPoint.X + plxWidth, zeroPoint.Y);
            Point twoPoint = new Point(onePoint.X, zeroPoint.Y + plxHeight);
            Point threePoint = new Point(zeroPoint.X, twoPoint.Y);
            Point centerPoint = new Point(zeroPoint.X + plxWidth / 2, zeroPoint.Y + plxHeight / 2);


            // Each triangle joins the center with one edge of the playable rectangle. topLine
            // fills the left-edge triangle, rightLine the top-edge one, bottomLine the right-edge
            // one and leftLine the bottom-edge one. That order matches the section numbers
            // WheelPanel computes.
            Point[] topLine = { zeroPoint, centerPoint, threePoint };
            Point[] rightLine = { zeroPoint, centerPoint, onePoint };
            Point[] bottomLine = { onePoint, centerPoint, twoPoint };
            Point[] leftLine = { twoPoint, centerPoint, threePoint };

            // Colors are picked with the rotation offset modulo 4, while the labels below keep
            // fixed indices.
            Color topColor = sectionColors[this.rotation];
            Color rightColor = sectionColors[(this.rotation + 1) % 4];
            Color bottomColor = sectionColors[(this.rotation + 2) % 4];
            Color leftColor = sectionColors[(this.rotation + 3) % 4];

            SolidBrush topBrush = new SolidBrush(topColor);
            SolidBrush rightBrush = new SolidBrush(rightColor);
            SolidBrush bottomBrush = new SolidBrush(bottomColor);
            SolidBrush leftBrush = new SolidBrush(leftColor);


            gr.FillPolygon(topBrush, topLine);
            gr.FillPolygon(rightBrush, rightLine);
            gr.FillPolygon(bottomBrush, bottomLine);
            gr.FillPolygon(leftBrush, leftLine);

            // Labels are drawn after all the fills so no triangle covers them. Each label sits on
            // a white disc a quarter of the width across.
            DrawLabel(gr, topLine, sectionLabels[0], plxWidth / 4);
            DrawLabel(gr, rightLine, sectionLabels[1], plxWidth / 4);
            DrawLabel(gr, bottomLine, sectionLabels[2], plxWidth / 4);
            DrawLabel(gr, leftLine, sectionLabels[3], plxWidth / 4);

            topBrush.Dispose();
            rightBrush.Dispose();
            bottomBrush.Dispose();
            leftBrush.Dispose();
        }

        private void OnPaint(Graphics gr)
        {
            this.DrawCorners(gr);
            this.DrawBar(gr);
            this.DrawSections(gr);
        }

        public Image RenderToImage()
        {

            // The caller owns the returned bitmap and must dispose it, as DrawRendered does.
            Bitmap bitmap = new Bitmap(this.Width, this.Height);
            Graphics graphics = Graphics.FromImage(bitmap);
            this.OnPaint(graphics);
            graphics.Dispose();
            return bitmap;
        }

        public void DrawRendered(Graphics graphics)
        {
            // A fresh bitmap is rendered on every call and drawn at the canvas's Left and Top.
            // WheelPanel sets those from its own x and y, so they are in the host's coordinates.
            Image image = this.RenderToImage();

            graphics.DrawImage(image, new Point(this.Left, this.Top));
            image.Dispose();
        }

        private Point GetCentroid(Point[] points)
        {
            int x = 0;
            int y = 0;
            foreach (Point point in points)
            {
                x += point.X;
                y += point.Y;
            }

            // This is the integer average of the vertices; for example, (0,0), (100,50) and
            // (0,100) give (33,50).
            x /= points.Length;
            y /= points.Length;

            return new Point(x, y);
        }


        private void DrawLabel(Graphics gr, Point[] points, string text, int diameter)
        {
            // An empty label draws neither the disc nor any text.
            if (text.Length == 0)
            {
                return;
            }

            int x = 0;
            int y = 0;
            Point middle = this.GetCentroid(points);
            x = middle.X;
            y = middle.Y;
            SizeF font = gr.MeasureString(text, this.Font);

            // Half the measured size is subtracted so the text is centered on the centroid.
            x -= (int)font.Width / 2;
            y -= (int)font.Height / 2;

            SolidBrush circleBrush = new SolidBrush(Color.White);
            gr.FillEllipse(circleBrush, new Rectangle(middle.X - diameter / 2, middle.Y - diameter / 2, diameter, diameter));

            SolidBrush textBrush = new SolidBrush(Color.Black);
            gr.DrawString(text, this.Font, textBrush, new PointF(x, y));


            textBrush.Dispose();
            circleBrush.Dispose();
        }
    }
}
