/*
 * Loads the PVE level setup, mission rewards and chapter treasure boxes from XML text assets into
 * one shared instance, and answers reward and next-level queries from that data. LoadXml clears
 * everything and reloads it. Each loader takes the text from ResourceManager first and falls back
 * to a Resources TextAsset. The basic, goal, rule and hint parsers all find the same BattleData by
 * its 1-based Chapter and Level attributes, so the four files merge field by field into one object
 * per level. The battle UI layout XML is kept in battleUiData_file while the basic file is parsed,
 * because each level's BattleUiData id is looked up in it. Comma-separated helpers turn text into
 * int, float and string arrays and vectors, and map empty values to -1 or null.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

/// Xml data loader.
public class PVEDataManager
{
    /// <summary>
    /// Each name is used twice: as the asset key passed to ResourceManager and as the Resources
    /// path for the TextAsset fallback.
    /// </summary>
    private const string PVE_BASIC_XML_FILENAME = "PVEBasic";
    private const string PVE_GOAL_XML_FILENAME = "PVEGoal";
    private const string PVE_RULE_XML_FILENAME = "PVERule";
    private const string CHAPTER_BOX_XML_FILENAME = "PVEChapterBox";
    private const string MISSION_REWARD_XML_FILENAME = "PVEReward";
    private const string PVE_DYNAMIC_HINT_XML_FILENAME = "PVEHint";
    private const string BATTLE_UI_DATA = "BattleUiData";

    /// <summary>
    /// Delimiter for every list-valued field that ConvertToIntArray, ConvertToFloatArray and
    /// ConvertToStringArray split.
    /// </summary>
    private const string PARSE_SEPARATOR = ",";
    /// <summary>
    /// Size of the separator index buffer in the array converters. Slot 0 holds the -1 start marker
    /// and the last used slot holds the end marker, so one string can hold at most 8 commas, or 9
    /// values. A tenth value makes the buffer write throw IndexOutOfRangeException.
    /// </summary>
    private const int SEPARATOR_MAX_NUM = 10;
    /// <summary>
    /// Raw battle UI XML text. It is set at the start of LoadPVEDataXML, read by ParseBattleUiData
    /// for each level that names a layout, and set back to null once the level files are parsed.
    /// </summary>
    private string battleUiData_file;

    /// <summary>
    /// Outer index is Chapter minus 1 and inner index is Level minus 1, so chapter 2 level 3 sits
    /// at chapterList[1][2]. Gaps in the XML numbering are filled with empty BattleData objects, so
    /// an index that exists doesn't mean the level was configured.
    /// </summary>
    public List<List<BattleData>> chapterList = new List<List<BattleData>>();
    /// <summary>
    /// Levels whose Chapter value is below 1, including an empty Chapter, which ConvertToInt turns
    /// into -1. Levels are still placed here by Level minus 1.
    /// </summary>
    public List<BattleData> tutorialLevelList = new List<BattleData>();
    /// <summary>
    /// Mission id maps to reward item id, which maps to (first-time amount from ItemAmount, repeat
    /// amount from FarmItemAmount). GenerateMissionReward reads Item1 or Item2 from the tuple.
    /// </summary>
    public Dictionary<int, Dictionary<string, Tuple<int, int>>> missionRewardInfos = new Dictionary<int, Dictionary<string, Tuple<int, int>>>();
    /// <summary>
    /// Chapter id maps to one box config. Rows in the XML that share a ChapterID merge into the
    /// same config.
    /// </summary>
    public Dictionary<int, PVEChapterTreasureBoxConfig> chapterBoxInfos = new Dictionary<int, PVEChapterTreasureBoxConfig>();

    /// <summary>
    /// Private, so the static instance below is the only object of this class. All loaded data is
    /// shared through it.
    /// </summary>
    private PVEDataManager()
    {
    }

    /// <summary>
    /// Created eagerly when the type is initialized. It holds no data until LoadXml is called.
    /// </summary>
    private static readonly PVEDataManager _instance = new PVEDataManager();

    public static PVEDataManager instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Rebuilds all four public collections from XML. Readers see partly filled collections while
    /// this runs. An exception from the reward or chapter box parsing, or from a missing TextAsset,
    /// leaves this call with the data loaded so far.
    /// </summary>
    public void LoadXml()
    {
        // Clearing first makes a reload build fresh data. Without it, the level parsers would
        // write into old BattleData slots, and the non-empty checks in the box and reward loaders
        // would skip those files.
        chapterList.Clear();
        tutorialLevelList.Clear();
        missionRewardInfos.Clear();
        chapterBoxInfos.Clear();
        // The level files must load first. The box and reward loaders don't depend on them, or on
        // each other.
        LoadPVEDataXML();
        LoadChapterBoxInfoXML();
        LoadMissionRewardInfoXML();
    }
	
	/// <summary>
	/// Builds the item-to-amount list shown for one mission, taking the first-time or the repeat
	/// amount from each tuple. Items whose chosen amount is 0 or negative are left out. An unknown
	/// missionId gives an empty dictionary rather than null.
	/// </summary>
	public Dictionary<string, int> GenerateMissionReward(int missionId, bool isFirstTimeReward)
	{
		Dictionary<string, int> rewardItemInfo = new Dictionary<string, int>();
        Dictionary<string, Tuple<int, int>> items = null;
		if (missionRewardInfos.TryGetValue(missionId, out items))
		{
			foreach (KeyValuePair<string, Tuple<int, int>> kv in items)
			{
				// Example: an item stored as (50, 10) gives 50 when isFirstTimeReward is true and
				// 10 when it is false. An item stored as (50, 0) appears only in the first-time
				// result.
				if (isFirstTimeReward && kv.Value.Item1 > 0)
				{
					rewardItemInfo.Add(kv.Key, kv.Value.Item1);
				}
				else if (!isFirstTimeReward && kv.Value.Item2 > 0)
				{
					rewardItemInfo.Add(kv.Key, kv.Value.Item2);
				}
			}
		}
		return rewardItemInfo;
	}

	/// <summary>
	/// Finds the level that follows missionId in chapter order. It scans every chapter and level in
	/// turn, and tutorialLevelList is never searched. If the level is the last in its chapter, the
	/// first level of the next chapter is returned.
	/// </summary>
	public BattleData GetNextMission(int missionId)
    {
        BattleData nextBattleData = null;
        List<List<BattleData>> allPVEInfos = chapterList;
        for (int i = 0; i < allPVEInfos.Count; i++)
        {
            List<BattleData> chapterLevels = allPVEInfos[i];
            for (int j = 0; j < chapterLevels.Count; j++)
            {
                BattleData battleData = chapterLevels[j];
                // The loops go on after a match, because the break below only leaves the inner
                // loop. If two levels share a missionId, the one found last decides the result.
                if (battleData.missionId == missionId)
                {
                    if (j + 1 < chapterLevels.Count)
                    {
                        nextBattleData = chapterLevels[j + 1];
                    }
                    else if (i + 1 < allPVEInfos.Count)
                    {
                        if (allPVEInfos[i + 1].Count > 0)
                        {
                            nextBattleData = allPVEInfos[i + 1][0];
                        }
                    }
                    break;
                }
            }
        }
        // Null when missionId is not found, when it is the last level of the last chapter, or when
        // the next chapter has no levels.
        return nextBattleData;
    }

    //local pve data load
    private void LoadPVEDataXML()
    {
        // Must run before LoadPVEBasicDataXML, because ParseBasic resolves each level's
        // BattleUiData element against battleUiData_file. Goal, rule and hint data can load in any
        // order after basic.
        LoadBattleUiData();
        LoadPVEBasicDataXML();
        LoadPVEGoalDataXML();
        LoadPVERuleDataXML();
        LoadDynamicEndGameHint();
        // The raw layout XML is needed only while ParseBasic runs, so the string is let go here.
        battleUiData_file = null;
    }

    /// <summary>
    /// Same source order as the other loaders: ResourceManager first, then the Resources TextAsset.
    /// The text is only stored here and is parsed later by ParseBattleUiData.
    /// </summary>
    private void LoadBattleUiData()
    {
        battleUiData_file = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(BATTLE_UI_DATA, true);
        // If Resources.Load also finds nothing, reading .text on the null TextAsset throws here.
        // This is outside any try block, so LoadXml stops.
        if (battleUiData_file == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(BATTLE_UI_DATA);
            battleUiData_file = xmlFile.text;
        }
    }
    /// <summary>
    /// A null result from ResourceManager selects the Resources fallback. A non-null string, even
    /// an empty one, goes straight to the parser. The goal, rule and hint loaders below follow the
    /// same pattern.
    /// </summary>
    private void LoadPVEBasicDataXML()
    {
        string xmlContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(PVE_BASIC_XML_FILENAME, true);
        if (xmlContent == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(PVE_BASIC_XML_FILENAME);
            ParseBasic(xmlFile.text);
        }
        else
        {
            ParseBasic(xmlContent);
        }
    }
    private void LoadPVEGoalDataXML()
    {
        string xmlContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(PVE_GOAL_XML_FILENAME, true);
        if (xmlContent == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(PVE_GOAL_XML_FILENAME);
            ParseGoal(xmlFile.text);
        }
        else
        {
            ParseGoal(xmlContent);
        }
    }
    private void LoadPVERuleDataXML()
    {
        string xmlContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(PVE_RULE_XML_FILENAME, true);
        if (xmlContent == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(PVE_RULE_XML_FILENAME);
            ParseRule(xmlFile.text);
        }
        else
        {
            ParseRule(xmlContent);
        }
    }

    //dynamic end game hint
    private void LoadDynamicEndGameHint()
    {
        // The hint file is parsed last, so its fields land on BattleData slots that basic, goal
        // and rule have already created.
        string xmlContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(PVE_DYNAMIC_HINT_XML_FILENAME, true);
        if (xmlContent == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(PVE_DYNAMIC_HINT_XML_FILENAME);
            ParseDynamicEndGameHint(xmlFile.text);
        }
        else
        {
            ParseDynamicEndGameHint(xmlContent);
        }
    }

    //chapter box
    private void LoadChapterBoxInfoXML()
    {
        // Skips loading when boxes are already present. The only call, from LoadXml, comes right
        // after chapterBoxInfos is cleared.
        if (chapterBoxInfos.Count > 0)
        {
            return;
        }
        string xmlContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(CHAPTER_BOX_XML_FILENAME, true);
		xmlContent = null;
		if (xmlContent == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(CHAPTER_BOX_XML_FILENAME);
            ParseChapterBoxInfoXML(xmlFile.text);
        }
        else
        {
            ParseChapterBoxInfoXML(xmlContent);
        }
    }

	//mission reward
    private void LoadMissionRewardInfoXML()
    {
        // Skips loading when rewards are already present. The only call, from LoadXml, comes right
        // after missionRewardInfos is cleared.
        if (missionRewardInfos.Count > 0)
        {
            return;
        }
        string xmlContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(MISSION_REWARD_XML_FILENAME, true);
        if (xmlContent == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(MISSION_REWARD_XML_FILENAME);
            ParseMissionRewardInfoXML(xmlFile.text);
        }
        else
        {
            ParseMissionRewardInfoXML(xmlContent);
        }
    }
	
	/// <summary>
	/// Fills missionRewardInfos with one tuple per reward row. There is no try/catch here, so
	/// malformed XML or a duplicate item within a mission throws out of LoadXml.
	/// </summary>
	private void ParseMissionRewardInfoXML(string xmldata)
	{
		XmlDocument xmlDoc = new XmlDocument();
		using (StringReader sr = new StringReader(xmldata))
		{
			xmlDoc.Load(sr);
		}
		// Selects the child PvEReward elements under a root element that is also named PvEReward.
		// Rows anywhere else in the document are ignored.
		XmlNodeList gameSetting = xmlDoc.SelectNodes("PvEReward/PvEReward");
		for (int i = 0; i < gameSetting.Count; i++)
		{
			XmlNode levelNode = gameSetting[i];
			// These defaults remain when a child element is missing. A row without LevelsID is
			// grouped under mission 0.
			int missionId = 0;
			string itemId = string.Empty;
			int farmItemAmount = 0;
			int rewardItemAmount = 0;
            bool isServerReward = false;
			for (int j = 0; j < levelNode.ChildNodes.Count; j++)
			{
				XmlNode subnode = levelNode.ChildNodes[j];
				switch (subnode.Name)
				{
				case "LevelsID":
					// int.TryParse sets the out value to 0 on failure, so unreadable numbers count
					// as 0. An amount of 0 is then dropped by GenerateMissionReward.
					int.TryParse(subnode.InnerText, out missionId);
					break;
                case "RewardItemID":
                    itemId = subnode.InnerText;
					break;
                case "ItemAmount":
                    int.TryParse(subnode.InnerText, out rewardItemAmount);
					break;
				case "FarmItemAmount":
					int.TryParse(subnode.InnerText, out farmItemAmount);
					break;
                case "IsServerReward":
                    bool.TryParse(subnode.InnerText, out isServerReward);
                    break;
				default:
					break;
				}
			}
			// Rows are grouped by mission. The first row of a mission creates its inner
			// dictionary, and later rows add to it.
			Dictionary<string, Tuple<int, int>> missionReward = null;
			if (!missionRewardInfos.TryGetValue(missionId, out missionReward))
			{
				missionReward = new Dictionary<string, Tuple<int, int>>();
				missionRewardInfos[missionId] = missionReward;
			}
            // Tuple order is (ItemAmount, FarmItemAmount). Dictionary.Add throws ArgumentException
            // if the same RewardItemID appears twice for one mission.
            missionReward.Add(itemId, new Tuple<int, int>(rewardItemAmount, farmItemAmount));

        }
    }

    //chapter box
    private void ParseChapterBoxInfoXML(string xmldata)
    {
        // Builds chapterBoxInfos from PvEChapterBox rows. Like the reward parser, it has no
        // try/catch, so bad XML or non-numeric ChapterID or StarNum text throws out of LoadXml.
        XmlDocument xmlDoc = new XmlDocument();
        using (StringReader sr = new StringReader(xmldata))
        {
            xmlDoc.Load(sr);
        }
        XmlNodeList gameSetting = xmlDoc.SelectNodes("PvEChapterBox/PvEChapterBox");
        for (int i = 0; i < gameSetting.Count; i++)
        {
            XmlNode levelNode = gameSetting[i];
            // Holds values only until the ChapterID element replaces it. If ChapterID is not the
            // first child of a row, values read before it go to this object and are lost.
            PVEChapterTreasureBoxConfig chapterBoxConfig = new PVEChapterTreasureBoxConfig();
            for (int j = 0; j < levelNode.ChildNodes.Count; j++)
            {
                XmlNode subnode = levelNode.ChildNodes[j];
                switch (subnode.Name)
                {
                // Rows that repeat a ChapterID reuse the stored config, so their lists grow.
                // Example: two rows for chapter 2 with StarNum 10 and 20 give starNumList [10,
                // 20].
                case "ChapterID":
                {
                        // Convert.ToInt32 throws FormatException on non-numeric text, unlike the
                        // TryParse calls below.
                        int chapterId = Convert.ToInt32(subnode.InnerText);
                        PVEChapterTreasureBoxConfig existingConfig = null;
                        if (chapterBoxInfos.TryGetValue(chapterId, out existingConfig))
                        {
                            chapterBoxConfig = existingConfig;
                        }
                        else
                        {
                            chapterBoxConfig = new PVEChapterTreasureBoxConfig();
                            chapterBoxConfig.chapterId = chapterId;
                        }
                        break;
                    }
                case "ItemID":
                    chapterBoxConfig.itemIdList.Add(subnode.InnerText);
                    break;
                case "ItemAmount":
                    // itemAmount and cooldownMinute are single values, so the last row for a
                    // chapter wins. An unreadable value becomes 0.
                    int.TryParse(subnode.InnerText, out chapterBoxConfig.itemAmount);
                    break;
                case "StarNum":
                    // Item ids, star thresholds and names are appended in row order, so the same
                    // list index across these lists belongs to the same row, as long as each row
                    // gives all three.
                    chapterBoxConfig.starNumList.Add(Convert.ToInt32(subnode.InnerText));
                    break;
                case "CoolDownMinute":
                    int.TryParse(subnode.InnerText, out chapterBoxConfig.cooldownMinute);
                    break;
                case "Name":
                    chapterBoxConfig.starNameList.Add(subnode.InnerText);
                    break;
                default:
                    break;
                }
            }
            // A config reused from the dictionary is already stored, so this only adds configs for
            // chapters seen for the first time.
            if (!chapterBoxInfos.ContainsKey(chapterBoxConfig.chapterId))
            {
                chapterBoxInfos.Add(chapterBoxConfig.chapterId, chapterBoxConfig);
            }
        }
    }

    //basic part
    private void ParseBasic(string content)
    {
        // Parses the basic level file into BattleData slots. It also sets missionId and gameId,
        // which the other level files leave alone. Any exception ends the parse at that level and
        // logs a warning, but levels filled before it stay in the lists.
        StringReader sr = null;
        try
        {
            sr = new StringReader(content);
            XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.Load(sr);
            // The root is taken as the document's last child, which skips an XML declaration or
            // leading comments. Every child of the root is treated as a level entry.
            XmlNode titleNode = xmlDoc.LastChild;
            foreach (XmlNode levelNode in titleNode.ChildNodes)
            {
                BattleData levelData = null;
                int chapterIndex = 0;
                int levelIndex = 0;
                int missionId = 0;
                // Each entry needs Chapter, Level and LevelsID attributes. A missing one makes the
                // indexer return null and .Value throw, which the catch below logs. An empty value
                // becomes -1.
                chapterIndex = ConvertToInt(levelNode.Attributes["Chapter"].Value);
                levelIndex = ConvertToInt(levelNode.Attributes["Level"].Value);
                missionId = ConvertToInt(levelNode.Attributes["LevelsID"].Value);

                // Example: Chapter=3, Level=2 on empty lists adds three chapter lists, adds two
                // BattleData objects to chapterList[2], and fills chapterList[2][1].
                int currentChapterIndex = chapterIndex - 1;
                int currentLevelIndex = levelIndex - 1;
                while (chapterList.Count <= currentChapterIndex)
                {
                    chapterList.Add(new List<BattleData>());
                }
                // A chapter index below 0, from Chapter 0, a negative value or an empty value,
                // routes the level to tutorialLevelList instead.
                List<BattleData> chapterLevels = currentChapterIndex >= 0 ? chapterList[currentChapterIndex] : tutorialLevelList;
                // A Level of 0 or less gives a negative index. The loop then adds nothing, and the
                // indexer below throws ArgumentOutOfRangeException, which ends the parse.
                while (chapterLevels.Count <= currentLevelIndex)
                {
                    chapterLevels.Add(new BattleData());
                }
                levelData = chapterLevels[currentLevelIndex];
                // Example: chapter 3 level 2 gives gameId 302, and tutorial level 5 (chapter 0)
                // gives 5. The ids stay unique only while levels stay below 100.
                levelData.gameId = chapterIndex * 100 + levelIndex;
                levelData.chapter = chapterIndex;
                levelData.level = levelIndex;
                levelData.missionId = missionId;

                foreach (XmlNode subnode in levelNode.ChildNodes)
                {
                    switch (subnode.Name)
                    {
                        case "SelectPage":
                            levelData.SelectPage = subnode.InnerText;
                            break;
                        case "Theme":
                            levelData.theme = subnode.InnerText;
                            break;
                        case "RuleDescription":
                            levelData.ruleDescription = subnode.InnerText;
                            break;
                        case "Symbol":
                            levelData.symbolTheme = subnode.InnerText;
                            break;
                        case "UI":
                            levelData.cardBG = subnode.InnerText;
                            break;
                        case "FuryBar":
                            levelData.furyBarBG = subnode.InnerText;
                            break;
                        case "BGM":
                            levelData.bgMusic = subnode.InnerText;
                            break;
                        case "ChapterName":
                            levelData.chapterName = subnode.InnerText;
                            break;
                        case "Intro":
                            // ConvertToString turns an empty element into null instead of an empty
                            // string.
                            levelData.intro = ConvertToString(subnode.InnerText);
                            break;
                        case "Outro":
                            levelData.outro = ConvertToString(subnode.InnerText);
                            break;
                        case "LayoutOption":
                            // An empty LayoutOption leaves layoutOptions as it was. Otherwise this
                            // is a comma list of up to 9 ints, with empty items becoming -1.
                            ParseLayout(levelData, subnode.InnerText);
                            break;
                        case "PoolSize":
                            levelData.poolSize = ConvertToInt(subnode.InnerText);
                            break;
                        case "UpCardSymbol":
                            levelData.upCardSymbolNum = ConvertToInt(subnode.InnerText);
                            break;
                        case "DownCardSymbol":
                            levelData.downCardSymbolNum = ConvertToInt(subnode.InnerText);
                            break;
                        case "scoreParaBase":
                            levelData.scoreParaBase = ConvertToInt(subnode.InnerText);
                            break;
                        case "scoreParaIncrease":
                            levelData.scoreParaIncrease = ConvertToInt(subnode.InnerText);
                            break;
                        case "Difficulty":
                            ParseDifficulty(levelData, subnode);
                            break;
                        case "ComboRefillChance":
                            levelData.percentRefillForDuplication = ConvertToFloat(subnode.InnerText);
                            break;
                        case "AiComboRefillChance":
                            levelData.percentAiRefillForDuplication = ConvertToFloat(subnode.InnerText);
                            break;
                        case "TwoPairChance":
                            levelData.percentHave2Matchable = ConvertToFloat(subnode.InnerText);
                            break;
                        case "NewComboChange":
                            levelData.percentDuplicateWhenSwitch = ConvertToFloat(subnode.InnerText);
                            break;
                        case "RefreshCount":
                            levelData.refreshNumber = ConvertToInt(subnode.InnerText);
                            break;
                        case "HasLastHurrah":
                            // Any positive number counts as true. 0, negative values and an empty
                            // value (-1) count as false.
                            levelData.hasLastHurrah = (ConvertToInt(subnode.InnerText) > 0) ? true : false;
                            break;
                        case "NeedPlayerLevel":
                            levelData.needPlayerLever = ConvertToInt(subnode.InnerText);
                            break;
                        case "BattleUiData":
                            // The element text is an ID looked up in battleUiData_file. Failures
                            // are logged inside ParseBattleUiData and a default BattleUiData is
                            // returned, so they don't stop this parse.
                            levelData.battleUiData = ParseBattleUiData(subnode.InnerText);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Catches errors from the XML load, missing attributes and number formats alike. Only
            // a warning is logged, and LoadXml goes on to the next file.
            Debug.LogWarning("Failed reading Unit xml file content." + e);
        }
    }

    //goal part
    private void ParseGoal(string content)
    {
        // Adds score, item, combo and fury goals to the same BattleData slots, using the same
        // index rules as ParseBasic. It sets chapter and level again, but never missionId or
        // gameId.
        StringReader sr = null;
        try
        {
            sr = new StringReader(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(sr);
            XmlNode titleNode = xmlDoc.LastChild;
            foreach (XmlNode levelNode in titleNode.ChildNodes)
            {
                BattleData levelData = null;
                int chapterIndex = 0;
                int levelIndex = 0;
                chapterIndex = ConvertToInt(levelNode.Attributes["Chapter"].Value);
                levelIndex = ConvertToInt(levelNode.Attributes["Level"].Value);

                int currentChapterIndex = chapterIndex - 1;
                int currentLevelIndex = levelIndex - 1;
                while (chapterList.Count <= currentChapterIndex)
                {
                    chapterList.Add(new List<BattleData>());
                }
                List<BattleData> chapterLevels = currentChapterIndex >= 0 ? chapterList[currentChapterIndex] : tutorialLevelList;
                while (chapterLevels.Count <= currentLevelIndex)
                {
                    chapterLevels.Add(new BattleData());
                }
                levelData = chapterLevels[currentLevelIndex];
                levelData.chapter = chapterIndex;
                levelData.level = levelIndex;
                foreach (XmlNode subnode in levelNode.ChildNodes)
                {
                    switch (subnode.Name)
                    {
                        case "StarScore":
                            // ParseStarScore and ParseComboGoal both set challengeType, so
                            // whichever element comes later in the level wins. ParseRule runs
                            // after this and can change it again to CLASSIC.
                            ParseStarScore(levelData, subnode);
                            break;
                        case "ItemGoal":
                            ParseItemGoal(levelData, subnode);
                            break;
                        case "ComboGoal":
                            ParseComboGoal(levelData, subnode);
                            break;
                        case "Fury":
                            ParseFury(levelData, subnode);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed reading Unit xml file content." + e);
        }
    }
    //rule part
    private void ParseRule(string content)
    {
        // Adds limits, trick settings, classic score and AI values to the same BattleData slots.
        // It runs after ParseGoal, so a positive ClassicScore here replaces the SPEED or
        // COMBO_MASTER type set there.
        StringReader sr = null;
        try
        {
            sr = new StringReader(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(sr);
            XmlNode titleNode = xmlDoc.LastChild;
            foreach (XmlNode levelNode in titleNode.ChildNodes)
            {
                BattleData levelData = null;
                int chapterIndex = 0;
                int levelIndex = 0;
                chapterIndex = ConvertToInt(levelNode.Attributes["Chapter"].Value);
                levelIndex = ConvertToInt(levelNode.Attributes["Level"].Value);

                int currentChapterIndex = chapterIndex - 1;
                int currentLevelIndex = levelIndex - 1;
                while (chapterList.Count <= currentChapterIndex)
                {
                    chapterList.Add(new List<BattleData>());
                }
                List<BattleData> chapterLevels = currentChapterIndex >= 0 ? chapterList[currentChapterIndex] : tutorialLevelList;
                while (chapterLevels.Count <= currentLevelIndex)
                {
                    chapterLevels.Add(new BattleData());
                }
                levelData = chapterLevels[currentLevelIndex];
                levelData.chapter = chapterIndex;
                levelData.level = levelIndex;
                foreach (XmlNode subnode in levelNode.ChildNodes)
                {
                    switch (subnode.Name)
                    {
                        case "MaxTime":
                            levelData.limitationTime = ConvertToInt(subnode.InnerText);
                            break;
                        case "MaxStep":
                            levelData.limitationStep = ConvertToInt(subnode.InnerText);
                            break;
                        case "SvlIncreaseTime":
                            levelData.survivalIncreaseTimePerSymbol = ConvertToFloat(subnode.InnerText);
                            break;
                        case "SvlIncreaseStep":
                            levelData.survivalIncreaseStepPerSymbol = ConvertToFloat(subnode.InnerText);
                            break;
                        case "Trick":
                            ParseTrick(levelData, subnode);
                            break;
                        case "PVPTrick":
                            ParsePVPTrick(levelData, subnode);
                            break;
                        case "ClassicScore":
                            levelData.classicScore = ConvertToInt(subnode.InnerText);
                            // A ClassicScore of 0, negative or empty (-1) leaves isClassic and
                            // challengeType as they were.
                            if (levelData.classicScore > 0)
                            {
                                levelData.isClassic = true;
                                levelData.challengeType = EChallengeType.CLASSIC;
                            }
                            break;
                        case "GoldMiner":
                            break;
                        case "Bomb":
                            break;
                        case "EnemyDuelPoint":
                            levelData.aiPveSimDuelpoint = ConvertToFloat(subnode.InnerText);
                            break;
                        case "PKChance":
                            levelData.PKChance = ConvertToFloat(subnode.InnerText);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed reading Unit xml file content." + e);
        }
    }

    private void ParseBomb(BattleData levelData, XmlNode bombNode)
    {
    }

    /// <summary>
    /// Reads the difficulty values from the element's attributes, not its children. Unknown
    /// attribute names are ignored, and fields with no matching attribute keep their previous
    /// values.
    /// </summary>
    private void ParseDifficulty(BattleData levelData, XmlNode difficultyNode)
    {
        for (int i = 0; i < difficultyNode.Attributes.Count; i++)
        {
            switch (difficultyNode.Attributes[i].Name)
            {
                case "AngleMin":
                    levelData.difficultAngleMin = ConvertToInt(difficultyNode.Attributes[i].Value);
                    break;
                case "AngleMax":
                    levelData.difficultAngleMax = ConvertToInt(difficultyNode.Attributes[i].Value);
                    break;
                case "MinSize":
                    levelData.difficultSizeMin = ConvertToFloat(difficultyNode.Attributes[i].Value);
                    break;
                case "MaxSize":
                    levelData.difficultSizeMax = ConvertToFloat(difficultyNode.Attributes[i].Value);
                    break;
                case "FlipChance":
                    levelData.difficultFlip = ConvertToFloat(difficultyNode.Attributes[i].Value);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Star thresholds come from the One, Two and Three attributes. Only oneStarScore decides the
    /// challenge type below.
    /// </summary>
    private void ParseStarScore(BattleData levelData, XmlNode starScoreNode)
    {
        foreach (XmlAttribute attribute in starScoreNode.Attributes)
        {
            switch (attribute.Name)
            {
                case "One":
                    levelData.oneStarScore = ConvertToInt(attribute.Value);
                    break;
                case "Two":
                    levelData.twoStarScore = ConvertToInt(attribute.Value);
                    break;
                case "Three":
                    levelData.threeStarScore = ConvertToInt(attribute.Value);
                    break;
                default:
                    break;
            }
        }
        // A positive one-star threshold marks a SPEED level. An empty One attribute becomes -1 and
        // doesn't set the type.
        if (levelData.oneStarScore > 0)
        {
            levelData.challengeType = EChallengeType.SPEED;
        }
    }
    /// <summary>
    /// Adds an ITEM goal from the attributes. An ItemGoal element without attributes adds nothing,
    /// so extraGoalDic has no ITEM entry for that level.
    /// </summary>
    private void ParseItemGoal(BattleData levelData, XmlNode itemGoalNode)
    {
        if (itemGoalNode.Attributes.Count == 0)
        {
            return;
        }
        GoalData goal = new GoalData();
        foreach (XmlAttribute attribute in itemGoalNode.Attributes)
        {
            switch (attribute.Name)
            {
                case "Goal":
                    goal.goalCount = ConvertToInt(attribute.Value);
                    break;
                case "Percent":
                    goal.generatePercent = ConvertToFloat(attribute.Value);
                    break;
                case "Name":
                    // Name holds a localization key, and the text shown is the localized string
                    // returned by LocalizationManager.Get.
                    goal.name = LocalizationManager.Get(attribute.Value);
                    break;
                case "Icon":
                    goal.icon = attribute.Value;
                    break;
                default:
                    break;
            }
        }
        levelData.extraGoalDic.Add(EExtraGoal.ITEM, goal);
    }
    /// <summary>
    /// Adds a COMBO goal from the attributes. An element without attributes returns here, which
    /// also leaves challengeType unchanged.
    /// </summary>
    private void ParseComboGoal(BattleData levelData, XmlNode comboGoalNode)
    {
        if (comboGoalNode.Attributes.Count == 0)
        {
            return;
        }
        GoalData goal = new GoalData();
        foreach (XmlAttribute attribute in comboGoalNode.Attributes)
        {
            switch (attribute.Name)
            {
                case "Type":
                    goal.combType = ConvertToInt(attribute.Value);
                    break;
                case "Goal":
                    goal.goalCount = ConvertToInt(attribute.Value);
                    break;
                case "Icon":
                    goal.icon = attribute.Value;
                    break;
                default:
                    break;
            }
        }

        // Any ComboGoal element with attributes sets COMBO_MASTER, whatever values they hold.
        levelData.challengeType = EChallengeType.COMBO_MASTER;
        levelData.extraGoalDic.Add(EExtraGoal.COMBO, goal);
    }
    /// <summary>
    /// Copies the fury settings from the attributes onto the level. Missing attributes leave the
    /// fields unchanged, and an empty FuryType becomes null.
    /// </summary>
    private void ParseFury(BattleData levelData, XmlNode furyNode)
    {
        foreach (XmlAttribute attribute in furyNode.Attributes)
        {
            switch (attribute.Name)
            {
                case "FuryType":
                    levelData.furyType = ConvertToString(attribute.Value);
                    break;
                case "ChargePerSymbol":
                    levelData.furyChargePerSymbol = ConvertToFloat(attribute.Value);
                    break;
                case "SuperChargePerSymbol":
                    levelData.furySuperChargePerSymbol = ConvertToFloat(attribute.Value);
                    break;
                case "Target":
                    levelData.furyChargeTarget = ConvertToFloat(attribute.Value);
                    break;
                case "NormalSpeed":
                    levelData.furyNormalSpeed = ConvertToFloat(attribute.Value);
                    break;
                case "FurySpeed":
                    levelData.furyFurySpeed = ConvertToFloat(attribute.Value);
                    break;
                case "ScoreFactor":
                    levelData.furySoreFactor = ConvertToFloat(attribute.Value);
                    break;
                case "Eliminate2Chance":
                    levelData.furyEliminateNumber = ConvertToFloat(attribute.Value);
                    break;
                case "ExtremeCombo":
                    levelData.furyExtremeCombo = ConvertToInt(attribute.Value);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Guard for empty text. Without it, ConvertToIntArray would return a one-item array holding
    /// -1.
    /// </summary>
    private void ParseLayout(BattleData levelData, string loyoutValue)
    {
        if (loyoutValue.Length == 0)
        {
            return;
        }
        levelData.layoutOptions = ConvertToIntArray(loyoutValue);
    }
    /// <summary>
    /// Reads the trick setup from attributes. The Trick and TrickChance lists are parsed
    /// separately, and nothing checks that they have the same length.
    /// </summary>
    private void ParseTrick(BattleData levelData, XmlNode trickNode)
    {
        // A Trick element without attributes sets both arrays to zero length rather than leaving
        // them null or as they were.
        if (trickNode.Attributes.Count == 0)
        {
            levelData.trickType = new int[0];
            levelData.trickChance = new float[0];
            return;
        }

        foreach (XmlAttribute attribute in trickNode.Attributes)
        {
            switch (attribute.Name)
            {
                case "Trick":
                    levelData.trickType = ConvertToIntArray(attribute.Value);
                    break;
                case "TrickStart":
                    levelData.trickStart = ConvertToFloat(attribute.Value);
                    break;
                case "TrickChance":
                    levelData.trickChance = ConvertToFloatArray(attribute.Value);
                    break;
                case "NoTrickChance":
                    levelData.noTrickChange = ConvertToFloat(attribute.Value);
                    break;
                case "TrickLength":
                    levelData.trickLength = ConvertToFloat(attribute.Value);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Reads the PVP symbol timing from attributes. With no attributes, symbolStart becomes -1 and
    /// symbolDuration is not touched.
    /// </summary>
    private void ParsePVPTrick(BattleData levelData, XmlNode trickNode)
    {
        if (trickNode.Attributes.Count == 0)
        {
            levelData.symbolStart = -1;
            return;
        }

        foreach (XmlAttribute attribute in trickNode.Attributes)
        {
            switch (attribute.Name)
            {
                case "SymbolStart":
                    levelData.symbolStart = ConvertToFloat(attribute.Value);
                    break;
                case "SymbolDuration":
                    levelData.symbolDuration = ConvertToFloat(attribute.Value);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Adds preferred dobble and power ids and levels and hint texts to existing level slots. It
    /// catches and logs errors like the other level parsers.
    /// </summary>
    private void ParseDynamicEndGameHint(string content)
    {
        StringReader sr = null;
        try
        {
            sr = new StringReader(content);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(sr);
            XmlNode titleNode = xmlDoc.LastChild;
            foreach (XmlNode levelNode in titleNode.ChildNodes)
            {
                BattleData levelData = null;
                int chapterIndex = 0;
                int levelIndex = 0;
                chapterIndex = ConvertToInt(levelNode.Attributes["Chapter"].Value);
                levelIndex = ConvertToInt(levelNode.Attributes["Level"].Value);

                int currentChapterIndex = chapterIndex - 1;
                int currentLevelIndex = levelIndex - 1;
                while (chapterList.Count <= currentChapterIndex)
                {
                    chapterList.Add(new List<BattleData>());
                }
                // Unlike the other level parsers, there is no tutorial branch. A Chapter below 1
                // gives a negative index, the indexer throws, and the catch below ends the hint
                // parse.
                List<BattleData> chapterLevels = chapterList[currentChapterIndex];
                while (chapterLevels.Count <= currentLevelIndex)
                {
                    chapterLevels.Add(new BattleData());
                }
                // chapter and level are not written here, so a slot created only by this file
                // keeps the BattleData defaults for them.
                levelData = chapterLevels[currentLevelIndex];
                foreach (XmlNode subnode in levelNode.ChildNodes)
                {
                    switch (subnode.Name)
                    {
                        case "DobbleID":
                            // String lists keep empty items as empty strings. Example: "a,,b"
                            // gives three items, the middle one empty. Int lists turn empty items
                            // into -1.
                            levelData.preferDobbleIDs = ConvertToStringArray(subnode.InnerText);
                            break;
                        case "DobbleLevel":
                            levelData.preferDobbleLevels = ConvertToIntArray(subnode.InnerText);
                            break;
                        case "PowerID":
                            levelData.preferPowerIDs = ConvertToStringArray(subnode.InnerText);
                            break;
                        case "PowerLevel":
                            levelData.preferPowerLevels = ConvertToIntArray(subnode.InnerText);
                            break;
                        case "Hint":
                            levelData.otherHints = ConvertToStringArray(subnode.InnerText);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed reading PVEHint xml file content." + e);
        }
    }

    //UI Data part
    private BattleUiData ParseBattleUiData(string InnerText)
    {
        // Finds the root child whose ID attribute equals the given text and copies its layout
        // values into a new BattleUiData. The whole layout XML is parsed again on every call.
        StringReader sr = null;
        BattleUiData battleUiData = new BattleUiData();
        bool findMatchedID = false;
        try
        {
            sr = new StringReader(battleUiData_file);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(sr);
            XmlNode titleNode = xmlDoc.LastChild;
            foreach (XmlNode subnode in titleNode.ChildNodes)
            {
                // The comparison is exact and case-sensitive, so surrounding whitespace in either
                // text prevents a match. A root child without an ID attribute throws here, and the
                // catch ends the search.
                if (subnode.Attributes["ID"].Value == InnerText)
                {
                    // The search doesn't stop at the first match. If several entries share the ID,
                    // each one is applied in turn, and later values overwrite earlier ones.
                    findMatchedID = true;
                    foreach (XmlNode subnode2 in subnode.ChildNodes)
                    {
                        switch (subnode2.Name)
                        {
                            case "publicCard_LocPos":
                                // Vector fields are comma lists. A Vector3 needs at least three
                                // items and a Vector2 at least two, or the conversion throws and
                                // the catch ends the parse.
                                battleUiData.publicCard_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "publicCard_LocScale":
                                battleUiData.publicCard_LocScale = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "publicCardBg_LocPos":
                                battleUiData.publicCardBg_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "publicCardBg_LocRect":
                                battleUiData.publicCardBg_LocRect = ConvertToVector2(subnode2.InnerText);
                                break;
                            case "isShowPublicPileCardBg":
                                // Flags are numbers: a positive value means true. Text such as
                                // "true" makes ConvertToInt throw FormatException.
                                battleUiData.isShowPublicPileCardBg = ConvertToBool(subnode2.InnerText);
                                break;
                            case "myCard_LocPos":
                                battleUiData.myCard_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "myCard_LocScale":
                                battleUiData.myCard_LocScale = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "myCardBg_LocPos":
                                battleUiData.myCardBg_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "myCardBg_LocRect":
                                battleUiData.myCardBg_LocRect = ConvertToVector2(subnode2.InnerText);
                                break;
                            case "myClassicDust_LocPos":
                                battleUiData.myClassicDust_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoCard_LocPos":
                                battleUiData.oppoCard_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoCard_LocScale":
                                battleUiData.oppoCard_LocScale = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoCardBg_LocPos":
                                battleUiData.oppoCardBg_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoCardBg_LocRect":
                                battleUiData.oppoCardBg_LocRect = ConvertToVector2(subnode2.InnerText);
                                break;
                            case "myDobbleContainer_LocPos":
                                battleUiData.myDobbleContainer_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "myDobbleRoot_LocScale":
                                battleUiData.myDobbleRoot_LocScale = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "isMyDobbleFlip":
                                battleUiData.isMyDobbleFlip = ConvertToBool(subnode2.InnerText);
                                break;
                            case "oppoDobbleContainer_LocPos":
                                battleUiData.oppoDobbleContainer_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoDobbleRoot_LocScale":
                                battleUiData.oppoDobbleRoot_LocScale = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "isOppoDobbleFlip":
                                battleUiData.isOppoDobbleFlip = ConvertToBool(subnode2.InnerText);
                                break;
                            case "mySkillContainer_LocPos":
                                battleUiData.mySkillContainer_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "myActiveSkill_LocPos":
                                battleUiData.myActiveSkill_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "myPassiveSkil_1_LocPos":
                                battleUiData.myPassiveSkil_1_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "myPassiveSkil_2_LocPos":
                                battleUiData.myPassiveSkil_2_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoSkillContainer_LocPos":
                                battleUiData.oppoSkillContainer_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoActiveSkill_LocPos":
                                battleUiData.oppoActiveSkill_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoPassiveSkil_1_LocPos":
                                battleUiData.oppoPassiveSkil_1_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoPassiveSkil_2_LocPos":
                                battleUiData.oppoPassiveSkil_2_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "myTrickCollect_LocPos":
                                battleUiData.myTrickCollect_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "oppoTrickCollect_LocPos":
                                battleUiData.oppoTrickCollect_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "isAiPVPPanelFlip":
                                battleUiData.isAiPVPPanelFlip = ConvertToBool(subnode2.InnerText);
                                break;
                            case "backgroundConfig":
                                break;
                            case "aiChargeBar_LocPos":
                                battleUiData.aiChargeBar_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "aiChargeBar_LocRotate":
                                battleUiData.aiChargeBar_LocRotate = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "aiChargeBar_LocScale":
                                battleUiData.aiChargeBar_LocScale = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "aiChargeBarBg_LocPos":
                                battleUiData.aiChargeBarBg_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "aiChargeBarBg_LocRect":
                                battleUiData.aiChargeBarBg_LocRect = ConvertToVector2(subnode2.InnerText);
                                break;
                            case "clock_LocPos":
                                battleUiData.clock_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "clock_LocScale":
                                battleUiData.clock_LocScale = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "refreshBtn_LocPos":
                                battleUiData.refreshBtn_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "refreshBtn_LocRect":
                                battleUiData.refreshBtn_LocRect = ConvertToVector2(subnode2.InnerText);
                                break;
                            case "pauseBtn_LocPos":
                                battleUiData.pauseBtn_LocPos = ConvertToVector3(subnode2.InnerText);
                                break;
                            case "myTimeBonus_LocPos":
                                battleUiData.myTimeBonus_LocPos = ConvertToVector2(subnode2.InnerText);
                                break;
                            case "oppoTimeBonus_LocPos":
                                battleUiData.oppoTimeBonus_LocPos = ConvertToVector2(subnode2.InnerText);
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
        // Also fires after a caught exception that came before any match, so one failure can log
        // both a warning and this error.
        if (findMatchedID == false)
        {
            Debug.LogError("Can not matched battleUiData's ID.");

        }
        // Returned even when nothing matched. Fields that were not found keep the BattleUiData
        // defaults.
        return battleUiData;
    }

    //utility part
    private int ConvertToInt(string value)
    {
        // An empty string gives -1, the "unset" value used across these parsers. Other text goes
        // to Convert.ToInt32, which throws FormatException or OverflowException on bad or
        // too-large input.
        int intValue = -1;
        if (value != string.Empty)
        {
            intValue = Convert.ToInt32(value);
        }
        return intValue;
    }
    private float ConvertToFloat(string value)
    {
        // An empty string gives -1. The invariant culture makes "1.5" parse the same way on
        // devices whose locale uses a comma as the decimal mark.
        float floatValue = -1;
        if (value != string.Empty)
        {
            floatValue = float.Parse(value, CultureInfo.InvariantCulture);
        }
        return floatValue;
    }
    private int[] ConvertToIntArray(string value)
    {
        // Records every comma position, then cuts the text between neighbouring markers. Slot 0
        // stays -1 as a marker before the first character, so segment k spans from marker k plus 1
        // up to marker k+1.
        int searchResult = 0;
        int separatorNum = 0;
        int[] separatorIndexArr = new int[SEPARATOR_MAX_NUM];

        for (int i = 0; i < SEPARATOR_MAX_NUM; i++)
        {
            separatorIndexArr[i] = -1;
        }
        while (searchResult != -1)
        {
            // The search starts one past the last comma found, so touching commas are each
            // counted. The loop ends when IndexOf returns -1.
            searchResult = value.IndexOf(PARSE_SEPARATOR, searchResult);
            if (searchResult != -1)
            {
                separatorNum++;
                separatorIndexArr[separatorNum] = searchResult;
                searchResult++;
            }
        }
        // The text length is added as a final marker, so the last segment runs to the end.
        // Example: "3,,7" gives markers [-1, 1, 2, 4], three segments "3", "" and "7", and the
        // result [3, -1, 7].
        separatorNum++;
        separatorIndexArr[separatorNum] = value.Length;
        int[] intValues = new int[separatorNum];
        for (int j = 0; j < separatorNum; j++)
        {
            intValues[j] = -1;
        }
        for (int k = 0; k < separatorNum; k++)
        {
            // An empty segment becomes -1. An empty input string has one empty segment and returns
            // [-1].
            if (value.Substring(separatorIndexArr[k] + 1, separatorIndexArr[k + 1] - separatorIndexArr[k] - 1) == string.Empty)
            {
                intValues[k] = -1;
            }
            else
            {
                intValues[k] = Convert.ToInt32(value.Substring(separatorIndexArr[k] + 1, separatorIndexArr[k + 1] - separatorIndexArr[k] - 1));
            }
        }
        return intValues;
    }
    private float[] ConvertToFloatArray(string value)
    {
        // Same marker method as ConvertToIntArray, with the same 9-value limit, but each segment
        // is parsed as an invariant-culture float. Example: "0.5,,2" gives [0.5, -1, 2].
        int searchResult = 0;
        int separatorNum = 0;
        int[] separatorIndexArr = new int[SEPARATOR_MAX_NUM];

        for (int i = 0; i < SEPARATOR_MAX_NUM; i++)
        {
            separatorIndexArr[i] = -1;
        }
        while (searchResult != -1)
        {
            searchResult = value.IndexOf(PARSE_SEPARATOR, searchResult);
            if (searchResult != -1)
            {
                separatorNum++;
                separatorIndexArr[separatorNum] = searchResult;
                searchResult++;
            }
        }
        separatorNum++;
        separatorIndexArr[separatorNum] = value.Length;
        float[] floatValues = new float[separatorNum];
        for (int j = 0; j < separatorNum; j++)
        {
            floatValues[j] = -1;
        }
        for (int k = 0; k < separatorNum; k++)
        {
            if (value.Substring(separatorIndexArr[k] + 1, separatorIndexArr[k + 1] - separatorIndexArr[k] - 1) == string.Empty)
            {
                floatValues[k] = -1;
            }
            else
            {
                floatValues[k] = float.Parse(value.Substring(separatorIndexArr[k] + 1, separatorIndexArr[k + 1] - separatorIndexArr[k] - 1), CultureInfo.InvariantCulture);
            }
        }
        return floatValues;
    }
    private string ConvertToString(string value)
    {
        // Turns an empty string into null, so "no text" is stored as null.
        string strValue = null;
        if (value != string.Empty)
        {
            strValue = value;
        }
        return strValue;
    }
    private string[] ConvertToStringArray(string value)
    {
        // Same marker method as ConvertToIntArray, with the same 9-value limit. Segments are
        // returned as they are, including empty ones and any spaces around the commas.
        int searchResult = 0;
        int separatorNum = 0;
        int[] separatorIndexArr = new int[SEPARATOR_MAX_NUM];

        for (int i = 0; i < SEPARATOR_MAX_NUM; i++)
        {
            separatorIndexArr[i] = -1;
        }
        while (searchResult != -1)
        {
            searchResult = value.IndexOf(PARSE_SEPARATOR, searchResult);
            if (searchResult != -1)
            {
                separatorNum++;
                separatorIndexArr[separatorNum] = searchResult;
                searchResult++;
            }
        }
        separatorNum++;
        separatorIndexArr[separatorNum] = value.Length;
        string[] strValues = new string[separatorNum];
        for (int j = 0; j < separatorNum; j++)
        {
            strValues[j] = string.Empty;
        }
        for (int k = 0; k < separatorNum; k++)
        {
            strValues[k] = value.Substring(separatorIndexArr[k] + 1, separatorIndexArr[k + 1] - separatorIndexArr[k] - 1);
        }
        return strValues;
    }
    private Vector3 ConvertToVector3(string value)
    {
        // Uses the first three floats and ignores any extra ones. Fewer than three throws
        // IndexOutOfRangeException, and an empty item becomes -1. Example: "1,,2" gives (1, -1,
        // 2).
        float[] floatValues = ConvertToFloatArray(value);
        Vector3 vectorValues = new Vector3(floatValues[0], floatValues[1], floatValues[2]);
        return vectorValues;
    }
    private Vector2 ConvertToVector2(string value)
    {
        // Uses the first two floats. One value alone throws IndexOutOfRangeException, and an empty
        // item becomes -1.
        float[] floatValues = ConvertToFloatArray(value);
        Vector2 vectorValues = new Vector2(floatValues[0], floatValues[1]);
        return vectorValues;
    }
    private bool ConvertToBool(string value)
    {
        // A positive integer means true. "0", negative values and an empty string (-1) mean false,
        // and non-integer text throws FormatException.
        int intValue = ConvertToInt(value);
        return (intValue > 0) ? true : false;
    }
}
