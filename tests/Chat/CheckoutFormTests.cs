/*
 * Checks that CheckoutForm's private CheckProductKey refuses a made-up key. It must show exactly
 * one PopupDialog and leave both registration and the stored key unchanged.
 */
using System.Reflection;
using System.Runtime.Serialization;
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
            AppState.IsRegistered = false;
            string storedBefore = AppState.StoredKey;
            // Only the key check is exercised, so the window itself (prices, tabs) is not built.
            CheckoutForm checkout = (CheckoutForm)FormatterServices.GetUninitializedObject(typeof(CheckoutForm));
            // The only field given a value on the uninitialised form before the key check runs.
            checkout.HostControl = new Panel();

            // The refusal is a modal message; the timer closes it once it is open.
            int messagesShown = 0;
            // A Windows Forms timer ticks through the message loop that the modal dialog runs. It
            // can therefore find and close the dialog while Invoke is still blocked.
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += (sender, args) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is global::Dialogs.PopupDialog)
                    {
                        // The timer is stopped before closing the dialog, so only the first dialog
                        // is counted.
                        closer.Stop();
                        messagesShown++;
                        form.Close();
                        return;
                    }
                }
            };
            closer.Start();
            // The key is the first twelve characters of StringTable.wtg.
            typeof(CheckoutForm).GetMethod("CheckProductKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(checkout, new object[] { global::App.StringTable.wtg().Substring(0, 12) });
            closer.Stop();

            Assert.Equal(1, messagesShown);
            Assert.False(AppState.IsRegistered);
            // The stored key is compared with its value from before the call, not with a fixed
            // value.
            Assert.Equal(storedBefore, AppState.StoredKey);
        }
    }
}
