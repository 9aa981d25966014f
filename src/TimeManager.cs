using System;
using UnityEngine;

// The server's clock: the server time stamp (milliseconds) received at Initialize, moved on by the game's
// real time (serverStampMilliseconds) or by the device clock (serverStampMillisecondsBySystem).
// Until then it is the device clock.
public class TimeManager
{
    private static TimeManager sInstance;

    public static TimeManager instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new TimeManager();
            }
            return sInstance;
        }
    }

    public bool initialized;

    private long _serverStamp;
    private float _realtimeAtServerStamp;
    private long _systemStampAtServerStamp;

    private TimeManager()
    {
        SetServerStamp(SystemStampMilliseconds());
    }

    public void Initialize(long serverStampMilliseconds)
    {
        SetServerStamp(serverStampMilliseconds);
        initialized = true;
    }

    private void SetServerStamp(long stamp)
    {
        _serverStamp = stamp;
        _realtimeAtServerStamp = Time.realtimeSinceStartup;
        _systemStampAtServerStamp = SystemStampMilliseconds();
    }

    private static long SystemStampMilliseconds()
    {
        return (long)(DateTime.UtcNow - TimeUtility.ToDateTimeUTC(0)).TotalMilliseconds;
    }

    public long serverStampMilliseconds
    {
        get { return _serverStamp + (long)((Time.realtimeSinceStartup - _realtimeAtServerStamp) * 1000); }
    }

    public long serverStampMillisecondsBySystem
    {
        get { return _serverStamp + SystemStampMilliseconds() - _systemStampAtServerStamp; }
    }

    public long serverStampSeconds
    {
        get { return serverStampMilliseconds / 1000; }
    }

    public double RemainingSeconds(DateTime end)
    {
        if (end.Kind == DateTimeKind.Local)
        {
            end = end.ToUniversalTime();
        }
        return (end - TimeUtility.ToDateTimeUTC(0).AddMilliseconds(serverStampMilliseconds)).TotalSeconds;
    }

    // "01:02:03"
    public string CooldownNumFormatToTime(int seconds)
    {
        seconds = Mathf.Max(seconds, 0);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    // "1h 2m", "2m 3s" or "3s" in the player's language
    public string CDFormatStr(int seconds)
    {
        seconds = Mathf.Max(seconds, 0);
        int hours = seconds / 3600;
        int minutes = seconds / 60 % 60;
        if (hours > 0)
        {
            return Join(hours, "LOC_TIME_HOUR", minutes, "LOC_TIME_MIN");
        }
        if (minutes > 0)
        {
            return Join(minutes, "LOC_TIME_MIN", seconds % 60, "LOC_TIME_SEC");
        }
        return string.Format(LocalizationManager.Get("LOC_TIME_SEC"), seconds);
    }

    private static string Join(int major, string majorKey, int minor, string minorKey)
    {
        string text = string.Format(LocalizationManager.Get(majorKey), major);
        return minor > 0 ? text + " " + string.Format(LocalizationManager.Get(minorKey), minor) : text;
    }
}
