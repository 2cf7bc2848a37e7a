/*
 * Checks that ListConverter.ToTypedList converts each JSON array element to the requested type,
 * and gives an empty list when any element fails or the input is not an array.
 */
using System.Collections.Generic;
using Dialogs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Core
{
    public class ListConverterTests
    {
        [Fact]
        public void ToTypedList_reads_every_element_and_yields_empty_on_a_bad_one()
        {
            var rows = ListConverter.ToTypedList<Dictionary<string, object>>(JArray.Parse("[{\"a\":1},{\"b\":2}]"));
            Assert.Equal(2, rows.Count);
            // JSON integers arrive as long inside a Dictionary<string, object>, hence 1L.
            Assert.Equal(1L, rows[0]["a"]);

            Assert.Empty(ListConverter.ToTypedList<int>(JArray.Parse("[1,\"x\"]")));
            Assert.Empty(ListConverter.ToTypedList<int>("not an array"));
        }
    }
}
