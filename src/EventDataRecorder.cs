/*
 * Keeps per-event reward flags and last time slots in two static in-memory dictionaries, and
 * mirrors each kind to PlayerPrefs as one JSON string. Each stored string decodes to a hashtable
 * keyed by the current profile's account id. Its value is a hashtable of event type to value, so
 * several accounts on one device keep separate entries. The Set methods update memory first, then
 * read, patch, rewrite and flush the whole string. The Load methods copy back only the daily solo
 * entry. Until a load or set puts a value in the dictionaries, the getters return true and -1.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EventDataRecorder
{
    /// <summary>
    /// PlayerPrefs key holding the whole time-slot JSON string; LAST_TIMESLOT_DS is the event-type
    /// key inside each profile's table.
    /// </summary>
    public const string LAST_TIMESLOT_FILE = "EventTimeSlotsFile";
    public const string LAST_TIMESLOT_DS = "DailySoloTimeSlot";

    /// <summary>
    /// PlayerPrefs key holding the whole reward JSON string; EVENT_REWARD_DS is the event-type key
    /// inside each profile's table.
    /// </summary>
    public const string EVENT_REWARD_FILE = "EventRewardsFile";
    public const string EVENT_REWARD_DS = "DailySoloRewards";

    /// <summary>
    /// Static caches shared by every caller for the whole session and not split by account, while
    /// the persisted copies are split per account id.
    /// </summary>
    private static Dictionary<string, bool> eventResultDic = new Dictionary<string, bool>();
    private static Dictionary<string, int> lastTimeSlotDic = new Dictionary<string, int>();

    public EventDataRecorder()
    {

    }

    /// <summary>
    /// Returns the cached flag for the event type, or true when no flag has been cached for it yet.
    /// </summary>
    public static bool IsGetReward(string eventtype, int timeslot)
    {
        var ret = true;

        if (eventResultDic.ContainsKey(eventtype))
        {
            ret = eventResultDic[eventtype];
        }

        return ret;
    }

    public static int GetLastTimeSlot(string eventtype)
    {
        var ret = -1;

        // -1 marks an event type with no cached slot.
        ret = lastTimeSlotDic.ContainsKey(eventtype) ? lastTimeSlotDic[eventtype] : -1;

        return ret;
    }

    /// <summary>
    ///  Load from playerprefs.
    /// </summary>
    public static void LoadLastTimeSlot()
    {
        // Without a current profile there is no account id to look up, so the cache is left
        // unchanged.
        if (UserProfile.current == null)
        {
            return;
        }
        var profileId = UserProfile.current.account.id;

        // Stays null when the key is absent or has no entry for this account; the log line below
        // then encodes a null table.
        var jsonDic = default(Hashtable);
        if (PlayerPrefs.HasKey(LAST_TIMESLOT_FILE))
        {
            var profileJson = PlayerPrefs.GetString(LAST_TIMESLOT_FILE);
            var dic = URL_JSON.JsonDecode(profileJson) as Hashtable;
            if (dic.ContainsKey(profileId))
            {
                jsonDic = dic[profileId] as Hashtable;
            }
        }

        // Only the daily solo entry is restored; the value is read through its string form and
        // parsed as a 16-bit integer, so a stored 7 comes back as 7.
        if (jsonDic != null && jsonDic.Contains(LAST_TIMESLOT_DS))
        {
            lastTimeSlotDic[LAST_TIMESLOT_DS] = Convert.ToInt16(jsonDic[LAST_TIMESLOT_DS].ToString());
        }

        Debug.Log("/*/PlayerPrefs load last time slot/*/" + URL_JSON.JsonEncode(jsonDic));
    }

    /// <summary>
    /// Save to plyerprefs.
    /// </summary>
    public static void SetLastTimeSlot(string eventtype, int slot)
    {
        // Memory is set before the write below, so GetLastTimeSlot returns the new slot even if
        // persisting throws.
        lastTimeSlotDic[eventtype] = slot;

        //---Player Prefs data save in file!!---//
        var profileId = UserProfile.current.account.id;
        Hashtable jsonDic = null;
        // Rewriting the whole decoded string keeps other accounts' and other event types' entries
        // intact.
        if (PlayerPrefs.HasKey(LAST_TIMESLOT_FILE))
        {
            var profileJson = PlayerPrefs.GetString(LAST_TIMESLOT_FILE);
            jsonDic = URL_JSON.JsonDecode(profileJson) as Hashtable;

        }
        else
        {
            jsonDic = new Hashtable();
        }
        // An existing profile table is patched in place; otherwise a new table holding just this
        // event type is added.
        if (jsonDic.ContainsKey(profileId))
        {
            (jsonDic[profileId] as Hashtable)[eventtype] = slot;
        }
        else
        {
            jsonDic[profileId] = new Hashtable();
            (jsonDic[profileId] as Hashtable)[eventtype] = slot;
        }

        var newprofileJson = URL_JSON.JsonEncode(jsonDic);
        PlayerPrefs.SetString(LAST_TIMESLOT_FILE, newprofileJson);
        // Flushes PlayerPrefs to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();
        Debug.Log("/*/PlayerPrefs set time slot/*/" + newprofileJson);
    }

    /// <summary>
    /// Get persisted event results.
    /// </summary>
    public static void LoadEventRewards()
    {
        // No current profile means no account id, so nothing is loaded.
        if (UserProfile.current == null)
        {
            return;
        }

        var profileId = UserProfile.current.account.id;
        var jsonDic = default(Hashtable);
        if (PlayerPrefs.HasKey(EVENT_REWARD_FILE))
        {
            string profileJson = PlayerPrefs.GetString(EVENT_REWARD_FILE);
            Hashtable dic = URL_JSON.JsonDecode(profileJson) as Hashtable;
            if (dic.Contains(profileId))
            {
                jsonDic = dic[profileId] as Hashtable;
            }
            
        }

        // Only the daily solo flag is restored, parsed from its string form such as "True" or
        // "False".
        if (jsonDic != null && jsonDic.Contains(EVENT_REWARD_DS))
        {
            eventResultDic[EVENT_REWARD_DS] = Convert.ToBoolean(jsonDic[EVENT_REWARD_DS].ToString());
        }

        Debug.Log("/*/PlayerPrefs load event rewards/*/" + URL_JSON.JsonEncode(jsonDic));
    }


    /// <summary>
    /// Set event results.
    /// </summary>
    public static void SetEventRewards(string eventtype, bool iswin)
    {
        // Memory first, then the per-account JSON is rewritten as in SetLastTimeSlot.
        eventResultDic[eventtype] = iswin;
      
        var profileId = UserProfile.current.account.id;
        Hashtable jsonDic = null;
        if (PlayerPrefs.HasKey(EVENT_REWARD_FILE))
        {
            var profileJson = PlayerPrefs.GetString(EVENT_REWARD_FILE);
            jsonDic = URL_JSON.JsonDecode(profileJson) as Hashtable;
        }
        else
        {
            jsonDic = new Hashtable();
        }
        if (jsonDic.ContainsKey(profileId))
        {
            (jsonDic[profileId] as Hashtable)[eventtype] = iswin;
        }
        else
        {
            jsonDic[profileId] = new Hashtable();
            (jsonDic[profileId] as Hashtable)[eventtype] = iswin;
        }

        var newprofileJson = URL_JSON.JsonEncode(jsonDic);
        PlayerPrefs.SetString(EVENT_REWARD_FILE, newprofileJson);
        Debug.Log("/*/PlayerPrefs set event rewards/*/" + newprofileJson);
        PlayerPrefs.Save();
    }
}
