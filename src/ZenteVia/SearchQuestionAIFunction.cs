using App;
using App.Navigation;
using Dialogs;
using System;
using System.Collections.Generic;

namespace ZenteVia
{
    /// <summary>
    /// Corresponds to the ai_functions.function.search_question of ai_functions_file.json,
    /// Description: Given a keyword and season, returns a specified number of questions containing the keyword
    /// </summary>
    class SearchQuestionAIFunction : BaseAIFunction
    {
        /// <summary>
        /// Season and keyword are required.
        /// </summary>
        public override ParameterBag Execute()
        {
            var season = ParameterData[StringTable.umv()].ToString();
            var keyword = ParameterData[StringTable.xkx()].ToString();
            int maxSize = 10;
            if (ParameterExists(StringTable.xky()))
            {
                // A requested size can only lower the cap of 10, never raise it; zero or negative
                // values yield an empty result list.
                maxSize = Math.Min(maxSize, Convert.ToInt32(ParameterData[StringTable.xky()]));
            }

            //Will return a maximum of 50 result. 
            var searchResults =
                ExamCatalog.GetShared().SearchQuestions(season, keyword, StringTable.vwj(), 50);
            if (searchResults.Count == 0)
            {
                return new ParameterBag(false, StringTable.xkz(), null);
            }
            //Returns at most maxSize results instead of 50.
            maxSize = Math.Min(maxSize, searchResults.Count);
            var resultList = new List<Dictionary<string, object>>();
            for (int i = 0; i < maxSize; i++)
            {
                var result = searchResults[i];
                resultList.Add(result.Key.ToMinimalDictionary());
            }

            return new ParameterBag(true, StringTable.GetString85(),
                resultList);
        }

        public override string GetBusyMessage()
        {
            return StringTable.xla();
        }
    }
}
