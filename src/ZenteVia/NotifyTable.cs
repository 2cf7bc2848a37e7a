using System;
using System.Collections.Generic;
using App.Controls;
using Newtonsoft.Json;

namespace ZenteVia
{
    /// <summary>
    /// Notifications kept in the local database. Category holds a NotifyCategory name and
    /// Actions a JSON array of NotificationAction.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    internal class NotifyTable
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// 1 once the notification has been shown.
        /// </summary>
        public int Read { get; set; }
        /// <summary>
        /// Unix seconds, as the other tables store dates.
        /// </summary>
        public long EntryDate { get; set; }
        /// <summary>
        /// Unix seconds after which the actions are no longer offered; 0 means none.
        /// </summary>
        public long Deadline { get; set; }
        public string Actions { get; set; }

        public bool IsRead()
        {
            return Read == 1;
        }

        public string FormattedEntryDate()
        {
            return DateTime.FromFileTime(StringHelpers.UnixSecondsToFileTime(EntryDate)).ToString("hh:mm tt  MMMM dd, yyyy");
        }

        public bool HasPastDeadline()
        {
            return Deadline > 0 && Deadline < FormatHelper.NowInUnixSeconds();
        }

        public List<NotificationAction> GetActions()
        {
            if (string.IsNullOrEmpty(Actions))
            {
                return new List<NotificationAction>();
            }
            return JsonConvert.DeserializeObject<List<NotificationAction>>(Actions);
        }
    }

    internal enum NotifyCategory
    {
        OTHER, CHALLENGE, YOUTUBE, PLAYSTORE, LEADERBOARD, DOWNLOAD, UPDATE, CAMPAIGN, CHATBOT, WHATSAPP, NEW_SCORE, GAME, SHARE
    }

    internal enum NotifyActionType
    {
        INTENT, REDIRECT_URL, PLAYSTORE, INAPP_URL, INFO, RESTART, SHARE
    }
}
