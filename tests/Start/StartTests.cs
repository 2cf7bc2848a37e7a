/*
 * Starts App.exe under mono as a child process, with HOME and XDG_DATA_HOME redirected into a
 * throwaway folder. It polls for the settings file the program writes there until the file's text
 * meets a condition, ninety seconds pass, or the process ends. Run returns the settings path and
 * kills the program if it is still running, and UserDatabase derives the database path from the
 * settings folder. The second test runs once to create the database, fills in the user row through
 * SQLite, then runs again.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests.Start
{
    // Runs the program as its users start it (mono App.exe, beside the tests with its data folder)
    // on a fresh user folder, and reads what the start left there: the per-user database copy and
    // the settings file, where the init worker counts the start and the main window's first load
    // advances a one-time counter.
    public class StartTests
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App.exe");

        private static string Run(string home, Func<string, bool> until, int extraSeconds = 0)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Exe + "\"") { UseShellExecute = false };
            // Redirecting these places the program's per-user folders inside home, so each test
            // starts with its own empty data.
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(home, ".local", "share");
            // MONO_IOMAP=all has Mono map path case and separators, so Windows-style paths inside
            // the program resolve on a case-sensitive file system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process program = Process.Start(info))
            {
                try
                {
                    DateTime deadline = DateTime.Now.AddSeconds(90);
                    string settings = null;
                    while (DateTime.Now < deadline && !program.HasExited)
                    {
                        // The search repeats on every pass because the program may not have
                        // written the file yet; AllDirectories finds it wherever under home it
                        // lands.
                        settings = Directory.GetFiles(home, "ssetting.tds", SearchOption.AllDirectories).FirstOrDefault();
                        if (settings != null && until(File.ReadAllText(settings)))
                            break;
                        Thread.Sleep(500);
                    }
                    // The extra seconds let the program keep running after the condition is met,
                    // so a later write can still show up before the caller reads the file.
                    Thread.Sleep(extraSeconds * 1000);
                    // Checked after the wait, so an exit during start fails here rather than
                    // letting a partial file be read.
                    Assert.False(program.HasExited, "the program ended during its start");
                    Assert.NotNull(settings);
                    return settings;
                }
                finally
                {
                    // In finally, so the kill happens even when an assertion above throws.
                    if (!program.HasExited)
                        program.Kill();
                }
            }
        }

        private static string UserDatabase(string settings)
        {
            return Path.Combine(Path.GetDirectoryName(settings), "wwf");
        }

        [Fact]
        public void A_first_start_makes_the_user_database_and_shows_registration_not_the_main_window()
        {
            string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);

            // Waits for 'ifk', then five more seconds, before checking that 'ifh' has still not
            // appeared.
            string settings = Run(home, text => text.Contains("ifk"), 5);

            Assert.DoesNotContain("ifh", File.ReadAllText(settings));
            using (SQLiteConnection db = new SQLiteConnection("Data Source=" + UserDatabase(settings)))
            {
                db.Open();
                // IFNULL counts null and empty names alike; exactly one such row is expected, the
                // user not yet registered.
                SQLiteCommand query = new SQLiteCommand("SELECT COUNT(*) FROM UserTable WHERE IFNULL(Name, '') = ''", db);
                Assert.Equal(1L, query.ExecuteScalar());
            }
        }

        [Fact]
        public void A_registered_user_gets_the_main_window()
        {
            string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            // No extra wait: this run only has to create the database, and Run kills the program
            // once the text appears.
            string settings = Run(home, text => text.Contains("ifk"));
            using (SQLiteConnection db = new SQLiteConnection("Data Source=" + UserDatabase(settings)))
            {
                db.Open();
                // What the registration form saves; the e-mail rule is a string-table pattern,
                // which its own token matches.
                SQLiteCommand register = new SQLiteCommand("UPDATE UserTable SET Name = @name, Email = @email, State = @state", db);
                register.Parameters.AddWithValue("@name", "Ada");
                register.Parameters.AddWithValue("@email", App.StringTable.GetString66());
                register.Parameters.AddWithValue("@state", "Lagos");
                // The UPDATE has no WHERE, so a count of 1 also confirms the table holds exactly
                // one user row.
                Assert.Equal(1, register.ExecuteNonQuery());
            }

            // The second run reuses home and the updated database, and polls until the settings
            // text contains 'ifh' or the deadline passes.
            Run(home, text => text.Contains("ifh"));
        }
    }
}
