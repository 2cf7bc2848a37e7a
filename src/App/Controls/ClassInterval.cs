/*
 * Turns one class text into numeric bounds and derives the midpoint, class limits, width and
 * frequency-weighted midpoint once in the constructor, so later reads are of stored fields. The
 * static headings and formatting methods supply the table cells and markup used in grouped
 * workings.
 */
using System;
using App;

namespace App.Controls {
  class ClassInterval {

    public static string ColumnClass = StringTable.GetString674(); 
    public static string ColumnCumulative = StringTable.GetString675();
    public static string ColumnProduct = StringTable.GetString676() + MarkupBuilder.WorkingsCloseMarkup + StringTable.GetString677(); 
    public static string ColumnCumulativeFrequency = StringTable.GetString678(); 
    public static string ColumnMidpoint = StringTable.GetString679() + MarkupBuilder.WorkingsCloseMarkup + StringTable.GetString680();
    public static string ColumnTotal = StringTable.GetString637();

    private static string RangeSeparator = StringTable.GetString29();

    public double LowerBound; // lower bound
    public double UpperBound; // upper bound 
    public double Midpoint; // middle point
    public double Width; // interval width
    public double LowerLimit; // class lower bound
    public double UpperLimit; // class upper bound
    public int Frequency;  // frequency   
    public double WeightedValue; // fx 

    /// <summary>
    /// Splits on the first character of RangeSeparator and reads the first two parts as numbers in
    /// the current culture. Fewer than two parts throw IndexOutOfRangeException, and non-numeric
    /// parts throw FormatException. Bounds 20 and 29 with frequency 5 give midpoint 24.5 and
    /// weighted value 122.5.
    /// </summary>
    public ClassInterval (string text, int frequency) {

      string[] parts = text.Split(RangeSeparator[0]);

      LowerBound = Convert.ToDouble(parts[0]);
      UpperBound = Convert.ToDouble(parts[1]);
      Midpoint = (LowerBound + UpperBound) / 2.0;
      
      Frequency = frequency;
      WeightedValue = Frequency * Midpoint;

      // Adding half a unit on each side makes the whole-number classes 20 to 29 and 30 to 39 meet
      // at 29.5, so the width is 10 rather than 9.
      LowerLimit = LowerBound - 0.5;
      UpperLimit = UpperBound + 0.5;
      Width = UpperLimit - LowerLimit;
    }

    /// <summary>
    /// Compares midpoints alone, so two intervals with equal midpoints are not greater in either
    /// direction.
    /// </summary>
    public bool IsGreaterThan (ClassInterval other) {
      return Midpoint > other.Midpoint;
    }

    public string ToRowString () {
      return Frequency.ToString() + StringTable.GetString4() + Midpoint.ToString() + StringTable.GetString153() + WeightedValue.ToString();
    }

    public string GetExpression () {
      
      string expression = MarkupBuilder.JoinColumns(new string[] {LowerBound.ToString() + StringTable.GetString564() + UpperBound.ToString() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString17(), StringTable.GetString22(), Midpoint.ToString()});
      return MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { expression });
    }

    public string GetLimitsText () {
      return LowerLimit.ToString() + StringTable.GetString29() + UpperLimit;
    }

    public override string ToString () {
      return LowerBound.ToString() + RangeSeparator + UpperBound.ToString();
    }
  }
}
