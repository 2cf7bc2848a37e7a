using App;
using App.Navigation;
using Dialogs;

namespace ZenteVia
{
    /// <summary>
    /// Corresponds to the ai_functions.function.content_info of ai_functions_file.json,
    /// Description: Returns the description of the selected content
    /// </summary>
    class ContentInfoAIFunction : BaseAIFunction
    {
        /// <summary>
        /// An empty or absent content name returns the whole catalog detail; a name that matches
        /// nothing is reported as failure.
        /// </summary>
        public override ParameterBag Execute()
        {
            string contentName = StringTable.GetString3();

            //Extract parameter data appropriately
            if (ParameterExists(StringTable.uin()))
            {
                contentName = ParameterData[StringTable.uin()].ToString();
            }

            ExamCatalog contentCol = ExamCatalog.GetShared();

            //Find desired content if contentName is not null or empty
            //otherwise use the default active content.
            if (!string.IsNullOrEmpty(contentName))
            {
                // Only the named section's detailed summary is returned, not the catalog.
                var desiredContent = contentCol.FindSection(contentName);

                //Check if content could be found
                if(desiredContent == null)
                {
                    return new ParameterBag(false, StringTable.xkd(), null);
                }

                //return info dict
                return new ParameterBag(true, StringTable.GetString85(),
                    desiredContent.BuildDetailedSummary());
            }

            return new ParameterBag(true, StringTable.GetString85(),
                contentCol.ToDetail());
        }

        public override string GetBusyMessage()
        {
            return StringTable.xke();
        }
    }
}
