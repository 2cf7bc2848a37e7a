using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Admissions;
using App;
using App.Navigation;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Admissions
{
    public class PracticeSessionTests
    {
        // A four-option objective question whose correct option is "2", worth one mark.
        private static Question MakeQuestion(string path) => MakeQuestion(path, "text", "2", "a", "b", "c", "d");

        private static Question MakeQuestion(string path, string text, string answer, params string[] options)
        {
            var element = new XElement("question",
                new XAttribute(StringTable.twr(), path),
                new XAttribute(StringTable.sup(), "1"),
                new XAttribute(StringTable.wpo(), options.Length.ToString()),
                new XElement(StringTable.sul(), text),
                new XElement(StringTable.sun(), answer),
                new XElement(StringTable.suo(), "solution"),
                new XElement(StringTable.suq(), "1"),
                new XElement(StringTable.umr(), "Algebra"),
                options.Select(option => new XElement(StringTable.sum(), option)));
            return new Question(element, true, false, "");
        }

        [Fact]
        public void A_fill_in_question_s_full_text_shows_its_answer()
        {
            // One option, the answer's text, as the bookmark and result lists show it.
            string text = MakeQuestion("g/2020/1", "The capital of France", "Paris", "Paris").ToFullText();
            Assert.Contains("The capital of France", text);
            Assert.Contains("Paris", text);
        }

        private static PracticeSession MakeSession()
        {
            var record = new ExamRecord("Maths", true, new List<Question> { MakeQuestion("m/2020/1"), MakeQuestion("m/2020/2"), MakeQuestion("m/2020/3") });
            record.SetAnswer(0, 2); // right
            record.SetAnswer(1, 3); // wrong
            // the third question is left unanswered
            return new PracticeSession(new List<ExamRecord> { record }, 30, PracticeSession.PracticeMode, "Mock");
        }

        [Fact]
        public void Started_practice_session_marks_the_answers_and_totals_the_score()
        {
            PracticeSession session = MakeSession();
            session.Start();

            Assert.True(session.IsActive);
            Assert.True(session.Randomized); // practice sessions are always randomized
            ExamRecord topic = session.GetCurrentTopic();
            Assert.Equal(1.0, topic.TotalScore);  // one right answer of weight 1
            Assert.Equal(3.0, topic.TotalTime);   // the weights of all three questions
            Assert.Equal(2, topic.CorrectCount);  // questions answered
            Assert.Equal(1, topic.ScoredCount);   // questions that scored

            session.MarkCurrentAnswered();
            Assert.Equal(1, session.AnsweredCount);
            Assert.Equal(29, session.RemainingCount);
        }

        [Fact]
        public void A_study_session_with_no_time_set_gets_a_summary_with_a_zero_time_percent()
        {
            // Study is the one mode the setup panel starts with a time of zero.
            var record = new ExamRecord("Maths", true, new List<Question> { MakeQuestion("m/2020/1") });
            SessionResult summary = new PracticeSession(new List<ExamRecord> { record }, 0, PracticeSession.StudyMode, "Study").CreateProgressStats();

            // The summary page's time ring.
            Assert.Equal(0, summary.TargetPercentWhole());
        }

        [Fact]
        public void Saved_session_resumes_with_its_answers_and_score()
        {
            PracticeSession session = MakeSession();
            session.Start();
            string json = JsonConvert.SerializeObject(session.ExportState(true));

            PracticeSession resumed = new PracticeSession(JsonConvert.DeserializeObject<Dictionary<string, object>>(json));

            Assert.True(resumed.IsActive); // saved active, so it starts again on load
            Assert.Equal(new List<string> { "Maths" }, resumed.TopicKeys);
            Assert.Equal("Mock", resumed.Title);
            Assert.Equal(1.0, resumed.GetCurrentTopic().TotalScore);
            Assert.Equal(2, resumed.GetCurrentTopic().CorrectCount);
        }

        // Each answer grid the exam window can show ignores a highlight before a section is shown.
        [Fact]
        public void A_highlight_before_any_section_is_shown_is_ignored()
        {
            var counts = new Dictionary<string, int> { ["A"] = 3 };
            var sections = new List<string> { "A" };

            new global::AnswerGrid.AnswerGridPanel(counts, sections).SetIndexVisible(1, true);
            new global::AnswerGrid.CategoryPicker(counts, sections).SetIndexVisible(1, true);
        }
    }
}
