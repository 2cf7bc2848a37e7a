/*
 * Draws a progress indicator on a Panel, either a straight thermometer bar or a ring, and then
 * draws the control's Text over it, optionally outlined. Progress is (Value - Minimum) / (Maximum
 * - Minimum) in float arithmetic, so equal bounds give a non-finite result rather than an
 * exception; the result places the bar end or sets the ring's sweep. The bar runs left to right
 * when the control is at least as wide as it is tall, and bottom to top otherwise. Value, resize
 * and text changes trigger a repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Controls
{
    public class ProgressBar2 : Panel
    {
        public enum ProgressBarShape { THERMOMETER, RING }
        private ProgressBarShape shape;
        private int maximum = 100;
        private int minimum;
        private int progressValue;
        private LineCap startCap = LineCap.RoundAnchor;
        private LineCap endCap = LineCap.Round;
        private Color trackColor = ColorTranslator.FromHtml(StringTable.GetString184());
        private Color progressColor = ColorTranslator.FromHtml(StringTable.GetString185());
        private int margin = 1;
        private int outlineWidth = 2;
        private int arcSize = 20;
        private int needleWidth = 5;
        private int barThickness;
        private bool showNeedle = true;
        /// <summary>
        /// Apart from Value, these setters do not call Invalidate, so a new value shows only after the next repaint,
        /// for example on a resize or text change.
        /// </summary>
        public int Maximum { get => maximum; set => maximum = value; }
        public int Minimum { get => minimum; set => minimum = value; }
        public int Value { get => progressValue; set { progressValue = value; Invalidate(); } }
        public LineCap StartCap { get => startCap; set => startCap = value; }
        public LineCap EndCap { get => endCap; set => endCap = value; }
        public Color TrackColor { get => trackColor; set => trackColor = value; }
        public Color ProgressColor { get => progressColor; set => progressColor = value; }
        public int BarThickness { get => barThickness; set => barThickness = value; }
        public int OutlineWidth { get => outlineWidth; set => outlineWidth = value; }
        public new int Margin { get => margin; set => margin = value; }
        public bool IsVertical { get => Height > Width; }
        public bool IsHorizontal { get => Height <= Width; }
        public int ArcSize { get => arcSize; set => arcSize = value; }
        public int NeedleWidth { get => needleWidth; set => needleWidth = value; }
        public ProgressBarShape Shape { get => shape; set => shape = value; }
        public bool ShowNeedle { get => showNeedle; set => showNeedle = value; }

        /// <summary>
        /// An anchor start cap makes the thermometer start a full track thickness in instead of
        /// half, and either anchor cap shrinks the ring's box.
        /// </summary>
        private bool HasStartAnchor() =>
            startCap.Equals(LineCap.ArrowAnchor)
            || startCap.Equals(LineCap.DiamondAnchor)
            || startCap.Equals(LineCap.RoundAnchor)
            || startCap.Equals(LineCap.SquareAnchor);
        private bool HasEndAnchor() =>
            endCap.Equals(LineCap.ArrowAnchor)
            || endCap.Equals(LineCap.DiamondAnchor)
            || endCap.Equals(LineCap.RoundAnchor)
            || endCap.Equals(LineCap.SquareAnchor);

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Invalidate();
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            if (shape.Equals(ProgressBarShape.THERMOMETER)) DrawThermometer(e.Graphics, ClientRectangle);
            else DrawRing(e.Graphics, ClientRectangle);
            DrawLabel(e.Graphics, ClientRectangle);
        }
        // draw text in ring
        private void DrawLabel(Graphics gr, Rectangle rc)
        {
            if (Text.Length == 0) return;
            FontFamily ff = Font.FontFamily;
            FontStyle fs = Font.Style;
            // AddString expects pixels, so points are scaled by DPI: 9 points at 96 DPI give 12.
            float fSize = gr.DpiY * Font.Size / 72.0f;   // derive logical font metrics from it's value / DPI (on this machine) thus it's unit free
            StringFormat sf = new StringFormat();
            int penWidth = outlineWidth;
            SizeF szText = gr.MeasureString(Text, Font);
            int tx = (rc.Width - ((int)szText.Width)) / 2;
            int ty = (rc.Height - ((int)szText.Height)) / 2;
            // An OutlineWidth of 0 draws plain centered text. Otherwise the text becomes a path
            // placed by MeasureString, stroked with a TrackColor pen of that width and then filled
            // with ForeColor, so the fill hides the stroke's inner half.
            if (outlineWidth == 0)
            {
                TextRenderer.DrawText(gr, Text, Font, rc, ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                return;
            }
            GraphicsPath gp = new GraphicsPath();
            gp.AddString(Text, ff, (int)fs, fSize, new Point(tx, ty), sf);
            Pen pen = new Pen(trackColor, penWidth);
            gr.DrawPath(pen, gp);
            SolidBrush brush = new SolidBrush(ForeColor);
            gr.FillPath(brush, gp);
            gp.Dispose();
            pen.Dispose();
            brush.Dispose();
        }
        // draw progress ring
        private void DrawRing(Graphics gr, Rectangle rc)
        {
            float inset = 0;
            // ArcSize is halved in integer arithmetic: ArcSize 20 with BarThickness 0 insets 10 on
            // each side.
            if (HasStartAnchor() || HasEndAnchor()) inset = arcSize / 2 - 2 * barThickness;
            float boxW = rc.Width - 2 * margin - 2 * inset;//modified box of outer circle
            float boxH = rc.Height - 2 * margin - 2 * inset;//modified box of outer circle
            float outer = Math.Min(boxW, boxH);
            float inner = outer - 2 * barThickness;
            float arcW = outer / 2;
            float arcW1 = inner / 2;
            // Pen widths are ArcSize capped at the radius, with the progress pen 2 * BarThickness
            // narrower.
            float maxW = Math.Min(arcSize, arcW);
            float maxW1 = maxW - 2 * barThickness;
            float cx = rc.Width / 2f;
            float cy = rc.Height / 2f;
            float angle = 360f * (progressValue - minimum) / (maximum - minimum);
            // Rectangles are inset by half the pen width because a pen straddles its path, which
            // puts the stroke's outer edge on the diameter. For a 120 by 120 control with margin
            // 1, default caps and BarThickness 0: outer 98, pen 20, rectangle from 21 with side
            // 78.
            PointF pen1 = new PointF(cx - arcW + maxW / 2, cy - arcW + maxW / 2);//accurate for rounded Pen
            PointF pen2 = new PointF(cx - arcW1 + maxW1 / 2, cy - arcW1 + maxW1 / 2);//accurate for rounded Pen
            SizeF size1 = new SizeF(outer - maxW, outer - maxW);//accurate for rounded Pen
            SizeF size2 = new SizeF(inner - maxW1, inner - maxW1);//accurate for rounded Pen
            RectangleF rec1 = new RectangleF(pen1, size1);
            RectangleF rec2 = new RectangleF(pen2, size2);
            Pen p1 = new Pen(new SolidBrush(trackColor), maxW);
            p1.SetLineCap(startCap, endCap, DashCap.Round);
            Pen p2 = new Pen(new SolidBrush(progressColor), maxW1);
            p2.SetLineCap(startCap, endCap, DashCap.Round);

            // The track is a full circle. Progress starts at -90, the top, and sweeps clockwise:
            // Value 25 of 0 to 100 gives 90 degrees.
            gr.DrawArc(p1, rec1, 0, 360);
            gr.DrawArc(p2, rec2, -90, angle);
            if (showNeedle)
            {
                // The needle uses the same angle measured clockwise from the top, so at 90 it
                // points right to the arc's end; its length is the inner radius.
                float x = cx + arcW1 * (float)Math.Sin(angle / 180f * Math.PI);
                float y = cy - arcW1 * (float)Math.Cos(angle / 180f * Math.PI);
                gr.DrawLine(new Pen(new SolidBrush(progressColor), needleWidth), cx, cy, x, y);
            }
            p1.Dispose();
            p2.Dispose();
        }
        // draw progress thermometer
        private void DrawThermometer(Graphics gr, Rectangle rc)
        {
            int w = rc.Width - 2 * margin;
            int h = rc.Height - 2 * margin;
            float thick = 0, thin = 0, x1 = 0, x2 = 0, y1 = 0, y2 = 0, pos = 0, limit = 0, edge = 0, edgeAdd = 0, eAdd = 0;
            RectangleF rec = new RectangleF();
            if (IsHorizontal)
            {
                // The track pen is half the inner height wide (integer halving) and runs along the
                // middle row, with the progress pen 2 * BarThickness thinner. Ends move in by a
                // full thickness for anchor caps, by half otherwise, and not at all for a flat end
                // cap.
                thick = h / 2;
                thin = thick - 2 * barThickness;
                if (HasStartAnchor()) x1 = margin + thick;
                else x1 = margin + thick / 2;
                if (HasEndAnchor()) x2 = rc.Width - margin - thick;
                else if (endCap == LineCap.Flat) x2 = rc.Width - margin;
                else x2 = rc.Width - margin - thick / 2;
                y1 = rc.Height / 2;
                y2 = y1;
                limit = x1 + thin;
                // For 200 by 40, margin 1, default caps, BarThickness 0, and Value 50 of 0 to 100:
                // thick 19, x1 20, x2 189.5, pos 104.75.
                pos = x1 + (x2 - x1) * (progressValue - minimum) / (maximum - minimum);
                // With BarThickness 0, rec is the start disc centered on x1 and cos(ej) = 1 - 2 *
                // (pos - x1) / thin. The segment cut from the disc's left side therefore grows
                // from nothing at x1, through a half disc at thin / 2, to the full disc at limit.
                edge = margin + 2 * barThickness + 2 * (pos - x1);
                rec = new RectangleF(margin + 2 * barThickness, margin + 2 * barThickness, 2 * thin, 2 * thin);
                float ej = (float)(Math.Acos((x1 - edge) / thin) / System.Math.PI * 180);
                edgeAdd = 180 - ej; eAdd = 2 * ej;
            }
            else
            {
                // Vertical mirrors this from the bottom: pos falls as Value rises, and the segment
                // is centered at 90 degrees, straight down on screen.
                thick = w / 2;
                thin = thick - 2 * barThickness;
                if (HasStartAnchor()) y1 = rc.Height - margin - thick;
                else y1 = rc.Height - margin - thick / 2;
                if (HasEndAnchor()) y2 = margin + thick;
                else if (endCap == LineCap.Flat) y2 = margin;
                else y2 = margin + thick / 2;
                x1 = rc.Width / 2;
                x2 = x1;
                limit = y1 - thin;
                pos = y1 + (y2 - y1) * (progressValue - minimum) / (maximum - minimum);
                edge = y1 + thin + 2 * (pos - y1);
                rec = new RectangleF(margin + 2 * barThickness, y1 - thin, 2 * thin, 2 * thin);
                float ej = (float)(Math.Acos((edge - y1) / thin) / System.Math.PI * 180);
                edgeAdd = 90 - ej; eAdd = 2 * ej;
            }
            Pen pen1 = new Pen(new SolidBrush(trackColor), thick);
            pen1.SetLineCap(startCap, endCap, DashCap.Round);
            Pen pen2 = new Pen(new SolidBrush(progressColor), thin);
            pen2.SetLineCap(startCap, endCap, DashCap.Round);

            gr.DrawLine(pen1, x1, y1, x2, y2);
            if (pos > 0)
            {
                // While pos is still within thin of the start under a RoundAnchor start cap, the
                // filled segment replaces the progress line.
                if (startCap == LineCap.RoundAnchor && ((IsHorizontal && pos < limit) || (IsVertical && pos > limit)))
                {
                    GraphicsPath ep = new GraphicsPath();
                    ep.AddArc(rec, edgeAdd, eAdd);
                    ep.CloseFigure();
                    gr.FillPath(new SolidBrush(progressColor), ep);
                }
                else if (IsHorizontal) gr.DrawLine(pen2, x1, y1, pos, y2);
                else gr.DrawLine(pen2, x1, y1, x2, pos);
            }
            pen1.Dispose(); pen2.Dispose();
        }
    }
}
