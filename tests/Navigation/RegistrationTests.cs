using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Navigation;
using Dialogs;
using Xunit;
using ZenteVia;

namespace Tests.Navigation
{
    [Collection("Database")]
    public class RegistrationTests
    {
        // The register button of RegistrationForm saves only when RegistrationDone() is true.
        [Fact]
        public void A_registration_without_a_name_is_refused()
        {
            UserTable user = new UserTable { Name = "", Email = "ada@example.com", Country = "Ghana", State = "Accra" };

            Assert.False(user.RegistrationDone());
        }

        // The profile form (top bar, user item) lays its fields out in rows of two; each must lie
        // inside the panel that holds them, or it is clipped out of sight.
        [Fact]
        public void The_profile_form_shows_every_field()
        {
            TestDatabase.UseFreshCopy();
            AppState2.UserDataDir = Path.GetTempPath();
            Control[] fields = null;
            Rectangle panel = Rectangle.Empty;
            Timer inspect = new Timer { Interval = 200 };
            inspect.Tick += (sender, args) =>
            {
                ModalDialog dialog = Application.OpenForms.OfType<ModalDialog>().FirstOrDefault();
                if (dialog == null) return;
                inspect.Stop();
                Control content = dialog.GetContentPanel();
                fields = content.Controls.Cast<Control>().ToArray();
                panel = new Rectangle(Point.Empty, content.Size);
                dialog.Close();
            };
            inspect.Start();

            new RegistrationForm(false).ShowModal(true, null, null);

            Assert.Equal(6, fields.Length);
            Assert.All(fields, field => Assert.True(panel.Contains(field.Bounds), field.Bounds + " outside " + panel));
        }
    }
}
