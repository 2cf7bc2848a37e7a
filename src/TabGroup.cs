/*
 * Holds a strip of TabBox tabs, laid out left to right or top to bottom, and keeps at most one tab
 * focused at a time. Each tab gets OnTabClicked as its click handler. That handler unfocuses the
 * tab recorded in lastClickTab and records the clicked one, after which the tab focuses itself. A
 * separator line runs along the bottom of a horizontal strip, or along the right edge of a
 * vertical strip unless the style is BACKGROUND.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public class TabGroup
{
    /// <summary>
    /// A missing style in the constructor becomes UNDERLINE, the zero value.
    /// </summary>
    public enum TabStyle
    {
        UNDERLINE = 0,
        BACKGROUND = 1,
        OVERLAP = 2,
        ARC = 3
    }

    private TabStyle tabStyle;
    private bool isVertical;
    public Color tabLineColor;
    public Panel panel;
    public TabBox lastClickTab;
    public List<TabBox> tabList;
    private Label lineLabel;
    private int tabHeight;
    private int tabWidth;
    private Color focusColor;
    private Color unfocusColor;
    private Color focusForeColor;
    private Color unfocusForeColor;
    private Font font;
    /// <summary>
    /// Default height of a vertical tab. tabHeight is only set for horizontal groups.
    /// </summary>
    private int verticalTabHeight = 40;

    public bool Visible
    {
        get { return panel.Visible; }
        set { panel.Visible = value; }
    }

    public int TabCount
    {
        get { return tabList.Count; }
    }

    public TabGroup(int width, int height, Color focusCol, Color focusForeCol, Font font, int lineThickness = 1, TabStyle? style = null, Color? unfocusCol = null, Color? unfocusForeCol = null, bool isVertical = false)
    {
        focusColor = focusCol;
        // With no unfocus colours given, unselected tabs get a transparent background and the same
        // text colour as focused tabs.
        unfocusColor = unfocusCol ?? Color.Transparent;
        focusForeColor = focusForeCol;
        unfocusForeColor = unfocusForeCol ?? focusForeColor;
        this.font = font;
        this.isVertical = isVertical;
        tabLineColor = focusColor;
        tabStyle = style.GetValueOrDefault();
        tabList = new List<TabBox>();
        panel = new Panel { Width = width, Height = height, BackColor = unfocusColor };

        if (!isVertical)
        {
            tabWidth = 130;
            panel.Resize += OnPanelResize;
            // One pixel is kept below the tabs for the separator line, which sits at Top =
            // tabHeight.
            tabHeight = height - 1;
            lineLabel = new Label { Top = tabHeight, Height = lineThickness, Width = width, BackColor = focusColor };
            panel.Controls.Add(lineLabel);
            return;
        }

        tabWidth = width;
        // BACKGROUND vertical groups have no separator, so tabs use the full width. Other vertical
        // styles give up one pixel on the right edge for the line.
        if (tabStyle != TabStyle.BACKGROUND)
        {
            tabWidth = width - 1;
            lineLabel = new Label { Left = width - 1, Top = 0, Width = lineThickness, Height = height, BackColor = focusColor };
            panel.Controls.Add(lineLabel);
        }
    }

    /// <summary>
    /// The height is tabH when it is positive, otherwise 40 for vertical groups or the group's tab
    /// height for horizontal ones. Horizontal tabs start at the previous tab's Right edge. Vertical
    /// tabs are moved to Left 0 and stacked under the previous tab's Bottom.
    /// </summary>
    public TabBox AddTab(string title, EventHandler actionHandler = null, int tabH = 0, Image icon = null)
    {
        int height = tabH > 0 ? tabH : isVertical ? verticalTabHeight : tabHeight;
        TabBox tab = new TabBox(title, tabWidth, height, NextTabLeft(), focusColor, unfocusColor, focusForeColor, unfocusForeColor, OnTabClicked, font, tabStyle, actionHandler, isVertical, icon);
        // Color is a struct, so each tab keeps the value copied here; changing the group's
        // tabLineColor later does not affect existing tabs.
        tab.tabLineColor = tabLineColor;
        if (isVertical)
        {
            tab.panel.Left = 0;
            tab.panel.Top = tabList.Count == 0 ? 0 : tabList[tabList.Count - 1].panel.Bottom;
        }
        panel.Controls.Add(tab.panel);
        tabList.Add(tab);
        return tab;
    }

    private int NextTabLeft()
    {
        int count = tabList.Count;
        if (count == 0)
        {
            return 0;
        }
        return tabList[count - 1].panel.Right;
    }

    private void OnTabClicked(object sender, EventArgs e)
    {
        if (lastClickTab != null)
        {
            lastClickTab.Unfocus();
        }
        lastClickTab = (TabBox)sender;
    }

    /// <summary>
    /// An index outside the list makes the List indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public void ClickTab(int index)
    {
        tabList[index].PerformClick();
    }

    /// <summary>
    /// Names are compared ordinally and ignoring case. The first match is clicked, and an unknown
    /// name does nothing.
    /// </summary>
    public void ClickTab(string tabName)
    {
        int index = 0;
        foreach (TabBox tab in tabList)
        {
            if (tab.name.Equals(tabName, StringComparison.OrdinalIgnoreCase))
            {
                tabList[index].PerformClick();
                return;
            }
            index++;
        }
    }

    private void OnPanelResize(object sender, EventArgs e)
    {
        if (lineLabel != null)
        {
            // Keeps the horizontal line as wide as the panel's inner width after padding, minus
            // the line's own Left offset.
            lineLabel.Width = panel.Width - panel.Padding.Left - panel.Padding.Right - lineLabel.Left;
        }
    }
}
