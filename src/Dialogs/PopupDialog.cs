/*
 * Builds and shows a frameless modal dialog that either displays a message or collects input from
 * a list of FormField descriptions, with up to three rounded action buttons. Callers set colors,
 * fonts, shortcut keys and optional slide animations, then call ShowMessage or ShowInputDialog, or
 * call BuildInputControls, the Set*Button methods and ArrangeLayout themselves. BuildInputControls
 * turns each field into a WinForms control inside a top-down flow panel, records it in
 * InputControls by index and stores it on field.Widget. ArrangeLayout then sizes the body and the
 * form around that panel and the button row. Every action button runs HideDialog, then the
 * caller's handler, then CloseIfHidden, so the form closes only once it is hidden; with an exit
 * animation that happens when the animation completes.
 */
using App;
using App.Controls;
using App.Editors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
namespace Dialogs
{
    internal class PopupDialog : Form
    {
        /// <summary>
        /// Member names must match FormField.InputType members by name, ignoring case, because
        /// ShowInputDialog converts between the two enums by parsing the name, not by numeric
        /// value.
        /// </summary>
        public enum InputType
        {
            TEXT = 0,
            COMBO = 1,
            CHECK = 2,
            RADIO = 3,
            DATE = 4,
            TEXTAREA = 5,
            SELECT = 6,
            LABEL = 7,
            TIME = 8,
            PASSWORD = 9,
            CHECKLIST = 10,
            FILE = 11,
            BUTTON = 12,
            IMAGE = 13,
            BROWSER = 14
        }

        /// <summary>
        /// ShowInputDialog copies this into each field's Changed. The file, action-button and image
        /// controls attach Changed to their Click events.
        /// </summary>
        public EventHandler ClickHandler;

        /// <summary>
        /// OnCheckChanged reads this when the event fires and calls it for every check box and
        /// radio button built here, whichever field they came from.
        /// </summary>
        public EventHandler CheckChangedHandler;

        /// <summary>
        /// OnTextChanged forwards every text, password and text-area change to this handler,
        /// reading it at event time.
        /// </summary>
        public EventHandler TextChangedHandler;

        /// <summary>
        /// OnSelectionChanged forwards selection changes from every combo and select box to this
        /// handler.
        /// </summary>
        public EventHandler SelectionChangedHandler;

        /// <summary>
        /// Holds one entry per field, in build order, with the control that carries that field's
        /// value. Caption labels are not included. For a FILE field the entry is the path label,
        /// not the panel that holds the browse button.
        /// </summary>
        public object[] InputControls;

        public Dictionary<string, object> ExtraData;

        private FormField[] fields;

        /// <summary>
        /// Static, so an image given to one dialog is reused by every dialog created later without
        /// its own image.
        /// </summary>
        private static Image headerImage = default(Image);

        public static string DefaultText = StringTable.GetString130();

        /// <summary>
        /// Gap in pixels used in the width formulas, in button margins and as the top passed to new
        /// controls.
        /// </summary>
        private int spacing = 5;

        private Padding labelPadding = new Padding(10, 5, 10, 7);

        private Padding inputPadding = new Padding(10, 5, 10, 5);

        private int buttonWidth;

        private FlowLayoutPanel inputPanel;

        private IconButton okButton;

        private IconButton cancelButton;

        private IconButton continueButton;

        private int inputWidth;

        private static Font labelFont = new Font(StringTable.GetString25(), 12f, FontStyle.Regular);

        private static Font buttonFont = new Font(StringTable.GetString25(), 12f, FontStyle.Regular);

        private static Font smallButtonFont = new Font(StringTable.GetString25(), 11f, FontStyle.Regular);

        private int buttonHeight = 40;

        private int fileButtonWidth = 80;

        private int fileButtonHeight = 30;

        /// <summary>
        /// Upper limit for the scrolling body. The constructor replaces the 400 with the screen
        /// height minus 200.
        /// </summary>
        public int maxHeight = 400;

        /// <summary>
        /// The body is never shorter than this; ArrangeLayout vertically centers shorter content
        /// within it.
        /// </summary>
        public int minHeight = 200;

        public int maxWidth = 600;

        /// <summary>
        /// Starting width of the body. RecalculateSizes derives buttonWidth and inputWidth from it,
        /// so change it before that call.
        /// </summary>
        public int baseWidth = 380;

        private static Color backgroundColor = Color.FromArgb(55, 50, 50);

        private static Color panelColor = Color.FromArgb(41, 37, 37);

        private static Color foreColor = Color.White;

        private static Color panelForeColor = Color.White;

        private Color okColor = ColorTranslator.FromHtml(StringTable.thg());

        private Color cancelColor = ColorTranslator.FromHtml(StringTable.GetString185());

        private Color continueColor = ColorTranslator.FromHtml(StringTable.tgz());

        private Timer closeTimer = default(Timer);

        private bool autoClose = false;

        /// <summary>
        /// Milliseconds before the auto-close timer hides and closes the form.
        /// </summary>
        private int autoCloseDelay = 5000;

        private ControlMover entranceMover = default(ControlMover);

        private Point entranceStart = default(Point);

        private Point entranceEnd = default(Point);

        private bool hasEntrance = false;

        private ControlMover exitMover = default(ControlMover);

        private Point exitStart = default(Point);

        private Point exitEnd = default(Point);

        private bool hasExit = false;

        public const string ListDelimiter = ",";

        private int textAreaHeight = 100;

        /// <summary>
        /// Separates the options of combo, select and checklist fields inside their Placeholder
        /// text, and the checked values of a checklist inside its Tooltip.
        /// </summary>
        public string OptionDelimiter = StringTable.GetString68();

        public Control InitialFocus = default(Control);

        /// <summary>
        /// ProcessCmdKey clicks the OK button when this key arrives. The Keys default leaves it
        /// unbound until a caller sets it.
        /// </summary>
        public Keys OkKey = default(Keys);

        public Keys CancelKey = default(Keys);

        public Keys ContinueKey = default(Keys);

        private IContainer components = default(IContainer);

        private SplitContainer splitContainer = default(SplitContainer);

        private PictureBox iconPictureBox = default(PictureBox);

        private ToolTip toolTip = default(ToolTip);

        private Panel inputHost = default(Panel);

        private Label titleLabel = default(Label);

        private Label closeLabel = default(Label);

        private FlowLayoutPanel buttonPanel = default(FlowLayoutPanel);

        [SpecialName]
        public FormField[] GetInputs()
        {
            return fields;
        }

        [SpecialName]
        public void SetOkColor(Color color)
        {
            okColor = color;
        }

        [SpecialName]
        public void SetCancelColor(Color color)
        {
            cancelColor = color;
        }

        [SpecialName]
        public void SetContinueColor(Color color)
        {
            continueColor = color;
        }

        /// <summary>
        /// Static, so every dialog arranged afterwards uses the new color. The body text color is
        /// recomputed from it so text stays readable; setting white, for example, makes the text
        /// black.
        /// </summary>
        [SpecialName]
        public static void SetBackgroundColor(Color color)
        {
            backgroundColor = color;
            foreColor = PickContrastColor(backgroundColor);
        }

        /// <summary>
        /// Same pattern for the header and button row: panelForeColor is picked to contrast with
        /// the new panel color.
        /// </summary>
        [SpecialName]
        public static void SetPanelColor(Color color)
        {
            panelColor = color;
            panelForeColor = PickContrastColor(panelColor);
        }

        /// <summary>
        /// Although this is an instance method, it writes the static labelFont, so the font changes
        /// for every dialog that builds controls afterwards. The two button-font setters below work
        /// the same way.
        /// </summary>
        [SpecialName]
        public void SetLabelFont(Font font)
        {
            labelFont = font;
        }

        [SpecialName]
        public void SetButtonFont(Font font)
        {
            buttonFont = font;
        }

        [SpecialName]
        public void SetSmallButtonFont(Font font)
        {
            smallButtonFont = font;
        }

        /// <summary>
        /// Sets the shared header image. The constructor and ArrangeLayout put it in the icon box,
        /// and Load turns it into the window icon.
        /// </summary>
        [SpecialName]
        public static void SetBackgroundImage(Image image)
        {
            headerImage = image;
        }

        [SpecialName]
        public Padding GetLabelPadding()
        {
            return labelPadding;
        }

        [SpecialName]
        public void SetLabelPadding(Padding padding)
        {
            labelPadding = padding;
        }

        [SpecialName]
        public Padding GetInputPadding()
        {
            return inputPadding;
        }

        [SpecialName]
        public void SetInputPadding(Padding padding)
        {
            inputPadding = padding;
        }

        public PopupDialog(Image image = null)
        {
            InitializeComponent();
            // maxHeight follows the screen the form maps to; on a screen 1080 pixels tall it
            // becomes 880.
            Rectangle bounds = Screen.FromControl(this).Bounds;
            maxHeight = bounds.Height - 200;
            // With the defaults, (380 − 4·5)/3 = 120, so three buttons and their gaps fit in the
            // base width, and inputWidth is 380 − 10 = 370.
            buttonWidth = (baseWidth - 4 * spacing) / 3;
            inputWidth = baseWidth - 2 * spacing;
            // A given image also replaces the static headerImage, so later dialogs created without
            // an image show this one.
            if (image != null)
            {
                iconPictureBox.Image = image;
                headerImage = image;
            }
            else if (headerImage != null)
            {
                iconPictureBox.Image = headerImage;
            }
            inputHost.Width = baseWidth;
            inputHost.Height = minHeight;
            base.BackColor = backgroundColor;
            buttonPanel.BackColor = panelColor;
            splitContainer.Panel1.BackColor = panelColor;
            base.KeyPreview = true;
        }

        /// <summary>
        /// Call this after changing baseWidth or spacing. It also resets inputHost to minHeight,
        /// which ArrangeLayout later replaces with the real body height.
        /// </summary>
        public void RecalculateSizes()
        {
            buttonWidth = (baseWidth - 4 * spacing) / 3;
            inputWidth = baseWidth - 2 * spacing;
            inputHost.Width = baseWidth;
            inputHost.Height = minHeight;
        }

        /// <summary>
        /// Checks the OK key, then the Cancel key, then the Continue key, so if two buttons share a
        /// key only the first existing button is clicked. Up and Down scroll the body 30 pixels,
        /// but only when its content is taller than the host; Down also stops once the current
        /// value plus one page reaches the scroll maximum. Every key is still passed to
        /// base.ProcessCmdKey and that result is returned, so the focused control may react as
        /// well.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (okButton != null && keyData == OkKey)
            {
                okButton.PerformClick();
            }
            else if (cancelButton != null && keyData == CancelKey)
            {
                cancelButton.PerformClick();
            }
            else if (continueButton != null && keyData == ContinueKey)
            {
                continueButton.PerformClick();
            }
            else if (keyData == Keys.Up || keyData == Keys.Down)
            {
                int step = 30;
                int maximum = inputHost.VerticalScroll.Maximum;
                int value = inputHost.VerticalScroll.Value;
                int largeChange = inputHost.VerticalScroll.LargeChange;
                int height = inputHost.Height;
                if (maximum > height && (keyData != Keys.Down || value + largeChange < maximum))
                {
                    if (keyData == Keys.Up)
                    {
                        // A temporary 1-pixel control is placed 30 pixels above the visible area.
                        // Asking the panel to scroll it into view moves the view back toward the
                        // top.
                        ScrollPanelIntoViewUsing(inputHost, -step);
                    }
                    else if (keyData == Keys.Down)
                    {
                        // Here the probe sits 30 pixels below the client area, so scrolling it
                        // into view moves the view down.
                        ScrollPanelIntoView(inputHost, step);
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The window text follows the title only while the header is shown; otherwise it takes the
        /// StringTable.GetString3 text. The entrance animation and the auto-close timer both start
        /// here, so PrepareEntrance and EnableAutoClose must be called before the form is shown.
        /// </summary>
        private void PopupDialog_Load(object sender, EventArgs e)
        {
            if (splitContainer.Panel1Collapsed)
            {
                base.Text = StringTable.GetString3();
            }
            else
            {
                base.Text = titleLabel.Text;
            }
            if (headerImage != null)
            {
                // The cast requires headerImage to be a Bitmap; any other Image subclass throws
                // InvalidCastException.
                base.Icon = Icon.FromHandle(((Bitmap)(object)headerImage).GetHicon());
            }
            PlayEntrance();
            StartAutoCloseTimer();
        }

        /// <summary>
        /// Only records the settings. The timer is created in StartAutoCloseTimer during Load, so
        /// calling this after the form has loaded does not affect the current showing.
        /// </summary>
        public void EnableAutoClose(int delay = 5000)
        {
            autoCloseDelay = delay;
            autoClose = true;
        }

        /// <summary>
        /// A new timer is made on each start. Its tick hides and closes the form, and FormClosing
        /// stops and disposes it.
        /// </summary>
        private void StartAutoCloseTimer()
        {
            if (autoClose)
            {
                closeTimer = new Timer();
                closeTimer.Interval = autoCloseDelay;
                closeTimer.Tick += CloseTimer_Tick;
                closeTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Rebuilds all three shared fonts in the new family and keeps each font's size and style.
        /// Only dialogs that build controls afterwards pick them up.
        /// </summary>
        public static void SetFontFamily(FontFamily family)
        {
            labelFont = new Font(family, labelFont.Size, labelFont.Style);
            buttonFont = new Font(family, buttonFont.Size, buttonFont.Style);
            smallButtonFont = new Font(family, smallButtonFont.Size, smallButtonFont.Style);
        }

        /// <summary>
        /// Uses the form's Width and Height at the moment of the call, so the form should already
        /// have its final size. Vertical forward starts just above the screen and vertical backward
        /// just below it; horizontal forward starts past the right edge and horizontal backward
        /// past the left edge. Each path ends centered. On a 1920×1080 screen with a 390×300 form,
        /// the end is (765, 390) and vertical forward starts at (765, −300).
        /// </summary>
        public void PrepareEntrance(bool forward = true, bool vertical = true)
        {
            entranceMover = new LinearMover();
            Size size = Screen.FromControl(this).Bounds.Size;
            Point value;
            Point point = new Point((size.Width - base.Width) / 2, (size.Height - base.Height) / 2);
            if (vertical)
            {
                value = (forward ? new Point(point.X, -base.Height) : new Point(point.X, size.Height));
            }
            else
            {
                value = (forward ? new Point(size.Width, point.Y) : new Point(-base.Width, point.Y));
            }
            entranceStart = value;
            entranceEnd = point;
            hasEntrance = true;
        }

        /// <summary>
        /// An omitted start defaults to just above the screen at the centered X. An omitted end
        /// defaults to the centered position.
        /// </summary>
        public void PrepareEntranceAt(ControlMover mover, Point? start = null, Point? end = null)
        {
            entranceMover = mover;
            Size size = Screen.FromControl(this).Bounds.Size;
            Point point = new Point((size.Width - base.Width) / 2, (size.Height - base.Height) / 2);
            Point point2 = new Point(point.X, -base.Height);
            entranceStart = start ?? point2;
            entranceEnd = end ?? point;
            hasEntrance = true;
        }

        /// <summary>
        /// Starts from the current location and keeps the other coordinate. Vertical forward drops
        /// below the screen (Y = screen height) and vertical backward rises out of view (Y =
        /// −Height). Horizontal forward leaves to the left (X = −Width) and horizontal backward to
        /// the right (X = screen width).
        /// </summary>
        public void PrepareExit(bool forward = true, bool vertical = true)
        {
            exitMover = new LinearMover();
            Size size = Screen.FromControl(this).Bounds.Size;
            Point location = base.Location;
            Point point = new Point((size.Width - base.Width) / 2, (size.Height - base.Height) / 2);
            point = ((!vertical) ? (forward ? new Point(-base.Width, location.Y) : new Point(size.Width, location.Y)) : ((!forward) ? new Point(location.X, -base.Height) : new Point(location.X, size.Height)));
            exitStart = location;
            exitEnd = point;
            hasExit = true;
        }

        /// <summary>
        /// Without an end, the target X is the form's own width and the target Y is the screen
        /// height, so the form finishes just below the bottom edge.
        /// </summary>
        public void PrepareExitAt(ControlMover mover, Point? end = null)
        {
            exitMover = mover;
            Size size = Screen.FromControl(this).Bounds.Size;
            Point point = new Point(base.Width, size.Height);
            Point location = base.Location;
            exitStart = location;
            exitEnd = end ?? point;
            hasExit = true;
        }

        /// <summary>
        /// The start position switches to Manual so the form appears at the off-screen start point
        /// instead of being centered as InitializeComponent sets. The animator then moves it to the
        /// end point, with no completion callback.
        /// </summary>
        public void PlayEntrance()
        {
            if (hasEntrance)
            {
                base.StartPosition = FormStartPosition.Manual;
                base.Left = entranceStart.X;
                base.Top = entranceStart.Y;
                new ControlAnimator(this, entranceStart, entranceEnd, entranceMover, null).Begin();
            }
        }

        /// <summary>
        /// The start is refreshed from the current location because the user may have dragged the
        /// form by its title. ExitAnimation_Completed finishes the close.
        /// </summary>
        public void PlayExit()
        {
            if (hasExit)
            {
                exitStart = base.Location;
                new ControlAnimator(this, exitStart, exitEnd, exitMover, ExitAnimation_Completed).Begin();
            }
        }

        /// <summary>
        /// Collapsing Panel1 hides the title, the icon and the close label. Load then uses the
        /// StringTable.GetString3 text as the window text instead of the title.
        /// </summary>
        public void SetHeaderVisible(bool visible)
        {
            splitContainer.Panel1Collapsed = !visible;
        }

        /// <summary>
        /// Blocks until the dialog closes, because it ends in ShowDialog, with the owner when one
        /// is set. Passing null for a button text omits that button. With both texts null, the
        /// dialog closes through the close label, Dismiss or auto-close.
        /// </summary>
        public void ShowMessage(string message, string title, string okText = "Ok", string cancelText = null, EventHandler okHandler = null, EventHandler cancelHandler = null, object tag = null, ContentAlignment? alignment = null)
        {
            titleLabel.Text = title;
            ContentAlignment contentAlignment = alignment ?? ContentAlignment.MiddleCenter;
            Label label = new Label();
            label.Visible = true;
            label.AutoSize = true;
            // The minimum width lets the chosen alignment apply across the whole body, while
            // AutoSize still grows the label for longer text.
            label.MinimumSize = new Size(inputWidth, label.MinimumSize.Height);
            label.Dock = DockStyle.None;
            label.TextAlign = contentAlignment;
            label.Top = spacing;
            label.Text = message;
            label.Font = labelFont;
            label.ForeColor = foreColor;
            // This must come before the Add, because CreateInputPanel replaces inputPanel with a
            // new empty panel.
            CreateInputPanel();
            inputPanel.Controls.Add(label);
            SetTitle(title);
            if (okText != null)
            {
                SetOkButton(okText, okHandler);
            }
            if (cancelText != null)
            {
                SetCancelButton(cancelText, cancelHandler);
            }
            ArrangeLayout();
            if (base.Owner != null)
            {
                ShowDialog(base.Owner);
            }
            else
            {
                ShowDialog();
            }
        }

        /// <summary>
        /// types needs at least as many entries as captions. placeholders and values may be shorter
        /// or null, and missing entries fall back to the StringTable.GetString3 text. values is
        /// keyed by field index, so {1: "x"} fills only the second field. Blocks until the dialog
        /// closes.
        /// </summary>
        public void ShowInputDialog(string[] captions, InputType[] types, string title = "Enter Input", string[] placeholders = null, string okText = "Ok", string cancelText = null, EventHandler okHandler = null, EventHandler cancelHandler = null, object tag = null, Dictionary<int, string> values = null)
        {
            int count = captions.Count();
            FormField[] items = new FormField[count];
            for (int i = 0; i < count; i++)
            {
                string caption = captions[i];
                string placeholder = StringTable.GetString3();
                if (placeholders != null && placeholders.Count() > i)
                {
                    placeholder = placeholders[i];
                }
                string value = StringTable.GetString3();
                if (values != null && values.ContainsKey(i))
                {
                    value = values[i];
                }
                // The conversion goes by member name, ignoring case. A name missing from
                // FormField.InputType makes Enum.Parse throw ArgumentException.
                FormField field = new FormField((FormField.InputType)Enum.Parse(typeof(FormField.InputType), types[i].ToString(), ignoreCase: true), caption, placeholder, value, null);
                // Changed takes ClickHandler, Left takes SelectionChangedHandler, Entered takes
                // TextChangedHandler and Clicked takes CheckChangedHandler. Text, combo, check and
                // radio creators skip a field handler equal to the dialog-wide one, which
                // OnTextChanged, OnSelectionChanged and OnCheckChanged already forward, so it is
                // not called twice. Date and time pickers attach Entered without that check.
                field.Changed = ClickHandler;
                field.Left = SelectionChangedHandler;
                field.Entered = TextChangedHandler;
                field.Clicked = CheckChangedHandler;
                items[i] = field;
            }
            // Inputs are built before the buttons, so each button's Tag receives the new
            // InputControls array and button handlers can reach the controls through the sender.
            BuildInputControls(items);
            SetTitle(title);
            if (okText != null)
            {
                SetOkButton(okText, okHandler);
            }
            if (cancelText != null)
            {
                SetCancelButton(cancelText, cancelHandler);
            }
            // The first control receives focus in PopupDialog_Shown. With no captions nothing is
            // focused.
            if (InputControls.Length != 0)
            {
                InitialFocus = (Control)InputControls[0];
            }
            ArrangeLayout();
            if (base.Owner != null)
            {
                ShowDialog(base.Owner);
            }
            else
            {
                ShowDialog();
            }
        }

        /// <summary>
        /// Each call makes a fresh panel. The maximum height of 0 means no height limit, so the
        /// panel grows with its content and ArrangeLayout lets the host scroll instead.
        /// </summary>
        private void CreateInputPanel()
        {
            inputPanel = new FlowLayoutPanel();
            inputPanel.Controls.Clear();
            inputPanel.FlowDirection = FlowDirection.TopDown;
            inputPanel.AutoSize = true;
            inputPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            inputPanel.MaximumSize = new Size(maxWidth, 0);
            inputPanel.Margin = new Padding(0);
            inputPanel.Padding = new Padding(0);
            inputPanel.BackColor = backgroundColor;
            inputPanel.ForeColor = foreColor;
        }

        public void SetInputs(List<FormField> list)
        {
            BuildInputControls(list.ToArray());
        }

        /// <summary>
        /// Each field yields a caption label, only when its Caption is non-empty, plus one control.
        /// The flow panel positions its children itself, so the shared top value is not their final
        /// position. Tooltip carries the initial state: selected text for combo and select, a
        /// boolean string for check and radio, and checked values for checklist. Caption, and
        /// Tooltip for check and radio, must not be null because their Length is read.
        /// </summary>
        public void BuildInputControls(FormField[] items)
        {
            RecalculateSizes();
            CreateInputPanel();
            int count = items.Length;
            int top = spacing;
            Padding margin = inputPadding;
            Padding margin2 = labelPadding;
            fields = new FormField[count];
            object[] array = new object[count];
            for (int i = 0; i < count; i++)
            {
                FormField field = items[i];
                if (field.Caption.Length > 0)
                {
                    Label label = CreateLabel(top, field.Caption);
                    label.Margin = margin;
                    inputPanel.Controls.Add(label);
                }
                switch (field.FieldType)
                {
                    case FormField.InputType.TEXT:
                        {
                            TextBox textBox2 = CreateTextBox(top, field.Placeholder, field);
                            textBox2.Margin = margin2;
                            inputPanel.Controls.Add(textBox2);
                            array[i] = textBox2;
                            break;
                        }
                    case FormField.InputType.PASSWORD:
                        {
                            TextBox textBox = CreateTextBox(top, field.Placeholder, field);
                            // The mask is the first character of a StringTable entry.
                            textBox.PasswordChar = StringTable.GetString4()[0];
                            textBox.Margin = margin2;
                            inputPanel.Controls.Add(textBox);
                            array[i] = textBox;
                            break;
                        }
                    case FormField.InputType.LABEL:
                        {
                            Label label3 = CreateLabel(top, field.Placeholder, field);
                            label3.Margin = margin2;
                            inputPanel.Controls.Add(label3);
                            array[i] = label3;
                            break;
                        }
                    case FormField.InputType.TEXTAREA:
                        {
                            TextBox textBox3 = CreateTextBox(top, field.Placeholder, field);
                            textBox3.Multiline = true;
                            textBox3.ScrollBars = ScrollBars.Vertical;
                            textBox3.Height = textAreaHeight;
                            textBox3.WordWrap = true;
                            textBox3.Margin = margin2;
                            inputPanel.Controls.Add(textBox3);
                            array[i] = textBox3;
                            break;
                        }
                    case FormField.InputType.COMBO:
                        {
                            string selected = field.Tooltip;
                            ComboBox comboBox2 = CreateComboBox(top, field.Placeholder, field, selected);
                            comboBox2.Margin = margin2;
                            inputPanel.Controls.Add(comboBox2);
                            array[i] = comboBox2;
                            break;
                        }
                    case FormField.InputType.SELECT:
                        {
                            string selected = field.Tooltip;
                            ComboBox comboBox3 = CreateComboBox(top, field.Placeholder, field, selected);
                            // SELECT differs from COMBO only in allowing typed text;
                            // CreateComboBox starts every combo as DropDownList.
                            comboBox3.DropDownStyle = ComboBoxStyle.DropDown;
                            comboBox3.Margin = margin2;
                            inputPanel.Controls.Add(comboBox3);
                            array[i] = comboBox3;
                            break;
                        }
                    case FormField.InputType.CHECK:
                        {
                            bool isChecked = false;
                            // An empty Tooltip leaves the box unchecked. Text other than true or
                            // false, in any case, makes Convert.ToBoolean throw FormatException.
                            // RADIO below follows the same rule.
                            if (field.Tooltip.Length > 0)
                            {
                                isChecked = Convert.ToBoolean(field.Tooltip);
                            }
                            CheckBox checkBox = CreateCheckBox(top, field.Placeholder, field, isChecked);
                            checkBox.Margin = margin2;
                            inputPanel.Controls.Add(checkBox);
                            array[i] = checkBox;
                            break;
                        }
                    case FormField.InputType.CHECKLIST:
                        {
                            string checkedItems = field.Tooltip;
                            CheckedListBox checkedListBox = CreateCheckedListBox(top, field.Placeholder, field, checkedItems);
                            checkedListBox.Margin = margin2;
                            inputPanel.Controls.Add(checkedListBox);
                            array[i] = checkedListBox;
                            break;
                        }
                    case FormField.InputType.RADIO:
                        {
                            bool isChecked = false;
                            if (field.Tooltip.Length > 0)
                            {
                                isChecked = Convert.ToBoolean(field.Tooltip);
                            }
                            RadioButton radioButton = CreateRadioButton(top, field.Placeholder, field, isChecked);
                            radioButton.Margin = margin2;
                            inputPanel.Controls.Add(radioButton);
                            array[i] = radioButton;
                            break;
                        }
                    case FormField.InputType.DATE:
                        {
                            DateTimePicker dateTimePicker2 = CreateDatePicker(top, field.Placeholder, field);
                            dateTimePicker2.Margin = margin2;
                            inputPanel.Controls.Add(dateTimePicker2);
                            array[i] = dateTimePicker2;
                            break;
                        }
                    case FormField.InputType.TIME:
                        {
                            DateTimePicker dateTimePicker = CreateTimePicker(top, field.Placeholder, field);
                            dateTimePicker.Margin = margin2;
                            inputPanel.Controls.Add(dateTimePicker);
                            array[i] = dateTimePicker;
                            break;
                        }
                    // The panel with the browse button goes into the layout, but InputControls
                    // receives the path label, whose Text holds the chosen file path.
                    case FormField.InputType.FILE:
                        {
                            Label pathLabel;
                            Control control = CreateFilePicker(top, out pathLabel, field.Placeholder, field);
                            control.Margin = margin2;
                            inputPanel.Controls.Add(control);
                            array[i] = pathLabel;
                            break;
                        }
                    case FormField.InputType.BUTTON:
                        {
                            Button button = CreateActionButton(top, field.Placeholder, field);
                            button.Margin = margin2;
                            inputPanel.Controls.Add(button);
                            array[i] = button;
                            break;
                        }
                    case FormField.InputType.IMAGE:
                        {
                            PictureBox pictureBox = CreatePictureBox(top, field.Placeholder, field);
                            pictureBox.Margin = margin2;
                            inputPanel.Controls.Add(pictureBox);
                            array[i] = pictureBox;
                            break;
                        }
                    case FormField.InputType.BROWSER:
                        {
                            WebBrowser webBrowser = CreateBrowser(top, field.Placeholder, field);
                            webBrowser.Margin = margin2;
                            inputPanel.Controls.Add(webBrowser);
                            array[i] = webBrowser;
                            break;
                        }
                    // A missing Host is replaced by an empty Control, so InputControls still has
                    // one entry per field.
                    case FormField.InputType.USERDEFINED:
                        {
                            Control control2 = field.Host;
                            if (control2 == null)
                            {
                                control2 = new Control();
                            }
                            control2.Margin = margin2;
                            // Mono's flow layout measures an auto-sized control at its current
                            // size, where a button row still at its first size wraps out of the
                            // panel, so the control keeps the size that holds it.
                            if (control2.AutoSize) { control2.Size = control2.PreferredSize; control2.AutoSize = false; }
                            inputPanel.Controls.Add(control2);
                            array[i] = control2;
                            break;
                        }
                }
            }
            InputControls = array;
        }

        /// <summary>
        /// The text color is picked to contrast with the fill, and the corner radius of half the
        /// height (20 at the default 40) gives fully rounded ends.
        /// </summary>
        private IconButton CreateButton(string text, Color color, EventHandler handler)
        {
            IconButton button = new IconButton();
            button.Text = text;
            button.Font = buttonFont;
            button.ForeColor = PickContrastColor(color);
            button.FillColor = color;
            button.Width = buttonWidth;
            button.Height = buttonHeight;
            button.CornerRadius = buttonHeight / 2;
            button.FlatStyle = FlatStyle.Flat;
            button.Margin = new Padding(0, spacing, spacing, spacing);
            button.Cursor = Cursors.Hand;
            // The Tag takes InputControls as it is at this moment. Buttons made before
            // BuildInputControls carry the earlier array, which is null on a first build.
            IconButton obj = button;
            obj.Tag = InputControls;
            // Handler order matters: HideDialog runs first, then the caller's handler, then
            // CloseIfHidden. While an exit animation is pending the form stays visible, so
            // CloseIfHidden does nothing and ExitAnimation_Completed closes it later.
            obj.Click += HideDialog;
            if (handler != null)
            {
                obj.Click += handler;
            }
            obj.Click += CloseIfHidden;
            return obj;
        }

        public void SetTitle(string title)
        {
            titleLabel.Text = title;
        }

        public void SetCloseVisible(bool visible)
        {
            closeLabel.Visible = visible;
        }

        /// <summary>
        /// Only stores the button. AddButtons, run from ArrangeLayout, places it in the row. The
        /// cancel and continue setters below work the same way.
        /// </summary>
        public void SetOkButton(string text = "Ok", EventHandler handler = null, Color? buttonColor = null)
        {
            Color color = buttonColor ?? okColor;
            IconButton button = CreateButton(text, color, handler);
            okButton = button;
        }

        public void SetCancelButton(string text = "Cancel", EventHandler handler = null, Color? buttonColor = null)
        {
            Color color = buttonColor ?? cancelColor;
            IconButton button = CreateButton(text, color, handler);
            cancelButton = button;
        }

        public void SetContinueButton(string text = "Contin", EventHandler handler = null, Color? buttonColor = null)
        {
            Color color = buttonColor ?? continueColor;
            IconButton button = CreateButton(text, color, handler);
            continueButton = button;
        }

        /// <summary>
        /// The row flows right to left, so OK, added first, sits rightmost, followed by Cancel and
        /// then Continue. The last button added gets spacing on all sides instead of (0, s, s, s),
        /// keeping a gap at the row's left edge. With no buttons the row is hidden and set to 1
        /// pixel, so ArrangeLayout adds only 1 to the height.
        /// </summary>
        private void AddButtons()
        {
            buttonPanel.AutoSize = true;
            buttonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            if (okButton != null)
            {
                buttonPanel.Controls.Add(okButton);
            }
            if (cancelButton != null)
            {
                buttonPanel.Controls.Add(cancelButton);
            }
            if (continueButton != null)
            {
                buttonPanel.Controls.Add(continueButton);
            }
            if (buttonPanel.Controls.Count > 0)
            {
                buttonPanel.Controls[buttonPanel.Controls.Count - 1].Margin = new Padding(spacing);
            }
            else
            {
                buttonPanel.Visible = false;
                buttonPanel.Height = 1;
            }
        }

        /// <summary>
        /// Run this after the inputs and buttons are set. It reapplies the static colors so changes
        /// made since construction take effect, and returns this for chaining.
        /// </summary>
        public PopupDialog ArrangeLayout()
        {
            RecalculateSizes();
            if (headerImage != null)
            {
                iconPictureBox.Image = headerImage;
            }
            BackColor = backgroundColor;
            ForeColor = foreColor;
            splitContainer.Panel1.BackColor = panelColor;
            splitContainer.Panel1.ForeColor = panelForeColor;
            titleLabel.BackColor = panelColor;
            titleLabel.ForeColor = panelForeColor;
            splitContainer.Panel2.BackColor = backgroundColor;
            splitContainer.Panel2.ForeColor = foreColor;
            AddButtons();
            inputHost.Controls.Add(inputPanel);
            // The width is the largest of baseWidth, the input panel and the button row. Content
            // that reaches maxHeight makes the host scroll, so 20 pixels are added for the scroll
            // bar.
            int width = Math.Max(Math.Max(baseWidth, inputPanel.Width), buttonPanel.Width);
            if (inputPanel.Height >= maxHeight)
            {
                width += 20;
            }
            splitContainer.Width = width;
            base.Width = splitContainer.Width + 2 * splitContainer.Left;
            // The body height is clamped between minHeight and maxHeight. For example, 120 pixels
            // of content gives 200, while 1000 pixels with a maxHeight of 880 gives 880 and the
            // host scrolls.
            int panelHeight = Math.Max(Math.Min(maxHeight, inputPanel.Height), minHeight);
            int totalHeight = panelHeight + buttonPanel.Height + spacing;
            inputHost.Height = panelHeight;
            inputHost.AutoScroll = true;
            // Leftover height centers short content: with a 200-pixel body and 120 pixels of
            // content, the free space is 80 and the panel's Top becomes 40. A gap of 1 pixel or
            // less leaves it in place.
            int freeSpace = panelHeight - inputPanel.Height - inputPanel.Margin.Top - inputPanel.Margin.Bottom;
            if (freeSpace > 1)
            {
                inputPanel.Top = freeSpace / 2;
            }
            // The header's height is added so the container holds the header, the body, the
            // spacing and the button row. The form then ends at the container's bottom.
            splitContainer.Height = totalHeight + splitContainer.Panel1.Height;
            base.Height = splitContainer.Bottom;
            return this;
        }

        /// <summary>
        /// The minimum width makes TextAlign act across the body width, and the Tag lets handlers
        /// find the dialog from the sender. Only a label built with a field applies its
        /// LabelAlignment and becomes field.Widget, so caption labels do not overwrite the input
        /// control's Widget.
        /// </summary>
        private Label CreateLabel(int top, string text, FormField field = null)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.MinimumSize = new Size(inputWidth, 0);
            label.Text = text;
            label.Top = top;
            label.Font = labelFont;
            label.ForeColor = foreColor;
            label.BackColor = Color.Transparent;
            label.Padding = new Padding(0);
            label.Margin = new Padding(0);
            label.Tag = this;
            if (field != null)
            {
                label.TextAlign = field.LabelAlignment;
                field.Widget = label;
            }
            return label;
        }

        /// <summary>
        /// The box starts with the text passed in. Entered is skipped when it equals
        /// TextChangedHandler, because OnTextChanged already calls that handler. A KeyDown handler
        /// is attached to both KeyDown and KeyUp, so it runs on press and on release; the other
        /// creators do the same.
        /// </summary>
        private TextBox CreateTextBox(int top, string text, FormField field)
        {
            TextBox textBox = new TextBox();
            textBox.Text = text;
            textBox.Top = top;
            textBox.Font = labelFont;
            textBox.Width = inputWidth;
            textBox.TextChanged += OnTextChanged;
            textBox.Tag = this;
            if (field.Entered != null && field.Entered != TextChangedHandler)
            {
                textBox.TextChanged += field.Entered;
            }
            if (field.KeyPressed != null)
            {
                textBox.KeyPress += field.KeyPressed;
            }
            if (field.KeyDown != null)
            {
                textBox.KeyDown += field.KeyDown;
                textBox.KeyUp += field.KeyDown;
            }
            field.Widget = textBox;
            return textBox;
        }

        /// <summary>
        /// StringSplitOptions.None keeps empty entries, so adjacent delimiters produce blank
        /// options. The initial selection comes from assigning Text.
        /// </summary>
        private ComboBox CreateComboBox(int top, string items, FormField field, string selected = "")
        {
            ComboBox comboBox = new ComboBox();
            comboBox.Top = top;
            comboBox.Font = labelFont;
            comboBox.Width = inputWidth;
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Items.AddRange(items.Split(new string[1] { OptionDelimiter }, StringSplitOptions.None));
            comboBox.Text = selected;
            comboBox.SelectedIndexChanged += OnSelectionChanged;
            comboBox.Tag = this;
            if (field.Left != null && field.Left != SelectionChangedHandler)
            {
                comboBox.SelectedIndexChanged += field.Left;
            }
            if (field.KeyPressed != null)
            {
                comboBox.KeyPress += field.KeyPressed;
            }
            if (field.KeyDown != null)
            {
                comboBox.KeyDown += field.KeyDown;
                comboBox.KeyUp += field.KeyDown;
            }
            field.Widget = comboBox;
            return comboBox;
        }

        /// <summary>
        /// CheckStateChanged feeds OnCheckChanged. A field's Clicked handler is added only when it
        /// differs from the dialog-wide handler.
        /// </summary>
        private CheckBox CreateCheckBox(int top, string text, FormField field, bool isChecked = false)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Top = top;
            checkBox.Font = labelFont;
            checkBox.Width = inputWidth;
            checkBox.Text = text;
            checkBox.ForeColor = foreColor;
            checkBox.BackColor = backgroundColor;
            checkBox.Checked = isChecked;
            checkBox.CheckStateChanged += OnCheckChanged;
            checkBox.Tag = this;
            if (field.Clicked != null && field.Clicked != CheckChangedHandler)
            {
                checkBox.CheckStateChanged += field.Clicked;
            }
            if (field.KeyPressed != null)
            {
                checkBox.KeyPress += field.KeyPressed;
            }
            if (field.KeyDown != null)
            {
                checkBox.KeyDown += field.KeyDown;
                checkBox.KeyUp += field.KeyDown;
            }
            field.Widget = checkBox;
            return checkBox;
        }

        /// <summary>
        /// The list is sized to its measured text: the height is the sum of each item's height plus
        /// 5. The width is the widest item clamped between baseWidth and maxWidth, so a widest item
        /// of 250 gives 380 and one of 700 gives 600. Because CheckOnClick is false, the first
        /// click selects an item and a second click toggles it.
        /// </summary>
        private CheckedListBox CreateCheckedListBox(int top, string items, FormField field, string checkedItems = "")
        {
            CheckedListBox checkedListBox = new CheckedListBox();
            checkedListBox.BorderStyle = BorderStyle.None;
            checkedListBox.CheckOnClick = false;
            checkedListBox.BackColor = splitContainer.BackColor;
            checkedListBox.Top = top;
            checkedListBox.Font = labelFont;
            checkedListBox.Width = inputWidth;
            checkedListBox.ForeColor = foreColor;
            checkedListBox.BackColor = backgroundColor;
            string[] array = items.Split(new string[1] { OptionDelimiter }, StringSplitOptions.None);
            int widest = 0;
            int totalHeight = 0;
            for (int i = 0; i < array.Length; i++)
            {
                Size size = ImageExtensions.MeasureTextSize(array[i], labelFont, checkedListBox);
                widest = Math.Max(size.Width, widest);
                totalHeight += size.Height + 5;
            }
            checkedListBox.Height = totalHeight;
            checkedListBox.Width = Math.Max(baseWidth, Math.Min(widest, maxWidth));
            CheckedListBox.ObjectCollection listItems = checkedListBox.Items;
            object[] items2 = array;
            listItems.AddRange(items2);
            // Every item equal to a checked value is checked, duplicates included. Checked values
            // are split on only the first character of OptionDelimiter, while the items use the
            // whole delimiter string.
            if (checkedItems.Length > 0)
            {
                string[] checkedValues = checkedItems.Split(OptionDelimiter[0]);
                int index = 0;
                string[] array2 = array;
                foreach (string item in array2)
                {
                    if (checkedValues.Contains(item))
                    {
                        checkedListBox.SetItemChecked(index, value: true);
                    }
                    index++;
                }
            }
            checkedListBox.Tag = this;
            // ItemCheck fires before the item's check state changes, so the handler sees the new
            // value in its event arguments, not yet in the list.
            if (field.ItemChecked != null)
            {
                checkedListBox.ItemCheck += field.ItemChecked;
            }
            if (field.KeyPressed != null)
            {
                checkedListBox.KeyPress += field.KeyPressed;
            }
            if (field.KeyDown != null)
            {
                checkedListBox.KeyDown += field.KeyDown;
                checkedListBox.KeyUp += field.KeyDown;
            }
            field.Widget = checkedListBox;
            return checkedListBox;
        }

        /// <summary>
        /// Radio buttons added to the same flow panel form one group, so checking one clears the
        /// others. CheckedChanged, and with it OnCheckChanged, fires for both the newly checked
        /// button and the cleared one.
        /// </summary>
        private RadioButton CreateRadioButton(int top, string text, FormField field, bool isChecked = false)
        {
            RadioButton radioButton = new RadioButton();
            radioButton.Top = top;
            radioButton.Width = inputWidth;
            radioButton.Font = labelFont;
            radioButton.Text = text;
            radioButton.ForeColor = foreColor;
            radioButton.BackColor = backgroundColor;
            radioButton.Checked = isChecked;
            radioButton.CheckedChanged += OnCheckChanged;
            radioButton.Tag = this;
            if (field.Clicked != null && field.Clicked != CheckChangedHandler)
            {
                radioButton.CheckedChanged += field.Clicked;
            }
            if (field.KeyPressed != null)
            {
                radioButton.KeyPress += field.KeyPressed;
            }
            if (field.KeyDown != null)
            {
                radioButton.KeyDown += field.KeyDown;
                radioButton.KeyUp += field.KeyDown;
            }
            field.Widget = radioButton;
            return radioButton;
        }

        /// <summary>
        /// A null value, or one equal to the StringTable.GetString3 text, keeps the picker's
        /// current date. An all-digit value is read as a Windows file time and converted to local
        /// time; a negative number makes FromFileTime throw ArgumentOutOfRangeException. Any other
        /// text is parsed with the culture named by StringTable.thh, and unparsable text throws
        /// FormatException. Validated is tied to ValueChanged.
        /// </summary>
        private DateTimePicker CreateDatePicker(int top, string value, FormField field)
        {
            DateTimePicker dateTimePicker = new DateTimePicker();
            dateTimePicker.Top = top;
            dateTimePicker.Font = labelFont;
            dateTimePicker.Width = inputWidth;
            if (value != null && value != StringTable.GetString3())
            {
                if (long.TryParse(value, out long _))
                {
                    dateTimePicker.Value = DateTime.FromFileTime(Convert.ToInt64(value));
                }
                else
                {
                    CultureInfo provider = new CultureInfo(StringTable.thh(), useUserOverride: true);
                    dateTimePicker.Value = DateTime.Parse(value, provider, DateTimeStyles.AssumeLocal);
                }
            }
            dateTimePicker.Tag = this;
            if (field.Entered != null)
            {
                dateTimePicker.TextChanged += field.Entered;
            }
            if (field.KeyPressed != null)
            {
                dateTimePicker.KeyPress += field.KeyPressed;
            }
            if (field.Validated != null)
            {
                dateTimePicker.ValueChanged += field.Validated;
            }
            if (field.KeyDown != null)
            {
                dateTimePicker.KeyDown += field.KeyDown;
                dateTimePicker.KeyUp += field.KeyDown;
            }
            field.Widget = dateTimePicker;
            return dateTimePicker;
        }

        /// <summary>
        /// The format comes from StringTable.thi. The initial value is assigned through Text and
        /// parsed by the control against that format.
        /// </summary>
        private DateTimePicker CreateTimePicker(int top, string value, FormField field)
        {
            DateTimePicker dateTimePicker = new DateTimePicker();
            dateTimePicker.Top = top;
            dateTimePicker.Font = labelFont;
            dateTimePicker.Width = inputWidth;
            dateTimePicker.Format = DateTimePickerFormat.Custom;
            dateTimePicker.CustomFormat = StringTable.thi();
            if (value != null && value != StringTable.GetString3())
            {
                dateTimePicker.Text = value;
            }
            dateTimePicker.Tag = this;
            if (field.Entered != null)
            {
                dateTimePicker.TextChanged += field.Entered;
            }
            if (field.KeyPressed != null)
            {
                dateTimePicker.KeyPress += field.KeyPressed;
            }
            if (field.Validated != null)
            {
                dateTimePicker.ValueChanged += field.Validated;
            }
            if (field.KeyDown != null)
            {
                dateTimePicker.KeyDown += field.KeyDown;
                dateTimePicker.KeyUp += field.KeyDown;
            }
            field.Widget = dateTimePicker;
            return dateTimePicker;
        }

        /// <summary>
        /// The browse button comes first and the path label sits to its right. The label is
        /// inputWidth − 80 = 290 pixels wide so the pair fits one row, and AutoEllipsis shortens
        /// long paths. The button's Tag holds the label so BrowseButton_Click knows which one to
        /// fill. field.Changed is attached after BrowseButton_Click, so it runs second and already
        /// sees the new path.
        /// </summary>
        private Control CreateFilePicker(int top, out Label pathLabel, string text, FormField field)
        {
            int width = inputWidth;
            int topm = top;
            FlowLayoutPanel flowLayoutPanel = new FlowLayoutPanel();
            flowLayoutPanel.Padding = new Padding(0);
            flowLayoutPanel.Width = width;
            flowLayoutPanel.Top = topm;
            flowLayoutPanel.FlowDirection = FlowDirection.LeftToRight;
            flowLayoutPanel.AutoSize = true;
            flowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pathLabel = CreateLabel(0, text);
            pathLabel.Width = inputWidth - fileButtonWidth;
            pathLabel.AutoEllipsis = true;
            pathLabel.BackColor = Color.LightGray;
            pathLabel.ForeColor = Color.Black;
            pathLabel.AutoSize = false;
            Label label = pathLabel;
            Padding margin = new Padding(0, 3, 0, 0);
            Margin = margin;
            label.Margin = margin;
            Button button = new Button();
            button.Text = StringTable.thj();
            button.Margin = new Padding(0);
            button.Top = 0;
            button.Left = 0;
            button.Visible = true;
            button.Width = fileButtonWidth;
            button.Height = fileButtonHeight;
            button.Font = smallButtonFont;
            button.ForeColor = Color.White;
            button.Cursor = Cursors.Hand;
            button.Tag = pathLabel;
            button.Click += BrowseButton_Click;
            flowLayoutPanel.Controls.Add(button);
            flowLayoutPanel.Controls.Add(pathLabel);
            if (field.Changed != null)
            {
                button.Click += field.Changed;
            }
            field.Widget = pathLabel;
            return flowLayoutPanel;
        }

        /// <summary>
        /// A fixed 80×30 button whose text is the field's placeholder. It takes no dialog-wide
        /// handler, only field.Changed.
        /// </summary>
        private Button CreateActionButton(int top, string text, FormField field)
        {
            Button button = new Button();
            button.Text = text;
            button.Margin = new Padding(0);
            button.Top = 0;
            button.Left = 0;
            button.Visible = true;
            button.Width = fileButtonWidth;
            button.Height = fileButtonHeight;
            button.Font = smallButtonFont;
            button.Cursor = Cursors.Hand;
            button.ForeColor = foreColor;
            if (field.Changed != null)
            {
                button.Click += field.Changed;
            }
            field.Widget = button;
            return button;
        }

        /// <summary>
        /// The height is two thirds of the width: 2·370/3 = 246 with integer division. An image
        /// loads only when the file exists and its lowercased extension equals one of four
        /// StringTable entries; otherwise the box stays empty. Zoom keeps the aspect ratio.
        /// </summary>
        private PictureBox CreatePictureBox(int top, string path, FormField field)
        {
            PictureBox pictureBox = new PictureBox();
            pictureBox.Top = top;
            pictureBox.Font = labelFont;
            pictureBox.Width = inputWidth;
            pictureBox.Height = 2 * inputWidth / 3;
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            if (path != null && File.Exists(path))
            {
                string text = Path.GetExtension(path).ToLower();
                if (text == StringTable.GetString101() || text == StringTable.GetString102() || text == StringTable.GetString104() || text == StringTable.GetString103())
                {
                    pictureBox.Image = ImageExtensions.LoadImageFromFile(path);
                }
            }
            pictureBox.BackColor = backgroundColor;
            if (field.Changed != null)
            {
                pictureBox.Click += field.Changed;
            }
            field.Widget = pictureBox;
            return pictureBox;
        }

        /// <summary>
        /// A square view that navigates when the whole content is a URL and otherwise renders the
        /// content as HTML. Browser_DocumentCompleted later fits the height to the page.
        /// </summary>
        private WebBrowser CreateBrowser(int top, string content, FormField field)
        {
            WebBrowser webBrowser = new WebBrowser();
            webBrowser.Top = top;
            webBrowser.Font = labelFont;
            webBrowser.Width = inputWidth;
            webBrowser.Height = inputWidth;
            webBrowser.ScriptErrorsSuppressed = true;
            webBrowser.ScrollBarsEnabled = false;
            webBrowser.IsWebBrowserContextMenuEnabled = false;
            webBrowser.DocumentCompleted += Browser_DocumentCompleted;
            if (IsUrl(content))
            {
                webBrowser.Navigate(content);
            }
            else
            {
                webBrowser.DocumentText = content;
            }
            webBrowser.BackColor = backgroundColor;
            field.Widget = webBrowser;
            return webBrowser;
        }

        /// <summary>
        /// Only the first match counts, and it must cover the entire text, so a URL surrounded by
        /// other words returns false.
        /// </summary>
        public static bool IsUrl(string text)
        {
            Match match = Regex.Match(text, StringTable.thk());
            if (match.Success)
            {
                return match.Value.Equals(text);
            }
            return false;
        }

        /// <summary>
        /// After a load, the browser takes the height of the page body and the layout is redone.
        /// When the heights already match nothing happens, which keeps ArrangeLayout from running
        /// again for no change.
        /// </summary>
        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser webBrowser = (WebBrowser)sender;
            int height = webBrowser.Document.Body.ScrollRectangle.Height;
            if (height != webBrowser.Height)
            {
                webBrowser.Height = height;
                ArrangeLayout();
            }
        }

        /// <summary>
        /// When an exit animation is prepared, this starts it and leaves the form visible.
        /// ExitAnimation_Completed clears hasExit and calls this again, and that second call hides
        /// the form.
        /// </summary>
        private void HideDialog(object sender, EventArgs e)
        {
            if (hasExit)
            {
                PlayExit();
                return;
            }
            Hide();
            Visible = false;
        }

        /// <summary>
        /// Close is followed by Dispose because a form shown with ShowDialog is not disposed by
        /// closing.
        /// </summary>
        private void CloseIfHidden(object sender, EventArgs e)
        {
            if (!Visible)
            {
                Close();
                Dispose();
            }
        }

        /// <summary>
        /// Takes the same path as a button without a caller handler, so an exit animation still
        /// plays first.
        /// </summary>
        public void Dismiss()
        {
            HideDialog(null, null);
            CloseIfHidden(null, null);
        }

        private void SplitPanel2_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// While the mouse is down, the Tag holds the last screen cursor position. Each move shifts
        /// the form by the change, so going from (100,100) to (110,95) moves it 10 right and 5 up,
        /// then stores the new position. The form has no border, so dragging the title is how it is
        /// moved.
        /// </summary>
        private void TitleLabel_MouseDown(object sender, MouseEventArgs e)
        {
            Label label = (Label)sender;
            if (label.Tag == null)
            {
                label.Tag = Cursor.Position;
            }
        }

        private void TitleLabel_MouseUp(object sender, MouseEventArgs e)
        {
            ((Label)sender).Tag = null;
        }

        private void TitleLabel_MouseMove(object sender, MouseEventArgs e)
        {
            Label label = (Label)sender;
            if (label.Tag != null)
            {
                Point point = (System.Drawing.Point)label.Tag;
                Point position = Cursor.Position;
                int deltaX = position.X - point.X;
                int deltaY = position.Y - point.Y;
                base.Left += deltaX;
                base.Top += deltaY;
                label.Tag = position;
            }
        }

        /// <summary>
        /// Focus is set once the form is visible, when it can take effect.
        /// </summary>
        private void PopupDialog_Shown(object sender, EventArgs e)
        {
            InitialFocus?.Focus();
        }

        /// <summary>
        /// The three forwarders below read their handler field when the event fires, so handlers
        /// assigned after the controls are built still receive events.
        /// </summary>
        private void OnCheckChanged(object sender, EventArgs e)
        {
            CheckChangedHandler?.Invoke(sender, e);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            TextChangedHandler?.Invoke(sender, e);
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            SelectionChangedHandler?.Invoke(sender, e);
        }

        private void TitleLabel_Click(object sender, EventArgs e)
        {
        }

        private void InputHost_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// OK or Yes writes the chosen path. Any other result overwrites the label with the
        /// StringTable.GetString3 text, so cancelling clears an earlier choice.
        /// </summary>
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            Label label = (sender as Button).Tag as Label;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            DialogResult dialogResult = openFileDialog.ShowDialog();
            if (dialogResult == DialogResult.OK || dialogResult == DialogResult.Yes)
            {
                label.Text = openFileDialog.FileName;
            }
            else
            {
                label.Text = StringTable.GetString3();
            }
        }

        /// <summary>
        /// Computes luma with weights 0.299, 0.587 and 0.114, then darkness as 1 − luma/255. Below
        /// 0.5 the color is bright and the dark color is returned; otherwise the light one is. For
        /// (55,50,50) the luma is about 51.5 and the darkness 0.80, giving white; for pure white
        /// the darkness is 0, giving black.
        /// </summary>
        public static Color PickContrastColor(Color color, Color? light = null, Color? dark = null)
        {
            Color color1 = light ?? Color.White;
            Color color2 = dark ?? Color.Black;
            if (1.0 - (0.299 * (double)(int)color.R + 0.587 * (double)(int)color.G + 0.114 * (double)(int)color.B) / 255.0 < 0.5)
            {
                return color2;
            }
            return color1;
        }

        /// <summary>
        /// Closes like a button without a caller handler, so an exit animation still plays first.
        /// </summary>
        private void CloseLabel_Click(object sender, EventArgs e)
        {
            HideDialog(sender, e);
            CloseIfHidden(sender, e);
        }

        /// <summary>
        /// A 1-pixel probe at ClientSize.Height + offset lies below the view. Scrolling it into
        /// view moves the content, and disposing it at the end of the using block removes it from
        /// the panel.
        /// </summary>
        public static void ScrollPanelIntoView(Panel panel, int offset)
        {
            using (Control control = new Control())
            {
                control.Parent = panel;
                control.Height = 1;
                control.Top = panel.ClientSize.Height + offset;
                panel.ScrollControlIntoView(control);
            }
        }

        /// <summary>
        /// Same technique with the probe at an absolute client top; −30, for example, sits just
        /// above the view.
        /// </summary>
        public static void ScrollPanelIntoViewUsing(Panel panel, int top)
        {
            using (Control control = new Control())
            {
                control.Parent = panel;
                control.Height = 1;
                control.Top = top;
                panel.ScrollControlIntoView(control);
            }
        }

        /// <summary>
        /// Stopping and disposing the timer here keeps a pending tick from firing after the form
        /// closes.
        /// </summary>
        private void PopupDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (closeTimer != null)
            {
                closeTimer.Enabled = false;
                closeTimer.Dispose();
            }
        }

        /// <summary>
        /// The timer is disabled first so the close path runs only once.
        /// </summary>
        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            closeTimer.Enabled = false;
            HideDialog(sender, e);
            CloseIfHidden(sender, e);
        }

        /// <summary>
        /// hasExit is cleared first so HideDialog hides the form instead of starting the animation
        /// again.
        /// </summary>
        private void ExitAnimation_Completed(object sender, EventArgs e)
        {
            hasExit = false;
            HideDialog(sender, e);
            CloseIfHidden(sender, e);
        }

        private void ButtonPanel_Paint(object sender, PaintEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the frameless form. A fixed 38-pixel header (Panel1) holds the icon, a filling
        /// title label that handles dragging, and a close label docked right. The body (Panel2)
        /// holds inputHost docked top and the button row docked bottom, flowing right to left. The
        /// start position is CenterScreen unless PlayEntrance switches it to Manual.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            splitContainer = new System.Windows.Forms.SplitContainer();
            closeLabel = new System.Windows.Forms.Label();
            iconPictureBox = new System.Windows.Forms.PictureBox();
            titleLabel = new System.Windows.Forms.Label();
            buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            inputHost = new System.Windows.Forms.Panel();
            toolTip = new System.Windows.Forms.ToolTip(components);
            ((System.ComponentModel.ISupportInitialize)(splitContainer)).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(iconPictureBox)).BeginInit();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.BackColor = System.Drawing.Color.FromArgb(55, 50, 50);
            splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            splitContainer.IsSplitterFixed = true;
            splitContainer.Location = new Point(0, 0);
            splitContainer.Name = StringTable.thl();
            splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            splitContainer.Panel1.BackColor = System.Drawing.Color.FromArgb(41, 37, 37);
            splitContainer.Panel1.Controls.Add(closeLabel);
            splitContainer.Panel1.Controls.Add(iconPictureBox);
            splitContainer.Panel1.Controls.Add(titleLabel);
            splitContainer.Panel2.BackColor = System.Drawing.Color.FromArgb(55, 50, 50);
            splitContainer.Panel2.Controls.Add(buttonPanel);
            splitContainer.Panel2.Controls.Add(inputHost);
            splitContainer.Panel2.Paint += SplitPanel2_Paint;
            splitContainer.Size = new System.Drawing.Size(370, 221);
            splitContainer.SplitterDistance = 38;
            splitContainer.SplitterWidth = 1;
            splitContainer.TabIndex = 0;
            // 
            // closeLabel
            // 
            closeLabel.BackColor = System.Drawing.Color.Maroon;
            closeLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            closeLabel.Dock = System.Windows.Forms.DockStyle.Right;
            closeLabel.Font = new Font(StringTable.GetString8(), 15.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            closeLabel.Location = new Point(332, 0);
            closeLabel.Name = StringTable.thm();
            closeLabel.Size = new System.Drawing.Size(38, 38);
            closeLabel.TabIndex = 3;
            closeLabel.Text = StringTable.GetString9();
            closeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            toolTip.SetToolTip(closeLabel, StringTable.GetString10());
            closeLabel.Click += CloseLabel_Click;
            // 
            // iconPictureBox
            // 
            iconPictureBox.Location = new Point(2, 2);
            iconPictureBox.Name = StringTable.thn();
            iconPictureBox.Size = new System.Drawing.Size(28, 31);
            iconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            iconPictureBox.TabIndex = 1;
            iconPictureBox.TabStop = false;
            // 
            // titleLabel
            // 
            titleLabel.BackColor = System.Drawing.Color.FromArgb(41, 37, 37);
            titleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            titleLabel.Font = new Font(StringTable.GetString97(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            titleLabel.ForeColor = System.Drawing.Color.White;
            titleLabel.Location = new Point(0, 0);
            titleLabel.Margin = new Padding(0);
            titleLabel.Name = StringTable.tho();
            titleLabel.Padding = new Padding(3);
            titleLabel.Size = new System.Drawing.Size(370, 38);
            titleLabel.TabIndex = 2;
            titleLabel.Text = StringTable.GetString108();
            titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            toolTip.SetToolTip(titleLabel, StringTable.thp());
            titleLabel.Click += TitleLabel_Click;
            titleLabel.MouseDown += TitleLabel_MouseDown;
            titleLabel.MouseMove += TitleLabel_MouseMove;
            titleLabel.MouseUp += TitleLabel_MouseUp;
            // 
            // buttonPanel
            // 
            buttonPanel.BackColor = System.Drawing.Color.FromArgb(41, 37, 37);
            buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            buttonPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            buttonPanel.Location = new Point(0, 134);
            buttonPanel.Name = StringTable.thq();
            buttonPanel.Size = new System.Drawing.Size(370, 48);
            buttonPanel.TabIndex = 2;
            buttonPanel.Paint += ButtonPanel_Paint;
            // 
            // inputHost
            // 
            inputHost.Dock = System.Windows.Forms.DockStyle.Top;
            inputHost.Location = new Point(0, 0);
            inputHost.Margin = new Padding(0);
            inputHost.Name = StringTable.thr();
            inputHost.Size = new System.Drawing.Size(370, 105);
            inputHost.TabIndex = 0;
            inputHost.Paint += InputHost_Paint;
            // 
            // PopupDialog
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(55, 50, 50);
            ClientSize = new System.Drawing.Size(370, 221);
            Controls.Add(splitContainer);
            ForeColor = System.Drawing.Color.White;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            KeyPreview = true;
            Name = StringTable.ths();
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = StringTable.ths();
            FormClosing += PopupDialog_FormClosing;
            Load += PopupDialog_Load;
            Shown += PopupDialog_Shown;
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(splitContainer)).EndInit();
            splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(iconPictureBox)).EndInit();
            ResumeLayout(false);
        }
    }
}
