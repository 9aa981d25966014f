/*
 * Keeps a per-account set of string keys, each flagged true or false, as one JSON string in
 * PlayerPrefs, and mirrors the current account's set in the static recordBattleDic. The stored
 * JSON is keyed by account id, and each account's value maps keys to flags, so several accounts
 * share the one PlayerPrefs entry. SaveBattleRecord and ClearKey change both the mirror and
 * storage. LoadBattleRecord rebuilds the mirror from storage, and ClearKeysBut prunes storage and
 * then reloads. SaveBattleRecord, ClearKey and ClearKeysBut read UserProfile.current.account with
 * no null check, so a current profile must be set before they are called.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PVPDataRecorder
{
    public const string FILE_BATTLE_RECORD = "BattleRecord";

    /// <summary>
    /// HasReadedBattle and HasReadedAllBattle read only this mirror, so it matches storage only
    /// after LoadBattleRecord or one of the write methods has run.
    /// </summary>
    public static Dictionary<string, bool> recordBattleDic = new Dictionary<string, bool>();
    public static void SaveBattleRecord(string key, bool record)
    {
        // The mirror is updated first. The whole JSON is then decoded, changed and re-encoded, so
        // other accounts' entries are carried over unchanged.
        recordBattleDic[key] = record;
        var accID=UserProfile.current.account.id;
        Hashtable hTable = null;
        if (PlayerPrefs.HasKey(FILE_BATTLE_RECORD))
        {
            string jsonString = PlayerPrefs.GetString(FILE_BATTLE_RECORD);
            hTable = URL_JSON.JsonDecode(jsonString) as Hashtable;
        }
        else
            hTable = new Hashtable();
        // The account's inner table is created the first time that account saves any key.
        if (hTable.ContainsKey(accID))
            ((hTable[accID]) as Hashtable)[key] = record;
        else
        {
            hTable[accID] = new Hashtable();
            ((hTable[accID]) as Hashtable)[key] = record;
        }
        string output = URL_JSON.JsonEncode(hTable);
        PlayerPrefs.SetString(FILE_BATTLE_RECORD, output);
        PlayerPrefs.Save();
    }
    public static void LoadBattleRecord()
    {
        if (UserProfile.current == null)
            return;
        var accID = UserProfile.current.account.id;
        // The mirror is cleared before reading, so an account with no stored entry ends up with an
        // empty mirror.
        recordBattleDic.Clear();
        Hashtable hTable = null;
        if (PlayerPrefs.HasKey(FILE_BATTLE_RECORD))
        {
            string jsonString = PlayerPrefs.GetString(FILE_BATTLE_RECORD);
            var tempHt = URL_JSON.JsonDecode(jsonString) as Hashtable;
            if (tempHt.ContainsKey(accID))
                hTable = tempHt[accID] as Hashtable;
        }
        // Each key is first set to false and then takes its stored value through
        // Convert.ToBoolean, so a stored true becomes true.
        if (hTable != null)
            foreach (DictionaryEntry pair in hTable)
            {
                (recordBattleDic)[pair.Key.ToString()] = false;
                if (hTable.ContainsKey(pair.Key.ToString()))
                    (recordBattleDic)[pair.Key.ToString()] = System.Convert.ToBoolean(hTable[pair.Key.ToString()]);
            }

        // The logged value is the account's table re-encoded. hTable is null when nothing is
        // stored for the account.
        Debugger.Log(string.Format("<color=orange>/*/PlayerPrefs load battle record /*/{0}</color>", URL_JSON.JsonEncode(hTable)));
    }

    public static void ClearKey(string key)
    {
        recordBattleDic.Remove(key);
        var accID = UserProfile.current.account.id;
        if (PlayerPrefs.HasKey(FILE_BATTLE_RECORD))
        {
            string jsonString = PlayerPrefs.GetString(FILE_BATTLE_RECORD);
            var tempHt = URL_JSON.JsonDecode(jsonString) as Hashtable;
            if (tempHt.ContainsKey(accID))
            {
                if ((tempHt[accID] as Hashtable).ContainsKey(key))
                    (tempHt[accID] as Hashtable).Remove(key);
                // Storage is rewritten only when the account has an entry, but the mirror loses
                // the key in every case.
                string output = URL_JSON.JsonEncode(tempHt);
                PlayerPrefs.SetString(FILE_BATTLE_RECORD, output);
                PlayerPrefs.Save();
            }
        }
    }
    public static void ClearKeysBut(List<string> keys)
    {
        var accID = UserProfile.current.account.id;
        if (PlayerPrefs.HasKey(FILE_BATTLE_RECORD))
        {
            string jsonString = PlayerPrefs.GetString(FILE_BATTLE_RECORD);
            var tempHt = URL_JSON.JsonDecode(jsonString) as Hashtable;
            if (tempHt.ContainsKey(accID))
            {
                var data = tempHt[accID] as Hashtable;
                // The table is copied before filtering because Where is lazy. Filtering data
                // itself and then clearing it would leave nothing to copy back. For example,
                // stored {a, b, c} with keys [a] leaves {a}.
                var t1 = new Hashtable(data).Cast<DictionaryEntry>().Where(s => keys.Contains(s.Key.ToString()));
                (tempHt[accID] as Hashtable).Clear();
                foreach (var pair in t1)
                    (tempHt[accID] as Hashtable)[pair.Key] = pair.Value;
            }
            // The JSON is re-saved and the mirror reloaded even when the account had no entry.
            // With no stored JSON at all, nothing changes and the mirror is left as it is.
            string output = URL_JSON.JsonEncode(tempHt);
            PlayerPrefs.SetString(FILE_BATTLE_RECORD, output);
            PlayerPrefs.Save();
            LoadBattleRecord();
        }
    }
    public static bool HasReadedBattle(string key)
    {
        // A missing key counts as not read.
        return recordBattleDic.ContainsKey(key) && recordBattleDic[key];
    }
    public static bool HasReadedAllBattle()
    {
        bool returnVal = true;
        // An empty mirror gives true.
        foreach (var entry in recordBattleDic)
        {
            if (entry.Value == false)
            {
                returnVal = false;
                break;
            }
        }

        return returnVal;
    }
}
