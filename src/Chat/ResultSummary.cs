/*
 * Turns a result table into display strings. The constructor copies the user name and writes the
 * score and mark as whole numbers, adding a percentage when the mark is positive. It also formats
 * the time spent and the entry date, and sets passed when the score reaches half the mark. The
 * method pairs read and write the fields.
 */
namespace Chat
{
    class ResultSummary
    {

        public string UserName()
        {
            return userName;
        }
        public void UserName(string x)
        {
            userName = x;
        }
        string userName = App.StringTable.GetString3();
        public string ScoreText()
        {
            return scoreText;
        }
        public void ScoreText(string x)
        {
            scoreText = x;
        }
        private string scoreText;
        public string TimeText()
        {
            return timeText;
        }
        public void TimeText(string x)
        {
            timeText = x;
        }
        private string timeText;
        public string DateText()
        {
            return dateText;
        }
        public void DateText(string x)
        {
            dateText = x;
        }
        private string dateText;
        public ZenteVia.ResultTable Result()
        {
            return result;
        }
        private ZenteVia.ResultTable result;
        public bool Passed()
        {
            return passed;
        }
        private bool passed;
        public ResultSummary(ZenteVia.ResultTable x)
        {
            result = x;
            UserName(x.Username);
            ScoreText(string.Format(App.StringTable.GetString2146(), System.Convert.ToInt32(x.TotalScore), System.Convert.ToInt32(x.TotalMark)));
            // A zero total mark skips the percentage, avoiding division by zero.
            if (x.TotalMark > 0)
            {
                // For example, a score of 37 out of 50 gives 74 before FormatNumber formats it.
                double percent = (100 * x.TotalScore) / x.TotalMark;
                ScoreText(ScoreText() + App.StringTable.GetString671() + AiChat.NumericHelpers.FormatNumber(percent, 3) + App.StringTable.GetString2147());
            }

            TimeText(App.StringTable.GetString2148() + App.Controls.FormatHelper.ToShortDuration(x.TotalTimeSpent));
            System.DateTime entryDate = App.Controls.FormatHelper.FromUnixSeconds(x.EntryDate);
            DateText(entryDate.ToString(App.StringTable.GetString1804()));
            // Passing needs at least half the mark: 25 of 50 passes and 24 does not, and a zero
            // mark passes any score of zero or more.
            passed = x.TotalScore >= x.TotalMark / 2;
        }

    }
}
