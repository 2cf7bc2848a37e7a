/*
 * Shows a crash dialog. The constructor logs the exception through ErrorLogger and keeps the
 * returned text, which the details button shows in a separate read-only window. Closing the dialog
 * or pressing its close button ends the whole application.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Admissions;
namespace App.Navigation
{
    public class ErrorForm : Form
    {
        private IContainer components;
        private Label messageLabel;
        private Button closeButton;
        private Button detailsButton;
        private string errorDetails = StringTable.GetString3();
        /// <summary>
        /// Logging runs before InitializeComponent, so the details text is ready before any button
        /// can be pressed.
        /// </summary>
        public ErrorForm(Exception x)
        {
            ErrorLogger logger = new ErrorLogger();
            errorDetails = logger.LogException(x);
            InitializeComponent();
        }
        private void ErrorForm_Load(object x, EventArgs y)
        {

        }
        private void CloseButton_Click(object x, EventArgs y)
        {
            Application.Exit();
        }
        /// <summary>
        /// Closing by any means, including the title bar, exits the application rather than just
        /// this form.
        /// </summary>
        private void ErrorForm_FormClosed(object x, FormClosedEventArgs y)
        {
            Application.Exit();
        }
        private void DetailsButton_Click(object x, EventArgs y)
        {
            // Owned, non-modal window, so the error form stays open behind it.
            Form form = new Form
            {
                Width = 600,
                Height = 400,
                FormBorderStyle = FormBorderStyle.FixedSingle,
                ShowIcon = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterScreen,
                Text = StringTable.wyf()
            };
            TextBox textBox = new TextBox
            {
                WordWrap = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Text = errorDetails,
                Multiline = true
            };
            form.Controls.Add(textBox);
            textBox.Dock = DockStyle.Fill;
            form.Show(this);
        }
        protected override void Dispose(bool x)
        {
            if (x && components != null)
            {
                components.Dispose();
            }
            base.Dispose(x);
        }
        private void InitializeComponent()
        {
            messageLabel = new Label();
            closeButton = new Button();
            detailsButton = new Button();
            SuspendLayout();
            messageLabel.BackColor = Color.FromArgb(128, 64, 64);
            messageLabel.Font = new Font(StringTable.GetString97(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            messageLabel.ForeColor = Color.White;
            messageLabel.Location = new Point(20, 25);
            messageLabel.Margin = new Padding(2);
            messageLabel.Name = StringTable.wyg();
            messageLabel.Padding = new Padding(8);
            messageLabel.RightToLeft = RightToLeft.No;
            messageLabel.Size = new Size(423, 127);
            messageLabel.TabIndex = 0;
            messageLabel.Text = StringTable.wyh();
            messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            closeButton.Font = new Font(StringTable.GetString97(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, 0);
            closeButton.Location = new Point(320, 180);
            closeButton.Margin = new Padding(2);
            closeButton.Name = StringTable.wyi();
            closeButton.Size = new Size(123, 32);
            closeButton.TabIndex = 2;
            closeButton.Text = StringTable.GetString10();
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new EventHandler(CloseButton_Click);
            detailsButton.Font = new Font(StringTable.GetString97(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, 0);
            detailsButton.Location = new Point(26, 180);
            detailsButton.Margin = new Padding(2);
            detailsButton.Name = StringTable.wyj();
            detailsButton.Size = new Size(125, 32);
            detailsButton.TabIndex = 3;
            detailsButton.Text = StringTable.wyk();
            detailsButton.UseVisualStyleBackColor = true;
            detailsButton.Click += new EventHandler(DetailsButton_Click);
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(64, 64, 64);
            base.ClientSize = new Size(466, 223);
            Controls.Add(detailsButton);
            Controls.Add(closeButton);
            Controls.Add(messageLabel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = StringTable.wyl();
            StartPosition = FormStartPosition.CenterScreen;
            Text = StringTable.wym();
            FormClosed += new FormClosedEventHandler(ErrorForm_FormClosed);
            Load += new EventHandler(ErrorForm_Load);
            ResumeLayout(false);
        }
    }
}
