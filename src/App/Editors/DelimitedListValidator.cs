/*
 * Validates text holding a list of entries joined by Delimiter. Validate splits the text, can
 * reject repeated entries, and runs every inherited rule on each entry, stopping at the first
 * failure and leaving a message in errorMessage that names the failing entry. CloneAsDelimited
 * builds a copy that shares the same rule objects.
 */
namespace App.Editors
{
    internal class DelimitedListValidator : Dialogs.FieldValidator
    {
        private string delimiter = App.StringTable.GetString68();

        public string Delimiter { get { return delimiter; } set { delimiter = value; } }

        private bool checkDuplicates = true;
        public bool CheckDuplicates { get { return checkDuplicates; } set { checkDuplicates = value; } }

        public DelimitedListValidator(string name, bool mandatory = false, bool trim = true) : base(name, mandatory, trim) { }

        public override bool Validate(string data)
        {
            if (data == null)
            {
                errorMessage = App.StringTable.tlk();
                return false;
            }
            if (data.Length == 0 && this.AllowEmpty)
            {
                errorMessage = App.StringTable.GetString3();
                return true;
            }

            // RemoveEmptyEntries drops empty pieces, so with delimiter ',' the text 'a,,b' yields
            // two entries; entries keep any surrounding spaces at this point.
            string[] Rows = data.Split(new string[] { Delimiter }, System.StringSplitOptions.RemoveEmptyEntries);

            // Reached when the text is empty or holds only delimiters while AllowEmpty is false.
            if (Rows.Length == 0 && !this.AllowEmpty)
            {
                errorMessage = App.StringTable.tlk();
                return false;
            }

            System.Collections.Generic.List<string> existing = new System.Collections.Generic.List<string>();

            foreach (string row in Rows)
            {
                if (CheckDuplicates)
                {
                    // Duplicates are compared after trimming when TrimInput is set and lowercasing
                    // unless CaseSensitive, so ' Ab' and 'ab' collide; the message quotes the
                    // trimmed original entry.
                    string t = row;
                    if (TrimInput) { t = t.Trim(); }
                    if (!CaseSensitive) { t = t.ToLower(); }
                    if (existing.Contains(t))
                    {
                        errorMessage = App.StringTable.xis() + row.Trim();
                        return false;
                    }
                    existing.Add(t);
                }
                foreach (var i in rules)
                {
                    i.FieldName = FieldName;
                    i.TrimInput = TrimInput;
                    i.CaseSensitive = CaseSensitive;
                    // Each rule receives the untrimmed entry together with this validator's
                    // settings.
                    if (!i.IsValid(row))
                    {
                        errorMessage = i.ErrorMessage + App.StringTable.tam() + row + App.StringTable.GetString164();
                        return false;
                    }
                }
            }
            errorMessage = App.StringTable.GetString3();
            return true;
        }

        public DelimitedListValidator CloneAsDelimited(string datavariablename)
        {
            // The copy starts with CheckDuplicates true and no transforms, whatever this instance
            // holds.
            DelimitedListValidator hi = new DelimitedListValidator(datavariablename, this.AllowEmpty, TrimInput);
            hi.CaseSensitive = CaseSensitive;
            hi.Delimiter = Delimiter;
            foreach (var i in rules)
            {
                hi.AddRule(i);
            }
            return hi;
        }
    }
}
