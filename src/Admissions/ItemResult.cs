/*
 * Summarizes one subject's exam outcome, including counts, raw and scaled score and time,
 * per-group totals, per-key stats and per-question records. It can move between a live ExamRecord,
 * a key/value dictionary and back again. Both constructors fill the raw fields and then call
 * ResetScaled, so the scaled pair equals the raw pair until ScaleTo or ScaleToTime overwrites it.
 * ToDictionary writes the same keys the dictionary constructor reads, with group totals flattened
 * to three-number arrays through AnswerStat. ToExamRecord rebuilds a live record from a section's
 * matching question set, and two comparers order groups and stats by score, then time.
 */
using AiChat;
using App;
using App.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Admissions
{
    class ItemResult
    {
        public string SubjectName;
        /// <summary>
        /// DisplayName keeps this default when the object is built from a dictionary whose
        /// display-name entry is null.
        /// </summary>
        public string DisplayName = StringTable.GetString3();
        public string Note;
        private int questionTotal;
        private int answeredCount;
        private int correctCount;
        private int scoredCount;
        private double totalScore;
        private double totalTime;
        private int totalMarks;
        private double scaledTime;
        /// <summary>
        /// The scaled values start as copies of totalScore and totalTime and change only through
        /// ScaleTo or ScaleToTime; ToDictionary(true) exports them instead of the raw ones.
        /// </summary>
        private double scaledScore;

        private Dictionary<string, AnswerStat> groupTotals = new Dictionary<string, AnswerStat>();
        /// <summary>
        /// Defaults to true, and IsNested is always its negation; both constructors overwrite it
        /// from their source.
        /// </summary>
        private bool isFlat = true;

        /// <summary>
        /// Optional on the dictionary path, where it stays empty if the source has no entry for it.
        /// CompareStats reads two string-keyed entries from each inner dictionary and converts them
        /// to double.
        /// </summary>
        private Dictionary<int, Dictionary<string, object>> statsByKey = new Dictionary<int, Dictionary<string, object>>();

        /// <summary>
        /// Order matters here, because ToExamRecord restores these by index into the rebuilt
        /// record's questions.
        /// </summary>
        private List<QuestionRecord> questions = new List<QuestionRecord>();

        public bool IsFlat
        {
            get { return isFlat; }
        }

        public bool IsNested
        {
            get { return !isFlat; }
        }

        public int QuestionTotal
        {
            get { return questionTotal; }
        }

        public bool HasAnswers
        {
            get { return answeredCount > 0; }
        }

        public int AnsweredCount
        {
            get { return answeredCount; }
        }

        public double ScaledScore
        {
            get { return scaledScore; }
        }

        public double ScaledTime
        {
            get { return scaledTime; }
        }

        public int CorrectCount
        {
            get { return correctCount; }
        }

        public int ScoredCount
        {
            get { return scoredCount; }
        }

        public int TotalMarks
        {
            get { return totalMarks; }
        }

        public double TotalScore
        {
            get { return totalScore; }
        }

        public Dictionary<string, AnswerStat> GroupTotals
        {
            get { return groupTotals; }
        }

        public Dictionary<int, Dictionary<string, object>> StatsByKey
        {
            get { return statsByKey; }
        }

        public List<QuestionRecord> Questions
        {
            get { return questions; }
        }

        public ItemResult(ExamRecord record)
        {
            SubjectName = record.SubjectName;
            DisplayName = record.DisplayName;
            questionTotal = record.QuestionTotal;
            answeredCount = record.AnsweredCount;
            correctCount = record.CorrectCount;
            scoredCount = record.ScoredCount;
            totalScore = record.TotalScore;
            totalTime = record.TotalTime;
            totalMarks = record.TotalMarks;
            isFlat = record.IsFlat;

            // Each group's raw array is wrapped in an AnswerStat, which expects score, time and
            // count at indexes 0, 1 and 2.
            groupTotals = new Dictionary<string, AnswerStat>();
            Dictionary<string, double[]> totals = record.GetGroupTotals();
            foreach (string group in totals.Keys)
            {
                groupTotals[group] = new AnswerStat(group, totals[group]);
            }

            statsByKey = record.GetStatsByKey();

            // The question list is rebuilt from the record's dictionary form, which is the same
            // form ToDictionary emits and the dictionary constructor reads back.
            questions = record.ToDictionaries().Select(i => new QuestionRecord(i)).ToList();

            ResetScaled();
        }

        public ItemResult(Dictionary<string, object> data)
        {
            // These lookups use the indexer, so a missing key throws; only the stats and question
            // keys are probed with ContainsKey first.
            questionTotal = Convert.ToInt32(data[StringTable.vxj()]);
            SubjectName = data[StringTable.stx()].ToString();

            // The display-name key must still be present; only a null value is tolerated, and it
            // leaves the field's default in place.
            if (data[StringTable.umw()] != null)
            {
                DisplayName = data[StringTable.umw()].ToString();
            }

            totalMarks = Convert.ToInt32(data[StringTable.vxk()]);
            correctCount = Convert.ToInt32(data[StringTable.vxl()]);
            scoredCount = Convert.ToInt32(data[StringTable.vxm()]);
            isFlat = Convert.ToBoolean(data[StringTable.vxn()]);
            totalScore = Convert.ToDouble(data[StringTable.vxo()]);
            totalTime = Convert.ToDouble(data[StringTable.vxp()]);
            answeredCount = Convert.ToInt32(data[StringTable.vxq()]);

            Dictionary<string, double[]> totals = PracticeSession.ReadValue<Dictionary<string, double[]>>(data, StringTable.vxr());

            groupTotals = new Dictionary<string, AnswerStat>();
            foreach (string group in totals.Keys)
            {
                groupTotals[group] = new AnswerStat(group, totals[group]);
            }

            // Without this entry, statsByKey keeps the empty dictionary from its initializer, and
            // questions below behaves the same way.
            if (data.ContainsKey(StringTable.vxs()))
            {
                statsByKey = PracticeSession.ReadValue<Dictionary<int, Dictionary<string, object>>>(data, StringTable.vxs());
            }

            if (data.ContainsKey(StringTable.vxt()))
            {
                questions = PracticeSession.ReadList<Dictionary<string, object>>(data, StringTable.vxt()).Select(i => new QuestionRecord(i)).ToList();
            }

            ResetScaled();
        }

        /// <summary>
        /// Both constructors call this at their end; calling it later discards any scaling applied
        /// since.
        /// </summary>
        public void ResetScaled()
        {
            scaledScore = totalScore;
            scaledTime = totalTime;
        }

        /// <summary>
        /// With scaled false the raw score and time are written, so a dictionary made with scaled
        /// true and read back treats the scaled values as raw.
        /// </summary>
        public Dictionary<string, object> ToDictionary(bool scaled = false)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            result[StringTable.vxj()] = questionTotal;
            result[StringTable.stx()] = SubjectName;
            result[StringTable.umw()] = DisplayName;
            result[StringTable.vxk()] = totalMarks;
            result[StringTable.vxl()] = correctCount;
            result[StringTable.vxm()] = scoredCount;
            result[StringTable.vxn()] = isFlat;
            result[StringTable.vxo()] = scaled ? scaledScore : totalScore;
            result[StringTable.vxp()] = scaled ? scaledTime : totalTime;
            result[StringTable.vxq()] = answeredCount;

            // Group totals are written as name-to-array pairs in the score, time, count order that
            // AnswerStat's array constructor reads.
            Dictionary<string, double[]> totals = new Dictionary<string, double[]>();
            foreach (string group in groupTotals.Keys)
            {
                totals[group] = groupTotals[group].ToArray();
            }
            result[StringTable.vxr()] = totals;

            result[StringTable.vxs()] = statsByKey;

            result[StringTable.vxt()] = questions.Select(i => i.ToDictionary()).ToList();

            return result;
        }

        /// <summary>
        /// Returns 60 times the ratio of correct answers to total marks, rounded to one decimal
        /// with midpoints away from zero. For example, 7 correct of 45 marks gives 420/45 = 9.33,
        /// returned as 9.3. Zero marks returns 0 instead of dividing.
        /// </summary>
        public double GetRatePerMinute()
        {
            if (totalMarks == 0)
            {
                return 0;
            }
            return Math.Round(60 * correctCount / (double)totalMarks, 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Multiplies the gap between correctCount and scoredCount by rate; with 12 correct, 10
        /// scored and a rate of 0.25, the deduction is 0.5. If scoredCount exceeds correctCount,
        /// the result is negative.
        /// </summary>
        public double GetDeduction(double rate)
        {
            return (correctCount - scoredCount) * rate;
        }

        /// <summary>
        /// Subtracts the deduction, clamps the result at zero, then rescales score and time by
        /// target/total, rounding with Math.Round's default to-even rule. For example, totalScore
        /// 40, deduction 0.5, target 100 and total 200 give 39.5 * 0.5 = 19.75, stored as 20.
        /// </summary>
        public void ScaleTo(int target, double total, double rate)
        {
            double score = Math.Max(0, totalScore - GetDeduction(rate));

            scaledScore = (int)Math.Round(score * target / total);
            scaledTime = (int)Math.Round(totalTime * target / total);
        }

        /// <summary>
        /// Works like ScaleTo but divides by totalTime and sets scaledTime to target exactly; a
        /// score of 30 over 600 time units scaled to 1200 becomes 60.
        /// </summary>
        public void ScaleToTime(int target, double rate)
        {
            double score = Math.Max(0, totalScore - GetDeduction(rate));

            scaledScore = (int)Math.Round(score * target / totalTime);
            scaledTime = target;
        }

        public string FormatGroupTotals()
        {
            // Returns the default text when there are no groups or when the first key in
            // enumeration order is null or empty.
            if (GroupTotals.Count == 0 || string.IsNullOrEmpty(GroupTotals.Keys.ToList()[0]))
            {
                return StringTable.GetString3();
            }

            string text = StringTable.GetString3();

            // Appends one formatted entry per group in dictionary order, then trims the combined
            // text.
            foreach (string group in GroupTotals.Keys)
            {
                AnswerStat stat = GroupTotals[group];
                text += string.Format(StringTable.vxu(), group, stat.Score, stat.Time);
            }

            return text.Trim();
        }

        /// <summary>
        /// Produces one value per question, in the same order as Questions.
        /// </summary>
        public List<int> GetSkippedList()
        {
            return Questions.Select(i => i.GetSkipped()).ToList();
        }

        public List<string> GetSortedGroups()
        {
            List<string> groups = GroupTotals.Keys.ToList();
            groups.Sort(CompareGroups);

            return groups;
        }

        public List<int> GetSortedStatKeys()
        {
            List<int> keys = StatsByKey.Keys.ToList();
            keys.Sort(CompareStats);

            return keys;
        }

        public bool HasMultipleStats()
        {
            return StatsByKey.Count > 1;
        }

        /// <summary>
        /// Requires the section to hold a question set named SubjectName, and the rebuilt record
        /// must have at least as many questions as this result. The selection is reset before the
        /// document is built from the stored exam types.
        /// </summary>
        public ExamRecord ToExamRecord(ExamSection section)
        {
            QuizSet quizSet = section.FindGroup(SubjectName);

            quizSet.ResetSelection();

            System.Xml.Linq.XElement document = quizSet.BuildSelectionDocument(questions.Select(i => i.GetExamType()).ToList());

            ExamRecord record = new ExamRecord(quizSet, document, false, false, true, false);
            int count = questions.Count;
            for (int i = 0; i < count; i++)
            {
                // Restores each question's saved state by position, so the rebuilt record's
                // question order must match the selection document built from the same list.
                record.Questions[i].RestoreState(questions[i].ToDictionary(), true);
            }

            return record;
        }

        /// <summary>
        /// Puts the higher score first and, on equal scores, the shorter time first; groups (8,
        /// 120), (8, 90) and (10, 200) sort as (10, 200), (8, 90), (8, 120).
        /// </summary>
        private int CompareGroups(string first, string second)
        {
            AnswerStat stat1 = GroupTotals[first];
            AnswerStat stat2 = GroupTotals[second];

            if (!stat1.Score.Equals(stat2.Score))
            {
                return stat2.Score.CompareTo(stat1.Score);
            }

            return stat1.Time.CompareTo(stat2.Time);
        }

        /// <summary>
        /// Applies the same rule as CompareGroups to the score and time entries of each stats
        /// dictionary, after converting them to double.
        /// </summary>
        private int CompareStats(int first, int second)
        {
            Dictionary<string, object> stats1 = StatsByKey[first];
            Dictionary<string, object> stats2 = StatsByKey[second];

            double score1 = Convert.ToDouble(stats1[StringTable.umu()]);
            double score2 = Convert.ToDouble(stats2[StringTable.umu()]);

            double time1 = Convert.ToDouble(stats1[StringTable.utj()]);
            double time2 = Convert.ToDouble(stats2[StringTable.utj()]);

            if (!score1.Equals(score2))
            {
                return score2.CompareTo(score1);
            }

            return time1.CompareTo(time2);
        }
    }

    /// <summary>
    /// Holds a named triple of score, time and count; ToArray and the array constructor use the
    /// same index layout, so group totals survive serialization.
    /// </summary>
    class AnswerStat
    {
        private string name = StringTable.GetString3();
        private double score;
        private double time;
        private int count;

        public string Name
        {
            get { return name; }
        }

        public double Score
        {
            get { return score; }
            set { score = value; }
        }

        public double Time
        {
            get { return time; }
            set { time = value; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public AnswerStat(string name, double score, double time, int count)
        {
            this.name = name;
            this.score = score;
            this.time = time;
            this.count = count;
        }

        public AnswerStat(string name, double[] values)
        {
            this.name = name;
            score = values[0];
            time = values[1];
            // The count travels as a double inside the array and is converted back with
            // Convert.ToInt32, which rounds rather than truncates.
            count = Convert.ToInt32(values[2]);
        }

        public double[] ToArray()
        {
            return new double[] { score, time, count };
        }
    }
}
