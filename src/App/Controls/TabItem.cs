/*
 * Builds one clickable tab as a Panel. The panel holds an optional tinted icon, a title label and,
 * in every style but ARC, an indicator bar. Clicking the title or the icon runs OnClicked, which
 * calls the Activated callback, then Activate, then the optional Changed callback. Activate and
 * Deactivate share IsSelected and isHovered: the mouse handlers only set isHovered and then replay
 * whichever of the two matches IsSelected. The untinted icon is stored so that each repaint tints
 * that original rather than the previously tinted image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
    public class TabItem
    {
        #region MEMBERS
        private TabStrip.TabStyle style;
        public readonly string Key;

        /// <summary>
        /// This default is used only when the constructor receives a width of 0 or less; tabHeight
        /// is always replaced by the height argument.
        /// </summary>
        private int tabWidth = 130;
        private int tabHeight = 30;
        public Panel Container;
        public Label TitleLabel;
        public PictureBox IconBox;
        private Image icon;
        /// <summary>
        /// Shared by all tabs: it is both the bar's thickness and the height taken from the title
        /// and icon in horizontal layout.
        /// </summary>
        public static int IndicatorThickness = 4;
        public Label IndicatorLabel;
        public Color SelectedColor, NormalColor, IndicatorColor, SelectedTextColor, TextColor;
        public EventHandler Activated, Changed;
        public bool IsSelected;
        private bool isHovered;
        #endregion
        #region CTOR
        /// <summary>
        /// The icon is a square no taller than 30, inset iconMargin from the top and bottom. The
        /// title fills the remaining width but widens to its measured text width plus 40 when that
        /// is larger, and the panel grows to match. For width 130 and height 40: a 24-pixel icon at
        /// top 8 gives iconOffset 40 and a label of 90. Text measuring 70 then widens the label to
        /// 110 and the panel to 150.
        /// </summary>
        public TabItem(string text, int width, int height, int left, Color selectedColor, Color normalColor, Color selectedTextColor, Color textColor, EventHandler activated, Font font, TabStrip.TabStyle tabStyle, EventHandler changed = null, bool vertical = false, Image image = null)
        {
            Key = text;
            tabWidth = width > 0 ? width : tabWidth;
            tabHeight = height;
            SelectedColor = selectedColor;
            NormalColor = normalColor;
            SelectedTextColor = selectedTextColor;
            TextColor = textColor;
            Activated = activated;
            Changed = changed;
            style = tabStyle;
            IndicatorColor = SelectedColor;
            Container = new Panel
            {
                Width = tabWidth,
                Height = tabHeight,
                Left = left,
                Top = 0
            };
            int iconOffset = 0;
            int iconMargin = 8;
            icon = image;
            if (image != null)
            {
                int iconHeight = Math.Min(tabHeight - iconMargin * 2, Math.Min(30, tabHeight));
                int iconWidth = iconHeight;
                int iconTop = (tabHeight - iconHeight) / 2;
                IconBox = new PictureBox
                {
                    Top = iconTop,
                    Left = iconMargin,
                    Width = iconWidth,
                    Height = iconHeight,
                    Image = ImageExtensions.ApplyColorOverlay(image, TextColor),
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Cursor = Cursors.Hand
                };
                IconBox.Click += OnClicked;
                Container.Controls.Add(IconBox);
                iconOffset = iconWidth + iconMargin * 2;
            }
            int labelWidth = tabWidth - iconOffset;
            TitleLabel = new Label
            {
                Cursor = Cursors.Hand,
                Text = text,
                Width = tabWidth - iconOffset,
                Left = iconOffset,
                Top = 0,
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = false,
                Font = font,
                ForeColor = TextColor
            };
            if (vertical == true)
            {
                TitleLabel.TextAlign = ContentAlignment.MiddleLeft;
            }
            TitleLabel.Height = tabHeight;
            Size textSize = ImageExtensions.MeasureControlText(TitleLabel);
            int minimumWidth = textSize.Width + 40;
            labelWidth = Math.Max(labelWidth, minimumWidth);
            Container.Width = labelWidth + iconOffset;
            TitleLabel.Width = labelWidth;
            Container.Controls.Add(TitleLabel);
            // ARC tabs get no bar, so IndicatorLabel stays null and Activate and Deactivate skip
            // it.
            if (style != TabStrip.TabStyle.ARC)
            {
                // Vertical: a bar of IndicatorThickness runs down the left edge, followed by a
                // 10-pixel gap. The title and icon shift right by 14 and the title narrows by 14,
                // while the panel width is unchanged.
                if (vertical == true)
                {
                    int indicatorGap = 10;
                    IndicatorLabel = new Label
                    {
                        Width = IndicatorThickness,
                        Height = tabHeight,
                        Left = 0,
                        Top = 0
                    };
                    TitleLabel.Width = labelWidth - IndicatorThickness - indicatorGap;
                    TitleLabel.Left = iconOffset + IndicatorThickness + indicatorGap;
                    if (image != null)
                    {
                        IconBox.Left = IndicatorThickness + indicatorGap;
                    }
                    Container.Controls.Add(IndicatorLabel);
                }
                else
                {
                    // Horizontal: the title and icon lose IndicatorThickness of height, and the
                    // bar is placed at the title's bottom, which is height minus 4 with the
                    // default thickness.
                    IndicatorLabel = new Label
                    {
                        Width = tabWidth,
                        Height = IndicatorThickness,
                        Left = 0
                    };

                    TitleLabel.Height = tabHeight - IndicatorThickness;
                    if (image != null)
                    {
                        IconBox.Height = IconBox.Height - IndicatorThickness;
                    }
                    Container.Controls.Add(IndicatorLabel);
                    IndicatorLabel.Top = TitleLabel.Bottom;
                }
            }
            // Hover handlers are attached only to the title, so pointing at the icon leaves
            // isHovered unchanged.
            TitleLabel.Click += OnClicked;
            TitleLabel.MouseEnter += OnMouseEnter;
            TitleLabel.MouseLeave += OnMouseLeave;
        }
        #endregion
        #region METHODS
        /// <summary>
        /// Deactivate paints the hover colour from isHovered, but Activate ignores it, so a
        /// selected tab looks the same whether or not it is hovered.
        /// </summary>
        private void OnMouseLeave(object sender, EventArgs e)
        {
            isHovered = false;
            if (IsSelected == true)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }
        private void OnMouseEnter(object sender, EventArgs e)
        {
            isHovered = true;
            if (IsSelected == true)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }
        private void ShowArc()
        {
            TitleLabel.BackgroundImage = ImageExtensions.CreateBlobImage(TitleLabel, SelectedColor, NormalColor);
        }
        private void HideArc()
        {
            TitleLabel.BackgroundImage = null;
        }
        /// <summary>
        /// Follows the click path, so Activated and Changed receive null event args, and nothing
        /// happens when the tab is already selected.
        /// </summary>
        public void Select()
        {
            OnClicked(this, null);
        }
        /// <summary>
        /// Activated is invoked without a null check, so it must be supplied; it runs before
        /// Activate. Changed runs last and only when it is set.
        /// </summary>
        private void OnClicked(object sender, EventArgs e)
        {
            if (IsSelected == true)
            {
                return;
            }
            Activated(this, e);
            Activate();
            if (Changed != null)
            {
                Changed(this, e);
            }
        }
        /// <summary>
        /// A hovered unselected tab gets a lightened SelectedColor on its bar and, in BACKGROUND
        /// style, on its panel; otherwise those use NormalColor. ARC style removes the arc image.
        /// </summary>
        public void Deactivate()
        {
            IsSelected = false;
            if (IndicatorLabel != null)
            {
                IndicatorLabel.BackColor = isHovered ? ControlPaint.Light(SelectedColor) : NormalColor;
            }
            TitleLabel.ForeColor = TextColor;
            if (style == TabStrip.TabStyle.BACKGROUND)
            {
                Container.BackColor = isHovered ? ControlPaint.Light(SelectedColor) : NormalColor;
            }
            else if (style == TabStrip.TabStyle.ARC)
            {
                HideArc();
            }
            if (IconBox != null)
            {
                // The displayed image is disposed before it is replaced by a new tint of the
                // stored icon.
                IconBox.Image.Dispose();
                IconBox.Image = ImageExtensions.ApplyColorOverlay(icon, TextColor);
            }
        }

        /// <summary>
        /// UNDERLINE overwrites the text colour with SelectedColor after it is set to
        /// SelectedTextColor. OVERLAP has no branch of its own, so it only gets the bar and text
        /// colour changes.
        /// </summary>
        public void Activate()
        {
            IsSelected = true;
            if (IndicatorLabel != null)
            {
                IndicatorLabel.BackColor = IndicatorColor;
            }
            TitleLabel.ForeColor = SelectedTextColor;
            if (style == TabStrip.TabStyle.BACKGROUND)
            {
                Container.BackColor = SelectedColor;
            }
            else if (style == TabStrip.TabStyle.ARC)
            {
                ShowArc();
            }
            else if (style == TabStrip.TabStyle.UNDERLINE)
            {
                TitleLabel.ForeColor = SelectedColor;
            }
            if (IconBox != null)
            {
                IconBox.Image.Dispose();
                IconBox.Image = ImageExtensions.ApplyColorOverlay(icon, SelectedTextColor);
            }
        }
        #endregion
    }
}
