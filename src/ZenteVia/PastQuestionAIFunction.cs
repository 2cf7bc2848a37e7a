/*
 * Looks up chosen questions of one topic in a season group of a content bank and returns each
 * item's minimal dictionary, keyed by its index. Execute narrows the lookup step by step through
 * bank, group and topic, and returns a failed ParameterBag at the first step that finds nothing.
 * On a missing group or empty topic it attaches the valid group names or topic ids.
 */
using App;
using App.Navigation;
using Dialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZenteVia
{
    /// <summary>
    /// Corresponds to the ai_functions.function.past_question of ai_functions_file.json,
    /// Description: Returns explanation and other relevant details on a specified past question of a season
    /// </summary>
    class PastQuestionAIFunction : BaseAIFunction
    {
        public override ParameterBag Execute()
        {
            // A default bank name is used when the optional key is absent; the season, topic and
            // item keys read below are required and throw KeyNotFoundException otherwise, which
            // GetResponse turns into its error message.
            string contentName = StringTable.wrc();
            //Extract parameter data appropriately
            if (ParameterExists(StringTable.wra()))
            {
                contentName = ParameterData[StringTable.wra()].ToString();
            }
            string season = ParameterData[StringTable.umv()].ToString();
            string numb = ParameterData[StringTable.umw()].ToString();
            // Item numbers arrive as one comma-separated string, e.g. "0,3" gives two entries.
            var itemNos = ParameterData[StringTable.xkf()].ToString().Split(',');

            //Get content of desired tsd and season
            ExamSection content = ExamCatalog.GetShared().FirstSection()
                .GetBank(contentName);
            
            if(content == null)
            {
                return new ParameterBag(false, StringTable.xkg(), null);
            }

            QuizSet question = content.FindGroup(season);
            if(question == null)
            {
                return new ParameterBag(false, StringTable.xkh()
                    + JsonConvert.SerializeObject(content.GroupNames), null);
            }

            // The topic is activated on the group before the ExamRecord is created from it.
            question.SetActiveTopic(numb);
            ExamRecord seasonChaps = new ExamRecord(question, false, false, true, false);

            //Valid but chapter exam assignment
            if (seasonChaps.IsEmpty)
            {
                return new ParameterBag(false, StringTable.xki()
                    + JsonConvert.SerializeObject(question.TopicIds),
                    null);
            }
            //returns a specified chapter of some content and season.
            var responseRes = new Dictionary<string, object>();
            var noItems = seasonChaps.QuestionTotal;
            foreach (var iNo in itemNos)
            {
                // A non-numeric entry throws FormatException, which ends Execute through
                // GetResponse's catch; repeated numbers overwrite the same key.
                var parsedINo = Convert.ToInt32(iNo);
                // Indices are zero-based: with 5 questions, item 5 gets a message formatted with
                // the last valid index 4 instead of question data.
                if (parsedINo >= noItems)
                {
                    responseRes[parsedINo.ToString()]
                        = string.Format(StringTable.xkj(), noItems - 1);
                }
                else
                {
                    responseRes[parsedINo.ToString()]
                        = seasonChaps.Questions[parsedINo].ToMinimalDictionary();
                }
            }

            return new ParameterBag(true, StringTable.xkk(),
                responseRes);

        }

        public override string GetBusyMessage()
        {
            // The busy text embeds AppState.AuthorId between two StringTable fragments.
            return StringTable.xkl()
                + AppState.AuthorId
                + StringTable.xkm();
        }
    }
}
