/*
 * Persists score records keyed by a tag and a subject through ZenteViaContext, keeping only the
 * best result for each pair. Imported test results become one row per item plus a summary row.
 * These rows go to SaveScores, which looks up or creates each stored row and overwrites it only
 * when IsBetterThan says the new values win. Most writes and loads run inside
 * AsyncInvoker.RunThenAsync and report back through a callback, while GetOrCreateScore and
 * GetScoreMaps run directly and return their result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AiChat;
using App;
using App.Controls;
using Dialogs;

namespace Chat
{
    /// <summary> 
    /// 成绩
    /// </summary> 
    internal class ScoreRepository
    {

        #region ==【保存数据】==

        /// <summary>
        /// 新建成绩
        /// </summary>
        /// <returns></returns>
        public static ZenteVia.ScoreTable CreateScore(string tag, string subject)
        {
            // Builds a zeroed row in memory only; the caller must add and save it to store it.
            return new ZenteVia.ScoreTable { 
                Tag = tag,
                Subject = subject,
                Score = 0,
                Time = 0,
                Percent = 0,
                UpdateDate = StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime())
            };
        }

        /// <summary>
        /// Runs directly in the caller rather than through AsyncInvoker. SingleOrDefault throws if
        /// more than one row shares the tag and subject, so each pair must stay unique.
        /// </summary>
        public static ZenteVia.ScoreTable GetOrCreateScore(string tag, string subject)
        {
            ZenteVia.ScoreTable result = null;
            using (var db = new ZenteViaContext())
            {
                result = db.ScoreTable
                    .Where(
                        o => o.Tag.Equals(tag) && o.Subject.Equals(subject)
                    ).SingleOrDefault();

                if(result == null)
                {
                    result = ScoreRepository.CreateScore(tag, subject);
                    db.ScoreTable.Add(result);
                    db.SaveChanges();
                }
            }
            return result;
        }

        public static void SaveScore(ZenteVia.ScoreTable table, Action finish = null)
        {
            ScoreRepository.SaveScores(new List<ZenteVia.ScoreTable>() { table}, finish);
        }

        /// <summary>
        /// The passed rows are never stored themselves; only their Score, Percent and Time are
        /// copied onto the stored row for the same tag and subject.
        /// </summary>
        public static void SaveScores(List<ZenteVia.ScoreTable> tables, Action finish = null)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (var db = new ZenteViaContext())
                {
                    // 先检查是否存在
                    foreach (ZenteVia.ScoreTable t in tables)
                    {
                        ZenteVia.ScoreTable result = db.ScoreTable
                        .Where(
                            o => o.Tag.Equals(t.Tag) && o.Subject.Equals(t.Subject)
                        ).SingleOrDefault();

                        // Each new row is saved at once because the query reads the database. A
                        // later item with the same tag and subject then finds that row instead of
                        // inserting a second one, which would make SingleOrDefault throw.
                        if (result == null)
                        {
                            result = ScoreRepository.CreateScore(t.Tag, t.Subject);
                            db.ScoreTable.Add(result);
                            db.SaveChanges();
                        }

                        // A freshly created row has Score and Time of zero, so any incoming score
                        // other than zero replaces it, while an incoming zero score leaves it
                        // unchanged.
                        if (t.IsBetterThan(result))
                        {
                            result.Score = t.Score;
                            result.Percent = t.Percent;
                            result.Time = t.Time;
                            result.UpdateDate = StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
                        }
                    }

                    db.SaveChanges();
                }
            }, () =>
            {
                finish?.Invoke();
            });
        }

        /// <summary>
        /// 加载成绩表
        /// return -> (key => 'tag + subject', value => 'format message')
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, object>> GetScoreMaps()
        {
            var maps = new Dictionary<string, Dictionary<string, object>>();

            using (var db = new ZenteViaContext())
            {
                // The key is Tag and Subject joined without a separator, so two rows whose joined
                // text matches share one key and the later row read wins.
                foreach (var entry in db.ScoreTable.ToList())
                {
                    maps[entry.Tag + entry.Subject] = entry.ToMap();
                }
            }
            return maps;
        }

        /// <summary>
        /// 添加成绩
        /// </summary>
        /// <param name="table"></param>
        /// <param name="finish"></param>
        public static void AddScore(ZenteVia.ScoreTable table, Action finish)
        {
            ScoreRepository.AddScores(new List<ZenteVia.ScoreTable>() { table }, finish);
        }

        /// <summary>
        /// 添加成绩
        /// </summary>
        /// <param name="tables"></param>
        /// <param name="finish"></param>
        public static void AddScores(List<ZenteVia.ScoreTable> tables, Action finish)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (var db = new ZenteViaContext())
                {
                    // Inserts the rows as given, without the existing-row check or best-score
                    // comparison that SaveScores applies.
                    db.ScoreTable.AddRange(tables);

                    db.SaveChanges();
                }
            }, finish);
        }

        /// <summary>
        /// 根据 tag + subject 获取成绩信息
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="subject"></param>
        /// <param name="finish"></param>
        /// <returns></returns>
        public static void LoadScore(string tag, string subject, Action<ZenteVia.ScoreTable> finish)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                return ScoreRepository.GetOrCreateScore(tag, subject);
            }, finish);
        }

        /// <summary>
        /// 加载 tag 下所有科目的成绩
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static void LoadScoresBySubject(string tag, Action<Dictionary<string, ZenteVia.ScoreTable>> finish)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                Dictionary<string, ZenteVia.ScoreTable> result = new Dictionary<string, ZenteVia.ScoreTable>();
                using (var db = new ZenteViaContext())
                {
                    foreach (var entry in db.ScoreTable
                        .Where(o => o.Tag.Equals(tag)).ToList())
                    {
                        // Keyed by subject alone; a duplicate subject under the tag keeps the last
                        // row read.
                        result[entry.Subject] = entry;
                    }
                }
                return result;
            }, finish);
        }

        /// <summary>
        /// 保存并返回最终结果
        /// </summary>
        /// <param name="meta"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static ZenteVia.ScoreTable ImportTestResult(Admissions.SessionResult meta, string tag, Action<ZenteVia.ScoreTable> FinishWithFinal = null)
        {
            // 初始化
            var subjects = meta.ItemIds.ToArray();

            // The score, total and count lists are read by the same index as ItemIds, so each must
            // have at least as many entries or the loop throws IndexOutOfRangeException.
            var scores = meta.GetScoreList().Select((o) => (double)o).ToArray();
            var total_scores = meta.GetTotalList().Select((o) => (double)o).ToArray();
            var time = meta.GetCountList().Select((o) => (double)o).ToArray();

            int len = subjects.Length;
            var tables = new List<ZenteVia.ScoreTable>();
            for (int i = 0; i < len; i++)
            {
                var raw = new ZenteVia.ScoreTable();
                raw.Subject = subjects[i];
                raw.Score = scores[i];
                // Percent is the score divided by the item's total, e.g. 8 of 10 gives 0.8; a
                // total of zero yields infinity, or NaN when the score is also zero.
                raw.Percent = (float)(scores[i] / total_scores[i]);
                raw.Time = (int)(time[i]);
                raw.Tag = tag;
                tables.Add(raw);
            }

            // The summary row uses the subject from StringTable.usk() and takes its score, percent
            // and time from the session as a whole rather than summing the item rows.
            var final = new ZenteVia.ScoreTable();
            final.Subject = StringTable.usk();
            final.Score = meta.CurrentScore;
            final.Percent = meta.ScorePercent();
            final.Time = meta.ItemCount;
            final.Tag = tag;
            tables.Add(final);
            
            ScoreRepository.SaveScores(tables, () =>
            {
                FinishWithFinal?.Invoke(final);
            });
            
            // Returns before the save finishes, and the returned row is the imported result
            // itself, not the stored best; FinishWithFinal receives this same object.
            return final;
        }

        #endregion
    }
}
