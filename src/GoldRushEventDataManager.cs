/*
 * Builds the gold rush event templates from XML. It prefers text returned by the resource manager
 * and falls back to a bundled Resources text asset when that is null. Parsing makes two passes
 * over the same EventTask rows. Rows with a negative TaskIndex define a round and its reward; rows
 * with TaskIndex zero or above are then attached as tasks to the round whose RoundIndex matches.
 * Afterwards each event's rounds are sorted by round number and their tasks by task number.
 * Results live in the single shared instance's dictionary keyed by event id, which LoadXML clears
 * and refills.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class GoldRushEventDataManager
{
    // Singleton
    private static readonly GoldRushEventDataManager _instance = new GoldRushEventDataManager();
    public static GoldRushEventDataManager instance
    {
        get
        {
            return _instance;
        }
    }

    const string GOLD_RUSH_EVENT_TEMPLATEINFO_XML_FILENAME = "EventGoldRush";

    Dictionary<string, GoldRushEventTemplateInfo> eventInfos = new Dictionary<string, GoldRushEventTemplateInfo>();
    /// <summary>
    /// Returns the live dictionary itself, so callers see entries change when LoadXML runs again.
    /// </summary>
    public Dictionary<string, GoldRushEventTemplateInfo> EventInfos
    {
        get
        {
            return this.eventInfos;
        }
    }

    private GoldRushEventDataManager()
    {
    }

    public void LoadXML()
    {
        LoadGoldRushEventTemplateInfo(GOLD_RUSH_EVENT_TEMPLATEINFO_XML_FILENAME);
    }

    void LoadGoldRushEventTemplateInfo(string path)
    {
        // Cleared first so events absent from the new XML do not linger; an exception partway
        // leaves only the events read before it.
        eventInfos.Clear();
        //-- Load CDN File
        var cdnXml = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        // A null result from the resource manager switches to the bundled asset of the same name.
        if (cdnXml == null)
        {
            // Use local data
            var xml = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
            ParseGoldRushEventTemplateInfo(xml.text);

            Debugger.Log("[GOLD RUSH] XML" + xml.text);
            Debugger.Log("[GOLD RUSH] Use Local XML");
        }
        else
        {
            // Use data from CDN
            ParseGoldRushEventTemplateInfo(cdnXml);
            
			Debugger.Log("[GOLD RUSH] XML" + cdnXml);
            Debugger.Log("[GOLD RUSH] Use CDN XML");
        }
    }

    void ParseGoldRushEventTemplateInfo(string xmldata)
    {
        try
        {
            using (StringReader stream = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs or entities the XML refers to are not fetched.
                doc.XmlResolver = null;
                doc.Load(stream);
                // Expects a GoldRushEvent root with EventTask children; any other layout gives an
                // empty list and no events.
                XmlNodeList goldRushEvents = doc.SelectNodes("GoldRushEvent/EventTask");

                for (int i = 0; i < goldRushEvents.Count; i++)
                {
                    XmlNode eventEle = goldRushEvents[i];

                    //---Attributes---
                    string strId = eventEle.Attributes["EventID"].Value;
                    int roundIndex = int.Parse(eventEle.Attributes["RoundIndex"].Value);
                    int taskIndex = int.Parse(eventEle.Attributes["TaskIndex"].Value);

                    // First pass takes round rows only; task rows wait for the second pass because
                    // their round must already exist.
                    if (taskIndex >= 0) { continue; }

                    GoldRushEventTemplateInfo eventTemplateInfo = new GoldRushEventTemplateInfo();
                    // A repeated EventID reuses the existing template, so each round row adds one
                    // more round to that event, and the later row's times and enabled flag
                    // overwrite earlier ones.
                    if (!eventInfos.TryGetValue(strId, out eventTemplateInfo))
                    {
                        eventTemplateInfo = new GoldRushEventTemplateInfo();
                        eventInfos[strId] = eventTemplateInfo;
                    }

                    // Both times are parsed as UTC with invariant culture, then stored as
                    // timestamps through TimeUtility.
                    var beginTime = System.DateTime.Parse(eventEle.Attributes["BeginTime"].Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
                    var endTime = System.DateTime.Parse(eventEle.Attributes["EndTime"].Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
                    bool isEnabled = bool.Parse(eventEle.Attributes["Enabled"].Value.ToLower());
                    eventTemplateInfo.beginTime = TimeUtility.UTCToStamp(beginTime);
                    eventTemplateInfo.endTime = TimeUtility.UTCToStamp(endTime);
                    eventTemplateInfo.isActive = isEnabled;
                    eventTemplateInfo.id = strId;

                    Debugger.Log("[GoldRush] id:" + strId + " IsEnable:" + isEnabled);

                    XmlNode rewardsNode = eventEle.SelectSingleNode("RewardsInfo");
                    string itemId = rewardsNode.Attributes["ItemID"].Value;
                    int itemCount = int.Parse(rewardsNode.Attributes["ItemNum"].Value);
                    var itemType = ItemTypeUtilty.GetType(itemId);
                    ItemInfo itemInfo = new ItemInfo();
                    itemInfo.id = itemId;
                    itemInfo.count = itemCount;
                    itemInfo.type = itemType;
                    
                    // Each round row carries exactly one reward item.
                    GoldRushEventRoundTemplateInfo _goldRushEventRoundTemplateInfo = new GoldRushEventRoundTemplateInfo();
                    _goldRushEventRoundTemplateInfo.round = roundIndex;
                    _goldRushEventRoundTemplateInfo.rewards.Add(itemInfo);

                    eventTemplateInfo.rounds.Add(_goldRushEventRoundTemplateInfo);
                }


                for (int i = 0; i < goldRushEvents.Count; i++)
                {
                    XmlNode eventEle = goldRushEvents[i];

                    //---Attributes---
                    string strId = eventEle.Attributes["EventID"].Value;
                    int roundIndex = int.Parse(eventEle.Attributes["RoundIndex"].Value);
                    int taskIndex = int.Parse(eventEle.Attributes["TaskIndex"].Value);

                    // Second pass: task rows only.
                    if (taskIndex < 0) { continue; }

                    // A task whose EventID had no round row makes this lookup throw, and the catch
                    // then ends parsing; a missing round for a known event only skips this task.
                    GoldRushEventRoundTemplateInfo roundInfo = eventInfos[strId].rounds.Find(o => o.round == roundIndex);
                    if (roundInfo == null) { 
                        continue; 
                    }

                    XmlNode taskNode = eventEle.SelectSingleNode("TaskInfo");
                    
                    GoldRushEventTaskTemplateInfo _goldRushEventTaskTemplateInfo = new GoldRushEventTaskTemplateInfo();

                    // Type must name an EGoldRushEventTaskAction value, or Enum.Parse throws and
                    // the catch ends parsing.
                    EGoldRushEventTaskAction action = (EGoldRushEventTaskAction)System.Enum.Parse(
                        typeof(EGoldRushEventTaskAction),
                        taskNode.Attributes["Type"].Value);
                    string actionParam = taskNode.Attributes["TaskPara"].Value;
                    int goal = int.Parse(taskNode.Attributes["TaskGoal"].Value);
                    string descriptionLoc = taskNode.Attributes["Description"].Value;

                    XmlNode rewardsNode = eventEle.SelectSingleNode("RewardsInfo");
                    string itemId = rewardsNode.Attributes["ItemID"].Value;
                    int itemCount = int.Parse(rewardsNode.Attributes["ItemNum"].Value);
                    var itemType = ItemTypeUtilty.GetType(itemId);
                    ItemInfo itemInfo = new ItemInfo();
                    itemInfo.id = itemId;
                    itemInfo.count = itemCount;
                    itemInfo.type = itemType;
                    
                    _goldRushEventTaskTemplateInfo.round = roundIndex;
                    _goldRushEventTaskTemplateInfo.task = taskIndex;
                    _goldRushEventTaskTemplateInfo.descriptionLoc = descriptionLoc;
                    _goldRushEventTaskTemplateInfo.action = action;
                    _goldRushEventTaskTemplateInfo.actionParam = actionParam;
                    _goldRushEventTaskTemplateInfo.goal = goal;
                    _goldRushEventTaskTemplateInfo.rewards.Add(itemInfo);

                    roundInfo.tasks.Add(_goldRushEventTaskTemplateInfo);
                }

                // Makes the final order independent of row order; e.g. rounds listed 2, 0, 1 end
                // as 0, 1, 2.
                foreach (var i_keyValue in eventInfos)
                {
                    i_keyValue.Value.rounds.Sort((x, y) => x.round.CompareTo(y.round));

                    for (int j = 0; j < i_keyValue.Value.rounds.Count; j++)
                    {
                        i_keyValue.Value.rounds[j].tasks.Sort((a, b) => a.task.CompareTo(b.task));
                    }
                }

                Debugger.Log(string.Empty);

            }
        }
        catch (System.Exception ex)
        {
            // Only the message is logged; templates added before the failure stay in the
            // dictionary.
            Debugger.Log(ex.Message);
        }
    }
}

/// <summary>
/// One event: its begin and end timestamps, its enabled flag and its rounds, sorted by round number
/// after parsing.
/// </summary>
public class GoldRushEventTemplateInfo
{
    public string id = string.Empty;
    public long beginTime;
    public long endTime;
    public bool isActive = true;
    public List<GoldRushEventRoundTemplateInfo> rounds = new List<GoldRushEventRoundTemplateInfo>();
}

/// <summary>
/// A round holds its tasks and the single reward read from its round row.
/// </summary>
public class GoldRushEventRoundTemplateInfo
{
    public int round;
    public List<GoldRushEventTaskTemplateInfo> tasks = new List<GoldRushEventTaskTemplateInfo>();
    public List<ItemInfo> rewards = new List<ItemInfo>();
}

/// <summary>
/// A task's action, parameter, goal and reward; the parser sets goal from TaskGoal, overriding the
/// default of 1.
/// </summary>
public class GoldRushEventTaskTemplateInfo
{
    public int round;
    public int task;
    public EGoldRushEventTaskAction action;
    public string descriptionLoc = string.Empty;
    public string actionParam = string.Empty;
    public int goal = 1;
    public List<ItemInfo> rewards = new List<ItemInfo>();
}
