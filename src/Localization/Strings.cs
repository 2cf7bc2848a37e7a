// The other version's string table, kept for the other-version code that is in the build (the
// calculators, and the validators joined into Dialogs/ValidationRules.cs). As in
// App.StringTable, each accessor yields a token made from its own name, shaped only where the code
// can't run on a bare name: the calculator's digits, radix point, operators and root exponent are the
// characters and number its parse needs, and its empty input is empty.
using System.Linq;
using System.Runtime.CompilerServices;

namespace Localization
{
    internal static class Strings
    {
        /// <summary>
        /// CallerMemberName supplies the calling accessor's name, so CancelStr yields "CancelStr"
        /// and sfa() yields "sfa".
        /// </summary>
        private static string Token([CallerMemberName] string name = null) => name;

        /// <summary>
        /// Appends one numbered placeholder per argument. For example, xsv() yields "xsv {0} {1}
        /// {2}", which gives string.Format in LengthRule three slots for its three arguments.
        /// </summary>
        private static string Format(int args, [CallerMemberName] string name = null) => name + string.Concat(Enumerable.Range(0, args).Select(i => " {" + i + "}"));

        /// <summary>
        /// The name's hash is masked to its low 24 bits and written as six uppercase hex digits
        /// after "#". A hash ending in 0xABCDEF gives "#ABCDEF".
        /// </summary>
        private static string Colour([CallerMemberName] string name = null) => "#" + (App.StringTable.Hash(name) & 0xFFFFFF).ToString("X6");

        public static string AddOpStr => "+";
        public static string AltMulOpStr => "*";
        public static string BackspaceCharStr => Token();
        /// <summary>
        /// These go through Colour rather than Token, so callers get text in "#RRGGBB" form instead
        /// of a bare name.
        /// </summary>
        public static string CalcCloseHoverClr => Colour();
        public static string CalcCloseNormClr => Colour();
        public static string CalcFontStr => Token();
        public static string CalculatorTitleBarStr => Token();
        public static string CalculatorTitleBarTtip => Token();
        public static string CancelStr => Token();
        public static string ClearStr => Token();
        public static string CloseCalculatorMsg => Token();
        public static string DivOpStr => "/";
        public static string EightStr => "8";
        public static string EmptyInputStr => "";
        public static string EqualsStr => Token();
        public static string FiveStr => "5";
        public static string FourStr => "4";
        public static string HalfStr => "0.5";
        public static string MulOpStr => "×";
        public static string NineStr => "9";
        public static string OneStr => "1";
        public static string RadixPointStr => ".";
        public static string SegoeUiStr => Token();
        public static string SevenStr => "7";
        public static string sew() => Colour();
        public static string sex() => Colour();
        public static string sey() => Colour();
        public static string sez() => Token();
        public static string sfa() => Token();
        public static string sfb() => Token();
        public static string sfc() => Token();
        public static string sfd() => Token();
        public static string sfe() => Token();
        public static string sff() => Token();
        public static string sfg() => Token();
        public static string sfh() => Token();
        public static string sfi() => Token();
        public static string sfj() => Token();
        public static string sfk() => Token();
        public static string sfl() => Token();
        public static string sfm() => Token();
        public static string sfn() => Token();
        public static string sfo() => Token();
        public static string sfp() => Token();
        public static string sfq() => Token();
        public static string sfr() => Token();
        public static string sfs() => Token();
        public static string sft() => Token();
        public static string sfu() => Token();
        public static string sfv() => Token();
        public static string sfw() => Colour();
        public static string sfx() => Token();
        public static string sfy() => Token();
        public static string sfz() => Token();
        public static string sga() => Token();
        public static string sgb() => Token();
        public static string sgc() => Token();
        public static string sgd() => Token();
        public static string sge() => Token();
        public static string sgf() => Token();
        public static string sgg() => Token();
        public static string sgh() => Token();
        public static string sgi() => Token();
        /// <summary>
        /// LengthRule passes this into its exact-length message only when the required length is
        /// greater than one.
        /// </summary>
        public static string shq() => Token();
        public static string SixStr => "6";
        public static string SqrOpStr => Token();
        public static string SubOpStr => "-";
        public static string ThreeStr => "3";
        public static string TwoStr => "2";
        public static string WingdingsStr => Token();
        /// <summary>
        /// RegexRule places the field name between xst() and xsu() to build its failure message.
        /// </summary>
        public static string xst() => Token();
        public static string xsu() => Token();
        /// <summary>
        /// Each of these three formats has three slots. LengthRule and RangeRule pass exactly three
        /// arguments, so string.Format finds every placeholder filled.
        /// </summary>
        public static string xsv() => Format(3);
        public static string xsw() => Format(3);
        public static string xsx() => Format(3);
        /// <summary>
        /// RangeRule appends this after the field name when parsing fails; ChoiceRule appends xtb()
        /// or xtc() in the same way.
        /// </summary>
        public static string xsy() => Token();
        public static string xtb() => Token();
        public static string xtc() => Token();
        public static string YSqrBaseStr => Token();
        public static string ZeroStr => "0";
    }
}
