/*
 * Loads one content package described by a JSON header. The header names the package folder and
 * holds a secret, from which the key for decrypting the package's data file is derived. The
 * decrypted data is a flat string map. Its fields fill the metadata and exam settings, up to two
 * question banks (objective and theory) built as ExamSection objects with the same key, and an
 * optional LearnerSession with its own key. The remaining methods merge and summarize those banks
 * for callers such as AppServices.GetContentMap. A required field missing from either map makes
 * the constructor throw.
 */
using System;
using System.Collections.Generic;
using Admissions;
using App.Controls;
using Dialogs;

namespace App.Navigation
{
    internal class ContentPackage
    {
        public static string[] ExamFileNames = new string[]
        {
            StringTable.ExamFileName1(),
            StringTable.ExamFileName2(),
            StringTable.ExamFileName3()
        };
        public string ContentName;
        public string ContentVersion;
        public string ContentId;
        public string CompanyName;
        public string AuthorId;
        public string Revision;
        public int DefaultExamMode;
        public int DefaultExamTime;
        public int QuestionCount;
        private string examTimeLabel;
        private bool enableExamMode;
        private bool enableExamTime;
        private bool enableShuffleQuestion;
        private bool enableShuffleOption;
        private bool defaultShuffleQuestion;
        private bool defaultShuffleOption;
        private string exampleUsername;
        public string ExamModeLabel;
        public string ExamTimeLabel;
        public bool DefaultShuffleQuestions;
        public bool DefaultShuffleOptions;
        /// <summary>
        /// Package key and folder, set in the constructor and handed to each ExamSection built
        /// there.
        /// </summary>
        public string contentKey;
        public string contentPath;
        private string objectiveSource;
        private string theorySource;
        public ExamSection ObjectiveBank;
        public ExamSection TheoryBank;
        public LearnerSession ExtraContent;
        private string examModeLabel;
        /// <summary>
        /// Expects json to be a flat object of string values. Every lookup below that uses the
        /// indexer instead of ContainsKey is a required field and throws KeyNotFoundException when
        /// absent.
        /// </summary>
        public ContentPackage(string json, string rootFolder)
        {
            var header = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            // The package folder is rootFolder joined with the folder name from the header; the
            // data file is read from inside it.
            contentPath = StringHelpers.CombinePaths(new string[] { rootFolder, header[StringTable.GetString293()] });
            string dataFile = StringHelpers.CombinePaths(new string[] { contentPath, StringTable.ContentDataFileName() });
            string contentSecret = header[StringTable.ContentSecretField()];
            // The decryption key is the first 8 characters of the hashed secret, matching
            // KeyLength; the same key is later passed to both question banks.
            contentKey = Hasher.HashKey(contentSecret).Substring(0, 8);
            // Decrypts the data file with that key and parses the result as another flat string
            // map; text that isn't valid JSON throws out of the constructor.
            var values = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(Hasher.DecryptFile(dataFile, contentKey));
            ContentName = values[StringTable.ContentNameField()];
            ContentVersion = values[StringTable.ContentVersionField()];
            ContentId = values[StringTable.ContentIdField()];
            CompanyName = values[StringTable.CompanyNameField()];
            AuthorId = values[StringTable.AuthorIdField()];
            Revision = values[StringTable.RevisionField()];
            // Convert.ToInt32 and Convert.ToBoolean throw FormatException on text that isn't a
            // number or True/False in any case; a null value gives 0 or false.
            DefaultExamMode = Convert.ToInt32(values[StringTable.DefaultExamModeField()]);
            DefaultExamTime = Convert.ToInt32(values[StringTable.DefaultExamTimeField()]);
            QuestionCount = Convert.ToInt32(values[StringTable.QuestionCountField()]);
            enableExamMode = Convert.ToBoolean(values[StringTable.EnableExamModeField()]);
            enableExamTime = Convert.ToBoolean(values[StringTable.EnableExamTimeField()]);
            enableShuffleQuestion = Convert.ToBoolean(values[StringTable.EnableShuffleQuestionField()]);
            enableShuffleOption = Convert.ToBoolean(values[StringTable.EnableShuffleOptionField()]);
            examModeLabel = values[StringTable.ExamModeLabelField()];
            examTimeLabel = values[StringTable.ExamTimeLabelField()];
            defaultShuffleQuestion = Convert.ToBoolean(values[StringTable.DefaultShuffleQuestionField()]);
            defaultShuffleOption = Convert.ToBoolean(values[StringTable.DefaultShuffleOptionField()]);
            exampleUsername = values[StringTable.ExampleUsernameField()];
            // Optional field: without it, the default set by the field initializer stays, since
            // initializers run before this body.
            if (values.ContainsKey(StringTable.SeasonNameField()))
            {
                seasonName = values[StringTable.SeasonNameField()];
            }
            // Optional merge path built from rootFolder, the merge folder name and the header
            // value. Any exception while combining is swallowed and leaves MergeInfo at its
            // default.
            if (header.ContainsKey(StringTable.MergeInfoField()))
            {
                try
                {
                    string mergePath = StringHelpers.CombinePaths(new string[] { rootFolder, StringTable.MergeFolderName(), header[StringTable.MergeInfoField()] });
                    MergeInfo = mergePath;
                }
                catch (Exception)
                {
                }
            }
            // Copies the private label and shuffle defaults into their public counterparts; the
            // enable flags and example username stay private.
            ExamTimeLabel = examTimeLabel;
            ExamModeLabel = examModeLabel;
            DefaultShuffleQuestions = defaultShuffleQuestion;
            DefaultShuffleOptions = defaultShuffleOption;
            // Both source fields are required and trimmed. An empty or blank source leaves that
            // bank null, which is what HasObjectiveBank and HasTheoryBank test.
            objectiveSource = values[StringTable.ObjectiveSourceField()].Trim();
            theorySource = values[StringTable.TheorySourceField()].Trim();
            if (objectiveSource.Length > 0)
            {
                // Both banks share the package folder, this package and the key; the flag passed
                // is true for the objective bank and false for the theory bank.
                ObjectiveBank = new ExamSection(objectiveSource, contentPath, this, true, contentKey);
            }
            if (theorySource.Length > 0)
            {
                TheoryBank = new ExamSection(theorySource, contentPath, this, false, contentKey);
            }
            if (values.ContainsKey(StringTable.ExtraContentField()))
            {
                // The learner session uses a separate key: the first 32 characters of the hash of
                // the secret followed by its upper-case form. Only the field's presence is tested;
                // its value is not read.
                string sessionKey = Hasher.HashText(contentSecret + contentSecret.ToUpper()).Substring(0, 32);
                ExtraContent = new LearnerSession(contentPath, sessionKey);
            }
            if (values.ContainsKey(StringTable.IconField()))
            {
                Icon = values[StringTable.IconField()];
            }
        }
        /// <summary>
        /// True when at least one existing bank reports a selection; a package with neither bank
        /// returns false.
        /// </summary>
        public bool HasAnyExam()
        {
            return (ObjectiveBank != null && ObjectiveBank.HasSelected()) || (TheoryBank != null && TheoryBank.HasSelected());
        }
        /// <summary>
        /// Union of both banks' group names in first-seen order: objective names first, then theory
        /// names not already present. Example: objective [A, B] and theory [B, C] give [A, B, C].
        /// </summary>
        public List<string> GetFileNames()
        {
            var names = new List<string>();
            if (ObjectiveBank != null)
            {
                foreach (string name in ObjectiveBank.GroupNames)
                {
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }
            if (TheoryBank != null)
            {
                foreach (string name in TheoryBank.GroupNames)
                {
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }
            return names;
        }
        /// <summary>
        /// Same merge as GetFileNames, but over each bank's enabled names.
        /// </summary>
        public List<string> GetEntries()
        {
            var names = new List<string>();
            if (ObjectiveBank != null)
            {
                foreach (string name in ObjectiveBank.GetEnabledNames())
                {
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }
            if (TheoryBank != null)
            {
                foreach (string name in TheoryBank.GetEnabledNames())
                {
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }
            return names;
        }
        public bool HasObjectiveBank()
        {
            return ObjectiveBank != null;
        }
        public bool HasTheoryBank()
        {
            return TheoryBank != null;
        }
        /// <summary>
        /// Case-insensitive match on the Objective name. Any other string, including Theory or an
        /// unknown type, returns the theory bank, which may be null. A null examType throws.
        /// </summary>
        public ExamSection GetBank(string examType)
        {
            if (examType.Equals(ExamType.Objective.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return ObjectiveBank;
            }
            return TheoryBank;
        }
        /// <summary>
        /// Returns a new list holding a copy of the active names, so callers may change it without
        /// touching the bank; it is empty when there is no objective bank.
        /// </summary>
        public List<string> GetObjectiveTopics()
        {
            var topics = new List<string>();
            if (!HasObjectiveBank())
            {
                return topics;
            }
            topics.AddRange(ObjectiveBank.GetActiveNames());
            return topics;
        }
        /// <summary>
        /// Short form: group names per bank, extra content only when it has entries, plus icon and
        /// name. Missing banks are left out instead of stored as null.
        /// </summary>
        public Dictionary<string, object> BuildSummary()
        {
            var summary = new Dictionary<string, object>();
            summary[StringTable.IconField()] = Icon;
            if (HasObjectiveBank())
            {
                summary[StringTable.ObjectiveField()] = ObjectiveBank.GroupNames;
            }
            if (HasTheoryBank())
            {
                summary[StringTable.TheoryField()] = TheoryBank.GroupNames;
            }
            if (ExtraContent != null && ExtraContent.GetCount() > 0)
            {
                summary[StringTable.ExtraField()] = ExtraContent.GetSummary();
            }
            summary[StringTable.NameField()] = ContentName;
            return summary;
        }
        /// <summary>
        /// Same keys as BuildSummary, but each bank appears in its full dictionary form instead of
        /// its group names.
        /// </summary>
        public Dictionary<string, object> BuildDetailedSummary()
        {
            var summary = new Dictionary<string, object>();
            summary[StringTable.IconField()] = Icon;
            if (HasObjectiveBank())
            {
                summary[StringTable.ObjectiveField()] = ObjectiveBank.ToDictionary();
            }
            if (HasTheoryBank())
            {
                summary[StringTable.TheoryField()] = TheoryBank.ToDictionary();
            }
            if (ExtraContent != null && ExtraContent.GetCount() > 0)
            {
                summary[StringTable.ExtraField()] = ExtraContent.GetSummary();
            }
            summary[StringTable.NameField()] = ContentName;
            return summary;
        }
        public enum EXAM_MODES : int
        {
            Practice = 0,
            Study = 1,
            Mock = 2
        }
        public enum ExamType : int
        {
            Objective = 0,
            Theory = 1
        }
        public const string ContentNameKey = "contentname";
        public const string ContentVersionKey = "contentversion";
        public const string ContentIdKey = "contentid";
        public const string CompanyNameKey = "companyname";
        public const string AuthorIdKey = "authorid";
        public const string RevisionKey = "revision";
        public const string DefaultExamModeKey = "defaultexammode";
        public const string DefaultExamTimeKey = "defaultexamtime";
        public const string EnableExamModeKey = "enableexammode";
        public const string EnableExamTimeKey = "enableexamtime";
        public const string EnableShuffleQuestionKey = "enableshufflequestion";
        public const string EnableShuffleOptionKey = "enableshuffleoption";
        public const string DefaultShuffleQuestionKey = "defaultshufflequestion";
        public const string DefaultShuffleOptionKey = "defaultshuffleoption";
        public const string DefaultExampleUsernameKey = "defaultexampleusername";
        public const string SeasonNameKey = "seasonname";
        public const string QuestionCountKey = "questioncount";
        public const string ObjectiveQuestionCountKey = "objective_questioncount";
        public const string TheoryQuestionCountKey = "theory_questioncount";
        public const string IconKey = "icon";
        public const string MiscKey = "misc";
        public const string MergeInfoKey = "mergeinfo";
        /// <summary>
        /// Defaults that remain whenever the optional season, icon or merge fields are absent from
        /// the package data.
        /// </summary>
        private string seasonName = StringTable.DefaultSeasonName();
        public string Icon = StringTable.GetString3();
        public string Misc = StringTable.GetString3();
        public string MergeInfo = StringTable.GetString3();
        public const int KeyLength = 8;
        public const string SettingsFileName = "ssetting.tds";
    }
}
