/*
 * Static helpers that turn statistics formulas and frequency data into markup text, and that draw
 * a chart and tabulate its shares. Each Build*Table method picks StringTable fragments by
 * DataType, joins them into one row with MarkupBuilder.JoinColumns and wraps that row as an
 * EXPRESSION table. BuildDataRows and BuildDoubleDataRows build two-column DATA tables instead.
 * CountOccurrences tallies separator-delimited text. BuildChartTable either uses that tally or
 * takes parallel label and value lists, draws through ChartView onto a panel, and returns markup
 * rows of percentages and angles. The static Separator, Placeholder and column header texts are
 * shared by all of these.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using MiniExcelLibs;
using static App.Controls.ChartRenderer;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO.Compression;
using RestSharp;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Data;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using SkiaSharp;
using System.Security.Policy;
using System.CodeDom;

namespace App.Controls
{
internal
class StatisticsTable
{

    public enum SortType
    {
        VALUE,
        KEY
    }

    /// <summary>
    /// In this code it is read only when rounding pie angles in BuildChartTable.
    /// </summary>
    public static
    int DecimalPlaces = 5;

    /// <summary>
    /// Only the first character is used as the split delimiter, so a longer separator acts as just
    /// its first character, and an empty one makes the indexing throw.
    /// </summary>
    public static
    string Separator = StringTable.GetString68();

    /// <summary>
    /// Built once from the same StringTable text as KeyColumnText and wrapped with
    /// PlaceholderMarkup.
    /// </summary>
    public static
    string Placeholder = MarkupBuilder.ReplaceWithValue(StringTable.GetString39(), MarkupBuilder.PlaceholderMarkup);

    public static
    string KeyColumnText = StringTable.GetString39();
    public static
    string ValueColumnText = StringTable.GetString638();

    public enum DataType
    {
        UNGROUPED_NO_FREQ,
        UNGROUPED_FREQ,
        GROUPED
    }

    public static
    string BuildMeanTable(DataType x = DataType.UNGROUPED_NO_FREQ)
    {
        var p = StringTable.GetString3();
        if(x == DataType.UNGROUPED_NO_FREQ)
        {
            // The UNGROUPED_FREQ and GROUPED branches below build identical text, so only the
            // no-frequency case differs.
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString635(), StringTable.GetString22(), Placeholder, StringTable.GetString22(),
              MarkupBuilder.NoteMarkup + StringTable.GetString39() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString636() });
        }
        else if(x == DataType.UNGROUPED_FREQ)
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString635(), StringTable.GetString22(), Placeholder, StringTable.GetString22(),
              MarkupBuilder.NoteMarkup + StringTable.GetString637() + MarkupBuilder.StepHeaderMarkup + MarkupBuilder.NoteMarkup + StringTable.GetString638() });
        }
        else
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString635(), StringTable.GetString22(), Placeholder, StringTable.GetString22(),
              MarkupBuilder.NoteMarkup + StringTable.GetString637() + MarkupBuilder.StepHeaderMarkup + MarkupBuilder.NoteMarkup + StringTable.GetString638() });
        }

        p = MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p });

        return p;
    }

    public static
    string BuildStdDevTable(DataType x = DataType.UNGROUPED_NO_FREQ)
    {
        string p = StringTable.GetString3();
        var y = StringTable.GetString3();

        if(x == DataType.UNGROUPED_NO_FREQ)
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString639(), StringTable.GetString22(), StringTable.GetString640(),
              StringTable.GetString641() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString17(), StringTable.GetString642() });
        }
        else if(x == DataType.UNGROUPED_FREQ)
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString639(), StringTable.GetString22(), StringTable.GetString640(),
              MarkupBuilder.NoteMarkup + StringTable.GetString643() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString17(), StringTable.GetString642() });
        }
        else
        {
            // The grouped form uses a different set of fragments, and after wrapping it gets one
            // more StringTable text appended; the other forms return the wrapped table alone.
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString639(), StringTable.GetString22(), StringTable.GetString644(), StringTable.GetString24(),
              StringTable.GetString645() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString646(), StringTable.GetString188() });
        }

        y = MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p });

        if(x == DataType.GROUPED)
        {
            y += StringTable.GetString647();
        }

        return y;
    }

    public static
    string BuildMedianTable(DataType x = DataType.UNGROUPED_NO_FREQ)
    {
        string p = StringTable.GetString3();
        var y = StringTable.GetString3();

        // Only GROUPED fills the row. For the other types the row keeps its StringTable starting
        // text and is wrapped as it is.
        if(x == DataType.GROUPED)
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString648(), StringTable.GetString22(), StringTable.GetString644(), StringTable.GetString24(),
              StringTable.GetString649() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString650(), StringTable.GetString188() });
        }

        y = MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p });

        if(x == DataType.GROUPED)
        {
            y += StringTable.GetString651();
        }

        return y;
    }

    public static
    string BuildQuartileTable(DataType x = DataType.UNGROUPED_NO_FREQ)
    {
        string p = StringTable.GetString3();
        // The placeholder label is wrapped first with DataRowMarkup and then with
        // DataRowCloseMarkup; FormatMedian builds the same piece.
        var q = MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.GetString653() + Placeholder, MarkupBuilder.DataRowMarkup), MarkupBuilder.DataRowCloseMarkup);
        if(x == DataType.UNGROUPED_NO_FREQ)
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString652(), StringTable.GetString22(),
              MarkupBuilder.NoteMarkup + q + MarkupBuilder.StepHeaderMarkup + StringTable.GetString636() });
        }
        else if(x == DataType.UNGROUPED_FREQ)
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString652(), StringTable.GetString22(),
              MarkupBuilder.NoteMarkup + q + MarkupBuilder.StepHeaderMarkup + MarkupBuilder.NoteMarkup + StringTable.GetString638() });
        }
        else
        {
            // The grouped form also puts a StringTable text in front of that label.
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString652(), StringTable.GetString22(),
              MarkupBuilder.NoteMarkup + StringTable.GetString638() + q + MarkupBuilder.StepHeaderMarkup + MarkupBuilder.NoteMarkup + StringTable.GetString638() });
        }

        return MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p });
    }

    public static
    string BuildModeTable(DataType x = DataType.UNGROUPED_NO_FREQ)
    {
        string p = StringTable.GetString3();
        if(x == DataType.UNGROUPED_NO_FREQ)
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString654(), StringTable.GetString22(),
              MarkupBuilder.NoteMarkup + StringTable.GetString655() + Placeholder + StringTable.GetString354() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString636() });
        }
        else if(x == DataType.UNGROUPED_FREQ)
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString654(), StringTable.GetString22(),
              MarkupBuilder.NoteMarkup + StringTable.GetString656() + Placeholder + StringTable.GetString354() + MarkupBuilder.StepHeaderMarkup + MarkupBuilder.NoteMarkup + StringTable.GetString638() });
        }
        else
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString654(), StringTable.GetString22(),
              MarkupBuilder.NoteMarkup + StringTable.GetString656() + Placeholder + StringTable.GetString354() + MarkupBuilder.StepHeaderMarkup + MarkupBuilder.NoteMarkup + StringTable.GetString638() });
        }

        return MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p });
    }

    public static
    string BuildFrequencyTable(DataType x = DataType.UNGROUPED_NO_FREQ)
    {
        string p = StringTable.GetString3();
        if(x == DataType.UNGROUPED_NO_FREQ)
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString657(), StringTable.GetString22(),
              StringTable.GetString325() + MarkupBuilder.NoteMarkup + StringTable.GetString655() + Placeholder + StringTable.GetString658() });
        }
        else if(x == DataType.UNGROUPED_FREQ)
        {
            // Every occurrence of one StringTable text inside the fragment is replaced by
            // NoteMarkup before joining, and the grouped branch below repeats this exactly.
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString657(), StringTable.GetString22(),
              StringTable.GetString325() + MarkupBuilder.NoteMarkup + StringTable.GetString656() + Placeholder
              + StringTable.GetString659().Replace(StringTable.GetString425(), MarkupBuilder.NoteMarkup) });
        }
        else
        {
            p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString657(), StringTable.GetString22(),
              StringTable.GetString325() + MarkupBuilder.NoteMarkup + StringTable.GetString656() + Placeholder
              + StringTable.GetString659().Replace(StringTable.GetString425(), MarkupBuilder.NoteMarkup) });
        }

        return MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p });
    }

    public static
    string BuildCountTable(DataType x = DataType.UNGROUPED_NO_FREQ)
    {
        string p = StringTable.GetString3();
        p = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString660(), StringTable.GetString22(),
          StringTable.GetString662() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString635() });

        return MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p });
    }

    public static
    string FormatMean(double x)
    {
        // The value uses the default double ToString, so its format follows the current culture
        // and it is not rounded here.
        var p = MarkupBuilder.NoteMarkup + StringTable.GetString663() + (x).ToString();

        return p;
    }

    public static
    string FormatStdDev(double x)
    {
        var p = MarkupBuilder.NoteMarkup + StringTable.GetString664() + (x).ToString();

        return p;
    }

    public static
    string FormatMedian(double x)
    {
        // Built from a StringTable text plus the same data-row-wrapped placeholder label as in
        // BuildQuartileTable. It is then prefixed with NoteMarkup and followed by a StringTable
        // joiner and the value.
        string p = StringTable.GetString638() + MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.GetString653() + Placeholder, MarkupBuilder.DataRowMarkup), MarkupBuilder.DataRowCloseMarkup);
        p = MarkupBuilder.NoteMarkup + p + StringTable.GetString153() + (x).ToString();

        return p;
    }

    public static
    string FormatQuartile(double x)
    {
        string p = StringTable.GetString656() + Placeholder + StringTable.GetString354();
        p = MarkupBuilder.NoteMarkup + p + StringTable.GetString153() + (x).ToString();

        return p;
    }

    /// <summary>
    /// Returns the indices 0 through x-1 as text, so x = 3 gives 0, 1 and 2; a zero or negative x
    /// gives an empty list.
    /// </summary>
    public static
    List<string> CreateIndexList(int x)
    {
        List<string> y = new List<string>();
        for(var z = 0; z < x; z++)
        {
            y.Add(z.ToString());
        }

        return y;
    }

    public static
    List<KeyValuePair<string, double>> SortCountEntries(Dictionary<string, double> x, SortType y = SortType.VALUE)
    {
        // Sorting works on a copied list of entries, so the dictionary itself is not reordered.
        // List.Sort is not stable, so entries that compare equal may come out in any order, and
        // string keys compare culture-sensitively.
        var z = x.ToList();

        if(y == SortType.VALUE)
        {
            z.Sort((a, b) => a.Value.CompareTo(b.Value));
        }
        else
        {
            z.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        return z;
    }

    public static
    List<KeyValuePair<double, int>> SortCountEntries(Dictionary<double, int> x, SortType y = SortType.VALUE)
    {
        var z = x.ToList();

        // Same copy-then-sort behavior, for integer counts keyed by doubles.
        if(y == SortType.VALUE)
        {
            z.Sort((a, b) => a.Value.CompareTo(b.Value));
        }
        else
        {
            z.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        return z;
    }

    public static
    List<KeyValuePair<double, double>> SortCountEntries(Dictionary<double, double> x, SortType y = SortType.VALUE)
    {
        var z = x.ToList();

        if(y == SortType.VALUE)
        {
            z.Sort((a, b) => a.Value.CompareTo(b.Value));
        }
        else
        {
            z.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        return z;
    }

    public static
    List<ClassInterval> SortItems(List<ClassInterval> x)
    {
        // Sorts the given list in place by midpoint and returns that same list object.
        x.Sort((a, b) => a.Midpoint.CompareTo(b.Midpoint));

        return x;
    }

    public static
    string BuildDataRows(Dictionary<double, int> x, bool y = false, int z = 0, bool
      ai = false, double @as = 0)
    {
        // Each column starts with its header text and gains one StringTable-separated cell per
        // entry, in the dictionary's enumeration order.
        string p = KeyColumnText;
        string q = ValueColumnText;
        foreach(var a in x.Keys)
        {
            int b = x[a];
            // A row is highlighted when either rule matches: y is set and the count equals z, or
            // ai is set and the key equals @as. Example: for entries 1→2 and 3→5 with y true and z
            // = 5, only key 3 and count 5 are wrapped in ListItemMarkup.
            if((y && (b == z)) || (ai && (a == @as)))
            {
                p += StringTable.GetString155() + MarkupBuilder.ReplaceWithValue((a).ToString(), MarkupBuilder.ListItemMarkup);
                q += StringTable.GetString155() + MarkupBuilder.ReplaceWithValue((b).ToString(), MarkupBuilder.ListItemMarkup);
            }
            else
            {
                p += StringTable.GetString155() + (a).ToString();
                q += StringTable.GetString155() + (b).ToString();
            }
        }

        p = MarkupBuilder.JoinColumns(new string[] { p });
        q = MarkupBuilder.JoinColumns(new string[] { q });

        // The key column and the value column become the two rows of a DATA table.
        return MarkupBuilder.WrapRows(MarkupBuilder.TableType.DATA, new string[] { p, q });
    }

    public static
    string BuildDoubleDataRows(Dictionary<double, double> x, bool y = false, double z = 0, bool
      ai = false, double @as = 0)
    {
        string p = KeyColumnText;
        string q = ValueColumnText;
        foreach(var a in x.Keys)
        {
            double b = x[a];
            // Same rules as BuildDataRows, with exact double equality for both the value match and
            // the key match.
            if((y && (b == z)) || (ai && (a == @as)))
            {
                p += StringTable.GetString155() + MarkupBuilder.ReplaceWithValue((a).ToString(), MarkupBuilder.ListItemMarkup);
                q += StringTable.GetString155() + MarkupBuilder.ReplaceWithValue((b).ToString(), MarkupBuilder.ListItemMarkup);
            }
            else
            {
                p += StringTable.GetString155() + (a).ToString();
                q += StringTable.GetString155() + (b).ToString();
            }
        }

        p = MarkupBuilder.JoinColumns(new string[] { p });
        q = MarkupBuilder.JoinColumns(new string[] { q });

        return MarkupBuilder.WrapRows(MarkupBuilder.TableType.DATA, new string[] { p, q });
    }

    public static
    Dictionary<string, object> CountOccurrences(string x, SortType y = SortType.KEY)
    {
        // Pieces are trimmed before counting, so surrounding whitespace does not split a key, and
        // empty pieces are counted under an empty key. Example: pieces a, b, a give keys a and b
        // with counts 2 and 1.
        var p = x.Split(Separator[0]);
        var len = p.Length;

        var q = new Dictionary<string, double>();

        for(int i = 0; i < len; i++)
        {
            var n = p[i].Trim();

            var z = q.ContainsKey(n);
            if(z)
            {
                q[n] += 1;
            }
            else
            {
                q[n] = 1;
            }
        }

        // Output
        var r = SortCountEntries(q, y);

        var msg = new Dictionary<string, object>();
        var msga = new List<string>();
        var msgb = new List<double>();
        len = r.Count;
        for(int i = 0; i < len; i++)
        {
            msga.Add(r[i].Key);
            msgb.Add(r[i].Value);
        }
        // Results come back as parallel string and double arrays in the sorted order, stored under
        // two StringTable keys that BuildChartTable reads back.
        msg[StringTable.GetString665()] = msga.ToArray();
        msg[StringTable.GetString666()] = msgb.ToArray();

        return msg;
    }

    public static
    List<string> BuildChartTable(string x, string y, SeriesChartType ai, Panel @as, Dictionary<string,
      string> z)
    {
        var msg = new List<string>();
        string[] p;
        double[] q;

        if(y == StringTable.GetString3())
        {
            var mg = CountOccurrences(x, SortType.KEY);
            p = (string[]) mg[StringTable.GetString665()];
            q = (double[]) mg[StringTable.GetString666()];
        }
        else
        {
            p = MathHelpers.CleanEntries(x.Split(Separator[0]), true);
            q = Array.ConvertAll<string, double>(MathHelpers.CleanEntries(y.Split(Separator[0]), true), Convert.ToDouble);
            // Values past the last label have no label to pair with and are left out.
            if(q.Length > p.Length) Array.Resize(ref q, p.Length);
        }

        var ab = new ChartView();

        ab.BorderlineWidth = 1;
        ab.BorderlineColor = Color.White;

        var ac = new DataTable();
        // Column headers are looked up in z, so a missing key throws KeyNotFoundException; pie
        // charts get a fourth column for the angle formula.
        ac.Columns.Add(z[StringTable.GetString134()]);
        ac.Columns.Add(z[StringTable.GetString137()]);
        ac.Columns.Add(StringTable.GetString667());
        if(ai == SeriesChartType.Pie)
        {
            ac.Columns.Add(StringTable.GetString668());
        }

        var bh = false;
        // For pie charts, each label is prefixed with its value and a StringTable joiner before
        // drawing, and bh is passed as true to ShowCategorical.
        if(ai == SeriesChartType.Pie)
        {
            var ad = p.Length;
            for(int i = 0; i < ad; i++)
            {
                p[i] = q[i] + StringTable.GetString507() + p[i];
            }
            bh = true;
        }

        double[] bi = null;
        // Line and point charts use numeric labels when every label parses. A single failure makes
        // ParseNumbers return null, and the string-label overload is used instead.
        if(ai == SeriesChartType.Line || ai == SeriesChartType.Point)
        {
            bi = ParseNumbers(p);
        }

        if(bi == null)
        {
            ab.ShowCategorical(@as, p, q, ai, z[StringTable.GetString131()], z[StringTable.GetString134()],
              z[StringTable.GetString137()], StringTable.GetString3(), true, bh, false, ChartDashStyle.Solid);
        }
        else
        {
            ab.ShowCategorical(@as, bi, q, ai, z[StringTable.GetString131()], z[StringTable.GetString134()],
              z[StringTable.GetString137()], StringTable.GetString3(), true, bh, false, ChartDashStyle.Solid);
        }

        var bj = q.Length;
        // The chart is already drawn at this point. With more values than
        // ChartRenderer.SampleCount, only two message lines are returned and no table is built.
        if(bj > ChartRenderer.SampleCount)
        {
            msg.Add(StringTable.GetString669() + (ChartRenderer.SampleCount).ToString() + StringTable.GetString18());
            msg.Add(StringTable.GetString670());

            return msg;
        }

        // Each value's share is value/sum·100 for the percentage and value/sum·360 for the angle.
        // Example: values 1 and 3 sum to 4, giving 25 and 90 for the first value and 75 and 270
        // for the second. A zero sum yields NaN or infinity under double division.
        var bk = q.Sum();
        for(int i = 0; i < bj; i++)
        {
            var p4 = p[i];
            var p5 = q[i];
            var p6 = p5 / bk * 100;
            var p7 = p5 / bk * 360;
            // Both formula cells show the value, a StringTable joiner and the factor, over the sum
            // through StepHeaderMarkup, followed by the computed result.
            var p8 = MarkupBuilder.JoinColumns(new string[] { (p5).ToString() + StringTable.GetString4() + (100).ToString() + MarkupBuilder.StepHeaderMarkup + (bk).ToString(),
              StringTable.GetString22(), (p6).ToString() });
            var p9 = MarkupBuilder.JoinColumns(new string[] { (p5).ToString() + StringTable.GetString4() + (360).ToString() + MarkupBuilder.StepHeaderMarkup + (bk).ToString(),
              StringTable.GetString22(), (p7).ToString() });

            if(ai == SeriesChartType.Pie)
            {
                // Pie labels gain the angle rounded to DecimalPlaces between two StringTable
                // texts, and the row carries both formula tables.
                p[i] = p4 + StringTable.GetString671() + Math.Round(p7, DecimalPlaces).ToString() + StringTable.GetString672();
                ac.Rows.Add(p[i], p5, MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p8 }),
                  MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p9 }));
            }
            else
            {
                ac.Rows.Add(p[i], p5, MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { p8 }));
            }
        }
        // A closing row puts a StringTable label with the total in the value column, padded to the
        // same column count as the rows above.
        if(ai == SeriesChartType.Pie)
        {
            ac.Rows.Add(StringTable.GetString3(), StringTable.GetString673() + (bk).ToString(), StringTable.GetString3(), StringTable.GetString3());
        }
        else
        {
            ac.Rows.Add(StringTable.GetString3(), StringTable.GetString673() + (bk).ToString(), StringTable.GetString3());
        }

        // The whole DataTable becomes one markup string, with the same StringTable text passed for
        // both of its text arguments.
        msg.Add(MarkupBuilder.ToMarkupTable(ac, StringTable.GetString395(), StringTable.GetString395()));
        return msg;
    }

    /// <summary>
    /// All-or-nothing: one entry that fails to parse returns null, while an empty array gives an
    /// empty result rather than null. Parsing follows the current culture.
    /// </summary>
    public static
    double[] ParseNumbers(string[] x)
    {
        var len = x.Length;
        var msg = new double[len];
        for(int i = 0; i < len; i++)
        {
            double z;
            if(double.TryParse(x[i], out z))
            {
                msg[i] = z;
            }
            else
            {
                return null;
            }
        }

        return msg;
    }
}
}
