using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admissions;
using AiChat;
using Chat;
using ZenteVia;

namespace App.Navigation
{
    /// <summary>
    /// Reads the lecture activity rows whose MaterialCode is in the given list, as
    /// AiChat.LectureDataAccess does for the test rows, and sums them up per folder.
    /// </summary>
    internal static class TableService
    {
        public static List<LectureActivityTable> iad(List<string> materialCodes)
        {
            using (var dbContext = new ZenteViaContext())
            {
                return dbContext.LectureActivityTable.Where(d => materialCodes.Contains(d.MaterialCode)).ToList();
            }
        }

        /// <summary>
        /// The query runs in the background and the list is passed to completeCB.
        /// </summary>
        public static async Task iad(List<string> materialCodes, Action<List<LectureActivityTable>> completeCB)
        {
            List<LectureActivityTable> tables = await Task.Run(() => iad(materialCodes));
            completeCB(tables);
        }

        /// <summary>
        /// The stored activity rows of one learner for the given entries.
        /// </summary>
        public static List<LectureActivityTable> iad(string username, List<LectureEntry> entries)
        {
            List<string> codes = entries.Select(e => e.Identifier()).ToList();
            using (var dbContext = new ZenteViaContext())
            {
                return dbContext.LectureActivityTable.Where(d => d.Username == username && codes.Contains(d.MaterialCode)).ToList();
            }
        }

        /// <summary>
        /// One progress summary per folder name, built by LectureSession.ComputeProgressSummary from
        /// the learner's activity rows; completeCB gets them once every folder is summed.
        /// </summary>
        public static void iad(string username, Dictionary<string, List<LectureEntry>> entriesByFolder, Action<Dictionary<string, PageMetrics>> completeCB)
        {
            Dictionary<string, PageMetrics> metrics = new Dictionary<string, PageMetrics>();
            if (entriesByFolder.Count == 0)
            {
                completeCB(metrics);
                return;
            }
            List<LectureEntry> entries = entriesByFolder.Values.SelectMany(e => e).ToList();
            ActivityRepository.LoadActivities(username, entries, activities =>
            {
                foreach (string folderName in entriesByFolder.Keys)
                {
                    LectureSession.ComputeProgressSummary(username, entriesByFolder[folderName], folderName, activities, summary =>
                    {
                        metrics[folderName] = summary;
                        if (metrics.Count == entriesByFolder.Count)
                        {
                            completeCB(metrics);
                        }
                    });
                }
            });
        }
    }
}
