/*
 * Parses one section's XML into a fixed array of QuizSet groups with parallel display names, and
 * answers lookups and selections over them. Lookups by name go through GroupNames, which holds
 * each group's Title at the same index as in Groups. The selection methods each filter Groups by
 * IsRandomized in array order, so their results line up index by index. ToDictionary summarizes
 * the question count, each group's topic ids and the read-only state.
 */
using App;
using App.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace App.Navigation
{
    class ExamSection
    {
        private const string SubjectCountKey = "subjectcount";
        private const string TabNameKey = "tabname";
        private const string FolderNameKey = "foldername";
        private const string QuestionCountKey = "questioncount";
        public int GroupCount;
        public string TabName;
        private string folderName;
        public QuizSet[] Groups;
        public string[] GroupNames;
        public bool IsComplete;
        private int questionCount;
        public ContentPackage Config;
        private bool readOnly;

        public int TotalQuestions
        {
            get { return questionCount; }
        }

        public bool IsReadOnly
        {
            get { return readOnly; }
        }

        public bool IsEditable
        {
            get { return !readOnly; }
        }

        public string FullPath = StringTable.GetString3();
        public string Tag = StringTable.GetString3();

        /// <summary>
        /// Both arrays are sized from the declared group count, and then filled in order from the
        /// group elements that follow.
        /// </summary>
        public ExamSection(string xml, string basePath, ContentPackage config, bool isReadOnly, string tag)
        {
            Config = config;
            readOnly = isReadOnly;
            Tag = tag;
            XElement root = XDocument.Parse(xml).Root;
            GroupCount = Convert.ToInt32(root.Element(XName.Get(StringTable.wqv())).Value);
            TabName = root.Element(XName.Get(StringTable.wqw())).Value;
            folderName = root.Element(XName.Get(StringTable.wqx())).Value;
            // FullPath joins the caller's base path with the folder name read from the XML.
            FullPath = StringHelpers.CombinePaths(new string[] { basePath, folderName });
            questionCount = Convert.ToInt32(root.Element(XName.Get(StringTable.wnr())).Value);

            Groups = new QuizSet[GroupCount];
            GroupNames = new string[GroupCount];
            int index = 0;
            foreach (XElement groupElement in root.Elements(XName.Get(StringTable.umv())))
            {
                Groups[index] = new QuizSet(groupElement, this);
                // For one specific folder name, every group is enabled as it is created.
                if (folderName.Equals(StringTable.wqy()))
                    Groups[index].IsEnabled = true;
                GroupNames[index] = Groups[index].Title;
                index++;
            }
        }

        public bool HasGroups()
        {
            return GetActiveGroups().Count > 0;
        }

        /// <summary>
        /// Collects the groups whose IsHidden() returns true; HasGroups and GetActiveNames use the
        /// same test.
        /// </summary>
        public List<QuizSet> GetActiveGroups()
        {
            List<QuizSet> result = new List<QuizSet>();
            foreach (QuizSet group in Groups)
                if (group.IsHidden())
                    result.Add(group);
            return result;
        }

        public bool HasGroup(string name)
        {
            return IndexOfGroup(name) >= 0;
        }

        /// <summary>
        /// The query is lowercased and trimmed, while stored names are only lowercased. A stored
        /// name with surrounding spaces therefore never matches. Returns the first match, or -1.
        /// </summary>
        public int IndexOfGroup(string name)
        {
            name = name.ToLower().Trim();
            for (int i = 0; i < GroupNames.Length; i++)
                if (GroupNames[i].ToLower().Equals(name))
                    return i;
            return -1;
        }

        public QuizSet FindGroup(string name)
        {
            int index = IndexOfGroup(name);
            if (index < 0)
                return null;
            return Groups[index];
        }

        /// <summary>
        /// Loads every group's documents keyed by Title; a repeated title keeps the last group's
        /// element.
        /// </summary>
        public Dictionary<string, XElement> GetGroupElements()
        {
            Dictionary<string, XElement> result = new Dictionary<string, XElement>();
            foreach (QuizSet group in Groups)
                result[group.Title] = group.LoadAllDocuments();
            return result;
        }

        /// <summary>
        /// Looks the name up with EnumerableExtensions.IndexOf instead of the lowercasing
        /// IndexOfGroup, so the name must be given as stored.
        /// </summary>
        public XElement GetGroupElement(string name)
        {
            return Groups[EnumerableExtensions.IndexOf(GroupNames, name)].LoadAllDocuments();
        }

        public XElement GetGroupElementFor(string name, string topic)
        {
            return Groups[EnumerableExtensions.IndexOf(GroupNames, name)].LoadTopicDocument(topic);
        }

        /// <summary>
        /// True as soon as any group is randomized.
        /// </summary>
        public bool HasSelected()
        {
            bool result = false;
            foreach (QuizSet group in Groups)
            {
                if (group.IsRandomized)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// This and the following Selected methods walk Groups in the same order with the same
        /// IsRandomized test. Index i of each result therefore refers to the same group.
        /// </summary>
        public bool[] GetSelectedFlags()
        {
            List<bool> result = new List<bool>();
            foreach (QuizSet group in Groups)
                if (group.IsRandomized)
                    result.Add(group.IsRandomMode());
            return result.ToArray();
        }

        public XElement[] GetSelectedElements()
        {
            List<XElement> result = new List<XElement>();
            foreach (QuizSet group in Groups)
                if (group.IsRandomized)
                    result.Add(group.BuildMergedDocument());
            return result.ToArray();
        }

        public string[] GetSelectedNames()
        {
            List<string> result = new List<string>();
            foreach (QuizSet group in Groups)
                if (group.IsRandomized)
                    result.Add(group.BuildSearchPath());
            return result.ToArray();
        }

        /// <summary>
        /// Each name must match a group, since the index from IndexOfGroup is used directly and -1
        /// is not accepted by the array.
        /// </summary>
        public string[] GetNamesFor(string[] names)
        {
            List<string> result = new List<string>();
            foreach (string name in names)
                result.Add(Groups[IndexOfGroup(name)].BuildSearchPath());
            return result.ToArray();
        }

        public int[] GetSelectedCounts()
        {
            List<int> result = new List<int>();
            foreach (QuizSet group in Groups)
                if (group.IsRandomized)
                    result.Add(Convert.ToInt32(group.ActiveCount()));
            return result.ToArray();
        }

        public List<string[]> GetSelectedTags()
        {
            List<string[]> result = new List<string[]>();
            foreach (QuizSet group in Groups)
                if (group.IsRandomized)
                    result.Add(group.GetChosenTopicArray());
            return result;
        }

        public List<QuizSet> GetSelectedGroups()
        {
            List<QuizSet> result = new List<QuizSet>();
            foreach (QuizSet group in Groups)
                if (group.IsRandomized)
                    result.Add(group);
            return result;
        }

        /// <summary>
        /// Collects titles of groups marked compulsory.
        /// </summary>
        public List<string> GetEnabledNames()
        {
            List<string> result = new List<string>();
            foreach (QuizSet group in Groups)
                if (group.IsCompulsory)
                    result.Add(group.Title);
            return result;
        }

        /// <summary>
        /// Pairs Groups[i] with GroupNames[i] by index up to GroupCount.
        /// </summary>
        public List<string> GetActiveNames()
        {
            List<string> result = new List<string>();
            for (int i = 0; i < GroupCount; i++)
                if (Groups[i].IsHidden())
                    result.Add(GroupNames[i]);
            return result;
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result[StringTable.wqz()] = TotalQuestions;
            Dictionary<string, object> topics = new Dictionary<string, object>();
            foreach (QuizSet group in Groups)
                topics[group.Title] = group.TopicIds;
            result[StringTable.utl()] = topics;
            // The read-only flag is stored as one of two strings rather than as a boolean.
            result[StringTable.wra()] = IsReadOnly ? StringTable.wrc() : StringTable.wrb();
            return result;
        }
    }
}
