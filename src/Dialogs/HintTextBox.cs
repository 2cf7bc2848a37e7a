/*
 * Paints a hint string in a chosen color over a TextBox whenever the box is empty. The hint is
 * drawn straight onto the window with CreateGraphics rather than in a paint handler, so anything
 * the base control repaints wipes it. Text, mouse-capture and property changes redraw it at once.
 * Focus, mouse enter or leave and visibility changes instead arm a 10 ms one-shot timer that
 * redraws it a moment later.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App;

namespace Dialogs
{
    public class HintTextBox : TextBox
    {
        #region 属性相关定义

        /// <summary>
        /// The default hint comes from the shared string table; setting HintText replaces it and
        /// redraws.
        /// </summary>
        private string hintText = StringTable.GetString3();
        private Color hintColor = Color.Gray;

        public string HintText
        {
            get
            {
                return hintText;
            }
            set
            {
                hintText = value;
                DrawHint();
            }
        }

        public Color HintColor
        {
            get
            {
                return hintColor;
            }

            set
            {
                hintColor = value;
                DrawHint();
            }
        }
        #endregion

        private Timer refreshTimer;

        public HintTextBox() : base()
        {
            // Starts disabled; each event that sets Enabled to true yields one tick, because the
            // tick handler switches the timer off again before drawing.
            refreshTimer = new Timer() { Interval = 10, Enabled = false };
            refreshTimer.Tick += OnRefreshTimerTick;
        }

        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            refreshTimer.Enabled = false;
            DrawHint();
        }

        protected override void Dispose(bool disposing)
        {
            // The base disposal can raise focus or visibility events that enable the timer again,
            // so the timer is disposed after it.
            base.Dispose(disposing);
            if (disposing)
            {
                refreshTimer.Dispose();
            }
        }

        protected override void OnTextChanged(EventArgs x)
        {
            base.OnTextChanged(x);
            DrawHint();
        }

        protected override void OnMouseCaptureChanged(EventArgs x)
        {
            base.OnMouseCaptureChanged(x);
            DrawHint();
        }

        protected override void OnGotFocus(EventArgs x)
        {
            base.OnGotFocus(x);
            refreshTimer.Enabled = true;
        }

        protected override void OnLostFocus(EventArgs x)
        {
            base.OnLostFocus(x);
            refreshTimer.Enabled = true;
        }

        protected override void OnMouseEnter(EventArgs x)
        {
            base.OnMouseEnter(x);
            refreshTimer.Enabled = true;
        }

        protected override void OnMouseLeave(EventArgs x)
        {
            base.OnMouseLeave(x);
            refreshTimer.Enabled = true;
        }

        protected override void OnVisibleChanged(EventArgs x)
        {
            base.OnVisibleChanged(x);
            refreshTimer.Enabled = true;
        }
        private void DrawHint()
        {
            // Nothing is drawn when there is no hint or when the box holds any text, so typed text
            // is never overdrawn.
            if (string.IsNullOrEmpty(hintText) || Text.Length > 0)
            {
                return;
            }
            Graphics graphics = this.CreateGraphics();
            // A transparent back color paints only the hint's glyphs over the box, vertically
            // centred in the client area.
            TextRenderer.DrawText(graphics, hintText, Font,
                ClientRectangle, hintColor, Color.Transparent,
                TextFormatFlags.VerticalCenter);
            graphics.Dispose();
        }
    }
}
