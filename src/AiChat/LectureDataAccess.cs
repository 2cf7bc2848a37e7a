/*
 * Reads and writes per-user lecture test rows (LectureTestTable), each identified by its
 * MaterialCode and Username pair. Each method opens its own ZenteViaContext, so calls share no
 * state. Apart from the one direct lookup, every method hands its database work to
 * AsyncInvoker.RunThenAsync as a lambda, together with the caller's completeCB. Reads that filter
 * by user compare upper-cased usernames, while writes match MaterialCode and Username exactly.
 */
using Admissions;
using App.Controls;
using Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteVia;

namespace AiChat
{
    class LectureDataAccess
    {
        /// <summary>
        /// Queries directly rather than through AsyncInvoker and returns the first match, or null.
        /// Both sides are upper-cased, so "alice" finds a row stored as "Alice"; a null or empty
        /// username is compared as given.
        /// </summary>
        public static LectureTestTable FindTestByUsernameAndMaterial(string username, string materialCode)
        {
            using (var dbContext = new ZenteViaContext())
            {
                string usernameUpper = String.IsNullOrEmpty(username) ? username : username.ToUpper();
                var result = dbContext.LectureTestTable.Where(d => d.Username.ToUpper() == usernameUpper && materialCode.Equals(d.MaterialCode)).ToList();
                if (result.Count > 0)
                {
                    return result[0];
                }
            }
            return null;
        }
        /// <summary>
        /// Passes to completeCB every row for the user whose MaterialCode is in materialCodeList;
        /// an empty list matches nothing.
        /// </summary>
        public static void LoadTestsByUsernameAndMaterials(string username, List<string> materialCodeList, Action<List<LectureTestTable>> completeCB)
        {
            AsyncInvoker.RunThenAsync<List<LectureTestTable>>(() =>
            {
                var dbContext = new ZenteViaContext();
                string usernameUpper = String.IsNullOrEmpty(username) ? username : username.ToUpper();
                return dbContext.LectureTestTable.Where(d => d.Username.ToUpper() == usernameUpper && materialCodeList.Contains(d.MaterialCode)).ToList();
            }, completeCB);
        }

        /// <summary>
        /// Uses the same upper-cased username match with no material filter, so all of the user's
        /// rows are returned.
        /// </summary>
        public static void LoadTestsByUsername(string username, Action<List<LectureTestTable>> completeCB)
        {
            AsyncInvoker.RunThenAsync<List<LectureTestTable>>(() =>
            {
                using (var dbContext = new ZenteViaContext())
                {
                    string usernameUpper = String.IsNullOrEmpty(username) ? username : username.ToUpper();
                    return dbContext.LectureTestTable.Where(d => d.Username.ToUpper() == usernameUpper).ToList();
                }
            }, completeCB);
        }

        public static void LoadTestByMaterialCode(string materialCode, Action<LectureTestTable> completeCB)
        {
            AsyncInvoker.RunThenAsync<LectureTestTable>(() =>
            {
                var dbContext = new ZenteViaContext();
                // There is no username filter, so when more than one user has a row for this
                // code, the first returned is used.
                return dbContext.LectureTestTable.FirstOrDefault(d => d.MaterialCode.Equals(materialCode));
            }, completeCB);
        }

        /// <summary>
        /// No username filter: rows from every user whose MaterialCode is in materialCodes are
        /// returned.
        /// </summary>
        public static void LoadTestsByMaterialCodes(List<string> materialCodes, Action<List<LectureTestTable>> completeCB)
        {
            AsyncInvoker.RunThenAsync<List<LectureTestTable>>(() =>
            {
                var dbContext = new ZenteViaContext();
                return dbContext.LectureTestTable.Where(d => materialCodes.Contains(d.MaterialCode)).ToList();
            }, completeCB);
        }

        public static void LoadAllTests(Action<List<LectureTestTable>> completeCB)
        {
            AsyncInvoker.RunThenAsync<List<LectureTestTable>>(() =>
            {
                var dbContext = new ZenteViaContext();
                return dbContext.LectureTestTable.ToList();
            }, completeCB);
        }

        /// <summary>
        /// Wraps the row in a one-item list so it takes the same insert-only path as SaveTests.
        /// </summary>
        public static void SaveTest(LectureTestTable updatedData, Action completeCB)
        {
            SaveTests(new List<LectureTestTable> { updatedData }, completeCB);
        }
        /// <summary>
        /// Only inserts: a row whose MaterialCode and Username are already stored is left unchanged
        /// (UpdateExistingTest overwrites). New rows are written by one SaveChanges after the loop.
        /// </summary>
        public static void SaveTests(List<LectureTestTable> updatedData, Action completeCB)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (var dbContext = new ZenteViaContext())
                {
                    foreach (var testData in updatedData)
                    {
                        // SingleOrDefault throws if two stored rows share this pair, which ends
                        // the batch before SaveChanges.
                        if (dbContext.LectureTestTable.SingleOrDefault(d => d.MaterialCode == testData.MaterialCode && d.Username == testData.Username) == null)
                        {
                            dbContext.LectureTestTable.Add(testData);
                        }
                    }
                    dbContext.SaveChanges();
                }
            }, completeCB);
        }

        /// <summary>
        /// Finds or creates the row for username and entry.Identifier(), then passes it to savedCB,
        /// saves it and returns it for completeCB. savedCB runs before SaveChanges in both
        /// branches, so edits it makes to the row go into that save.
        /// </summary>
        public static void UpsertTest(string username, LectureEntry entry, Action<LectureTestTable> savedCB, Action<LectureTestTable> completeCB)
        {
            AsyncInvoker.RunThenAsync<LectureTestTable>(() =>
            {
                using (var dbContext = new ZenteViaContext())
                {
                    var temp = entry.Identifier();
                    var existed = dbContext.LectureTestTable.SingleOrDefault(d => d.MaterialCode.Equals(temp) && d.Username.Equals(username));
                    if (existed != null)
                    {
                        savedCB?.Invoke(existed);
                        dbContext.SaveChanges();
                        return existed;
                    }

                    // A new row gets only its key and two timestamps; scores, counts and times
                    // keep their property defaults until savedCB or a later update sets them.
                    var newData = new LectureTestTable
                    {
                        MaterialCode = temp,
                        Username = username,
                        LastDate = FormatHelper.NowInUnixSeconds(),
                        EntryDate = FormatHelper.NowInUnixSeconds(),
                    };
                    dbContext.LectureTestTable.Add(newData);

                    savedCB?.Invoke(newData);
                    dbContext.SaveChanges();
                    return newData;
                }
            }, completeCB);
        }

        /// <summary>
        /// Returns without saving when no stored row has the same MaterialCode and Username.
        /// </summary>
        public static void UpdateExistingTest(LectureTestTable updatedData, Action completeCB)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (var dbContext = new ZenteViaContext())
                {
                    var existed = dbContext.LectureTestTable.SingleOrDefault(d => d.MaterialCode == updatedData.MaterialCode && d.Username == updatedData.Username);
                    if(existed == null)
                    {
                        return;
                    }

                    // UpdateWith sets LastDate to the current time instead of taking it from
                    // updatedData.
                    existed.UpdateWith(updatedData);
                    dbContext.SaveChanges();
                }
            }, completeCB);
        }
    }
}
