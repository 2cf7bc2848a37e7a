/*
 * Parses delimited value and frequency strings into a frequency distribution and computes
 * descriptive statistics from it, each step also recorded as markup workings. The constructor
 * fills Values, Frequencies and Labels by position, then builds ValuesByLabel and FrequencyByValue
 * from them. Each statistic method collects its workings in a local list and appends that list to
 * the shared Output list only when add is true; clear empties Output first. The dispersion methods
 * chain, so their workings pile up in call order: MeanAbsoluteDeviation and Variance call
 * CalculateMean, StandardDeviation calls Variance, and CoefficientOfVariation calls
 * StandardDeviation and then CalculateMean without output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace App.Controls {
    /// <summary>
    /// The basic statistical representation of data. Only accessible within this program.
    /// </summary>
    internal class GroupedData {
        /// <summary>
        /// A constructor that takes in any kind of data.
        /// values and frequencies are separated string values with the same number of inputs.
        /// labels holds the data labels of an optional size.
        /// </summary>
        /// <param name="values"> The x-values.</param>
        /// <param name="frequencies"> The y-values.</param>
        /// <param name="labels"> The data labels.</param>
        public GroupedData(string values, string frequencies, string labels = "") {
            string[] valueParts = values.Split(StatisticsTable.Separator[0]);
            string[] frequencyParts = frequencies.Split(StatisticsTable.Separator[0]);
            double[] parsedValues = Array.ConvertAll(valueParts, new Converter<string, double>(Convert.ToDouble));
            Values = parsedValues.ToList();
            Frequencies = Array.ConvertAll(frequencyParts, new Converter<string, double>(Convert.ToDouble)).ToList();
            // GroupCount comes from the values alone, and the map loops index Frequencies and
            // Labels up to it, so fewer frequencies or labels than values makes construction throw
            // ArgumentOutOfRangeException.
            GroupCount = Values.Count;
            // Labels supplied by the caller are split the same way; otherwise index labels are
            // made from CreateIndexList with one per group.
            if (labels != StringTable.GetString3()) {
                Labels = labels.Split(StatisticsTable.Separator[0]).ToList();
            }
            else {
                Labels = StatisticsTable.CreateIndexList(GroupCount);
            }
            // LabelCount counts whatever labels were given and can differ from GroupCount; only
            // the first GroupCount labels are mapped.
            LabelCount = Labels.Count;
            // Both maps must be built after Values, Frequencies and Labels are filled, because
            // they read those lists by index.
            MapLabels();
            MapFrequencies();
        }
        /// <summary>
        /// Header table type for Median, MeanAbsoluteDeviation, Variance, StandardDeviation and
        /// CoefficientOfVariation; being static and writable, a change affects every instance.
        /// </summary>
        public static StatisticsTable.DataType DefaultDataType = StatisticsTable.DataType.UNGROUPED_FREQ;
        /// <summary>
        /// The x-values of the data.
        /// </summary>
        public List<double> Values = new List<double>();
        /// <summary>
        /// The y-values of the data
        /// </summary>
        public List<double> Frequencies = new List<double>();
        /// <summary>
        /// Number of parsed values; all per-group loops run from 0 to this bound.
        /// </summary>
        public int GroupCount = 0;
        public List<string> Labels = new List<string>();
        public int LabelCount = 0;
        /// <summary>
        /// The formatted workings.
        /// </summary>
        public List<string> Output = new List<string>();
        /// <summary>
        /// Dictionary containing the map from labels to x-values.
        /// </summary>
        public Dictionary<string, double> ValuesByLabel = new Dictionary<string, double>();
        /// <summary>
        /// Dictionary containing the map from x-values to y-values.
        /// </summary>
        public Dictionary<double, double> FrequencyByValue = new Dictionary<double, double>();
        /// <summary>
        /// Sets the map between x- and y-values.
        /// </summary>
        private void MapFrequencies() {
            // Uses indexer assignment, so a repeated value keeps only the frequency of its last
            // occurrence instead of throwing on the duplicate key.
            for (int i = 0; i < GroupCount; i++) {
                FrequencyByValue[Values[i]] = Frequencies[i];
            }
        }
        /// <summary>
        /// Sets the map between labels and x-values.
        /// </summary>
        private void MapLabels() {
            // A repeated label is overwritten by its later value rather than rejected.
            for (int i = 0; i < GroupCount; i++) {
                ValuesByLabel[Labels[i]] = Values[i];
            }
        }
        /// <summary>
        /// Arithmetic mean. 
        /// <para>Outputs html-formatted table.</para>
        /// </summary>
        public double CalculateMean(bool clear = false, bool add = true) {
            // Workings go into this local list first so they reach Output only when add is true.
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            // The mean header always uses the UNGROUPED_FREQ type, not DefaultDataType.
            destination.Add(StatisticsTable.BuildMeanTable(StatisticsTable.DataType.UNGROUPED_FREQ));
            #region calculations
            string _variable = StatisticsTable.Placeholder;
            DataTable _table = new DataTable();
            _table.Columns.Add(StringTable.GetString39());
            _table.Columns.Add(StringTable.FrequencyLabel());
            _table.Columns.Add(StringTable.FrequencyProductLabel());
            double total = 0;
            double sum_f = 0;
            // Builds one row per group with x, f and the product f·x, keeping running sums of f
            // and f·x. Example: values 1,2,3 with frequencies 2,3,5 give products 2,6,15, total 23
            // and sum_f 10.
            for (int i = 0; i < GroupCount; ++i) {
                double _x = Values[i];
                double _f = Frequencies[i];
                double _fx = (double)(_f * _x);
                sum_f += _f;
                total += _fx;
                _table.Rows.Add(_x, _f, (_f.ToString() + StringTable.GetString4() + _x.ToString() + StringTable.GetString153() + _fx.ToString()));
            }
            // Closing row holds the two column sums under the frequency and product columns; the
            // first cell is left as the filler string.
            _table.Rows.Add(StringTable.GetString3(), MarkupBuilder.NoteMarkup + StringTable.FrequencySumLabel() + sum_f.ToString(), MarkupBuilder.NoteMarkup + StringTable.ProductSumLabel() + total.ToString());
            destination.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(_table, StringTable.TableStyle(), StringTable.TableStyle()));
            // Mean is total divided by sum_f, rounded to DecimalPlaces; for the example 23/10 =
            // 2.3. A zero frequency sum gives a double NaN or infinity rather than an exception.
            double mean = Math.Round((double)(total / sum_f), StatisticsTable.DecimalPlaces);

            string _expression = MarkupBuilder.JoinColumns(new string[] { _variable, StringTable.GetString22(), total.ToString() + MarkupBuilder.StepHeaderMarkup + sum_f.ToString() });
            destination.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { _expression }));

            #endregion
            destination.Add(_variable + StringTable.GetString153() + mean.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return mean;
        }
        /// <summary>
        /// Median
        /// <para>Outputs html-formatted table.</para>
        /// </summary>
        public double Median(bool clear = false, bool add = true) {
            // Median works on FrequencyByValue, so its walk sees each distinct value once.
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            destination.Add(StatisticsTable.BuildStdDevTable(DefaultDataType));
            #region calculations
            // Median position is (n+1)/2 over the frequency total; n = 10 gives 5.5, which falls
            // between the 5th and 6th observations.
            double sum_f = Frequencies.Sum();
            double position = (sum_f + 1) / 2;
            destination.Add(MarkupBuilder.NoteMarkup + StringTable.FrequencySumLabel() + string.Join(StringTable.PlusSign(), Frequencies) + StringTable.GetString153() + sum_f.ToString());

            // Entries are ordered by key so cumulative frequencies can be accumulated in value
            // order.
            List<KeyValuePair<double, double>> _kvp = StatisticsTable.SortCountEntries(FrequencyByValue, StatisticsTable.SortType.KEY);
            double _cum = 0;
            // table
            string _var = MarkupBuilder.ReplaceWithValue(StringTable.GetString39(), MarkupBuilder.ListCloseMarkup);
            string _var_f = MarkupBuilder.ReplaceWithValue("Frequency", MarkupBuilder.ListCloseMarkup);
            string _var_cu = MarkupBuilder.ReplaceWithValue("Cumulative frequency", MarkupBuilder.ListCloseMarkup);
            // Floor and ceiling of the position; they are equal when n is odd, so only one
            // position is reported.
            int _prec = Convert.ToInt32(Math.Floor(position));
            int _prec2 = Convert.ToInt32(Math.Ceiling(position));
            if(_prec == _prec2) {
                destination.Add("Position: " + _prec.ToString());
            } else {
                destination.Add("Positions: " + _prec.ToString() + StringTable.GetString329() + _prec2.ToString());
            }
            // _b1 and _b2 mark that the lower and upper positions have been found; _b3 flags the
            // current entry as the one that reached a position so its cells get list-item markup.
            bool _b1 = false, _b2 = false;
            double _c1 = 0, _c2 = 0;
            bool _b3 = false;
            // The first entry whose cumulative frequency reaches a position supplies that
            // position's value. Example: values 1,2,3 with frequencies 2,3,5 give cumulative
            // 2,5,10; position 5 is reached at value 2 and position 6 at value 3.
            for (int i = 0; i < _kvp.Count; ++i) {
                _b3 = false;
                KeyValuePair<double, double> kvp = _kvp[i];
                _cum = _cum + kvp.Value;
                if (!_b1 && _cum >= _prec) {
                    _c1 = kvp.Key;
                    _b1 = true;
                    _b3 = true;
                }
                if (!_b2 && _cum >= _prec2) {
                    _c2 = kvp.Key;
                    _b2 = true;
                    _b3 = true;
                }
                if (_b3) {
                    _var = _var + StringTable.GetString155() + MarkupBuilder.ReplaceWithValue(kvp.Key.ToString(), MarkupBuilder.ListItemMarkup);
                    _var_f = _var_f + StringTable.GetString155() + MarkupBuilder.ReplaceWithValue(kvp.Value.ToString(), MarkupBuilder.ListItemMarkup);
                    _var_cu = _var_cu + StringTable.GetString155() + MarkupBuilder.ReplaceWithValue(_cum.ToString(), MarkupBuilder.ListItemMarkup);
                }
                else {
                    _var += StringTable.GetString155() + kvp.Key.ToString();
                    _var_f += StringTable.GetString155() + kvp.Value.ToString();
                    _var_cu += StringTable.GetString155() + _cum.ToString();
                }
            }
            _var = string.Format(StringTable.RowFormat(), _var);
            _var_f = string.Format(StringTable.RowFormat(), _var_f);
            _var_cu = string.Format(StringTable.RowFormat(), _var_cu);
            destination.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.WrapRows(MarkupBuilder.TableType.DATA, new string[] { _var, _var_f, _var_cu }));

            // Median is the average of the two located values, so 2 and 3 give 2.5; when both
            // positions land in one entry the value itself is returned.
            double median = (_c1 + _c2) / 2;
            #endregion
            // The averaging expression is shown only when the two positions fall on different
            // values.
            if (_c1 != _c2) {
                string _exp = MarkupBuilder.JoinColumns(new string[] { StringTable.MedianSymbol(), StringTable.GetString22(), _c1.ToString() + StringTable.PlusSign() + _c2.ToString() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString17() });
                destination.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { _exp }));
            }
            destination.Add(StringTable.MedianResultLabel() + median.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return median;
        }
        /// <summary>
        /// Mode
        /// </summary>
        public double Mode(bool clear = false, bool add = true) {
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            // Frequencies.Max throws InvalidOperationException on an empty list; IndexOf returns
            // the first index holding the maximum, so on a tie the earliest listed value is the
            // mode.
            double _max = Frequencies.Max();
            int _indmax = Frequencies.IndexOf(_max);
            double _mode = Values[_indmax];
            // The mode is passed to the row builder along with the full value-to-frequency map.
            string _table = StatisticsTable.BuildDoubleDataRows(FrequencyByValue, false, 0d, true, _mode);
            destination.Add(_table);
            destination.Add(StringTable.ModeNote());
            destination.Add(StringTable.ModeResultLabel() + _mode.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return _mode;
        }
        /// <summary>
        /// Range
        /// </summary>
        public double Range(bool clear = false, bool add = true) {
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            if (clear) {
                Output.Clear();
            }
            // Range uses only the raw values, ignoring frequencies: values 1,2,3 give 3 − 1 = 2.
            double max = Values.Max();
            double min = Values.Min();
            double range = max - min;
            string _table = StatisticsTable.BuildDoubleDataRows(FrequencyByValue, false, 0d, false, 0d);
            destination.Add(_table);
            destination.Add(StringTable.RangeNote());
            destination.Add(string.Format(StringTable.MaxMinFormat(), max, min));
            destination.Add(StringTable.RangeResultLabel() + range.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return range;
        }
        /// <summary>
        /// Mean deviation
        /// </summary>
        public double MeanAbsoluteDeviation(bool clear = false, bool add = true) {
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            // The header table goes straight to Output ahead of everything else, so it comes
            // before the mean workings added by the following call.
            if (add) {
                Output.Add(StatisticsTable.BuildQuartileTable(DefaultDataType));
            }
            // CalculateMean runs with its defaults (no clear, add true), so its workings are
            // appended to Output here whatever this method's add argument is; the rounded mean is
            // used in every deviation.
            double _mean = this.CalculateMean();
            DataTable _table = new DataTable();
            #region calculations
            _table.Columns.Add(StringTable.GetString39());
            _table.Columns.Add(StringTable.FrequencyLabel());
            _table.Columns.Add(StringTable.DeviationLabel() + StatisticsTable.Placeholder);
            string _tagABS = MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(StringTable.DeviationLabel() + StatisticsTable.Placeholder, MarkupBuilder.DataRowMarkup), MarkupBuilder.DataRowCloseMarkup);
            _table.Columns.Add(_tagABS);
            _table.Columns.Add(StringTable.FrequencyLabel() + _tagABS);
            double sum_res = 0;
            double sum_f = 0;
            // Per group: deviation x − mean, its absolute value, and f·|x − mean|. Example with
            // mean 2.3: absolute deviations 1.3, 0.3, 0.7 and weighted terms 2.6, 0.9, 3.5,
            // summing to about 7.0 over sum_f 10.
            for (int i = 0; i < GroupCount; ++i) {
                double _x = Values[i];
                double _f = Frequencies[i];
                double _res = _x - _mean;
                double _absres = Math.Abs(_res);
                double _fres = (double)(_f * _absres);
                sum_res += _fres;
                sum_f += _f;
                _table.Rows.Add(_x, _f, _x.ToString() + StringTable.MinusSign() + _mean.ToString() + StringTable.GetString153() + _res.ToString(), _absres,
                    _f.ToString() + StringTable.GetString4() + _absres.ToString() + StringTable.GetString153() + _fres.ToString());
            }
            _table.Rows.Add(StringTable.GetString3(), MarkupBuilder.NoteMarkup + StringTable.FrequencySumLabel() + sum_f.ToString(), StringTable.GetString3(), StringTable.GetString3(), StatisticsTable.FormatMedian(sum_res));
            // Mean deviation is the weighted sum over the frequency total, rounded; the example
            // gives 0.7.
            double meanDeviation = Math.Round((double)(sum_res / sum_f), StatisticsTable.DecimalPlaces);
            destination.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(_table, StringTable.TableStyle(), StringTable.TableStyle()));
            string _expression = MarkupBuilder.JoinColumns(new string[] { StringTable.MeanDeviationSymbol(), StringTable.GetString22(), sum_res.ToString() + MarkupBuilder.StepHeaderMarkup + sum_f.ToString() });
            destination.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { _expression }));
            #endregion
            destination.Add(StringTable.MeanDeviationResultLabel() + meanDeviation.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return meanDeviation;
        }
        /// <summary>
        /// Variance
        /// </summary>
        public double Variance(bool clear = false, bool add = true) {
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            string _title = "Variance";
            if (add) {
                // Header goes to Output before CalculateMean appends the mean workings.
                Output.Add(StatisticsTable.BuildModeTable(DefaultDataType));
            }
            // Mean workings are always appended here, independent of add.
            double _mean = this.CalculateMean();
            DataTable _table = new DataTable();
            #region calculations
            _table.Columns.Add(StringTable.GetString39());
            _table.Columns.Add(StringTable.FrequencyLabel());
            _table.Columns.Add(StringTable.DeviationLabel() + StatisticsTable.Placeholder);
            string _tagSquare = StringTable.SquaredDeviationLabel() + StatisticsTable.Placeholder + StringTable.GetString354();
            _table.Columns.Add(_tagSquare);
            _table.Columns.Add(StringTable.FrequencyLabel() + _tagSquare);
            double sum_res = 0;
            double sum_f = 0;
            // Per group: deviation, its square and f·(x − mean)². Example with mean 2.3: squares
            // 1.69, 0.09, 0.49 and weighted terms 3.38, 0.27, 2.45, summing to about 6.1.
            for (int i = 0; i < GroupCount; ++i) {
                double _x = Values[i];
                double _f = Frequencies[i];
                double _res = _x - _mean;
                double _squareRes = Math.Pow(_res, 2);
                double _fres = (double)(_f * _squareRes);
                sum_f += _f;
                sum_res += _fres;
                _table.Rows.Add(_x, _f, _x.ToString() + StringTable.MinusSign() + _mean.ToString() + StringTable.GetString153() + _res.ToString(), _squareRes,
                    _f.ToString() + StringTable.GetString4() + _squareRes.ToString() + StringTable.GetString153() + _fres.ToString());
            }
            _table.Rows.Add(StringTable.GetString3(), MarkupBuilder.NoteMarkup + StringTable.FrequencySumLabel() + sum_f.ToString(), StringTable.GetString3(), StringTable.GetString3(), 
                MarkupBuilder.NoteMarkup + StringTable.FrequencyLabel() + _tagSquare + StringTable.GetString153() + sum_res.ToString());
            // Variance divides by the frequency total, not by one less, and is rounded; the
            // example gives 0.61.
            double variance = Math.Round((double)(sum_res / sum_f), StatisticsTable.DecimalPlaces);
            destination.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(_table, StringTable.TableStyle(), StringTable.TableStyle()));
            string _expression = MarkupBuilder.JoinColumns(new string[] { _title, StringTable.GetString22(), sum_res.ToString() + MarkupBuilder.StepHeaderMarkup + sum_f.ToString() });
            destination.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { _expression }));
            #endregion
            destination.Add(_title + StringTable.GetString153() + variance.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return variance;
        }
        /// <summary>
        /// Standard deviation
        /// </summary>
        public double StandardDeviation(bool clear = false, bool add = true) {
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            string _title = "Standard deviation";
            if (add) {
                // This header precedes the variance header, mean workings and variance workings
                // that Variance appends.
                Output.Add(StatisticsTable.BuildFrequencyTable(DefaultDataType));
            }
            // Variance is called with add true, so its full workings reach Output even when this
            // method's add is false.
            double variance = this.Variance();
            // Square root of the already-rounded variance, rounded again: sqrt(0.61) is about
            // 0.781.
            double standardDeviation = Math.Round(Math.Sqrt(variance), StatisticsTable.DecimalPlaces);
            destination.Add(_title + " = sqrt(" + variance.ToString() + StringTable.GetString164());
            destination.Add(_title + StringTable.GetString153() + standardDeviation.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return standardDeviation;
        }
        /// <summary>
        /// Coefficient of Variation
        /// </summary>
        public double CoefficientOfVariation(bool clear = false, bool add = true) {
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            string _title = "Coefficient of Variation";
            if (add) {
                Output.Add(StatisticsTable.BuildCountTable(DefaultDataType));
            }
            // StandardDeviation appends its own, Variance's and the mean's workings before the
            // ratio is shown.
            double sd = this.StandardDeviation();
            // The mean is recomputed with clear and add false so no second set of mean workings is
            // written.
            double _mean = this.CalculateMean(false, false);
            // The ratio is not rounded here; 0.781 / 2.3 is about 0.34, and a zero mean gives a
            // double infinity or NaN.
            double cov = sd / _mean;
            string _expression = MarkupBuilder.JoinColumns(new string[] { _title, StringTable.GetString22(), sd.ToString() + MarkupBuilder.StepHeaderMarkup + _mean.ToString() });
            destination.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { _expression }));
            
            destination.Add(_title + StringTable.GetString153() + cov.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return cov;
        }
        public List<double> SortedValues() {
            // Copies into an array sized GroupCount and sorts that copy, leaving Values in input
            // order.
            double[] sorted = new double[GroupCount];
            Values.CopyTo(sorted);
            Array.Sort(sorted);
            return sorted.ToList();
        }
    }
}
