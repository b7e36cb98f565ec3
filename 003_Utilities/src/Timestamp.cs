using System;

namespace Utilities
{
    /// <summary>
    /// Unix time: seconds since 1970-01-01 00:00:00. With useUTC the seconds count UTC time, and a
    /// DateTime is converted from and to local time; without it the clock time is taken as it is.
    /// </summary>
    public static class Timestamp
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static uint ToUnixTimestamp(this DateTime dt, bool useUTC)
        {
            return (uint)ToSeconds(dt, useUTC);
        }

        public static DateTime FromUnixTimestamp(uint timestamp, bool useUTC)
        {
            if (useUTC)
                return epoch.AddSeconds(timestamp).ToLocalTime();
            return new DateTime(epoch.Ticks, DateTimeKind.Unspecified).AddSeconds(timestamp);
        }

        public static long ToUnixTimestampLong(DateTime dt)
        {
            return (long)ToSeconds(dt, true);
        }

        private static double ToSeconds(DateTime dt, bool useUTC)
        {
            if (useUTC)
                return (dt.ToUniversalTime() - epoch).TotalSeconds;
            return (new DateTime(dt.Ticks, DateTimeKind.Utc) - epoch).TotalSeconds;
        }
    }
}
