/*
 * Turns a session result into HTML strings, using a ScoreReport built from the same result when
 * none is passed. BuildReport fills header, learner and results templates and adds one row per
 * item id. BuildSummaryTable writes one row per answer group of an item, can append
 * BuildDetailTable's rows per difficulty, and wraps the whole as a document. BuildStatisticsTable
 * lays out report values with items as rows, labels as columns and a footer of summaries. All
 * markup comes from string templates, and Title and the font sizes are passed into the style
 * templates.
 */
namespace Chat
{
    class ReportBuilder2
    {
        public string Title { get; set; } = App.StringTable.GetString97();
        public int HeaderSize { get; set; } = 12;
        public int BodySize { get; set; } = 10;
        public int FooterSize { get; set; } = 16;
        public const string DarkBackgroundHex = "#212121";

        private Admissions.SessionResult result;
        private ScoreReport report;
        /// <summary>
        /// A null report is replaced by one built from result, so report is never null after
        /// construction.
        /// </summary>
        public ReportBuilder2(Admissions.SessionResult result, ScoreReport report = null) { this.result = result; if (report == null) { report = new ScoreReport(result); } this.report = report; }

        public string BuildReport(string examTitle)
        {
            _ = this.report.Values(); _ = this.report.Labels(); _ = this.report.Summaries(); string title = this.Title; string header = App.StringTable.ReportHeaderTemplate();
            // The header includes the current local time, so two calls can give different output.
            header = string.Format(header, examTitle, this.result.ExamId, System.DateTime.Now.ToString(App.StringTable.ReportDateFormat())); string learner = App.StringTable.ReportLearnerTemplate();
            System.Collections.Generic.List<string> itemIds = this.result.ItemIds; learner = string.Format(learner, this.result.LearnerName, string.Join(App.StringTable.ItemSeparator(), itemIds), this.result.GetStartDateText()); string results = App.StringTable.ReportResultsTemplate();
            string rows = App.StringTable.GetString3(); double[] times = this.report.ThirdValues(); double[] values = this.report.FirstValues();
            // times and values are read by item position, so both arrays need at least as many
            // entries as ItemIds. Each time goes through ToShortDuration as text.
            for (int i = 0; i < itemIds.Count; i++) { string itemId = itemIds[i]; double time = times[i]; double value = values[i]; rows += string.Format(App.StringTable.ReportResultRowTemplate(), itemId, value, App.Controls.FormatHelper.ToShortDuration(time.ToString())); }
            results = string.Format(results, rows, this.report.FirstSummary(), this.report.ThirdSummary());
            // The placeholders are replaced after all three parts are joined, so they may appear
            // in any of the templates.
            return (header + learner + results).Replace(App.StringTable.TitlePlaceholder(), title).Replace(App.StringTable.ThemePlaceholder(), App.StringTable.ThemeValue());
        }

        public string BuildSummaryTable(string itemId, bool includeDetails = true)
        {
            string html = App.StringTable.GetString3(); string cellStyle = string.Format(App.StringTable.CellStyleTemplate(), this.HeaderSize, this.Title); string headerStyle = string.Format(App.StringTable.HeaderCellStyleTemplate(), this.HeaderSize, this.Title);
            Admissions.ItemResult item = this.result.ItemResults[itemId]; string table = App.StringTable.TableHeaderStart() + headerStyle + App.StringTable.TableHeaderSeparator1() + headerStyle + App.StringTable.SummaryHeaderItem() + headerStyle + App.StringTable.TableHeaderSeparator2() + headerStyle + App.StringTable.TableHeaderEnd(); int rowNumber = 0;
            foreach (string answer in item.GetSortedGroups())
            {
                // Row numbers start at 1 because rowNumber is incremented first. Rounding away
                // from zero turns 2.5 into 3 and 3.5 into 4, where the default banker's rounding
                // gives 2 for 2.5.
                rowNumber++; Admissions.AnswerStat stat = item.GroupTotals[answer]; double accuracy = System.Math.Round(stat.Score, 0, System.MidpointRounding.AwayFromZero); double averageTime = System.Math.Round(stat.Time, 0, System.MidpointRounding.AwayFromZero);
                // Among the nine arguments, a style comes before the row number, the answer and
                // the count, while accuracy and average time share one styled slot.
                int count = stat.Count; table += string.Format(App.StringTable.StatRowTemplate(), new object[] { cellStyle, rowNumber, cellStyle, answer, cellStyle, accuracy, averageTime, cellStyle, count });
            }
            table = App.StringTable.TableStart() + table + App.StringTable.TableEnd(); html = html + table + App.StringTable.SectionEnd();
            // The detail section is added only when includeDetails is set and HasMultipleStats is
            // true.
            if (includeDetails && item.HasMultipleStats()) { html = html + App.StringTable.DetailSectionHeading() + this.BuildDetailTable(itemId); }
            // The document wrapper is applied last, so the detail table sits inside the same body.
            html = App.StringTable.DocumentStart() + this.Title + App.StringTable.DocumentBodyStart() + html + App.StringTable.DocumentEnd();
            return html;
        }

        /// <summary>
        /// Returns a bare fragment without the document wrapper, so BuildSummaryTable can embed it.
        /// </summary>
        public string BuildDetailTable(string itemId)
        {
            string html = App.StringTable.GetString3(); string cellStyle = string.Format(App.StringTable.CellStyleTemplate(), this.HeaderSize, this.Title); string headerStyle = string.Format(App.StringTable.HeaderCellStyleTemplate(), this.HeaderSize, this.Title);
            Admissions.ItemResult item = this.result.ItemResults[itemId]; string table = App.StringTable.TableHeaderStart() + headerStyle + App.StringTable.TableHeaderSeparator1() + headerStyle + App.StringTable.DetailHeaderItem() + headerStyle + App.StringTable.TableHeaderSeparator2() + headerStyle + App.StringTable.TableHeaderEnd(); int rowNumber = 0;
            foreach (int difficulty in item.GetSortedStatKeys())
            {
                rowNumber++; System.Collections.Generic.Dictionary<string, object> stats = item.StatsByKey[difficulty]; string difficultyName = App.Navigation.Question.DifficultyName(difficulty);
                // Each stats entry is a loosely typed dictionary whose keys come from the string
                // table. Convert turns the boxed values into numbers.
                double accuracy = System.Convert.ToDouble(stats[App.StringTable.AccuracyKey()]); double averageTime = System.Convert.ToDouble(stats[App.StringTable.AverageTimeKey()]);
                accuracy = System.Math.Round(accuracy, 0, System.MidpointRounding.AwayFromZero); averageTime = System.Math.Round(averageTime, 0, System.MidpointRounding.AwayFromZero); int count = System.Convert.ToInt32(stats[App.StringTable.CountKey()]);
                table += string.Format(App.StringTable.StatRowTemplate(), new object[] { cellStyle, rowNumber, cellStyle, difficultyName, cellStyle, accuracy, averageTime, cellStyle, count });
            }
            table = App.StringTable.TableStart() + table + App.StringTable.TableEnd(); html = html + table + App.StringTable.SectionEnd();
            return html;
        }

        public string BuildStatisticsTable()
        {
            // values is read as [label][item], so it needs one inner sequence per label, each at
            // least as long as ItemIds.
            System.Collections.Generic.List<string> itemIds = this.result.ItemIds; string cellStyle = string.Format(App.StringTable.StatisticsCellStyle(), this.FooterSize, this.Title); string headerStyle = string.Format(App.StringTable.StatisticsHeaderStyle(), this.FooterSize, this.Title); var values = this.report.Values();
            string[] labels = this.report.Labels(); string[] summaries = this.report.Summaries(); string table = App.StringTable.GetString3(); string headerRow = string.Format(App.StringTable.StatisticsHeaderStart(), headerStyle); string[] columns = labels;
            for (int i = 0; i < columns.Length; i++) { string column = columns[i]; headerRow += string.Format(App.StringTable.StatisticsHeaderCell(), column, headerStyle); } headerRow = string.Format(App.StringTable.StatisticsRowTemplate(), headerRow); table = headerRow;
            for (int j = 0; j < itemIds.Count; j++)
            {
                string itemId = itemIds[j]; string row = string.Format(App.StringTable.StatisticsCellTemplate(), itemId, cellStyle);
                for (int i = 0; i < labels.Length; i++)
                {
                    string label = labels[i]; double value = values[i][j]; string cell = value.ToString();
                    // Any column whose lower-cased label contains the time marker shows its value
                    // as a short duration instead of the raw number text.
                    if (label.ToLower().Contains(App.StringTable.TimeColumnMarker())) { cell = App.Controls.FormatHelper.ToShortDuration(cell); }
                    row += string.Format(App.StringTable.StatisticsCellTemplate(), cell, cellStyle);
                }
                table += string.Format(App.StringTable.StatisticsRowTemplate(), row);
            }
            string footerRow = App.StringTable.StatisticsFooterStart();
            // summaries needs one entry per label. With 2 labels and 3 items, the result is a
            // header row, 3 item rows of 1 + 2 cells and a footer of 2 cells, all wrapped in the
            // table template.
            for (int j = 0; j < labels.Length; j++) { footerRow += string.Format(App.StringTable.StatisticsHeaderCell(), summaries[j], cellStyle); } footerRow = string.Format(App.StringTable.StatisticsRowTemplate(), footerRow); table += footerRow; table = string.Format(App.StringTable.StatisticsTableTemplate(), table);
            return table;
        }
    }
}
