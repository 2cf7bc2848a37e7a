/*
 * Static text-analysis helpers: lowercase word tokenizing with an ignore list and kana conversion,
 * occurrence counting, and n-gram building. Key-phrase extraction combines single words with
 * filtered word pairs. RankPhrases splits text into segments and scores each one by the average
 * length of the phrases its tokens appear in. The context helpers collect n-grams just before and
 * after a given delimiter word. The split patterns, stop words and ignore list come from
 * StringTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace App.Controls;

public class TextTools
{
    //無視する言葉の一覧
    private static string ignore = StringTable.GetString285();

    //generate lower case words from text
    public static List<string> TokenizeWords(string text, string ignore_get = "")
    {
        // An empty argument falls back to the shared list.
        if (ignore_get.Length == 0) { ignore_get = ignore; }
        text = text.ToLower();
        List<string> ngram = new();
        string[] word_tyunoyatu = Regex.Split(text, StringTable.GetString267(), RegexOptions.IgnoreCase);
        string[] ign = ignore_get.Split(',');
        KanaConverter kana = new();
        foreach (string word in word_tyunoyatu)
        {
            if (word.Length == 0) { continue; }
            // Ignored words are matched exactly, after lowercasing but before kana conversion.
            if (ign.Contains(word)) { continue; }
            string new_word = kana.Convert(word);
            ngram.Add(new_word);
        }
        return ngram;
    }
    public static Dictionary<string, int> CountOccurrences(List<string> text)
    {
        // For example, ["a","b","a"] gives {a:2, b:1}.
        Dictionary<string, int> kensuu = new();
        foreach (string word in text)
        {
            if (kensuu.ContainsKey(word))
            {
                kensuu[word] += 1;
            }
            else
            {
                kensuu[word] = 1;
            }
        }
        return kensuu;
    }

    public static string NormalizeText(string text)
    {
        KanaConverter ka = new();
        text = text.ToLower();
        // Only matches of the pattern are kana-converted; the rest of the lowercased text is kept
        // as is.
        text = Regex.Replace(text, StringTable.GetString268(), m => ka.Convert(m.Value), RegexOptions.IgnoreCase);
        return text;
    }

    //単語と２語のn-gramを１つのリストへ
    public static List<string> ExtractKeyPhrases(string text)
    {
        string[] ign2 = ignore.Split(',');
        // Single tokens shorter than two characters are dropped.
        List<string> ngram2 = TokenizeWords(text, ignore).FindAll(w => w.Length > 1);
        List<string> pairs = BuildNGrams(SplitOnDelimiter(NormalizeText(text), StringTable.GetString3()), 2, StringTable.GetString49());
        List<string> new_word = new();
        string[] stop_words = new string[]
        {
            StringTable.GetString269(),
            StringTable.GetString270(),
            StringTable.GetString271(),
            StringTable.GetString188(),
            StringTable.GetString272(),
            StringTable.GetString273()
        };
        foreach (string word_each in pairs)
        {
            if (!Regex.IsMatch(word_each, StringTable.GetString274()))
            {
                // Scanning left to right, a pair is rejected at the first stop word and kept at
                // the first part not in the ignore list. A pair made only of ignored words is
                // dropped.
                foreach (string onago in word_each.Split(' '))
                {
                    if (stop_words.Contains(onago))
                    {
                        break;
                    }
                    if (!ign2.Contains(onago))
                    {
                        new_word.Add(word_each);
                        break;
                    }
                }
            }
        }
        // Single words come first and pairs after; duplicates are kept so they can be counted.
        ngram2.AddRange(new_word);
        return ngram2;
    }

    //複数の文章のn-gramを統合
    public static List<string> MergeDistinctSorted(List<string> text_list)
    {
        List<string> ngram = new List<string>();
        foreach (string text in text_list)
        {
            List<string> ngram_localxx99 = ExtractKeyPhrases(text);
            ngram.AddRange(ngram_localxx99);
            // Duplicates are removed as each text is merged. The final list is sorted with the
            // default string comparer.
            ngram = ngram.Distinct().ToList();
        }
        ngram.Sort();
        return ngram;
    }

    //指定した語の出現回数
    public static List<double> GetTermFrequencies(string text, List<string> terms)
    {
        Dictionary<string, int> kensuu = CountOccurrences(ExtractKeyPhrases(text));
        List<double> result = new();
        foreach (string term in terms)
        {
            // Terms that never occur count as 0, and the result keeps the order of terms.
            int count = kensuu.ContainsKey(term) ? kensuu[term] : 0;
            result.Add(count);
        }
        return result;
    }

    //文章を文へ分ける
    public static List<string> SplitSentences(string text)
    {
        string pattern = StringTable.GetString275();
        return Regex.Split(text, pattern).ToList();
    }

    //文を無視する言葉で区切って整える
    public static List<string> SplitAndTrimSegments(string text)
    {
        List<string> sentences = SplitSentences(text);
        // The delimiter fragments are joined around the ignore list after a character
        // substitution, so any ignored word becomes a split point.
        string pattern = StringTable.GetString276() + ignore.Replace(StringTable.GetString68(), StringTable.GetString277()) + StringTable.GetString278();
        List<string> segments = new();
        foreach (string sentence in sentences)
        {
            foreach (string part in Regex.Split(sentence, pattern, RegexOptions.IgnoreCase))
            {
                string segment = part.Trim();
                Match match = Regex.Match(segment, StringTable.GetString279());
                if (segment.Length == 0) { continue; }
                // Segments that match the filter pattern in full are skipped.
                if (match.Success && match.Value.Equals(segment)) { continue; }
                if (segment.EndsWith(StringTable.GetString68()))
                {
                    // One trailing character is removed when the segment ends with that marker.
                    segment = segment.Substring(0, segment.Length - 1);
                }
                segments.Add(Regex.Replace(segment, pattern, StringTable.GetString3()));
            }
        }
        return segments;
    }

    public static Dictionary<string, int> CountTokens(List<string> ngram)
    {
        List<string> word_list = new List<string>();
        foreach (string text in ngram)
        {
            word_list.AddRange(Regex.Split(text, StringTable.GetString280()));
        }
        return CountOccurrences(word_list);
    }

    public static Dictionary<string, int> CountWeightedTokens(List<string> ngram)
    {
        Dictionary<string, int> kensuu = new();
        foreach (string text in ngram)
        {
            string[] word_list = Regex.Split(text, StringTable.GetString280(), RegexOptions.IgnoreCase);
            foreach (string word in word_list)
            {
                if (kensuu.ContainsKey(word))
                {
                    // Each occurrence adds the token count of its phrase. A token in a 3-token
                    // phrase and a 1-token phrase gets 3 + 1 = 4.
                    kensuu[word] += word_list.Length;
                }
                else
                {
                    kensuu[word] = word_list.Length;
                }
            }
        }
        return kensuu;
    }

    //compare for search
    public static Dictionary<string, double> ComputeTokenRatios(List<string> ngram)
    {
        Dictionary<string, int> buimap = CountWeightedTokens(ngram);
        Dictionary<string, int> buimap2 = CountTokens(ngram);
        Dictionary<string, double> buimap3 = new();
        foreach (string s in buimap.Keys)
        {
            // Weighted count over plain count is the average length of the phrases that contain
            // the token. In the example above that is 4 / 2 = 2.
            buimap3[s] = (double)buimap[s] / (double)buimap2[s];
        }
        return buimap3;
    }

    public static List<KeyValuePair<string, double>> RankPhrases(string text)
    {
        List<string> p = SplitAndTrimSegments(text.ToLower().Trim());
        Dictionary<string, double> q = ComputeTokenRatios(p);
        // Repeated segments are scored once.
        List<string> r = p.Distinct().ToList();
        List<KeyValuePair<string, double>> m = new();
        foreach (string s in r)
        {
            string[] ttyy = Regex.Split(s, StringTable.GetString280());
            double ko = 0;
            foreach (string g in ttyy)
            {
                // A segment's score is the sum of its tokens' ratios. Tokens with ratios 2 and 1.5
                // give 3.5.
                ko += q[g];
            }
            m.Add(new KeyValuePair<string, double>(s, ko));
        }
        // Negating the comparison sorts the highest score first.
        m.Sort((x, y) => (-x.Value.CompareTo(y.Value)));
        return m;
    }

    public static string CleanPhrase(string text)
    {
        text = Regex.Replace(text, StringTable.GetString281(), StringTable.GetString3(), RegexOptions.IgnoreCase);
        text = Regex.Replace(text, StringTable.GetString280(), StringTable.GetString49(), RegexOptions.IgnoreCase);
        return text.Trim();
    }

    public static List<string> SplitOnDelimiter(string text, string delimiter = "")
    {
        text = text.ToLower().Trim();
        string p = "";
        // With a delimiter, its escaped text is wrapped into the split pattern so it can come out
        // as a separate piece. Without one, a default pattern is used.
        if (delimiter.Length > 0) { p = StringTable.GetString282() + Regex.Escape(delimiter) + StringTable.GetString283(); } else { p = StringTable.GetString284(); }
        string[] j = Regex.Split(text, p, RegexOptions.IgnoreCase);
        List<string> p6 = new();
        foreach (string j3 in j)
        {
            string p3 = j3.Trim();
            // A piece equal to the lowercased delimiter is restored to the delimiter's original
            // text and not cleaned, so a later IndexOf(delimiter) can find it.
            p3 =    p3.Equals(delimiter.ToLower()) ? delimiter : CleanPhrase(p3) ;
            if (p3.Length > 0)
            {
                p6.Add(p3);
            }
        }
        return p6;
    }
    public static List<List<string>> PairPhrasesWithDelimiters(List<string> text, List<string> delimiters)
    {
        List<List<string>> p6 = new();
        int l = 0;
        foreach (string q in text)
        {
            // delimiters[i] goes with text[i], so delimiters needs at least as many entries as
            // text.
            List<string> p = SplitOnDelimiter(q, delimiters[l]);
            p6.Add(p);
            ++l;
        }
        return p6;
    }
    //xのN-gramを得る
    public static List<string> BuildNGrams(List<string> str_list, int ngram, string joint = " ")
    {
        List<string> str_list2 = new();
        int cs = str_list.Count;
        // With 3 items and n = 4 the result is empty; with n = 3 it is one joined string.
        if (ngram > cs)
        {
            return str_list2;
        }
        if (ngram == cs)
        {
            str_list2.Add(StringHelpers.JoinItemsEnumerable(joint, str_list));
            return str_list2;
        }
        str_list2.Add(StringHelpers.JoinItemsEnumerable(joint, str_list.GetRange(0, ngram)));
        // The recursion drops the first item each time, so [a,b,c] with n = 2 gives two windows,
        // a-b and b-c. Only the first window uses joint; later ones use the StringTable separator.
        List<string> p = BuildNGrams(str_list.GetRange(1, cs - 1), ngram, StringTable.GetString49());
        str_list2.AddRange(p);
        return str_list2;
    }
    //複数のNでN-gramを得る
    public static List<string> BuildNGramsForSizes(List<string> str_list, List<int> ngram, string joint = " ")
    {
        List<string> str_list2 = new();
        foreach (int i in ngram)
        {
            str_list2.AddRange(BuildNGrams(str_list, i, joint));
        }
        return str_list2;
    }

    //指定位置より前のN-gram
    private static List<string> GetPrecedingNGrams(List<string> str_list, int nO_renzoku, int r)
    {
        if(str_list.Count==0||nO_renzoku==0)
        {
            return new();
        }
        // With index 5 and r = 2, this takes items 3 and 4, the up-to-r items ending just before
        // the index.
        int p = Math.Max(0, nO_renzoku - r);
        // This also catches -1, which IndexOf returns when the delimiter is absent.
        if(nO_renzoku<=0) { return new(); }
        return BuildNGramsForSizes(str_list.GetRange(p, nO_renzoku - p), EnumerableExtensions.Range(r, 1).ToList(), StringTable.GetString49());
    }

    //指定位置より後のN-gram
    private static List<string> GetFollowingNGrams(List<string> str_list, int nO_renzoku, int r)
    {
        int surlenn = str_list.Count;
        int whole_len = Math.Min(surlenn, nO_renzoku + r + 1);
        // When the delimiter is the last item there is nothing after it.
        if (nO_renzoku >= surlenn - 1)
        {
            return new();
        }
        // With index 2 and r = 2 in a longer list, this takes items 3 and 4.
        return BuildNGramsForSizes(str_list.GetRange(nO_renzoku + 1, whole_len- nO_renzoku - 1), EnumerableExtensions.Range(r, 1).ToList(), StringTable.GetString49());
    }

    public static List<string> GetContextWords(string text, string sur, int r)
    {
        List<string> h_list = SplitOnDelimiter(text, sur);
        // Only the first occurrence of the delimiter is used.
        int u = h_list.IndexOf(sur);
        List<string> u2 = GetPrecedingNGrams(h_list, u, r);
        List<string> u3 = GetFollowingNGrams(h_list, u, r);
        u2.AddRange(u3);
        u2 = u2.Distinct().ToList();
        u2.Sort();
        string[] no_use = ignore.Split(',');
        List < string > u4 = new();
        foreach (string u1 in u2)
        {
            // Whole n-grams equal to an ignored word are removed after the merge, dedup and sort.
            if (!no_use.Contains(u1))
            {
                u4.Add(u1);
            }
        }
        return u4;
    }

    //ひとつの文章を項目別にn-gram化
    public static List<string> GetContextWordsForAll(List<string> h, List<string> sur, int r)
    {
        List<string> u2 = new();
        int off = 0;
        foreach (string u in h)
        {
            // h[i] is paired with sur[i], so sur needs at least as many entries as h.
            u2.AddRange(GetContextWords(u, sur[off], r));
            off++;
        }
        u2=u2.Distinct().ToList();
        u2.Sort();
        return u2;
    }

    //resultは必ず数値
    public static List<double> ScoreContextMatches(string text, string sur, List<string> n_gram, int r)
    {
        List<string> h_list = SplitOnDelimiter(text, sur);
        int u = h_list.IndexOf(sur);
        List<double> u3 = new();
        List<string> renzokuti_tyu = GetPrecedingNGrams(h_list,u,r);
        List<string> renzokuti_tyushi = GetFollowingNGrams(h_list,u,r);
        foreach (string u4 in n_gram)
        {
            double r4 = 0;
            // An n-gram found before the delimiter scores 1 even if it also appears after it; one
            // found only after scores 0.5.
            if (renzokuti_tyu.Contains(u4))
            {
                r4 = 1;
            }
            else if(renzokuti_tyushi.Contains(u4))
            {
                r4 = 0.5;
            }
            u3.Add(r4);
        }
            return u3;
    }

    //levenshtein_distance
    public static int ComputeEditDistance(string X, string Y)
    {
        int m = X.Length, n = Y.Length;
        int[,] L = new int[m + 1, n + 1];

        // If either string is empty, the distance is the other string's length.
        if (m == 0)
            return n;
        if (n == 0)
            return m;

        for (int i = 0; i <= m; ++i)
            L[i, 0] = i;
        for (int j = 0; j <= n; ++j)
            L[0, j] = j;

        // Fill in the rest of the matrix.
        for (int i = 1; i <= m; ++i)
        {
            for (int j = 1; j <= n; ++j)
            {
                int cost = (Y[j - 1] == X[i - 1]) ? 0 : 1;
                // Each cell takes the cheapest of a deletion, an insertion, or a
                // match/substitution from the diagonal.
                L[i, j] = Math.Min(
                    Math.Min(
                        L[i - 1, j] + 1,
                        L[i, j - 1] + 1
                    ),
                    L[i - 1, j - 1] + cost
                );
            }
        }

        return L[m, n];
    }
}
