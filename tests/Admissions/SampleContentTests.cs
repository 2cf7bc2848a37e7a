using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Chat;
using Xunit;

namespace Tests.Admissions
{
    /// <summary>
    /// Tests on the sample content package that ships in the data folder.
    /// </summary>
    [Collection("Database")]
    public class SampleContentTests
    {
        private static ExamSection Bank => ExamCatalog.GetShared().FirstSection().ObjectiveBank;

        static SampleContentTests()
        {
            // The program's start folder is the test host's, so the shared catalog is loaded from the
            // data folder beside the tests; the user folder is a fresh one.
            AppState2.UserDataDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string start = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GetString2781", "won");
            typeof(ExamCatalog).GetField("shared", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new ExamCatalog(start, AppState.AuthorId, true));
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(i => new[] { i }.Concat(Controls(i)));
        }

        private static object Query(string file, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    return command.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void A_practice_session_on_the_sample_package_is_scored_and_saved_on_submit()
        {
            string file = TestDatabase.UseFreshCopy();
            // Mono posts window continuations to the thread that made the first control, in a test run
            // perhaps another test's; here the saves continue on the pool.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(null);
            ExamSetupPanel setup = new ExamSetupPanel(800, 600);
            setup.LoadExam(Bank);
            // The groups the setup panel preselects, in the mode its label names, as StartAsync builds them.
            List<QuizSet> groups = Bank.GetEnabledNames().Select(Bank.FindGroup).ToList();
            PracticeSession session = new PracticeSession(groups, 1800, Bank.Config.ExamModeLabel.ToUpper(), false, false, false, Bank.Config.ContentName);
            TestHooks hooks = new TestHooks();
            MethodInfo saveResult = typeof(ExamSetupPanel).GetMethod("SaveResult", BindingFlags.Instance | BindingFlags.NonPublic);
            hooks.Started = (window, result) => saveResult.Invoke(setup, new object[] { window, result });
            ExamWindow exam = new ExamWindow(session, null, new TestOptions(), hooks);
            exam.Start();

            exam.HandleKeyPress(Keys.C); // 7 + 5 = 12, the third option of the first question
            for (int i = 0; i < 7; i++)
            {
                exam.HandleKeyPress(Keys.N); // on to the last English question, the fill-in
            }
            TextBox answer = Controls(exam.Window).OfType<TextBox>().Single(i => i.Visible);
            answer.Text = "Children";
            typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(answer, new object[] { new KeyEventArgs(Keys.Return) });
            // The review is a modal dialog; the timer closes it once it is open.
            int reviewsShown = 0;
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (sender, args) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form is global::Dialogs.ModalDialog)
                    {
                        closer.Stop();
                        reviewsShown++;
                        form.Close();
                    }
                }
            };
            closer.Start();
            exam.Finish();
            closer.Stop();
            exam.Close(true);
            WindowsFormsSynchronizationContext.AutoInstall = true;

            Assert.True(session.IsScored);
            Assert.Equal(1, reviewsShown);
            object score = null;
            for (int i = 0; i < 100 && score == null; i++)
            {
                Thread.Sleep(100);
                score = Query(file, "SELECT Score FROM ScoreTable WHERE Subject = '" + StringTable.usk() + "'");
            }
            // One of four right in each subject (the English one typed), on the default target of 100 a subject.
            Assert.Equal(50D, score);
            Assert.Equal(50D, Query(file, "SELECT TotalScore FROM ResultTable WHERE ExamMode = 'PRACTICE'"));
            // The saved row's per-subject lists read back, as the result tile's export reads them.
            using (global::AiChat.ZenteViaContext db = new global::AiChat.ZenteViaContext())
            {
                global::ZenteVia.ResultTable saved = db.ResultTable.Single();
                Assert.Equal(saved.Subjects, saved.ToExportMap()["Subject Taken"]);
                Assert.Equal("ENGLISH", saved.SubjectToExportMap("ENGLISH")["Subject"]);
                // The trend report's per-subject table, over two such results, has a row a subject.
                var trend = global::AiChat.ReportBuilder.BuildScoreTable(new List<global::ZenteVia.ResultTable> { saved, saved }, true);
                Assert.Equal(new[] { "ENGLISH", "MATHEMATICS" }, trend[StringTable.GetSubjectHeader()].OrderBy(i => i));
            }
        }

        [Fact]
        public void The_search_opens_on_the_sample_subjects_and_finds_questions_by_topic()
        {
            TopBar bar = new TopBar(new Panel());
            new SearchForm(bar);

            ComboBox subjects = bar.ContentControl.Controls.OfType<ComboBox>().First();
            Assert.Equal(new[] { "MATHEMATICS", "ENGLISH", "GENERAL" }, subjects.Items.Cast<string>());
            var found = ExamCatalog.GetShared().SearchQuestions("MATHEMATICS", "Algebra", StringTable.SearchTopicOption());
            Assert.Equal(new[] { "Expand 3(a + 2).", "Solve 2x + 3 = 11." }, found.Select(i => i.Key.Text).OrderBy(i => i));
        }

        // The setup panel on the sample bank, shown in a form of its own, on a fresh database.
        private static ExamSetupPanel ShowSetupPanel(out Form host)
        {
            TestDatabase.UseFreshCopy();
            ExamSetupPanel setup = new ExamSetupPanel(800, 600);
            setup.LoadExam(Bank);
            host = new Form();
            host.Controls.Add(setup.Root());
            host.Show();
            return setup;
        }

        [Fact]
        public void A_mode_picked_from_the_setup_panel_list_shows_its_time_field_and_runs_as_that_mode()
        {
            ExamSetupPanel setup = ShowSetupPanel(out Form host);
            FieldInfo Field(string name) => typeof(ExamSetupPanel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            global::Dialogs.ComboBoxField mode = (global::Dialogs.ComboBoxField)Field("_modeField").GetValue(setup);
            Control time = (Control)Field("_timeField").GetValue(setup);
            List<QuizSet> groups = Bank.GetEnabledNames().Select(Bank.FindGroup).ToList();
            // The session in the picked mode, upper-cased, as StartAsync builds it.
            PracticeSession Pick(int index)
            {
                mode.Selector.SelectedIndex = index;
                return new PracticeSession(groups, 1800, mode.GetInputText().ToUpper(), false, false, false, Bank.Config.ContentName);
            }

            Assert.True(Pick(1).IsStudyMode());
            Assert.False(time.Visible);
            Assert.True(Pick(0).IsPracticeMode());
            Assert.True(time.Visible);
            Assert.True(Pick(2).IsMockMode());
            Assert.True(time.Visible);
            host.Close();
        }

        [Fact]
        public void A_time_picked_in_the_setup_panel_reads_back_as_its_seconds()
        {
            ExamSetupPanel setup = ShowSetupPanel(out Form host);
            DateTimePicker picker = setup.Root().Controls.Cast<Control>().SelectMany(i => i.Controls.OfType<DateTimePicker>()).Single();

            Assert.Equal("1800", FormatHelper.ParseDurationToSeconds(picker.Text)); // the package's 00:30:00
            picker.Value = DateTime.Today.AddSeconds(3725);
            Assert.Equal("3725", FormatHelper.ParseDurationToSeconds(picker.Text));
            host.Close();
        }
    }
}
