/*
 * Maps a topic name to SubTopics, keeps the topic and its raw inputs in static state, and runs the
 * solver for that topic; only CALCULATOR produces a result here. The calculation parses the first
 * cleaned entry as an Expression2 with one StringTable prefix and evaluates it with logging. It
 * returns the recorded lines together with the result text in a QuestionPart.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using MiniExcelLibs;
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
class TopicHandler
{

    public enum SubTopics
    {
        NONE,
        CALCULATOR
    }

    public static
    void SetTopic(string x)
    {
        CurrentTopic = Dialogs.ControlExtensions.ParseEnum<SubTopics>(x, true);
    }

    public static
    Dictionary<SubTopics, string[]> TopicInputs = new Dictionary<SubTopics, string[]>();
    public static
    SubTopics CurrentTopic = SubTopics.NONE;

    public static
    QuestionPart ProcessTopic(string x, string[] y)
    {
        CurrentTopic = Dialogs.ControlExtensions.ParseEnum<SubTopics>(x, true);

        // Raw inputs are stored before cleaning and overwrite any earlier inputs for the same
        // topic.
        TopicInputs[CurrentTopic] = y;

        y = MathHelpers.CleanEntries(y, true);

        if(CurrentTopic == SubTopics.CALCULATOR && y.Length > 0)
        {
            // Only the first cleaned entry is evaluated; if cleaning leaves no entries, null is returned.
            return SolveCalculation(y[0]);
        }

        return null;
    }

    private static
    QuestionPart SolveCalculation(string x)
    {
        var subs = new List<string>();
        subs.Add(StringTable.GetString299());

        var p = new Expression2(x, true, subs, null, false, false, false, MathHelpers.ColonSymbol);

        var y = p.EvaluateWithLog(null).ToString();

        // The lines are read from p.Context after EvaluateWithLog has run.
        var msg = new QuestionPart(p.Context.Lines, y, true, null);

        return msg;
    }
}
}
