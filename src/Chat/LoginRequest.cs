using System.Threading;
using App;
using App.Navigation;

namespace Chat
{
    /// <summary>
    /// Cash sale of the checkout: the sales point name and number go to the server, whose message
    /// is shown to the user.
    /// </summary>
    internal class LoginRequest
    {
        public string statusMessage = StringTable.GetString3();
        private readonly string name;
        private readonly string number;

        public LoginRequest(string name, string number)
        {
            this.name = name;
            this.number = number;
        }

        /// <summary>
        /// Runs on the worker thread and returns once the server has answered.
        /// </summary>
        public void LoginAsync()
        {
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                new ApiClient().PostCredentials(name, number, response =>
                {
                    statusMessage = response.GetMessage();
                    done.Set();
                });
                done.WaitOne();
            }
        }
    }
}
