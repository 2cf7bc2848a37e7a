/*
 * Draws an input field with a coloured label strip. The left splitPercent of the width is filled
 * with the accent colour and shows the control's Text, and the rest is a white area hosting an
 * inner control, which is a borderless PlainTextBox unless one is passed in. Every paint first
 * lays out the inner control (position, width and font), so size changes take effect on the next
 * paint. LabeledDivider draws a horizontal line through its centre, broken around centred text
 * when Text is set.
 */
#region Usings
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Navigation;
using Dialogs;
using static App.StringTable;
#endregion



namespace App.Controls
{
    class SplitToggleControl : Control
    {
        #region Fields
        Control innerControl;
        int splitPercent = 30;
        int cornerRadius = 4;
        int textInset = 4;
        Color accentColor = ColorTranslator.FromHtml(GetString26());
        bool isActive;
        #endregion

        #region Properties
        public bool IsActive()
        {
            return isActive;
        }
        /// <summary>
        /// Like every setter except CornerRadius, this only stores the value and waits for the next
        /// paint.
        /// </summary>
        public void IsActive(bool value)
        {
            isActive = value;
        }
        public int TextInset()
        {
            return textInset;
        }
        public void TextInset(int value)
        {
            textInset = value;
        }
        public Color AccentColor()
        {
            return accentColor;
        }
        public void AccentColor(Color value)
        {
            accentColor = value;
        }
        public int SplitPercent()
        {
            return splitPercent;
        }
        public void SplitPercent(int value)
        {
            splitPercent = value;
        }
        public int CornerRadius()
        {
            return cornerRadius;
        }
        public void CornerRadius(int value)
        {
            cornerRadius = value;
            Redraw();
        }
        public Control InnerControl()
        {
            return innerControl;
        }
        /// <summary>
        /// Reads and writes the inner control's text, not this control's Text, which is what the
        /// strip draws.
        /// </summary>
        public string Label()
        {
            return innerControl.Text;
        }
        public void Label(string value)
        {
            innerControl.Text = value;
        }
        #endregion

        #region Methods
        public SplitToggleControl(Control control = null)
        {
            if (control == null)
            {
                // Width 20 is only a starting value; DrawInputSection resets it on every paint.
                control = new PlainTextBox() { Font = Font, Width = 20, BorderStyle = BorderStyle.None };
            }
            innerControl = control;
            this.Controls.Add(innerControl);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            Render(e.Graphics);
        }
        void Redraw()
        {
            // Draws at once through a new Graphics outside the paint cycle, then disposes it.
            Graphics graphics = this.CreateGraphics();
            Render(graphics);
            graphics.Dispose();
        }
        void Render(Graphics graphics)
        {
            DrawLabelSection(graphics);
            DrawInputSection(graphics);
        }
        void DrawLabelSection(Graphics graphics)
        {
            // Integer arithmetic: Width 200 at 30 percent gives a 60-pixel strip.
            int labelWidth = this.Width * splitPercent / 100;
            Rectangle bounds = new Rectangle(0, 0, labelWidth - 1, this.Height - 1);
            GraphicsPath path = ImageExtensions.CreateRoundedRectPath(bounds, cornerRadius, true, false, false, true);
            SolidBrush brush = new SolidBrush(accentColor);
            graphics.FillPath(brush, path);
            Rectangle textBounds = new Rectangle(textInset, 0, labelWidth - textInset, Height - 1);
            if (this.Text.Length > 0)
            {
                TextRenderer.DrawText(graphics, this.Text, this.Font, textBounds, this.ForeColor, Color.Transparent, TextFormatFlags.VerticalCenter);
            }
            brush.Dispose();
            path.Dispose();
        }
        void DrawInputSection(Graphics graphics)
        {
            // Uses the same split as the label, so Width 200 at 30 percent gives inputWidth 140
            // starting at x 60.
            int inputWidth = this.Width - (this.Width * splitPercent / 100);
            int inputLeft = this.Width - inputWidth;
            innerControl.Top = (this.Height - innerControl.Height) / 2;
            // When active the corner radius is the side margin; when inactive the vertical gap is
            // reused, so the inner control is inset equally. For example, Height 24 and an inner
            // height of 20 give Top 2, and when inactive a margin of 2, a width of 136 and a Left
            // of 62.
            int margin = isActive ? cornerRadius : innerControl.Top;
            innerControl.Width = inputWidth - 2 * margin;
            innerControl.Font = Font;
            innerControl.Left = inputLeft + margin;
            // The two middle corner flags follow isActive, so the input area's rounding changes
            // with the active state.
            GraphicsPath path = ImageExtensions.CreateRoundedRectPath(new Rectangle(inputLeft, 0, inputWidth, Height - 1), cornerRadius, false, isActive, isActive, false);
            SolidBrush brush = new SolidBrush(Color.White);
            graphics.FillPath(brush, path);
            brush.Dispose();
            path.Dispose();
        }
        #endregion
    }

    public class LabeledDivider : Control
    {
        Color lineColor = ColorTranslator.FromHtml(DefaultDividerColor());
        int textGap = 4;
        int lineThickness = 1;
        public Color LineColor()
        {
            return lineColor;
        }
        public void LineColor(Color value)
        {
            lineColor = value;
        }
        public int TextGap()
        {
            return textGap;
        }
        public void TextGap(int value)
        {
            textGap = value;
        }
        public int LineThickness()
        {
            return lineThickness;
        }
        public void LineThickness(int value)
        {
            lineThickness = value;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            ButtonRenderer.DrawParentBackground(graphics, this.ClientRectangle, this);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            DrawDivider(graphics);
        }
        void DrawDivider(Graphics graphics)
        {
            // Thickness is capped at the control's height, and the line is centred vertically.
            int thickness = Math.Min(lineThickness, Height);
            int lineY = (this.Height - thickness) / 2;
            Pen pen = new Pen(new SolidBrush(lineColor), thickness);
            // With no text, a single line spans the full width.
            if (this.Text.Length == 0)
            {
                graphics.DrawLine(pen, 0, lineY, this.Width, lineY);
                return;
            }
            Size textSize = TextRenderer.MeasureText(this.Text, this.Font);
            int textWidth = textSize.Width;
            // Leaves textGap on each side of the centred text: Width 200, a 40-pixel text and a
            // gap of 4 give a left line ending at 76 and a right line starting at 124.
            int rightStart = this.Width / 2 + textWidth / 2 + textGap;
            int leftEnd = this.Width / 2 - textWidth / 2 - textGap;
            graphics.DrawLine(pen, 0, lineY, leftEnd, lineY);
            graphics.DrawLine(pen, rightStart, lineY, this.Width, lineY);
            TextRenderer.DrawText(graphics,this.Text, this.Font, this.ClientRectangle, this.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }
    }
}
