namespace AiChat
{
    /// <summary>
    /// Layout of the notepad's entries: the profile data section it was read from, and the page
    /// style the entries are shown with.
    /// </summary>
    internal class TextLayout
    {
        private string dataText;

        private string section;

        /// <summary>
        /// Holds the page style URL that the notepad assigns for the current theme.
        /// </summary>
        public string FontFamily { get; set; } = App.StringTable.GetString3();

        public TextLayout(string dataText, string section)
        {
            this.dataText = dataText;
            this.section = section;
        }
    }
}
