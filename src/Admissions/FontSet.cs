/*
 * Defines the shared fonts used by the UI, all in one family taken from the string table, at five
 * sizes in regular and bold. The Font objects are created once when the class is first used, so
 * changing a Size field later does not change the fonts already built. Every control that uses one
 * of these fonts shares the same instance, so none of them should dispose it.
 */
using System.Drawing;
using ZenteVia.Properties;
using App;
using App.Navigation;

namespace Admissions
{
    class FontSet
    {
        public static string FontFamilyName = StringTable.GetString25();
        /// <summary>
        /// Point sizes: XSmall 8, Small 10, Medium 11, Large 14, XLarge 24.
        /// </summary>
        public static int SizeMedium = 11;
        public static int SizeSmall = 10;
        public static int SizeXSmall = 8;
        public static int SizeLarge = 14;
        public static int SizeXLarge = 24;
        public static Font MediumFont = new Font(FontFamilyName, SizeMedium, FontStyle.Regular);
        public static Font MediumBoldFont = new Font(FontFamilyName, SizeMedium, FontStyle.Bold);
        public static Font SmallFont = new Font(FontFamilyName, SizeSmall, FontStyle.Regular);
        public static Font SmallBoldFont = new Font(FontFamilyName, SizeSmall, FontStyle.Bold);
        public static Font XSmallFont = new Font(FontFamilyName, SizeXSmall, FontStyle.Regular);
        public static Font XSmallBoldFont = new Font(FontFamilyName, SizeXSmall, FontStyle.Bold);
        public static Font LargeFont = new Font(FontFamilyName, SizeLarge, FontStyle.Regular);
        public static Font LargeBoldFont = new Font(FontFamilyName, SizeLarge, FontStyle.Bold);
        public static Font XLargeFont = new Font(FontFamilyName, SizeXLarge, FontStyle.Regular);
        public static Font XLargeBoldFont = new Font(FontFamilyName, SizeXLarge, FontStyle.Bold);
    }
}
