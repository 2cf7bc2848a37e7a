using System.Threading;
using App;
using App.Navigation;

namespace Chat
{
    /// <summary>
    /// Activation PIN lookup of the checkout: the PIN and the phone number it was bought with are
    /// sent to the server, which answers with the product key bought. That key is then checked by
    /// CheckoutForm.CheckProductKey like a typed one, so nothing here activates anything.
    /// </summary>
    internal class SearchRequest
    {
        public bool isFound;
        public string statusMessage = StringTable.GetString3();
        public string lvx = StringTable.GetString3();
        private readonly string key;
        private readonly string phone;

        public SearchRequest(string key, string phone)
        {
            this.key = key.Trim().ToUpper();
            this.phone = phone;
        }

        /// <summary>
        /// The PIN must have the activation-key form and a phone number must be given.
        /// </summary>
        public bool Validate()
        {
            if (!App.Navigation.DeviceInfo.IsValidKey10(key) || string.IsNullOrEmpty(phone))
            {
                statusMessage = StringTable.vop();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Answers without the network: the status is the text the user sends themselves.
        /// </summary>
        public void GetResult()
        {
            statusMessage = Highlight();
        }

        public string Highlight()
        {
            return key + " " + phone;
        }

        /// <summary>
        /// Runs on the worker thread and returns once the server has answered.
        /// </summary>
        public void lwa(string suffix)
        {
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                new ApiClient().PostTwoFields(key, phone + suffix, response =>
                {
                    statusMessage = response.GetMessage();
                    lvx = (response.GetValue(StringTable.wrl(), StringTable.GetString3()) ?? StringTable.GetString3()).ToString();
                    isFound = response.IsSuccess() && !string.IsNullOrEmpty(lvx);
                    done.Set();
                });
                done.WaitOne();
            }
        }
    }
}
