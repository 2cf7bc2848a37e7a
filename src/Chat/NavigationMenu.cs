/*
 * Builds a menu of image items plus a hosted progress bar, and exposes them so callers can hook
 * their events and place the root control. The items go into the layout panel in one fixed order,
 * with the progress bar last and aligned right. Refresh sets the user caption and shows or hides
 * the bar by session mode; UpdateTimer then moves the bar and sets its clock text. In study mode
 * both leave the bar alone apart from hiding it.
 */
using Admissions;
using App;
using App.Controls;
using App.Editors;
using App.Navigation;
using Dialogs;
using System.Windows.Forms;

namespace Chat
{
    internal partial class NavigationMenu
    {
        /// <summary>
        /// Same value as the item height passed to ItemLayoutPanel and the progress bar height.
        /// </summary>
        private const int ItemHeight = 48;
        private ItemLayoutPanel itemPanel;
        private ProgressBar2 progressBar;
        private ProgressBar2 scoreRing2;

        /// <summary>
        /// The layout panel's root control, which hosts all the items.
        /// </summary>
        public Control Container
        {
            get { return itemPanel.GetRootControl(); }
        }

        public EventSlot LogOutItem
        {
            get { return logOutItem; }
        }

        public RightImageMenuItemControl UserItem
        {
            get { return userItem; }
        }

        public EventSlot CalculatorItem
        {
            get { return calculatorItem; }
        }

        public EventSlot BookmarkItem
        {
            get { return bookmarkItem; }
        }

        public EventSlot ReportErrorItem
        {
            get { return reportErrorItem; }
        }

        public EventSlot DictionaryItem
        {
            get { return dictionaryItem; }
        }

        public EventSlot BotItem
        {
            get { return botItem; }
        }

        public ProgressBar2 ScoreRing2
        {
            get { return scoreRing2; }
            set { this.scoreRing2 = value; }
        }

        public HostedControlItem ProgressItem
        {
            get { return progressItem; }
        }

        public NavigationMenu()
        {
            this.InitializeItems();
        }

        private void InitializeItems()
        {
            // 48 and 8 are passed to ItemLayoutPanel as given; 48 matches the progress bar height
            // set below.
            this.itemPanel = new ItemLayoutPanel(Theme.SecondaryColor, 48, 8);
            this.logOutItem = ControlFactory.CreateImageMenuItem(StringTable.GetString1946(), UiResources.LogOutIcon, Lib.ItemAlignment.Left, StringTable.GetString3(), 26, 36);
            // userItem alone is a right-image item aligned right; every other menu item uses Left
            // alignment.
            this.userItem = ControlFactory.CreateRightImageMenuItem(StringTable.GetString1956(), UiResources.UserIcon, Lib.ItemAlignment.Right, StringTable.GetString3(), 26, 36);
            this.calculatorItem = ControlFactory.CreateImageMenuItem(StringTable.GetString42(), UiResources.CalculatorIcon, Lib.ItemAlignment.Left, StringTable.GetString3(), 26, 36);
            this.bookmarkItem = ControlFactory.CreateImageMenuItem(StringTable.GetString1957(), UiResources.BookmarkIcon, Lib.ItemAlignment.Left, StringTable.GetString3(), 26, 36);
            this.reportErrorItem = ControlFactory.CreateImageMenuItem(StringTable.GetString1958(), UiResources.ReportErrorIcon, Lib.ItemAlignment.Left, StringTable.GetString3(), 26, 36);
            this.dictionaryItem = ControlFactory.CreateImageMenuItem(StringTable.GetString1959(), UiResources.DictionaryIcon, Lib.ItemAlignment.Left, StringTable.GetString3(), 26, 36);
            this.botItem = ControlFactory.CreateImageMenuItem(StringTable.GetString1960(), UiResources.BotIcon, Lib.ItemAlignment.Left, StringTable.GetString3(), 26, 36);
            this.progressBar = new ProgressBar2()
            {
                Text = StringTable.GetString3(),
                Font = FontSet.SmallBoldFont,
                ForeColor = Theme.SecondaryShade
            };
            this.progressBar.EndCap = 0;
            this.progressBar.TrackColor = Theme.BackgroundColor;
            this.progressBar.ProgressColor = Theme.ButtonColor;
            this.progressBar.Minimum = 0;
            this.progressBar.Width = 124;
            this.progressBar.Height = 48;
            this.progressBar.StartCap = 0;
            // Start and end caps are 0, and an outline width of 1 draws the text assigned in
            // UpdateTimer as an outlined path.
            this.progressBar.OutlineWidth = 1;
            // Wrapping the bar as a hosted item lets it sit in the same panel as the menu items.
            this.progressItem = new HostedControlItem(this.progressBar);
            this.progressItem.SetAlignment(Lib.ItemAlignment.Right);
            this.itemPanel.AddItem((ItemBase)this.logOutItem);
            this.itemPanel.AddItem((ItemBase)this.userItem);
            this.itemPanel.AddItem((ItemBase)this.calculatorItem);
            this.itemPanel.AddItem((ItemBase)this.bookmarkItem);
            this.itemPanel.AddItem((ItemBase)this.reportErrorItem);
            this.itemPanel.AddItem((ItemBase)this.dictionaryItem);
            this.itemPanel.AddItem((ItemBase)this.botItem);
            // Added last, after all the menu items.
            this.itemPanel.AddItem((ItemBase)this.progressItem);
        }

        /// <summary>
        /// Only Refresh sets Maximum, so it runs before UpdateTimer to give the bar its range;
        /// Value then starts at RemainingCount within 0 to TotalCount.
        /// </summary>
        public void Refresh(PracticeSession session)
        {
            this.userItem.SetCaption(session.Category);
            // Study mode hides the bar; any other mode shows it and resets its range and value.
            if (session.IsStudyMode())
            {
                this.progressItem.SetIsVisible(false);
            }
            else
            {
                this.progressItem.SetIsVisible(true);
                this.progressBar.Maximum = session.TotalCount;
                this.progressBar.Value = session.RemainingCount;
            }
        }

        public void UpdateTimer(PracticeSession session)
        {
            // In study mode the bar is hidden by Refresh, so updates are skipped.
            if (session.IsStudyMode())
                return;
            this.progressBar.Value = session.RemainingCount;
            // RemainingCount is shown as clock text, so the count is treated as a time value for
            // the label.
            this.progressBar.Text = FormatHelper.ToClockText((long)session.RemainingCount);
        }
    }
}
