using System.Text;

namespace App.Controls
{
    /// <summary>
    /// Folds katakana into hiragana so that the two spellings of a word compare equal. Other
    /// characters are kept as they are.
    /// </summary>
    public class KanaConverter
    {
        public string Convert(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                // Katakana ァ (U+30A1) to ヶ (U+30F6) sit 0x60 above their hiragana forms.
                if (c >= '\u30A1' && c <= '\u30F6') sb.Append((char)(c - 0x60));
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
