/*
 * Keeps a set of XML report documents keyed by short codes, loads one at a time from files under
 * BasePath, and answers ranked, paged queries and per-record edits against it. The constructor
 * fills the static code-to-file map and stores the key used for sorting and value lookups. It then
 * loads every report once to collect each report's distinct item names into ColumnValues.
 * LoadReport sets CurrentDocument and CurrentCode, and the query and save-all methods call it. The
 * attribute getters, UpdateRecord, HasLongEntry, BuildReportText and SaveReport then work on
 * whichever report was loaded last. SortAttribute, CurrentKey, MaxRows and the file map are
 * static, so all instances share them and each construction overwrites the first three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using App.Controls;
using Dialogs;

namespace App.Navigation
{
    class ReportCatalog
    {
        /// <summary>
        /// These four codes are the same calls used as keys in reportFiles. LoadColumnValues loads
        /// them in this order, so after construction CurrentDocument holds the report for the last
        /// one.
        /// </summary>
        public static string[] ReportCodes = new string[]
        { StringTable.wkl(), StringTable.wkn(), StringTable.wkp(), StringTable.wkr()};

        public const string JambStatName = "JAMBSTAT";
        /// <summary>
        /// Static code-to-file-name map shared by all instances and filled once by the first
        /// constructor. LoadReport, SaveAllReports and SaveReport look paths up here, so an unknown
        /// code throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, string> reportFiles;
        public const string SchoolSummaries = "schs";
        public const string Schools = "sch";
        public const string Totals = "tot";
        public const string CaseStudies = "cs";
        public const string AllCaseStudies = "acs";
        public const string NoCount = "no";
        public const string SampleSize = "n";
        public const string ClassOne = "c1";
        public const string ClassTwo = "c2";
        public const string ClassThree = "c3";
        public const string ClassFour = "c4";
        public const string TestValue = "t";
        public const string MinValue = "min";
        public const string MaxValue = "max";
        public const string MeanValue = "mean";
        public const string MedianValue = "median";
        public const string Score20 = "s20";
        public const string Score50 = "s50";
        public const string Score100 = "s100";
        public const string Ratio = "r";
        public const string Css = "css";
        public const string Owner = "own";
        public const string DirectRate = "dr";
        public const string UrgentRate = "ur";
        public const string UsRate = "us";
        public const string DayCare = "dc";
        public const string UnderCare = "uc";
        public const string AbsenceCount = "ab";
        public const string EmployedCount = "em";
        public const string PhoneNumber = "pn";
        public const string StatusCode = "st";
        public const string WorkStatus = "ws";
        public const string CareAttribute = "ca";
        public const string Outcome = "or";
        public const string SpecialRequest = "sreq";
        public const string Comments = "coms";
        public const string Mutations = "muts";
        public const string Facility = "fac";
        public const string PassStatus = "pas";
        /// <summary>
        /// Static, so a new instance replaces the sort attribute seen by every other instance; the
        /// constructor sets it to the same key as CurrentKey.
        /// </summary>
        public static string SortAttribute = StringTable.wgd();
        public static string CurrentKey = StringTable.GetString3();
        /// <summary>
        /// Page size used by GetSortedRows and GetFilteredRows, also static and overwritten by each
        /// constructor.
        /// </summary>
        public static int MaxRows = 20;
        public const string Separator = "|";
        public const string AllFilter = "All";
        /// <summary>
        /// Root of the report loaded most recently by LoadReport. The getters, UpdateRecord,
        /// HasLongEntry, BuildReportText and SaveReport all read or write this element.
        /// </summary>
        public XElement CurrentDocument;
        public string BasePath = StringTable.GetString3();
        /// <summary>
        /// Maps each report code to its distinct item names, sorted without regard to case;
        /// replaced as a whole by LoadColumnValues.
        /// </summary>
        public Dictionary<string, string[]> ColumnValues = new Dictionary<string, string[]>();
        public string CurrentCode = StringTable.GetString3();

        /// <summary>
        /// Order matters here: the file map must exist before LoadColumnValues, which calls
        /// LoadReport for each code. The key becomes both the value attribute and the sort
        /// attribute.
        /// </summary>
        public ReportCatalog(string key, int maxRows, string basePath)
        {
            InitializeReportFiles();
            CurrentKey = key;
            MaxRows = maxRows;
            SortAttribute = key;
            BasePath = basePath;
            LoadColumnValues();
        }
        private void InitializeReportFiles()
        {
            // The map is static, so later constructions keep the entries built by the first and
            // skip the Add calls below, which would throw on duplicate keys.
            if (reportFiles != null)
                return;
            reportFiles = new Dictionary<string, string>();
            reportFiles.Add(StringTable.wkl(), StringTable.wkm());
            reportFiles.Add(StringTable.wkn(), StringTable.wko());
            reportFiles.Add(StringTable.wkp(), StringTable.wkq());
            reportFiles.Add(StringTable.wkr(), StringTable.wks());
        }
        public XElement LoadReport(string code)
        {
            // The path is BasePath joined with the file name mapped to code, and the text
            // Hasher.eoi returns for it is parsed below.
            string content = Hasher.eoi(StringHelpers.CombinePaths(new string[] { BasePath, reportFiles[code] }), StringTable.GetString3(), null);
            XDocument document;
            try
            {
                // If this parse throws for any reason, the text is parsed again after
                // StripInvalidXmlChars; a failure on that second parse reaches the caller.
                document = XDocument.Parse(content);
            }
            catch
            {
                document = XDocument.Parse(StringHelpers.StripInvalidXmlChars(content));
            }
            var root = document.Root;
            // Each call replaces the shared current document and code, including loads done inside
            // the query methods, so later getters and SaveReport act on this report.
            CurrentDocument = root;
            CurrentCode = code;
            return root;
        }
        private void LoadColumnValues()
        {
            var codeMaps = new Dictionary<string, Dictionary<string, string>>();
            string groupElement = StringTable.wkd();
            string nameAttribute = StringTable.szd();
            string valueAttribute = StringTable.wkt();
            ColumnValues = new Dictionary<string, string[]>();
            foreach (string code in ReportCodes)
            {
                var root = LoadReport(code);
                // Item names come only from the items under this summary element; a report without
                // it leaves summary null and the loop below throws.
                var summary = root.Element(StringTable.wku());
                List<string> names = new List<string>();
                int itemCount = 0;
                foreach (var item in summary.Elements(StringTable.whr()))
                {
                    var name = item.Attribute(StringTable.szd()).Value;
                    // Duplicates are dropped, so items named "beta", "Alpha", "beta" yield two
                    // names.
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }
                    itemCount++;
                }
                // The comparison uses lowercased copies, so the example sorts to "Alpha", "beta"
                // regardless of letter case.
                names.Sort(delegate (string first, string second)
                {
                    return first.ToLower().CompareTo(second.ToLower());
                });
                // Add throws ArgumentException if a code appears twice in ReportCodes.
                ColumnValues.Add(code, names.ToArray());
                var map = new Dictionary<string, string>();
                var groups = root.Elements(groupElement);
                {
                    int groupCount = groups.Count();
                    for (int index = 0; index < groupCount; index++)
                    {
                        var group = groups.ElementAt(index);
                        map.Add(group.Attribute(nameAttribute).Value, group.Attribute(valueAttribute).Value);
                    }
                }
                codeMaps.Add(code, map);
            }
        }
        /// <summary>
        /// Ranks the report's groups by the integer in SortAttribute, highest first, and returns
        /// one page of at most MaxRows rows starting at sorted position start. The page can be
        /// narrowed to one group name.
        /// </summary>
        public Dictionary<string, object> GetSortedRows(string code, string groupName, int start = 0)
        {
            var root = LoadReport(code);
            IEnumerable<XElement> rows = new List<XElement>();
            string groupElement = StringTable.wkd();
            string totalElement = StringTable.wkv();
            string nameAttribute = StringTable.szd();
            string valueAttribute = SortAttribute;
            // int.Parse throws if any group lacks the attribute or holds a non-integer. Ties keep
            // document order because OrderByDescending is a stable sort.
            rows = root.Elements(groupElement).OrderByDescending(row => int.Parse(row.Attribute(valueAttribute).Value));
            int rowCount = rows.Count();
            List<string> names = new List<string>();
            List<int> values = new List<int>();
            List<int> ranks = new List<int>();
            int taken = 0;
            for (int index = 0; index < rowCount; index++)
            {
                // Position is checked before the name filter, so start counts positions in the
                // full ranking. Example: 50 groups, start 20, MaxRows 20 and no filter take
                // positions 20 to 39.
                if (index >= start && taken < MaxRows)
                {
                    if (groupName.Equals(StringTable.vew()) || rows.ElementAt(index).Attribute(nameAttribute).Value.Equals(groupName))
                    {
                        var row = rows.ElementAt(index);
                        names.Add(row.Attribute(nameAttribute).Value);
                        values.Add(int.Parse(row.Attribute(valueAttribute).Value));
                        // Rank is the one-based position in the full ranking, so a filtered row
                        // keeps its overall rank and the example page gets ranks 21 to 40.
                        ranks.Add(index + 1);
                        taken++;
                    }
                }
            }
            // These labels differ from the ones GetFilteredRows returns under the same keys.
            string firstLabel = StringTable.vuf();
            string secondLabel = StringTable.wkw();
            string thirdLabel = StringTable.wkx();
            // The row count covers all groups, not the page or the filter. The ordered sequence
            // itself is also returned, so callers can read past the page.
            var result = new Dictionary<string, object>
            { {StringTable.GetString9(),names },
            { StringTable.wky(),values },
            { StringTable.srw(),ranks },
            { StringTable.GetString134(),firstLabel},
            { StringTable.GetString137(),secondLabel},
            { StringTable.GetString131(),thirdLabel},
            { StringTable.wkz(),rowCount},{StringTable.stq(), rows }
        };
            var totalRow = root.Element(totalElement);
            // The total comes from the same attribute on the total element; a report without that
            // element throws here.
            result.Add(StringTable.wla(), int.Parse(totalRow.Attribute(valueAttribute).Value));
            result.Add(StringTable.wlb(), start);
            // Last position on the page: the example gives 20 + 20 - 1 = 39, and a page with no
            // rows gives start - 1.
            result.Add(StringTable.wlc(), (start + taken) - 1);
            return result;
        }
        /// <summary>
        /// Returns one page of items ranked by SortAttribute but takes each item's value from
        /// CurrentKey. It picks one of three cases by whether the group and item names equal
        /// StringTable.vew().
        /// </summary>
        public Dictionary<string, object> GetFilteredRows(string code, string groupName, string itemName, int start = 0)
        {
            var root = LoadReport(code);
            string groupElement = StringTable.wkd();
            string totalElement = StringTable.wkv();
            string nameAttribute = StringTable.szd();
            string valueAttribute = CurrentKey;
            string itemElement = StringTable.whr();
            string summaryElement = StringTable.wku();
            List<string> names = new List<string>();
            List<int> values = new List<int>();
            List<int> ranks = new List<int>();
            int sum = 0;
            int rowCount = 0;
            int taken = 0;
            var result = new Dictionary<string, object>();
            string lowerItemName = itemName.ToLower();
            // Case one covers any group with one item name. Every group is searched for items
            // whose name matches without regard to case, so one item name can match once per
            // group.
            if (groupName.Equals(StringTable.vew()) && !itemName.Equals(StringTable.vew()))
            {
                List<Dictionary<string, object>> matches = new List<Dictionary<string, object>>();
                foreach (XElement group in root.Elements(groupElement))
                {
                    foreach (XElement item in group.Elements(itemElement))
                    {
                        if (item.Attribute(nameAttribute).Value.ToLower().Equals(lowerItemName))
                        {
                            var match = new Dictionary<string, object>();
                            match.Add(StringTable.wkd(), group.Attribute(nameAttribute).Value);
                            match.Add(StringTable.whr(), item);
                            matches.Add(match);
                        }
                    }
                }
                // CompareRowsDescending orders the matches by SortAttribute, highest first.
                // List.Sort is not stable, so tied matches may come out in a different order
                // between calls.
                matches.Sort(CompareRowsDescending);
                rowCount = matches.Count();
                for (int index = 0; index < rowCount; index++)
                {
                    if (index >= start && taken < MaxRows)
                    {
                        var match = matches.ElementAt(index);
                        var item = (XElement)match[itemElement];
                        // Each label joins the item name and its group name with
                        // StringTable.wld(), which tells apart same-named items from different
                        // groups.
                        names.Add(item.Attribute(nameAttribute).Value + StringTable.wld() + match[groupElement]?.ToString());
                        int value = Convert.ToInt32(item.Attribute(valueAttribute).Value);
                        values.Add(value);
                        ranks.Add(index + 1);
                        // The sum covers only the rows on this page, not every match.
                        sum += value;
                        taken++;
                    }
                }
                result.Add(StringTable.stq(), matches);
            }
            else
            {
                IEnumerable<XElement> rows = new List<XElement>();
                XElement parent;
                if (groupName.Equals(StringTable.vew()) && itemName.Equals(StringTable.vew()))
                {
                    // Case two: both names equal the filter value, so the items of the summary
                    // element are ranked.
                    parent = root.Element(summaryElement);
                }
                else
                {
                    // Case three ranks the items of the first group whose name matches exactly; if
                    // no group matches, ElementAt(0) throws ArgumentOutOfRangeException.
                    parent = root.Elements(groupElement).Where(element => element.Attribute(nameAttribute).Value.Equals(groupName)).ElementAt(0);
                }
                // Sorting uses SortAttribute while values below come from CurrentKey. Both hold
                // the same key after construction, but they are separate static fields.
                rows = parent.Elements(itemElement).OrderByDescending(element => int.Parse(element.Attribute(SortAttribute).Value));
                rowCount = rows.Count();
                for (int index = 0; index < rowCount; index++)
                {
                    XElement row = rows.ElementAt(index);
                    if (index >= start && taken < MaxRows)
                    {
                        // As in GetSortedRows, the page window is applied before the item filter.
                        // rowCount counts every item of the parent, matched or not.
                        if (itemName.Equals(StringTable.vew()) || row.Attribute(nameAttribute).Value.ToLower().Equals(lowerItemName))
                        {
                            names.Add(row.Attribute(nameAttribute).Value);
                            int value = int.Parse(row.Attribute(valueAttribute).Value);
                            values.Add(value);
                            ranks.Add(index + 1);
                            sum += value;
                            taken++;
                        }
                    }
                }
                result.Add(StringTable.stq(), rows);
            }
            string firstLabel = StringTable.wle();
            string secondLabel = StringTable.wkw();
            string thirdLabel = StringTable.wlf();
            result.Add(StringTable.GetString9(), names);
            result.Add(StringTable.wky(), values);
            result.Add(StringTable.srw(), ranks);
            result.Add(StringTable.GetString134(), firstLabel);
            result.Add(StringTable.GetString137(), secondLabel);
            result.Add(StringTable.GetString131(), thirdLabel);
            result.Add(StringTable.wlg(), rowCount);
            result.Add(StringTable.wlh(), sum);
            var totalRow = root.Element(totalElement);
            // Convert.ToInt32 reads the total element's CurrentKey attribute, the same attribute
            // the page values came from.
            result.Add(StringTable.wla(), Convert.ToInt32(totalRow.Attribute(valueAttribute).Value));
            result.Add(StringTable.wlb(), start);
            result.Add(StringTable.wlc(), (start + taken) - 1);
            return result;
        }
        public void NoOpUpdate(string code, string groupName, string itemName)
        {
        }
        /// <summary>
        /// Brings every report file to the shape the getters and BuildReportText expect, then
        /// writes each file back. Missing group attributes are added as empty attributes, and
        /// missing item children as empty elements.
        /// </summary>
        public void SaveAllReports()
        {
            string groupElement = StringTable.wkd();
            // Each code is loaded in turn through LoadReport, so CurrentDocument ends as the last
            // report processed.
            foreach (string code in reportFiles.Keys.ToArray())
            {
                var root = LoadReport(code);
                foreach (var group in root.Elements(groupElement))
                {
                    string groupName = group.Attribute(StringTable.szd()).Value;
                    if (group.Attribute(StringTable.wjw()) == null)
                    {
                        XAttribute nameAttribute = new XAttribute(StringTable.wjw(), StringTable.GetString3());
                        group.Add(nameAttribute);
                    }
                    // These four attributes are added together only when the wkb() attribute is
                    // absent; a group that already has it gets none of the other three from this
                    // block.
                    if (group.Attribute(StringTable.wkb()) == null)
                    {
                        var siteAttribute = new XAttribute(StringTable.wkb(), StringTable.GetString3());
                        var codeAttribute = new XAttribute(StringTable.wjz(), StringTable.GetString3());
                        var typeAttribute = new XAttribute(StringTable.wjx(), StringTable.GetString3());
                        var regionAttribute = new XAttribute(StringTable.wjy(), StringTable.GetString3());
                        group.Add(siteAttribute, codeAttribute, typeAttribute, regionAttribute);
                    }
                    if (group.Attribute(StringTable.wka()) == null)
                    {
                        XAttribute groupAttribute = new XAttribute(StringTable.wka(), StringTable.GetString3());
                        group.Add(groupAttribute);
                    }
                    foreach (var item in group.Elements(StringTable.whr()))
                    {
                        // Whether the whm() element exists alone decides whether all five empty
                        // children are added to an item.
                        if (item.Element(StringTable.whm()) == null)
                        {
                            var firstDetail = new XElement(StringTable.whm(), StringTable.GetString3());
                            var secondDetail = new XElement(StringTable.whn(), StringTable.GetString3());
                            var thirdDetail = new XElement(StringTable.tjg(), StringTable.GetString3());
                            var firstEntries = new XElement(StringTable.whp(), StringTable.GetString3());
                            var secondEntries = new XElement(StringTable.whq(), StringTable.GetString3());
                            item.Add(firstDetail, secondDetail, thirdDetail, firstEntries, secondEntries);
                        }
                    }
                }
                string fileName = StringHelpers.CombinePaths(new string[] { BasePath, reportFiles[code] });
                // The file is written to reportFiles[code] with BasePath joined in front.
                root.Save(fileName);
            }
        }

        /// <summary>
        /// Each getter reads from CurrentDocument the first group whose name attribute equals
        /// groupName exactly. No match throws ArgumentOutOfRangeException, and a missing attribute
        /// throws NullReferenceException; SaveAllReports adds the attributes beforehand.
        /// </summary>
        public string GetNameValue(string groupName)
        {
            var group = CurrentDocument.Elements(StringTable.wkd()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(groupName)).ElementAt(0);
            return group.Attribute(StringTable.wjw()).Value;
        }
        public string GetCodeValue(string groupName)
        {
            var group = CurrentDocument.Elements(StringTable.wkd()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(groupName)).ElementAt(0);
            return group.Attribute(StringTable.wjz()).Value;
        }
        public string GetGroupValue(string groupName)
        {
            var group = CurrentDocument.Elements(StringTable.wkd()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(groupName)).ElementAt(0);
            return group.Attribute(StringTable.wka()).Value;
        }
        public string GetTypeValue(string groupName)
        {
            var group = CurrentDocument.Elements(StringTable.wkd()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(groupName)).ElementAt(0);
            return group.Attribute(StringTable.wjx()).Value;
        }
        public string GetRegionValue(string groupName)
        {
            var group = CurrentDocument.Elements(StringTable.wkd()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(groupName)).ElementAt(0);
            return group.Attribute(StringTable.wjy()).Value;
        }
        /// <summary>
        /// Same lookup as GetNameValue; this site attribute is the one BuildReportText shows in
        /// upper case.
        /// </summary>
        public string GetSiteValue(string groupName)
        {
            var group = CurrentDocument.Elements(StringTable.wkd()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(groupName)).ElementAt(0);
            return group.Attribute(StringTable.wkb()).Value;
        }
        /// <summary>
        /// Edits the current report and writes it straight to its file. Every group holding an item
        /// named itemName has that first item's three detail elements set. Only in the group named
        /// groupName are the two entry elements and the six group attributes updated.
        /// </summary>
        public void UpdateRecord(string groupName, string itemName, string siteValue, string nameValue, string codeValue, string groupValue, string typeValue, string regionValue, string firstDetail, string secondDetail, string thirdDetail, string firstEntries, string secondEntries)
        {
            foreach (XElement group in CurrentDocument.Elements(StringTable.wkd()))
            {
                // Item names match exactly here, unlike the case-insensitive match in
                // GetFilteredRows; groups without the item are skipped.
                var items = group.Elements(StringTable.whr()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(itemName));
                if (items.Count() > 0)
                {
                    var item = items.ElementAt(0);
                    // SetElementValue creates a missing child and removes it when the value is
                    // null. Passing null therefore deletes an element that HasLongEntry and
                    // BuildReportText later read.
                    item.SetElementValue(StringTable.whm(), firstDetail);
                    item.SetElementValue(StringTable.whn(), secondDetail);
                    item.SetElementValue(StringTable.tjg(), thirdDetail);
                    if (group.Attribute(StringTable.szd()).Value.Equals(groupName))
                    {
                        item.SetElementValue(StringTable.whp(), firstEntries);
                        item.SetElementValue(StringTable.whq(), secondEntries);
                        group.SetAttributeValue(StringTable.wkb(), siteValue);
                        group.SetAttributeValue(StringTable.wjw(), nameValue);
                        group.SetAttributeValue(StringTable.wjz(), codeValue);
                        group.SetAttributeValue(StringTable.wka(), groupValue);
                        group.SetAttributeValue(StringTable.wjx(), typeValue);
                        group.SetAttributeValue(StringTable.wjy(), regionValue);
                    }
                }
            }
            // Saves to the file of CurrentCode, so the report edited must be the one loaded last.
            SaveReport();
        }
        public bool HasLongEntry(string groupName, string itemName)
        {
            var item = CurrentDocument.Elements(StringTable.wkd()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(groupName)).ElementAt(0).Elements(StringTable.whr()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(itemName)).ElementAt(0);
            // True when the five trimmed child texts joined together exceed five characters. For
            // example, "ab", "", "cd", "", "ef" give 6 and true, while three one-letter fields
            // give 3 and false.
            return (item.Element(StringTable.whm()).Value.Trim() + item.Element(StringTable.whn()).Value.Trim() + item.Element(StringTable.tjg()).Value.Trim() + item.Element(StringTable.whp()).Value.Trim() + item.Element(StringTable.whq()).Value.Trim()).Length > 5;
        }
        /// <summary>
        /// Builds formatted text for one item of the current report from the group's attributes and
        /// the item's five child elements, using format strings from StringTable. Sections whose
        /// text is too short are left out.
        /// </summary>
        public string BuildReportText(string groupName, string itemName)
        {
            var group = CurrentDocument.Elements(StringTable.wkd()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(groupName)).ElementAt(0);
            var item = group.Elements(StringTable.whr()).Where(element => element.Attribute(StringTable.szd()).Value.Equals(itemName)).ElementAt(0);
            string nameValue = group.Attribute(StringTable.wjw()).Value;
            string typeValue = group.Attribute(StringTable.wjx()).Value;
            string regionValue = group.Attribute(StringTable.wjy()).Value;
            string codeValue = group.Attribute(StringTable.wjz()).Value;
            string groupValue = group.Attribute(StringTable.wka()).Value;
            string siteValue = group.Attribute(StringTable.wkb()).Value.ToUpper();
            string firstDetail = item.Element(StringTable.whm()).Value.Trim();
            string secondDetail = item.Element(StringTable.whn()).Value.Trim();
            // thirdDetail carries the StringTable.who() prefix, so its length test below also
            // counts that prefix.
            string thirdDetail = StringTable.who() + item.Element(StringTable.tjg()).Value.Trim();
            string firstEntries = item.Element(StringTable.whp()).Value.Trim();
            string secondEntries = item.Element(StringTable.whq()).Value.Trim();
            string dataFolder = AppState.DataFolderPath;
            string listClose = StringTable.wid();
            // Entries are split on the StringTable.GetString155() separator with empty pieces
            // dropped, and each piece is wrapped by the wie() format. The first list keeps
            // whitespace-only pieces, while the second skips them.
            string[] firstParts = firstEntries.Split(new string[] { StringTable.GetString155() }, StringSplitOptions.RemoveEmptyEntries);
            string firstList = StringTable.GetString3();
            foreach (string part in firstParts)
            {
                firstList += string.Format(StringTable.wie(), part);
            }
            firstList = string.Format(StringTable.wif(), firstList, listClose);
            string[] secondParts = secondEntries.Split(new string[] { StringTable.GetString155() }, StringSplitOptions.RemoveEmptyEntries);
            string secondList = StringTable.GetString3();
            foreach (string part in secondParts)
            {
                if (part.Trim().Length != 0)
                {
                    secondList += string.Format(StringTable.wie(), part);
                }
            }
            secondList = string.Format(StringTable.wif(), secondList, listClose);
            string linkOpen = StringTable.wig();
            string linkClose = StringTable.wih();
            string sectionClass = StringTable.wii();
            string header = string.Format(StringTable.wij(), itemName, groupName) + StringTable.wik();
            // Each link path joins the data folder, a shared StringTable.win() segment and a
            // segment specific to the field.
            string nameLink = string.Format(StringTable.wim(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.win(), StringTable.wio() }), linkOpen, nameValue, linkClose);
            string codeLink = string.Format(StringTable.wip(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.win(), StringTable.wiq() }), linkOpen, codeValue, linkClose);
            string typeLink = string.Format(StringTable.wir(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.win(), StringTable.wis() }), linkOpen, typeValue, linkClose);
            string regionLink = string.Format(StringTable.wit(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.win(), StringTable.wiu() }), linkOpen, regionValue, linkClose);
            string groupLink = string.Format(StringTable.wir(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.win(), StringTable.wiv() }), linkOpen, groupValue, linkClose);
            string links = StringTable.GetString3();
            // A link is kept only when its value has at least two characters, so "A" is left out
            // and "AB" is kept.
            if (nameValue.Length > 1)
            {
                links += nameLink;
            }
            if (codeValue.Length > 1)
            {
                links += codeLink;
            }
            if (typeValue.Length > 1)
            {
                links += typeLink;
            }
            if (groupValue.Length > 1)
            {
                links += groupLink;
            }
            if (regionValue.Length > 1)
            {
                links += regionLink;
            }
            string linksSection = string.Format(StringTable.wiw(), sectionClass, links);
            string thirdSection = string.Format(StringTable.wix(), sectionClass, thirdDetail);
            string secondSection = string.Format(StringTable.wiy(), sectionClass, secondDetail);
            string secondListSection = string.Format(StringTable.wiz(), sectionClass, siteValue, secondList);
            string firstSection = string.Format(StringTable.wja(), sectionClass, firstDetail);
            string firstListSection = string.Format(StringTable.wjb(), sectionClass, siteValue, firstList);
            // After the header, sections follow in a fixed order: third detail, second detail,
            // second list, first detail, first list, links.
            string text = header;
            if (thirdDetail.Length > 1)
            {
                text += thirdSection;
            }
            if (secondDetail.Length > 1)
            {
                text += secondSection;
            }
            // The list sections depend on the entry text before splitting, not on how many pieces
            // the lists received.
            if (secondEntries.Length > 1)
            {
                text += secondListSection;
            }
            if (firstDetail.Length > 1)
            {
                text += firstSection;
            }
            if (firstEntries.Length > 1)
            {
                text += firstListSection;
            }
            if (links.Length > 1)
            {
                text += linksSection;
            }
            // The wjd() format wraps the assembled text as the final result.
            return string.Format(StringTable.wjd(), text);
        }
        /// <summary>
        /// Writes CurrentDocument to the file mapped to CurrentCode without indentation, unlike
        /// SaveAllReports, which saves with default formatting.
        /// </summary>
        public void SaveReport()
        {
            string path = StringHelpers.CombinePaths(new string[] { this.BasePath, reportFiles[this.CurrentCode] });
            this.CurrentDocument.Save(path, SaveOptions.DisableFormatting);
        }
        private static int CompareDescending(XElement first, XElement second)
        {
            return Convert.ToInt32(second.Attribute(SortAttribute).Value) - Convert.ToInt32(first.Attribute(SortAttribute).Value);
        }
        private static int CompareAscending(XElement first, XElement second)
        {
            return Convert.ToInt32(first.Attribute(SortAttribute).Value) - Convert.ToInt32(second.Attribute(SortAttribute).Value);
        }
        /// <summary>
        /// Descending comparison for match dictionaries: it subtracts the first value from the
        /// second, so values 3 and 7 give 4 and the item holding 7 sorts first.
        /// </summary>
        private static int CompareRowsDescending(Dictionary<string, object> first, Dictionary<string, object> second)
        {
            var firstItem = (XElement)first[StringTable.whr()];
            return Convert.ToInt32(((XElement)second[StringTable.whr()]).Attribute(SortAttribute).Value) - Convert.ToInt32(firstItem.Attribute(SortAttribute).Value);
        }
        private static int CompareRowsAscending(Dictionary<string, object> first, Dictionary<string, object> second)
        {
            var firstItem = ((XElement)first[StringTable.whr()]);
            var secondItem = (XElement)second[StringTable.whr()];
            return Convert.ToInt32(firstItem.Attribute(SortAttribute).Value) - Convert.ToInt32(secondItem.Attribute(SortAttribute).Value);
        }
        /// <summary>
        /// Builds a tag from StringTable pieces in this order: opening token, tag name, one
        /// wli()-formatted fragment per attribute in dictionary order, closing token, content, then
        /// the closing tag. A null attribute dictionary adds no attribute text.
        /// </summary>
        public static string FormatTag(string tag, string content, Dictionary<string, object> attributes = null)
        {
            string attributeText = StringTable.GetString3();
            if (attributes != null)
            {
                foreach (string key in attributes.Keys)
                {
                    var value = attributes[key];
                    attributeText += string.Format(StringTable.wli(), key, value);
                }
            }
            return StringTable.GetString182() + tag + attributeText + StringTable.GetString180() + content + StringTable.swt() + tag + StringTable.GetString180();
        }
        /// <summary>
        /// Applies one regular-expression replacement, from StringTable.wlj() to wlk(). The key is
        /// treated as a pattern, so its metacharacters are interpreted rather than matched
        /// literally.
        /// </summary>
        public static string EscapeSpecial(string text)
        {
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            replacements[StringTable.wlj()] = StringTable.wlk();
            foreach (string pattern in replacements.Keys)
            {
                text = System.Text.RegularExpressions.Regex.Replace(text, pattern, replacements[pattern]);
            }
            return text;
        }
    }
}
