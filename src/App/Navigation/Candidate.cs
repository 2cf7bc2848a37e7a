using System;
using System.Collections.Generic;
using Admissions;
using App;

namespace App.Navigation
{
    /// <summary>
    /// One folder waiting to be planned by BlockScheduler: its entries are studied in order, and each
    /// call to TakeSegments hands out the next slices of them as study blocks.
    /// </summary>
    internal class Candidate
    {
        private LectureFolder folder;

        private int index;

        private int doneMinutes;

        private int remainingMinutes;

        public Candidate(LectureFolder folder)
        {
            this.folder = folder;
            foreach (LectureEntry entry in folder.Entries)
            {
                remainingMinutes += EntryMinutes(entry);
            }
        }

        public int GetRemainingMinutes()
        {
            return remainingMinutes;
        }

        public bool IsFinished()
        {
            return remainingMinutes <= 0;
        }

        /// <summary>
        /// Takes up to share minutes (all of minutes on the last day) from where the folder was left.
        /// On ordinary days a slice shorter than minimum that would not finish its entry is left for
        /// a later day.
        /// </summary>
        public List<ResumeInfo> TakeSegments(int minutes, int share, bool lastDay, int minimum)
        {
            List<ResumeInfo> segments = new List<ResumeInfo>();
            int budget = lastDay ? minutes : Math.Min(share, minutes);
            while (budget > 0 && index < folder.Entries.Count)
            {
                LectureEntry entry = folder.Entries[index];
                int total = EntryMinutes(entry);
                int left = total - doneMinutes;
                int take = Math.Min(left, budget);
                if (take < left && take < minimum && !lastDay)
                {
                    break;
                }
                ResumeInfo segment = new ResumeInfo();
                segment.Name = folder.Name;
                segment.MaterialCode = entry.Identifier();
                segment.Title = entry.Title;
                segment.StartFraction = (float)doneMinutes / total;
                segment.EndFraction = (float)(doneMinutes + take) / total;
                segment.Quantity = take;
                segments.Add(segment);
                doneMinutes += take;
                budget -= take;
                remainingMinutes -= take;
                if (doneMinutes >= total)
                {
                    index++;
                    doneMinutes = 0;
                }
            }
            return segments;
        }

        /// <summary>
        /// Study minutes of an entry: the running time of audio and video, one minute a page of a
        /// PDF, and at least one minute for anything else.
        /// </summary>
        private static int EntryMinutes(LectureEntry entry)
        {
            if (entry.IsFileKind() && (entry.File.IsVideo() || entry.File.IsAudio()))
            {
                return Math.Max(1, (int)Math.Ceiling(entry.File.Duration / 60.0));
            }
            if (entry.IsFileKind() && entry.File.IsPDF())
            {
                return Math.Max(1, entry.File.PageCount);
            }
            return 1;
        }
    }
}
