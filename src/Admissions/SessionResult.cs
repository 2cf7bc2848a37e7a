using System;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Controls;
using App.Navigation;
using Chat;

namespace Admissions
{
    /// <summary>
    /// Wrapper around one test with all it's scores.
    /// </summary>
    class SessionResult
    {
        /// <summary>
        /// Holds a start time in Unix seconds; report and date text convert it to local time, so it
        /// stays as a 32-bit int on both storage and rebuild paths.
        /// </summary>
        private int _datetime;
        private int _correct;
        /// <summary>
        /// Fixed item amount from the session total; used as the divisor in TargetPerHour and
        /// TargetPercent, so zero is guarded in both.
        /// </summary>
        private int _pos;
        /// <summary>
        /// Baseline total target; ApplyTargetScores passes it to every item, so it must stay the
        /// unmodified sum even after targets change.
        /// </summary>
        private double _correctPercentile;
        /// <summary>
        /// Baseline total score; SnapshotBaseline copies it into _score, and ToStorageDictionary
        /// writes it unless current scores are requested.
        /// </summary>
        private double _scoreHint;
        private int _discFactor;
        private int _guessFactor;
        private int _overFactor;
        /// <summary>
        /// Adjustable target; starts equal to _correctPercentile and is replaced by each Apply
        /// call.
        /// </summary>
        private double _posPercentile;
        /// <summary>
        /// Adjustable score; starts equal to _scoreHint and is rebuilt from item scores whenever a
        /// target is applied.
        /// </summary>
        private double _score;
        /// <summary>
        /// Set only at the end of a constructor, so it is true only when construction finished
        /// without throwing.
        /// </summary>
        private bool _valid = false;
        private string _test = StringTable.GetString3();
        private string _mode = StringTable.GetString3();
        private string _notes = StringTable.GetString3();

        // ids of the items in order
        private List<string> _itemOrder = new List<string>();

        // map unique item id to a specific item
        private Dictionary<string, ItemResult> _items = new Dictionary<string, ItemResult>();

        /// <summary>
        /// Wrap Standard web exam results.
        /// </summary>
        /// <param name="exam"></param>
        public SessionResult(PracticeSession exam)
        {
            _test = exam.Title;
            _mode = exam.Mode;
            _datetime = exam.TimeLimit;
            _notes = exam.Category;
            _pos = exam.TotalCount;
            _items = new Dictionary<string, ItemResult>();
            // The list is shared with the session rather than copied, so adding or removing keys
            // on either side changes this result's item order.
            _itemOrder = exam.TopicKeys;

            foreach (string itemId in _itemOrder)
            {
                ExamRecord item = exam.TopicMap[itemId];
                // Recalculate runs before the totals are read, so sums use fresh item values
                // rather than stale ones.
                item.Recalculate();

                // accumulate test scores
                _scoreHint += item.TotalScore;
                _correct += item.TotalMarks;
                _correctPercentile += item.TotalTime;
                _guessFactor += item.CorrectCount;
                _overFactor += item.ScoredCount;
                _discFactor += item.QuestionTotal;

                // save each item
                _items[itemId] = new ItemResult(item);
            }

            // save total for item; needed later for modifications
            SnapshotBaseline();
            // Baseline is snapshotted before marking loaded, so CurrentScore and CurrentTarget
            // already match the totals when IsLoaded first reads true.
            _valid = true;
        }

        /// <summary>
        /// Build an object representing a test from a deserialized validated Json result.
        /// The Json result is expected to be vetted as already valid.
        /// </summary>
        /// <param name="deserializedExam">Validated deserialized test result</param>
        public SessionResult(Dictionary<string, object> deserializedExam)
        {
            // Expects a vetted dictionary: missing required keys throw KeyNotFoundException, and
            // Convert throws on non-numeric values.
            _test = deserializedExam[StringTable.KeyExamId()].ToString();
            if (deserializedExam.ContainsKey(StringTable.KeyExamMode()))
            {
                _mode = deserializedExam[StringTable.KeyExamMode()].ToString();
            }
            else
            {
                // Older stored results may lack a mode, so they fall back to the practice mode
                // name.
                _mode = ContentPackage.EXAM_MODES.Practice.ToString();
            }
            _datetime = Convert.ToInt32(deserializedExam[StringTable.KeyStartTime()]);
            _notes = deserializedExam[StringTable.KeyNotes()].ToString();

            _correct = Convert.ToInt32(deserializedExam[StringTable.KeyItemCount()]);
            _scoreHint = Convert.ToDouble(deserializedExam[StringTable.KeyTotalScore()]);
            _pos = Convert.ToInt32(deserializedExam[StringTable.KeyDuration()]);
            _correctPercentile = Convert.ToDouble(deserializedExam[StringTable.KeyTotalTarget()]);

            // factors
            _discFactor = Convert.ToInt32(deserializedExam[StringTable.KeySkipCount()]);
            _guessFactor = Convert.ToInt32(deserializedExam[StringTable.KeyHitCount()]);
            _overFactor = Convert.ToInt32(deserializedExam[StringTable.KeyMissCount()]);

            _items = new Dictionary<string, ItemResult>();
            // Items are re-read as nested dictionaries; order follows the dictionary's key
            // enumeration, not any saved order list.
            Dictionary<string, Dictionary<string, object>> items = PracticeSession.ReadValue<Dictionary<string, Dictionary<string, object>>>(deserializedExam, StringTable.KeyItems());

            _itemOrder = new List<string>();
            foreach (string itemId in items.Keys)
            {
                _itemOrder.Add(itemId);
                // A duplicate id cannot occur here because the source is itself a keyed
                // dictionary.
                _items[itemId] = new ItemResult(items[itemId]);
            }

            // Stored totals become the baseline, so a record saved with current scores reloads
            // with those as its new totals.
            SnapshotBaseline();
            _valid = true;
        }

        /// <summary>
        /// Copy the totals into the current values.
        /// </summary>
        public void SnapshotBaseline()
        {
            _score = _scoreHint;
            _posPercentile = _correctPercentile;
        }

        /// <summary>
        /// Fully reset a test result.
        /// </summary>
        public void CommitBaseline()
        {
            // Restores aggregate current values first, then each item, so aggregate and item
            // scores agree after a full reset.
            SnapshotBaseline();
            foreach (ItemResult item in _items.Values)
            {
                item.ResetScaled();
            }
        }

        /// <summary>
        /// Checks if this result is valid
        /// </summary>
        public bool IsLoaded
        {
            get { return _valid; }
        }

        /// <summary>
        /// Get the name of the test.
        /// </summary>
        public string ExamId
        {
            get { return _test; }
        }

        /// <summary>
        /// Get the name of the exam mode used for this exam.
        /// </summary>
        public string ExamMode
        {
            get { return _mode; }
        }

        /// <summary>
        /// Get the datetime which this exam was taken.
        /// </summary>
        public int StartTime
        {
            get { return _datetime; }
        }

        /// <summary>
        /// Get the notes for this exam.
        /// </summary>
        public string LearnerName
        {
            get { return _notes; }
        }

        /// <summary>
        /// Get the number of items.
        /// </summary>
        public int ItemCount
        {
            get { return _correct; }
        }

        /// <summary>
        /// Get the current score.
        /// </summary>
        public double CurrentScore
        {
            get { return _score; }
        }

        /// <summary>
        /// Get the total score (original actual score).
        /// </summary>
        public double TotalScore
        {
            get { return _scoreHint; }
        }

        /// <summary>
        /// Get the total target.
        /// </summary>
        public double TotalTarget
        {
            get { return _correctPercentile; }
        }

        /// <summary>
        /// Get the fixed amount of items on the test.
        /// </summary>
        public int DurationMinutes
        {
            get { return _pos; }
        }

        /// <summary>
        /// Get the adjustable target for test.
        /// </summary>
        public double CurrentTarget
        {
            get { return _posPercentile; }
        }

        /// <summary>
        /// Get the ids of the items in order.
        /// </summary>
        public List<string> ItemIds
        {
            get { return _itemOrder; }
        }

        /// <summary>
        /// Calculates the score per hour
        /// </summary>
        /// <returns></returns>
        public double ScorePerHour()
        {
            // Zero items would divide by zero, so an empty result reports a rate of zero.
            if (_correct == 0)
            {
                return 0;
            }

            // Scales score per item to sixty; e.g. score 30 over 120 items gives 60 * 30 / 120 =
            // 15.
            return ((double)60) * CurrentScore / _correct;
        }

        /// <summary>
        /// Calculates the target per hour
        /// </summary>
        /// <returns></returns>
        public double TargetPerHour()
        {
            if (_pos == 0)
            {
                return 0;
            }

            // Same scaling on target; e.g. target 50 over 25 fixed items gives 60 * 50 / 25 = 120.
            return ((double)60) * CurrentTarget / _pos;
        }

        /// <summary>
        /// Get the hit count of this exam.
        /// </summary>
        public int HitCount
        {
            get { return _guessFactor; }
        }

        /// <summary>
        /// Get the miss count of this exam.
        /// </summary>
        public int MissCount
        {
            get { return _overFactor; }
        }

        /// <summary>
        /// Get the skip count of this exam.
        /// </summary>
        public int SkipCount
        {
            get { return _discFactor; }
        }

        /// <summary>
        /// Get collection of items in the exam.
        /// </summary>
        public Dictionary<string, ItemResult> ItemResults
        {
            get { return _items; }
        }

        /// <summary>
        /// Calculates the percentage of the current score over the current target.
        /// </summary>
        /// <returns></returns>
        public double ScorePercent()
        {
            // No zero guard: a zero target yields Infinity or NaN under double arithmetic rather
            // than throwing.
            return (((double)100) * CurrentScore) / CurrentTarget;
        }

        /// <summary>
        /// Calculates percentage rounded as an integer
        /// </summary>
        /// <returns></returns>
        public int ScorePercentWhole()
        {
            // The cast truncates toward zero; e.g. 87.9 becomes 87.
            return (int)ScorePercent();
        }

        /// <summary>
        /// Gets the current score as an integer.
        /// </summary>
        /// <returns></returns>
        public int ScoreWhole()
        {
            return (int)CurrentScore;
        }

        /// <summary>
        /// Calculates the percentage of items over the fixed amount of items.
        /// </summary>
        /// <returns></returns>
        public double TargetPercent()
        {
            if (DurationMinutes == 0)
            {
                return 0;
            }

            // Double arithmetic keeps fractions; e.g. 100 * 7 / 9 = 77.78.
            return 100.0 * ItemCount / DurationMinutes;
        }

        /// <summary>
        /// Calculates the target percentage as an integer.
        /// </summary>
        /// <returns></returns>
        public int TargetPercentWhole()
        {
            return (int)TargetPercent();
        }

        /// <summary>
        /// Gets the current target rounded as an integer
        /// </summary>
        /// <returns></returns>
        public int TargetWhole()
        {
            return (int)CurrentTarget;
        }

        /// <summary>
        /// Builds the report text of the result.
        /// </summary>
        /// <returns>Report text to show in result list.</returns>
        public string BuildReportText()
        {
            // An empty item list selects a different header string.
            string resultsHeader = _itemOrder.Count == 0 ? StringTable.GetString3() : StringTable.GetString72();
            string titleFormat = StringTable.ReportTitleFormat();

            // Seconds are converted to file time first because DateTime.FromFileTime only accepts
            // that form.
            System.DateTime dtTime = System.DateTime.FromFileTime(StringHelpers.UnixSecondsToFileTime((long)_datetime));
            string displayTime = dtTime.ToLocalTime().ToString(StringTable.ReportDateFormat());

            // customize title
            titleFormat = string.Format(titleFormat, resultsHeader, _notes, string.Join(StringTable.ListSeparator(), _itemOrder),
                displayTime);

            // customize items
            string title = StringTable.ReportRowsStart();

            // calc sum of item percentiles
            Dictionary<string, ItemResult> items = _items;
            double totalPercentile = 0;
            // Maximum of the summed percentages: one hundred per item; e.g. 4 items gives 400.
            double itemHeight = _itemOrder.Count * 100;
            foreach (string itemId in _itemOrder)
            {
                // add percentage of pos to total
                ItemResult item = items[itemId];
                double pos = item.ScaledScore;
                int replays = item.AnsweredCount;
                title += StringTable.ReportRowStart() + itemId + StringTable.ReportCellSeparator() + pos.ToString() + StringTable.ReportCellSeparator() + replays.ToString() + StringTable.ReportRowEnd();

                // add the score of this result to total percent
                totalPercentile += (100 * pos) / item.ScaledTime;
            }

            // add total of the result
            string details = CurrentScore.ToString() + StringTable.GetString5() + CurrentTarget.ToString() + StringTable.ReportTotalSeparator() + totalPercentile.ToString() + StringTable.GetString5() + itemHeight.ToString() + StringTable.GetString164();
            string totalPos = FormatHelper.ToShortDuration(ItemCount.ToString() ?? StringTable.GetString3());
            title += StringTable.ReportTotalRowStart() + details + StringTable.ReportCellSeparator() + totalPos + StringTable.ReportRowEnd();

            // finish item
            title = StringTable.ReportTableStart() + title + StringTable.ReportTableEnd();

            // The assembled table replaces the placeholder inside the already formatted title, so
            // the title format must contain that placeholder.
            return titleFormat.Replace(StringTable.ReportPlaceholder(), title);
        }

        /// <summary>
        /// Serialize the result in dictionary format.
        /// </summary>
        public Dictionary<string, object> ToExportData()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            Dictionary<string, string> summary = new Dictionary<string, string>();
            summary[StringTable.KeySummaryScore()] = CurrentScore.ToString() + StringTable.GetString5() + CurrentTarget.ToString();
            summary[StringTable.KeyCount()] = FormatHelper.ToShortDuration(_correct.ToString() ?? StringTable.GetString3());
            summary[StringTable.KeyScorePerHour()] = ScorePerHour().ToString() ?? StringTable.GetString3();
            result[StringTable.KeySummary()] = summary;

            result[StringTable.KeyItemIds()] = _itemOrder;

            Dictionary<string, object> factors = new Dictionary<string, object>();
            List<double> pos = new List<double>();
            List<int> posPercentiles = new List<int>();
            List<int> replays = new List<int>();

            Dictionary<string, Dictionary<string, object>> items = new Dictionary<string, Dictionary<string, object>>();
            Dictionary<string, ItemResult> itemMap = _items;
            foreach (string itemId in _itemOrder)
            {
                // factor
                ItemResult item = itemMap[itemId];
                // The three factor lists are filled in item order, so index i in each list refers
                // to _itemOrder[i].
                pos.Add(item.ScaledScore);
                posPercentiles.Add(item.AnsweredCount);
                replays.Add(item.CorrectCount);

                // item
                Dictionary<string, AnswerStat> choices = item.GroupTotals;
                List<string> choiceIds = new List<string>();
                List<double> choicedPos = new List<double>();
                List<double> allTimes = new List<double>();
                List<int> choicedReplays = new List<int>();

                foreach (string choiceId in choices.Keys)
                {
                    // Assumes each answer array holds at least score, time and count in positions
                    // 0, 1 and 2.
                    double[] data = choices[choiceId].ToArray();
                    choiceIds.Add(choiceId);
                    choicedPos.Add(data[0]);
                    allTimes.Add(data[1]);
                    choicedReplays.Add(Convert.ToInt32(data[2]));
                }

                // Items with no answers are left out of the answer map, so readers must treat a
                // missing id as "no answers".
                if (choiceIds.Count > 0)
                {
                    Dictionary<string, object> itemData = new Dictionary<string, object>();
                    itemData[StringTable.KeyAnswerIds()] = choiceIds;
                    itemData[StringTable.GetString72()] = choicedPos;
                    itemData[StringTable.GetString90()] = allTimes;
                    itemData[StringTable.KeyAnswerCounts()] = choicedReplays;
                    items[itemId] = itemData;
                }

            }

            factors[StringTable.KeyScores()] = pos;
            factors[StringTable.KeyCount()] = posPercentiles;
            factors[StringTable.KeyHits()] = replays;
            result[StringTable.KeyFactors()] = factors;

            result[StringTable.KeyAnswers()] = items;

            // feedback
            result[StringTable.KeyReport()] = BuildReportText();

            return result;
        }

        /// <summary>
        /// Get ids of all the items that have answers as a list of strings.
        /// </summary>
        /// <returns>List of strings of items ids</returns>
        public List<string> GetAnsweredItemIds()
        {
            List<string> result = new List<string>();
            foreach (string itemId in _items.Keys)
            {
                // Iterates the map rather than _itemOrder, so the returned order is the
                // dictionary's, not the exam order.
                if (_items[itemId].GroupTotals.Count > 0)
                {
                    result.Add(itemId);
                }
            }

            return result;
        }

        /// <summary>
        /// A display string that shows the date of the test.
        /// </summary>
        /// <returns>String version of the date</returns>
        public string GetStartDateText()
        {
            // Date in seconds since 1/1/1970, converted into local time.
            System.DateTime dtTime = FormatHelper.FromUnixSeconds((long)_datetime);
            return dtTime.ToLocalTime().ToString(StringTable.StartDateFormat());
        }

        /// <summary>
        /// Serialize the result for storage, with either the current or the total scores.
        /// </summary>
        /// <param name="markPositive">Use the current scores instead of the totals</param>
        /// <returns></returns>
        public Dictionary<string, object> ToStorageDictionary(bool markPositive = false)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            // identity of test and exam
            result[StringTable.KeyExamId()] = _test;
            result[StringTable.KeyExamMode()] = _mode;
            result[StringTable.KeyStartTime()] = _datetime;
            result[StringTable.KeyNotes()] = _notes;

            result[StringTable.KeyItemCount()] = _correct;
            // When markPositive is true the adjusted values are written under the total keys, so
            // reloading treats them as the new baseline.
            result[StringTable.KeyTotalScore()] = markPositive ? _score : _scoreHint;
            result[StringTable.KeyDuration()] = _pos;
            result[StringTable.KeyTotalTarget()] = markPositive ? _posPercentile : _correctPercentile;

            // the counts of skips, hits and misses
            result[StringTable.KeySkipCount()] = _discFactor;
            result[StringTable.KeyHitCount()] = _guessFactor;
            result[StringTable.KeyMissCount()] = _overFactor;

            // the actual dictionary of all test items in this record
            Dictionary<string, Dictionary<string, object>> items = new Dictionary<string, Dictionary<string, object>>();
            foreach (string id in _items.Keys)
            {
                // Each item follows the same flag, keeping aggregate and item scores consistent in
                // storage.
                items[id] = _items[id].ToDictionary(markPositive);
            }

            result[StringTable.KeyItems()] = items;

            return result;
        }

        /// <summary>
        /// Sum a value of all the items.
        /// </summary>
        /// <param name="correct"></param>
        /// <returns></returns>
        public double SumItemValues(double correct)
        {
            // Sums each item's value at the given point; an empty result returns zero.
            double count = 0;

            foreach (ItemResult item in _items.Values)
            {
                count += item.GetDeduction(correct);
            }

            return count;
        }

        /// <summary>
        /// Update the aggregate score based on a target
        /// </summary>
        /// <param name="pCorr"></param>
        /// <param name="itemPossible"></param>
        public void ApplyTargetScores(int pCorr, double itemPossible)
        {
            _score = 0;
            foreach (ItemResult item in _items.Values)
            {
                // Every item receives the baseline total target, not the current one, so repeated
                // calls do not compound.
                item.ScaleTo(pCorr, _correctPercentile, itemPossible);
                _score += item.ScaledScore;
            }

            // The new target replaces the aggregate target as a whole, unlike ApplyUniformTarget
            // which scales it by item count.
            _posPercentile = pCorr;
        }

        /// <summary>
        /// Update the aggregate score based on the same target for each item
        /// </summary>
        /// <param name="pCorr"></param>
        /// <param name="correctPercent"></param>
        public void ApplyUniformTarget(int pCorr, double correctPercent)
        {
            _score = 0;
            foreach (ItemResult item in _items.Values)
            {
                item.ScaleToTime(pCorr, correctPercent);
                _score += item.ScaledScore;
            }

            // Each item carries the same target, so the aggregate is that target times the item
            // count; e.g. 10 across 5 items gives 50.
            _posPercentile = pCorr * _items.Count;
        }

        /// <summary>
        /// Show the score of each item.
        /// </summary>
        /// <returns></returns>
        public List<int> GetScoreList()
        {
            List<int> counts = new List<int>();
            foreach (string item in _itemOrder)
            {
                // Scores are truncated toward zero by the cast, so 7.9 lists as 7.
                counts.Add((int)_items[item].ScaledScore);
            }

            return counts;
        }

        /// <summary>
        /// Show the possible score of each item.
        /// </summary>
        /// <returns></returns>
        public List<int> GetTotalList()
        {
            List<int> pos = new List<int>();
            foreach (string item in _itemOrder)
            {
                pos.Add((int)_items[item].ScaledTime);
            }

            return pos;
        }

        /// <summary>
        /// Show how many answers each item has.
        /// </summary>
        /// <returns></returns>
        public List<int> GetCountList()
        {
            List<int> subsets = new List<int>();
            foreach (string item in _itemOrder)
            {
                subsets.Add(_items[item].AnsweredCount);
            }

            return subsets;
        }

        /// <summary>
        /// Show the score for each item.
        /// 
        /// List of Name : Score
        /// </summary>
        /// <returns></returns>
        public List<string> FormatScoreLines(string split = ":")
        {
            List<string> percents = new List<string>();
            foreach (string item in _itemOrder)
            {
                percents.Add(item + split + _items[item].ScaledScore.ToString());
            }

            return percents;
        }

        /// <summary>
        /// Show the possible score for each item.
        /// 
        /// List of Name : Total
        /// </summary>
        /// <returns></returns>
        public List<string> FormatRateLines(string split = ": ")
        {
            List<string> percents = new List<string>();
            foreach (string item in _itemOrder)
            {
                percents.Add(item + split + _items[item].ScaledTime.ToString());
            }

            return percents;
        }

        /// <summary>
        /// Show the score and the possible score for each item.
        /// </summary>
        /// <returns></returns>
        public List<string> GetScoreRatePairs()
        {
            List<string> percents = new List<string>();
            foreach (string item in _itemOrder)
            {
                percents.Add(_items[item].ScaledScore.ToString() + StringTable.GetString5() + _items[item].ScaledTime.ToString());
            }

            return percents;
        }

        /// <summary>
        /// Show the score and the possible score for each item.
        /// 
        /// List of Name : (Score, Total)
        /// </summary>
        /// <returns></returns>
        public List<string> FormatScoreRates(string split = ": ")
        {
            List<string> percents = new List<string>();
            foreach (string item in _itemOrder)
            {
                percents.Add(item + split + _items[item].ScaledScore.ToString() + StringTable.GetString5() + _items[item].ScaledTime.ToString());
            }

            return percents;
        }

        /// <summary>
        /// Returns the hit count of each item
        /// </summary>
        /// <returns></returns>
        public List<int> GetHitCounts()
        {
            List<int> replays = new List<int>();
            foreach (string itemId in _itemOrder)
            {
                replays.Add(_items[itemId].CorrectCount);
            }

            return replays;
        }

        /// <summary>
        /// Returns the hit and miss counts of each item
        /// </summary>
        /// <returns></returns>
        public List<string> GetHitSummaries()
        {
            List<string> summaries = new List<string>();
            foreach (string itemId in _itemOrder)
            {
                summaries.Add(_items[itemId].CorrectCount.ToString() + StringTable.GetString5() + _items[itemId].ScoredCount.ToString());
            }

            return summaries;
        }

        /// <summary>
        /// Returns the skip count of each item
        /// </summary>
        /// <returns></returns>
        public List<int> GetSkipCounts()
        {
            List<int> times = new List<int>();
            foreach (string itemId in _itemOrder)
            {
                times.Add(_items[itemId].QuestionTotal);
            }

            return times;
        }

        /// <summary>
        /// Returns the miss count of each item
        /// </summary>
        /// <returns></returns>
        public List<int> GetMissCounts()
        {
            List<int> attempts = new List<int>();
            foreach (string itemId in _itemOrder)
            {
                attempts.Add(_items[itemId].ScoredCount);
            }

            return attempts;
        }

        /// <summary>
        /// Returns the repeat count of each item
        /// </summary>
        /// <returns></returns>
        public List<int> GetRepeatCounts()
        {
            List<int> corrects = new List<int>();
            foreach (string itemId in _itemOrder)
            {
                corrects.Add(_items[itemId].TotalMarks);
            }

            return corrects;
        }

        /// <summary>
        /// Build a map of map that contains...
        /// item > choice > values
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, double[]>> GetAnswerStats()
        {
            Dictionary<string, Dictionary<string, double[]>> items = new Dictionary<string, Dictionary<string, double[]>>();
            foreach (string itemId in _itemOrder)
            {
                Dictionary<string, double[]> choices = new Dictionary<string, double[]>();
                foreach (string choiceId in _items[itemId].GroupTotals.Keys)
                {
                    choices[choiceId] = _items[itemId].GroupTotals[choiceId].ToArray();
                }

                items[itemId] = choices;
            }

            return items;
        }

        /// <summary>
        /// Get detailed information about the test and each item
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, object>> BuildSummaryMap()
        {
            Dictionary<string, Dictionary<string, object>> result = new Dictionary<string, Dictionary<string, object>>();

            int size = ItemIds.Count;
            for (int i = 0; i < size; i++)
            {
                ItemResult item = _items[ItemIds[i]];
                Dictionary<string, object> m = new Dictionary<string, object>();
                m[StringTable.KeyName()] = ItemIds[i];
                m[StringTable.KeyScore()] = item.ScaledScore;
                // A zero item total gives NaN or Infinity rather than throwing.
                m[StringTable.KeyRate()] = (item.ScaledScore / item.ScaledTime);
                m[StringTable.KeyPercent()] = (((double)100) * (item.ScaledScore / item.ScaledTime));
                m[StringTable.KeyResponses()] = item.AnsweredCount;

                // Keyed by the item's own id, which may differ from the order list id used for the
                // name field.
                result[item.SubjectName] = m;
            }

            Dictionary<string, object> test = new Dictionary<string, object>();
            test.Add(StringTable.KeyName(), StringTable.TotalLabel());
            test.Add(StringTable.KeyScore(), _scoreHint);
            test.Add(StringTable.KeyRate(), (CurrentScore / CurrentTarget));
            // Scaled by item count to match the per-item percentage sums used in the report; e.g.
            // 3 items at a ratio of 0.5 gives 150.
            test.Add(StringTable.KeyPercent(), (size * 100 * CurrentScore / CurrentTarget));
            test.Add(StringTable.KeyResponses(), ItemCount);
            result.Add(StringTable.TotalLabel(), test);
            return result;
        }

        /// <summary>
        /// Gets a list of items that have answers, one line per item.
        /// </summary>
        public List<string> BuildAnswerSummaries()
        {
            List<string> result = new List<string>();
            foreach (string itemId in _itemOrder)
            {
                if (!_items.ContainsKey(itemId))
                {
                    continue;
                }

                ItemResult item = _items[itemId];
                // Items without answers, or whose first answer key is empty, produce no line.
                if (item.GroupTotals.Count == 0 || string.IsNullOrEmpty(item.GroupTotals.Keys.ToList()[0]))
                {
                    continue;
                }

                string entry = itemId + StringTable.AnswerLineStart();
                foreach (string choiceId in item.GroupTotals.Keys)
                {
                    AnswerStat choice = item.GroupTotals[choiceId];
                    entry += string.Format(StringTable.AnswerLineFormat(),
                            choiceId,
                            choice.Score, choice.Time);
                }

                // Trim drops the whitespace the line format leaves at either end.
                result.Add(entry.Trim());
            }

            return result;
        }

        /// <summary>
        /// Check for "extra information"
        /// </summary>
        /// <returns></returns>
        public bool HasFirstItemChoices()
        {
            // These first-item checks index position zero, so an empty item order throws.
            return _items[_itemOrder[0]].Questions.Count > 0;
        }

        /// <summary>
        /// Is the first item flagged
        /// </summary>
        /// <returns></returns>
        public bool FirstItemFlagged()
        {
            return _items[_itemOrder[0]].IsFlat;
        }

        /// <summary>
        /// Is the first item marked
        /// </summary>
        /// <returns></returns>
        public bool FirstItemMarked()
        {
            return _items[_itemOrder[0]].IsNested;
        }

        /// <summary>
        /// Rebuild a practice session from this result.
        /// </summary>
        public PracticeSession ToSessionData()
        {
            ContentPackage exam;
            exam = ExamCatalog.GetShared().FindSection(ExamId);
            if (exam == null)
            {
                // An unknown exam id falls back to the first section so the rebuild can still
                // proceed.
                exam = ExamCatalog.GetShared().FirstSection();
            }

            ExamSection instructions = exam.ObjectiveBank;
            // A marked first item switches every rebuilt record to the theory bank.
            if (FirstItemMarked())
            {
                instructions = exam.TheoryBank;
            }

            List<ExamRecord> items = new List<ExamRecord>();
            foreach (string itemId in _itemOrder)
            {
                items.Add(_items[itemId].ToExamRecord(instructions));
            }

            int maxTime = ItemCount;
            PracticeSession result = new PracticeSession(items, DurationMinutes, _mode, exam.ContentName, maxTime);
            // The rebuilt session takes the current user's name, not the stored notes.
            result.Category = UserRepository.GetCurrentUser().Name;

            return result;
        }
    }
}
