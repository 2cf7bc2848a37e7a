/*
 * Holds a grouped frequency distribution built from two separated strings, one of class texts and
 * one of frequencies, and computes mean, median, mode, range, mean absolute deviation, variance,
 * standard deviation and coefficient of variation over its ClassInterval list. The constructor
 * parses the intervals, sorts them, then rewrites Values so that Values[i] matches Intervals[i];
 * every calculation relies on that pairing. Each Calculate method collects its workings as markup
 * lines in a local list and appends them to the shared Output only when keep is true, and clear
 * empties Output first. The dispersion methods chain: standard deviation calls variance, variance
 * calls mean, and each call adds its lines to the same Output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using App;

namespace App.Controls {
  class GroupedDataSet {

    public static StatisticsTable.DataType Grouping = StatisticsTable.DataType.GROUPED;

    /// <summary>
    /// Kept in sorted order after construction; every calculation walks it by index up to Count.
    /// </summary>
    public List<ClassInterval> Intervals = new List<ClassInterval>();
    /// <summary>
    /// Frequencies as doubles. After LoadIntervals, the first Count entries are re-read from the
    /// sorted intervals, so Values[i] is the frequency of Intervals[i].
    /// </summary>
    public List<double> Values = new List<double>();
    public List<string> Labels = new List<string>();

    public int Count;
    public int GroupCount;

    /// <summary>
    /// Shared sink for workings markup. The Calculate methods append to it, and so do any nested
    /// calls they make, so it grows across calls unless clear is passed.
    /// </summary>
    public List<string> Output = new List<string>();

    public Dictionary<string, double> LabelValues = new Dictionary<string, double>();
    public Dictionary<double, double> ValueMap = new Dictionary<double, double>();

    /// <summary>
    /// Both texts are split on the first character of StatisticsTable.Separator. A non-numeric
    /// frequency throws FormatException, and fewer frequencies than classes throw
    /// ArgumentOutOfRangeException inside LoadIntervals.
    /// </summary>
    public GroupedDataSet (string classes, string frequencies, string labels = "") {

      string[] classTexts = classes.Split(StatisticsTable.Separator[0]);
      string[] frequencyTexts = frequencies.Split(StatisticsTable.Separator[0]);

      Values = Enumerable.ToList(Array.ConvertAll<string, double>(frequencyTexts, Convert.ToDouble));
      Count = Enumerable.Count(classTexts);

      // Runs after Values and Count are set because it indexes both.
      LoadIntervals(classTexts);

      // Labels come from the labels text unless it equals StringTable.GetString3(), in which case
      // StatisticsTable.CreateIndexList builds them from Count.
      if (labels != StringTable.GetString3()) {
        Labels = Enumerable.ToList(labels.Split(StatisticsTable.Separator[0]));
      } else {
        Labels = StatisticsTable.CreateIndexList(Count);
      }

      GroupCount = Labels.Count;
    }

    /// <summary>
    /// Convert.ToInt32 rounds each frequency to the nearest integer, with halves going to even, so
    /// 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    private void LoadIntervals (string[] classTexts) {

      for (int i = 0; i < Count; i++) {
        Intervals.Add(new ClassInterval(classTexts[i], Convert.ToInt32(Values[i])));
      }

      // SortItems returns the list that replaces Intervals. Each frequency travels inside its
      // interval, which is why Values is then rewritten to match the new order.
      Intervals = StatisticsTable.SortItems(Intervals);

      for (int j = 0; j < Count; j++) {
        Values[j] = Intervals[j].Frequency;
      }
    }

    /// <summary>
    /// Computes the grouped mean as the sum of frequency times midpoint over the sum of
    /// frequencies. Frequencies 2, 5 and 3 on midpoints 14.5, 24.5 and 34.5 give 29 + 122.5 + 103.5
    /// = 255 over 10, which is 25.5. A total frequency of zero yields NaN.
    /// </summary>
    public double CalculateMean(bool clear = false, bool keep = true) {

      List<string> lines = new List<string>();

      // clear empties Output even when keep is false, so a call with clear true and keep false
      // leaves Output empty.
      if (clear) { Output.Clear(); }
      lines.Add(StatisticsTable.BuildMeanTable(StatisticsTable.DataType.UNGROUPED_FREQ));

      string symbol = StatisticsTable.Placeholder;

      DataTable table = new DataTable();
      table.Columns.Add(ClassInterval.ColumnClass);
      table.Columns.Add(ClassInterval.ColumnMidpoint);
      table.Columns.Add(ClassInterval.ColumnProduct);
      table.Columns.Add(ClassInterval.ColumnTotal);

      double sumProducts = 0;
      double sumFrequencies = 0;

      for (int i = 0; i < Count; i++) {

        ClassInterval interval = Intervals[i];

        double frequency = interval.Frequency;
        double product = interval.WeightedValue;

        sumFrequencies += frequency;
        sumProducts += product;

        // Each row holds the class text, its frequency, the midpoint working from GetExpression,
        // and the frequency, midpoint and product text from ToRowString.
        table.Rows.Add(interval.ToString(), frequency, interval.GetExpression(), interval.ToRowString());
      }

      table.Rows.Add(StringTable.GetString3(), StatisticsTable.FormatMean(sumFrequencies), StringTable.GetString3(), StatisticsTable.FormatStdDev(sumProducts));
      lines.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(table, StringTable.GetString395(), StringTable.GetString395()));

      // Only the returned mean is rounded to StatisticsTable.DecimalPlaces; the expression row
      // shows the unrounded sums.
      double mean = Math.Round(sumProducts / sumFrequencies, StatisticsTable.DecimalPlaces);
      string expression = MarkupBuilder.JoinColumns(new string[] { symbol, StringTable.GetString22(), sumProducts.ToString() + MarkupBuilder.StepHeaderMarkup + sumFrequencies.ToString() });
      lines.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { expression }));

      lines.Add(symbol + StringTable.GetString153() + mean.ToString());

      // Lines are built locally first, so keep false discards them without touching Output.
      if (keep) { Output.AddRange(lines); }

      return mean;
    }

    /// <summary>
    /// Finds the median class as the first class whose cumulative frequency reaches the ceiling of
    /// half the total, then interpolates inside it. Take classes 10 to 19, 20 to 29 and 30 to 39
    /// with frequencies 2, 5 and 3. The total is 10 and the threshold 5; the cumulative frequency
    /// goes 2 then 7, so the median class is 20 to 29. It has lower limit 19.5, 2 before it and
    /// frequency 5, giving 19.5 + (5 - 2) * 10 / 5 = 25.5.
    /// </summary>
    public double CalculateMedian(bool clear = false, bool keep = true) {

      List<string> lines = new List<string>();

      if (clear) { Output.Clear(); }
      lines.Add(StatisticsTable.BuildStdDevTable(Grouping));

      // The ceiling makes an odd total such as 11 use threshold 6.
      double half = Math.Ceiling(Enumerable.Sum(Values) / 2.0); 

      double lowerLimit = 0;
      double medianFrequency = 0;
      double cumulativeBefore = 0;
      // Width comes from the first interval and is used for every class, so the classes are taken
      // to be equally wide.
      double width = Intervals[0].Width;
      bool found = false;

      DataTable table = new DataTable();
      table.Columns.Add(ClassInterval.ColumnClass);
      table.Columns.Add(ClassInterval.ColumnCumulative);
      table.Columns.Add(ClassInterval.ColumnMidpoint);
      table.Columns.Add(ClassInterval.ColumnCumulativeFrequency);

      double cumulative = 0;

      for (int i = 0; i < Count; i++) {

        bool isMedianClass = false;

        ClassInterval interval = Intervals[i];

        double frequency = interval.Frequency;

        cumulative += frequency;

        // found stops later classes, whose cumulative frequency also passes the threshold, from
        // replacing the median class.
        if (!found && cumulative >= half) {

          lowerLimit = interval.LowerLimit;
          cumulativeBefore = cumulative - frequency;
          medianFrequency = frequency;
          found = true;
          isMedianClass = true;
        }

        if (isMedianClass) {
          // The median class row has each cell passed through MarkupBuilder.ReplaceWithValue with
          // ListItemMarkup, which sets it apart from the other rows.
          table.Rows.Add(MarkupBuilder.ReplaceWithValue(interval.ToString(), MarkupBuilder.ListItemMarkup), MarkupBuilder.ReplaceWithValue(interval.GetLimitsText(), MarkupBuilder.ListItemMarkup), MarkupBuilder.ReplaceWithValue(frequency, MarkupBuilder.ListItemMarkup), MarkupBuilder.ReplaceWithValue(cumulative, MarkupBuilder.ListItemMarkup));
        } else {
          table.Rows.Add(interval.ToString(), interval.GetLimitsText(), frequency, cumulative);
        }
      }

      table.Rows.Add(StringTable.GetString3(), StringTable.GetString3(), StatisticsTable.FormatMean(cumulative), StringTable.GetString3());

      // This direct computation is the value returned. The Expression2 below contributes only its
      // Context.Lines to the workings. A median class frequency of zero divides by zero.
      double median = lowerLimit + (0.5 * cumulative - cumulativeBefore) * width / medianFrequency;
      
      lines.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(table, StringTable.GetString395(), StringTable.GetString395()));

      Expression2 expression = new Expression2(lowerLimit.ToString() + StringTable.GetString681() + cumulative.ToString() + 
        StringTable.GetString29() + cumulativeBefore.ToString() + StringTable.GetString682() + width.ToString() + StringTable.GetString5() + medianFrequency.ToString(),
        true, null, null, false, false, false, StringTable.GetString4());

      expression.Evaluate(null);   

      EquationSolver.AddStepLinesToList(ref lines, StringTable.GetString639(), expression.Context.Lines, StringTable.GetString22());

      if (keep) { Output.AddRange(lines); }
  
      return median;
    }

    /// <summary>
    /// Takes the class with the highest frequency as modal and interpolates with the frequencies of
    /// its neighbours. Values and Intervals share indexes, so modalIndex points into the sorted
    /// intervals.
    /// </summary>
    public double CalculateMode(bool clear = false, bool keep = true) {

      List<string> lines = new List<string>();

      if (clear) { Output.Clear(); }
      lines.Add(StatisticsTable.BuildMedianTable(Grouping));

      
      double lowerLimit = 0;
      double frequencyBefore = 0;
      double frequencyAfter = 0;
      double maxFrequency = Enumerable.Max(Values);
      // IndexOf returns the first match, so tied highest frequencies pick the earliest class.
      int modalIndex = Values.IndexOf(maxFrequency); 
      double width = Intervals[0].Width;

      DataTable table = new DataTable();
      table.Columns.Add(ClassInterval.ColumnClass);
      table.Columns.Add(ClassInterval.ColumnCumulative);
      table.Columns.Add(ClassInterval.ColumnMidpoint);

      double previousFrequency = 0;
      for (int i = 0; i < Count; i++) {

        ClassInterval interval = Intervals[i];
        double frequency = interval.Frequency;

        if (i == modalIndex) {

          // A modal first class keeps frequencyBefore at 0, and a modal last class keeps
          // frequencyAfter at 0, because no neighbour exists to set them.
          lowerLimit = interval.LowerLimit;
          frequencyBefore = previousFrequency;
          table.Rows.Add(MarkupBuilder.ReplaceWithValue(interval.ToString(), MarkupBuilder.ListItemMarkup), MarkupBuilder.ReplaceWithValue(interval.GetLimitsText(), MarkupBuilder.ListItemMarkup), MarkupBuilder.ReplaceWithValue(frequency, MarkupBuilder.ListItemMarkup));

        } else {
          table.Rows.Add(interval.ToString(), interval.GetLimitsText(), frequency);
        }

        if (i == modalIndex + 1) { frequencyAfter = frequency; }
        // Updated after the modal check, so at the modal index it still holds the preceding
        // class's frequency.
        previousFrequency = frequency;
      }

      table.Rows.Add(StringTable.GetString49(), StringTable.GetString49(), StringTable.GetString49());

      // With frequencies 2, 5 and 3 and the modal class 20-29, this gives 19.5 + 3 / (3 + 2) * 10
      // = 25.5. Neighbours equal to the modal frequency divide zero by zero.
      double mode = lowerLimit + (maxFrequency - frequencyBefore) / ((maxFrequency - frequencyBefore) + (maxFrequency - frequencyAfter)) * width;

      lines.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(table, StringTable.GetString395(), StringTable.GetString395()));

      string formula = MarkupBuilder.JoinColumns(new string[] { StringTable.GetString648(), StringTable.GetString22(), lowerLimit.ToString(), StringTable.GetString24(),
                                    frequencyBefore.ToString() + MarkupBuilder.StepHeaderMarkup + frequencyBefore.ToString() + StringTable.GetString24() + frequencyAfter.ToString(), width.ToString() });
      
      lines.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { formula }));
      
      Expression2 expression = new Expression2(lowerLimit.ToString() + StringTable.GetString24() + frequencyBefore.ToString() +
        StringTable.GetString4() + width.ToString() + StringTable.GetString683() +
        frequencyBefore.ToString() + StringTable.GetString24() + frequencyAfter.ToString() + StringTable.GetString164(),
        true, null, null, false, false, false, StringTable.GetString4());

      expression.Evaluate(null);

      EquationSolver.AddStepLinesToList(ref lines, StringTable.GetString648(), expression.Context.Lines, StringTable.GetString22());

      if (keep) { Output.AddRange(lines); }

      return mode;
    }

    /// <summary>
    /// Range is the difference between the midpoints of the last and first intervals in the sorted
    /// list; midpoints 14.5 and 34.5 give 20. A single interval gives 0, and with no intervals both
    /// values stay 0.
    /// </summary>
    public double CalculateRange(bool clear = false, bool keep = true) {

      List<string> lines = new List<string>();

      if (clear) { Output.Clear(); }

      double highest = 0;
      double lowest = 0;

      DataTable table = new DataTable();
      table.Columns.Add(ClassInterval.ColumnClass);
      table.Columns.Add(ClassInterval.ColumnProduct);

      for (int i = 0; i < Count; i++) {

        ClassInterval interval = Intervals[i];

        if (i == 0) { lowest = interval.Midpoint; }
        if (i == Count - 1) { highest = interval.Midpoint; }

        table.Rows.Add(interval.ToString(), interval.GetExpression());
      }

      table.Rows.Add(StringTable.GetString3(), StringTable.GetString3());

      lines.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(table, StringTable.GetString395(), StringTable.GetString395()));

      double range = highest - lowest;

      lines.Add(StringTable.GetString684());
      // highest and lowest are passed as format arguments 0 and 1.
      lines.Add(string.Format(StringTable.GetString685(), highest, lowest));
      lines.Add(StringTable.GetString686() + range.ToString());

      if (keep) { Output.AddRange(lines); }
      return range;
    }

    /// <summary>
    /// Averages frequency times absolute distance from the mean. With the mean of 25.5 from the
    /// example above, deviations -11, -1 and 9 weighted by 2, 5 and 3 give 22 + 5 + 27 = 54 over
    /// 10, which is 5.4.
    /// </summary>
    public double CalculateMeanAbsoluteDeviation(bool clear = false, bool keep = true) {

      List<string> lines = new List<string>();

      if (clear) { Output.Clear(); }

      string symbol = StringTable.GetString652();
      // The header goes straight into Output before the nested mean call appends its own workings,
      // so Output reads header, mean workings, then this table.
      if (keep) { Output.Add(StatisticsTable.BuildQuartileTable(Grouping)); }

      // Passing keep true here makes the mean workings land in Output even when this method's keep
      // is false.
      double mean = CalculateMean(false, true);
      string meanSymbol = StatisticsTable.Placeholder;
      string deviationColumn = MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.GetString653() + StatisticsTable.Placeholder, MarkupBuilder.DataRowMarkup), MarkupBuilder.DataRowCloseMarkup);
      string productColumn = StringTable.GetString638() + deviationColumn;

      DataTable table = new DataTable();
      table.Columns.Add(ClassInterval.ColumnClass);
      table.Columns.Add(ClassInterval.ColumnMidpoint);
      table.Columns.Add(ClassInterval.ColumnProduct);
      table.Columns.Add(StringTable.GetString687() + meanSymbol);
      table.Columns.Add(deviationColumn);
      table.Columns.Add(productColumn);

      double sumFrequencies = 0;
      double sumProducts = 0;

      for (int i = 0; i < Count; i++) {

        ClassInterval interval = Intervals[i];

        // Deviations use the rounded mean returned by CalculateMean.
        double deviation = interval.Midpoint - mean;
        double absoluteDeviation = Math.Abs(deviation);
        double frequency = interval.Frequency;
        double product = frequency * absoluteDeviation;

        sumProducts += product;
        sumFrequencies += frequency;

        table.Rows.Add(interval.ToString(),
          frequency, 
          interval.GetExpression(),
          StringTable.GetString687() + mean.ToString() + StringTable.GetString153() + deviation.ToString(),
          absoluteDeviation, frequency.ToString() + StringTable.GetString4() + absoluteDeviation.ToString() + StringTable.GetString153() + product.ToString());
      }

      table.Rows.Add(StringTable.GetString3(), StatisticsTable.FormatMean(sumFrequencies), StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), StatisticsTable.FormatMedian(sumProducts));

      lines.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(table, StringTable.GetString395(), StringTable.GetString395()));

      // Rounded to StatisticsTable.DecimalPlaces; a zero total frequency gives NaN.
      double deviationMean = Math.Round(sumProducts / sumFrequencies, StatisticsTable.DecimalPlaces);
      string expression = MarkupBuilder.JoinColumns(new string[] { symbol, StringTable.GetString22(), sumProducts.ToString() + MarkupBuilder.StepHeaderMarkup + sumFrequencies.ToString() });

      lines.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { expression }));
      lines.Add(symbol + StringTable.GetString153() + deviationMean.ToString());

      if (keep) { Output.AddRange(lines); }
      return deviationMean;
    }

    /// <summary>
    /// Population variance: the frequency-weighted sum of squared deviations divided by the total
    /// frequency, not by one less. The same example gives 2 * 121 + 5 * 1 + 3 * 81 = 490 over 10,
    /// which is 49.
    /// </summary>
    public double CalculateVariance(bool clear = false, bool keep = true) {
 
      List<string> lines = new List<string>();

      if (clear) { Output.Clear(); }

      string symbol = StringTable.GetString654();
      if (keep) { Output.Add(StatisticsTable.BuildModeTable(Grouping)); }

      // As in the mean absolute deviation, the mean workings go into Output whatever keep is.
      double mean = CalculateMean(false, true);
      string meanSymbol = StatisticsTable.Placeholder;
      string squaredColumn = StringTable.GetString655() + StatisticsTable.Placeholder + StringTable.GetString354();
      string productColumn = StringTable.GetString638() + squaredColumn;

      DataTable table = new DataTable();
      table.Columns.Add(ClassInterval.ColumnClass);
      table.Columns.Add(ClassInterval.ColumnMidpoint);
      table.Columns.Add(ClassInterval.ColumnProduct);
      table.Columns.Add(StringTable.GetString687() + meanSymbol);
      table.Columns.Add(squaredColumn);
      table.Columns.Add(productColumn);

      double sumFrequencies = 0;
      double sumProducts = 0;

      double variance;
      for (int i = 0; i < Count; i++) {

        ClassInterval interval = Intervals[i];

        double deviation = interval.Midpoint - mean;
        double squaredDeviation = Math.Pow(deviation, 2.0);
        double frequency = interval.Frequency;
        double product = frequency * squaredDeviation;

        sumProducts += product;
        sumFrequencies += frequency;

        table.Rows.Add(interval.ToString(),
          frequency, 
          interval.GetExpression(),
          StringTable.GetString687() + mean.ToString() + StringTable.GetString153() + deviation.ToString(),
          squaredDeviation, frequency.ToString() + StringTable.GetString4() + squaredDeviation.ToString() + StringTable.GetString153() + product.ToString());
      }

      table.Rows.Add(StringTable.GetString3(), StatisticsTable.FormatMean(sumFrequencies), StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), StatisticsTable.FormatQuartile(sumProducts));

      lines.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(table, StringTable.GetString395(), StringTable.GetString395()));

      variance = Math.Round(sumProducts / sumFrequencies, StatisticsTable.DecimalPlaces);
      string expression = MarkupBuilder.JoinColumns(new string[] { symbol, StringTable.GetString22(), sumProducts.ToString() + MarkupBuilder.StepHeaderMarkup + sumFrequencies.ToString() });

      lines.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { expression }));
      lines.Add(symbol + StringTable.GetString153() + variance.ToString());

      if (keep) { Output.AddRange(lines); }
      return variance;
    }

    /// <summary>
    /// Takes the square root of the already rounded variance and rounds it again; variance 49 gives
    /// 7. Output gets this header, then the variance header, the mean workings and the variance
    /// table, then these two lines.
    /// </summary>
    public double CalculateStandardDeviation(bool clear = false, bool keep = true) {

      List<string> lines = new List<string>();

      if (clear) { Output.Clear(); }

      string symbol = StringTable.GetString662();
      if (keep) { Output.Add(StatisticsTable.BuildFrequencyTable(Grouping)); }

      double variance = CalculateVariance(false, true);
      double deviation = Math.Round(Math.Sqrt(variance), StatisticsTable.DecimalPlaces);

      lines.Add(symbol + StringTable.GetString688() + variance.ToString() + StringTable.GetString164());
      lines.Add(symbol + StringTable.GetString153() + deviation.ToString());

      if (keep) { Output.AddRange(lines); }
      return deviation;
    }

    /// <summary>
    /// Divides the standard deviation by the mean as a plain ratio, unrounded and not scaled to a
    /// percentage: 7 / 25.5 is about 0.2745. A zero mean gives infinity or NaN.
    /// </summary>
    public double CalculateCoefficientOfVariation(bool clear = false, bool keep = true) {

      List<string> lines = new List<string>();

      if (clear) { Output.Clear(); }

      string symbol = StringTable.GetString660();
      if (keep) { Output.Add(StatisticsTable.BuildCountTable(Grouping)); }

      double deviation = CalculateStandardDeviation(false, true);
      // keep false avoids repeating the mean workings already written by the standard deviation
      // chain. The mean is computed again rather than reused.
      double mean = CalculateMean(false, false);
      double coefficient = deviation / mean;

      string expression = MarkupBuilder.JoinColumns(new string[] { symbol, StringTable.GetString22(), deviation.ToString() + MarkupBuilder.StepHeaderMarkup + mean.ToString() });

      lines.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { expression }));
      lines.Add(symbol + StringTable.GetString153() + coefficient.ToString());

      if (keep) { Output.AddRange(lines); }
      return coefficient;
    }
  }
}
