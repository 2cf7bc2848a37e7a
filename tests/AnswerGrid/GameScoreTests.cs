/*
 * Checks that a game tile's SaveScore writes to ScoreTable. A minimal GameTileBase subclass with a
 * fixed key and level saves a score on a hub built without its constructor. The test then polls a
 * fresh database copy, allowing the write to land some time after Finish returns.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Chat;
using Xunit;

namespace Tests.AnswerGrid
{
    [Collection("Database")]
    public class GameScoreTests
    {
        private class Game : GameTileBase
        {
            public Game(GameHub hub) : base(hub, "Game", new Bitmap(1, 1), "Maths")
            {
                // The threshold of 100 lies above the saved 42, which is the case this test
                // covers.
                scoreThreshold = 100;
            }

            public override string GetGameKey() => "Rush";
            public override string GetLevel() => "Easy";
            public void Finish(int score) => SaveScore(GetLevel(), score);
        }

        [Fact]
        public void A_game_score_below_the_threshold_reaches_ScoreTable()
        {
            string file = TestDatabase.UseFreshCopy();

            // GetUninitializedObject skips GameHub's constructor, so only the container field set
            // next holds a value.
            GameHub hub = (GameHub)FormatterServices.GetUninitializedObject(typeof(GameHub));
            hub.container = new Panel { Width = 300, Height = 200 };
            new Game(hub).Finish(42);

            object stored = null;
            // Up to 100 polls 100 ms apart, about ten seconds in all. Score comes back as a
            // double, hence 42D.
            for (int i = 0; i < 100 && !Equals(stored, 42D); i++)
            {
                Thread.Sleep(100);
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
                {
                    connection.Open();
                    // The tile's game key is matched as Tag and its level as Subject.
                    using (SQLiteCommand command = new SQLiteCommand("SELECT Score FROM ScoreTable WHERE Tag = 'Rush' AND Subject = 'Easy'", connection))
                    {
                        stored = command.ExecuteScalar();
                    }
                }
            }
            Assert.Equal(42D, stored);
        }
    }
}
