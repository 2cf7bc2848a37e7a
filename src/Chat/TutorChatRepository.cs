/*
 * Stores and reads tutor chat messages grouped by a thread code through ZenteViaContext, with
 * every operation run inside AsyncInvoker.RunThenAsync and reported through a callback. One
 * LoadThreadChats overload deletes a thread's messages, while the other reads them back capped to
 * the most recent MaxHistoryLength rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using AiChat;
using Dialogs;

namespace Chat
{
    /// <summary>
    /// 回答问题导师-缓存
    /// </summary>
    internal class TutorChatRepository
    {
        /// <summary>
        /// Max history message length
        /// </summary>
        private const int MaxHistoryLength = 500;

        /// <summary>
        /// Clear chat message
        /// </summary>
        /// <param name="code"></param>
        /// <param name="finish"></param>
        public static void LoadThreadChats(string code, Action finish = null)
        {
            // This overload deletes every message in the thread. Because its finish parameter is
            // optional, a call with only a code, or with a parameterless callback, resolves here
            // rather than to the loading overload.
            AsyncInvoker.RunThenAsync(() =>
            {
                using (var db = new ZenteViaContext())
                {
                    db.TutorChatTable.RemoveRange(
                        db.TutorChatTable.Where(o => o.ThreadCode.Equals(code)));
                    db.SaveChanges();
                }
            }, finish);
        }

        /// <summary>
        /// Load chat message
        /// </summary>
        /// <param name="finish"></param>
        /// <param name="code"></param>
        public static void LoadThreadChats(string code, Action<List<ZenteVia.TutorChatTable>> finish)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                List<ZenteVia.TutorChatTable> ls = null;
                using (var db = new ZenteViaContext())
                {
                    ls = db.TutorChatTable
                     .Where(o => o.ThreadCode.Equals(code)).ToList();
                    int len = ls.Count;
                    // Keeps only the last 500 rows in the order the query returned them, e.g. 620
                    // rows become GetRange(120, 500).
                    if (ls.Count > TutorChatRepository.MaxHistoryLength)
                    {
                        ls = ls.GetRange(len - TutorChatRepository.MaxHistoryLength, TutorChatRepository.MaxHistoryLength);
                    }
                }
                // A thread with no messages gives finish an empty list, not null.
                return ls;
            }, finish);
        }

        /// <summary>
        /// Load chat message
        /// </summary>
        /// <param name="finish"></param>
        public static void LoadAllChats(Action<List<ZenteVia.TutorChatTable>> finish)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (var db = new ZenteViaContext())
                {
                    // Returns every stored message from all threads, without the history cap.
                    return db.TutorChatTable.ToList();
                }
            }, finish);
        }

        /// <summary>
        /// 记录用户问答
        /// </summary>
        /// <param name="tab"></param>
        /// <param name="finish"></param>
        public static void AddChat(ZenteVia.TutorChatTable tab, Action finish)
        {
            TutorChatRepository.AddChats(new List<ZenteVia.TutorChatTable>() { tab }, finish);
        }

        /// <summary>
        /// 记录用户问答
        /// </summary>
        /// <param name="tabs"></param>
        /// <param name="finish"></param>
        public static void AddChats(List<ZenteVia.TutorChatTable> tabs, Action finish = null)
        {
            AsyncInvoker.RunThenAsync(() =>
            {
                using (var db = new ZenteViaContext())
                {
                    // Inserts the messages as given; nothing checks for existing rows.
                    db.TutorChatTable.AddRange(tabs);

                    db.SaveChanges();
                }
            }, finish);
        }
    }
}
