/*
 * Loads story dialogue entries from an XML text asset when the component wakes, keys them by ID,
 * and serves them as chains that follow each entry's next ID. LoadXml moves DataState to LOADING,
 * parses the text into StoryDataDictionary, then marks it READY_TO_SHOW or FAILED and drops the
 * dictionary on failure. After parsing, SetStoryType tags every entry with a speaker layout, one
 * group at a time. GetStoryDataListByID later rebuilds one chain from its starting ID.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class StoryDataManager : MonoBehaviour
{
    public enum EStoryDataState
    {
        UN_KNOWN,
        LOADING,
        READY_TO_SHOW,
        FAILED      //load failed

    }
    private EStoryDataState _dataState = EStoryDataState.UN_KNOWN;
    public EStoryDataState DataState
    {
        get { return _dataState; }
    }

    /// <summary>
    /// Story entries keyed by their ID; DestroyData sets this to null, so after a failed load it no
    /// longer exists.
    /// </summary>
    public Dictionary<string, StoryData> StoryDataDictionary = new Dictionary<string, StoryData>();
    private string storyXmlPath = "PVEStory";
    private void Awake()
    {
        // StartCoroutine runs LoadXml up to its first yield at once, so the whole load and parse
        // finish inside Awake and DataState is already READY_TO_SHOW or FAILED when Awake returns.
        StartCoroutine(LoadXml());
    }

    public void DestroyData()
    {
        if (StoryDataDictionary != null)
        {
            StoryDataDictionary.Clear();
            StoryDataDictionary = null;
        }
    }


    /// <summary>
    /// 读取story数据
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadXml()
    {
        _dataState = EStoryDataState.LOADING;
        bool isSuccess = false;
        try
        {
            // try to load from resourceUpdate
            string storyDataContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(storyXmlPath);
            if (storyDataContent == null)
            {
                // if not found, load from built in resource
                storyDataContent = Resources.Load<TextAsset>(storyXmlPath).text;
            }

            isSuccess = ParseCharacterPropertyConfig(storyDataContent);

            if (isSuccess)
            {
                _dataState = EStoryDataState.READY_TO_SHOW;
                Debugger.Log("StoryDataManager.cs: LoadXml()--> Story's data load successful");

            }
            else
            {
                _dataState = EStoryDataState.FAILED;
                Debugger.Log("StoryDataManager.cs: LoadXml()--> Story's data load failed");
                DestroyData();
            }
        }
        catch (System.Exception e)
        {
            Debugger.Log("StoryDataManager.cs: LoadXml()-->Failed findding Story xml file content. " + e);
            _dataState = EStoryDataState.FAILED;
            DestroyData();
        }

        // The yield only makes this method an iterator; the coroutine then ends one frame later
        // with no further work.
        yield return 0;

    }

    /// <summary>
    /// 解析story数据
    /// </summary>
    /// <param name="content">数据内容</param>
    /// <returns></returns>
    private bool ParseCharacterPropertyConfig(string content)
    {
        StringReader sr = null;
        try
        {
            sr = new StringReader(content);
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(sr);
            // The document's last top-level node is taken as the root, which skips an XML
            // declaration placed before the root element; each child of the root becomes one
            // StoryData.
            XmlNode root = xml.LastChild;

            foreach (XmlNode node in root.ChildNodes)
            {
                StoryData storyData = new StoryData();
                foreach (XmlNode p in node.ChildNodes)
                {
                    // Child elements are matched by exact name; an element with any other name is
                    // ignored, and the fields it does not fill keep their StoryData defaults.
                    switch (p.Name)
                    {
                        case "ID":
                            storyData.ID = ConvertToString(p.InnerText);
                            break;
                        case "DobbleID":
                            storyData.dobbleID = ConvertToString(p.InnerText);
                            break;
                        case "Words":
                            storyData.words = ConvertToLocString(p.InnerText);
                            break;
                        case "NextID":
                            storyData.nextID = ConvertToString(p.InnerText);
                            break;
                    }
                }

                // A repeated ID makes Add throw, which lands in the catch below and fails the
                // whole load.
                StoryDataDictionary.Add(storyData.ID, storyData);
                
            }
            SetStoryType();
            return true;
        }
        catch (System.Exception e)
        {
            Debugger.Log("<color=red>********StoryDataManager.cs: LoadXml()--> Failed reading Story xml file content. " + e + "</color>");
            return false;
        }
    }

    private int ConvertToInt(string value)
    {
        int ret = -1;
        if (value != string.Empty)
        {
            ret = System.Convert.ToInt32(value);
        }
        return ret;
    }

    private string ConvertToString(string value)
    {
        string ret = string.Empty;
        if (value != string.Empty)
        {
            ret = value;

        }
        return ret;
    }

    private string ConvertToLocString(string value)
    {
        string ret = string.Empty;
        if (value != string.Empty)
        {
            // The element text is used as a localization key, so words holds the localized text
            // rather than the key.
            ret = LocalizationManager.Get(value);
        }
        return ret;
    }


    /// <summary>
    /// Cuts the entries, in dictionary enumeration order, into groups that end at each entry whose
    /// nextID is "0", then gives the whole group one type. If every entry has dobbleID "Singgle"
    /// the group is one_singgle, if none do it is one_dobble, and a mix gives dobble_singgle.
    /// Example: A (dobbleID "Singgle"), B (another ID) and C (another ID, nextID "0") form one
    /// group tagged dobble_singgle. Entries after the last "0" are never tagged.
    /// </summary>
    private void SetStoryType()
    {
        List<StoryData> tmpList = new List<StoryData>();
        int singgle = 0;
        int dobble = 0;
        foreach (KeyValuePair<string, StoryData> kvp in StoryDataDictionary)
        {
            tmpList.Add(kvp.Value);
            if (kvp.Value.nextID == "0")
            {
                foreach (StoryData data in tmpList)
                {
                    if (data.dobbleID == "Singgle")
                        dobble++;
                    else
                        singgle++;
                }
                if (singgle > 0 && dobble == 0)
                {
                    foreach (StoryData data in tmpList)
                    {
                        data.storyType = StoryData.EStoryType.one_dobble;
                    }
                }
                if (singgle == 0 && dobble > 0)
                {
                    foreach (StoryData data in tmpList)
                    {
                        data.storyType = StoryData.EStoryType.one_singgle;
                    }
                }
                if (singgle > 0 && dobble > 0)
                {
                    foreach (StoryData data in tmpList)
                    {
                        data.storyType = StoryData.EStoryType.dobble_singgle;
                    }
                }
                dobble = 0;
                singgle = 0;
                tmpList.Clear();
            }
        }
    }


    /// <summary>
    /// 根据起始ID找到story
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public List<StoryData> GetStoryDataListByID(string ID)
    {
        // Follows nextID links from the given ID and adds each entry until it reaches "0".
        // Example: "A" with nextID "B" and "B" with nextID "0" return [A, B]. A null or empty ID
        // returns null, and so does any link missing from the dictionary, which discards the
        // entries already collected.
        if(ID == null ||ID == string.Empty)
            return null;
        List<StoryData> tmpList = new List<StoryData>();
        string tmpIntroID = ID;
        while (tmpIntroID != "0")//根据每一个story的起始ID获取story
        {
            StoryData tmpData = new StoryData();
            if (StoryDataDictionary.TryGetValue(tmpIntroID, out tmpData))
            {
                tmpList.Add(tmpData);
                tmpIntroID = tmpData.nextID;
            }
            else
            {
                tmpList = null;//如果tmpList为空，说明level数据读取有问题
                Debugger.Log("StoryDataManager.cs: GetStoryDataListByID()--> Can not find the storyID: " + ID.ToString() + " that you write in the pve-basic");
                return tmpList;
            }
        }
        return tmpList;
    }
}
