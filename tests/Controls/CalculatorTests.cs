using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests.Controls
{
    // The exam toolbar's calculator, as ExamWindow builds it, driven through its buttons and its display.
    public class CalculatorTests
    {
        [Fact]
        public void Seven_plus_five_gives_twelve_by_buttons_and_by_typing()
        {
            Panel window = new Panel();
            new Calculator(window, new Control[0], 300);
            Control[] all = Controls(window).ToArray();
            TextBox display = all.OfType<TextBox>().Single();
            void Press(string text) => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(all.OfType<Button>().First(i => i.Text.Trim() == text), new object[] { System.EventArgs.Empty });

            Press("7");
            Press("+");
            Press("5");
            Press(Localization.Strings.EqualsStr);
            Assert.Equal("12", display.Text);

            Press(Localization.Strings.ClearStr);
            display.Text = "7+5";
            Press(Localization.Strings.EqualsStr);
            Assert.Equal("12", display.Text);
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(i => new[] { i }.Concat(Controls(i)));
        }
    }
}
