/*
 * Gives a DateTime's offset from the Unix epoch as a TimeSpan.
 */
using System;

public static class DateTimeExtensions
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static TimeSpan SinceUnix(this DateTime time)
    {
        // Unspecified times are treated as local before converting.
        return time.ToUniversalTime() - UnixEpoch;
    }
}
