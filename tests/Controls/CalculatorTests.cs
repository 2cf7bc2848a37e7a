/*
 * Builds a Calculator inside a bare Panel and walks the panel's control tree to find its one
 * TextBox display and its buttons. It then drives them by invoking the protected OnClick and
 * OnKeyPress through reflection, so no window or message loop is needed. Open hands back a
 * delegate that presses a button by its label, and each test asserts on the display's text
 * afterwards.
 */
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
            System.Action<string> Press = Open(out TextBox display);

            Press("7");
            Press("+");
            Press("5");
            Press(Localization.Strings.EqualsStr);
            Assert.Equal("12", display.Text);

            Press(Localization.Strings.ClearStr);
            display.Text = "7+5";
            Press(Localization.Strings.EqualsStr);
            Assert.Equal("12", display.Text);

            // The plus typed, the five pressed.
            Press(Localization.Strings.ClearStr);
            display.Text = "7";
            // OnKeyPress is protected on Control, so reflection raises the display's KeyPress
            // event as a typed '+' would, mixing the keyboard path with button presses.
            typeof(TextBox).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(display, new object[] { new KeyPressEventArgs('+') });
            Press("5");
            Press(Localization.Strings.EqualsStr);
            Assert.Equal("12", display.Text);
        }

        [Fact]
        public void Squaring_a_malformed_number_is_refused()
        {
            System.Action<string> Press = Open(out TextBox display);

            Press(".");
            Press(".");
            Press("5");
            // Two leading points make the display's text no valid number, so squaring is expected
            // to leave '..5' exactly as typed.
            Press(Localization.Strings.YSqrBaseStr + char.ConvertFromUtf32(178));
            Assert.Equal("..5", display.Text);
        }

        // The calculator in a window, its display, and a press of the button showing the text.
        private static System.Action<string> Open(out TextBox display)
        {
            Panel window = new Panel();
            new Calculator(window, new Control[0], 300);
            Control[] all = Controls(window).ToArray();
            display = all.OfType<TextBox>().Single();
            // First throws InvalidOperationException when no button's trimmed text matches, so a
            // misspelt label fails the test at the press rather than at an assertion.
            return text => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(all.OfType<Button>().First(i => i.Text.Trim() == text), new object[] { System.EventArgs.Empty });
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            // Depth-first walk: each child comes before its own descendants, so buttons and the
            // display are found however deeply the calculator nests them.
            return parent.Controls.Cast<Control>().SelectMany(i => new[] { i }.Concat(Controls(i)));
        }
    }
}
