using System;

// Unix time stamps in seconds.
public static class TimeUtility
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long timeStampUTC
    {
        get { return UTCToStamp(DateTime.UtcNow); }
    }

    public static DateTime ToDateTimeUTC(long stamp)
    {
        return Epoch.AddSeconds(stamp);
    }

    public static DateTime ToDateTime(long stamp)
    {
        return ToDateTimeUTC(stamp).ToLocalTime();
    }

    public static long UTCToStamp(DateTime time)
    {
        if (time.Kind == DateTimeKind.Local)
        {
            time = time.ToUniversalTime();
        }
        return (long)(time - Epoch).TotalSeconds;
    }
}
