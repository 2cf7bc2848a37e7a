/*
 * Scores how alike two texts are with a TF-IDF weighted cosine similarity. Each text is split by a
 * regular expression into tokens, and stop words are removed. Term frequencies are computed per
 * text, and token weights come from both texts taken together. The weighted vectors are then
 * compared by cosine. TextSimilarity2 chains these steps; the other methods are public building
 * blocks working on the token lists and vectors they produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Navigation
{
    /// <summary>
    /// Text similarity tool
    /// </summary>
    internal class TextSimilarity
    {
        private static string stopWords = StringTable.GetString285();
        private static string splitPattern = StringTable.GetString279();
        public static List<string> Tokenize(string text)
        {
            var tokens = new List<string>();
            string[] parts = System.Text.RegularExpressions.Regex.Split(text, splitPattern);
            // Stop words are one string split on the first character of another table entry.
            // Matching is exact and case-sensitive, and empty pieces from the regex split are
            // dropped.
            string[] stopWordList = stopWords.Split(new char[] { StringTable.GetString68()[0] });
            if (parts != null && parts.Length > 0)
            {
                foreach (string part in parts)
                {
                    if (part.Length > 0 && !stopWordList.Contains(part))
                    {
                        tokens.Add(part);
                    }
                }
            }
            return tokens;
        }
        /// <summary>
        /// Each occurrence adds 1/n, so the values sum to 1. Example: [a, b, a] gives a = 2/3 and b
        /// = 1/3. An empty list yields an empty map.
        /// </summary>
        public static Dictionary<string, double> TermFrequency(List<string> tokens)
        {
            var frequencies = new Dictionary<string, double>();
            double count = tokens.Count;
            foreach (string token in tokens)
            {
                if (frequencies.ContainsKey(token))
                {
                    frequencies[token] += 1 / count;
                }
                else
                {
                    frequencies[token] = 1 / count;
                }
            }
            return frequencies;
        }
        /// <summary>
        /// Weight is the plain ratio of document count to the number of documents containing the
        /// token, with no logarithm. Distinct makes each token count once per document. Example:
        /// with two documents, a token in both gets 2/2 = 1 and a token in one gets 2/1 = 2.
        /// </summary>
        public static Dictionary<string, double> InverseDocumentFrequency(List<List<string>> documents)
        {
            var documentCounts = new Dictionary<string, double>();
            double count = documents.Count;
            foreach (List<string> document in documents)
            {
                foreach (string token in document.Distinct())
                {
                    if (documentCounts.ContainsKey(token))
                    {
                        documentCounts[token] += 1;
                    }
                    else
                    {
                        documentCounts[token] = 1;
                    }
                }
            }
            var keys = documentCounts.Keys;
            var weights = new Dictionary<string, double>();
            foreach (string token in keys)
            {
                weights[token] = count / documentCounts[token];
            }
            return weights;
        }
        /// <summary>
        /// Every token must have a weight or the lookup throws; TextSimilarity2 meets this by
        /// building the weights from the same token lists.
        /// </summary>
        public static Dictionary<string, double> ApplyWeights(List<string> tokens, Dictionary<string, double> weights)
        {
            var weighted = new Dictionary<string, double>();
            var frequencies = TermFrequency(tokens);
            foreach (string token in frequencies.Keys)
            {
                weighted[token] = frequencies[token] * weights[token];
            }
            return weighted;
        }
        /// <summary>
        /// Sums products over tokens present in both maps; a token in only one contributes nothing.
        /// </summary>
        public static double DotProduct(Dictionary<string, double> first, Dictionary<string, double> second)
        {
            double sum = 0;
            foreach (string token in first.Keys)
            {
                if (second.ContainsKey(token))
                {
                    sum += first[token] * second[token];
                }
            }
            return sum;
        }
        public static double Magnitude(Dictionary<string, double> vector)
        {
            return Math.Sqrt(DotProduct(vector, vector));
        }
        /// <summary>
        /// Gives NaN if either vector is empty or all zero, since both numerator and denominator
        /// are zero; TextSimilarity2 returns early on empty token lists.
        /// </summary>
        public static double CosineSimilarity(Dictionary<string, double> first, Dictionary<string, double> second)
        {
            return DotProduct(first, second) / (Magnitude(first) * Magnitude(second));
        }
        /// <summary>
        /// Returns 0 when either text has no tokens after filtering. Example: [cat, sat] and [cat,
        /// ran] give weights cat 1, sat 2 and ran 2. The vectors are {cat 0.5, sat 1} and {cat 0.5,
        /// ran 1}. The dot product is 0.25 and each magnitude is the square root of 1.25, so the
        /// score is 0.25 / 1.25 = 0.2.
        /// </summary>
        public static double TextSimilarity2(string first, string second)
        {
            List<string> firstTokens = Tokenize(first);
            List<string> secondTokens = Tokenize(second);
            if (firstTokens.Count == 0 || secondTokens.Count == 0)
            {
                return 0;
            }
            var weights = InverseDocumentFrequency(new List<List<string>> { firstTokens, secondTokens });
            var firstVector = ApplyWeights(firstTokens, weights);
            var secondVector = ApplyWeights(secondTokens, weights);
            return CosineSimilarity(firstVector, secondVector);
        }
    }
}
