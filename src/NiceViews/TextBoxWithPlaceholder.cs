/*
 * TextBox that paints grey placeholder text straight onto its surface whenever it has no text.
 * Text and mouse capture changes repaint at once. Focus, mouse enter or leave and visibility
 * changes start a one-shot 10 ms timer that repaints on its tick. Setting Placeholder or
 * PlaceholderForecolor repaints immediately.
 */
using System.Windows.Forms;
using System.Drawing;

namespace NiceViews
{
    public class TextBoxWithPlaceholder : TextBox
    {
        public string Placeholder
        {
            get { return placeholder; }
            set
            {
                placeholder = value;
                Repaint();
            }
        }

        public Color PlaceholderForecolor
        {
            get { return placeholderForecolor; }
            set
            {
                placeholderForecolor = value;
                Repaint();
            }
        }

        private string placeholder = "";

        private Color placeholderForecolor = Color.Gray;

        private Timer timer;

        /// <summary>
        /// A Windows Forms Timer, so Tick runs on the UI thread. It stays disabled until an event
        /// enables it.
        /// </summary>
        public TextBoxWithPlaceholder() : base()
        {
            this.timer = new Timer
            {
                Interval = 10,
                Enabled = false
            };

            timer.Tick += new System.EventHandler(this.Repaint);
        }

        /// <summary>
        /// Disabling first turns every enable into a single repaint rather than one every 10 ms.
        /// </summary>
        private void Repaint(object sender, System.EventArgs e)
        {
            timer.Enabled = false;
            this.Repaint();
        }

        protected override void Dispose(bool disposing)
        {
            // The base disposal can raise focus or visibility events that enable the timer again,
            // so the timer is disposed after it.
            base.Dispose(disposing);
            if (disposing)
            {
                timer.Dispose();
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            this.Repaint();
        }

        protected override void OnMouseCaptureChanged(System.EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            this.Repaint();
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            timer.Enabled = true;
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            timer.Enabled = true;
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            timer.Enabled = true;
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            timer.Enabled = true;
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            timer.Enabled = true;
        }

        private void Repaint()
        {
            // Nothing is drawn while text is present or the placeholder is empty. Drawing through
            // CreateGraphics instead of a paint event means the placeholder lasts only until the
            // control paints itself again, and the event hooks above redraw it afterwards.
            if (placeholder.Length == 0 || this.Text.Length > 0) return;

            using (Graphics g = this.CreateGraphics())
            {
                TextRenderer.DrawText(g, placeholder, this.Font, this.ClientRectangle, placeholderForecolor, Color.Transparent, TextFormatFlags.VerticalCenter);
            }
        }

    }
}
