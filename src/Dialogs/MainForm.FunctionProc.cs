/*
 * Downloads files over HTTP and provides static text helpers. FileDownloader has three ways to
 * save a URL to a file: a blocking call that returns a bool, an async call that loads the whole
 * body and then invokes a callback, and a streamed async call that reports a 0–1 fraction and
 * hands its callback to AsyncInvoker.InvokeOnUiThread. TextNormalizer builds its regexes and
 * stop-word set once from StringTable. NormalizeText runs a fixed pipeline: dictionary regex
 * replacements, three match-evaluator passes, per-code-point substitution, CleanHtml, a correction
 * pass that runs only when NeedsCorrection allows it, and a final group-swapping pass. The other
 * helpers format numbers and file sizes, change case and test whether the words of one string
 * occur in another.
 */
using App;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;


namespace Dialogs
{
    /// <summary>
    /// Each download method creates its own HttpClient and disposes it when it finishes, so the
    /// methods share no state between calls. Each writes the response body to outputPath, creating
    /// the file or overwriting an existing one.
    /// </summary>
    internal class FileDownloader
    {
        // 阻塞式下载文件
        public static bool DownloadFile(string url, string outputPath)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    // Blocks the calling thread on .Result until the whole body is in memory. A
                    // non-success status makes GetByteArrayAsync throw, and .Result wraps that in
                    // an AggregateException, which the catch below also takes.
                    var bytes = client.GetByteArrayAsync(url).Result;
                    // WriteAllBytes creates or overwrites outputPath. If it throws, the downloaded
                    // bytes are discarded and the method returns false.
                    File.WriteAllBytes(outputPath, bytes);
                    return true;
                }
                catch
                {
                }
            }
            // Reached only after an exception was caught, whether it came from the network, the
            // status code or the file write.
            return false;

        }

        // 线程不阻塞的下载文件
        public static async void DownloadFileAsync(string url, string outputPath, Action<bool, string> callback)
        {
            // Because the method is async void, the caller can learn the outcome only through
            // callback, which may be null. The await resumes on the caller's context, and the
            // callback is invoked there directly rather than through AsyncInvoker.
            using (var client = new HttpClient())
            {
                // Exception details are dropped. The callback gets only a success flag and a
                // StringTable message.
                try
                {
                    // 先获取字节数组
                    var bytes = await client.GetByteArrayAsync(url);
                    // 再写文件
                    File.WriteAllBytes(outputPath, bytes);

                    // 下载成功回调
                    callback?.Invoke(true, StringTable.DownloadCompleted());
                }
                catch (Exception ex)
                {
                    // 下载失败回调
                    callback?.Invoke(false, StringTable.DownloadFailed());
                }
            }
        }


        // 带进度的异步下载文件
        public static async void DownloadFileWithProgress(string url, string outputPath, IProgress<double> progress, Action<bool, string> callback)
        {
            // Streams the body instead of buffering it. ResponseHeadersRead lets the await return
            // once the headers arrive, so memory use stays at one buffer however large the file
            // is.
            using (var client = new HttpClient())
            {
                try
                {
                    // 获取响应
                    using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // A non-2xx status throws here, which sends control to the catch before
                        // File.Create runs, so no file is created for a rejected request.
                        response.EnsureSuccessStatusCode();

                        // 获取内容长度
                        long? totalBytes = response.Content.Headers.ContentLength;
                        long totalBytesRead = 0;
                        // Progress is reported only when the server sent a positive Content-Length
                        // and a progress sink was given. Without the header the download still
                        // runs, but no progress is reported.
                        bool canReportProgress = totalBytes.HasValue && totalBytes.Value > 0 && progress != null;

                        // File.Create truncates any existing file at outputPath. It runs only
                        // after the status check has passed.
                        using (var responseStream = await response.Content.ReadAsStreamAsync())
                        using (var fileStream = File.Create(outputPath))
                        {
                            // Each read asks for up to 8192 * 64 = 524,288 bytes. ReadAsync may
                            // return fewer, so only bytesRead bytes are written.
                            byte[] buffer = new byte[8192 * 64];
                            int bytesRead;

                            // The loop ends when ReadAsync returns 0, which marks the end of the
                            // response stream.
                            while ((bytesRead = await responseStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                // 写入文件
                                await fileStream.WriteAsync(buffer, 0, bytesRead);
                                // Counts the bytes actually received, which is the numerator of
                                // the progress fraction.
                                totalBytesRead += bytesRead;

                                // 报告进度
                                if (canReportProgress)
                                {
                                    // Reports a fraction from 0 to 1, not a percentage. With a
                                    // Content-Length of 1,048,576 and one full 524,288-byte chunk
                                    // read, the value is 0.5.
                                    double progressPercentage = (double)totalBytesRead / totalBytes.Value;
                                    progress.Report(progressPercentage);
                                }
                            }
                            // This call happens while fileStream is still open. The file is
                            // flushed and closed only when the enclosing using blocks exit after
                            // the call returns.
                            AsyncInvoker.InvokeOnUiThread(new Action(() =>
                            {
                                callback?.Invoke(true, StringTable.DownloadSucceeded());
                            }));
                        }

                    }
                }
                catch (Exception ex)
                {
                    // 下载失败回调
                    AsyncInvoker.InvokeOnUiThread(new Action(() =>
                    {
                        // Bad status, network errors and file errors all reach this point and
                        // produce the same DownloadFailed message.
                        callback?.Invoke(false, StringTable.DownloadFailed());
                    }));

                }
            }
        }


    }

    /// <summary>
    /// Apart from the static regexes and StopWords, which are built once when the type is first
    /// used, the methods keep no state between calls.
    /// </summary>
    internal static class TextNormalizer
    {
        /// <summary>
        /// The three patterns are built once with Multiline, so ^ and $ match at every line.
        /// CleanHtml applies them in the order 1, 3, 2.
        /// </summary>
        private static Regex ModifyOutString_1 = new Regex(StringTable.ScriptPattern(), RegexOptions.Multiline);
        private static Regex ModifyOutString_2 = new Regex(StringTable.CsvCleanupPattern(), RegexOptions.Multiline);
        private static Regex ModifyOutString_3 = new Regex(StringTable.NumberCodePattern(), RegexOptions.Multiline);
        /// <summary>
        /// The set compares with OrdinalIgnoreCase. If two StringTable entries return the same
        /// text, the collection initializer's Add returns false and the duplicate is dropped
        /// without an error.
        /// </summary>
        public static readonly HashSet<string> StopWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            StringTable.GetString269(), StringTable.GetString270(), StringTable.GetString271(), StringTable.GetString272(), StringTable.GetString273(),
            StringTable.StopWord6(), StringTable.StopWord7(), StringTable.StopWord8(), StringTable.StopWord9(), StringTable.StopWord10(),
            StringTable.StopWord11(), StringTable.GetString192(), StringTable.StopWord13(), StringTable.StopWord14(), StringTable.StopWord15(),
            StringTable.StopWord16(), StringTable.StopWord17(), StringTable.StopWord18(), StringTable.StopWord19(), StringTable.StopWord20(),
            StringTable.StopWord21(), StringTable.StopWord22(), StringTable.StopWord23(), StringTable.StopWord24(), StringTable.StopWord25(),
            StringTable.StopWord26(), StringTable.StopWord27(), StringTable.StopWord28(), StringTable.StopWord29(), StringTable.StopWord30(),
            StringTable.StopWord31(), StringTable.StopWord32(), StringTable.StopWord33(), StringTable.StopWord34(), StringTable.StopWord35(),
            StringTable.StopWord36(), StringTable.StopWord37(), StringTable.StopWord38(), StringTable.StopWord39()
        };

        /// <summary>
        /// Replaces only the first occurrence found by string.IndexOf(string), which compares using
        /// the current culture. For example, source "a-b-c" with matchString "-" and removedWith
        /// "+" gives firstIndex 1, prefix "a" and suffix "b-c", so the result is "a+b-c".
        /// </summary>
        public static string ReplaceFirstOccurrence(string source, string matchString, string removedWith)
        {
            int matchLen = matchString.Length;
            int removedWithLen = removedWith.Length;
            // IndexOf would find an empty matchString at index 0, so an empty matchString returns
            // the source unchanged here.
            if (matchLen == 0)
            {
                return source;
            }
            int firstIndex = source.IndexOf(matchString);
            if (firstIndex < 0)
            {
                return source;
            }
            // The prefix and suffix keep the StringTable.GetString3() value when the match is at
            // the very start or reaches the very end of source. Otherwise they are replaced by the
            // text around the match.
            string sourcePre = StringTable.GetString3();
            string sourceSuf = StringTable.GetString3();
            if (firstIndex > 0)
            {
                sourcePre = source.Substring(0, firstIndex);
            }
            // This is the first index after the match. When it equals source.Length, there is no
            // suffix to copy.
            int sufBegin = firstIndex + matchLen;
            if (sufBegin < source.Length)
            {
                sourceSuf = source.Substring(sufBegin);
            }
            return sourcePre + removedWith + sourceSuf;
        }

        /// <summary>
        /// Decodes HTML entities first so that encoded markup becomes literal text the patterns can
        /// match. It then replaces ModifyOutString_1 matches with ScriptReplacement, replaces
        /// ModifyOutString_3 matches with a newline and deletes ModifyOutString_2 matches. Each
        /// step works on the previous step's output, so reordering the steps changes what each
        /// pattern sees.
        /// </summary>
        public static string CleanHtml(string stringValue)
        {
            string stringValueOut = stringValue;
            stringValueOut = HttpUtility.HtmlDecode(stringValueOut);
            stringValueOut = ModifyOutString_1.Replace(stringValueOut, StringTable.ScriptReplacement());
            stringValueOut = ModifyOutString_3.Replace(stringValueOut, Environment.NewLine);
            stringValueOut = ModifyOutString_2.Replace(stringValueOut, string.Empty);
            return stringValueOut;
        }
       
        public static string NormalizeText(string  text)
        {
            // The table is rebuilt on every call and maps regex patterns to replacement values.
            // Several keys share a value; for example, keys 5 and 91 both map to NormalizeValue2.
            // The indexer is used instead of Add, so if two key methods return the same text, the
            // later value replaces the earlier one instead of throwing.
            Dictionary<string, string> mainRplDict = new Dictionary<string, string>();
            mainRplDict[StringTable.NormalizeKey1()] = StringTable.NormalizeValue1();
            mainRplDict[StringTable.NormalizeKey2()] = StringTable.NormalizeValue2();
            mainRplDict[StringTable.NormalizeKey3()] = StringTable.NormalizeValue3();
            mainRplDict[StringTable.NormalizeKey4()] = StringTable.NormalizeValue4();
            mainRplDict[StringTable.NormalizeKey5()] = StringTable.NormalizeValue2();
            mainRplDict[StringTable.NormalizeKey6()] = StringTable.NormalizeValue6();
            mainRplDict[StringTable.NormalizeKey7()] = StringTable.NormalizeValue7();
            mainRplDict[StringTable.NormalizeKey8()] = StringTable.NormalizeValue8();
            mainRplDict[StringTable.NormalizeKey9()] = StringTable.NormalizeValue9();
            mainRplDict[StringTable.NormalizeKey10()] = StringTable.NormalizeValue10();
            mainRplDict[StringTable.NormalizeKey11()] = StringTable.NormalizeValue11();
            mainRplDict[StringTable.NormalizeKey12()] = StringTable.NormalizeValue12();
            mainRplDict[StringTable.NormalizeKey13()] = StringTable.NormalizeValue13();
            mainRplDict[StringTable.NormalizeKey14()] = StringTable.NormalizeValue14();
            mainRplDict[StringTable.NormalizeKey15()] = StringTable.NormalizeValue15();
            mainRplDict[StringTable.NormalizeKey16()] = StringTable.NormalizeValue16();
            mainRplDict[StringTable.NormalizeKey17()] = StringTable.NormalizeValue17();
            mainRplDict[StringTable.NormalizeKey18()] = StringTable.NormalizeValue18();
            mainRplDict[StringTable.NormalizeKey19()] = StringTable.NormalizeValue19();
            mainRplDict[StringTable.NormalizeKey20()] = StringTable.NormalizeValue20();
            mainRplDict[StringTable.NormalizeKey21()] = StringTable.NormalizeValue21();
            mainRplDict[StringTable.NormalizeKey22()] = StringTable.NormalizeValue22();
            mainRplDict[StringTable.NormalizeKey23()] = StringTable.NormalizeValue23();
            mainRplDict[StringTable.NormalizeKey24()] = StringTable.NormalizeValue24();
            mainRplDict[StringTable.NormalizeKey25()] = StringTable.NormalizeValue25();
            mainRplDict[StringTable.NormalizeKey26()] = StringTable.NormalizeValue26();
            mainRplDict[StringTable.NormalizeKey27()] = StringTable.NormalizeValue27();
            mainRplDict[StringTable.NormalizeKey28()] = StringTable.NormalizeValue28();
            mainRplDict[StringTable.NormalizeKey29()] = StringTable.NormalizeValue29();
            mainRplDict[StringTable.NormalizeKey30()] = StringTable.NormalizeValue29();
            mainRplDict[StringTable.NormalizeKey31()] = StringTable.NormalizeValue31();
            mainRplDict[StringTable.NormalizeKey32()] = StringTable.NormalizeValue27();
            mainRplDict[StringTable.NormalizeKey33()] = StringTable.NormalizeValue28();
            mainRplDict[StringTable.NormalizeKey34()] = StringTable.NormalizeValue29();
            mainRplDict[StringTable.NormalizeKey35()] = StringTable.NormalizeValue29();
            mainRplDict[StringTable.NormalizeKey36()] = StringTable.NormalizeValue31();
            mainRplDict[StringTable.NormalizeKey37()] = StringTable.NormalizeValue37();
            mainRplDict[StringTable.NormalizeKey38()] = StringTable.NormalizeValue38();
            mainRplDict[StringTable.NormalizeKey39()] = StringTable.NormalizeValue39();
            mainRplDict[StringTable.NormalizeKey40()] = StringTable.NormalizeValue40();
            mainRplDict[StringTable.NormalizeKey41()] = StringTable.NormalizeValue41();
            mainRplDict[StringTable.NormalizeKey42()] = StringTable.NormalizeValue42();
            mainRplDict[StringTable.NormalizeKey43()] = StringTable.NormalizeValue43();
            mainRplDict[StringTable.NormalizeKey44()] = StringTable.NormalizeValue44();
            mainRplDict[StringTable.NormalizeKey45()] = StringTable.NormalizeValue45();
            mainRplDict[StringTable.NormalizeKey46()] = StringTable.NormalizeValue46();
            mainRplDict[StringTable.NormalizeKey47()] = StringTable.NormalizeValue47();
            mainRplDict[StringTable.NormalizeKey48()] = StringTable.NormalizeValue3();
            mainRplDict[StringTable.NormalizeKey49()] = StringTable.NormalizeValue49();
            mainRplDict[StringTable.NormalizeKey50()] = StringTable.NormalizeValue50();
            mainRplDict[StringTable.NormalizeKey51()] = StringTable.NormalizeValue51();
            mainRplDict[StringTable.NormalizeKey52()] = StringTable.NormalizeValue52();
            mainRplDict[StringTable.NormalizeKey53()] = StringTable.NormalizeValue53();
            mainRplDict[StringTable.NormalizeKey54()] = StringTable.NormalizeValue54();
            mainRplDict[StringTable.NormalizeKey55()] = StringTable.NormalizeValue55();
            mainRplDict[StringTable.NormalizeKey56()] = StringTable.NormalizeValue56();
            mainRplDict[StringTable.NormalizeKey57()] = StringTable.NormalizeValue57();
            mainRplDict[StringTable.NormalizeKey58()] = StringTable.NormalizeValue58();
            mainRplDict[StringTable.NormalizeKey59()] = StringTable.NormalizeValue59();
            mainRplDict[StringTable.NormalizeKey60()] = StringTable.NormalizeValue59();
            mainRplDict[StringTable.NormalizeKey61()] = StringTable.NormalizeValue61();
            mainRplDict[StringTable.NormalizeKey62()] = StringTable.NormalizeValue61();
            mainRplDict[StringTable.NormalizeKey63()] = StringTable.NormalizeValue63();
            mainRplDict[StringTable.NormalizeKey64()] = StringTable.NormalizeValue64();
            mainRplDict[StringTable.NormalizeKey65()] = StringTable.NormalizeValue65();
            mainRplDict[StringTable.NormalizeKey66()] = StringTable.NormalizeValue66();
            mainRplDict[StringTable.NormalizeKey67()] = StringTable.NormalizeValue67();
            mainRplDict[StringTable.NormalizeKey68()] = StringTable.NormalizeValue68();
            mainRplDict[StringTable.NormalizeKey69()] = StringTable.NormalizeValue69();
            mainRplDict[StringTable.NormalizeKey70()] = StringTable.NormalizeValue70();
            mainRplDict[StringTable.NormalizeKey71()] = StringTable.NormalizeValue71();
            mainRplDict[StringTable.NormalizeKey72()] = StringTable.NormalizeValue72();
            mainRplDict[StringTable.NormalizeKey73()] = StringTable.NormalizeValue73();
            mainRplDict[StringTable.NormalizeKey74()] = StringTable.NormalizeValue13();
            mainRplDict[StringTable.NormalizeKey75()] = StringTable.NormalizeValue10();
            mainRplDict[StringTable.NormalizeKey76()] = StringTable.NormalizeValue76();
            mainRplDict[StringTable.NormalizeKey77()] = StringTable.NormalizeValue77();
            mainRplDict[StringTable.NormalizeKey78()] = StringTable.NormalizeValue77();
            mainRplDict[StringTable.NormalizeKey79()] = StringTable.NormalizeValue79();
            mainRplDict[StringTable.NormalizeKey80()] = StringTable.NormalizeValue79();
            mainRplDict[StringTable.NormalizeKey81()] = StringTable.NormalizeValue81();
            mainRplDict[StringTable.NormalizeKey82()] = StringTable.NormalizeValue81();
            mainRplDict[StringTable.NormalizeKey83()] = StringTable.NormalizeValue83();
            mainRplDict[StringTable.NormalizeKey84()] = StringTable.NormalizeValue84();
            mainRplDict[StringTable.NormalizeKey85()] = StringTable.NormalizeValue85();
            mainRplDict[StringTable.NormalizeKey86()] = StringTable.NormalizeValue86();
            mainRplDict[StringTable.NormalizeKey87()] = StringTable.NormalizeValue87();
            mainRplDict[StringTable.NormalizeKey88()] = StringTable.GetString29();
            mainRplDict[StringTable.NormalizeKey89()] = StringTable.NormalizeValue89();
            mainRplDict[StringTable.NormalizeKey90()] = StringTable.NormalizeValue90();
            mainRplDict[StringTable.NormalizeKey91()] = StringTable.NormalizeValue2();
            mainRplDict[StringTable.NormalizeKey92()] = StringTable.NormalizeValue92();
            mainRplDict[StringTable.NormalizeKey93()] = StringTable.GetString70();
            mainRplDict[StringTable.NormalizeKey94()] = StringTable.NormalizeValue94();
            mainRplDict[StringTable.NormalizeKey95()] = StringTable.GetString70();
            mainRplDict[StringTable.NormalizeKey96()] = StringTable.NormalizeValue94();
            mainRplDict[StringTable.NormalizeKey97()] = StringTable.NormalizeValue97();
            mainRplDict[StringTable.NormalizeKey98()] = StringTable.NormalizeValue98();
            mainRplDict[StringTable.NormalizeKey99()] = StringTable.NormalizeValue99();
            mainRplDict[StringTable.NormalizeKey100()] = StringTable.NormalizeValue100();
            string stringValueOut = text;
            // Each pattern runs over the output of the previous replacement, ignoring case and
            // matching per line, so a later key can match text that an earlier replacement
            // produced.
            foreach (string key in mainRplDict.Keys)
            {
                stringValueOut = Regex.Replace(stringValueOut, key, mainRplDict[key], RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }
            // The three MatchVoc passes run after the dictionary pass and work on its result.
            stringValueOut = MatchVoc_1(stringValueOut);
            stringValueOut = MatchVoc_2(stringValueOut);
            stringValueOut = MatchVoc_3(stringValueOut);



            StringBuilder stringValueOutBrr = new StringBuilder();
            int strLen = stringValueOut.Length;
            // Walks the text by code point. A surrogate pair is taken as one two-char unit and its
            // full code point is computed, then i is advanced an extra step so the low surrogate
            // is not processed on its own.
            for (int i = 0; i < strLen; i++)
            {
                string newChar = Char.IsSurrogatePair(stringValueOut, i) ? stringValueOut.Substring(i, 2) : stringValueOut[i].ToString();
                int chrUnicode = newChar.Length == 2 ? Char.ConvertToUtf32(stringValueOut[i], stringValueOut[i + 1]) : stringValueOut[i];
                if (newChar.Length == 2)
                {
                    i++;
                }
                // The lookup key is CodePointKeyPrefix, then the decimal code point, then
                // CodePointKeySuffix; for code point 8212 the middle part is "8212". Only code
                // points above 256 are looked up, so characters at or below 256 pass through this
                // step unchanged.
                string numConvertKey = StringTable.CodePointKeyPrefix() + chrUnicode.ToString() + StringTable.CodePointKeySuffix();
                if (chrUnicode > 256 && mainRplDict.ContainsKey(numConvertKey))
                {
                    newChar = mainRplDict[numConvertKey];
                }
                stringValueOutBrr.Append(newChar);
            }
            // The text after code-point mapping goes through CleanHtml before the correction
            // stage.
            string stringValueOutCrr = CleanHtml(stringValueOutBrr.ToString());
            // The same dictionary is cleared and refilled with the post-processing patterns. Those
            // patterns are applied only when NeedsCorrection returns true for the cleaned text.
            mainRplDict.Clear();
            mainRplDict[StringTable.PostKey1()] = StringTable.PostValue1();
            mainRplDict[StringTable.PostKey2()] = StringTable.PostValue2();
            mainRplDict[StringTable.PostKey3()] = StringTable.PostValue3();
            mainRplDict[StringTable.PostKey4()] = StringTable.PostValue4();
            mainRplDict[StringTable.GetString180()] = StringTable.PostValue5();
            mainRplDict[StringTable.GetString182()] = StringTable.PostValue6();
            mainRplDict[StringTable.PostKey7()] = StringTable.NormalizeValue90();
            mainRplDict[StringTable.PostKey8()] = StringTable.PostValue8();
            if (NeedsCorrection(stringValueOutCrr))
            {
                foreach (string key in mainRplDict.Keys)
                {
                    stringValueOutCrr = Regex.Replace(stringValueOutCrr, key, mainRplDict[key], RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }
            }
            // MatchVoc_4 runs whether or not the correction pass ran.
            stringValueOutCrr = MatchVoc_4(stringValueOutCrr);
            return stringValueOutCrr;
        }

        /// <summary>
        /// Rewrites each DictionaryMatchPattern match with NormalizeSpacing. The static
        /// Regex.Replace reads the pattern from StringTable on each call and uses the Regex cache
        /// rather than a stored instance.
        /// </summary>
        private static string MatchVoc_1(string x)
        {
            string b1 = StringTable.DictionaryMatchPattern();
            return Regex.Replace(x, b1, NormalizeSpacing);
        }

        /// <summary>
        /// Each ChineseMatchPattern match goes through FormatWithHeading, whose output differs from
        /// that of MatchVoc_3's evaluator only in the prefix it adds.
        /// </summary>
        private static string MatchVoc_2(string x)
        {
            string b1 = StringTable.ChineseMatchPattern();
            return Regex.Replace(x, b1, FormatWithHeading);
        }

        /// <summary>
        /// Each EnglishMatchPattern match goes through FormatWithFooter.
        /// </summary>
        private static string MatchVoc_3(string x)
        {
            string b1 = StringTable.EnglishMatchPattern();
            return Regex.Replace(x, b1, FormatWithFooter);
        }

        /// <summary>
        /// Compares the length of x before and after deleting every DictionaryConvertPattern match.
        /// It returns true when the remainder is under 95% of the original or more than 10
        /// characters were removed. For example, 100 chars with 6 removed is 94%, so true; 1000
        /// with 11 removed is 98.9% but 11 &gt; 10, so true; 1000 with 8 removed is false. An empty
        /// string gives 0/0 = NaN, which fails the &lt; 95 test, so the result is false.
        /// </summary>
        public static bool NeedsCorrection(string x)
        {
            int num1 = x.Length;
            int num2 = Regex.Replace(x, StringTable.DictionaryConvertPattern(), StringTable.GetString3(), RegexOptions.IgnoreCase).Length;
            if (num2 * 100d / (num1 * 1d) < 95d || num1 - num2 > 10)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds each UrlMatchPattern match with FormatGroupPair. A capture group that did not
        /// take part in the match gives an empty string there.
        /// </summary>
        private static string MatchVoc_4(string x)
        {
            string b1 = StringTable.UrlMatchPattern();
            return Regex.Replace(x, b1, FormatGroupPair);
        }

        /// <summary>
        /// Only the matched span changes: inside it, SpacingPattern matches become NormalizeValue6,
        /// and the text around the match is left as it was.
        /// </summary>
        private static string NormalizeSpacing(Match match)
        {
            return Regex.Replace(match.Value, StringTable.SpacingPattern(), StringTable.NormalizeValue6());
        }

        /// <summary>
        /// Applies the two heading patterns in order to the matched text and then adds
        /// HeadingPrefix in front.
        /// </summary>
        private static string FormatWithHeading(Match match)
        {
            string result = Regex.Replace(match.Value, StringTable.HeadingPattern1(), StringTable.HeadingReplacement1());
            result = Regex.Replace(result, StringTable.HeadingPattern2(), StringTable.HeadingReplacement2());
            result = StringTable.HeadingPrefix() + result;
            return result;
        }

        /// <summary>
        /// Uses the same two replacements as FormatWithHeading and differs only in adding
        /// FooterPrefix.
        /// </summary>
        private static string FormatWithFooter(Match match)
        {
            string result = Regex.Replace(match.Value, StringTable.HeadingPattern1(), StringTable.HeadingReplacement1());
            result = Regex.Replace(result, StringTable.HeadingPattern2(), StringTable.HeadingReplacement2());
            result = StringTable.FooterPrefix() + result;
            return result;
        }

        private static string FormatGroupPair(Match match)
        {
            // The output swaps the groups: GroupPairFormat gets the second group as {0} and the
            // first group as {1}.
            string first = match.Groups[1].Value;
            string second = match.Groups[2].Value;
            // When the second group ends with GetString18, its final character is removed and
            // GetString18 is appended to the first group, so that text moves with the first group
            // across the swap.
            if (second.EndsWith(StringTable.GetString18()))
            {
                first += StringTable.GetString18();
                second = second.Substring(0, second.Length - 1);
            }
            return string.Format(StringTable.GroupPairFormat(), second, first);
        }

        /// <summary>
        /// Upper-cases the match with the current culture; ToTitleCase uses it for each pattern
        /// match.
        /// </summary>
        private static string ToUpperMatch(Match match)
        {
            return match.Value.ToUpper();
        }

        public static string ReplaceSymbols(string x)
        {
            // Three ordinal literal replacements run left to right. Each works on the result of
            // the one before, so a later pattern can match text that an earlier replacement
            // produced.
            return x.Replace(StringTable.GetString59(), StringTable.SymbolReplacement1()).Replace(StringTable.SymbolPattern2(), StringTable.SymbolReplacement2()).Replace(StringTable.SymbolPattern3(), StringTable.SymbolReplacement3());
        }

        /// <summary>
        /// After handling NaN and the infinities, picks a format by magnitude. Values below 1 in
        /// absolute value, including 0, get up to mostDecimals fixed places. Values above 1,000,000
        /// use ScientificFormat. All others keep about mostDecimals significant digits.
        /// </summary>
        public static string FormatNumber(double number, int mostDecimals = 5)
        {
            // 处理特殊值
            if (double.IsNaN(number))
                return StringTable.NotANumberText();

            if (double.IsPositiveInfinity(number))
                return StringTable.PositiveInfinityText();
            if (double.IsNegativeInfinity(number))
                return StringTable.NegativeInfinityText();

            // 处理小于1的数值
            if (Math.Abs(number) < 1)
            {
                // Formats with DecimalFormatPrefix followed by mostDecimals '0' placeholders, then
                // trims trailing '0' characters and then '.' characters. The trims remove those
                // literal characters, not the culture's decimal separator.
                return number.ToString(StringTable.DecimalFormatPrefix() + new string('0', mostDecimals))
                               .TrimEnd('0')
                               .TrimEnd('.');
            }

            // 处理大于100万的数值
            if (Math.Abs(number) > 1000000)
            {
                return number.ToString(StringTable.ScientificFormat()); // 科学计数法
            }

            // 处理100万内的数值
            int fractionalDigits = Math.Max(0, mostDecimals - (int)Math.Floor(Math.Log10(Math.Abs(number))) - 1);
            // fractionalDigits is max(0, mostDecimals − floor(log10|n|) − 1). With mostDecimals 5:
            // 123.456 gives floor 2 and 2 places, 1 gives 4 places, and 999,999 gives −1, which
            // becomes 0. Exactly 1,000,000 is not above 1,000,000, so it lands here with 0 places.
            // The '#' placeholders drop trailing zeros on their own.
            return number.ToString(StringTable.DecimalFormatPrefix() + new string('#', fractionalDigits));
        }




        /// <summary>
        /// Lowercases the whole text with the current culture, then upper-cases each match of
        /// GetString69 through ToUpperMatch, so only the matched spans end up uppercase.
        /// </summary>
        public static string ToTitleCase(string text)
        {
            return Regex.Replace(
                text.ToLower(),
                StringTable.GetString69(),
                ToUpperMatch
            );


        }

        /// <summary>
        /// Splits source on single spaces and returns true when value contains any non-empty term
        /// as a substring, ignoring case. For example, source "foo bar" and value "Barcode" match
        /// on "bar". A null or empty value returns false before source is read.
        /// </summary>
        public static bool ContainsAnyWord(string source, string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            // 分割需要匹配的字符串
            var searchTerms = source.ToLower().Split(' ');
            value = value.ToLower();

            // 检查是否包含任意一个搜索词
            foreach (var term in searchTerms)
            {
                // Splitting on ' ' leaves other whitespace inside terms, so Trim removes it.
                // Consecutive spaces produce empty terms, which are skipped.
                var trimmedTerm = term.Trim();
                if (!string.IsNullOrEmpty(trimmedTerm) && value.Contains(trimmedTerm))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses 1024-based thresholds: below 1024 it shows the exact count with ByteUnit and
        /// labelS, KB and MB are rounded to one decimal, and GB to two. For example, 1536 gives 1.5
        /// in KilobyteFormat, and 3,221,225,472 gives 3 in GigabyteFormat.
        /// </summary>
        public static string FormatFileSize(long bytes)
        {


            // labelS is GetString72 only for counts above 1, so 0, 1 and negative counts get
            // GetString3.
            string labelS = bytes > 1L ? StringTable.GetString72() : StringTable.GetString3();
            if (bytes < 1024L)
                return bytes.ToString() + StringTable.ByteUnit() + labelS;

            else if (bytes < 1024L * 1024L)
            {
                // KB
                double kb = Math.Round(bytes / 1024.0, 1);
                // Math.Round uses banker's rounding by default. Rounding happens after the unit is
                // chosen, so 1,048,575 bytes shows as 1024 in this KB branch.
                return string.Format(StringTable.KilobyteFormat(), kb);
            }
            else if (bytes < 1024L * 1024L * 1024L)
            {
                // MB，保留一位小数
                double mb = Math.Round(bytes / (1024.0 * 1024.0), 1);
                return string.Format(StringTable.MegabyteFormat(), mb);
            }
            else
            {
                // GB，保留两位小数
                double gb = Math.Round(bytes / (1024.0 * 1024.0 * 1024.0), 2);
                return string.Format(StringTable.GigabyteFormat(), gb);
            }
        }

        /// <summary>
        /// Lowercases both strings, extracts a word set from each and checks whether search words
        /// are prefixes of text words. By default one match is enough; with all set, every search
        /// word must match. Source "net down" against text "network download" matches either way.
        /// </summary>
        public static bool ContainsWords(string source, string text, bool ignoreRareWords, bool all = false)
        {

            // Null, empty or whitespace-only input on either side returns false.
            if (string.IsNullOrWhiteSpace(source) || string.IsNullOrWhiteSpace(text))
                return false;

            // 转换为小写以实现忽略大小写的比较
            source = source.ToLower();
            text = text.ToLower();

            // 提取搜索词
            var searchTerms = ExtractWords(source, ignoreRareWords);
            var textTerms = ExtractWords(text, ignoreRareWords);
            if (source.Length == 0)
                return true;
            // If every search word was a stop word, searchTerms is empty: All then returns true
            // and Any returns false.
            if (all)
            {
                return searchTerms.All(x => textTerms.Any(y => y.StartsWith(x)));
            }
            return searchTerms.Any(x => textTerms.Any(y => y.StartsWith(x)));

        }



        /// <summary>
        /// Collects WordPattern matches, lowercases them with the invariant culture, optionally
        /// drops StopWords regardless of case, and returns a set, so repeated words count once and
        /// their order is lost.
        /// </summary>
        public static HashSet<string> ExtractWords(string input, bool ignoreRareWords)
        {
            IEnumerable<string> words = System.Text.RegularExpressions.Regex.Matches(input, StringTable.WordPattern())
            .Cast<System.Text.RegularExpressions.Match>()
            .Select(m => m.Value.ToLowerInvariant());

            if (ignoreRareWords)
            {

                // The LINQ query is deferred, so the lowercasing and this filter run only when the
                // HashSet constructor enumerates the sequence.
                words = words.Where(x => !StopWords.Contains(x));
            }
            return new HashSet<string>(words);

        }

    }
}
