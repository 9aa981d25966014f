using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The arena's reward thresholds, read from Resources "ThresholdValuesConfig" (Key/Value lines as GameConfig's).
public static class ThresholdValuesConfig
{
    const string filePath = "ThresholdValuesConfig";

    static Dictionary<string, string> thresholdValues;

    static void Load()
    {
        if (thresholdValues != null)
        {
            return;
        }
        thresholdValues = new Dictionary<string, string>();
        TextAsset textAsset = Resources.Load<TextAsset>(filePath);
        if (textAsset == null)
        {
            Debug.LogError("ThresholdValuesConfig not found");
            return;
        }
        XmlDocument xDoc = new XmlDocument();
        xDoc.XmlResolver = null;
        xDoc.LoadXml(textAsset.text);
        foreach (XmlNode cNode in xDoc.LastChild.ChildNodes)
        {
            thresholdValues[cNode.Attributes["Key"].Value] = cNode.Attributes["Value"].Value;
        }
    }

    public static bool TryGetValue(string key, out int result)
    {
        Load();
        string value;
        result = 0;
        if (!thresholdValues.TryGetValue(key, out value))
        {
            return false;
        }
        result = Convert.ToInt32(value);
        return true;
    }
}
