using System;
using System.Collections.Generic;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Xunit;

namespace Tests.Navigation
{
    public class BlockSchedulerTests
    {
        [Fact]
        public void A_plan_over_fewer_than_three_days_is_refused()
        {
            int start = (int)FormatHelper.ToUnixSeconds(new DateTime(2026, 12, 14));
            int end = (int)FormatHelper.ToUnixSeconds(new DateTime(2026, 12, 15));
            BlockScheduler scheduler = new BlockScheduler(start, end, new List<string> { "MONDAY" }, new List<long>(), new List<LectureFolder>());

            Assert.False(scheduler.TryPlan());
            Assert.Equal(StringTable.TooFewDaysMessage(), scheduler.GetStatusMessage());
            Assert.Null(scheduler.GetPlan());
        }
    }
}
