/*
 * BuildSummary returns StringTable.GetString3() for any input and never reads the passed list.
 */
using System.Collections.Generic;
using App;
using ZenteVia;

namespace Chat
{
    internal class SummaryBuilder
    {
        public static string BuildSummary(List<ResultTable> x)
        {
            return StringTable.GetString3();
        }
    }
}
