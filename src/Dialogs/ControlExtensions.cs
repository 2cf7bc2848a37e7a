/*
 * Static helpers for WinForms controls and for cleaning up text. CopyProperties clones a control
 * by reflection. LayoutControls, DisposeChildren and the scroll helpers arrange, tear down and
 * scroll child controls. NormalizeText runs text through a fixed series of steps: a table of regex
 * replacements, three match-scoped rewrites, a per-code-point lookup in the same table, StripHtml,
 * a second table applied only when IsHeavilyAltered reports heavy change, and finally
 * FormatGroupPairs. No state is kept between calls, because every regex and dictionary is built
 * inside the call that uses it.
 */
using App;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace Dialogs
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Builds a new T through its parameterless constructor and copies property values from
        /// source onto it. Properties come from typeof(T), the static type argument, so when T is a
        /// base class, properties declared only on the runtime type of source are not copied.
        /// </summary>
        public static T CopyProperties<T>(this T source)
           where T : Control
        {
            var properties = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            var copy = Activator.CreateInstance<T>();
            foreach (var item in properties)
            {
                // One name from the string table is always skipped. A property must be both
                // readable and writable, because GetValue and SetValue are both called on it.
                if (!item.Name.Equals(StringTable.GetString123()) && item.CanWrite && item.CanRead)
                {
                    // This tests the runtime type name of the copy. When it matches, only the six
                    // listed property names are copied. For every other type, all properties
                    // except one further excluded name are copied.
                    if (copy.GetType().Name.Equals(StringTable.tmk()))
                    {
                        if (item.Name.Equals(StringTable.tml()) ||
                            item.Name.Equals(StringTable.tmm()) ||
                            item.Name.Equals(StringTable.tmn()) ||
                            item.Name.Equals(StringTable.tmo()) ||
                            item.Name.Equals(StringTable.tmp()) ||
                            item.Name.Equals(StringTable.tmq()))
                        {
                            item.SetValue(copy, item.GetValue(source, null), null);
                        }
                    }
                    else if (item.Name != StringTable.tmr())
                    {
                        item.SetValue(copy, item.GetValue(source, null), null);
                    }
                }
            }

            return copy;
        }

        /// <summary>
        /// Every child gets the same Left, and a Width equal to the parent's Width minus both
        /// margins. For example, a parent width of 500 with left 10 and right 20 gives 470. Only
        /// the child named topName is moved vertically. Only the child named fillName is stretched.
        /// </summary>
        public static void LayoutControls(this Control parent, int left, int right, int top, int bottom, string topName, string fillName)
        {
            foreach (Control item in parent.Controls)
            {
                item.Left = left;
                item.Width = (parent.Width - (left + right));

                if (item.Name.Equals(topName))
                {
                    item.Top = top;
                }

                // This runs after the Top assignment. If one child carries both names, its height
                // is measured from the new top: a parent height of 400 with top 30 and bottom 10
                // gives 360. A fill child with a different name keeps its existing Top.
                if (item.Name.Equals(fillName))
                {
                    item.Height = (parent.Height - (item.Top) - bottom);
                }
            }
        }

        /// <summary>
        /// Recursively hides and disposes every descendant, depth first, so the innermost controls
        /// are disposed before their containers. The parent itself is left alive. A null or already
        /// disposed parent returns at once.
        /// </summary>
        public static void DisposeChildren(this Control parent)
        {
            if (parent == null)
            {
                return;
            }

            if (parent.IsDisposed)
            {
                return;
            }

            // The children are copied into an array first. Disposing a WinForms control removes it
            // from its parent's Controls collection, which would shift the indexes during a live
            // loop.
            var count = parent.Controls.Count;
            var children = new Control[count];
            for (int i = 0; i < count; i++)
            {
                children[i] = parent.Controls[i];
            }

            foreach (var child in children)
            {
                // An exception from one child is swallowed so the remaining siblings are still
                // processed.
                try
                {
                    if (child.IsDisposed)
                    {
                        continue;
                    }

                    child.Visible = false;
                    DisposeChildren(child);
                    child.Dispose();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Wraps Enum.Parse. Matching ignores case unless the caller passes false. An unknown name,
        /// or a T that is not an enum, makes Enum.Parse throw.
        /// </summary>
        public static T ParseEnum<T>(this string value, bool ignoreCase = true)
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }

        /// <summary>
        /// Places a temporary 1-pixel child offset pixels below the bottom of the visible client
        /// area and asks the panel to scroll it into view. The using declaration disposes the
        /// marker when the method ends. For example, with a client height of 300 and an offset of
        /// 50, the marker Top is 350, so the panel scrolls down far enough to show it.
        /// </summary>
        public static void ScrollToOffset(this Panel panel, int offset)
        {
            using var marker = new Control
            {
                Parent = panel,
                Height = 1,
                Top = panel.ClientSize.Height + offset,
            };
            panel.ScrollControlIntoView(marker);
        }

        /// <summary>
        /// Non-extension overload with the same logic, accepting any ScrollableControl rather than
        /// only a Panel.
        /// </summary>
        public static void ScrollToOffset(ScrollableControl control, int offset)
        {
            using var marker = new Control
            {
                Parent = control,
                Height = 1,
                Top = control.ClientSize.Height + offset,
            };
            control.ScrollControlIntoView(marker);
        }

        /// <summary>
        /// Like ScrollToOffset, but the marker is placed at an explicit top in the panel's current
        /// display coordinates rather than relative to the client height.
        /// </summary>
        public static void ScrollIntoViewAt(this Panel panel, int top)
        {
            var marker = new Control
            {
                Parent = panel,
                Height = 1,
                Top = top
            };
            using (Control target = marker)
            {
                panel.ScrollControlIntoView(target);
            }
        }

        public static void ScrollIntoViewAt(ScrollableControl control, int top)
        {
            var marker = new Control
            {
                Parent = control,
                Height = 1,
                Top = top
            };
            using (Control target = marker)
            {
                control.ScrollControlIntoView(target);
            }
        }

        /// <summary>
        /// Entities are decoded before any pattern runs, so all three patterns see decoded text.
        /// The order of the steps matters because each regex runs on the output of the previous
        /// one: first the replace pattern, then line breaks become Environment.NewLine, then the
        /// remove pattern deletes its matches.
        /// </summary>
        public static string StripHtml(string html)
        {
            var lineBreakRegex = new Regex(StringTable.tms(), RegexOptions.Multiline);
            var removeRegex = new Regex(StringTable.tmt(), RegexOptions.Multiline);
            var replaceRegex = new Regex(StringTable.tmu(), RegexOptions.Multiline);
            var result = html;
            result = HttpUtility.HtmlDecode(result);
            result = replaceRegex.Replace(result, StringTable.tmv());
            result = lineBreakRegex.Replace(result, Environment.NewLine);
            result = removeRegex.Replace(result, string.Empty);
            return result;
        }

        public static string NormalizeText(string text)
        {
            var result = text;
            // The keys are regex patterns, not literal text. This is an indexer-style initializer,
            // so a repeated key would overwrite the earlier value instead of throwing. Several
            // patterns map to the same replacement value.
            var replacements = new Dictionary<string, string>
            {
                [StringTable.tmw()] = StringTable.tmx(),
                [StringTable.tmy()] = StringTable.tmz(),
                [StringTable.tna()] = StringTable.tnb(),
                [StringTable.tnc()] = StringTable.tnd(),
                [StringTable.tne()] = StringTable.tmz(),
                [StringTable.tnf()] = StringTable.tng(),
                [StringTable.tnh()] = StringTable.tni(),
                [StringTable.tnj()] = StringTable.tnk(),
                [StringTable.tnl()] = StringTable.tnm(),
                [StringTable.tnn()] = StringTable.tno(),
                [StringTable.tnp()] = StringTable.tnq(),
                [StringTable.tnr()] = StringTable.tns(),
                [StringTable.tnt()] = StringTable.tnu(),
                [StringTable.tnv()] = StringTable.tnw(),
                [StringTable.tnx()] = StringTable.tny(),
                [StringTable.tnz()] = StringTable.toa(),
                [StringTable.tob()] = StringTable.toc(),
                [StringTable.tod()] = StringTable.toe(),
                [StringTable.tof()] = StringTable.tog(),
                [StringTable.toh()] = StringTable.toi(),
                [StringTable.toj()] = StringTable.tok(),
                [StringTable.tol()] = StringTable.tom(),
                [StringTable.ton()] = StringTable.too(),
                [StringTable.top()] = StringTable.toq(),
                [StringTable.tor()] = StringTable.tos(),
                [StringTable.tot()] = StringTable.tou(),
                [StringTable.tov()] = StringTable.tow(),
                [StringTable.tox()] = StringTable.toy(),
                [StringTable.toz()] = StringTable.tpa(),
                [StringTable.tpb()] = StringTable.tpa(),
                [StringTable.tpc()] = StringTable.tpd(),
                [StringTable.tpe()] = StringTable.tow(),
                [StringTable.tpf()] = StringTable.toy(),
                [StringTable.tpg()] = StringTable.tpa(),
                [StringTable.tph()] = StringTable.tpa(),
                [StringTable.tpi()] = StringTable.tpd(),
                [StringTable.tpj()] = StringTable.tpk(),
                [StringTable.tpl()] = StringTable.tpm(),
                [StringTable.tpn()] = StringTable.tpo(),
                [StringTable.tpp()] = StringTable.tpq(),
                [StringTable.tpr()] = StringTable.tps(),
                [StringTable.tpt()] = StringTable.tpu(),
                [StringTable.tpv()] = StringTable.tpw(),
                [StringTable.tpx()] = StringTable.tpy(),
                [StringTable.tpz()] = StringTable.tqa(),
                [StringTable.tqb()] = StringTable.tqc(),
                [StringTable.tqd()] = StringTable.tqe(),
                [StringTable.tqf()] = StringTable.tnb(),
                [StringTable.tqg()] = StringTable.tqh(),
                [StringTable.tqi()] = StringTable.tqj(),
                [StringTable.tqk()] = StringTable.tql(),
                [StringTable.tqm()] = StringTable.tqn(),
                [StringTable.tqo()] = StringTable.tqp(),
                [StringTable.tqq()] = StringTable.tqr(),
                [StringTable.tqs()] = StringTable.tqt(),
                [StringTable.tqu()] = StringTable.tqv(),
                [StringTable.tqw()] = StringTable.tqx(),
                [StringTable.tqy()] = StringTable.tqz(),
                [StringTable.tra()] = StringTable.trb(),
                [StringTable.trc()] = StringTable.trb(),
                [StringTable.trd()] = StringTable.tre(),
                [StringTable.trf()] = StringTable.tre(),
                [StringTable.trg()] = StringTable.trh(),
                [StringTable.tri()] = StringTable.trj(),
                [StringTable.trk()] = StringTable.trl(),
                [StringTable.trm()] = StringTable.trn(),
                [StringTable.tro()] = StringTable.trp(),
                [StringTable.trq()] = StringTable.trr(),
                [StringTable.trs()] = StringTable.trt(),
                [StringTable.tru()] = StringTable.trv(),
                [StringTable.trw()] = StringTable.trx(),
                [StringTable.trz()] = StringTable.tsa(),
                [StringTable.tsb()] = StringTable.tsc(),
                [StringTable.tsd()] = StringTable.tnu(),
                [StringTable.tse()] = StringTable.tno(),
                [StringTable.tsf()] = StringTable.tsg(),
                [StringTable.tsh()] = StringTable.tsi(),
                [StringTable.tsj()] = StringTable.tsi(),
                [StringTable.tsk()] = StringTable.tsl(),
                [StringTable.tsm()] = StringTable.tsl(),
                [StringTable.tsn()] = StringTable.tso(),
                [StringTable.tsp()] = StringTable.tso(),
                [StringTable.tsq()] = StringTable.tsr(),
                [StringTable.tss()] = StringTable.tst(),
                [StringTable.tsu()] = StringTable.tsv(),
                [StringTable.tsw()] = StringTable.tsx(),
                [StringTable.tsy()] = StringTable.tsz(),
                [StringTable.tta()] = StringTable.GetString29(),
                [StringTable.ttb()] = StringTable.ttc(),
                [StringTable.ttd()] = StringTable.tte(),
                [StringTable.ttf()] = StringTable.tmz(),
                [StringTable.ttg()] = StringTable.tth(),
                [StringTable.tti()] = StringTable.GetString70(),
                [StringTable.ttj()] = StringTable.ttk(),
                [StringTable.ttl()] = StringTable.GetString70(),
                [StringTable.ttm()] = StringTable.ttk(),
                [StringTable.ttn()] = StringTable.tto(),
                [StringTable.ttp()] = StringTable.ttq(),
                [StringTable.ttr()] = StringTable.tts(),
                [StringTable.ttt()] = StringTable.ttu(),
            };

            // Each pattern is applied case-insensitively to the output of the previous one, so
            // text produced by one replacement can be matched again by a later pattern.
            foreach (var item in replacements.Keys)
            {
                result = Regex.Replace(result, item, replacements[item], RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }

            // The three rewrites run in this order, and each sees the output of the one before it.
            result = RewriteAll(result);
            result = PrefixAllWithFirst(result);
            result = PrefixAllWithSecond(result);

            var builder = new StringBuilder();
            var length = result.Length;

            // The string is rebuilt one code point at a time. Only code points above 256 can be
            // swapped, so 0 through 256 always pass through unchanged.
            for (int i = 0; i < length; i++)
            {
                var character = result[i].ToString();
                // The index advances one char at a time, except at a surrogate pair, which is
                // read as one code point and skips its low half.
                int codePoint = result[i];
                if (char.IsSurrogatePair(result, i))
                {
                    codePoint = char.ConvertToUtf32(result, i);
                    character = result.Substring(i, 2);
                    i++;
                }

                // The lookup key is the table prefix, then the decimal code point, then the
                // suffix. For code point 8212, the key is that prefix plus "8212" plus that
                // suffix. The match is an exact dictionary lookup, not a regex.
                if (codePoint > 256 && replacements.ContainsKey(StringTable.ttv() + codePoint.ToString() + StringTable.ttw()))
                {
                    character = replacements[StringTable.ttv() + codePoint.ToString() + StringTable.ttw()];
                }

                builder.Append(character);
            }

            // HTML stripping runs only after all table and per-character replacements.
            var normalized = StripHtml(builder.ToString());

            // The same dictionary is reused for a second set of eight pattern entries.
            replacements.Clear();

            replacements[StringTable.ttx()] = StringTable.tty();
            replacements[StringTable.ttz()] = StringTable.tua();
            replacements[StringTable.tub()] = StringTable.tuc();
            replacements[StringTable.tud()] = StringTable.tue();
            replacements[StringTable.GetString180()] = StringTable.tuf();
            replacements[StringTable.GetString182()] = StringTable.tug();
            replacements[StringTable.tuh()] = StringTable.tte();
            replacements[StringTable.tui()] = StringTable.tuj();
            // This second set is applied only when IsHeavilyAltered reports heavy change in the
            // stripped text.
            if (IsHeavilyAltered(normalized))
            {
                foreach (var item in replacements.Keys)
                {
                    normalized = Regex.Replace(normalized, item, replacements[item], RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }
            }

            normalized = FormatGroupPairs(normalized);

            return normalized;
        }

        /// <summary>
        /// Within each match of the outer pattern, every match of an inner pattern is replaced.
        /// Text outside the outer matches is left untouched.
        /// </summary>
        static string RewriteAll(string text)
        {
            string pattern = StringTable.tuk();
            return Regex.Replace(text, pattern, mb =>
            Regex.Replace(mb.Value, StringTable.xje(), StringTable.tng()));
        }

        /// <summary>
        /// Each outer match gets two inner replacements and then has a fixed prefix prepended.
        /// PrefixAllWithSecond shares the same inner replacements but uses its own outer pattern
        /// and prefix.
        /// </summary>
        static string PrefixAllWithFirst(string text)
        {
            string pattern = StringTable.tul();
            return Regex.Replace(text, pattern, mb =>
            {
                string result = Regex.Replace(mb.Value, StringTable.xjf(), StringTable.xjg());
                result = Regex.Replace(result, StringTable.xjh(), StringTable.xji());
                result = StringTable.xjj() + result;
                return result;
            });
        }

        static string PrefixAllWithSecond(string text)
        {
            string pattern = StringTable.tum();
            return Regex.Replace(text, pattern, mb =>
            {
                string result = Regex.Replace(mb.Value, StringTable.xjf(), StringTable.xjg());
                result = Regex.Replace(result, StringTable.xjh(), StringTable.xji());
                result = StringTable.xjk() + result;
                return result;
            });
        }

        /// <summary>
        /// Compares the length before and after replacing a pattern's matches with a table string.
        /// The result is true when the new length is under 95 percent of the original, or more than
        /// 10 characters shorter. Examples: 100 to 94 is 94 percent, so true; 1000 to 985 is 98.5
        /// percent but 15 characters shorter, so also true. Double arithmetic means an empty text
        /// gives NaN or Infinity instead of throwing DivideByZeroException.
        /// </summary>
        public static bool IsHeavilyAltered(string text)
        {
            int length = text.Length;
            int strippedLength = Regex.Replace(text, StringTable.tun(), StringTable.GetString3(), RegexOptions.IgnoreCase).Length;
            if (((strippedLength * 100.0d) / (length * 1.0d)) < 95 ||
                    length - strippedLength > 10)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For each match, groups 1 and 2 are formatted into a template, with group 2 passed as {0}
        /// and group 1 as {1}. If group 2 ends with a given table string, that string is appended
        /// to group 1 and the last character is cut from group 2 first.
        /// </summary>
        static string FormatGroupPairs(string text)
        {
            string pattern = StringTable.tuo();
            return Regex.Replace(text, pattern, mb =>
            {
                string value1 = mb.Groups[1].Value;
                string value2 = mb.Groups[2].Value;
                if (value2.EndsWith(StringTable.GetString18()))
                {
                    value1 += StringTable.GetString18();
                    value2 = value2.Substring(0, value2.Length - 1);
                }
                return string.Format(StringTable.xjl(), value2, value1);
            });
        }
    }
}
