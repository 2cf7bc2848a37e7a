using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using App;
using App.Navigation;
using Chat;
using Dialogs;
using Xunit;

namespace Tests.Chat
{
    [Collection("Database")]
    public class MillionaireTests
    {
        private static object Call(GameScreen2 screen, string method, object sender = null)
        {
            return typeof(GameScreen2).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, new[] { sender, EventArgs.Empty });
        }

        private static T Field<T>(GameScreen2 screen, string name)
        {
            return (T)typeof(GameScreen2).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
        }

        [Fact]
        public void A_walk_away_on_the_sample_general_set_ends_the_round_with_the_rungs_answered()
        {
            int reached = OnTheSampleGeneralSet(Play, "walking away");
            Assert.Equal(1, reached);
        }

        [Fact]
        public void Answering_all_fifteen_questions_right_ends_the_round_with_fifteen_rungs()
        {
            bool registered = AppState.IsRegistered;
            // Unregistered players stop at the fifth question.
            AppState.IsRegistered = true;
            try
            {
                Assert.Equal(15, OnTheSampleGeneralSet(PlayToTheTop, "the last question"));
            }
            finally
            {
                AppState.IsRegistered = registered;
            }
        }

        // The rungs reached that the game reports at the end of the round played.
        private static int OnTheSampleGeneralSet(Func<int> play, string ending)
        {
            // The program's start folder is the test host's; the game screen reads the package from
            // the start folder's data, here the data folder beside the tests.
            FieldInfo data = typeof(AppState2).GetField(nameof(AppState2.StartupResourcesDir));
            object startup = data.GetValue(null);
            data.SetValue(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GetString2781", "won"));
            int reached = -1;
            string failure = null;
            // The game's dialogs are modal, so it plays on a thread of its own that must come back.
            Thread game = new Thread(() =>
            {
                try { reached = play(); } catch (Exception e) { failure = e.ToString(); }
            }) { IsBackground = true };
            game.SetApartmentState(ApartmentState.STA);
            game.Start();
            bool back = game.Join(60000);
            data.SetValue(null, startup);
            Assert.True(back, "the game did not come back from " + ending);
            Assert.True(failure == null, failure);
            return reached;
        }

        private static GameScreen2 Start(Action<int> onRoundOver, out QuestionDeck deck)
        {
            // The hidden group of the sample package, as the millionaire menu starts it.
            QuizSet general = new ExamCatalog(AppState2.StartupResourcesDir, AppState.AuthorId, true).FirstSection().ObjectiveBank.Groups.Single(group => group.IsHidden());
            general.SetActiveTopic(StringTable.AllTopics());
            general.SetActiveCount(200);
            deck = new QuestionDeck(new ExamRecord(general, false, true, true, false));
            GameScreen2 screen = new GameScreen2(new Panel { Width = 950, Height = 416 }, new Bitmap(1, 1), (level, rungs, seconds) => onRoundOver(rungs));
            screen.AttachQuestions(deck);
            screen.ResetGame();
            screen.ContinueRound();
            return screen;
        }

        private static int PlayToTheTop()
        {
            int reached = -1;
            GameScreen2 screen = Start(rungs => reached = rungs, out QuestionDeck deck);
            List<TrapezoidPanel> choices = Field<List<TrapezoidPanel>>(screen, "answerPanels");
            // Each right answer's cheque is closed once it is open.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (sender, args) => Application.OpenForms.OfType<PopupDialog>().ToList().ForEach(dialog => dialog.Close());
            closer.Start();
            for (int question = 1; question <= 15; question++)
            {
                if (question > 1)
                {
                    Call(screen, "OnNextClick");
                }
                Call(screen, "OnAnswerClick", choices[deck.CurrentLevel() - 1]);
            }
            closer.Stop();
            screen.ReleaseResources();
            return reached;
        }

        private static int Play()
        {
            int reached = -1;
            GameScreen2 screen = Start(rungs => reached = rungs, out QuestionDeck deck);

            FlowLayoutPanel answers = Field<FlowLayoutPanel>(screen, "answersPanel");
            List<TrapezoidPanel> choices = Field<List<TrapezoidPanel>>(screen, "answerPanels");
            Assert.All(choices, choice => Assert.True(choice.Visible && choice.Bottom <= answers.Height, choice.Text));
            // The answers lie two to a row, clear of the solution and next buttons' row below them.
            Assert.True(answers.Bottom <= Field<ActionButton>(screen, "nextButton").Parent.Top, answers.Bounds.ToString());

            // A right answer (its cheque closes itself), the next question, then walking away, confirmed.
            Call(screen, "OnAnswerClick", choices[deck.CurrentLevel() - 1]);
            Call(screen, "OnNextClick");
            System.Windows.Forms.Timer confirm = new System.Windows.Forms.Timer { Interval = 200 };
            confirm.Tick += (sender, args) =>
            {
                foreach (IconButton ok in Application.OpenForms.OfType<PopupDialog>().SelectMany(dialog => dialog.Controls.Cast<Control>().SelectMany(ControlsOf)).OfType<IconButton>().Where(button => button.Text == StringTable.vdb()).ToList())
                {
                    confirm.Stop();
                    ok.PerformClick();
                }
            };
            confirm.Start();
            Call(screen, "OnWalkAwayClick");
            confirm.Stop();
            screen.ReleaseResources();
            return reached;
        }

        [Fact]
        public void The_audience_lifeline_charts_one_column_for_each_remaining_answer_with_the_polls_shares()
        {
            // After the half lifeline two answers remain, B and D; B is the right one.
            ChoiceChart poll = new ChoiceChart(new List<int> { 2, 4 }, 2);
            using (Control panel = poll.CreateChart(400, 400))
            {
                Chart chart = ControlsOf(panel).OfType<Chart>().Single();
                Assert.Equal(poll.percentages.Select(share => (double)share), chart.Series.Single().Points.Select(point => point.YValues[0]));
                Assert.Equal(100, poll.percentages.Sum());
            }
        }

        private static IEnumerable<Control> ControlsOf(Control parent)
        {
            return new[] { parent }.Concat(parent.Controls.Cast<Control>().SelectMany(ControlsOf));
        }
    }
}
