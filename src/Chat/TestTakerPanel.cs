/*
 * Declares an abstract base for report panels and a static builder that turns practice sessions
 * and questions into HTML. BuildReportHtml wraps a header and the session category around one
 * section per TopicMap key. BuildSectionHtml recalculates a topic, appends each question through
 * BuildItemHtml and adds a summary line. BuildTemplate drops finished content into a page template
 * with a logo and a footer. The title and font sizes are static fields shared by every caller, so
 * a setter affects all later output.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using Admissions;
using App.Navigation;
using ZenteVia.Properties;
using Question = App.Navigation.Question;

namespace Chat
{
    /// <summary>
    /// Subclasses build the shared panel; ContentPanel hands it to whoever hosts the report.
    /// </summary>
    abstract class ReportPanelBase
    {
        protected static Color AccentColor = ColorTranslator.FromHtml(Resources.CCCCCC);
        protected const int RowHeight = 20;
        protected const int LabelWidth = 54;
        protected const int ValueWidth = 50;

        protected Panel panel;


        /// <summary>
        /// Public filter delegate over a string and an int; only subclasses can give it meaning.
        /// </summary>
        public Func<string, int, bool> ItemFilter;



        public abstract void SetSize(Size value);
        public abstract void SetHeader(string value, int value2);
        public abstract void SetIndex(int value);
        public abstract void SetIndexVisible(int value, bool value2);
        public abstract void AddRow(string value, int value2, Question value3, bool value4);
        public abstract void Reset();
        public abstract void AddItem(string value, int value2, Question value3, bool value4);

        public Panel ContentPanel()
        {
            return panel;
        }
    }
}
namespace Chat

{
    class HtmlReportBuilder
    {

        /// <summary>
        /// Static, so a value set once applies to every later report in the process.
        /// </summary>
        private static string title = Resources.Black;
        private static int headerSize = 12;
        private static int bodySize = 10;
        private static int footerSize = 16;




        public static string GetTitle()
        {
            return title;
        }

        public static void SetTitle(string value)
        {
            title = value;
        }

        public static int GetHeaderSize()
        {
            return headerSize;
        }

        public static void SetHeaderSize(int value)
        {
            headerSize = value;
        }

        public static int GetBodySize()
        {
            return bodySize;
        }

        public static void SetBodySize(int value)
        {
            bodySize = value;
        }

        public static int GetFooterSize()
        {
            return footerSize;
        }

        public static void SetFooterSize(int value)
        {
            footerSize = value;
        }


        public static string EmptyText()
        {

            return Resources.Empty;
        }

        public static string BuildHeaderHtml()
        {
            // The base URL, followed by QR_SYMBOL and the guardian URL when one is set, fills the
            // first cell; EmptyText fills the second.
            var header = AppState.BuildBaseUrl();

            if (!string.IsNullOrEmpty(AppState.GuardianUrl))
                header += Resources.QR_SYMBOL + AppState.GuardianUrl;
            return Resources.QS_LEFT + header + Resources.QT_LEFT + EmptyText() + Resources.QU_TD;
        }

        public static string BuildReportHtml(PracticeSession x)
        {
            // One section per TopicMap key, in the dictionary's key order.
            var tbl_qstn_content = Resources.QV_MAIN_TABLE + x.Category + Resources.QW_MAIN_TABLE;
            foreach (var keyy in x.TopicMap.Keys)
            {
                tbl_qstn_content += BuildSectionHtml(x, keyy);
            }
            return Resources.QX_MAIN_TABLE + BuildHeaderHtml() + Resources.QY_MAIN_TABLE + x.Category + Resources.QZ_MAIN_TABLE + tbl_qstn_content + Resources.QW_HTML_DOC_TAGS;
        }



        /// <summary>
        /// z is appended to the subject heading. ai wraps the section again with the header, base
        /// URL and category so it stands as its own page.
        /// </summary>
        public static string BuildSectionHtml(PracticeSession x, string y, string z = "", bool ai = false)
        {
            var exp = x.TopicMap[y];
            // Recalculate runs first, so QuestionTotal and the counts read below come from a fresh
            // calculation.
            exp.Recalculate();
            
            
            var heading = Resources.QQ_HEADING + exp.SubjectName + z + Resources.QZ_HEADING;
            int max = exp.QuestionTotal;
            for (int i = 0; i < max; i++)
            {
                // Question i is numbered i+1 out of max; with 20 questions the third gets 3 and
                // 20.
                heading += BuildItemHtml(exp.Questions[i], i + 1, max);
            }

            // TotalMarks, as text, is the value passed to the duration formatter.
            var time = exp.TotalMarks.ToString();

            var str = FormatHelper.ToShortDuration(time);
            var time_header = Resources.QS_TIME;
            var time_header2 = Resources.QU_LINE;
            var display_time = string.Format(Resources.QT_DISPLAY_TIME, 
                time_header, time_header2, time_header2,exp.CorrectCount, 
                time_header2, time_header2,exp.ScoredCount, 
                time_header2, time_header2, str
                );

            heading += Resources.ImV_QUESTION_DIV_STARTER + display_time;
            // The footer size and title are read from the static settings at this point.
            heading = string.Format(Resources.ImW_QUESTION_DIV_STARTER, GetFooterSize(), GetTitle(), heading);
            
            if (ai)
            {
                heading = string.Format(Resources.ImX_QUESTION_DIV_STARTER, 
                    BuildHeaderHtml(), GetFooterSize(), GetTitle(), 
                    AppState.BuildBaseUrl(), x.Category, heading);
            }

            return heading;
        }

        /// <summary>
        /// The layout depends on OptionCount: above 1 lists the choices with letters, exactly 1
        /// compares the first choice with the recorded answer, and 0 compares CorrectAnswer with
        /// GetAnswer.
        /// </summary>
        public static string BuildItemHtml(Question x, int y, int z)
        {
            var question_count = string.Format(Resources.ImY_OPTION_DIV, y, z);
            question_count += x.Text;

            if(x.OptionCount > 1)
            {
                string ops = Resources.Empty;

                for (int i = 0; i < x.OptionCount; i++)
                {
                    ops += Resources.ImK_OPTION_ITEM + x.Choices[i] + Resources.ImL_OPTION_ITEM;
                }

                question_count += Resources.ImZ_OPTION_DIV + ops + Resources.QY_TEST_FOLDER;

                // Letters come from 64 plus the index: index 1 gives A and 3 gives C. An answer
                // index of 0 or less keeps QC_NOR in place of a letter.
                var roll_start = char.ConvertFromUtf32(64 + x.GetCorrectIndex());
                var roll_end = Resources.QC_NOR;

                if (x.GetAnswerIndex() > 0)
                {
                    roll_end = char.ConvertFromUtf32(64 + x.GetAnswerIndex());
                }

                question_count += Resources.Ima_OPTION_DIV + roll_start + Resources.Imb_OPTION_DIV + roll_end + Resources.Imc_OPTION_DIV;

            } else if (x.OptionCount == 1)
            {
                question_count += Resources.ImA_OPTION_DIV + x.Choices[0] + Resources.Imd_OPTION_DIV + x.GetAnswer() + Resources.Imc_OPTION_DIV;

            }
            else
            {
                question_count += Resources.Ime_OPTION_DIV + x.CorrectAnswer + Resources.Imf_OPTION_DIV + x.GetAnswer() + Resources.QI_BLOCK;
            }

            // The comment and difficulty block is added only when at least one of the two is
            // present.
            var additional = Resources.Empty;

            if (!string.IsNullOrEmpty(x.Comment))
            {
                additional += Resources.Img_OPTION_DIV + x.Comment + Resources.Imh_OPTION_DIV;
            }

            if (x.HasMarks())
            {
                additional += Resources.Imi_OPTION_DIV + x.GetDifficultyName() + Resources.Imh_OPTION_DIV;


            }

            if (!string.IsNullOrEmpty(additional))
            {
                question_count += Resources.ImB_OPTION_DIV + additional + Resources.QI_BLOCK;
            }

            if (x.HasSolution())
            {
                question_count += Resources.Imj_OPTION_DIV + x.Solution + Resources.QI_BLOCK;
            }

            return question_count;
        }

        
    

        private static string GetLogo() {
            return Resources.Img;
        }

        private static string GetVerificationFooter()
        {
            return Resources.ImI_VERIFICATION_FOOTER;
        }

        public static string BuildTemplate(string x)
        {
            // Three placeholders in cbt_html_template are replaced by the logo, the footer and the
            // content.
            string y = GetVerificationFooter();

            x = PassThrough(x);


            return Resources.cbt_html_template.Replace(Resources.ImF_PAPER_LOGO, GetLogo())
                .Replace(Resources.ImG_ENCODED_TEXT, y)
                .Replace(Resources.ImH_PAPER_CONTENT, x);
        }

        public static string PassThrough(string x)
        {
            return x;
        }
        
    }
}
