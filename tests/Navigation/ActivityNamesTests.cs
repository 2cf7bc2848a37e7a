/*
 * With the static Navigator cleared, TryNavigate is expected to return false rather than open the
 * activity.
 */
using App.Navigation;
using Xunit;

namespace Tests.Navigation
{
    public class ActivityNamesTests
    {
        [Fact]
        public void Nothing_is_opened_while_no_main_window_is_registered()
        {
            ActivityNames.Navigator = null;

            Assert.False(ActivityNames.TryNavigate(ActivityNames.GameActivity, null));
        }
    }
}
