namespace Admissions
{
    /// <summary>
    /// The fixed options of the course finder's results dialog.
    /// </summary>
    static class ChoiceOptions
    {
        /// <summary>
        /// The O'level grades, best first; the first six are credit passes.
        /// </summary>
        public static readonly string[] Grades = new string[] { "A1", "B2", "B3", "C4", "C5", "C6", "D7", "E8", "F9" };
    }
}
