// The other version's string table, kept for the other-version screens that are in the build
// (the calculators, the SVG shapes and maths functions joined into the main version). As in
// App.StringTable, each accessor yields a token made from its own name, shaped only where the code
// can't run on a bare name.
using System.Linq;
using System.Runtime.CompilerServices;

namespace Localization
{
    internal static class Strings
    {
        private static string Token([CallerMemberName] string name = null) => name;

        private static string Format(int args, [CallerMemberName] string name = null) => name + string.Concat(Enumerable.Range(0, args).Select(i => " {" + i + "}"));

        private static string Colour([CallerMemberName] string name = null) => "#" + (App.StringTable.Hash(name) & 0xFFFFFF).ToString("X6");

        public static string AddOpStr => Token();
        public static string AltMulOpStr => Token();
        public static string BackspaceCharStr => Token();
        public static string CalcCloseHoverClr => Colour();
        public static string CalcCloseNormClr => Colour();
        public static string CalcFontStr => Token();
        public static string CalculatorTitleBarStr => Token();
        public static string CalculatorTitleBarTtip => Token();
        public static string CancelStr => Token();
        public static string ClearStr => Token();
        public static string CloseCalculatorMsg => Token();
        public static string DivOpStr => Token();
        public static string EightStr => Token();
        public static string EmptyInputStr => Token();
        public static string EqualsStr => Token();
        public static string FiveStr => Token();
        public static string FourStr => Token();
        public static string HalfStr => Token();
        public static string MulOpStr => Token();
        public static string NineStr => Token();
        public static string OneStr => Token();
        public static string RadixPointStr => Token();
        public static string SegoeUiStr => Token();
        public static string SevenStr => Token();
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
        public static string shd() => Token();
        public static string shm() => Token();
        public static string shq() => Token();
        public static string sig() => Token();
        public static string sih() => Token();
        public static string sii() => Token();
        public static string sij() => Token();
        public static string sik() => Token();
        public static string sim() => Token();
        public static string SixStr => Token();
        public static string sle() => Token();
        public static string slf() => Token();
        public static string slg() => Token();
        public static string sqd() => Token();
        public static string SqrOpStr => Token();
        public static string ssi() => Token();
        public static string SubOpStr => Token();
        public static string tff() => Token();
        public static string tgg() => Token();
        public static string ThreeStr => Token();
        public static string TwoStr => Token();
        public static string ube() => Token();
        public static string ubf() => Token();
        public static string ubg() => Token();
        public static string ubh() => Token();
        public static string udr() => Token();
        public static string uds() => Token();
        public static string udu() => Token();
        public static string udw() => Token();
        public static string udx() => Token();
        public static string udy() => Token();
        public static string udz() => Token();
        public static string uee() => Token();
        public static string uid() => Token();
        public static string uie() => Token();
        public static string umq() => Token();
        public static string umr() => Token();
        public static string WingdingsStr => Token();
        public static string xst() => Token();
        public static string xsu() => Token();
        public static string xsv() => Format(3);
        public static string xsw() => Format(3);
        public static string xsx() => Format(3);
        public static string xsy() => Token();
        public static string xsz() => Format(2);
        public static string xta() => Format(2);
        public static string xtb() => Token();
        public static string xtc() => Token();
        public static string xtp() => Token();
        public static string xtq() => Token();
        public static string xtr() => Token();
        public static string xts() => Token();
        public static string xtt() => Token();
        public static string ygf() => Token();
        public static string ygg() => Token();
        public static string ygs() => Token();
        public static string ygt() => Token();
        public static string ygu() => Token();
        public static string ygv() => Token();
        public static string ygw() => Token();
        public static string YSqrBaseStr => Token();
        public static string ZeroStr => Token();
    }
}
