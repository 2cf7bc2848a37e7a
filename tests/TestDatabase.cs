using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// A fresh copy of the bundled database (in the data folder beside the tests) as the program's
    /// database; tests that use it share the "Database" collection.
    /// </summary>
    internal static class TestDatabase
    {
        public static string UseFreshCopy()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GetString2781", "wwf"), file);
            global::AiChat.ZenteViaContext.DatabaseFile = file;
            return file;
        }
    }
}
