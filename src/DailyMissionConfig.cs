/*
 * Loads three XML tables for daily missions into static dictionaries and serves lookups from them.
 * LoadXML clears all three dictionaries, then loads mission templates, the day-and-arena mission
 * lists and the arena reward lists in that order. Each loader asks ResourceManager for the text
 * first and falls back to a Resources TextAsset of the same name. The getters only read the
 * dictionaries, so they return null or fall back until LoadXML has filled them, and a lookup miss
 * is logged rather than thrown.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;
using System;


/// <summary>
/// 初级日常任务生成脚本
/// </summary>

public  class DailyMissionConfig
{
    public const string DAILY_MISSION_FILE = "DailyMissionsBank";
    public const string DAILY_MISSION_GENERATE = "DailyMissions";
    public const string DAILY_MISSION_REWARD = "DailyMissionsRewards";

    /// <summary>
    /// Maps each arena to its reward rows in file order, each row pairing a Progress value with its
    /// item.
    /// </summary>
    public static Dictionary<int, List<Tuple<int, ItemInfo>>> missionRewardsInfos = new Dictionary<int, List<Tuple<int, ItemInfo>>>();
    /// <summary>
    /// Maps each mission ID to its template. A repeated ID in the bank updates the same instance,
    /// so the later row's values win.
    /// </summary>
    public static Dictionary<string, MissionTemplateInfo> missionTemplateInfos = new Dictionary<string, MissionTemplateInfo>();
    /// <summary>
    /// Maps each day ID to its arenas, and each arena to its mission IDs in file order, with
    /// repeated IDs kept.
    /// </summary>
    public static Dictionary<int, Dictionary<int, List<string>>> allDailyMissionDic = new Dictionary<int, Dictionary<int, List<string>>>();

    public static MissionTemplateInfo GetMissionTemplate(string id)
    {
        MissionTemplateInfo template = null;
        // On a miss the warning is logged and null is returned, so callers must handle null.
        if (!missionTemplateInfos.TryGetValue(id, out template))
        {
            Debugger.Log("<color=red>no such mission template:</color>" + id);
            Debug.LogWarning("no such mission template:" + id);
        }
        return template;
    }

    public static List<Tuple<int,ItemInfo>> GetMissionRewardList(int arena)
    {
        List<Tuple<int,ItemInfo>> retList = null;
        // A missing arena yields null after the warning.
        if (!missionRewardsInfos.TryGetValue(arena, out retList))
        {
            Debugger.Log("<color=red>no such Mission Reward</color>");
            Debug.LogWarning("no such Mission Reward");
        }
        return retList;
    }

    /// <summary>
    /// 根据战场天数获取任务，传出报存对应任务的dic
    /// </summary>
    public static bool GetArenaToDailyMissionsByDayID(int dayID,out Dictionary<int, List<string>> retDic)
    {
        bool result = false;
        // Both branches report true. On a miss, TryGetValue leaves retDic null and the loop
        // replaces it with the first day's value in enumeration order. If no days are loaded, it
        // stays null.
        if (allDailyMissionDic.TryGetValue(dayID, out retDic))
        {
            result = true;
        }
        else
        {
            result = true;
            Debugger.Log("<color=red>no such DayID </color>");
            Debug.LogWarning("no such DayID");
            foreach(var item in allDailyMissionDic)
            {
                retDic = item.Value;
                break;
            }
        }

        return result;
    }

    public static bool LoadXML()
    {
        bool reslut = true;
        missionRewardsInfos.Clear();
        missionTemplateInfos.Clear();
        allDailyMissionDic.Clear();

        // The && short-circuits. If the mission bank fails, the later two tables are not loaded
        // and stay empty after the Clear calls above, and the method returns false.
        reslut = reslut && LoadMission(DAILY_MISSION_FILE);
        reslut = reslut && LoadMissionGenerated(DAILY_MISSION_GENERATE);
        reslut = reslut && LoadReward(DAILY_MISSION_REWARD);
        return reslut;
    }

    static bool LoadMission(string fileName)
    {
        // A null result falls back to Resources.Load, and false is returned only when both sources
        // have nothing.
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(fileName,true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(fileName);
            if (null != asset)
            {
                return ParseMissionContent(asset.text);
            }
        }
        else
        {
            return ParseMissionContent(content);
        }

        return false; 
    }

    static bool LoadMissionGenerated(string fileName)
    {
        // Uses the same lookup order as LoadMission and feeds the day-and-arena parser.
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(fileName, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(fileName);
            if (null != asset)
            {
                return ParseMissionGeneratedContent(asset.text);
            }
        }
        else
        {
            return ParseMissionGeneratedContent(content);
        }

        return false;
    }

    static bool LoadReward(string fileName)
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(fileName, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(fileName);
            if (null != asset)
            {
                return ParseRewardContent(asset.text);
            }
        }
        else
        {
            return ParseRewardContent(content);
        }

        return false;
    }

    public static bool ParseMissionContent(string content)
    {
        bool result = false;
        try
        {
            using (StringReader reader = new StringReader(content))
            {
                XmlDocument xml = new XmlDocument();
                // Stops the parser from resolving external resources referenced by the document.
                xml.XmlResolver = null;
                xml.Load(reader);

                XmlNodeList list = xml.SelectNodes("MissionBank/Mission");
                for (int i = 0; i < list.Count; ++i)
                {
                    XmlNode node = list[i];
                    // Indexing a missing child element returns null. A row without MissionID,
                    // TitleIcon, ItemID, ItemNum, MissionType or Desc therefore throws here or
                    // below, and the whole parse returns false with the earlier rows already
                    // stored.
                    string id = BattleDataHelper.ToString(node["MissionID"].InnerText);
                    string icon = BattleDataHelper.ToString(node["TitleIcon"].InnerText);

                    MissionTemplateInfo info = null;
                    if (!missionTemplateInfos.TryGetValue(id, out info))
                    {
                        info = new MissionTemplateInfo();
                        missionTemplateInfos[id] = info;
                    }

                    info.id = id;
                    info.titleIcon = icon;
                    string type = BattleDataHelper.ToString(node["ItemID"].InnerText);
                    int val = BattleDataHelper.ToInt32(node["ItemNum"].InnerText);
                    ItemType itemType = ItemTypeUtilty.GetType(type);

                    ItemInfo itemInfo = new ItemInfo();
                    itemInfo.id = type;
                    itemInfo.count = val;
                    itemInfo.type = itemType;
  
                    info.rewardItem = itemInfo;

                    // Enum.Parse is case-sensitive and throws on a name not defined in
                    // EMissionType, which fails the parse like any other error.
                    info.missionType = (EMissionType)Enum.Parse(typeof(EMissionType), node["MissionType"].InnerText);
                    // ParaX and ParaY are optional. When they are absent, a new template keeps its
                    // defaults of 0 and "-1", and a repeated ID keeps the values from its earlier
                    // row.
                    if(node["ParaX"]!=null)
                        info.paraX = BattleDataHelper.ToInt32(node["ParaX"].InnerText);

                    if (node["ParaY"] != null)
                        info.paraY = BattleDataHelper.ToString(node["ParaY"].InnerText);

                    info.descrition = BattleDataHelper.ToString(node["Desc"].InnerText);
                }

                result = true;
            }
        }
        catch (Exception e)
        {
            // Errors are logged and not rethrown, so the caller only sees result staying false.
            Debugger.Log("<color=red>some exception in DailyMissionsBank</color>");
            Debug.LogError(e.Message);
        }
        return result;
    }

    /// <summary>
    /// 解析初级日常任务生产XML
    /// </summary>
    public static bool ParseMissionGeneratedContent(string content)
    {
        bool result = false;

        try
        {
            using (StringReader reader = new StringReader(content))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(reader);
                // Only Mission elements directly under a DailyMissions root element are read.
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("DailyMissions/Mission");

                for (int i = 0; i < xmlNodeList.Count; i++)
                {
                    XmlNode node = xmlNodeList[i];
                    int missionDay = BattleDataHelper.ToInt32(node["MissionDayID"].InnerText);
                    int arena = BattleDataHelper.ToInt32(node["Arena"].InnerText);
                    string missionID = BattleDataHelper.ToString(node["Mission"].InnerText);

                    // Builds the nested map lazily. Rows (day 1, arena 2, m1), (1, 2, m2) and (1,
                    // 3, m3) give {1: {2: [m1, m2], 3: [m3]}}.
                    if (!allDailyMissionDic.ContainsKey(missionDay))
                    {
                        Dictionary<int, List<string>> dayInfo = new Dictionary<int, List<string>>();
                        allDailyMissionDic.Add(missionDay, dayInfo);
                        dayInfo[arena] = new List<string>();
                        dayInfo[arena].Add(missionID);

                    }
                    else
                    {
                        if (allDailyMissionDic[missionDay].ContainsKey(arena))
                        {
                            allDailyMissionDic[missionDay][arena].Add(missionID);
                        }
                        else
                        {
                            allDailyMissionDic[missionDay][arena] = new List<string>();
                            allDailyMissionDic[missionDay][arena].Add(missionID);
                        }
                    }
                }
                result = true;
            }
        }
        catch (Exception e)
        {
            Debugger.Log("<color=red>some exception in DailyMissions</color>");
            Debug.LogError(e.Message);
        }
        return result;
    }

    public static bool ParseRewardContent(string content)
    {
        bool result = false;

        try
        {
            using (StringReader reader = new StringReader(content))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(reader);
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("DailyMissionsRewards/Rewards");

                for (int i = 0; i < xmlNodeList.Count; i++)
                {
                    XmlNode node = xmlNodeList[i];
                    int arena = BattleDataHelper.ToInt32(node["Arena"].InnerText);
                    int progress = BattleDataHelper.ToInt32(node["Progress"].InnerText);

                    string type = BattleDataHelper.ToString(node["ItemID"].InnerText);
                    int val = BattleDataHelper.ToInt32(node["ItemNum"].InnerText);
                    ItemType itemType = ItemTypeUtilty.GetType(type);

                    ItemInfo itemInfo = new ItemInfo();
                    itemInfo.id = type;
                    itemInfo.count = val;
                    itemInfo.type = itemType;

                    List<Tuple<int, ItemInfo>> list = null;
                    if (!missionRewardsInfos.TryGetValue(arena, out list))
                    {
                        list = new List<Tuple<int, ItemInfo>>();
                        missionRewardsInfos[arena] = list;
                    }

                    // Rows are appended without sorting, so each arena's list keeps the file order
                    // of its rows.
                    Tuple<int, ItemInfo> tuple = new Tuple<int, ItemInfo>();
                    tuple.Item1 = progress;
                    tuple.Item2 = itemInfo;
                    list.Add(tuple);
                }
                result = true;
            }
        }
        catch (Exception e)
        {
            // Unlike the other parsers, this one rethrows, so a bad reward table propagates out of
            // LoadXML instead of returning false.
            Debug.LogError(e.Message);
            throw;
        }

        return result;
    }
}
