using System.Threading;
using App;
using App.Navigation;

namespace Chat
{
    /// <summary>
    /// Card purchase of the checkout (CheckoutForm binds this name in namespace Chat): the
    /// contact details go to the server, which answers with the payment page to open. The licence
    /// comes back only through the sync reply (ApiResponse), which Start asks for.
    /// </summary>
    internal class UpdateChecker
    {
        public bool succeeded;
        public string statusMessage = StringTable.GetString3();
        public string userName = StringTable.GetString3();
        private readonly string phone;
        private readonly string email;
        private readonly string info;

        public UpdateChecker(string phone, string email, string info)
        {
            this.phone = phone;
            this.email = email;
            this.info = info;
        }

        /// <summary>
        /// Runs on the worker thread and returns once the server has answered.
        /// </summary>
        public void Check(bool silent)
        {
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                new ApiClient().PostThreeFields(phone, email, info, response =>
                {
                    statusMessage = response.GetMessage();
                    userName = (response.GetValue(StringTable.GetString293(), StringTable.GetString3()) ?? StringTable.GetString3()).ToString();
                    succeeded = response.IsSuccess() && !string.IsNullOrEmpty(userName);
                    done.Set();
                });
                done.WaitOne();
            }
        }

        /// <summary>
        /// Syncs with the server, whose reply carries the licence once the payment is through.
        /// </summary>
        public static void Start()
        {
            new ApiClient().UploadPendingRecords(null);
        }
    }
}
