using App.Controls;
using Dialogs;
using Newtonsoft.Json;
using System.Collections.Generic;
using ZenteVia;

namespace Admissions
{
    /// <summary>
    /// Adds notifications to the NotificationStore, from the program itself or from the server's
    /// sync reply, optionally showing each one as a toast.
    /// </summary>
    static class PushNotification
    {
        /// <summary>
        /// A new best score, published the way LectureTestPanel publishes its own.
        /// </summary>
        public static void Publish(string title, string msg, Dictionary<string, string> data) {
            Publish(title, msg, NotifyCategory.NEW_SCORE.ToString(), data, false);
        }

        public static void Publish(string title, string msg, string category, Dictionary<string, string> data, bool showToast) {
            var item = new NotifyTable() {
                Title = title,
                Body = msg,
                Category = category,
                EntryDate = FormatHelper.NowInUnixSeconds(),
            };
            NotificationStore.idi(new List<NotifyTable>() { item }, null);
            if (showToast) {
                NotificationStack.GetInstance().Show(new ToastMessage(title, msg));
            }
        }

        /// <summary>
        /// Each server item is read as a NotifyTable row, its keys being the column names.
        /// </summary>
        public static void PublishRecent(List<Dictionary<string, string>> items, bool showToast) {
            var rows = new List<NotifyTable>();
            foreach (var data in items) {
                var item = JsonConvert.DeserializeObject<NotifyTable>(JsonConvert.SerializeObject(data));
                item.Id = 0;
                rows.Add(item);
                if (showToast) {
                    NotificationStack.GetInstance().Show(new ToastMessage(item.Title, item.Body));
                }
            }
            NotificationStore.idi(rows, null);
        }
    }
}
