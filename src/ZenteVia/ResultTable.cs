/*
 * Holds one saved exam result and turns its stored fields into display text, export rows and
 * per-subject lookups. Per-subject data lives in five comma-separated strings (Subjects, Scores,
 * Marks, TimeSpents and NumberQuestions) that are read as parallel lists, so entry i of each
 * belongs to the same subject. Most methods split the strings they need and pair entries by index,
 * which only works while those lists match in order and are long enough. ToExportMap and
 * SubjectToExportMap build on these helpers to make label-to-value rows, and can add topic text
 * parsed from the JSON in Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using App.Controls;
using Admissions;

namespace ZenteVia
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    class ResultTable
    {
        public int Id { set; get; }
        public string ContentName { set; get; }
        public string ExamType { set; get; }
        public double TotalScore { set; get; }
        public int TotalTimeSpent { set; get; }
        public int TimeProvided { set; get; }
        public double TotalMark { set; get; }
        public int TotalAttempted { set; get; }
        /// <summary>
        /// JSON text that the export methods parse for topic summaries; it starts as an empty
        /// string rather than null.
        /// </summary>
        public string Data { set; get; } = "";
        public int UserId { set; get; }
        public string Username { set; get; }
        public string ExamMode { set; get; }
        public string Subjects { set; get; }
        public string Scores { set; get; }
        public string Marks { set; get; }
        public string TimeSpents { set; get; }
        public string NumberQuestions { set; get; }
        /// <summary>
        /// Stored as Unix seconds, which FormattedEntryDate turns back into a file time before
        /// building a local DateTime.
        /// </summary>
        public long EntryDate { set; get; }

        public string FormattedEntryDate()
        {
            // The pattern gives 12-hour time with AM/PM, two spaces, then the full month name, day
            // and four-digit year, using the current culture's names.
            return DateTime.FromFileTime(StringHelpers.UnixSecondsToFileTime(EntryDate)).ToString("hh:mm tt  MMMM dd, yyyy");
        }

        public double PercentScore()
        {
            // A zero TotalMark returns 0 instead of dividing by zero; otherwise, for example, 45
            // out of 60 gives 75.
            if(TotalMark == 0)
            {
                return 0;
            }
            return (100.0 * TotalScore) / TotalMark;
        }

        public string ScoresMarks()
        {
            var scoreArr = Scores.Split(',');
            var marksArr = Marks.Split(',');
            // The loop runs once per score entry, so Marks needs at least as many entries as
            // Scores.
            int n = scoreArr.Length;
            List<string> list = new List<string>();
            for (int i = 0; i < n; i++)
            {
                // Each pair reads as "score/mark", for example "12/20".
                list.Add(scoreArr[i]+"/"+ marksArr[i]);
            }
            return String.Join(", ", list);
        }

        public string SubjectsScoresMarks()
        {
            var subjectArr = Subjects.Split(',');
            var scoreArr = Scores.Split(',');
            var marksArr = Marks.Split(',');
            // Subjects and Marks are indexed by the score count, giving pieces such as "Maths:
            // 12/20".
            int n = scoreArr.Length;
            List<string> list = new List<string>();
            for (int i = 0; i < n; i++)
            {
                list.Add(subjectArr[i] + ": " + scoreArr[i] + "/" + marksArr[i]);
            }
            return String.Join(", ", list);
        }

        public string SubjectsQuestionNumbers()
        {
            var subjectArr = Subjects.Split(',');
            var questionArr = NumberQuestions.Split(',');
            // Here the subject count drives the loop, so NumberQuestions needs at least as many
            // entries as Subjects.
            int n = subjectArr.Length;
            List<string> list = new List<string>();
            for (int i = 0; i < n; i++)
            {
                list.Add(subjectArr[i] + ": " + questionArr[i]);
            }
            return String.Join(", ", list);
        }

        public int TotalNumberOfQuestion()
        {
            var questionArr = NumberQuestions.Split(',');
            int num = 0;
            foreach (var item in questionArr)
            {
                // Each entry must parse as an integer; an empty or non-numeric entry makes
                // Convert.ToInt32 throw.
                num += Convert.ToInt32(item);
            }
            return num;
        }

        public Dictionary<string,object> ToExportMap(bool includeTopic = false) 
        {
            Dictionary<string, object> map = new Dictionary<string, object>();
            map["Candidate"] = Username;
            map["Score"] = TotalScore;
            map["Mark"] = TotalMark;
            // "Attempted" is the sum of the per-subject question counts, not the TotalAttempted
            // property.
            map["Attempted"] = TotalNumberOfQuestion();
            map["Duration"] = FormatHelper.ToShortDuration(TotalTimeSpent);
            map["Subject Taken"] = Subjects;
            map["Results"] = SubjectsScoresMarks();
            map["Questions Answered"] = SubjectsQuestionNumbers();
            map["Exam Mode"] = ExamMode;
            map["Exam Type"] = ExamType;
            if (includeTopic)
            {
                // Any failure while parsing Data or building summaries is swallowed, so the row is
                // still returned, just without "Topics Taken".
                try
                {
                    var dataMap = new SessionResult(JsonConvert.DeserializeObject<Dictionary<string, object>>(Data));
                    map["Topics Taken"] = String.Join(", ", dataMap.BuildAnswerSummaries());
                }
                catch { }
            }
            map["Submit Date"] = FormattedEntryDate();
            return map;
        }

        public Dictionary<string, object> SubjectToExportMap(string subjectName,bool includeTopic = false)
        {
            var subjectArr = Subjects.Split(',');
            var scoreArr = Scores.Split(',');
            var marksArr = Marks.Split(',');
            var timeArr = TimeSpents.Split(',');
            var questionArr = NumberQuestions.Split(',');
            // The match is exact and case-sensitive against the split entries; a subject not found
            // yields an empty map rather than an exception.
            var i = Array.IndexOf(subjectArr, subjectName);
            if (i < 0)
            {
                return new Dictionary<string, object>();
            }
            Dictionary<string, object> map = new Dictionary<string, object>();
            map["Candidate"] = Username;
            map["Subject"] = subjectName;
            // These values stay as the raw strings from the split lists, unlike ToExportMap, which
            // stores numbers.
            map["Score"] = scoreArr[i];
            map["Mark"] = marksArr[i];
            map["Attempted"] = questionArr[i];
            map["Duration"] = FormatHelper.ToShortDuration(timeArr[i]);
            map["Exam Mode"] = ExamMode;
            map["Exam Type"] = ExamType;
            if (includeTopic)
            {
                try
                {
                    var dataMap = new SessionResult(JsonConvert.DeserializeObject<Dictionary<string, object>>(Data));
                    // The subject name is also the key into the parsed item results; if lookup or
                    // formatting fails, the catch leaves the topic column out.
                    map["Topics Taken"] = dataMap.ItemResults[subjectName].FormatGroupTotals();
                }
                catch { }
            }
            map["Submit Date"] = FormattedEntryDate();
            return map;
        }

        public Dictionary<string, double> SubjectScoresMap()
        {
            var subjects = Subjects.Split(',');
            var arr = Scores.Split(',');
            int n = arr.Length;
            var map = new Dictionary<string, double>();
            for (int i = 0; i < n; i++)
            {
                // Text is parsed with the current culture, and a subject name that appears twice
                // keeps the value of its last occurrence.
                map[subjects[i]] = Convert.ToDouble(arr[i]);
            }
            return map;
        }

        public Dictionary<string, double> SubjectMarksMap()
        {
            var subjects = Subjects.Split(',');
            var arr = Marks.Split(',');
            int n = arr.Length;
            var map = new Dictionary<string, double>();
            for (int i = 0; i < n; i++)
            {
                map[subjects[i]] = Convert.ToDouble(arr[i]);
            }
            return map;
        }

        public Dictionary<string, double> SubjectSpeedsMap()
        {
            var subjects = Subjects.Split(',');
            var scoreArr = Scores.Split(',');
            var timeArr = TimeSpents.Split(',');;
            int n = scoreArr.Length;
            var map = new Dictionary<string,double>();
            for (int i = 0; i < n; i++)
            {
                var time = Convert.ToDouble(timeArr[i]);
                // A time of zero or less gives speed 0; otherwise a score of 12 with a time of 240
                // gives 12 * 60 / 240 = 3.
                var speed = time <= 0 ? 0 : Convert.ToDouble(scoreArr[i]) * 60 / time;
                map[subjects[i]] = speed;
            }
            return map;
        }

        public Dictionary<string, int> SubjectTimesMap()
        {
            var subjects = Subjects.Split(',');
            var arr = TimeSpents.Split(',');
            // Unlike the score-based maps, this loop is sized by the subject count.
            int n = subjects.Length;
            var map = new Dictionary<string, int>();
            for (int i = 0; i < n; i++)
            {
                map[subjects[i]] = Convert.ToInt32(arr[i]);
            }
            return map;
        }

        public Dictionary<string, int> SubjectQuestionCountsMap()
        {
            var subjects = Subjects.Split(',');
            var arr = NumberQuestions.Split(',');
            int n = subjects.Length;
            var map = new Dictionary<string, int>();
            for (int i = 0; i < n; i++)
            {
                map[subjects[i]] = Convert.ToInt32(arr[i]);
            }
            return map;
        }

        public Dictionary<string, int> SubjectTimeSpentMap()
        {
            var subjects = Subjects.Split(',');
            var arr = TimeSpents.Split(',');
            int n = subjects.Length;
            var map = new Dictionary<string, int>();
            for (int i = 0; i < n; i++)
            {
                map[subjects[i]] = Convert.ToInt32(arr[i]);
            }
            return map;
        }

        public double GetSpeed()
        {
            // Guards against division by zero; for example, a score of 30 with 600 time units
            // gives 30 * 60 / 600 = 3.
            if (TotalTimeSpent == 0)
            {
                return 0;
            }
            return TotalScore * 60 / TotalTimeSpent;
        }

        public List<string> SubjectList()
        {
            // Splitting keeps empty entries, so an empty Subjects string yields a list with one
            // empty item.
            return Subjects.Split(',').ToList();
        }
    }
}
