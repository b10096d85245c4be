/*
 * Converts between DateTime values and second or millisecond counts since the Unix epoch, shifts
 * such counts between UTC and local time, and formats how long ago a UTC timestamp was. The
 * UTC-local shift is recomputed on every conversion by comparing the current UTC and local clocks
 * as epoch counts, so a daylight-saving change takes effect at once. Non-positive counts map to
 * DefaultDatetime in the reverse conversions.
 */
using System;
using System.Globalization;

namespace Core.Utility
{
    public class DateTimeTool
    {
        private static TimeZoneInfo _localTimeZone;
        /// <summary>
        /// Holds UTC seconds minus local seconds; at UTC+2 the local clock read as epoch seconds is
        /// 7200 larger, so this becomes -7200.
        /// </summary>
        private static long _secondsDifferenceToUTC;

        private static readonly TimeZoneInfo UTCTimeZone = TimeZoneInfo.Utc;

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// While this initialiser runs, DefaultDatetime is still default(DateTime), and
        /// RevertDateTimeFromSecond(0) returns it, so the field ends up as DateTime.MinValue rather
        /// than the epoch.
        /// </summary>
        public static readonly DateTime DefaultDatetime = RevertDateTimeFromSecond(0);

        private static void updateLocalTimeZone()
        {
            _localTimeZone = TimeZoneInfo.Local;
            // Both stamps subtract the UTC Epoch from a DateTime, and DateTime subtraction ignores
            // Kind, so the local stamp is the wall-clock time counted as if it were UTC.
            _secondsDifferenceToUTC = GetUTCDateTimeStampInSecond() - GetLocalDateTimeStampInSecond();
        }

        public static long GetUTCSecondsFromLocalSeconds(long localSeconds)
        {
            updateLocalTimeZone();
            // The offset is added: local 10:00 at UTC+2 plus -7200 seconds gives 08:00 UTC.
            return localSeconds + _secondsDifferenceToUTC;
        }

        public static long GetLocalSecondsFromUTCSeconds(long UTCSeconds)
        {
            updateLocalTimeZone();
            return UTCSeconds - _secondsDifferenceToUTC;
        }

        public static long GetUTCSecondsFromLocalDatetime(DateTime localDatetime)
        {
            return GetUTCSecondsFromLocalSeconds(ConvertDateTimeToTimestampInSecond(localDatetime));
        }

        public static DateTime GetLocalDatetimeFromUTCSeconds(long UTCSeconds)
        {
            if (UTCSeconds == 0 || UTCSeconds <= 0) return DefaultDatetime;
            // The result keeps Epoch's Kind of Utc even though it holds local wall-clock time.
            return RevertDateTimeFromSecond(GetLocalSecondsFromUTCSeconds(UTCSeconds));
        }

        public static long ConvertDateTimeToTimestampInSecond(DateTime? value)
        {
            if (!value.HasValue) return 0;
            // Kind is ignored here as well, so a local DateTime yields its wall-clock seconds
            // rather than true UTC seconds; the cast truncates fractions toward zero.
            var elapsedTime = value.Value - Epoch;
            return (long)elapsedTime.TotalSeconds;
        }

        public static long ConvertDateTimeToTimestampInMilliSecond(DateTime? value)
        {
            if (!value.HasValue) return 0;
            var elapsedTime = value.Value - Epoch;
            return (long)elapsedTime.TotalMilliseconds;
        }

        public static DateTime RevertDateTimeFromSecond(long second)
        {
            if (second == 0 || second <= 0) return DefaultDatetime;
            return Epoch.AddSeconds(second);
        }

        public static DateTime RevertDateTimeFromMilliSecond(long milliSecond)
        {
            if (milliSecond == 0 || milliSecond <= 0) return DefaultDatetime;
            return Epoch.AddMilliseconds(milliSecond);
        }



        ///// <summary>
        ///// Converts the DateTime object to a specified string format for Date-Time.
        ///// </summary>
        ///// <param name="value">The Date-Time which to be converted</param>
        ///// <param name="format">The format</param>
        ///// <returns>Returns a string formatted Date-Time </returns>
        public static string ConvertDateTimeToStringWithFormat(DateTime value, string format)
        {
            // InvariantCulture keeps separators and month names the same whatever the device
            // locale is.
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        ///// <summary>
        ///// Return local date-time
        ///// </summary>
        public static DateTime GetLocalDateTime()
        {
            return DateTime.Now;
        }

        public static long GetLocalDateTimeStampInSecond()
        {
            return ConvertDateTimeToTimestampInSecond(DateTime.Now);
        }

        public static long GetLocalDateTimeStampInMilliSecond()
        {
            return ConvertDateTimeToTimestampInMilliSecond(DateTime.Now);
        }


        public static DateTime GetUTCDateTime()
        {
            return DateTime.UtcNow;
        }

        public static long GetUTCDateTimeStampInSecond()
        {
            return ConvertDateTimeToTimestampInSecond(DateTime.UtcNow);
        }

        public static long GetUTCDateTimeStampInMilliSecond()
        {
            return ConvertDateTimeToTimestampInMilliSecond(DateTime.UtcNow);
        }

        public static string GetTimeDifferenceString(long UTCTimestampInSecond)
        {
            // Zero means the time was never set, not the epoch itself.
            if (UTCTimestampInSecond == 0)
                return  StringService.GetLocalizedString("all_last_update_never");
            var testTimestamp = UTCTimestampInSecond;
            var difference = GetUTCDateTimeStampInSecond() - testTimestamp;
            // A future timestamp gives a negative difference and also lands here as just now.
            if (difference < 60)
            {
                return StringService.GetLocalizedString("all_last_update_just_now");
            }
            if (difference < 3600)
            {
                // Math.Round uses banker's rounding by default: 90 s gives 1.5, rounded to 2; 150
                // s gives 2.5, rounded to 2; 3599 s gives 60 minutes.
                int numberOfMinute = (int)Math.Round(difference / 60.0);
                // A count of one or less takes the singular template; the same rule applies to
                // every unit below.
                if (numberOfMinute <= 1)
                    return numberOfMinute + " " + StringService.GetLocalizedString("all_template_last_update_minute_ago") ;
                else
                    return numberOfMinute + " " + StringService.GetLocalizedString("all_template_last_update_minutes_ago");
            }
            else if (difference < 86400)
            {
                int numberOfMinute = (int)Math.Round(difference / 60.0 / 60.0);
                if (numberOfMinute <= 1)
                    return numberOfMinute + " " + StringService.GetLocalizedString("all_template_last_update_hour_ago");
                else
                    return numberOfMinute + " " + StringService.GetLocalizedString("all_template_last_update_hours_ago");
            }
            else if (difference < 2629743)
            {
                // This band ends just past 30.4 days; for example 2629742 s is 30.44 days and is
                // shown as 30 days.
                int numberOfMinute = (int)Math.Round(difference / 60.0 / 60.0 / 24);
                if (numberOfMinute <= 1)
                    return numberOfMinute + " " + StringService.GetLocalizedString("all_template_last_update_day_ago");
                else
                    return numberOfMinute + " " + StringService.GetLocalizedString("all_template_last_update_days_ago");
            }
            else
            {
                // From here the rounded day count is at least 30; for example 2629743 s rounds to
                // 30 days.
                int numberOfMinute = (int)Math.Round(difference / 60.0 / 60.0 / 24);
                if (numberOfMinute >= 30.0)
                {
                    // Days are divided by the average month length and truncated: 31 days gives
                    // 1.02, so 1 month; 30 days gives 0.99, so 0, and the days wording below is
                    // used.
                    int numberOfMonth = (int)(numberOfMinute / 30.4167);
                    if (numberOfMonth > 0)
                    {
                        if (numberOfMonth >= 12)
                        {
                            // Integer division means 12 to 23 months give 1 year and 24 give 2;
                            // for example 400 days is 13 months, so 1 year, while 365 days gives
                            // 11.99 and stays 11 months.
                            int numberOfYear = numberOfMonth / 12;
                            if (numberOfYear <= 1)
                                return numberOfYear + " " + StringService.GetLocalizedString("all_template_last_update_year_ago");
                            else
                                return numberOfYear + " " + StringService.GetLocalizedString("all_template_last_update_years_ago");
                        }
                        else
                        {
                            if (numberOfMonth <= 1)
                                return numberOfMonth + " " + StringService.GetLocalizedString("all_template_last_update_month_ago");
                            else
                                return numberOfMonth + " " + StringService.GetLocalizedString("all_template_last_update_months_ago");
                        }
                    }
                    else
                    {
                        if (numberOfMinute <= 1)
                            return numberOfMinute + " " + StringService.GetLocalizedString("all_template_last_update_day_ago");
                        else
                            return numberOfMinute + " " + StringService.GetLocalizedString("all_template_last_update_days_ago");
                    }
                }
                else
                    return StringService.GetLocalizedString("all_last_update_never");
            }
        }
    }
}
