/*
 * Exercises dialog field validation. A code field added to a ModalDialog keeps the dialog invalid
 * until its text passes. FieldValidator applies its rules in the order they were added and keeps
 * the message of the first that fails. Its first constructor flag decides whether an empty string
 * can pass, and an excluding ChoiceRule ignores case.
 */
using System.Collections.Generic;
using App;
using Dialogs;
using Xunit;

namespace Tests.Dialogs
{
    public class FieldValidationTests
    {
        [Fact]
        public void A_dialog_field_is_valid_only_once_its_rules_pass()
        {
            ModalDialog dialog = new ModalDialog();
            // The initial text 'abc' is expected to fail the code field's rules and 'abcd' to
            // pass, so validity follows the text box's current text.
            TextInputPanel field = dialog.AddTextField("code", 1f, "abc", false, "code", FieldValidator.CreateCodeField());

            Assert.False(dialog.AreInputsValid());

            field.GetTextBox().Text = "abcd";
            Assert.True(dialog.AreInputsValid());
            Assert.Equal("abcd", dialog.GetValues()["code"]);
        }

        [Fact]
        public void Null_fails_and_empty_passes_only_when_allowed()
        {
            FieldValidator strict = new FieldValidator("name", false, true).AddRule(new LengthRule(2, 5));
            FieldValidator lenient = new FieldValidator("name", true, true).AddRule(new LengthRule(2, 5));

            Assert.False(strict.Validate(null));
            Assert.False(strict.Validate(""));
            Assert.True(lenient.Validate(""));
        }

        [Fact]
        public void The_first_failing_rule_gives_the_message()
        {
            FieldValidator validator = new FieldValidator("age", false, true)
                .AddRule(new RangeRule(1, 120, "age"))
                .AddRule(new LengthRule(1, 1, "age"));

            // 'abc' is not a number, so the range rule fails first and its message is kept.
            Assert.False(validator.Validate("abc"));
            Assert.Equal("age" + Localization.Strings.xsy(), validator.ErrorMessage);

            // '42' lies within 1 to 120 but is two characters long, so this time the length rule
            // supplies the message.
            Assert.False(validator.Validate("42"));
            Assert.StartsWith(Localization.Strings.xsv().Split(' ')[0], validator.ErrorMessage);
        }

        [Fact]
        public void An_excluding_choice_rule_rejects_listed_values_in_any_case()
        {
            ChoiceRule rule = new ChoiceRule(new[] { "Admin", "Root" }, "user", true);

            Assert.False(rule.IsValid("admin"));
            Assert.True(rule.IsValid("guest"));
        }
    }
}
