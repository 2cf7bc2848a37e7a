/*
 * Holds one user's test results for one material: the score, result text, time spent and date of
 * the first and best attempts, plus the attempt count. IsBestResult tells whether a new attempt
 * beats the stored best, and UpdateWith copies results from another instance.
 */
using App;
using App.Controls;
using System.Reflection;

namespace ZenteVia
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    class LectureTestTable
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string MaterialCode { get; set; }
        public int FirstScore { get; set; }
        public int BestScore { get; set; }
        public int AttemptCount { get; set; }
        public int BestAttemptNumber { get; set; }
        public string FirstResult { get; set; } = StringTable.GetString3();
        public string BestResult { get; set; } = StringTable.GetString3();
        public int FirstTimeSpent { get; set; }
        public int BestTimeSpent { get; set; }
        public long FirstDate { get; set; }
        public long BestDate { get; set; }
        public long LastDate { get; set; }
        public long EntryDate { get; set; }

        /// <summary>
        /// Id, Username, MaterialCode and EntryDate are kept. LastDate is set to the current time
        /// rather than copied.
        /// </summary>
        public void UpdateWith(LectureTestTable anotherTable)
        {
            FirstScore = anotherTable.FirstScore;
            BestScore = anotherTable.BestScore;
            AttemptCount = anotherTable.AttemptCount;
            BestAttemptNumber = anotherTable.BestAttemptNumber;
            FirstResult = anotherTable.FirstResult;
            BestResult = anotherTable.BestResult;
            FirstTimeSpent = anotherTable.FirstTimeSpent;
            BestTimeSpent = anotherTable.BestTimeSpent;
            FirstDate = anotherTable.FirstDate;
            BestDate = anotherTable.BestDate;
            LastDate = FormatHelper.NowInUnixSeconds();
        }

        /// <summary>
        /// A higher score wins, and an equal score wins only with less time. With BestScore 80 and
        /// BestTimeSpent 120, a score of 85 in any time gives true, 80 in 100 gives true, 80 in 120
        /// gives false and 75 gives false. On a fresh row, where both values are 0, any positive
        /// score counts as best.
        /// </summary>
        public bool IsBestResult(int score, int timeSpent)
        {
            if (score > BestScore)
            {
                return true;
            }
            if (score < BestScore)
            {
                return false;
            }
            return (timeSpent < BestTimeSpent);
        }
    }
}
