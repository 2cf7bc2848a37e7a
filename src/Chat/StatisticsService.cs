using System;
using System.Collections.Generic;
using System.Linq;
using App;
using ZenteVia;

namespace Chat
{
    /// <summary>
    /// Practice statistics of a learner, worked out from the saved result rows (ResultTable): each
    /// row keeps its subjects with the score and mark of each, joined with GetString68. As the
    /// statistics are read from those rows, a new result adds to them once its row is saved.
    /// </summary>
    internal static class StatisticsService
    {
        /// <summary>
        /// Called after the result row of a finished test is saved; the row already carries what
        /// the statistics read, so done runs at once.
        /// </summary>
        public static void UpdateStatistics(Admissions.SessionResult information, string examType, Action done)
        {
            done?.Invoke();
        }

        /// <summary>
        /// Statistics per subject of the user's practices in one season (the content name of the
        /// result), for the given subject, or for all subjects when it is empty.
        /// </summary>
        public static Dictionary<string, TopicStatistics> GetTopicStatistics(string subject, string season, string user)
        {
            Dictionary<string, TopicStatistics> stats = new Dictionary<string, TopicStatistics>();
            foreach (ResultTable row in LoadRows(user))
            {
                if (!string.IsNullOrEmpty(season) && !string.Equals(row.ContentName, season, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string[] subjects = Split(row.Subjects);
                string[] scores = Split(row.Scores);
                string[] marks = Split(row.Marks);
                for (int i = 0; i < subjects.Length && i < scores.Length && i < marks.Length; i++)
                {
                    if (!string.IsNullOrEmpty(subject) && !string.Equals(subjects[i], subject, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (!stats.ContainsKey(subjects[i]))
                    {
                        stats[subjects[i]] = new TopicStatistics(subjects[i]);
                    }
                    stats[subjects[i]].Add(ToNumber(scores[i]), ToNumber(marks[i]));
                }
            }
            return stats;
        }

        /// <summary>
        /// The seasons (content names) in which the user practised the given subject, each once,
        /// in the order first practised.
        /// </summary>
        public static List<string> GetPracticedSeasons(string subject, string user)
        {
            List<string> seasons = new List<string>();
            foreach (ResultTable row in LoadRows(user).OrderBy(item => item.EntryDate))
            {
                if (Split(row.Subjects).Any(item => string.Equals(item, subject, StringComparison.OrdinalIgnoreCase)) && !seasons.Contains(row.ContentName))
                {
                    seasons.Add(row.ContentName);
                }
            }
            return seasons;
        }

        private static List<ResultTable> LoadRows(string user)
        {
            using (AiChat.ZenteViaContext db = new AiChat.ZenteViaContext())
            {
                string userUpper = string.IsNullOrEmpty(user) ? user : user.ToUpper();
                return db.ResultTable.Where(item => item.Username.ToUpper() == userUpper).ToList();
            }
        }

        private static string[] Split(string joined)
        {
            return string.IsNullOrEmpty(joined) ? new string[0] : joined.Split(new[] { StringTable.GetString68() }, StringSplitOptions.None);
        }

        private static double ToNumber(string text)
        {
            double value;
            return double.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }

    /// <summary>
    /// One subject's practices: how many, how many passed (at least half the mark), and the mean
    /// score and mean mark.
    /// </summary>
    internal class TopicStatistics
    {
        private readonly string title;
        private int lessonCount;
        private int passedCount;
        private double scoreSum;
        private double markSum;

        public TopicStatistics(string title)
        {
            this.title = title;
        }

        public void Add(double score, double mark)
        {
            lessonCount++;
            if (mark > 0 && score * 2 >= mark) passedCount++;
            scoreSum += score;
            markSum += mark;
        }

        public string Title() { return title; }
        public int LessonCount() { return lessonCount; }
        public int PassedCount() { return passedCount; }
        public double AverageScore() { return lessonCount == 0 ? 0 : Math.Round(scoreSum / lessonCount, 1); }
        public double TotalScore() { return lessonCount == 0 ? 0 : Math.Round(markSum / lessonCount, 1); }
    }
}
