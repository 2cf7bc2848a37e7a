using System;
using System.Collections.Generic;
using System.Linq;
using ZenteVia;
using App.Controls;
using AiChat;
using Dialogs;

namespace Chat
{
    /// <summary>
    /// Every call opens its own context. The Async variants run the work through AsyncInvoker and
    /// then invoke the callback.
    /// </summary>
    class RoundTableRepository
    {
        public static void ClearRoundTablesAsync(Action after)
        {
            AsyncInvoker.RunThenAsync(() => {
                using (ZenteViaContext db = new ZenteViaContext())
                {
                    // Loads every row into memory so that RemoveRange can mark each one for
                    // deletion.
                    db.RoundTable.RemoveRange(db.RoundTable.ToList());
                    db.SaveChanges();
                }
            }, after);
        }
        public static void AddRoundTablesAsync(List<RoundTable> list, Action after)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext db = new ZenteViaContext())
                {
                    db.RoundTable.AddRange(list);
                    db.SaveChanges();
                }
            }, after);
        }

        /// <summary>
        /// Existing rows are matched by Id against the numbers 1 to numberOfRounds, not by the
        /// Round column.
        /// </summary>
        public static List<RoundTable> LoadOrCreateRounds(int numberOfRounds, string[] defaultSubjects)
        {
            using (ZenteViaContext db = new ZenteViaContext())
            {
                var currentRoundList = db.RoundTable.ToList();
                var currentRoundMap = new Dictionary<int, RoundTable>();
                foreach(var item in currentRoundList)
                {
                    currentRoundMap[item.Id] = item;
                }
                var roundList = new List<RoundTable>();
                // Any number missing from the saved Ids gets a new row with the default subjects.
                // The returned list holds the saved rows and the new ones, in round order.
                for(int i = 1; i <= numberOfRounds; i++)
                {
                    if (currentRoundMap.ContainsKey(i))
                    {
                        roundList.Add(currentRoundMap[i]);
                        continue;
                    }
                    //Save newly created item..
                    var round = new RoundTable();
                    round.Round = i;
                    round.Subjects = Newtonsoft.Json.JsonConvert.SerializeObject(defaultSubjects);
                    // Stored as Unix seconds, the same unit that ResultTable converts back for
                    // display.
                    round.EntryDate = StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
                    db.RoundTable.Add(round);
                    roundList.Add(round);
                }
                // A single SaveChanges call writes all new rows together and sets their Ids.
                db.SaveChanges();
                return roundList;
            }
        }

        public static void LoadOrCreateRoundsAsync(int numberOfRounds, string[] defaultSubjects, Action<List<RoundTable>> after)
        {
            AsyncInvoker.RunThenAsync(() => LoadOrCreateRounds(numberOfRounds, defaultSubjects), after);
        }

        /// <summary>
        /// This routes through the upsert, so a round whose Id has no saved row is inserted.
        /// </summary>
        public static void AddRoundTableAsync(RoundTable round, Action after)
        {
            RoundTableRepository.UpsertRoundTablesAsync(new List<RoundTable>() { round }, after);
        }

        public static void UpsertRoundTablesAsync(List<RoundTable> roundList, Action after)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext db = new ZenteViaContext())
                {
                    foreach (var round in roundList)
                    {
                        // SingleOrDefault throws if two rows share the Id. When no row matches,
                        // the round is inserted.
                        var savedRound = db.RoundTable.SingleOrDefault(item => item.Id == round.Id);
                        if (savedRound != null)
                        {
                            // Copies every scalar property of the passed round onto the tracked
                            // row, so it overwrites fields the caller left at their defaults.
                            db.Entry(savedRound).CurrentValues.SetValues(round);
                        }
                        else
                        {
                            db.RoundTable.Add(round);
                        }
                    }
                    db.SaveChanges();
                }
            }, after);
        }
    }
}
