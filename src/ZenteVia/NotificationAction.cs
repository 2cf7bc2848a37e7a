/*
 * Holds one action of a notification, as Newtonsoft.Json fills it from a JSON array into private
 * fields, and exposes those fields through getter methods. Fetch posts a JSON body to the action's
 * request URL. When the call ends, either way, it stores the returned text in Response and then
 * calls back.
 */
using System;
using System.Collections.Generic;
using AiChat;
using Newtonsoft.Json;

namespace ZenteVia
{
    /// <summary>
    /// One button of a notification, read from NotifyTable.Actions. Fetch posts a form to
    /// RequestUrl and keeps the reply as Response.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    internal class NotificationAction
    {
        /// <summary>
        /// JsonProperty lets Newtonsoft.Json read and write these private fields by their names,
        /// even though they have no setters.
        /// </summary>
        [JsonProperty] private string value;
        [JsonProperty] private string uniqueKey;
        [JsonProperty] private NotifyActionType actionType;
        [JsonProperty] private string target;
        [JsonProperty] private string requestUrl;
        [JsonProperty] private string infoValue;
        [JsonProperty] private string infoType;
        /// <summary>
        /// This field is not serialized. It starts as an empty string and changes only when a Fetch
        /// call ends.
        /// </summary>
        private string response = "";

        public string Value() { return value; }
        public string UniqueKey() { return uniqueKey; }
        public NotifyActionType ActionType() { return actionType; }
        public string Target() { return target; }
        public string RequestUrl() { return requestUrl; }
        /// <summary>
        /// Returns false for both null and an empty string.
        /// </summary>
        public bool HasInfo() { return !string.IsNullOrEmpty(infoValue); }
        public string InfoValue() { return infoValue; }
        public string InfoType() { return infoType; }
        public string Response() { return response; }

        public void Fetch(string jsonBody, Action done)
        {
            // The request is sent with an empty header map. The callbacks below are the only place
            // where Response changes.
            HttpHelper.SendWithBody(HttpHelper.PostVerb, requestUrl, jsonBody, new Dictionary<string, string>(), result =>
            {
                // A null reply becomes an empty string, so Response never returns null after a
                // fetch. The done callback may be null.
                response = result ?? "";
                done?.Invoke();
            }, error =>
            {
                // Error text lands in the same field as a reply would, so a reader of Response
                // sees either one in the same way.
                response = error ?? "";
                done?.Invoke();
            });
        }
    }
}
