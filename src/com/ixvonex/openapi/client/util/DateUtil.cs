/*
 * Formats dates for request parameters and reads the current Unix time in milliseconds. Every
 * format uses the invariant culture, so the output never depends on the machine's locale.
 */
using System;
using System.Globalization;

namespace com.ixvonex.openapi.client.util
{
    /// <summary>
    /// 请求参数中的日期与时间戳
    /// </summary>
    public class DateUtil
    {
        //随请求发送的日期格式（PARAM_NAME_DATEPATTERN），format按此格式输出
        public const string DATE_PATTERN = "yyyy-MM-dd HH:mm:ss";

        //网关日期格式：年月日时分秒毫秒加时区，如 20110726153000000+0800
        public const string OCEAN_DATE_PATTERN = "yyyyMMddHHmmssfff";

        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static string formatForOcean(DateTime date)
        {
            // This is the local zone's offset at that date, so daylight saving is honoured. The
            // hhmm custom format prints no sign, which is why the sign is added separately. For
            // example, 15:30 on 2011-07-26 in UTC+8 gives 20110726153000000+0800.
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(date);
            return date.ToString(OCEAN_DATE_PATTERN, CultureInfo.InvariantCulture)
                + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm", CultureInfo.InvariantCulture);
        }

        public static string format(DateTime date)
        {
            return date.ToString(DATE_PATTERN, CultureInfo.InvariantCulture);
        }

        public static long currentTimeMillis()
        {
            return (long)(DateTime.UtcNow - EPOCH).TotalMilliseconds;
        }

        public static string getDatePattern()
        {
            return DATE_PATTERN;
        }
    }
}
