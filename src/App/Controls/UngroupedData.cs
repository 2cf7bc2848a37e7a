/*
 * Parses a delimited string of raw observations and computes descriptive statistics, each one also
 * producing markup workings. The constructor fills Values and Labels and maps labels to values;
 * each statistic method gathers its lines in a local list and appends them to the shared Output
 * when add is true, after clearing Output when clear is true. Median relies on SortedValues and
 * FormatHalves, Mode on CountValues, and the dispersion methods chain: MeanAbsoluteDeviation and
 * Variance call Mean, StandardDeviation calls Variance, and CoefficientOfVariation calls
 * StandardDeviation and a silent Mean.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace App.Controls {
    /// <summary>
    /// The basic statistical representation of data. Only accessible within this program.
    /// </summary>
    internal class UngroupedData {
        /// <summary>
        /// values are separated values and labels are separated labels of type string.
        /// </summary>
        /// <param name="values"> The x-values.</param>
        /// <param name="labels"> The data labels.</param>
        public UngroupedData(string values, string labels = "") {
            string[] valueParts = values.Split(StatisticsTable.Separator[0]);
            double[] parsedValues = Array.ConvertAll(valueParts, new Converter<string, double>(Convert.ToDouble));
            Values = parsedValues.ToList();
            ItemCount = Values.Count;
            // Caller labels are split the same way; otherwise one index label per value comes from
            // CreateIndexList.
            if (labels != StringTable.GetString3()) {
                Labels =  labels.Split(StatisticsTable.Separator[0]).ToList();
            }
            else {
                Labels = StatisticsTable.CreateIndexList(ItemCount);
            }
            LabelCount = Labels.Count;
            // MapLabels indexes Labels up to ItemCount, so fewer labels than values throws
            // ArgumentOutOfRangeException; a repeated label keeps its last value.
            MapLabels();
        }
        /// <summary>
        /// The x-values of the data.
        /// </summary>
        public List<double> Values = new List<double>();
        /// <summary>
        /// The number of x-values.
        /// </summary>
        public int ItemCount = 0;
        /// <summary>
        /// The class labels of the data.
        /// </summary>
        public List<string> Labels = new List<string>();
        /// <summary>
        /// Counts the labels given, which can differ from ItemCount.
        /// </summary>
        public int LabelCount = 0;
        /// <summary>
        /// Accumulates workings from every method called with add true until a call with clear true
        /// empties it.
        /// </summary>
        public List<string> Output = new List<string>();
        /// <summary>
        /// Dictionary containing the map from labels to x-values.
        /// </summary>
        public Dictionary<string, double> ValuesByLabel = new Dictionary<string, double>();
        /// <summary>
        /// Sets the map between labels and x-values.
        /// </summary>
        private void MapLabels() {
            for (int i = 0; i < ItemCount; i++) {
                ValuesByLabel[Labels[i]] = Values[i];
            }
        }
        /// <summary>
        /// Arithmetic mean
        /// <para>Outputs html-formatted table.</para>
        /// </summary>
        public double Mean(bool clear = false, bool add = true) {
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            // The mean header uses the UNGROUPED_NO_FREQ type.
            destination.Add(StatisticsTable.BuildMeanTable(StatisticsTable.DataType.UNGROUPED_NO_FREQ));
            #region calculations
            string _variable = StatisticsTable.Placeholder;
            // Two expression rows are built: one listing every addend and one with their total,
            // both over the count. Example: 2,4,4,5 gives 15/4 = 3.75 after rounding to
            // DecimalPlaces.
            string _sum = string.Join(StringTable.PlusSign(), Values);
            double _total = Values.Sum();
            // An empty value list would divide by zero and give NaN.
            double avg = Math.Round((double)(_total / ItemCount), StatisticsTable.DecimalPlaces);

            string _expression = MarkupBuilder.JoinColumns(new string[] { _variable, StringTable.GetString22(), _sum + MarkupBuilder.StepHeaderMarkup + ItemCount.ToString() });
            destination.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { _expression }));

            _expression = MarkupBuilder.JoinColumns(new string[] { _variable, StringTable.GetString22(), _total.ToString() + MarkupBuilder.StepHeaderMarkup + ItemCount.ToString() });
            destination.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { _expression }));

            #endregion
            destination.Add(_variable + StringTable.GetString153() + avg.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return avg;
        }
        /// <summary>
        /// Median
        /// <para>Outputs html-formatted table.</para>
        /// </summary>
        public double Median(bool clear = false, bool add = true) {
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            // Median reads the sorted copy; Values stays in input order.
            List<double> _sorted = this.SortedValues();
            string _table = this.FormatHalves(_sorted);
            destination.Add(StringTable.InputCountLabel() + ItemCount.ToString());
            destination.Add(StringTable.OrdersLabel() + _table);
            // ItemCount / 2 is integer division, so 5 values give index 2 and 4 values give index
            // 2; the Floor call does not change it.
            int middle = Convert.ToInt32(Math.Floor((double)(ItemCount / 2)));
            // Indexing throws ArgumentOutOfRangeException when there are no values.
            double _v1 = _sorted[middle];
            double _v2 = 0;
            // Odd count: the single middle order is the median, and _v2 carries it as the return
            // value.
            if (ItemCount % 2 == 1) {
                _v2 = _v1;
                destination.Add("Since the number of inputs are odd, the order is the distinct median");
                destination.Add(StringTable.MedianResultLabel() + _v1.ToString());
            }
            else {
                // Even count: the upper middle is kept in _v3 and the lower middle read from
                // middle − 1; sorted 2,4,4,5 averages orders 4 and 4 to give 4.
                double _v3 = _v1;
                _v1 = _sorted[middle - 1];
                _v2 = (double)((_v1 + _v3) / 2);
                destination.Add("Since the number of inputs are even, hence no distinct median." +
                    "<br/>Hence, the mean of the middle-most orders is taken." +
                    "<br/>Mean of orders " + _v1.ToString() + StringTable.GetString329() + _v3.ToString());

                string _expression = MarkupBuilder.JoinColumns(new string[] { StringTable.MedianSymbol(), StringTable.GetString22(), _v1.ToString() + StringTable.PlusSign() + _v3.ToString() + MarkupBuilder.StepHeaderMarkup + StringTable.GetString17() });
                destination.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { _expression }));
                destination.Add(StringTable.MedianResultLabel() + _v2.ToString());
            }
            if (add) {
                Output.AddRange(destination);
            }
            return _v2;
        }
        /// <summary>
        /// Mode
        /// </summary>
        public double Mode(bool clear = false, bool add = true) {
            List<string> destination = new List<string>();
            if (clear) {
                Output.Clear();
            }
            // Occurrences are counted per exact double value.
            Dictionary<double, int> _counts = this.CountValues();
            List<KeyValuePair<double, int>> _sorted = StatisticsTable.SortCountEntries(_counts, StatisticsTable.SortType.VALUE);
            string _table = StatisticsTable.BuildDataRows(_counts, false, 0, false, 0);
            int _i = _sorted.Count;
            destination.Add(_table);
            destination.Add("Since there's only one data with the highest frequency, hence a distinct mode exists");
            // The mode is the key of the last entry in the list SortCountEntries returns when
            // ordering by count.
            double _prop = _sorted[_i-1].Key;
            destination.Add(StringTable.ModeResultLabel() + _prop.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return _prop;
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
            // Max minus min of the raw values: 2,4,4,5 gives 3; empty input throws
            // InvalidOperationException.
            double max = Values.Max();
            double min = Values.Min();
            double range = max - min;
            destination.Add("Range:");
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
            // Header is written to Output before Mean appends its own workings.
            if (add) {
                Output.Add(StatisticsTable.BuildQuartileTable(StatisticsTable.DataType.UNGROUPED_NO_FREQ));
            }
            // Mean runs with add true, so its two expression rows and result reach Output whatever
            // this method's add argument is.
            double _mean = this.Mean();
            DataTable _table = new DataTable();
            #region calculations
            _table.Columns.Add(StringTable.GetString39());
            string _variable = StringTable.DeviationLabel();
            _table.Columns.Add(_variable + StatisticsTable.Placeholder);
            string _tagABS = MarkupBuilder.ReplaceWithValue(MarkupBuilder.ReplaceWithValue(_variable + StatisticsTable.Placeholder, MarkupBuilder.DataRowMarkup), MarkupBuilder.DataRowCloseMarkup);
            _table.Columns.Add(_tagABS);
            double sum_res = 0;
            // Per value: deviation from the rounded mean and its absolute value, summed. Example
            // mean 3.75 over 2,4,4,5: absolute deviations 1.75, 0.25, 0.25, 1.25 sum to 3.5.
            for (int i = 0; i < ItemCount; ++i) {
                double _x = Values[i];
                double _res = _x - _mean;
                double _absres = Math.Abs(_res);
                sum_res += _absres;
                _table.Rows.Add(_x, _x.ToString() + StringTable.MinusSign() + _mean.ToString() + StringTable.GetString153() + _res.ToString(), _absres);
            }
            _table.Rows.Add(StringTable.GetString3(), StringTable.GetString3(), MarkupBuilder.NoteMarkup + _tagABS + StringTable.GetString153() + sum_res.ToString());
            // Mean deviation is that sum over the count, rounded; the example gives 0.875.
            double meanDeviation = Math.Round((double)(sum_res / ItemCount), StatisticsTable.DecimalPlaces);
            destination.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(_table, StringTable.TableStyle(), StringTable.TableStyle()));

            string _expression = MarkupBuilder.JoinColumns(new string[] { StringTable.MeanDeviationSymbol(), StringTable.GetString22(), sum_res.ToString() + MarkupBuilder.StepHeaderMarkup + ItemCount.ToString() });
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
            if (add) {
                // Header precedes the mean workings that Mean adds next.
                Output.Add(StatisticsTable.BuildModeTable(StatisticsTable.DataType.UNGROUPED_NO_FREQ));
            }
            string _title = "Variance";
            // Mean workings are always appended here, independent of add.
            double _mean = this.Mean();
            DataTable _table = new DataTable();
            #region calculations
            _table.Columns.Add(StringTable.GetString39());
            string _tagVariable = StringTable.DeviationLabel() + StatisticsTable.Placeholder;
            _table.Columns.Add(_tagVariable);
            string _tagSquare = StringTable.SquaredDeviationLabel() + StatisticsTable.Placeholder + StringTable.GetString354();
            _table.Columns.Add(_tagSquare);
            double sum_res = 0;
            // Per value: deviation and its square, summed. Example mean 3.75: squares 3.0625,
            // 0.0625, 0.0625, 1.5625 sum to 4.75.
            for (int i = 0; i < ItemCount; ++i) {
                double _x = Values[i];
                double _res = _x - _mean;
                double _squareRes = Math.Pow(_res, 2);
                sum_res += _squareRes;
                _table.Rows.Add(_x, _x.ToString() + StringTable.MinusSign() + _mean.ToString() + StringTable.GetString153() + _res.ToString(), _squareRes);
            }
            _table.Rows.Add(StringTable.GetString3(), StringTable.GetString3(), MarkupBuilder.NoteMarkup + _tagSquare + StringTable.GetString153() + sum_res.ToString());
            // Divides by the count, not by count − 1, and rounds; the example gives 1.1875.
            double variance = Math.Round((double)(sum_res / ItemCount), StatisticsTable.DecimalPlaces);
            destination.Add(MarkupBuilder.WorkingsCloseMarkup + MarkupBuilder.ToMarkupTable(_table, StringTable.TableStyle(), StringTable.TableStyle()));

            string _expression = MarkupBuilder.JoinColumns(new string[] { _title, StringTable.GetString22(), sum_res.ToString() + MarkupBuilder.StepHeaderMarkup + ItemCount.ToString() });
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
                Output.Add(StatisticsTable.BuildFrequencyTable(StatisticsTable.DataType.UNGROUPED_NO_FREQ));
            }
            // Variance runs with add true, so its header, the mean workings and its own workings
            // land in Output before these two lines.
            double variance = this.Variance();
            // Square root of the rounded variance, rounded again: sqrt(1.1875) is about 1.0897.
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
                Output.Add(StatisticsTable.BuildCountTable(StatisticsTable.DataType.UNGROUPED_NO_FREQ));
            }
            // StandardDeviation writes its full chain of workings to Output before the ratio.
            double sd = this.StandardDeviation();
            // The mean is recomputed silently so its workings are not repeated.
            double _mean = this.Mean(false, false);
            // Unlike the frequency-table version, this ratio is rounded to DecimalPlaces; 1.0897 /
            // 3.75 is about 0.2906.
            double cov = Math.Round(sd / _mean, StatisticsTable.DecimalPlaces);
            string _expression = MarkupBuilder.JoinColumns(new string[] { _title, StringTable.GetString22(), 
                sd.ToString() + MarkupBuilder.StepHeaderMarkup + _mean.ToString() });
            destination.Add(MarkupBuilder.WrapRows(MarkupBuilder.TableType.EXPRESSION, new string[] { _expression }));

            destination.Add(_title + StringTable.GetString153() + cov.ToString());
            if (add) {
                Output.AddRange(destination);
            }
            return cov;
        }
        private Dictionary<double, int> CountValues() {
            Dictionary<double, int> counts = new Dictionary<double, int>();
            // Builds value to occurrence count, starting each new value at 1: 2,4,4,5 gives {2:1,
            // 4:2, 5:1}.
            for (int x = 0; x < ItemCount; ++x) {
                double _value = Values[x];
                if (counts.ContainsKey(_value)) {
                    counts[_value]++;
                }
                else {
                    counts[_value] = 1;
                }
            }
            return counts;
        }
        /// <summary>
        /// Ascending alignment of the x-values of the data.
        /// </summary>
        /// <returns>It returns the new set.</returns>
        public List<double> SortedValues() {
            // Sorts a copy sized ItemCount ascending with Array.Sort, leaving Values unchanged.
            double[] sorted = new double[ItemCount];
            Values.CopyTo(sorted);
            Array.Sort(sorted);
            return sorted.ToList();
        }
        /// <summary>
        /// Formats the sorted set in the order of their appearance in proper syntax for arithmetic expressions.
        /// </summary>
        /// <param name="set"> The sorted set of the x-values.</param>
        public string FormatHalves(List<double> set) {
            // _n1 and _n2 bound the middle orders: 5 values give 2 and 2; 4 values give 1 and 2,
            // the two orders averaged by Median.
            int _n1 = Convert.ToInt32(Math.Floor((double)(ItemCount / 2)));
            int _n2 = _n1;
            if (ItemCount % 2 == 0) {
                _n2 = _n1;
                _n1 = _n1 - 1;
            }
            string _pre = StringTable.GetString3(), _mid = StringTable.GetString3(), _post = StringTable.GetString3();
            // Splits the sorted set into before-middle, middle and after-middle strings,
            // space-separated; only index 0 gets no leading space, so the set must hold at least
            // ItemCount entries.
            for (int i = 0; i < ItemCount; ++i) {
                string _setOrder = set[i].ToString();
                if (i >= _n1 && i <= _n2) {
                    _mid += i == 0 ? _setOrder : " " + _setOrder;
                }
                else if (i < _n1) {
                    _pre += i == 0 ? _setOrder : " " + _setOrder;
                }
                else {
                    _post += i == 0 ? _setOrder : " " + _setOrder;
                }
            }
            // With more than two values the middle string starts with a separating space, which is
            // kept outside the cell markup; with one or two values the middle includes index 0 and
            // is wrapped whole.
            _mid = ItemCount > 2 ? _mid.Substring(0, 1) + MarkupBuilder.ReplaceWithValue(_mid.Substring(1), MarkupBuilder.DataCellMarkup) : MarkupBuilder.ReplaceWithValue(_mid, MarkupBuilder.DataCellMarkup);
            return _pre + _mid + _post;
        }
    }
}
