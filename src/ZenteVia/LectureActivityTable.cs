/*
 * Holds one user's viewing activity on one material: time spent, active time, views, completion
 * level and saved state. UpdateWith copies progress from another instance and keeps this row's
 * identity.
 */
using App;
using App.Controls;
using System.Reflection;

namespace ZenteVia
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    class LectureActivityTable
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Subject { get; set; }
        public string MaterialCode { get; set; }
        public string MaterialType { get; set; }
        public int TimeSpent { get; set; }
        public int ActiveTimeSpent { get; set; }
        public int ViewCount { get; set; }
        public int CompletionLevel { get; set; }
        public long UpdateDate { get; set; }
        public long EntryDate { get; set; }
        public string StateData { get; set; } = StringTable.GetString3();

        /// <summary>
        /// Id, Username, Subject, MaterialCode, MaterialType and EntryDate are kept. UpdateDate
        /// becomes the current time rather than being copied.
        /// </summary>
        public void UpdateWith(LectureActivityTable anotherTable)
        {
            TimeSpent = anotherTable.TimeSpent;
            ActiveTimeSpent = anotherTable.ActiveTimeSpent;
            ViewCount = anotherTable.ViewCount;
            StateData = anotherTable.StateData;
            CompletionLevel = anotherTable.CompletionLevel;
            UpdateDate = FormatHelper.NowInUnixSeconds();
        }

        /// <summary>
        /// A level of 99 gives false; 100 or 120 gives true.
        /// </summary>
        public bool IsCompleted()
        {
            return CompletionLevel >= 100;
        }
    }
}
