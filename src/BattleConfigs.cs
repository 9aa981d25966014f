using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The battle's tuning values, read from Resources "BattleConfigs" (Key/Value lines as GameConfig's);
// "SymbolIDList" lists the ids of the symbols the cards draw from.
public static class BattleConfigs
{
    const string filePath = "BattleConfigs";

    static Dictionary<string, string> battleConfigs;
    static List<int> s_symbolIDList = new List<int>();

    public static List<int> symbolIDList
    {
        get
        {
            Load();
            return s_symbolIDList;
        }
    }

    static void Load()
    {
        if (battleConfigs != null)
        {
            return;
        }
        battleConfigs = new Dictionary<string, string>();
        TextAsset textAsset = Resources.Load<TextAsset>(filePath);
        if (textAsset == null)
        {
            Debug.LogError("BattleConfigs not found");
            return;
        }
        XmlDocument xDoc = new XmlDocument();
        xDoc.XmlResolver = null;
        xDoc.LoadXml(textAsset.text);
        foreach (XmlNode cNode in xDoc.LastChild.ChildNodes)
        {
            if (cNode.Attributes == null || cNode.Attributes["Key"] == null)
            {
                continue;
            }
            battleConfigs[cNode.Attributes["Key"].Value] = cNode.Attributes["Value"].Value;
        }
        string ids;
        if (battleConfigs.TryGetValue("SymbolIDList", out ids))
        {
            s_symbolIDList.AddRange(BattleDataHelper.ToIntArray(ids));
        }
    }

    public static T GetValue<T>(string key)
    {
        Load();
        return (T)Convert.ChangeType(battleConfigs[key], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }

    public static bool TryGetValue<T>(string key, ref T result)
    {
        Load();
        if (!battleConfigs.ContainsKey(key))
        {
            return false;
        }
        result = GetValue<T>(key);
        return true;
    }

    public static bool TryGetValue(string key, out float result)
    {
        result = 0f;
        return TryGetValue<float>(key, ref result);
    }
}
