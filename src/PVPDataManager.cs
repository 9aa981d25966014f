/*
 * Loads PVP configuration from a set of XML text assets into one shared singleton and answers
 * lookups over it: battle box templates, arena tiers by duel point, rank rewards, battle
 * definitions, themes, gold rewards, arena boxes, skip costs and level-up unlocks. LoadXml is the
 * entry point; it runs every loader in a fixed order and then hands off to PVPDataRecorder. Each
 * loader reads its text from ResourceManager first and falls back to Unity's Resources, then a
 * matching parser walks the XML with XmlDocument and fills a private collection that a property
 * exposes by reference. Order matters: the raw BattleUiData text must be loaded before the arena
 * battle data that refers to it, and the goal and rule files are matched by position onto the
 * missions the basic file created. Most parsers convert text through small helpers that map bad
 * numbers to -1 and empty strings to null, and most catch their own exceptions, so a malformed
 * file can leave a collection partly filled.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System;
using System.IO.Compression;

/// <summary>
/// Singleton holding all PVP tables, built once through the private constructor and reached through
/// instance. Its collections are filled only by the loaders below, so lookups return empty or
/// fallback results until LoadXml has run.
/// </summary>
public class PVPDataManager
{
    /// <summary>
    /// Resource names for each table; each one is passed first to ResourceManager.GetAssetDirectly
    /// and, if that gives null, to Resources.Load, so the same name has to work for both sources.
    /// </summary>
    private const string PVP_BASIC_XML_FILENAME = "PVPBasic";
    private const string PVP_GOAL_XML_FILENAME = "PVPGoal";
    private const string PVP_RULE_XML_FILENAME = "PVPRule";
    private const string PVP_THEME_XML_FILENAME = "PVPThemes";
    private const string PVP_REWARD_XML_FILENAME = "PVPReward";
    private const string PVP_GOLDREWARD_XML_FILENAME = "PVPGoldMatrix";
    private const string PVP_ARENA_BOX_XML_FILENAME = "PVPArenaBox";
    private const string PVP_ARENA_XML_FILENAME = "PVPArena";
    private const string PVP_SKIP_COST_XML_FILENAME = "PVPSkipCost";
    private const string PVP_ARENA_BATTLEDATA_XML_FILENAME = "PVPArenaBattleData";

    /// <summary>
    /// Used twice: as the resource name of the shared UI layout file, and as the element name
    /// looked up inside each battle of the arena battle data.
    /// </summary>
    private const string BATTLE_UI_DATA = "BattleUiData";
    /// <summary>
    /// Raw text of the UI layout file, kept unparsed; ParseBattleUiData reparses it for every
    /// battle that names a layout, so it must be set before the arena battle data is loaded.
    /// </summary>
    private string battleUiData_file;

    private const string LEVEL_UP_UNLOCK = "LevelUpUnlock";
    private const string PVP_BATTLE_BOX_FILE = "PVPBattleBox";

    public const int RECORD_COUNT = 15;
    public const int REFRESH_GOLD_COST = 100;

    /// <summary>
    /// Zero or a negative index returns a fresh tutorial template built right here rather than one
    /// from the file. Any positive index n reads list position n-1, so templates are addressed by
    /// their load order in the battle box file, not by their WinCount value, and an index past the
    /// end of the list throws ArgumentOutOfRangeException.
    /// </summary>
    public PVPBattleBoxTemplate GetArenaBattleBoxTemplate(int index)
    {
        if(index <= 0 )
        {
            PVPBattleBoxTemplate template = new PVPBattleBoxTemplate();
            template.index = 0;
            template.boxID = "Bx_Tutorial";
            template.cd = 0.05f;
            template.name = "LOC_ARENABOX_SMALLBOX";
            return template;
        }
        // Positions count from 1 for callers, so index 1 is the first template read from the file.
        return arenaBoxsTemplate[index - 1];
    }

    /// <summary>
    /// Convenience overload that discards the duel point range of the arena it finds.
    /// </summary>
    public int GetArenaByDuelPoint(int duelPoint)
    {
        int minDuelPoint;
        int maxDuelPoint;
        return GetArenaByDuelPoint(duelPoint, out minDuelPoint, out maxDuelPoint);
    }

    /// <summary>
    /// Maps a duel point total to an arena number, reading arenas as keys 1..Count of
    /// _pvpArenaInfos, with each arena's duelPoint as the lower bound of its band, in ascending
    /// order. The out parameters receive the bounds of the chosen band. With thresholds 0, 100 and
    /// 300 for arenas 1 to 3, a total of 150 returns 2 with bounds 100 and 299, and a total of 500
    /// returns 3 with both bounds at 300.
    /// </summary>
    public int GetArenaByDuelPoint(int duelPoint, out int minDuelPoint, out int maxDuelPoint)
    {
        PVPArenaInfo curArenaInfo = null;
        PVPArenaInfo nextArenaInfo = null;
        minDuelPoint = 0;
        maxDuelPoint = 0;

        // Without an arena 1 nothing usable was loaded, so arena 1 is reported with both bounds
        // left at zero.
        if(! _pvpArenaInfos.TryGetValue(1, out curArenaInfo))
        {
            return 1;
        }

        // Count is used as the key of the last arena, which holds only when arena IDs run from 1
        // without gaps.
        _pvpArenaInfos.TryGetValue(_pvpArenaInfos.Count, out nextArenaInfo);
        // A total below the first threshold still counts as arena 1; the reported minimum is then
        // arena 1's threshold even though it exceeds the given total, and the maximum needs an
        // arena 2 entry to exist.
        if (duelPoint < curArenaInfo.duelPoint)
        {
            // less first
            minDuelPoint = curArenaInfo.duelPoint;
            maxDuelPoint = _pvpArenaInfos[2].duelPoint - 1;
            return 1;
        }
        else if(duelPoint >= nextArenaInfo.duelPoint)
        {
            // more last
            minDuelPoint = nextArenaInfo.duelPoint;
            // The last arena is open-ended, so its maximum simply repeats its own threshold.
            maxDuelPoint = nextArenaInfo.duelPoint;
            return _pvpArenaInfos.Count;
        }
        else
        {
            // Walks adjacent pairs (cur, next) upward from arena 1; break leaves findIndex on the
            // arena whose band holds the total. The two branches above ensure a band matches
            // before the last key when thresholds ascend.
            int findIndex = 0;
            for (findIndex = 1; findIndex <= _pvpArenaInfos.Count; ++findIndex)
            {
                // TryGetValue overwrites nextArenaInfo, so cur is advanced to it only after the
                // band test has used both.
                _pvpArenaInfos.TryGetValue(findIndex + 1, out nextArenaInfo);
                if (curArenaInfo.duelPoint <= duelPoint && duelPoint < nextArenaInfo.duelPoint)
                {
                    minDuelPoint = curArenaInfo.duelPoint;
                    maxDuelPoint = nextArenaInfo.duelPoint - 1;
                    break;
                }
                curArenaInfo = nextArenaInfo;
            }
            return findIndex;
        }
    }

    /// <summary>
    /// Returns the icon name registered for a box item ID by LoadPVPItemInfo, or null for any other
    /// ID.
    /// </summary>
    public string GetItemIcon(string id)
    {
        string name = null;
        if (_rewardIconDic.ContainsKey(id))
        {
            name = (string)(_rewardIconDic[id]);
        }


        return name;
    }

    /// <summary>
    /// Picks the reward for a rank from _pvpRewards, whose keys are the PlayerRank values of the
    /// reward file, read in the dictionary's enumeration order as ascending thresholds. The first
    /// entry is the default; a later entry wins when the rank lies above the previous key and at or
    /// below its own. With keys 1, 10 and 50 holding A, B and C, rank 5 gives B, rank 30 gives C,
    /// and rank 1 or rank 100 gives A because neither falls in a later band. An empty table returns
    /// null.
    /// </summary>
    public ItemInfo GetPVPRewardItem(int rank)
    {
        ItemInfo itemInfo = null;
        // Copies the pairs into a list so each entry can be compared with the one before it by
        // index.
        List<KeyValuePair<int, ItemInfo>> infos = new List<KeyValuePair<int, ItemInfo>>(_pvpRewards);
        for (int i = 0; i < infos.Count; ++i)
        {
            if (i == 0)
            {
                itemInfo = infos[i].Value;
            }
            else if (rank <= infos[i].Key)
            {
                if (rank > infos[i - 1].Key)
                {
                    itemInfo = infos[i].Value;
                }
            }
        }

        return itemInfo;
    }

    /// <summary>
    /// Uses the same bands as GetPVPRewardItem but returns the entry one step before the matching
    /// band. With keys 1, 10 and 50 holding A, B and C, rank 5 gives A and rank 30 gives B, while
    /// rank 1, any rank above 50, and an empty table all give null.
    /// </summary>
    public ItemInfo GetPVPNextRewardItem(int rank)
    {
        ItemInfo itemInfo = null;
        List<KeyValuePair<int, ItemInfo>> infos = new List<KeyValuePair<int, ItemInfo>>(_pvpRewards);
        for (int i = 0; i < infos.Count; ++i)
        {
            if (i == 0)
            {
                itemInfo = null;
            }
            else if (rank <= infos[i].Key)
            {
                if (rank > infos[i - 1].Key)
                {
                    itemInfo = infos[i - 1].Value;
                }
            }
        }

        return itemInfo;
    }

    /// <summary>
    /// Looks up a mission from the basic file by gameId with a linear search; an unknown ID yields
    /// the first loaded mission, and an empty mission list makes that fallback throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    [Obsolete("Use GetBattleDataByID")]
    public BattleData GetInfoByGameId(int id)
    {
        BattleData data = _gameInfos.Find(battle => battle.gameId == id);
        if (data == null)
        {
            data = _gameInfos[0];
        }

        return data;
    }

    /// <summary>
    /// Looks up arena battle data by ID; an unknown ID falls back to the entry stored under 5101,
    /// and null comes back only when that entry is absent too.
    /// </summary>
    public BattleData GetBattleDataByID(int id)
    {
        BattleData data = null;

        pvpArenaBattleDatas.TryGetValue(id, out data);

        if (null == data)
        {
            pvpArenaBattleDatas.TryGetValue(5101, out data);
        }

        return data;
    }

    /// <summary>
    /// Returns the theme whose id matches, or the first loaded theme when none does; with no themes
    /// loaded the fallback throws ArgumentOutOfRangeException. When a match exists the list is
    /// searched twice.
    /// </summary>
    public PVPThemeData GetThemeInfoByID(int id)
    {
        PVPThemeData data = null;
        if (_pvpThemes.Find(o => o.id == id) == null)
        {
            data = _pvpThemes[0];
        }
        else
        {
            data = _pvpThemes.Find(o => o.id == id);
        }


        return data;
    }

    /// <summary>
    /// Private so the static field below holds the only instance.
    /// </summary>
    private PVPDataManager()
    { }

    /// <summary>
    /// Created by the static initializer with empty collections; data arrives only through LoadXml.
    /// </summary>
    private static readonly PVPDataManager _instance = new PVPDataManager();
    public static PVPDataManager instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Templates in the order of the battle box file; this class appends to the list and does not
    /// clear it, so GetArenaBattleBoxTemplate's positional lookup relies on a single load.
    /// </summary>
    private List<PVPBattleBoxTemplate> _arenaBoxsTemplate = new List<PVPBattleBoxTemplate>();
    /// <summary>
    /// Returns the live list itself, not a copy, so changes made by a caller are seen by every
    /// other user of the singleton; the other collection properties below behave the same way.
    /// </summary>
    public List<PVPBattleBoxTemplate> arenaBoxsTemplate
    {
        get { return _arenaBoxsTemplate; }
    }

    /// <summary>
    /// Missions from the basic file in file order; the goal and rule parsers write into these by
    /// index, and a non-empty list is what marks the whole data set as loaded.
    /// </summary>
    private List<BattleData> _gameInfos = new List<BattleData>();
    public List<BattleData> gameInfos
    {
        get { return _gameInfos; }
    }

    /// <summary>
    /// Themes from the theme file in file order; the entry at index 0 is the fallback for
    /// GetThemeInfoByID.
    /// </summary>
    private List<PVPThemeData> _pvpThemes = new List<PVPThemeData>();
    public List<PVPThemeData> pvpThemes
    {
        get { return _pvpThemes; }
    }

    /// <summary>
    /// Reward item per PlayerRank threshold; a rank repeated in the file replaces the earlier item.
    /// </summary>
    private Dictionary<int, ItemInfo> _pvpRewards = new Dictionary<int, ItemInfo>();
    public Dictionary<int, ItemInfo> PvpReward
    {
        get { return _pvpRewards; }
    }

    /// <summary>
    /// Gold outcomes per arena ID; DuelGoldReward is a struct, so a value read from this dictionary
    /// is a copy and editing it leaves the stored value unchanged.
    /// </summary>
    private Dictionary<int, DuelGoldReward> _pvpGoldRewards = new Dictionary<int, DuelGoldReward>();
    public Dictionary<int, DuelGoldReward> PvpGoldRewards
    {
        get { return _pvpGoldRewards; }
    }
    /// <summary>
    /// Icon names handed out by GetItemIcon; several box IDs share the same icon.
    /// </summary>
    private string BOX_ICON_1 = "shop_box_1";
    private string BOX_ICON_2 = "shop_box_2";
    private string BOX_ICON_3 = "shop_box_3";

    /// <summary>
    /// Box item ID to icon name, filled by LoadPVPItemInfo; a non-generic Hashtable, so GetItemIcon
    /// casts each value back to string.
    /// </summary>
    private Hashtable _rewardIconDic = new Hashtable();

    /// <summary>
    /// Arenas keyed by ArenaID; GetArenaByDuelPoint treats the keys as a gapless run starting at 1.
    /// Cleared before each reload of the arena file.
    /// </summary>
    private  Dictionary<int, PVPArenaInfo> _pvpArenaInfos = new Dictionary<int, PVPArenaInfo>();
    public Dictionary<int, PVPArenaInfo> pvpAreaInfos
    {
        get { return _pvpArenaInfos; }
    }

    /// <summary>
    /// Per arena ID, the boxes listed for that arena in the order they appear in the file.
    /// </summary>
    private Dictionary<int, List<PVPArenaBoxInfo>> _pvpArenaBoxInfos = new Dictionary<int, List<PVPArenaBoxInfo>>();
    public Dictionary<int, List<PVPArenaBoxInfo>> pvpArenaBoxInfos
    {
        get { return _pvpArenaBoxInfos; }
    }

    /// <summary>
    /// Key : SkipMinute
    /// Value : Cost
    /// </summary>
    private Dictionary<int, int> _pvpSkipCosts = new Dictionary<int, int>();
    /// <summary>
    /// Filled from the skip cost file; a SkipTime repeated in the file keeps the last GoldCost.
    /// </summary>
    public Dictionary<int, int> pvpSkipCosts
    {
        get { return _pvpSkipCosts; }
    }
    
    /// <summary>
    /// Key : BattleData ID
    /// </summary>
    private Dictionary<int, BattleData> _pvpArenaBattleDatas = new Dictionary<int, BattleData>();
    /// <summary>
    /// Battles from the arena battle data file, each with its parsed UI layout; GetBattleDataByID
    /// reads from here.
    /// </summary>
    public Dictionary<int, BattleData> pvpArenaBattleDatas
    {
        get { return _pvpArenaBattleDatas; }
    }

    /// <summary>
    /// Level to the items it unlocks, each paired with its Mission value or -1 when the entry has
    /// none. Reachable both as this public field and through the property below, which return the
    /// same dictionary.
    /// </summary>
    public Dictionary<int ,List<Tuple<string ,int>>> _levelUpUnlockDic = new Dictionary<int, List<Tuple<string, int>>>();     
    public Dictionary<int, List<Tuple<string ,int>>> levelUpUnlockDic
    {
        get { return _levelUpUnlockDic; }
    }

    /// <summary>
    /// Loads every table and then calls PVPDataRecorder.LoadBattleRecord. An exception rethrown by
    /// the arena battle data or level-up unlock parser, or a resource missing from both sources,
    /// escapes from here and the record load is skipped.
    /// </summary>
    public void LoadXml()
    {
        LoadPVPDataXML();
        PVPDataRecorder.LoadBattleRecord();
    }       
    
    /// <summary>
    /// Once the basic file has produced any mission, later calls return at once. This guard matters
    /// because the battle box templates, missions and themes are appended to rather than cleared
    /// before reading.
    /// </summary>
    private void LoadPVPDataXML()
    {       
        if (_gameInfos.Count > 0)
            return;

        loadPVPBattleBoxInfoXML(PVP_BATTLE_BOX_FILE);
        LoadBattleUiData(); // 必须提前
        // Must follow LoadBattleUiData, since each battle's layout is parsed from
        // battleUiData_file. Because it runs before the basic file, an exception here leaves
        // _gameInfos empty, so the early return above does not block a later attempt.
        LoadPVPArenaBattleDataXML(PVP_ARENA_BATTLEDATA_XML_FILENAME);
        LoadPVPRewardInfoXML(PVP_REWARD_XML_FILENAME);     
        // Must come before the goal and rule loaders, which overlay their values onto these
        // missions by position.
        LoadPVPBasicInfoXML(PVP_BASIC_XML_FILENAME);
        LoadPVPGoalInfoXML(PVP_GOAL_XML_FILENAME);   
        LoadPVPRuleInfoXML(PVP_RULE_XML_FILENAME);
        LoadPVPThemeInfoXML(PVP_THEME_XML_FILENAME);
        LoadPVPGoldRewardXML(PVP_GOLDREWARD_XML_FILENAME);
        // Does not read any file; it writes fixed keys, so running it again changes nothing.
        LoadPVPItemInfo();
        LoadPVPArenaInfoXML(PVP_ARENA_XML_FILENAME);
        LoadPVPArenaBoxInfoXML(PVP_ARENA_BOX_XML_FILENAME);
        LoadPVPSkipCostXML(PVP_SKIP_COST_XML_FILENAME);
        LoadLevelUpUnlockXML(LEVEL_UP_UNLOCK);
    }

    /// <summary>
    /// The layout file is kept as text only; nothing is parsed until a battle asks for a layout by
    /// ID.
    /// </summary>
    private void LoadBattleUiData()
    {
        battleUiData_file = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(BATTLE_UI_DATA, true);
        if (null == battleUiData_file)
        {
            TextAsset asset = Resources.Load<TextAsset>(BATTLE_UI_DATA);
            battleUiData_file = asset.text;
        }
    }

    /// <summary>
    /// Fixed map of five box IDs to three icon names; the two event boxes reuse BOX_ICON_3 and
    /// BOX_ICON_2.
    /// </summary>
    private void LoadPVPItemInfo()
    {
        _rewardIconDic["Bx_PVP_S"] = BOX_ICON_1;
        _rewardIconDic["Bx_PVP_M"] = BOX_ICON_2;
        _rewardIconDic["Bx_PVP_L"] = BOX_ICON_3;
        _rewardIconDic["Bx_Event_L"] = BOX_ICON_3;
        _rewardIconDic["Bx_Event_M"] = BOX_ICON_2;

    }

    /// <summary>
    /// Same two-source pattern as every loader here: ResourceManager text first, Resources.Load as
    /// fallback, and the text handed to the matching parser.
    /// </summary>
    private void loadPVPBattleBoxInfoXML(string path)
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            // Resources.Load returns null when no such asset exists, and reading text from null
            // then throws outside the parser's try block.
            TextAsset asset = Resources.Load<TextAsset>(path);

            ParsePVPBattleBoxInfoXML(asset.text);
        }
        else
        {
            ParsePVPBattleBoxInfoXML(content);
        }
    }

    /// <summary>
    /// Reads each PVPBattleBox element: the WinCount attribute goes to index, and the BoxID,
    /// BoxCDTimeMin and Name children fill the rest. A missing child makes the indexer return null,
    /// and the resulting exception is only logged, so templates read before it stay in the list and
    /// the rest are dropped.
    /// </summary>
    private void ParsePVPBattleBoxInfoXML(string xmldata)
    {       
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading fetches no external DTDs or entities; every parser
                // here sets it the same way.
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList topM = doc.SelectNodes("PVPBattleBox/PVPBattleBox");
                for (int i = 0; i < topM.Count; ++i)
                {
                    XmlNode node = topM[i];
                    PVPBattleBoxTemplate template = new PVPBattleBoxTemplate();

                    // ToInt32 gives -1 for text that isn't a number, and ToString turns empty text
                    // into null.
                    template.index = ToInt32(node.Attributes["WinCount"].Value);
                    template.boxID = ToString(node["BoxID"].InnerText);
                    template.cd = ToSingle(node["BoxCDTimeMin"].InnerText);
                    template.name = ToString(node["Name"].InnerText);

                    _arenaBoxsTemplate.Add(template);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    private void LoadPVPRewardInfoXML(string path)
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);

            ParsePVPRewardInfoXML(asset.text);
        }
        else
        {
            ParsePVPRewardInfoXML(content);
        }
    }

    /// <summary>
    /// Each PvPReward element yields one ItemInfo keyed by its PlayerRank. Unlike the ToInt32
    /// helper, int.Parse throws on non-numeric ItemAmount or PlayerRank; the exception is logged
    /// and the remaining rewards are skipped.
    /// </summary>
    private void ParsePVPRewardInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList topM = doc.SelectNodes("PvPReward/PvPReward");
                for (int i = 0; i < topM.Count; ++i)
                {

                    XmlNode node = topM[i];
                    ItemInfo itemInfo = new ItemInfo();

                    itemInfo.id = node["ItemID"].InnerText;
                    itemInfo.name = node["Name"].InnerText;
                    itemInfo.count = int.Parse(node["ItemAmount"].InnerText);
                    // The item type is derived from the ID through ItemTypeUtilty, not read from
                    // the file.
                    itemInfo.type = ItemTypeUtilty.GetType(itemInfo.id);

                    int rank = int.Parse(node["PlayerRank"].InnerText);

                    _pvpRewards[rank] = itemInfo;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    private void LoadPVPBasicInfoXML(string path)
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);

            ParsePVPBasicInfoXML(asset.text);
        }
        else
        {
            ParsePVPBasicInfoXML(content);
        }
    }

    /// <summary>
    /// Creates one BattleData per PVPBasic/Mission in file order, and that order fixes the
    /// positions the goal and rule files must follow. Child elements are matched by name, so their
    /// order doesn't matter and unknown names are ignored. Errors are swallowed silently and end
    /// the pass at the failing mission.
    /// </summary>
    public void ParsePVPBasicInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList topM = doc.SelectNodes("PVPBasic/Mission");
                for (int i = 0; i < topM.Count; ++i)
                {
                    BattleData levelData = new BattleData();
                    // Added before its fields are read, so a mission that fails partway stays in
                    // the list half filled.
                    _gameInfos.Add(levelData);

                    XmlNode node = topM[i];
                    levelData.gameId = ToInt32(node.Attributes["ID"].Value);

                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        switch (subNode.Name)
                        {
                            case "RuleName":
                                // Stores the text returned by LocalizationManager for the key, not
                                // the key from the file.
                                levelData.ruleName = LocalizationManager.Get(subNode.InnerText);
                                break;
                            case "RuleIcon":
                                levelData.ruleIcon = subNode.InnerText;
                                break;
                            case "Theme":
                                levelData.theme = subNode.InnerText;
                                break;
                            case "Symbol":
                                levelData.symbolTheme = subNode.InnerText;
                                break;
                            case "HasLastHurrah":
                                // ToBool treats only the exact text 0 as false; 1, false or an
                                // empty element all read as true.
                                levelData.hasLastHurrah = ToBool(subNode.InnerText);
                                break;
                            case "BGM":
                                levelData.bgMusic = subNode.InnerText;
                                break;
                            case "ScoreParaBase":
                                levelData.scoreParaBase = ToInt32(subNode.InnerText);
                                break;
                            case "ScoreParaIncrease":
                                levelData.scoreParaIncrease = ToInt32(subNode.InnerText);
                                break;
                            case "PoolSize":
                                levelData.poolSize = ToInt32(subNode.InnerText);
                                break;
                            case "UpCardSymbol":
                                levelData.upCardSymbolNum = ToInt32(subNode.InnerText);
                                break;
                            case "DownCardSymbol":
                                levelData.downCardSymbolNum = ToInt32(subNode.InnerText);
                                break;
                            case "ComboRefillChance":
                                levelData.percentRefillForDuplication = ToSingle(subNode.InnerText);
                                break;
                            case "AiComboRefillChance":
                                levelData.percentAiRefillForDuplication = ToSingle(subNode.InnerText);
                                break;
                            case "TwoPairChance":
                                levelData.percentHave2Matchable = ToSingle(subNode.InnerText);
                                break;
                            case "NewComboChange":
                                levelData.percentDuplicateWhenSwitch = ToSingle(subNode.InnerText);
                                break;
                            case "RefreshCount":
                                levelData.refreshNumber = ToInt32(subNode.InnerText);
                                break;
                            // Reads the same five attributes as ParseDifficulty, but through this
                            // class's own converters.
                            case "Difficulty":
                                foreach (XmlAttribute att in subNode.Attributes)
                                {
                                    switch (att.Name)
                                    {
                                        case "AngleMin":
                                            levelData.difficultAngleMin = ToInt32(att.Value);
                                            break;
                                        case "AngleMax":
                                            levelData.difficultAngleMax = ToInt32(att.Value);
                                            break;
                                        case "MinSize":
                                            levelData.difficultSizeMin = ToSingle(att.Value);
                                            break;
                                        case "MaxSize":
                                            levelData.difficultSizeMax = ToSingle(att.Value);
                                            break;
                                        case "FlipChance":
                                            levelData.difficultFlip = ToSingle(att.Value);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }

    private void LoadPVPGoalInfoXML(string path)
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);

            ParsePVPGoalInfoXML(asset.text);
        }
        else
        {
            ParsePVPGoalInfoXML(content);
        }
    }

    /// <summary>
    /// Overlays goal values onto the missions the basic file created, pairing the i-th
    /// PVPGoal/Mission with _gameInfos[i]. The ID comparison only confirms that pairing: on a
    /// mismatch it logs an error and stops, leaving that mission and all later ones without goal
    /// data. Goal missions beyond the end of the basic list throw on the index, and that error is
    /// swallowed.
    /// </summary>
    private void ParsePVPGoalInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList topM = doc.SelectNodes("PVPGoal/Mission");
                for (int i = 0; i < topM.Count; ++i)
                {
                    // Depends on the basic file having been parsed first with missions in the same
                    // order.
                    BattleData levelData = _gameInfos[i];

                    XmlNode node = topM[i];
                    int gameId = ToInt32(node.Attributes["ID"].Value);
                    if (gameId != levelData.gameId)
                    {
                        Debug.LogError("gameId not match");
                        break;
                    }

                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        switch (subNode.Name)
                        {
                            case "GoalThreeCombo":
                                levelData.combo3Num = ToInt32(subNode.InnerText);
                                break;
                            case "GoalQuadCombo":
                                levelData.combo4Num = ToInt32(subNode.InnerText);
                                break;
                            case "StarScore":
                                // Star thresholds come from the One, Two and Three attributes;
                                // fields for attributes that are absent are left untouched.
                                foreach (XmlAttribute att in subNode.Attributes)
                                {
                                    switch (att.Name)
                                    {
                                        case "One":
                                            levelData.oneStarScore = ToInt32(att.Value);
                                            break;
                                        case "Two":
                                            levelData.twoStarScore = ToInt32(att.Value);
                                            break;
                                        case "Three":
                                            levelData.threeStarScore = ToInt32(att.Value);
                                            break;
                                    }
                                }
                                break;
                            case "Fury":
                                foreach (XmlAttribute att in subNode.Attributes)
                                {
                                    switch (att.Name)
                                    {
                                        case "FuryType":
                                            levelData.furyType = ToString(att.Value);
                                            break;
                                        case "ChargePerSymbol":
                                            levelData.furyChargePerSymbol = ToSingle(att.Value);
                                            break;
                                        case "SuperChargePerSymbol":
                                            levelData.furySuperChargePerSymbol = ToSingle(att.Value);
                                            break;
                                        case "Target": 
                                            levelData.furyChargeTarget = ToSingle(att.Value);
                                            break;
                                        case "NormalSpeed":
                                            levelData.furyNormalSpeed = ToSingle(att.Value);
                                            break;
                                        case "FurySpeed":
                                            levelData.furyFurySpeed = ToSingle(att.Value);
                                            break;
                                        case "ScoreFactor":
                                            levelData.furySoreFactor = ToSingle(att.Value);
                                            break;
                                        // Here EliminateNumber is read as an integer, while
                                        // ParseFury fills the same field from a different
                                        // attribute, Eliminate2Chance, through a float conversion.
                                        case "EliminateNumber":
                                            levelData.furyEliminateNumber = ToInt32(att.Value);
                                            break;
                                        case "ExtremeCombo":
                                            levelData.furyExtremeCombo = ToInt32(att.Value);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }

    private void LoadPVPRuleInfoXML(string path)
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);

            ParsePVPRuleInfoXML(asset.text);
        }
        else
        {
            ParsePVPRuleInfoXML(content);
        }

    }

    /// <summary>
    /// Same positional overlay and ID check as the goal parser, applied to time and step limits,
    /// survival increments, tricks and the classic score.
    /// </summary>
    private void ParsePVPRuleInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList topM = doc.SelectNodes("PVPRule/Mission");
                for (int i = 0; i < topM.Count; ++i)
                {
                    BattleData levelData = _gameInfos[i];

                    XmlNode node = topM[i];
                    int gameId = ToInt32(node.Attributes["ID"].Value);
                    if (gameId != levelData.gameId)
                    {
                        Debug.LogError("gameId not match");
                        break;
                    }
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        switch (subNode.Name)
                        {
                            case "MaxTime":
                                levelData.limitationTime = ToInt32(subNode.InnerText);
                                break;
                            case "MaxStep":
                                levelData.limitationStep = ToInt32(subNode.InnerText);
                                break;
                            case "SvlIncreaseTime":
                                levelData.survivalIncreaseTimePerSymbol = ToSingle(subNode.InnerText);
                                break;
                            case "SvlIncreaseStep":
                                levelData.survivalIncreaseStepPerSymbol = ToSingle(subNode.InnerText);
                                break;
                            // GoldMiner and Bomb are recognized but set nothing.
                            case "GoldMiner":
								break;
                            case "Bomb":
                                break;
                            case "Trick":
                                foreach (XmlAttribute att in subNode.Attributes)
                                {
                                    switch (att.Name)
                                    {
                                        case "Trick":
                                            // Comma-separated lists; an item that fails to parse
                                            // becomes -1 in its place rather than being dropped,
                                            // so each array keeps one value per listed item.
                                            levelData.trickType = ToIntArray(att.Value);
                                            break;
                                        case "TrickStart":
                                            levelData.trickStart = ToSingle(att.Value);
                                            break;
                                        case "TrickChance":
                                            levelData.trickChance = ToSingleArray(att.Value);
                                            break;
                                        case "NoTrickChance":
                                            levelData.noTrickChange = ToSingle(att.Value);
                                            break;
                                        case "TrickLength":
                                            levelData.trickLength = ToSingle(att.Value);
                                            break;
                                    }
                                }
                                break;
                            case "ClassicScore":
                                {
                                    // isClassic follows the score: a positive value sets it, while
                                    // zero or unparseable text (read as -1) leaves it false.
                                    levelData.classicScore = ToInt32(subNode.InnerText);
                                    levelData.isClassic = levelData.classicScore > 0;
                                }
                                break;
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }

    private void LoadPVPThemeInfoXML(string path)
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);

            ParsePVPThemeInfoXML(asset.text);
        }
        else
        {
            ParsePVPThemeInfoXML(content);
        }
    }

    /// <summary>
    /// Builds one PVPThemeData per PVPTheme/Chapter, reading the ID attribute and four known child
    /// elements by name. A theme is added only after all its children are read, so a failure drops
    /// that theme and every later one.
    /// </summary>
    private void ParsePVPThemeInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList topM = doc.SelectNodes("PVPTheme/Chapter");
                for (int i = 0; i < topM.Count; ++i)
                {
                    PVPThemeData data = new PVPThemeData();
                    

                    XmlNode node = topM[i];
                    data.id = ToInt32(node.Attributes["ID"].Value);
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        switch (subNode.Name)
                        {
                            case "SymbolName":
                                // Convert.ToString on a string returns it unchanged, so empty text
                                // stays empty here rather than becoming null as with ToString.
                                data.symbolName = Convert.ToString(subNode.InnerText);
                                break;
                            case "ChapterName":
                                data.chapterName = Convert.ToString(subNode.InnerText);
                                break;
                            case "InGameBG":
                                data.inGameBG = Convert.ToString(subNode.InnerText);
                                break;
                            case "PVPItemBG":
                                data.PVPItemBG = Convert.ToString(subNode.InnerText);
                                break;
                            default:
                                break;
                        }
                        
                    }
                    // Adds through the pvpThemes property, which returns the same list as
                    // _pvpThemes.
                    pvpThemes.Add(data);
                }


            }
        }
        catch
        {
        }
    }

    private void LoadPVPGoldRewardXML(string path)
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);

            ParsePVPGoldRewardXML(asset.text);
        }
        else
        {
            ParsePVPGoldRewardXML(content);
        }
    }

    /// <summary>
    /// Each DuelGoldMatrix2 element carries the arena ID and four gold amounts as attributes; a
    /// missing attribute makes the lookup null and silently ends the pass. A repeated ArenaID keeps
    /// the last row.
    /// </summary>
    private void ParsePVPGoldRewardXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList topM = doc.SelectNodes("DuelGoldMatrix2/DuelGoldMatrix2");
                for (int i = 0; i < topM.Count; ++i)
                {                    
                    XmlNode node = topM[i];
                    int arenaId = ToInt32(node.Attributes["ArenaID"].Value);
                    int attackwingold = ToInt32(node.Attributes["AttackWinGold"].Value);
                    int attacklosegold = ToInt32(node.Attributes["AttackLoseGold"].Value);
                    int defenceerwingold = ToInt32(node.Attributes["DefenseWinGold"].Value);
                    int defenceloosegold = ToInt32(node.Attributes["DefenseLoseGold"].Value);
                    DuelGoldReward reward;
                    reward = new DuelGoldReward();
                    reward.attackerWinGet = attackwingold;
                    reward.attackerloseGet = attacklosegold;
                    reward.defenderWinGet = defenceerwingold;
                    reward.defenderloseGet = defenceloosegold;
                    _pvpGoldRewards[arenaId] = reward;

                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        switch (subNode.Name)
                        {
                            default:
                                break;
                        }

                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Clears the arena table first, so arenas dropped from the file don't linger after a reload.
    /// </summary>
    private void LoadPVPArenaInfoXML(string path)
    {
        if (_pvpArenaInfos.Count > 0)
        {
            _pvpArenaInfos.Clear();
        }

        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);

            ParsePVPArenaInfoXML(asset.text);
        }
        else
        {
            ParsePVPArenaInfoXML(content);
        }
    }

    /// <summary>
    /// Turns each PVPArena element into a PVPArenaInfo keyed by ArenaID. ArenaID, Name, ListTitle,
    /// MinDuelPoint, CoolDownMinute, BattleIDCombo, PreArenaBattleChance, NextArenaBattleChance and
    /// BattleIDClassic are read without a presence check, so any of them missing silently ends the
    /// pass, with earlier arenas kept.
    /// </summary>
    private void ParsePVPArenaInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList arenas = doc.SelectNodes("PVPArena/PVPArena");
                for (int i = 0; i < arenas.Count; ++i)
                {
                    XmlNode node = arenas[i];
                    int arenaID = ToInt32(node["ArenaID"].InnerText);
                    string name = ToString(node["Name"].InnerText);
                    string listTitle = ToString(node["ListTitle"].InnerText);
                    int minDuelPoint = ToInt32(node["MinDuelPoint"].InnerText);
                    int boxCoolDown = ToInt32(node["CoolDownMinute"].InnerText);
                    // Arenas without an UnlockList element get no unlock IDs; a present list is
                    // split on commas with no trimming, so spaces stay part of each ID.
                    string[] unlockItems = new string[0];
                    if (node["UnlockList"] != null)
                    {
                        string unlockString = ToString(node["UnlockList"].InnerText);
                        unlockItems = unlockString.Split(',');
                    }
                   
                    int[] battles = ToIntArray(node["BattleIDCombo"].InnerText);
                    float curChance = ToSingle(node["PreArenaBattleChance"].InnerText);
                    float nextChance = ToSingle(node["NextArenaBattleChance"].InnerText);

                    // Holds weights only for the six named themes that appear as elements; absent
                    // ones get no key, so readers of symbolWeights must allow for a missing key.
                    Dictionary<string, float> tmpWeight = new Dictionary<string, float>();
                    if (node["Classic"] != null)
                    {
                        tmpWeight["Classic"] = ToSingle(node["Classic"].InnerText);
                    }
                    if (node["Camping"] != null)
                    {
                        tmpWeight["Camping"] = ToSingle(node["Camping"].InnerText);
                    }
                    if (node["Circus"] != null)
                    {
                        tmpWeight["Circus"] = ToSingle(node["Circus"].InnerText);
                    }
                    if (node["OnTheRoad"] != null)
                    {
                        tmpWeight["OnTheRoad"] = ToSingle(node["OnTheRoad"].InnerText);
                    }
                    if (node["Beach"] != null)
                    {
                        tmpWeight["Beach"] = ToSingle(node["Beach"].InnerText);
                    }
                    if (node["Restaurant"] != null)
                    {
                        tmpWeight["Restaurant"] = ToSingle(node["Restaurant"].InnerText);
                    }

                    PVPArenaInfo info = new PVPArenaInfo();
                    info.arenaId = arenaID;
                    info.name = name;
                    info.titleName = listTitle;
                    info.duelPoint = minDuelPoint;
                    info.boxCooldownTime = boxCoolDown;

                    // Clear
                    info.unLockItemIDs.Clear();
                    info.symbolWeights = tmpWeight;

                    // Copies the split IDs into the list emptied just above, so it holds exactly
                    // this arena's unlock IDs.
                    foreach (string unlock in unlockItems)
                    {
                        info.unLockItemIDs.Add(unlock);
                    }

                    info.comboBattleID = battles;
                    info.classicBattleID = ToIntArray(node["BattleIDClassic"].InnerText);
                    info.preArenaChange = curChance;
                    info.nextArenaChange = nextChance;

                    // Keyed by ArenaID rather than by file order; GetArenaByDuelPoint expects keys
                    // 1..N with MinDuelPoint ascending.
                    _pvpArenaInfos[arenaID] = info;
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Clears the box table before reading, as the arena loader does.
    /// </summary>
    private void LoadPVPArenaBoxInfoXML(string path)
    {
        if (_pvpArenaBoxInfos.Count > 0)
        {
            _pvpArenaBoxInfos.Clear();
        }

        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            ParsePVPArenaBoxInfoXML(asset.text);
        }
        else
        {
            ParsePVPArenaBoxInfoXML(content);
        }
    }

    /// <summary>
    /// Groups PVPArenaBox elements by ArenaID, creating each arena's list on first sight and
    /// appending boxes in file order. StarNum is stored as the box cost. Any missing child silently
    /// ends the pass.
    /// </summary>
    private void ParsePVPArenaBoxInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList boxes = doc.SelectNodes("PVPArenaBox/PVPArenaBox");
                for (int i = 0; i < boxes.Count; ++i)
                {
                    XmlNode node = boxes[i];
                    int arenaID = ToInt32(node["ArenaID"].InnerText);
                    string name = node["Name"].InnerText;
                    string icon = node["IconAssets"].InnerText;
                    string itemId = node["ItemID"].InnerText;
                    int itemCount = ToInt32(node["ItemAmount"].InnerText);
                    int cost = ToInt32(node["StarNum"].InnerText);

                    PVPArenaBoxInfo info = new PVPArenaBoxInfo();
                    info.arenaId = arenaID;
                    info.name = name;
                    info.icon = icon;
                    info.itemId = itemId;
                    info.itemCount = itemCount;
                    info.cost = cost;

                    List<PVPArenaBoxInfo> tmpInfoList = null;
                    // The first box for an arena creates and registers its list; later boxes
                    // append to that same list object.
                    if (! _pvpArenaBoxInfos.TryGetValue(arenaID, out tmpInfoList))
                    {
                        tmpInfoList = new List<PVPArenaBoxInfo>();
                        _pvpArenaBoxInfos[arenaID] = tmpInfoList;
                    }

                    tmpInfoList.Add(info);
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Cleared before reloading so stale skip times don't remain.
    /// </summary>
    private void LoadPVPSkipCostXML(string path)
    {
        if (_pvpSkipCosts.Count > 0)
        {
            _pvpSkipCosts.Clear();
        }

        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            ParsePVPSkipCostXML(asset.text);
        }
        else
        {
            ParsePVPSkipCostXML(content);
        }
    }

    /// <summary>
    /// Each PVPGoldCost element maps a SkipTime to a GoldCost; both pass through ToInt32, so
    /// unparseable text is stored as -1, even as a key.
    /// </summary>
    private void ParsePVPSkipCostXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList goldcosts = doc.SelectNodes("PVPGoldCost/PVPGoldCost");
                for(int i = 0; i < goldcosts.Count; ++i)
                {
                    XmlNode node = goldcosts[i];
                    int skipMinute = ToInt32(node["SkipTime"].InnerText);
                    int goldCost = ToInt32(node["GoldCost"].InnerText);
                    _pvpSkipCosts[skipMinute] = goldCost;
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Cleared before reloading, so levels removed from the file leave no entries behind.
    /// </summary>
    private void LoadLevelUpUnlockXML(string path)
    {
        if (_levelUpUnlockDic.Count > 0)
        {
            _levelUpUnlockDic.Clear();
        }

        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            ParseLevelUpUnlockXML(asset.text);
        }
        else
        {
            ParseLevelUpUnlockXML(content);
        }
    }
    
    /// <summary>
    /// Groups Unlock/Level elements by their Level attribute; several elements with the same level
    /// add to one list in file order. Unlike most parsers here, errors are rethrown, and throw
    /// without an argument keeps the original stack trace.
    /// </summary>
    private void ParseLevelUpUnlockXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList levelups = doc.SelectNodes("Unlock/Level");
                for (int i = 0; i < levelups.Count; ++i)
                {
                    XmlNode node = levelups[i];
                    // Level is an attribute and Item a required child; a missing Item throws and,
                    // through the rethrow, escapes LoadXml, while Mission is optional and defaults
                    // to -1.
                    int level = ToInt32(node.Attributes["Level"].Value);
                    string item = ToString(node["Item"].InnerText);
                    int mission = -1;
                    if (node["Mission"] != null)
                    {
                        mission = ToInt32(node["Mission"].InnerText);
                    }

                    if (_levelUpUnlockDic.ContainsKey(level))
                    {
                        _levelUpUnlockDic[level].Add(new Tuple<string, int>(item, mission));
                    }
                    else
                    {
                        _levelUpUnlockDic[level] = new List<Tuple<string, int>>();
                        _levelUpUnlockDic[level].Add(new Tuple<string, int>(item, mission));
                    }
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Runs third in LoadPVPDataXML, after LoadBattleUiData, because every battle that names a
    /// layout needs battleUiData_file.
    /// </summary>
    private void LoadPVPArenaBattleDataXML(string path)
    {
        if (_pvpArenaBattleDatas.Count > 0)
        {
            _pvpArenaBattleDatas.Clear();
        }

        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (null == content)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            ParsePVPArenaBattleDataInfoXML(asset.text);
        }
        else
        {
            ParsePVPArenaBattleDataInfoXML(content);
        }
    }

    /// <summary>
    /// Builds a standalone BattleData per Battles/Battle, keyed by its ID attribute, with chapter
    /// set to -2. MaxTime, RuleName, Theme, Symbol, PoolSize, UpCardSymbol, DownCardSymbol,
    /// RefreshCount and Difficulty must be present; every other element is optional and, when
    /// absent, leaves its field untouched. Errors are rethrown and stop LoadXml.
    /// </summary>
    private void ParsePVPArenaBattleDataInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                XmlNodeList battles = doc.SelectNodes("Battles/Battle");
                for (int i = 0; i < battles.Count; ++i)
                {
                    XmlNode node = battles[i];
                    int id = ToInt32(node.Attributes["ID"].Value);

                    BattleData data = new BattleData();
                    data.id = id;
                    data.chapter = -2;


                    data.limitationTime = ToInt32(node["MaxTime"].InnerText);
                    data.ruleName = ToString(node["RuleName"].InnerText);
                    data.theme = ToString(node["Theme"].InnerText);
                    data.symbolTheme = ToString(node["Symbol"].InnerText);
                    data.poolSize = ToInt32(node["PoolSize"].InnerText);
                    data.upCardSymbolNum = ToInt32(node["UpCardSymbol"].InnerText);
                    data.downCardSymbolNum = ToInt32(node["DownCardSymbol"].InnerText);
                    data.refreshNumber = ToInt32(node["RefreshCount"].InnerText);
                    // Called without a null check, so a battle lacking Difficulty throws when
                    // ParseDifficulty reads its attributes.
                    ParseDifficulty(data, node["Difficulty"]);

                    if (node["ClassicScore"] != null)
                    {
                        data.classicScore = ToInt32(node["ClassicScore"].InnerText);
                        data.isClassic = data.classicScore > 0;
                    }

                    if(node["HasLastHurrah"] != null)
                    {
                        // Unlike the basic file's ToBool reading, this one is numeric: 1 is true,
                        // while 0, -5 or non-numeric text (read as -1) are false.
                        data.hasLastHurrah = ToInt32(node["HasLastHurrah"].InnerText) > 0 ? true : false;
                    }

                    if (node["ScoreParaBase"] != null)
                    {
                        data.scoreParaBase = ToInt32(node["ScoreParaBase"].InnerText);
                    }

                    if (node["ScoreParaIncrease"] != null)
                    {
                        data.scoreParaIncrease = ToInt32(node["ScoreParaIncrease"].InnerText);
                    }

                    if (node["ComboRefillChance"] != null)
                    {
                        data.percentRefillForDuplication = ToSingle(node["ComboRefillChance"].InnerText);
                    }

                    if (node["TwoPairChance"] != null)
                    {
                        data.percentHave2Matchable = ToSingle(node["TwoPairChance"].InnerText);
                    }

                    if (node["TwoPairWeight"] != null)
                    {
                        data.TwoPairWeight = ToInt32(node["TwoPairWeight"].InnerText);
                    }

                    if (node["ThreePairWeight"] != null)
                    {
                        data.ThreePairWeight = ToInt32(node["ThreePairWeight"].InnerText);
                    }

                    if (node["FourPairWeight"] != null)
                    {
                        data.FourPairWeight = ToInt32(node["FourPairWeight"].InnerText);
                    }

                    if (node["NewComboChange"] != null)
                    {
                        data.percentDuplicateWhenSwitch = ToSingle(node["NewComboChange"].InnerText);
                    }

                    if (node["Fury"] != null)
                    {
                        ParseFury(data, node["Fury"]);
                    }

                    if (node["Trick"] != null)
                    {
                        ParseTrick(data, node["Trick"]);
                    }

                    if (node["PVPTrick"] != null)
                    {
                        ParsePVPTrick(data, node["PVPTrick"]);
                    }

                    if (node["PKChance"] != null)
                    {
                        data.PKChance = ToSingle(node["PKChance"].InnerText);
                    }

                    if (node[BATTLE_UI_DATA] != null)
                    {
                        // The element text is a layout ID resolved by scanning the shared layout
                        // file; an unmatched ID still yields a default BattleUiData after an error
                        // log.
                        data.battleUiData = ParseBattleUiData(node[BATTLE_UI_DATA].InnerText);
                        
                    }

                    if (node["LayoutOption"] != null)
                    {
                        data.layoutOptions = ToIntArray(node["LayoutOption"].InnerText);
                    }

                    // A repeated ID replaces the earlier battle.
                    _pvpArenaBattleDatas[id] = data;
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    
    /// <summary>
    /// Parses the whole layout file on each call and copies fields from every top-level child whose
    /// ID attribute equals the given text; nothing stops the scan at a match, so if two entries
    /// share an ID the later one's values win field by field. The root is taken as doc.LastChild,
    /// the final top-level node, so a declaration or comment before the root is skipped. Any
    /// exception is logged as a warning and whatever was filled so far is returned.
    /// </summary>
    public BattleUiData ParseBattleUiData(string InnerText)
    {
        StringReader sr = null;
        BattleUiData battleUiData = new BattleUiData();
        bool isMatch = false;

        try
        {
            // The file is reparsed from scratch here, so the cost grows with the number of battles
            // that name a layout.
            sr = new StringReader(battleUiData_file);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(sr);
            XmlNode topM = doc.LastChild;

            foreach (XmlNode node in topM.ChildNodes)
            {
                // A child without an ID attribute makes this throw, which ends the scan through
                // the catch below.
                if (node.Attributes["ID"].Value == InnerText)
                {
                    isMatch = true;
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        switch (subNode.Name)
                        {
                            case "publicCard_LocPos":
                                // Vector values are comma-separated numbers, for example 0,120.5,0
                                // for a position.
                                battleUiData.publicCard_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "publicCard_LocScale":
                                battleUiData.publicCard_LocScale = ConvertToVector3(subNode.InnerText);
                                break;
                            case "publicCardBg_LocPos":
                                battleUiData.publicCardBg_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "publicCardBg_LocRect":
                                battleUiData.publicCardBg_LocRect = ConvertToVector2(subNode.InnerText);
                                break;
                            case "isShowPublicPileCardBg":
                                battleUiData.isShowPublicPileCardBg = ToBool(subNode.InnerText);
                                break;
                            case "myCard_LocPos":
                                battleUiData.myCard_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "myCard_LocScale":
                                battleUiData.myCard_LocScale = ConvertToVector3(subNode.InnerText);
                                break;
                            case "myCardBg_LocPos":
                                battleUiData.myCardBg_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "myCardBg_LocRect":
                                battleUiData.myCardBg_LocRect = ConvertToVector2(subNode.InnerText);
                                break;
                            case "myClassicDust_LocPos":
                                battleUiData.myClassicDust_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "oppoCard_LocPos":
                                battleUiData.oppoCard_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "oppoCard_LocScale":
                                battleUiData.oppoCard_LocScale = ConvertToVector3(subNode.InnerText);
                                break;
                            case "oppoCardBg_LocPos":
                                battleUiData.oppoCardBg_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "oppoCardBg_LocRect":
                                battleUiData.oppoCardBg_LocRect = ConvertToVector2(subNode.InnerText);
                                break;
                            case "myDobbleContainer_LocPos":
                                battleUiData.myDobbleContainer_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "myDobbleRoot_LocScale":
                                battleUiData.myDobbleRoot_LocScale = ConvertToVector3(subNode.InnerText);
                                break;
                            case "isMyDobbleFlip":
                                battleUiData.isMyDobbleFlip = ToBool(subNode.InnerText);
                                break;
                            case "oppoDobbleContainer_LocPos":
                                battleUiData.oppoDobbleContainer_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "oppoDobbleRoot_LocScale":
                                battleUiData.oppoDobbleRoot_LocScale = ConvertToVector3(subNode.InnerText);
                                break;
                            case "isOppoDobbleFlip":
                                battleUiData.isOppoDobbleFlip = ToBool(subNode.InnerText);
                                break;

                            case "mySkillContainer_LocPos":
                                battleUiData.mySkillContainer_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "myActiveSkill_LocPos":
                                battleUiData.myActiveSkill_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "myPassiveSkil_1_LocPos":
                                battleUiData.myPassiveSkil_1_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "myPassiveSkil_2_LocPos":
                                battleUiData.myPassiveSkil_2_LocPos = ConvertToVector3(subNode.InnerText);
                                break;

                            case "oppoSkillContainer_LocPos":
                                battleUiData.oppoSkillContainer_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "oppoActiveSkill_LocPos":
                                battleUiData.oppoActiveSkill_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "oppoPassiveSkil_1_LocPos":
                                battleUiData.oppoPassiveSkil_1_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "oppoPassiveSkil_2_LocPos":
                                battleUiData.oppoPassiveSkil_2_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "isAiPVPPanelFlip":
                                battleUiData.isAiPVPPanelFlip = ToBool(subNode.InnerText);
                                break;
                            // Recognized but not stored.
                            case "backgroundConfig":
                                break;
                            case "aiChargeBar_LocPos":
                                battleUiData.aiChargeBar_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "aiChargeBar_LocRotate":
                                battleUiData.aiChargeBar_LocRotate = ConvertToVector3(subNode.InnerText);
                                break;
                            case "aiChargeBar_LocScale":
                                battleUiData.aiChargeBar_LocScale = ConvertToVector3(subNode.InnerText);
                                break;
                            case "aiChargeBarBg_LocPos":
                                battleUiData.aiChargeBarBg_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "aiChargeBarBg_LocRect":
                                battleUiData.aiChargeBarBg_LocRect = ConvertToVector2(subNode.InnerText);
                                break;
                            case "clock_LocPos":
                                battleUiData.clock_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "clock_LocScale":
                                battleUiData.clock_LocScale = ConvertToVector3(subNode.InnerText);
                                break;
                            case "refreshBtn_LocPos":
                                battleUiData.refreshBtn_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "pauseBtn_LocPos":
                                battleUiData.pauseBtn_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "myTrickCollect_LocPos":
                                battleUiData.myTrickCollect_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "oppoTrickCollect_LocPos":
                                battleUiData.oppoTrickCollect_LocPos = ConvertToVector3(subNode.InnerText);
                                break;
                            case "refreshBtn_LocRect":
                                battleUiData.refreshBtn_LocRect = ConvertToVector2(subNode.InnerText);
                                break;
                            case "myTimeBonus_LocPos":
                                // The time bonus positions are two-component, unlike the other
                                // positions.
                                battleUiData.myTimeBonus_LocPos = ConvertToVector2(subNode.InnerText);
                                break;
                            case "oppoTimeBonus_LocPos":
                                battleUiData.oppoTimeBonus_LocPos = ConvertToVector2(subNode.InnerText);
                                break;


                            default:
                                break;

                        }

                    }
                }
            }

        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed reading BattleUiData xml file content." + e);

        }

        // Also reached after an exception thrown before any match, so a parse failure produces
        // both the warning and this error.
        if (!isMatch)
        {
            Debug.LogError("Can not matched battleUiData's ID." + InnerText);
        }

        return battleUiData;
    }

    /// <summary>
    /// Needs at least three comma-separated numbers: 1.5,0,-2 gives (1.5, 0, -2); extra values are
    /// ignored, and fewer throw IndexOutOfRangeException.
    /// </summary>
    private Vector3 ConvertToVector3(string value)
    {
        float[] components = ToSingleArray(value);
        Vector3 vec3 = new Vector3(components[0], components[1], components[2]);

        return vec3;
    }
    /// <summary>
    /// Uses the first two values; a component that fails to parse becomes -1 instead of failing.
    /// </summary>
    private Vector2 ConvertToVector2(string value)
    {
        float[] components = ToSingleArray(value);
        Vector2 vec2 = new Vector2(components[0], components[1]);

        return vec2;
    }

    /// <summary>
    /// Returns -1 for null, empty or non-numeric text, so a real -1 in the data can't be told apart
    /// from a parse failure.
    /// </summary>
    private int ToInt32(string value)
    {
        int outValue = -1;
        if (!int.TryParse(value, out outValue)) outValue = -1;
        return outValue;
    }

    /// <summary>
    /// Only the exact string 0 gives false; everything else, null included, gives true.
    /// </summary>
    private bool ToBool(string value)
    {
        bool outValue = true;
        if (value == "0")
        {
            outValue = false;
        }
        return outValue;
    }

    /// <summary>
    /// Invariant culture keeps the dot as the decimal separator whatever the device locale;
    /// failures give -1.
    /// </summary>
    private float ToSingle(string value)
    {
        float outValue = -1;
        if (!float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out outValue)) outValue = -1;
        return outValue;
    }

    /// <summary>
    /// Turns empty text into null and passes any other string through.
    /// </summary>
    private string ToString(string value)
    {
        return string.IsNullOrEmpty(value) ? null : value;
    }

    /// <summary>
    /// Null or empty text gives an empty array; otherwise there is one entry per comma-separated
    /// part. Surrounding whitespace is accepted and bad parts become -1, so 3,x, 5 gives [3, -1, 5]
    /// and 1,,2 gives [1, -1, 2].
    /// </summary>
    private int[] ToIntArray(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new int[0];
        }
        string[] arr = value.Split(',');
        int[] outValue = new int[arr.Length];
        for (int i = 0; i < arr.Length; ++i)
        {
            int parsed = -1;
            if (!int.TryParse(arr[i], out parsed)) parsed = -1;
            outValue[i] = parsed;
        }
        return outValue;
    }

    /// <summary>
    /// Float counterpart of ToIntArray using invariant culture: 0.5,abc gives [0.5, -1].
    /// </summary>
    private float[] ToSingleArray(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new float[0];
        }
        string[] arr = value.Split(',');
        float[] outValue = new float[arr.Length];
        for (int i = 0; i < arr.Length; ++i)
        {
            float parsed = -1;
            if (!float.TryParse(arr[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed)) parsed = -1;
            outValue[i] = parsed;
        }
        return outValue;
    }

    /// <summary>
    /// Static so other code can fill a BattleData from a Difficulty element; it converts through
    /// BattleDataHelper rather than this class's private helpers. Only the five known attributes
    /// are read, others are ignored, and fields for absent ones stay untouched. The node must not
    /// be null.
    /// </summary>
    public static void ParseDifficulty(BattleData levelData, XmlNode difficultyNode)
    {

        for (int i = 0; i < difficultyNode.Attributes.Count; ++i)
        {
            switch (difficultyNode.Attributes[i].Name)
            {
                case "AngleMin":
                    levelData.difficultAngleMin = BattleDataHelper.ToInt32(difficultyNode.Attributes[i].Value);
                    break;
                case "AngleMax":
                    levelData.difficultAngleMax = BattleDataHelper.ToInt32(difficultyNode.Attributes[i].Value);
                    break;
                case "MinSize":
                    levelData.difficultSizeMin = BattleDataHelper.ToSingle(difficultyNode.Attributes[i].Value);
                    break;
                case "MaxSize":
                    levelData.difficultSizeMax = BattleDataHelper.ToSingle(difficultyNode.Attributes[i].Value);
                    break;
                case "FlipChance":
                    levelData.difficultFlip = BattleDataHelper.ToSingle(difficultyNode.Attributes[i].Value);
                    break;
            }
        }
    }

    /// <summary>
    /// Reads Fury attributes onto the battle; furyEliminateNumber comes from the Eliminate2Chance
    /// attribute here, not from EliminateNumber as in the goal file.
    /// </summary>
    public static void ParseFury(BattleData levelData, XmlNode furyNode)
    {
        foreach (XmlAttribute att in furyNode.Attributes)
        {
            switch (att.Name)
            {
                case "FuryType":
                    levelData.furyType = BattleDataHelper.ToString(att.Value);
                    break;
                case "ChargePerSymbol":
                    levelData.furyChargePerSymbol = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "SuperChargePerSymbol":
                    levelData.furySuperChargePerSymbol = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "Target":
                    levelData.furyChargeTarget = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "NormalSpeed":
                    levelData.furyNormalSpeed = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "FurySpeed":
                    levelData.furyFurySpeed = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "ScoreFactor":
                    levelData.furySoreFactor = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "Eliminate2Chance":
                    levelData.furyEliminateNumber = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "ExtremeCombo":
                    levelData.furyExtremeCombo = BattleDataHelper.ToInt32(att.Value);
                    break;
            }
        }
    }

    /// <summary>
    /// An empty Trick element resets both trick arrays to empty and leaves the other trick fields
    /// as they were; otherwise each known attribute is read and unknown ones are skipped.
    /// </summary>
    public static void ParseTrick(BattleData levelData, XmlNode trickNode)
    {
        if (trickNode.Attributes.Count == 0)
        {
            levelData.trickType = new int[0];
            levelData.trickChance = new float[0];
            return;
        }
        foreach (XmlAttribute att in trickNode.Attributes)
        {
            switch (att.Name)
            {
                case "Trick":
                    levelData.trickType = BattleDataHelper.ToIntArray(att.Value);
                    break;
                case "TrickStart":
                    levelData.trickStart = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "TrickChance":
                    levelData.trickChance = BattleDataHelper.ToSingleArray(att.Value);
                    break;
                case "NoTrickChance":
                    levelData.noTrickChange = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "TrickLength":
                    levelData.trickLength = BattleDataHelper.ToSingle(att.Value);
                    break;
            }
        }
    }

    /// <summary>
    /// An empty PVPTrick element sets symbolStart to -1 and returns; otherwise SymbolStart and
    /// SymbolDuration are read when present.
    /// </summary>
    public static void ParsePVPTrick(BattleData levelData, XmlNode trickNode)
    {
        if (trickNode.Attributes.Count == 0)
        {
            levelData.symbolStart = -1;
            return;
        }
        foreach (XmlAttribute att in trickNode.Attributes)
        {
            switch (att.Name)
            {
                case "SymbolStart":
                    levelData.symbolStart = BattleDataHelper.ToSingle(att.Value);
                    break;
                case "SymbolDuration":
                    levelData.symbolDuration = BattleDataHelper.ToSingle(att.Value);
                    break;
            }
        }
    }
    /// <summary>
    /// Gold granted to the attacker and the defender for a win or a loss in one arena; a value
    /// type, so every copy is independent of the stored one.
    /// </summary>
    public struct DuelGoldReward
    {
        public int attackerWinGet;        
        public int attackerloseGet;
        public int defenderWinGet;
        public int defenderloseGet;
    }
}
