using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenteVia.LiveChat
{
    /// <summary>
    /// One chat message as it appears on the wire. Fields marked to ignore nulls are left out of
    /// the JSON when unset, while the ID strings, Content and Attachments start non-null so they
    /// are always written.
    /// </summary>
    public sealed class LiveChatMessage
    {
        /// <summary>
        /// Server-assigned message ID. Omitted from the JSON when null.
        /// </summary>
        [JsonProperty(PropertyName = "message_id", NullValueHandling = NullValueHandling.Ignore)]
        public string MessageId { get; set; }

        /// <summary>
        /// Vendor ID supplied by the calling application.
        /// </summary>
        [JsonProperty(PropertyName = "vendor_id")]
        public string VendorId { get; set; } = string.Empty;

        /// <summary>
        /// Caller-supplied channel ID.
        /// </summary>
        [JsonProperty(PropertyName = "channel_id")]
        public string ChannelId { get; set; } = string.Empty;

        /// <summary>
        /// Caller-supplied user ID.
        /// </summary>
        [JsonProperty(PropertyName = "user_id")]
        public string UserId { get; set; } = string.Empty;

        /// <summary>
        /// Optional friendly name for the user.
        /// </summary>
        [JsonProperty(PropertyName = "user_name", NullValueHandling = NullValueHandling.Ignore)]
        public string UserName { get; set; }

        /// <summary>
        /// Optional user handle.
        /// </summary>
        [JsonProperty(PropertyName = "user_handle", NullValueHandling = NullValueHandling.Ignore)]
        public string UserHandle { get; set; }

        /// <summary>
        /// Whether the message should be answered automatically.
        /// </summary>
        [JsonProperty(PropertyName = "auto_respond")]
        public bool AutoRespond { get; set; } = true;

        /// <summary>
        /// "user" or "assistant".
        /// </summary>
        [JsonProperty(PropertyName = "role")]
        public string Role { get; set; } = LiveChatRole.User;

        /// <summary>
        /// Server-assigned assistant type. Omitted from the JSON when null.
        /// </summary>
        [JsonProperty(PropertyName = "assistant_type", NullValueHandling = NullValueHandling.Ignore)]
        public string AssistantType { get; set; }

        /// <summary>
        /// Server-assigned assistant ID. Omitted from the JSON when null.
        /// </summary>
        [JsonProperty(PropertyName = "assistant_id", NullValueHandling = NullValueHandling.Ignore)]
        public string AssistantId { get; set; }

        /// <summary>
        /// The text content. Empty string if attachment-only.
        /// </summary>
        [JsonProperty(PropertyName = "content")]
        public string Content { get; set; } = string.Empty;

        /// <summary>
        /// Zero or more attachments. Empty list if none.
        /// </summary>
        [JsonProperty(PropertyName = "attachments")]
        public List<LiveChatAttachment> Attachments { get; set; } = new List<LiveChatAttachment>();

        /// <summary>
        /// Freeform client context JSON.
        /// </summary>
        [JsonProperty(PropertyName = "meta_data")]
        public JToken MetaData { get; set; }

        /// <summary>
        /// Read flag. Omitted from the JSON when null.
        /// </summary>
        [JsonProperty(PropertyName = "is_read", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsRead { get; set; }

        /// <summary>
        /// User-written comment. Omitted from the JSON when null.
        /// </summary>
        [JsonProperty(PropertyName = "comment", NullValueHandling = NullValueHandling.Ignore)]
        public string Comment { get; set; }

        /// <summary>
        /// Topic category of the message. Omitted from the JSON when null.
        /// </summary>
        [JsonProperty(PropertyName = "label", NullValueHandling = NullValueHandling.Ignore)]
        public string Label { get; set; }

        /// <summary>
        /// Omitted from the JSON when null. No unit or epoch is applied here; the raw number passes
        /// through as-is.
        /// </summary>
        [JsonProperty(PropertyName = "created_at", NullValueHandling = NullValueHandling.Ignore)]
        public long? CreatedAt { get; set; }

        /// <summary>
        /// Omitted from the JSON when null and carried as the same kind of raw number as CreatedAt.
        /// </summary>
        [JsonProperty(PropertyName = "updated_at", NullValueHandling = NullValueHandling.Ignore)]
        public long? UpdatedAt { get; set; }

        /// <summary>
        /// Matching ignores case, so "User" and "USER" both count. A null Role makes both IsUser
        /// and IsAssistant false.
        /// </summary>
        [JsonIgnore]
        public bool IsUser => string.Equals(Role, LiveChatRole.User, System.StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Not serialized, and not the strict opposite of IsUser, since any other Role value leaves
        /// both false.
        /// </summary>
        [JsonIgnore]
        public bool IsAssistant => string.Equals(Role, LiveChatRole.Assistant, System.StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Content made only of whitespace counts as no content, even though it is still sent as
        /// is.
        /// </summary>
        [JsonIgnore]
        public bool HasContent => !string.IsNullOrWhiteSpace(Content);

        /// <summary>
        /// Guards against null because deserialized JSON or a caller can replace the default empty
        /// list with null.
        /// </summary>
        [JsonIgnore]
        public bool HasAttachments => Attachments != null && Attachments.Count > 0;

        /// <summary>
        /// Builds a user-role message. The attachments are copied into a new list, so later changes
        /// to the caller's collection do not affect the message, and a null sequence gives an empty
        /// list.
        /// </summary>
        public static LiveChatMessage CreateUser(
            string vendorId,
            string channelId,
            string userId,
            string userName,
            string userHandle,
            string content,
            IEnumerable<LiveChatAttachment> attachments = null,
            bool autoRespond = true)
        {
            // Nulls for the ID and content arguments become empty strings, so those fields always
            // serialize as "" rather than null. UserName and UserHandle stay null and are then
            // left out of the JSON. Role is always set to the user role here, whatever the default
            // elsewhere.
            return new LiveChatMessage
            {
                VendorId = vendorId ?? string.Empty,
                ChannelId = channelId ?? string.Empty,
                UserId = userId ?? string.Empty,
                UserName = userName,
                UserHandle = userHandle,
                AutoRespond = autoRespond,
                Role = LiveChatRole.User,
                Content = content ?? string.Empty,
                Attachments = attachments == null
                    ? new List<LiveChatAttachment>()
                    : new List<LiveChatAttachment>(attachments),
            };
        }
    }
}
