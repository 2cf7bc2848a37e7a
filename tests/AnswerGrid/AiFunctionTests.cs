/*
 * Exercises the tutor's function registry and one of its functions against a fresh database.
 * AiFunctionRunner must offer exactly the BaseAIFunction subclasses in that assembly, and each
 * must be recoverable from its message name. PracticeInfo must answer from the ResultTable rows of
 * a named user. The Database collection runs these tests one at a time with the other tests that
 * share that name.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using AiChat;
using App;
using Dialogs;
using Xunit;
using ZenteVia;

namespace Tests.AnswerGrid
{
    [Collection("Database")]
    public class AiFunctionTests
    {
        [Fact]
        public void The_tutor_is_offered_every_function_each_found_by_its_name_and_an_unknown_name_finds_none()
        {
            AiFunctionRunner runner = new AiFunctionRunner();
            runner.LoadFunctions();

            // Each offered entry's name is turned back into an instance. A name that
            // InstantiateFromString cannot resolve gives null, and GetType then throws here.
            IEnumerable<Type> offered = runner.Functions().Select(entry => BaseAIFunction.InstantiateFromString(entry.Message().Name()).GetType());
            IEnumerable<Type> all = typeof(BaseAIFunction).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(BaseAIFunction)));
            // Both sides are sorted by type name, so order does not matter, but a missing or
            // duplicated function changes the sequence.
            Assert.Equal(all.OrderBy(type => type.Name), offered.OrderBy(type => type.Name));
            Assert.Null(BaseAIFunction.InstantiateFromString("NoSuchTool"));
        }

        [Fact]
        public void Practice_info_answers_with_the_stored_scores_of_the_user()
        {
            string file = TestDatabase.UseFreshCopy();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    // One Mathematics row for user 1: a score of 7 out of a mark of 10.
                    command.CommandText = "INSERT INTO ResultTable (ContentName, TotalScore, TotalTimeSpent, TimeProvided, TotalMark, TotalAttempted, UserId, Username, EntryDate) VALUES ('Mathematics', 7, 30, 60, 10, 9, 1, 'Ada', 0)";
                    command.ExecuteNonQuery();
                }
            }

            BaseAIFunction function = BaseAIFunction.InstantiateFromString("PracticeInfo");
            // The row's username is stored capitalised but is looked up in lower case, so the
            // match must ignore case.
            function.ParameterData = new Dictionary<string, object> { [StringTable.use()] = "ada" };
            ParameterBag answer = function.Execute();

            Assert.True(answer.GetFlag());
            Dictionary<string, object> scores = (Dictionary<string, object>)answer.GetData();
            // There is one value per stored row, written as the score, the separator, then the
            // mark.
            Assert.Equal("7" + StringTable.GetString5() + "10", Assert.Single(scores.Values));

            function.ParameterData = new Dictionary<string, object> { [StringTable.use()] = "Bea" };
            // A username with no rows gives a false flag.
            Assert.False(function.Execute().GetFlag());
        }
    }
}
