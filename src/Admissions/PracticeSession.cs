/*
 * Runs a quiz or exam over several subject records and publishes challenge and welcome push
 * notifications. PracticeSession keeps an ordered key list (topicKeys) and a key-to-record map
 * (topics), and currentKey picks the record that navigation, labels and share text work on.
 * Sessions are built from quiz sets, from records or from a saved state dictionary. ExportState,
 * ExportSummary, ImportSummary and TryResume move state through dictionaries keyed by StringTable
 * keys. The restoring methods match saved entries to records by position, so the saved topic order
 * must match topicKeys.
 */
using App;
using App.Controls;
using App.Navigation;
using System;
using System.Collections.Generic;
using Question = App.Navigation.Question;

namespace Admissions
{
    /// <summary>
    /// Message templates plus one publisher; the {n} slots in the templates are string.Format
    /// indexes that callers must supply in order.
    /// </summary>
    internal class ScoreNotifications
    {
        public const string NewPracticeBestScoreTitle = "New Exam Practice Best Score";
        /// <summary>
        /// Needs three format arguments, filling slots {0} to {2}.
        /// </summary>
        public const string BestScoreMessage = "You just got a new best score under {0}:\nNew Score: {1}\nTime Spent: {2}.\nKeep up the hard work. 🏆";
        public const string MillionaireHighPrizeTitle = "Millionaire Game High Prize";
        /// <summary>
        /// Needs five format arguments, filling slots {0} to {4}.
        /// </summary>
        public const string HighPrizeMessage = "Congratulations! You just got a new high prize in {0} {1}.\nSubject: {2}\nNew Prize: {3}\nGame Time: {4}.\nLet's celebrate! 🥂";
        public const string MapGameBestScoreTitle = "Map Game Best Score";
        public const string MapGameBestScoreMessage = "Congratulations! You just got a new best score in {0} {1}.\nGame Location: {2}\nNew Score: {3}\nGame Time: {4}.\nGood job! 👍";
        public const string FameGameHighPrizeTitle = "Fame Game High Prize";
        public const string HighScoreMessage = "Congratulations! You just got a new high score in {0}.\nNew Score: {1}.\nLet's celebrate! 🥂";
        public const string WelcomeTitle = "Welcome Onboard! 👋";
        /// <summary>
        /// The square-bracket tokens are not string.Format slots, so formatting this text leaves
        /// them as they are.
        /// </summary>
        public const string WelcomeMessage = "🚀 Welcome to an exhilarating learning journey on this platform! Prepare to witness the birth of your inner genius as we embark on an educational adventure with [ProductName] [ProductVersion]:\n\n📚 Rigorous Practice: Immerse yourself in relentless practice with authentic [ExamName] questions.\n\n📘 Curriculum-Based Materials: Access comprehensive study materials including videos offline, meticulously designed to align with the curriculum.\n\n🧠 Interactive Learning: Engage in interactive, topic-based exercises that make learning a breeze.\n\n🤖 AI Tutor: Meet our AI Tutor powered by ChatGPT, your intelligent companion on this quest.\n\n✏\uFE0F Science Note: Write out math expressions, variables, or scientific formulas naturally using a stylus or touch. Watch as our offline AI-powered tool solves both simple and complex problems, displaying the solution right next to your handwritten work in a beautifully human-like script. You can also plot graphs and even see them come to life with animations!\n\n🎮 Educational Games: Brace yourself for mind-blowing educational games that will spark your curiosity.\n\n🏆 Weekly Competitions: Join our weekly competitions for a chance to win amazing prizes and showcase your skills.\n\n📖 Educational Resources: Dive into a treasure trove of resources, including dictionaries and literary books.\n\n🌟 And that's just the beginning! There's so much more in store for you...\n\n🚀 So, fasten your seatbelt, don your thinking cap, and together, we will conquer [ExamName] [ProductVersion]! Get ready to unleash your full potential! 💪🌟";
        public const string TurnToShineTitle = "It's Your Turn To Shine!";
        /// <summary>
        /// Has no brace slots, only a square-bracket token, so it can be used without formatting.
        /// </summary>
        public const string WinnersAnnouncementMessage = "🎉 A brand-new season, and once again our users have proven that greatness lives here! The 2025 JAMB UTME and UTME Challenge brought unforgettable moments of brilliance, resilience, and record-breaking achievements. Let’s celebrate our champions! \n\n🎖 Best Score in JAMB UTME Category\n1. 🌟 Eze Kelechi Daniel, with a phenomenal UTME score of 375 — the highest score nationwide in the 2025 JAMB UTME! His outstanding brilliance secured him a scholarship prize of NGN 100,000. Congratulations, Kelechi!\n\n2. ✨ Lawal Ibrahim Adewale (373) and Oyelade Grace Temitope (373) — these exceptional achievers matched stride-for-stride to earn their place among the nation’s very best, each rewarded with NGN 100,000 scholarships.\n\n3. 🏆 Nwosu Peter Obinna, with an incredible score of 372, claimed his spot as one of the top UTME scorers nationwide, also receiving NGN 100,000.\n\n🥉 UTME Challenge Winners Category\nThe UTME Challenge added an extra spark of competition, combining brilliance in JAMB with our Challenge performance scores. These warriors emerged victorious:\n 1. Obi Chiamaka Paul: JAMB Score - 369, UTME Challenge Score - 380\n 2. Brown Michael Tamuno: JAMB Score - 364, UTME Challenge Score - 376\n 3. Sani Yusuf: JAMB Score - 366, UTME Challenge Score - 376\n 4. Adeyemi Oluwaseun Isaac: JAMB Score - 362, UTME Challenge Score - 387\n 5. Ogun Femi Babatunde: JAMB Score - 371, UTME Challenge Score - 347\n\nEach of these champions walked away with a scholarship prize of NGN 100,000! 🎓💰 Their victories remind us that consistency, preparation, and courage always pay off.\n\nNow, it’s your turn! The [ProductVersion] UTME Challenge is just around the corner! 📆 Start preparing today, sharpen your skills, and get ready to rise. Your private practice predicts your public performance — and your own success story could be next! ☀🚀\n";
        public const string WelcomeGuideMessageOne = "🚀 Welcome to an exhilarating learning journey on this platform! Prepare to witness the birth of your inner genius as we embark on an educational adventure with [ProductName] [ProductVersion]:\n\n📚 Rigorous Practice: Immerse yourself in relentless practice with authentic [ExamName] questions.\n\n📘 Curriculum-Based Materials: Access comprehensive study materials including videos offline, meticulously designed to align with the curriculum.\n\n🧠 Interactive Learning: Engage in interactive, topic-based exercises that make learning a breeze.\n\n🤖 AI Tutor: Meet our AI Tutor powered by ChatGPT, your intelligent companion on this quest.\n\n✏\uFE0F Science Note: Write out math expressions, variables, or scientific formulas naturally using a stylus or touch. Watch as our offline AI-powered tool solves both simple and complex problems, displaying the solution right next to your handwritten work in a beautifully human-like script. You can also plot graphs and even see them come to life with animations!\n\n🎮 Educational Games: Brace yourself for mind-blowing educational games that will spark your curiosity.\n\n🏆 Weekly Competitions: Join our weekly competitions for a chance to win amazing prizes and showcase your skills.\n\n📖 Educational Resources: Dive into a treasure trove of resources, including dictionaries and literary books.\n\n🌟 And that's just the beginning! There's so much more in store for you...\n\n🚀 So, fasten your seatbelt, don your thinking cap, and together, we will conquer [ExamName] [ProductVersion]! Get ready to unleash your full potential! 💪🌟";
        public const string WelcomeGuideMessageTwo = "🚀 Welcome to an exhilarating learning journey on this platform! Prepare to witness the birth of your inner genius as we embark on an educational adventure with [ProductName] [ProductVersion]:\n\n📚 Rigorous Practice: Immerse yourself in relentless practice with authentic [ExamName] questions.\n\n📘 Curriculum-Based Materials: Access comprehensive study materials including videos offline, meticulously designed to align with the curriculum.\n\n🧠 Interactive Learning: Engage in interactive, topic-based exercises that make learning a breeze.\n\n🤖 AI Tutor: Meet our AI Tutor powered by ChatGPT, your intelligent companion on this quest.\n\n✏\uFE0F Science Note: Write out math expressions, variables, or scientific formulas naturally using a stylus or touch. Watch as our offline AI-powered tool solves both simple and complex problems, displaying the solution right next to your handwritten work in a beautifully human-like script. You can also plot graphs and even see them come to life with animations!\n\n🎮 Educational Games: Brace yourself for mind-blowing educational games that will spark your curiosity.\n\n🏆 Weekly Competitions: Join our weekly competitions for a chance to win amazing prizes and showcase your skills.\n\n📖 Educational Resources: Dive into a treasure trove of resources, including dictionaries and literary books.\n\n🌟 And that's just the beginning! There's so much more in store for you...\n\n🚀 So, fasten your seatbelt, don your thinking cap, and together, we will conquer [ExamName] [ProductVersion]! Get ready to unleash your full potential! 💪🌟";
        /// <summary>
        /// Slot {1} appears twice, so one argument is printed in two places; four arguments are
        /// needed in total.
        /// </summary>
        public const string HighScoreCelebrationMessage = "🚀 Whoa, Nailed it {0}! 🌟\n\nGuess what? You're now the proud owner of a shiny new high score ({1}) in {2}! 📚 Your score of {1} is absolutely dazzling, and you did it all in {3}! 🕒 High-five to you!\n\nKeep riding this wave of awesomeness and let the good times of learning roll! 🎉🎈";
        public const string ClassroomLabel = "Classroom";
        /// <summary>
        /// Publishes one or two notifications. The challenge notice is sent only when AppState
        /// reports region A; the welcome notice is sent on every call. Both texts come from
        /// StringTable rather than from the constants above, and each goes through
        /// ApplyPlaceholders before publishing.
        /// </summary>
        public static void NotifyScoreUpdates()
        {
            string title, message;
            if (AppState.IsRegionA())
            {
                message = StringTable.ChallengeMessage();
                message = AppState.ApplyPlaceholders(message);
                // Data payload sent with the challenge notice; it always has the challenge entry
                // and gets a second entry only in exam mode.
                Dictionary<string, string> data = new Dictionary<string, string>();
                data[StringTable.ChallengeDataKey()] = StringTable.ChallengeDataValue();
                if (AppState.IsExamMode())
                {
                    data[StringTable.ExamDataKey()] = StringTable.ExamDataValue();
                }
                PushNotification.Publish(StringTable.ChallengeTitle(), message, ZenteVia.NotifyCategory.CHALLENGE.ToString(), data, true);
            }
            // Runs after the region branch whatever its outcome, reusing title and message for the
            // welcome notice.
            title = StringTable.WelcomeTitle();
            message = StringTable.WelcomeMessage();
            message = AppState.ApplyPlaceholders(message);
            // The welcome notice carries an empty data payload.
            PushNotification.Publish(title, message, ZenteVia.NotifyCategory.OTHER.ToString(), new Dictionary<string, string>(), true);
        }
    }

    internal partial class PracticeSession
    {
        /// <summary>
        /// Mode strings are checked with exact, case-sensitive Equals in the IsXMode methods, so a
        /// mode stored in another case matches none of them.
        /// </summary>
        public const string PracticeMode = "PRACTICE";
        public const string MockMode = "MOCK";
        public const string ExamMode = "EXAM";
        public const string StudyMode = "STUDY";
        public const string PassMode = "PASS";
        /// <summary>
        /// Written to exports and cleared by TryResume.
        /// </summary>
        private bool completed;
        private bool active;
        /// <summary>
        /// Expected number of questions; RemainingCount is this minus answeredCount.
        /// </summary>
        private int totalCount;
        private int answeredCount;
        private int passPercent;
        /// <summary>
        /// Unix seconds at which the run began; 0 means not yet started, and Start sets it only in
        /// that case.
        /// </summary>
        private int startTime;
        private bool randomized;
        private bool loaded;
        /// <summary>
        /// Created on the first IsPassed call that gets past its checks, then reused by later
        /// calls.
        /// </summary>
        private SessionResult result;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        public string CurrentKey
        {
            get
            {
                return currentKey;
            }
            set
            {
                currentKey = value;
            }
        }
        /// <summary>
        /// Position of currentKey in topicKeys; -1 when the list is null or the key is not in it,
        /// because IndexOf returns -1 for a missing item.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                if (topicKeys == null)
                {
                    return -1;
                }
                return topicKeys.IndexOf(currentKey);
            }
        }
        public int PassPercent
        {
            get
            {
                return passPercent;
            }
            set
            {
                passPercent = value;
            }
        }
        /// <summary>
        /// Returns the stored start in Unix seconds; before a start is recorded it returns the
        /// current time, so now minus this value is 0.
        /// </summary>
        public int TimeLimit
        {
            get
            {
                if (startTime == 0)
                {
                    return (int)FormatHelper.NowInUnixSeconds();
                }
                return startTime;
            }
        }
        public bool Randomized
        {
            get
            {
                return randomized;
            }
            set
            {
                randomized = value;
            }
        }
        /// <summary>
        /// True only while active and in practice, mock or exam mode; study and pass sessions are
        /// never scored.
        /// </summary>
        public bool IsScored
        {
            get
            {
                return active && (this.IsPracticeMode() || this.IsMockMode() || this.IsExamMode());
            }
        }
        /// <summary>
        /// Four intro variants; BuildPromptText picks one at random before the solution text.
        /// </summary>
        private string[] solutionIntros = { StringTable.SolutionIntroOne(), StringTable.SolutionIntroTwo(), StringTable.SolutionIntroThree(), StringTable.SolutionIntroFour() };
        /// <summary>
        /// Field initializers run before every constructor body, so each constructor starts from
        /// these defaults and then overwrites only some of them.
        /// </summary>
        private string title = StringTable.GetString3();
        private string mode = StringTable.GetString3();
        /// <summary>
        /// topics and topicKeys must stay in step: every key in the list is looked up in the map.
        /// Keys are subject names, so two records with the same name add the key twice to the list,
        /// while the map keeps only the later record.
        /// </summary>
        private Dictionary<string, ExamRecord> topics = new Dictionary<string, ExamRecord>();
        private List<string> topicKeys = new List<string>();
        private string currentKey = StringTable.GetString3();
        private string category = StringTable.GetString3();
        private string location = StringTable.GetString3();
        private string note = StringTable.GetString3();
        private string subject = StringTable.GetString3();
        /// <summary>
        /// Builds one record per quiz set, passing the three option flags and false, and skips
        /// records without questions. The first kept record becomes current, and loaded stays false
        /// if none is kept. Example: sets yielding empty, "Math", "English" give keys [Math,
        /// English] with Math current.
        /// </summary>
        public PracticeSession(List<QuizSet> quizSets, int total = 0, string sessionMode = PracticeMode, bool firstOption = false, bool secondOption = true, bool thirdOption = false, string sessionTitle = "")
        {
            totalCount = total;
            mode = sessionMode;
            title = sessionTitle;
            int count = 0;
            foreach (QuizSet quizSet in quizSets)
            {
                ExamRecord record = new ExamRecord(quizSet, firstOption, secondOption, thirdOption, false);
                if (record.HasQuestions())
                {
                    string key = record.SubjectName;
                    topicKeys.Add(key);
                    topics[key] = record;
                    loaded = true;
                    if (count == 0)
                    {
                        currentKey = key;
                    }
                    count++;
                }
            }
        }
        /// <summary>
        /// Adds every record without an emptiness check and sets the answered count from the
        /// caller; loaded becomes true only if the list has at least one record.
        /// </summary>
        public PracticeSession(List<ExamRecord> records, int total, string sessionMode = PracticeMode, string sessionTitle = "", int answered = 0)
        {
            totalCount = total;
            mode = sessionMode;
            title = sessionTitle;
            answeredCount = answered;
            int count = 0;
            foreach (ExamRecord record in records)
            {
                string key = record.SubjectName;
                topicKeys.Add(key);
                topics[key] = record;
                loaded = true;
                if (count == 0)
                {
                    currentKey = key;
                }
                count++;
            }
        }
        /// <summary>
        /// Same as the previous record-based constructor, except answeredCount keeps its default of
        /// 0.
        /// </summary>
        public PracticeSession(List<ExamRecord> records, int total, string sessionMode = PracticeMode, string sessionTitle = "")
        {
            totalCount = total;
            mode = sessionMode;
            title = sessionTitle;
            int count = 0;
            foreach (ExamRecord record in records)
            {
                string key = record.SubjectName;
                topicKeys.Add(key);
                topics[key] = record;
                loaded = true;
                if (count == 0)
                {
                    currentKey = key;
                }
                count++;
            }
        }
        /// <summary>
        /// Rebuilds a session from a dictionary in the ExportState layout. Title and pass percent
        /// are optional; every other key is read with the indexer, so a missing key throws
        /// KeyNotFoundException, and the active entry must be a boxed bool for the cast.
        /// </summary>
        public PracticeSession(Dictionary<string, object> state)
        {
            if (state.ContainsKey(StringTable.TitleKey()))
            {
                title = state[StringTable.TitleKey()].ToString();
            }
            active = (bool)state[StringTable.ActiveKey()];
            mode = state[StringTable.ModeKey()].ToString();
            totalCount = Convert.ToInt32(state[StringTable.TotalKey()]);
            answeredCount = Convert.ToInt32(state[StringTable.AnsweredKey()]);
            currentKey = state[StringTable.CurrentTopicKey()].ToString();
            category = state[StringTable.CategoryKey()].ToString();
            subject = state[StringTable.SubjectKey()].ToString();
            location = state[StringTable.LocationKey()].ToString();
            if (state.ContainsKey(StringTable.PassPercentKey()))
            {
                this.PassPercent = Convert.ToInt32(state[StringTable.PassPercentKey()]);
            }
            // Records are rebuilt in saved order, so topicKeys has the same order as when the
            // state was exported.
            List<Dictionary<string, object>> items = ReadList<Dictionary<string, object>>(state, StringTable.TopicsKey());
            Dictionary<string, ExamRecord> map = new Dictionary<string, ExamRecord>();
            List<string> keys = new List<string>();
            foreach (Dictionary<string, object> item in items)
            {
                ExamRecord record = new ExamRecord(item);
                string key = record.SubjectName;
                keys.Add(key);
                map[key] = record;
            }
            topics = map;
            topicKeys = keys;
            // Set even when the saved topic list is empty.
            loaded = true;
            // The state holds no start time, so Start records the current time as the start, sets
            // randomization again and recalculates every record.
            if (active)
            {
                this.Start();
            }
        }
        public bool IsLoaded
        {
            get
            {
                return loaded;
            }
        }
        /// <summary>
        /// Returns the live dictionary, so changes made by callers change the session itself.
        /// </summary>
        public Dictionary<string, ExamRecord> TopicMap
        {
            get
            {
                return topics;
            }
        }
        public List<string> TopicKeys
        {
            get
            {
                return topicKeys;
            }
        }
        /// <summary>
        /// Returns null when currentKey is not in the map, for example after building from zero
        /// records. The navigation and label methods below use the result without a null check, so
        /// they need a valid current topic.
        /// </summary>
        public ExamRecord GetCurrentTopic()
        {
            if (topics.ContainsKey(currentKey))
            {
                return topics[currentKey];
            }
            return null;
        }
        public string Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
            }
        }
        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
            }
        }
        public string Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }
        public string Note
        {
            get
            {
                return note;
            }
            set
            {
                note = value;
            }
        }
        public bool IsCompleted
        {
            get
            {
                return completed;
            }
        }
        public bool IsActive
        {
            get
            {
                return active;
            }
        }
        public int TotalCount
        {
            get
            {
                return totalCount;
            }
        }
        public int AnsweredCount
        {
            get
            {
                return answeredCount;
            }
        }
        /// <summary>
        /// Example: total 40 and answered 15 give 25; MarkCurrentAnswered stops counting once this
        /// reaches 0.
        /// </summary>
        public int RemainingCount
        {
            get
            {
                return totalCount - answeredCount;
            }
        }
        public string Mode
        {
            get
            {
                return mode;
            }
        }
        public bool IsPracticeMode()
        {
            return mode.Equals(PracticeMode);
        }
        public bool IsMockMode()
        {
            return mode.Equals(MockMode);
        }
        public bool IsStudyMode()
        {
            return mode.Equals(StudyMode);
        }
        public bool IsPassMode()
        {
            return mode.Equals(PassMode);
        }
        public bool IsExamMode()
        {
            return mode.Equals(ExamMode);
        }
        /// <summary>
        /// Returns false unless the session is active and in exam mode. The result is built once
        /// and cached. Example: score 30 of target 40 gives 75.0, which becomes 75 and is compared
        /// with PassPercent. Convert.ToInt32 rounds halves to even, so 62.5 becomes 62. A target of
        /// 0 makes the double division non-finite, and Convert.ToInt32 throws OverflowException for
        /// such values.
        /// </summary>
        public bool IsPassed()
        {
            if (!active || !this.IsExamMode())
            {
                return false;
            }
            if (result == null)
            {
                result = new SessionResult(this);
            }
            return Convert.ToInt32(result.CurrentScore * 100d / result.CurrentTarget) >= PassPercent;
        }
        /// <summary>
        /// Study mode forces full record dictionaries whatever the caller passes. Records are
        /// written in topicKeys order, which the state constructor and TryResume depend on.
        /// PassPercent and note are not written.
        /// </summary>
        public Dictionary<string, object> ExportState(bool full = false)
        {
            Dictionary<string, object> state = new Dictionary<string, object>();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            if (IsStudyMode())
            {
                full = true;
            }
            foreach (string key in topicKeys)
            {
                ExamRecord record = topics[key];
                items.Add(record.ToDictionary(full));
            }
            state[StringTable.TitleKey()] = title;
            state[StringTable.CompletedKey()] = completed;
            state[StringTable.ActiveKey()] = active;
            state[StringTable.TopicsKey()] = items;
            state[StringTable.TotalKey()] = totalCount;
            state[StringTable.ModeKey()] = mode;
            state[StringTable.AnsweredKey()] = answeredCount;
            state[StringTable.CurrentTopicKey()] = currentKey;
            state[StringTable.CategoryKey()] = category;
            state[StringTable.SubjectKey()] = subject;
            state[StringTable.LocationKey()] = location;
            return state;
        }
        /// <summary>
        /// A lighter snapshot without title, mode, total, category or location; records use
        /// ToSnapshot. It is the counterpart of ImportSummary.
        /// </summary>
        public Dictionary<string, object> ExportSummary()
        {
            Dictionary<string, object> summary = new Dictionary<string, object>();
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            foreach (string key in topicKeys)
            {
                ExamRecord record = topics[key];
                items.Add(record.ToSnapshot());
            }
            summary[StringTable.CompletedKey()] = completed;
            summary[StringTable.ActiveKey()] = active;
            summary[StringTable.TopicsKey()] = items;
            summary[StringTable.AnsweredKey()] = answeredCount;
            summary[StringTable.CurrentTopicKey()] = currentKey;
            summary[StringTable.SubjectKey()] = subject;
            return summary;
        }
        /// <summary>
        /// Restores into existing records by position: item i goes to topicKeys[i], so the summary
        /// must come from a session with the same topic order. More items than keys throws
        /// ArgumentOutOfRangeException; fewer items leave the remaining records as they were.
        /// Timing and Start are not touched.
        /// </summary>
        public void ImportSummary(Dictionary<string, object> summary)
        {
            active = (bool)summary[StringTable.ActiveKey()];
            answeredCount = Convert.ToInt32(summary[StringTable.AnsweredKey()]);
            currentKey = summary[StringTable.CurrentTopicKey()].ToString();
            subject = summary[StringTable.SubjectKey()].ToString();
            List<Dictionary<string, object>> items = ReadList<Dictionary<string, object>>(summary, StringTable.TopicsKey());
            int index = 0;
            foreach (Dictionary<string, object> item in items)
            {
                topics[topicKeys[index]].Restore(item);
                index++;
            }
        }
        /// <summary>
        /// Resumes only if category, total and mode match the saved state. Records are then
        /// restored in order, and the first record whose TryRestore fails returns false; records
        /// before it keep what they restored. On success the answered count and current key are
        /// restored, the session is active and not completed, and timing restarts from now.
        /// </summary>
        public bool TryResume(Dictionary<string, object> state)
        {
            // Category uses Equals and mode uses !=; for strings both compare the same ordinal,
            // case-sensitive way.
            if (!category.Equals(state[StringTable.CategoryKey()].ToString()) || totalCount != Convert.ToInt32(state[StringTable.TotalKey()]) || mode != state[StringTable.ModeKey()].ToString())
            {
                return false;
            }
            List<Dictionary<string, object>> items = ReadList<Dictionary<string, object>>(state, StringTable.TopicsKey());
            List<string> keys = topicKeys;
            int index = 0;
            foreach (string key in keys)
            {
                ExamRecord record = topics[key];
                // Saved entries are taken by position; a saved list shorter than topicKeys makes
                // this indexer throw.
                Dictionary<string, object> item = items[index];
                if (!record.TryRestore(item))
                {
                    return false;
                }
                index++;
            }
            answeredCount = Convert.ToInt32(state[StringTable.AnsweredKey()]);
            currentKey = state[StringTable.CurrentTopicKey()].ToString();
            active = true;
            completed = false;
            // ToFileTime converts local time to UTC, so the Unix seconds do not depend on the
            // local time zone.
            startTime = Convert.ToInt32(StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime()));
            return true;
        }
        /// <summary>
        /// Collects each record's answers under its subject name and passes the practice flag to
        /// each record. Completed and active are set to true whatever the session's real flags are.
        /// </summary>
        public Dictionary<string, object> ExportAnswers()
        {
            bool practice = this.IsPracticeMode();
            Dictionary<string, object> export = new Dictionary<string, object>();
            Dictionary<string, Dictionary<string, object>> answers = new Dictionary<string, Dictionary<string, object>>();
            foreach (string key in topicKeys)
            {
                ExamRecord record = topics[key];
                answers[key] = record.ExportAnswers(practice);
            }
            export[StringTable.CompletedKey()] = true;
            export[StringTable.ActiveKey()] = true;
            export[StringTable.TopicsKey()] = answers;
            return export;
        }
        /// <summary>
        /// Builds a new result on each call, unlike the cached one used by IsPassed.
        /// </summary>
        public SessionResult CreateProgressStats()
        {
            return new SessionResult(this);
        }
        /// <summary>
        /// Largest OptionCount among all questions in all records, or 0 when there are none.
        /// Example: counts 4, 5, 4 give 5.
        /// </summary>
        public int GetHighestScore()
        {
            int highest = 0;
            foreach (ExamRecord record in TopicMap.Values)
            {
                foreach (Question question in record.Questions)
                {
                    highest = Math.Max(highest, question.OptionCount);
                }
            }
            return highest;
        }
        /// <summary>
        /// False when currentKey is not in the list, because IndexOf returns -1.
        /// </summary>
        public bool IsFirstTopic()
        {
            return topicKeys.IndexOf(currentKey) == 0;
        }
        /// <summary>
        /// With an empty list this is true, since IndexOf's -1 equals Count - 1.
        /// </summary>
        public bool IsLastTopic()
        {
            return topicKeys.IndexOf(currentKey) == topicKeys.Count - 1;
        }
        /// <summary>
        /// The key must be in topics, because the record is used without a null check. With fromEnd
        /// the index jumps to the record's last question; otherwise the record keeps its own index.
        /// </summary>
        public void SelectTopic(string key, bool fromEnd)
        {
            currentKey = key;
            ExamRecord record = this.GetCurrentTopic();
            if (fromEnd)
            {
                record.CurrentIndex = record.QuestionTotal - 1;
            }
        }
        /// <summary>
        /// Sets the index directly with no range check.
        /// </summary>
        public void SelectTopic(string key, int index)
        {
            currentKey = key;
            this.GetCurrentTopic().CurrentIndex = index;
        }
        /// <summary>
        /// Moves forward one question and returns true. At the last question of a topic it opens
        /// the next topic at index 0. At the last question of the last topic it returns false and
        /// does nothing. Example: keys [Math, English] at Math's last question move to English
        /// index 0.
        /// </summary>
        public bool MoveNext()
        {
            ExamRecord record = this.GetCurrentTopic();
            if (record.IsLast && this.IsLastTopic())
            {
                return false;
            }
            if (record.IsLast)
            {
                int next = topicKeys.IndexOf(currentKey) + 1;
                this.SelectTopic(topicKeys[next], 0);
                return true;
            }
            ExamRecord current = record;
            int index = current.CurrentIndex;
            current.CurrentIndex = index + 1;
            return true;
        }
        /// <summary>
        /// Like MoveNext but never crosses into another topic; returns false at the topic's last
        /// question.
        /// </summary>
        public bool IncreaseCount()
        {
            ExamRecord record = this.GetCurrentTopic();
            if (record.IsLast)
            {
                return false;
            }
            ExamRecord current = record;
            int index = current.CurrentIndex;
            current.CurrentIndex = index + 1;
            return true;
        }
        /// <summary>
        /// Mirror of MoveNext: leaving a topic's first question opens the previous topic at its
        /// last question through SelectTopic with fromEnd. It returns false at the very first
        /// question of the first topic.
        /// </summary>
        public bool MovePrevious()
        {
            ExamRecord record = this.GetCurrentTopic();
            if (record.IsFirst && this.IsFirstTopic())
            {
                return false;
            }
            if (record.IsFirst)
            {
                int previous = topicKeys.IndexOf(currentKey) - 1;
                this.SelectTopic(topicKeys[previous], true);
                return true;
            }
            ExamRecord current = record;
            int index = current.CurrentIndex;
            current.CurrentIndex = index - 1;
            return true;
        }
        /// <summary>
        /// Steps back within the current topic only; returns false at its first question.
        /// </summary>
        public bool DecreaseCount()
        {
            ExamRecord record = this.GetCurrentTopic();
            if (record.IsFirst)
            {
                return false;
            }
            ExamRecord current = record;
            int index = current.CurrentIndex;
            current.CurrentIndex = index - 1;
            return true;
        }
        /// <summary>
        /// True only at the first question of the first topic.
        /// </summary>
        public bool IsAtFirstItem()
        {
            return this.IsFirstTopic() && this.GetCurrentTopic().IsFirst;
        }
        /// <summary>
        /// Looks only at the current topic's first-question state, not at where the topic sits in
        /// the list.
        /// </summary>
        public bool IsCurrentBlocked()
        {
            return this.GetCurrentTopic().IsFirst;
        }
        /// <summary>
        /// True only at the last question of the last topic.
        /// </summary>
        public bool IsEndOfRun()
        {
            return this.IsLastTopic() && this.GetCurrentTopic().IsLast;
        }
        /// <summary>
        /// Looks only at the current topic's last-question state, not at where the topic sits in
        /// the list.
        /// </summary>
        public bool IsCurrentAnswerable()
        {
            return this.GetCurrentTopic().IsLast;
        }
        /// <summary>
        /// For a non-subjective question it formats a 1-based position; for example, index 4 of 20
        /// passes 5 and 20. For a subjective question it returns the question's Options text.
        /// </summary>
        public string GetCurrentLabel()
        {
            ExamRecord record = this.GetCurrentTopic();
            Question question = record.CurrentQuestion;
            if (!question.IsSubjective())
            {
                return string.Format(StringTable.QuestionPositionFormat(), record.CurrentIndex + 1, record.QuestionTotal);
            }
            return question.Options;
        }
        /// <summary>
        /// The remaining-count guard keeps answeredCount from passing totalCount through this
        /// method. Each counted answer also adds a review to the current question.
        /// </summary>
        public void MarkCurrentAnswered()
        {
            if (RemainingCount <= 0)
            {
                return;
            }
            answeredCount++;
            this.GetCurrentTopic().CurrentQuestion.IncrementReviews();
        }
        /// <summary>
        /// An existing start time is kept, so calling Start again does not reset timing. active
        /// must be set before IsPassed runs, because IsPassed returns false while inactive; in exam
        /// mode this call also builds and caches the result.
        /// </summary>
        public void Start()
        {
            if (startTime <= 0)
            {
                startTime = (int)FormatHelper.NowInUnixSeconds();
            }
            active = true;
            this.Randomized = this.IsPracticeMode() || this.IsPassed();
            foreach (ExamRecord record in topics.Values)
            {
                record.Recalculate();
            }
        }
        /// <summary>
        /// Builds a header from the prefix, the 1-based question number and the suffix, then the
        /// question text, then lettered choices. Choices are listed only for questions that are
        /// neither single-option nor subjective.
        /// </summary>
        public string BuildShareText()
        {
            Question question = this.GetCurrentTopic().CurrentQuestion;
            string prefix = StringTable.QuestionLabelPrefix();
            string header, body, options;
            int letter;
            int number = this.GetCurrentTopic().CurrentIndex + 1;
            header = prefix + number.ToString() + StringTable.QuestionLabelSuffix();
            body = question.Text;
            options = StringTable.GetString3();
            // Starts one code point before 'A' and is raised before each use, so the choices are
            // labelled A, B, C and so on.
            letter = 64;
            if (!question.IsSingleOption() && !question.IsSubjective())
            {
                foreach (string choice in question.Choices)
                {
                    letter++;
                    string label = char.ConvertFromUtf32(letter);
                    options += StringTable.OptionPrefix() + label + StringTable.OptionSeparator() + choice;
                }
            }
            return header + body + options;
        }
        /// <summary>
        /// Starts from a random feedback line. When the solution is not empty it appends a randomly
        /// chosen intro, a separator and the solution.
        /// </summary>
        public string BuildPromptText()
        {
            Question question = this.GetCurrentTopic().CurrentQuestion;
            string prompt = question.GetRandomFeedback();
            string solution = question.Solution;
            Random random = new Random();
            if (solution.Length > 0)
            {
                // Random.Next excludes its upper bound, so the index is always 0 to 3 for the four
                // intros.
                prompt = prompt + this.solutionIntros[random.Next(0, this.solutionIntros.Length)] + StringTable.SolutionSeparator() + solution;
            }
            return prompt;
        }
    }
}
