/*
 * Four string checks share one pattern. Each IsValid optionally trims the input, tests it and
 * stores a message in errorMessage before returning the result. The trimInput, caseSensitive,
 * errorMessage and fieldName members come from the ValidationRule base. errorMessage is
 * overwritten on every call, on success as well as failure, so it only describes the most recent
 * IsValid call.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Localization;

namespace Dialogs
{
    // The rules below came over from the other version's validators (App/Banners/keyinfo.cs). Their
    // messages still come from that version's string table.

    internal class RegexRule : ValidationRule
    {
        private string pattern;

        /// <summary>
        /// Stays null until the first IsValid call, then is reused for every later call.
        /// </summary>
        private Regex regex;

        public RegexRule(string pattern, string name = "") : base(name)
        {
            this.pattern = pattern;
        }

        public override bool IsValid(string value)
        {
            // Optional trimming happens before matching. The regex is built on first use with the
            // case setting then in effect and cached, so changing CaseSensitive later has no
            // effect.
            if (this.trimInput)
            {
                value = value.Trim();
            }
            if (this.regex == null)
            {
                if (this.caseSensitive)
                {
                    this.regex = new Regex(this.pattern);
                }
                else
                {
                    this.regex = new Regex(this.pattern, RegexOptions.IgnoreCase);
                }
            }
            // IsMatch finds a match anywhere in the text unless the pattern is anchored, so the
            // pattern "\d" accepts "a1b".
            bool flag = this.regex.IsMatch(value);
            if (flag)
            {
                // Success also overwrites the message, so an earlier failure's text does not
                // linger.
                this.errorMessage = App.StringTable.GetString3();
            }
            else
            {
                this.errorMessage = Strings.xst() + this.fieldName + Strings.xsu();
            }
            return flag;
        }
    }

    /// <summary>
    /// Accepts text whose length lies between the two bounds, counting both ends.
    /// </summary>
    internal class LengthRule : ValidationRule
    {
        private int minLength;

        private int maxLength;

        public LengthRule(int minLength, int maxLength, string name = "") : base(name)
        {
            this.minLength = minLength;
            this.maxLength = maxLength;
        }

        public override bool IsValid(string value)
        {
            if (this.trimInput)
            {
                value = value.Trim();
            }
            // Length counts UTF-16 code units and is taken after any trimming. With bounds 2 and
            // 5, "ab" passes and "abcdef" fails.
            bool flag = value.Length >= this.minLength && value.Length <= this.maxLength;
            if (flag)
            {
                this.errorMessage = App.StringTable.GetString3();
            }
            else if (this.minLength == this.maxLength)
            {
                // An exact length gets its own message. With both bounds set to 4, shq() is passed
                // as the third argument; with both set to 1, App.StringTable.GetString3() is
                // passed instead.
                string str = (this.maxLength > 1) ? Strings.shq() : App.StringTable.GetString3();
                this.errorMessage = string.Format(Strings.xsv(), this.fieldName, this.maxLength, str);
            }
            else
            {
                // The message has three slots, filled with the field name, the minimum and the
                // maximum.
                this.errorMessage = string.Format(Strings.xsw(), this.fieldName, this.minLength, this.maxLength);
            }
            return flag;
        }
    }

    /// <summary>
    /// Accepts text that parses as a double between the two bounds, counting both ends.
    /// </summary>
    internal class RangeRule : ValidationRule
    {
        private double minimum;

        private double maximum;

        public RangeRule(double minimum, double maximum, string name = "") : base(name)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public override bool IsValid(string value)
        {
            if (this.trimInput)
            {
                value = value.Trim();
            }
            bool flag = false;
            double num;
            // TryParse uses the current culture. With bounds 1 and 5, "3.5" passes and "7" fails
            // with the range message. "abc" fails with the not-a-number message, and flag stays
            // false.
            if (double.TryParse(value, out num))
            {
                flag = (num >= this.minimum && num <= this.maximum);
                if (flag)
                {
                    this.errorMessage = App.StringTable.GetString3();
                }
                else
                {
                    this.errorMessage = string.Format(Strings.xsx(), this.fieldName, this.minimum, this.maximum);
                }
            }
            else
            {
                this.errorMessage = this.fieldName + Strings.xsy();
            }
            return flag;
        }
    }

    /// <summary>
    /// Accepts only listed values or, when exclude is set, rejects listed values.
    /// </summary>
    internal class ChoiceRule : ValidationRule
    {
        private string[] values;

        private bool exclude;

        public ChoiceRule(string[] values, string name = "", bool exclude = false) : base(name)
        {
            this.values = values;
            this.exclude = exclude;
        }

        public override bool IsValid(string value)
        {
            if (this.trimInput)
            {
                value = value.Trim();
            }
            // A null or empty list accepts every input, whether or not exclude is set.
            if (this.values == null || this.values.Length == 0)
            {
                this.errorMessage = App.StringTable.GetString3();
                return true;
            }
            bool flag = false;
            if (this.caseSensitive)
            {
                // The default string equality is ordinal and case-sensitive; the other branch uses
                // OrdinalIgnoreCase.
                flag = this.values.Contains(value);
            }
            else
            {
                flag = this.values.Contains(value, StringComparer.OrdinalIgnoreCase);
            }
            // Example: with values {"admin"}, exclude set and case-insensitive matching, "Admin"
            // is found, flag turns false, and the xtb message is used.
            if (this.exclude)
            {
                flag = !flag;
            }
            if (flag)
            {
                this.errorMessage = App.StringTable.GetString3();
            }
            else if (this.exclude)
            {
                this.errorMessage = this.fieldName + Strings.xtb();
            }
            else
            {
                this.errorMessage = this.fieldName + Strings.xtc();
            }
            return flag;
        }
    }
}
