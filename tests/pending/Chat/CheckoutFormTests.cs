using System.Reflection;
using System.Windows.Forms;
using App.Navigation;
using Chat;
using Xunit;

namespace Tests.Chat
{
    public class CheckoutFormTests
    {
        [Fact]
        public void Checkout_refuses_a_made_up_product_key()
        {
            // Only the product key tab is built; the other tabs follow configuration flags.
            AppState.AllowPin = AppState.AllowBuy = AppState.AllowCardPay = AppState.AllowBankPay = AppState.AllowSalesPointPay = false;
            AppState.IsRegistered = false;
            string storedBefore = AppState.StoredKey;
            CheckoutForm checkout = new CheckoutForm(new Panel { Width = 1000, Height = 510 });

            // The refusal is a modal message; the timer closes it once it is open.
            int messagesShown = 0;
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += (sender, args) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is global::Dialogs.PopupDialog)
                    {
                        closer.Stop();
                        messagesShown++;
                        form.Close();
                        return;
                    }
                }
            };
            closer.Start();
            typeof(CheckoutForm).GetMethod("CheckProductKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(checkout, new object[] { global::App.StringTable.wtg().Substring(0, 12) });
            closer.Stop();

            Assert.Equal(1, messagesShown);
            Assert.False(AppState.IsRegistered);
            Assert.Equal(storedBefore, AppState.StoredKey);
        }
    }
}
