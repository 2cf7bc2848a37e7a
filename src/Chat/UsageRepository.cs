/*
 * Keeps a per-key usage counter in UsageTable through ZenteViaContext. IncrementUsage creates a
 * missing key and adds one to it, and GetUsageCounts reads all counters into a dictionary.
 * MergeUsageCounts folds in counts supplied as strings by keeping the larger value for each key
 * and inserting keys not yet stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AiChat;
using App.Controls;
using Dialogs;

namespace Chat
{
    /// <summary>
    /// 用法记录缓存
    /// </summary>
    internal class UsageRepository
    {
        #region ==【存盘】==

        public static ZenteVia.UsageTable GetOrCreateUsage(string key)
        {
            ZenteVia.UsageTable result = null;
            using (var db = new ZenteViaContext())
            {
                result = db.UsageTable
                    .Where(
                        o => o.Key.Equals(key)
                    ).SingleOrDefault();

                // A new key starts at 1 and is saved at once, so its Id is set for the lookup in
                // IncrementUsage.
                if (result == null)
                {
                    result = new ZenteVia.UsageTable();
                    result.Key = key;
                    result.Count = 1;
                    result.LastDate = StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());

                    db.UsageTable.Add(result);
                    db.SaveChanges();
                }
            }
            return result;
        }

        public static void IncrementUsage(string key)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                var usage = UsageRepository.GetOrCreateUsage(key);
                using (var db = new ZenteViaContext())
                {
                    // For a key seen for the first time, the row is created with 1 and then raised
                    // here to 2. The change is made on the detached copy and then copied onto the
                    // tracked row found by Id, which copies its other fields too; LastDate is left
                    // as it was.
                    usage.Count += 1;
                    var raw = db.UsageTable.Single(o => o.Id == usage.Id);

                    // 更新数据
                    db.Entry(raw).CurrentValues.SetValues(usage);
                    db.SaveChanges();
                }
            }, null);
        }

        /// <summary>
        /// 加载记录表
        /// return -> (key => 'key', value => 'Count')
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, int> GetUsageCounts()
        {
            var maps = new Dictionary<string, int>();

            using (var db = new ZenteViaContext())
            {
                foreach (var entry in db.UsageTable.ToList())
                {
                    maps[entry.Key] = entry.Count;
                }
            }
            return maps;
        }

        /// <summary>
        /// 本地更新数据
        /// </summary>
        /// <param name="maps"></param>
        /// <param name="finish"></param>
        public static void MergeUsageCounts(Dictionary<string, string> maps, Action finish)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (var db = new ZenteViaContext())
                {
                    var ls = db.UsageTable.ToList();
                    var tagNames = new List<string>();
                    foreach (var x in ls)
                    {
                        tagNames.Add(x.Key);
                        // json解码出来是double类型
                        if (maps.ContainsKey(x.Key))
                        {
                            // Values are parsed as double and then rounded to the nearest integer,
                            // with halves going to the even number, so "3.7" gives 4 and "2.5"
                            // gives 2. Text that is not a number throws FormatException before
                            // anything is saved.
                            int count = Convert.ToInt32(Convert.ToDouble(maps[x.Key]));
                            // A stored count only rises here: a smaller or equal supplied count
                            // leaves the row and its LastDate unchanged.
                            if (x.Count < count)
                            {
                                x.Count = count;
                                x.LastDate = StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
                            }
                        }
                    }

                    foreach (var key in maps.Keys)
                    {
                        // json解码出来是double类型
                        int count = Convert.ToInt32(Convert.ToDouble(maps[key]));
                        // Keys not already stored are inserted with the supplied count as is.
                        if (!tagNames.Contains(key))
                        {
                            var obj = new ZenteVia.UsageTable();
                            obj.Key = key;
                            obj.Count = count;
                            obj.LastDate = StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
                            db.UsageTable.Add(obj);
                        }
                    }

                    db.SaveChanges();
                }
            }, finish);
        }
        #endregion
    }
}
