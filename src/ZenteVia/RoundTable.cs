/*
 * Holds one saved round of a round-table session: its subject choices, scores, time and status
 * flags. Subjects is a JSON array of strings, and an empty entry marks a subject slot not yet
 * chosen. Started and Posted are integers where only 1 counts as true, and SubmitDate counts as
 * set only above 1. The display methods read these fields to build summary text for the round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Reflection;
using App.Controls;

namespace ZenteVia
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    class RoundTable
    {
        public int Id { set; get; }
        public int ResultId { set; get; }
        public int Round { set; get; }
        public double TotalScore { set; get; }
        public int TotalTimeSpent { set; get; }
        public double TotalMark { set; get; }
        public string Subjects { set; get; }
        public int Started { set; get; }
        public long EntryDate { set; get; }
        public long SubmitDate { set; get; }
        public int Posted { set; get; }
        public bool IsPosted()
        {
            return Posted == 1;
        }

        public List<string> GetSubjects()
        {
            return JsonConvert.DeserializeObject<List<string>>(Subjects);
        }
        public void SetSubjects(List<string> subjectList)
        {
            // Replaces the stored JSON with the serialized list, matching the format GetSubjects
            // reads back.
            Subjects = JsonConvert.SerializeObject(subjectList);
        }

        public bool HasStarted()
        {
            return Started == 1;
        }

        public bool IsSubjectComplete()
        {
            var subjectList = GetSubjects();
            foreach (var subject in subjectList)
            {
                // A null or empty slot means a subject has not been chosen; an empty list counts
                // as complete.
                if (String.IsNullOrEmpty(subject))
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasSubmitted()
        {
            // Both 0 and 1 count as not submitted.
            return SubmitDate > 1;
        }

        public string GetDisplaySubject()
        {
            var list = new List<string>();
            try
            {
                list = JsonConvert.DeserializeObject<List<string>>(Subjects);
            }
            catch (Exception){}
            var n = list.Count;
            for (int i = 0; i < n; i++)
            {
                var item = list[i];
                if (String.IsNullOrEmpty(item))
                {
                    // Empty slots show this text key in place of a subject name.
                    item = "View.Button.Take";
                }
                list[i] = item;
            }
            return String.Join(", ", list);
        }

        public string GetDisplayResult()
        {
            var subjectList = GetSubjects();
            // The percentage is scaled by the subject count; for two subjects, a score of 90 out
            // of a mark of 200 gives 100 * 2 * 90 / 200 = 90 against a perfect score of 200.
            double percent = TotalMark <= 0 ? 0 : (100 * subjectList.Count * TotalScore) / TotalMark;
            double perfectScore = 100 * subjectList.Count;
            return String.Format("SubjectCombine.ScoreDisplay", TotalScore, TotalMark, percent, perfectScore, FormatHelper.SecondsTextToClock(TotalTimeSpent.ToString()));
        }
    }
}
