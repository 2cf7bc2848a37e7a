/*
 * Stores and queries exam result rows through an Entity Framework context, opening a new context
 * for each operation and disposing it before returning. Saving, deleting and the recent or
 * filtered listings hand their work and a caller callback to Dialogs.AsyncInvoker.RunThenAsync.
 * Lookup by id, full listing, summary search and the two report builders also have synchronous
 * forms that return directly. AddResultFromSummary turns a session result into a row, saves it and
 * then chains a statistics update before the caller's callback. Username matching upper-cases both
 * sides, and the report methods key or label rows by their formatted entry dates.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Newtonsoft.Json;
using ZenteVia;

namespace Chat
{
    class ResultRepository
    {
        /// <summary>
        /// The lambda catches every exception from Add or SaveChanges, so a failed insert returns
        /// normally, just as a stored one does.
        /// </summary>
        public static void SaveResult(ResultTable ResultTable, Action Completion)
        {
            Dialogs.AsyncInvoker.RunThenAsync(() => {
                try {
                    using (AiChat.ZenteViaContext Ctx = new AiChat.ZenteViaContext()) {
                        Ctx.ResultTable.Add(ResultTable);
                        Ctx.SaveChanges();
                    }
                }catch (Exception) { }
            }, Completion);
        }
        /// <summary>
        /// SingleOrDefault yields null when no row has this id and throws if more than one does.
        /// </summary>
        public static ResultTable FindResultById(long ID)
        {
            using (AiChat.ZenteViaContext db = new AiChat.ZenteViaContext())
            {
                return db.ResultTable.SingleOrDefault(item => item.Id == ID);
            }
        }
        /// <summary>
        /// Wraps the synchronous lookup, so Completion receives null for an unknown id.
        /// </summary>
        public static void FindResultById(long ID, Action<ResultTable> Completion)
        {
            Dialogs.AsyncInvoker.RunThenAsync(() => { return FindResultById(ID); }, Completion);
        }
        /// <summary>
        /// Reads the whole table into memory, and the context is disposed once ToList has run.
        /// </summary>
        public static List<ResultTable> GetAllResults() {
            using (AiChat.ZenteViaContext dc = new AiChat.ZenteViaContext()) {
                return dc.ResultTable.ToList();
            }
        }
        public static void GetRecentResults(bool Ascending, Action<List<ResultTable>> Completion, int Limit = -1) {
            // A non-positive limit means no practical cap: the default -1 becomes 1000000, so Take
            // still gets a positive count.
            if (Limit <= 0) Limit = 1000000;
            Dialogs.AsyncInvoker.RunThenAsync(() => {
                using (AiChat.ZenteViaContext dc = new AiChat.ZenteViaContext()) {
                    // Sorting comes before Take, so the limit keeps the oldest N rows by EntryDate
                    // when Ascending is true and the newest N otherwise.
                    return Ascending ? dc.ResultTable.OrderBy(item => item.EntryDate).Take(Limit).ToList() : dc.ResultTable.OrderByDescending(item => item.EntryDate).Take(Limit).ToList() ;
                }
            }, Completion);
        }
        public static void GetFilteredResults(Action<List<ResultTable>> Completion, string Username, int StartDate, int EndDate, bool Ascending, string ExamType = "", int Limit = -1) {
            // An empty or null username or exam type turns that filter off; it does not match
            // empty column values.
            bool user_is_empty = String.IsNullOrEmpty(Username), mode_is_empty = String.IsNullOrEmpty(ExamType);
            string user_upper = user_is_empty ? Username : Username.ToUpper(), mode_upper = mode_is_empty ? ExamType : ExamType.ToUpper();
            if (Limit <= 0) Limit = 1000000;
            // A non-positive EndDate becomes now plus 10000 seconds. If now is 1700000000, the
            // bound is 1700010000, so rows stamped up to about 2.8 hours ahead still pass.
            // StartDate has no default, and 0 admits every non-negative stamp.
            if (EndDate <= 0) EndDate = (int)App.Controls.FormatHelper.NowInUnixSeconds() + 10000;
            Dialogs.AsyncInvoker.RunThenAsync(() => {
                using (AiChat.ZenteViaContext dc = new AiChat.ZenteViaContext())
                {
                    // Both branches use the same filter and differ only in sort direction. The
                    // date bounds are inclusive on both ends.
                    return Ascending ? dc.ResultTable.Where(item => (user_is_empty || item.Username.ToUpper() == user_upper) && item.EntryDate >= StartDate && item.EntryDate <= EndDate && (mode_is_empty || item.ExamType.ToUpper() == mode_upper)).OrderBy(item => item.EntryDate).Take(Limit).ToList() : dc.ResultTable.Where(item => (user_is_empty || item.Username.ToUpper() == user_upper) && item.EntryDate >= StartDate && item.EntryDate <= EndDate && (mode_is_empty || item.ExamType.ToUpper() == mode_upper)).OrderByDescending(item => item.EntryDate).Take(Limit).ToList();
                }
            }, Completion);
        }
        /// <summary>
        /// Reuses the batch delete with a one-element list.
        /// </summary>
        public static void DeleteResult(long ID, Action Completion)
        {
            DeleteResults(new List<long>() { ID }, Completion);
        }
        public static void DeleteResults(List<long> IDs, Action Completion)
        {
            Dialogs.AsyncInvoker.RunThenAsync(() => {
                using (AiChat.ZenteViaContext Ctx = new AiChat.ZenteViaContext())
                {
                    // Ids that match no row are ignored, and an empty list deletes nothing.
                    // Exceptions are not caught here, unlike in SaveResult.
                    Ctx.ResultTable.RemoveRange(Ctx.ResultTable.Where(item => IDs.Contains(item.Id)));
                    Ctx.SaveChanges();
                }
            }, Completion);
        }
        public static void ClearAllResults(Action Completion)
        {
            Dialogs.AsyncInvoker.RunThenAsync(() => {
                using (AiChat.ZenteViaContext Ctx = new AiChat.ZenteViaContext())
                {
                    // Every row is loaded first so RemoveRange can mark each one, and SaveChanges
                    // then removes them all.
                    Ctx.ResultTable.RemoveRange(Ctx.ResultTable.ToList());
                    Ctx.SaveChanges();
                }
            }, Completion);
        }
        /// <summary>
        /// List-valued fields are joined with one separator from the string table. Data holds the
        /// JSON of ToStorageDictionary(false), which SearchSummaries later parses back into a
        /// SessionResult. The row is returned at once, before the asynchronous save. UserId is
        /// always set to 1.
        /// </summary>
        public static ResultTable AddResultFromSummary(Admissions.SessionResult information, string ExamType, string mode, Action<ResultTable> Completion = null)
        {
            ResultTable result_table = new ResultTable
            {
                UserId = 1,
                Username = information.LearnerName,
                ContentName = information.ExamId,
                ExamType = ExamType,
                ExamMode = mode,
                TotalTimeSpent = information.ItemCount,
                TimeProvided = information.DurationMinutes,
                TotalScore = information.CurrentScore,
                TotalMark = information.CurrentTarget,
                TotalAttempted = information.HitCount,
                Subjects = string.Join(App.StringTable.GetString68(), information.ItemIds),
                Scores = string.Join(App.StringTable.GetString68(), information.GetScoreList()),
                Marks = string.Join(App.StringTable.GetString68(), information.GetTotalList()),
                TimeSpents = string.Join(App.StringTable.GetString68(), information.GetCountList()),
                NumberQuestions = string.Join(App.StringTable.GetString68(), information.GetMissCounts()),
                Data = JsonConvert.SerializeObject(information.ToStorageDictionary(false)),
                EntryDate = App.Controls.FormatHelper.NowInUnixSeconds()
            };
            // The statistics update is started from the save's completion, and Completion, which
            // may be null, is passed on through the statistics update's own completion.
            SaveResult(result_table, () => {
                StatisticsService.UpdateStatistics(information, ExamType, () =>
                {
                    if (Completion != null) Completion(result_table);
                });
            });
            return result_table;
        }

        public static List<Admissions.SessionResult> SearchSummaries(string Username)
        {
            using (AiChat.ZenteViaContext db = new AiChat.ZenteViaContext())
            {
                // With an empty username, every row is returned, not just rows with empty names.
                string user_upper = String.IsNullOrEmpty(Username) ? Username : Username.ToUpper();
                List<ResultTable> tables = String.IsNullOrEmpty(Username) ? db.ResultTable.ToList() : db.ResultTable.Where(item => item.Username.ToUpper() == user_upper).ToList();
                List<Admissions.SessionResult> result = new List<Admissions.SessionResult>();
                foreach (var item in tables)
                {
                    // Rows whose Data fails to parse or to build a SessionResult are skipped. The
                    // list can therefore be shorter than the rows matched.
                    try {
                        var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(item.Data);
                        result.Add(new Admissions.SessionResult(dict));
                    } catch (Exception) { }
                }
                return result;
            }
        }
        public static Dictionary<string, object> GetScoresByDate(string Username, string Subject)
        {
            // Username must not be null, since ToUpper is called on it directly.
            string username = Username;
            username = username.ToUpper();
            Dictionary<string, object> result = new Dictionary<string, object>();
            using (AiChat.ZenteViaContext db = new AiChat.ZenteViaContext())
            {
                foreach (var item in db.ResultTable.Where(item => item.Username.ToUpper().Equals(username)).ToList())
                {
                    // EntryDate holds Unix seconds. It is converted to file time so
                    // DateTime.FromFileTime can produce a local time.
                    DateTime time = DateTime.FromFileTime(App.Controls.StringHelpers.UnixSecondsToFileTime(item.EntryDate));
                    // Results are keyed by the formatted date. Two rows that format to the same
                    // string collapse to one entry, and the one enumerated later wins.
                    string str = time.ToString(App.StringTable.uth());
                    if (String.IsNullOrEmpty(Subject))
                    {
                        // The value is a string of the total score, a separator and the total
                        // mark.
                        result[str] = item.TotalScore.ToString() + App.StringTable.GetString5() + item.TotalMark.ToString();
                    }
                    else
                    {
                        Dictionary<string, double> scores = item.SubjectScoresMap();
                        Dictionary<string, double> marks = item.SubjectMarksMap();
                        // Rows without this subject are skipped, and marks is assumed to have the
                        // same subject key as scores.
                        if (scores.ContainsKey(Subject))
                        {
                            result[str] = scores[Subject].ToString() + App.StringTable.GetString5() + marks[Subject].ToString();
                        }
                    }
                }
            }
            return result;
        }
        public static List<Dictionary<string, object>> GetResultReport(string Username, string Subject, string StartDate, string EndDate)
        {
            string username = Username;
            username = username.ToUpper();
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            using (AiChat.ZenteViaContext db = new AiChat.ZenteViaContext())
            {
                foreach (var item in db.ResultTable.Where(item => item.Username.ToUpper().Equals(username)).ToList())
                {
                    DateTime time = DateTime.FromFileTime(App.Controls.StringHelpers.UnixSecondsToFileTime(item.EntryDate));
                    // The range filter compares this formatted string with StartDate and EndDate
                    // using String.CompareTo. The bounds are inclusive and only order correctly
                    // when given in the same format.
                    string str = time.ToString(App.StringTable.uti());
                    if ((String.IsNullOrEmpty(StartDate) || str.CompareTo(StartDate) >= 0) && (String.IsNullOrEmpty(EndDate) || str.CompareTo(EndDate) <= 0))
                    {
                        if (String.IsNullOrEmpty(Subject))
                        {
                            Dictionary<string, object> entry = new Dictionary<string, object>();
                            // Whole-exam entries also carry the raw joined subject and score
                            // lists. Per-subject entries below carry only that subject's score,
                            // mark and time.
                            entry[App.StringTable.umu()] = item.TotalScore;
                            entry[App.StringTable.utj()] = item.TotalMark;
                            entry[App.StringTable.utk()] = item.TotalTimeSpent;
                            entry[App.StringTable.utl()] = item.Subjects;
                            entry[App.StringTable.utm()] = item.Scores;
                            // The display date uses the same format as GetScoresByDate's keys, not
                            // the format used above for range filtering.
                            entry[App.StringTable.utn()] = time.ToString(App.StringTable.uth());
                            result.Add(entry);
                        }
                        else
                        {
                            Dictionary<string, double> scores = item.SubjectScoresMap();
                            Dictionary<string, double> marks = item.SubjectMarksMap();
                            Dictionary<string, int> times = item.SubjectTimesMap();
                            if (scores.ContainsKey(Subject))
                            {
                                Dictionary<string, object> entry = new Dictionary<string, object>();
                                entry[App.StringTable.umu()] = scores[Subject];
                                entry[App.StringTable.utj()] = marks[Subject];
                                entry[App.StringTable.utk()] = times[Subject];
                                entry[App.StringTable.utn()] = time.ToString(App.StringTable.uth());
                                result.Add(entry);
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
