/*
 * Stores exam results, best scores and round rows through the repositories' callback-based
 * methods, then reads each one back to check it. Every test first points the database at a fresh
 * copy, so no test sees another test's rows. Each callback completes a TaskCompletionSource that
 * the test awaits through Within10s, so a callback that never fires fails the test instead of
 * hanging it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App;
using Chat;
using Xunit;

namespace Tests.Chat
{
    // Each test points the static database file at its own copy, so they must not run at once.
    [Collection("Database")]
    public class RepositoryTests
    {
        /// <summary>
        /// Waits for a callback-completed task but gives up after ten seconds; Assert.Same fails
        /// when the delay finishes first, so a missing callback is reported as a failure.
        /// </summary>
        private static async Task<T> Within10s<T>(TaskCompletionSource<T> done)
        {
            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(10000)));
            // The task has completed by this point, so Result returns at once without blocking.
            return done.Task.Result;
        }

        [Fact]
        public async Task A_finished_test_is_stored_and_read_back()
        {
            TestDatabase.UseFreshCopy();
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
            // The callback receives the stored row, including the Id it was given, which the
            // lookups below use.
            ResultRepository.AddResultFromSummary(finished, "Objective", "Exam", row => saved.TrySetResult(row));
            global::ZenteVia.ResultTable row0 = await Within10s(saved);

            global::ZenteVia.ResultTable stored = ResultRepository.FindResultById(row0.Id);
            Assert.Equal(finished.ExamId, stored.ContentName);
            Assert.Equal(finished.CurrentScore, stored.TotalScore);

            // Searches by whatever learner name the summary reports; in a fresh database only this
            // result should match.
            List<global::Admissions.SessionResult> readBack = ResultRepository.SearchSummaries(finished.LearnerName);
            Assert.Single(readBack);
            Assert.Equal(finished.ExamId, readBack[0].ExamId);
            Assert.Equal(finished.CurrentScore, readBack[0].CurrentScore);

            // The results page's filter by learner, whatever the case typed.
            TaskCompletionSource<List<global::ZenteVia.ResultTable>> filtered = new TaskCompletionSource<List<global::ZenteVia.ResultTable>>();
            // The lowercase "ada" must still match the stored "Ada", and the single row returned
            // must be the one saved above.
            ResultRepository.GetFilteredResults(rows => filtered.TrySetResult(rows), "ada", 0, 0, true);
            Assert.Equal(row0.Id, Assert.Single(await Within10s(filtered)).Id);
        }

        [Fact]
        public async Task A_score_is_replaced_only_by_a_better_or_faster_one()
        {
            TestDatabase.UseFreshCopy();
            // Traced: 7 in 300 is stored first; 5 in 100 is faster but lower, so it is kept out; 7
            // in 200 ties the score and is faster, so it replaces the first. The best row must
            // then read 7 in 200.
            foreach (var attempt in new[] { new { Score = 7.0, Time = 300 }, new { Score = 5.0, Time = 100 }, new { Score = 7.0, Time = 200 } })
            {
                TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
                ScoreRepository.SaveScore(new global::ZenteVia.ScoreTable { Tag = "cbt", Subject = "Physics", Score = attempt.Score, Time = attempt.Time }, () => done.TrySetResult(true));
                // Each save is awaited before the next one starts, so the comparisons happen in
                // this order.
                await Within10s(done);
            }

            TaskCompletionSource<global::ZenteVia.ScoreTable> loaded = new TaskCompletionSource<global::ZenteVia.ScoreTable>();
            ScoreRepository.LoadScore("cbt", "Physics", row => loaded.TrySetResult(row));
            global::ZenteVia.ScoreTable best = await Within10s(loaded);
            Assert.Equal(7.0, best.Score);
            Assert.Equal(200, best.Time);
        }

        [Fact]
        public async Task A_round_with_no_saved_row_is_inserted_by_the_upsert()
        {
            TestDatabase.UseFreshCopy();
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            // The fresh copy holds no round with Id 1, so the upsert has to insert the row.
            RoundTableRepository.AddRoundTableAsync(new global::ZenteVia.RoundTable { Id = 1, Round = 1, Subjects = "[]", Started = 1 }, () => done.TrySetResult(true));
            await Within10s(done);

            // Loading round 1 with no subject names must find exactly the inserted row, with its
            // Started value of 1.
            Assert.Equal(1, Assert.Single(RoundTableRepository.LoadOrCreateRounds(1, new string[0])).Started);
        }
    }
}
