/*
 * Builds and holds an ordered list of Question objects for one subject, either by selecting
 * question elements from a QuizSet's XML or by rebuilding them from saved dictionaries, and tracks
 * a current position in that list. Load chooses a flat or nested strategy from the set. The flat
 * strategy filters by chosen topics and then takes questions in document order, in an index order,
 * or level by level; the nested strategy walks groups recursively. Submit, Finish and SetAnswer
 * change per-question counters, but the aggregate getters only change when Recalculate runs. The
 * save methods and the state constructor, Restore and TryRestore use the same keys, so a record
 * can be saved and later rebuilt or reapplied by position.
 */
using App;
using App.Controls;
using Admissions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace App.Navigation
{
    class ExamRecord
    {
        public const string Subject = "subject";
        public const string Season = "season";
        public const string TotalQuestionCount = "totalque";
        public const string TotalGroupCount = "totalgrp";
        public const string TotalSubQuestionCount = "totalsubque";
        public const string QuestionNodes = "qnodes";
        public const string Score = "score";
        public const string Mark = "mark";
        public const string Count = "count";
        public const string Time = "time";
        public const string QuestionResult = "queresult";
        public const string DifficultyLevel = "difficultylevel";
        private List<Question> questions;
        public string FullKey;
        public string SubjectName;
        public string Notes;
        private int answeredCount;
        private int correctCount;
        private int unansweredCount;
        private int scoredCount;
        private double totalScore;
        private double totalTime;
        private int totalMarks;
        private bool finished;
        private int currentIndex;

        /// <summary>
        /// Set only when loading selects no questions; the record built from saved state or from a
        /// list never sets it.
        /// </summary>
        public bool IsEmpty;

        public List<Question> Questions
        {
            get { return questions; }
        }

        public bool IsFlat
        {
            get { return flat; }
        }

        public bool IsNested
        {
            get { return !flat; }
        }

        /// <summary>
        /// Setting a value past the last index is silently ignored. With an empty list every
        /// non-negative value is ignored, because QuestionTotal - 1 is -1.
        /// </summary>
        public int CurrentIndex
        {
            get { return currentIndex; }
            set
            {
                if (value > QuestionTotal - 1)
                    return;
                currentIndex = value;
            }
        }

        public Question CurrentQuestion
        {
            get { return questions[currentIndex]; }
        }

        public bool HasQuestions()
        {
            return !IsEmpty;
        }

        public int QuestionTotal
        {
            get { return questions.Count; }
        }

        /// <summary>
        /// Also true for an empty list, since 0 &gt;= -1.
        /// </summary>
        public bool IsLast
        {
            get { return currentIndex >= questions.Count - 1; }
        }

        public bool IsFirst
        {
            get { return currentIndex == 0; }
        }

        public bool IsFinished
        {
            get { return finished; }
        }

        public int AnsweredCount
        {
            get { return answeredCount; }
        }

        public double TotalScore
        {
            get { return totalScore; }
        }

        public double TotalTime
        {
            get { return totalTime; }
        }

        public int CorrectCount
        {
            get { return correctCount; }
        }

        public int ScoredCount
        {
            get { return scoredCount; }
        }

        public int TotalMarks
        {
            get { return totalMarks; }
        }

        public string DisplayName = StringTable.GetString3();
        /// <summary>
        /// Starts as true and is overwritten by Load from set.OwnerCheckPrimary(), or taken from
        /// saved state or the constructor argument.
        /// </summary>
        bool flat = true;

        /// <summary>
        /// Loads from the set's merged document; the other constructor takes an already chosen
        /// element instead.
        /// </summary>
        public ExamRecord(QuizSet set, bool shuffle = false, bool prepare = true, bool takeAll = false, bool detailed = false)
        {
            Load(set, set.BuildMergedDocument(), shuffle, prepare, takeAll, detailed);
        }

        public ExamRecord(QuizSet set, XElement node, bool shuffle = false, bool prepare = true, bool takeAll = false, bool detailed = false)
        {
            Load(set, node, shuffle, prepare, takeAll, detailed);
        }

        /// <summary>
        /// Reads the subject and display names, which also form FullKey, then fills questions with
        /// either the nested walk or one of three flat selections. The flat selection depends on
        /// shuffle and set.IsRandomMode().
        /// </summary>
        public void Load(QuizSet set, XElement node, bool shuffle = false, bool prepare = true, bool takeAll = false, bool detailed = false)
        {
            SubjectName = node.Element(XName.Get(StringTable.umv())).Value;
            DisplayName = node.Element(XName.Get(StringTable.umw())).Value;

            flat = set.OwnerCheckPrimary();

            questions = new List<Question>();
            FullKey = StringHelpers.CombinePaths(new string[] { SubjectName, DisplayName });

            if (!flat)
                LoadNested(set, node, takeAll, detailed);
            else
            {
                // Number of difficulty levels, used only by the level-by-level branch below.
                int levelCount = Convert.ToInt32(node.Element(XName.Get(StringTable.suj())).Value);
                IEnumerable<XElement> nodes = node.Elements(XName.Get(StringTable.wpf()));
                List<string> topics = set.GetChosenTopics();
                // When topic selection is complete the topic list is cleared, so no topic filter
                // is applied.
                if (set.IsTopicSelectionComplete())
                    topics = new List<string>();
                if (topics != null && topics.Count > 0)
                {
                    XName tagName = XName.Get(StringTable.umr());
                    nodes = nodes.Where(item => topics.Contains(item.Element(tagName).Value));
                }
                // Unless takeAll is set, at most ActiveCount questions are taken; for example
                // ActiveCount 10 with 6 matching nodes gives a limit of 6.
                int limit = takeAll ? nodes.Count() : Math.Min(set.ActiveCount(), nodes.Count());
                if (limit == 0)
                    IsEmpty = true;
                else
                {
                    questions = new List<Question>();
                    string searchPath = set.BuildSearchPath();
                    // Neither shuffling nor random mode: take the first limit nodes in document
                    // order.
                    if (!shuffle && !set.IsRandomMode())
                    {
                        int added = 0;
                        foreach (XElement item in nodes)
                        {
                            questions.Add(new Question(item, flat, prepare, searchPath, StringTable.GetString3(), detailed, null));
                            added++;
                            if (added == limit)
                                break;
                        }
                    }
                    else if (set.IsRandomMode())
                    {
                        // Indices come from EnumerableExtensions.Range with the last index and 0,
                        // and are shuffled only when shuffle is set. Each index is looked up again
                        // in the filtered sequence, so the filter reruns for every element picked.
                        int[] order = EnumerableExtensions.Range(nodes.Count() - 1, 0).ToArray();
                        if (shuffle)
                            order = EnumerableExtensions.Shuffle(order, 0).ToArray();

                        int added = 0;
                        foreach (int index in order)
                        {
                            XElement item = nodes.ElementAt(index);
                            questions.Add(new Question(item, flat, prepare, searchPath, StringTable.GetString3(), detailed, null));
                            added++;
                            if (added == limit)
                                break;
                        }
                    }
                    else
                    {
                        // Shuffle requested outside random mode: the levels 1..levelCount are
                        // shuffled, and whole levels are taken in that order. For example, with
                        // limit 4 and level order 3,1,2, every level-3 node comes first, then
                        // level-1 nodes until four are taken. A node whose level attribute matches
                        // no listed level is never picked.
                        int[] levels = EnumerableExtensions.Shuffle(EnumerableExtensions.Range(levelCount, 1), 0).ToArray();
                        int added = 0;
                        XName levelName = XName.Get(StringTable.sup());
                        foreach (int level in levels)
                        {
                            string levelText = level.ToString();
                            foreach (XElement item in nodes.Where(candidate => candidate.Attribute(levelName).Value.Trim().Equals(levelText)))
                            {
                                questions.Add(new Question(item, flat, prepare, searchPath, StringTable.GetString3(), detailed, null));
                                added++;
                                if (added == limit)
                                    break;
                            }
                            // Breaks the outer loop as well once the limit is reached inside a
                            // level.
                            if (added == limit)
                                break;
                        }
                    }


                }
            }
            
        }

        /// <summary>
        /// Walks every child of each group element with an empty path prefix. The limit comes from
        /// the node, not from the set. Unlike the flat branch, the chosen topics are passed on
        /// without the IsTopicSelectionComplete check.
        /// </summary>
        void LoadNested(QuizSet set, XElement node, bool takeAll = true, bool detailed = false)
        {
            List<string> topics = set.GetChosenTopics();
            string searchPath = set.BuildSearchPath();
            int limit = Convert.ToInt32(node.Element(XName.Get(StringTable.wrd())).Value);

            foreach (XElement group in node.Elements(XName.Get(StringTable.wpe())))
            {
                IEnumerable<XElement> children = group.Elements();
                foreach (var child in children)
                    AddQuestionNode(child, topics, StringTable.GetString3(), searchPath, limit, takeAll, detailed);
            }

            // Questions may be empty here even if group elements exist, for instance when no
            // question matches the topics.
            if (questions.Count == 0)
            {
                IsEmpty = true;
                return;
            }
        }

        /// <summary>
        /// Recursive: each level appends its own attribute value to the path, separated only after
        /// the first segment. A question element ends the recursion and is added if it passes the
        /// topic filter and the limit. Any other element recurses into its non-empty children.
        /// Questions are built here without preparation, and a Question is constructed even when
        /// the limit then stops it being added.
        /// </summary>
        void AddQuestionNode(XElement node, List<string> topics, string prefix, string searchPath, int limit, bool takeAll = true, bool detailed = false)
        {
            XElement current = node;
            string path = prefix + (prefix.Length > 0 ? StringTable.GetString5() : StringTable.GetString3()) + current.Attribute(XName.Get(StringTable.wpg())).Value;
            if (current.Name.ToString().Equals(StringTable.wpf()))
            {
                if (topics == null || topics.Count == 0 || topics.Contains(current.Element(XName.Get(StringTable.umr())).Value))
                {
                    Question question = new Question(current, flat, false, searchPath, path, detailed, null);
                    if (takeAll || questions.Count < limit)
                        questions.Add(question);
                }
            }
            else
                foreach (XElement child in node.Elements())
                    if (child != null && !child.IsEmpty)
                        AddQuestionNode(child, topics, path, searchPath, limit, takeAll, detailed);
        }

        /// <summary>
        /// Rebuilds a record from a dictionary written by ToDictionary. DisplayName is not read
        /// here, so it keeps its initial value.
        /// </summary>
        public ExamRecord(Dictionary<string, object> state)
        {
            SubjectName = state[StringTable.stx()].ToString();
            FullKey = state[StringTable.twr()].ToString();
            // The index is restored as stored, without the range check of the CurrentIndex setter.
            currentIndex = Convert.ToInt32(state[StringTable.wre()]);
            flat = (bool)state[StringTable.vxn()];


            List<Dictionary<string, object>> items = PracticeSession.ReadList<Dictionary<string, object>>(state, StringTable.wrf());
            List<Question> result = new List<Question>();
            foreach (Dictionary<string, object> item in items)
            {
                Question question = new Question(item, flat);
                result.Add(question);
            }
            questions = result;
        }

        public ExamRecord(string name, bool isFlat, List<Question> items)
        {
            SubjectName = name;
            FullKey = name;
            flat = isFlat;
            questions = items;
        }

        /// <summary>
        /// A negative index, the default, targets the current question; the same convention holds
        /// for Finish and SetAnswer.
        /// </summary>
        public void Submit(int index = -1)
        {
            index = index >= 0 ? index : currentIndex;
            questions[index].IncrementReviews();
        }

        /// <summary>
        /// Marks the whole record finished after counting an attempt on one question.
        /// </summary>
        public void Finish(int index = -1)
        {
            index = index >= 0 ? index : currentIndex;
            questions[index].IncrementAttempts();
            finished = true;
        }

        /// <summary>
        /// The answer number is stored on the question as its string form.
        /// </summary>
        public void SetAnswer(int index = -1, int answer = 0)
        {
            index = index >= 0 ? index : currentIndex;
            questions[index].SetAnswer(answer.ToString());
        }

        /// <summary>
        /// Recomputes every aggregate from scratch by walking all questions, so the getters are
        /// stale after answers change until this runs.
        /// </summary>
        public void Recalculate()
        {
            double scoreSum = 0;
            double timeSum = 0;
            answeredCount = 0;
            totalMarks = 0;
            scoredCount = 0;
            correctCount = 0;
            unansweredCount = 0;
            foreach (Question question in questions)
            {
                // correctCount and unansweredCount are complements: together they always equal the
                // question count.
                correctCount += (question.HasAnswer() ? 1 : 0);
                unansweredCount += (question.HasAnswer() ? 0 : 1);
                double score = question.GetScore();
                scoreSum += score;
                // Question.Weight is summed as the total time.
                timeSum += question.Weight;
                if (score > 0)
                    scoredCount++;
                // totalMarks sums the review counts that Submit increments, and answeredCount
                // counts questions with at least one attempt recorded by Finish.
                totalMarks += question.GetReviews();
                answeredCount += question.GetAttempts() > 0 ? 1 : 0;
            }
            totalScore = scoreSum;
            totalTime = timeSum;
        }

        public void Refresh()
        {
            Recalculate();
        }

        /// <summary>
        /// Groups questions by Comment into arrays of score sum, weight sum and question count,
        /// skipping empty comments. The list is sorted by score descending, then weight ascending.
        /// For example, A [5,2,2] and B [5,1,1] tie on score, so B sorts before A. The sorted list
        /// is then turned back into a dictionary.
        /// </summary>
        public Dictionary<string, double[]> GetGroupTotals()
        {
            Dictionary<string, double[]> totals = new Dictionary<string, double[]>();
            foreach (Question question in questions)
            {
                string comment = question.Comment;
                if (comment.Length > 0)
                {
                    if (totals.ContainsKey(comment))
                    {
                        totals[comment][0] += question.GetScore();
                        totals[comment][1] += question.Weight;
                        totals[comment][2]++;
                    }
                    else
                    {
                        totals[comment] = new double[] { question.GetScore(), question.Weight, 1 };
                    }
                }
            }
            List<KeyValuePair<string, double[]>> entries = totals.ToList();
            entries.Sort((x, y) =>
            {
                if (!x.Value[0].Equals(y.Value[0]))
                    return -1 * x.Value[0].CompareTo(y.Value[0]);
                return x.Value[1].CompareTo(y.Value[1]);
            });
            // The empty-key check below can only match if an empty comment had been kept above.
            totals = entries.ToDictionary(x => x.Key, x => x.Value);
            if (totals.Count == 1 && string.IsNullOrEmpty(totals.ElementAt(0).Key))
                totals = new Dictionary<string, double[]>();
            return totals;
        }

        /// <summary>
        /// Full save of the record, readable by the dictionary constructor; full is passed through
        /// to each question.
        /// </summary>
        public Dictionary<string, object> ToDictionary(bool full = false)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            foreach (Question question in questions)
                items.Add(question.ToDictionary(full));

            result[StringTable.wrf()] = items;
            result[StringTable.vxn()] = flat;
            result[StringTable.stx()] = SubjectName;
            result[StringTable.twr()] = FullKey;
            result[StringTable.wre()] = currentIndex;
            result[StringTable.umw()] = DisplayName;
            return result;
        }

        /// <summary>
        /// Writes the same keys as ToDictionary except the flat flag, with each question's state
        /// dictionary, for Restore and TryRestore.
        /// </summary>
        public Dictionary<string, object> ToSnapshot()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            foreach (Question question in questions)
                items.Add(question.ToStateDictionary());

            result[StringTable.wrf()] = items;
            result[StringTable.stx()] = SubjectName;
            result[StringTable.twr()] = FullKey;
            result[StringTable.umw()] = DisplayName;
            result[StringTable.wre()] = currentIndex;
            return result;
        }

        /// <summary>
        /// Applies saved state to the questions already loaded, matched by position. The saved list
        /// must not be longer than the current question list.
        /// </summary>
        public void Restore(Dictionary<string, object> state)
        {
            SubjectName = state[StringTable.stx()].ToString();
            FullKey = state[StringTable.twr()].ToString();
            DisplayName = state[StringTable.umw()].ToString();
            currentIndex = Convert.ToInt32(state[StringTable.wre()]);
            List<Dictionary<string, object>> items = PracticeSession.ReadList<Dictionary<string, object>>(state, StringTable.wrf());

            int index = 0;
            foreach (Dictionary<string, object> item in items)
            {
                questions[index].RestoreState(item, false);
                index++;
            }
        }

        /// <summary>
        /// Only applies state whose FullKey and SubjectName match this record. currentIndex is set
        /// before the questions are checked, so it stays changed even when a later question rejects
        /// its state and false is returned.
        /// </summary>
        public bool TryRestore(Dictionary<string, object> state)
        {
            if (!FullKey.Equals(state[StringTable.twr()].ToString()) || !SubjectName.Equals(state[StringTable.stx()].ToString()))
                return false;
            currentIndex = Convert.ToInt32(state[StringTable.wre()]);
            List<Dictionary<string, object>> items = PracticeSession.ReadList<Dictionary<string, object>>(state, StringTable.wrf());

            int index = 0;
            foreach (Dictionary<string, object> item in items)
            {
                if (!questions[index].TryRestoreState(item))
                    return false;
                index++;
            }
            return true;
        }

        /// <summary>
        /// Holds only the per-question result list, with no names or index.
        /// </summary>
        public Dictionary<string, object> ExportAnswers(bool full)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            foreach (Question question in questions)
                items.Add(question.ToResultDictionary(full));

            result[StringTable.wrf()] = items;
            return result;
        }

        public ItemResult CreateWriter()
        {
            return new ItemResult(this);
        }

        /// <summary>
        /// Scores every question against the same answer and keeps those at or above minimum,
        /// highest score first. Equal scores have no guaranteed order.
        /// </summary>
        public List<KeyValuePair<Question, double>> GetScoredQuestions(string answer, double minimum = 0)
        {
            List<KeyValuePair<Question, double>> result = new List<KeyValuePair<Question, double>>();
            foreach (Question question in questions)
            {
                double score = question.ScoreAnswer(answer, true);
                if (score >= minimum)
                    result.Add(new KeyValuePair<Question, double>(question, score));
            }
            result.Sort((x, y) =>
            {
                return -1 * x.Value.CompareTo(y.Value);
            });
            return result;
        }

        /// <summary>
        /// Both paths are normalized and compared ignoring case; the first match wins, and null
        /// means no match.
        /// </summary>
        public Question FindQuestion(string path)
        {
            foreach (Question question in questions)
            {
                if (Normalize(path).Equals(Normalize(question.Path), StringComparison.OrdinalIgnoreCase))
                    return question;
            }
            return null;
        }

        /// <summary>
        /// Maps two separator strings to one common string and replaces a third string, so paths
        /// written with different separators compare equal.
        /// </summary>
        public static string Normalize(string path)
        {
            return path.Replace(StringTable.GetString5(), StringTable.GetString180()).Replace(StringTable.GetString59(), StringTable.GetString180()).Replace(StringTable.GetString49(), StringTable.GetString3());
        }

        public Dictionary<int, Dictionary<string, object>> GetStatsByKey()
        {
            Dictionary<int, Dictionary<string, object>> result = new Dictionary<int, Dictionary<string, object>>();
            foreach (Question question in questions)
            {
                int marks = question.GetMarks();
                if (!result.ContainsKey(marks))
                {
                    Dictionary<string, object> initial = new Dictionary<string, object>();
                    initial[StringTable.umu()] = 0;
                    initial[StringTable.utj()] = 0;
                    initial[StringTable.vac()] = 0;
                    initial[StringTable.umq()] = 0;
                    result[marks] = initial;
                }

                Dictionary<string, object> stats = result[marks];
                stats[StringTable.umu()] = Convert.ToDouble(stats[StringTable.umu()]) + question.GetScore();
                stats[StringTable.utj()] = Convert.ToDouble(stats[StringTable.utj()]) + question.Weight;
                stats[StringTable.vac()] = Convert.ToDouble(stats[StringTable.vac()]) + 1;
                stats[StringTable.umq()] = Convert.ToDouble(stats[StringTable.umq()]) + question.GetReviews();
            }
            return result;
        }

        public List<Dictionary<string, object>> ToDictionaries()
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            foreach (Question question in questions)
            {
                result.Add(question.ToFullDictionary());
            }
            return result;
        }
    }
}
