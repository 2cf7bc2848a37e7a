/*
 * Loads a vocabulary from an encoded string into a map from section name to word-and-meaning
 * entries. It keeps the section names, and the distinct words of all sections, as arrays.
 * FindClosestWord maps a typed word to the nearest known word, and both lookups run it first, then
 * gather the word's meaning from every section that holds it. Unregistered users get full results
 * only for words starting with A; for any other known word they get a locked form.
 */
using App.Navigation;
using System;
using System.Collections.Generic;
using App.Controls;
using System.Linq;
using System.Windows.Forms;
using Dialogs;
using Admissions;
using AiChat;

using ZenteVia;
using ZenteVia.Properties;
using Newtonsoft.Json;

namespace Chat
{
    class SpellChecker
    {
        private string[] sections;
        private string[] words;
        private Dictionary<string, Dictionary<string, string>> dictionary;

        public SpellChecker(string data)
        {
            List<string> allWords = new List<string>();
            // The input and the VocabularyKey resource go through Hasher.eoi, and the result is
            // parsed as JSON.
            string json = Hasher.eoi(data, Resources.VocabularyKey, null);
            dictionary = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json);
            sections = dictionary.Keys.ToArray();
            foreach (string item in sections)
            {
                foreach (string key in dictionary[item].Keys)
                {
                    allWords.Add(key);
                }
            }
            // A word listed in several sections appears once in words.
            words = allWords.Distinct().ToArray();
            allWords.Clear();
            GC.Collect();
        }

        public static string FormatPair(string first, string second)
        {
            return string.Format(Resources.HU_HV_MSG, first, second);
        }
        public string FindClosestWord(string word)
        {
            // Input is trimmed and upper-cased, so even an unchanged result comes back in that
            // form. Words under three characters skip matching.
            word = word.Trim().ToUpper();
			var length = word.Length;
            if (words.Contains(word) || length < 3)
                return word;

            // For length 4, candidates may differ by up to 2 characters in length and a distance
            // of 2 is accepted. For length 10 the gap grows to 8 but the accepted distance stays
            // 2.
            var maxLengthGap = Math.Max(0, length - 2); 
            var maxDistance = Math.Min(2, length/2);

            var bestDistance = 100;
            string bestMatch = Resources.Empty;

            foreach (var candidate in words) {
				var candidateLength = candidate.Length;

                if (Math.Abs(length - candidateLength) > maxLengthGap)
                    continue;

				var distance = TextTools.ComputeEditDistance(word, candidate);
				
				// A strictly lower distance always takes the lead. On a tie within maxDistance, a
				// candidate that is a prefix or suffix of the word, or the reverse, takes over.
				// bestDistance then drops by one, so later candidates at the old distance no
				// longer tie.
				if (distance < bestDistance) { 
					bestDistance = distance;
					bestMatch = candidate;
				}else
				if (distance == bestDistance && distance <= maxDistance) {
					if (candidate.StartsWith (word) || word.StartsWith (candidate) || candidate.EndsWith (word) || word.EndsWith (candidate)) {
						bestDistance = distance - 1;
						bestMatch = candidate;
					}
				}
			}

			// If no candidate came within maxDistance, the normalized input is returned.
			if (bestDistance <= maxDistance)
				return bestMatch;
			
			return word;
        }

        public static string ConvertText(string word)
        {
            return StringHelpers.ReplaceIgnoreCase(Resources.HX_OPEN, Resources.HW_OPEN, word);
        }

        private static string WrapLocked(string word)
        {
            return StringHelpers.ReplaceIgnoreCase(Resources.HY_OPEN, Resources.HW_OPEN, word);
        }

        /// <summary>
        /// Each section that contains the word adds one HZ_HU_HV_MSG entry with the word, the
        /// section and the meaning, in section order. An unknown word gives Resources.Empty.
        /// </summary>
        public string LookupDetails(string word, bool correct = true)
        {
            if(correct)
            	word = FindClosestWord(word);
            if (!words.Contains(word))
                return Resources.Empty;

			// Char code 65 is 'A', so unregistered users receive meanings only for words beginning
			// with A.
			if (!AppState.IsRegistered && (int)(word.ToUpper()[0]) != 65)
                return WrapLocked(word);

            var result = Resources.Empty;
            foreach (var item in sections)
            {
                var entries = dictionary[item];

                if (!entries.ContainsKey(word))
                    continue;

                var meaning = entries[word];
                result += string.Format(Resources.HZ_HU_HV_MSG, word, item, meaning);
            }
            return result;
        }

        /// <summary>
        /// Follows the same rules as LookupDetails, but each entry carries only the section and the
        /// meaning.
        /// </summary>
        public string LookupSummary(string word, bool correct = true)
        {
            if(correct)
            	word = FindClosestWord(word);
            if (!words.Contains(word))
                return Resources.Empty;

			if (!AppState.IsRegistered && (int)(word.ToUpper()[0]) != 65)
                return WrapLocked(word);

            var result = Resources.Empty;
            foreach (var item in sections)
            {
                var entries = dictionary[item];


                if (!entries.ContainsKey(word))
                    continue;

                var meaning = entries[word];

                result += string.Format(Resources.IA_HU_HV_MSG, item, meaning);
            }
            return result;
        }

        public string[] GetWords()
        {
            return words;
        }

        public string[] GetSectionNames()
        {
            return sections;
        }

        /// <summary>
        /// Afterwards both arrays are null and the map is empty.
        /// </summary>
        public void Reset()
        {
            sections = null;
            words = null;

            dictionary.Clear();
        }
    }

}
