/*
 * Holds one answered question with its exam, subject, season, year, ids, chosen answers and
 * scores, and converts it to and from a string-keyed dictionary whose keys come from StringTable.
 * The dictionary constructor and ToDictionary use the same keys, so a ToDictionary result can be
 * fed back into the constructor. The remaining methods derive facts from the kind and answers
 * fields. With more than one answer, they treat the question number and id as 1-based positions in
 * the answer list.
 */
namespace AiChat {
    internal class QuestionRecord {
        public string GetHeading() {
            return heading;
        }
        public void SetHeading(string value) {
            heading = value;
        }
        public string GetSubtitle() {
            return subtitle;
        }
        public void SetSubtitle(string value) {
            subtitle = value;
        }
        public string GetExamType() {
            return examType;
        }
        public void SetExamType(string value) {
            examType = value;
        }
        public string GetSubject() {
            return subject;
        }
        public void SetSubject(string value) {
            subject = value;
        }
        public string GetSeason() {
            return season;
        }
        public void SetSeason(string value) {
            season = value;
        }
        public int GetYear() {
            return year;
        }
        public void SetYear(int value) {
            year = value;
        }
        public string GetQuestionNo() {
            return questionNo;
        }
        public void SetQuestionNo(string value) {
            questionNo = value;
        }
        public string GetQuestionId() {
            return questionId;
        }
        public void SetQuestionId(string value) {
            questionId = value;
        }
        public int GetKind() {
            return kind;
        }
        public void SetKind(int value) {
            kind = value;
        }
        public System.Collections.Generic.List<int> GetAnswers() {
            return answers;
        }
        public void SetAnswers(System.Collections.Generic.List<int> value) {
            answers = value;
        }
        public double GetMark() {
            return mark;
        }
        public void SetMark(double value) {
            mark = value;
        }
        public double GetTotalMark() {
            return totalMark;
        }
        public void SetTotalMark(double value) {
            totalMark = value;
        }
        public int GetCorrect() {
            return correct;
        }
        public void SetCorrect(int value) {
            correct = value;
        }
        public int GetIncorrect() {
            return incorrect;
        }
        public void SetIncorrect(int value) {
            incorrect = value;
        }
        public int GetSkipped() {
            return skipped;
        }
        public void SetSkipped(int value) {
            skipped = value;
        }

        /// <summary>
        /// String fields start from StringTable.GetString3() and answers from an empty list, so a
        /// record from the parameterless constructor can run its answer checks without further
        /// setup.
        /// </summary>
        private string heading = App.StringTable.GetString3();
        private string subtitle = App.StringTable.GetString3();
        private string examType = App.StringTable.GetString3();
        private string subject = App.StringTable.GetString3();
        private string season = App.StringTable.GetString3();
        private int year;
        private string questionNo = App.StringTable.GetString3();
        private string questionId = App.StringTable.GetString3();
        private int kind;
        private System.Collections.Generic.List<int> answers = new System.Collections.Generic.List<int>();

        private double mark;
        private double totalMark;
        private int correct;
        private int incorrect;
        private int skipped;

        public QuestionRecord() {
        }

        /// <summary>
        /// Exam type, subject, id, the three counts, answers, both marks, heading and subtitle must
        /// be present, because a missing key throws KeyNotFoundException. Season, year and kind are
        /// read only when present and otherwise keep their defaults.
        /// </summary>
        public QuestionRecord(System.Collections.Generic.Dictionary<string, object> data) {
            SetExamType(data[App.StringTable.twr()].ToString());
            SetSubject(data[App.StringTable.umm()].ToString());
            SetQuestionId(data[App.StringTable.umn()].ToString());
            SetCorrect(System.Convert.ToInt32(data[App.StringTable.umo()]));
            SetIncorrect(System.Convert.ToInt32(data[App.StringTable.ump()]));
            SetSkipped(System.Convert.ToInt32(data[App.StringTable.umq()]));
            if (data.ContainsKey(App.StringTable.umw())) {
                SetSeason(data[App.StringTable.umw()].ToString());
            }
            if (data.ContainsKey(App.StringTable.GetYearField())) {
                SetYear(System.Convert.ToInt32(data[App.StringTable.GetYearField()]));
            }
            // Answers may arrive as a List<int>, which is kept as the same instance, or as an
            // int[], which is copied into a new list. Any other shape is read by
            // PracticeSession.ReadList.
            System.Collections.Generic.List<int> answerList = data[App.StringTable.umt()] as System.Collections.Generic.List<int>;
            if (answerList != null) {
                SetAnswers(answerList);
            } else {
                int[] answerArray = data[App.StringTable.umt()] as int[];
                if (answerArray != null) {
                    SetAnswers(System.Linq.Enumerable.ToList<int>(answerArray));
                } else {
                    SetAnswers(Admissions.PracticeSession.ReadList<int>(data, App.StringTable.umt()));
                }
            }
            SetMark(System.Convert.ToDouble(data[App.StringTable.umu()]));
            SetTotalMark(System.Convert.ToDouble(data[App.StringTable.suq()]));
            SetHeading(data[App.StringTable.umv()].ToString());
            SetSubtitle(data[App.StringTable.umr()].ToString());
            if (data.ContainsKey(App.StringTable.umx())) {
                SetKind(System.Convert.ToInt32(data[App.StringTable.umx()]));
            }
        }
        /// <summary>
        /// Kinds 1, 2 and 0 are the three values these checks name; any other kind matches none of
        /// them.
        /// </summary>
        public bool IsSingleChoice() {
            return GetKind() == 1;
        }
        public bool IsOpenEnded() {
            return GetKind() == 2;
        }
        public bool IsPlain() {
            return GetKind() == 0;
        }
        public bool HasMultipleAnswers() {
            return GetAnswers().Count > 1;
        }
        public bool HasNoAnswers() {
            return GetAnswers().Count == 0;
        }
        public bool HasOneAnswer() {
            return GetAnswers().Count == 1;
        }
        /// <summary>
        /// Returns false for a null or empty id. With more than one answer, the id must parse as a
        /// positive integer, and a non-numeric id makes Convert.ToInt32 throw a FormatException.
        /// Otherwise, any non-empty id counts.
        /// </summary>
        public bool HasAnswer() {
            if (string.IsNullOrEmpty(GetQuestionId())) {
                return false;
            }
            if (HasMultipleAnswers()) {
                return System.Convert.ToInt32(GetQuestionId()) > 0;
            }
            return GetQuestionId().Length > 0;
        }
        /// <summary>
        /// A non-numeric question number makes Convert.ToInt32 throw.
        /// </summary>
        public int GetQuestionNumber() {
            return System.Convert.ToInt32(GetQuestionNo());
        }
        /// <summary>
        /// Unlike GetQuestionNumber, an empty or non-numeric id gives 0 instead of an exception.
        /// </summary>
        public int ParseQuestionId() {
            if (string.IsNullOrEmpty(GetQuestionId())) {
                return 0;
            }
            try {
                return System.Convert.ToInt32(GetQuestionId());
            } catch {
            }
            return 0;
        }
        /// <summary>
        /// With more than one answer, the question number is a 1-based position in answers: answers
        /// [12, 7, 30] with number "2" give answers[1], which is "7". A number outside 1 to Count
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public string ResolveQuestionNo() {
            if (!HasMultipleAnswers()) {
                return GetQuestionNo();
            }
            return GetAnswers()[GetQuestionNumber() - 1].ToString();
        }
        /// <summary>
        /// Same lookup, driven by the id. An id that parses to 0 gives index -1 and throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string ResolveQuestionId() {
            if (!HasMultipleAnswers()) {
                return GetQuestionId();
            }
            return GetAnswers()[ParseQuestionId() - 1].ToString();
        }
        /// <summary>
        /// Always writes season, year and kind, so a round trip through the constructor reads them
        /// back. Answers are stored as the record's own list instance.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> ToDictionary() {
            return new System.Collections.Generic.Dictionary<string, object> { [App.StringTable.twr()] = GetExamType(), [App.StringTable.umm()] = GetSubject(), [App.StringTable.umw()] = GetSeason(), [App.StringTable.GetYearField()] = GetYear(), [App.StringTable.umn()] = GetQuestionId(), [App.StringTable.umo()] = GetCorrect(), [App.StringTable.ump()] = GetIncorrect(), [App.StringTable.umq()] = GetSkipped(), [App.StringTable.umt()] = GetAnswers(), [App.StringTable.umu()] = GetMark(), [App.StringTable.suq()] = GetTotalMark(), [App.StringTable.umv()] = GetHeading(), [App.StringTable.umr()] = GetSubtitle(), [App.StringTable.umx()] = GetKind() };
        }
        /// <summary>
        /// Compares with a tolerance of 1e-8 so that double rounding still counts as full: a mark
        /// of 4.999999999 against a total of 5 differs by 1e-9 and passes.
        /// </summary>
        public bool HasFullMark() {
            return System.Math.Abs(GetMark() - GetTotalMark()) < 1E-08;
        }
    }
}
