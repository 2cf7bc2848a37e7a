/*
 * Turns a list of ResultTable records into statistics reports and shows them as HTML in a modal
 * browser dialog. The Collect* helpers regroup each result's per-subject maps into subject-keyed
 * lists, in the order the results are given. The Build* methods reduce those lists to column
 * dictionaries keyed by header text, and return an empty dictionary when there is too little data.
 * The Show* methods render a column dictionary with ReportHtml, add charts drawn with GraphBuilder
 * and embedded as base64 images for the trend report, and open a dialog with a print button.
 * ShowTrendReport sorts results by EntryDate first, so its test numbers and date ranges follow
 * entry order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NiceViews;
using Newtonsoft.Json;
using Admissions;
using App;
using App.Navigation;
using Dialogs;
using ZenteVia;
using App.Controls;
using App.Charts.Functions;
using Welnora.Graph;

using Drawing = System.Drawing;

namespace AiChat
{
    /// <summary>
    /// Stateless set of static helpers: every method works only on the list passed in and keeps
    /// nothing between calls.
    /// </summary>
    class ReportBuilder
    {
        /// <summary>
        /// Shared fallback for every Show* method when its builder returns too little data; the
        /// dialog is built from StringTable text only.
        /// </summary>
        private static void ShowNotEnoughDataMessage()
        {
            ControlFactory.ShowMessageDialog(
                StringTable.GetNotEnoughDataText(),
                StringTable.GetReportsTitle(),
                StringTable.GetString3(),
                null,
                null);
        }

        /// <summary>
        /// Returns two parallel columns, statistic labels and formatted values, with the same index
        /// in each list forming one row; the caller renders them through ReportHtml.BuildTable.
        /// </summary>
        public static Dictionary<String, List<String>> BuildSummaryTable
            (List<ResultTable> results)
        //Prepare data for a table showing resulttable summaries
        {
            // With fewer than two results the dictionary is empty, and ShowTrendReport treats any
            // result with under two columns as not enough data.
            if (results.Count < 2)
            {
                return new Dictionary<String, List<String>>();
            }

            // Sorts a copy so the caller's list keeps its order; the first and last items then
            // give the date range.
            List<ResultTable> sorted = new List<ResultTable>(results);
            sorted.Sort((a, b) => a.EntryDate.CompareTo(b.EntryDate));

            long firstDate = sorted[0].EntryDate;
            long lastDate = sorted[sorted.Count - 1].EntryDate;

            // Scores are rounded to whole numbers before the statistics, so highest, lowest, mean,
            // median and mode all use rounded values; Math.Round rounds midpoints to even, so 7.6
            // becomes 8 and 2.5 becomes 2.
            List<double> scores = sorted.Select(r => Math.Round(r.TotalScore)).ToList();
            // SampleStatistics gets the rounded scores in ascending order.
            scores.Sort();
            SampleStatistics stats = new SampleStatistics(scores, 3);

            int totalTime = sorted.Select(r => r.TotalTimeSpent).Sum();
            // The unrounded scores are summed here for the average speed, unlike the rounded
            // values above.
            double totalScore = sorted.Select(r => r.TotalScore).Sum();

            List<String> labels = new List<String>();
            List<String> values = new List<String>();

            labels.Add(StringTable.GetTestsTakenLabel());
            values.Add(stats.Count().ToString());
            labels.Add(StringTable.GetHighestScoreLabel());
            values.Add(stats.Maximum().ToString(StringTable.GetString11()));
            labels.Add(StringTable.GetLowestScoreLabel());
            values.Add(stats.Minimum().ToString(StringTable.GetString11()));
            labels.Add(StringTable.GetMeanScoreLabel());
            values.Add(stats.Mean().ToString(StringTable.GetString11()));
            labels.Add(StringTable.GetMedianScoreLabel());
            values.Add(stats.Median().ToString(StringTable.GetString11()));
            labels.Add(StringTable.GetModeScoreLabel());
            values.Add(stats.LastMode().ToString(StringTable.GetString11()));

            labels.Add(StringTable.GetTotalTimeLabel());
            values.Add(FormatHelper.ToLongDuration(totalTime));
            labels.Add(StringTable.GetAverageSpeedLabel());
            // totalScore is a double, so this division is floating point and a zero totalTime does
            // not throw; for example, totalScore 45 and totalTime 900 gives 45 * 60 / 900 = 3.
            values.Add(
                NumericHelpers.FormatNumber(totalScore * 60 / totalTime, 3) +
                StringTable.GetSpeedUnitSuffix());
            labels.Add(StringTable.GetDateRangeLabel());
            // Because the list was sorted by EntryDate, these are the earliest and latest entry
            // dates, shown as "first + separator + last".
            values.Add(
                FormatHelper.FromUnixSeconds(firstDate).ToString(StringTable.GetDateFormat()) +
                StringTable.GetDateRangeSeparator() +
                FormatHelper.FromUnixSeconds(lastDate).ToString(StringTable.GetDateFormat()));

            // The two header strings become the only keys, so a non-empty table always has these
            // two columns, provided the headers differ.
            Dictionary<String, List<String>> table =
                new Dictionary<String, List<String>>
            {
                [StringTable.GetStatisticHeader()] = labels,
                [StringTable.GetValueHeader()] = values
            };

            return table;
        }

        /// <summary>
        /// Builds the full trend report: an overall score chart, the summary table and the
        /// per-subject section, all in one HTML page shown in a modal dialog that blocks until it
        /// is closed.
        /// </summary>
        public static void ShowTrendReport(List<ResultTable> results)
        //Show a table summarizing
        {
            // Checked here too, so the message appears before any sorting or charting is done.
            if (results.Count < 2)
            {
                ShowNotEnoughDataMessage();
                return;
            }

            // Sorting here fixes the order for everything below: the score chart's x positions,
            // the subject indices in BuildSubjectTrendHtml and the date ranges in BuildScoreTable.
            List<ResultTable> sorted = new List<ResultTable>(results);
            sorted.Sort((a, b) => a.EntryDate.CompareTo(b.EntryDate));

            // Rounded scores in date order; unlike in BuildSummaryTable they are not re-sorted,
            // because point i is the i-th test taken.
            List<double> scores = new List<double>(
                sorted.Select(r => Math.Round(r.TotalScore)).ToList());

            // Must list the same header strings as the keys BuildSummaryTable uses, so that
            // ReportHtml.BuildTable can match columns to headers.
            List<String> headers = new List<String>
            {
                StringTable.GetStatisticHeader(),
                StringTable.GetValueHeader()
            };

            Dictionary<String, List<String>> summary = BuildSummaryTable(sorted);

            // A summary with fewer than two columns means BuildSummaryTable judged the data too
            // thin.
            if (summary.Count < 2)
            {
                ShowNotEnoughDataMessage();
                return;
            }

            GraphBuilder graph = new GraphBuilder();
            // PlotValues gets only y values, so each score's position comes from its place in the
            // date-sorted list.
            ScatterSeries series = graph.PlotValues(scores);
            series.ShadeDirection(GraphShadeDirection.LessThan);
            series.ShadeAlpha(20);
            // The arguments are passed as given to GraphBuilder.ScaleVertically; the same call is
            // repeated for the subject chart so the two charts are set up alike.
            graph.ScaleVertically(1.2f, float.MaxValue, 6f);

            // The x axis covers test numbers 1 to scores.Count; CreateNice may choose a fractional
            // step, which is rounded up below.
            AxisScale axis = AxisScale.CreateNice(1f, scores.Count, 10f, false);
            axis.Minimum(1f);
            axis.Maximum((float)scores.Count);
            // Test numbers are whole, so the step is forced to an integer: a nice step of 2.5
            // becomes 3, and 1 stays 1.
            axis.Step((float)Math.Ceiling(axis.Step()));

            graph.Plot.StartHandle().SetRange(axis);
            graph.AddXLabel(StringTable.GetTestNumberLabel());
            graph.AddYLabel(StringTable.GetScoreLabel());

            // Rendered at 1000 by 400 and converted to a System.Drawing bitmap so it can be
            // inlined as base64 image data, which keeps the HTML self-contained for the browser
            // control.
            Drawing.Bitmap chart = BitmapConverter.ToBitmap(graph.RenderBitmap(1000, 400));
            String chartHtml = StringTable.GetCenteredBlockStart() +
                ImageExtensions.BitmapToBase64(chart, true) +
                StringTable.GetCenteredBlockEnd();

            // The false flag here differs from the true used by the other reports' tables; its
            // effect lies inside ReportHtml.BuildTable.
            String tableHtml = ReportHtml.BuildTable(headers, summary, false);
            tableHtml = StringTable.GetCenteredTableStart() + tableHtml + StringTable.GetBlockEnd();
            String trendHtml = BuildSubjectTrendHtml(sorted);
            // Page order: report header, overall chart, summary table, then the per-subject chart
            // and table.
            String html = ReportHtml.BuildLink(
                StringTable.GetReportHeader() + chartHtml + tableHtml + trendHtml,
                ReportHtml.WrapText(StringTable.GetReportsTitle()));

            // The browser shows the generated HTML string through DocumentText, so no file or URL
            // is involved.
            WebBrowser browser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
            browser.ScrollBarsEnabled = true;
            browser.WebBrowserShortcutsEnabled = true;
            browser.DocumentText = html;

            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.ALMOST_FULL);
            dialog.AddSizedControl(browser, 1, 1, false, StringTable.GetString3());
            dialog.Title = StringTable.GetTrendReportTitle();
            dialog.AddCancelButton(StringTable.GetString10());
            // The print action captures this browser, so printing uses the document loaded above.
            dialog.PrependActionButton(
                StringTable.GetString51(),
                null,
                (sender, e) => browser.ShowPrintDialog(),
                StringTable.GetString3(),
                StringTable.GetString3());
            // ShowDialog is modal, so this method returns only after the user closes the report.
            dialog.ShowDialog();
        }

        /// <summary>
        /// Builds the per-subject section of the trend report; the caller must pass results already
        /// sorted by date, because the x value of each point is the test's position in that list.
        /// </summary>
        private static String BuildSubjectTrendHtml(List<ResultTable> results)
        //Generate a chart and a table for the subject history
        {
            // Each subject maps to (test number, score) pairs, where the number is the 1-based
            // position of the result in the whole list, not within the subject.
            Dictionary<String, List<KeyValuePair<int, double>>> subjectPoints =
                CollectIndexedSubjectValues(results, true);

            List<String> subjects = subjectPoints.Select(p => p.Key).ToList();

            GraphBuilder graph = new GraphBuilder();

            int colorIndex = 0, maxIndex = 0;
            // Each subject gets its own series, and the color index advances once per subject, so
            // each line's color follows the dictionary's enumeration order.
            foreach (String subject in subjects)
            {
                List<double> values = subjectPoints[subject].Select(p => p.Value).ToList();
                List<double> indices = subjectPoints[subject].Select(p => p.Key * 1.0).ToList();
                ScatterSeries series = graph.PlotPoints(indices, values);

                series.LineColor(PaletteLookup.GetColor(colorIndex));
                series.MarkerColor(PaletteLookup.GetColor(colorIndex));
                series.MarkerBorderColor(PaletteLookup.GetColor(colorIndex));
                series.MarkerBorderWidth(2f);
                series.MarkerSize(4f);
                series.ShadeDirection(GraphShadeDirection.LessThan);
                series.ShadeAlpha(20);
                series.Text(subject);

                colorIndex++;
                // maxIndex ends as the highest test number of any subject; indices is never empty,
                // because a subject's list is only created when a point is added.
                maxIndex = Math.Max(maxIndex, (int)indices.Max());
            }

            graph.Plot.Legend()
                .IsVisible(true);

            graph.ScaleVertically(1.2f, float.MaxValue, 6f);

            // The upper bound is padded by 10 percent, so maxIndex 10 gives 11; unlike the overall
            // chart, no maximum is set here, so the nice scale keeps its own upper end.
            AxisScale axis = AxisScale.CreateNice(1f, maxIndex * 1.1f, 10f, false);
            axis.Minimum(1f);
            // Rounded up to a whole test-number step, as in the overall chart.
            axis.Step((float)Math.Ceiling(axis.Step()));

            graph.Plot.StartHandle().SetRange(axis);
            graph.AddXLabel(StringTable.GetTestNumberLabel());
            graph.AddYLabel(StringTable.GetScoreLabel());

            Drawing.Bitmap chart = BitmapConverter.ToBitmap(graph.RenderBitmap(1000, 400));
            String chartHtml = StringTable.GetCenteredBlockStart() +
                ImageExtensions.BitmapToBase64(chart, true) +
                StringTable.GetCenteredBlockEnd();
            // Passes true so the table uses scores rather than speeds, with the score label as the
            // value name in the headers.
            String tableHtml = BuildScoreTableHtml(results, true, StringTable.GetScoreLabel());

            return StringTable.GetSubjectTrendHeader() +
                chartHtml +
                StringTable.GetString49() +
                tableHtml;
        }

        /// <summary>
        /// Builds one row per subject, with columns for test count, question total, score or speed
        /// statistics, total time and date range, and rows ordered by median from high to low;
        /// scores chooses between SubjectScoresMap and SubjectSpeedsMap.
        /// </summary>
        public static Dictionary<String, List<String>> BuildScoreTable(
            List<ResultTable> results,
            Boolean scores,
            String valueLabel = "Score")
        //Prepare the table for the subject history
        {
            Dictionary<String, List<double>> subjectValues = CollectSubjectValues(results, scores);
            // The time, date and question-count lookups below index by the score or speed subject
            // names, so every such subject must also appear in those maps and in the Subjects
            // string, or the lookup throws.
            Dictionary<String, List<int>> subjectTimes = CollectSubjectTimeSpent(results);
            Dictionary<String, List<long>> subjectDates = CollectSubjectDates(results);

            Dictionary<String, double> medians = new Dictionary<String, double>();
            Dictionary<String, int> timeTotals = new Dictionary<String, int>();

            // First pass: total time and median per subject, used only to rank the rows.
            foreach (String subject in subjectValues.Keys)
            {
                List<double> sortedValues = new List<double>(subjectValues[subject]);
                timeTotals[subject] = subjectTimes[subject].Sum();
                sortedValues.Sort();
                // Quantile at 0.5 on an ascending array gives the median; for example, 60, 70, 90
                // gives 70.
                double median = SampleStatistics.Quantile(sortedValues.ToArray(), 0.5);
                medians[subject] = median;
            }

            List<KeyValuePair<String, double>> ranking =
                medians.ToList();
            // Comparing b to a sorts in descending order, so the subject with the highest median
            // comes first.
            ranking.Sort((a, b) => b.Value.CompareTo(a.Value));

            List<String> orderedSubjects = ranking.Select(p => p.Key).ToList();

            Dictionary<String, List<int>> questionCounts = CollectSubjectQuestionCounts(results);

            List<String>
                subjectColumn = new List<String>(),
                testsColumn = new List<String>(),
                questionsColumn = new List<String>(),
                meanColumn = new List<String>(),
                medianColumn = new List<String>(),
                modeColumn = new List<String>(),
                highestColumn = new List<String>(),
                lowestColumn = new List<String>(),
                timeColumn = new List<String>(),
                periodColumn = new List<String>();

            // Scores and speeds use different numeric format strings, but both come from
            // StringTable.
            String format = scores ? StringTable.GetString11() : StringTable.GetSpeedFormat();

            foreach (String subject in orderedSubjects)
            {
                List<double> values = subjectValues[subject];
                List<double> sortedValues = new List<double>(values);
                sortedValues.Sort();
                List<int> counts = questionCounts[subject];
                // The statistics are built from an ascending copy, so values keeps the original
                // order of the results.
                SampleStatistics stats = new SampleStatistics(sortedValues, 3);

                subjectColumn.Add(subject);
                // The test count is the number of results that have a value for this subject.
                testsColumn.Add(values.Count.ToString());
                questionsColumn.Add(counts.Sum().ToString());
                highestColumn.Add(stats.Maximum().ToString(format));
                lowestColumn.Add(stats.Minimum().ToString(format));
                meanColumn.Add(stats.Mean().ToString(format));
                medianColumn.Add(stats.Median().ToString(format));
                modeColumn.Add(stats.LastMode().ToString(format));
                timeColumn.Add(FormatHelper.ToShortDuration(timeTotals[subject]));
                // The dates are in the order of the given results, so with date-sorted input the
                // first entry is the earliest; one test gives a range from a date to itself.
                long firstDate = subjectDates[subject][0];
                long lastDate = subjectDates[subject][0];
                if (values.Count > 1)
                {
                    // Takes the date at the position of the subject's last value, relying on
                    // Subjects and the value map listing the subject in the same results.
                    lastDate = subjectDates[subject][values.Count - 1];
                }
                periodColumn.Add(
                    FormatHelper.FromUnixSeconds(firstDate).ToString(StringTable.GetDateFormat()) +
                    StringTable.GetDateRangeSeparator() +
                    FormatHelper.FromUnixSeconds(lastDate).ToString(StringTable.GetDateFormat())
                );
            }

            // These header strings double as dictionary keys, and BuildScoreTableHtml builds the
            // same list in the same order to render them.
            List<String> headers = new List<String>
            {
                StringTable.GetSubjectHeader(),
                StringTable.GetTestsHeader(),
                StringTable.GetQuestionsHeader(),
                StringTable.GetHighestPrefix() + valueLabel,
                StringTable.GetLowestPrefix() + valueLabel,
                StringTable.GetMeanPrefix() + valueLabel,
                StringTable.GetMedianPrefix() + valueLabel,
                StringTable.GetModePrefix() + valueLabel,
                StringTable.GetTimeSpentHeader(),
                StringTable.GetDateRangeLabel()
            };

            Dictionary<String, List<String>> table =
                new Dictionary<String, List<String>>
            {
                [headers[0]] = subjectColumn,
                [headers[1]] = testsColumn,
                [headers[2]] = questionsColumn,
                [headers[3]] = highestColumn,
                [headers[4]] = lowestColumn,
                [headers[5]] = meanColumn,
                [headers[6]] = medianColumn,
                [headers[7]] = modeColumn,
                [headers[8]] = timeColumn,
                [headers[9]] = periodColumn
            };

            return table;
        }

        /// <summary>
        /// Wraps BuildScoreTable in a centered HTML table; valueLabel is appended to the highest,
        /// lowest, mean, median and mode headers, such as "Score" or a speed label.
        /// </summary>
        public static String BuildScoreTableHtml(List<ResultTable> results, Boolean scores, String valueLabel)
        //Generate a table for the subject history (whether scores or speeds)
        {
            // Must match the key order and text used in BuildScoreTable; a header with no matching
            // key has no column data.
            List<String> headers = new List<String>();
            headers.Add(StringTable.GetSubjectHeader());
            headers.Add(StringTable.GetTestsHeader());
            headers.Add(StringTable.GetQuestionsHeader());
            headers.Add(StringTable.GetHighestPrefix() + valueLabel);
            headers.Add(StringTable.GetLowestPrefix() + valueLabel);
            headers.Add(StringTable.GetMeanPrefix() + valueLabel);
            headers.Add(StringTable.GetMedianPrefix() + valueLabel);
            headers.Add(StringTable.GetModePrefix() + valueLabel);
            headers.Add(StringTable.GetTimeSpentHeader());
            headers.Add(StringTable.GetDateRangeLabel());

            Dictionary<String, List<String>> table = BuildScoreTable(results, scores, valueLabel);

            String tableHtml =
                ReportHtml.BuildTable(headers, table, true);

            String output =
                StringTable.GetCenteredTableStart() +
                tableHtml +
                StringTable.GetBlockEnd();

            return output;
        }

        /// <summary>
        /// Groups each result's subject scores, or speeds when scores is false, into one list per
        /// subject, in the order the results are given; a subject absent from a result simply gets
        /// no entry.
        /// </summary>
        public static Dictionary<String, List<double>> CollectSubjectValues(
            List<ResultTable> results, Boolean scores = true)
        //Generate data for the above
        {
            Dictionary<String, List<double>> subjectValues =
                new Dictionary<String, List<double>>();
            foreach (ResultTable result in results)
            {
                Dictionary<String, double> map = scores ?
                    result.SubjectScoresMap() : result.SubjectSpeedsMap();
                foreach (String key in map.Keys)
                {
                    double value = map[key];
                    if (!subjectValues.ContainsKey(key))
                    {
                        subjectValues[key] = new List<double>();
                    }
                    subjectValues[key].Add(value);
                }
            }
            return subjectValues;
        }

        /// <summary>
        /// Same grouping as CollectSubjectValues, but each value keeps the 1-based position of its
        /// result; for results A (math), B (reading), C (math), math gets points 1 and 3, and
        /// reading gets point 2.
        /// </summary>
        public static Dictionary<String, List<KeyValuePair<int, double>>> CollectIndexedSubjectValues(
            List<ResultTable> results, Boolean scores = true)
        //Generate data for the above
        {
            int index = 0;
            Dictionary<String, List<KeyValuePair<int, double>>> subjectPoints =
                new Dictionary<String, List<KeyValuePair<int, double>>>();
            foreach (ResultTable result in results)
            {
                // The counter advances for every result, even one with no subjects, so positions
                // line up across subjects and with the overall chart.
                index++;
                Dictionary<String, double> map = scores ?
                    result.SubjectScoresMap() : result.SubjectSpeedsMap();
                foreach (String key in map.Keys)
                {
                    double value = map[key];
                    if (!subjectPoints.ContainsKey(key))
                    {
                        subjectPoints[key] = new List<KeyValuePair<int, double>>();
                    }
                    subjectPoints[key].Add(new KeyValuePair<int, double>(index, value));
                }
            }
            return subjectPoints;
        }

        /// <summary>
        /// Per subject, the question count of each result in which it appears, in result order;
        /// BuildScoreTable sums these.
        /// </summary>
        public static Dictionary<string, List<int>> CollectSubjectQuestionCounts(List<ResultTable> results)
        //Generate data for the above
        {
            Dictionary<string, List<int>> counts =
                new Dictionary<string, List<int>>();
            foreach (ResultTable result in results)
            {
                Dictionary<string, int> map = result.SubjectQuestionCountsMap();
                foreach (string key in map.Keys)
                {
                    int value = map[key];
                    if (!counts.ContainsKey(key))
                    {
                        counts[key] = new List<int>();
                    }
                    counts[key].Add(value);
                }
            }
            return counts;
        }

        /// <summary>
        /// Per subject, the time spent in each result, in result order; BuildScoreTable sums these.
        /// </summary>
        public static Dictionary<String, List<int>> CollectSubjectTimeSpent(
            List<ResultTable> results)
        //Generate data for the above
        {
            Dictionary<string, List<int>> times =
                new Dictionary<string, List<int>>();
            foreach (ResultTable result in results)
            {
                Dictionary<string, int> map = result.SubjectTimeSpentMap();
                foreach (string key in map.Keys)
                {
                    int value = map[key];
                    if (!times.ContainsKey(key))
                    {
                        times[key] = new List<int>();
                    }
                    times[key].Add(value);
                }
            }
            return times;
        }

        /// <summary>
        /// Dates are keyed by the comma-separated names in Subjects rather than by a score map, and
        /// the split pieces are used as they are, with no trimming.
        /// </summary>
        public static Dictionary<String, List<long>> CollectSubjectDates(
            List<ResultTable> results)
        //Generate data for the above
        {
            Dictionary<string, List<long>> dates =
                new Dictionary<string, List<long>>();
            foreach (ResultTable result in results)
            {
                // A Subjects string with no comma gives one key; an empty string gives a single
                // empty-string key.
                String[] subjects = result.Subjects.Split(',');
                foreach (String key in subjects)
                {
                    if (!dates.ContainsKey(key))
                    {
                        dates[key] = new List<long>();
                    }
                    dates[key].Add(result.EntryDate);
                }
            }
            return dates;
        }

        /// <summary>
        /// Totals the GroupTotals of each answer key for one subject across all results, then ranks
        /// the keys by total Score from high to low; returns empty when there are under two results
        /// or under two keys.
        /// </summary>
        public static Dictionary<String, List<String>> BuildItemStatistics(
            List<ResultTable> results,
            String subject)
        //Generate per-answer statistics for the currently selected subject
        {
            if (results.Count < 2)
            {
                return new Dictionary<String, List<String>>();
            }

            Dictionary<String, AnswerStat>
            stats = new Dictionary<String, AnswerStat>();

            foreach (ResultTable result in results)
            {
                // Only results that scored this subject are parsed, so the JSON is not
                // deserialized for the others.
                if (result.SubjectScoresMap().ContainsKey(subject))
                {
                    // Any exception while parsing Data or looking up the subject skips the rest of
                    // that result; totals already added from it stay, and other results still
                    // count.
                    try
                    {
                        ItemResult item =
                            new SessionResult(
                                JsonConvert.DeserializeObject<
                                Dictionary<string, object>>
                                (result.Data))
                        .ItemResults[subject];

                        foreach (String key in item.GroupTotals.Keys)
                        {
                            AnswerStat current = item.GroupTotals[key];
                            if (!stats.ContainsKey(key))
                            {
                                // A new key starts at zero, so the additions below give the sum
                                // over all results.
                                stats[key] = new AnswerStat(
                                    key, 0d, 0d, 0);
                            }

                            stats[key].Count += current.Count;
                            stats[key].Score += current.Score;
                            stats[key].Time += current.Time;
                        }
                    }
                    catch { }
                }
            }

            // A single answer key gives no useful comparison, so it is reported the same way as no
            // data.
            if (stats.Count < 2)
            {
                return new Dictionary<String, List<String>>();
            }

            List<KeyValuePair<String, AnswerStat>> ranking =
                stats.ToList();
            // Sorts by Score from high to low and breaks ties by Count from low to high; for
            // example, (Score 5, Count 3) comes before (Score 5, Count 4), and both come before
            // Score 4.
            ranking.Sort((a, b) => a.Value.Score != b.Value.Score ?
                b.Value.Score.CompareTo(a.Value.Score) :
                a.Value.Count.CompareTo(b.Value.Count));

            List<String> keys = ranking.Select(p => p.Key).ToList();

            List<String> countColumn = new List<String>();
            List<String> scoreColumn = new List<String>();
            List<String> correctColumn = new List<String>();
            foreach (String key in keys)
            {
                AnswerStat stat = stats[key];
                countColumn.Add(stat.Count.ToString());
                scoreColumn.Add(stat.Score.ToString(StringTable.GetString11()));
                // The fourth column is filled from each key's summed Time.
                correctColumn.Add(stat.Time.ToString(StringTable.GetString11()));
            }

            List<String> headers = new List<String>
            {
                StringTable.GetAnswerKeyHeader(),
                StringTable.GetQuestionsHeader(),
                StringTable.GetScoreLabel(),
                StringTable.GetCorrectHeader()
            };

            return new Dictionary<string, List<string>>
            {
                [headers[0]] = keys,
                [headers[1]] = countColumn,
                [headers[2]] = scoreColumn,
                [headers[3]] = correctColumn
            };
        }

        /// <summary>
        /// Shows BuildItemStatistics for one subject in a printable modal dialog, or the
        /// not-enough-data message when the builder returns nothing.
        /// </summary>
        public static void ShowItemStatisticsReport(
            List<ResultTable> results,
            String subject)
        //Generate the table for the above
        {
            // Must match the keys BuildItemStatistics uses, in the same order.
            List<String> headers = new List<String>
            {
                StringTable.GetAnswerKeyHeader(),
                StringTable.GetQuestionsHeader(),
                StringTable.GetScoreLabel(),
                StringTable.GetCorrectHeader()
            };

            Dictionary<String, List<String>> table = BuildItemStatistics(results, subject);

            // An empty dictionary covers all of the builder's early returns: too few results, or
            // too few answer keys.
            if (table.Count == 0)
            {
                ShowNotEnoughDataMessage();
                return;
            }

            String tableHtml = ReportHtml.BuildTable(headers, table, true);

            // Heading is the prefix, the subject name and a suffix, followed by the table.
            String html = ReportHtml.BuildLink(
                StringTable.GetSubjectReportPrefix() +
                subject +
                StringTable.GetAnswerReportSuffix() + tableHtml,
                ReportHtml.WrapText(StringTable.GetReportsTitle()));

            WebBrowser browser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
            browser.ScrollBarsEnabled = true;
            browser.WebBrowserShortcutsEnabled = true;
            browser.DocumentText = html;

            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.ALMOST_FULL);
            dialog.AddSizedControl(browser, 1, 1, false, StringTable.GetString3());
            dialog.Title =
                subject + StringTable.GetAnswerReportTitleSuffix();
            dialog.AddCancelButton(StringTable.GetString10());
            dialog.PrependActionButton(
                StringTable.GetString51(),
                null,
                (sender, e) => browser.ShowPrintDialog(),
                StringTable.GetString3(),
                StringTable.GetString3());
            dialog.ShowDialog();
        }

        /// <summary>
        /// Groups questions by GetSubtitle across all results that scored the subject, counting how
        /// often each was seen and answered, summing GetSkipped, and listing answers that never got
        /// full marks; rows are sorted by subtitle.
        /// </summary>
        public static Dictionary<String, List<String>> BuildAnswerBreakdown(
            List<ResultTable> results,
            String subject)
        //Generate data for the currently selected subject: for each question,
        //how often it was seen and attempted, and which answers stayed wrong
        {
            if (results.Count < 2)
            {
                return new Dictionary<String, List<String>>();
            }

            // All five maps share keys: a subtitle is added to every map at once, so the lookups
            // below never miss.
            Dictionary<String, int>
            seen = new Dictionary<String, int>();
            Dictionary<String, int>
            attempted = new Dictionary<String, int>();
            Dictionary<String, int>
            time = new Dictionary<String, int>();
            Dictionary<String, List<String>>
            wrong = new Dictionary<String, List<String>>();
            Dictionary<String, List<String>>
            right = new Dictionary<String, List<String>>();

            foreach (ResultTable result in results)
            {
                if (result.SubjectScoresMap().ContainsKey(subject))
                {
                    // A result whose Data fails to parse or lacks the subject is skipped from the
                    // point of failure, as in BuildItemStatistics.
                    try
                    {
                        List<QuestionRecord> questions =
                            new SessionResult(
                                JsonConvert.DeserializeObject<
                                Dictionary<string, object>>
                                (result.Data))
                        .ItemResults[subject].Questions;

                        foreach (QuestionRecord question in questions)
                        {
                            String subtitle = question.GetSubtitle();

                            if (!seen.ContainsKey(subtitle))
                            {
                                seen[subtitle] = 0;
                                attempted[subtitle] = 0;
                                time[subtitle] = 0;
                                wrong[subtitle] = new List<String>();
                                right[subtitle] = new List<String>();
                            }

                            seen[subtitle] += 1;

                            // Questions without an answer count toward seen but not toward
                            // attempted.
                            if (question.HasAnswer())
                            {
                                attempted[subtitle] += 1;
                                String answer = question.GetSubject();
                                if (question.HasFullMark())
                                {
                                    // A full mark clears the answer from wrong and marks it right,
                                    // so a right answer is never listed as wrong later; for "3"
                                    // wrong then right, wrong ends empty, and for "3" right then
                                    // wrong, it never enters wrong.
                                    wrong[subtitle].Remove(answer);
                                    if (!right[subtitle].Contains(answer)) {
                                        right[subtitle].Add(answer);
                                    }
                                }
                                else
                                {
                                    // The Contains checks keep each wrong answer listed once.
                                    if(!wrong[subtitle].Contains(answer) &&
                                        !right[subtitle].Contains(answer))
                                    {
                                        wrong[subtitle].Add(answer);
                                    }
                                }
                            }

                            // Added for every question seen, whether or not it was answered.
                            time[subtitle] += question.GetSkipped();
                        }
                    } catch { }
                }
            }

            // No question records for the subject means no table.
            if (seen.Count < 1)
            {
                return new Dictionary<String, List<String>>();
            }

            List<String> subtitles = seen.Keys.ToList();
            // The default string sort puts the subtitle rows in alphabetical order.
            subtitles.Sort();

            List<String> seenColumn = new List<String>();
            List<String> attemptedColumn = new List<String>();
            List<String> wrongColumn = new List<String>();
            List<String> timeColumn = new List<String>();
            foreach (String key in subtitles){
                seenColumn.Add(seen[key].ToString());
                attemptedColumn.Add(attempted[key].ToString());
                timeColumn.Add(FormatHelper.ToShortDuration(time[key]));
                if (wrong[key].Count == 0)
                {
                    // Subtitles with no wrong answers show a fixed StringTable text instead of a
                    // blank cell.
                    wrongColumn.Add(StringTable.GetString29());
                }
                else
                {
                    // Pairs of numeric answers compare as integers and all others as strings, so
                    // "2" sorts before "10", which a plain string sort would reverse.
                    wrong[key].Sort((a, b) =>
                    int.TryParse(a, out int a2) &&
                        int.TryParse(b, out int b2) ?
                    a2.CompareTo(b2) :
                    a.CompareTo(b));
                        wrongColumn.Add(String.Join(
                            StringTable.GetListSeparator(), wrong[key]));
                }
            }

            List<String> headers = new List<String>
            {
                StringTable.GetTopicHeader(),
                StringTable.GetSeenHeader(),
                StringTable.GetAttemptedHeader(),
                StringTable.GetMissedHeader(),
                StringTable.GetTimeSpentHeader()
            };

            return new Dictionary<string, List<string>>
            {
                [headers[0]] = subtitles,
                [headers[1]] = seenColumn,
                [headers[2]] = attemptedColumn,
                [headers[3]] = wrongColumn,
                [headers[4]] = timeColumn
            };
        }

        /// <summary>
        /// Shows BuildAnswerBreakdown for one subject in a printable modal dialog, with a note
        /// under the table, or the not-enough-data message when the builder returns nothing.
        /// </summary>
        public static void ShowAnswerBreakdownReport(
            List<ResultTable> results, 
            String subject)
        //Generate the table for the above
        {
            // Must match the keys BuildAnswerBreakdown uses, in the same order.
            List<String> headers = new List<String>
            {
                StringTable.GetTopicHeader(),
                StringTable.GetSeenHeader(),
                StringTable.GetAttemptedHeader(),
                StringTable.GetMissedHeader(),
                StringTable.GetTimeSpentHeader()
            };

            Dictionary<String, List<String>> table = BuildAnswerBreakdown(results, subject);

            // Covers the builder's returns for under two results and for no questions found.
            if (table.Count == 0)
            {
                ShowNotEnoughDataMessage();
                return;
            }

            String note = StringTable.GetAttemptedNote();

            String tableHtml = ReportHtml.BuildTable(headers, table, true);

            // Unlike the item report, the note from StringTable is placed after the table.
            String html = ReportHtml.BuildLink(
                StringTable.GetSubjectReportPrefix() +
                subject + StringTable.GetBreakdownSuffix() +
                tableHtml + note,
                ReportHtml.WrapText(StringTable.GetReportsTitle()));

            WebBrowser browser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
            browser.ScrollBarsEnabled = true;
            browser.WebBrowserShortcutsEnabled = true;
            browser.DocumentText = html;

            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.ALMOST_FULL);
            dialog.AddSizedControl(browser, 1, 1, false, StringTable.GetString3());
            dialog.Title =
                subject + StringTable.GetBreakdownTitleSuffix();
            dialog.AddCancelButton(StringTable.GetString10());
            dialog.PrependActionButton(
                StringTable.GetString51(),
                null,
                (sender, e) => browser.ShowPrintDialog(),
                StringTable.GetString3(),
                StringTable.GetString3());
            // Blocks until the user closes the dialog; the print button prints the browser's
            // current document.
            dialog.ShowDialog();
        }
    }
}
