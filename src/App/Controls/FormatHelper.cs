/*
 * Converts second counts to text and back, and converts between FILETIME values, Unix seconds and
 * DateTime. FormatDuration writes hours, minutes and seconds using one of two unit-name tables.
 * ToClockText builds a three-field string joined by ClockSeparator. ParseDurationToSeconds reads
 * either that clock form or number-plus-unit text back into seconds. ToTimeAgo and
 * ToFriendlyDuration render elapsed spans as phrases. The unit tables are shared static state
 * ordered seconds, minutes, hours, matching the 60-to-the-power-of-index weights used when
 * parsing.
 */
using App;
using System;

namespace App.Controls
{
    public static class FormatHelper
    {
        /// <summary>
        /// Ordered by magnitude: FormatDuration reads index 2 as hours, 1 as minutes and 0 as
        /// seconds.
        /// </summary>
        private static string[] longUnitNames = new string[] { StringTable.GetString260(), StringTable.GetString261(), StringTable.GetString262() };
        /// <summary>
        /// Same order as longUnitNames, and ParseDurationToSeconds matches unit prefixes against
        /// this table, so an entry's position sets its multiplier of 60 to the power of the index.
        /// </summary>
        private static string[] shortUnitNames = new string[] { StringTable.GetString263(), StringTable.GetString264(), StringTable.GetString265() };
        public static string ClockSeparator = StringTable.GetString266();
        public static string ToLongDuration(this string seconds)
        {
            return FormatDuration(seconds, longUnitNames);
        }
        public static string ToLongDuration(int seconds)
        {
            return FormatDuration(seconds.ToString(), longUnitNames);
        }
        public static string ToShortDuration(this string seconds)
        {
            return FormatDuration(seconds, shortUnitNames);
        }
        public static string ToShortDuration(int seconds)
        {
            return FormatDuration(seconds.ToString(), shortUnitNames);
        }
        /// <summary>
        /// Each value is truncated toward zero by the cast to long, so 90.9 is formatted as 90
        /// seconds.
        /// </summary>
        public static string[] ToDurationTexts(this double[] values)
        {
            string[] texts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                texts[i] = ToShortDuration(((long)values[i]).ToString());
            }
            return texts;
        }
        public static string SecondsTextToClock(this string seconds)
        {
            return ToClockText(Convert.ToInt64(seconds));
        }
        /// <summary>
        /// Whole hours are taken first, then minutes from the rest, then leftover seconds. Each
        /// field is preceded by the GetString11 padding when it is below 10 and by the GetString3
        /// one otherwise. For 3725 that gives hours 1, remaining 125, minutes 2, seconds 5. Hours
        /// are not capped, so 360000 gives an hours field of 100.
        /// </summary>
        public static string ToClockText(long seconds)
        {
            long remaining = Convert.ToInt64(seconds);

            string start = StringTable.GetString3();
            long hours = remaining / 3600;
            string pad = StringTable.GetString3();
            if (hours < 10)
                pad = StringTable.GetString11();
            string hoursText = start + pad + hours.ToString() + ClockSeparator;
            remaining -= (hours * 3600);
            pad = StringTable.GetString3();
            long minutes = remaining / 60;
            if (minutes < 10)
                pad = StringTable.GetString11();
            string minutesText = hoursText + pad + minutes.ToString() + ClockSeparator;
            remaining -= (minutes * 60);
            pad = StringTable.GetString3();
            if (remaining < 10)
                pad = StringTable.GetString11();
            return minutesText + pad + remaining.ToString();
        }
        /// <summary>
        /// Text that contains ClockSeparator and is exactly 8 characters long is read by fixed
        /// positions as hours, minutes and seconds (characters 0-1, 3-4, 6-7), so the fields 01,
        /// 02, 05 give 3725. Returns the total as decimal text.
        /// </summary>
        public static string ParseDurationToSeconds(this string text)
        {
            int total = 0;
            if (text.Contains(ClockSeparator) && text.Length == 8)
            {
                total = (3600 * Convert.ToInt32(text.Substring(0, 2))) + (60 * Convert.ToInt32(text.Substring(3, 2))) + Convert.ToInt32(text.Substring(6, 2));
                return total.ToString();
            }
            string number = StringTable.GetString3();
            string unit = StringTable.GetString3();
            int prefixLength = 1;
            // Other text is split into runs of ASCII digits (codes 48 to 57) and non-digit unit
            // text. When a digit arrives after a unit whose trimmed length exceeds prefixLength,
            // the pending number is weighted and both buffers are reset. A shorter unit does not
            // close the number, so the next digits are appended to it.
            foreach (char c in text.ToCharArray())
            {
                int code = c;
                if (code >= 48 && code <= 57)
                {
                    string unitText = unit.Trim();
                    if (unitText.Length > prefixLength)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            // Only the first prefixLength characters are compared, lowercased on
                            // the input side. A unit beginning like shortUnitNames[1] adds the
                            // number times 60, so 5 followed by such a unit adds 300.
                            if (unitText.Substring(0, prefixLength).ToLower().Equals(shortUnitNames[i].Substring(0, prefixLength)))
                            {
                                total = total + (Convert.ToInt32(number) * Convert.ToInt32(Math.Pow(60, i)));
                            }
                        }
                        unit = StringTable.GetString3();
                        number = StringTable.GetString3();
                    }
                    number += c.ToString();
                }
                else
                {
                    unit += c.ToString();
                }
            }
            // The last number counts only if unit text follows it; a trailing bare number adds
            // nothing.
            string lastUnit = unit.Trim();
            if (lastUnit.Length > prefixLength)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (lastUnit.Substring(0, prefixLength).ToLower().Equals(shortUnitNames[i].Substring(0, prefixLength)))
                    {
                        total = total + (Convert.ToInt32(number) * Convert.ToInt32(Math.Pow(60, i)));
                    }
                }
            }
            return total.ToString();
        }
        /// <summary>
        /// The tests are strict, so exactly 3600 is written as 60 minutes and exactly 60 as 60
        /// seconds. For 3661: hours 1, remaining 61, minutes 1, remaining 1, seconds 1. GetString72
        /// is appended to a unit only when its count is above 1, and GetString49 follows the number
        /// and joins the parts.
        /// </summary>
        private static string FormatDuration(string seconds, string[] unitNames)
        {
            long remaining = Convert.ToInt64(seconds);
            string result = StringTable.GetString3();
            if (remaining > 3600)
            {
                long hours = remaining / 3600;
                string suffix = StringTable.GetString3();
                if (hours > 1)
                    suffix = StringTable.GetString72();
                result = result + hours.ToString() + StringTable.GetString49() + unitNames[2] + suffix + StringTable.GetString49();
                remaining -= (hours * 3600);
            }
            if (remaining > 60)
            {
                long minutes = remaining / 60;
                string suffix = StringTable.GetString3();
                if (minutes > 1)
                    suffix = StringTable.GetString72();
                result = result + minutes.ToString() + StringTable.GetString49() + unitNames[1] + suffix + StringTable.GetString49();
                remaining -= (minutes * 60);
            }
            // The length test makes a seconds part appear even when no seconds remain, as long as
            // nothing was written before it.
            if (remaining > 0 || result.Length == 0)
            {
                string suffix = StringTable.GetString3();
                if (remaining > 1)
                    suffix = StringTable.GetString72();
                result = result + remaining.ToString() + StringTable.GetString49() + unitNames[0] + suffix;
            }
            return result;
        }
        /// <summary>
        /// Elapsed seconds are split by integer division into minutes, hours, days, weeks and
        /// years. The first bucket under its limit wins: seconds under 60, minutes under 60, hours
        /// under 24, days under 28, then weeks while years is 0, else years. For 100 days: years is
        /// 0, so 14 weeks is formatted. Fewer than 2 seconds, including negative values from future
        /// times, gives the GetString249 text.
        /// </summary>
        public static string ToTimeAgo(long unixSeconds)
        {
            long seconds = StringHelpers.FileTimeToUnixSeconds(DateTime.Now.ToFileTime()) - unixSeconds;
            long minutes = seconds / 60;
            long hours = minutes / 60;
            long days = hours / 24;
            long weeks = days / 7;
            long years = days / 365;
            if (seconds < 60)
            {
                if (seconds >= 2)
                    return String.Format(StringTable.GetString248(), seconds);
                return StringTable.GetString249();
            }
            if (minutes < 60)
            {
                if (minutes != 1)
                    return String.Format(StringTable.GetString250(), minutes);
                return StringTable.GetString251();
            }
            if (hours < 24)
            {
                if (hours != 1)
                    return String.Format(StringTable.GetString252(), hours);
                return StringTable.GetString253();
            }
            if (days < 28)
            {
                if (days != 1)
                    return String.Format(StringTable.GetString254(), days);
                return StringTable.GetString255();
            }
            if (years < 1)
            {
                if (weeks != 1)
                    return String.Format(StringTable.GetString256(), weeks);
                return StringTable.GetString257();
            }
            if (years != 1)
                return String.Format(StringTable.GetString258(), years);
            return StringTable.GetString259();
        }
        /// <summary>
        /// DateTime.Now.ToFileTime converts local time to UTC, so the result is UTC-based Unix
        /// seconds.
        /// </summary>
        public static long NowInUnixSeconds()
        {
            return FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
        }
        /// <summary>
        /// epochFileTime is the FILETIME tick count at the Unix epoch, and ticks are 100 ns, so
        /// dividing by 10,000,000 yields seconds. Values below the epoch are returned unchanged, so
        /// a value already in Unix seconds comes back as is.
        /// </summary>
        public static long FileTimeToUnixSeconds(long fileTime)
        {
            long epochFileTime = 116444736000000000;
            if (fileTime < epochFileTime)
                return fileTime;
            return ((fileTime - epochFileTime) / 10000000);
        }
        public static long ToUnixSeconds(DateTime time)
        {
            return FileTimeToUnixSeconds(time.ToFileTimeUtc());
        }
        /// <summary>
        /// The epoch value has Unspecified kind, which ConvertTimeFromUtc treats as UTC before
        /// shifting it to the local zone. The seconds are cast to int before they are added.
        /// </summary>
        public static DateTime FromUnixSeconds(long unixSeconds)
        {
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0);
            time = time.AddSeconds((int)unixSeconds);
            TimeZoneInfo localZone = TimeZoneInfo.Local;
            time = TimeZoneInfo.ConvertTimeFromUtc(time, localZone);
            return time;
        }
        /// <summary>
        /// Returns the GetString3 text for counts of 1 or less and suffix for larger counts.
        /// </summary>
        private static string Plural(int count, string suffix = "s")
        {
            if (count <= 1)
                return StringTable.GetString3();
            return suffix;
        }
        /// <summary>
        /// A unit is written when it or the next larger unit is non-zero, so a zero hours field
        /// still follows days. For 1 day, 0 h, 5 min, 0 s, the days, hours, minutes and seconds
        /// parts are all written. Trim strips whitespace from both ends.
        /// </summary>
        public static string ToFriendlyDuration(TimeSpan span)
        {
            string text = StringTable.GetString3();
            if (span.Days > 0)
            {
                text = text + span.Days.ToString() + StringTable.GetString71() + Plural(span.Days, StringTable.GetString72()) + StringTable.GetString49();
            }
            if (span.Days > 0 || span.Hours > 0)
            {
                text = text + span.Hours.ToString() + StringTable.GetString73() + Plural(span.Hours, StringTable.GetString72()) + StringTable.GetString49();
            }
            if (span.Hours > 0 || span.Minutes > 0)
            {
                text = text + span.Minutes.ToString() + StringTable.GetString74() + Plural(span.Minutes, StringTable.GetString72()) + StringTable.GetString49();
            }
            if (span.Minutes > 0 || span.Seconds > 0)
            {
                text = text + span.Seconds.ToString() + StringTable.GetString75() + Plural(span.Seconds, StringTable.GetString72()) + StringTable.GetString49();
            }
            return text.Trim();
        }
        /// <summary>
        /// unixSeconds goes straight to ToTimeAgo; the converted DateTime plays no part in the
        /// result.
        /// </summary>
        public static string UnixToTimeAgo(long unixSeconds)
        {
            var time = FromUnixSeconds(unixSeconds);
            return ToTimeAgo(unixSeconds);
        }
        /// <summary>
        /// Times at or before now give the GetString3 text; otherwise the remaining span is passed
        /// to StringHelpers.DescribeDuration.
        /// </summary>
        public static string TimeUntil(DateTime time)
        {
            if (DateTime.Now >= time)
                return StringTable.GetString3();
            TimeSpan remaining = time.Subtract(DateTime.Now);
            return StringHelpers.DescribeDuration(remaining);
        }
        /// <summary>
        /// Only the year, month and day are kept; the result has Unspecified kind whatever the
        /// input's kind.
        /// </summary>
        public static DateTime TruncateToDate(DateTime time)
        {
            return new DateTime(time.Year, time.Month, time.Day);
        }
    }
}
