using System;
using App;
using App.Controls;
using Xunit;

namespace Tests.Core
{
    public class StringTableTests
    {
        [Fact]
        public void A_format_accessor_keeps_the_values_passed_to_it()
        {
            long now = FormatHelper.NowInUnixSeconds();

            string hours = FormatHelper.ToTimeAgo(now - 3 * 3600 - 5);
            Assert.Equal(string.Format(StringTable.GetString252(), 3), hours);
            Assert.Contains("3", hours);

            Assert.Equal(StringTable.GetString251(), FormatHelper.ToTimeAgo(now - 61));
            Assert.Equal(string.Empty, StringTable.GetString3());
        }
    }
}
