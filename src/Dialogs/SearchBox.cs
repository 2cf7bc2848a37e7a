/*
 * Combines a rounded text input area on the left, hosting a borderless HintTextBox, with a button
 * area on the right that shows the control's Text and takes buttonPercent of the width. Mouse
 * handlers check whether the cursor is over the button part and switch its color between normal,
 * darker hover and press colors, and Click and MouseClick are raised only there. Drawing happens
 * both in OnPaint and immediately through Redraw on property or mouse changes, and each pass also
 * sizes and places the text box.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using App.Controls;

namespace Dialogs
{
    public class SearchBox : Control
    {
        #region 属性相关字段定义

        private int cornerRadius = 4;
        private Color inputBackColor = Color.White;
        private Color buttonColor = Color.DarkGray;
        private Color pressColor = Color.Orange;
        /// <summary>
        /// Share of the width in percent given to the button; with Width 200 the button is 60 wide
        /// and the input area 140.
        /// </summary>
        private int buttonPercent = 30;
        private int inputGap = 4;

        public int InputGap
        {
            get { return inputGap; }
            set
            {
                inputGap = value;
                Redraw();
            }
        }

        public Color PressColor
        {
            get
            {
                return pressColor;
            }

            set
            {
                pressColor = value;
                Redraw();
            }
        }

        public Color InputBackColor
        {
            get
            {
                return inputBackColor;
            }

            set
            {
                inputBackColor = value;
                Redraw();
            }

        }

        public Color ButtonColor
        {
            get
            {
                return buttonColor;
            }

            set
            {
                buttonColor = value;
                // The displayed color is reset too, so a new color shows at once and any hover or
                // press shade is dropped.
                currentButtonColor = buttonColor;
                Redraw();
            }

        }

        public int CornerRadius
        {
            get
            {
                return cornerRadius;
            }

            set
            {
                cornerRadius = value;
                Redraw();
            }
        }
        #endregion

        private bool isHovering;
        /// <summary>
        /// The color DrawButtonArea actually paints; hover and press handlers change it while
        /// buttonColor stays as set.
        /// </summary>
        private Color currentButtonColor = Color.DarkGray;

        private HintTextBox textInput;

        public SearchBox()
        {
            // The width and position set here are temporary; DrawInputArea recomputes them on
            // every draw.
            textInput = new HintTextBox() { Font = Font, Width = 20, BorderStyle = BorderStyle.None };
            Controls.Add(textInput);
        }

        public HintTextBox TextInput
        {
            get
            {
                return textInput;
            }
        }

        protected override void OnMouseEnter(EventArgs x)
        {
            base.OnMouseEnter(x);
            if (IsCursorOverButton())
            {
                currentButtonColor = ControlPaint.Dark(buttonColor, 0.1f);
                Redraw();
                isHovering = true;
            }
        }

        protected override void OnMouseLeave(EventArgs x)
        {
            base.OnMouseLeave(x);
            currentButtonColor = buttonColor;
            Redraw();
            isHovering = false;
        }

        protected override void OnMouseMove(MouseEventArgs x)
        {
            base.OnMouseMove(x);
            // Entering over the input area sets no hover, so mouse moves catch the first arrival
            // over the button; isHovering stops repeated redraws while there.
            if (!isHovering && IsCursorOverButton())
            {
                currentButtonColor = ControlPaint.Dark(buttonColor, 0.1f);
                Redraw();
                isHovering = true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs x)
        {
            base.OnMouseUp(x);
            if (IsCursorOverButton())
            {
                currentButtonColor = ControlPaint.Dark(buttonColor, 0.1f);
                Redraw();
            }
        }

        /// <summary>
        /// Without the base call no Click event is raised, so clicks on the input-area part of the
        /// control's own surface are ignored.
        /// </summary>
        protected override void OnClick(EventArgs x)
        {
            if (!IsCursorOverButton())
            {
                return;
            }
            base.OnClick(x);
        }

        protected override void OnMouseClick(MouseEventArgs x)
        {
            if (!IsCursorOverButton())
            {
                return;
            }
            base.OnMouseClick(x);
        }

        protected override void OnMouseDown(MouseEventArgs x)
        {
            base.OnMouseDown(x);
            // The color check skips a redraw when the press color is already showing.
            if (!currentButtonColor.Equals(pressColor) && IsCursorOverButton())
            {
                currentButtonColor = pressColor;
                Redraw();
            }
        }

        protected override void OnPaint(PaintEventArgs x)
        {
            base.OnPaint(x);
            x.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            x.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            DrawContent(x.Graphics);
        }

        /// <summary>
        /// Paints at once through a temporary Graphics instead of invalidating, so changes show
        /// before the next paint message.
        /// </summary>
        private void Redraw()
        {
            using (Graphics xGraph = CreateGraphics())
            {
                DrawContent(xGraph);
            }
        }

        private void DrawContent(Graphics x)
        {
            DrawInputArea(x);
            DrawButtonArea(x);
        }

        private void DrawInputArea(Graphics x)
        {
            // Integer arithmetic: with Width 201 the button gets 201*30/100 = 60 and the input
            // 141. The corner flags here are the opposite of those used for the button area.
            int textBoxWidth = Width - Width * buttonPercent / 100;
            GraphicsPath graphicsPath = ImageExtensions.CreateRoundedRectPath(new Rectangle(0, 0, textBoxWidth - 1, Height - 1),
                cornerRadius, true, false, false, true);
            SolidBrush sColor = new SolidBrush(inputBackColor);
            x.FillPath(sColor, graphicsPath);
            // The text box is inset by the larger of the gap and the corner radius; with both at 4
            // and an input width of 140 it sits at 4 and is 132 wide.
            int padding = Math.Max(inputGap, cornerRadius);
            textInput.Width = textBoxWidth - inputGap - padding;
            textInput.Font = Font;
            textInput.Left = padding;
            textInput.Top = (Height - textInput.Height) / 2;
            sColor.Dispose();
            graphicsPath.Dispose();
        }

        private void DrawButtonArea(Graphics x)
        {
            int buttonWidth = Width * buttonPercent / 100;
            int left = Width - buttonWidth;
            Rectangle rectangle = new Rectangle(left, 0, buttonWidth, Height);
            GraphicsPath graphicsPath = ImageExtensions.CreateRoundedRectPath(rectangle, cornerRadius,
                false, true, true, false);

            SolidBrush sColor = new SolidBrush(currentButtonColor);
            x.FillPath(sColor, graphicsPath);
            if (Text.Length > 0)
            {
                TextRenderer.DrawText(x, Text, Font,
                    rectangle, ForeColor, Color.Transparent,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            sColor.Dispose();
            graphicsPath.Dispose();
        }

        /// <summary>
        /// Uses the global cursor position converted to client coordinates, not event arguments,
        /// and tests only X, so any point at or right of the input width counts as over the button.
        /// </summary>
        private bool IsCursorOverButton()
        {
            int boxWidth = Width - Width * buttonPercent / 100;
            Point cursorPoint = PointToClient(Cursor.Position);
            return (cursorPoint.X >= boxWidth);
        }
    }
}
