/*
 * Holds three tables of event configuration (event battles, daily solo missions and daily solo
 * rank rewards) in one shared instance made by the static constructor. LoadXML fills each table
 * from an XML text asset. It asks ResourceManager first and falls back to Resources.Load under the
 * same name, and it skips any table that already has entries. Each parser walks its root's
 * records, builds one object per record and stores it by integer id; a repeated id replaces the
 * battle or solo entry but extends the reward entry. The TryGet methods only read these
 * dictionaries, so they find nothing until LoadXML has filled them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Rank rewards for one id. rewards maps each rank range's upper bound to its items, and ranks
/// holds those same bounds sorted ascending once parsing ends, which the rank lookup depends on.
/// </summary>
public class DailySoloRewardTemplateInfo
{
    public int id;
    public List<int> ranks = new List<int>();
    public Dictionary<int, List<ItemInfo>> rewards = new Dictionary<int, List<ItemInfo>>();
}

/// <summary>
/// These defaults stay when a SoloInfo record omits the matching child; id is always overwritten by
/// the SoloID attribute.
/// </summary>
public class DailySoloTemplateInfo
{
    public int id=1;
    public string eventId = string.Empty;
    public int battleId=100001;
    public string displayName = string.Empty;
    public string description = string.Empty;
    public string dayTitle = string.Empty;
}

public class EventDataManager
{
    /// <summary>
    /// Asset names, passed unchanged to both ResourceManager and Resources.Load.
    /// </summary>
    const string DAILY_SOLO_INFO_XML_FILENAME = "SoloConfig";
    const string DAILY_SOLO_REWARD_XML_FILENAME = "SoloReward";
    const string EVENT_BATTLE_INFO_XML_FILENAME = "EventBattleData";
    /// <summary>
    /// The private constructor keeps other code from making a second instance, so every caller
    /// shares the same three dictionaries.
    /// </summary>
    static readonly EventDataManager _instance;
    Dictionary<int, BattleData> _eventBattleInfos = new Dictionary<int, BattleData>();
    /// <summary>
    /// Keyed by SoloID, which the lookup methods receive as a day number.
    /// </summary>
    Dictionary<int, DailySoloTemplateInfo> _dailySoloInfos = new Dictionary<int, DailySoloTemplateInfo>();
    Dictionary<int, DailySoloRewardTemplateInfo> _dailySoloRewardInfos = new Dictionary<int, DailySoloRewardTemplateInfo>();

    private EventDataManager() { }

    static EventDataManager()
    {
        _instance = new EventDataManager();
    }

    public static EventDataManager instance
    {
       get { return _instance; }
    }

    /// <summary>
    /// On a miss, TryGetValue leaves the out value null and the result false; this also holds
    /// before LoadXML has run.
    /// </summary>
    public bool TryGetBattleData(int battleId,out BattleData data)
    {
        data = null;
        return _eventBattleInfos.TryGetValue(battleId, out data);
    }

    public bool TryGetDailySoloMission(int day,out DailySoloTemplateInfo info)
    {
        info = null;
        return _dailySoloInfos.TryGetValue(day, out info);
    }

    public bool TryGetDailySoloRewardInfo(int day, out DailySoloRewardTemplateInfo info)
    {
        info = null;
        return _dailySoloRewardInfos.TryGetValue(day, out info);
    }

    /// <summary>
    /// Sorted ranks are upper bounds, and each bucket runs from one past the previous bound up to
    /// its own bound.
    /// </summary>
    public bool TryGetDailSoloRewardItems(int day,int rank, out List<ItemInfo> items)
    {
        items = null;
        DailySoloRewardTemplateInfo rewardInfo = null;

        if(!_dailySoloRewardInfos.TryGetValue(day,out rewardInfo))
        {
            return false;
        }

        int preRank = 1;

        // With ranks {3, 10, 50}, rank 2 falls in 1..3 and gets rewards[3], rank 7 falls in 4..10
        // and gets rewards[10], and rank 51, 0 or any negative rank matches no bucket.
        for(int i = 0; i < rewardInfo.ranks.Count; i++)
        {
            int r = rewardInfo.ranks[i];

            if(rank >= preRank && rank <= r)
            {
                items = rewardInfo.rewards[r];
                break;
            }
            preRank = r + 1;
        }

        // False also when the day exists but rank lies outside every bucket.
        return items != null;
    }

    /// <summary>
    /// The three loads do not depend on each other's results. Each table is guarded separately, so
    /// a second call only fills tables that are still empty.
    /// </summary>
    public void LoadXML()
    {
        LoadEventBattleInfoXML(EVENT_BATTLE_INFO_XML_FILENAME);
        LoadDailySoloEventInfoXML(DAILY_SOLO_INFO_XML_FILENAME);
        LoadDailySoloEventRewardInfoXML(DAILY_SOLO_REWARD_XML_FILENAME);
    }

    private void LoadEventBattleInfoXML(string path)
    {
        // The guard tests for any entry at all, so a table that parsed to nothing is tried again
        // on the next call.
        if(_eventBattleInfos.Count > 0) { return; }

        // A null result here falls back to the TextAsset of the same name under Resources.
        string xmldata = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path);

        if(xmldata==null)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            this.ParseEventBattleInfoXML(asset.text);
        }
        else
        {
            this.ParseEventBattleInfoXML(xmldata);
        }
    }

    /// <summary>
    /// Each Battle element needs an ID attribute and Theme, Symbol, PoolSize, UpCardSymbol,
    /// DownCardSymbol and RefreshCount children. If one is missing, the NullReferenceException is
    /// rethrown, and the battles read before it stay in the table. Every other child is optional,
    /// and an absent one leaves that BattleData field as constructed.
    /// </summary>
    private void ParseEventBattleInfoXML(string xmldata)
    {
        try
        {
            using ( StringReader textReader = new StringReader(xmldata) )
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, DTDs or entities that point to external resources are not
                // fetched during Load.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(textReader);
                XmlNodeList xmlNodeList = xmlDocument.SelectNodes("Battles/Battle");

                for ( int i = 0; i < xmlNodeList.Count; i++ )
                {
                    XmlNode node = xmlNodeList[(i)];
                    int id = BattleDataHelper.ToInt32(node.Attributes["ID"].Value);

                    var battleData = new BattleData();
                    
                    battleData.id = id;
                    // Every event battle gets chapter -3, whatever the XML contains.
                    battleData.chapter = -3;
                    battleData.theme = BattleDataHelper.ToString(node["Theme"].InnerText);
                    battleData.symbolTheme = BattleDataHelper.ToString(node["Symbol"].InnerText);
                    battleData.poolSize = BattleDataHelper.ToInt32(node["PoolSize"].InnerText);

                    battleData.upCardSymbolNum = BattleDataHelper.ToInt32(node["UpCardSymbol"].InnerText);
                    battleData.downCardSymbolNum = BattleDataHelper.ToInt32(node["DownCardSymbol"].InnerText);
                    battleData.refreshNumber = BattleDataHelper.ToInt32(node["RefreshCount"].InnerText);

                    // Difficulty is read without a presence check. Its parsing, like the Fury and
                    // trick parsers below, is done by PVPDataManager writing into battleData.
                    PVPDataManager.ParseDifficulty(battleData, node["Difficulty"]);

                    

                    if ( (node["MaxTime"]) != null )
                    {
                        battleData.limitationTime = BattleDataHelper.ToInt32(node["MaxTime"].InnerText);
                    }

                    if ( (node["MaxStep"]) != null )
                    {
                        battleData.limitationStep = BattleDataHelper.ToInt32(node["MaxStep"].InnerText);
                    }

                    if ( (node["SvlIncreaseTime"]) != null )
                    {
                        battleData.survivalIncreaseTimePerSymbol = BattleDataHelper.ToSingle(node["SvlIncreaseTime"].InnerText);
                    }

                    if ( (node["SvlIncreaseStep"]) != null )
                    {
                        battleData.survivalIncreaseStepPerSymbol = BattleDataHelper.ToSingle(node["SvlIncreaseStep"].InnerText);
                    }

                    if ( (node["ClassicScore"]) != null )
                    {
                        battleData.classicScore = BattleDataHelper.ToInt32(node["ClassicScore"].InnerText);
                        // isClassic is set only here: a score of 0 or below makes it false, and
                        // with no ClassicScore element it keeps whatever BattleData starts with.
                        battleData.isClassic = battleData.classicScore > 0;
                    }

                    if ( (node["HasLastHurrah"]) != null )
                    {
                        // Any integer above 0 counts as true; 0 or a negative value gives false.
                        battleData.hasLastHurrah = (BattleDataHelper.ToInt32(node["HasLastHurrah"].InnerText) > 0) ? true : false;
                    }

                    //big or small
                    if ( (node["scoreParaBase"]) != null )
                    {
                        battleData.scoreParaBase = BattleDataHelper.ToInt32(node["scoreParaBase"].InnerText);
                    }

                    // big or small
                    if ( (node["scoreParaIncrease"]) != null )
                    {
                        battleData.scoreParaIncrease = BattleDataHelper.ToInt32(node["scoreParaIncrease"].InnerText);
                    }

                    if ( (node["ComboRefillChance"]) != null )
                    {
                        battleData.percentRefillForDuplication = BattleDataHelper.ToSingle(node["ComboRefillChance"].InnerText);
                    }
                    if ( (node["TwoPairChance"]) != null )
                    {
                        battleData.percentHave2Matchable = BattleDataHelper.ToSingle(node["TwoPairChance"].InnerText);
                    }

                    if ( (node["NewComboChange"]) != null )
                    {
                        battleData.percentDuplicateWhenSwitch = BattleDataHelper.ToSingle(node["NewComboChange"].InnerText);
                    }

                    if ( (node["Fury"]) != null )
                    {
                        PVPDataManager.ParseFury(battleData, node["Fury"]);
                    }

                    if ( (node["Trick"]) != null )
                    {
                        PVPDataManager.ParseTrick(battleData, node["Trick"]);
                    }
                    if ( (node["PVPTrick"]) != null )
                    {
                        PVPDataManager.ParsePVPTrick(battleData, node["PVPTrick"]);
                    }

                    if ( (node["PKChance"]) != null )
                    {
                        battleData.PKChance = BattleDataHelper.ToSingle(node["PKChance"].InnerText);
                    }


                    // [Layout, CC]
                    if ( (node["LayoutOption"]) != null )
                    {
                        battleData.layoutOptions = BattleDataHelper.ToIntArray(node["LayoutOption"].InnerText);
                    }

                    // Battle UiData
                    if ( (node["BattleUiData"]) != null )
                    {
                        battleData.battleUiData = PVPDataManager.instance.ParseBattleUiData(node["BattleUiData"].InnerText);
                    }


                    if ( (node["EnemyDuelPoint"]) != null )
                    {
                        battleData.aiPveSimDuelpoint = BattleDataHelper.ToSingle(node["EnemyDuelPoint"].InnerText);
                    }

                    //对战的相手
                    if ((node["Opponent"]) != null)
                    {
                        battleData.opponentDobbleID = BattleDataHelper.ToString(node["Opponent"].InnerText);
                    }

                    if ((node["OpponentLevel"]) != null)
                    {
                        battleData.opponentLevel = BattleDataHelper.ToInt32(node["OpponentLevel"].InnerText);
                    }

                    // A later Battle with the same ID replaces the earlier one.
                    _eventBattleInfos[battleData.id] = battleData;
                }
            }
        }
        catch ( Exception )
        {
            // Rethrowing sends the failure out of LoadXML, so the two solo tables are not loaded
            // in that call.
            throw;
        }
    }

    /// <summary>
    /// Same guard and asset fallback as the battle loader.
    /// </summary>
    private void LoadDailySoloEventInfoXML(string path)
    {
        if ( _dailySoloInfos.Count > 0 ) return;
        string xmldata = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path);

        if ( xmldata == null )
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            this.ParseDailySoloEventInfoXML(asset.text);
        }
        else
        {
            this.ParseDailySoloEventInfoXML(xmldata);
        }
    }

    /// <summary>
    /// Failures here are only logged. A bad file therefore leaves the solo table holding the
    /// records parsed before the failing one.
    /// </summary>
    private void ParseDailySoloEventInfoXML(string xmldata)
    {
        try
        {
            using ( StringReader textReader = new StringReader(xmldata) )
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(textReader);
                XmlNodeList xmlNodeList = xmlDocument.SelectNodes("SoloConfig/SoloInfo");

                for ( int i = 0; i < xmlNodeList.Count; i++ )
                {

                    DailySoloTemplateInfo info = new DailySoloTemplateInfo();
                    XmlNode node = xmlNodeList[(i)];

                    // A missing SoloID attribute throws here and ends the whole parse.
                    var soloID = BattleDataHelper.ToInt32(node.Attributes["SoloID"].Value);

                    info.id = soloID;
                    // The record is stored before its children are read, so it stays in the table
                    // even if a later child throws. A repeated SoloID replaces the earlier record.
                    this._dailySoloInfos[(info.id)] = info;

                    foreach ( XmlNode x in node.ChildNodes )
                    {
                        // Child names must match exactly, case included; unknown children are
                        // ignored, and missing ones keep the class defaults.
                        switch ( x.Name )
                        {
                            case "EventID":
                                info.eventId = x.InnerText;
                                break;
                            case "BattleID":
                                // TryParse writes 0 on failure, so a non-numeric BattleID gives 0
                                // rather than the default, while an absent BattleID keeps the
                                // default.
                                int.TryParse(x.InnerText,out info.battleId);
                                break;
                            case "DisplayName":
                                info.displayName = x.InnerText;
                                break;
                            case "Description":
                                info.description = x.InnerText;
                                break;
                            case "Day":
                                info.dayTitle = x.InnerText;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        catch ( Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    private void LoadDailySoloEventRewardInfoXML(string path)
    {
        if ( _dailySoloRewardInfos.Count > 0 ) return;
        string xmldata = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path);

        if ( xmldata == null )
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            this.ParseDailySoloEventRewardInfoXML(asset.text);
        }
        else
        {
            this.ParseDailySoloEventRewardInfoXML(xmldata);
        }
    }

    /// <summary>
    /// Each RewardInfo element adds one item to the list for its ID and RankRangeMax, so several
    /// elements build one day's table. For example, rows (1, 10, A), (1, 3, B) and (1, 10, C) give
    /// rewards {3: [B], 10: [A, C]} and ranks [3, 10].
    /// </summary>
    private void ParseDailySoloEventRewardInfoXML(string xmldata)
    {
        try
        {
            //Do read xml
            using ( StringReader textReader = new StringReader(xmldata) )
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(textReader);
                XmlNodeList xmlNodeList = xmlDocument.SelectNodes("DailySoloReward/RewardInfo");

                for ( int i = 0; i < xmlNodeList.Count; i++ )
                {
                    XmlNode node = xmlNodeList[(i)];
                    
                    int id = 0;
                    // A non-numeric ID becomes 0, because TryParse writes 0 on failure; a missing
                    // ID element throws.
                    int.TryParse(node["ID"].InnerText, out id);

                    DailySoloRewardTemplateInfo info = null;

                    if(!_dailySoloRewardInfos.TryGetValue(id,out info))
                    {
                        info = new DailySoloRewardTemplateInfo();
                        info.id = id;
                        this._dailySoloRewardInfos[info.id] = info;
                    }

                    // int.Parse throws on a missing or non-numeric value. The catch logs it, and
                    // every remaining row is skipped.
                    int rankRangeMax = int.Parse(node["RankRangeMax"].InnerText);

                    List<ItemInfo> items = null;
                    
                    if(!info.rewards.TryGetValue(rankRangeMax,out items))
                    {
                        items = new List<ItemInfo>();
                        info.rewards[rankRangeMax] = items;
                    }

                    var itemInfo = new ItemInfo();

                    itemInfo.id = node["ItemID"].InnerText;
                    itemInfo.count = int.Parse(node["ItemNum"].InnerText);
                    
                    // The item type is derived from the id string, not read from the XML.
                    itemInfo.type = ItemTypeUtilty.GetType(itemInfo.id);

                    if((node["Name"])!=null)
                    {
                        itemInfo.name = node["Name"].InnerText;
                    }

                    items.Add(itemInfo);
                }
            }
        }
        catch ( Exception e)
        {
            Debug.Log(e.Message);
        }

        // This runs after the try/catch, so ranks are built even when parsing stopped early.
        // Dictionary keys are unique, so each bound is added once, and sorting gives the ascending
        // order the rank lookup walks.
        foreach(var p in this._dailySoloRewardInfos)
        {
            DailySoloRewardTemplateInfo rewardInfo = p.Value;

            foreach(var i in rewardInfo.rewards)
            {
                rewardInfo.ranks.Add(i.Key);
            }

            rewardInfo.ranks.Sort();
        }
    }


}
