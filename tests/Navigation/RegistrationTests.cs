using Xunit;
using ZenteVia;

namespace Tests.Navigation
{
    public class RegistrationTests
    {
        // The register button of RegistrationForm saves only when RegistrationDone() is true.
        [Fact]
        public void A_registration_without_a_name_is_refused()
        {
            UserTable user = new UserTable { Name = "", Email = "ada@example.com", Country = "Ghana", State = "Accra" };

            Assert.False(user.RegistrationDone());
        }
    }
}
