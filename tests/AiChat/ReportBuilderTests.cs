/*
 * Checks ReportBuilder.BuildSummaryTable on ResultTable rows held in memory. The result is a table
 * keyed by header text, whose value column gives the count, the total time, the speed and the date
 * range. With a single row the table is empty.
 */
using System.Collections.Generic;
using AiChat;
using App;
using App.Controls;
using Xunit;
using ZenteVia;

namespace Tests.AiChat
{
    public class ReportBuilderTests
    {
        [Fact]
        public void The_summary_counts_the_saved_results_and_totals_their_time_and_speed()
        {
            // Saved out of date order: the range still runs from the earliest to the latest.
            var results = new List<ResultTable>
            {
                new ResultTable { TotalScore = 70, TotalTimeSpent = 600, EntryDate = 2000000 },
                new ResultTable { TotalScore = 50.4, TotalTimeSpent = 900, EntryDate = 1000000 },
                new ResultTable { TotalScore = 60, TotalTimeSpent = 300, EntryDate = 3000000 }
            };

            Dictionary<string, List<string>> table = ReportBuilder.BuildSummaryTable(results);
            List<string> values = table[StringTable.GetValueHeader()];

            // There are nine statistic rows, and the value column is read by position: 0 is the
            // count, 6 the total time, 7 the speed and 8 the date range.
            Assert.Equal(9, table[StringTable.GetStatisticHeader()].Count);
            Assert.Equal("3", values[0]);
            // 600 + 900 + 300 seconds = 1800 seconds in total.
            Assert.Equal(FormatHelper.ToLongDuration(1800), values[6]);
            // 180.4 points over 1800 seconds is 6.013 per minute.
            Assert.Equal(NumericHelpers.FormatNumber(180.4 * 60 / 1800, 3) + StringTable.GetSpeedUnitSuffix(), values[7]);
            // EntryDate is read as Unix seconds. The earliest (1000000) and the latest (3000000)
            // are joined by the separator, though the list holds them out of order.
            Assert.Equal(FormatHelper.FromUnixSeconds(1000000).ToString(StringTable.GetDateFormat()) + StringTable.GetDateRangeSeparator()
                + FormatHelper.FromUnixSeconds(3000000).ToString(StringTable.GetDateFormat()), values[8]);
        }

        [Fact]
        public void One_saved_result_is_too_little_for_a_summary()
        {
            var results = new List<ResultTable> { new ResultTable { TotalScore = 70, TotalTimeSpent = 600, EntryDate = 1000000 } };

            Assert.Empty(ReportBuilder.BuildSummaryTable(results));
        }
    }
}
