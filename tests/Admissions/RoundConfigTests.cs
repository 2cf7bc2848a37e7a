using System;
using System.IO;
using Admissions;
using App;
using App.Navigation;
using Dialogs;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Admissions
{
    [Collection("Database")]
    public class RoundConfigTests
    {
        [Fact]
        public void The_schedule_pairs_each_round_with_its_table_row_and_knows_when_rounds_remain()
        {
            TestDatabase.UseFreshCopy();
            long now = (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
            string schedule = JsonConvert.SerializeObject(new
            {
                Title = "Cup",
                RoundCount = 2,
                Rounds = new[] { new { Start = now - 7200, Duration = 3600 }, new { Start = now + 3600, Duration = 3600 } }
            });
            AppState.StatsFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(AppState.StatsFilePath, Convert.FromBase64String(Hasher.Encrypt(schedule, StringTable.GetString3())));

            RoundConfig config = new RoundConfig();

            Assert.Equal(2, config.rounds.Count);
            Assert.True(config.rounds[0].IsEnded());
            Assert.False(config.rounds[1].IsEnded());
            Assert.True(config.HasMoreRounds());
            // The first load stores a row for each round; the next one pairs them.
            Assert.Equal(2, new RoundConfig().rounds[1].GetTable().Id);

            File.Delete(AppState.StatsFilePath);
            Assert.Empty(new RoundConfig().rounds);
        }
    }
}
