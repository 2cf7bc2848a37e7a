using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Chat
{
    /// <summary>
    /// Message input: a multi-line text box that grows with its text up to MaximumSize.Height, and
    /// a send button on its right. Enter sends, Shift+Enter starts a new line.
    /// </summary>
    internal class ChatInputPanel : Panel
    {
        private readonly TextBox inputBox;
        private readonly Button sendButton;
        private Action<string> submitted;
        private int bottomMargin;
        private int borderWidth = 1;
        private int cornerRadius;
        private bool autoGrow;

        public ChatInputPanel()
        {
            this.inputBox = new TextBox { Multiline = true, BorderStyle = BorderStyle.None, WordWrap = true, ScrollBars = ScrollBars.None };
            this.sendButton = new Button { FlatStyle = FlatStyle.Flat, ImageAlign = ContentAlignment.MiddleCenter };
            this.sendButton.FlatAppearance.BorderSize = 0;
            this.inputBox.KeyDown += InputBox_KeyDown;
            this.inputBox.TextChanged += InputBox_TextChanged;
            this.sendButton.Click += SendButton_Click;
            this.Controls.Add(this.inputBox);
            this.Controls.Add(this.sendButton);
            // Keeps the panel at the same distance from the bottom when its parent is resized.
            this.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
        }

        public TextBox InputBox() { return inputBox; }

        public Button SendButton() { return sendButton; }

        public void BottomMargin(int value) { bottomMargin = value; }

        public void BorderWidth(int value) { borderWidth = value; Invalidate(); }

        public void CornerRadius(int value) { cornerRadius = value; Invalidate(); }

        public void BackgroundColor(Color value) { BackColor = value; inputBox.BackColor = value; }

        public void AutoGrow(bool value) { autoGrow = value; }

        public void Submitted(Action<string> handler) { submitted = handler; }

        /// <summary>
        /// Places the text box and the send button inside the padding; the send button keeps its
        /// size and sits at the bottom right.
        /// </summary>
        public void LayoutChildren()
        {
            sendButton.Left = Width - Padding.Right - sendButton.Width;
            sendButton.Top = Height - Padding.Bottom - sendButton.Height;
            inputBox.SetBounds(Padding.Left, Padding.Top, Math.Max(0, sendButton.Left - Padding.Left - Padding.Right), Math.Max(0, Height - Padding.Top - Padding.Bottom));
        }

        /// <summary>
        /// Fits the height to the text lines (at least the send button's height) up to
        /// MaximumSize.Height, keeping the bottom edge, then lays out the children.
        /// </summary>
        public void UpdateHeight()
        {
            int lines = Math.Max(1, inputBox.GetLineFromCharIndex(inputBox.TextLength) + 1);
            int textHeight = lines * inputBox.Font.Height;
            int height = Math.Max(sendButton.Height, textHeight) + Padding.Top + Padding.Bottom;
            if (MaximumSize.Height > 0) height = Math.Min(height, MaximumSize.Height);
            inputBox.ScrollBars = textHeight + Padding.Top + Padding.Bottom > height ? ScrollBars.Vertical : ScrollBars.None;
            int bottom = Parent != null ? Parent.ClientSize.Height - bottomMargin : Bottom;
            Height = height;
            Top = bottom - height;
            LayoutChildren();
        }

        private void Submit()
        {
            string text = inputBox.Text.Trim();
            if (text.Length == 0) return;
            inputBox.Clear();
            submitted?.Invoke(text);
        }

        private void InputBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && !e.Shift)
            {
                e.SuppressKeyPress = true;
                Submit();
            }
        }

        private void InputBox_TextChanged(object sender, EventArgs e)
        {
            if (autoGrow) UpdateHeight();
        }

        private void SendButton_Click(object sender, EventArgs e) { Submit(); }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutChildren();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (borderWidth <= 0) return;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen pen = new Pen(ForeColor, borderWidth))
            {
                Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
                if (cornerRadius <= 0) { e.Graphics.DrawRectangle(pen, bounds); return; }
                using (GraphicsPath path = App.Controls.ImageExtensions.CreateRoundedRectPath(bounds, cornerRadius))
                {
                    e.Graphics.DrawPath(pen, path);
                }
            }
        }
    }
}
