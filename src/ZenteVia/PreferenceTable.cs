namespace ZenteVia
{
    /// <summary>
    /// Preference rows of the local database. Nothing reads a column yet; the context only
    /// declares the set.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    internal class PreferenceTable
    {
        public int Id { get; set; }
    }
}
