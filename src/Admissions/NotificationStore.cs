using AiChat;
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteVia;

namespace Admissions
{
    /// <summary>
    /// The notifications kept in the local database (NotifyTable), with the listeners that are
    /// told whenever they change. Listeners are keyed, so registering a key again replaces it.
    /// </summary>
    static class NotificationStore
    {
        private static Dictionary<string, Action> listeners = new Dictionary<string, Action>();

        /// <summary>
        /// Every stored notification, newest first.
        /// </summary>
        public static void idh(Action<List<NotifyTable>> done) {
            using (ZenteViaContext db = new ZenteViaContext()) {
                done?.Invoke(db.NotifyTable.OrderByDescending(item => item.Id).ToList());
            }
        }

        /// <summary>
        /// The number of unread notifications.
        /// </summary>
        public static void idh(Action<int> done) {
            using (ZenteViaContext db = new ZenteViaContext()) {
                done?.Invoke(db.NotifyTable.Count(item => item.Read != 1));
            }
        }

        /// <summary>
        /// Deletes every notification.
        /// </summary>
        public static void idh(Action done) {
            using (ZenteViaContext db = new ZenteViaContext()) {
                db.NotifyTable.RemoveRange(db.NotifyTable.ToList());
                db.SaveChanges();
            }
            Changed();
            done?.Invoke();
        }

        public static void idh(string key, Action listener) {
            listeners[key] = listener;
        }

        public static void idh() {
            listeners.Clear();
        }

        /// <summary>
        /// Inserts the new notifications (Id 0) and saves the changes of the stored ones.
        /// </summary>
        public static void idi(List<NotifyTable> items, Action done) {
            using (ZenteViaContext db = new ZenteViaContext()) {
                foreach (var item in items) {
                    if (item.Id == 0) {
                        db.NotifyTable.Add(item);
                    } else {
                        db.NotifyTable.Attach(item);
                        db.Entry(item).State = System.Data.Entity.EntityState.Modified;
                    }
                }
                db.SaveChanges();
            }
            Changed();
            done?.Invoke();
        }

        public static void idi(string key) {
            listeners.Remove(key);
        }

        public static void idi(string key, Action listener) {
            listeners[key] = listener;
        }

        public static void idi() {
            listeners.Clear();
        }

        private static void Changed() {
            foreach (var listener in listeners.Values.ToList()) {
                listener?.Invoke();
            }
        }
    }
}
