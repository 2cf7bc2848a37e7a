namespace ZenteVia
{
    /// <summary>
    /// Question attempts of the local database, uploaded per user name with the profile.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    internal class QuestionAttemptTable
    {
        public int Id { get; set; }
        public string Username { get; set; }
    }
}
