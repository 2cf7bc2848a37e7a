/*
 * Plain data holder for one live chat message record: an integer Id, creation and update times as
 * long values, and text fields that start as empty strings instead of null.
 */
using System.Reflection;

namespace ZenteVia
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    class LiveChatMessageTable
    {
        public int Id { get; set; }
        public long CreatedAt { get; set; }
        public long UpdatedAt { get; set; }
        public string MessageId { get; set; } = "";
        public string ThreadCode { get; set; } = "";
        public string Role { get; set; } = "";
        public string Status { get; set; } = "";
        public string Data { get; set; } = "";
    }

}
