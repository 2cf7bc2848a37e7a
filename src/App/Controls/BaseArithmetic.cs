/*
 * Produces step-by-step worked solutions for arithmetic in number bases other than ten: adding and
 * subtracting, multiplying, dividing, converting between bases and finding an unknown base.
 * Execute records the raw operands per operation in shared static state, cleans them, and hands
 * the first entry (and, for conversion, the second) to one public solver, which returns a
 * QuestionPart holding the working lines and the final answer. The solvers share digit-string
 * helpers that work from the last digit leftwards by recursion, carrying or borrowing in base z.
 * When bases differ, the solvers go through decimal with ExpandToDecimal and ConvertFromDecimal.
 * Intermediate results travel between helpers as dictionaries holding a result string and a list
 * of working lines, under keys taken from StringTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dialogs;

namespace App.Controls {
    internal class BaseArithmetic {
        /// <summary>
        /// Caps how many fractional digits ConvertFromDecimal produces, since a decimal fraction
        /// may never terminate in the target base.
        /// </summary>
        private const int MAX_DEC_PLACES = 8;

        /// <summary>
        /// Static and shared by every caller; Execute overwrites the entry for an operation on each
        /// call, so only the most recent operands per operation are kept.
        /// </summary>
        public static Dictionary<SubTopics, string[]> LastOperands = new Dictionary<SubTopics, string[]>();

        /// <summary>
        /// Written by both SetOperation and Execute; it stays NONE until one of them runs.
        /// </summary>
        public static SubTopics CurrentOperation = SubTopics.NONE;

        /// <summary>
        /// Execute dispatches on these values; NONE, and any value without a matching branch, makes
        /// Execute return null.
        /// </summary>
        public enum SubTopics {
            NONE = 0,
            ADD_SUB = 1,
            MULT = 2,
            DIV = 3,
            CONVERSION = 4,
            UNKNOWN_BASE = 5
        }

        /// <summary>
        /// Only records the operation, parsed the same way Execute parses it, without solving
        /// anything.
        /// </summary>
        public static void SetOperation(string x) {
            CurrentOperation = ControlExtensions.ParseEnum<SubTopics>(x, true);
        }

        /// <summary>
        /// x names the operation and y holds the entries. Only CONVERSION reads a second entry (the
        /// target base); every other operation solves from y[0] alone.
        /// </summary>
        public static QuestionPart Execute(string x, string[] y) {
            CurrentOperation = ControlExtensions.ParseEnum<SubTopics>(x, true);
            // Stored before CleanEntries runs, so LastOperands keeps the entries exactly as the
            // caller passed them.
            LastOperands[CurrentOperation] = y;
            y = MathHelpers.CleanEntries(y, true);
            var count = y.Count();
            if (CurrentOperation.Equals(SubTopics.ADD_SUB)) {
                return AddSubtract(y[0]);
            }

            if (CurrentOperation.Equals(SubTopics.MULT)) {
                return Multiply(y[0]);
            }

            if (CurrentOperation.Equals(SubTopics.DIV)) {
                return Divide(y[0]);
            }

            if (CurrentOperation.Equals(SubTopics.CONVERSION)) {
                return ConvertBetweenBases(y[0], y[1]);
            }

            // NONE reaches this line and returns null rather than a solution.
            return !CurrentOperation.Equals(SubTopics.UNKNOWN_BASE) ? null : SolveUnknownBase(y[0]);
        }

        /// <summary>
        /// x is an equation whose two sides are split on the first character of GetString22. The
        /// left side gives the unknown (text) and its digits, which become a polynomial in that
        /// unknown. The right side gives a value, which is first expanded to decimal when it
        /// carries a base other than 10. Two digits are handed to the two-term solver and three
        /// digits to the quadratic solver. For any other count, the answer stays at its initial
        /// GetString3 value and only the set-up lines are returned.
        /// </summary>
        public static QuestionPart SolveUnknownBase(string x) {
            var array = x.Split(StringTable.GetString22()[0]);
            var text = Regex.Match(array[0], StringTable.GetString527()).Value;
            // Parsing the digits to int and back drops leading zeros, so a left side of "012"
            // counts as two digits and becomes a two-term equation. If no digits match,
            // Convert.ToInt32 receives an empty string and throws.
            var digits = Convert.ToInt32(Regex.Match(array[0], StringTable.GetString528()).Value).ToString();
            var length = digits.Length;
            var text2 = StringTable.GetString3();
            // Each digit is paired with the unknown raised to its place, length - i - 1. For the
            // digits "121", the terms have powers 2, 1 and 0. From the second term on, each term
            // is joined to the previous ones with GetString24.
            for (var i = 0; i < length; i++) {
                if (i == 0) {
                    text2 = digits[i].ToString() + StringTable.GetString4() + text + StringTable.GetString165() + (length - i - 1) + StringTable.GetString164();
                }
                else {
                    text2 = text2 + StringTable.GetString24() + digits[i].ToString() + StringTable.GetString4() + text + StringTable.GetString165() + (length - i - 1) + StringTable.GetString164();
                }
            }

            new Expression2(text2, true, null, null, false, false, false, StringTable.GetString4());
            var dictionary = new Dictionary<string, object>();
            var text3 = StringTable.GetString3();
            var result = new List<string> { x };
            var text4 = array[1];
            var text7 = Regex.Match(text4, StringTable.GetString529()).Value;
            var value = Regex.Match(text4, StringTable.GetString530()).Value;
            // The right side is expanded to decimal only when a base is present and is not 10;
            // otherwise the matched value is used exactly as written.
            if (text7 != null && text7 != StringTable.GetString3() && Convert.ToInt32(text7) != 10) {
                var dictionary2 = ExpandToDecimal(value, Convert.ToInt32(text7));
                result.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString531() + text4 + StringTable.GetString532(), MarkupBuilder.FractionCloseMarkup));
                result.AddRange((List<string>)dictionary2[StringTable.GetString297()]);
                // Replaces the right-side value with its decimal value, so the equation is solved
                // in base 10.
                value = dictionary2[StringTable.GetString298()].ToString();
            }

            result.Add(array[0] + StringTable.GetString153() + text2 + StringTable.GetString153() + value);
            // The digit count sets the degree: two digits give a polynomial of degree 1 and three
            // digits give degree 2.
            switch (length) {
                case 2: {
                        dictionary = EquationSolver.SolveTwoTerms(text2, value, StringTable.GetString22());
                        result.AddRange((List<string>)dictionary[StringTable.GetString297()]);
                        text3 = (string)dictionary[StringTable.GetString298()];
                        break;
                    }

                case 3: {
                        dictionary = EquationSolver.SolveQuadraticEquation(text2 + StringTable.GetString22() + value, StringTable.GetString22());
                        result.AddRange((List<string>)dictionary[StringTable.GetString297()]);
                        result.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString533(), MarkupBuilder.FractionCloseMarkup));
                        var text8 = dictionary[StringTable.GetString309()].ToString();
                        var text9 = dictionary[StringTable.GetString310()].ToString();
                        int num;
                        // A base must be a positive whole number. The first root is accepted if it
                        // parses as a positive int, otherwise the second root is tried.
                        // int.TryParse rejects a root such as "3.5". If neither root qualifies,
                        // the answer becomes GetString534 and an explanatory line is added.
                        if (int.TryParse(text8, out num) && num > 0) {
                            text3 = text + StringTable.GetString153() + text8;
                            result.Add(text + StringTable.GetString153() + text8);
                        } else if (int.TryParse(text9, out num) && num > 0) {
                            text3 = text + StringTable.GetString153() + text9;
                            result.Add(text + StringTable.GetString153() + text9);
                        } else {
                            text3 = StringTable.GetString534();
                            result.Add(text + MarkupBuilder.ReplaceWithValue(StringTable.GetString535(), MarkupBuilder.FractionCloseMarkup));
                        }

                        break;
                    }
            }

            return new QuestionPart(result, text3, true, null);
        }

        /// <summary>
        /// Splits x into operands (key GetString45) and their bases (key GetString150). Each
        /// operand is expanded to decimal when its base is not 10, then the operands are divided
        /// left to right as doubles: a, b, c gives (a / b) / c. The quotient is then expressed in
        /// the first operand's base. Any later operand that is zero makes the method return null.
        /// </summary>
        public static QuestionPart Divide(string x) {
            var dictionary = MathHelpers.ExtractOperations(x, MathHelpers.Placeholder, StringTable.GetString167(), StringTable.GetString174());
            var list = dictionary[StringTable.GetString45()];
            var list2 = dictionary[StringTable.GetString150()];
            _ = dictionary[StringTable.GetString151()];
            _ = list2[0];
            var count = list.Count;
            _ = list[0];
            var list3 = new List<string>();
            var num = 1.0;
            var num2 = 1.0;
            for (var i = 0; i < count; i++) {
                var text2 = list[i];
                var num3 = Convert.ToInt32(list2[i]);
                // Only divisors are checked, so a zero first operand is allowed. The test reads
                // the raw digit string, which is zero in every base exactly when it is zero in
                // decimal.
                if (i > 0 && Convert.ToDouble(text2) == 0.0) {
                    return null;
                }

                // For a non-decimal operand, this adds a heading and its expansion lines, and
                // takes the operand's value from ExpandToDecimal.
                if (num3 != 10) {
                    list3.Add(MarkupBuilder.ReplaceWithValue(MarkupBuilder.WorkingsCloseMarkup + StringTable.GetString531() + MathHelpers.Decorate(text2, num3) + StringTable.GetString536(), MarkupBuilder.FractionCloseMarkup));
                    var dictionary2 = ExpandToDecimal(text2, num3);
                    var value3 = (string)dictionary2[StringTable.GetString298()];
                    list3.AddRange((List<string>)dictionary2[StringTable.GetString297()]);
                    num2 = Convert.ToDouble(value3);
                }
                else {
                    num2 = Convert.ToDouble(text2);
                }

                // The first operand seeds the running quotient num. Each later operand divides it
                // and adds a heading plus a line showing old quotient, divisor and new quotient.
                if (i > 0) {
                    list3.Add(MarkupBuilder.ReplaceWithValue(MarkupBuilder.WorkingsCloseMarkup + StringTable.GetString537() + MathHelpers.Decorate(num, null) + StringTable.GetString373() + MathHelpers.Decorate(num2, null) + StringTable.GetString358(), MarkupBuilder.FractionCloseMarkup));
                    list3.Add(MathHelpers.ConcatWith(MathHelpers.JoinWithSign(MathHelpers.Decorate(num, null), MathHelpers.Decorate(num2, null), MathHelpers.ZeroSymbol), MathHelpers.Decorate(num / num2, null)));
                    num /= num2;
                }
                else {
                    num = num2;
                }
            }

            var text3 = num.ToString();
            // When the first operand's base string differs from GetString152, the decimal quotient
            // is converted to that base and the conversion lines are added; otherwise the decimal
            // quotient is the answer.
            if (!list2[0].Equals(StringTable.GetString152())) {
                list3.Add(MarkupBuilder.ReplaceWithValue(MarkupBuilder.WorkingsCloseMarkup + StringTable.GetString538() + list2[0], MarkupBuilder.FractionCloseMarkup));
                var dictionary3 = ConvertFromDecimal(num.ToString(), Convert.ToInt32(list2[0]));
                text3 = (string)dictionary3[StringTable.GetString298()];
                list3.AddRange((List<string>)dictionary3[StringTable.GetString297()]);
            }

            text3 = MathHelpers.Decorate(text3, list2[0]);
            return new QuestionPart(list3, text3, false, null) { Prefix = StringTable.GetString497(), ShowFooter = false };
        }

        /// <summary>
        /// Multiplies the operands left to right, each step done by long multiplication in the
        /// first operand's base (list2[0]), which is applied to every operand. For example, 12 × 3
        /// × 4 first forms 12 × 3, then multiplies that product by 4. The first flag makes only the
        /// first step print the multiplicand line, because later steps continue from the previous
        /// product already shown.
        /// </summary>
        public static QuestionPart Multiply(string x) {
            var dictionary = MathHelpers.ExtractOperations(x, StringTable.GetString172(), StringTable.GetString167(), StringTable.GetString174());
            var list = dictionary[StringTable.GetString45()];
            var list2 = dictionary[StringTable.GetString150()];
            _ = dictionary[StringTable.GetString151()];
            var text = list2[0];
            var count = list.Count;
            var text2 = list[0];
            var result = new List<string>();
            var first = true;
            // Starts at 1 because list[0] seeds the running product; with a single operand, the
            // answer is that operand with no working lines.
            for (var i = 1; i < count; i++) {
                var text3 = list[i];
                var dictionary2 = MultiplyNumbers(text2, text3, Convert.ToInt32(text), first);
                text2 = (string)dictionary2[StringTable.GetString298()];
                result.AddRange((List<string>)dictionary2[StringTable.GetString297()]);
                first = false;
            }

            var text4 = MathHelpers.Decorate(text2, text);
            result.Add(TextFormatter2.Indent);
            return new QuestionPart(result, text4, false, null) { ShowFooter = false };
        }

        /// <summary>
        /// Long multiplication of x by y in base z. Each digit of y, from the rightmost, multiplies
        /// x through MultiplyByDigit to give one row. A row is displayed with text2 (two space
        /// symbols more per row) appended, and it is summed into text3 with text (one more
        /// GetString11 per row) appended. So the display and the running total each shift every row
        /// by one more place than the row before.
        /// </summary>
        private static Dictionary<string, object> MultiplyNumbers(string x, string y, int z, bool ai = true) {
            var dictionary = new Dictionary<string, object>();
            var list = new List<string>();
            if (ai) {
                list.Add(MathHelpers.Decorate(x, z));
            }

            list.Add(MathHelpers.Decorate(MathHelpers.ColonSymbol + StringTable.GetString539() + y, z));
            list.Add(TextFormatter2.Indent);
            var num = y.Length;
            var text = StringTable.GetString3();
            var text2 = StringTable.GetString3();
            var text3 = StringTable.GetString11();
            for (var i = 1; i <= num; i++) {
                var text4 = (string)MultiplyByDigit(x, Convert.ToInt32(y[num - i].ToString()), z, 0)[StringTable.GetString298()];
                var text5 = text4 + text2;
                // Only the last row of a multi-digit multiplier carries the plus marker above the
                // column sum. A single-digit multiplier gets no sum lines at all, because its one
                // row is the product.
                if (i == num && num > 1) {
                    list.Add(MathHelpers.PlusSymbol + StringTable.GetString539() + text5);
                }
                else {
                    list.Add(text5);
                }

                var text6 = text4 + text;
                text3 = (string)AddNumbers(text3, text6, z, 0, null)[StringTable.GetString298()];
                text += StringTable.GetString11();
                text2 = text2 + MathHelpers.SpaceSymbol + MathHelpers.SpaceSymbol;
            }

            if (num > 1) {
                list.Add(TextFormatter2.Indent);
                list.Add(MathHelpers.Decorate(text3, z));
            }

            dictionary[StringTable.GetString298()] = text3;
            dictionary[StringTable.GetString297()] = list;
            return dictionary;
        }

        /// <summary>
        /// Folds the operands left to right: "a + b - c" is worked as (a + b), then that total
        /// minus c. Each step prints the left operand, the sign with the right operand, and a
        /// separator. The step then calls AddNumbers or SubtractNumbers in the base of the right
        /// operand. The answer is decorated with the base of the last operand processed.
        /// </summary>
        public static QuestionPart AddSubtract(string x) {
            var dictionary = MathHelpers.ExtractOperations(x, StringTable.GetString172(), StringTable.GetString167(), StringTable.GetString174());
            var list = dictionary[StringTable.GetString45()];
            var list2 = dictionary[StringTable.GetString150()];
            var list3 = dictionary[StringTable.GetString151()];
            _ = list2[0];
            var count = list.Count;
            var list4 = new List<string>();
            var text = list[0];
            var num = Convert.ToInt32(list2[0]);
            for (var i = 1; i < count; i++) {
                var text2 = list[i];
                // The base is taken from each right-hand operand, so in a mixed-base expression
                // every step uses the base of its second operand.
                num = Convert.ToInt32(list2[i]);
                var text3 = list3[i];
                list4.Add(MathHelpers.Decorate(text, num));
                list4.Add(text3 + StringTable.GetString539() + MathHelpers.Decorate(text2, num));
                list4.Add(TextFormatter2.Indent);
                // Any sign other than PlusSymbol is treated as subtraction.
                text = text3.Equals(MathHelpers.PlusSymbol)
                    ? (string)AddNumbers(text, text2, num, 0, null)[StringTable.GetString298()]
                    : SubtractNumbers(text, text2, num);
            }

            var text4 = MathHelpers.Decorate(text, num);
            list4.Add(text4);
            list4.Add(TextFormatter2.Indent);
            return new QuestionPart(list4, text4, false, null) { ShowFooter = false };
        }

        /// <summary>
        /// Column addition by recursion. It takes the last digit of each string plus the carry ai,
        /// recurses on the remaining prefixes with the new carry, and then appends the column
        /// digit, so digits come out most significant first. In base 2, "11" + "1": 1+1 gives digit
        /// 0 and carry 1; 1+carry gives 0 and carry 1; then the carry alone gives 1, so the result
        /// is "100". Recursion ends only when both strings are empty and the carry is zero.
        /// </summary>
        private static Dictionary<string, object> AddNumbers(string x, string y, int z, int ai = 0, List<string> @as = null) {
            if (@as == null) {
                @as = new List<string>();
            }

            if (ai > 0) {
                @as.Add(StringTable.GetString24() + ai);
            }
            else {
                @as.Add(StringTable.GetString3());
            }

            var length = x.Length;
            var length2 = y.Length;
            // The same @as list is passed down every level, so it collects one carry entry per
            // column: GetString24 followed by the carry when it is positive, otherwise GetString3.
            var dictionary = new Dictionary<string, object> { { StringTable.GetString540(), @as } };
            if (length == 0 && length2 == 0 && ai == 0) {
                dictionary[StringTable.GetString298()] = StringTable.GetString3();
                return dictionary;
            }

            var num = 0;
            var num2 = 0;
            if (length > 0) {
                num = Convert.ToInt32(x[length - 1].ToString());
                x = length != 1 ? x.Substring(0, length - 1) : StringTable.GetString3();
            }

            if (length2 > 0) {
                num2 = Convert.ToInt32(y[length2 - 1].ToString());
                y = length2 != 1 ? y.Substring(0, length2 - 1) : StringTable.GetString3();
            }

            // Digits are parsed one character at a time with Convert.ToInt32, so a letter digit
            // throws FormatException. ai is reused here to hold the carry into the next column.
            var num3 = num + num2 + ai;
            ai = num3 / z;
            var value = num3 % z;
            dictionary = AddNumbers(x, y, z, ai, @as);
            dictionary[StringTable.GetString298()] = ((string)dictionary[StringTable.GetString298()]) + value;
            return dictionary;
        }

        /// <summary>
        /// Column subtraction by recursion: each level subtracts the last digits, recurses on the
        /// prefixes, and appends the difference. When x's last digit is smaller than y's,
        /// BorrowDigit takes one from x's prefix and z is added to the digit. In base 2, "10" - "1"
        /// borrows to give digit 1 over the prefix "0", producing "01"; leading zeros are kept.
        /// </summary>
        private static string SubtractNumbers(string x, string y, int z) {
            var length = x.Length;
            var length2 = y.Length;
            // Once y runs out, whatever remains of x is returned unchanged as the high-order
            // digits.
            if (length2 == 0) {
                return x;
            }

            // A smaller x gives the difference the other way round with a leading minus sign.
            if (IsLessThan(x, y)) {
                return MathHelpers.MinusSymbol + SubtractNumbers(y, x, z);
            }

            var num = 0;
            var num2 = 0;
            if (length2 > 0) {
                num2 = Convert.ToInt32(y[length2 - 1].ToString());
                y = length2 != 1 ? y.Substring(0, length2 - 1) : StringTable.GetString3();
            }

            if (length > 0) {
                num = Convert.ToInt32(x[length - 1].ToString());
                // A last single digit of x is consumed without any borrow; borrowing happens only
                // when a prefix exists to take from.
                if (length == 1) {
                    x = StringTable.GetString3();
                }
                else {
                    x = x.Substring(0, length - 1);
                    if (num < num2) {
                        x = BorrowDigit(x, z);
                        num += z;
                    }
                }
            }

            var num3 = num - num2;
            return SubtractNumbers(x, y, z) + num3;
        }

        /// <summary>
        /// True when the digit string x is smaller in value than the digit string y.
        /// </summary>
        private static bool IsLessThan(string x, string y) {
            // Leading zeros are stripped so that, for example, "007" compares by its significant
            // digits. A shorter string is smaller; equal lengths compare ordinally, which follows
            // numeric order for digit characters.
            var a = x.TrimStart('0');
            var b = y.TrimStart('0');
            return a.Length != b.Length ? a.Length < b.Length : string.CompareOrdinal(a, b) < 0;
        }

        /// <summary>
        /// Multiplies the digit string x by the single digit y in base z, with the same
        /// right-to-left recursion as AddNumbers. In base 5, "34" × 3: 4×3 = 12 gives digit 2 and
        /// carry 2; 3×3+2 = 11 gives digit 1 and carry 2; the carry alone gives 2, so the result is
        /// "212" (19 × 3 = 57).
        /// </summary>
        private static Dictionary<string, object> MultiplyByDigit(string x, int y, int z, int ai = 0) {
            var length = x.Length;
            var dictionary = new Dictionary<string, object>();
            // Stops only when the digits are used up and the carry is zero, so a final carry
            // becomes an extra leading digit.
            if (length == 0 && ai == 0) {
                dictionary[StringTable.GetString298()] = StringTable.GetString3();
                return dictionary;
            }

            int num;
            if (length > 0) {
                num = Convert.ToInt32(x[length - 1].ToString());
                x = length != 1 ? x.Substring(0, length - 1) : StringTable.GetString3();
            }
            else {
                num = 0;
            }

            var num2 = num * y + ai;
            ai = num2 / z;
            var value = num2 % z;
            dictionary = MultiplyByDigit(x, y, z, ai);
            dictionary[StringTable.GetString298()] = ((string)dictionary[StringTable.GetString298()]) + value;
            return dictionary;
        }

        /// <summary>
        /// Decrements the digit string x by one in base y. A positive last digit is simply reduced
        /// by one. A zero last digit borrows from the prefix recursively and becomes y - z, which
        /// is y - 1 with the default z. In base 2, "100" becomes "011". x must contain a nonzero
        /// digit, or the recursion reaches an empty string and Substring throws.
        /// </summary>
        private static string BorrowDigit(string x, int y, int z = 1) {
            var length = x.Length;
            var num = Convert.ToInt32(x.Substring(length - 1));
            var text = StringTable.GetString3();
            if (length > 1) {
                text = x.Substring(0, length - 1);
            }

            return num > 0 ? text + (num - 1) : BorrowDigit(text, y, z) + (y - z);
        }

        /// <summary>
        /// Compares each element with the one before it, which is enough to prove all of them
        /// equal. An empty list returns true. An element equal to GetString3 is not compared; it
        /// becomes the new reference instead.
        /// </summary>
        public static bool AllEqual(List<string> x) {
            var result = true;
            var text = StringTable.GetString3();
            foreach (var text2 in x) {
                if (text.Equals(StringTable.GetString3())) {
                    text = text2;
                }
                else {
                    if (!text.Equals(text2)) {
                        result = false;
                        break;
                    }

                    text = text2;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the first operand of x from its own base to the base read from the first
        /// GetString274 match in y. It expands straight to decimal when the target is 10, converts
        /// straight from decimal when the source is 10, and otherwise expands to decimal first and
        /// then converts that value, adding headings for both stages.
        /// </summary>
        public static QuestionPart ConvertBetweenBases(string x, string y) {
            var dictionary = MathHelpers.ExtractOperations(x, MathHelpers.Placeholder, StringTable.GetString167(), StringTable.GetString174());
            var text = dictionary[StringTable.GetString45()][0];
            var num = Convert.ToInt32(dictionary[StringTable.GetString150()][0]);
            _ = dictionary[StringTable.GetString151()][0];
            var num2 = Convert.ToInt32(MathHelpers.MatchAll(y, StringTable.GetString274())[0]);
            var dictionary2 = new Dictionary<string, object>();
            string value;
            // The target check comes first, so a base-10 number converted to base 10 still goes
            // through ExpandToDecimal.
            if (num2 == 10) {
                dictionary2 = ExpandToDecimal(text, num);
            }
            else if (num == 10) {
                dictionary2 = ConvertFromDecimal(text, num2);
            }
            else {
                var list = new List<string>();
                var text2 = MathHelpers.Decorate(text, num);
                list.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString541() + text2 + StringTable.GetString542() + num2, MarkupBuilder.FractionCloseMarkup) + MarkupBuilder.WorkingsCloseMarkup);
                list.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString531() + text2 + StringTable.GetString532(), MarkupBuilder.FractionCloseMarkup) + MarkupBuilder.WorkingsCloseMarkup);
                var dictionary3 = ExpandToDecimal(text, num);
                var text3 = (string)dictionary3[StringTable.GetString298()];
                list.AddRange((List<string>)dictionary3[StringTable.GetString297()]);
                list.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ReplaceWithValue(StringTable.GetString543() + MathHelpers.Decorate(text3, null) + StringTable.GetString544() + num2 + StringTable.GetString358(), MarkupBuilder.FractionCloseMarkup) + MarkupBuilder.WorkingsCloseMarkup);
                dictionary3 = ConvertFromDecimal(text3, num2);
                list.AddRange((List<string>)dictionary3[StringTable.GetString297()]);
                list.Add(MathHelpers.ConcatWith(MathHelpers.Decorate(text, num), MathHelpers.Decorate(dictionary3[StringTable.GetString298()], num2)));
                dictionary2[StringTable.GetString298()] = dictionary3[StringTable.GetString298()];
                dictionary2[StringTable.GetString297()] = list;
            }

            value = MathHelpers.Decorate(dictionary2[StringTable.GetString298()], num2);
            return new QuestionPart((List<string>)dictionary2[StringTable.GetString297()], value, false, null) {
                ShowFooter = false,
                Prefix = StringTable.GetString497()
            };
        }

        /// <summary>
        /// Writes x in base y as a sum of digit × power terms over four lines: powers written out,
        /// powers evaluated, each term's value, and the total. It splits on GetString18 into
        /// integer and fractional digits. Integer digit i has power length - i - 1 and fractional
        /// digit j has power -(j + 1). In base 2, "101" gives 1·2^2 + 0·2^1 + 1·2^0, that is 4 + 0
        /// + 1 = 5.
        /// </summary>
        public static Dictionary<string, object> ExpandToDecimal(string x, int y) {
            var list = new List<string> {
                MathHelpers.Decorate(x, y) + StringTable.GetString153(),
                StringTable.GetString153(),
                StringTable.GetString153(),
                StringTable.GetString153()
            };
            var array = x.Split(new[] { StringTable.GetString18() }, StringSplitOptions.None);
            var text = array[0];
            var text2 = StringTable.GetString3();
            if (array.Count() == 2) {
                text2 = array[1];
            }

            var length = text.Length;
            var length2 = text2.Length;
            var num = 0.0;
            var text3 = StringTable.GetString3();
            string text5;
            List<string> list2;
            for (var i = 0; i < length; i++) {
                var num2 = length - i - 1;
                var num3 = Convert.ToInt32(text[i].ToString());
                // Convert.ToInt32 rounds the power to an int, so a place value beyond the int
                // range throws OverflowException.
                var num4 = Convert.ToInt32(Math.Pow(y, num2));
                var num5 = num3 * num4;
                num += num5;
                var text4 = text3 + MathHelpers.JoinWithSign(num3, MathHelpers.JoinWithSeparator(y, num2), MathHelpers.ColonSymbol);
                text5 = text3 + MathHelpers.JoinWithSign(num3, num4, MathHelpers.ColonSymbol);
                list[0] += text4;
                list[1] += text5;
                list2 = list;
                list2[2] = list2[2] + text3 + num5;
                // text3 starts as GetString3, so the first term gets no leading plus; every later
                // term is joined with a spaced PlusSymbol.
                text3 = StringTable.GetString49() + MathHelpers.PlusSymbol + StringTable.GetString49();
            }

            // Negative powers give fractional place values as doubles; in base 2, the fractional
            // digits "1" add 2^-1 = 0.5.
            for (var j = 0; j < length2; j++) {
                var num6 = (-1 * j) - 1;
                var num7 = Convert.ToInt32(text2[j].ToString());
                var num8 = num7 * Math.Pow(y, num6);
                var num9 = Math.Pow(y, num6);
                num += num8;
                var text6 = text3 + MathHelpers.JoinWithSign(num7, MathHelpers.JoinWithSeparator(y, num6), MathHelpers.ColonSymbol);
                text5 = MathHelpers.JoinWithSign(num7, num9, MathHelpers.ColonSymbol);
                list[0] += text6;
                list2 = list;
                list2[1] += text3 + text5;
                list2 = list;
                list2[2] += text3 + num8;
            }

            list[3] += MathHelpers.Decorate(num.ToString(), null);
            return new Dictionary<string, object> { { StringTable.GetString298(), num.ToString() }, { StringTable.GetString297(), list } };
        }

        /// <summary>
        /// Converts a decimal string to base y. The integer part is repeatedly divided by y, and
        /// the remainders are read from last to first. When there is a positive fractional part, it
        /// is repeatedly multiplied by y, each product's whole part becoming the next digit. For
        /// example, 6 in base 2 gives 3 r0, 1 r1, 0 r1, which is "110". The fraction 0.25 gives 0.5
        /// (digit 0), then 1.0 (digit 1), so the fractional digits are "01".
        /// </summary>
        public static Dictionary<string, object> ConvertFromDecimal(string x, int y) {
            var list = new List<string>();
            var array = x.Split(new[] { StringTable.GetString18() }, StringSplitOptions.None);
            var text = array[0];
            var text2 = StringTable.GetString3();
            // The integer part must parse as an int; an empty or non-numeric integer part throws.
            var num = Convert.ToInt32(text);
            var num2 = 0.0;
            var text3 = MathHelpers.Decorate(x, null);
            if (array.Count() == 2) {
                text2 = array[1];
                // The fractional digits are turned back into a double by prefixing GetString545
                // and parsing. Only a positive value triggers the fractional working below.
                num2 = Convert.ToDouble(StringTable.GetString545() + text2);
                if (num2 > 0.0) {
                    list.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString546() + text3 + StringTable.GetString547(), MarkupBuilder.FractionCloseMarkup));
                    list.Add(MathHelpers.ConcatWith(text3, MathHelpers.JoinWithSign(MathHelpers.Decorate(text, null), MathHelpers.Decorate(num2, null), StringTable.GetString24())));
                    list.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString531() + MathHelpers.Decorate(text, null) + StringTable.GetString548() + y, MarkupBuilder.FractionCloseMarkup));
                }
            }

            list.Add(y + StringTable.GetString549() + num);
            var text4 = StringTable.GetString3();
            // A zero integer part gets GetString11 directly, since the division loop below would
            // not run.
            if (num == 0) {
                text4 = StringTable.GetString11();
            }

            // Each remainder is prepended, so the last remainder becomes the most significant
            // digit.
            while (num > 0) {
                var num3 = num / y;
                var num4 = num % y;
                text4 = num4 + text4;
                list.Add(y + StringTable.GetString549() + num3 + MathHelpers.SemicolonSymbol + num4);
                num = num3;
            }

            if (num2 > 0.0) {
                list.Add(MathHelpers.ConcatWith(MathHelpers.Decorate(text, null), MathHelpers.Decorate(text4, y)));
                list.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString550() + MathHelpers.Decorate(num2, null) + StringTable.GetString544() + y, MarkupBuilder.FractionCloseMarkup));
                var text5 = StringTable.GetString18();
                var text6 = StringTable.GetString3();
                var num5 = 0;
                var num6 = num2;
                text6 = StringTable.GetString11() + text5;
                list.Add(MathHelpers.WrapWithMarkers(StringTable.GetString545()) + text2);
                list.Add(MathHelpers.ColonSymbol + StringTable.GetString539() + y);
                list.Add(TextFormatter2.Indent);
                string text7;
                // Stops when the remaining fraction is exactly zero or after MAX_DEC_PLACES
                // digits, so a fraction that does not terminate is cut off, not rounded.
                while (num6 > 0.0 && num5 < MAX_DEC_PLACES) {
                    num5++;
                    var num7 = num6 * y;
                    // The product's string form is split on the first character of GetString18;
                    // the whole part becomes the next digit, and the rest is parsed back into the
                    // remaining fraction.
                    var array2 = num7.ToString().Split(new[] { StringTable.GetString18()[0] });
                    text5 += array2[0];
                    var text8 = StringTable.GetString11();
                    if (array2.Count() == 2) {
                        text8 = array2[1];
                        num6 = Convert.ToDouble(StringTable.GetString545() + text8);
                    }
                    else {
                        num6 = 0.0;
                    }

                    list.Add(MathHelpers.WrapWithMarkers(array2[0]) + StringTable.GetString18() + text8);
                    if (num6 > 0.0) {
                        list.Add(MathHelpers.ColonSymbol + StringTable.GetString539() + y);
                    }

                    list.Add(TextFormatter2.Indent);
                }

                text6 = StringTable.GetString11() + text5;
                // text5 began as GetString18, so joining it to the integer digits gives the full
                // result. For 6.25 in base 2, that is "110" followed by text5.
                text7 = text4 + text5;
                list.Add(MathHelpers.ConcatWith(MathHelpers.Decorate(num2, null), StringTable.GetString11() + MathHelpers.Decorate(text5, y)));
                list.Add(MarkupBuilder.ReplaceWithValue(StringTable.GetString551(), MarkupBuilder.FractionCloseMarkup));
                list.Add(MathHelpers.ConcatWith(MathHelpers.JoinWithSign(MathHelpers.Decorate(text4, y), MathHelpers.Decorate(text6, y), StringTable.GetString24()), MathHelpers.Decorate(text7, y)));
                text4 = text7;
            }

            // The closing line equates the decimal input with its base-y form. When no positive
            // fraction exists, the returned result is the integer digits alone.
            var key = MathHelpers.ConcatWith(text3, MathHelpers.Decorate(text4, y));
            list.Add(key);
            return new Dictionary<string, object> {
                { StringTable.GetString298(), text4 },
                { StringTable.GetString297(), list }
            };
        }
    }
}
