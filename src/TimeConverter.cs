/*
 * Converts between second counts and text: unit-named durations, countdown strings built from
 * hours, minutes and seconds with the divider string, and parsing back to seconds. It also turns
 * Unix-style second timestamps to and from Windows file times and DateTime, and formats relative
 * "ago" text and TimeSpans. Unit names, separators and plural suffixes all come from
 * Localization.Strings, in two unit sets indexed as seconds, minutes and hours.
 */
using System;

public static class TimeConverter
{
    private static string[] shortUnits = new string[] { Localization.Strings.sow(), Localization.Strings.sox(), Localization.Strings.soy() };
    private static string[] verboseUnits = new string[] { Localization.Strings.soz(), Localization.Strings.spa(), Localization.Strings.spb() };
    public static string divider = Localization.Strings.spc();

    public static string ToHMS(this string valInSec)
    {
        return FormatDuration(valInSec, shortUnits);
    }

    public static string ToHMS(int val)
    {
        return FormatDuration(val.ToString(), shortUnits);
    }

    public static string ToVerboseHMS(this string valInSec)
    {
        return FormatDuration(valInSec, verboseUnits);
    }

    public static string ToVerboseHMS(int val)
    {
        return FormatDuration(val.ToString(), verboseUnits);
    }

    /// <summary>
    /// Each double is truncated to a whole number of seconds before formatting.
    /// </summary>
    public static string[] ToVerboseHMS(this double[] valsInSec)
    {
        string[] result = new string[valsInSec.Length];
        for (int i = 0; i < valsInSec.Length; i++)
        {
            result[i] = ToVerboseHMS(((long)valsInSec[i]).ToString());
        }
        return result;
    }

    public static string ToCountDownHMS(this string valInSec)
    {
        return ToCountDownHMS(Convert.ToInt64(valInSec));
    }

    /// <summary>
    /// Hours are not wrapped at 24, so 90000 seconds shows 25 hours. Each of the three fields gets
    /// the sfh string in front when it is below 10, and the sez string otherwise.
    /// </summary>
    public static string ToCountDownHMS(long valInSec)
    {
        long remaining = valInSec;
        string prefix = Localization.Strings.sez();

        long hours = remaining / 3600L;
        string pad = Localization.Strings.sez();
        if (hours < 10L)
        {
            pad = Localization.Strings.sfh();
        }
        string withHours = prefix + pad + hours.ToString() + divider;
        remaining -= hours * 3600L;

        pad = Localization.Strings.sez();
        long minutes = remaining / 60L;
        if (minutes < 10L)
        {
            pad = Localization.Strings.sfh();
        }
        string withMinutes = withHours + pad + minutes.ToString() + divider;
        remaining -= minutes * 60L;

        pad = Localization.Strings.sez();
        if (remaining < 10L)
        {
            pad = Localization.Strings.sfh();
        }
        return withMinutes + pad + remaining.ToString();
    }

    /// <summary>
    /// Eight-character input containing the divider is read as two-digit fields at offsets 0, 3 and
    /// 6; fields 01, 02 and 03 give 3600 + 120 + 3 = 3723.
    /// </summary>
    public static string ToSec(this string valInHMS)
    {
        int total = 0;
        if (valInHMS.Contains(divider) && valInHMS.Length == 8)
        {
            total = 3600 * Convert.ToInt32(valInHMS.Substring(0, 2)) + 60 * Convert.ToInt32(valInHMS.Substring(3, 2)) + Convert.ToInt32(valInHMS.Substring(6, 2));
            return total.ToString();
        }

        string number = Localization.Strings.sez();
        string unit = Localization.Strings.sez();
        int prefixLength = 1;
        // Digits collect into number and other characters into unit. When a digit follows a unit
        // longer than one trimmed character, that pair is settled: the unit's lowercased first
        // letter is matched against verboseUnits, and index 0, 1 or 2 adds the number times 1, 60
        // or 3600.
        foreach (char c in valInHMS.ToCharArray())
        {
            if (c >= '0' && c <= '9')
            {
                string trimmedUnit = unit.Trim();
                if (trimmedUnit.Length > prefixLength)
                {
                    for (int power = 0; power < 3; power++)
                    {
                        if (trimmedUnit.Substring(0, prefixLength).ToLower().Equals(verboseUnits[power].Substring(0, prefixLength)))
                        {
                            total += Convert.ToInt32(number) * Convert.ToInt32(Math.Pow(60d, power));
                        }
                    }
                    unit = Localization.Strings.sez();
                    number = Localization.Strings.sez();
                }
                number += c.ToString();
            }
            else
            {
                unit += c.ToString();
            }
        }

        // The final number and unit pair has no digit after it to trigger settlement, so it is
        // settled here the same way.
        string lastUnit = unit.Trim();
        if (lastUnit.Length > prefixLength)
        {
            for (int power = 0; power < 3; power++)
            {
                if (lastUnit.Substring(0, prefixLength).ToLower().Equals(verboseUnits[power].Substring(0, prefixLength)))
                {
                    total += Convert.ToInt32(number) * Convert.ToInt32(Math.Pow(60d, power));
                }
            }
        }
        return total.ToString();
    }

    private static string FormatDuration(string valInSec, string[] units)
    {
        long remaining = Convert.ToInt64(valInSec);
        string result = Localization.Strings.sez();

        // Hours appear only above 3600 seconds and minutes only above 60 seconds. For 3725, the
        // result is 1 hour with no suffix, 2 minutes with the shq suffix and 5 seconds with the
        // shq suffix.
        if (remaining > 3600L)
        {
            long hours = remaining / 3600L;
            string plural = Localization.Strings.sez();
            if (hours > 1L)
            {
                plural = Localization.Strings.shq();
            }
            result = result + hours.ToString() + Localization.Strings.sgt() + units[2] + plural + Localization.Strings.sgt();
            remaining -= hours * 3600L;
        }

        if (remaining > 60L)
        {
            long minutes = remaining / 60L;
            string plural = Localization.Strings.sez();
            if (minutes > 1L)
            {
                plural = Localization.Strings.shq();
            }
            result = result + minutes.ToString() + Localization.Strings.sgt() + units[1] + plural + Localization.Strings.sgt();
            remaining -= minutes * 60L;
        }

        // The seconds entry is also written when the result has length zero, so input that yields
        // no hours or minutes still produces a seconds entry.
        if (remaining > 0L || result.Length == 0)
        {
            string plural = Localization.Strings.sez();
            if (remaining > 1L)
            {
                plural = Localization.Strings.shq();
            }
            result = result + remaining.ToString() + Localization.Strings.sgt() + units[0] + plural;
        }
        return result;
    }

    public static string TimeAgoFormat(long phpTimeStamp)
    {
        // Elapsed whole seconds since the timestamp, derived from the same total at each unit
        // level. From 28 days up to one year the text is in weeks: 40 days gives 5 weeks.
        long seconds = Common.CSharpToPhPTime(DateTime.Now.ToFileTime()) - phpTimeStamp;
        long minutes = seconds / 60L;
        long hours = minutes / 60L;
        long days = hours / 24L;
        long weeks = days / 7L;
        long years = days / 365L;

        if (seconds < 60L)
        {
            // Under two seconds, the fixed sol text is used instead of a count.
            if (seconds >= 2L)
            {
                return string.Format(Localization.Strings.sok(), seconds);
            }
            return Localization.Strings.sol();
        }
        if (minutes < 60L)
        {
            if (minutes != 1L)
            {
                return string.Format(Localization.Strings.som(), minutes);
            }
            return Localization.Strings.son();
        }
        if (hours < 24L)
        {
            if (hours != 1L)
            {
                return string.Format(Localization.Strings.soo(), hours);
            }
            return Localization.Strings.sop();
        }
        if (days < 28L)
        {
            if (days != 1L)
            {
                return string.Format(Localization.Strings.soq(), days);
            }
            return Localization.Strings.sor();
        }
        if (years < 1L)
        {
            if (weeks != 1L)
            {
                return string.Format(Localization.Strings.sos(), weeks);
            }
            return Localization.Strings.sot();
        }
        if (years != 1L)
        {
            return string.Format(Localization.Strings.sou(), years);
        }
        return Localization.Strings.sov();
    }

    public static long PhpNowTimestamp()
    {
        return CSharpToPhPTime(DateTime.Now.ToFileTime());
    }

    /// <summary>
    /// 116444736000000000 is the Windows file time of 1970-01-01 UTC, in 100-nanosecond ticks.
    /// Dividing the difference by 10,000,000 gives Unix seconds, so the epoch plus 600,000,000
    /// ticks gives 60. Values below the epoch are returned unchanged.
    /// </summary>
    public static long CSharpToPhPTime(long timeStamp)
    {
        long unixEpochFileTime = 116444736000000000L;
        if (timeStamp < unixEpochFileTime)
        {
            return timeStamp;
        }
        return (timeStamp - unixEpochFileTime) / 10000000L;
    }

    public static long CSharpToPhPTime(DateTime date)
    {
        return CSharpToPhPTime(date.ToFileTimeUtc());
    }

    public static DateTime GetDateTime(long phpTimeStamp)
    {
        DateTime date = new DateTime(1970, 1, 1, 0, 0, 0);
        // The seconds are added to a Kind-unspecified 1970 date, which ConvertTimeFromUtc then
        // treats as UTC.
        date = date.AddSeconds((int)phpTimeStamp);
        TimeZoneInfo localZone = TimeZoneInfo.Local;
        date = TimeZoneInfo.ConvertTimeFromUtc(date, localZone);
        return date;
    }

    /// <summary>
    /// Counts of one or less get the sez string, and larger counts get the suffix.
    /// </summary>
    private static string Plural(int count, string suffix = "s")
    {
        if (count <= 1)
        {
            return Localization.Strings.sez();
        }
        return suffix;
    }

    /// <summary>
    /// Each unit is written when it or the next larger unit is nonzero. One day and five minutes
    /// gives days, 0 hours, 5 minutes with the shq suffix, and 0 seconds.
    /// </summary>
    public static string FormatTimeSpan(TimeSpan span)
    {
        string result = Localization.Strings.sez();
        if (span.Days > 0)
        {
            result = result + span.Days.ToString() + Localization.Strings.shp() + Plural(span.Days, Localization.Strings.shq()) + Localization.Strings.sgt();
        }
        if (span.Days > 0 || span.Hours > 0)
        {
            result = result + span.Hours.ToString() + Localization.Strings.shr() + Plural(span.Hours, Localization.Strings.shq()) + Localization.Strings.sgt();
        }
        if (span.Hours > 0 || span.Minutes > 0)
        {
            result = result + span.Minutes.ToString() + Localization.Strings.shs() + Plural(span.Minutes, Localization.Strings.shq()) + Localization.Strings.sgt();
        }
        if (span.Minutes > 0 || span.Seconds > 0)
        {
            result = result + span.Seconds.ToString() + Localization.Strings.sht() + Plural(span.Seconds, Localization.Strings.shq()) + Localization.Strings.sgt();
        }
        return result.Trim();
    }

    public static string GetDateCountDown(long phpTimeStamp)
    {
        return GetDateCountDown(GetDateTime(phpTimeStamp));
    }

    /// <summary>
    /// Dates at or before now return the sez string. Later dates are formatted with
    /// Common.FormatTimeSpan, not with FormatTimeSpan above.
    /// </summary>
    public static string GetDateCountDown(DateTime date)
    {
        if (DateTime.Now >= date)
        {
            return Localization.Strings.sez();
        }
        return Common.FormatTimeSpan(date.Subtract(DateTime.Now));
    }

    /// <summary>
    /// Keeps year, month and day and drops the time of day.
    /// </summary>
    public static DateTime GetDayDateOnly(DateTime date)
    {
        return new DateTime(date.Year, date.Month, date.Day);
    }
}
