using App;
using Dialogs;
using AiChat;
using System.Collections.Generic;

namespace ZenteVia
{
    /// <summary>
    /// Corresponds to the ai_functions.function.practice_topic_analysis of ai_functions_file.json,
    /// Description: Returns a report of the performance of user including all its chapter and number of practices done across a season
    /// </summary>
    class PracticeTopicAnalysisAIFunction : BaseAIFunction
    {
        /// <summary>
        /// User, season and content keys are all required.
        /// </summary>
        public override ParameterBag Execute()
        {
            var user = ParameterData[StringTable.use()].ToString();

            //Extract parameter data appropriately
            var season = ParameterData[StringTable.umv()].ToString();
            // Results are keyed per topic; each becomes one row.
            var tsets = Chat.StatisticsService.GetTopicStatistics(ParameterData[StringTable.uin()].ToString(), season, user);
            if (tsets.Count == 0)
            {
                return new ParameterBag(false, StringTable.xkv(), null);
            }
            else
            {
                var list = new List<Dictionary<string, object>>();
                foreach (var item in tsets.Keys)
                {
                    var res = tsets[item];
                    var dic = new Dictionary<string, object>();
                    dic[StringTable.stw()] = res.Title();
                    dic[StringTable.wqz()] = res.PassedCount();
                    // Score is sent as text joining the average and total with a separator, e.g. 7
                    // and 10 give "7" + separator + "10".
                    dic[StringTable.umu()] = res.AverageScore().ToString() + StringTable.GetString5() + res.TotalScore().ToString();
                    dic[StringTable.xkw()] = res.LessonCount();
                    list.Add(dic);
                }

                return new ParameterBag(true, StringTable.GetString85(), list);
            }
        }

        public override string GetBusyMessage()
        {
            return StringTable.vet();
        }
    }
}
