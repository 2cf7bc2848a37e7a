/*
 * Maps an integer to an SKColor by wrapping it into a ten-entry table of color codes, all read
 * from StringTable when the class is first used, and parsing the chosen code with
 * SvgHelpers.ParseColor. The name lists alongside are public arrays that GetColor does not read.
 */
using App;
using Dialogs;
using SkiaSharp;



namespace AiChat
{
    // PaletteLookup — provides color-by-index helper GetColor() into palette arrays.
    internal class PaletteLookup
    {        
        public static string[] PrimaryNames = new[] { StringTable.uja(), StringTable.ujb(), StringTable.ujc(), StringTable.ujd(), };
        public static string[] SecondaryNames = new[] { StringTable.uje(), StringTable.ujf(), StringTable.ujg(), StringTable.ujh(), };
        public static string[] AccentNames = new[] { StringTable.uji(), StringTable.ujj(), StringTable.ujk(), StringTable.ujl(), };
        public static string[] NeutralNames = new[] { StringTable.ujm(), StringTable.ujn(), StringTable.ujo(), StringTable.ujp() };
        /// <summary>
        /// The Soft and Bright lists both use uju() as their fifth entry.
        /// </summary>
        public static string[] SoftNames = new[] { StringTable.ujq(), StringTable.ujr(), StringTable.ujs(), StringTable.ujt(), StringTable.uju(), StringTable.ujv(), StringTable.ujw() };
        public static string[] BrightNames = new[] { StringTable.ujx(), StringTable.ujy(), StringTable.ujz(), StringTable.uka(), StringTable.uju(), StringTable.ukb(), StringTable.ukc() };
        public static string[] DarkNames = new[] { StringTable.ukd(), StringTable.uke(), StringTable.ukf(), StringTable.ukg(), StringTable.ukh(), StringTable.uki() };
        public static string[] MutedNames = new[] { StringTable.ukj(), StringTable.ukk(), StringTable.ukl(), StringTable.ukm(), StringTable.ukn(), StringTable.uko(), StringTable.ukp() };
        /// <summary>
        /// The length of ColorCodes is the modulus GetColor wraps on, so adding or removing codes
        /// changes the color each index gets.
        /// </summary>
        public static string[] ColorCodes = new[] {StringTable.ukq(), StringTable.ukr(), StringTable.uks(), StringTable.ukt(), StringTable.uku(), StringTable.ukv(), StringTable.ukw(), StringTable.ukx(), StringTable.uky(), StringTable.ukz()};
        /// <summary>
        /// For x = 13, 13 % 10 = 3 selects the fourth code. C# % keeps the sign of x, so x must be
        /// non-negative: -1 gives index -1 and the array access throws.
        /// </summary>
        public static SKColor GetColor(int x) { return SvgHelpers.ParseColor(ColorCodes[x % ColorCodes.Length]); }
    }
}
