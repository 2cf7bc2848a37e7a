/*
 * Creates FieldValidator instances with preset rule lists for two kinds of input. One is non-empty
 * text, length-limited, optionally restricted to given choices and checked against a pattern. The
 * other is a number within a range, also checked against a pattern. Each method adds its rules in
 * order and returns the validator.
 */
using App.Controls;
using Dialogs;
using AiChat;
using App.Navigation;
using App.Editors;
using App;
using ZenteVia;
using System.Windows.Forms;

namespace Admissions
{
    class PromptFactory
    {
        public static FieldValidator BuildUserPrompt(string[] choices, string fieldName = "Username", int maxLength = 50)
        {
            FieldValidator validator = new FieldValidator(fieldName, false, true);
            validator.AllowEmpty = false;
            validator.AddRule(new LengthRule(1, maxLength, StringTable.GetString3()));

            // A null or empty choices array adds no choice rule; only the length and pattern rules
            // apply.
            if (choices != null && choices.Length > 0)
            {
                validator.AddRule(new ChoiceRule(choices, StringTable.GetString3()));
            }

            validator.AddRule(new RegexRule(StringTable.GetString2509()));

            return validator;
        }

        public static FieldValidator BuildRangePrompt(string fieldName, int minimum = 0, int maximum = 100)
        {
            FieldValidator validator = new FieldValidator(fieldName, false, true);
            validator.AddRule(new RangeRule(minimum, maximum, StringTable.GetString3()));
            validator.AddRule(new RegexRule(StringTable.GetString2510()));
            return validator;
        }
    }
}
