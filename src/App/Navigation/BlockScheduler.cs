/*
 * Builds a day-by-day study plan from lecture folders over a date range, keeping only chosen
 * weekdays that are not excluded. TryPlan wraps each folder in a Candidate, spreads the total
 * remaining minutes evenly across the usable days, and asks PlanDay to fill each day. PlanDay
 * draws candidates from NextCandidate, which walks a shuffled order and drops finished candidates
 * before each new pass. After TryPlan succeeds, GetPlan, IsPlanned and GetStatusMessage report the
 * result.
 */
using System;
using System.Collections.Generic;
using Admissions;
using App;
using App.Controls;
using System.Linq;

namespace App.Navigation
{
    internal class BlockScheduler
    {
        private List<string> weekdays = new List<string>();

        private List<LectureFolder> folders = new List<LectureFolder>();

        private List<Candidate> candidates = new List<Candidate>();

        private string statusMessage = StringTable.GetString3();

        /// <summary>
        /// Daily cap of 16 hours; TryPlan compares against the same value written literally and
        /// reports it as 57600 seconds.
        /// </summary>
        public const int MaxMinutes = 960;

        private int startTime;

        private int endTime;

        private List<long> excludedDays;

        private bool planned;

        private SessionSnapshot plan;

        /// <summary>
        /// Minutes still unplanned across all candidates; TryPlan lowers it after each day to
        /// recompute the next daily quota.
        /// </summary>
        private int remainingMinutes;

        /// <summary>
        /// Position in order of the candidate handed out last.
        /// </summary>
        private int cursor;

        /// <summary>
        /// Shuffled indexes into candidates; null forces NextCandidate to build a new pass.
        /// </summary>
        private int[] order;

        public BlockScheduler(int start, int end, List<string> weekdays, List<long> excludedDays, List<LectureFolder> folders)
        {
            // A reversed range is swapped so start never exceeds end.
            if (start > end)
            {
                int swap = start;
                start = end;
                end = swap;
            }
            startTime = start;
            endTime = end;
            this.weekdays = weekdays;
            this.excludedDays = new List<long>();
            foreach (long excluded in excludedDays)
            {
                // Integer division drops the time of day, so 90000 becomes 86400; this matches the
                // day starts TryPlan later looks up.
                long day = excluded / 86400L * 86400L;
                this.excludedDays.Add(day);
            }
            this.folders = folders;
        }

        public string GetStatusMessage()
        {
            return statusMessage;
        }

        public SessionSnapshot GetPlan()
        {
            return plan;
        }

        public bool IsPlanned()
        {
            return planned;
        }

        public bool TryPlan()
        {
            System.DateTime first = FormatHelper.TruncateToDate(FormatHelper.FromUnixSeconds((long)startTime));
            System.DateTime last = FormatHelper.TruncateToDate(FormatHelper.FromUnixSeconds((long)endTime));
            int dayCount = (last.Subtract(first).Days + 1);
            // All planning state is reset so TryPlan can run again on the same instance.
            planned = false;
            plan = null;
            candidates = new List<Candidate>();
            order = null;
            cursor = 0;
            remainingMinutes = 0;
            foreach (LectureFolder folder in folders)
            {
                Candidate candidate = new Candidate(folder);
                remainingMinutes += candidate.GetRemainingMinutes();
                candidates.Add(candidate);
            }
            // Checks calendar days first, then usable days after filtering, because both can fall
            // short.
            if (dayCount < 3)
            {
                statusMessage = StringTable.TooFewDaysMessage();
                return false;
            }
            if (weekdays.Count == 0)
            {
                statusMessage = StringTable.NoWeekdaysMessage();
                return false;
            }
            List<DaySchedule> days = new List<DaySchedule>();
            for (int index = 0; index < dayCount; index++)
            {
                System.DateTime date = first.AddDays((double)index);
                long dayStart = FormatHelper.ToUnixSeconds(date);
                // A day counts only if its weekday name, formatted and upper-cased, is in weekdays
                // and its start is not in excludedDays.
                if (weekdays.Contains(date.ToString(StringTable.WeekdayFormat()).ToUpper()) && !excludedDays.Contains(dayStart))
                {
                    DaySchedule schedule = new DaySchedule();
                    schedule.Expiry = dayStart;
                    days.Add(schedule);
                }
            }
            dayCount = days.Count;
            if (dayCount < 3)
            {
                statusMessage = StringTable.TooFewDaysMessage();
                return false;
            }
            // Rounds up, so 1000 minutes over 3 days gives 334 per day.
            int dailyMinutes = (int)System.Math.Ceiling((float)remainingMinutes / (float)dayCount);
            if (dailyMinutes > 960)
            {
                // Reports the needed daily load against the 960-minute cap, converted to seconds.
                statusMessage = StringTable.DailyLoadTooHighPrefix() + FormatHelper.ToLongDuration(dailyMinutes * 60) + StringTable.DailyLoadTooHighMiddle() + FormatHelper.ToLongDuration(57600) + StringTable.DailyLoadTooHighSuffix();
                return false;
            }
            List<DaySchedule> usedDays = new List<DaySchedule>();
            for (int index = 0; index < dayCount; index++)
            {
                DaySchedule day = days[index];
                // Only the final day may run under its quota without stopping early; see PlanDay.
                List<ResumeInfo> segments = PlanDay(dailyMinutes, index == dayCount - 1);
                day.Entries.AddRange(segments);
                // Days that received no entries are left out of the plan.
                if (day.Entries.Count > 0)
                {
                    usedDays.Add(day);
                }
                remainingMinutes -= ResumeInfo.SumQuantities(segments);
                int daysLeft = dayCount - index - 1;
                if (daysLeft > 0)
                {
                    // Spreads any shortfall or surplus over the remaining days: if 300 of 1000
                    // minutes go on day one, the other 2 days get 350 each.
                    dailyMinutes = (int)System.Math.Ceiling((float)remainingMinutes / (float)daysLeft);
                }
            }
            plan = new SessionSnapshot();
            plan.Days.AddRange(usedDays);
            planned = true;
            statusMessage = StringTable.PlanReadyMessage();
            return planned;
        }

        private Candidate NextCandidate()
        {
            if (candidates == null || candidates.Count == 0)
            {
                return null;
            }
            // A new pass starts when there is no order or the cursor is on the last index;
            // finished candidates are removed first.
            if (order == null || cursor == (candidates.Count - 1))
            {
                List<Candidate> open = new List<Candidate>();
                foreach (Candidate candidate in candidates)
                {
                    if (!candidate.IsFinished())
                    {
                        open.Add(candidate);
                    }
                }
                candidates.Clear();
                candidates.AddRange(open);
                if (candidates.Count == 0)
                {
                    // Null tells PlanDay that nothing is left to schedule.
                    return null;
                }
                order = new int[candidates.Count];
                for (int index = 0; index < order.Length; index++)
                {
                    order[index] = index;
                }
                order = EnumerableExtensions.Shuffle(order, 0).ToArray();
                cursor = 0;
            }
            else
            {
                cursor++;
            }
            return candidates[order[cursor]];
        }

        private List<ResumeInfo> PlanDay(int minutes, bool lastDay)
        {
            // Each candidate's share is at least 2 minutes; with 100 minutes and 4 candidates it
            // is 25.
            int share = System.Math.Max(2, minutes / System.Math.Max(1, candidates.Count));
            List<ResumeInfo> segments = new List<ResumeInfo>();
            // Smallest useful block: 10% of the quota, capped at 15; 100 minutes gives 10.
            int minimum = System.Math.Min(15, (int)(0.1 * (double)minutes));
            while (true)
            {
                Candidate candidate = NextCandidate();
                if (candidate == null)
                {
                    break;
                }
                List<ResumeInfo> taken = candidate.TakeSegments(minutes, share, lastDay, minimum);
                segments.AddRange(taken);
                minutes -= ResumeInfo.SumQuantities(taken);
                // On normal days the loop stops once the time left is below the minimum. On the
                // last day it continues until the minutes are used up or no candidates remain.
                if (minutes <= 0 || (!lastDay && minutes < minimum))
                {
                    break;
                }
            }
            return segments;
        }
    }
}
