/*
 * Reads and writes VATable rows, opening a new ZenteViaContext for each operation. Reads run on
 * the caller's thread. Saves and updates go through AsyncInvoker.RunThenAsync together with the
 * caller's callback, and each batch is committed with a single SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AiChat;
using App.Controls;
using Dialogs;
using ZenteVia;
using ZenteVia.Properties;

namespace Chat
{
    class VATableRepository
    {

        public static List<VATable> GetBySent(bool isSent)
        {

            // Sent is stored as 1 or 0.
            int sent = isSent ? 1 : 0;
            var list = new List<VATable>();
            using (ZenteViaContext db = new ZenteViaContext())
            {
                list = db.VATable.Where(b => b.Sent == sent).ToList();
            }

            return list;
        }
        public static void SaveMessage(string message, Action callback)
        {

            // New messages start unsent. EntryDate is derived from the current time's file time
            // through FileTimeToUnixSeconds.
            SaveItem(new VATable()
            {
                Message = message,
                EntryDate = StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime()),
                Sent = 0
            }, callback);

        }

        public static void SaveItem(VATable item, Action callback)
        {
            SaveItems(new List<VATable>() { item }, callback);
        }

        public static void SaveItems(List<VATable> items, Action callback)
        {

            AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext db = new ZenteViaContext())
                {
                    db.VATable.AddRange(items);
                    db.SaveChanges();
                }
            }, callback);
        }

        public static void UpdateItem(VATable item, Action callback)
        {
            UpdateItems(new List<VATable>() { item }, callback);
        }

        public static void UpdateItems(List<VATable> items, Action callback)
        {

            AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext db = new ZenteViaContext())
                {
                    foreach (var item in items)
                    {


                        // Rows are matched by Id and missing ones are skipped. SingleOrDefault
                        // throws if more than one row shares the Id. SetValues copies every mapped
                        // property from item onto the tracked row.
                        var table = db.VATable.SingleOrDefault(b => b.Id == item.Id);

                        if (table != null)
                        {
                            db.Entry(table).CurrentValues.SetValues(item);
                        }
                    }

                    db.SaveChanges();
                }
            }, callback);
        }
    }
}
