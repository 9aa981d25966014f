using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;

// Game data tables from Resources: the player levels, the dobble and power cards, the reward boxes, the symbols and the
// Facebook invitation rewards. Each row is an element whose attributes are named after the template's fields
// (lists as "1,2,3"), e.g. <DobbleCards><Row id="DobbleCard_1" dobbleId="Dobble_1" rarity="1"/></DobbleCards>.
public class GamePlayDataManager : MonoSingleton<GamePlayDataManager>
{
    private const string PLAYER_LEVEL_FILE = "PlayerLevel";
    private const string DOBBLE_CARD_FILE = "DobbleCardTemplate";
    private const string POWER_CARD_FILE = "PowerCardTemplate";
    private const string REWARD_BOX_FILE = "RewardBoxTemplate";
    private const string SYMBOL_FILE = "SymbolTemplate";
    private const string FACEBOOK_INVITE_REWARD_FILE = "FacebookInviteReward";

    public Dictionary<string, DobbleCardTemplateInfo> dobbleCardInfos = new Dictionary<string, DobbleCardTemplateInfo>();
    public Dictionary<string, PowerCardTemplateInfo> powerCardInfos = new Dictionary<string, PowerCardTemplateInfo>();
    public Dictionary<string, RewardBoxTemplateInfo> rewardBoxInfos = new Dictionary<string, RewardBoxTemplateInfo>();
    public Dictionary<string, SymbolTemplateInfo> symbolInfos = new Dictionary<string, SymbolTemplateInfo>();
    // The rewards for inviting Facebook friends: (friends invited, reward).
    public List<Tuple<int, ItemInfo>> facebookInviteRewardInfos = new List<Tuple<int, ItemInfo>>();

    // The experience each level starts at, by level.
    private SortedDictionary<int, int> _levelExperiences = new SortedDictionary<int, int>();

    void Awake()
    {
        foreach (XmlNode node in Rows(PLAYER_LEVEL_FILE))
        {
            _levelExperiences[int.Parse(node.Attributes["level"].Value)] = int.Parse(node.Attributes["exp"].Value);
        }
        foreach (RewardBoxTemplateInfo info in Load<RewardBoxTemplateInfo>(REWARD_BOX_FILE))
        {
            rewardBoxInfos[info.id] = info;
        }
        foreach (SymbolTemplateInfo info in Load<SymbolTemplateInfo>(SYMBOL_FILE))
        {
            symbolInfos[info.id] = info;
        }
        foreach (XmlNode node in Rows(FACEBOOK_INVITE_REWARD_FILE))
        {
            ItemInfo item = new ItemInfo();
            item.id = node.Attributes["itemId"].Value;
            item.count = int.Parse(node.Attributes["count"].Value);
            item.type = ItemTypeUtilty.GetType(item.id);
            facebookInviteRewardInfos.Add(new Tuple<int, ItemInfo>(int.Parse(node.Attributes["friends"].Value), item));
        }
    }

    public void LoadDobbleCardTemplateInfoXML()
    {
        dobbleCardInfos.Clear();
        foreach (DobbleCardTemplateInfo info in Load<DobbleCardTemplateInfo>(DOBBLE_CARD_FILE))
        {
            dobbleCardInfos[info.id] = info;
        }
    }

    public void LoadPowerCardTemplateInfoXML()
    {
        powerCardInfos.Clear();
        foreach (PowerCardTemplateInfo info in Load<PowerCardTemplateInfo>(POWER_CARD_FILE))
        {
            powerCardInfos[info.id] = info;
        }
    }

    public int GetLevelByExp(int exp)
    {
        int level = 1;
        foreach (KeyValuePair<int, int> pair in _levelExperiences)
        {
            if (exp >= pair.Value)
            {
                level = pair.Key;
            }
        }
        return level;
    }

    public int GetMaxLevel()
    {
        int level = 1;
        foreach (int key in _levelExperiences.Keys)
        {
            level = key;
        }
        return level;
    }

    private static XmlNodeList Rows(string file)
    {
        string content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(file, true);
        if (content == null)
        {
            TextAsset asset = Resources.Load<TextAsset>(file);
            content = asset == null ? "<Rows/>" : asset.text;
        }
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(content);
        return doc.DocumentElement.SelectNodes("*");
    }

    private static List<T> Load<T>(string file) where T : new()
    {
        List<T> list = new List<T>();
        foreach (XmlNode node in Rows(file))
        {
            T info = new T();
            foreach (XmlAttribute attribute in node.Attributes)
            {
                FieldInfo field = typeof(T).GetField(attribute.Name);
                field.SetValue(info, Parse(attribute.Value, field.FieldType));
            }
            list.Add(info);
        }
        return list;
    }

    private static object Parse(string value, Type type)
    {
        if (type.IsArray)
        {
            string[] parts = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++)
            {
                array.SetValue(Parse(parts[i].Trim(), type.GetElementType()), i);
            }
            return array;
        }
        return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }
}
