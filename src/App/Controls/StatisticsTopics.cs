/*
 * Routes a statistics request by sub-topic name to either a calculation or a chart and wraps the
 * result in a QuestionPart. RunTopic parses the topic into the shared static CurrentSubTopic,
 * stores the raw entries in TopicData under it, cleans them and dispatches. Each calculation
 * runner chooses UngroupedData for one entry, GroupedData for two entries whose first lacks
 * StringTable.GetString29(), and GroupedDataSet otherwise. It then returns the chosen object's
 * Output as the workings and its result as text. Chart topics get the raw entries and a newly
 * created work panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;
using App;
using Dialogs;

namespace App.Controls {
  class StatisticsTopics {

    public const string ListSeparator = ",";
    public const string KeySeparator = ":";

    /// <summary>
    /// Shared across all callers; each RunTopic call overwrites it before dispatching on it.
    /// </summary>
    public static SubTopics CurrentSubTopic = SubTopics.NONE;
    /// <summary>
    /// Holds the uncleaned entries last submitted for each sub-topic, replaced on every run of that
    /// topic.
    /// </summary>
    public static Dictionary<SubTopics, string[]> TopicData = new Dictionary<SubTopics, string[]>();

    public static void SetSubTopic (string text) {
      CurrentSubTopic = ControlExtensions.ParseEnum<SubTopics>(text, true);
    }

    /// <summary>
    /// Each sub-topic is tested in turn and the first match returns. NONE, or any value without a
    /// branch, falls through to null.
    /// </summary>
    public static QuestionPart RunTopic(string topic, string[] entries) {

      SetSubTopic(topic);

      // A work panel is created on every call, though only the chart branches pass it on.
      Panel panel = SolverRouter.CreateWorkPanel();    
   
      // entries is reassigned to its cleaned form below, so this keeps the submitted array for the
      // chart runners, which clean with a different flag.
      string[] rawEntries = entries;

      TopicData[CurrentSubTopic] = entries;
      entries = MathHelpers.CleanEntries(entries, true);

      if (CurrentSubTopic.Equals(SubTopics.MEAN)) {
        return RunMean(entries);
      }

      if (CurrentSubTopic.Equals(SubTopics.MEDIAN)) {
        return RunMedian(entries);
      }
    
      if (CurrentSubTopic.Equals(SubTopics.MODE)) {
        return RunMode(entries);
      }
    
      if (CurrentSubTopic.Equals(SubTopics.RANGE)) {
        return RunRange(entries);
      }
  
      if (CurrentSubTopic.Equals(SubTopics.MAD)) {
        return RunMeanAbsoluteDeviation(entries);
      }

      if (CurrentSubTopic.Equals(SubTopics.VARIANCE)) {
        return RunVariance(entries);
      }
    
      if (CurrentSubTopic.Equals(SubTopics.STDEV)) {
        return RunStandardDeviation(entries);
      }
    
      if (CurrentSubTopic.Equals(SubTopics.COF_VARIATION)) {
        return RunCoefficientOfVariation(entries);
      }

      // Bar and column topics both draw SeriesChartType.Column.
      if (CurrentSubTopic.Equals(SubTopics.BAR_CHART)) {
        return RunChart(rawEntries, SeriesChartType.Column, panel);
      }

      if (CurrentSubTopic.Equals(SubTopics.COLUMN_CHART)) {
        return RunChart(rawEntries, SeriesChartType.Column, panel);
      }

      if (CurrentSubTopic.Equals(SubTopics.PIE_CHART)) {
        return RunChart(rawEntries, SeriesChartType.Pie, panel);
      }
      
      if (CurrentSubTopic.Equals(SubTopics.LINE_GRAPH)) {
        return RunChart(rawEntries, SeriesChartType.Line, panel);
      }

      if (CurrentSubTopic.Equals(SubTopics.SCATTER_GRAPH)) {
        return RunChart(rawEntries, SeriesChartType.Point, panel);
      }

      return null;
    }

    public static QuestionPart RunMean(string[] entries) {

      int count = entries.Length;
      // An empty entries array throws IndexOutOfRangeException here.
      string first = entries[0];
      
      List <string> lines = new List<string>();
      string answer = StringTable.GetString3();

      bool isClassData = false;
      // The first entry counts as class-interval text when it contains StringTable.GetString29(),
      // the same separator that ClassInterval splits on.
      if (first.Contains(StringTable.GetString29())) { isClassData = true; }

      // A single entry goes to UngroupedData. Two entries without the separator go to GroupedData.
      // Everything else, including two entries with the separator or three or more entries, goes
      // to GroupedDataSet, which reads only the first two.
      if (count == 1) {

        UngroupedData ungrouped = new UngroupedData(first, StringTable.GetString3());
        answer = ungrouped.Mean(false, true).ToString();
        lines = ungrouped.Output;

      } else if (count == 2 && !isClassData) {

        GroupedData grouped = new GroupedData(first, entries[1], StringTable.GetString3());
        answer = grouped.CalculateMean(false, true).ToString();
        lines = grouped.Output;

      } else {

        // Labels are passed as StringTable.GetString3(), which GroupedDataSet answers with index
        // labels from StatisticsTable.CreateIndexList.
        GroupedDataSet groupedSet = new GroupedDataSet(first, entries[1], StringTable.GetString3());
        answer = groupedSet.CalculateMean(false, true).ToString();
        lines = groupedSet.Output;
      }

      // The chosen object's Output becomes the workings, and the result's ToString becomes the
      // answer.
      return new QuestionPart(lines, answer, false, null);
    }

    /// <summary>
    /// Same dispatch as RunMean; only the median method called and the true flag passed to
    /// QuestionPart differ.
    /// </summary>
    public static QuestionPart RunMedian(string[] entries) {

      int count = entries.Length;
      string first = entries[0];

      List<string> lines = new List<string>();
      string answer = StringTable.GetString3();

      bool isClassData = false;
      if (first.Contains(StringTable.GetString29())) { isClassData = true; }

      if (count == 1) {

        UngroupedData ungrouped = new UngroupedData(first, StringTable.GetString3());
        answer = ungrouped.Median(false, true).ToString();
        lines = ungrouped.Output;

      } else if (count == 2 && !isClassData) {

        GroupedData grouped = new GroupedData(first, entries[1], StringTable.GetString3());
        answer = grouped.Median(false, true).ToString();
        lines = grouped.Output;

      } else {

        GroupedDataSet groupedSet = new GroupedDataSet(first, entries[1], StringTable.GetString3());
        answer = groupedSet.CalculateMedian(false, true).ToString();
        lines = groupedSet.Output;
      }

      return new QuestionPart(lines, answer, true, null);
    }

    /// <summary>
    /// Same dispatch as RunMean; only the mode method called and the true flag passed to
    /// QuestionPart differ.
    /// </summary>
    public static QuestionPart RunMode(string[] entries) {

      int count = entries.Length;
      string first = entries[0];

      List<string> lines = new List<string>();
      string answer = StringTable.GetString3();

      bool isClassData = false;
      if (first.Contains(StringTable.GetString29())) { isClassData = true; }

      if (count == 1) {

        UngroupedData ungrouped = new UngroupedData(first, StringTable.GetString3());
        answer = ungrouped.Mode(false, true).ToString();
        lines = ungrouped.Output;

      } else if (count == 2 && !isClassData) {

        GroupedData grouped = new GroupedData(first, entries[1], StringTable.GetString3());
        answer = grouped.Mode(false, true).ToString();
        lines = grouped.Output;

      } else {

        GroupedDataSet groupedSet = new GroupedDataSet(first, entries[1], StringTable.GetString3());
        answer = groupedSet.CalculateMode(false, true).ToString();
        lines = groupedSet.Output;
      }

      return new QuestionPart(lines, answer, true, null);
    }

    /// <summary>
    /// Same dispatch as RunMean; only the range method called and the true flag passed to
    /// QuestionPart differ.
    /// </summary>
    public static QuestionPart RunRange(string[] entries) {

      int count = entries.Length;
      string first = entries[0];

      List<string> lines = new List<string>();
      string answer = StringTable.GetString3();

      bool isClassData = false;
      if (first.Contains(StringTable.GetString29())) { isClassData = true; }

      if (count == 1) {

        UngroupedData ungrouped = new UngroupedData(first, StringTable.GetString3());
        answer = ungrouped.Range(false, true).ToString();
        lines = ungrouped.Output;

      } else if (count == 2 && !isClassData) {

        GroupedData grouped = new GroupedData(first, entries[1], StringTable.GetString3());
        answer = grouped.Range(false, true).ToString();
        lines = grouped.Output;

      } else {

        GroupedDataSet groupedSet = new GroupedDataSet(first, entries[1], StringTable.GetString3());
        answer = groupedSet.CalculateRange(false, true).ToString();
        lines = groupedSet.Output;
      }

      return new QuestionPart(lines, answer, true, null);
    }

    /// <summary>
    /// Same dispatch as RunMean with the mean absolute deviation methods. For GroupedDataSet, the
    /// returned Output also holds the nested mean workings.
    /// </summary>
    public static QuestionPart RunMeanAbsoluteDeviation(string[] entries) {

      int count = entries.Length;
      string first = entries[0];

      List<string> lines = new List<string>();
      string answer = StringTable.GetString3();

      bool isClassData = false;
      if (first.Contains(StringTable.GetString29())) { isClassData = true; }

      if (count == 1) {

        UngroupedData ungrouped = new UngroupedData(first, StringTable.GetString3());
        answer = ungrouped.MeanAbsoluteDeviation(false, true).ToString();
        lines = ungrouped.Output;

      } else if (count == 2 && !isClassData) {

        GroupedData grouped = new GroupedData(first, entries[1], StringTable.GetString3());
        answer = grouped.MeanAbsoluteDeviation(false, true).ToString();
        lines = grouped.Output;

      } else {

        GroupedDataSet groupedSet = new GroupedDataSet(first, entries[1], StringTable.GetString3());
        answer = groupedSet.CalculateMeanAbsoluteDeviation(false, true).ToString();
        lines = groupedSet.Output;
      }

      return new QuestionPart(lines, answer, false, null);
    }

    /// <summary>
    /// Same dispatch as RunMean with the variance methods. For GroupedDataSet, the returned Output
    /// also holds the nested mean workings.
    /// </summary>
    public static QuestionPart RunVariance(string[] entries) {

      int count = entries.Length;
      string first = entries[0];

      List<string> lines = new List<string>();
      string answer = StringTable.GetString3();

      bool isClassData = false;
      if (first.Contains(StringTable.GetString29())) { isClassData = true; }

      if (count == 1) {

        UngroupedData ungrouped = new UngroupedData(first, StringTable.GetString3());
        answer = ungrouped.Variance(false, true).ToString();
        lines = ungrouped.Output;

      } else if (count == 2 && !isClassData) {

        GroupedData grouped = new GroupedData(first, entries[1], StringTable.GetString3());
        answer = grouped.Variance(false, true).ToString();
        lines = grouped.Output;

      } else {

        GroupedDataSet groupedSet = new GroupedDataSet(first, entries[1], StringTable.GetString3());
        answer = groupedSet.CalculateVariance(false, true).ToString();
        lines = groupedSet.Output;
      }

      return new QuestionPart(lines, answer, false, null);
    }

    /// <summary>
    /// Same dispatch as RunMean with the standard deviation methods. For GroupedDataSet, the
    /// returned Output holds the nested variance and mean workings too.
    /// </summary>
    public static QuestionPart RunStandardDeviation(string[] entries) {

      int count = entries.Length;
      string first = entries[0];

      List<string> lines = new List<string>();
      string answer = StringTable.GetString3();

      bool isClassData = false;
      if (first.Contains(StringTable.GetString29())) { isClassData = true; }

      if (count == 1) {

        UngroupedData ungrouped = new UngroupedData(first, StringTable.GetString3());
        answer = ungrouped.StandardDeviation(false, true).ToString();
        lines = ungrouped.Output;

      } else if (count == 2 && !isClassData) {

        GroupedData grouped = new GroupedData(first, entries[1], StringTable.GetString3());
        answer = grouped.StandardDeviation(false, true).ToString();
        lines = grouped.Output;

      } else {

        GroupedDataSet groupedSet = new GroupedDataSet(first, entries[1], StringTable.GetString3());
        answer = groupedSet.CalculateStandardDeviation(false, true).ToString();
        lines = groupedSet.Output;
      }

      return new QuestionPart(lines, answer, false, null);
    }

    /// <summary>
    /// Same dispatch as RunMean with the coefficient of variation methods. For GroupedDataSet, the
    /// returned Output holds the nested standard deviation, variance and mean workings.
    /// </summary>
    public static QuestionPart RunCoefficientOfVariation(string[] entries) {

      int count = entries.Length;
      string first = entries[0];

      List<string> lines = new List<string>();
      string answer = StringTable.GetString3();

      bool isClassData = false;
      if (first.Contains(StringTable.GetString29())) { isClassData = true; }

      if (count == 1) {

        UngroupedData ungrouped = new UngroupedData(first, StringTable.GetString3());
        answer = ungrouped.CoefficientOfVariation(false, true).ToString();
        lines = ungrouped.Output;
        
      } else if (count == 2 && !isClassData) {

        GroupedData grouped = new GroupedData(first, entries[1], StringTable.GetString3());
        answer = grouped.CoefficientOfVariation(false, true).ToString();
        lines = grouped.Output;

      } else {

        GroupedDataSet groupedSet = new GroupedDataSet(first, entries[1], StringTable.GetString3());
        answer = groupedSet.CalculateCoefficientOfVariation(false, true).ToString();
        lines = groupedSet.Output;
      }

      return new QuestionPart(lines, answer, false, null);
    }

    /// <summary>
    /// Builds a chart instead of a calculation. The first cleaned entry is the labels text, the
    /// second the values text, and later entries may set options.
    /// </summary>
    private static QuestionPart RunChart(string[] entries, 
                          SeriesChartType chartType, Panel panel) {

      // Cleaned with false, unlike the calculation topics, starting from the raw entries that
      // RunTopic kept.
      entries = MathHelpers.CleanEntries(entries, false); 

      string labels = entries[0]; 
      int count = entries.Length;
      string values = StringTable.GetString3();
      string title = StringTable.GetString39();
      string xAxisTitle = StringTable.GetString689();
      string yAxisTitle = StringTable.GetString690();

      Dictionary<string, string> options = new Dictionary<string, string>();
      options[StringTable.GetString134()] = title; 
      options[StringTable.GetString137()] = xAxisTitle;
      options[StringTable.GetString131()] = yAxisTitle; 

      // With only one entry, the values text stays StringTable.GetString3().
      if (entries.Length > 1) { values = entries[1]; }
      for (int i = 2; i < count; i++) {

        // Entries without StringTable.GetString22() are skipped. The others split on its first
        // character into a key and a value; the key is trimmed and lowercased, the value trimmed,
        // and only the first two parts are used. A later entry with the same key overwrites an
        // earlier one, and a key equal to one of the three defaults above replaces that default.
        if (entries[i].Contains(StringTable.GetString22())) {

          string[] pair = entries[i].Split(StringTable.GetString22()[0]);
          options[pair[0].Trim().ToLower()] = pair[1].Trim();
        }
      }

      // The answer text is StringTable.GetString3(), and the same panel passed to BuildChartTable
      // is returned with the QuestionPart.
      return new QuestionPart(StatisticsTable.BuildChartTable(labels, values, chartType, panel, options), StringTable.GetString3(), false, panel);
    }

    /// <summary>
    /// NONE matches no branch in RunTopic. SetSubTopic parses topic text against these names
    /// through ControlExtensions.ParseEnum.
    /// </summary>
    public enum SubTopics { NONE, MEAN, MEDIAN, MODE, RANGE, MAD, VARIANCE, STDEV, COF_VARIATION, BAR_CHART, COLUMN_CHART, PIE_CHART, LINE_GRAPH, SCATTER_GRAPH }
  }
}
