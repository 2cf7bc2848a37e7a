/*
 * Loads and saves per-user study activity rows for lecture entries, and builds per-material
 * summaries from the activity and test rows. Each public method does its database work inside one
 * context, opened in the first delegate passed to AsyncInvoker.RunThenAsync. Results are handed
 * over through the second delegate, so a load callback gets the dictionary or list the work
 * delegate filled. Entries are matched to rows through the code from Identifier(). Both load
 * methods first gather the stored rows into a dictionary by material code, then walk the entries
 * in their given order.
 */
using Admissions;
using App.Controls;
using Chat;
using Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteVia;

namespace AiChat
{
    /// <summary>
    /// Reads and writes the LectureActivityTable rows of lecture entries. Each entry's row is keyed
    /// by the entry's Identifier in MaterialCode.
    /// </summary>
    internal class ActivityRepository
    {
        /// <summary>
        /// Entries with no stored row for this user get a new row, so every entry has one in the
        /// dictionary passed to the callback.
        /// </summary>
        public static void LoadActivities(string username, List<LectureEntry> entries, Action<Dictionary<LectureEntry, LectureActivityTable>> completeCB)
        {
            // Created outside the work delegate so the completion delegate can hand the same
            // filled dictionary to the callback.
            Dictionary<LectureEntry, LectureActivityTable> result = new Dictionary<LectureEntry, LectureActivityTable>();
            AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext context = new ZenteViaContext())
                {
                    // Only rows whose code is among these entries' codes are fetched, which keeps
                    // the query to the requested entries.
                    List<string> codes = entries.Select(e => e.Identifier()).ToList();
                    Dictionary<string, LectureActivityTable> rows = new Dictionary<string, LectureActivityTable>();
                    // The query is materialised with ToList before the loop. If two stored rows
                    // share a code, the later one replaces the earlier in the dictionary.
                    foreach (LectureActivityTable row in context.LectureActivityTable.Where(m => m.Username == username && codes.Contains(m.MaterialCode)).ToList())
                    {
                        rows[row.MaterialCode] = row;
                    }
                    foreach (LectureEntry entry in entries)
                    {
                        string code = entry.Identifier();
                        // An entry without a stored row gets a fresh row, with both dates set to
                        // the current time in Unix seconds.
                        if (!rows.ContainsKey(code))
                        {
                            rows[code] = new LectureActivityTable
                            {
                                Username = username,
                                Subject = entry.Folder.Name,
                                MaterialCode = code,
                                MaterialType = entry.Kind,
                                EntryDate = FormatHelper.NowInUnixSeconds(),
                                UpdateDate = FormatHelper.NowInUnixSeconds()
                            };
                            // Adding the new row to the context lets the single SaveChanges below
                            // store it along with any other new rows.
                            context.LectureActivityTable.Add(rows[code]);
                        }
                        // Two entries with the same Identifier() map to the same row object.
                        result[entry] = rows[code];
                    }
                    // One save for the whole batch. If nothing was added, there is nothing new to
                    // write.
                    context.SaveChanges();
                }
            }, () => completeCB?.Invoke(result));
        }

        /// <summary>
        /// Wraps the single row in a one-item list so both overloads share the same
        /// update-or-insert path.
        /// </summary>
        public static void SaveActivities(LectureActivityTable activity, Action completeCB)
        {
            SaveActivities(new List<LectureActivityTable> { activity }, completeCB);
        }

        /// <summary>
        /// Stored rows of the same user and material take the progress fields; rows not stored yet
        /// are added.
        /// </summary>
        public static void SaveActivities(List<LectureActivityTable> activities, Action completeCB)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext context = new ZenteViaContext())
                {
                    foreach (LectureActivityTable activity in activities)
                    {
                        // Each activity is looked up in the store by its own code and username,
                        // one query per item.
                        LectureActivityTable existed = context.LectureActivityTable.FirstOrDefault(d => d.MaterialCode == activity.MaterialCode && d.Username == activity.Username);
                        if (existed == null)
                        {
                            context.LectureActivityTable.Add(activity);
                        }
                        else
                        {
                            // The tracked stored row takes the incoming values, so the incoming
                            // object itself is not attached.
                            existed.UpdateWith(activity);
                        }
                    }
                    // New and updated rows are written together in one save after the loop.
                    context.SaveChanges();
                }
            }, completeCB);
        }

        /// <summary>
        /// Gives one item per entry, in the entries' order, from the stored activity and test rows
        /// of each entry's material code. An entry with no stored row keeps zero figures.
        /// </summary>
        public static void LoadMaterialActivity(string subject, List<LectureEntry> entries, Action<List<MaterialActivityData>> completeCB)
        {
            // Filled inside the work delegate and passed to the callback from the completion
            // delegate.
            List<MaterialActivityData> result = new List<MaterialActivityData>();
            AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext context = new ZenteViaContext())
                {
                    List<string> codes = entries.Select(e => e.Identifier()).ToList();
                    // If rows share a material code, the later one is used.
                    Dictionary<string, LectureActivityTable> activities = new Dictionary<string, LectureActivityTable>();
                    // Rows are matched by material code only, with no user filter, and the subject
                    // parameter is used only to label the items.
                    foreach (LectureActivityTable row in context.LectureActivityTable.Where(m => codes.Contains(m.MaterialCode)).ToList())
                    {
                        activities[row.MaterialCode] = row;
                    }
                    Dictionary<string, LectureTestTable> tests = new Dictionary<string, LectureTestTable>();
                    // Test rows are gathered the same way, by material code alone.
                    foreach (LectureTestTable row in context.LectureTestTable.Where(m => codes.Contains(m.MaterialCode)).ToList())
                    {
                        tests[row.MaterialCode] = row;
                    }
                    foreach (LectureEntry entry in entries)
                    {
                        string code = entry.Identifier();
                        MaterialActivityData data = new MaterialActivityData
                        {
                            Subject = subject,
                            Topic = entry.Title,
                            MaterialCode = code,
                            MaterialType = entry.Kind,
                            FileType = entry.File.FileType
                        };
                        if (activities.ContainsKey(code))
                        {
                            LectureActivityTable activity = activities[code];
                            // Page views and watch time come from parsing the row's StateData, not
                            // from separate columns.
                            StudyProgress progress = new StudyProgress(activity.StateData);
                            data.ViewTimeSpent = activity.TimeSpent;
                            data.ViewCount = activity.ViewCount;
                            data.CompletionLevel = activity.CompletionLevel;
                            data.PageViewCount = progress.GetPageViewCount();
                            data.WatchTime = progress.GetWatchTime();
                        }
                        if (tests.ContainsKey(code))
                        {
                            LectureTestTable test = tests[code];
                            data.FirstTestScore = test.FirstScore;
                            data.FirstTestTime = test.FirstTimeSpent;
                            data.BestTestScore = test.BestScore;
                            data.BestTestTime = test.BestTimeSpent;
                            data.TestAttemptCount = test.AttemptCount;
                            // The stored last date is narrowed to int for the summary item.
                            data.LastTestAttemptDate = (int)test.LastDate;
                        }
                        // Added for every entry, so the result has exactly one item per entry,
                        // even when neither dictionary holds its code.
                        result.Add(data);
                    }
                }
            }, () => completeCB?.Invoke(result));
        }
    }
}
