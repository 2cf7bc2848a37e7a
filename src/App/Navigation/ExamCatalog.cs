/*
 * Loads a catalog of content packages from a settings file and searches questions across them,
 * while QuizSet turns one XML group definition into selection state and question documents built
 * from per-topic files. The ExamCatalog constructor reads the settings as a JSON string map,
 * copies the optional metadata and creates one ContentPackage per name in the contents list.
 * SearchQuestions asks each package's objective and theory banks for a named QuizSet. It then
 * calls FindMatchingQuestions, which loads every topic through an ExamRecord, scores questions by
 * word overlap and phrase hits, and returns them best first. Inside a QuizSet, activeTopic and
 * activeCount override CurrentTopic and DefaultCount once set, and ResetSelection restores them.
 */
using App;
using App.Controls;
using Dialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace App.Navigation
{
    /// <summary>
    /// Callers should check IsLoaded first: when the config file cannot be read, sections stays
    /// null, and SectionCount, FirstSection, FindSection and the summary methods all need it.
    /// </summary>
    class ExamCatalog
    {
        public const string ConfigFileName = "mconf.tdl";
        private const string ResourceFolderName = "res";
        /// <summary>
        /// Replaced by the contents entry of the settings map. That entry is itself a JSON array of
        /// package names.
        /// </summary>
        private string contentListJson = StringTable.GetString3();
        /// <summary>
        /// Filled in the same order as the names in the contents array, and null until the
        /// constructor reaches that step.
        /// </summary>
        private List<ContentPackage> sections;
        public string ConfigPath;
        public string RootUrl;
        public string Subject = StringTable.GetString3();
        public string Folder = StringTable.GetString3();
        public string Category = StringTable.GetString3();
        public string Tag = StringTable.GetString3();
        public string Keyword = StringTable.GetString3();
        public string TopicFilterText = StringTable.GetString3();
        /// <summary>
        /// Set only as the constructor's last step, after every ContentPackage has been created.
        /// </summary>
        bool loaded;
        public ExamCatalog(string basePath, string rootName, bool isDirectPath = false)
        {
            RootUrl = rootName;
            // With isDirectPath, basePath is already the catalog folder (GetShared uses this).
            // Otherwise the folder is basePath, rootName and the catalog folder name joined
            // together.
            string catalogPath = isDirectPath ? basePath : StringHelpers.CombinePaths(new string[] { basePath, rootName, StringTable.CatalogFolder() });
            // A null result stops construction early, leaving ConfigPath unset, sections null and
            // loaded false, while RootUrl is already assigned.
            string json = Hasher.ReadProtectedText(StringHelpers.CombinePaths(new string[] { catalogPath, StringTable.CatalogConfigFile() }), StringTable.GetString3(), null);
            if (json == null)
            {
                return;
            }
            // The contents key is required, because the indexer throws KeyNotFoundException
            // without it. Every other key is optional and only replaces its field's initial value
            // when present.
            Dictionary<string, string> settings = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            contentListJson = settings[StringTable.ContentsKey()];
            ConfigPath = catalogPath;
            if (settings.ContainsKey(StringTable.SubjectKey()))
            {
                Subject = settings[StringTable.SubjectKey()];
            }
            if (settings.ContainsKey(StringTable.FolderKey()))
            {
                Folder = settings[StringTable.FolderKey()];
            }
            if (settings.ContainsKey(StringTable.CategoryKey()))
            {
                Category = settings[StringTable.CategoryKey()];
            }
            if (settings.ContainsKey(StringTable.TagKey()))
            {
                Tag = settings[StringTable.TagKey()];
            }
            if (settings.ContainsKey(StringTable.KeywordKey()))
            {
                Keyword = settings[StringTable.KeywordKey()];
            }
            if (settings.ContainsKey(StringTable.TopicFilterKey()))
            {
                // The filter text has one StringTable token replaced by another before it is
                // stored. IsTopicAllowed later splits it on commas.
                TopicFilterText = settings[StringTable.TopicFilterKey()].Replace(StringTable.GetString49(), StringTable.GetString3());
            }
            List<string> contentNames = JsonConvert.DeserializeObject<List<string>>(contentListJson);
            sections = new List<ContentPackage>();
            // Every package gets the same catalog path. A name listed twice yields two packages,
            // and FindSection returns the first of them.
            foreach (string contentName in contentNames)
            {
                sections.Add(new ContentPackage(contentName, catalogPath));
            }
            loaded = true;
        }
        public List<ContentPackage> Sections()
        {
            return sections;
        }
        public int SectionCount()
        {
            return sections.Count;
        }
        public bool IsLoaded()
        {
            return loaded;
        }
        /// <summary>
        /// An empty or null filter allows every topic. Otherwise the filter is uppercased, trimmed
        /// only at its two ends and split on commas, and the uppercased topic must equal one entry
        /// exactly. For example, "Algebra,Geometry" admits "geometry", while in "Algebra, Geometry"
        /// the second entry keeps its leading space.
        /// </summary>
        public bool IsTopicAllowed(string topic)
        {
            if (string.IsNullOrEmpty(TopicFilterText))
            {
                return true;
            }
            return TopicFilterText.ToUpper().Trim().Split(',').Contains(topic.ToUpper());
        }
        /// <summary>
        /// Requires at least one section, since an empty list throws ArgumentOutOfRangeException.
        /// </summary>
        public ContentPackage FirstSection()
        {
            return sections[0];
        }
        /// <summary>
        /// Compares ContentName ordinally and ignores case. Returns the first match in section
        /// order, or null when none matches.
        /// </summary>
        public ContentPackage FindSection(string name)
        {
            foreach (ContentPackage section in sections)
            {
                if (section.ContentName.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return section;
                }
            }
            return null;
        }
        /// <summary>
        /// Gathers the file names of all sections into one list in first-seen order, skipping any
        /// name already collected.
        /// </summary>
        public List<string> CollectIds()
        {
            List<string> ids = new List<string>();
            foreach (ContentPackage section in sections)
            {
                foreach (string fileName in section.GetFileNames())
                {
                    if (!ids.Contains(fileName))
                    {
                        ids.Add(fileName);
                    }
                }
            }
            return ids;
        }
        /// <summary>
        /// Produces a map with a single contents-list key, holding one summary per section in
        /// section order. ToDetail builds the same shape from the detailed summaries.
        /// </summary>
        public Dictionary<string, object> ToSummary()
        {
            Dictionary<string, object> summary = new Dictionary<string, object>();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            foreach (ContentPackage section in sections)
            {
                items.Add(section.BuildSummary());
            }
            summary[StringTable.ContentsListKey()] = items;
            return summary;
        }
        public Dictionary<string, object> ToDetail()
        {
            Dictionary<string, object> detail = new Dictionary<string, object>();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            foreach (ContentPackage section in sections)
            {
                items.Add(section.BuildDetailedSummary());
            }
            detail[StringTable.ContentsListKey()] = items;
            return detail;
        }
        /// <summary>
        /// Searches the objective bank and then the theory bank of every package for the group
        /// named groupName. maxResults caps each group's own list, so the combined result can be
        /// longer: two groups returning 50 each give 100 entries. Each question is paired with the
        /// name of the package it came from.
        /// </summary>
        public List<KeyValuePair<Question, string>> SearchQuestions(string groupName, string query, string searchMode, int maxResults = 50)
        {
            List<KeyValuePair<Question, double>> scored = new List<KeyValuePair<Question, double>>();
            // Keyed by Question instance. If the same instance came back from two banks, the name
            // recorded later wins.
            Dictionary<Question, string> examNames = new Dictionary<Question, string>(); ;
            Dictionary<Question, string> examTypes = new Dictionary<Question, string>(); ;
            foreach (ContentPackage package in Sections())
            {
                if (package.HasObjectiveBank())
                {
                    QuizSet quizSet = package.ObjectiveBank.FindGroup(groupName);
                    if (quizSet != null)
                    {
                        // A bonus of 0 means the scores come only from word overlap and phrase
                        // hits.
                        List<KeyValuePair<Question, double>> matches = quizSet.FindMatchingQuestions(searchMode, query, maxResults, 0);
                        foreach (KeyValuePair<Question, double> match in matches)
                        {
                            examNames[match.Key] = package.ContentName;
                            examTypes[match.Key] = ContentPackage.ExamType.Objective.ToString();
                        }
                        scored.AddRange(matches);
                    }
                }
                if (package.HasTheoryBank())
                {
                    QuizSet quizSet = package.TheoryBank.FindGroup(groupName);
                    if (quizSet != null)
                    {
                        List<KeyValuePair<Question, double>> matches = quizSet.FindMatchingQuestions(searchMode, query, maxResults, 0);
                        foreach (KeyValuePair<Question, double> match in matches)
                        {
                            examNames[match.Key] = package.ContentName;
                            examTypes[match.Key] = ContentPackage.ExamType.Theory.ToString();
                        }
                        scored.AddRange(matches);
                    }
                }
            }
            // Sorts all merged matches by score, highest first, so results from different packages
            // interleave by relevance. List.Sort is not stable, so the order of equal scores is
            // not fixed.
            scored.Sort((KeyValuePair<Question, double> first, KeyValuePair<Question, double> second) => second.Value.CompareTo(first.Value));
            return scored.Select((KeyValuePair<Question, double> pair) => new KeyValuePair<Question, string>(pair.Key, examNames[pair.Key])).ToList();
        }
        /// <summary>
        /// Created on the first GetShared call and reused afterwards, even if that instance failed
        /// to load.
        /// </summary>
        static ExamCatalog shared;
        public static ExamCatalog GetShared()
        {
            if (shared == null)
            {
                // Passes the startup resources folder as a direct catalog path, and passes
                // AppState.AuthorId as rootName, which ends up only in RootUrl.
                shared = new ExamCatalog(AppState2.StartupResourcesDir, AppState.AuthorId, true);
            }
            return shared;
        }
    }
    /// <summary>
    /// One quiz group read from an XML element, together with the user's current choice of topic,
    /// count and question-id subset. Topic files are resolved under BasePath and read with the
    /// owning section's content key.
    /// </summary>
    class QuizSet
    {
        public const string SearchEverywhereLabel = "Search Everywhere";
        public const string SearchQuestionLabel = "Search Question";
        public const string SearchExplanationLabel = "Search Explanation";
        public const string SearchTopicLabel = "Search Topic";
        public const string RandomMode = "RANDOM";
        public const string AllMode = "ALL";
        public bool IsEnabled;
        public string Title;
        public string[] TopicIds;
        public string[] QuestionIds;
        public string Description;
        /// <summary>
        /// The question counts offered to the user. The constructor replaces this default list with
        /// the counts given in the element.
        /// </summary>
        public int[] QuestionCounts;
        public bool IsCompulsory;
        public string Revision;
        public string CurrentTopic;
        public int DefaultCount;
        public int DefaultTopicIndex;
        public int DefaultCountIndex;
        public string FolderName;
        /// <summary>
        /// Optional. Holds one weight per entry of TopicIds, matched by index.
        /// </summary>
        public int[] TopicWeights;
        /// <summary>
        /// When null or empty, ActiveTopic falls back to CurrentTopic.
        /// </summary>
        private string activeTopic;
        /// <summary>
        /// Zero means no count has been chosen, and ActiveCount then returns DefaultCount.
        /// </summary>
        private int activeCount;
        public bool IsRandomized;
        /// <summary>
        /// Holds entries taken from QuestionIds: IsTopicSelectionComplete compares its size with
        /// QuestionIds, and ToSettingsMap stores it under the question-ids element.
        /// </summary>
        private List<string> chosenTopics;
        public const string SubjectElement = "subject";
        private const string NameKey = "name";
        private const string SubsetKey = "subset";
        private const string FolderKey = "folder";
        private const string QuestionCountKey = "noque";
        private const string IdKey = "id";
        private const string CompulsoryKey = "compulsary";
        private const string RevisionKey = "revision";
        private const string DefaultKey = "default";
        private const string DefaultTopicKey = "ds";
        private const string DefaultQuestionKey = "dq";
        private const string StateKey = "state";
        private const string TopicsKey = "topics";
        private const string QuizKey = "quiz";
        private const string SubsetCountKey = "sqcount";
        private const string TopicExtension = ".tdx";
        private const string ImagesFolder = "imgs";
        public ExamSection Owner;
        public string BasePath = StringTable.GetString3();
        private string contentKey = StringTable.GetString3();
        private bool hidden;
        public bool IsHidden()
        {
            return hidden;
        }
        public bool OwnerCheckPrimary()
        {
            return Owner.IsReadOnly;
        }
        public bool OwnerCheckSecondary()
        {
            return Owner.IsEditable;
        }
        public bool IsRandomMode()
        {
            return ActiveTopic().Equals(StringTable.RandomModeName());
        }
        public string[] QuestionIdArray()
        {
            return QuestionIds;
        }
        public List<string> GetChosenTopics()
        {
            return chosenTopics;
        }
        public void SetChosenTopics(List<string> topics)
        {
            chosenTopics = topics;
        }
        public int[] QuestionCountArray()
        {
            return QuestionCounts;
        }
        public string ActiveTopic()
        {
            if (string.IsNullOrEmpty(activeTopic))
            {
                return CurrentTopic;
            }
            return activeTopic;
        }
        public void SetActiveTopic(string topic)
        {
            activeTopic = topic;
        }
        public int IndexOfTopic()
        {
            return EnumerableExtensions.IndexOf(TopicIds, ActiveTopic());
        }
        /// <summary>
        /// Because zero stands for "unset", a chosen count of 0 is reported as DefaultCount.
        /// </summary>
        public int ActiveCount()
        {
            if (activeCount != 0)
            {
                return activeCount;
            }
            return DefaultCount;
        }
        public void SetActiveCount(int count)
        {
            activeCount = count;
        }
        public bool HasMultipleQuestionIds()
        {
            return QuestionIds != null && QuestionIds.Length > 1;
        }
        /// <summary>
        /// True when there are no question ids, when chosenTopics is null, or when every id is
        /// chosen. With 3 ids and 2 chosen, it returns false.
        /// </summary>
        public bool IsTopicSelectionComplete()
        {
            if (QuestionIds == null || QuestionIds.Length == 0)
            {
                return true;
            }
            return chosenTopics == null || chosenTopics.Count == QuestionIds.Length;
        }
        public bool HasMultipleTopics()
        {
            return TopicIds != null && TopicIds.Length > 1;
        }
        /// <summary>
        /// Every required child element is read through Element(...).Value, so a missing one throws
        /// NullReferenceException, and non-numeric counts or indexes throw FormatException. Topics
        /// and counts must be parsed before the default indexes are applied to them.
        /// </summary>
        public QuizSet(System.Xml.Linq.XElement element, ExamSection section)
        {
            QuestionCounts = new int[] { 10, 20, 30, 40, 50 };
            CurrentTopic = StringTable.GetString3();
            FolderName = StringTable.GetString14();
            chosenTopics = new List<string>();
            Owner = section;
            // This key is used for every later topic-file read through ReadTopicFile.
            contentKey = section.Config.contentKey;
            Title = element.Element(System.Xml.Linq.XName.Get(StringTable.NameElement())).Value.Trim();
            // Topic ids are split on the first character of a StringTable separator string.
            // Question counts use the same separator.
            TopicIds = element.Element(System.Xml.Linq.XName.Get(StringTable.TopicsElement())).Value.Trim().Split(StringTable.GetString68()[0]);
            QuestionCounts = Array.ConvertAll(element.Element(System.Xml.Linq.XName.Get(StringTable.CountsElement())).Value.Trim().Split(StringTable.GetString68()[0]), Convert.ToInt32);
            IsCompulsory = Convert.ToBoolean(element.Element(System.Xml.Linq.XName.Get(StringTable.CompulsoryElement())).Value.Trim());
            Revision = element.Element(StringTable.RevisionElement()).Value.Trim();
            DefaultTopicIndex = Convert.ToInt32(element.Element(System.Xml.Linq.XName.Get(StringTable.DefaultElement())).Attribute(System.Xml.Linq.XName.Get(StringTable.DefaultTopicAttribute())).Value.Trim());
            DefaultCountIndex = Convert.ToInt32(element.Element(System.Xml.Linq.XName.Get(StringTable.DefaultElement())).Attribute(System.Xml.Linq.XName.Get(StringTable.DefaultCountAttribute())).Value.Trim());
            // Both default indexes must lie within their arrays. For example, with topics {A, B},
            // counts {10, 20, 30}, a topic index of 1 and a count index of 2, CurrentTopic becomes
            // B and DefaultCount becomes 30.
            CurrentTopic = TopicIds[DefaultTopicIndex];
            DefaultCount = QuestionCounts[DefaultCountIndex];
            Description = element.Element(System.Xml.Linq.XName.Get(StringTable.IdName())).Value.Trim();
            FolderName = element.Element(System.Xml.Linq.XName.Get(StringTable.FolderElement())).Value.Trim();
            // Compulsory groups start out randomized.
            IsRandomized = IsCompulsory;
            string questionIdText = element.Element(System.Xml.Linq.XName.Get(StringTable.QuestionIdsElement())).Value.Trim();
            // Empty question-id text leaves QuestionIds null, which the selection helpers treat as
            // "no ids".
            if (!string.IsNullOrEmpty(questionIdText))
            {
                // When the multi-character separator is present, the text is split on it and empty
                // entries are dropped. Otherwise it is split on the single-character separator.
                // ToSettingsMap joins chosen ids with that same multi-character separator.
                if (questionIdText.Contains(StringTable.GetString155()))
                {
                    QuestionIds = questionIdText.Split(new string[] { StringTable.GetString155() }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    QuestionIds = questionIdText.Split(StringTable.GetString68()[0]);
                }
            }
            // The hidden flag and the weights are optional, and each is read only when its element
            // exists.
            if (element.Elements(StringTable.HiddenElement()).Count() > 0)
            {
                hidden = Convert.ToBoolean(element.Element(StringTable.HiddenElement()).Value);
            }
            if (element.Elements(StringTable.WeightsElement()).Count() > 0)
            {
                // Weights are split on commas, unlike topics and counts.
                TopicWeights = Array.ConvertAll(element.Element(System.Xml.Linq.XName.Get(StringTable.WeightsElement())).Value.Trim().Split(','), Convert.ToInt32);
            }
            // Every topic file, and the search file, lives under the section's full path plus this
            // revision folder.
            BasePath = StringHelpers.CombinePaths(new string[] { section.FullPath, Revision });
        }
        /// <summary>
        /// Recomputes CurrentTopic and DefaultCount from the stored indexes, exactly as the
        /// constructor does.
        /// </summary>
        void ApplyDefaults()
        {
            CurrentTopic = TopicIds[DefaultTopicIndex];
            DefaultCount = QuestionCounts[DefaultCountIndex];
        }
        /// <summary>
        /// Produces the same path as BuildTopicPath(ActiveTopic()).
        /// </summary>
        public string BuildActivePath()
        {
            return StringHelpers.CombinePaths(new string[] { BasePath, ActiveTopic() + StringTable.TopicFileExtension() });
        }
        public string ReadActiveContent()
        {
            string path = BuildTopicPath(ActiveTopic());
            return ReadTopicFile(path);
        }
        private string BuildTopicPath(string topic)
        {
            return StringHelpers.CombinePaths(new string[] { BasePath, topic + StringTable.TopicFileExtension() });
        }
        private string ReadTopicFile(string path)
        {
            return Hasher.ReadProtectedText(path, contentKey, null);
        }
        /// <summary>
        /// The first topic's root becomes the container, and the child elements of every later root
        /// are appended to it. That includes their header elements, not only the questions. Returns
        /// null when TopicIds is empty.
        /// </summary>
        public System.Xml.Linq.XElement LoadAllDocuments()
        {
            System.Xml.Linq.XElement root = null;
            foreach (string topic in TopicIds)
            {
                string path = BuildTopicPath(topic);
                string text = ReadTopicFile(path);
                System.Xml.Linq.XDocument document = null;
                try
                {
                    document = System.Xml.Linq.XDocument.Parse(text);
                }
                catch
                {
                    document = System.Xml.Linq.XDocument.Parse(StripInvalidChars(text));
                }
                if (root == null)
                {
                    root = document.Root;
                }
                else
                {
                    root.Add(document.Root.Elements());
                }
            }
            return root;
        }
        public System.Xml.Linq.XElement LoadTopicAt(int index)
        {
            return LoadTopicDocument(TopicIds[index]);
        }
        public System.Xml.Linq.XElement LoadTopicDocument(string topic)
        {
            string path = BuildTopicPath(topic);
            string text = ReadTopicFile(path);
            System.Xml.Linq.XDocument document = null;
            try
            {
                document = System.Xml.Linq.XDocument.Parse(text);
            }
            catch
            {
                document = System.Xml.Linq.XDocument.Parse(StripInvalidChars(text));
            }
            return document.Root;
        }
        /// <summary>
        /// In random or all mode, every topic file is merged into one document. Otherwise, only the
        /// active topic's document is returned.
        /// </summary>
        public System.Xml.Linq.XElement BuildMergedDocument()
        {
            string text = StringTable.GetString3();
            System.Xml.Linq.XElement merged = null;
            if (StringTable.RandomModeName().Equals(ActiveTopic()) || StringTable.AllModeName().Equals(ActiveTopic()))
            {
                // A running total of the group numbers already used, so that later topics get
                // group numbers that do not clash with earlier ones.
                int groupOffset = 0;
                bool flatQuestions = false;
                foreach (string topic in TopicIds)
                {
                    string path = BuildTopicPath(topic);
                    text = ReadTopicFile(path);
                    System.Xml.Linq.XDocument document = null;
                    try
                    {
                        document = System.Xml.Linq.XDocument.Parse(text);
                    }
                    catch
                    {
                        document = System.Xml.Linq.XDocument.Parse(StripInvalidChars(text));
                    }
                    if (merged == null)
                    {
                        merged = document.Root;
                        if (merged.Elements(StringTable.GroupCountElement()).Count() > 0)
                        {
                            groupOffset = int.Parse(merged.Element(StringTable.GroupCountElement()).Value);
                        }
                        // The first document decides the layout for all of them. With no groups
                        // element, questions sit directly under the root and carry a group
                        // attribute.
                        flatQuestions = merged.Elements(StringTable.GroupsElement()).Count() == 0;
                        if (!flatQuestions)
                        {
                            // PrefixGroupIds falls back to the document's own topic element
                            // whenever the prefix passed in is null or empty.
                            PrefixGroupIds(document.Root, StringTable.GetString3());
                        }
                    }
                    else
                    {
                        // Shifts each question's group by the offset so far, then adds this
                        // topic's group count. For example, if the first topic has 4 groups and
                        // the second has groups 1 to 3, they become 5 to 7 and the offset becomes
                        // 7. This only happens when the first document declared a positive count.
                        if (groupOffset > 0 & flatQuestions)
                        {
                            foreach (System.Xml.Linq.XElement question in document.Root.Elements(StringTable.QuestionElement()))
                            {
                                int group = int.Parse(question.Attribute(StringTable.GroupAttribute()).Value);
                                question.SetAttributeValue(StringTable.GroupAttribute(), group + groupOffset);
                            }
                            groupOffset += int.Parse(document.Root.Element(StringTable.GroupCountElement()).Value);
                        }
                        if (flatQuestions)
                        {
                            merged.Add(document.Root.Elements(StringTable.QuestionElement()));
                        }
                        else
                        {
                            PrefixGroupIds(document.Root, StringTable.GetString3());
                            merged.Element(StringTable.GroupsElement()).Add(document.Root.Element(StringTable.GroupsElement()).Elements());
                        }
                        // Drops the later document's own group count element; the merged root
                        // keeps the only one. It is rewritten after the loop.
                        document.Root.Element(StringTable.GroupCountElement())?.Remove();
                    }
                }
                // In the flat layout, the first document must have a group count element, because
                // its value is overwritten here with the final total.
                if (merged != null & flatQuestions)
                {
                    merged.Element(StringTable.GroupCountElement()).Value = groupOffset.ToString();
                }
            }
            else
            {
                text = ReadActiveContent();
                System.Xml.Linq.XDocument document = null;
                try
                {
                    document = System.Xml.Linq.XDocument.Parse(text);
                }
                catch
                {
                    document = System.Xml.Linq.XDocument.Parse(StripInvalidChars(text));
                }
                merged = document.Root;
            }
            return merged;
        }
        /// <summary>
        /// Rewrites every group id as prefix, separator and old id, so that group ids from
        /// different topics stay distinct after merging. A missing groups, topic or id element
        /// raises an exception that is caught silently, leaving the ids unchanged or only partly
        /// changed.
        /// </summary>
        private void PrefixGroupIds(System.Xml.Linq.XElement root, string prefix = "")
        {
            try
            {
                System.Xml.Linq.XElement groups = root.Element(StringTable.GroupsElement());
                if (string.IsNullOrEmpty(prefix))
                {
                    prefix = root.Element(StringTable.TopicElement()).Value;
                }
                foreach (System.Xml.Linq.XElement group in groups.Elements())
                {
                    string groupId = group.Attribute(StringTable.GroupIdAttribute()).Value;
                    group.SetAttributeValue(StringTable.GroupIdAttribute(), prefix + StringTable.GetString5() + groupId);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns null, meaning no restriction, when there are no question ids, none are chosen,
        /// or all are chosen. Only a proper subset is returned as an array.
        /// </summary>
        public string[] GetChosenTopicArray()
        {
            if (QuestionIds == null || QuestionIds.Length == 0 || QuestionIds.Length == chosenTopics.Count || chosenTopics.Count == 0)
            {
                return null;
            }
            return chosenTopics.ToArray();
        }
        public string BuildSearchPath()
        {
            return StringHelpers.CombinePaths(new string[] { BasePath, StringTable.SearchFileName() });
        }
        /// <summary>
        /// Records the current selection: title, active topic, active count, and the chosen ids
        /// joined with the multi-character separator that the constructor splits on.
        /// </summary>
        public Dictionary<string, string> ToSettingsMap()
        {
            return new Dictionary<string, string>(){
                {StringTable.NameElement(),Title},
                {StringTable.TopicElement(),ActiveTopic()},
                {StringTable.CountsElement(),ActiveCount().ToString()},
                {StringTable.QuestionIdsElement(),string.Join(StringTable.GetString155(),GetChosenTopics())}
            };
        }
        public static string StripInvalidChars(string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char character = text[i];
                if ((character >= 0x20 && character <= 0xd7ff) ||
                    (character >= 0xe000 && character <= 0xfffd) ||
                    character == 0x9 || character == 0xa || character == 0xd)
                {
                    builder.Append(character);
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// The first entry is the all-mode name, followed by each count as text. Counts {10, 20}
        /// give {all-mode name, "10", "20"}.
        /// </summary>
        public string[] BuildCountHeader()
        {
            List<string> header = new List<string>() { StringTable.AllModeName() };
            foreach (int count in QuestionCounts)
            {
                header.Add(count.ToString());
            }
            return header.ToArray();
        }
        /// <summary>
        /// Returns 0 when there are no weights, the topic is not in TopicIds, or the weights array
        /// is shorter than the topic's index.
        /// </summary>
        public int GetTopicWeight(string topic)
        {
            if (TopicWeights == null)
            {
                return 0;
            }
            int index = EnumerableExtensions.IndexOf(TopicIds, topic);
            if (index < 0 || index >= TopicWeights.Length)
            {
                return 0;
            }
            return TopicWeights[index];
        }
        public List<KeyValuePair<Question, double>> FindMatchingQuestions(string mode, string query, int maxResults = 50, int bonus = 0)
        {
            // These two settings stay on the QuizSet after the search returns. Callers that show a
            // selection may need ResetSelection afterwards.
            SetActiveTopic(StringTable.AllModeName());
            IsRandomized = true;
            ExamRecord record = new ExamRecord(this, false, false, true, false);
            List<KeyValuePair<Question, double>> results = new List<KeyValuePair<Question, double>>();
            // A query with no words returns an empty list before any question is examined.
            List<string> queryWords = TextTools.TokenizeWords(query, StringTable.GetString3());
            if (queryWords.Count == 0)
            {
                return results;
            }
            // Matches the whole trimmed query literally, ignoring case. It counts exact phrase
            // occurrences in addition to the individual word hits.
            System.Text.RegularExpressions.Regex phrase = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(query.Trim()), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            foreach (Question question in record.Questions)
            {
                string content = StringTable.GetString3();
                // The mode picks the field to search: question text, solution or comment. Any
                // other mode, such as the search-everywhere label, combines all three.
                if (mode.Equals(StringTable.SearchQuestionOption()))
                {
                    content = ControlExtensions.StripHtml(question.Text);
                }
                else if (mode.Equals(StringTable.SearchExplanationOption()))
                {
                    content = ControlExtensions.StripHtml(question.Solution);
                }
                else if (mode.Equals(StringTable.SearchTopicOption()))
                {
                    content = question.Comment;
                }
                else
                {
                    content = ControlExtensions.StripHtml(question.Text + StringTable.GetString49() + question.Solution) + StringTable.GetString49() + question.Comment;
                }
                List<string> contentWords = TextTools.TokenizeWords(content, StringTable.GetString3());
                if (contentWords.Count == 0)
                {
                    continue;
                }
                // The multiplier is one plus the number of exact phrase occurrences in the
                // content.
                double multiplier = 1;
                multiplier += phrase.Matches(content).Count;
                // Intersect already returns distinct words, so the score is the square of the
                // number of shared words. For example, 3 shared words with 2 phrase hits and a
                // bonus of 0 give 9 × 3 = 27. A score of 0 excludes the question.
                List<string> common = queryWords.Intersect(contentWords).ToList();
                double score = common.Count * common.Distinct().Count();
                if (score != 0)
                {
                    score = (score + bonus) * multiplier;
                    KeyValuePair<Question, double> match = new KeyValuePair<Question, double>(question, score);
                    results.Add(match);
                }
            }
            // Sorts highest score first, then keeps at most maxResults entries.
            results.Sort((KeyValuePair<Question, double> first, KeyValuePair<Question, double> second) => -first.Value.CompareTo(second.Value));
            if (results.Count > maxResults)
            {
                results = results.GetRange(0, maxResults);
            }
            return results;
        }
        /// <summary>
        /// Sets the count and topic explicitly to their defaults, and gives chosenTopics a fresh
        /// empty list rather than null.
        /// </summary>
        public void ResetSelection()
        {
            SetChosenTopics(new List<string>());
            SetActiveCount(DefaultCount);
            SetActiveTopic(CurrentTopic);
        }
        /// <summary>
        /// Numbers groups consecutively from 1, in array order. A new number starts whenever the
        /// original group or the topic changes from the previous question. The topic is the third
        /// part of the id attribute after splitting on two StringTable separators. Original groups
        /// 3, 3, 5 within one topic become 1, 1, 2, and the method returns 2. An empty array
        /// returns 1.
        /// </summary>
        public int RenumberGroups(System.Xml.Linq.XElement[] questions)
        {
            int index = 0;
            int group = 1;
            int previousGroup = 0;
            string previousTopic = StringTable.GetString3();
            foreach (System.Xml.Linq.XElement question in questions)
            {
                int currentGroup = Convert.ToInt32(question.Attribute(StringTable.GroupAttribute()).Value.Trim());
                string topic = question.Attribute(StringTable.IdName()).Value.Split(new string[] { StringTable.GetString59(), StringTable.GetString180() }, StringSplitOptions.RemoveEmptyEntries)[2];
                if (index != 0)
                {
                    if (currentGroup != previousGroup || !topic.Equals(previousTopic))
                    {
                        group++;
                    }
                }
                question.SetAttributeValue(StringTable.GroupAttribute(), group);
                previousGroup = currentGroup;
                previousTopic = topic;
                index++;
            }
            return group;
        }
        /// <summary>
        /// Builds a quiz document from explicit question ids, keeping the caller's order. Each
        /// topic file is loaded only once, and each question found is placed at its id's position.
        /// The caller's list is rewritten with the normalized ids.
        /// </summary>
        public System.Xml.Linq.XElement BuildSelectionDocument(List<string> questionIds)
        {
            Dictionary<string, List<string>> idsByTopic = new Dictionary<string, List<string>>();
            int count = questionIds.Count;
            for (int i = 0; i < count; i++)
            {
                // Ids are normalized to one separator and a known prefix, so that they compare
                // equal to ids read from the topic files, which get the same separator
                // replacement.
                string id = questionIds[i].Replace(StringTable.GetString59(), StringTable.GetString180());
                if (!id.StartsWith(StringTable.KnownIdPrefix()) && !id.StartsWith(StringTable.AlternateIdPrefix()))
                {
                    id = StringTable.DefaultIdPrefix() + id;
                }
                questionIds[i] = id;
            }
            int processed = 0;
            System.Xml.Linq.XElement quiz = new System.Xml.Linq.XElement(StringTable.QuizElement());
            quiz.Add(new System.Xml.Linq.XElement(StringTable.TitleElement(), Title));
            quiz.Add(new System.Xml.Linq.XElement(StringTable.TopicElement(), StringTable.SelectionTopicName()));
            // This is the number of ids requested. It is written before the questions are found in
            // the topic files.
            quiz.Add(new System.Xml.Linq.XElement(StringTable.QuestionCountElement(), questionIds.Count));
            string[] parts;
            foreach (string id in questionIds)
            {
                parts = id.Split(new string[] { StringTable.GetString180() }, StringSplitOptions.RemoveEmptyEntries);
                // The third part of a normalized id names the topic file that holds the question.
                string topic = parts[2];
                if (!idsByTopic.ContainsKey(topic))
                {
                    idsByTopic[topic] = new List<string>();
                }
                idsByTopic[topic].Add(id);
                processed++;
            }
            System.Xml.Linq.XElement[] ordered = new System.Xml.Linq.XElement[questionIds.Count];
            foreach (string topic in idsByTopic.Keys)
            {
                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> candidates = LoadTopicDocument(topic).Elements(System.Xml.Linq.XName.Get(StringTable.QuestionElement()));
                candidates = candidates.Where((System.Xml.Linq.XElement element) => idsByTopic[topic].Contains(element.Attribute(StringTable.IdName()).Value.Replace(StringTable.GetString59(), StringTable.GetString180())));
                foreach (System.Xml.Linq.XElement question in candidates)
                {
                    string id = question.Attribute(StringTable.IdName()).Value.Trim().Replace(StringTable.GetString59(), StringTable.GetString180());
                    // The position comes from the normalized list, so the output follows the order
                    // in which the ids were requested.
                    int position = questionIds.IndexOf(id);
                    ordered[position] = question;
                }
            }
            // Groups are renumbered across the chosen questions. The total is added before the
            // questions, after the title, topic and count elements.
            int groupCount = RenumberGroups(ordered);
            quiz.Add(new System.Xml.Linq.XElement(StringTable.GroupCountElement(), groupCount));
            {
                quiz.Add(ordered);
                return quiz;
            }
        }
    }
}
