/*
 * Builds two reusable pieces of screen chrome. TopBar creates a fixed-size root panel: an optional
 * header holding a back icon, a star icon, a centered title and an optional footer strip, above a
 * content panel. Close puts that root into the host control, either at once or through a
 * ControlTransition. SearchBox lays out a rounded text field with search and clear icons beside a
 * button and lays itself out again on every resize. It reports typed text to its listeners only
 * after typing pauses.
 */
using System;
using System.Drawing;
using System.IO.Compression;
using System.Windows.Forms;
using Chat;
using Admissions;
using Dialogs;
using App.Controls;
using SkiaSharp;

namespace App.Navigation {
    class TopBar {
        private System.Windows.Forms.Control root;
        private System.Windows.Forms.Control header;
        private System.Windows.Forms.Control content;
        private System.Windows.Forms.Control spacer;
        private System.Windows.Forms.Control footer;
        private System.Windows.Forms.Control host;
        private System.Windows.Forms.Control iconPanel;
        private System.Windows.Forms.PictureBox rightIcon;
        public System.Windows.Forms.PictureBox LeftIcon;
        public static Image RightIconNormal;
        public static Image LeftIconNormal;
        public static Image RightIconHover;
        public static Image LeftIconHover;

        /// <summary>
        /// Shared by every TopBar. Changing them affects only bars constructed afterwards, since
        /// the constructor and BuildHeader read them into control sizes.
        /// </summary>
        public static int DefaultWidth = 920;
        public static int DefaultHeight = 480;

        string caption = StringTable.GetString3();
        string subcaption = StringTable.GetString3();

        System.Windows.Forms.Label titleLabel;
        System.Windows.Forms.ToolTip toolTip;

        int margin = 4;
        int headerHeight = 40;
        int footerHeight = 32;
        public System.EventHandler Closing;
        public System.EventHandler Closed;
        public System.EventHandler RightActivated;
        public System.EventHandler LeftActivated;
        public System.EventHandler RightInvoked;

        public string Caption => caption;
        public string Subcaption => subcaption;
        public System.Windows.Forms.Control RootControl => root;
        public System.Windows.Forms.Control HeaderControl => header;
        public System.Windows.Forms.Control ContentControl => content;
        public System.Windows.Forms.Control SpacerControl => spacer;
        public System.Windows.Forms.Control FooterControl => footer;
        public System.Windows.Forms.Label Title => titleLabel;


        /// <summary>
        /// ヘッドの初期化
        /// </summary>
        public TopBar(System.Windows.Forms.Control hostControl, bool showHeader=true, bool showBack = true, bool showStar = false, bool showFooter = false) {
            host = hostControl;
            root = new System.Windows.Forms.Panel() {
                Width = DefaultWidth, Height = DefaultHeight,
            };

            int headerTotal = 0;
            int contentHeight = 0;
            // The header height counts a margin above and below the bar, plus one more margin and
            // the footer strip when showFooter is set. That gives 40 + 2 * 4 = 48 without a footer
            // and 40 + 32 + 3 * 4 = 84 with one. showFooter has no effect when showHeader is
            // false.
            if (showHeader) {
                //headerの大きさ
                if (showFooter) {
                    headerTotal = headerHeight + footerHeight + 3 * margin;
                } else {
                    headerTotal = headerHeight + 2 * margin;
                }

                System.Windows.Forms.Panel headerPanel = BuildHeader(headerTotal, showFooter, showBack, showStar);
                root.Controls.Add(headerPanel);
            }
            // The content panel fills what the header leaves and sits directly under it. Without a
            // footer, it is 480 - 48 = 432 high at Top 48; with no header, it takes the full 480
            // at Top 0.
            contentHeight = DefaultHeight - headerTotal;

            System.Windows.Forms.Panel contentPanel = new System.Windows.Forms.Panel() {
                Width = DefaultWidth, Height = contentHeight,
                Top = DefaultHeight - contentHeight,
                BackColor = Theme.WhiteColor,
            };
            content = contentPanel;
            root.Controls.Add(content);
        }


        /// <summary>
        /// Raises Closing first. Without an animation, the host's controls are cleared, this bar's
        /// root is added, and Closed is raised with a null sender. With an animation, host, root,
        /// animation and Closed go to a ControlTransition that is started at once.
        /// </summary>
        public void Close(AnimationBase animation = null) {
            if (Closing != null) {
                Closing.Invoke(this, null);
            }
            if (animation == null) {
                host.Controls.Clear();
                host.Controls.Add(root);
                if (Closed != null) {
                    Closed.Invoke(null, null);
                }
            }else {
                ControlTransition transition = new ControlTransition(host, root, animation, Closed, null);
                transition.Start();
            }
        }



        /// <summary>
        /// The bar row sits one margin in from the header's edges. The back icon docks right, the
        /// star icon docks left, and the title label spans the full bar width with its text
        /// centered.
        /// </summary>
        System.Windows.Forms.Panel BuildHeader(int height, bool showFooter, bool showBack, bool showStar) {
            System.Windows.Forms.Panel headerPanel = new System.Windows.Forms.Panel() {
                Width = DefaultWidth, Height = height,
                BackColor = Theme.SecondaryColor, ForeColor = Theme.BackgroundShade,
            };
            System.Windows.Forms.Panel bar = new System.Windows.Forms.Panel() {
                Width = DefaultWidth - 2 * margin, Height = headerHeight,
                Left = margin, Top = margin,
                Padding = new System.Windows.Forms.Padding(0),
            };

            int flowWidth = headerHeight + margin;
            if (showBack && showStar) {
                flowWidth += headerHeight + margin;
            }

            System.Windows.Forms.FlowLayoutPanel iconFlow = new System.Windows.Forms.FlowLayoutPanel() {
                Width = flowWidth, Height = headerHeight,
                FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight,
                Left = 0,
                Top = 0,
                AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };

            toolTip = new System.Windows.Forms.ToolTip() {
                IsBalloon = true,
            };

            if (showBack) {
                // Icons are square at headerHeight minus twice the margin, 40 - 8 = 32. They swap
                // between their normal and hover images on mouse enter and leave.
                rightIcon = new System.Windows.Forms.PictureBox() {
                    Width = headerHeight - 2 * margin, Height = headerHeight - 2 * margin,
                    Cursor = System.Windows.Forms.Cursors.Hand,
                    Image = RightIconNormal,
                    SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom,
                    Margin = new System.Windows.Forms.Padding(0, margin, margin, margin),
                    BackColor = System.Drawing.Color.Transparent,
                    Dock = System.Windows.Forms.DockStyle.Right,
                };
                rightIcon.Click += OnRightIconClick;
                rightIcon.MouseEnter += OnRightIconEnter;
                rightIcon.MouseLeave += OnRightIconLeave;

                bar.Controls.Add(rightIcon);

                toolTip.SetToolTip(rightIcon, "戻る");
            }

            if (showStar) {
                LeftIcon = new System.Windows.Forms.PictureBox() {
                    Width = headerHeight - 2 * margin, Height = headerHeight - 2 * margin,
                    Cursor = System.Windows.Forms.Cursors.Hand,
                    Image = LeftIconNormal,
                    SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom,
                    Margin = new System.Windows.Forms.Padding(0, margin, margin, margin),
                    BackColor = System.Drawing.Color.Transparent,
                    Dock = System.Windows.Forms.DockStyle.Left,
                };
                LeftIcon.Click += OnLeftIconClick;
                LeftIcon.MouseEnter += OnLeftIconEnter;
                LeftIcon.MouseLeave += OnLeftIconLeave;

                bar.Controls.Add(LeftIcon);

                toolTip.SetToolTip(LeftIcon, "スター");
            }


            titleLabel = new System.Windows.Forms.Label() {
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Width = bar.Width,
                Height = bar.Height,
                Font = FontSet.MediumBoldFont,
                ForeColor = Theme.BackgroundShade,
            };

            spacer = new System.Windows.Forms.Panel() {
                Dock = System.Windows.Forms.DockStyle.Right,
                Height = headerHeight,
                Width = headerHeight,
            };

            bar.Controls.Add(titleLabel);
            bar.Controls.Add(spacer);


            iconFlow.BringToFront();
            spacer.BringToFront();

            iconPanel = iconFlow;
            headerPanel.Controls.Add(bar);

            // The footer strip sits below the bar at Top 2 * 4 + 40 = 48 and is exposed through
            // FooterControl for callers to fill. Without a footer, FooterControl stays null.
            if (showFooter) {
                System.Windows.Forms.Panel footerPanel = new System.Windows.Forms.Panel() {
                    Width = DefaultWidth - 2 * margin, Height = footerHeight,
                    Left = margin, Top = 2 * margin + headerHeight,
                    Padding = new System.Windows.Forms.Padding(0),
                };
                footer = footerPanel;
                headerPanel.Controls.Add(footerPanel);
            }
            return headerPanel;
        }

        void OnRightIconLeave(object sender, System.EventArgs e) {
            rightIcon.Image = RightIconNormal;
        }

        void OnRightIconEnter(object sender, System.EventArgs e) {
            rightIcon.Image = RightIconHover;
        }

        void OnLeftIconLeave(object sender, System.EventArgs e) {
            LeftIcon.Image = LeftIconNormal;
        }

        void OnLeftIconEnter(object sender, System.EventArgs e) {
            LeftIcon.Image = LeftIconHover;
        }

        void OnLeftIconClick(object sender, System.EventArgs e) {
            LeftActivated?.Invoke(sender, e);
        }

        void OnRightIconClick(object sender, System.EventArgs e) {
            // RightInvoked runs first and receives the clicked PictureBox as sender;
            // RightActivated runs second and receives the TopBar.
            RightInvoked?.Invoke(sender, e);
            RightActivated?.Invoke(this, e);
        }

    }

    class SearchBox {
        int iconSize = 24;

        int padding = 4;

        private System.Windows.Forms.Panel surface;
        private RoundedPanel box;
        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.PictureBox searchIcon;
        private System.Windows.Forms.PictureBox clearIcon;
        private IconButton button;

        /// <summary>
        /// A multicast delegate combined through AddTextListener and RemoveTextListener. Each
        /// listener receives the text once typing pauses.
        /// </summary>
        private System.Action<string> textListeners;
        public System.Action Cleared;

        /// <summary>
        /// Decides whether the button on the right is shown and whether the box leaves room for it.
        /// Set it through SetClearVisible so that the layout is redone.
        /// </summary>
        public bool ClearVisible = true;
        /// <summary>
        /// Counts text changes so that a delayed notification can tell whether a newer change
        /// arrived. It wraps at 100000.
        /// </summary>
        private int version;

        public System.Windows.Forms.Control Surface() => surface;

        public string Text() => textBox.Text;

        public void AddTextListener(System.Action<string> listener) => textListeners += listener;

        public void RemoveTextListener(System.Action<string> listener) => textListeners -= listener;

        public bool IsClearVisible() => ClearVisible;

        public void SetClearVisible(bool visible) {
            ClearVisible = visible;
            Relayout();
        }


        public SearchBox() {
            Initialize();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        void Initialize() {
            var color = Theme.ProgressLightColor;
            box = new RoundedPanel();
            box.FillColor = color;
            box.CornerRadius = 8;
            box.Left = padding / 2;
            box.BorderWidth = 0;

            searchIcon = new System.Windows.Forms.PictureBox() {
                Width = iconSize, Height = iconSize,
                SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom,
                Image = ZenteVia.Properties.Resources.search,
                Left = padding,
            };
            box.Controls.Add(searchIcon);

            textBox = new System.Windows.Forms.TextBox() {
                Font = FontSet.MediumFont,
                BackColor = color,
                ForeColor = System.Drawing.Color.Black,
            };
            box.Controls.Add(textBox);
            textBox.Left = searchIcon.Right + padding / 2;

            clearIcon = new System.Windows.Forms.PictureBox() {
                Width = iconSize, Height = iconSize,
                SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom,
                Cursor = System.Windows.Forms.Cursors.Hand,
                Image = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.cancel, Theme.ProgressDarkColor),
            };
            clearIcon.Click += OnClearClick;
            box.Controls.Add(clearIcon);

            surface = new System.Windows.Forms.Panel() {
                Width = 300, Height = 100,
            };
            surface.Controls.Add(box);

            button = ControlFactory.CreateClickableLabel("classroom", 64, 28,
                0, 0, Theme.SelectionColor, null);
            surface.Controls.Add(button);

            // Handlers are hooked before surface.Width changes from 300 to 240. That change raises
            // Resize and runs the first Relayout, and the box resize it causes runs LayoutBox.
            surface.Resize += OnSurfaceResize;
            button.Click += OnButtonClick;
            box.Resize += OnBoxResize;

            surface.Width = 240;
            textBox.TextChanged += OnTextChanged;
        }

        /// <summary>
        /// 検索後のテキストボックス
        /// </summary>
        public void ClearText() {
            textBox.Clear();
        }

        /// <summary>
        /// 再レイアウト
        /// </summary>
        void Relayout() {
            // Places the button against the right edge, vertically centered, and gives the rounded
            // box the remaining width. For a 240-wide surface and a 64-wide button, button.Left =
            // 240 - 64 - 4 = 172 and box.Width = 172 - 4 - 2 = 166. With ClearVisible false,
            // box.Width = 238 - 6 = 232. box.Height is the surface height less 4, leaving a gap of
            // 2 above and below.
            int width = surface.Width;
            int height = surface.Height;

            button.Left = width - button.Width - padding;
            button.Top = (height - button.Height) / 2;
            button.Visible = ClearVisible;

            int right = ClearVisible ? button.Left : width - padding / 2;

            box.Width = right - padding - padding / 2;
            box.Height = height - padding;
            box.Top = (height - box.Height) / 2;
        }



        void LayoutBox() {
            // Centers the three children vertically in the box, pins the clear icon to the right
            // edge, and stretches the text box to end one padding before it. This runs on every
            // box resize, such as those Relayout causes.
            int width = box.ClientSize.Width;
            int height = box.ClientSize.Height;

            searchIcon.Top = (height - searchIcon.Height) / 2;
            textBox.Top = (height - textBox.Height) / 2;
            clearIcon.Top = (height - clearIcon.Height) / 2;
            clearIcon.Left = width - clearIcon.Width - padding;
            textBox.Width = clearIcon.Left - searchIcon.Right - padding;
        }

        /// <summary>
        /// キャンセルボタンを押したとき、テキストボックスをクリアする
        /// </summary>
        void OnClearClick(object sender, System.EventArgs e) {
            // Assigning the text raises TextChanged, so listeners hear about the clearing after
            // the usual delay.
            textBox.Text = StringTable.GetString3();
        }

        /// <summary>
        /// ヘッダサイズ変更
        /// </summary>
        void OnSurfaceResize(object sender, System.EventArgs e) {
            Relayout();
        }

        void OnButtonClick(object sender, System.EventArgs e) {
            // The button raises Cleared and leaves the text alone; only the clear icon empties the
            // text box.
            Cleared?.Invoke();
        }
        void OnBoxResize(object sender, System.EventArgs e) {
            LayoutBox();
        }

        void OnTextChanged(object sender, System.EventArgs e) {
            // Debounces typing. Each change bumps version and schedules a check after the delay of
            // 300 passed to AsyncInvoker.RunDelayedAsync. A check whose captured number no longer
            // equals version has been overtaken and returns. Typing a, b and c quickly sets
            // version to 1, 2 and 3, and only the third check notifies, with the text as it is at
            // that moment.
            version += 1;
            version %= 100000;
            int current = version;

            AsyncInvoker.RunDelayedAsync(() => {
                if (current != version) {
                    return;
                }
                textListeners?.Invoke(textBox.Text);
            }, 300);
        }
    }
}
