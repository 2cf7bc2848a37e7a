/*
 * Turns free text into terms and numeric vectors, and ranks keyword phrases. Tokenize,
 * StemDocument and DocumentEntities split, filter and stem text using regex patterns and
 * comma-separated stop-word lists read from Localization.Strings. GetDocumentTerms joins stemmed
 * single words with filtered two-word n-grams; GetCorpusTerms builds a sorted vocabulary from
 * these, and CodeDocument maps a document onto that vocabulary as counts. A second path works
 * around a key entity: prev and next collect n-grams within a radius of it, and CorpusEntityTerms
 * and CodeDocumentForEntity turn them into a vocabulary and weights. RakeScore ranks candidate
 * phrases by degree over frequency, and LevenshteinDistance gives the edit distance between two
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Text.RegularExpressions;
public class TextParser
{
    /// <summary>
    /// Loaded once, when the type is first used. Callers split it on ',' and compare whole entries,
    /// so items must match exactly, with no added spaces.
    /// </summary>
    static string kStopWords_generic = Localization.Strings.stop_words();
    static string kStopWords_entity = Localization.Strings.move_words();
    /// <summary>
    /// Parses a string into a list of possibly duplicated words
    /// </summary>
    /// <param name="document"></param>
    /// <param name="strStopWords"></param>
    /// <returns></returns>
    public static List<string> Tokenize(string document, string strStopWords = "")
    {
        // An empty argument falls back to the generic list. A null argument throws here, at
        // .Length.
        if (strStopWords.Length == 0)
        {
            strStopWords = kStopWords_generic;
        }
        // The text is lowercased before the split and the stop-word check, so stop words only
        // match if they are listed in lower case.
        document = document.ToLower();
        List<string> tokens_list = new List<string>();
        string[] entries = Regex.Split(document, Localization.Strings.nonText(), RegexOptions.IgnoreCase);
        string[] stopWords = strStopWords.Split(',');
        PorterStemmer theStemmer = new PorterStemmer();
        if (entries != null && entries.Length > 0)
        {
            foreach (string entry in entries)
            {
                // Empty split pieces are dropped. Stop words are tested on the raw word before
                // stemming, and what is kept is the stemmed form, duplicates included.
                if (entry.Length > 0 && !stopWords.Contains(entry))
                {
                    string stemmedWord = theStemmer.StemWord(entry);
                    tokens_list.Add(stemmedWord);
                }
            }
        }
        return tokens_list;
    }
    /// <summary>
    /// Returns a vector-list of term frequencies from a tokens list for a document
    /// </summary>
    /// <param name="tokens"></param>
    /// <returns></returns>
    public static Dictionary<string, int> TermFreq(List<string> tokens)
    {
        // Counts each distinct token. For example, ["a", "b", "a"] gives {a: 2, b: 1}.
        Dictionary<string, int> voc = new Dictionary<string, int> { };
        foreach (string entry in tokens)
        {
            if (voc.ContainsKey(entry))
            {
                voc[entry] = voc[entry] + 1;
            }
            else
            {
                voc[entry] = 1;
            }
        }
        return voc;
    }
    /// <summary>
    /// Returns the full document with the words stemmed in it
    /// </summary>
    /// <param name="document"></param>
    /// <returns></returns>
    public static string StemDocument(string document)
    {
        PorterStemmer stemmer = new PorterStemmer();
        document = document.ToLower();
        // Each match of the pattern is replaced by its stemmed form, and text between matches is
        // left as it is. The document keeps its layout, which DocumentEntities then splits.
        document = Regex.Replace(document, Localization.Strings.nonText_withoutSpace(), ((mt) => stemmer.StemWord(mt.Value)), RegexOptions.IgnoreCase);
        return document;
    }

    public static List<string> GetDocumentTerms(string document)
    {
        string[] exceptionSet = kStopWords_generic.Split(',');
        // Single tokens are kept only if longer than one character. The phrase part stems the
        // whole document, splits it into entities and pairs neighbours into two-word n-grams.
        List<string> itemsFromText = Tokenize(document, kStopWords_generic).FindAll(string_ => string_.Length > 1);
        List<string> itemsFromEntities = NGrams(DocumentEntities(StemDocument(document), Localization.Strings.empty()), 2, Localization.Strings.space());
        List<string> exceptionallySelectedEntities = new List<string> { };
        string[] stopPhrases = new string[] { Localization.Strings.becausedOf(), Localization.Strings.thereToThe(), Localization.Strings.ofAndA(), Localization.Strings.toAndA(), Localization.Strings.onAndA(), Localization.Strings.andAnd() };
        /* This code goes over all found phrases, check if there are repeating characters, (e.g: ... ),
         * Check if any of the stop phrases exist in the found phrases
         */
        foreach (string ngram in itemsFromEntities)
        {
            if (!Regex.IsMatch(ngram, Localization.Strings.andEquals3OrMore()))
            {
                // A bigram is scanned word by word from the left. It is kept as soon as a word
                // outside the generic stop list appears, and dropped if a stop phrase word comes
                // first. For example, if "of" is in the stop list and "rate" is not, "of rate" is
                // kept because of "rate".
                string[] words = ngram.Split(' ');
                foreach (string word in words)
                {
                    if (stopPhrases.Contains(word))
                    {
                        break;
                    }
                    else if (!exceptionSet.Contains(word))
                    {
                        exceptionallySelectedEntities.Add(ngram);
                        break;
                    }
                }
            }
        }

        // Duplicates are kept on purpose, so TermFreq in CodeDocument can count repeated terms.
        itemsFromText.AddRange(exceptionallySelectedEntities);
        return itemsFromText;
    }
    /// <summary>
    /// Returns a list of terms from a corpus
    /// </summary>
    /// <param name="corpus"></param>
    /// <returns></returns>
    public static List<string> GetCorpusTerms(List<string> corpus)
    {
        List<string> termSet = new List<string> { };
        foreach (string document in corpus)
        {
            List<string> termsInDocument = GetDocumentTerms(document);
            termSet.AddRange(termsInDocument);
            // Taking Distinct after each document keeps the list small. The final Sort uses the
            // default culture-aware string order, so term positions depend on the current culture.
            termSet = termSet.Distinct().ToList();
        }
        termSet.Sort();
        return termSet;
    }
    /// <summary>
    /// Codes a document based on terms
    /// </summary>
    /// <param name="document"></param>
    /// <param name="terms"></param>
    /// <returns></returns>
    public static List<double> CodeDocument(string document, List<string> terms)
    {
        // The result has one slot per entry of terms, in the same order, so vectors are only
        // comparable when built against the same term list. For example, terms [a, b, c] and
        // document terms a, a, c give [2, 0, 1].
        Dictionary<string, int> termFreq = TermFreq(GetDocumentTerms(document));
        List<double> freqs = new List<double>();
        foreach (string term in terms)
        {
            int termCount = termFreq.ContainsKey(term) ? termFreq[term] : 0;
            freqs.Add(termCount);
        }
        return freqs;
    }

    public static List<string> SplitSentence(string document)
    {
        string sentence_split_pattern_regex = Localization.Strings.veryOf();
        // Regex.Split keeps empty pieces, for example at the start or end. CandidateKeywords skips
        // these after trimming.
        return Regex.Split(document, sentence_split_pattern_regex).ToList();
    }

    public static List<string> CandidateKeywords(string document)
    {
        List<string> sentences = SplitSentence(document);
        // The comma-separated stop list is turned into one regex by replacing each comma with the
        // placeholder string and wrapping it in the start and end strings. Both the split and the
        // later Replace use this pattern.
        string stop_word_pattern = Localization.Strings.Empty() + kStopWords_generic.Replace(Localization.Strings.Comma(), Localization.Strings.placeHolder()) + Localization.Strings.stopWordPatternEnd();
        List<string> phrases = new List<string> { };
        foreach (string sentence in sentences)
        {
            // Splitting at stop words leaves the runs of words between them as candidate phrases.
            string[] current_words = Regex.Split(sentence, stop_word_pattern, RegexOptions.IgnoreCase);
            foreach (string currentRaw in current_words)
            {
                string current = currentRaw.Trim();
                Match nonWanted_match = Regex.Match(current, Localization.Strings.entities());
                if (current.Length > 0)
                {
                 
                    // A piece is dropped only when the entities pattern matches the whole trimmed
                    // piece. A partial match still keeps it.
                    if (!nonWanted_match.Success || !nonWanted_match.Value.Equals(current))
                    {
                       
                        // Only one trailing comma string is removed.
                        if (current.EndsWith(Localization.Strings.Comma()))
                        {
                            current = current.Substring(0, current.Length - 1);
                        }
                        phrases.Add(Regex.Replace(current, stop_word_pattern, Localization.Strings.empty() ));
                    }
                }
            }
        }
        return phrases;
    }

    public static Dictionary<string, int> WordFreq(List<string> keywords)
    {
        List<string> words = new List<string> { };
        foreach (string candidate in keywords)
        {
            // Every word of every phrase is counted, so a word in three phrases has frequency 3.
            words.AddRange(Regex.Split(candidate, Localization.Strings.wsp_pattern()));
        }
        return TermFreq(words);
    }

    public static Dictionary<string, int> WordDegree(List<string> keywords)
    {
        Dictionary<string, int> degrees = new Dictionary<string, int> { };
        foreach (string keyword in keywords)
        {
            string[] words = Regex.Split(keyword, Localization.Strings.wsp_pattern(), RegexOptions.IgnoreCase);
            foreach (string word in words)
            {
                if (degrees.ContainsKey(word))
                {
                    // Degree adds the length of each phrase the word appears in, counting repeats.
                    // For example, phrases "deep learning" and "learning" give deep 2 and learning
                    // 2+1 = 3.
                    degrees[word] = degrees[word] + words.Length;
                }
                else
                {
                    degrees[word] = words.Length;
                }
            }
        }
        return degrees;
    }

    public static Dictionary<string, double> DegreeFreqRatio(List<string> keywords)
    {
        Dictionary<string, int> degree = WordDegree(keywords);
        Dictionary<string, int> freq = WordFreq(keywords);
        Dictionary<string, double> ratio = new Dictionary<string, double> { };
        foreach (string key in degree.Keys)
        {
            // Each key of degree is looked up in freq, which relies on both being split with the
            // same whitespace pattern. Continuing the example: deep 2/1 = 2, learning 3/2 = 1.5.
            ratio[key] = (double)degree[key] / freq[key];
        }
        return ratio;
    }

    public static List<KeyValuePair<string, double>> RakeScore(string document)
    {
        List<string> keywords = CandidateKeywords(document.ToLower().Trim());
        Dictionary<string, double> ratio = DegreeFreqRatio(keywords);
        // Repeated phrases are scored once. The ratios still reflect every occurrence, because
        // they were built from the full list.
        List<string> vocabulary = keywords.Distinct().ToList();
        List<KeyValuePair<string, double>> scores = new List<KeyValuePair<string, double>>();
        foreach (string keyword in vocabulary)
        {
            string[] split_keyword = Regex.Split(keyword, Localization.Strings.wsp_pattern());
            double rakeScore = 0;
            foreach (string word in split_keyword)
            {
                // A phrase's score is the sum of its words' ratios. For example, "deep learning"
                // gives 2 + 1.5 = 3.5 and "learning" gives 1.5.
                rakeScore = rakeScore + ratio[word];
            }

            scores.Add(new KeyValuePair<string, double>(keyword, rakeScore));
        }
        // Negating CompareTo sorts highest scores first. List.Sort is not stable, so the order of
        // tied phrases is not fixed.
        scores.Sort((a, b) => -a.Value.CompareTo(b.Value));
        return scores;
    }

    public static string CleanupEntity(string entity)
    {
        // Pattern matches are removed first, then whitespace runs are collapsed to the space
        // string, and the result is trimmed.
        entity = Regex.Replace(entity, Localization.Strings.tags_punctuationChars(), Localization.Strings.empty(), RegexOptions.IgnoreCase);
        entity = Regex.Replace(entity, Localization.Strings.wsp_pattern(), Localization.Strings.space(), RegexOptions.IgnoreCase);
        return entity.Trim();

    }

    public static List<string> DocumentEntities(string document, string mainEntity = "")
    {
        string entity_split_pattern = Localization.Strings.empty();
        document = document.ToLower().Trim();
        if (mainEntity.Length > 0)
        {
            // Regex.Escape makes regex metacharacters in mainEntity match literally inside the
            // built split pattern.
            entity_split_pattern = Localization.Strings.i() + Regex.Escape(mainEntity) + Localization.Strings.vf_pattern();

        }
        else
        {
            entity_split_pattern = Localization.Strings.oper_frag();
        }
        string[] entities = Regex.Split(document, entity_split_pattern, RegexOptions.IgnoreCase);
        List<string> found_entities = new List<string> { };
        foreach (string entity in entities)
        {
            string foundEntity = entity.Trim();
            // A piece equal to mainEntity is kept uncleaned, so IndexOf in DocumentEntityTerms can
            // find it. Pieces that end up empty are dropped.
            foundEntity = foundEntity.Equals(mainEntity) ? foundEntity : CleanupEntity(foundEntity);
            if (foundEntity.Length > 0)
            {
                found_entities.Add(foundEntity);
            }

        }
        return found_entities;
    }

    public static List<List<string>> CorpusEntities(List<string> corpus, List<string> mainEntities)
    {
        List<List<string>> corpusEntities = new List<List<string>> { };
        int i = 0;
        foreach (string doc in corpus)
        {
            // Documents and entities are paired by position. mainEntities needs at least as many
            // items as corpus, or the index goes out of range.
            List<string> docEntities = DocumentEntities(doc, mainEntities[i]);
            corpusEntities.Add(docEntities);
            i++;
        }
        return corpusEntities;
    }

    public static List<string> NGrams(List<string> wordList, int n, string sep = " ")
    {
        List<string> N_grams = new List<string> { };
        int len = wordList.Count;
        // Builds contiguous n-grams by recursion, dropping the first word each time. For example,
        // [a, b, c] with n 2 gives "a b", then the recursion on [b, c] hits n == len and adds "b
        // c".
        if (n > len) { return N_grams; }
        if (n == len)
        {
            N_grams.Add(Common.Join(sep, wordList));
            return N_grams;
        }
        N_grams.Add(Common.Join(sep, wordList.GetRange(0, n)));
        List<string> nskips_1Grams = NGrams(wordList.GetRange(1, len - 1), n, sep);
        N_grams.AddRange(nskips_1Grams);
        return N_grams;
    }

    public static List<string> NGrams(List<string> wordList, List<int> Ns, string sep = " ")
    {
        List<string> N_grams = new List<string> { };
        foreach (int n in Ns)
        {
            // Results for each n are appended in the order of Ns, and duplicates are kept.
            N_grams.AddRange(NGrams(wordList, n, sep));
        }
        return N_grams;
    }

    private static List<string> prev(List<string> entitylist, int index, int radius)
    {
        // Index 0 has nothing before it. A negative index, where IndexOf found no entity, is
        // caught by the second check below and also gives an empty list.
        if (entitylist.Count == 0 || index == 0)
        {
            return new List<string> { };
        }
        int start = Math.Max(0, index - radius);
        if (index <= 0)
        {
            return new List<string> { };
        }
        // The window is up to radius words just before index. For example, index 4 with radius 2
        // uses positions 2 and 3. Its n-grams are built for each size that
        // ShuffleClass.RangeFrom(radius, 1) yields.
        return NGrams(entitylist.GetRange(start, index - start), ShuffleClass.RangeFrom(radius, 1).ToList(), Localization.Strings.space());
    }
    /// <param name="entitylist">entitylist</param>
    /// <param name="index">index</param>
    /// <param name="radius">radius</param>
    /// <returns>next terms of the list</returns>
    private static List<string> next(List<string> entitylist, int index, int radius)
    {
        int count = entitylist.Count;
        // step is the exclusive end of the window. With count 5, index 1, radius 3, it takes
        // positions 2, 3 and 4, radius words.
        int step = Math.Min(count, index + radius + 1);
        // If the entity is the last item, nothing follows it, so the result is empty.
        if (index >= count - 1)
        {
            return new List<string> { };
        }
        return NGrams(entitylist.GetRange(index + 1, step - index - 1), ShuffleClass.RangeFrom(radius, 1).ToList(), Localization.Strings.space());
    }

    public static List<string> DocumentEntityTerms(string document, string keyEntity, int radius)
    {
        List<string> targetTerms = new List<string> { };

        List<string> documentEntities = DocumentEntities(document, keyEntity);

        // The entity's first occurrence is used, and -1 if it is absent.
        int entityIndex = documentEntities.IndexOf(keyEntity);
        targetTerms = prev(documentEntities, entityIndex, radius);
        targetTerms.AddRange(next(documentEntities, entityIndex, radius));
        targetTerms = targetTerms.Distinct().ToList();
        targetTerms.Sort();
        // The stop-word filter compares whole terms, so a multi-word n-gram is removed only if the
        // entire string equals a stop word.
        string[] eliminators =  kStopWords_generic.Split(',');
        List<string> finalTerms = new List<string> { };
        foreach (string term in targetTerms)
        {
            if (!eliminators.Contains(term))
            {
                finalTerms.Add(term);
            }
        }
        return finalTerms;
    }

    public static List<string> CorpusEntityTerms(List<string> corpus, List<string> keyEntities, int radius)
    {
        List<string> allTerms = new List<string> { };
        int i = 0;
        foreach (string doc in corpus)
        {
            // Each document is paired with the key entity at the same position, so keyEntities
            // must be at least as long as corpus.
            allTerms.AddRange(DocumentEntityTerms(doc, keyEntities[i], radius));
            i++;
        }
        // The union over all documents is sorted in the same culture-aware order as
        // GetCorpusTerms. This fixes the vector slot order for CodeDocumentForEntity.
        allTerms = allTerms.Distinct().ToList();
        allTerms.Sort();
        return allTerms;
    }

    public static List<double> CodeDocumentForEntity(string document, string keyentity, List<string> terms, int radius)
    {
        List<string> documentEntities = DocumentEntities(document, keyentity);
        int index = documentEntities.IndexOf(keyentity);
        int count = documentEntities.Count;
        List<double> freqs = new List<double>();
        List<string> prev_terms = prev(documentEntities, index, radius);
        List<string> next_terms = next(documentEntities, index, radius);
        foreach (string term in terms)
        {
            double weight = 0;
            // A term found before the entity weighs 1 and wins over one found after it, which
            // weighs 0.5. Terms found in neither give 0.
            if (prev_terms.Contains(term))
            {
                weight = 1;
            }
            else if (next_terms.Contains(term))
            {
                weight = 0.5;
            }
            freqs.Add(weight);
        }
        return freqs;
    }

    public static int LevenshteinDistance(string queryText, string targetText)
    {
        int n = queryText.Length;
        int m = targetText.Length;
        // The matrix has (n+1)×(m+1) cells and is allocated before the empty-string checks.
        int[,] d = new int[n + 1, m + 1];

        if (n == 0)
        {
            return m;
        }

        if (m == 0)
        {
            return n;
        }

        // The empty loops fill the first column and row through their increment clauses: d[i,0] =
        // i, then i moves on.
        for (int i = 0; i <= n; d[i, 0] = i++)
        {
        }
        for (int j = 0; j <= m; d[0, j] = j++)
        {
        }
        for (int i = 1; i <= n; i++)
        {
            for (int j = 1; j <= m; j++)
            {
                int cost = (targetText[j - 1] == queryText[i - 1]) ? 0 : 1;
                // Each cell takes the cheapest of a deletion, an insertion or a substitution,
                // where a substitution costs 0 when the characters match. For example, "kitten" to
                // "sitting" gives 3.
                d[i, j] = Math.Min(
                    Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                    d[i - 1, j - 1] + cost);
            }
        }
        return d[n, m];

    }

}
