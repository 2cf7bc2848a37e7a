using System;
using App;

namespace ZenteVia
{
    /// <summary>
    /// 聊天记录表
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    internal class TutorChatTable
    {
        /// <summary>
        /// 机器人角色
        /// </summary>
        public const string ASSISTANT_ROLE = "assistant";

        /// <summary>
        /// 用户角色
        /// </summary>
        public const string USER_ROLE = "user";

        /// <summary>
        /// 工具角色
        /// </summary>
        public const string TOOL_ROLE = "tool";
        
        public int Id { get; set; }
        /// <summary>
        /// 线程代码
        /// </summary>
        public string ThreadCode { get; set; }
        /// <summary>
        /// 用户代码
        /// </summary>
        public string Username { get; set; } = StringTable.GetString3();
        /// <summary>
        /// 资料代码
        /// </summary>
        public string MaterialCode { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// 角色([USER][ASSISTANT])
        /// </summary>
        public string Role { get; set; }
        /// <summary>
        /// 被记录时间
        /// </summary>
        public long EntryDate { get; set; }

        /// <summary>
        /// 本消息是否来自机器人
        /// </summary>
        /// <returns></returns>
        public bool IsAssistant()
        {
            // Throws if Role is null. Comparison ignores case, so "Assistant" also matches.
            return Role.Equals(StringTable.uud(), 
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 本消息是否来自用户
        /// </summary>
        /// <returns></returns>
        public bool IsUser()
        {
            return Role.Equals(StringTable.uue(), 
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 本消息是否来自工具
        /// </summary>
        /// <returns></returns>
        public bool IsTool()
        {
            return Role.Equals(StringTable.ulu(),
                StringComparison.OrdinalIgnoreCase);
        }
    }
}
