/*
 * Holds key/value tunables in a static dictionary loaded from the "GameConfig" XML. LoadXml tries
 * ResourceManager first and falls back to Resources.Load. Load reads the Key and Value attributes
 * of each child of the document's last node. The getters convert the stored strings with
 * Convert.ChangeType.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

public class GameConfig 
{
    const string filePath = "GameConfig";

    static Dictionary<string, string> gameConfigs = new Dictionary<string, string>();
    
    public static bool LoadXml()
    {
        string strData = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(filePath, true);
        if (strData == null)
        {
            var textAsset = Resources.Load<TextAsset>(filePath);
            if (textAsset != null)
            {
                return Load(textAsset.text);
            }
        }
        else
        {
            return Load(strData);
        }
        return false;
    }

    public static bool Load(string content)
    {
        try
        {
            XmlDocument xDoc = new XmlDocument();
            // With a null resolver, external resources referenced by the XML are not fetched.
            xDoc.XmlResolver = null;
            xDoc.LoadXml(content);
            // The map is cleared only after parsing succeeds, so malformed XML keeps the previous
            // values. A node missing an attribute, however, throws mid-loop and leaves a partial
            // map.
            gameConfigs.Clear();
            foreach (XmlNode cNode in xDoc.LastChild.ChildNodes)
            {
                string key = cNode.Attributes["Key"].Value;
                string value = cNode.Attributes["Value"].Value;
                // When a key appears twice, the later value wins.
                gameConfigs[key] = value;
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    public static bool TryGetValue<T>(string key, ref T result)
    {
        if (gameConfigs.ContainsKey(key))
        {
            // This guards only missing keys; a value that cannot be converted still throws.
            result = (T)Convert.ChangeType(gameConfigs[key], typeof(T));
            return true;
        }
        return false;
    }

    public static T GetValue<T>(string key)
    {
        return (T)Convert.ChangeType(gameConfigs[key], typeof(T));
    }
}
