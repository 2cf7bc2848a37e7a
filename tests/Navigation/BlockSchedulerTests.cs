/*
 * Builds a BlockScheduler over a span given in Unix seconds with a list of weekday names, calls
 * TryPlan, and reads the outcome through GetStatusMessage and GetPlan. A one-day span is refused
 * with no plan. A two-week span with five weekdays is planned, and the plan then saves and loads
 * through SavedAnswerStore in a freshly pointed user folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Xunit;

namespace Tests.Navigation
{
    [Collection("Database")]
    public class BlockSchedulerTests
    {
        [Fact]
        public void A_plan_over_fewer_than_three_days_is_refused()
        {
            int start = (int)FormatHelper.ToUnixSeconds(new DateTime(2026, 12, 14));
            int end = (int)FormatHelper.ToUnixSeconds(new DateTime(2026, 12, 15));
            // The two times are one day apart, fewer than three, so TryPlan is expected to refuse.
            BlockScheduler scheduler = new BlockScheduler(start, end, new List<string> { "MONDAY" }, new List<long>(), new List<LectureFolder>());

            Assert.False(scheduler.TryPlan());
            Assert.Equal(StringTable.TooFewDaysMessage(), scheduler.GetStatusMessage());
            Assert.Null(scheduler.GetPlan());
        }

        [Fact]
        public void A_plan_over_two_weeks_keeps_the_weekdays_ticked_in_the_planner()
        {
            // Monday 14 to Sunday 27 December, Monday to Friday ticked, as the planner names them.
            int start = (int)FormatHelper.ToUnixSeconds(new DateTime(2026, 12, 14));
            int end = (int)FormatHelper.ToUnixSeconds(new DateTime(2026, 12, 27));
            // Weekday names come from the string table, not literal English names, so they match
            // what the planner passes.
            List<string> weekdays = new List<string> { StringTable.xgo(), StringTable.xgp(), StringTable.xgq(), StringTable.xgr(), StringTable.xgs() };
            BlockScheduler scheduler = new BlockScheduler(start, end, weekdays, new List<long>(), new List<LectureFolder>());

            // The status message is the assertion's failure text, so a refused plan reports why.
            Assert.True(scheduler.TryPlan(), scheduler.GetStatusMessage());
            Assert.Equal(StringTable.PlanReadyMessage(), scheduler.GetStatusMessage());
            // The planner saves the plan under the classroom's name, in a store that has none yet.
            AppState2.UserDataDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // iew runs after UserDataDir is repointed, so the store opens on the new folder.
            KeyStore.iew();
            Assert.True(global::Chat.SavedAnswerStore.SaveSession(scheduler.GetPlan(), "ADA"));
            Assert.NotNull(global::Chat.SavedAnswerStore.LoadSession("ADA"));
        }
    }
}
