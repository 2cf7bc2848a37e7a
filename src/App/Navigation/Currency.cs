using System;
using System.Linq;

namespace App.Navigation
{
    class Currency
    {
        private string code = StringTable.GetString3();
        private string symbol = StringTable.GetString3();
        private double rate = 1;

        // default location is Nigeria
        private const string DefaultCurrency = "NGN";

        /**
         * Returns the [code]
         */
        public string Code
        {
            get { return this.code; }
        }

        /**
         * Returns the [symbol]
         */
        public string Symbol
        {
            get { return this.symbol; }
        }

        /**
         * Returns the [rate]
         */
        public double Rate
        {
            get { return this.rate; }
        }

        public Currency(string code, string symbol, double rate)
        {
            this.code = code;
            this.symbol = symbol;
            this.rate = rate;
        }

        /**
         * Check if the currency is the default one
         */
        public bool IsNgn()
        {
            // The comparison is case-insensitive. A null code throws.
            return (this.code.ToLower().Equals(StringTable.wte().ToLower()));
        }

        /**
         * Convert from default dollar price to local
         */
        public double ConvertToLocal(double dol)
        {
            // The rate is local units per dollar. With a rate of 1500, 2.0 becomes 3000.
            return dol * this.rate;
        }

        /**
         * Convert from local price to default dollar
         */
        public double ConvertFromLocal(double dol)
        {
            // This is the inverse of ConvertToLocal: with a rate of 1500, 3000 becomes 2.0. A zero
            // rate yields infinity or NaN rather than an exception.
            return dol / this.rate;
        }

        /**
         * Get the price from the dollar value
         */
        public string FormatAmount(double dol)
        {
            // The result is the code, the GetString49 separator, then the amount formatted with
            // wtf().
            string amt = string.Format(StringTable.wtf(), ConvertToLocal(dol));
            return this.code + StringTable.GetString49() + amt;
        }
    }



}
