/*
 * Turns marked-up text into HTML by running four passes in order: literal replacements, paired
 * delimiters, regex-matched tags and list blocks. The rules come from embedded text resources that
 * LoadTables parses once into static dictionaries. FormatHtml loads them on first use, but the
 * Apply methods do not call LoadTables themselves. Each pass walks its table's keys and rewrites
 * the whole string per key, so later keys see earlier keys' output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using ZenteVia.Properties;

namespace App.Controls

{
    public static class TextFormatter
    {
        public static int ErrorCount;
        private const string SectionBreak = "<br/><hr/><br/>";

		private const string KeySeparator = ":";

		public const string DivStyleOpen = "<div style=\" font-family: cambria; font-size:17px;\">";

		private const string DivClose = "</div>";

		private const string XmlOpen = "<xml>";

		private const string XmlClose = "</xml>";

		private const string Tab = "\t";

		private const string DoubleTab = "\t \t";

		private const string LineFeed = "\n";

		private const string CDataOpen = "<![CDATA[";

		private const string CDataClose = "]]>";

		private const string Comma = ",";

		private const string InvalidAnswerMessage = "Invalid answer in line ";

        static string tagPattern = StringTable.GetString169();
        static Font defaultFont = new Font(StringTable.GetString97(), 11f, FontStyle.Regular);
		public static Dictionary<string, string> Replacements =
			new Dictionary<string, string>();
		public static Dictionary<string, string> Aliases = 
			new Dictionary<string, string>();
		public static Dictionary<string, string[]> PairedTags =
			new Dictionary<string, string[]>();
		public static Dictionary<string, string[]> RegexTags =
			new Dictionary<string, string[]>();
		public static Dictionary<string, string[]> ListTags =
			new Dictionary<string, string[]>();
		public static Dictionary<string, string> Extras =
			new Dictionary<string, string>();
		/// <summary>
		/// All four delimiters read the same StringTable entry, and only their first character is
		/// used when splitting.
		/// </summary>
		public static readonly string EntryDelimiter = StringTable.GetString68();

		public static readonly string FieldDelimiter = StringTable.GetString68();

		public static readonly string AnswerDelimiter = StringTable.GetString68();

		public static readonly string ListDelimiter = StringTable.GetString68();
		public static readonly string DefaultSeparator =
			StringTable.GetString155();
		public static readonly string ReplacementTable =
			Resources.TextDict;

		public static readonly string PairTable =
			Resources.TextDict2;


		public static readonly string AnswerTable =
			Resources.TextDict3;


		public static readonly string ListTable =
			Resources.TextDict4;


		public static readonly string SpecialCharMap =
			Resources.WeirdChar;


		public static readonly string MarkupToken01 = StringTable.GetString500();

		public static readonly string MarkupToken02 = StringTable.GetString510();

		public static readonly string MarkupToken03 = StringTable.GetString511();

		public static readonly string MarkupToken04 = StringTable.GetString512();

		public static readonly string MarkupToken05 = StringTable.GetString513();

		public static readonly string MarkupToken06 = StringTable.GetString514();

		public static readonly string MarkupToken07 = StringTable.GetString515();

		public static readonly string MarkupToken08 = StringTable.GetString516();

		public static readonly string MarkupToken09 = StringTable.GetString517();

		public static readonly string MarkupToken10 = StringTable.GetString518();

		public static readonly string MarkupToken11 = StringTable.GetString519();

		public static readonly string MarkupToken12 = StringTable.GetString520();

		public static readonly string MarkupToken13 = StringTable.GetString521();

		public static readonly string MarkupToken14 = StringTable.GetString522();

		public static readonly string MarkupToken15 = StringTable.GetString523();

		public static readonly string MarkupToken16 = StringTable.GetString524();

		public static readonly string MarkupToken17 = StringTable.GetString525();

		public static readonly string MarkupToken18 = StringTable.GetString526();
		public static string DefaultOpenTag = StringTable.GetString17();

		public static string DefaultCloseTag = StringTable.GetString14();

		public static string EmptyPrefix = StringTable.GetString3();

        /// <summary>
        /// This flag is set only after all three tables load, so a throw while parsing leaves it
        /// false and the next call retries.
        /// </summary>
        private static bool tablesLoaded = false;

        public enum Indicators
		{
			NEW_LINE,
			NEW_LINE_AND_SPACE,
			SPECIFIC_CHAR
		}

        public static void LoadTables()
        {
            if (tablesLoaded) return;
            Replacements = ParseTable(ReplacementTable, EntryDelimiter);

            // Records are split on two separators with empty pieces dropped, then split into
            // fields. A paired-tag record needs at least three fields (key, open, close), or
            // indexing throws. A repeated key overwrites the earlier one.
            foreach (string ez in PairTable.Split(new string[] { StringTable.GetString507(), StringTable.GetString505() }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] values = ez.Split(FieldDelimiter[0]);
                string[] savvalues = new string[] { values[1].Trim(), values[2].Trim() };
                PairedTags[values[0].Trim()] = savvalues;
            }

            foreach (string h1 in AnswerTable.Split(new string[] { StringTable.GetString507(), StringTable.GetString505() }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] values = h1.Split(AnswerDelimiter[0]);
                // A regex-tag record needs four fields: the key, the closing text read by
                // ReplaceTagBackwards, then the prefix and postfix written by ApplyRegexTags.
                string[] savvalues = new string[] { values[1].Trim(), values[2].Trim(), values[3].Trim() };
                RegexTags[values[0].Trim()] = savvalues;
            }

            foreach (string h2 in ListTable.Split(new string[] { StringTable.GetString507(), StringTable.GetString505() }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] values = h2.Split(ListDelimiter[0]);
                // A list record needs eleven fields. BuildListMarkup reads index 0 as the block
                // closer, 1 and 2 as the item open and close markers, 3 as the split character,
                // and 4 to 9 as the HTML pieces it emits.
                string[] savvalues = new string[] { values[1].Trim(), values[2].Trim(), values[3].Trim(), values[4].Trim(), values[5].Trim(), values[6].Trim(), values[7].Trim(), values[8].Trim(), values[9].Trim(), values[10].Trim() };
                ListTags[values[0].Trim()] = savvalues;
            }

            tablesLoaded = true;
        }

        /// <summary>
        /// The first field, trimmed at both ends, becomes the key. The second field, trimmed only
        /// at the start so trailing spaces survive, becomes the value. Extra fields are ignored,
        /// and a record without the separator throws IndexOutOfRangeException.
        /// </summary>
        public static Dictionary<string, string> ParseTable(string str, string sp)
        {
            Dictionary<string, string> dct = new Dictionary<string, string>();
            foreach (string ez in str.Split(new string[] { StringTable.GetString507(), StringTable.GetString505() }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] values = ez.Split(new char[] { sp[0] });
                dct[values[0].Trim()] = values[1].TrimStart();
            }

            return dct;
        }
		public static string FormatHtml(string x, 
			string font = "cambria", int fontsize = 12, 
			string mtag = "div")
		{
			if (!tablesLoaded) LoadTables();
			return ApplyBlockTags(ApplyRegexTags(ApplyPairedTags(ApplyReplacements(x))));
		}

		public static string ApplyReplacements(string txt)
		{
			string txt2 = txt.Clone().ToString();
			// Keys apply one after another, so a replacement value containing a later key is
			// itself replaced.
			foreach (string key in Replacements.Keys.ToArray())
			{
				txt2 = txt2.Replace(key, Replacements[key]);
			}
			return txt2;
		}

		public static string ApplyPairedTags(string txt)
		{
			string txt2 = txt.Clone().ToString();
			foreach (string key in PairedTags.Keys.ToArray())
			{
				string[] tag = PairedTags[key];
				bool contiuneLoop = true;
				int firstKeyLen = 0;
				int startIndex = 0;
				int firstKeyIndex = 0;
				int lastKeyIndex = 0;
				int keyLen = key.Length;
				// Occurrences of the key alternate as opener and closer, with firstKeyLen toggling
				// between 0 and 1. For key "**" and text "a**b**c", the opener at 1 sets
				// firstKeyIndex to 3. The closer at 4 gives textLen 1 and firstString "a", and
				// secondString has length 7-6=1. The result is a, tag[0], b, tag[1], c. An
				// unmatched last opener stays in the text.
				while (contiuneLoop)
				{
					int index = txt2.IndexOf(key, startIndex);
					if (index < 0) break;
					if (firstKeyLen == 0)
					{
						firstKeyIndex = index + keyLen;
						startIndex = firstKeyIndex;
					}
					else
					{
						lastKeyIndex = index - 1;
						int textLen = lastKeyIndex - firstKeyIndex + 1;
						string txtStr = StringTable.GetString3();
						// An empty pair drops both markers and inserts nothing.
						if (textLen > 0)
						{
							if (tag[0].IndexOf(StringTable.GetString508()) < 0)
							{
								txtStr = tag[0] + txt2.Substring(startIndex, textLen) + tag[1];
							}
							else
							{
								// When the open tag contains the StringTable.GetString508 text,
								// EmptyPrefix is inserted between the tag and the enclosed text.
								txtStr = tag[0] + EmptyPrefix + txt2.Substring(startIndex, textLen) + tag[1];
							}
						}
						int firstStringendIndex = firstKeyIndex - keyLen;
						string firstString = StringTable.GetString3();
						if (firstStringendIndex > 0)
						{
							firstString = txt2.Substring(0, firstStringendIndex);
						}
						int secondStringlength = txt2.Length - (lastKeyIndex + keyLen + 1);
						string secondString = StringTable.GetString3();
						if (secondStringlength > 0)
						{
							secondString = txt2.Substring(lastKeyIndex + keyLen + 1, secondStringlength);
						}
						txt2 = firstString + txtStr + secondString;
						startIndex = index;
					}
					firstKeyLen++;
					firstKeyLen %= 2;
					if (startIndex >= txt2.Length) break;
				}
			}
			return txt2;
		}

		public static string ApplyRegexTags(string txt)
		{
			string txt2 = txt.Clone().ToString();
			foreach (string key in RegexTags.Keys.ToArray())
			{
				bool contiuneLoop = true;
				int keyLen = key.Length;
				// The start pattern is the key without its last character, with one substring
				// swapped for another, and tagPattern is then appended.
				string startTag = key.Substring(0, keyLen - 1).Replace(StringTable.GetString46(), StringTable.GetString509());
				string prefix = RegexTags[key][1];
				string postfix = RegexTags[key][2];
				while (contiuneLoop)
				{
					contiuneLoop = false;
					Match m = Regex.Match(txt, startTag + tagPattern);
					if (m.Success)
					{
						contiuneLoop = true;
						string pattern = m.Value;
						int patternLen = pattern.Length;
						// The inner text drops keyLen characters at the front and one at the end,
						// so a 10-character match with a 4-character key keeps characters 4 to 8.
						// Replace rewrites every copy of the match, and the loop repeats until
						// nothing matches.
						string result = pattern.Substring(keyLen, patternLen - keyLen - 1);
						txt = txt.Replace(pattern, prefix + result + postfix);
					}
				}
				txt2 = txt;
			}
			return txt2;
		}

		/// <summary>
		/// Works right to left. It finds the last y before index z and locates its RegexTags[y][0]
		/// closer with FindClosingIndex, which skips nested openers. It then replaces the span from
		/// opener to closer with RegexTags[y][1], the inner text and RegexTags[y][2]. Recursing
		/// from the opener's index handles earlier occurrences next, and an opener with no closer
		/// is passed over the same way.
		/// </summary>
		private static string ReplaceTagBackwards(string x, string y, int z)
		{
			int len = x.Length;
			int len2 = y.Length;
			string bp = StringTable.GetString350();
			string sl = RegexTags[y][0];
			int lenSL = sl.Length;
			if (z <= 0) return x;
			int startIndex = x.LastIndexOf(y, z - 1, z);
			if (startIndex < 0)
			{
				return x;
			}
			int foundIndex = startIndex + len2;
			if (foundIndex >= len)
			{
				return x;
			}
			int secondEnd = FindClosingIndex(x, bp, sl, foundIndex);
			if (secondEnd < 0)
			{
				return ReplaceTagBackwards(x, y, startIndex);
			}
			int foundEnd = secondEnd + lenSL;
			string x2 = StringTable.GetString3();
			string x3 = StringTable.GetString3();
			string mid = StringTable.GetString3();
			if (startIndex > 0)
			{
				x2 = x.Substring(0, startIndex);
			}
			if (secondEnd - foundIndex > 0)
			{
				mid = x.Substring(foundIndex, secondEnd - foundIndex);
			}
			if (foundEnd < len)
			{
				x3 = x.Substring(foundEnd);
			}
			x = x2 + RegexTags[y][1] + mid + RegexTags[y][2] + x3;
			return ReplaceTagBackwards(x, y, startIndex);
		}

		/// <summary>
		/// Walks closers forward from startIndex, and each opener met before a closer consumes that
		/// closer. For "(a(b)c)" with "(" and ")" from index 1, the closer at 4 has an opener at 2,
		/// so both searches move on. The closer at 6 has no opener in its range, so 6 is returned.
		/// If no free closer exists, the result is -1.
		/// </summary>
		private static int FindClosingIndex(string x, string start, string end, int startIndex)
		{
			int res = -1;
			bool cont = true;
			int startI2 = startIndex;
			int endI2 = startIndex;
			while (cont)
			{
				endI2 = x.IndexOf(end, endI2);
				if (endI2 < 0) break;
				startI2 = x.IndexOf(start, startI2, endI2 - startI2);
				if (startI2 < 0 && endI2 >= 0)
				{
					res = endI2;
					break;
				}
				startI2 += start.Length;
				endI2 += end.Length;
			}
			return res;
		}

		public static string ApplyBlockTags(string txt)
		{
			string input1 = txt.Clone().ToString();
			foreach (string key in ListTags.Keys.ToArray())
			{
				input1 = ApplyListTag(input1, key);
			}
			return input1;
		}

		/// <summary>
		/// Repeats until the key, or a closer after it, is missing. Each round replaces the first
		/// span from key to closer with list markup built from its inner text.
		/// </summary>
		private static string ApplyListTag(string txt, string key)
		{
			string[] keys = ListTags.Keys.ToArray();
			string input = txt.Clone().ToString();
			string keyForward = ListTags[key][0];
			int leftLen = key.Length;
			int rightLen = keyForward.Length;
			bool needLoop = true;
			while (needLoop)
			{
				int len = input.Length;
				int keyStart = input.IndexOf(key, 0);
				if (keyStart < 0)
				{
					return input;
				}
				int rightIndex = input.IndexOf(keyForward, keyStart);
				if (rightIndex < 0)
				{
					return input;
				}
				int otherKeyNextIndex = -1;
				if (keyStart + leftLen < len)
				{
					// Finds the next occurrence of this same key after the current one.
					foreach (string otherKey2 in keys)
					{
						int foundClosedKey = input.IndexOf(key, keyStart + leftLen);
						if (foundClosedKey >= 0 && otherKeyNextIndex < 0)
						{
							otherKeyNextIndex = foundClosedKey;
						}
						else if (foundClosedKey >= 0 && otherKeyNextIndex >= 0 && foundClosedKey < otherKeyNextIndex)
						{
							otherKeyNextIndex = foundClosedKey;
						}
					}
				}
				// If the key opens again before the closer, the tail after the first key is
				// formatted first, so inner blocks convert before the outer block claims a closer.
				if (otherKeyNextIndex > 0 && otherKeyNextIndex < rightIndex)
				{
					string pre = input.Substring(0, keyStart + leftLen);
					string next = input.Substring(keyStart + leftLen);
					input = pre + ApplyBlockTags(next);
					continue;
				}
				int onStrLen = rightIndex - (keyStart + leftLen);
				string onStr = input.Substring(keyStart + leftLen, onStrLen);
				string left = StringTable.GetString3();
				string right = StringTable.GetString3();
				if (keyStart > 0)
				{
					left = input.Substring(0, keyStart);
				}
				if (len - (rightIndex + rightLen) > 0)
				{
					right = input.Substring(rightIndex + rightLen, len - (rightIndex + rightLen));
				}
				// When BuildListMarkup finds no items, the whole block, markers included, is
				// replaced by the StringTable.GetString3 value.
				input = left + BuildListMarkup(onStr, key) + right;
			}
			return ApplyListTag(input, key);
		}

		/// <summary>
		/// Finds items between values[1] and values[2] and splits each item on the first character
		/// of values[3]. After values[4], an item with pieces a and b emits values[5], then
		/// values[6] a values[9] values[6] b values[9], then values[8]. If at least one item was
		/// found, values[7] closes the list.
		/// </summary>
		private static string BuildListMarkup(string txt, string key)
		{
			string res = StringTable.GetString3();
			string[] values = ListTags[key];
			int id = values[1].Length;
			int ie = values[2].Length;
			res += values[4];
			bool @continue = true;
			int startIndex = 0;
			int found = 0;
			while (@continue)
			{
				int getS = txt.IndexOf(values[1], startIndex);
				int getE = 0;
				if (getS < 0)
				{
					@continue = false;
					break;
				}
				getE = txt.IndexOf(values[2], getS + id);
				if (getE < 0)
				{
					@continue = false;
					break;
				}
				if (getS == getE - 1)
				{
					startIndex++;
					continue;
				}
				int questionLen = getE - (getS + id);
				// An empty item is skipped by moving past its close marker.
				if (questionLen < 1)
				{
					startIndex = getE + ie;
					continue;
				}
				string[] val3 = txt.Substring(getS + id, questionLen).Split(values[3][0]);
				if (val3.Count() == 0)
				{
					continue;
				}
				res += values[5];
				string[] array = val3;
				foreach (string val4 in array)
				{
					res = res + values[6] + val4 + values[9];
				}
				res += values[8];
				found++;
				startIndex = getE + ie;
			}
			if (found == 0)
			{
				res = StringTable.GetString3();
			}
			else
			{
				res += values[7];
			}
			return res;
		}

		/// <summary>
		/// Returns false at the first piece Convert.ToInt32 rejects. That includes an empty piece
		/// between adjacent separators and a number outside the Int32 range.
		/// </summary>
		private static bool IsIntegerList(string ss)
		{
			foreach (string str in ss.Split(new char[] { StringTable.GetString68()[0] }))
			{
				try
				{
					Convert.ToInt32(str);
				}
				catch
				{
					return false;
				}
			}
			return true;
		}
	}
}
