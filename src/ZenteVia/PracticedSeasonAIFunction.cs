using App;
using Dialogs;

namespace ZenteVia
{
    /// <summary>
    /// Corresponds to the ai_functions.function.practiced_seasons of ai_functions_file.json,
    /// Description: Returns all the seasons where the user has been practiced before.
    /// </summary>
    class PracticedSeasonAIFunction : BaseAIFunction
    {
        /// <summary>
        /// Both user and season keys are required.
        /// </summary>
        public override ParameterBag Execute()
        {
            var user = ParameterData[StringTable.use()].ToString();
            var dbFolder = ParameterData[StringTable.umv()].ToString();

            var list = Chat.StatisticsService.GetPracticedSeasons(dbFolder, user);
            if (list.Count == 0)
            {
                // An empty result is a failure whose message names the folder searched.
                return new ParameterBag(false, StringTable.xkn() + dbFolder + StringTable.GetString18(), null);
            }
            else
            {
                return new ParameterBag(true, StringTable.xko(), list);
            }
        }

        public override string GetBusyMessage()
        {
            return StringTable.xkp();
        }
    }
}
