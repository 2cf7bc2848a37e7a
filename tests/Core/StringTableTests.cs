/*
 * Checks two uses of string-table entries. FormatHelper.ToTimeAgo is expected to fill the table's
 * hours format with the count 3 for an age just over three hours. Theme.ApplyTheme takes the
 * background and accent from the configured hex colours, while the header and footer colours come
 * from table entries.
 */
using System.Drawing;
using App;
using App.Controls;
using App.Navigation;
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

            // Sixty-one seconds back is expected to give a fixed table entry with no count filled
            // in.
            Assert.Equal(StringTable.GetString251(), FormatHelper.ToTimeAgo(now - 61));
            Assert.Equal(string.Empty, StringTable.GetString3());
        }

        [Fact]
        public void The_theme_colours_load_from_the_configured_colours_and_the_table()
        {
            AppState.PrimaryColor = "#102030";
            AppState.SecondaryColor = "#405060";
            AppState.MenuColor = "#708090";

            Theme.ApplyTheme();

            Assert.Equal(Color.FromArgb(0x10, 0x20, 0x30), Theme.BackgroundColor);
            Assert.Equal(Color.FromArgb(0x40, 0x50, 0x60), Theme.AccentColor);
            Assert.Equal(ColorTranslator.FromHtml(StringTable.wxp()), Theme.HeaderColor);
            Assert.Equal(ColorTranslator.FromHtml(StringTable.GetString26()), Theme.FooterColor);
        }
    }
}
