/*
 * Holds one chat turn (a role string, its text kept in the name field, optional tool calls, an
 * annotation and metadata) and converts it to and from a string-keyed dictionary.
 * LoadFromDictionary assigns only the keys it finds, and ToDictionary always writes the role but
 * writes the other keys only when they are non-empty. Role checks compare case-insensitively
 * against values from the string table.
 */
using Dialogs;
using AiChat;
using System;
using System.Collections.Generic;
using System.Linq;
using static App.StringTable;

namespace Chat {
    class ChatMessage {
        #region "角色变量"
        public const string RoleAssistant = "assistant";
        public const string RoleUser = "user";
        public const string RoleTool = "tool";
        #endregion

        #region "Properties"
        string name = GetString3();
        protected string role = GetString3();
        public string Name() => name;
        public void SetName(string value) => name = value;
        public string Role() => role;
        /// <summary>
        /// Starts as an empty list, so HasMetadata is false until SetMetadata supplies entries.
        /// </summary>
        List<Dictionary<string, object>> metadata = [];
        public List<Dictionary<string, object>> Metadata() => metadata;
        public void SetMetadata(List<Dictionary<string, object>> value) => metadata = value;
        List<ToolCall> attachments = [];
        public List<ToolCall> Attachments() => attachments;
        public void SetAttachments(List<ToolCall> value) => attachments = value;
        string annotation = GetString3();
        public string Annotation() => annotation;
        public void SetAnnotation(string value) => annotation = value;
        #endregion


        /// <summary>
        /// Comparison ignores case, so a role loaded from a response in different casing still
        /// matches.
        /// </summary>
        public bool IsAssistant() => uud().Equals(role, StringComparison.OrdinalIgnoreCase);
        public bool IsUser() => uue().Equals(role, StringComparison.OrdinalIgnoreCase);
        public bool IsTool() => ulu().Equals(role, StringComparison.OrdinalIgnoreCase);

        #region "Construct"
        /// <summary>
        /// The text is stored through SetName, so Name() returns the message text.
        /// </summary>
        public ChatMessage(string text, string messageRole) {
            SetName(text);

            role = messageRole;
        }
        public ChatMessage(string messageRole) {
            role = messageRole;
        }
        /// <summary>
        /// Fields whose keys are absent from data keep their declared initial values, because
        /// LoadFromDictionary assigns only the keys it finds.
        /// </summary>
        public ChatMessage(Dictionary<string, object> data) {
            LoadFromDictionary(data);
        }

        /// <summary>
        /// 转化接口
        /// </summary>
        /// <param name="data"></param>
        public void LoadFromDictionary(Dictionary<string, object> data) {
            // The role is taken whenever its key exists, while the name, tool-call and annotation
            // keys are also skipped when their value is null.
            if (data.ContainsKey(vid())) { role = data[vid()].ToString(); }
            if (data.ContainsKey(uin()) && data[uin()] != null) { SetName(data[uin()].ToString()); };

            // 尝试解析函数
            if (data.ContainsKey(vil()) && data[vil()] != null) {
                // The attachments are cleared only when the tool-call key is present, so a reload
                // with tool calls replaces the old list instead of appending, and a reload without
                // them keeps it.
                List<Dictionary<string, object>> toolCallData = ListConverter.ToTypedList<Dictionary<string, object>>(data[vil()]);
                attachments.Clear();
                foreach (Dictionary<string, object> item in toolCallData) { attachments.Add(new ToolCall(item)); }
            }
            if (data.ContainsKey(vim()) && data[vim()] != null) { SetAnnotation(data[vim()].ToString()); };
        }

        public bool HasName() => !string.IsNullOrEmpty(Name());
        public bool HasAttachments() => attachments.Count > 0;


        public bool HasAnnotation() => !string.IsNullOrEmpty(annotation);
        public bool HasMetadata() => metadata.Count > 0;



        /// <summary>
        /// 获得接口字典格式
        /// </summary>
        public Dictionary<string, object> ToDictionary() {
            // Example: a user message with text "hi" and no tool calls, annotation or metadata
            // yields only the role and name keys.
            Dictionary<string, object> result = [];

            // 各种格式
            result[vid()] = role;
            if (HasName()) { result[uin()] = Name(); }
            if (HasAttachments()) {
                List<Dictionary<string, object>> toolCalls = [];
                foreach (ToolCall toolCall in attachments) { toolCalls.Add(toolCall.ToDictionary()); }

                result[vil()] = toolCalls; ;
            }
            if (HasAnnotation()) { result[vim()] = annotation;}
            if (HasMetadata()) { result[uin()] = metadata; }

            return result;
        }
        #endregion


        /// <summary>
        /// True only for assistant or user roles with non-empty text, so tool messages and
        /// assistant turns without text fail. BuildRequestData uses this to filter the history it
        /// sends.
        /// </summary>
        public bool IsNamedParticipantTurn() => (IsAssistant() || IsUser()) && HasName();
    }
}
