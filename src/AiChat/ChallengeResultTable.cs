/*
 * Turns result records, given as string-keyed dictionaries, into challenge result rows, stores
 * them in SQLite and reads them back per round. ImportResults builds every entity on the caller's
 * thread through SetData and only then hands the insert to RunThenAsync, so a malformed record
 * throws before anything is written. Each repository method opens its own context. A stored row
 * keeps its per-subject results as a JSON string in Results, which GetResultMap parses on first
 * use and caches for SubjectCombo.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AiChat
{
    internal class ChallengeResultRepository
    {
        public static void ImportResults(List<Dictionary<string, object>> x, Action y)
        {
            var pendingResults = new List<ZenteVia.ChallengeResultTable>();
            foreach (var z in x)
            {
                var result = new ZenteVia.ChallengeResultTable();
                result.SetData(z);
                pendingResults.Add(result);
            }

            Dialogs.AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext context = new ZenteViaContext())
                {
                    // All rows go in with one SaveChanges, without checking for an existing Hash.
                    context.ChallengeResultTable.AddRange(pendingResults);
                    context.SaveChanges();
                }
            }, y);
        }

        public static void LoadRound(int x, Action<List<ZenteVia.ChallengeResultTable>> y)
        {
            Dialogs.AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext context = new ZenteViaContext())
                {
                    // The Round filter runs in the database, and the list is built before the
                    // context is disposed.
                    return context.ChallengeResultTable.Where(r => r.Round == x).ToList();
                }
            }, y);
        }

        public static void ClearResults(Action x)
        {
            Dialogs.AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext context = new ZenteViaContext())
                {
                    context.ChallengeResultTable.RemoveRange(context.ChallengeResultTable.ToList());
                    context.SaveChanges();
                }
            }, x);
        }
    }
}
namespace ZenteVia
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    internal class ChallengeResultTable
    {
        /// <summary>
        /// This is a private field, not a property, so it is not a mapped column; GetResultMap
        /// fills it lazily.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> resultMap;

        public int Id
        {
            get;
            set;
        }

        public string Hash
        {
            get;
            set;
        }

        public int Round
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Username
        {
            get;
            set;
        }

        public string Platform
        {
            get;
            set;
        }

        public string Country
        {
            get;
            set;
        }

        public string State
        {
            get;
            set;
        }

        public string School
        {
            get;
            set;
        }

        public string Results
        {
            get;
            set;
        }

        public double TotalScore
        {
            get;
            set;
        }

        public int TotalTime
        {
            get;
            set;
        }

        public void SetData(Dictionary<string, object> data)
        {
            // Parsing through double accepts both "3" and "3.0"; Convert.ToInt32 then rounds to
            // nearest with halves to even, so 2.5 becomes 2 and 3.7 becomes 4. A missing key
            // throws KeyNotFoundException.
            Round = Convert.ToInt32(Convert.ToDouble(data[App.StringTable.RoundKey()].ToString()));
            Name = data[App.StringTable.NameKey()].ToString();
            Username = data[App.StringTable.UsernameKey()].ToString();
            // Round must be set first: round 3 and username "ada" give "3", then the separator
            // string, then "ada".
            Hash = Round.ToString() + App.StringTable.GetString29() + Username;
            Platform = data[App.StringTable.PlatformKey()].ToString();
            Country = data[App.StringTable.CountryKey()].ToString();
            State = data[App.StringTable.StateKey()].ToString();
            School = data[App.StringTable.SchoolKey()].ToString();
            Results = data[App.StringTable.ResultsKey()].ToString();
            TotalScore = Convert.ToDouble(data[App.StringTable.TotalScoreKey()].ToString());
            TotalTime = Convert.ToInt32(Convert.ToDouble(data[App.StringTable.TotalTimeKey()].ToString()));
        }

        public Dictionary<string, Dictionary<string, object>> GetResultMap()
        {
            if (resultMap == null)
            {
                // Parsed only once; reassigning Results afterwards does not refresh the cached
                // map.
                resultMap = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(Results);
            }
            return resultMap;
        }

        public List<string> SubjectCombo()
        {
            var subjects = new List<string>();
            foreach (var key in GetResultMap().Keys)
            {
                // The summary entry is left out so that only per-subject keys remain, in the
                // dictionary's order.
                if (!key.Equals(App.StringTable.ResultSummaryKey()))
                {
                    subjects.Add(key);
                }
            }
            return subjects;
        }


    }
}
