/*
 * Builds the search screen inside a host control. A header panel holds a subject row, a query row
 * and a centred button, and a scrolling panel below it holds a WebBrowser for results. Sizes are
 * taken from the host once in the constructor, so later host resizes move nothing. Each row is a
 * DualBar whose left 30 percent carries a label and whose right part holds the input control;
 * SearchController reads the public controls and wires the button.
 */
using App.Controls;
using Chat;
using Admissions;
using Dialogs;
using System.Windows.Forms;
using System.Drawing;

namespace App.Navigation
{
    class SearchView
    {
        private Control host;

        public ComboBox SubjectBox;

        public TextBox QueryBox;

        public WebBrowser ResultsBrowser;

        public Button SearchButton;

        private int hostWidth;

        private int hostHeight;

        /// <summary>
        /// Margin between rows and around edges. headerHeight is only the panel's starting height
        /// and is replaced once the button is placed.
        /// </summary>
        private int spacing = 10;

        private int headerHeight = 100;

        private int rowHeight = 40;

        public SearchView(Control x)
        {
            host = x;
            hostWidth = x.Width;
            hostHeight = x.Height;
            BuildLayout();
        }
        /// <summary>
        /// The results panel is positioned from the search panel's Bottom, so the search panel must
        /// be built first.
        /// </summary>
        private void BuildLayout()
        {
            Control x = CreateSearchPanel();
            Control y = CreateResultsPanel(x.Bottom);
            host.Controls.Add(x);
            host.Controls.Add(y);
        }
        private Panel CreateSearchPanel()
        {
            Panel panel = new Panel
            {
                Width = hostWidth,
                Height = headerHeight,
                BackColor = Theme.BackgroundColor
            };
            // Row width inside the margins: with a host 800 wide, num is 780 and the label part is
            // 780*30/100 = 234.
            int num = hostWidth - 2 * spacing;
            int num3 = 30;
            DualBar left = new DualBar();
            left.LeftColor = Theme.SecondaryColor;
            left.RightColor = Color.White;
            left.LeftBorderColor = Theme.SecondaryShade;
            left.RightBorderColor = Color.Black;
            left.Font = FontSet.MediumFont;
            left.Width = num;
            left.Height = rowHeight;
            left.Left = spacing;
            left.Top = spacing;
            left.Percent = num3;
            left.LeftText = StringTable.vfe();
            SubjectBox = new ComboBox
            {
                Width = 300,
                Height = rowHeight - spacing,
                Left = num * 30 / 100 + spacing,
                Top = spacing,
                Font = FontSet.MediumFont,
                DropDownStyle = ComboBoxStyle.DropDownList,
                BackColor = Color.White
            };
            left.Controls.Add(SubjectBox);
            // Vertical offset that centres the combo box in the 40-high row; it is reused as the
            // gap after the label area and as the query box insets.
            int num4 = (left.Height - SubjectBox.Height) / 2;
            SubjectBox.Top = num4;
            SubjectBox.Left = num * 30 / 100 + num4;
            panel.Controls.Add(left);
            DualBar rightBlank = new DualBar();
            rightBlank.LeftColor = Theme.SecondaryColor;
            rightBlank.RightColor = Color.White;
            rightBlank.LeftBorderColor = Theme.SecondaryShade;
            rightBlank.RightBorderColor = Color.Black;
            rightBlank.Font = FontSet.MediumFont;
            rightBlank.Width = num;
            rightBlank.Height = rowHeight;
            rightBlank.Left = spacing;
            rightBlank.Top = spacing;
            rightBlank.Percent = num3;
            rightBlank.LeftText = StringTable.wyd();
            // Fills the rest of the row: with num 780 and an offset of 5, the width is 780 - 234 -
            // 10 = 536.
            QueryBox = new TextBox
            {
                Width = num - num * 30 / 100 - 2 * num4,
                Height = rowHeight - num4,
                Left = num * 30 / 100 + num4,
                Top = num4,
                Font = FontSet.MediumFont
            };
            rightBlank.Controls.Add(QueryBox);
            panel.Controls.Add(rightBlank);
            // Both rows start at Top = spacing; moving this one below the first gives Top 10 + 40
            // + 10 = 60.
            rightBlank.Top = left.Bottom + spacing;
            SearchButton = ControlFactory.CreateButton(StringTable.wye(), 0, 0, 0, 0);
            SearchButton.BackColor = Theme.ButtonColor;
            SearchButton.Left = (hostWidth - SearchButton.Width) / 2;
            SearchButton.Top = rightBlank.Bottom + spacing;
            panel.Controls.Add(SearchButton);
            // The panel ends one spacing below the button: with the button at 110, the height is
            // the button's bottom plus 10.
            panel.Height = SearchButton.Bottom + spacing;
            return panel;
        }
        private Panel CreateResultsPanel(int x)
        {
            Panel panel = new Panel
            {
                Top = x + spacing,
                Width = hostWidth,
                Height = hostHeight - x + spacing,
                AutoScroll = true
            };
            // Height is left to FitWebBrowserHeight on each DocumentCompleted; scrolling comes
            // from the panel's AutoScroll, not from the browser.
            ResultsBrowser = new WebBrowser
            {
                IsWebBrowserContextMenuEnabled = false,
                ScriptErrorsSuppressed = true,
                ScrollBarsEnabled = false,
                Top = spacing,
                Left = 2 * spacing,
                Width = hostWidth - 4 * spacing
            };
            ResultsBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(ControlLayoutHelpers.FitWebBrowserHeight);
            panel.Controls.Add(ResultsBrowser);
            return panel;
        }
    }
}
