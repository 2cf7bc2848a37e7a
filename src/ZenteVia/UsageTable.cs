namespace ZenteVia
{
    /// <summary>
    /// 用法记录表
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    internal class UsageTable
    {
        /// <summary>
        /// Key is looked up with SingleOrDefault and is expected to be unique.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 键
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 累计
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public long LastDate { get; set; }
    }
}
