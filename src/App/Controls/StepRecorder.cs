/*
 * Collects a running list of display lines for an Expression2 owner. Each Record call renders
 * Owner rounded to MathHelpers.Precision and normalized by TextFormatter2, and skips the line when
 * it is close to the previous one. It then attaches a prefix and suffix chosen by how many lines
 * already exist and, with UseSeparator set, wraps the line in list markup. The constructor sets
 * IsEnabled from its y argument, which defaults to false, so recording stays off unless the caller
 * passes true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MiniExcelLibs;
using System.Text.RegularExpressions;
using static App.Controls.ChartRenderer;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO.Compression;
using RestSharp;
using System.Collections.Concurrent;
using System.Net.Http;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using SkiaSharp;
using System.Security.Policy;
using System.CodeDom;

namespace App.Controls
{
internal
class StepRecorder
{
    public
    Expression2 Owner = null;

    public
    List<string> Lines = new List<string>();
    public
    List<string> Prefixes = new List<string>();
    public
    bool UseSeparator = false;
    public
    List<string> Suffixes = new List<string>();
    public
    bool IsEnabled = true;
    private
    string lastLine = StringTable.GetString3();

    public
    bool IsCompact = false;
    public
    bool IsWrapped = false;
    public
    string MultiplySign = StringTable.GetString4();

    public
    StepRecorder(Expression2 x, bool y = false, List<string> z = null, List<string> ai = null, bool
      @as = false, bool by = false, bool cx = false, string cy = "*")
    {
        Owner = x;
        IsEnabled = y;
        UseSeparator = @as;
        IsCompact = by;
        IsWrapped = cx;
        MultiplySign = cy;

        if(ReferenceEquals(z, null) == false)
        {
            Prefixes = z;
        }
        if(ReferenceEquals(ai, null) == false)
        {
            Suffixes = ai;
        }
    }

    /// <summary>
    /// Both strings are stripped of a StringTable regex pattern. The edit distance is then taken on
    /// the unstripped strings and divided by the longer stripped length, and a ratio under 0.1
    /// counts as similar. Example: stripped lengths 20 and 19 with distance 1 give 0.05, so the
    /// strings are similar.
    /// </summary>
    public static
    bool IsSimilar(string x, string y)
    {
        var p = StringTable.GetString634();

        var z = Math.Max(x.Length, y.Length);
        if(z == 0)
        {
            return true;
        }

        var ai = Regex.Replace(x, p, StringTable.GetString3());
        var @as = Regex.Replace(y, p, StringTable.GetString3());
        z = Math.Max(ai.Length, @as.Length);
        if(z == 0)
        {
            return true;
        }

        var by = (float) TextTools.ComputeEditDistance(y, x) / (float) z;

        var len = 0.1;

        return by < len;
    }

    public
    void Record()
    {
        if(ReferenceEquals(Owner, null) || IsEnabled == false)
        {
            return;
        }

        var x = Owner.RoundedString(MathHelpers.Precision);
        x = TextFormatter2.NormalizeNumbers(x);

        var p1 = UseSeparator == false;
        var p2 = lastLine.Length > 0;
        // Duplicate suppression runs only without a separator and only once a previous line
        // exists; lastLine is updated only for lines that get past this check.
        if((p1 && p2) && IsSimilar(lastLine, x))
        {
            return;
        }

        lastLine = x;

        var p3 = Lines.Count;
        var p4 = Prefixes.Count;
        var p5 = Suffixes.Count;
        if(p4 > 0)
        {
            if(UseSeparator == false)
            {
                // The index is the number of lines recorded before this one, clamped to the last
                // prefix. With 2 prefixes and 5 existing lines, the prefix at index 1 is reused.
                x = (Prefixes[Math.Min(p3, p4 - 1)]) + x;
            }
            else
            {
                x = (Prefixes[Math.Min(p3, p4 - 1)]) + StringTable.GetString155() + x;
            }
        }
        if(p5 > 0)
        {
            if(UseSeparator == false)
            {
                x = x + (Suffixes[Math.Min(p3, p5 - 1)]);
            }
            else
            {
                x = x + StringTable.GetString155() + (Suffixes[Math.Min(p3, p5 - 1)]);
            }
        }

        var p6 = UseSeparator == true;
        if(p6)
        {
            // Wrapped first with ListTemplate and then with ExpressionCloseMarkup.
            x = MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(x, MarkupBuilder.ListTemplate), MarkupBuilder.ExpressionCloseMarkup);
        }
        Lines.Add(x);
    }

    public
    List<string> ApplyAffixes(List<string> x, bool y = false)
    {
        if((ReferenceEquals(Prefixes, null) == false) && Prefixes.Count > 0)
        {
            // Prefixes go on the front and suffixes on the back through TermExpander.CrossConcat;
            // a null or empty list is skipped.
            x = TermExpander.CrossConcat(Prefixes, x);
        }
        if((ReferenceEquals(Suffixes, null) == false) && Suffixes.Count > 0)
        {
            x = TermExpander.CrossConcat(x, Suffixes);
        }

        return x;
    }
}
}
