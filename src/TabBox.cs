/*
 * Builds one clickable tab as a panel holding a title label, an optional icon and, unless the
 * style is ARC, a thin indicator label. Clicking the icon or title runs the owner's click handler,
 * then Focus, then the optional action handler. Focus and Unfocus repaint the tab for the active
 * style. Mouse enter and leave store the hover state and re-apply whichever of the two matches the
 * selected flag, so hover tints show only on unselected tabs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class TabBox
{
    /// <summary>
    /// Thickness in pixels of the indicator line, shared by every tab. It is the height of a
    /// horizontal tab's bottom line and the width of a vertical tab's left bar.
    /// </summary>
    public static int borderHeight = 4;

    private TabGroup.TabStyle tabStyle;
    public readonly string name;
    public Panel panel;
    public Label titleBox;
    public PictureBox iconBox;
    /// <summary>
    /// Keeps the untinted source image, so each Tint call starts from the original instead of from
    /// an earlier tinted copy.
    /// </summary>
    private Image iconImage;
    public Label lowerBorder;
    public Color focusColor;
    public Color unfocusColor;
    public Color tabLineColor;
    public Color focusForeColor;
    public Color unfocusForeColor;
    public EventHandler clickHandler;
    public EventHandler actionHandler;
    public bool selected;
    private bool hovered;
    /// <summary>
    /// Default width used when the constructor is given a width of zero or less.
    /// </summary>
    private int tabWidth = 130;
    private int tabHeight = 30;

    public TabBox(string title, int width, int height, int left, Color focusCol, Color unfocusCol, Color focusForeCol, Color unfocusForeCol, EventHandler chandler, Font font, TabGroup.TabStyle style, EventHandler actionH = null, bool isVertical = false, Image icon = null)
    {
        name = title;
        tabWidth = width > 0 ? width : tabWidth;
        tabHeight = height;
        focusColor = focusCol;
        unfocusColor = unfocusCol;
        focusForeColor = focusForeCol;
        unfocusForeColor = unfocusForeCol;
        clickHandler = chandler;
        actionHandler = actionH;
        tabStyle = style;
        // Starts as the focus colour. TabGroup.AddTab replaces it with the group's line colour
        // right after construction.
        tabLineColor = focusColor;
        panel = new Panel { Width = tabWidth, Height = tabHeight, Left = left, Top = 0 };

        int textLeft = 0;
        const int iconPadding = 8;
        iconImage = icon;
        if (icon != null)
        {
            // With a 40-pixel tab the icon is min(40 - 16, min(30, 40)) = 24 pixels, placed at top
            // (40 - 24) / 2 = 8, and the text then starts at 24 + 16 = 40.
            int iconSize = Math.Min(tabHeight - iconPadding * 2, Math.Min(30, tabHeight));
            int iconTop = (tabHeight - iconSize) / 2;
            iconBox = new PictureBox
            {
                Top = iconTop,
                Left = iconPadding,
                Width = iconSize,
                Height = iconSize,
                Image = CustomGraphics.Tint(icon, unfocusForeColor),
                SizeMode = PictureBoxSizeMode.Zoom,
                Cursor = Cursors.Hand
            };
            iconBox.Click += OnTabClick;
            panel.Controls.Add(iconBox);
            textLeft = iconSize + iconPadding * 2;
        }

        int textWidth = tabWidth - textLeft;
        titleBox = new Label
        {
            Cursor = Cursors.Hand,
            Text = title,
            Width = tabWidth - textLeft,
            Left = textLeft,
            Top = 0,
            TextAlign = ContentAlignment.MiddleCenter,
            AutoSize = false,
            Font = font,
            ForeColor = unfocusForeColor
        };
        if (isVertical)
        {
            titleBox.TextAlign = ContentAlignment.MiddleLeft;
        }
        titleBox.Height = tabHeight;
        Size textSize = CustomGraphics.TextSize(titleBox);
        // The title is never narrower than its measured text plus 40 pixels, and the panel grows
        // with it. Later tabs in a row therefore start at this panel's actual Right edge, which
        // may be past the requested width.
        int minWidth = textSize.Width + 40;
        textWidth = Math.Max(textWidth, minWidth);
        panel.Width = textWidth + textLeft;
        titleBox.Width = textWidth;
        panel.Controls.Add(titleBox);

        // ARC tabs get no indicator label, so lowerBorder stays null and Focus and Unfocus must
        // check for null before using it.
        if (tabStyle != TabGroup.TabStyle.ARC)
        {
            if (isVertical)
            {
                // For a vertical tab the border is a bar on the left edge. With borderHeight 4 and
                // this gap, the title and icon move 14 pixels to the right.
                const int borderGap = 10;
                lowerBorder = new Label { Width = borderHeight, Height = tabHeight, Left = 0, Top = 0 };
                titleBox.Width = textWidth - borderHeight - borderGap;
                titleBox.Left = textLeft + borderHeight + borderGap;
                if (icon != null)
                {
                    iconBox.Left = borderHeight + borderGap;
                }
                panel.Controls.Add(lowerBorder);
            }
            else
            {
                lowerBorder = new Label { Width = tabWidth, Height = borderHeight, Left = 0 };
                // The title is shortened by the border thickness so that the line, placed at
                // titleBox.Bottom, still fits inside the tab height.
                titleBox.Height = tabHeight - borderHeight;
                if (icon != null)
                {
                    iconBox.Height = iconBox.Height - borderHeight;
                }
                panel.Controls.Add(lowerBorder);
                lowerBorder.Top = titleBox.Bottom;
            }
        }

        titleBox.Click += OnTabClick;
        titleBox.MouseEnter += OnMouseEnter;
        titleBox.MouseLeave += OnMouseLeave;
    }

    /// <summary>
    /// Re-applies the current state after the hover flag changes, so an unselected tab drops its
    /// hover tint.
    /// </summary>
    private void OnMouseLeave(object sender, EventArgs e)
    {
        hovered = false;
        if (selected)
        {
            Focus();
            return;
        }
        Unfocus();
    }

    private void OnMouseEnter(object sender, EventArgs e)
    {
        hovered = true;
        if (selected)
        {
            Focus();
            return;
        }
        Unfocus();
    }

    private void DrawArcBackground()
    {
        titleBox.BackgroundImage = CustomGraphics.CurvedTrapezium(titleBox, focusColor, unfocusColor);
    }

    private void ClearArcBackground()
    {
        titleBox.BackgroundImage = null;
    }

    /// <summary>
    /// Passes null event data, so handlers reached through a programmatic click must not depend on
    /// the EventArgs.
    /// </summary>
    public void PerformClick()
    {
        OnTabClick(this, null);
    }

    /// <summary>
    /// An already selected tab ignores clicks. Otherwise clickHandler runs first so the group can
    /// unfocus the previous tab before this one paints itself focused. clickHandler has no null
    /// check and must be set.
    /// </summary>
    private void OnTabClick(object sender, EventArgs e)
    {
        if (selected)
        {
            return;
        }
        clickHandler(this, e);
        Focus();
        if (actionHandler != null)
        {
            actionHandler(this, e);
        }
    }

    /// <summary>
    /// When hovered, the border and, for BACKGROUND, the panel use a lightened focus colour;
    /// otherwise they use the unfocus colour. ARC removes the curved background image.
    /// </summary>
    public void Unfocus()
    {
        selected = false;
        if (lowerBorder != null)
        {
            lowerBorder.BackColor = hovered ? ControlPaint.Light(focusColor) : unfocusColor;
        }
        titleBox.ForeColor = unfocusForeColor;
        if (tabStyle == TabGroup.TabStyle.BACKGROUND)
        {
            panel.BackColor = hovered ? ControlPaint.Light(focusColor) : unfocusColor;
        }
        else if (tabStyle == TabGroup.TabStyle.ARC)
        {
            ClearArcBackground();
        }
        if (iconBox != null)
        {
            // The tinted image shown now is disposed before it is replaced, so each state change
            // releases one bitmap and creates one.
            iconBox.Image.Dispose();
            iconBox.Image = CustomGraphics.Tint(iconImage, unfocusForeColor);
        }
    }

    /// <summary>
    /// Marks the tab selected and paints the focus look. UNDERLINE sets the title colour to
    /// focusColor, overriding focusForeColor. OVERLAP has no branch of its own, so it only gets the
    /// border and text colours.
    /// </summary>
    public void Focus()
    {
        selected = true;
        if (lowerBorder != null)
        {
            lowerBorder.BackColor = tabLineColor;
        }
        titleBox.ForeColor = focusForeColor;
        if (tabStyle == TabGroup.TabStyle.BACKGROUND)
        {
            panel.BackColor = focusColor;
        }
        else if (tabStyle == TabGroup.TabStyle.ARC)
        {
            DrawArcBackground();
        }
        else if (tabStyle == TabGroup.TabStyle.UNDERLINE)
        {
            titleBox.ForeColor = focusColor;
        }
        if (iconBox != null)
        {
            iconBox.Image.Dispose();
            iconBox.Image = CustomGraphics.Tint(iconImage, focusForeColor);
        }
    }
}
