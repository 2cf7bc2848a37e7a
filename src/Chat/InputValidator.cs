using App;

namespace Chat
{
    /// <summary>
    /// Bank transfer of the checkout. Nothing is sent: the details are checked and joined into the
    /// payment reference that the user copies into the transfer.
    /// </summary>
    internal class InputValidator
    {
        public string errorMessage = StringTable.GetString3();
        private readonly string country;
        private readonly string address;
        private readonly string price;
        private readonly string region;

        public InputValidator(string country, string address, string price, string region)
        {
            this.country = country;
            this.address = address;
            this.price = price;
            this.region = region;
        }

        /// <summary>
        /// True when every detail is given; the message is then the payment reference.
        /// </summary>
        public bool Submit()
        {
            if (string.IsNullOrEmpty(country) || string.IsNullOrEmpty(address) || string.IsNullOrEmpty(price) || string.IsNullOrEmpty(region))
            {
                errorMessage = StringTable.voq();
                return false;
            }
            errorMessage = BuildParameters();
            return true;
        }

        public string BuildParameters()
        {
            return string.Join(StringTable.GetString68(), country, address, region, price);
        }
    }
}
