/*
 * Points AppState2.UserDataDir at a new random temporary folder and stores a number and a key
 * through KeyStore. It calls iew again so the asserts read what the file gave back rather than
 * what was set in memory. After iff and another iew, the key loads as empty and an absent name
 * gives the supplied default.
 */
using System.IO;
using App;
using App.Navigation;
using Xunit;

namespace Tests.Core
{
    [Collection("Database")]
    public class KeyStoreTests
    {
        [Fact]
        public void Values_survive_a_reload_from_the_file_and_a_cleared_key_stays_cleared()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            AppState2.UserDataDir = folder;
            try
            {
                KeyStore.iew();
                KeyStore.SetValue("tokens", 42);
                KeyStore.SaveKey("ABCDEFGHJKLM");
                KeyStore.iew();

                Assert.Equal(42, KeyStore.GetValue("tokens", 0));
                Assert.Equal("ABCDEFGHJKLM", KeyStore.ifg());

                KeyStore.iff();
                KeyStore.iew();
                Assert.Equal("", KeyStore.LoadKey());
                Assert.Equal(7, KeyStore.GetValue("missing", 7));
            }
            finally
            {
                // The test never creates the folder itself, so it may not exist if nothing was
                // written.
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
