/*
 * Saves a result row and reads it back through the recent-results query. It then writes the row to
 * both export file types and checks that each file reopens with the candidate's name. A second
 * test checks that the submit time is shown in the local zone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App;
using Chat;
using Dialogs;
using MiniExcelLibs;
using Xunit;

namespace Tests.Chat
{
    [Collection("Database")]
    public class ResultExportTests
    {
        [Fact]
        public async Task Saved_results_export_to_excel_and_csv_files_that_read_back()
        {
            TestDatabase.UseFreshCopy();
            global::ZenteVia.ResultTable saved = new global::ZenteVia.ResultTable
            {
                Username = "Ada", ContentName = "Mathematics", ExamType = "Objective", ExamMode = "Exam", TotalScore = 7, TotalMark = 10,
                TotalTimeSpent = 30, Subjects = "Mathematics", Scores = "7", Marks = "10", TimeSpents = "30", NumberQuestions = "10"
            };
            TaskCompletionSource<List<global::ZenteVia.ResultTable>> loaded = new TaskCompletionSource<List<global::ZenteVia.ResultTable>>();
            // The save's callback starts the read, so the query runs only after the row is stored.
            ResultRepository.SaveResult(saved, () => ResultRepository.GetRecentResults(false, results => loaded.TrySetResult(results)));
            Assert.Same(loaded.Task, await Task.WhenAny(loaded.Task, Task.Delay(10000)));
            // Each row becomes the column-to-value map that the exporter writes.
            List<Dictionary<string, object>> rows = (await loaded.Task).Select(result => result.ToExportMap(true)).ToList();

            foreach (string extension in new[] { StringTable.vfc(), StringTable.tli() })
            {
                // A unique temporary name for each extension keeps the two files, and repeated
                // runs, apart.
                string file = Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), extension);
                Assert.True(ExcelExporter.SaveToExcel(file, rows, StringTable.xpg()));

                // Querying with a header row turns each data row into a map keyed by column
                // heading; the single saved result must give exactly one such map.
                IDictionary<string, object> row = Assert.Single(MiniExcel.Query(file, true).Cast<IDictionary<string, object>>());
                Assert.Equal("Ada", row["Candidate"]);
            }
        }

        [Fact]
        public void The_submit_date_is_the_saved_moment_in_local_time()
        {
            // 1800000000 is 08:00 UTC on 15 January 2027, an hour later in Lagos.
            global::ZenteVia.ResultTable saved = new global::ZenteVia.ResultTable { EntryDate = 1800000000 };

            TestTimeZone.Use("Africa/Lagos", () => Assert.Equal("09:00 AM  January 15, 2027", saved.FormattedEntryDate()));
        }
    }
}
