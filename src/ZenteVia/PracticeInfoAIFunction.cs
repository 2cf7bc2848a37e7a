/*
 * Fetches a user's score items from ResultRepository.GetScoresByDate, optionally narrowed by
 * season, and returns them in a ParameterBag.
 */
using Chat;
using App;
using Dialogs;

namespace ZenteVia
{
    /// <summary>
    /// Corresponds to the ai_functions.function.practice_info of ai_functions_file.json,
    /// Description: Returns summary of practiced chapters.
    /// </summary>
    class PracticeInfoAIFunction : BaseAIFunction
    {
        public override ParameterBag Execute()
        {
            // The user key is required; the season key is optional and falls back to a StringTable
            // default.
            var user = ParameterData[StringTable.use()].ToString();

            var sea = StringTable.GetString3();
            if (ParameterExists(StringTable.umv()))
            {
                sea = ParameterData[StringTable.umv()].ToString();
            }

            var items = ResultRepository.GetScoresByDate(user, sea);
            // An empty result is reported as a failed ParameterBag, not as an empty success.
            if (items.Count == 0)
            {
                return new ParameterBag(false, StringTable.xkq(), null);
            }

            return new ParameterBag(true, StringTable.GetString85(),
                items);
        }

        public override string GetBusyMessage()
        {
            return StringTable.xkr();
        }
    }
}
