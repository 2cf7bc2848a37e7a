/*
 * Checks the admission-round schedule. With a fresh database copy and the schedule path pointed at
 * the data folder beside the tests, RoundConfig loads three rounds paired with table rows 1 to 3,
 * in ended, active and upcoming states, and both the timeline and the presenter show them. With
 * the path pointed at a missing file it loads none. A further test checks a round's active state
 * under a distant time zone.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Admissions;
using App.Navigation;
using Xunit;

namespace Tests.Admissions
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so these tests do not swap the database
    /// copy or the static schedule path under other "Database" classes.
    /// </summary>
    [Collection("Database")]
    public class RoundConfigTests
    {
        [Fact]
        public void The_shipped_rounds_on_a_fresh_database_come_with_the_rows_made_for_them_and_are_listed()
        {
            TestDatabase.UseFreshCopy();
            // Saved so the finally block can put the shared static path back, even after a failed
            // assertion.
            string schedule = AppState.StatsFilePath;
            AppState.StatsFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppState.DataFolderName, AppState.StatsFileName);
            try
            {
                RoundConfig config = new RoundConfig();

                // The ids come from each round's paired row, in round order.
                Assert.Equal(new[] { 1, 2, 3 }, config.rounds.Select(round => round.GetTable().Id));
                Assert.True(config.rounds[0].IsEnded());
                Assert.True(config.rounds[1].IsActive());
                Assert.True(config.rounds[2].IsUpcoming());
                // The canvas holds three child controls, matching the three rounds.
                Assert.Equal(3, new RoundTimeline(400, 300, config, null).Canvas().Controls.Count);
                // The page's presenter also shows the rounds on a plain panel.
                typeof(AppServices).GetField("settingsStore", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, config);
                Panel panel = new Panel { Width = 800, Height = 500 };
                Assert.Contains(new TimelinePresenter(panel).Content, panel.Controls.Cast<Control>());
                // The next load pairs the same rows.
                Assert.Equal(new[] { 1, 2, 3 }, new RoundConfig().rounds.Select(round => round.GetTable().Id));
            }
            finally
            {
                AppState.StatsFilePath = schedule;
            }
        }

        [Fact]
        public void A_round_that_began_a_minute_ago_is_open_in_a_zone_away_from_utc()
        {
            // Started 60 seconds ago with a length of 3600, so the round still has 3540 seconds to
            // run.
            long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60;

            // Kiritimati is fourteen hours ahead of UTC, so the active check must not move with
            // the local offset.
            TestTimeZone.Use("Pacific/Kiritimati", () => Assert.True(new RoundEntry(1, start, 3600, null, null).IsActive()));
        }

        [Fact]
        public void Without_a_schedule_there_are_no_rounds()
        {
            TestDatabase.UseFreshCopy();
            string schedule = AppState.StatsFilePath;
            // The schedule path points at a temp-folder file named "missing", so there is nothing
            // to read.
            AppState.StatsFilePath = Path.Combine(Path.GetTempPath(), "missing");
            try
            {
                Assert.Empty(new RoundConfig().rounds);
            }
            finally
            {
                AppState.StatsFilePath = schedule;
            }
        }
    }
}
