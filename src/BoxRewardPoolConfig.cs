/*
 * Builds and draws from a nine-slot reward box for PvP battles. LoadXML fills the shared static
 * state: rewardPoolDic from the reward XML (through LoadRewardPool and ParseRewardPoolContent),
 * comboNeedDic for arenas 1 to 6, and the cost and drop-rate fields from GameConfig, so it has to
 * run before the other methods read them. TryGenerateRewardBox draws nine templates for one arena
 * from weighted pools split by quality and returns them as DropBoxItemStatusInfo entries.
 * RandomDrop takes such a list, picks a target quality from the three drop rates and returns one
 * entry not yet dropped, marking it so later calls skip it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;

public class BoxRewardPoolConfig
{
    /// <summary>
    /// Asset name that LoadXML passes to LoadRewardPool; it is used first as a ResourceManager key
    /// and then as a Resources path.
    /// </summary>
    public const string BOX_REWARD_POOL_FILE = "PVP9BoxRewards";

    /// <summary>
    /// arenaId, quality
    /// </summary>
    public static Dictionary<int, Dictionary<EItemQuality, List<BoxRewardTemplate>>> rewardPoolDic = new Dictionary<int, Dictionary<EItemQuality, List<BoxRewardTemplate>>>();

    /// <summary>
    /// These defaults stay in force unless LoadXML finds the matching GameConfig key; gemCost,
    /// secondGemCost, maxKeysNum and keyToGold are read there, while addKeysByGem and addKeysByAD
    /// are not read from config in this class.
    /// </summary>
    public static int gemCost = 5;
    public static int secondGemCost = 6;
    public static int addKeysByGem = 3;
    public static int addKeysByAD = 3;
    public static int maxKeysNum = 3;
    public static int keyToGold = 10;

    /// <summary>
    /// Maps arena id to a combo count; LoadComboNeed fills keys 1 to 6 and GetComboNeed reads them.
    /// </summary>
    public static Dictionary<int, int> comboNeedDic = new Dictionary<int, int>();

    /// <summary>
    /// Chances for the quality that RandomDrop aims for; the defaults sum to 1.0 and are compared,
    /// times 100, against a roll of 0 to 99.
    /// </summary>
    public static float rate_drop_top = 0.15f;
    public static float rate_drop_normal = 0.50f;
    public static float rate_drop_low = 0.35f;

    /// <summary>
    /// Returns 3 and logs an error when the arena has no entry, e.g. arena 7, or any arena before
    /// LoadComboNeed has run.
    /// </summary>
    public static int GetComboNeed(int arenaID)
    {
        int result = 3;

        if (!comboNeedDic.TryGetValue(arenaID, out result))
        {
            Debug.LogError("Can't find combo need");
            // Needed because a failed TryGetValue overwrites result with 0.
            result = 3;
        }
        return result;
    }

    /// <summary>
    /// Loads the pool before the scalar settings; ParseRewardPoolContent appends to rewardPoolDic,
    /// so calling this twice adds every XML row a second time.
    /// </summary>
    public static bool LoadXML()
    {
        bool result = false;

        LoadRewardPool(BOX_REWARD_POOL_FILE);
        LoadComboNeed();
        
        // Each field is passed by ref so a configured value can replace its initializer.
        GameConfig.TryGetValue("Key_rewards_key_max_per_battle", ref maxKeysNum);
        GameConfig.TryGetValue("Key_rewards_cost_gem", ref gemCost);
        GameConfig.TryGetValue("Key_rewards_cost_gem_2nd", ref secondGemCost);
        GameConfig.TryGetValue("Key_rewards_gold_per_key_left", ref keyToGold);

        GameConfig.TryGetValue("Key_rewards_drop_top_rate", ref rate_drop_top);
        GameConfig.TryGetValue("Key_rewards_drop_normal_rate", ref rate_drop_normal);
        GameConfig.TryGetValue("Key_rewards_drop_low_rate", ref rate_drop_low);


        return result;
    }

    /// <summary>
    /// Prefers content from ResourceManager and falls back to a TextAsset under Resources with the
    /// same name; returns false when neither source yields anything, otherwise the parse result.
    /// </summary>
    public static bool LoadRewardPool(string fileName)
    {
        bool result = false;

        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(fileName, true);

        if (content == null)
        {
            var xmldata = Resources.Load<TextAsset>(fileName);

            if (xmldata != null)
            {
                return ParseRewardPoolContent(xmldata.text);
            }
        }
        else
        {
            return ParseRewardPoolContent(content);
        }


        return result;
    }

    /// <summary>
    /// Reads each PvP9BoxReward element under the PvP9BoxRewards root and files it under
    /// rewardPoolDic[ArenaID][RewardGrade], creating the inner dictionary and list on first use.
    /// Returns true only if every row parsed; an exception (a missing child element, a RewardGrade
    /// that is no EItemQuality name, malformed XML) is logged and stops the loop, but rows added
    /// before it stay in the pool.
    /// </summary>
    public static bool ParseRewardPoolContent(string content)
    {
        bool result = false;

        {
            try
            {
                using (var textReader = new StringReader(content))
                {
                    //初始化XmlDocument对象，doc装载XML内容
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external entities and DTDs referenced by the XML are not
                    // fetched.
                    doc.XmlResolver = null;
                    doc.Load(textReader);
                    //新建XmlNode的XmlNodeList
                    XmlNodeList xnlist = doc.SelectNodes("PvP9BoxRewards/PvP9BoxReward");
                    //用for循环取得Attribute值和每个节点的Element的Value值 
                    for (int i = 0; i < xnlist.Count; i++)
                    {
                        XmlNode xnl = xnlist[i];

                        BoxRewardTemplate boxRewardTemp = new BoxRewardTemplate();

                        string itemId = BattleDataHelper.ToString(xnl["ItemID"].InnerText);
                        int itemCnt = BattleDataHelper.ToInt32(xnl["ItemNum"].InnerText);
                        ItemType itemType = ItemTypeUtilty.GetType(itemId);

                        ItemInfo item = new ItemInfo {id = itemId, count = itemCnt, type = itemType};
                        boxRewardTemp.itemInfo = item;
                        boxRewardTemp.weight = BattleDataHelper.ToInt32(xnl["Weight"].InnerText);

                        // Enum.Parse accepts the member name or its number, e.g. "Top" or "3"; any
                        // other text throws into the catch below.
                        EItemQuality quality = (EItemQuality) System.Enum.Parse(typeof (EItemQuality), xnl["RewardGrade"].InnerText);

                        int Arena = BattleDataHelper.ToInt32(xnl["ArenaID"].InnerText);

                        // If the text does not parse as a bool, the template keeps its own default
                        // of true; only a successful parse overwrites it.
                        bool unique = true;
                        if(bool.TryParse(xnl["Unique"].InnerText, out unique))
                        {
                            boxRewardTemp.isUnique = unique;
                        }

                        // Same rule: text that does not parse leaves isNeedToHaveLuchador at
                        // false.
                        bool NeedToHaveLuchador = false;
                        if(bool.TryParse(xnl["NeedToHaveLuchador"].InnerText, out NeedToHaveLuchador))
                        {
                            boxRewardTemp.isNeedToHaveLuchador = NeedToHaveLuchador;
                        }

                        // Rows are appended; nothing here clears the dictionary first.
                        if (!rewardPoolDic.ContainsKey(Arena))
                        {
                            rewardPoolDic[Arena] = new Dictionary<EItemQuality, List<BoxRewardTemplate>>();
                        }
                        if (!rewardPoolDic[Arena].ContainsKey(quality))
                        {
                            rewardPoolDic[Arena][quality] = new List<BoxRewardTemplate>();
                        }
                        rewardPoolDic[Arena][quality].Add(boxRewardTemp);
                    }

                    result = true;
                }
            }
            catch (System.Exception ex)
            {
                Debugger.Log("<color=red>some exception in PvP9BoxRewards</color>");
                Debug.LogError(ex.Message);
            }
        }

        return result;
    }

    public static bool LoadComboNeed()
    {
        bool result = false;

        int[] temp = new int[6]{3,4,5,6,7,8};

        GameConfig.TryGetValue("Key_rewards_combo4key_arena_1", ref temp[0]);
        GameConfig.TryGetValue("Key_rewards_combo4key_arena_2", ref temp[1]);
        GameConfig.TryGetValue("Key_rewards_combo4key_arena_3", ref temp[2]);
        GameConfig.TryGetValue("Key_rewards_combo4key_arena_4", ref temp[3]);
        GameConfig.TryGetValue("Key_rewards_combo4key_arena_5", ref temp[4]);
        GameConfig.TryGetValue("Key_rewards_combo4key_arena_6", ref temp[5]);

        for (int i = 0; i < 6; i++)
        {
            comboNeedDic[i+1] = temp[i];
        }

        result = true;

        return result;
    }

    #region drop cube
    /// <summary>
    /// One generated slot; isDrop starts false and RandomDrop sets it once the slot has been handed
    /// out.
    /// </summary>
    public class DropBoxItemStatusInfo
    {
        public bool isDrop;
        public EItemQuality quality;
        public ItemInfo item;

        public DropBoxItemStatusInfo(EItemQuality tempQuality, ItemInfo iteminfo)
        {
            isDrop = false;
            quality = tempQuality;
            item = iteminfo;
        }
    }


    /// <summary>
    /// Rolls a target quality, gathers the undropped entries of each quality, and returns one from
    /// the target quality, falling back to another quality when that one has none left. Returns
    /// null when every entry has already dropped or the list is empty.
    /// </summary>
    public static DropBoxItemStatusInfo RandomDrop(List<DropBoxItemStatusInfo> generateList)
    {
        // Integer overload, so the roll is 0 to 99. With the default rates, 0–15 aims for Top,
        // 16–65 for Normal and 66–99 for Low.
        int dropCount = UnityEngine.Random.Range(0, 100);
        EItemQuality dropQuality = EItemQuality.Low;
        DropBoxItemStatusInfo randomResult = null;

        if (dropCount <= rate_drop_top * 100)
        {
            dropQuality = EItemQuality.Top;
        }
        else if (dropCount > rate_drop_top * 100 && dropCount <= rate_drop_top * 100 + rate_drop_normal * 100)
        {
            dropQuality = EItemQuality.Normal;
        }
        else if (dropCount > rate_drop_top * 100 + rate_drop_normal * 100 && dropCount <= 100)
        {
            dropQuality = EItemQuality.Low;
        }

        // Every option gets weight 100, so the pick within one quality is uniform.
        RandomSelector<DropBoxItemStatusInfo> AllTopQualityInBattle = new RandomSelector<DropBoxItemStatusInfo>();
        RandomSelector<DropBoxItemStatusInfo> AllNormalQualityInBattle = new RandomSelector<DropBoxItemStatusInfo>();
        RandomSelector<DropBoxItemStatusInfo> AllLowQualityInBattle = new RandomSelector<DropBoxItemStatusInfo>();

        for (int i = 0; i < generateList.Count; i++)
        {
            if (!generateList[i].isDrop)
            {
                if (generateList[i].quality == EItemQuality.Top)
                {
                    AllTopQualityInBattle.AddOption(generateList[i], 100);
                }
                else if (generateList[i].quality == EItemQuality.Normal)
                {
                    AllNormalQualityInBattle.AddOption(generateList[i], 100);
                }
                else if (generateList[i].quality == EItemQuality.Low)
                {
                    AllLowQualityInBattle.AddOption(generateList[i], 100);
                }
            }
        }

        // NA marks that nothing is left, which keeps the goto chain below from running.
        if (!AllTopQualityInBattle.HasAnyOption() && !AllNormalQualityInBattle.HasAnyOption() && !AllLowQualityInBattle.HasAnyOption())
        {
            dropQuality = EItemQuality.NA;
        }

        // Fallbacks: Low goes to Normal; Normal goes to Top if Top has entries, else to Low; Top
        // goes to Normal. Since at least one pool is non-empty here, the chain ends on a pool with
        // entries, e.g. only Low left and Top rolled: Top → Normal → Low.
        switch (dropQuality)
        {
            case EItemQuality.NA:
                break;
            case EItemQuality.Low:
                if (AllLowQualityInBattle.HasAnyOption())
                {
                    randomResult = AllLowQualityInBattle.RandomSelect();
                    // Setting the flag on the caller's list entry means the next call cannot
                    // return it again.
                    randomResult.isDrop = true;
                    Debugger.Log(string.Format("<color=green>Drop Low item:{0}_{1}</color>", randomResult.item.id, randomResult.item.count));
                    break;
                }
                else
                {
                    goto case EItemQuality.Normal;
                }
            case EItemQuality.Normal:
                if (AllNormalQualityInBattle.HasAnyOption())
                {
                    randomResult = AllNormalQualityInBattle.RandomSelect();
                    randomResult.isDrop = true;
                    Debugger.Log(string.Format("<color=green>Drop Normal item:{0}_{1}</color>", randomResult.item.id, randomResult.item.count));
                    break;
                }
                else
                {
                    if (AllTopQualityInBattle.HasAnyOption())
                    {
                        goto case EItemQuality.Top;
                    }
                    else
                    {
                        goto case EItemQuality.Low;
                    }

                }
            case EItemQuality.Top:
                if (AllTopQualityInBattle.HasAnyOption())
                {
                    randomResult = AllTopQualityInBattle.RandomSelect();
                    randomResult.isDrop = true;
                    Debugger.Log(string.Format("<color=green>Drop Top item:{0}_{1}</color>", randomResult.item.id, randomResult.item.count));
                    break;
                }
                else
                {
                    goto case EItemQuality.Normal;
                }
            default:
                break;
        }

        return randomResult;
    }
    #endregion

    /// <summary>
    /// Fills nine slots for the given arena in order: the first normalCount from the Normal pool,
    /// the next topCount from the Top pool and the rest from the Low pool. arena must already be a
    /// key in rewardPoolDic or the indexer throws. generated gets one entry per slot;
    /// topQualityReward gets only the Top items.
    /// </summary>
    public static bool TryGenerateRewardBox(int arena, int topListMax, int normalCount, out List<DropBoxItemStatusInfo> generated, out List<ItemInfo> topQualityReward)
    {
        bool result = false;

        topQualityReward = new List<ItemInfo>();

        generated = new List<DropBoxItemStatusInfo>();

        RandomSelector<BoxRewardTemplate> topRewardPool = new RandomSelector<BoxRewardTemplate>();
        RandomSelector<BoxRewardTemplate> normalRewardPool = new RandomSelector<BoxRewardTemplate>();
        RandomSelector<BoxRewardTemplate> lowRewardPool = new RandomSelector<BoxRewardTemplate>();

        int topCount = 0;

        float RANDOM_1_TOP_CHANCE = 0.2f;
        float RANDOM_2_TOP_CHANCE = 0.4f;
        float RANDOM_3_TOP_CHANCE = 0.4f;

        GameConfig.TryGetValue("Key_rewards_1_top_chance", ref RANDOM_1_TOP_CHANCE);
        GameConfig.TryGetValue("Key_rewards_2_top_chance", ref RANDOM_2_TOP_CHANCE);
        GameConfig.TryGetValue("Key_rewards_3_top_chance", ref RANDOM_3_TOP_CHANCE);

        // topCount comes from this roll of 0 to 99; with the default chances, 0–20 gives one Top
        // slot, 21–60 gives two and 61–99 gives three.
        int chance = UnityEngine.Random.Range(0, 100);
        if (chance <= RANDOM_1_TOP_CHANCE * 100)
        {
            topCount = 1;
        }
        else if (chance > RANDOM_1_TOP_CHANCE * 100 && chance <= RANDOM_1_TOP_CHANCE * 100 + RANDOM_2_TOP_CHANCE * 100)
        {
            topCount = 2;
        }
        else if (chance > RANDOM_1_TOP_CHANCE * 100 + RANDOM_2_TOP_CHANCE * 100 && chance <= 100)
        {
            topCount = 3;
        }


        // Templates flagged isNeedToHaveLuchador enter their pool only when the current profile's
        // dobbleInfos holds the key "Dobble_9"; each template that enters uses its XML weight.
        foreach (var rewardPoolItem in rewardPoolDic[arena])
        {
            if (rewardPoolItem.Key == EItemQuality.Top)
            {
                for (int i = 0; i < rewardPoolItem.Value.Count; i++)
                {
                    if (rewardPoolItem.Value[i].isNeedToHaveLuchador)
                    {
                        if (UserProfile.current.gameInfo.dobbleInfos.ContainsKey("Dobble_9"))
                        {
                            topRewardPool.AddOption(rewardPoolItem.Value[i], rewardPoolItem.Value[i].weight);
                        }
                    }
                    else
                    {
                        topRewardPool.AddOption(rewardPoolItem.Value[i], rewardPoolItem.Value[i].weight);
                    }
                }
            }
            else if (rewardPoolItem.Key == EItemQuality.Normal)
            {
                for (int i = 0; i < rewardPoolItem.Value.Count; i++)
                {
                    if (rewardPoolItem.Value[i].isNeedToHaveLuchador)
                    {
                        if (UserProfile.current.gameInfo.dobbleInfos.ContainsKey("Dobble_9"))
                        {
                            normalRewardPool.AddOption(rewardPoolItem.Value[i], rewardPoolItem.Value[i].weight);
                        }
                    }
                    else
                    {
                        normalRewardPool.AddOption(rewardPoolItem.Value[i], rewardPoolItem.Value[i].weight);
                    }
                }
            }
            else if (rewardPoolItem.Key == EItemQuality.Low)
            {
                for (int i = 0; i < rewardPoolItem.Value.Count; i++)
                {
                    if (rewardPoolItem.Value[i].isNeedToHaveLuchador)
                    {
                        if (UserProfile.current.gameInfo.dobbleInfos.ContainsKey("Dobble_9"))
                        {
                            lowRewardPool.AddOption(rewardPoolItem.Value[i], rewardPoolItem.Value[i].weight);
                        }
                    }
                    else
                    {
                        lowRewardPool.AddOption(rewardPoolItem.Value[i], rewardPoolItem.Value[i].weight);
                    }
                }
            }
        }

        /// 生成奖励池子
        RandomSelector<BoxGenerateInfo> generatePool = new RandomSelector<BoxGenerateInfo>();

        // Example: normalCount 4 and topCount 2 give Normal in slots 0–3, Top in 4–5 and Low in
        // 6–8; a normalCount of 9 or more leaves no Top or Low slots.
        for (int i = 0; i < 9; i++)
        {
            var normalCurCount = normalCount;
            if (i < normalCurCount)
            {
                var reward = normalRewardPool.RandomSelect();
                generatePool.AddOption(new BoxGenerateInfo(i, reward), 100);
                // A unique template's weight in this pool is set to 0 for the remaining slots of
                // this box; the pools are local, so the next box starts with full weights again.
                if (reward.isUnique)
                {
                    normalRewardPool.SetOptionWeight(reward, 0);
                }

                DropBoxItemStatusInfo temp = new DropBoxItemStatusInfo(EItemQuality.Normal, reward.itemInfo);
                generated.Add(temp);
            }
            else if (i < normalCurCount + topCount)
            {
                var reward = topRewardPool.RandomSelect();
                generatePool.AddOption(new BoxGenerateInfo(i, reward), 100);
                if (reward.isUnique)
                {
                    topRewardPool.SetOptionWeight(reward, 0);
                }

                DropBoxItemStatusInfo temp = new DropBoxItemStatusInfo(EItemQuality.Top, reward.itemInfo);
                generated.Add(temp);
                // Only Top slots are copied into topQualityReward.
                topQualityReward.Add(reward.itemInfo);
            }
            else
            {
                var reward = lowRewardPool.RandomSelect();
                generatePool.AddOption(new BoxGenerateInfo(i, reward), 100);
                if (reward.isUnique)
                {
                    lowRewardPool.SetOptionWeight(reward, 0);
                }

                DropBoxItemStatusInfo temp = new DropBoxItemStatusInfo(EItemQuality.Low, reward.itemInfo);
                generated.Add(temp);
            }
        }

        result = true;

        return result;
    }

    /// <summary>
    /// Ordered from NA, which RandomDrop uses for nothing left to drop, up to Top; the XML
    /// RewardGrade text must name one of these.
    /// </summary>
    public enum EItemQuality
    {
        NA = 0,
        Low = 1,
        Normal = 2,
        Top = 3
    }

    /// <summary>
    /// One XML row; isUnique stays true when the Unique element does not parse.
    /// </summary>
    public class BoxRewardTemplate
    {
        public ItemInfo itemInfo;
        public int weight;
        public bool isUnique = true;
        public bool isNeedToHaveLuchador;
    }

    /// <summary>
    /// Pairs a slot index 0–8 with the template drawn for it.
    /// </summary>
    public class BoxGenerateInfo
    {
        public int Id;
        public BoxRewardTemplate templateInfo;

        public BoxGenerateInfo(int id, BoxRewardTemplate template)
        {
            Id = id;
            templateInfo = template;
        }
    }
}
