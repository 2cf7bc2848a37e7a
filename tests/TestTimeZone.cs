using System;

namespace Tests
{
    /// <summary>
    /// Runs a test's steps with another local time zone (Mono reads it from TZ), then puts the
    /// machine's own back.
    /// </summary>
    internal static class TestTimeZone
    {
        public static void Use(string zone, Action steps)
        {
            string saved = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            try
            {
                steps();
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", saved);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
