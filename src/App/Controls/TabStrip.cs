/*
 * Lays out a row or column of TabItem objects inside one Panel and tracks which one is selected.
 * In horizontal mode each tab starts at the previous tab's right edge, and a separator line runs
 * beneath them and follows the container's width. In vertical mode tabs stack below the previous
 * tab, and a separator sits on the right edge unless the style is BACKGROUND. Each tab receives
 * OnTabActivated as its Activated callback, which deactivates the current SelectedTab and records
 * the new one before that tab paints itself active.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
    public class TabStrip
    {
        #region MEMBERS
        /// <summary>
        /// Used for vertical tabs when AddTab gets no positive height.
        /// </summary>
        private int verticalTabHeight = 40;
        private TabStyle style;
        private bool isVertical;
        private Label separatorLabel;
        private int tabHeight, tabWidth;
        public Color BaseColor;
        public Panel Container;
        public TabItem SelectedTab;
        public List<TabItem> Tabs;
        private Color selectedColor, backColor, selectedTextColor, textColor;
        private Font font;
        #endregion
        #region CONST
        /// <summary>
        /// Also serves as the offset of 1 when AddTab and NextTabLeft index the last tab, so
        /// changing it shifts those indexes too.
        /// </summary>
        private const int BorderSize = 1;
        #endregion
        #region EXTEND PROPERTIES
        public bool Visible
        {
            get
            {
                return Container.Visible;
            }

            set
            {
                Container.Visible = value;
            }
        }
        public int TabCount
        {
            get
            {
                return Tabs.Count;
            }
        }
        #endregion
        #region CTOR
        /// <summary>
        /// A missing back colour becomes Transparent, a missing text colour becomes the selected
        /// text colour, and a missing style becomes UNDERLINE, the enum's first member. Horizontal
        /// tabs are height minus BorderSize tall, leaving room for the separator just below them.
        /// Vertical tabs take the full width, minus BorderSize when a right-edge separator is
        /// drawn.
        /// </summary>
        public TabStrip(int width, int height, Color lineColor, Color tabSelectedTextColor, Font tabFont, int lineThickness = BorderSize, TabStyle? tabStyle = null, Color? tabBackColor = null, Color? tabTextColor = null, bool vertical = false)
        {
            selectedColor = lineColor;
            backColor = tabBackColor ?? Color.Transparent;
            selectedTextColor = tabSelectedTextColor;
            textColor = tabTextColor ?? selectedTextColor;
            font = tabFont;
            isVertical = vertical;
            BaseColor = selectedColor;
            style = tabStyle ?? default(TabStyle);
            Tabs = new List<TabItem>();
            Container = new Panel
            {
                Width = width,
                Height = height,
                BackColor = backColor
            };
            if (isVertical == false)
            {
                tabWidth = 130;
                Container.Resize += OnContainerResize;
                tabHeight = height - BorderSize;
                separatorLabel = new Label
                {
                    Top = tabHeight,
                    Height = lineThickness,
                    Width = width,
                    BackColor = selectedColor
                };
                Container.Controls.Add(separatorLabel);
                return;
            }
            tabWidth = width;
            if (!style.Equals(TabStyle.BACKGROUND))
            {
                tabWidth = width - BorderSize;
                separatorLabel = new Label
                {
                    Left = width - BorderSize,
                    Top = 0,
                    Width = lineThickness,
                    Height = height,
                    BackColor = selectedColor
                };
                Container.Controls.Add(separatorLabel);
            }
        }
        #endregion
        #region METHODS
        public TabItem AddTab(string text, EventHandler changed = null, int height = 0, Image image = null)
        {
            // A positive height argument wins; otherwise vertical tabs use verticalTabHeight and
            // horizontal ones the strip's tab height.
            int itemHeight = height > 0 ? height : isVertical ? verticalTabHeight : tabHeight;
            // The initializer replaces the tab's default indicator colour with BaseColor, so later
            // changes to BaseColor reach only tabs added afterwards.
            TabItem item = new TabItem(text, tabWidth, itemHeight, NextTabLeft(), selectedColor, backColor, selectedTextColor, textColor, OnTabActivated, font, style, changed, isVertical, image)
            {
                IndicatorColor = BaseColor
            };
            // Vertical tabs discard the computed left position and sit at the last tab's bottom
            // edge.
            if (isVertical)
            {
                item.Container.Left = 0;
                item.Container.Top = Tabs.Count == 0 ? 0 : Tabs[Tabs.Count - BorderSize].Container.Bottom;
            }
            Container.Controls.Add(item.Container);
            Tabs.Add(item);
            return item;
        }
        private int NextTabLeft()
        {
            int count = Tabs.Count;
            if (count == 0)
            {
                return 0;
            }
            return Tabs[count - BorderSize].Container.Right;
        }
        /// <summary>
        /// Runs inside TabItem.OnClicked before the new tab calls Activate; clicking the already
        /// selected tab never reaches here.
        /// </summary>
        private void OnTabActivated(object sender, EventArgs e)
        {
            if (SelectedTab != null)
            {
                SelectedTab.Deactivate();
            }
            SelectedTab = (TabItem)sender;
        }
        /// <summary>
        /// List indexing throws ArgumentOutOfRangeException for an index outside the tabs.
        /// </summary>
        public void SelectTab(int index)
        {
            Tabs[index].Select();
        }
        /// <summary>
        /// Keys are compared ordinally, ignoring case. The first match is selected, and no match
        /// does nothing.
        /// </summary>
        public void SelectTab(string key)
        {
            int index = 0;
            foreach (TabItem tab in Tabs)
            {
                if (tab.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    Tabs[index].Select();
                    return;
                }
                ++index;
            }
        }
        /// <summary>
        /// Subscribed only in horizontal mode; stretches the separator from its left position to
        /// the container's inner right edge.
        /// </summary>
        private void OnContainerResize(object sender, EventArgs e)
        {
            if (separatorLabel != null)
            {
                separatorLabel.Width = Container.Width - Container.Padding.Left - Container.Padding.Right - separatorLabel.Left;
            }
        }
        #endregion
        #region ENUM
        public enum TabStyle
        {
            UNDERLINE, BACKGROUND, OVERLAP, ARC
        }
        #endregion
    }
}
