/*
 * Plain data classes for daily missions. They hold the template and generation entries read from
 * the tables, and the mutable status of a day's missions with per-mission progress and reward
 * flags.
 */
using System.Collections.Generic;

public class MissionTemplateInfo
{
    public string id = string.Empty;
    public EMissionType missionType;
    public string titleIcon = string.Empty;
    public int paraX = 0;
    public string paraY = "-1";
    public string descrition = string.Empty;
    public ItemInfo rewardItem = null;
}

public class MissonGenerateInfo
{
    public string missionID = string.Empty;
    public int paraX = 0;
    public string paraY = "-1";
}

public class DailyMissionsStatus
{
    /// <summary>
    /// These numeric fields all start at -1 until assigned.
    /// </summary>
    public int arenaID = -1;
    public int dayID = -1;
    public Dictionary<string, MissionStatus> missions = new Dictionary<string, MissionStatus>();
    public long endTimestamp = -1;
    public int progress = -1;
    public int rewardRecord = -1;
}

public class MissionStatus
{
    public string missionID = string.Empty;
    public int progress = -1;
    public bool isFinished;
    public bool isGotReward;
}
