using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dialogs
{
    /// <summary>
    /// Base of the labelled input fields: a caption on top, the hosted input control under it and
    /// a hint line at the bottom. The hint shows the validator's error message after a failed
    /// ValidateInput, or a text set through SetHintText.
    /// </summary>
    internal class ThemedPanel : Panel
    {
        protected Label CaptionLabel;
        protected Label HintLabel;
        protected Control HostControl;
        protected FieldValidator Validator;
        private bool showHint;

        public ThemedPanel(string title, int width, int height, int padding)
        {
            Width = width;
            Height = height;
            Padding = new Padding(padding);
            BackColor = Color.Transparent;
            CaptionLabel = new Label
            {
                Text = title,
                AutoSize = false,
                Left = padding,
                Top = padding,
                Width = width - padding * 2,
                ForeColor = FieldFactory.TextColor,
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right
            };
            HintLabel = new Label
            {
                AutoSize = false,
                Left = padding,
                Width = width - padding * 2,
                ForeColor = FieldFactory.HintColor,
                Visible = false,
                Anchor = AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right
            };
            HintLabel.Top = height - padding - HintLabel.Height;
            Controls.Add(CaptionLabel);
            Controls.Add(HintLabel);
        }

        /// <summary>
        /// Places the input control between the caption and the hint, across the field's width.
        /// </summary>
        protected void SetHostControl(Control control)
        {
            if (HostControl != null) Controls.Remove(HostControl);
            HostControl = control;
            control.Left = Padding.Left;
            control.Top = CaptionLabel.Bottom;
            control.Width = Width - Padding.Horizontal;
            control.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            Controls.Add(control);
        }

        public void SetValidator(FieldValidator validator)
        {
            Validator = validator;
        }

        public Control GetHostControl()
        {
            return HostControl;
        }

        public virtual string GetInputText()
        {
            return HostControl == null ? App.StringTable.GetString3() : HostControl.Text;
        }

        /// <summary>
        /// The input text with the validator's transforms applied (trim, casing, prefixes); without
        /// a validator the text as typed.
        /// </summary>
        public string GetValue()
        {
            string text = GetInputText();
            return Validator == null ? text : Validator.ApplyTransforms(text);
        }

        /// <summary>
        /// A field without a validator is always valid. A failure shows the validator's message in
        /// the hint line; a success hides it again.
        /// </summary>
        public bool ValidateInput()
        {
            if (Validator == null) return true;
            bool valid = Validator.Validate(GetInputText());
            SetHintText(Validator.ErrorMessage);
            SetShowHint(!valid);
            return valid;
        }

        public void SetHintText(string text)
        {
            HintLabel.Text = text;
        }

        public void SetShowHint(bool value)
        {
            showHint = value;
            HintLabel.Visible = showHint;
        }
    }

    /// <summary>
    /// Single-line text field.
    /// </summary>
    internal class TextInputPanel : ThemedPanel
    {
        private TextBox textBox;

        public TextInputPanel(string title, int width, int height, int padding) : base(title, width, height, padding)
        {
            textBox = new TextBox { BorderStyle = BorderStyle.FixedSingle, BackColor = FieldFactory.InputBackColor };
            SetHostControl(textBox);
        }

        public TextBox GetTextBox()
        {
            return textBox;
        }
    }

    /// <summary>
    /// Multiline text field.
    /// </summary>
    internal class PasswordCheckPanel : ThemedPanel
    {
        private TextBox passwordBox;

        public PasswordCheckPanel(string title, int width, int height, int padding) : base(title, width, height, padding)
        {
            passwordBox = new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, BorderStyle = BorderStyle.FixedSingle, BackColor = FieldFactory.InputBackColor };
            SetHostControl(passwordBox);
            passwordBox.Height = HintLabel.Top - passwordBox.Top;
            passwordBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
        }

        public TextBox GetPasswordBox()
        {
            return passwordBox;
        }
    }

    /// <summary>
    /// Drop-down field; its value is the combo box text.
    /// </summary>
    internal class ComboBoxField : ThemedPanel
    {
        private ComboBox selector;

        public ComboBox Selector
        {
            get { return selector; }
        }

        public ComboBoxField(string title, int width, int height, int padding) : base(title, width, height, padding)
        {
            selector = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, BackColor = FieldFactory.InputBackColor };
            SetHostControl(selector);
        }
    }

    /// <summary>
    /// Field hosting any control given through SetContent; its value is that control's Text.
    /// </summary>
    internal class ControlField : ThemedPanel
    {
        public ControlField(string title, int width, int height, int padding) : base(title, width, height, padding)
        {
        }

        public void SetContent(Control content)
        {
            SetHostControl(content);
        }
    }

    /// <summary>
    /// Date and time field; its value is the picker's text in the picker's format.
    /// </summary>
    internal class DatePickerField : ThemedPanel
    {
        private DateTimePicker picker;

        public DatePickerField(string title, int width, int height, int padding) : base(title, width, height, padding)
        {
            picker = new DateTimePicker();
            SetHostControl(picker);
        }

        public DateTimePicker Picker()
        {
            return picker;
        }
    }

    /// <summary>
    /// Builds the fields with the current theme colours. ResetTheme reads the colours again, so
    /// fields built after a theme change use the new ones.
    /// </summary>
    internal static class FieldFactory
    {
        public static Color InputBackColor = Color.White;
        public static Color TextColor = Color.Black;
        public static Color HintColor = Color.Red;

        public static void ResetTheme()
        {
            InputBackColor = App.Navigation.Theme.InputBackColor;
            TextColor = App.Navigation.Theme.DefaultTextColor;
        }

        public static TextInputPanel CreateNumberField(string title, int width, int height, int padding)
        {
            return new TextInputPanel(title, width, height, padding);
        }

        public static PasswordCheckPanel CreateTextField(string title, int width, int height, int padding)
        {
            return new PasswordCheckPanel(title, width, height, padding);
        }

        public static ComboBoxField CreateComboField(string title, int width, int height, int padding)
        {
            return new ComboBoxField(title, width, height, padding);
        }

        public static ControlField CreateControlField(string title, int width, int height, int padding)
        {
            return new ControlField(title, width, height, padding);
        }

        public static DatePickerField CreateDatePickerField(string title, int width, int height, int padding)
        {
            return new DatePickerField(title, width, height, padding);
        }
    }
}
