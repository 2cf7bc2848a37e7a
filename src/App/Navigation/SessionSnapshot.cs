/*
 * Holds a list of DaySchedule days loaded from dictionaries, indexes them by calendar date, and
 * computes completion figures over their ResumeInfo entries. ApplyTables and ApplyTablesAsync
 * share one flow. They gather every entry, resolve each distinct Name to a LectureFolder through
 * the session, and fetch activity tables for that folder's entries. Each matching ResumeInfo then
 * re-evaluates its Note and IsComplete, and the rate and day counters are recounted. Date lookups
 * depend on dayIndex, which RebuildIndex fills and LoadDays and both Apply methods refresh.
 */
using App;
using App.Controls;
using AiChat;
using Admissions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenteVia;

namespace App.Navigation
{
    internal class SessionSnapshot
    {
        private float completionRate;
        private int completedCount;
        private int partialCount;

        /// <summary>
        /// Days is public and mutable; after changing it directly, call RebuildIndex so that date
        /// lookups see the change.
        /// </summary>
        public readonly List<DaySchedule> Days = new List<DaySchedule>();
        /// <summary>
        /// Keyed by the xgi format of the year, month and day taken from each day's Expiry, and
        /// filled only by RebuildIndex.
        /// </summary>
        private readonly Dictionary<string, DaySchedule> dayIndex = new Dictionary<string, DaySchedule>();
        private List<string> materialCodes = new List<string>();

        public SessionSnapshot()
        {
        }

        public SessionSnapshot(List<Dictionary<string, object>> days)
        {
            LoadDays(days);
        }

        /// <summary>
        /// Replaces every day and then rebuilds the date index.
        /// </summary>
        public void LoadDays(List<Dictionary<string, object>> days)
        {
            Days.Clear();
            foreach (Dictionary<string, object> day in days)
            {
                Days.Add(new DaySchedule(day));
            }
            RebuildIndex();
        }

        public float CompletionRate() => completionRate;
        public int CompletedCount() => completedCount;
        public int PartialCount() => partialCount;

        public void RebuildIndex()
        {
            dayIndex.Clear();
            materialCodes = new List<string>();
            foreach (DaySchedule day in Days)
            {
                DateTime date = FormatHelper.FromUnixSeconds(day.Expiry);
                // Days that fall on the same calendar date overwrite one another here, so the last
                // such day in Days is the one found.
                dayIndex[string.Format(StringTable.xgi(), date.Year, date.Month, date.Day)] = day;
                foreach (ResumeInfo record in day.Entries)
                {
                    // Keeps each distinct record Name once, in first-seen order; MaterialCodes
                    // returns this list.
                    if (!materialCodes.Contains(record.Name))
                    {
                        materialCodes.Add(record.Name);
                    }
                }
            }
        }

        public List<string> MaterialCodes() => materialCodes;

        public void ApplyTables(LearnerSession session)
        {
            // Refreshes the index first, so FindDay and HasDay match Days after this call.
            RebuildIndex();
            List<ResumeInfo> records = new List<ResumeInfo>();
            List<string> folderNames = new List<string>();
            foreach (DaySchedule day in Days)
            {
                foreach (ResumeInfo record in day.Entries)
                {
                    if (!folderNames.Contains(record.Name))
                    {
                        folderNames.Add(record.Name);
                    }
                    records.Add(record);
                }
            }
            Dictionary<string, LectureEntry> entries = new Dictionary<string, LectureEntry>();
            foreach (string folderName in folderNames)
            {
                LectureFolder folder = session.FindFolder(folderName);
                if (folder != null)
                {
                    foreach (LectureEntry entry in folder.Entries)
                    {
                        // Entries are keyed by Identifier, the same value Allocate stores as
                        // MaterialCode, so records can be matched to entries below. A later folder
                        // with the same identifier replaces the earlier entry.
                        entries[entry.Identifier()] = entry;
                    }
                }
            }
            // Codes missing from the returned tables are evaluated with a null table, which leaves
            // their IsComplete unchanged.
            List<LectureActivityTable> tables = TableService.iad(entries.Keys.ToList());
            float completed = 0f;
            Dictionary<string, LectureActivityTable> tablesByCode = new Dictionary<string, LectureActivityTable>();
            foreach (LectureActivityTable table in tables)
            {
                tablesByCode[table.MaterialCode] = table;
            }
            foreach (ResumeInfo record in records)
            {
                string code = record.MaterialCode;
                // Records whose entry can no longer be found are skipped but still count in
                // records.Count, which lowers the rate. With 4 records, one skipped and 3
                // complete, the rate is 0.75.
                if (entries.ContainsKey(code))
                {
                    LectureActivityTable table = tablesByCode.ContainsKey(code) ? tablesByCode[code] : null;
                    record.Evaluate(entries[code], table);
                    if (record.IsComplete)
                    {
                        completed += 1f;
                    }
                }
            }
            // With no records, the previous completionRate is kept rather than dividing by zero.
            if (records.Count > 0)
            {
                completionRate = completed / records.Count;
            }
            // completedCount counts the days whose IsOverdue is true, and partialCount counts
            // those whose IsScheduled is true; one day can add to both.
            completedCount = 0;
            partialCount = 0;
            foreach (DaySchedule day in Days)
            {
                if (day.IsOverdue())
                {
                    completedCount++;
                }
                if (day.IsScheduled())
                {
                    partialCount++;
                }
            }
        }

        /// <summary>
        /// Follows the same flow as ApplyTables, but the figures are updated inside the callback
        /// given to TableService.iad, and onComplete runs only after they are set.
        /// </summary>
        public async Task ApplyTablesAsync(LearnerSession session, Action onComplete)
        {
            RebuildIndex();
            List<ResumeInfo> pending = new List<ResumeInfo>();
            List<string> names = new List<string>();
            foreach (DaySchedule schedule in Days)
            {
                foreach (ResumeInfo item in schedule.Entries)
                {
                    if (!names.Contains(item.Name))
                    {
                        names.Add(item.Name);
                    }
                    pending.Add(item);
                }
            }
            Dictionary<string, LectureEntry> lookup = new Dictionary<string, LectureEntry>();
            foreach (string name in names)
            {
                LectureFolder lectureFolder = session.FindFolder(name);
                if (lectureFolder == null)
                {
                    continue;
                }
                foreach (LectureEntry lecture in lectureFolder.Entries)
                {
                    lookup[lecture.Identifier()] = lecture;
                }
            }
            await TableService.iad(lookup.Keys.ToList(), delegate (List<LectureActivityTable> results)
            {
                float done = 0f;
                Dictionary<string, LectureActivityTable> resultsByCode = new Dictionary<string, LectureActivityTable>();
                foreach (LectureActivityTable result in results)
                {
                    resultsByCode[result.MaterialCode] = result;
                }
                foreach (ResumeInfo item in pending)
                {
                    string key = item.MaterialCode;
                    if (!lookup.ContainsKey(key))
                    {
                        continue;
                    }
                    LectureActivityTable match = resultsByCode.ContainsKey(key) ? resultsByCode[key] : null;
                    item.Evaluate(lookup[key], match);
                    if (item.IsComplete)
                    {
                        done++;
                    }
                }
                if (pending.Count > 0)
                {
                    completionRate = done / pending.Count;
                }
                completedCount = 0;
                partialCount = 0;
                foreach (DaySchedule schedule in Days)
                {
                    if (schedule.IsOverdue())
                    {
                        completedCount++;
                    }
                    if (schedule.IsScheduled())
                    {
                        partialCount++;
                    }
                }
                onComplete?.Invoke();
            });
        }

        public bool HasDay(int year, int month, int day)
        {
            string key = string.Format(StringTable.xgi(), year, month, day);
            // An empty index is rebuilt before the lookup, so HasDay works right after Days is
            // changed directly. With no days, this rebuild repeats on every call.
            if (dayIndex.Count == 0)
            {
                RebuildIndex();
            }
            return dayIndex.ContainsKey(key);
        }

        /// <summary>
        /// FindDay never rebuilds, so it returns null for every date until LoadDays, RebuildIndex,
        /// ApplyTables or HasDay has filled the index.
        /// </summary>
        public DaySchedule FindDay(int year, int month, int day)
        {
            string key = string.Format(StringTable.xgi(), year, month, day);
            if (!dayIndex.ContainsKey(key))
            {
                return null;
            }
            return dayIndex[key];
        }

        public List<Dictionary<string, object>> ExportDays()
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            foreach (DaySchedule day in Days)
            {
                result.Add(day.ToDictionary());
            }
            return result;
        }

        public List<Dictionary<string, object>> ExportDaySummaries()
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            foreach (DaySchedule day in Days)
            {
                Dictionary<string, object> summary = new Dictionary<string, object>();
                summary[StringTable.utn()] = day.Expiry;
                List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
                foreach (ResumeInfo record in day.Entries)
                {
                    items.Add(new Dictionary<string, object>
                    {
                        [StringTable.umv()] = record.Name,
                        [StringTable.stw()] = record.Title,
                        [StringTable.GetString131()] = record.Note
                    });
                }
                summary[StringTable.xgj()] = items;
                // TotalHours is multiplied by 60 to store minutes.
                summary[StringTable.umq()] = day.TotalHours() * 60;
                // The status uses the same three StringTable texts as the card's status badge: xga
                // when every entry is done, xfz when overdue, and ury otherwise.
                summary[StringTable.wtb()] = (day.AllDone() ? StringTable.xga() : (day.IsOverdue() ? StringTable.xfz() : StringTable.ury()));
                result.Add(summary);
            }
            return result;
        }
    }
}
