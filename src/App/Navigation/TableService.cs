using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AiChat;
using ZenteVia;

namespace App.Navigation
{
    /// <summary>
    /// Reads the lecture activity rows whose MaterialCode is in the given list, as
    /// AiChat.LectureDataAccess does for the test rows.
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
    }
}
