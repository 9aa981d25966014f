/*
 * Collects analytics header values and returns them as one string-keyed dictionary per call.
 * HeaderProperties owns four headers: GeneralHeader for device and session facts, StateHeader for
 * the player's current snapshot, StaticHeader for lifetime ("ltd") counters, and EvolvingHeader
 * for counters since the last report. UpdateEvent raises the session and lifetime counters as game
 * events arrive, and writes each lifetime total back into the profile's trackLtdHeaderDic.
 * UpdatedState refreshes every header, flattens them through ToDict and clears the session
 * counters. TrackCollectionInfo is a separate holder of per-match player and AI statistics.
 */
using Dobble.Net;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Process-wide holder of the key strings shared by the profile's lifetime dictionary and the
/// analytics output, plus a set of header instances.
/// </summary>
public class TrackManager
{
    private TrackManager()
    {
    }

    /// <summary>
    /// Created eagerly when the type initializes; the private constructor means this is the only
    /// instance.
    /// </summary>
    private static readonly TrackManager _instance = new TrackManager();
    public static TrackManager instance => _instance;
    /// <summary>
    /// Each constant is used both as the key in UserProfile.current.gameInfo.trackLtdHeaderDic and
    /// as the key in the dictionary built by ToDict, so renaming one changes both the stored
    /// profile data and the reported field.
    /// </summary>
    public const string AT_COUNT_LTD             = "stat_attack_count_ltd";
    public const string AT_LOSE_LTD              = "stat_attack_lost_count_ltd";
    public const string AT_LOSE_THOPHIES_LTD     = "stat_attack_trophies_lost_count_ltd";
    public const string AT_WON_LTD               = "stat_attack_won_count_ltd";
    public const string AT_WON_THOPHIES_LTD      = "stat_attack_trophies_won_count_ltd";
    public const string DEF_COUNT_LTD            = "stat_defense_count_ltd";
    public const string DEF_LOSE_LTD             = "stat_defense_lost_count_ltd";
    public const string DEF_LOSE_TROPHIES_LTD    = "stat_defense_trophies_lost_count_ltd";
    public const string DEF_WON_LTD              = "stat_defense_won_count_ltd";
    public const string DEF_WON_TROPHIES_LTD     = "stat_defense_trophies_won_count_ltd";
    public const string BEST_ARENA_LTD           = "stat_arena_best_ltd";
    public const string BEST_SCORE_IN_DUEL_LTD   = "stat_best_score_duel_ltd";
    public const string REVENTGE_COUNT           = "stat_revenge_count_ltd";
    public const string GOLD_SPENT_LTD           = "stat_gold_spent_ltd";
    public const string GEM_SPENT_LTD            = "stat_gem_spent_ltd";
    public const string ENERGY_SPENT_LTD         = "stat_energy_spent_ltd";
    public const string THREESTAR_COUNT_LTD      = "threeStarCountLtd";
    /// <summary>
    /// These header objects are separate from the ones owned by HeaderProperties.
    /// </summary>
    public StateHeader header_preState = new StateHeader();
    public StateHeader generalHeader   = new StateHeader();
    public StaticHeader staticHeader   = new StaticHeader();
    public EvolvingHeader evolvingHeader = new EvolvingHeader();
}

/// <summary>
/// Owns the live header objects; callers feed events into UpdateEvent and read reports through
/// UpdatedState or ToDict.
/// </summary>
public class HeaderProperties
    {
        public GeneralHeader generalHeader;
        public StateHeader  stateHeader;
        public StaticHeader staticHeader;
        public EvolvingHeader evolvingHeader;
        /// <summary>
        /// Holds only the trophy count captured at the previous ToDict, which is the baseline
        /// EvolvingHeader.UpdateState compares against.
        /// </summary>
        private StateHeader preStateHeader;
        /// <summary>
        /// Once set by UpdateEvent these flags are never cleared in this class, so after the first
        /// matching event the related fields are reported with real values for the object's
        /// lifetime instead of "null".
        /// </summary>
        private bool hasUpdateDefense = false;
        private bool hasUpdateArenaRank  = false;
        private bool hasUpdateDSRank     = false;
        private bool hasUpdateDSType     = false;
        
        public HeaderProperties() {
            preStateHeader = new StateHeader();
            generalHeader  = new GeneralHeader();
            stateHeader    = new StateHeader();
            staticHeader   = new StaticHeader();
            evolvingHeader = new EvolvingHeader();
        }
        
        /// <summary>
        /// The order matters: the state headers must refresh before evolvingHeader compares old and
        /// new trophy counts, and ToDict must read the session counters before Reset clears them.
        /// </summary>
        public Dictionary<string, object> UpdatedState() {
            generalHeader.UpdateState();
            stateHeader.UpdateState();
            staticHeader.UpdateState();
            // Compares against the baseline saved by the previous ToDict. For example, a stored
            // 120 and a current 135 set the changed flag to true; ToDict then stores 135, so the
            // next call with no trophy change gives false.
            evolvingHeader.UpdateState(preStateHeader, stateHeader);
            Dictionary<string, object> dict = ToDict();
            evolvingHeader.Reset();
            return dict;
        }

        /// <summary>
        /// Each counter event adds value to the session counter and to the lifetime counter. It
        /// then copies the lifetime total into the profile dictionary. Lifetime counters start from
        /// whatever StaticHeader holds, which matches the profile only after
        /// StaticHeader.UpdateState has loaded it. With value left at 1, each call counts one
        /// occurrence; a larger value adds amounts such as trophies or currency spent.
        /// </summary>
        public void UpdateEvent(ETrackEvent trackEvent, int value = 1) {
            switch (trackEvent)
            {
                case ETrackEvent.ArenaChange:
                    // The arena is recomputed from the profile's duel points, so the profile must
                    // already hold the new trophy total when this event is sent.
                    int arenaId = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
                    // evolving
                    if(arenaId > MonoSingleton<AnalyticsLogger>.instance.lastArenaId)
                        evolvingHeader.changeArena = "next";
                    else if (arenaId < MonoSingleton<AnalyticsLogger>.instance.lastArenaId)
                        evolvingHeader.changeArena = "previous";
                    else
                        evolvingHeader.changeArena = "unchanged";
                    // Storing the new arena makes the next ArenaChange compare against it. For
                    // example, last 3 and now 4 gives "next"; a later call still at 4 gives
                    // "unchanged".
                    MonoSingleton<AnalyticsLogger>.instance.lastArenaId = arenaId;
                    
                    // static
                    if(arenaId > staticHeader.bestArenaLtd) {
                        // The best arena only ever rises; dropping back to a lower arena leaves
                        // both the header and the stored profile value as they were.
                        staticHeader.bestArenaLtd = arenaId;
                        UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.BEST_ARENA_LTD] = arenaId;
                    }
                    break;
                
                // Only this case sets hasUpdateDefense, so the per-session defense fields stay
                // "null" in ToDict until at least one Defense event has arrived, even if
                // DefenseWon or DefenseLose events were sent.
                case ETrackEvent.Defense:
                    hasUpdateDefense = true;
                    // evolving
                    evolvingHeader.defenseCount += value;
                    // static
                    staticHeader.defenseCountLtd += value;
                    // Writing the total back to the profile lets StaticHeader.UpdateState restore
                    // it in a later session.
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.DEF_COUNT_LTD] = staticHeader.defenseCountLtd;
                    break;
                case ETrackEvent.DefenseWon:
                    // evolving
                    evolvingHeader.defenseWon += value;
                    // static
                    staticHeader.defenseWonLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.DEF_WON_LTD] = staticHeader.defenseWonLtd;
                    break;
                
                case ETrackEvent.DefenseLose:
                    // evolving
                    evolvingHeader.defenseLose += value;
                    // static
                    staticHeader.defenseLoseLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.DEF_LOSE_LTD] = staticHeader.defenseLoseLtd;
                    break;
                
                case ETrackEvent.DefenseTrophiesWon:
                    // evolving
                    evolvingHeader.defenseWonTrophies += value;
                    // static
                    staticHeader.defenseWonTrophiesLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.DEF_WON_TROPHIES_LTD] = staticHeader.defenseWonTrophiesLtd;
                    break;
                
                case ETrackEvent.DefenseTrophiesLose:
                    // evolving
                    evolvingHeader.defenseLoseTrophies += value;
                    // static
                    staticHeader.defenseLoseTrophiesLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.DEF_LOSE_TROPHIES_LTD] = staticHeader.defenseLoseTrophiesLtd;
                    break;

                case ETrackEvent.Attack:
                    // evolving
                    evolvingHeader.attactCount += value;
                    // static
                    staticHeader.attackCountLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.AT_COUNT_LTD] = staticHeader.attackCountLtd;
                    break;
                
                case ETrackEvent.AttackWon:
                    // evolving
                    evolvingHeader.attackWonCount += value;
                    // static
                    staticHeader.attackWonCountLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.AT_WON_LTD] = staticHeader.attackWonCountLtd;
                    break;
                
                case ETrackEvent.AttackLose:
                    // evolving
                    evolvingHeader.attackLoseCount += value;
                    // static
                    staticHeader.attackLoseCountLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.AT_LOSE_LTD] = staticHeader.attackLoseCountLtd;
                    break;
                
                case ETrackEvent.AttackTrophiesWon:
                    // evolving
                    evolvingHeader.attackWonTrophies += value;
                    // static
                    staticHeader.attackWonTrophiesLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.AT_WON_THOPHIES_LTD] = staticHeader.attackWonTrophiesLtd;
                    break;
                
                case ETrackEvent.AttackTrophiesLose:
                    // evolving
                    evolvingHeader.attackLoseTrophies += value;
                    // static
                    staticHeader.attackLoseTrophiesLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.AT_LOSE_THOPHIES_LTD] = staticHeader.attackLoseTrophiesLtd;
                    break;
                
                // Revenge has only a lifetime counter, with no session counterpart.
                case ETrackEvent.Revenge:
                    staticHeader.revengeCountLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.REVENTGE_COUNT] = staticHeader.revengeCountLtd;
                    
                    break;
                
                case ETrackEvent.ArenaScoreChange:
                    // Keeps the maximum seen. For example, with a stored best of 40, a score of 35
                    // is ignored and 52 replaces it in both the header and the profile.
                    if(value > staticHeader.bestScoreInDuel) {
                        staticHeader.bestScoreInDuel = value;
                        UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.BEST_SCORE_IN_DUEL_LTD] = value;
                    }
                    break;
                
                case ETrackEvent.TrophyChange:
                    // Changes only the profile's bestDuelPoint and touches no header, so it
                    // affects no field of ToDict directly.
                    if(value > UserProfile.current.gameInfo.bestDuelPoint) {
                        UserProfile.current.gameInfo.bestDuelPoint = value;
                    }
                    break;

                // Rank cases copy the current value from their source into stateHeader and set a
                // flag so ToDict reports the value instead of "null".
                case ETrackEvent.UpdateArenaRank:
                    stateHeader.curRankInArena = RankManager.instance.arenaUserLadderInfo.rank;
                    hasUpdateArenaRank = true;
                    break;

                case ETrackEvent.UpdateDailySolo:
                    // Stores only the time slot; ToDict later resolves it to a localized event
                    // name.
                    stateHeader.curDailySoloTimeSlot = DailySoloEventController.instance.dailySoloTimeSlot;
                    hasUpdateDSType = true;
                    break;
                
                case ETrackEvent.UpdateDailySoloRank:
                    stateHeader.curRankInDailySolo = RankManager.instance.dailySoloUserLadderInfo.rank;
                    hasUpdateDSRank = true;
                    break;
                
                // The three spending cases add value to their lifetime total with no session
                // counter; value is the amount spent, not an occurrence.
                case ETrackEvent.AddGoldSpent:
                    staticHeader.goldSpentLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.GOLD_SPENT_LTD] = staticHeader.goldSpentLtd;
                    break;
                
                case ETrackEvent.AddGemSpent:
                    staticHeader.gemSpentLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.GEM_SPENT_LTD] = staticHeader.gemSpentLtd;
                    break;
                
                case ETrackEvent.AddEnergySpent:
                    staticHeader.energySpentLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.ENERGY_SPENT_LTD] = staticHeader.energySpentLtd;
                    break;
                
                case ETrackEvent.WinWithThreeStar:
                    staticHeader.threeStarCountLtd += value;
                    UserProfile.current.gameInfo.trackLtdHeaderDic[TrackManager.THREESTAR_COUNT_LTD] = staticHeader.threeStarCountLtd;
                    break;

                // Events with no case here change nothing.
                default:
                    return;
            }
        }

        /// <summary>
        /// Also clears the session counters before returning, so calling it twice in a row reports
        /// zero session counts the second time.
        /// </summary>
        public Dictionary<string, object> ToDict() {
            // Saves the current trophy count as the baseline for the next
            // EvolvingHeader.UpdateState comparison.
            preStateHeader.tropheeCount = stateHeader.tropheeCount;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["user_id"]                      = generalHeader.user_id;
            dict["user_id_first_party"]          = generalHeader.user_id_first_party;
            dict["playfab_id"]                   = generalHeader.playfab_id;
            dict["screen_resolution"]            = generalHeader.screen_resolution;
            dict["timezone_client"]              = generalHeader.timezone_client;
            dict["device_type"]                  = generalHeader.device_type;
            dict["time_session"]                 = generalHeader.time_session;
            dict["time_session_gameplay"]        = evolvingHeader.time_session_gameplay;
            dict["connexion_type"]               = generalHeader.connexion_type;
            dict["plugin_version"]               = generalHeader.plugin_version;
            dict["first_party"]                  = generalHeader.first_party;
            dict["environment"]                  = generalHeader.environment;
            dict["is_trial"]      = generalHeader.is_trial;
            dict["invited_by"]      = generalHeader.invited_by;
            dict["push_notifications_enabled"]      = generalHeader.push_notifications_enabled;
            dict["tutorial_completion"]      = generalHeader.tutorial_completion;
            dict["stat_trophee_count"]           = stateHeader.tropheeCount;
            // Arena numbers are sent as labels, so arena 5 is reported as "ARENA 5".
            dict["stat_arena"]                   = "ARENA " + stateHeader.arena;
            dict[TrackManager.BEST_ARENA_LTD]    = "ARENA " + staticHeader.bestArenaLtd;
            dict["stat_changed_arena"]           = evolvingHeader.changeArena;
            dict[TrackManager.DEF_WON_LTD]       = staticHeader.defenseWonLtd;
            dict[TrackManager.DEF_LOSE_LTD]      = staticHeader.defenseLoseLtd;
            dict[TrackManager.DEF_WON_TROPHIES_LTD]   = staticHeader.defenseWonTrophiesLtd;
            dict[TrackManager.DEF_LOSE_TROPHIES_LTD]  = staticHeader.defenseLoseTrophiesLtd;
            dict[TrackManager.DEF_COUNT_LTD]     = staticHeader.defenseCountLtd;
            // Missing values are sent as the literal string "null", not a null reference, so every
            // listed key is always present with a value.
            if(hasUpdateDefense)
            {
                dict["stat_defense_count"]              = evolvingHeader.defenseCount;
                dict["stat_defense_won_count"]          = evolvingHeader.defenseWon;
                dict["stat_defense_lost_count"]         = evolvingHeader.defenseLose;
                dict["stat_defense_trophies_won_count"] = evolvingHeader.defenseWonTrophies;
                dict["stat_defense_trophies_lost_count"] = evolvingHeader.defenseLoseTrophies;
            }
            else
            {
                dict["stat_defense_count"]              = "null";
                dict["stat_defense_won_count"]          = "null";
                dict["stat_defense_lost_count"]         = "null";
                dict["stat_defense_trophies_won_count"] = "null";
                dict["stat_defense_trophies_lost_count"] = "null";
            }
            dict["stat_attack_count"]            = evolvingHeader.attactCount;
            dict[TrackManager.AT_COUNT_LTD]      = staticHeader.attackCountLtd;
            dict["stat_attack_won_count"]        = evolvingHeader.attackWonCount;
            dict[TrackManager.AT_WON_LTD]        = staticHeader.attackWonCountLtd;
            dict["stat_attack_lost_count"]       = evolvingHeader.attackLoseCount;
            dict[TrackManager.AT_LOSE_LTD]       = staticHeader.attackLoseCountLtd;
            dict["stat_attack_trophies_won_count"] = evolvingHeader.attackWonTrophies;
            dict[TrackManager.AT_WON_THOPHIES_LTD] = staticHeader.attackWonTrophiesLtd;
            dict["stat_attack_trophies_lost_count"] = evolvingHeader.attackLoseTrophies;
            dict[TrackManager.AT_LOSE_THOPHIES_LTD] = staticHeader.attackLoseTrophiesLtd;
            // This flag is recomputed in UpdatedState; when ToDict is called on its own after a
            // Reset, it reports true.
            dict["stat_changed_trophy_count"]    = evolvingHeader.isThophyCountChanged;
            dict[TrackManager.REVENTGE_COUNT]    = staticHeader.revengeCountLtd;
            // A best score of 0 or less counts as unknown. StaticHeader starts at -1, and
            // reloading from a dictionary that lacks the key gives 0; both cases are reported as
            // "null".
            if(staticHeader.bestScoreInDuel > 0) {
                dict[TrackManager.BEST_SCORE_IN_DUEL_LTD]  = staticHeader.bestScoreInDuel;
            } else {
                dict[TrackManager.BEST_SCORE_IN_DUEL_LTD]  = "null";
            }
            dict[TrackManager.GOLD_SPENT_LTD] = staticHeader.goldSpentLtd;
            dict[TrackManager.GEM_SPENT_LTD] = staticHeader.gemSpentLtd;
            dict[TrackManager.ENERGY_SPENT_LTD] = staticHeader.energySpentLtd;
            // Ranks are the values captured at the last rank event, not read fresh here.
            if(hasUpdateArenaRank)
                dict["stat_leaderboard_arena_rank"] = stateHeader.curRankInArena;
            else
                dict["stat_leaderboard_arena_rank"] = "null";

            if(hasUpdateDSRank)
                dict["stat_current_event_dailysolo_rank"] = stateHeader.curRankInDailySolo;
            else
                dict["stat_current_event_dailysolo_rank"] = "null";
            
            // If the flag is set but no mission matches the stored time slot, the key is left out
            // of the dictionary altogether instead of being set to "null".
            if(hasUpdateDSType) {
                DailySoloTemplateInfo ds = null;
                
                // The mission's displayName is a localization key, so the reported type is the
                // text for the active language.
                if(EventDataManager.instance.TryGetDailySoloMission(stateHeader.curDailySoloTimeSlot, out ds)) {
                    string dsName = LocalizationManager.Get(ds.displayName);
                    dict["stat_current_event_dailysolo_type"] = dsName;
                }
            }
            else
                dict["stat_current_event_dailysolo_type"] = "null";
            
            // These snapshot values come from the latest StateHeader.UpdateState; they stay 0 if
            // that has not run or was skipped.
            dict["stat_gold_count"]              = stateHeader.goldCount;
            dict["stat_gem_count"]               = stateHeader.gemCount;
            dict["stat_energy_count"]            = stateHeader.energyCount;
            dict["stat_player_level"]            = stateHeader.playerLevel;
            dict["stat_xp_count"]                = stateHeader.xpCount;
            dict["stat_star_arena_count"]        = stateHeader.arenaStarCount;
            dict["stat_unlocked_dobbles_count"]  = stateHeader.unLockDobbleCount;
            dict["stat_available_dobbles_count"] = stateHeader.availableDobbleCount;
            dict["stat_unlocked_powers_count"]   = stateHeader.unlockPowerCount;
            dict["stat_available_powers_count"]  = stateHeader.availablePowerCount;
            dict["stats_progression_challenges_classic"]     = stateHeader.maxLevelChallengeClassic;
            dict["stats_progression_challenges_speed"]       = stateHeader.maxLevelChallengeSpeed;
            dict["stats_progression_challenges_combomaster"] = stateHeader.maxLevelChallengeCombo;
            dict["is_tuto_complete"]             = stateHeader.isTutorialComplete;
            // The session counters and changeArena start again from zero and "unchanged" after
            // every report.
            evolvingHeader.Reset();
            return dict;
        }
        
    }

    /// <summary>
    /// Device and session description; most fields start as placeholders that UpdateState
    /// overwrites.
    /// </summary>
    public class GeneralHeader
    {
        public string user_id               = "not_applicable";
        public string user_id_first_party   = "not_applicable";
        public string playfab_id            = "not_applicable";
        /// <summary>
        /// Only whole hours of the UTC offset are used, so +5:30 gives 300 and -3:30 gives -180.
        /// </summary>
        public int timezone_client          = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours * 60;
        public string app                   = "Nordadex Digital Spot it!";
        public bool push_notifications_enabled = false;
        public string tutorial_completion   = "not_started";
        public bool is_trial                = false;
        public string first_party           = "google_play";
        public string environment           = string.Empty;
        public string time_session          = "0";
        public string connexion_type        = "no_connection";
        public string plugin_version        = string.Empty;
        public string device_type           = string.Empty;
        /// <summary>
        /// Built once at construction in the form width*height, for example "1920*1080";
        /// UpdateState does not refresh it.
        /// </summary>
        public string screen_resolution     = Screen.width + "*" + Screen.height;
        public string invited_by            = string.Empty;
        
        /// <summary>
        /// Refreshes the values that can change while running; identity fields such as user_id are
        /// left for other code to set.
        /// </summary>
        public void UpdateState() {
            timezone_client  = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours * 60;
            environment      = NetAPI.gameApiClient.serverId;
            connexion_type   = GetConnexionType();
            // Seconds since the app started, as text with three decimals, for example "84.512".
            time_session     = Time.realtimeSinceStartup.ToString("f3");
            plugin_version   = Application.unityVersion;
            device_type      = SystemInfo.deviceType.ToString().ToLower();
        }

        /// <summary>
        /// Maps Unity's reachability to report labels; any value that is not listed falls back to
        /// "no_connection".
        /// </summary>
        public string GetConnexionType() {
            switch (Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    return "no_connection";
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "3G/4G";
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "wifi";
                default:
                    return "no_connection";
            }
        }
    }

    /// <summary>
    /// Snapshot of the player's current progress and resources, rebuilt from the profile on each
    /// UpdateState; rank and daily-solo fields are set by UpdateEvent instead.
    /// </summary>
    public class StateHeader
    {
        public int tropheeCount;
        public int arena;
        public int curRankInArena;
        public int curRankInDailySolo;
        public int curDailySoloTimeSlot;
        public int curPlayerCountIntLeaderboard;
        public int goldCount;
        public int gemCount;
        public int energyCount;
        public int playerLevel;
        public int xpCount;
        public int arenaStarCount;
        public int unLockDobbleCount;
        public int availableDobbleCount;
        public int unlockPowerCount;
        public int availablePowerCount;
        public int maxLevelChallengeClassic;
        public int maxLevelChallengeSpeed;
        public int maxLevelChallengeCombo;
        public bool isTutorialComplete;
        
        public void UpdateState() {
            // Until the data manager exists, the whole refresh is skipped and earlier values,
            // initially 0, remain.
            if (DobbleDataManager.HasCreatedInstance)
            {
                tropheeCount = UserProfile.current.gameInfo.duelpoint;
                arena = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
                goldCount = UserProfile.current.gameInfo.gold;
                gemCount = UserProfile.current.gameInfo.gem;
                energyCount = UserProfile.current.gameInfo.energy;
                playerLevel = UserProfile.current.gameInfo.level;
                xpCount = UserProfile.current.gameInfo.experience;
                arenaStarCount = TournamentController.GetTotalStarEarn();
                unLockDobbleCount = UserProfile.current.gameInfo.dobbleInfos.Count;
                availableDobbleCount = DobbleDataManager.instance.dobbleCharacterDictionary.Count;
                unlockPowerCount = UserProfile.current.gameInfo.powerInfos.Count;
                availablePowerCount = DobbleDataManager.instance.dobblePowerDictionaryForCollection.Count;
                
                // Chapters 1, 2 and 3 map to the classic, speed and combo challenge levels. Locked
                // entries are skipped. If several unlocked entries share a chapter, the one
                // enumerated last sets the value, and a chapter with no unlocked entry keeps its
                // previous level.
                foreach (KeyValuePair<int,PVEProgressInfo> pveProgressInfo in UserProfile.current.gameInfo.pveProgressInfos)
                {
                    if (pveProgressInfo.Value.chapter == 1 )
                    {
                        if (!pveProgressInfo.Value.locked)
                            maxLevelChallengeClassic = pveProgressInfo.Value.level;
                    }
                    
                    if (pveProgressInfo.Value.chapter == 2 )
                    {
                        if (!pveProgressInfo.Value.locked)
                            maxLevelChallengeSpeed = pveProgressInfo.Value.level;
                    }
                    
                    if (pveProgressInfo.Value.chapter == 3 )
                    {
                        if (!pveProgressInfo.Value.locked)
                            maxLevelChallengeCombo = pveProgressInfo.Value.level;
                    }
                }
                isTutorialComplete = TutorialProgressRecorder.AllTutorialsCompleted();
            }
        }
    }

    /// <summary>
    /// Lifetime counters, mirrored in the profile's trackLtdHeaderDic so they survive between
    /// sessions.
    /// </summary>
    public class StaticHeader
    {
        public int defenseCountLtd;
        public int defenseWonLtd;
        public int defenseLoseLtd;
        public int defenseWonTrophiesLtd;
        public int defenseLoseTrophiesLtd;

        public int attackCountLtd;
        public int attackWonCountLtd;
        public int attackLoseCountLtd;
        public int attackWonTrophiesLtd;
        public int attackLoseTrophiesLtd;

        public int revengeCountLtd;
        /// <summary>
        /// Starting values used until the profile dictionary is loaded: arena 1, and -1 for the
        /// duel score, which ToDict reports as "null".
        /// </summary>
        public int bestArenaLtd = 1;
        public int bestScoreInDuel = -1;

        public int goldSpentLtd;
        public int gemSpentLtd;
        public int energySpentLtd;
        
        public int threeStarCountLtd;

        /// <summary>
        /// Reloads every lifetime counter from the profile dictionary, replacing any counts
        /// accumulated in memory.
        /// </summary>
        public void UpdateState() {
            // A missing or empty dictionary skips the reload, so the in-memory values stay as they
            // are.
            if(DobbleDataManager.HasCreatedInstance && UserProfile.current.gameInfo.trackLtdHeaderDic != null && UserProfile.current.gameInfo.trackLtdHeaderDic.Count > 0) {
                Dictionary<string, int> ltdDic = UserProfile.current.gameInfo.trackLtdHeaderDic;
                
                // If no best arena was ever stored, the arena for the current duel points is used
                // instead.
                if(!ltdDic.TryGetValue(TrackManager.BEST_ARENA_LTD, out bestArenaLtd)) {
                    bestArenaLtd = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
                }
                // TryGetValue sets its out argument to 0 when the key is absent, so a counter that
                // was never stored is reset to 0 here, not left unchanged.
                ltdDic.TryGetValue(TrackManager.DEF_COUNT_LTD, out defenseCountLtd);
                ltdDic.TryGetValue(TrackManager.DEF_WON_LTD, out defenseWonLtd);
                ltdDic.TryGetValue(TrackManager.DEF_LOSE_LTD, out defenseLoseLtd);
                ltdDic.TryGetValue(TrackManager.DEF_WON_TROPHIES_LTD, out defenseWonTrophiesLtd);
                ltdDic.TryGetValue(TrackManager.DEF_LOSE_TROPHIES_LTD, out defenseLoseTrophiesLtd);
                ltdDic.TryGetValue(TrackManager.AT_COUNT_LTD, out attackCountLtd);
                ltdDic.TryGetValue(TrackManager.AT_WON_LTD, out attackWonCountLtd);
                ltdDic.TryGetValue(TrackManager.AT_LOSE_LTD, out attackLoseCountLtd);
                ltdDic.TryGetValue(TrackManager.AT_WON_THOPHIES_LTD, out attackWonTrophiesLtd);
                ltdDic.TryGetValue(TrackManager.AT_LOSE_THOPHIES_LTD, out attackLoseTrophiesLtd);
                ltdDic.TryGetValue(TrackManager.REVENTGE_COUNT, out revengeCountLtd);
                ltdDic.TryGetValue(TrackManager.BEST_SCORE_IN_DUEL_LTD, out bestScoreInDuel);
                ltdDic.TryGetValue(TrackManager.GOLD_SPENT_LTD, out goldSpentLtd);
                ltdDic.TryGetValue(TrackManager.GEM_SPENT_LTD, out gemSpentLtd);
                ltdDic.TryGetValue(TrackManager.ENERGY_SPENT_LTD, out energySpentLtd);
                ltdDic.TryGetValue(TrackManager.THREESTAR_COUNT_LTD, out threeStarCountLtd);
            }
        }
    }

    /// <summary>
    /// Counters for the period since the last report; Reset clears them after every ToDict.
    /// </summary>
    public class EvolvingHeader
    {
        public int defenseCount;
        public int defenseWon;
        public int defenseLose;
        public int defenseWonTrophies;
        public int defenseLoseTrophies;

        public int attactCount;
        public int attackWonCount;
        public int attackLoseCount;
        public int attackWonTrophies;
        public int attackLoseTrophies;

        /// <summary>
        /// Holds "next", "previous" or "unchanged", as set by the ArenaChange event.
        /// </summary>
        public string changeArena = "unchanged";
        public bool isThophyCountChanged;
        public int time_session_gameplay;

        
        /// <summary>
        /// True when the trophy count differs from the baseline ToDict saved last time.
        /// </summary>
        public void UpdateState(StateHeader pre, StateHeader cur) {
            isThophyCountChanged = cur.tropheeCount != pre.tropheeCount;
        }
        
        /// <summary>
        /// Clears the session counters; time_session_gameplay is not touched.
        /// </summary>
        public void Reset() {
            changeArena = "unchanged";
            defenseCount = 0;
            defenseWon = 0;
            defenseLose = 0;
            defenseWonTrophies = 0;
            defenseLoseTrophies = 0;
            attactCount = 0;
            attackWonCount = 0;
            attackLoseCount = 0;
            attackWonTrophies = 0;
            attackLoseTrophies = 0;
            // Leaves the flag true after a reset, so a report built without the UpdatedState
            // comparison shows a change.
            isThophyCountChanged = true;
        }
     
    }

/// <summary>
/// Per-match statistics for the player and the AI opponent; the combo counters are numbered 02 to
/// 16.
/// </summary>
public class TrackCollectionInfo
{
    public float playerDobbleAIPara = 0;
    public float playerComboChoiceRate = 0;
    public int playerComebackScore = 0;
    public int playerComebackDobbleActivationCount = 0;
    public int playerDobbleActivationCount = 0;
    public int playerTricksGhostsCollected = 0;
    public int playerTricksTriggered = 0;
    public float playerAvgTimeToCollectGhost = 0;
    public float playerGameplayTime = 0;
    public int playerScore = 0;
    public int playerSymbolsMatched = 0;
    public int playerCombosTotalCount = 0;
    public int playerCombosCount_02 = 0;
    public int playerCombosCount_03 = 0;
    public int playerCombosCount_04 = 0;
    public int playerCombosCount_05 = 0;
    public int playerCombosCount_06 = 0;
    public int playerCombosCount_07 = 0;
    public int playerCombosCount_08 = 0;
    public int playerCombosCount_09 = 0;
    public int playerCombosCount_10 = 0;
    public int playerCombosCount_11 = 0;
    public int playerCombosCount_12 = 0;
    public int playerCombosCount_13 = 0;
    public int playerCombosCount_14 = 0;
    public int playerCombosCount_15 = 0;
    public int playerCombosCount_16 = 0;

    public int aiComebackScore = 0;
    public int aiComebackDobbleActivationCount = 0;
    public int aiDobbleActivationCount = 0;
    public string aiDobbleID = string.Empty;
    public Tuple<string, int> aiDobble = new Tuple<string, int>();
    public int aiTricksGhostsCollected = 0;
    public int aiTricksTriggered = 0;
    public float aiAvgTimeToCollectGhost = 0;
    public float aiGameplayTime = 0;
    public int aiScore = 0;
    public int aiSymbolsMatched = 0;
    public int aiCombosTotalCount = 0;
    public int aiCombosCount_02 = 0;
    public int aiCombosCount_03 = 0;
    public int aiCombosCount_04 = 0;
    public int aiCombosCount_05 = 0;
    public int aiCombosCount_06 = 0;
    public int aiCombosCount_07 = 0;
    public int aiCombosCount_08 = 0;
    public int aiCombosCount_09 = 0;
    public int aiCombosCount_10 = 0;
    public int aiCombosCount_11 = 0;
    public int aiCombosCount_12 = 0;
    public int aiCombosCount_13 = 0;
    public int aiCombosCount_14 = 0;
    public int aiCombosCount_15 = 0;
    public int aiCombosCount_16 = 0;

    public string aiPlayfabID;
    public float comeback_duration = 10.0f;
    public float timeBonusDuration;
    public bool isInTimeBonus;
    public List<Tuple<string, int>> Power = new List<Tuple<string, int>>();

    public int playerDobbleStars;
    public float playerDobbleAttack;
    public int aiDobbleStars;
    public float aiDobbleAttack;

    /// <summary>
    /// Before this call, playerAvgTimeToCollectGhost must hold the total collection time; the call
    /// turns it into a mean. For example, 6.0 seconds over 3 ghosts gives 2.0. Calling it again
    /// divides again, so call it once per match.
    /// </summary>
    public void CalculatePlayerAvgTimeToCollectGhost()
    {
        // With no ghosts collected, the average is set to 0 instead of dividing by zero.
        if (playerTricksGhostsCollected > 0)
            playerAvgTimeToCollectGhost = playerAvgTimeToCollectGhost / playerTricksGhostsCollected;
        else
            playerAvgTimeToCollectGhost = 0;

        
    }

    /// <summary>
    /// The same total-to-mean conversion for the AI: it must hold the summed time before the call
    /// and is divided once by aiTricksGhostsCollected, or set to 0 when that count is 0.
    /// </summary>
    public void CalculateAiAvgTimeToCollectGhost()
    {
        if (aiTricksGhostsCollected > 0)
            aiAvgTimeToCollectGhost = aiAvgTimeToCollectGhost / aiTricksGhostsCollected;
        else
            aiAvgTimeToCollectGhost = 0;
        
    }
}
