/*
 * Tracks one user's work in one LectureFolder: per-entry activity rows (views, total and active
 * seconds, completion, state JSON), tutor chat threads, test attempts and saved practice state.
 * LoadActivities must run first, because it sets the folder and fills ActivityTables, which most
 * members read through chapter.CurrentEntry(). Timing uses two Unix-second marks: timeStarted
 * drives TimeSpent and lastTimeUpdated drives ActiveTimeSpent. ResumeTimer, PauseTimer, RecordView
 * and FinishActivity move these marks and save rows through ActivityRepository. Chats and tests go
 * through repositories with callbacks, practice state through a FileStore, and the static summary
 * queries the database context directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AiChat;
using Admissions;
using App.Controls;
using App.Navigation;
using Dialogs;
using App;
using Newtonsoft.Json;

namespace Chat
{
    class LectureSession
    {
        /// <summary>
        /// Unix seconds when TimeSpent was last credited; 0 means the timer has not started.
        /// </summary>
        private int timeStarted;
        /// <summary>
        /// Unix seconds when ActiveTimeSpent was last credited; 0 means the timer has not started.
        /// </summary>
        private int lastTimeUpdated;
        /// <summary>
        /// Assigned only by LoadActivities; every call to chapter.CurrentEntry() needs it set.
        /// </summary>
        private LectureFolder chapter;
        public List<LectureEntry> GetItems()
        {
            return items;
        }
        public void SetItems(List<LectureEntry> x)
        {
            items = x;
        }
        public Dictionary<LectureEntry, ZenteVia.LectureActivityTable> GetActivityTables()
        {
            return ActivityTables;
        }
        string username = StringTable.GetString3();
        /// <summary>
        /// One activity row per entry, replaced as a whole when the data from LoadActivities
        /// arrives. Indexing with an entry that has no row throws KeyNotFoundException.
        /// </summary>
        public Dictionary<LectureEntry, ZenteVia.LectureActivityTable> ActivityTables = new Dictionary<LectureEntry, ZenteVia.LectureActivityTable>();
        /// <summary>
        /// False between PauseTimer and ResumeTimer; during that time RecordView and FinishActivity
        /// do not credit active time.
        /// </summary>
        private bool isActive = true;
        private List<LectureEntry> items = new List<LectureEntry>();
        public LectureSession(string username)
        {
            this.username = username;
        }

        /// <summary>
        /// Stores the folder at once. ActivityTables is replaced only when the repository delivers
        /// the data, just before onLoadActivityData receives the same dictionary.
        /// </summary>
        public void LoadActivities(LectureFolder chapter, Action<Dictionary<LectureEntry, ZenteVia.LectureActivityTable>> onLoadActivityData)
        {
            this.chapter = chapter;
            ActivityRepository.LoadActivities(username, chapter.Entries, delegate (Dictionary<LectureEntry, ZenteVia.LectureActivityTable> data)
            {
                ActivityTables = data;
                onLoadActivityData(data);
            });
        }

        /// <summary>
        /// False when the current entry is not in items, because IndexOf then gives -1.
        /// </summary>
        public bool IsFirstItem()
        {
            return this.GetItems().IndexOf(chapter.CurrentEntry()) == 0;
        }

        /// <summary>
        /// With items empty both sides are -1, so this returns true. An entry missing from a
        /// non-empty list gives false.
        /// </summary>
        public bool IsLastItem()
        {
            return this.GetItems().IndexOf(chapter.CurrentEntry()) == this.GetItems().Count - 1;
        }

        /// <summary>
        /// Builds a 20-character thread key from the hash of the user, the current entry's
        /// identifier and an optional suffix, giving each user and entry a separate thread.
        /// </summary>
        public string BuildThreadKey(string additional = "")
        {
            return Hasher.Hash(username + chapter.CurrentEntry().Identifier() + additional).Substring(0, 20);
        }

        /// <summary>
        /// With no threadCode it uses the current entry's default thread. The Data JSON of each
        /// stored row becomes a dictionary and then a ChatMessage, in the order the repository
        /// returns them. callback may be null.
        /// </summary>
        public void FetchChatMessages(Action<List<ChatMessage>> callback, string threadCode = "")
        {
            if (string.IsNullOrEmpty(threadCode))
            {
                threadCode = this.BuildThreadKey(StringTable.GetString3());
            }
            TutorChatRepository.LoadThreadChats(threadCode, delegate (List<ZenteVia.TutorChatTable> saves)
            {
                List<ChatMessage> list = new List<ChatMessage>();
                foreach (ZenteVia.TutorChatTable item in saves)
                {
                    list.Add(new ChatMessage(JsonConvert.DeserializeObject<Dictionary<string, object>>(item.Data)));
                }
                callback?.Invoke(list);
            });
        }

        /// <summary>
        /// Writes each message as its own row under one thread code, tagged with the user, the
        /// current entry's identifier, the message role and a Unix-seconds timestamp. endFunction
        /// is passed to the repository unchanged.
        /// </summary>
        public void SaveChatMessages(List<ChatMessage> messages, string threadCode = "", Action endFunction = null)
        {
            if (string.IsNullOrEmpty(threadCode))
            {
                threadCode = this.BuildThreadKey(StringTable.GetString3());
            }
            List<ZenteVia.TutorChatTable> list = new List<ZenteVia.TutorChatTable>();
            foreach (ChatMessage message in messages)
            {
                ZenteVia.TutorChatTable tutorChatTable = new ZenteVia.TutorChatTable
                {
                    ThreadCode = threadCode,
                    Username = username,
                    MaterialCode = chapter.CurrentEntry().Identifier(),
                    Data = JsonConvert.SerializeObject(message.ToDictionary()),
                    Role = message.Role(),
                    EntryDate = FormatHelper.NowInUnixSeconds()
                };
                list.Add(tutorChatTable);
            }
            TutorChatRepository.AddChats(list, endFunction);
        }

        /// <summary>
        /// Loads the thread, the default one when threadCode is empty, and leaves completion to
        /// endFunction through the repository.
        /// </summary>
        public void SyncChatThread(string threadCode = "", Action endFunction = null)
        {
            if (string.IsNullOrEmpty(threadCode))
            {
                threadCode = this.BuildThreadKey(StringTable.GetString3());
            }
            TutorChatRepository.LoadThreadChats(threadCode, endFunction);
        }

        /// <summary>
        /// UpsertTest hands the existing test row to the first delegate to be changed. The second
        /// delegate reports whether this was the first attempt and whether it became the best. Both
        /// flags are captured locals, so they only hold results once the first delegate has run.
        /// </summary>
        public void RecordTestResult(SessionResult test, LectureEntry materialQuery = null, Action<bool, bool> endFunction = null)
        {
            if (materialQuery == null)
            {
                materialQuery = chapter.CurrentEntry();
            }
            bool firstAttempt = false;
            bool bestAttempt = false;
            LectureDataAccess.UpsertTest(username, materialQuery, delegate (ZenteVia.LectureTestTable existing)
            {
                string s2 = JsonConvert.SerializeObject(test.ToStorageDictionary(false));
                // Checked before the increment. An AttemptCount of 0 marks the first attempt,
                // which then becomes 1 and fills the First fields. A later best result records the
                // count at that moment, e.g. 3 on the third attempt.
                firstAttempt = existing.AttemptCount == 0;
                existing.AttemptCount++;
                if (firstAttempt)
                {
                    existing.FirstResult = s2;
                    existing.FirstDate = FormatHelper.NowInUnixSeconds();
                    existing.FirstScore = test.ScoreWhole();
                    existing.FirstTimeSpent = test.ItemCount;
                }
                // IsBestResult decides from the new score and item count; when it passes, all Best
                // fields are replaced and bestAttempt is set.
                if (existing.IsBestResult(test.ScoreWhole(), test.ItemCount))
                {
                    existing.BestResult = s2;
                    existing.BestDate = FormatHelper.NowInUnixSeconds();
                    existing.BestScore = test.ScoreWhole();
                    existing.BestTimeSpent = test.ItemCount;
                    existing.BestAttemptNumber = existing.AttemptCount;
                    bestAttempt = true;
                }
                // LastDate changes on every attempt, whether or not it is the best.
                existing.LastDate = FormatHelper.NowInUnixSeconds();
            }, delegate
            {
                endFunction?.Invoke(firstAttempt, bestAttempt);
            });
        }

        /// <summary>
        /// The write runs on a thread-pool task that is not awaited, so this method returns before
        /// the state is exported or stored. The key comes from BuildStateKey with the user and
        /// entry identifier, the same key LoadSessionStateAsync reads.
        /// </summary>
        public void SaveSessionState(PracticeSession state, LectureEntry materialQuery)
        {
            if (materialQuery == null)
            {
                materialQuery = chapter.CurrentEntry();
            }
            Task.Run(() =>
            {
                FileStore store = AppServices.CreateOptions();
                Dictionary<string, object> data = state.ExportState(true);
                string k2 = BuildStateKey(username, materialQuery.Identifier());
                store.WriteEntry(new CacheEntry(k2, data, 0));
            });
        }

        /// <summary>
        /// Reads on a thread-pool task and passes null to callback when no entry exists for the key
        /// or its value does not convert to a dictionary.
        /// </summary>
        public async Task LoadSessionStateAsync(LectureEntry materialQuery, Action<PracticeSession> callback)
        {
            if (materialQuery == null)
            {
                materialQuery = chapter.CurrentEntry();
            }
            PracticeSession session = await Task.Run<PracticeSession>(() =>
            {
                FileStore store = AppServices.CreateOptions();
                string k2 = BuildStateKey(username, materialQuery.Identifier());
                if (!store.Exists(k2))
                {
                    return null;
                }
                Dictionary<string, object> data = ListConverter.ConvertTo<Dictionary<string, object>>(store.ReadEntry(k2).GetValue());
                if (data == null)
                {
                    return null;
                }
                return new PracticeSession(data);
            });
            callback?.Invoke(session);
        }

        /// <summary>
        /// Credits elapsed time to materialQuery (active time only while not paused), counts a view
        /// on the current entry and saves that row. It also saves materialQuery's row when
        /// materialQuery is a different entry. With materialQuery null, the timers only restart and
        /// no time is credited.
        /// </summary>
        public void RecordView(LectureEntry materialQuery, Action endFunction = null)
        {
            LectureEntry aix = chapter.CurrentEntry();
            ZenteVia.LectureActivityTable activity = ActivityTables[aix];
            this.UpdateTimeSpent(materialQuery);
            if (isActive)
            {
                this.UpdateActiveTimeSpent(materialQuery);
            }
            activity.ViewCount++;
            List<ZenteVia.LectureActivityTable> list = new List<ZenteVia.LectureActivityTable> { activity };
            if (materialQuery != null && materialQuery != aix)
            {
                list.Add(ActivityTables[materialQuery]);
            }
            ActivityRepository.SaveActivities(list, endFunction);
        }

        /// <summary>
        /// Adds the whole seconds since timeStarted and restarts the count. Example: timeStarted
        /// 1000 and now 1030 add 30 and set timeStarted to 1030. If the timer has not started or no
        /// entry is given, it only sets timeStarted to now.
        /// </summary>
        private void UpdateTimeSpent(LectureEntry materialQuery)
        {
            if (timeStarted == 0 || materialQuery == null)
            {
                timeStarted = (int)FormatHelper.NowInUnixSeconds();
                return;
            }
            ZenteVia.LectureActivityTable activity = ActivityTables[materialQuery];
            int num = (int)FormatHelper.NowInUnixSeconds();
            int num2 = num - timeStarted;
            activity.TimeSpent += num2;
            timeStarted = num;
        }

        /// <summary>
        /// Same steps as UpdateTimeSpent, applied to ActiveTimeSpent and lastTimeUpdated.
        /// </summary>
        private void UpdateActiveTimeSpent(LectureEntry materialQuery)
        {
            if (lastTimeUpdated == 0 || materialQuery == null)
            {
                lastTimeUpdated = (int)FormatHelper.NowInUnixSeconds();
                return;
            }
            ZenteVia.LectureActivityTable activity = ActivityTables[materialQuery];
            int num = (int)FormatHelper.NowInUnixSeconds();
            int num2 = num - lastTimeUpdated;
            activity.ActiveTimeSpent += num2;
            lastTimeUpdated = num;
        }

        /// <summary>
        /// Resetting lastTimeUpdated to now leaves the paused interval out of active time, while
        /// timeStarted keeps its value. Example: pause at 100 and resume at 160; active time counts
        /// from 160, but total time counts from 100 and includes the 60 paused seconds.
        /// </summary>
        public void ResumeTimer()
        {
            isActive = true;
            int num = (int)FormatHelper.NowInUnixSeconds();
            lastTimeUpdated = num;
            if (timeStarted == 0)
            {
                timeStarted = num;
            }
        }

        /// <summary>
        /// Credits total and active time up to now to the current entry, marks the session paused
        /// and saves that row with no callback.
        /// </summary>
        public void PauseTimer()
        {
            isActive = false;
            LectureEntry aix = chapter.CurrentEntry();
            this.UpdateTimeSpent(aix);
            this.UpdateActiveTimeSpent(aix);
            ActivityRepository.SaveActivities(ActivityTables[aix], null);
        }

        /// <summary>
        /// Limits percent to 100 and only ever raises the level. Example: with 40 stored, a request
        /// of 150 stores 100 and returns true; a later 80 returns false. The row is not saved here.
        /// </summary>
        public bool TryRaiseCompletion(int percent, LectureEntry materialQuery = null)
        {
            if (materialQuery == null)
            {
                materialQuery = chapter.CurrentEntry();
            }
            percent = Math.Min(100, percent);
            ZenteVia.LectureActivityTable lectureActivity = ActivityTables[materialQuery];
            if (lectureActivity.CompletionLevel >= percent)
            {
                return false;
            }
            lectureActivity.CompletionLevel = percent;
            return true;
        }

        /// <summary>
        /// Credits the last interval to the current entry, with active time only when not paused,
        /// and saves its row.
        /// </summary>
        public void FinishActivity()
        {
            LectureEntry aix = chapter.CurrentEntry();
            this.UpdateTimeSpent(aix);
            if (isActive)
            {
                this.UpdateActiveTimeSpent(aix);
            }
            ActivityRepository.SaveActivities(ActivityTables[aix], null);
        }

        public void ReportActivity(LectureEntry materialQuery = null, Action endFunction = null)
        {
            if (materialQuery == null)
            {
                materialQuery = chapter.CurrentEntry();
            }
            ActivityRepository.SaveActivities(ActivityTables[materialQuery], endFunction);
        }

        /// <summary>
        /// Wraps the entry's StateData. SetActivityState below writes it back as JSON but, like
        /// TryRaiseCompletion, leaves saving to another call.
        /// </summary>
        public StudyProgress GetActivityState(LectureEntry materialQuery = null)
        {
            if (materialQuery == null)
            {
                materialQuery = chapter.CurrentEntry();
            }
            return new StudyProgress(ActivityTables[materialQuery].StateData);
        }

        public void SetActivityState(StudyProgress state, LectureEntry materialQuery = null)
        {
            if (materialQuery == null)
            {
                materialQuery = chapter.CurrentEntry();
            }
            ActivityTables[materialQuery].StateData = state.ToJson();
        }

        /// <summary>
        /// Static, so practice-state keys can be built from just a user and an entry code; the key
        /// is the first 15 characters of the hash.
        /// </summary>
        public static string BuildStateKey(string username, string code)
        {
            return Hasher.Hash(username + code).Substring(0, 15);
        }

        /// <summary>
        /// Collects the entry codes first. In the AsyncInvoker work delegate it queries this user's
        /// test rows for those codes and folds activity and test data into one PageMetrics, which
        /// the second delegate passes to callback.
        /// </summary>
        public static void ComputeProgressSummary(string username, List<LectureEntry> materialQueries, string chapterName, Dictionary<LectureEntry, ZenteVia.LectureActivityTable> activityData, Action<PageMetrics> callback)
        {
            List<string> codes = new List<string>();
            foreach (LectureEntry materialQuery in materialQueries)
            {
                codes.Add(materialQuery.Identifier());
            }
            AsyncInvoker.RunThenAsync<PageMetrics>(delegate
            {
                using (ZenteViaContext context = new ZenteViaContext())
                {
                    List<ZenteVia.LectureTestTable> list = (from m in context.LectureTestTable
                                                               where m.Username.Equals(username) && codes.Contains(m.MaterialCode)
                                                               select m).ToList();
                    // Keyed by material code; if several rows share a code, the last one read
                    // wins.
                    Dictionary<string, ZenteVia.LectureTestTable> dictionary = new Dictionary<string, ZenteVia.LectureTestTable>();
                    foreach (ZenteVia.LectureTestTable lectureTestTable in list)
                    {
                        dictionary[lectureTestTable.MaterialCode] = lectureTestTable;
                    }
                    PageMetrics summary = new PageMetrics();
                    summary.Title = chapterName;
                    // Counts every entry, including those without activity data, so skipped
                    // entries lower the Metric1 average.
                    summary.Metric4 = materialQueries.Count;
                    foreach (LectureEntry materialQuery2 in materialQueries)
                    {
                        string key = materialQuery2.Identifier();
                        // Entries without an activity row add nothing to any sum.
                        if (!activityData.ContainsKey(materialQuery2))
                        {
                            continue;
                        }
                        ZenteVia.LectureActivityTable referenceActivityData = activityData[materialQuery2];
                        summary.Metric1 = summary.Metric1 + referenceActivityData.CompletionLevel;
                        summary.Metric3 = summary.Metric3 + referenceActivityData.ActiveTimeSpent;
                        summary.Metric2 = summary.Metric2 + referenceActivityData.TimeSpent;
                        // File entries add 1 to Metric5, their page count to Metric13 and their
                        // duration to Weight. Other entries add 1 to Metric6 and their test's
                        // obtainable mark to Metric11.
                        if (materialQuery2.IsFileKind())
                        {
                            summary.Metric5 = summary.Metric5 + 1;
                            summary.Metric13 = summary.Metric13 + materialQuery2.File.PageCount;
                            summary.Weight = summary.Weight + materialQuery2.File.Duration;
                        }
                        else
                        {
                            summary.Metric6 = summary.Metric6 + 1;
                            summary.Metric11 = summary.Metric11 + materialQuery2.Test.ObtainableMark;
                        }
                        // Entries at 100 or more count as finished: files in Metric7, the rest in
                        // Metric8.
                        if (referenceActivityData.CompletionLevel >= 100)
                        {
                            if (materialQuery2.IsFileKind())
                            {
                                summary.Metric7 = summary.Metric7 + 1;
                            }
                            else
                            {
                                summary.Metric8 = summary.Metric8 + 1;
                            }
                        }
                        // Page views and watch time come from the state JSON stored on the
                        // activity row.
                        StudyProgress progress = new StudyProgress(referenceActivityData.StateData);
                        summary.Metric12 = summary.Metric12 + progress.GetPageViewCount();
                        summary.Metric14 = summary.Metric14 + progress.GetWatchTime();
                        // First and best scores are summed only for entries with a test row.
                        if (dictionary.ContainsKey(key))
                        {
                            ZenteVia.LectureTestTable lectureTestTable2 = dictionary[key];
                            summary.Metric9 = summary.Metric9 + lectureTestTable2.FirstScore;
                            summary.Metric10 = summary.Metric10 + lectureTestTable2.BestScore;
                        }
                    }
                    // Turns the completion sum into an average per entry and guards against zero
                    // entries. Example: completions of 100 and 50 plus a third entry with no
                    // activity give 150 / 3 = 50.
                    if (summary.Metric4 > 0)
                    {
                        summary.Metric1 = summary.Metric1 / summary.Metric4;
                    }
                    return summary;
                }
            }, delegate (PageMetrics results)
            {
                callback?.Invoke(results);
            });
        }
    }
}
