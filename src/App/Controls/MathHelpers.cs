/*
 * Static helpers for a math-expression UI: symbol and operator strings loaded from StringTable,
 * builders that wrap or join values with those symbols, sign and comparison parsing, GCD and LCM
 * computed through divisor lists, rounding, and evenly spaced sampling. All state lives in public
 * static fields that are initialized once, in declaration order, so arrays such as SignSymbols and
 * ComparisonOperators must stay below the fields they read. Derived fields such as Epsilon and the
 * symbol arrays keep their initial values if Precision or a symbol field is reassigned later.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Controls
{
    public static class MathHelpers
    {
        public enum EqualityType
        {
            EQUAL, GREATER, GREATER_OR_EQUAL, LESS, LESS_OR_EQUAL, NONE
        }
        public enum Sign {PLUS, MINUS, ZERO}
        /// <summary>
        /// Returns a new dictionary on each call, pairing ComparisonOperators entries 0 to 4 by
        /// position with EQUAL through LESS_OR_EQUAL; duplicate symbols in that array would make
        /// the initializer throw. NONE has no entry.
        /// </summary>
        public static Dictionary<string, EqualityType> BuildOperatorMap() => new Dictionary<string, EqualityType>()
        {
            { ComparisonOperators[0], EqualityType.EQUAL },
            { ComparisonOperators[1], EqualityType.GREATER },
            { ComparisonOperators[2], EqualityType.GREATER_OR_EQUAL },
            { ComparisonOperators[3], EqualityType.LESS },
            { ComparisonOperators[4], EqualityType.LESS_OR_EQUAL }
        };
        public static int Precision = 10;
        public static int DisplayDigits = 5;
        /// <summary>
        /// Equals 10 to the minus Precision, which is 1e-10 with the initial value.
        /// </summary>
        public static double Epsilon = Math.Pow(10, -1 * Precision);
        public static double Tolerance = Math.Pow(10, -12);
        public static string CloseTag = StringTable.GetString164();
        public static string Separator = StringTable.GetString165();
        public static string OpenTag = StringTable.GetString166();
        public static string ExponentSymbol = StringTable.GetString167();
        public static string DecimalSymbol = StringTable.GetString168();
        public static string PercentSymbol = StringTable.GetString169();
        public static string ListSeparator = StringTable.GetString170();
        public static string ParenOpen = StringTable.GetString171();
        public static string ParenClose = StringTable.GetString172();
        public static string Placeholder = StringTable.GetString173();
        public static string EmptyMarker = StringTable.GetString174();
        public static string PlusSymbol = StringTable.GetString24();
        public static string MinusSymbol = StringTable.GetString29();
        public static string ZeroSymbol = StringTable.GetString5();
        public static string NoneSymbol = StringTable.GetString4();
        public static string[] SignSymbols = new string[] { PlusSymbol, MinusSymbol };
        public static string[] ZeroAndNoneSymbols = new string[] { NoneSymbol, ZeroSymbol };
        public static string[] AllSignSymbols = new string[] { PlusSymbol, MinusSymbol, NoneSymbol, ZeroSymbol };
        public static string ColonSymbol = StringTable.GetString175();
        public static string SemicolonSymbol = StringTable.GetString176();
        public static string CommaSymbol = StringTable.GetString177();
        public static string SpaceSymbol = StringTable.GetString178();
        public static string FunctionNames = StringTable.GetString179();
        /// <summary>
        /// BuildOperatorMap depends on this order. StrictOperators holds the same entries without
        /// the first.
        /// </summary>
        public static string[] ComparisonOperators = new string[] { StringTable.GetString22(), StringTable.GetString180(), StringTable.GetString181(), StringTable.GetString182(), StringTable.GetString183() };
        public static string[] StrictOperators = new string[] { StringTable.GetString180(), StringTable.GetString181(), StringTable.GetString182(), StringTable.GetString183() };
        public static string EqualSymbol = StringTable.GetString22();
        public static string GreaterSymbol = StringTable.GetString180();
        public static string GreaterOrEqualSymbol = StringTable.GetString182();
        public static string LessSymbol = StringTable.GetString181();
        public static string LessOrEqualSymbol = StringTable.GetString183();
        /// <summary>
        /// A null y is replaced by StringTable value 152. In every extension here, a null x throws
        /// from ToString.
        /// </summary>
        public static string Decorate(this object x, object y = null) => x.ToString() + OpenTag + (y == null ? StringTable.GetString152() : y.ToString()) + CloseTag;
        public static string JoinWithSeparator(this object x, object y) => x.ToString() + Separator + y.ToString() + CloseTag;
        /// <summary>
        /// A null y adds nothing, since a null string concatenates as empty.
        /// </summary>
        public static string ConcatWith(this object x, object y) => x.ToString() + StringTable.GetString153() + (y == null ? null : y.ToString());
        /// <summary>
        /// The connector is padded on both sides by StringTable value 49, the same string
        /// StripPlaceholder removes.
        /// </summary>
        public static string JoinWithSign(this object x, object y, string connector="+") => x.ToString() + StringTable.GetString49() + connector + StringTable.GetString49() + (y == null ? null : y.ToString());
        public static string WrapWithMarkers(this object x) => StringTable.GetString154() + x.ToString() + StringTable.GetString154();
        public static string AppendSuffix(this object x) => x.ToString() + StringTable.GetString155();
        public static string WrapWithTags(this object x) => StringTable.GetString156() + x.ToString() + StringTable.GetString157();
        public static string WrapWithBrackets(this object x) => StringTable.GetString158() + x.ToString() + StringTable.GetString159();
        public static string WrapWithBraces(this object x) => StringTable.GetString160() + x.ToString() + StringTable.GetString161();
        public static string WrapWithParentheses(this object x) => StringTable.GetString162() + x.ToString() + StringTable.GetString163();
        /// <summary>
        /// For each term, appends the EqualSymbol string and then the term, passing every piece
        /// through AppendSuffix; the whole result is wrapped in tags and then, outside those, in
        /// brackets.
        /// </summary>
        public static string JoinTerms(this object x, params object[] terms)
        {
            string result = x.AppendSuffix();
            foreach (var item in terms)
            {
                result += StringTable.GetString22().AppendSuffix() + item.AppendSuffix();
            }
            return result.WrapWithTags().WrapWithBrackets();
        }
        /// <summary>
        /// Splits x around the first occurrence of y: "a+b+c" with y "+" and z "-" gives "a-b+c".
        /// An empty y, or no match, returns x unchanged.
        /// </summary>
        public static string ReplaceFirst(this string x, string y, string z)
        {
            int lengthOfY = y.Length;
            int lengthOfZ = z.Length;
            if (lengthOfY == 0)
                return x;
            int n = x.IndexOf(y);
            if (n < 0)
                return x;
            string p = StringTable.GetString3();
            string q = StringTable.GetString3();
            if (n > 0)
            {
                p = x.Substring(0, n);
            }
            int lastIndexOfY = n + lengthOfY;
            if (lastIndexOfY < x.Length)
            {
                q = x.Substring(lastIndexOfY);
            }
            return p + z + q;
        }
        /// <summary>
        /// A non-negative event_number returns x unchanged. Otherwise EqualSymbol stays, Greater
        /// and GreaterOrEqual swap, LessSymbol becomes LessOrEqualSymbol, and any other string
        /// becomes LessSymbol.
        /// </summary>
        public static string InvertOperator(string x, double event_number = -1)
        {
            if (event_number >= 0) return x;
            if (x == EqualSymbol) return x;
            else if (x == GreaterSymbol) return GreaterOrEqualSymbol;
            else if (x == GreaterOrEqualSymbol) return GreaterSymbol;
            else if (x == LessSymbol) return LessOrEqualSymbol;
            else return LessSymbol;
        }
        public static string StripPlaceholder(string x) => x.Replace(StringTable.GetString49(), StringTable.GetString3());
        /// <summary>
        /// Trims before stripping StringTable value 49, so spaces exposed by stripping survive.
        /// Entries that then equal StringTable value 3 are dropped, and the rest keep their order.
        /// </summary>
        public static string[] CleanEntries(string[] x, bool is_calculus_case = true)
        {
            int n = x.Length;
            List<string> y = new List<string>();
            for (int i = 0; i < n; i++)
            {
                string item = x[i].Trim();
                if (is_calculus_case)
                    item = StripPlaceholder(item);
                if (!item.Equals(StringTable.GetString3()))
                    y.Add(item);
            }
            return y.ToArray();
        }
        public static string PrefixIfDigit(string x)
        {
            if (x.Length == 0) return x;
            return char.IsDigit(x[0]) ? PlusSymbol + x : x;
        }
        /// <summary>
        /// Recompiles the pattern on each call. No match gives an empty list.
        /// </summary>
        public static List<string> MatchAll(string x, string regex)
        {
            List<string> ss = new List<string>();
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(regex);
            for (var match = r.Match(x); match.Success; match = match.NextMatch())
            {
                ss.Add(match.Value);
            }
            return ss;
        }
        /// <summary>
        /// By default, a constant is a number followed by _(word), a variable type is that word,
        /// and an operator is +, -, * or /. Each constant match advances all three matchers
        /// together, so the three lists always have the constants' count and pair up by position
        /// while each pattern keeps matching. PrefixIfDigit first gives a leading digit a
        /// PlusSymbol.
        /// </summary>
        public static Dictionary<string, List<string>> ExtractOperations(string x,
            string constantRegex= "\\d+(?:\\.\\d+)?(?=_\\(\\w+\\))",
            string variableRegex = "(?<=_\\()\\w+(?=\\))",
            string binaryOperatorRegex = "[+\\-*/]")
        {
            x = PrefixIfDigit(x);
            List<string> constants = new List<string>();
            List<string> variableTypes = new List<string>();
            List<string> binaryOperators = new List<string>();
            System.Text.RegularExpressions.Regex r1 = new System.Text.RegularExpressions.Regex(constantRegex); // 10_(real), 2_(integer), 2.2_(real), 3_(odd)
            System.Text.RegularExpressions.Regex r2 = new System.Text.RegularExpressions.Regex(variableRegex);
            System.Text.RegularExpressions.Regex r3 = new System.Text.RegularExpressions.Regex(binaryOperatorRegex);
            System.Text.RegularExpressions.Match match1 = r1.Match(x);
            System.Text.RegularExpressions.Match match2 = r2.Match(x);
            System.Text.RegularExpressions.Match match3 = r3.Match(x);
            for (; match1.Success; match1 = match1.NextMatch(), match2 = match2.NextMatch(), match3 = match3.NextMatch())
            {
                constants.Add(match1.Value);
                variableTypes.Add(match2.Value);
                binaryOperators.Add(match3.Value);
            }
            return new Dictionary<string, List<string>>()
            {
                {StringTable.GetString45(), constants },
                {StringTable.GetString150(), variableTypes },
                {StringTable.GetString151(), binaryOperators }
            };
        }
        /// <summary>
        /// Anything other than the two symbols, null included, gives ZERO.
        /// </summary>
        public static Sign ParseSign(string x)
        {
            if (PlusSymbol.Equals(x))
                return Sign.PLUS;
            if (MinusSymbol.Equals(x))
                return Sign.MINUS;
            return Sign.ZERO;
        }
        public static int Gcd(this List<int> x)
        {
            // chứa dữ liệu đầu vào dưới dạng double
            List<double> y = new List<double>();
            // đặt dữ liệu từ int vào double
            x.ForEach(item => { y.Add(Convert.ToDouble(item)); });
            // trả dữ liệu từ List<double> Gcd
            return Gcd(y);
        }
        /// <summary>
        /// Returns 1 at once for any zero or non-whole entry, since ToInt32 rounds and the
        /// comparison catches the change. Otherwise it intersects the divisor lists and takes the
        /// largest: 12 and 18 share {1,2,6,3}, so the result is 6. An empty list makes Max throw.
        /// </summary>
        public static int Gcd(this List<double> x)
        {
            List<int> result = new List<int>();
            var r = x.Count;
            foreach (var item in x)
            {
                int item1 = Convert.ToInt32(item);
                if (item1 == 0 || item1 != item) return 1;
                List<int> divisors = item1.Divisors();
                if (result.Count == 0) result = divisors;
                else result = result.Intersect(divisors).ToList();
            }
            return result.Max();
        }
        public static int Lcm(this List<int> x)
        { 
            // chứa dữ liệu đầu vào dưới dạng double
            List<double> y = new List<double>();
            // đặt dữ liệu từ int vào double
            x.ForEach(item => { y.Add(Convert.ToDouble(item)); });
            // trả dữ liệu từ List<double> Lcm
            return Lcm(y);
        }

        /// <summary>
        /// Folds result = item * result / Gcd(item, result), starting from 1: 4 and 6 give 4, then
        /// 24 / 2 = 12. A zero entry sets result to 0 for good. The int product is formed before
        /// dividing and can wrap. An empty list throws from the first Gcd call.
        /// </summary>
        public static int Lcm(this List<double> x)
        {
            int ucln = x.Gcd();
            int result = 1;
            foreach (var item in x)
            {
                result = (Convert.ToInt32(item) * result) / new List<int> { Convert.ToInt32(item), result }.Gcd();
            }
            return result;
        }
       
        /// <summary>
        /// Returns the divisors of |x| unsorted, always starting with 1 and |x|, so 1 gives 1 twice
        /// and 0 gives 1 and 0. Above 3, j rises while it is below the previous quotient x / j,
        /// adding j and its partner: 12 gets 2 and 6, then 3 and 4, and stops at j = 4. A square
        /// root is added once.
        /// </summary>
        public static List<int> Divisors(this int x)
        {
            x = Math.Abs(x);
            List<int> result = new List<int>();
            result.Add(1);
            result.Add(x);
            if (x <= 3) return result;
            int exlength = (x / 2) + 1;
            int test = exlength;
            for (int j = 2; j < exlength; j++)
            {
                if (j >= test) break;
                test = x / j;
                if (x % j == 0)
                {
                    if (!result.Contains(j)) result.Add(j);
                    if (j != test) result.Add(x / j);
                }
            }
            return result;
        }

        /// <summary>
        /// With addOriginalList true, the negations are appended to x itself, which is returned:
        /// [2, -3] becomes [2, -3, -2, 3]. n is read first, so appended items are not revisited.
        /// With false, a new list holds only the negations.
        /// </summary>
        public static List<int> Negate(this List<int> x,bool addOriginalList= true)
        {
            var originalList = new List<int>();
            if (addOriginalList) originalList = x;
            var n = x.Count;
            for (int i = 0; i < n; i++)
            {
                var y = x[i] * -1;
                originalList.Add(y);
            }
            return originalList;
        }
        /// <summary>
        /// Computes floor(log10|x|) + 1: 345 gives 3, 0.5 gives 0, and 0.05 gives -1. Zero is
        /// handled first because its log is negative infinity.
        /// </summary>
        public static int OrderOfMagnitude(double x)
        {
            if (x == 0) return 0;
            return Convert.ToInt32(Math.Floor(Math.Log10(Math.Abs(x)) + 1));
        }

        /// <summary>
        /// Keeps y decimals, plus the magnitude when that is positive, capped at 15, the most
        /// Math.Round allows: 345.678 with y = 2 keeps 5 decimals, while 0.05 keeps 2. A negative y
        /// makes Math.Round throw.
        /// </summary>
        public static double RoundDecimals(double x, int y)
        {
            int z = OrderOfMagnitude(x);
            return Math.Round(x, Math.Min(15, Math.Max(y, y + z)), MidpointRounding.AwayFromZero);
        }

        public static double[] RoundAll(double[] x, int z)
        {
            double[] y = new double[x.Length];
            for (int i = 0; i < x.Length; i++) y[i] = RoundDecimals(x[i], z);
            return y;
        }

        /// <summary>
        /// Scales |x| into [0.1, 1) by the next power of ten, rounds to y digits, and scales back:
        /// 345.678 with y = 2 uses 1000, rounds to 0.35, and returns 350.
        /// </summary>
        public static double RoundSignificant(double x, int y)
        {
            if (x == 0) return 0;
            double exp = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(x)) + 1));
            return Math.Sign(x) * exp * Math.Round(Math.Abs(x) / exp, y, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Any other symbol returns false.
        /// </summary>
        public static bool Compare(double x,double y, string z)
        {
            if(z == EqualSymbol)
            {
                return x == y;
            }
            else if (z == GreaterOrEqualSymbol)
            {
                return x < y;
            }
            else if (z == LessOrEqualSymbol)
            {
                return x <= y;
            }
            else if (z == GreaterSymbol)
            {
                return x > y;
            }
            else if (z == LessSymbol)
            {
                return x >= y;
            }
            return false;
        }
        /// <summary>
        /// StringTable value 3 on either side counts as PlusSymbol. Matching signs give PlusSymbol,
        /// and differing ones give MinusSymbol.
        /// </summary>
        public static string SameOrDifferent(string x,string y)
        {
            if (x == StringTable.GetString3()) x = PlusSymbol;
            if (y == StringTable.GetString3()) y = PlusSymbol;
            return x == y ? PlusSymbol : MinusSymbol;
        }

        /// <summary>
        /// A delta_x of 0 derives the step from z points; z is then recomputed from the step, so a
        /// given delta_x overrides z: 0 to 1 with 0.3 gives 0, 0.3, 0.6, 0.9. Each point is the
        /// running sum rounded to Precision decimals, which hides drift. A positive step with y
        /// below x returns only x.
        /// </summary>
        public static List<double> LinearSpace(double x, double y, int z, double delta_x)
        {
            List<double> result = new List<double>();
            if(delta_x == 0)
            {
                delta_x = (y - x) / (z - 1);
            }
            z = Convert.ToInt32(Math.Round((y - x) / delta_x, MidpointRounding.AwayFromZero) + 1);
            result.Add(x);
            double temp = x;
            if (delta_x > 0 && y < x) return result;
            for (int j = 0; j < z - 1; j++)
            {
                temp = temp + delta_x;
                result.Add(RoundDecimals(temp, Precision));
            }
            return result;
        }
    }
}
