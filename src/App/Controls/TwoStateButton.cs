/*
 * Paints a checkbox as a pill-shaped toggle. The track is filled with the checked or unchecked
 * colour, a round knob sits at the left when unchecked and at the right when checked, and the
 * state's text appears on the side away from the knob. Drawing happens in OnPaint and also right
 * after each Checked change, through a Graphics created on the spot. The colour and text setters
 * only store values until the next paint.
 */
#region Usings
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Navigation;
using static App.StringTable;
#endregion



namespace App.Controls
{
    class TwoStateButton : CheckBox
    {
        #region Fields
        Color uncheckedColor = ColorTranslator.FromHtml(GetString26());
        Color checkedColor = ColorTranslator.FromHtml(GetString185());
        Color knobColor = ColorTranslator.FromHtml(DefaultKnobColor());
        string checkedText = DefaultCheckedText();
        string uncheckedText = DefaultUncheckedText();
        #endregion

        #region Properties
        public string CheckedText()
        {
            return checkedText;
        }
        public void CheckedText(string value)
        {
            checkedText = value;
        }
        public string UncheckedText()
        {
            return uncheckedText;
        }
        public void UncheckedText(string value)
        {
            uncheckedText = value;
        }
        public Color UncheckedColor()
        {
            return uncheckedColor;
        }
        public void UncheckedColor(Color value)
        {
            uncheckedColor = value;
        }
        public Color CheckedColor()
        {
            return checkedColor;
        }
        public void CheckedColor(Color value)
        {
            checkedColor = value;
        }
        public Color KnobColor()
        {
            return knobColor;
        }
        public void KnobColor(Color value)
        {
            knobColor = value;
        }
        #endregion

        #region Methods
        public TwoStateButton()
        {
            // Button appearance drops the standard check square, leaving only the custom drawing.
            this.Appearance = Appearance.Button;
            this.ForeColor = Color.White;
            this.Cursor = Cursors.Hand;
            Redraw();
        }
        protected override void OnCheckedChanged(System.EventArgs e)
        {
            base.OnCheckedChanged(e);
            Redraw();
        }
        void Redraw()
        {
            Graphics graphics = this.CreateGraphics();
            DrawToggle(graphics);
            graphics.Dispose();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The parent background is painted over the base drawing so that only the toggle
            // shows.
            CheckBoxRenderer.DrawParentBackground(e.Graphics, this.ClientRectangle, this);
            DrawToggle(e.Graphics);
        }
        void DrawToggle(Graphics graphics)
        {
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle bounds = new Rectangle(0, 0, this.Width - 1, this.Height);
            // A radius of half the height turns the track's ends into semicircles.
            int radius = this.Height / 2;
            GraphicsPath trackPath = ImageExtensions.CreateRoundedRectPath(bounds, radius, true, true, true, true);
            SolidBrush trackBrush = new SolidBrush(this.Checked ? checkedColor : uncheckedColor);
            graphics.FillPath(trackBrush, trackPath);
            int top = 3;
            int side = 3;
            // The knob is a circle Height minus 6 across, inset 3 pixels; with Width 60 and Height
            // 24 it is 18 across and sits at x 3 when unchecked and x 39 when checked.
            int knobSize = this.Height - 2 * top;
            int knobRadius = knobSize / 2;
            int knobLeft = this.Checked ? this.Width - side - knobSize : side;
            GraphicsPath knobPath = ImageExtensions.CreateRoundedRectPath(new Rectangle(knobLeft, top, knobSize, knobSize), knobRadius, true, true, true, true);
            SolidBrush knobBrush = new SolidBrush(knobColor);
            graphics.FillPath(knobBrush, knobPath);
            DrawLabel(graphics);
        }
        void DrawLabel(Graphics graphics)
        {
            string text = this.Checked ? checkedText : uncheckedText;
            if (text.Length == 0) return;
            // The inset is at most 6 and at most half the height. Checked text is left-aligned
            // from the inset and unchecked text right-aligned, so it sits opposite the knob and
            // ends in an ellipsis when it does not fit.
            int inset = Math.Min(6, this.Height / 2);
            Rectangle bounds = new Rectangle(this.Checked ? inset : 0, 0, this.ClientRectangle.Width-inset, this.ClientRectangle.Height);
            TextRenderer.DrawText(graphics,text, this.Font, bounds, this.ForeColor, Color.Transparent, (this.Checked ? TextFormatFlags.Left : TextFormatFlags.Right) | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis);
        }
        #endregion
    }
}
