/*
 * Text transform that rewrites a phone number's leading prefix into the configured country code.
 */
namespace App.Editors
{
    using System;
    using Dialogs;

    internal class PhoneCountryCodeTransform : TextTransform
    {
        private string countryCode;
        public PhoneCountryCodeTransform(string CountryCode = "+234")
        {
            countryCode = CountryCode;
        }
        public override string Apply(string CellValue)
        {
            // Values shorter than five characters are returned unchanged.
            if (String.IsNullOrEmpty(CellValue) || CellValue.Length < 5)
            {
                return CellValue;
            }
            if (CellValue.StartsWith(App.StringTable.GetString11()))
            {
                // Only the first character is dropped before the code is prepended.
                CellValue = countryCode + CellValue.Substring(1);
            }
            return CellValue;
        }
    }
}
