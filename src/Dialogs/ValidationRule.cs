/*
 * Base for single checks that FieldValidator runs; derived rules implement IsValid, and
 * errorMessage is protected for them to fill, with HasErrorMessage reporting whether it is
 * non-empty.
 */
using System;

namespace Dialogs
{
    internal abstract class ValidationRule
    {
        protected String errorMessage = App.StringTable.GetString3();
        public String ErrorMessage { get { return errorMessage; } }

        protected bool caseSensitive;
        public bool CaseSensitive { get { return caseSensitive; } set { caseSensitive = value; } }

        /// <summary>
        /// FieldValidator overwrites this, CaseSensitive and FieldName before every IsValid call,
        /// so these defaults apply only when a rule is used on its own.
        /// </summary>
        protected bool trimInput = true;
        public bool TrimInput { get { return trimInput; } set { trimInput = value; } }

        protected string fieldName;
        public string FieldName { get { return fieldName; } set { fieldName = value; } }

        public ValidationRule(String name = "")
        {
            if (String.IsNullOrEmpty(name))
            {
                name = App.StringTable.tlt();
            }
            fieldName = name;
        }
        public abstract bool IsValid(string data);

        public bool HasErrorMessage()
        {
            return (!String.IsNullOrEmpty(errorMessage));
        }
    }
}
