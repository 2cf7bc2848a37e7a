using App;
using Chat;
using Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenteVia
{
    /// <summary>
    /// Corresponds to the ai_functions.function.practice_result of ai_functions_file.json,
    /// Description: Returns the history (where questions were answered) and summary of the results 
    ///  of multiple answered questions of a specific chapter of a season
    /// </summary>
    class PracticeResultAIFunction : BaseAIFunction
    {
        /// <summary>
        /// Only the user is required; season and both range bounds are optional.
        /// </summary>
        public override ParameterBag Execute()
        {
            var user = ParameterData[StringTable.use()].ToString();
            var season = StringTable.GetString3();
            if (ParameterExists(StringTable.umv()))
            {
                season = ParameterData[StringTable.umv()].ToString();
            }
            //Gets the optional begin and end numbers to parse to GetResultInfo
            string begNumb = StringTable.GetString3();
            string endNumb = StringTable.GetString3();
            if (ParameterExists(StringTable.xks()))
            {
                begNumb = ParameterData[StringTable.xks()].ToString();
            }
            if (ParameterExists(StringTable.xkt()))
            {
                endNumb = ParameterData[StringTable.xkt()].ToString();
            }

            // The repository interprets the bounds; they are passed through unchecked.
            var resultInfo = ResultRepository.GetResultReport(user, season, begNumb, endNumb);
            if (resultInfo.Count == 0)
            {
                return new ParameterBag(false, StringTable.xkq(), null);
            }

            return new ParameterBag(true, StringTable.GetString85(),
                resultInfo);
        }

        public override string GetBusyMessage()
        {
            return StringTable.xku();
        }
    }
}
