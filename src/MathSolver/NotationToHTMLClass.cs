/*
 * Converts a plain-text markup notation into HTML by applying four rule tables parsed from
 * embedded resource text. ConvertToHTML loads the tables once and then runs replacement,
 * delimiter-pair styling, start/end pattern wrapping and table conversion in that fixed order.
 * Each stage works on the previous stage's output, so later rules see HTML produced earlier. The
 * tables are public static dictionaries shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;

namespace MathSolver
{
    public static class NotationToHTMLClass 
    {
        public enum Indicators
        {
            NEW_LINE,
            NEW_LINE_AND_SPACE,
            SPECIFIC_CHAR
        }
        public static int questionSetNo;
        public const string PARENT_DIV_TAG1 = "<div style=\" font-family: cambria; font-size:17px;\">";
        /// <summary>
        /// Lazy capture used by AddSpecialTag, so each match stops at the nearest end indicator;
        /// '.' does not cross line breaks, so both ends must lie on one line.
        /// </summary>
        static string match = @"(.*?)"; 
        static Font font = new System.Drawing.Font("Cambria", 11, FontStyle.Regular);
        
        
        // -> replace this tag and attribute
        public static Dictionary<string, string> replaceTag = new Dictionary<string, string>();
        // -> replace weird char in common data
        public static Dictionary<string, string> replaceWeirdTag = new Dictionary<string, string>();
        // -> add tag and attribute behind this tag and replacement
        public static Dictionary<string, string[]> styleTag = new Dictionary<string, string[]>();
        // -> add tag and attribute around this tag and start, end indicator
        public static Dictionary<string, string[]> specialTag = new Dictionary<string, string[]>();
        // -> table tag; 1. start indicator; 2. end indicator; 3. row separator; 4. start table; 5.start row; 6. element start cell; 
        // -> 7. end table; 8. end row; 9. element end cell;
        public static Dictionary<string, string[]> tableTag = new Dictionary<string, string[]>();
        public static Dictionary<string, string> specificChar = new Dictionary<string, string>();

        public static readonly string REPLACE_TAG_SEPARATOR = ",";
        public static readonly string STYLE_TAG_SEPARATOR = ",";
        public static readonly string SPECIAL_TAG_SEPARATOR = ",";
        public static readonly string TABLE_TAG_SEPARATOR = ",";
        public static readonly string WEIRD_CHAR_SEPARATOR = "\t";
        /// <summary>
        /// Resource text holds one rule per line, with fields split on the first character of the
        /// separator and then trimmed, so a field cannot contain that character.
        /// </summary>
        public static readonly string REPLACE_TAG_DATA = ZenteVia.Properties.Resources.TextDict;
        public static readonly string STYLE_TAG_DATA = ZenteVia.Properties.Resources.TextDict2;
        public static readonly string SPECIAL_TAG_DATA = ZenteVia.Properties.Resources.TextDict3;
        public static readonly string TABLE_TAG_DATA = ZenteVia.Properties.Resources.TextDict4;
        public static readonly string WEIRD_CHAR_DATA = ZenteVia.Properties.Resources.WeirdChar;

        public static readonly string SUBJ_TAG = "[sub]";
        public static readonly string YEAR_TAG = "[year]";
        public static readonly string NO_QUE_TAG = "[no_que]";
        public static readonly string NO_GRP_TAG = "[no_grp]";
        public static readonly string QUE_SET_TAG = "[que_set]";
        public static readonly string QUE_TAG = "[que]";
        public static readonly string OPT_TAG = "[opt]";
        public static readonly string ANS_TAG = "[ans]";
        public static readonly string SOL_TAG = "[sol]";
        public static readonly string GRP_TAG = "[grp]";
        public static readonly string MRK_TAG = "[mrk]";

        public static readonly string userQueTag = "[que]" + "\\s" +  "(\\d+)" ;
        public static readonly string userOptTag = "[opt]" + "\\s([a-zA-Z])";
        public static readonly string userAnsTag = "[ans]" + "\\s([a-zA-Z])";
        public static readonly string userSolTag = "[sol]" + "\\s([a-zA-Z])";
        public static readonly string userMrkTag = "[mrk]" + "\\s(\\d+)";
        /// <summary>
        /// Anchored at the start of the input: optional whitespace, '#', one whitespace character,
        /// then the rest of the line in group 2; it also consumes the line break and the first
        /// following character that is not a line break (group 6).
        /// </summary>
        public static readonly string userInsTag = "^(\\s)*\\#\\s([^\\r\\n]*)((?=(\r\n|\n))(\r\n|\n)\\s*?([^\\n\\r]))";
        public static readonly string insertInstrTag = @"[i]";

        //Default mark
        public static string DEFAULT_MARK = "1";
        public static string ENGLISH_MARK = "$";

        /// <summary>
        /// When a style prefix contains this text, AddStyleTag inserts it again between the prefix
        /// and the content.
        /// </summary>
        public static string curOutputPath = "";

        /// <summary>
        /// Set only after every table has parsed, so a load that throws is retried on the next
        /// ConvertToHTML.
        /// </summary>
        static bool tagDataLoaded = false;
        public static void CreateTheTagDict()
        {
            if (tagDataLoaded)   return;

            replaceTag = MakeReplaceDictFromFile(REPLACE_TAG_DATA, REPLACE_TAG_SEPARATOR);
            
            // Lines are split on both the platform newline and a bare LF, dropping empty lines.
            // Style lines need at least three fields (key, prefix, suffix), special lines four and
            // table lines eleven, or indexing throws IndexOutOfRangeException. A repeated key
            // keeps the later line.
            string[] dataLines = STYLE_TAG_DATA.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach(string line in dataLines)
            {
                string[] lineData = line.Split(new char[]{ STYLE_TAG_SEPARATOR[0]} ); //tag and styletag
                string[] eleData = new string[] { lineData[1].Trim(), lineData[2].Trim() };
                styleTag[lineData[0].Trim()] = eleData;
            }

            string[] specialDataLines = SPECIAL_TAG_DATA.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in specialDataLines)
            {
                string[] lineData = line.Split(new char[] { SPECIAL_TAG_SEPARATOR[0] }); //tag and styletag
                string[] eleData = new string[] { lineData[1].Trim(), lineData[2].Trim(), lineData[3].Trim() };
                specialTag[lineData[0].Trim()] = eleData;
            }

            string[] tableDataLines = TABLE_TAG_DATA.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in tableDataLines)
            {
                string[] lineData = line.Split(new char[] { TABLE_TAG_SEPARATOR[0] }); //tag and styletag
                // Index 0 is the block's end indicator, 1 and 2 the row start and end markers, 3
                // the cell separator (first character used), 4 and 7 the table's opening and
                // closing HTML, 5 and 8 a row's, and 6 and 9 a cell's; the key itself opens the
                // block.
                string[] eleData = new string[] { lineData[1].Trim(), lineData[2].Trim(), lineData[3].Trim() , lineData[4].Trim()
                , lineData[5].Trim(), lineData[6].Trim(), lineData[7].Trim(), lineData[8].Trim(), lineData[9].Trim(), lineData[10].Trim()};
                tableTag[lineData[0].Trim()] = eleData;
            }

            tagDataLoaded = true;
        }

        /// <summary>
        /// Keeps only the first two fields: the key is trimmed, and the value loses only leading
        /// whitespace, since TrimStart with no characters trims whitespace. A line without the
        /// separator throws IndexOutOfRangeException.
        /// </summary>
        public static Dictionary<string, string> MakeReplaceDictFromFile(string fileData, string sep)
        {
            Dictionary<string, string> resultDict = new Dictionary<string, string>();
            string[] lineData = fileData.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lineData)
            {
                string[] wordData = line.Split(new char[]{ sep[0]});
                resultDict[wordData[0].Trim()] = wordData[1].TrimStart(new char[] { }); //remove space before
            }
            return resultDict;
        }

        public static string ConvertToHTML(string str, string fontFamily = "cambria", int fontSize = 12, string tag = "div")
        {
            if (!tagDataLoaded)  CreateTheTagDict();

            return AddTableTag(AddSpecialTag(AddStyleTag(AddReplaceTag(str))));
        }

        public static string AddReplaceTag(string str)
        {
            string result = (str.Clone()).ToString();
            // Each rule replaces across the whole string in key order, so a later key can match
            // text inserted by an earlier replacement.
            foreach (string key in replaceTag.Keys.ToArray())
            {
                result = result.Replace(key, replaceTag[key]);
            }
            
            return result;
        }

        /// <summary>
        /// The key serves as both opening and closing delimiter. Occurrences pair up in order,
        /// first with second and third with fourth, and each pair with its content becomes prefix +
        /// content + suffix, while an unpaired last delimiter stays in place. With key '**', prefix
        /// '&lt;b&gt;' and suffix '&lt;/b&gt;', 'a **x** b' becomes 'a &lt;b&gt;x&lt;/b&gt; b'.
        /// </summary>
        public static string AddStyleTag(string str)
        {
            string result = (str.Clone()).ToString();
            foreach (string key in styleTag.Keys.ToArray())
            {
                string[] eleData = styleTag[key];
                bool isContinue = true;
                int indicator = 0;
                int startingPoint = 0;
                int tempStart = 0;
                int tempEnd = 0;
                int tagLength = key.Length;
                while (isContinue)
                {
                    int searchResult = result.IndexOf(key, startingPoint);
                    if (searchResult < 0)   break;

                    //Find start tag
                    if (indicator == 0)
                    {
                        tempStart = searchResult + tagLength;
                        startingPoint = tempStart;
                    }
                    else
                    {
                        tempEnd = searchResult - 1;

                        //extract content of the tag
                        int middleLength = tempEnd - tempStart + 1;
                        string middle = "";
                        // Empty content drops both delimiters and inserts nothing, so '****'
                        // becomes an empty string.
                        if (middleLength > 0)
                        {
                            if (eleData[0].IndexOf(curOutputPath) < 0)
                            {
                                middle = eleData[0] + result.Substring(startingPoint, middleLength) + eleData[1];
                            } else  middle = eleData[0] + curOutputPath + result.Substring(startingPoint, middleLength) + eleData[1];
                        }

                        //Avoid the first character in the string to be the END INDICATOR
                        //i.e. -> *c* -> AddStyleTag(*c) returns *<c*>
                        int beginLength = tempStart - tagLength;
                        string beginning = "";
                        if (beginLength > 0)
                        {
                            beginning = result.Substring(0, beginLength);
                        }

                        int endLength = result.Length - (tempEnd + tagLength +1);
                        string end = "";
                        if (endLength > 0)
                        {
                            end = result.Substring(tempEnd + tagLength +1, endLength);
                        }

                        result = beginning + middle + end;

                        // Searching resumes from the old closing position in the rewritten string.
                        startingPoint = searchResult ;
                    }
                    indicator++;

                    //Toggle between start tag and end tag
                    indicator %= 2;

                    if (startingPoint >= result.Length)   break;
                }
            }

            return result;
        }

        /// <summary>
        /// Each rule matches the key, the shortest run of text, then its end indicator, and
        /// replaces the whole match with the first HTML part, the content and the second part,
        /// repeating until no match is left. With key '_{', end '}' and parts '&lt;sub&gt;' and
        /// '&lt;/sub&gt;', 'x_{2}' becomes 'x&lt;sub&gt;2&lt;/sub&gt;'. Because string.Replace is
        /// used, identical occurrences elsewhere change in the same pass.
        /// </summary>
        public static string AddSpecialTag(string str)
        {
            string result = (str.Clone()).ToString();
            foreach (string key in specialTag.Keys.ToArray())
            {
                bool continued = true;
                int keyLen = key.Length;
                // The pattern is the key, then the content, then the end indicator, all escaped for
                // the regex.
                string tempKey = key.Substring(0, keyLen - 1).Replace("*","\\*"); 

                string first = specialTag[key][1];
                string second = specialTag[key][2];

                while (continued)
                {
                    continued = false;
                    Match found = Regex.Match(str, Regex.Escape(key) + match + Regex.Escape(specialTag[key][0]));
                    if (found.Success)
                    {
                        continued = true;
                        
                        string foundStr = found.Value;
                        int foundLen = foundStr.Length;

                        string middle = found.Groups[1].Value;
                        str = str.Replace(foundStr, first + middle + second);
                    }
                }
                result = str;
            }
            return result;
        }

        /// <summary>
        /// Runs the table conversion once per table rule; RecurseTableTag also calls back here for
        /// nested blocks.
        /// </summary>
        public static string AddTableTag(string str)
        {
            string result = (str.Clone()).ToString();
            foreach (string key in tableTag.Keys.ToArray())
            {
                result = RecurseTableTag(result, key);
            }
            return result;
        }

        /// <summary>
        /// Finds the first start tag and the first end indicator after it, and returns the text as
        /// it stands when either is missing.
        /// </summary>
        private static string RecurseTableTag(string str, string tag)
        {
            string[] tagKeys = tableTag.Keys.ToArray();
            string result = (str.Clone()).ToString();
            string endTag = tableTag[tag][0];

            int tagLength = tag.Length;
            int endTagLength = endTag.Length;
            bool isContinue = true;

            while (isContinue)
            {
                int firstStrLen = result.Length;
                int firstStrIndex = result.IndexOf(tag, 0);
                if (firstStrIndex < 0)  return result;
                int nextStartIndex = result.IndexOf(endTag, firstStrIndex);
                if (nextStartIndex < 0)   return result;

                //detect nested tag
                int nestedIndex = -1;
                if (firstStrIndex + tagLength < firstStrLen) //no error if this condition
                {
                    foreach (string otherTag in tagKeys)
                    {
                        int tempIndex = result.IndexOf(tag, firstStrIndex + tagLength);
                        if (tempIndex >= 0 && nestedIndex < 0) nestedIndex = tempIndex;
                        else if (tempIndex >= 0 && nestedIndex >= 0)
                        {
                            //find the nearest nested index
                            if (tempIndex < nestedIndex) nestedIndex = tempIndex;
                        }
                    }
                }

                // If the same start tag reappears before that end indicator, the text after the
                // outer start tag is converted first, so the inner block becomes HTML and the
                // outer one pairs with a later end indicator on a following pass.
                if ((nestedIndex > 0) && (nestedIndex < nextStartIndex))
                {
                    string str1 = result.Substring(0, firstStrIndex + tagLength); //Both these two components are 
                                                                                  //used later after the RecurseTableTag            
                    string str2 = result.Substring(firstStrIndex + tagLength);
                    result = str1 + AddTableTag(str2);
                }
                //end of nested tag detection
                else
                {
                    // Otherwise the span from the start tag through the end indicator, markers
                    // included, is replaced by HTML built from the text between them.
                    int lengthBeforeNewlineCheck = nextStartIndex - (firstStrIndex + tagLength);
                    string middle = result.Substring(firstStrIndex + tagLength, lengthBeforeNewlineCheck);

                    string beginning = "";
                    string end = "";
                    if (firstStrIndex > 0)
                    {
                        beginning = result.Substring(0, firstStrIndex);
                    }
                    if (firstStrLen - (nextStartIndex + endTagLength) > 0)
                    {
                        end = result.Substring(nextStartIndex + endTagLength,
                        firstStrLen - (nextStartIndex + endTagLength));
                    }

                    result = beginning + StarterStructureToHTML(middle, tag) + end;
                }
            }//End While
            return RecurseTableTag(result, tag);
        }

        /// <summary>
        /// Reads rows bounded by the row start and end markers, splits each row on the cell
        /// separator and emits table open, then each row as row open + cells + row close, then
        /// table close. Text outside row markers is dropped, and a block with no non-empty row
        /// returns an empty string, so the whole block disappears. With markers '[' and ']' and
        /// separator '|', '[a|b][c]' gives two rows holding a, b and c.
        /// </summary>
        private static string StarterStructureToHTML(string str, string tag)
        {
            string startStr = "";
            string[] tData = tableTag[tag];
            int startTagLength = tData[1].Length;
            int endTagLength = tData[2].Length;

            startStr += tData[4]; //Starting indicator

            bool isContinue = true;
            int searchFrom = 0;

            int addContent = 0;
            while (isContinue)
            {
                int firstIndex = str.IndexOf(tData[1], searchFrom);
                int secondIndex = 0;
                if (firstIndex < 0)  {isContinue = false; break;}
                else
                {
                    secondIndex = str.IndexOf(tData[2], firstIndex + startTagLength);
                    if (secondIndex < 0)  {isContinue = false; break;}

                    // An empty row is skipped past its end marker.
                    if (firstIndex == secondIndex - startTagLength) //Empty cell: [s][e]
                    {
                        searchFrom = secondIndex + endTagLength;
                    }
                    else //Not empty cell: [s]...[e]
                    {
                        int valueCell = secondIndex- (firstIndex + startTagLength);
                        if (valueCell >= 1) //exist at least 1 space between <d> and </d>, i.e. [s] [e]
                        {
                            string[] data = str.Substring(firstIndex + startTagLength, valueCell).Split(new char[]{ tData[3][0] });
                            
                            if (data.Count() > 0)
                            {
                                startStr += tData[5]; //start ele canvas

                                foreach (string subStr in data)
                                {
                                    // Cells are not trimmed, so spaces around separators reach the
                                    // HTML.
                                    startStr += tData[6] + subStr + tData[9]; //element indicator                             
                                }

                                startStr += tData[8]; //end ele canvas

                                addContent += 1;
                                searchFrom = secondIndex + endTagLength;
                            }
                        }
                    }
                }
            }

            if (addContent == 0)
                startStr = "";
            else
                startStr += tData[7]; //Ending indicator

            return startStr;
        }
    }   
}
