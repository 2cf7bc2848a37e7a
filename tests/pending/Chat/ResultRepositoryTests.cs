using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using App;
using Chat;
using Xunit;

namespace Tests.Chat
{
    public class ResultRepositoryTests
    {
        [Fact]
        public async Task A_finished_test_is_stored_and_read_back()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE TABLE ResultTable (Id INTEGER PRIMARY KEY AUTOINCREMENT, ContentName TEXT, ExamType TEXT, TotalScore REAL, TotalTimeSpent INTEGER, TimeProvided INTEGER, TotalMark REAL, TotalAttempted INTEGER, Data TEXT, UserId INTEGER, Username TEXT, ExamMode TEXT, Subjects TEXT, Scores TEXT, Marks TEXT, TimeSpents TEXT, NumberQuestions TEXT, EntryDate INTEGER)";
                    command.ExecuteNonQuery();
                }
            }
            global::AiChat.ZenteViaContext.DatabaseFile = file;

            global::Admissions.SessionResult finished = new global::Admissions.SessionResult(new Dictionary<string, object>
            {
                { StringTable.KeyExamId(), "Mathematics" }, { StringTable.KeyExamMode(), "Exam" },
                { StringTable.KeyStartTime(), 0 }, { StringTable.KeyNotes(), "Ada" },
                { StringTable.KeyItemCount(), 10 }, { StringTable.KeyTotalScore(), 7.0 },
                { StringTable.KeyDuration(), 30 }, { StringTable.KeyTotalTarget(), 10.0 },
                { StringTable.KeySkipCount(), 1 }, { StringTable.KeyHitCount(), 7 }, { StringTable.KeyMissCount(), 2 },
                { StringTable.KeyItems(), new Dictionary<string, Dictionary<string, object>>() }
            });

            TaskCompletionSource<global::ZenteVia.ResultTable> saved = new TaskCompletionSource<global::ZenteVia.ResultTable>();
            ResultRepository.AddResultFromSummary(finished, "Objective", "Exam", row => saved.TrySetResult(row));
            Assert.Same(saved.Task, await Task.WhenAny(saved.Task, Task.Delay(10000)));

            global::ZenteVia.ResultTable stored = ResultRepository.FindResultById(saved.Task.Result.Id);
            Assert.Equal(finished.ExamId, stored.ContentName);
            Assert.Equal(finished.CurrentScore, stored.TotalScore);

            List<global::Admissions.SessionResult> readBack = ResultRepository.SearchSummaries(finished.LearnerName);
            Assert.Single(readBack);
            Assert.Equal(finished.ExamId, readBack[0].ExamId);
            Assert.Equal(finished.CurrentScore, readBack[0].CurrentScore);
        }
    }
}
