using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App;
using App.Controls;
using Dialogs;

using Newtonsoft.Json;

namespace App.Navigation
{
    /// <summary>
    /// Class for storing and packaging definitions of data
    /// </summary>
    class HelpCatalog
    {
        // the singleton
        private static HelpCatalog _instance;

        /// <summary>
        /// What is the contents of the glossary file
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _entries;

        /// <summary>
        /// Normalized lowercase version of the keys
        /// For lookups
        /// </summary>
        private Dictionary<string, string> _normalizedKeys;

        /// <summary>
        /// Index the glossary file
        /// </summary>
        public HelpCatalog()
        {
            // read in glossary file
            string json = Hasher.LoadText(StringHelpers.CombinePaths(new string[] { AppState.ResourceDirectory, AppState.TemplateFileName }), StringTable.GetString3(), null);

            // remove new lines from HTML strings
            Regex remove = new Regex(StringTable.GlossaryLineBreakPattern());
            // Line breaks inside strings are collapsed before parsing, since raw newlines inside
            // JSON string values would fail to deserialize.
            json = remove.Replace(json, StringTable.GlossaryReplacement());

            Regex removeBeforeNewlines = new Regex(StringTable.GlossaryTrailingPattern());
            json = removeBeforeNewlines.Replace(json, StringTable.GlossaryReplacement());

            // Any parse failure throws here, during construction, so Instance() would keep
            // throwing on every call.
            _entries = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json);

            _normalizedKeys = new Dictionary<string, string>();

            // add each key perturbed a bit
            foreach (string key in _entries.Keys)
            {
                // Normalized keys that collide after normalization keep only the last original
                // key.
                _normalizedKeys[key.Replace(StringTable.GetString49(), StringTable.GetString3()).ToLower()] = key;
            }
        }

        /// <summary>
        /// Get the entry for a key
        /// </summary>
        public Dictionary<string, string> GetEntry(string key)
        {
            // pre-fix the key the same as in the constructor
            key = key.Replace(StringTable.GetString49(), StringTable.GetString3()).ToLower();

            // Lookup needs the same normalization as indexing, or a differently cased key would
            // miss.
            if (_normalizedKeys.ContainsKey(key))
            {
                return _entries[_normalizedKeys[key]];
            }

            // A miss returns a new empty map, never null, so callers test Count.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Get all the keys of this glossary
        /// </summary>
        public List<string> ListTopics()
        {
            return _entries.Keys.ToList();
        }

        /// <summary>
        /// Get the original key that matches a key
        /// </summary>
        public string GetDisplayKey(string key)
        {
            // pre-fix the key the same as in the constructor
            key = key.Replace(StringTable.GetString49(), StringTable.GetString3()).ToLower();

            if (_normalizedKeys.ContainsKey(key))
            {
                return _normalizedKeys[key];
            }

            // A miss returns the empty-string constant, which the panel tests with IsNullOrEmpty.
            return StringTable.GetString3();
        }

        /// <summary>
        /// Return the content in the key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string FormatHelp(string key)
        {
            Dictionary<string, string> itemInfo = GetEntry(key);
            if (itemInfo.Count == 0)
            {
                return StringTable.GetString3();
            }

            string result = StringTable.GetString3();

            // Every entry must carry all six fields; a missing one throws KeyNotFoundException.
            string keyws = itemInfo[StringTable.HelpKeywordsKey()].Trim(); string description = itemInfo[StringTable.HelpDescriptionKey()].Trim();
            string intro = itemInfo[StringTable.HelpIntroKey()].Trim(); string resp = itemInfo[StringTable.HelpResponseKey()].Trim();
            string skill = itemInfo[StringTable.HelpSkillKey()].Trim(); string example = itemInfo[StringTable.HelpExampleKey()].Trim();

            // append one to the other but skip any key/value pair that doesn't exist
            if (description.Length > 0)
            {
                result += string.Format(StringTable.HelpHeadingFormat(), StringTable.HelpDescriptionLabel(), description);
            }

            if (keyws.Length > 0)
            {
                result += string.Format(StringTable.HelpSectionFormat(), StringTable.HelpKeywordsLabel(), keyws);
            }

            if (skill.Length > 0)
            {
                result += string.Format(StringTable.HelpSectionFormat(), StringTable.HelpSkillLabel(), skill);
            }

            if (intro.Length > 0)
            {
                result += string.Format(StringTable.HelpSectionFormat(), StringTable.HelpIntroLabel(), intro);
            }

            if (resp.Length > 0)
            {
                result += string.Format(StringTable.HelpSectionFormat(), StringTable.HelpResponseLabel(), resp);
            }

            if (example.Length > 0)
            {
                result += string.Format(StringTable.HelpSectionFormat(), StringTable.HelpExampleLabel(), example);
            }

            // The footer is always appended after trimming, so even an entry with every field
            // empty ends in the footer.
            return result.Trim() + StringTable.HelpFooter();
        }

        /// <summary>
        /// Get a single instance of glossary
        /// </summary>
        /// <returns></returns>
        public static HelpCatalog Instance()
        {
            // Lazy creation without locking; it is meant to be called from the UI thread only.
            if (_instance == null)
            {
                _instance = new HelpCatalog();
            }

            return _instance;
        }
    }
}
