using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App;
using App.Controls;
using App.Editors;
using Lib;
using NiceViews;
namespace Dialogs
{
    internal class ModalDialog : Form
    {

        private const float TinyScale = 0.15f;
        private const float SmallScale = 0.3f;
        private const float MediumScale = 0.5f;
        private const float LargeScale = 0.8f;

        private const float AlmostFullScale = 0.9f;
        private const float FullScale = 1f;
        private const string DefaultAccentHex = "#0478B2";
        private const string DefaultWhiteHex = "#ffffff";
        private const string DefaultLightHex = "#F5F5F5";
        private const string DefaultBlackHex = "#000000";
        private const int ReservedSize = 100;
        //: The application icon of this modal. By default it's set to null, meaning it doesn't show an icon
        public static System.Drawing.Icon DefaultIcon;
        //: The custom title bar that draws the modal
        private DraggableTitleBar canvasPanel;
        //: The timer driving the fade animation
        private System.Windows.Forms.Timer timer;
        //: The panel holding the modal elements
        private Panel topPanel;
        //: The flow layout panel the elements are placed in
        private FlowLayoutPanel contentStructure;
        private ModalSize _widthSize = ModalSize.MEDIUM;
        public ModalSize WidthSize
        {
            get { return this._widthSize; }
            set { this._widthSize = value; }
        }
        private ModalSize _heightSize = ModalSize.MEDIUM;
        public ModalSize HeightSize
        {
            get { return this._heightSize; }
            set { this._heightSize = value; }
        }
        //: The _width of this modal when the ModalSize property is set to <see cref="ModalSize.CUSTOM"/>
        private int _width;
        public int CustomWidth
        {
            get { return this._width; }
            set { this._width = value; }
        }
        //: The _height of this modal when the ModalSize property is set to <see cref="ModalSize.CUSTOM"/>
        private int _height;
        public int CustomHeight
        {
            get { return this._height; }
            set { this._height = value; }
        }
        //: The background color of the modal
        private Color _backColor = ColorTranslator.FromHtml(StringTable.GetAccentColor());
        public Color AccentColor
        {
            get { return this._backColor; }
            set { this._backColor = value; this.canvasPanel.SetTitleBarColor(value); }
        }
        //: The title forecolor
        private Color _titleForeColor = Color.White;
        public Color TextColor
        {
            get { return this._titleForeColor; }
            set { this._titleForeColor = value; this.canvasPanel.ForeColor = value; }
        }
        //: The corner radius of the modal
        private int _cornerRadius = 20;
        public int ContentMargin
        {
            get { return this._cornerRadius; }
            set { this._cornerRadius = value; this.canvasPanel.SetCornerRadius(value); }
        }
        //: The spacing between the modal elements
        private int _spacing = 20;
        public int ItemSpacing
        {
            get { return this._spacing; }
            set { this._spacing = value; this.canvasPanel.SetCloseButtonMargin(value); }
        }
        public int TitleInset
        {
            get { return this.canvasPanel.GetBorderThickness(); }
            set { this.canvasPanel.SetBorderThickness(value); }
        }
        //: The border color of the title bar
        public Color TitleTextColor
        {
            get { return this.canvasPanel.GetBorderColor(); }
            set { this.canvasPanel.SetBorderColor(value); }
        }
        //: The modal title
        private string _title = StringTable.GetString3();
        public string Title
        {
            get { return this._title; }
            set { this._title = value; this.canvasPanel.Text = value; }
        }
        //: Tells if the title is displayed or not
        private bool _displayTitle = true;
        public bool ShowTitle
        {
            get { return this._displayTitle; }
            set { this._displayTitle = value; this.canvasPanel.SetIsDraggable(value); }
        }
        //: The top panel height
        private int _topPanelHeight = 50;
        public int TopBarHeight
        {
            get { return this._topPanelHeight; }
            set { this._topPanelHeight = value; this.canvasPanel.SetTitleBarHeight(value); }
        }
        //: The bottom panel height
        private int _bottomPanelHeight = 60;
        public int BottomBarHeight
        {
            get { return this._bottomPanelHeight; }
            set { this._bottomPanelHeight = value; }
        }
        //: Tells if the close button of the title bar is hidden
        private bool _hideClose;
        public bool AnchorTop
        {
            get { return this._hideClose; }
            set { this._hideClose = value; this.canvasPanel.SetHideCloseButton(value); }
        }
        //: Tells if the body reaches down to the bottom margin instead of the bottom panel
        private bool _anchorBottom;
        public bool AnchorBottom
        {
            get { return this._anchorBottom; }
            set { this._anchorBottom = value; }
        }
        //: Tells if the modal has a fadeIn animation or not
        private bool _animateOnLoad = true;
        public bool AnimateOnLoad
        {
            get { return this._animateOnLoad; }
            set { this._animateOnLoad = value; }
        }
        //: No longer read: Dismiss closes the modal at once, without a fadeOut animation
        private bool _animateOnClose = true;
        public bool AnimateOnClose
        {
            get { return this._animateOnClose; }
            set { this._animateOnClose = value; }
        }
        //: The animation duration in ms
        private int _duration = 150;
        public int AnimationDuration
        {
            get { return this._duration; }
            set { this._duration = value; }
        }
        //: Tells if the footer buttons are laid out
        private bool _footerVisible = true;
        public void SetFooterVisible(bool fVisible)
        {
            this._footerVisible = fVisible;
        }
        //: Tells if the height follows the content instead of HeightSize
        private bool _autoSizeHeight;
        public void AutoSizeHeight(bool autoSize)
        {
            this._autoSizeHeight = autoSize;
        }
        //: Tells if the Enter key presses the first footer button
        private bool _enterEnabled = true;
        public void SetEnterEnabled(bool enabled)
        {
            this._enterEnabled = enabled;
        }
        //: Tells if other windows may cover the modal
        public void SetCanGoBehind(bool canGoBehind)
        {
            this.TopMost = !canGoBehind;
        }
        //: The number of animation steps
        private int _steps = 30;
        //: The direction of the animation is 1 for fade in and -1 for fade out
        private int _direction = 1;
        //: The transparency key color of the form
        private Color _backgroundColor = ColorTranslator.FromHtml(StringTable.GetTransparencyColor());
        //: The highlight color of the modal
        private Color _primaryColor = Color.Lime;
        public Color HighlightColor
        {
            get { return this._primaryColor; }
            set { this._primaryColor = value; }
        }
        //: The transparency of the modal
        private double _transparency = 0.3;
        public double Transparency
        {
            get { return this._transparency; }
            set { this._transparency = value; }
        }
        //: The content panel background color
        private Color _topPanelBackColor = ColorTranslator.FromHtml(StringTable.GetBodyColor());
        public Color BodyColor
        {
            get { return this._topPanelBackColor; }
            set { this._topPanelBackColor = value; this.topPanel.BackColor = value; }
        }

        //: The elements added to the modal, by name
        private Dictionary<string, Control> elements = new Dictionary<string, Control>();
        //: The buttons to be rendered in the left, center and right footer panels
        private List<KeyValuePair<ItemAlignment, Control>> buttons = new List<KeyValuePair<ItemAlignment, Control>>();

        /**
         * <summary>
         * Displays a modal window to interact with the user.
         * </summary>
         */
        public ModalDialog()
        {
            // TransparencyKey and BackColor are the same color, so the form's own background is
            // not drawn and only the title bar's shape is visible.
            this.TransparencyKey = _backgroundColor; // this makes the window transparent
            this.BackColor = _backgroundColor;
            // add and setup custom title panel
            canvasPanel = new DraggableTitleBar();
            canvasPanel.Font = new Font(this.Font, FontStyle.Bold);
            canvasPanel.Text = _title;
            this.Controls.Add(canvasPanel);
            // Without AllowTransparency, neither the TransparencyKey nor the Opacity fade would
            // take effect.
            this.AllowTransparency = true;
            this.WindowState = FormWindowState.Normal;
            this.FormBorderStyle = FormBorderStyle.None; // remember to hide window borders (title bar)
            // close the dialog when the title bar requests it
            canvasPanel.AddCloseRequested(new EventHandler(canvasPanel_CloseRequested));

            // setups the center panel
            topPanel = new Panel()
            {
                BackColor = _topPanelBackColor,
                AutoScroll = true
            };
            // setups the flow layout panel to hold elementsData in
            contentStructure = new WrapPanel()
            {
                Left = _spacing,
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            // add timer for fade animation
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(timer_Tick);
            this.Font = new Font(StringTable.GetString25(), 12, FontStyle.Regular);
            this.ShowInTaskbar = true;
        }
        void timer_Tick(object sender, EventArgs e)
        {
            // Each tick moves opacity by 1/_steps toward the current direction, clamped to 0..1.
            // With 30 steps the fade takes 30 ticks, for example 30 ticks of about 5 ms each when
            // the duration is 150.
            this.Opacity = Math.Max(0, Math.Min(1, (this.Opacity + ((double)_direction) / this._steps)));
            // The exact comparison with 1 and 0 works because the clamp returns those bounds
            // exactly once the sum passes them. The timer stops at either end, so a finished
            // fade-in leaves the form fully opaque.
            if (this.Opacity == 1 || this.Opacity == 0)
            {
                timer.Enabled = false;
            }
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The timer is disposed as soon as closing starts, so no tick can touch the form after
            // it has begun to close.
            timer.Dispose();
            base.OnFormClosing(e);
        }
        void canvasPanel_CloseRequested(object sender, EventArgs e)
        {
            this.Dismiss();
        }
        public void Dismiss()
        {
            // The form closes at once, also while it fades in: a fade-out's close would come after
            // the caller has opened its next dialog, and Mono ignores closing a dialog that is not
            // the top one. A modeless form is disposed here too; a modal one is left to its
            // ShowDialog, which still runs its message loop on it.
            Close();
            if (!this.Modal) this.Dispose();
        }

        /**
         * <summary>
         * Gets the modal width.
         * </summary>
         * <returns>Modal width</returns>
         */
        public int ComputeWidth()
        {
            // Any size other than CUSTOM is a share of the working area of the screen the form is
            // on. CUSTOM uses CustomWidth as given, with no bounds check.
            if (!this._widthSize.Equals(ModalSize.CUSTOM))
            {
                Size screenSize = Screen.FromControl(this).WorkingArea.Size;
                return ScaleBySize(this._widthSize, screenSize.Width);
            }
            return this._width;
        }

        /**
         * <summary>
         * Get the modal height.
         * </summary>
         * <returns>Modal height</returns>
         */
        public int ComputeHeight()
        {
            // With AutoSizeHeight, the height is the title bar, the laid-out content, one spacing
            // and the footer.
            if (this._autoSizeHeight)
            {
                foreach (Control c in this.elements.Values) this.contentStructure.Controls.Add(c);
                this.contentStructure.MaximumSize = new Size(this.ContentWidth() + 1, 0);
                int contentHeight = this.contentStructure.PreferredSize.Height;
                return this._topPanelHeight + contentHeight + this._spacing + this._bottomPanelHeight;
            }
            // Same rule as ComputeWidth, applied to the height and CustomHeight.
            if (!this._heightSize.Equals(ModalSize.CUSTOM))
            {
                Size screenSize = Screen.FromControl(this).WorkingArea.Size;
                return ScaleBySize(this._heightSize, screenSize.Height);
            }
            return this._height;
        }
        /**
         * <summary>
         * Computes the width of the panels data.
         * </summary>
         * <returns>The width</returns>
         */
        public int ContentWidth()
        {
            // The content width is the modal width minus one and a half spacings. For example, 800
            // - 20 - 10 = 770.
            return this.ComputeWidth() - this._spacing - (this._spacing / 2);
        }

        /**
         * <summary>
         * Gets the panel that holds the modal elements.
         * </summary>
         * <returns>The layout panel</returns>
         */
        public Control GetContentPanel()
        {
            return this.contentStructure;
        }

        /**
         * <summary>
         * Scales a length by the factor of the given modal size.
         * </summary>
         * <returns>The scaled length</returns>
         */
        public static int ScaleBySize(ModalSize size, int length)
        {
            // Any ModalSize value without a case below, including CUSTOM, falls back to the full
            // length.
            float scale = FullScale;
            switch (size)
            {
                case ModalSize.TINY:
                    scale = TinyScale;
                    break;
                case ModalSize.SMALL:
                    scale = SmallScale;
                    break;
                case ModalSize.MEDIUM:
                    scale = MediumScale;
                    break;
                case ModalSize.LARGE:
                    scale = LargeScale;
                    break;
                case ModalSize.ALMOST_FULL:
                    scale = AlmostFullScale;
                    break;
                case ModalSize.FULL:
                    scale = FullScale;
                    break;
            }
            // Convert.ToInt32 rounds half to even. For example, 1366 * 0.15 = 204.9 becomes 205.
            return Convert.ToInt32(length * scale);
        }

        public Rectangle GetTopBarBounds()
        {
            int width = this.ComputeWidth();
            int height = this.ComputeHeight();
            return new Rectangle(0, 0, width, this._topPanelHeight);
        }

        public Rectangle GetBottomBarBounds()
        {
            int width = this.ComputeWidth();
            int height = this.ComputeHeight();
            return new Rectangle(0, height - this._bottomPanelHeight, width, this._bottomPanelHeight);
        }

        public Rectangle GetBodyBounds()
        {
            int width = this.ComputeWidth();
            int height = this.ComputeHeight();
            // When the close button is hidden, the body starts one spacing below the top instead
            // of below the title bar.
            int topPanelHeight = this._hideClose ? this._spacing : this._topPanelHeight;
            // With AnchorBottom, the body reaches down to one spacing above the bottom edge and
            // covers the footer area. Otherwise it ends where the footer starts. For example, with
            // a height of 540, a top of 50 and a footer of 60, the body height is 430.
            int bottomPanelHeight = this._anchorBottom ? height - topPanelHeight - this._spacing : height - topPanelHeight - this._bottomPanelHeight;
            // The body is inset on both sides by the title bar's border thickness, so the border
            // stays visible.
            return new Rectangle(this.canvasPanel.GetBorderThickness(), topPanelHeight, width - (this.canvasPanel.GetBorderThickness() * 2), bottomPanelHeight);
        }
        /**
         * <summary>
         * Gets called when the modal window has been loaded.
         * Sizes, centers and shows the modal window.
         * </summary>
         * <param name="e"></param>
         */
        protected override void OnLoad(EventArgs e)
        {

            Size screenSize = Screen.FromControl(this).WorkingArea.Size;
            int width = this.ComputeWidth();
            int height = this.ComputeHeight();
            // update the modal window
            this.ClientSize = new System.Drawing.Size(width, height);
            // center the modal on the screen
            this.Top = (screenSize.Height - height) / 2;
            this.Left = (screenSize.Width - width) / 2;

            // bound elements to the window
            this.LayoutTitleBar();
            // setups a fade in animation or simply set the modal opacity to show it
            if (this._animateOnLoad)
            {
                // This uses the same integer-divided interval as Dismiss. The opacity is set to 0
                // before the form becomes visible, so the form first appears fully transparent.
                this.timer.Interval = this._duration / this._steps;
                this.Opacity = 0d;
                this._direction = 1;
                this.timer.Enabled = true;
            }
            this.Visible = true;
            this.BringToFront();
            if (DefaultIcon != null) Icon = DefaultIcon;
            // Enter presses the first footer button, the one added or prepended first.
            if (this._enterEnabled && this.buttons.Count > 0) this.AcceptButton = this.buttons[0].Value as IButtonControl;
            // If no title was set use the default
            this.Text = string.IsNullOrEmpty(this.Title) ? StringTable.GetString3() : this.Title;
            base.OnLoad(e);
        }
        protected override void OnResize(EventArgs e)
        {
            // The base class runs first, so the ClientSize that LayoutTitleBar reads is already
            // updated.
            base.OnResize(e);
            this.LayoutTitleBar();
            // adjust elementsData if needed
            this.LayoutBody();
        }

        private void LayoutTitleBar()
        {
            int width = this.ComputeWidth();
            int height = this.ComputeHeight();
            // setups the title panel
            this.canvasPanel.Width = width;
            // The title bar covers the whole modal, not just the top strip. The body and footer
            // panels are added as its children.
            this.canvasPanel.Height = height;
            this.canvasPanel.Left = (ClientSize.Width - width) / 2;
            this.canvasPanel.Top = (this.ClientRectangle.Height - height) / 2;
            this.canvasPanel.SetTitleBarColor(this._backColor);
            this.canvasPanel.ForeColor = this._titleForeColor;
            // redraw the canvasPanel
            this.canvasPanel.Invalidate();
        }

        private void LayoutBody()
        {
            // setups the body panel
            Rectangle r = this.GetBodyBounds();
            {
                this.topPanel.Location = r.Location;
                this.topPanel.Size = r.Size;
                this.contentStructure.Left = this._spacing / 2;
                // One pixel over the content width: Mono's measure wraps a row that fills the
                // width exactly, where its layout keeps it on the row.
                this.contentStructure.MaximumSize = new Size(this.ContentWidth() + 1, 0);
                // Adding a control that already has this parent does nothing, so repeated resizes
                // do not duplicate these panels.
                this.canvasPanel.Controls.Add(this.topPanel);
                this.topPanel.Controls.Add(this.contentStructure);
                // re-add the elements to the layout panel
                this.contentStructure.Controls.Clear();
                foreach (Control c in this.elements.Values) this.contentStructure.Controls.Add(c);
            }
            // Footer panels are rebuilt on every layout pass.
            this.LayoutButtons();
        }

        /**
         * <summary>Setups the buttons panel.</summary>
         **/
        private void LayoutButtons()
        {
            if (!this._footerVisible) return;
            Rectangle r = this.GetBottomBarBounds();
            // New footer panels are created on each call, and the old ones are not removed from
            // canvasPanel. The buttons are moved into the new panels.
            FlowLayoutPanel leftPanel = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = this._backColor
            };
            FlowLayoutPanel centerPanel = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = this._backColor
            };
            FlowLayoutPanel rightPanel = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.RightToLeft,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = this._backColor
            };
            foreach (KeyValuePair<ItemAlignment, Control> item in this.buttons)
            {
                Control child = item.Value;
                // Buttons get horizontal margins only. Each side has half a spacing, so adjacent
                // buttons are one full spacing apart.
                child.Margin = new Padding(this._spacing / 2, 0, this._spacing / 2, 0);
                // Any alignment other than Left or Center goes to the right panel.
                if (item.Key.Equals(ItemAlignment.Left)) leftPanel.Controls.Add(child);
                else if (item.Key.Equals(ItemAlignment.Center)) centerPanel.Controls.Add(child);
                else rightPanel.Controls.Add(child);
            }
            // dont add the panels if they dont have any element inside
            if (leftPanel.Controls.Count > 0)
            {
                canvasPanel.Controls.Add(leftPanel);
                // The panels are added before they are positioned, so that AutoSize has already
                // measured them. Each panel is centered vertically in the footer strip.
                leftPanel.Top = r.Top + (r.Height - leftPanel.ClientRectangle.Height) / 2;
                leftPanel.Left = r.Left + (this._spacing / 2);
            }
            if (centerPanel.Controls.Count > 0)
            {
                canvasPanel.Controls.Add(centerPanel);
                centerPanel.Top = r.Top + (r.Height - centerPanel.ClientRectangle.Height) / 2;
                centerPanel.Left = r.Left + (r.Width - centerPanel.ClientRectangle.Width) / 2;
            }
            if (rightPanel.Controls.Count > 0)
            {
                canvasPanel.Controls.Add(rightPanel);
                rightPanel.Top = r.Top + (r.Height - rightPanel.ClientSize.Height) / 2;
                // The right panel's right edge is kept half a spacing inside the footer's right
                // edge.
                rightPanel.Left = r.Left + r.Width - (this._spacing / 2) - rightPanel.ClientSize.Width;
            }
        }

        /**
         * <summary>
         * Add a control to the modal.
         * </summary>
         * <param name="control">The control to add.</param>
         * <param name="width">The control width as a share of the content width (only applicable if greater than 0).</param>
         * <param name="fill">True to keep the rest of the row free, false otherwise.</param>
         * <param name="name">The control name (if none is provided a unique one is automatically generated).</param>
         * <returns>The control name</returns>
         */
        public string AddControl(Control control, float width = 1f, bool fill = false, string name = "")
        {
            return this.AddSizedControl(control, width, 0, fill, name);
        }

        /**
         * <summary>
         * Add a sized control to the modal.
         * </summary>
         * <param name="control">The control to add.</param>
         * <param name="width">The control width as a share of the content width (only applicable if greater than 0).</param>
         * <param name="height">The control height as a share of the body height (only applicable if greater than 0).</param>
         * <param name="fill">True to keep the rest of the row free, false otherwise.</param>
         * <param name="name">The control name (if none is provided a unique one is automatically generated).</param>
         * <returns>The control name</returns>
         */
        public string AddSizedControl(Control control, float width, float height, bool fill = false, string name = "")
        {
            // define an unique name for the control
            if (string.IsNullOrEmpty(name))
            {
                // The base name is the type name plus a suffix. The loop then appends the smallest
                // index not yet taken, for example 0, then 1 and so on for more controls of the
                // same type.
                name = control.GetType().Name + StringTable.GetNameSuffix();
                int i = 0;
                for (; this.elements.ContainsKey(name + i.ToString()); i++) { }
                name += i.ToString();
            }
            // in case there is a control named like this one
            if (this.elements.ContainsKey(name)) throw new Exception(StringTable.GetDuplicateNameMessage());
            // Sizes are computed from the modal's current size settings, so WidthSize, HeightSize
            // and the spacing must be set before controls are added.
            int maxWidth = this.ContentWidth();
            // set the control size
            {
                // The width is a share of the content width minus half a spacing for the left
                // margin. For example, 0.5 * 770 - 10 = 375. A zero or negative share keeps the
                // control's own width.
                if (width > 0) control.Width = Convert.ToInt32(maxWidth * width) - (this._spacing / 2);
                if (height > 0)
                {
                    // The height is a share of the body height minus one spacing. For example, 0.5
                    // * 430 - 20 = 195.
                    int maxHeight = Convert.ToInt32(this.GetBodyBounds().Height * height) - this._spacing;
                    control.Height = maxHeight;
                }
                Padding margins = new Padding(this._spacing / 2, this._spacing / 2, 0, 0);
                // With fill, the right margin takes up the rest of the row, so the flow layout
                // wraps the next control onto a new line.
                if (fill) margins = new Padding(margins.Left, margins.Top, maxWidth - control.ClientRectangle.Width - margins.Left, 0);
                control.Margin = margins;
                control.Name = name;
                // saves the control reference
                this.elements[name] = control;
            }
            return name;
        }

        /**
         * <summary>
         * Add a text field to the modal.
         * </summary>
         * <param name="title">The text field title.</param>
         * <param name="width">The text field width as a share of the content width.</param>
         * <param name="content">The text field default content.</param>
         * <param name="fill">True to keep the rest of the row free, false otherwise.</param>
         * <param name="name">The text field name (if none is provided a unique one is automatically generated).</param>
         * <param name="validator">The validator of the text field.</param>
         * <returns>The text field</returns>
         */
        public TextInputPanel AddTextField(string title, float width = 1f, string content = "", bool fill = false, string name = "", FieldValidator validator = null)
        {
            // init the textfield user control
            TextInputPanel field = FieldFactory.CreateNumberField(title, 260, 80, 4);
            field.SetValidator(validator);
            // The default content is written into the hosted control before the field is added and
            // its name is assigned.
            field.GetHostControl().Text = content;
            // add the textfield to the modal
            this.AddControl(field, width, fill, name);
            return field;
        }

        /**
         * <summary>
         * Add a drop down to the modal.
         * </summary>
         * <param name="title">The drop down title.</param>
         * <param name="options">The options to populate the combobox with.</param>
         * <param name="width">The drop down width as a share of the content width.</param>
         * <param name="text">The drop down default text.</param>
         * <param name="fill">True to keep the rest of the row free, false otherwise.</param>
         * <param name="name">The drop down name (if none is provided a unique one is automatically generated).</param>
         * <param name="validator">The validator of the drop down.</param>
         * <returns>The drop down</returns>
         */
        public ComboBoxField AddDropDown(string title, List<string> options, float width = 1f, string text = "", bool fill = false, string name = "", FieldValidator validator = null)
        {
            // init the drop down user control
            ComboBoxField field = FieldFactory.CreateComboField(title, 260, 80, 4);
            field.SetValidator(validator);
            // This assumes the combo field's host control is a ComboBox. Any other type makes the
            // cast null, and the next use throws.
            ComboBox comboBox = field.GetHostControl() as ComboBox;
            // A null options list leaves the combo box empty, but the default text is still
            // applied.
            if (options != null)
            {
                comboBox.Items.AddRange(options.ToArray());
            }
            comboBox.Text = text;
            // add the drop down to the modal
            this.AddControl(field, width, fill, name);
            return field;
        }

        /**
         * <summary>
         * Add a field hosting a control to the modal.
         * </summary>
         * <param name="title">The field title.</param>
         * <param name="content">The hosted control.</param>
         * <param name="width">The field width as a share of the content width.</param>
         * <param name="text">Not used.</param>
         * <param name="fill">True to keep the rest of the row free, false otherwise.</param>
         * <param name="name">The field name (if none is provided a unique one is automatically generated).</param>
         * <param name="validator">The validator of the field.</param>
         * <returns>The field</returns>
         */
        public ControlField AddHostedField(string title, Control content, float width = 1f, string text = "", bool fill = false, string name = "", FieldValidator validator = null)
        {
            // init the field user control
            ControlField field = FieldFactory.CreateControlField(title, 260, 80, 4);
            field.SetContent(content);
            field.SetValidator(validator);
            // add the field to the modal
            this.AddControl(field, width, fill, name);
            return field;
        }

        /**
         * <summary>
         * Add a multiline text field to the modal.
         * </summary>
         * <param name="title">The text field title.</param>
         * <param name="width">The text field width as a share of the content width.</param>
         * <param name="content">The text field default content.</param>
         * <param name="fill">True to keep the rest of the row free, false otherwise.</param>
         * <param name="name">The text field name (if none is provided a unique one is automatically generated).</param>
         * <param name="validator">The validator of the text field.</param>
         * <returns>The text field</returns>
         */
        public PasswordCheckPanel AddMultilineField(string title, float width = 1f, string content = "", bool fill = false, string name = "", FieldValidator validator = null)
        {
            // init the textfield user control
            PasswordCheckPanel field = FieldFactory.CreateTextField(title, 260, 80, 4);
            field.SetValidator(validator);
            field.GetPasswordBox().Text = content;
            // add the textfield to the modal
            this.AddControl(field, width, fill, name);
            return field;
        }

        /**
         * <summary>
         * Add a label to the modal.
         * </summary>
         * <param name="text">The label text.</param>
         * <param name="autoSize">True to set the label size automaticaly, false otherwise.</param>
         * <param name="align">The text align.</param>
         * <param name="height">The label height as a share of the body height (only applicable if greater than 0).</param>
         * <param name="width">The label width as a share of the content width.</param>
         * <param name="fill">True to keep the rest of the row free, false otherwise.</param>
         * <param name="name">The label name (if none is provided a unique one is automatically generated).</param>
         * <param name="color">The label text foreground color (defaults to black).</param>
         * <returns>The label added</returns>
         */
        public Label AddLabel(string text, bool autoSize = false, ContentAlignment align = ContentAlignment.TopLeft, float height = 0f, float width = 1f, bool fill = false, string name = "", Color? color = null)
        {
            // A null color means black.
            Color foreColor = color ?? Color.Black;
            // create the label
            Label label = new Label()
            {
                Font = this.Font,
                TextAlign = align,
                Text = text,
                AutoSize = autoSize,
                ForeColor = foreColor
            };
            int availableHeight = this.GetBodyBounds().Height;
            // The label height is only applied when it is not auto-sized and a positive share is
            // given. The formula is the same as in AddSizedControl.
            if (!autoSize && height > 0) label.Height = Convert.ToInt32(height * availableHeight) - this._spacing;
            // add the label to the modal
            this.AddControl(label, width, fill, name);
            return label;
        }
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // The title bar keeps a bold copy of whatever font the form uses.
            this.canvasPanel.Font = new Font(this.Font, FontStyle.Bold);
        }
        /**
         * <summary>
         * Adds a button to the modal footer with the given alignment
         * </summary>
         * <param name="button">The button</param>
         * <param name="alignment">The button alignment</param>
         */
        public void AlignControl(ActionButton button, ItemAlignment alignment)
        {
            // Buttons added here are only placed at the next layout pass, so they should be added
            // before the form is shown.
            this.buttons.Add(new KeyValuePair<ItemAlignment, Control>(alignment, button));
        }

        /**
         * <summary>
         * Adds a button in front of the other modal footer buttons
         * </summary>
         * <param name="text">The button text</param>
         * <param name="image">The button image</param>
         * <param name="action">The button action (a EventHandler)</param>
         * <param name="backColor">The button backcolor as hexadecimal string</param>
         * <param name="foreColor">The button forecolor as hexadecimal string</param>
         * <returns>The button added</returns>
         */
        public ActionButton PrependActionButton(string text, Image image = null, EventHandler action = null, string backColor = "", string foreColor = "")
        {
            // The 100 and 40 passed here replace CreateButton's default width of 150.
            ActionButton button = this.CreateButton(text, image, 100, 40);
            // Empty color strings fall back to the prepend defaults. A non-empty string must be
            // something ColorTranslator.FromHtml accepts, or it throws.
            button.SetFillColor(ColorTranslator.FromHtml(string.IsNullOrEmpty(backColor) ? StringTable.GetPrependButtonBackColor() : backColor));
            button.ForeColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(foreColor) ? StringTable.GetPrependButtonForeColor() : foreColor);
            if (action != null) button.Click += action;
            // The button is inserted at the front of the list, so with the right panel's
            // right-to-left flow it ends up rightmost.
            this.buttons.Insert(0, new KeyValuePair<ItemAlignment, Control>(ItemAlignment.Right, button));
            return button;
        }

        /**
         * <summary>
         * Adds a button to the modal footer
         * </summary>
         * <param name="text">The button text</param>
         * <param name="image">The button image</param>
         * <param name="action">The button action (a EventHandler)</param>
         * <param name="backColor">The button backcolor as hexadecimal string</param>
         * <param name="foreColor">The button forecolor as hexadecimal string</param>
         * <returns>The button added</returns>
         */
        public ActionButton AddActionButton(string text, Image image = null, EventHandler action = null, string backColor = "", string foreColor = "")
        {
            ActionButton button = this.CreateButton(text, image, 100, 40);
            button.SetFillColor(ColorTranslator.FromHtml(string.IsNullOrEmpty(backColor) ? StringTable.GetActionButtonBackColor() : backColor));
            button.ForeColor = ColorTranslator.FromHtml(string.IsNullOrEmpty(foreColor) ? StringTable.GetActionButtonForeColor() : foreColor);
            if (action != null) button.Click += action;
            // Buttons added later go further left in the right-to-left footer panel.
            this.buttons.Add(new KeyValuePair<ItemAlignment, Control>(ItemAlignment.Right, button));
            return button;
        }

        /**
         * <summary>
         * Adds a "Cancel" button to the modal footer that closes the modal
         * </summary>
         * <param name="text">The button text</param>
         * <returns>The button added</returns>
         */
        public ActionButton AddCancelButton(string text = "Cancel")
        {
            // Both colors are passed as the default title string instead of empty strings, so that
            // string is what ColorTranslator.FromHtml parses.
            return this.AddActionButton(text, null, new EventHandler(cancelButton_Click), StringTable.GetString3(), StringTable.GetString3());
        }

        /**
         * <summary>
         * A generic Button factory
         * </summary>
         * <param name="text">The button text</param>
         * <param name="image">The button image</param>
         * <param name="width">The button width</param>
         * <param name="height">The button height</param>
         * <returns>An instance of a button</returns>
         */
        private ActionButton CreateButton(string text, Image image, int width = 150, int height = 40)
        {

            ActionButton button = new ActionButton()
            {
                Text = text,
                Image = image,
                Width = width,
                Height = height,
                ImageAlign = ContentAlignment.MiddleLeft
            };
            // These fill and fore colors are only placeholders. Both public add methods overwrite
            // them right away.
            button.SetFillColor(Color.Blue);
            button.ForeColor = Color.White;
            button.Cursor = Cursors.Hand;
            button.Font = this.Font;
            // The corner radius is a quarter of the height. For example, a 40-pixel button gets a
            // radius of 10.
            button.SetCornerRadius(height / 4);
            return button;
        }

        /**
         * <summary>
         * Gets a element by name.
         * </summary>
         * <param name="name">The element name.</param>
         * <returns>Element</returns>
         */
        public Control FindControl(string name)
        {
            // An unknown name returns null instead of throwing. A null name throws from
            // ContainsKey.
            if (this.elements.ContainsKey(name)) return this.elements[name];
            return null;
        }


        private void InitializeComponent()
        {
            // init the UI
            this.SuspendLayout();

            // 
            // Modal
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Name = StringTable.GetFormName();

            this.Load += new System.EventHandler(this.Modal_Load);
            this.ResumeLayout(false);
        }
        private void Modal_Load(object sender, EventArgs e)
        {
        }

        /**
         * <summary>Sets the footer buttons state to enabled or disabled.</summary>
         **/
        public void SetControlsEnabled(bool enabled)
        {
            // Only footer buttons are affected. The body elements keep their enabled state.
            foreach (KeyValuePair<ItemAlignment, Control> item in this.buttons)
                item.Value.Enabled = enabled;
        }

        /**
         * <summary>
         * Gets all the inputs
         * </summary>
         * <returns>The dictionary of inputs</returns>
         */
        public Dictionary<string, string> GetValues()
        {
            Dictionary<string, string> panelsData = new Dictionary<string, string>();
            foreach (string element in this.elements.Keys)
            {
                Control control = this.elements[element];
                // ThemedPanel is checked first, so fields report their own value, checkboxes
                // report "True" or "False", and every other control reports its Text.
                if (control is ThemedPanel) panelsData[element] = (control as ThemedPanel).GetValue();
                else if (control is CheckBox) panelsData[element] = (control as CheckBox).Checked.ToString();
                else panelsData[element] = control.Text;
            }
            return panelsData;
        }

        /**
         * <summary>
         * Checks that all the input fields are valid.
         * </summary>
         * <returns>True if all the input fields are valid, false otherwise</returns>
         */
        public bool AreInputsValid()
        {
            bool valid = true;
            foreach (string element in this.elements.Keys)
            {
                Control control = this.elements[element];
                // The loop does not stop at the first invalid field, so every ThemedPanel runs its
                // validation.
                if (control is ThemedPanel && !(control as ThemedPanel).ValidateInput()) valid = false;

            }
            return valid;
        }
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Dismiss();
        }
    }

    /// <summary>
    /// A flow panel whose auto size holds the rows (or columns) it lays out. Mono measures a
    /// FlowLayoutPanel at the size it is asked about: no size from a plain parent, which is one
    /// row whatever its MaximumSize, and its own current size from a parent flow panel, so the
    /// panel got the size of other rows than it laid out and clipped the rest. This one is always
    /// measured at its MaximumSize width, with no height limit.
    /// </summary>
    internal class WrapPanel : FlowLayoutPanel
    {
        public override Size GetPreferredSize(Size proposedSize) => base.GetPreferredSize(new Size(MaximumSize.Width, 0));
    }

    internal class NotificationStack
    {
        private static NotificationStack instance;

        //: Represents the number of notifications shown
        private int notificationCounter;

        //: Represents the left position of the notifications
        private int stackLeft;

        public int PaddingX
        {
            get { return this.paddingX; }
            set { this.paddingX = value; }
        }
        public int PaddingY
        {
            get { return this.paddingY; }
            set { this.paddingY = value; }
        }
        public Font ToastFont
        {
            get { return this.font; }
            set { this.font = value; }
        }
        //: Represents the notification position
        private ItemAlignment _position = ItemAlignment.Right;

        //: Represents the notification width
        private int notificationWidth = 400;

        //: Represents the notification horizontal padding
        private int paddingX = 100;

        //: Represents the notification vertical padding
        private int paddingY = 320;

        //: Represents the default backcolors when notification backcolor is not set
        private string[] palettes = new string[] {
            StringTable.GetToastColor1(),
            StringTable.GetToastColor2(),
            StringTable.GetToastColor3(),
            StringTable.GetString185()
        };

        //: Represents the margin to leave spaces between notifications and screen sides
        private int horizontalOffset = 4;

        //: Represents the vertical position of the next notification
        private int verticalOffset = 4;

        //: Represents the internal notifications collection
        private Dictionary<int, ToastNotification> notifications = new Dictionary<int, ToastNotification>();

        //: Represenets the font used to draw the notification
        private Font font = new Font(StringTable.GetString25(), 12, FontStyle.Regular);

        /// <summary>
        /// The width and position are fixed here. Through GetInstance, only the first caller's
        /// arguments take effect.
        /// </summary>
        public NotificationStack(int width = 400, ItemAlignment position = ItemAlignment.Right)
        {
            // set the notifications position
            this.notificationWidth = width;
            this._position = position;
            // in case of left notifications
            if (position == ItemAlignment.Left)
            {
                this.stackLeft = this.horizontalOffset;
            }
            //  in case of center notifications
            else if (position == ItemAlignment.Center)
            {
                // The horizontal placement uses the primary screen's working-area width and
                // ignores its left origin.
                this.stackLeft = (Screen.PrimaryScreen.WorkingArea.Width - width) / 2;
            }
            // in case of right notifications (defaults to right)
            else
            {
                this.stackLeft = Screen.PrimaryScreen.WorkingArea.Width - width - this.horizontalOffset;
            }
            // set the notifications vertical start position
            this.verticalOffset = Screen.PrimaryScreen.WorkingArea.Bottom - this.horizontalOffset;
        }

        /**
         * <summary>
         * Shows a notification on the stack
         * </summary>
         * <param name="message"></param>
         * <returns>The notification ID</returns>
         */
        public int Show(ToastMessage message)
        {
            // The counter is incremented first, so IDs start at 1. The same number serves as the
            // dictionary key and as the palette index.
            this.notificationCounter++;
            // if no backgroundColor was set then fetch the next default color
            if (!message.HasAccentColor())
                message.WithAccentColor(ColorTranslator.FromHtml(this.palettes[(this.notificationCounter - 1) % this.palettes.Length]));

            // assign default values to the notification
            ToastNotification toast = new ToastNotification(this.notificationCounter, message, this.ToastFont, this.notificationWidth, this.PaddingX, this.PaddingY, new Action<int>(this.notificationDeleted));
            // save the notification
            this.notifications[this.notificationCounter] = toast;
            // tell the notification where to place itself on the screen
            toast.ShowAt(new Point(this.stackLeft, this.verticalOffset));
            // update the position so that the notification following this one can be placed accordingly
            this.verticalOffset -= toast.GetHeight() + this.horizontalOffset;
            // returns the notification ID
            return this.notificationCounter;
        }

        /**
         * <summary>Called when a notification is removed from the view.</summary>
         */
        private void notificationDeleted(int uniqueId)
        {
            // is this notification still there?
            if (!this.notifications.ContainsKey(uniqueId)) return;
            // remove the dead notification
            this.notifications.Remove(uniqueId);
            // if all the notifications are gone reset the notification position and offset
            if (this.notifications.Count == 0) this.Reset();
        }

        /**
         * <summary>Resets counters.</summary>
         */
        private void Reset()
        {
            this.notificationCounter = 0;
            this.verticalOffset = Screen.PrimaryScreen.WorkingArea.Bottom - this.horizontalOffset;
        }

        /**
         * <summary>
         * Gets the shared notification stack
         * </summary>
         * <param name="width">The notification width</param>
         * <param name="position">The notification position</param>
         * <returns>The shared notification stack</returns>
         */
        public static NotificationStack GetInstance(int width = 400, ItemAlignment position = ItemAlignment.Right)
        {
            // The instance is created on first use, without locking. Arguments passed in later
            // calls are ignored.
            if (instance == null) instance = new NotificationStack(width, position);
            return instance;
        }
    }
}
