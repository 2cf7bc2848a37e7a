/*
 * Describes how one input field is checked and cleaned. A validator holds a name, an ordered list
 * of ValidationRule objects and an ordered list of TextTransform objects. Validate runs the rules
 * and leaves the outcome text in ErrorMessage, while ApplyTransforms separately trims and rewrites
 * the value. The static Create methods assemble preset validators for common column kinds.
 */
using App.Editors;
using System;
using System.Collections.Generic;

namespace Dialogs
{
    internal class FieldValidator
    {
        protected String fieldName = App.StringTable.GetString3();
        protected String errorMessage = App.StringTable.GetString3();

        public string FieldName { get { return fieldName; } set { fieldName = value; } }

        private bool allowEmpty = false;
        public bool AllowEmpty { get { return allowEmpty; } set { allowEmpty = value; } }

        public string ErrorMessage { get { return errorMessage; } }

        protected List<ValidationRule> rules;

        protected bool trimInput = false;
        public bool TrimInput { get { return trimInput; } set { trimInput = value; } }
        protected bool caseSensitive = false;

        protected List<TextTransform> transforms;
        public bool CaseSensitive { get { return caseSensitive; } set { caseSensitive = value; } }
        /// <summary>
        /// The second argument sets AllowEmpty, so passing true lets an empty value pass without
        /// running any rule.
        /// </summary>
        public FieldValidator(String name, bool mandatory = false, bool trim = true)
        {
            fieldName = name;
            AllowEmpty = mandatory;
            trimInput = trim;
            rules = new List<ValidationRule>();
            transforms = new List<TextTransform>();
        }

        public FieldValidator AddRule(ValidationRule validator)
        {
            rules.Add(validator);
            // Returning this lets calls be chained.
            return this;
        }

        public FieldValidator AddTransform(TextTransform validator)
        {
            transforms.Add(validator);
            return this;
        }

        public virtual bool Validate(string data)
        {
            // Null always fails with the string-table message, even when AllowEmpty is set.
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
            // Rules run in the order they were added, and the first failure stops the loop; with
            // no rules, any non-null string passes, including an empty one.
            foreach (var i in rules)
            {
                // The validator's name and settings are pushed into each rule just before IsValid,
                // so a rule shared with a clone checks with the settings of whichever validator is
                // calling.
                i.FieldName = FieldName;
                i.TrimInput = TrimInput;
                i.CaseSensitive = CaseSensitive;
                if (!i.IsValid(data))
                {
                    errorMessage = i.ErrorMessage;
                    return false;
                }
            }

            // Success replaces any message left by an earlier failed call.
            errorMessage = App.StringTable.GetString3();
            return true;
        }

        /// <summary>
        /// Rules and transforms are copied by reference, not duplicated.
        /// </summary>
        public virtual FieldValidator CloneWithName(string datavariablename)
        {
            // Only AllowEmpty, trimming and case settings carry over; the copy starts with the
            // default error message, not the current one.
            FieldValidator hi = new FieldValidator(datavariablename, this.AllowEmpty, trimInput);
            hi.CaseSensitive = CaseSensitive;
            foreach (var i in rules)
            {
                hi.AddRule(i);
            }
            foreach (var t in transforms)
            {
                hi.AddTransform(t);
            }
            return hi;
        }

        public String ApplyTransforms(String value)
        {
            // Trimming happens before the transforms, and each transform receives the previous
            // one's output; a null value throws when trimInput is set.
            if (trimInput) { value = value.Trim(); }
            foreach (var i in transforms)
            {
                value = i.Apply(value);
            }
            return value;
        }

        public static FieldValidator CreatePhoneField(String colname = "Phone Number", bool mandatory = false)
        {
            FieldValidator hi = new FieldValidator(colname, mandatory);
            hi.AddRule(new RegexRule(App.StringTable.tll()));
            // The country code comes from the string table, not from the transform's default.
            hi.AddTransform(new PhoneCountryCodeTransform(App.StringTable.tlm()));
            return hi;
        }

        public static FieldValidator CreateEmailField(String colname = "Email Address", bool mandatory = false)
        {
            FieldValidator hi = new FieldValidator(colname, mandatory);
            hi.AddRule(new RegexRule(App.StringTable.tln()));
            return hi;
        }

        public static FieldValidator CreateNameField(String colname = "Name", bool mandatory = false)
        {
            FieldValidator hi = new FieldValidator(colname, mandatory);
            // The length rule is added first, so a too-short name fails on it before the pattern
            // is checked.
            hi.AddRule(new LengthRule(2, 45));
            hi.AddRule(new RegexRule(App.StringTable.tlo()));
            hi.AddTransform(new TitleCaseTransform());
            return hi;
        }

        public static FieldValidator CreateRegnoField(String colname = "Regno", bool mandatory = false)
        {
            FieldValidator hi = new FieldValidator(colname, mandatory);
            hi.AddRule(new LengthRule(4, 20));
            hi.AddRule(new RegexRule(App.StringTable.tlp()));
            hi.AddTransform(new UpperCaseTransform());
            return hi;
        }

        public static FieldValidator CreateShortTextField(String colname, bool mandatory = true, bool upper = false)
        {
            // The mandatory argument is passed as the constructor's mandatory flag, and upper
            // controls the uppercase transform.
            FieldValidator hi = new FieldValidator(colname, mandatory);
            hi.AddRule(new LengthRule(1, 50));
            hi.AddRule(new RegexRule(App.StringTable.tlq()));
            if (upper)
            {
                hi.AddTransform(new UpperCaseTransform());
            }
            return hi;
        }

        public static FieldValidator CreateCodeField()
        {
            // This preset and CreateLengthRangeField pass trim false, so their rules see the raw
            // text.
            FieldValidator hi = new FieldValidator(App.StringTable.tlr(), false, false);
            hi.AddRule(new LengthRule(4, 50));
            return hi;
        }
        public static FieldValidator CreateLengthRangeField(String colname, int min = 2, int max = 100)
        {
            FieldValidator hi = new FieldValidator(colname, false, false);
            hi.AddRule(new LengthRule(min, max));
            hi.AddRule(new RegexRule(App.StringTable.tls()));
            return hi;
        }
    }
}
