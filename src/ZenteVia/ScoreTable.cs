/*
 * Holds one score row per tag and subject and provides the comparison SaveScores uses to decide
 * whether a new result replaces the stored one.
 */
using System.Collections.Generic;
using App;

namespace ZenteVia
{
    /// <summary>
    /// 分数数据表
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    internal class ScoreTable
    {
        public int Id { get; set; }
        public string Tag { get; set; }
        public string Subject { get; set; }
        public double Score { get; set; }
        public double Percent { get; set; }
        public int Time { get; set; }
        public long UpdateDate { get; set; }

        /// <summary>
        /// Each field is placed under a key taken from StringTable.
        /// </summary>
        public Dictionary<string, object> ToMap()
        {
            return new Dictionary<string, object>()
            {
                { StringTable.uim(), Tag },
                { StringTable.umv(), Subject },
                { StringTable.umu(), Score },
                { StringTable.uub(), Percent },
                { StringTable.umq(), Time },
                { StringTable.uuc(), UpdateDate },
            };
        }

        /// <summary>
        /// A zero score never wins. Otherwise a stored row with zero score and zero time always
        /// loses, and after that a higher score wins, or an equal score with a smaller Time, e.g.
        /// 80 in 100 beats a stored 80 in 120.
        /// </summary>
        public bool IsBetterThan(ZenteVia.ScoreTable table)
        {
            if (Score == 0)
            {
                return false;
            }
            // 原有的分数为 0 ，总是覆盖
            if (table.Score == 0 && table.Time == 0)
            {
                return true;
            }
            // 比原有分数更好或者时间更快
            return Score > table.Score || 
                (Score == table.Score && Time < table.Time);
        }
    }
}
