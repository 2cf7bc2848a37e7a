using System;
using System.Reflection;
using System.Windows.Forms;
using App.Navigation;
using Dialogs;
using Xunit;

namespace Tests.Navigation
{
    [Collection("Database")]
    public class NavigationMenuTests
    {
        // The bell is not activatable (no highlight), but a click on it still runs the handler
        // the main window gives it, which opens the notifications page.
        [Fact]
        public void A_click_on_the_bell_runs_its_handler()
        {
            TestDatabase.UseFreshCopy();
            ItemBase bell = new NavigationMenu().GetNotifyItem();
            bool opened = false;
            bell.SetClickHandler(bell.GetClickHandler() + ((sender, args) => opened = true));

            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bell.GetHostControl(), new object[] { EventArgs.Empty });

            Assert.True(opened);
            Assert.False(bell.GetIsChecked());
        }
    }
}
