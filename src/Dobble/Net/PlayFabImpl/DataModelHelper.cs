/*
 * Converts between LitJson JsonData trees and the game's in-memory model objects for PVE progress,
 * chapter rewards, PVP battles, mail, bots, gifts, leaderboard ranks, AI battle stats, arena
 * boxes, events, ads, rating, server redirects, notifications and daily missions. Most readers
 * take an optional container: when one is passed it is filled in place, with its dictionaries and
 * child lists usually cleared first; otherwise a new object is created, and the filled object is
 * returned. Dictionary readers walk each entry of a JSON object, derive the dictionary key from
 * the JSON key, and hand the value to the matching single-object reader. Writers fill either a new
 * JsonData or a passed container, using the key names the readers expect, and widen ints to long
 * and floats to double before storing them. A few readers also consult UserProfile.current, so
 * that profile must be set up before they run.
 */
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;


namespace Dobble.Net.PlayFabImpl
{
    // the class for model to/from JsonData
    public static class DataModelHelper
    {
        /// <summary>
        /// Writes one PVE progress record as a JSON object. Chapter and level are not stored in it,
        /// because the dictionary writer below puts them into the enclosing key. Integer fields are
        /// widened to long before assignment.
        /// </summary>
        public static JsonData ToJsonData(PVEProgressInfo info)
        {
            JsonData data = new JsonData();

            string key = string.Format("{0}_{1}", info.chapter, info.level);

            data["locked"] = info.locked;
            data["score"] = (long)info.score;
            data["missionId"] = (long)info.missionId;
            data["star"] = (long)info.star;
            data["starRecord"] = (long)info.starRecord;
            data["itemCount"] = (long)info.itemCount;
            data["comboCount"] = (long)info.comboCount;
            return data;
        }

        /// <summary>
        /// Fills a PVE progress record from its JSON object, creating one when container is null.
        /// It reads missionId, score, star, locked and starRecord; each key must be present and
        /// hold a value of the matching JSON type, or LitJson throws. Chapter and level are left as
        /// the caller set them.
        /// </summary>
        public static PVEProgressInfo ToPVEProgressInfo(PVEProgressInfo container, JsonData data)
        {
            PVEProgressInfo info = container;

            if (info == null)
            {
                info = new PVEProgressInfo();
            }

            info.missionId = (int)data["missionId"];
            info.score = (int)data["score"];
            info.star = (int)data["star"];
            info.locked = (bool)data["locked"];
            info.starRecord = (int)data["starRecord"];

            return info;
        }

        /// <summary>
        /// Writes progress records into one JSON object keyed by "chapter_level"; for example,
        /// chapter 2, level 5 becomes key "2_5". The int keys of the source dictionary are not
        /// written, so two records with the same chapter and level collapse into whichever is
        /// iterated last.
        /// </summary>
        public static JsonData ToJsonData(Dictionary<int, PVEProgressInfo> infos)
        {
            JsonData result = new JsonData();

            foreach (KeyValuePair<int, PVEProgressInfo> pair in infos)
            {
                JsonData info = ToJsonData(pair.Value);
                string key = string.Format("{0}_{1}", pair.Value.chapter, pair.Value.level);
                result[key] = info;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the progress dictionary from the object written above. Each key is split on '_'
        /// to restore chapter and level, and the value supplies the remaining fields; key "2_5"
        /// gives chapter 2 and level 5. The result is keyed by the missionId read from the value,
        /// not by the JSON key. A key without '_' or with non-numeric parts throws.
        /// </summary>
        public static Dictionary<int, PVEProgressInfo> ToPVEProgressInfoDictionary(Dictionary<int, PVEProgressInfo> container, JsonData data)
        {
            Dictionary<int, PVEProgressInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<int, PVEProgressInfo>();
            }
            else
            {
                // Clearing keeps the caller's dictionary instance, so references held elsewhere
                // see the new contents.
                infos.Clear();
            }

            // The caller must pass a non-null JSON object; a null data leaves dict null and the
            // foreach throws.
            IDictionary dict = data as IDictionary;
            foreach (DictionaryEntry pair in dict)
            {
                string key = (string)pair.Key;
                JsonData val = pair.Value as JsonData;
                var numb = key.Split('_');
                int chapter = Convert.ToInt32(numb[0]);
                int level = Convert.ToInt32(numb[1]);

                int missionId = 1000 + (chapter - 1) * 9 + level;
                PVEProgressInfo info = new PVEProgressInfo();
                info.level = level;
                info.chapter = chapter;
                // ToPVEProgressInfo fills this same instance, so the missionId it reads is ready
                // to serve as the key on the next line.
                ToPVEProgressInfo(info, val);

                infos[info.missionId] = info;
            }

            return infos;
        }

        /// <summary>
        /// Reads one chapter's next pick time and cooldown flag from next_pick_time and
        /// cooldowntrigger; both keys are required.
        /// </summary>
        public static PVEChapterRewardRecordInfo ToPVEChapterRewardNextPickInfo(PVEChapterRewardRecordInfo container, JsonData data)
        {
            PVEChapterRewardRecordInfo info = container;

            if (info == null)
            {
                info = new PVEChapterRewardRecordInfo();
            }
            info.nextPickTime = (long)data["next_pick_time"];
            info.isCoolDownTrigger = (bool)data["cooldowntrigger"];

            return info;
        }

        /// <summary>
        /// Maps chapter ids to their pick-timer records. JSON keys are chapter ids as decimal
        /// strings; for example, "3" gives chapterId 3, and the record is stored under 3.
        /// </summary>
        public static Dictionary<int, PVEChapterRewardRecordInfo> ToPVEChapterRewardNextPickInfoDictionary(Dictionary<int, PVEChapterRewardRecordInfo> container, JsonData data)
        {
            Dictionary<int, PVEChapterRewardRecordInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<int, PVEChapterRewardRecordInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;
            foreach (DictionaryEntry pair in dict)
            {
                string key = (string)pair.Key;
                JsonData val = pair.Value as JsonData;

                PVEChapterRewardRecordInfo info = new PVEChapterRewardRecordInfo();
                info.chapterId = Convert.ToInt32(key);

                ToPVEChapterRewardNextPickInfo(info, val);

                infos[info.chapterId] = info;
            }

            return infos;
        }

        /// <summary>
        /// Replaces the box reward list of one chapter record with the entries of a JSON array,
        /// each an object holding a string boxId and a long pickTime. The record's boxRewardList
        /// must already exist, because it is cleared here, not created.
        /// </summary>
        public static PVEChapterRewardRecordInfo ToPVEChapterRewardRecordInfo(PVEChapterRewardRecordInfo container, JsonData data)
        {
            PVEChapterRewardRecordInfo info = container;

            if (info == null)
            {
                info = new PVEChapterRewardRecordInfo();
            }
            info.boxRewardList.Clear();

            // data must be a JSON array; elements are read in index order, so the list order
            // matches the array order.
            IList dict = data as IList;

            for (int i = 0; i < dict.Count; i++)
            {
                JsonData arrayVal = dict[i] as JsonData;
                string boxId = (string)arrayVal["boxId"];
                long pickTime = (long)arrayVal["pickTime"];

                BoxRewardInfo subInfo = new BoxRewardInfo();
                subInfo.boxId = boxId;
                subInfo.lastPickTime = pickTime;

                info.boxRewardList.Add(subInfo);
            }

            return info;
        }

        /// <summary>
        /// Updates the box reward lists of chapter records that already exist in container, using
        /// chapter id strings as keys. Unlike the other dictionary readers, this one neither
        /// creates nor clears the dictionary, so container must be non-null and must already hold
        /// every chapter named in data.
        /// </summary>
        public static Dictionary<int, PVEChapterRewardRecordInfo> ToPVEChapterRewardRecordInfoDictionary(Dictionary<int, PVEChapterRewardRecordInfo> container, JsonData data)
        {
            Dictionary<int, PVEChapterRewardRecordInfo> infos = container;

            IDictionary dict = data as IDictionary;
            foreach (DictionaryEntry pair in dict)
            {
                string key = (string)pair.Key;
                JsonData val = pair.Value as JsonData;

                int chapter = Convert.ToInt32(key);

                // The indexer throws KeyNotFoundException for a chapter not already in infos. The
                // record's other fields, such as its pick timer, are kept.
                PVEChapterRewardRecordInfo info = infos[chapter];

                ToPVEChapterRewardRecordInfo(info, val);

                // The record is stored back under its own chapterId, which was set when the record
                // was first created.
                infos[info.chapterId] = info;
            }

            return infos;
        }


        public static DobbleInfo ToDobbleInfo(DobbleInfo info, JsonData data)
        {
            if (info == null)
            {
                info = new DobbleInfo(string.Empty, 1);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the dobble dictionary from a JSON object whose keys are dobble ids and whose
        /// values hold id and level. The JSON key, not the inner id, becomes the entry's id. The
        /// isNew and isEquipedOnce flags are not in the JSON; they are copied from the matching
        /// entry in UserProfile.current.gameInfo.dobbleInfos, so flags held in the current profile
        /// carry over to the new entries.
        /// </summary>
        public static Dictionary<string, DobbleInfo> ToDobbleInfoDictionary(Dictionary<string, DobbleInfo> container, JsonData data)
        {
            Dictionary<string, DobbleInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<string, DobbleInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;

            foreach (DictionaryEntry pair in dict)
            {
                string key = (string)pair.Key;

                JsonData val = pair.Value as JsonData;

                string id = (string)val["id"];
                // level must be an int JSON value, or the cast throws.
                int level = (int)val["level"];

                DobbleInfo subInfo = null;

                // After the Clear above, this lookup misses for each key of one JSON object, so
                // each entry starts as a fresh DobbleInfo with an empty id and level 1, which are
                // overwritten next.
                if (!infos.TryGetValue(key, out subInfo))
                {
                    subInfo = new DobbleInfo(string.Empty, 1);
                    infos[key] = subInfo;
                }

                subInfo.id = key;
                subInfo.level = level;

                DobbleInfo userinfo = null;

                // Requires UserProfile.current and its gameInfo to be set. Ids absent from the
                // profile keep the constructor's default flags.
                if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue(subInfo.id, out userinfo))
                {
                    subInfo.isNew = userinfo.isNew;
                    subInfo.isEquipedOnce = userinfo.isEquipedOnce;
                }
            }

            return infos;
        }

        public static PowerInfo ToPowerInfo(PowerInfo info, JsonData data)
        {

            return null;
        }

        /// <summary>
        /// Same shape and rules as the dobble reader, applied to powers: the JSON key becomes the
        /// id, level comes from the value, and isNew and isEquipedOnce are copied from
        /// UserProfile.current.gameInfo.powerInfos.
        /// </summary>
        public static Dictionary<string, PowerInfo> ToPowerInfoDictionary(Dictionary<string, PowerInfo> container, JsonData data)
        {
            Dictionary<string, PowerInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<string, PowerInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;

            foreach (DictionaryEntry pair in dict)
            {
                string key = (string)pair.Key;
                JsonData val = pair.Value as JsonData;

                string id = (string)val["id"];
                int level = (int)val["level"];

                PowerInfo subInfo = null;

                if (!infos.TryGetValue(key, out subInfo))
                {
                    subInfo = new PowerInfo(string.Empty, 1);
                    infos[key] = subInfo;
                }

                subInfo.id = key;
                subInfo.level = level;
                PowerInfo userinfo = null;

                if (UserProfile.current.gameInfo.powerInfos.TryGetValue(subInfo.id, out userinfo))
                {
                    subInfo.isNew = userinfo.isNew;
                    subInfo.isEquipedOnce = userinfo.isEquipedOnce;
                }
            }

            return infos;
        }


        public static SymbolInfo ToSymbolInfo(SymbolInfo info, JsonData data)
        {
            return null;
        }

        /// <summary>
        /// Rebuilds the symbol dictionary from a JSON object whose keys are symbol ids. Each value
        /// must be a JSON string for the cast to succeed, but only the key is stored, as the
        /// entry's id.
        /// </summary>
        public static Dictionary<string, SymbolInfo> ToSymbolInfoDictionary(Dictionary<string, SymbolInfo> container, JsonData data)
        {
            Dictionary<string, SymbolInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<string, SymbolInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;
            foreach (DictionaryEntry pair in dict)
            {
                string key = (string)pair.Key;
                string val = (string)(pair.Value as JsonData);

                SymbolInfo subInfo = null;

                if (!infos.TryGetValue(key, out subInfo))
                {
                    subInfo = new SymbolInfo();
                    infos[key] = subInfo;
                }

                subInfo.id = key;
            }

            return infos;
        }

        /// <summary>
        /// Fills a PVP battle record from one stored battle object, reusing container when one is
        /// given. Required keys are Key, GameId, AttackerId, DefenderId, DefenderLevel,
        /// StartTimestamp, EndTimestamp and the four duel point fields. Names, attacker level,
        /// scores, battle type and the dobble and power lists are optional. All values are parsed
        /// into locals first and assigned afterwards; the rival and winner are then derived from
        /// the current account and the two scores.
        /// </summary>
        public static PVPBattleInfo ToPVPBattleInfo(PVPBattleInfo info, JsonData data)
        {
            if (info == null) info = new PVPBattleInfo();
            else
            {
                // The old lists are emptied here and then replaced by new list objects below, so
                // any other holder of the old list instances sees them empty.
                info.attackerDobbles.Clear();
                info.defenderDobbles.Clear();
                info.attackerPowers.Clear();
                info.defenderPowers.Clear();
            }

            IList list = null;
           

            string id = (string)data["Key"];

            // 为了兼容之前DB和Llogs里的数据 做一些处理
            // old gameid is only int => battleid
            // new gameid has more inforamtion
            // {
            //      "battleId": 1,  is old gameid
            //      "ThemeId": "theme.theme_watercolor" is the theme of battle
            // }

            int gameid = 0;
            int themeid = 1;
            // GameId comes in two forms. A plain integer string such as "42" parses here, giving
            // gameid 42 with themeid left at 1. Otherwise the string is itself JSON:
            // {"battleId":7,"ThemeId":"3"} gives gameid 7 and themeid 3.
            if (!Int32.TryParse(data["GameId"].ToString(), out gameid))
            {
                // JsonMapper throws if the string is neither an integer nor valid JSON.
                JsonData combo =  JsonMapper.ToObject(data["GameId"].ToString());
                if(combo.Keys.Contains("battleId"))
                {
                    // Convert.ToInt16 limits battleId to the short range; larger values throw
                    // OverflowException.
                    gameid = Convert.ToInt16( combo["battleId"].ToString());
                }

                if (combo.Keys.Contains("ThemeId"))
                {
                    short parsedTheme;
                    // A ThemeId that is not a short integer string leaves themeid at its default
                    // of 1.
                    if (Int16.TryParse(combo["ThemeId"].ToString(), out parsedTheme)) themeid = parsedTheme;
                }
            }

            PVPBattleType battleType = PVPBattleType.NormalBattle;
            // Missing or undefined BattleType values fall back to NormalBattle; the IsDefined
            // check keeps numbers with no enum member out of battleType.
            if (data.Keys.Contains("BattleType") && Enum.IsDefined(typeof(PVPBattleType), (int)data["BattleType"]))
            {
                battleType = (PVPBattleType)(int)Enum.ToObject(typeof(PVPBattleType), (int)data["BattleType"]);
            }

            //任何时候都不能为空 
            string attackerId = (string)data["AttackerId"];
          
            string attackerName = string.Empty;
            if (data.Keys.Contains("AttackerName"))  attackerName = (string)data["AttackerName"];
        
            int attackerLevel = 0;
            if (data.Keys.Contains("AttackerLevel")) attackerLevel = (int)data["AttackerLevel"];

            // -1 marks a missing or null score; the winner logic below treats any negative score
            // as no result.
            int attackerScore = -1;
            if (data.Keys.Contains("AttackerScore") && data["AttackerScore"] != null) attackerScore = (int)data["AttackerScore"];
    

            List<string> attackerDobbles = new List<string>();
            List<int> attackerDobblesLevel = new List<int>();
            // Each list entry is either a bare id string or an object with an id and an optional
            // level. Bare strings add an id without a level, so the level list can be shorter than
            // the id list; the two lists line up by index only when every entry is an object
            // carrying both keys.
            if (data.Keys.Contains("AttackerDobbles"))
            {
                list = data["AttackerDobbles"] as IList;

                for (int i = 0; i < list.Count; i++)
                {
                    // The null check runs first so that a JSON null element never reaches the
                    // IsString access.
                    if (list[i] != null && (list[i] as JsonData).IsString)
                    {
                        attackerDobbles.Add(Convert.ToString(list[i].ToString()));
                        continue;
                    }

                    JsonData arrayVal = list[i] as JsonData;

                    if (arrayVal != null)
                    {
                        if (arrayVal.Keys.Contains("id")) attackerDobbles.Add(arrayVal["id"].ToString());
                        if (arrayVal.Keys.Contains("level")) attackerDobblesLevel.Add((int)arrayVal["level"]);
                    }
                   
                }
            }

            List<string> attackerPowers = new List<string>();
            List<int> attackerPowersLevel = new List<int>();
            // Powers use the same two entry forms and the same alignment rule as the dobble list
            // above.
            if (data.Keys.Contains("AttackerPowers"))
            {
                list = data["AttackerPowers"] as IList;

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null && (list[i] as JsonData).IsString)
                    {
                        attackerPowers.Add(Convert.ToString(list[i].ToString()));
                        continue;
                    }

                    JsonData arrayVal = list[i] as JsonData;

                    if (arrayVal != null)
                    {
                        if (arrayVal.Keys.Contains("id")) attackerPowers.Add(arrayVal["id"].ToString());
                        if (arrayVal.Keys.Contains("level")) attackerPowersLevel.Add((int)arrayVal["level"]);
                    }
                  
                }
            }



            // DefenderId and DefenderLevel are read without a key check, so they must be present
            // even though most other defender fields are optional.
            string defenderId = (string)data["DefenderId"];

            string defenderName = string.Empty;
            if (data.Keys.Contains("DefenderName")) defenderName = (string)data["DefenderName"];

            int defenderLevel = (int)data["DefenderLevel"];

           
            int defenderScore = -1;
            if (data.Keys.Contains("DefenderScore")&&data["DefenderScore"]!=null) defenderScore = (int)data["DefenderScore"];


            List<string> defenderDobbles = new List<string>();
            List<int> defenderDobblesLevel = new List<int>();
            // Defender dobbles and powers are parsed the same way as the attacker lists.
            if (data.Keys.Contains("DefenderDobbles"))
            {
                list = data["DefenderDobbles"] as IList;

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null && (list[i] as JsonData).IsString)
                    {
                        defenderDobbles.Add(Convert.ToString(list[i].ToString()));
                        continue;
                    }

                    JsonData arrayVal = list[i] as JsonData;

                    if (arrayVal != null)
                    {
                        if (arrayVal.Keys.Contains("id")) defenderDobbles.Add(arrayVal["id"].ToString());
                        if (arrayVal.Keys.Contains("level")) defenderDobblesLevel.Add((int)arrayVal["level"]);
                    }                 
                }
            }

            List<string> defenderPowers = new List<string>();
            List<int> defenderPowersLevel = new List<int>();
            if (data.Keys.Contains("DefenderPowers"))
            {
                list = data["DefenderPowers"] as IList;

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null && (list[i] as JsonData).IsString)
                    {
                        defenderPowers.Add(Convert.ToString(list[i].ToString()));
                        continue;
                    }

                    JsonData arrayVal = list[i] as JsonData;

                    if (arrayVal != null)
                    {
                        if (arrayVal.Keys.Contains("id")) defenderPowers.Add(arrayVal["id"].ToString());
                        if (arrayVal.Keys.Contains("level")) defenderPowersLevel.Add((int)arrayVal["level"]);
                    }              
                }
            }


            // Timestamps are read as JSON strings that must hold decimal long values; a numeric
            // JSON value fails the string cast.
            long startTS = Convert.ToInt64((string)data["StartTimestamp"]);
            long endTS = Convert.ToInt64((string)data["EndTimestamp"]);


            // Duel points and their version numbers are required int values for both sides.
            int attackerDuelPoint = (int)data["AttackerDuelPoint"];
            int attackerDuelPointVersion = (int)data["AttackerDuelPointVersion"];
            int defenderDuelPoint = (int)data["DefenderDuelPoint"];
            int defenderDuelPointVersion = (int)data["DefenderDuelPointVersion"];

            // Fields are assigned only after every read above has succeeded, so a throw during
            // parsing leaves the earlier scalar values of info in place, though its old lists have
            // already been cleared.
            info.id = id;
            info.gameId = gameid;
            info.BattleType = battleType;
            info.themeId = themeid;

            info.attackerId = attackerId;
            info.attackerName = attackerName;
            info.attackerLevel = attackerLevel;
            info.attackerScore = attackerScore;
            info.attackerDobbles = attackerDobbles;
            info.attackerDobblesLevel = attackerDobblesLevel;
            info.attackerDuelPoint = attackerDuelPoint;
            info.attackerDuelPointVersion = attackerDuelPointVersion;
            info.attackerPowers = attackerPowers;
            info.attackerPowersLevel = attackerPowersLevel;

            info.defenderId = defenderId;
            info.defenderName = defenderName;
            info.defenderLevel = defenderLevel;
            info.defenderScore = defenderScore;
            info.defenderDobbles = defenderDobbles;
            info.defenderDobblesLevel = defenderDobblesLevel;
            info.defenderPowers = defenderPowers;
            info.defenderPowersLevel = defenderPowersLevel;
            info.defenderDuelPoint = defenderDuelPoint;
            info.defenderDuelPointVersion = defenderDuelPointVersion;

            info.startTimestamp = startTS;
            info.endTimestamp = endTS;

            // The rival is whichever side is not the signed-in account. If the attacker id does
            // not match the account, the attacker is taken as the rival.
            info.rivalId = info.attackerId == UserProfile.current.account.id ? info.defenderId : info.attackerId;

            // Example: attacker 12 and defender 9 make the attacker the winner. Equal scores, or a
            // -1 on either side from a missing score, leave winnerId empty.
            if (info.defenderScore < 0 || info.attackerScore < 0)
            {
                info.winnerId = string.Empty;
            }
            else if (info.defenderScore == info.attackerScore)
            {
                info.winnerId = string.Empty;
            }
            else if (info.defenderScore < info.attackerScore)
            {
                info.winnerId = info.attackerId;
            }
            else
            {
                info.winnerId = info.defenderId;
            }

            return info;
        }

        /// <summary>
        /// Serializes a battle using the keys ToPVPBattleInfo reads. GameId is written as the plain
        /// integer string and theme and battle type are not stored, so a reread takes the integer
        /// branch and yields themeid 1 and NormalBattle. Id lists pass through JsonMapper to become
        /// JSON arrays of strings; level lists are not written.
        /// </summary>
        public static JsonData ToJsonData(PVPBattleInfo info)
        {
            JsonData r = new JsonData();
            r["Key"] = info.id;

            r["GameId"] = info.gameId.ToString();

            r["AttackerId"] = info.attackerId;
            r["AttackerName"]= info.attackerName;
            r["AttackerLevel"] = (long)info.attackerLevel;
            r["AttackerScore"] = (long)info.attackerScore;

            r["AttackerDuelPoint"] = (long)info.attackerDuelPoint;
            r["AttackerDuelPointVersion"] = (long)info.attackerDuelPointVersion;

            r["AttackerDobbles"] = JsonMapper.ToObject( JsonMapper.ToJson(info.attackerDobbles));
            r["AttackerPowers"] = JsonMapper.ToObject(JsonMapper.ToJson(info.attackerPowers));

            r["DefenderId"] = info.defenderId;
            r["DefenderName"]= info.defenderName;
            r["DefenderLevel"] = (long)info.defenderLevel;
            r["DefenderScore"] = (long)info.defenderScore;

            r["DefenderDuelPoint"] = (long)info.defenderDuelPoint;
            r["DefenderDuelPointVersion"] = (long)info.defenderDuelPointVersion;

            r["DefenderDobbles"] = JsonMapper.ToObject(JsonMapper.ToJson(info.defenderDobbles));
            r["DefenderPowers"] = JsonMapper.ToObject(JsonMapper.ToJson(info.defenderPowers));

            r["StartTimestamp"] = (info.startTimestamp);
            r["EndTimestamp"] = (info.endTimestamp);

            return r;
        }

        /// <summary>
        /// Writes daily mission status, with each mission serialized by the MissionStatus overload
        /// under its mission key. endTimestamp is written as finishTimeStamp, the name
        /// ToDailyMissionStatusInfo reads back.
        /// </summary>
        public static JsonData ToJsonData(DailyMissionsStatus status)
        {
            JsonData data = new JsonData();

            data["dayID"] = (long)status.dayID;
            data["arenaID"] = (long)status.arenaID;
            data["progress"] = (long)status.progress;
            data["rewardRecord"] = (long)status.rewardRecord;
            data["finishTimeStamp"] = status.endTimestamp;

            JsonData missionsData = new JsonData();
            foreach (KeyValuePair<string, MissionStatus> pair in status.missions)
            {
                missionsData[pair.Key] = ToJsonData(pair.Value);
            }

            data["missionsStatus"] = missionsData;

            return data;
        }

        /// <summary>
        /// The mission id is not written, because the enclosing key in missionsStatus carries it.
        /// </summary>
        public static JsonData ToJsonData(MissionStatus status)
        {
            JsonData data = new JsonData();

            data["progress"] = (long)status.progress;
            data["isFinished"] = status.isFinished;
            data["isGotReward"] = status.isGotReward;

            return data;
        }

        /// <summary>
        /// Rebuilds the battle dictionary from an object keyed by battle key, parsing each value
        /// with ToPVPBattleInfo. Because the dictionary is cleared first, each entry is a new
        /// record. The entry is inserted before parsing, so a parse failure leaves a partly filled
        /// record in the dictionary.
        /// </summary>
        public static Dictionary<string, PVPBattleInfo> ToPVPBattleInfoDictionary(Dictionary<string, PVPBattleInfo> container, JsonData data)
        {
            Dictionary<string, PVPBattleInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<string, PVPBattleInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;
            foreach (DictionaryEntry pair in dict)
            {
                string key = (string)pair.Key;

                JsonData val = pair.Value as JsonData;

                PVPBattleInfo subInfo = null;

                if (!infos.TryGetValue(key, out subInfo))
                {
                    subInfo = new PVPBattleInfo();
                    infos[key] = subInfo;
                }

                ToPVPBattleInfo(subInfo, val);
            }

            return infos;
        }

        /// <summary>
        /// Fills a mail record from its JSON object. When a container is given, its attachments are
        /// cleared before the null check, so a null data returns null and leaves the container with
        /// no attachments. uniqueKey, emailType, sender, title and timestamp are required; picked,
        /// content and attachements are optional.
        /// </summary>
        public static MailInfo ToMailInfo(MailInfo info, JsonData data)
        {
            MailInfo mailInfo = info;

            if (mailInfo == null)
            {
                mailInfo = new MailInfo();
            }
            else
            {
                mailInfo.attachements.Clear();
            }

            if (data == null)
            {
                return null;
            }
            mailInfo.uniqueKey = (string)data["uniqueKey"];
            mailInfo.type = (int)data["emailType"];
            mailInfo.sender = (string)data["sender"];
            mailInfo.title = (string)data["title"];
            mailInfo.time = (long)data["timestamp"];

            // Without a picked key, the record keeps whatever picked value it already had.
            if (data.Keys.Contains("picked"))
            {
                mailInfo.picked = (bool)data["picked"];
            }

            // A missing content key resets content to an empty string, so a reused container never
            // keeps an older mail's text.
            if (data.Keys.Contains("content"))
            {
                mailInfo.content = (string)data["content"];
            }
            else
            {
                mailInfo.content = string.Empty;
            }

            if (data.Keys.Contains("attachements"))
            {
                IList attachments = data["attachements"] as IList;

                if (attachments != null)
                {
                    for (int sIndex = 0; sIndex < attachments.Count; sIndex++)
                    {
                        JsonData attachmentData = attachments[sIndex] as JsonData;

                        ItemInfo attachmentInfo = new ItemInfo();

                        attachmentInfo.id = (string)attachmentData["id"];
                        // Attachment counts are stored as strings and parsed with int.Parse, so
                        // "5" gives 5 and a non-numeric count throws FormatException.
                        attachmentInfo.count = int.Parse((string)attachmentData["count"]);
                        // The item type is derived from the id alone.
                        attachmentInfo.type = ItemTypeUtilty.GetType(attachmentInfo.id);

                        mailInfo.attachements.Add(attachmentInfo);
                    }
                }
            }

            return mailInfo;
        }

        /// <summary>
        /// Fills a bot profile. BotId, Name, DuelPoint, MMR and FloatScore are required; GameScores
        /// is an optional map of score names to ints; DobbleIds and PowerIds are required arrays of
        /// ids. Scores, dobbles and powers are cleared before being refilled, so the container's
        /// collections must already exist.
        /// </summary>
        public static BotInfo ToBotInfo(BotInfo container, JsonData data)
        {
            BotInfo info = container;

            if (info == null)
            {
                info = new BotInfo();
            }

            info.id = (string)data["BotId"];
            info.nickName = (string)data["Name"];

            info.duelPoint = (int)data["DuelPoint"];
            info.mmr = (int)data["MMR"];

            info.scores.Clear();

            if (data.Keys.Contains("GameScores"))
            {
                IDictionary scores = data["GameScores"] as IDictionary;
                if (scores != null)
                {
                    foreach (DictionaryEntry score in scores)
                    {
                        string key = (string)score.Key;
                        // Each score value must be an int JSON value; the key is used as-is as the
                        // score name.
                        int val = (int)(score.Value as JsonData);

                        info.scores[key] = val;
                    }
                }
            }

            info.floatScore = (int)data["FloatScore"];

            info.dobbles.Clear();
            info.powers.Clear();

            IList dobbleIds = data["DobbleIds"] as IList;

            for (int i = 0; i < dobbleIds.Count; i++)
            {
                // ToString on a string JsonData gives the raw string, so each array element
                // becomes one id.
                info.dobbles.Add(Convert.ToString(dobbleIds[i].ToString()));
            }

            // The same local is reused to hold the power id array.
            dobbleIds = data["PowerIds"] as IList;

            for (int i = 0; i < dobbleIds.Count; i++)
            {
                info.powers.Add(Convert.ToString(dobbleIds[i].ToString()));
            }

            return info;
        }

        /// <summary>
        /// Reads a gift send counter. A missing count or lasttimestamp key leaves the container's
        /// current value for that field.
        /// </summary>
        public static GiftSendInfo ToGiftSendInfo(GiftSendInfo container, JsonData data)
        {
            GiftSendInfo info = container;

            if (info == null)
            {
                info = new GiftSendInfo();
            }

            if (data.Keys.Contains("count"))
            {
                info.count = (int)data["count"];
            }

            if (data.Keys.Contains("lasttimestamp"))
            {
                info.lastTime = (long)data["lasttimestamp"];
            }

            return info;
        }

        /// <summary>
        /// Reads today's received-gift counter. lasttimestamp is in milliseconds and is divided by
        /// 1000 before conversion to a UTC date. If that date is not today's UTC date, the method
        /// returns at once, so a count from an earlier day is not loaded and the container keeps
        /// its prior values. Without a lasttimestamp key, the date check is skipped and count is
        /// read.
        /// </summary>
        public static GiftReceiveInfo ToGiftReceiveInfo(GiftReceiveInfo container, JsonData data)
        {
            GiftReceiveInfo info = container;

            if (info == null)
            {
                info = new GiftReceiveInfo();
            }

            if (data.Keys.Contains("lasttimestamp"))
            {
                DateTime lastDate = TimeUtility.ToDateTimeUTC((long)data["lasttimestamp"] / 1000);

                if (System.DateTime.UtcNow.Date != lastDate.Date)
                {
                    // 已经不是同天
                    return info;
                }
            }

            if (data.Keys.Contains("count"))
            {
                info.count = (int)data["count"];
            }

            if (data.Keys.Contains("lasttimestamp"))
            {
                info.lastTime = (long)data["lasttimestamp"];
            }

            return info;
        }

        /// <summary>
        /// Same reading rules as ToGiftSendInfo, applied to the per-user send record.
        /// </summary>
        public static GiftSendRecordInfo ToGiftSendRecordInfo(GiftSendRecordInfo container, JsonData data)
        {
            GiftSendRecordInfo info = container;

            if (info == null)
            {
                info = new GiftSendRecordInfo();
            }

            if (data.Keys.Contains("count"))
            {
                info.count = (int)data["count"];
            }

            if (data.Keys.Contains("lasttimestamp"))
            {
                info.lastTime = (long)data["lasttimestamp"];
            }

            return info;
        }

        /// <summary>
        /// Maps user ids to send records; a null or empty data gives an empty dictionary. Each
        /// record is built fresh and takes its userId from the JSON key.
        /// </summary>
        public static Dictionary<string, GiftSendRecordInfo> ToGiftSendRecordInfoDictionary(Dictionary<string, GiftSendRecordInfo> container, JsonData data)
        {
            Dictionary<string, GiftSendRecordInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<string, GiftSendRecordInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;

            if (dict != null && dict.Count > 0)
            {
                foreach (DictionaryEntry pair in dict)
                {
                    string key = (string)pair.Key;

                    JsonData val = pair.Value as JsonData;

                    GiftSendRecordInfo subInfo = ToGiftSendRecordInfo(null, val);
                    subInfo.userId = key;
                    infos[subInfo.userId] = subInfo;
                }
            }

            return infos;
        }

        /// <summary>
        /// Copies a PlayFab inventory instance into the game's item type. RemainingUses is null for
        /// items without a use count, and those items get -1 as their count.
        /// </summary>
        public static InventoryItem ToInventoryItem(ItemInstance inst)
        {
            var inventoryItem = new InventoryItem();
            inventoryItem.uid = inst.ItemInstanceId;
            inventoryItem.id = inst.ItemId;
            inventoryItem.count = inst.RemainingUses.HasValue ? inst.RemainingUses.Value : -1;

            return inventoryItem;
        }

        /// <summary>
        /// Fills a leaderboard rank entry from PlayFab field names. An empty object returns null
        /// even when a container was passed, so callers must check the result. Each field is
        /// optional and keeps its old value when absent.
        /// </summary>
        public static UserEventRankInfo ToUserEventRankInfo(UserEventRankInfo container, JsonData data)
        {
            UserEventRankInfo info = container;

            if (info == null)
            {
                info = new UserEventRankInfo();
            }

            if (data.Keys.Count == 0)
            {
                // 无内容输出
                return null;
            }

            if (data.Keys.Contains("PlayFabId"))
            {
                info.userId = (string)data["PlayFabId"];
            }

            if (data.Keys.Contains("DisplayName"))
            {
                info.nickName = (string)data["DisplayName"];
            }

            if (data.Keys.Contains("StatValue"))
            {
                info.score = (int)data["StatValue"];
            }

            if (data.Keys.Contains("Position"))
            {
                // Position is zero-based; adding 1 gives a one-based rank, so Position 0 becomes
                // rank 1.
                info.rank = (int)data["Position"] + 1;
            }

            return info;
        }

        /// <summary>
        /// Writes AI PVP player game stats into container, or into a new object if none is given.
        /// Keys written here overwrite those already in a passed container, and other keys are
        /// kept. Float and int fields are widened to double and long, the numeric types JsonData
        /// stores.
        /// </summary>
        public static JsonData ToJsonData(AiPVPPlayerGameInfo info, JsonData container = null)
        {
            JsonData data = container;

            if (data == null)
            {
                data = new JsonData();
            }

            data["comboChoiceRate"] = (double)info.comboChoiceRate;
            data["dobbleAiPara"] = (double)info.dobbleAiPara;
            data["trickTriggerNum"] = (long)info.trickTriggerNum;

            return data;
        }

        /// <summary>
        /// Writes the player's tracked battle stats. The first three keys match the
        /// AiPVPPlayerGameInfo writer, so ToAiPVPPlayerGameInfo can load them; the rest are dobble
        /// activations, per-size combo counts, the lose flag and the rival's dobble id.
        /// </summary>
        public static JsonData ToJsonData(TrackCollectionInfo info, JsonData container = null)
        {
            JsonData data = container;

            if (data == null)
            {
                data = new JsonData();
            }

            data["comboChoiceRate"] = (double)info.playerComboChoiceRate;
            data["dobbleAiPara"] = (double)info.playerDobbleAIPara;
            data["trickTriggerNum"] = (long)info.playerTricksTriggered;
            data["dobbleTriggerNum"] = (long)info.playerDobbleActivationCount;

            // comboCount is an object keyed by combo size, from "2" to "16", each key holding the
            // count for that size.
            JsonData comboInfo = new JsonData();

            comboInfo["2"] = (long)info.playerCombosCount_02;
            comboInfo["3"] = (long)info.playerCombosCount_03;
            comboInfo["4"] = (long)info.playerCombosCount_04;
            comboInfo["5"] = (long)info.playerCombosCount_05;
            comboInfo["6"] = (long)info.playerCombosCount_06;
            comboInfo["7"] = (long)info.playerCombosCount_07;
            comboInfo["8"] = (long)info.playerCombosCount_08;
            comboInfo["9"] = (long)info.playerCombosCount_09;
            comboInfo["10"] = (long)info.playerCombosCount_10;
            comboInfo["11"] = (long)info.playerCombosCount_11;
            comboInfo["12"] = (long)info.playerCombosCount_12;
            comboInfo["13"] = (long)info.playerCombosCount_13;
            comboInfo["14"] = (long)info.playerCombosCount_14;
            comboInfo["15"] = (long)info.playerCombosCount_15;
            comboInfo["16"] = (long)info.playerCombosCount_16;

            data["comboCount"] = comboInfo;

            // True when the player's score without comeback points is below the AI's score without
            // comeback points. Example: player 30 with 10 comeback against AI 25 with 0 comeback
            // gives 20 < 25, so the flag is true.
            data["isLoseBeforeDoublePointsTime"] = (info.playerScore - info.playerComebackScore) < (info.aiScore - info.aiComebackScore);
            data["rivalDobble"] = info.aiDobbleID;

            return data;
        }

        /// <summary>
        /// Reads stats written by the AiPVPPlayerGameInfo and TrackCollectionInfo writers. A null
        /// data returns the container, or a new object, unchanged. comboChoiceRate is required;
        /// dobbleAiPara and trickTriggerNum are optional.
        /// </summary>
        public static AiPVPPlayerGameInfo ToAiPVPPlayerGameInfo(AiPVPPlayerGameInfo container, JsonData data)
        {
            AiPVPPlayerGameInfo info = container;

            if (info == null) info = new AiPVPPlayerGameInfo();

            if (data == null) return info;

            info.comboChoiceRate = (float)data["comboChoiceRate"];

            if (data.Keys.Contains("dobbleAiPara")) info.dobbleAiPara = (float)data["dobbleAiPara"];

            if (data.Keys.Contains("trickTriggerNum")) info.trickTriggerNum = (int)data["trickTriggerNum"];

            return info;
        }

        /// <summary>
        /// Writes average AI battle stats under avgComboChoiceRate and dobbleAiPara.
        /// </summary>
        public static JsonData ToJsonData(AiBattleInfo info, JsonData container = null)
        {
            JsonData data = container;

            if (data == null)
            {
                data = new JsonData();
            }

            data["avgComboChoiceRate"] = (double)info.avgComboChoiceRate;
            data["dobbleAiPara"] = (double)info.dobbleAIPara;

            return data;
        }

        /// <summary>
        /// Reads the average combo choice rate from a comboChoiceRate key, the name the player-game
        /// writers use, and reads dobbleAiPara. Both keys are optional, and a null data returns the
        /// record unchanged.
        /// </summary>
        public static AiBattleInfo ToAiBattleInfo(AiBattleInfo container, JsonData data)
        {
            AiBattleInfo info = container;

            if (info == null)
            {
                info = new AiBattleInfo();
            }

            if (data == null) return info;

            if (data.Keys.Contains("comboChoiceRate")) info.avgComboChoiceRate = (float)data["comboChoiceRate"];

            if (data.Keys.Contains("dobbleAiPara")) info.dobbleAIPara = (float)data["dobbleAiPara"];

            return info;
        }

        /// <summary>
        /// Writes an AI opponent profile. Dobbles and powers become arrays of one-key objects that
        /// map an id to its level; a dobble d1 at level 3 is written as {"d1":{"level":3}}.
        /// ToAiPVPPlayerInfo reads this same shape back.
        /// </summary>
        public static JsonData ToJsonData(AiPVPPlayerInfo info, JsonData container = null)
        {
            JsonData data = container;

            if (data == null)
            {
                data = new JsonData();
            }

            data["playerId"] = info.userId;
            data["name"] = info.nickName;
            data["level"] = (long)info.level;
            data["duelPoint"] = (long)info.duelPoint;
            data["score"] = (long)info.score;
            data["icon"] = info.icon;

            JsonData dobbles = null;

            // A null or empty list is written as an explicit empty array, because a bare new
            // JsonData only gains the array type when its first element is added.
            if (info.dobbles == null || info.dobbles.Count == 0)
            {
                dobbles = JsonMapper.ToObject("[]");
            }
            else
            {
                dobbles = new JsonData();

                for (int i = 0; i < info.dobbles.Count; i++)
                {
                    DobbleInfo d = info.dobbles[i];
                    JsonData dobbleData = new JsonData();
                    JsonData levelData = new JsonData();

                    levelData["level"] = (long)d.level;
                    dobbleData[d.id] = levelData;
                    dobbles.Add(dobbleData);
                }
            }

            data["dobbles"] = dobbles;

            JsonData powers = null;

            if (info.powers == null || info.powers.Count == 0)
            {
                powers = JsonMapper.ToObject("[]");
            }
            else
            {
                powers = new JsonData();

                for (int i = 0; i < info.powers.Count; i++)
                {
                    PowerInfo p = info.powers[i];
                    JsonData powerData = new JsonData();
                    JsonData levelData = new JsonData();

                    levelData["level"] = (long)p.level;
                    powerData[p.id] = levelData;
                    powers.Add(powerData);
                }
            }

            data["powers"] = powers;

            return data;
        }

        /// <summary>
        /// Writes items as an object mapping each id to its count. Items that share an id overwrite
        /// each other, so only the last count is kept; keys already in a passed container but
        /// absent from the list are kept.
        /// </summary>
        public static JsonData ToJsonData(List<ItemInfo> info, JsonData container = null)
        {
            JsonData data = container;

            if (data == null)
            {
                data = new JsonData();
            }

            foreach (ItemInfo item in info)
            {
                data[item.id] = (long)item.count;
            }

            return data;
        }

        /// <summary>
        /// Reads one arena box slot: arenaID, boxIndex, isOpenning, and the openTime value, which
        /// becomes nextPickTime. All four keys are required; a null data returns the record
        /// unchanged.
        /// </summary>
        public static ArenaBoxEarnBoxStatusInfo ToPVPBattleBoxStatusInfo(ArenaBoxEarnBoxStatusInfo info, JsonData data)
        {
            if (info == null) info = new ArenaBoxEarnBoxStatusInfo();

            if (data == null) return info;

            info.arenID = (int)data["arenaID"];
            info.boxIndex = (int)data["boxIndex"];
            info.isOpenning = (bool)data["isOpenning"];
            info.nextPickTime = (long)data["openTime"];

            return info;
        }

        /// <summary>
        /// Fills arena box slots keyed by slot number. With null or empty data, slots 1 to 4 are
        /// set to null entries so that each of those slot keys exists. Otherwise each JSON key, a
        /// numeric string such as "2", becomes the slot number for a freshly parsed record. The
        /// dictionary is not cleared, so slots missing from non-empty data keep their previous
        /// entries.
        /// </summary>
        public static Dictionary<int, ArenaBoxEarnBoxStatusInfo> ToPVPBattleBoxStatusInfos(Dictionary<int, ArenaBoxEarnBoxStatusInfo> infos, JsonData data)
        {
            if (infos == null) infos = new Dictionary<int, ArenaBoxEarnBoxStatusInfo>();

            if (data == null)
            {
                for (int i = 0; i < 4; ++i)
                {
                    infos[i + 1] = null;
                }

                return infos;
            }

            IDictionary dict = data as IDictionary;

            if (dict != null && dict.Count > 0)
            {
                foreach (DictionaryEntry pair in dict)
                {
                    // Convert.ToInt16 parses the string key; a non-numeric key throws
                    // FormatException.
                    int key = Convert.ToInt16(pair.Key);

                    JsonData val = pair.Value as JsonData;

                    ArenaBoxEarnBoxStatusInfo subInfo = new ArenaBoxEarnBoxStatusInfo();

                    infos[key] = ToPVPBattleBoxStatusInfo(subInfo, val);
                }
            }
            else
            {
                for (int i = 0; i < 4; ++i)
                {
                    infos[i + 1] = null;
                }
            }

            return infos;
        }

        /// <summary>
        /// Reads the AI opponent profile written by the AiPVPPlayerInfo writer. playerId, name,
        /// level, duelPoint and score are required; icon, dobbles and powers are optional. Dobbles
        /// and powers are cleared even when their keys are absent, so a missing key yields an empty
        /// list.
        /// </summary>
        public static AiPVPPlayerInfo ToAiPVPPlayerInfo(AiPVPPlayerInfo container, JsonData data)
        {
            AiPVPPlayerInfo info = container;

            if (info == null) info = new AiPVPPlayerInfo();

            if (data == null) return info;

            info.userId = (string)data["playerId"];
            info.nickName = (string)data["name"];
            info.level = (int)data["level"];
            info.duelPoint = (int)data["duelPoint"];
            info.score = (int)data["score"];

            if (data.Keys.Contains("icon")) info.icon = (string)data["icon"];

            info.powers.Clear();
            info.dobbles.Clear();

            if (data.Keys.Contains("dobbles"))
            {
                IList dobbles = data["dobbles"] as IList;

                if (dobbles != null)
                {
                    for (int i = 0; i < dobbles.Count; i++)
                    {
                        JsonData val = dobbles[i] as JsonData;

                        IDictionary dict = val as IDictionary;

                        // Every key in an element becomes its own entry, so an element holding two
                        // ids yields two entries. Each value must be an object with an int level.
                        foreach (DictionaryEntry pair in dict)
                        {
                            string key = (string)pair.Key;
                            JsonData levelData = pair.Value as JsonData;
                            DobbleInfo dI = new DobbleInfo(string.Empty, 1);
                            dI.id = key;
                            dI.level = (int)levelData["level"];

                            info.dobbles.Add(dI);
                        }
                    }
                }
            }

            if (data.Keys.Contains("powers"))
            {
                IList powers = data["powers"] as IList;

                if (powers != null)
                {
                    for (int i = 0; i < powers.Count; i++)
                    {
                        JsonData val = powers[i] as JsonData;

                        IDictionary dict = val as IDictionary;

                        foreach (DictionaryEntry pair in dict)
                        {
                            string key = (string)pair.Key;
                            JsonData levelData = pair.Value as JsonData;
                            PowerInfo pI = new PowerInfo(string.Empty, 1);
                            pI.id = key;
                            pI.level = (int)levelData["level"];

                            info.powers.Add(pI);
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Turns a reward object that maps item ids to amounts into an item list, skipping zero
        /// amounts. Example: {"x":0,"y":5} yields one item, y, with count 5. Values are parsed from
        /// their text form, so both numbers and numeric strings work; a null data gives an empty
        /// list.
        /// </summary>
        public static List<ItemInfo> ToAiPVPBattleReward(List<ItemInfo> container, JsonData data)
        {
            List<ItemInfo> infos = container;

            if (infos == null)
            {
                infos = new List<ItemInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;

            if (dict != null)
            {
                foreach (DictionaryEntry pair in dict)
                {
                    string key = (string)pair.Key;
                    int val = int.Parse(pair.Value.ToString());

                    ItemInfo subInfo = new ItemInfo();

                    if (val != 0)
                    {
                        subInfo.type = ItemTypeUtilty.GetType(key);
                        subInfo.id = key;
                        subInfo.count = val;
                        infos.Add(subInfo);
                    }
                }
            }

            return infos;
        }

        /// <summary>
        /// Reads an arena box timer; box_id, next_pick_time and next_star are all required.
        /// </summary>
        public static AiPVPArenaBoxStatusInfo ToAiPVPArenaBoxStatusInfo(AiPVPArenaBoxStatusInfo container, JsonData data)
        {
            AiPVPArenaBoxStatusInfo info = container;

            if (info == null)
            {
                info = new AiPVPArenaBoxStatusInfo();
            }

            info.boxId = (string)data["box_id"];
            info.nextPickTime = (long)data["next_pick_time"];

            info.nextNeedStar = (int)data["next_star"];

            return info;
        }

        /// <summary>
        /// Reads one AI PVP game record. time, modeId and themeId are required and symbolId is
        /// optional. battleType, when present, is a string naming a ChallengeType member, parsed
        /// into challengeType.
        /// </summary>
        public static AiPVPGameInfo ToAiPVPGameInfo(AiPVPGameInfo container, JsonData data)
        {
            AiPVPGameInfo info = container;

            if (info == null)
            {
                info = new AiPVPGameInfo();
            }

            info.time = (long)data["time"];
            info.modeId = (string)data["modeId"];
            info.themeId = (string)data["themeId"];

            if (data.Keys.Contains("symbolId"))
            {
                info.symbolId = (string)data["symbolId"];
            }

            if (data.Keys.Contains("battleType"))
            {
                // Enum.Parse also accepts a numeric string, and it throws ArgumentException for a
                // name that matches no member.
                info.challengeType = (ChallengeType)(int)Enum.Parse(typeof(ChallengeType), (string)data["battleType"]);
            }

            return info;
        }

        /// 活动系统数据解析 START //
        public static GoldRushEventStatusInfo ToGoldRushEventStatusInfo(GoldRushEventStatusInfo container, JsonData data)
        {
            // Fills a gold rush event status. id, currentRound and finished are optional; rounds,
            // when present, is an array parsed into fresh round records in array order, skipping
            // null elements. A passed container has its rounds cleared first.
            GoldRushEventStatusInfo info = container;

            if (info == null)
            {
                info = new GoldRushEventStatusInfo();
            }
            else
            {
                info.rounds.Clear();
            }

            if (data.Keys.Contains("id"))
            {
                info.id = (string)data["id"];
            }

            if (data.Keys.Contains("currentRound"))
            {
                info.currentRound = (int)data["currentRound"];
            }

            if (data.Keys.Contains("finished"))
            {
                info.finished = (bool)data["finished"];
            }

            if (data.Keys.Contains("rounds"))
            {
                IList roundData = data["rounds"] as IList;

                if (roundData != null)
                {
                    for (int i = 0; i < roundData.Count; ++i)
                    {
                        JsonData subRoundData = roundData[i] as JsonData;

                        if (subRoundData == null) continue;

                        info.rounds.Add(ToGoldRushEventRoundStatusInfo(null, subRoundData));
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Reads one round: round, finished, gotReward and tasks are required. Each task object is
        /// parsed into a new task record in order, skipping nulls. A passed container has its task
        /// list cleared first.
        /// </summary>
        public static GoldRushEventRoundStatusInfo ToGoldRushEventRoundStatusInfo(GoldRushEventRoundStatusInfo container, JsonData data)
        {
            GoldRushEventRoundStatusInfo info = container;

            if (info == null)
            {
                info = new GoldRushEventRoundStatusInfo();
            }
            else
            {
                info.tasks.Clear();
            }

            info.round = (int)data["round"];

            info.finished = (bool)data["finished"];
            info.gotReward = (bool)data["gotReward"];

            IList taskData = data["tasks"] as IList;

            if (taskData != null)
            {
                for (int i = 0; i < taskData.Count; ++i)
                {
                    JsonData subTaskData = taskData[i] as JsonData;

                    if (subTaskData == null) continue;

                    info.tasks.Add(ToGoldRushEventTaskStatusInfo(null, subTaskData));
                }
            }

            return info;
        }

        /// <summary>
        /// Reads one task; round, task, progress, finished and gotReward are all required.
        /// </summary>
        public static GoldRushEventTaskStatusInfo ToGoldRushEventTaskStatusInfo(GoldRushEventTaskStatusInfo container, JsonData data)
        {
            GoldRushEventTaskStatusInfo info = container;

            if (info == null)
            {
                info = new GoldRushEventTaskStatusInfo();
            }

            info.round = (int)data["round"];
            info.task = (int)data["task"];
            info.progress = (int)data["progress"];

            info.finished = (bool)data["finished"];
            info.gotReward = (bool)data["gotReward"];

            return info;
        }

        /// <summary>
        /// Maps event ids to event statuses, skipping null values. Add cannot hit an existing key
        /// here, because the dictionary was just cleared and the keys of one JSON object are
        /// distinct.
        /// </summary>
        public static Dictionary<string, GoldRushEventStatusInfo> ToGoldRushEventStatusInfoDictionary(Dictionary<string, GoldRushEventStatusInfo> container, JsonData data)
        {
            Dictionary<string, GoldRushEventStatusInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<string, GoldRushEventStatusInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;

            if (dict != null)
            {
                foreach (DictionaryEntry pair in dict)
                {
                    string key = (string)pair.Key;

                    JsonData val = pair.Value as JsonData;

                    if (val == null)
                    {
                        continue;
                    }

                    GoldRushEventStatusInfo subInfo = ToGoldRushEventStatusInfo(null, val);

                    infos.Add(key, subInfo);
                }
            }

            return infos;
        }
        /// END 活动系统数据解析 //

        /// 广告系统数据解析 START //
        public static Dictionary<string, AdvertisementConfigInfo> ToAdvertisementConfigInfoDictionary(Dictionary<string, AdvertisementConfigInfo> container, JsonData data)
        {
            // Maps ad placement ids to their config; data must be a JSON object. Each entry is
            // inserted before its fields are parsed, so a missing field throws with a partly
            // filled entry already in the dictionary.
            Dictionary<string, AdvertisementConfigInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<string, AdvertisementConfigInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;

            foreach (DictionaryEntry pair in dict)
            {
                string key = (string)pair.Key;

                JsonData val = pair.Value as JsonData;

                AdvertisementConfigInfo subInfo = new AdvertisementConfigInfo();
                subInfo.placementId = key;
                infos[key] = subInfo;
                ToAdvertisementConfigInfo(subInfo, val);
            }

            return infos;
        }

        /// <summary>
        /// Reads maxShowCount and minShowInterval as ints and refreshTime as a time string.
        /// TimeSpan.TryParse writes straight into the field: "04:00:00" gives four hours, and text
        /// that fails to parse sets the field to TimeSpan.Zero.
        /// </summary>
        public static AdvertisementConfigInfo ToAdvertisementConfigInfo(AdvertisementConfigInfo container, JsonData data)
        {
            AdvertisementConfigInfo info = container;

            if (info == null)
            {
                info = new AdvertisementConfigInfo();
            }

            info.maxShowCount = (int)data["maxShowCount"];
            info.minShowInterval = (int)data["minShowInterval"];

            string refreshTime = (string)data["refreshTime"];

            System.TimeSpan.TryParse(refreshTime, out info.refreshTime);

            return info;
        }

        /// <summary>
        /// Maps placement ids to show status, inserting each entry before parsing it, in the same
        /// order as the config reader.
        /// </summary>
        public static Dictionary<string, AdvertisementStatusInfo> ToAdvertisementStatusInfoDictionary(Dictionary<string, AdvertisementStatusInfo> container, JsonData data)
        {
            Dictionary<string, AdvertisementStatusInfo> infos = container;

            if (infos == null)
            {
                infos = new Dictionary<string, AdvertisementStatusInfo>();
            }
            else
            {
                infos.Clear();
            }

            IDictionary dict = data as IDictionary;

            foreach (DictionaryEntry pair in dict)
            {
                string key = (string)pair.Key;

                JsonData val = pair.Value as JsonData;

                AdvertisementStatusInfo subInfo = new AdvertisementStatusInfo();
                subInfo.placementId = key;
                infos[key] = subInfo;
                ToAdvertisementStatusInfo(subInfo, val);
            }

            return infos;
        }

        /// <summary>
        /// Reads lastShowTime as a long and currentShowCount as an int; both keys are required.
        /// </summary>
        public static AdvertisementStatusInfo ToAdvertisementStatusInfo(AdvertisementStatusInfo container, JsonData data)
        {
            AdvertisementStatusInfo info = container;

            if (info == null)
            {
                info = new AdvertisementStatusInfo();
            }

            info.lastShowTime = (long)data["lastShowTime"];
            info.currentShowCount = (int)data["currentShowCount"];

            return info;
        }

        /// <summary>
        /// Writes each placement's status under its placement id, in the shape
        /// ToAdvertisementStatusInfoDictionary reads.
        /// </summary>
        public static JsonData ToJsonData(Dictionary<string, AdvertisementStatusInfo> infos)
        {
            JsonData jd = new JsonData();

            foreach (var info in infos)
            {
                jd[info.Key] = ToJsonData(info.Value);
            }

            return jd;
        }

        /// <summary>
        /// Writes the two fields that ToAdvertisementStatusInfo reads.
        /// </summary>
        public static JsonData ToJsonData(AdvertisementStatusInfo info)
        {
            JsonData jd = new JsonData();

            jd["currentShowCount"] = (long)info.currentShowCount;
            jd["lastShowTime"] = (long)info.lastShowTime;

            return jd;
        }
        /// update common data start //
        public static JsonData ToJsonData(Dictionary<string, object> info)
        {
            // Wraps each value in its own JsonData. The JsonData constructor accepts bool, double,
            // int, long and string values and throws ArgumentException for other types, such as
            // float.
            JsonData jd = new JsonData();

            foreach (var v in info)
            {
                jd[v.Key] = new JsonData(v.Value);
            }

            return jd;
        }

        /// for rate review START //
        public static JsonData ToJsonData(Dictionary<string, RateStatusInfo> infos)
        {
            // Writes each rate status as an object holding its win counter and rated flag, the
            // keys ToRateStatusInfoDictionary reads.
            JsonData jd = new JsonData();

            foreach (var info in infos)
            {
                JsonData subJd = new JsonData();
                // The child object is attached before it is filled; JsonData holds it by
                // reference, so the fields set next still appear in the output.
                jd[info.Key] = subJd;
                subJd["ratePVPWinCounter"] = (long)info.Value.ratePVPWinCounter;
                subJd["hasRatedGame"] = info.Value.hasRatedGame;
            }

            return jd;
        }

        /// <summary>
        /// Maps keys to rate status records. Each value must hold ratePVPWinCounter as an int and
        /// hasRatedGame as a bool. A null data gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, RateStatusInfo> ToRateStatusInfoDictionary(Dictionary<string, RateStatusInfo> container, JsonData data)
        {
            Dictionary<string, RateStatusInfo> info = container;

            if (info == null)
            {
                info = new Dictionary<string, RateStatusInfo>();
            }
            else
            {
                info.Clear();
            }

            IDictionary dict = data as IDictionary;

            if (dict != null)
            {
                foreach (DictionaryEntry pair in dict)
                {
                    string key = (string)pair.Key;

                    JsonData val = pair.Value as JsonData;
                    RateStatusInfo subInfo = new RateStatusInfo();

                    subInfo.ratePVPWinCounter = (int)val["ratePVPWinCounter"];
                    subInfo.hasRatedGame = (bool)val["hasRatedGame"];

                    info[key] = subInfo;
                }
            }

            return info;
        }

        /// <summary>
        /// Maps version keys to server redirects: each JSON key is stored as the version, and the
        /// value's PlayFabID field as the server id. A null data gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, ServerRedirectInfo> ToServerRedirectInfoDictionary(Dictionary<string, ServerRedirectInfo> container, JsonData data)
        {
            Dictionary<string, ServerRedirectInfo> info = container;

            if (info == null)
            {
                info = new Dictionary<string, ServerRedirectInfo>();
            }
            else
            {
                info.Clear();
            }

            IDictionary dict = data as IDictionary;

            if (dict != null)
            {
                foreach (DictionaryEntry pair in dict)
                {
                    string key = (string)pair.Key;

                    JsonData val = pair.Value as JsonData;
                    ServerRedirectInfo subInfo = new ServerRedirectInfo();

                    subInfo.version = key;
                    subInfo.serverId = (string)val["PlayFabID"];

                    info[key] = subInfo;
                }
            }

            return info;
        }

        /// <summary>
        /// Reads notification state. LastNotificationTime is a required long, and NotificationCount
        /// is an object whose first entry has a "month_day" key and a count. Example: {"3_15": 2}
        /// gives month 3, day 15 and receivedCount 2. Only that first entry is read, so
        /// NotificationCount must hold at least one entry.
        /// </summary>
        public static NotificationStatusInfo ToNotificationStatusInfo(NotificationStatusInfo container, JsonData data)
        {
            NotificationStatusInfo info = container;

            if (info == null)
            {
                info = new NotificationStatusInfo();
            }

            info.lastTime = (long)data["LastNotificationTime"];

            JsonData pData = data["NotificationCount"];

            IDictionary pDict = pData as IDictionary;
            IDictionaryEnumerator pEnumor = pDict.GetEnumerator();

            // MoveNext places the enumerator on the first entry; Key and Value cannot be read
            // before it, and reading them after a failed MoveNext throws.
            pEnumor.MoveNext();

            string key = (string)pEnumor.Key;
            // The count is parsed from its text form, so it may be a number or a numeric string.
            int count = int.Parse(pEnumor.Value.ToString());

            var dates = key.Split('_');

            info.month = int.Parse(dates[0]);
            info.day = int.Parse(dates[1]);
            info.receivedCount = count;

            return info;
        }

        /// <summary>
        /// Reads daily mission status written by the DailyMissionsStatus writer. arenaID,
        /// finishTimeStamp, progress, rewardRecord and missionsStatus are required, and dayID is
        /// optional. The missions dictionary is replaced by a new one rather than cleared, so
        /// earlier references to the old dictionary keep the old entries.
        /// </summary>
        public static DailyMissionsStatus ToDailyMissionStatusInfo(DailyMissionsStatus container, JsonData data)
        {
            DailyMissionsStatus status = container;

            if (status == null)
            {
                status = new DailyMissionsStatus();
            }

            status.arenaID = (int)data["arenaID"];

            if (data.Keys.Contains("dayID")) status.dayID = (int)data["dayID"];

            status.endTimestamp = (long)data["finishTimeStamp"];
            status.progress = (int)data["progress"];
            status.rewardRecord = (int)data["rewardRecord"];

            JsonData mData = data["missionsStatus"];
            IDictionary mDict = mData as IDictionary;

            Dictionary<string, MissionStatus> missionStatuses = new Dictionary<string, MissionStatus>();

            if (mDict != null)
            {
                foreach (DictionaryEntry pair in mDict)
                {
                    string key = (string)pair.Key;

                    JsonData val = pair.Value as JsonData;

                    MissionStatus mStatus = new MissionStatus();

                    mStatus.isFinished = (bool)val["isFinished"];
                    mStatus.isGotReward = (bool)val["isGotReward"];
                    mStatus.progress = (int)val["progress"];
                    // The mission id comes from the key, because the per-mission object does not
                    // carry it.
                    mStatus.missionID = key;

                    missionStatuses[key] = mStatus;
                }
            }

            status.missions = missionStatuses;

            return status;
        }

        /// <summary>
        /// Appends a mail's attachments to the caller's lists without clearing them. SpecialItems
        /// is an optional object mapping item ids to int counts; each is added to items with a type
        /// derived from its id. Inventory is an optional array of PlayFab item instances with
        /// ItemInstanceId, ItemId and Count, each added to inventoryItems. Each list must be
        /// non-null when its section is present.
        /// </summary>
        public static void GetMailAttachments(JsonData mailData, List<ItemInfo> items, List<InventoryItem> inventoryItems)
        {
            if (mailData.Keys.Contains("SpecialItems"))
            {
                JsonData val = mailData["SpecialItems"];

                IDictionary dict = val as IDictionary;

                if (dict != null)
                {
                    foreach (DictionaryEntry pair in dict)
                    {
                        string key = (string)pair.Key;
                        int numb = (int)(pair.Value as JsonData);

                        ItemInfo item = new ItemInfo();
                        item.id = key;
                        item.count = numb;
                        item.type = ItemTypeUtilty.GetType(item.id);

                        items.Add(item);
                    }
                }
            }

            if (mailData.Keys.Contains("Inventory"))
            {
                JsonData invtData = mailData["Inventory"];
                IList values = invtData as IList;

                if (values != null)
                {
                    for (int i = 0; i < values.Count; i++)
                    {
                        JsonData dataVal = values[i] as JsonData;

                        string uid = (string)dataVal["ItemInstanceId"];
                        string id = (string)dataVal["ItemId"];
                        int count = (int)dataVal["Count"];

                        InventoryItem item = new InventoryItem();
                        item.uid = uid;
                        item.id = id;
                        item.count = count;

                        inventoryItems.Add(item);
                    }
                }
            }
        }

    }
}
