/*
 * Runs the client side of arena PVP. It picks battle modes and themes, finds an opponent through
 * PVPProxyManager coroutines, runs the pre-battle loading and starts the battle. When the game
 * ends it settles the result, builds the reward lists, uploads them, and then starts the next
 * match search and result fetch. Each Start method subscribes to a PVPProxyManager event, and the
 * handler it subscribes removes itself when it fires, so each request is answered by one callback.
 * State that spans these steps lives in the singleton's fields: battle data, theme, defender info,
 * box status, rewards and result type. The class also computes arena box reminder times, keeps
 * per-account PlayerPrefs counters, and orders the arena-entry popups by polling flags in
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Text;
using Dobble.Net;

/// <summary>
/// Singleton through MonoSingleton. Several members reach it through TournamentController.instance
/// instead of this, which is the same object once the singleton exists.
/// </summary>
public class TournamentController : MonoSingleton<TournamentController> {
    // Setting
    public enum EBattleMode {
		Classic,
		Combo
	}
	/// <summary>
	/// Kinds of arena battle box reminder that GetIsCanNotification can build. The explicit values
	/// start at 1, not 0.
	/// </summary>
	public enum EPVPBattleBoxMessageType {
		READY_TO_OPEN			= 1,
		LEFT_WITHOUT_OPEN		= 2,
		LEFT_WITHOUT_UNLOCK		= 3,		
	}
    /// <summary>
    /// Header parts for PlayerPrefs keys built by GetRecordFile, so each counter is stored per
    /// server and per account. Both counters cycle between 1 and 5 and are reset to -1 in Awake.
    /// </summary>
    public const string FILE_NO_SLOT_ENTER_RECORD = "noSlotEnterRecorder";
    public const string FILE_NO_STAR_SLOT_ENTER_RECORD = "noStarSlotEnterRecorder";
    /// <summary>
    /// Unlike the two headers above, this is used as a PlayerPrefs key directly. Separation by
    /// account happens inside the stored JSON, where GetRecordHead builds the entry name.
    /// </summary>
    public const string FILE_DEFENSE_RECORD = "DefenseRecordFile";
    
    /// <summary>
    /// Looks up the scene object once and caches it. If no such object exists, FindObjectOfType
    /// returns null and the lookup runs again on the next access.
    /// </summary>
    public UISceneTournament uiSceneTournament {
        get {
            if (_uiSceneTournament == null) {
                _uiSceneTournament = FindObjectOfType<UISceneTournament>();
            }
            return _uiSceneTournament;
        }
    }

    /// <summary>
    /// Opens the task message panel through UIManager on first use and caches it. Every access, the
    /// first included, calls Hide on it. Code that wants the panel visible must therefore call
    /// OnShow after it has set messages, as StartInitArena and OnFinishGetLevelUpReward do.
    /// </summary>
    public UIControlEventTaskMessage uiControlTaskMessage {
        get {
            if (_uiControlTaskMessage == null) {
                UIControlEventTaskMessage eventTaskMessage =
                    (UIControlEventTaskMessage)UIManager.instance.Open("UIControlEventTaskMessage");
                _uiControlTaskMessage = eventTaskMessage;
            }

            _uiControlTaskMessage.Hide();
            
            return _uiControlTaskMessage;
        }
    }

    /// <summary>
    /// The defender (opponent) for the current battle. It is set by the matching chain, by the
    /// revenge path, or in OnGameFinished with the final AI score filled in.
    /// </summary>
    public AiPVPPlayerInfo curDefenderAiPlayerInfo {
        get { return _curDefenderAiPlayerInfo; }
        set { _curDefenderAiPlayerInfo = value; }
    }
    /// <summary>
    /// The opponent's AI battle data from the server, handed to the AI controller when the battle
    /// starts and sent back with the upload.
    /// </summary>
    public AiBattleInfo curDefenderAiBattleInfo {
        get { return _curDefenderAiBattleInfo; }
        set { _curDefenderAiBattleInfo = value; }
    }
    public BattleData curBattleData {
        get { return _curBattleData; }
        // A null value keeps the previous battle data. In either case, when a theme is set its
        // symbol, background and chapter name are copied onto whichever battle data is current, so
        // the theme survives a change of mode.
        set {
            BattleData newBattleData = value;
            if (newBattleData != null) {
                _curBattleData = newBattleData;
            }

            if (_curThemeData != null) {
                _curBattleData.symbolTheme		= _curThemeData.symbolName;
                _curBattleData.theme			= _curThemeData.inGameBG;
                _curBattleData.chapterName		= _curThemeData.chapterName;
            }

            Debugger.Log("curBattleData: id " + _curBattleData.id + "theme " + _curBattleData.theme);
        }
    }
    public PVPThemeData curThemeData {
        get { return _curThemeData; }
        // Mirrors the battle data setter. The new theme's symbol, background and chapter name are
        // written onto the current battle data when there is one, so mode and theme can be set in
        // either order.
        set {
            _curThemeData						= value;
            if (_curBattleData != null) {
                _curBattleData.symbolTheme		= _curThemeData.symbolName;
                _curBattleData.theme			= _curThemeData.inGameBG;
                _curBattleData.chapterName		= _curThemeData.chapterName;
            }
        }
    }
    /// <summary>
    /// Arena chosen from the player's duel points in InitArenaInfo. Its id feeds the key goal's
    /// combo requirement, the gold reward formula and the analytics map names.
    /// </summary>
    public PVPArenaInfo curArenaInfo {
        get { return _curArenaInfo; }
        set { _curArenaInfo = value; }
    }
    /// <summary>
    /// Stars held before the latest battle result fetch, recorded in OnFinishGetBattleResult just
    /// before the server values replace the profile's.
    /// </summary>
    public int preStarNum { 
        get; 
        set;
    }
    /// <summary>
    /// Star box status from before the latest result fetch, kept alongside the new one.
    /// </summary>
    public AiPVPArenaBoxStatusInfo preBoxStatusInfo {
        get;
        set;
    }
    public AiPVPArenaBoxStatusInfo curBoxStatusInfo {
        get {
            return _curBoxStatusInfo;
        }
        // Setting this also writes the same object into the profile's arenaBoxStatusInfo, which
        // GetTotalStarEarn reads, so the controller and the profile refer to one status.
        set {
            _curBoxStatusInfo = value;
            UserProfile.current.gameInfo.arenaBoxStatusInfo = _curBoxStatusInfo;
        }
    }

    /// <summary>
    /// Earned battle box slots keyed by slot. A slot holds a box when its boxIndex is not -1, as
    /// GetEarnBoxNum counts.
    /// </summary>
    public Dictionary<int, ArenaBoxEarnBoxStatusInfo> curBoxEarnStatusInfo {
        get {
            return _curBoxEarnStatusInfo;
        }
        set {
            _curBoxEarnStatusInfo = value;
        }
    }
    /// <summary>
    /// Slot snapshot from before the latest upload. Comparing it with curBoxEarnStatusInfo shows
    /// whether the last battle earned a box.
    /// </summary>
    public Dictionary<int, ArenaBoxEarnBoxStatusInfo> preBoxEarnStatusInfo;
    /// <summary>
    /// Battle box record from the server. The pre value keeps the record from before the latest
    /// upload.
    /// </summary>
    public int curBattleBoxRecord { get; set; }
    public int preBattleBoxRecord { get; set; }
    /// <summary>
    /// Stars scored in the last battle as the game result reports them. curActualBattleStarEarn is
    /// the part that counts toward the star box after the cap in OnGameFinished.
    /// </summary>
    public int curBattleStarEarn { get; set; }
    public int curActualBattleStarEarn { get; set; }
    /// <summary>
    /// Keys collected in the last battle, read from the KEY extra goal. After a loss each key adds
    /// keyToGold gold to the reward.
    /// </summary>
    public int curKeyEarn { get; set; }
    /// <summary>
    /// Gold Rush status from the last upload reply, plus the single entry for the active event.
    /// </summary>
    public Dictionary<string, GoldRushEventStatusInfo> curGoldRushStatusInfo;
    public GoldRushEventStatusInfo curGRStatusInfo;
    /// <summary>
    /// Exposes the live list that SaveDobbleEquip fills, not a copy. Mission updates treat its
    /// first entry as the dobble the player used.
    /// </summary>
    public List<DobbleInfo> curAttackerDobbleInfos
    {
        get
        {
            return _curAttackerdobbleInfos;
        }
    }        
    public UserDataTemplate userDataTemplate {
        get {
            return _userDataTemplate;
        }
        // Assigning a server template pushes its duel point, experience, gold and stars into the
        // profile manager and saves. This setter is how a result fetch reaches the stored profile.
        set {
            _userDataTemplate					= value;
            UserProfileManager.instance.UpdateDuelPoint(_userDataTemplate.duelPoint);
            UserProfileManager.instance.UpdateExperience(_userDataTemplate.experience);
            UserProfileManager.instance.UpdateGold(_userDataTemplate.gold);
            UserProfileManager.instance.UpdatePVPStar(_userDataTemplate.pvpStar);
            UserProfileManager.instance.Save();
        }
    }

    UISceneTournament _uiSceneTournament;
    UIControlEventTaskMessage _uiControlTaskMessage;

    /// <summary>
    /// NomarlBattle for matches started from the arena page, Defend for revenge and rematch. It
    /// chooses analytics labels, the revenge mission and which page is restored after the battle.
    /// </summary>
    public ChallengeType challengeType;

    /// <summary>
    /// Rebuilt at each battle start with score 0. OnGameFinished writes the final total into it.
    /// </summary>
    AiPVPPlayerInfo _curAttackerAiPVPPlayerInfo;
    AiPVPPlayerInfo _curDefenderAiPlayerInfo;
    /// <summary>
    /// Game info built from the AI controller at battle end and sent with the upload.
    /// </summary>
    AiPVPPlayerGameInfo _curAiPVPPlayerGameInfo;
    AiBattleInfo _curDefenderAiBattleInfo;

    BattleData _curBattleData;
    PVPThemeData _curThemeData;
    PVPArenaInfo _curArenaInfo;
    AiPVPArenaBoxStatusInfo _curBoxStatusInfo;
    Dictionary<int, ArenaBoxEarnBoxStatusInfo> _curBoxEarnStatusInfo;

    /// <summary>
    /// Reused lists. SaveDobbleEquip clears and refills them before each battle, and
    /// GetUserAIPVPplayerInfo passes these same instances into the attacker info.
    /// </summary>
    List<DobbleInfo> _curAttackerdobbleInfos = new List<DobbleInfo>();
    List<PowerInfo> _curAttackerPowerInfos = new List<PowerInfo>();

    UserDataTemplate _userDataTemplate;

    /// <summary>
    /// Cleared when a match is found and set when the battle upload reply arrives.
    /// </summary>
    public static bool isFinishDuel = false;
    /// <summary>
    /// True only while StartBattleProcess is waiting for the loading layout to finish.
    /// </summary>
    public bool isPVPMatchLoadingStarted;

    /// <summary>
    /// Starts true. OnGameFinished sets it false and OnFinishUploadBattleResult sets it back, so
    /// false means an upload is in flight.
    /// </summary>
    public static bool isFinishUpLoadBattleResult = true;
    
    /// <summary>
    /// StartInitArena waits until both flags are true. Each one is set when its popup is done, or
    /// at once when that popup is not needed.
    /// </summary>
    public bool isLevelUpPopupClosed;
    public bool isArenaChangePopupClosed;

    /// <summary>
    /// PlayerPrefs key for the count of normal battles toward the free box notice. Unlike the
    /// record files it is not built per account.
    /// </summary>
    string battleTimesKey = "BattleTimesKey";
    /// <summary>
    /// PlayerPrefs flag. A positive value turns on battle counting for the free box notice, and
    /// StartInitArena sets it back to 0 once the notice opens.
    /// </summary>
    public static string beginCheckFreeBoxKey = "BeginCheckFreeBoxKey";
    /// <summary>
    /// Battles needed before the free box notice, read from config in Awake.
    /// </summary>
    int requiredBattleTimes;

    /// <summary>
    /// Result of the last GetArenaIsChanged call. SetBattleData reads it to choose the new arena's
    /// own theme.
    /// </summary>
    bool isArenaChange;
    /// <summary>
    /// Whether the last detected arena change went to a higher arena id. It is passed to the arena
    /// change dialog.
    /// </summary>
    bool IsArenaChangePossitive = true;
    /// <summary>
    /// Cleared when a battle result fetch starts and set by its handler. The AI info handler checks
    /// it to decide whether the loading screen can close.
    /// </summary>
    public static bool isFinishGetPVPBattleResult;
    /// <summary>
    /// Cleared when matching starts and set once the opponent's AI data is stored. The battle
    /// result handler checks it for the same loading decision.
    /// </summary>
    public static bool isFinishGetAIInfo = false;
    /// <summary>
    /// Starts true. It is false while an ad reward request is waiting for OnFinishAdReward.
    /// </summary>
    public static bool isFinishGetADReward = true;
    /// <summary>
    /// Delay in seconds for arena box reminders. GetIsCanNotification reloads it from config on
    /// each call and falls back to 300.
    /// </summary>
    int DEFAULT_NOTINICATION_TIME_SEC = 300; 

    /// <summary>
    /// Set by ForceQuitBattle and cleared at each battle start. OnGameFinished uses it to choose
    /// between showing the result menu and going straight back to the arena.
    /// </summary>
    bool isForceQuitBattle;
    /// <summary>
    /// Outcome of the last battle from the player's side. It is set in OnGameFinished and read
    /// later by the upload handler and the result dialog buttons.
    /// </summary>
    private UIDialogDuelResult.EResult _curResultType;
    /// <summary>
    /// Cleared at every battle end.
    /// </summary>
    public bool isGetArenaStar;

    /// <summary>
    /// Which reward presentation is waiting for mail attachments. OpenBoxReward uses it to choose
    /// between the level-up flow and the star box flow.
    /// </summary>
    UISceneOpenBox.EBoxType curBoxType;

    /// <summary>
    /// Mail returned with the level-up reward and with the star box, kept until the attachments
    /// arrive so OpenBoxReward can show them.
    /// </summary>
    MailInfo levelupMailInfo;
    MailInfo arenMailInfo;

    /// <summary>
    /// Reward lists rebuilt in OnGameFinished and sent with the upload. The player list is read
    /// again after the upload for missions and analytics.
    /// </summary>
    List<ItemInfo> _curPlayerRewards = new List<ItemInfo>();
	List<ItemInfo> _curOpponentRewards = new List<ItemInfo>();

    /// <summary>
    /// Collects mission progress messages across steps. It is cleared before each batch and handed
    /// to the task message panel.
    /// </summary>
    List<string> dailyMissionNotifyMsg = new List<string>();

    private void Awake () {
        // Runs before anything reads the box counters, so both start at -1 for this session.
        // GetRecordFile needs NetAPI and the current profile to be available at this point.
        ResetAllBoxRecorder();
        // The upload handler stays subscribed for the singleton's whole life and is removed in
        // OnDestroy, unlike the per-request handlers.
        PVPProxyManager.instance.onFinishUploadBattleResult += OnFinishUploadBattleResult;
        requiredBattleTimes = GameConfig.GetValue<int>("notify_free_box_after_battles");
        Debugger.Log("requiredBattleTimes =============== "+requiredBattleTimes);
    }

    void OnDestroy () {
        PVPProxyManager.instance.onFinishUploadBattleResult -= OnFinishUploadBattleResult;
    }

    /// <summary>
    /// Builds the attacker snapshot from the profile. The score defaults to 0 and is replaced by
    /// the real total in OnGameFinished. The dobble and power lists are the shared instance lists,
    /// so refilling them also changes any info built earlier.
    /// </summary>
    AiPVPPlayerInfo GetUserAIPVPplayerInfo(int score = 0) {
        AiPVPPlayerInfo aiPVPplayerInfo = new AiPVPPlayerInfo {
            userId          = UserProfile.current.account.id,
            icon            = UserProfile.current.userInfo.iconId,
            nickName        = UserProfile.current.userInfo.nickname,
            level           = UserProfile.current.gameInfo.level,
            duelPoint       = UserProfile.current.gameInfo.duelpoint,
            score           = score,
            dobbles         = _curAttackerdobbleInfos,
            powers          = _curAttackerPowerInfos,
        };
        return aiPVPplayerInfo;
    }

    /// <summary>
    /// Writes the AI controller's final opponent score into the stored defender info and returns
    /// that same object, so the defender snapshot is updated in place.
    /// </summary>
    AiPVPPlayerInfo GetRivalAIPVPplayerInfo() {
        _curDefenderAiPlayerInfo.score = BattleManager.Instance.aiController.GetOpponentFinalScore();
        return _curDefenderAiPlayerInfo;
    }

    AiPVPPlayerGameInfo GetAIPVPPlayerGameInfo() {
        // Wraps the AI controller's collected data, then copies its combo choice rate and AI
        // parameter into the battle tracking info so the tracking data matches what is uploaded.
        AiPVPPlayerGameInfo aipvpplayerGameInfo = new AiPVPPlayerGameInfo(BattleManager.Instance.aiController.CalculateAiPVPCollectedInfo());
        BattleManager.Instance.trackCollectionInfo.playerComboChoiceRate = aipvpplayerGameInfo.comboChoiceRate;
        BattleManager.Instance.trackCollectionInfo.playerDobbleAIPara = aipvpplayerGameInfo.dobbleAiPara;
        return aipvpplayerGameInfo;
    }

    public void ShowLevelUpDialog() {
        // Clears the flag so StartInitArena keeps waiting. The dialog is for the next unclaimed
        // level, levelRewardRecord + 1, not the current level. Several levels gained at once are
        // claimed one by one, because OpenBoxReward calls this again while levels remain.
        isLevelUpPopupClosed = false;
        uiSceneTournament.uiDialogLevelUp.gameObject.SetActive(true);
        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA,
            AnalyticsLogger.EScreenType.LEVEL_UP_PAGE,
            AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        uiSceneTournament.uiDialogLevelUp.Init(UserProfile.current.gameInfo.levelRewardRecord + 1);

        List<Tuple<string, int>> rewards = null;
        int playerLevelUp = UserProfile.current.gameInfo.levelRewardRecord + 1;
        // A challenge unlock is logged only when this level has an entry in levelUpUnlockDic and
        // equals the configured unlock level, which is 6 when config has no value.
        if (PVPDataManager.instance.levelUpUnlockDic.TryGetValue(playerLevelUp, out rewards))
        {
            int levelOfChallengeUnlock = 6;
            GameConfig.TryGetValue("challenge_unlock_at_player_level", ref levelOfChallengeUnlock);
            if (playerLevelUp == levelOfChallengeUnlock)
            {
                AnalyticsLogger.instance.LogContentUnlock("level_" + playerLevelUp + "_challenge",
                    AnalyticsLogger.ContentType.GAME_MODES);
            }
        }

        // The event unlock check needs no dictionary entry. Level 5 is used when the config key is
        // absent.
        int levelOfEventUnlock = 5;
        GameConfig.TryGetValue("event_unlock_at_player_level", ref levelOfEventUnlock);
        if (playerLevelUp == levelOfEventUnlock)
        {
            AnalyticsLogger.instance.LogContentUnlock("level_" + playerLevelUp + "_event",
                AnalyticsLogger.ContentType.GAME_MODES);
        }
        
        // The milestone uses the current level, which can be ahead of the level being claimed when
        // several levels were gained.
        AnalyticsLogger.instance.LogMilestoneEvent(AnalyticsLogger.EMilestoneType.XP, 
            "player_level_" + UserProfile.current.gameInfo.level,
            UserProfile.current.gameInfo.experience);

        // Adjust event tokens for levels 1 to 10 and for every fifth level up to 50.
        Dictionary<int, string> ajustEventList = new Dictionary<int, string>() {
            { 1  , "ADJUST_EVENT_TOKEN_LEVEL_1" },
            { 2  , "ADJUST_EVENT_TOKEN_LEVEL_2" },
            { 3  , "ADJUST_EVENT_TOKEN_LEVEL_3" },
            { 4  , "ADJUST_EVENT_TOKEN_LEVEL_4" },
            { 5  , "ADJUST_EVENT_TOKEN_LEVEL_5" },
            { 6  , "ADJUST_EVENT_TOKEN_LEVEL_6" },
            { 7  , "ADJUST_EVENT_TOKEN_LEVEL_7" },
            { 8  , "ADJUST_EVENT_TOKEN_LEVEL_8" },
            { 9  , "ADJUST_EVENT_TOKEN_LEVEL_9" },
            { 10  , "ADJUST_EVENT_TOKEN_LEVEL_10" },
            { 15 , "ADJUST_EVENT_TOKEN_LEVEL_15" },
            { 20 , "ADJUST_EVENT_TOKEN_LEVEL_20" },
            { 25 , "ADJUST_EVENT_TOKEN_LEVEL_25" },
            { 30 , "ADJUST_EVENT_TOKEN_LEVEL_30" },
            { 35 , "ADJUST_EVENT_TOKEN_LEVEL_35" },
            { 40 , "ADJUST_EVENT_TOKEN_LEVEL_40" },
            { 45 , "ADJUST_EVENT_TOKEN_LEVEL_45" },
            { 50 , "ADJUST_EVENT_TOKEN_LEVEL_50" },
        };

        // Keyed by the current level: a level 12 player sends nothing, a level 15 player sends the
        // level 15 token.
        if (ajustEventList.ContainsKey(UserProfile.current.gameInfo.level))
        {
            Debugger.Log("send level:" + UserProfile.current.gameInfo.level);
            com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(ajustEventList[UserProfile.current.gameInfo.level]);
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }
    }

    /// <summary>
    /// Compares the arena id saved under the per-account arena_id key with curArenaID. Saved 2 and
    /// current 3 is a change upward; saved 3 and current 2 is a change downward. With nothing saved
    /// (-1) it stores curArenaID and reports no change. After a detected change the saved id is
    /// left as it is; InitArenaInfo writes it once the dialog is shown.
    /// </summary>
    private bool GetArenaIsChanged(int curArenaID) {
        bool isChanged = false;
        int recordID = PlayerPrefs.GetInt(GetRecordFile("arena_id"), -1);
        Debugger.Log("[tournament] record arena ID:" + recordID);
        if (recordID != curArenaID 
            && recordID != -1) {
            //non-init case
            IsArenaChangePossitive = curArenaID > recordID;
            // Keeps the previous arena for analytics before the saved id moves on.
            AnalyticsLogger.instance.lastArenaId = recordID;
            isChanged = true;
        }
        else if (recordID == -1) {
            PlayerPrefs.SetInt(GetRecordFile("arena_id"), curArenaID);
        }
        return isChanged;
    }

    public void RefreshBoxStatus() {
        // GetIsEarnBoxFull returns false, so only the star box condition can set the marker on the
        // two pages.
        bool isTriggerSlot = GetIsTriggerNoSlot() || GetIsTriggerNoStarSlot();
        uiSceneTournament.uiLayoutPVPMainPage.SetHasPreCall(isTriggerSlot);
        uiSceneTournament.uiLayoutPVPRecordPage.SetHasPreCall(isTriggerSlot);
    }

    /// <summary>
    /// Reports whether an arena battle box reminder should be scheduled and returns its delay and
    /// localized text through the out parameters. The defaults are false, -1 and an empty string,
    /// and they stay that way when no slot info exists.
    /// </summary>
    public bool GetIsCanNotification(EPVPBattleBoxMessageType type, out int second, out string message) {
		bool isLocalNotificationOn = false;
		second = -1;
		message = string.Empty;
        // Reloads the delay from config on each call so a changed value applies without
        // restarting.
        if (!GameConfig.TryGetValue("push_notification_after_shut_down_seconds", ref DEFAULT_NOTINICATION_TIME_SEC)) {
            DEFAULT_NOTINICATION_TIME_SEC = 300;
        }
        if (curBoxEarnStatusInfo != null) {
            // For LEFT_WITHOUT_UNLOCK, finding any slot whose box is opening cancels the reminder
            // and stops the scan, even when an earlier locked slot had already turned it on. When
            // none is opening, a locked box gives the default delay.
            if (type == EPVPBattleBoxMessageType.LEFT_WITHOUT_UNLOCK) {
                foreach (KeyValuePair<int, ArenaBoxEarnBoxStatusInfo> pair in curBoxEarnStatusInfo) {
                    if (pair.Value != null && pair.Value.boxIndex != -1) {
                        // 沒有未解開的箱子
                        if (pair.Value.isOpenning) {
                            isLocalNotificationOn	= false;
                            second					= -1;
                            message					= string.Empty;
                            break;
                        }
                        else {
                            isLocalNotificationOn	= true;
                            // 這邊不會有多個要開的箱子
                            PVPBattleBoxTemplate template = PVPDataManager.instance.GetArenaBattleBoxTemplate(pair.Value.boxIndex);
                            message = string.Format(LocalizationManager.Get("LOC_NOTIFICATION_ARENABOX_3"), LocalizationManager.Get(template.name));
                            second = DEFAULT_NOTINICATION_TIME_SEC;
                        }
                    }
                }
            }
            else {
                // The other types scan every slot without stopping, so when several slots match,
                // the last one decides the delay and the message.
                foreach (KeyValuePair<int, ArenaBoxEarnBoxStatusInfo> pair in curBoxEarnStatusInfo) {
                    if (pair.Value != null && pair.Value.boxIndex != -1) {
                        switch (type) {
                            case EPVPBattleBoxMessageType.READY_TO_OPEN:
                                // A box still counting down: the delay is the time left. A
                                // nextPickTime 90,500 ms after now gives 90 seconds.
                                if (pair.Value.isOpenning && pair.Value.nextPickTime > TimeManager.instance.serverStampMillisecondsBySystem) {
                                    isLocalNotificationOn	= true;
                                    second					= (int)(pair.Value.nextPickTime - TimeManager.instance.serverStampMillisecondsBySystem) / 1000;
                                    PVPBattleBoxTemplate template = PVPDataManager.instance.GetArenaBattleBoxTemplate(pair.Value.boxIndex);
                                    message = string.Format(LocalizationManager.Get("LOC_NOTIFICATION_ARENABOX_1"), LocalizationManager.Get(template.name));
                                }
                                break;
                            case EPVPBattleBoxMessageType.LEFT_WITHOUT_OPEN:
                                // The timer has already run out but the box is still marked as
                                // opening, so the reminder fires after the default delay.
                                if (pair.Value.isOpenning && pair.Value.nextPickTime < TimeManager.instance.serverStampMillisecondsBySystem) {
                                    isLocalNotificationOn	= true;
                                    second					= DEFAULT_NOTINICATION_TIME_SEC;
                                    PVPBattleBoxTemplate template = PVPDataManager.instance.GetArenaBattleBoxTemplate(pair.Value.boxIndex);
                                    message = string.Format(LocalizationManager.Get("LOC_NOTIFICATION_ARENABOX_2"), LocalizationManager.Get(template.name));
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        return isLocalNotificationOn;
    }

    /// <summary>
    /// Schedules a reminder for when the star box timer ends. It returns false when there is no
    /// status or the timer has already passed.
    /// </summary>
    public bool GetLocalNotificationStarBoxIsReadyToGetStar(out NotificationInfo notification) {
        notification = null;
        if (curBoxStatusInfo == null) {
            return false;
        }
        if (curBoxStatusInfo.nextPickTime <= TimeManager.instance.serverStampMillisecondsBySystem) {
            return false;
        } 

        notification = new NotificationInfo();
        notification.title   = string.Empty;
        notification.message = LocalizationManager.Get("LOC_PN_STARBOX_READY_TO_GET");

        // Converts the milliseconds left to seconds and adds them to the local clock as whole
        // seconds. For example, 125,400 ms left schedules the reminder 125 seconds from now.
        double secondsLeftOfUnLocking = (curBoxStatusInfo.nextPickTime - TimeManager.instance.serverStampMillisecondsBySystem)/1000;
        notification.date    = DateTime.Now.AddSeconds((int)secondsLeftOfUnLocking);

        return true;
    }

    /// <summary>
    /// Reminds the player ten minutes from now when GetIsBoxOpenable says enough stars are held for
    /// the current star box.
    /// </summary>
    public bool GetLocalNotificationStarBoxIsReadyToOpen(out NotificationInfo notification) {    
        notification = null;
        if (!GetIsBoxOpenable()) {
            return false;
        }

        notification = new NotificationInfo();
        notification.title   = string.Empty;
        notification.message = LocalizationManager.Get("LOC_PN_STARBOX_READY_TO_OPEN");

        notification.date    = DateTime.Now.AddMinutes(10);

        return true;
    }

    /// <summary>
    /// This method and the two after it report no notification and leave the out value null in
    /// every case.
    /// </summary>
    public bool GetLocalNotificationArenaBoxIsReadyToOpen(out NotificationInfo notification) {
        notification = null;
        return false;
    }

    public bool GetLocalNotificationArenaBoxIsNotOpened(out NotificationInfo notification) {
        notification = null;
        return false;
    }

    public bool GetLocalNotificationArenaBoxIsNotUnlocked(out NotificationInfo notification) {
        notification = null;
        return false;
    }

    /// <summary>
    /// Builds a PlayerPrefs key as serverId_header_accountId, so one header keeps separate values
    /// per server and per account. For example, header arena_id on server 2 for account abc gives
    /// 2_arena_id_abc.
    /// </summary>
    public static string GetRecordFile(string header) { 
        string file = NetAPI.gameApiClient.serverId + "_" + header + "_" + UserProfile.current.account.id;
        return file;
    }

    /// <summary>
    /// Resolves the arena from the player's duel points, checks for an arena change, shows the
    /// change dialog when one applies, and initializes the main page with the arena and the current
    /// battle data.
    /// </summary>
    public void InitArenaInfo() {
        PVPArenaInfo initInfo = null;
        PVPDataManager.instance.pvpAreaInfos.TryGetValue(PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint), out initInfo);
        // Stored in the field because SetBattleData later uses it to pick the arena's own theme
        // for the next battle.
        isArenaChange = GetArenaIsChanged(initInfo.arenaId);

        // 1st pvp match
        if (AnalyticsLogger.instance.headerProperties.staticHeader.attackCountLtd == 0)
        {
            AnalyticsLogger.instance.LogMilestoneEvent(AnalyticsLogger.EMilestoneType.ARENA, "arena_1", 0);
            com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN_LEVEL_1");
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
            Debugger.Log("send ajust player level 1: ADJUST_EVENT_TOKEN_LEVEL_1");
        }

        // The dialog is held back while a level reward is unclaimed (level ahead of
        // levelRewardRecord). In that case the saved arena id is not touched, so the change is
        // found again when the level-up flow calls this method later. The saved id is updated only
        // when the dialog is actually shown.
        if (TournamentController.instance.curArenaInfo != initInfo && isArenaChange 
            && UserProfile.current.gameInfo.level == UserProfile.current.gameInfo.levelRewardRecord) {
            isArenaChangePopupClosed = false;
            uiSceneTournament.uiDialogArenaChange.Init(initInfo, IsArenaChangePossitive);
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.ArenaChange, 1);
            PlayerPrefs.SetInt(GetRecordFile("arena_id"), initInfo.arenaId);
        }
        else {
            // No dialog is needed, so the flag is set at once to let StartInitArena's wait loop
            // end.
            isArenaChangePopupClosed = true;
        }
        uiSceneTournament.uiLayoutPVPMainPage.Init(initInfo);
        TournamentController.instance.curArenaInfo = initInfo;

        // Refreshes the mode display with the battle data that is current now. SetBattleData calls
        // this Init again after it makes a new pick.
        uiSceneTournament.uiLayoutPVPMainPage.Init(_curBattleData);
    }

    /// <summary>
    /// With both ids at -1 it picks a random mode and theme; otherwise it uses the given mode id
    /// and theme index. In both cases the theme's symbol, background and chapter are written onto
    /// the chosen BattleData object, which is stored in the field directly, bypassing the setter,
    /// so _curThemeData is not changed.
    /// </summary>
    public BattleData SetBattleData(int modeID = -1, int themeID = -1) {
        if (modeID == -1 && themeID == -1) {
            //初始化battledata
            List<int> gameInfoRowIDs = new List<int>(); 
            foreach (BattleData gameInfo in PVPDataManager.instance.gameInfos) {
                BattleData info = gameInfo;
                // Until tutorial 17 is completed only non-classic modes are candidates; after that
                // every mode is.
                if (!TutorialProgressRecorder.IsTutorialCompleted(17)) {
                    if(!info.isClassic) {
                        // Records the mode's row index in gameInfos, found by matching gameId.
                        // That index is the value passed to GetBattleDataByID below.
                        int index = PVPDataManager.instance.gameInfos.FindIndex((s) => { return info.gameId == s.gameId; });
                        gameInfoRowIDs.Add(index);
                    }
                }
                else {
                    int index = PVPDataManager.instance.gameInfos.FindIndex((s) => { return info.gameId == s.gameId; });
                    gameInfoRowIDs.Add(index);
                }
            }
            int rand1 = UnityEngine.Random.Range(0, gameInfoRowIDs.Count);
            BattleData selectedGameInfo = PVPDataManager.instance.GetBattleDataByID(gameInfoRowIDs[rand1]);

            // The theme is drawn on its own, uniformly over all pvpThemes, whatever mode was
            // chosen.
            int rand2 = UnityEngine.Random.Range(0, PVPDataManager.instance.pvpThemes.Count);
            PVPThemeData selectedTheme = PVPDataManager.instance.pvpThemes[rand2];
            selectedGameInfo.symbolTheme = selectedTheme.symbolName;
            selectedGameInfo.theme = selectedTheme.inGameBG;
            selectedGameInfo.chapterName = selectedTheme.chapterName;

            _curBattleData = selectedGameInfo;
        }
        else {
            //指定battledata
            BattleData modeInfo = PVPDataManager.instance.GetBattleDataByID(modeID);
            // themeID is used as a list index here, while SetThemeData looks a theme up by id.
            PVPThemeData selectedTheme = PVPDataManager.instance.pvpThemes[themeID];
            modeInfo.symbolTheme    = selectedTheme.symbolName;
            modeInfo.theme          = selectedTheme.inGameBG;
            modeInfo.chapterName    = selectedTheme.chapterName;

            _curBattleData = modeInfo;
        }
        return _curBattleData;
    }
    
    /// <summary>
    /// Chooses which arena's battle list to draw from. With probability preArenaChange it uses the
    /// arena below, with nextArenaChange the arena above, and otherwise the player's own arena. For
    /// example, pre 0.1 and next 0.2 give currentP 0.7: a roll of 0.65 stays, 0.75 goes below and
    /// 0.95 goes above. A missing neighbour falls back to the player's arena.
    /// </summary>
    public void SetBattleData(EBattleMode battleMode, PVPArenaInfo arenaInfo) {
        BattleData battleData = null;
        int[] battleIDs;
        //以機率依照上下區設定
        PVPArenaInfo preInfo = arenaInfo.arenaId > 1 ? PVPDataManager.instance.pvpAreaInfos[arenaInfo.arenaId - 1] : null;
        PVPArenaInfo nextInfo = arenaInfo.arenaId < PVPDataManager.instance.pvpAreaInfos.Count ? PVPDataManager.instance.pvpAreaInfos[arenaInfo.arenaId + 1] : null;
        float rand = UnityEngine.Random.value;
        float currentP = 1f - arenaInfo.preArenaChange - arenaInfo.nextArenaChange;
        Debugger.Log("Rand:" + rand); 
        if (rand <  currentP) {
            battleIDs = battleMode == EBattleMode.Combo ? arenaInfo.comboBattleID : arenaInfo.classicBattleID;
        }
        else if (rand <= currentP + arenaInfo.preArenaChange) {
            if (preInfo != null) {
                battleIDs = battleMode == EBattleMode.Combo ? preInfo.comboBattleID : preInfo.classicBattleID;
            }
            else {
                battleIDs = battleMode == EBattleMode.Combo ? arenaInfo.comboBattleID : arenaInfo.classicBattleID;
            }
        } 
        else {
            if (nextInfo != null) {
                battleIDs = battleMode == EBattleMode.Combo ? nextInfo.comboBattleID : nextInfo.classicBattleID;
            }
            else {
                battleIDs = battleMode == EBattleMode.Combo ? arenaInfo.comboBattleID : arenaInfo.classicBattleID;
            }
        }

        // A random entry of the chosen id list becomes the battle. It is assigned through the
        // setter, so the theme that is current is applied to it immediately.
        int rand1 = UnityEngine.Random.Range(0, battleIDs.Length);
        Debugger.Log("[Tournament]Rand battleID:" + battleIDs[rand1]);

        battleData = PVPDataManager.instance.GetBattleDataByID(battleIDs[rand1]);
        
        curBattleData = battleData;
        
        //相同theme的機率
        PVPThemeData themeData = null;
        // Right after an arena change the theme is the one whose id equals the new arena id.
        // Otherwise it is drawn by the arena's symbol weights.
        if (isArenaChange) {
            themeData = PVPDataManager.instance.GetThemeInfoByID(arenaInfo.arenaId); 
        }
        else {
            RandomSelector<string> randomSelector = new RandomSelector<string>();
            foreach (var item in arenaInfo.symbolWeights) {
                // Weights are scaled by 100 and truncated to int, so 0.25 becomes 25 and any
                // weight below 0.01 becomes 0.
                randomSelector.AddOption(item.Key, (int)(item.Value*100));
            }
            string symbolSelect = randomSelector.RandomSelect();
            // Matches the drawn symbol name to a theme. No match leaves themeData null, and the
            // theme already on the battle data stays.
            themeData = PVPDataManager.instance.pvpThemes.Find((s) => { return s.symbolName == symbolSelect; });
        }
        if (themeData != null) {
            Debugger.Log("[Tournament]Rand Symbol:" + themeData.symbolName);
            // Assigns the backing field rather than curThemeData and copies the three fields by
            // hand below.
            _curThemeData                           = themeData;

            curBattleData.symbolTheme               = themeData.symbolName;
            curBattleData.theme                     = themeData.inGameBG;
            curBattleData.chapterName               = themeData.chapterName;
        }

        // Refreshes the main page so it shows the newly picked mode and theme.
        uiSceneTournament.uiLayoutPVPMainPage.Init(_curBattleData);
    }

    /// <summary>
    /// Goes through the property setter, so the current battle data takes the theme's symbol,
    /// background and chapter at once.
    /// </summary>
    public void SetThemeData(int themeID) {
        PVPThemeData themeInfo = PVPDataManager.instance.GetThemeInfoByID(themeID);
        curThemeData = themeInfo;
    }
    
    /// <summary>
    /// Refreshes and saves the in-battle dobble choice, then rebuilds the attacker's dobble and
    /// power lists from the profile. Only passive skills become powers: active skills, and skill
    /// ids without a level 1 entry, are skipped. For non-classic battles the choice is also sent to
    /// the server as the defend setting.
    /// </summary>
    public void SaveDobbleEquip() {
        MonoSingleton<DobbleInBattle>.instance.InitDobbleInBattle();
        MonoSingleton<DobbleInBattle>.instance.SetDobbleInBattleWithChoice();
        MonoSingleton<DobbleInBattle>.instance.SaveEquip();

        List<string> dobbleEquipd = null;
        List<string> powerEquiped = new List<string>();

        dobbleEquipd = MonoSingleton<DobbleInBattle>.instance.GetDobbleInBattleID();

        Dictionary<string, int> powerList = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary;

        List<int> powerIDList = MonoSingleton<DobbleInBattle>.instance.GetDobbleInBattleSkillID();

        // The lookup key uses level 1 for every skill id.
        Skill_ID_Level sid;
        sid.level = 1;
        for (int i = 0; i < powerIDList.Count; i++) {
            sid.id = powerIDList[i];
            DobbleSkillProperty skillSO = null;
            if (!MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(sid, out skillSO)) {
                continue;
            }
            if (skillSO.skillType == DobbleSkill.ESkillType.ACTIVE) {
                continue;
            }
            // Reverse lookup from skill id to power name. An entry with that id must exist,
            // because First throws when none matches.
            string equipedPowerName = powerList.First(powerEntry => powerEntry.Value == sid.id).Key;
            powerEquiped.Add(equipedPowerName);
        }

        // Clearing after the choice has been read also empties the lists held by the attacker info
        // from the previous battle, since they are the same instances.
        _curAttackerdobbleInfos.Clear();
        _curAttackerPowerInfos.Clear();

        if (dobbleEquipd != null) {
            for (int i = 0; i < dobbleEquipd.Count; i++) {
                DobbleInfo d_info = null;
                // Dobbles and powers that are not in the profile are dropped without notice.
                if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue(dobbleEquipd[i], out d_info)) {
                    _curAttackerdobbleInfos.Add(d_info);
                }
            }
        }
        
        for (int i = 0; i < powerEquiped.Count; i++) {
            PowerInfo p_info = null;
            if (UserProfile.current.gameInfo.powerInfos.TryGetValue(powerEquiped[i], out p_info)) {
                _curAttackerPowerInfos.Add(p_info);
            }
        }

        // Reads the battle data on BattleManager, which StartBattleProcess assigns before it calls
        // this method.
        if (!BattleManager.Instance.battleData.isClassic) {
            StartAttackSetting(dobbleEquipd, powerEquiped);
        }
    }

    public void StartGetPVPBattleResult() {
        // Subscribes before starting the request, and isFinishGetPVPBattleResult stays false until
        // OnFinishGetBattleResult runs. The current duel point is kept first so analytics can
        // compare it with the new value.
        PVPProxyManager.instance.onFinishGetBattleResult += OnFinishGetBattleResult;
        AnalyticsLogger.instance.lastDuelPoint = UserProfile.current.gameInfo.duelpoint;
        isFinishGetPVPBattleResult = false;

        LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetBattleResult());
    }

    public void StartPVPMatching() {
        // Clears the AI info flag and shows the matching state. The chain continues in
        // OnFinishPVPMatching, then StartGetPlayerAIInfo, then OnFinishGetAiBattleInfoNew.
        isFinishGetAIInfo = false;
        uiSceneTournament.uiLayoutPVPMainPage.SetIsMatching(true);
        PVPProxyManager.instance.onFinishPVPMatch += OnFinishPVPMatching;
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunPVPMatch());
    }

    public void StartGetPlayerAIInfo(string id) {
        Debugger.Log("get info:"+ id);
        // Uses the New handler, which stores and shows the opponent without starting a battle,
        // unlike the revenge handler.
        PVPProxyManager.instance.onFinishGetAiBattleInfo += OnFinishGetAiBattleInfoNew;
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetAIInfo(id));
    }

    /// <summary>
    /// Requests the rival's AI data as a Defend challenge, and OnFinishGetAiBattleInfo starts the
    /// battle as soon as the reply comes in. The rival info is the one passed in, not the one in
    /// the reply.
    /// </summary>
    public void StartRevengebattle(AiPVPPlayerInfo rivalPlayerInfo) {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

        challengeType = ChallengeType.Defend;
        PVPProxyManager.instance.onFinishGetAiBattleInfo += OnFinishGetAiBattleInfo;
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetAIInfo(rivalPlayerInfo.userId));
        _curDefenderAiPlayerInfo = rivalPlayerInfo;
    }

    public void StartNormalbattle() {
        // Starts with the defender data already fetched by the matching chain. The free box battle
        // count advances only while beginCheckFreeBoxKey holds a positive value.
        challengeType = ChallengeType.NomarlBattle;
        
        Startbattle(curDefenderAiBattleInfo);

        int hasCheckNotification = PlayerPrefs.GetInt(TournamentController.beginCheckFreeBoxKey);
        if (hasCheckNotification > 0) {
            CheckBattleTimesForFreeBoxNotification();
        }
    }

    /// <summary>
    /// Increments the stored battle count, starting at 1 when the key is absent. Once the count
    /// reaches requiredBattleTimes (for example 3), this battle and each later one refresh the shop
    /// card and box data. StartInitArena resets the count to 0 when it opens the free box notice.
    /// </summary>
    void CheckBattleTimesForFreeBoxNotification() {
        int currentBattleTimesCount = 0;
        if (PlayerPrefs.HasKey(battleTimesKey)) {
            currentBattleTimesCount = PlayerPrefs.GetInt(battleTimesKey);
            currentBattleTimesCount++;
            PlayerPrefs.SetInt(battleTimesKey, currentBattleTimesCount);
        }
        else {
            currentBattleTimesCount = 1;
            PlayerPrefs.SetInt(battleTimesKey, currentBattleTimesCount);
        }

        if (currentBattleTimesCount >= requiredBattleTimes) {
            StartCoroutine(ShopDataManager.instance.RetrieveCardAndBoxInShop(false));
        }
    }

    public void Startbattle(AiBattleInfo info) {
        // Moves the entry recorders forward when a slot or the star box is waiting, then runs the
        // loading and start sequence as a coroutine.
        if (TournamentController.instance.GetIsEarnBoxFull()) {
            TournamentController.instance.SaveBattleBoxRecorder();
        }

        if (TournamentController.instance.GetIsBoxOpenable()) {
            TournamentController.instance.SaveStarBoxRecorder();
        }

        StartCoroutine(StartBattleProcess(info));
    }

    /// <summary>
    /// Sets the battle data and key goal, saves the equipment, shows the loading layout and waits
    /// for it, clears old cards, starts the game, and hands both player infos to the AI controller
    /// and the HUD. It then logs the match start and finally asks the server to start the battle.
    /// </summary>
    IEnumerator StartBattleProcess(AiBattleInfo info) {
        isForceQuitBattle = false;
        BattleManager.Instance.battleData = _curBattleData;
        GoalData goalData = new GoalData();
        // The key goal's combo requirement depends on the arena and its count is the configured
        // maximum number of keys. OnGameFinished reads the collected count back from this entry.
        goalData.combType = BoxRewardPoolConfig.GetComboNeed(curArenaInfo.arenaId);
        goalData.goalCount = BoxRewardPoolConfig.maxKeysNum;
        goalData.icon = "HUD_key";
        BattleManager.Instance.battleData.extraGoalDic[EExtraGoal.KEY] = goalData;

        // clear dictonary of box reward
        RewardSystemController.instance.keyToCombo.Clear();
        RewardSystemController.instance.topRewardList.Clear();

        // Must come after battleData is assigned, because SaveDobbleEquip checks isClassic on
        // BattleManager's battle data.
        SaveDobbleEquip();
        uiSceneTournament.uiLayoutPVPLoading.isFinish = false;
        uiSceneTournament.uiLayoutPVPMainPage.gameObject.SetActive(false);
        UIManager.instance.Close("UIFixedPlayerInfo");
        uiSceneTournament._goFooter.SetActive(false);

        uiSceneTournament.uiLayoutPVPLoading.InitPlayerDobble();
        uiSceneTournament.uiLayoutPVPLoading.InitRival(curDefenderAiPlayerInfo);

        uiSceneTournament.uiLayoutPVPLoading.gameObject.SetActive(true);

        isPVPMatchLoadingStarted = true;

        // Waits one frame at a time until the loading layout sets isFinish.
        while (!uiSceneTournament.uiLayoutPVPLoading.isFinish) {
            yield return null;
        }

        uiSceneTournament.uiLayoutPVPLoading.gameObject.SetActive(false);

        isPVPMatchLoadingStarted = false;

        GameManager.instance.battleSession.SetActive(true);

        if (BattleManager.Instance.cardController != null) {
            // Destroys cards left from the previous battle, walking from the last child down to
            // the first.
            for (int i = BattleManager.Instance.cardController.cardContainer.transform.childCount - 1; i >= 0; i--) {
                GameObject card = BattleManager.Instance.cardController.cardContainer.transform.GetChild(i).gameObject;
                Destroy(card);
            }
        }
        if (BattleManager.Instance.cardControllerClassic != null && BattleManager.Instance.cardControllerClassic.cardList != null) {
            for (int i = BattleManager.Instance.cardControllerClassic.cardList.Count - 1; i >= 0; i--) {
                GameObject card = BattleManager.Instance.cardControllerClassic.cardList[i] as GameObject;
                Destroy(card);
            }
        }

        // Subscribed once per battle. OnGameFinished removes it first thing, so each battle's
        // result is handled once.
        BattleManager.Instance.onGameFinished += OnGameFinished;

        if (!BattleManager.Instance.battleData.isClassic) {
            DobbleInBattle.instance.SetOpponentDobbleChoise(_curDefenderAiPlayerInfo);
        }

        // The game is started only for modes with a positive time limit.
        if (_curBattleData.limitationTime > 0) {
            BattleManager.Instance.StartGame(EGameMode.AI_PVP, EBattleType.PVP_DUEL);
        }

        // The attacker snapshot starts with score 0 and receives the real total when the game
        // finishes.
        _curAttackerAiPVPPlayerInfo = GetUserAIPVPplayerInfo(0);
        BattleManager.Instance.aiController.InitAiBattleInfo(info, _curAttackerAiPVPPlayerInfo, _curDefenderAiPlayerInfo);
        UIManagerForBattle.Instance.uiGamePlayControl.SetAiPVPPanelData(_curAttackerAiPVPPlayerInfo, _curDefenderAiPlayerInfo);

        UIManager.instance.GetUIComponent<UIBase>("UISceneTournament").Hide();
        uiSceneTournament._goFooter.SetActive(true);

        // Normal battles turn the main page back on behind the battle; revenge battles leave it
        // off.
        if (challengeType == ChallengeType.NomarlBattle) {
            uiSceneTournament.uiLayoutPVPMainPage.gameObject.SetActive(true);
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA,
                AnalyticsLogger.EScreenType.BATTLE_SCENE,
                AnalyticsLogger.ENavActionType.CLICK_BUTTON);            
        }
        else if (challengeType == ChallengeType.Defend) {
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA_REVENGE,
                AnalyticsLogger.EScreenType.BATTLE_SCENE,
                AnalyticsLogger.ENavActionType.CLICK_BUTTON);            
        }
        // Ratios in the match start log are sent as whole percentages, for example 0.35 becomes
        // 35.
        AnalyticsLogger.EMatchType matchMode = AnalyticsLogger.instance.GetMatchType(BattleManager.Instance.battleData);
        AnalyticsLogger.instance.LogMatchStartEvent(AnalyticsLogger.instance.GetSessionId("MatchStart"), 
                                                    "Arena_" + GetArenaName(curArenaInfo.arenaId), 
                                                    2, 
                                                    0, 
                                                    challengeType == ChallengeType.Defend ? AnalyticsLogger.ELaunchMatchMethod.REVENGE_BUTTON : AnalyticsLogger.ELaunchMatchMethod.ARENA_BUTTON, 
                                                    true,
                                                    matchMode,
                                                    (int)(BattleManager.Instance.battleData.percentHave2Matchable * 100),
                                                    (int)(BattleManager.Instance.battleData.percentDuplicateWhenSwitch * 100),
                                                    (int)(BattleManager.Instance.battleData.percentRefillForDuplication * 100),
                                                    BattleManager.Instance.battleData.poolSize,
                                                    BattleManager.Instance.battleData.upCardSymbolNum,
                                                    BattleManager.Instance.battleData.difficultAngleMin,
                                                    BattleManager.Instance.battleData.difficultAngleMax,
                                                    (int)(BattleManager.Instance.battleData.difficultSizeMin * 100),
                                                    (int)(BattleManager.Instance.battleData.difficultSizeMax * 100),
                                                    UserProfileManager.instance.energy,
                                                    BattleManager.Instance.battleData.cost,
                                                    "not_applicable",
                                                    "not_applicable",
                                                    challengeType == ChallengeType.Defend ? true : false);

        // The transaction id appends hour, minute, second and millisecond with no separators, so
        // 9:05:07.042 gives 95742.
        string tx_id = "pvp_battle_start_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
        AnalyticsLogger.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.MATCH_ARENA_START, AnalyticsLogger.EItemFrom.INVENTORY,
            AnalyticsLogger.EItemTo.GAME, AnalyticsLogger.instance.lastMatchSessionId, null, "energy", false, "energy", 
            "energy", BattleManager.Instance.battleData.cost, tx_id, string.Empty);

        // The server start request is sent last, after the energy use has been logged.
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunPVPStartBattle());
        yield return null;
    }
    
    /// <summary>
    /// Replaces the score with a total of -1 and runs the normal finish path directly. With -1 the
    /// player loses whenever the defender score is 0 or more. Since OnGameFinished unsubscribes
    /// itself, a later finish event from BattleManager does not run it again.
    /// </summary>
    public void ForceQuitBattle() {
        isForceQuitBattle = true;
        GameResult gameResult = BattleManager.Instance.gameResult;
        gameResult.gameScoreResult = new GameScoreResult();
        gameResult.gameScoreResult.totalScore = -1;
        OnGameFinished(gameResult);
    }

    /// <summary>
    /// Fixed English names for arena ids 1 to 6, used in analytics map ids such as Arena_Beach. Any
    /// other id gives an empty name, so the map id becomes just Arena_.
    /// </summary>
    public static string GetArenaName(int id)
    {
        string name = string.Empty;
        switch (id)
        {
            case 1:
                name = "First steps";
                break;
            case 2:
                name = "Beach";
                break;
            case 3:
                name = "Camping";
                break;
            case 4:
                name = "On the road";
                break;
            case 5:
                name = "Restaurant";
                break;
            case 6:
                name = "Circus";
                break;
            default:
                break;
        }
        return name;
    }

    /// <summary>
    /// Opens the star box on the server. checkTutorial is true only when the first-box tutorial id
    /// is configured, that tutorial is not completed, and the one before it is. With id 30 that
    /// means 30 is incomplete and 29 is complete.
    /// </summary>
    public void StartOpenArenaBox() {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

        bool checkTutorial = false;
        int tutorialID = -1;
        if (GameConfig.TryGetValue("tutorial_id_for_1st_arena_gacha_box_open", ref tutorialID)) {
            if (!TutorialProgressRecorder.IsTutorialCompleted(tutorialID)) {
                if (TutorialProgressRecorder.IsTutorialCompleted(tutorialID - 1)) {
                    checkTutorial = true;
                }
            }
        }

        // The reply goes to OnFinishOpenArenaBox, which then waits for the mail attachments before
        // the box is shown.
        PVPProxyManager.instance.onFinishOpenArenaBox += OnFinishOpenArenaBox;
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunPVPOpenBox(checkTutorial));
    }

    /// <summary>
    /// Sends the chosen dobbles and powers to the server as the player's defend setting.
    /// </summary>
    public void StartAttackSetting(List<string> dobbles, List<string> powers) {
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunSetDeffendSetting(dobbles, powers));
    }

    public void StartGetWatchVedioreward(int gold, int exp) {
        // The flag stays false until OnFinishAdReward applies the gold and experience from the
        // reply.
        isFinishGetADReward = false;
        PVPProxyManager.instance.onFinishGetAdReward += OnFinishAdReward;
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetPVPVideoReward(gold, exp));
    }
    

    /// <summary>
    /// Returns the cost of the next skip. The lookup key is skippedPlayerCount + 1, capped at
    /// pvpSkipCosts.Count. For example, with 3 entries and 5 skips made, key 3 is used, so the last
    /// tier repeats.
    /// </summary>
    public static int GetSkipCost() {
        int cost = 0;
        if (UserProfile.current.gameInfo.skippedPlayerCount + 1 > PVPDataManager.instance.pvpSkipCosts.Count) {
            cost = PVPDataManager.instance.pvpSkipCosts[PVPDataManager.instance.pvpSkipCosts.Count];
        }
        else {
            cost = PVPDataManager.instance.pvpSkipCosts[UserProfile.current.gameInfo.skippedPlayerCount + 1];
        }
        return cost;
    }

    /// <summary>
    /// The star box index cycles through the arena's box list as boxNum modulo its length, so with
    /// 4 boxes and boxNum 9, box 1 is next. The box is openable when the player's stars reach that
    /// box's cost. The result is false when the box status or the arena's box list is missing.
    /// </summary>
    public bool GetIsBoxOpenable() {
        List<PVPArenaBoxInfo> boxDataList = null;
        if (curBoxStatusInfo != null && PVPDataManager.instance.pvpArenaBoxInfos.TryGetValue(PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint), out boxDataList)) {
            int currentNumber = curBoxStatusInfo.boxNum % boxDataList.Count;
            if (UserProfile.current.gameInfo.pvpStar >= boxDataList[currentNumber].cost) {
                return true;
            }
        }
        return false;
    }

    public bool GetIsEarnBoxFull() {
        return false;
    }

    /// <summary>
    /// Counts slots that hold a box (boxIndex not -1). A null dictionary counts as 0, which covers
    /// the first comparison after startup.
    /// </summary>
    public int GetEarnBoxNum(Dictionary<int, ArenaBoxEarnBoxStatusInfo> statusInfo) {
        int earnedBoxCount = 0;
        if (statusInfo != null) {
            foreach (KeyValuePair<int, ArenaBoxEarnBoxStatusInfo> pair in statusInfo) {
                if (pair.Value != null && pair.Value.boxIndex != -1) {
                    earnedBoxCount++;
                }
            }
        }
        return earnedBoxCount;
    }

    /// <summary>
    /// Maps box ids to gacha analytics contexts. The tutorial box and unknown ids fall back to
    /// GACHA_ARENA_SMALL, and the platinum shop box is logged as GACHA_SHOP_GOLD.
    /// </summary>
    public static AnalyticsLogger.EContext GetContextID(string boxID) {
        AnalyticsLogger.EContext context = AnalyticsLogger.EContext.GACHA_ARENA_SMALL;
        switch (boxID) {
            case "Bx_Tutorial":
                context = AnalyticsLogger.EContext.GACHA_ARENA_SMALL;
                break;
            case "Bx_Battle_Small":
                context = AnalyticsLogger.EContext.GACHA_ARENA_SMALL;
                break;
            case "Bx_Battle_Big":
                context = AnalyticsLogger.EContext.GACHA_ARENA_BIG;
                break;
            case "Bx_Battle_Giant":
                context = AnalyticsLogger.EContext.GACHA_ARENA_GIANT;
                break;
            case "Bx_Shop_Bronze":
                context = AnalyticsLogger.EContext.GACHA_SHOP_BRONZE;
                break;
            case "Bx_Shop_Silver":
                context = AnalyticsLogger.EContext.GACHA_SHOP_SILVER;
                break;
            case "Bx_Shop_Platinum":
                context = AnalyticsLogger.EContext.GACHA_SHOP_GOLD;
                break;
            case "Bx_Arena_Gold":
                context = AnalyticsLogger.EContext.GACHA_ARENA_STAR;
                break;
            default:
                break;
        }
        return context;
    }

    /// <summary>
    /// A tip is due only when the slots are full and the tips record still asks for tips.
    /// </summary>
    public bool GetIsTriggerNoSlot() {
        bool isFull = TournamentController.instance.GetIsEarnBoxFull();
        bool shouldShowTips = ArenaBoxSlotFullTipsShowRecords.shouldShowTips;
        return isFull && shouldShowTips;
    }

    /// <summary>
    /// The same check for the star box, where having enough stars to open it counts as full.
    /// </summary>
    public bool GetIsTriggerNoStarSlot() {
        bool isFull = TournamentController.instance.GetIsBoxOpenable();
        bool shouldShowTips = ArenaBoxSlotFullTipsShowRecords.shouldShowTips;
        return isFull && shouldShowTips;
    }

    /// <summary>
    /// Counts entries while the slot condition holds, cycling from 1 to 5. A stored 5, or the -1
    /// written by ResetAllBoxRecorder, starts again at 1.
    /// </summary>
    public void SaveBattleBoxRecorder() {
        int enterCount = PlayerPrefs.GetInt(GetRecordFile(FILE_NO_SLOT_ENTER_RECORD), 0);
        if (enterCount >= 5 || enterCount < 0) {
            enterCount = 0;
        } 
        PlayerPrefs.SetInt(GetRecordFile(FILE_NO_SLOT_ENTER_RECORD), ++enterCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same cycle for the star box counter: 3 becomes 4, 5 becomes 1 and -1 becomes 1.
    /// </summary>
    public void SaveStarBoxRecorder() {
        int enterCount = PlayerPrefs.GetInt(GetRecordFile(FILE_NO_STAR_SLOT_ENTER_RECORD), 0);
        if (enterCount >= 5 || enterCount < 0) {
            enterCount = 0;
        } 
        PlayerPrefs.SetInt(GetRecordFile(FILE_NO_STAR_SLOT_ENTER_RECORD), ++enterCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes -1 instead of deleting the keys, so the first save after a reset stores 1.
    /// </summary>
    public void ResetAllBoxRecorder() {
        PlayerPrefs.SetInt(GetRecordFile(FILE_NO_STAR_SLOT_ENTER_RECORD), -1);
        PlayerPrefs.SetInt(GetRecordFile(FILE_NO_SLOT_ENTER_RECORD), -1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Total stars earned in the current box cycle: the costs of boxes already opened in this cycle
    /// plus the stars held now. With costs [10, 20, 30], boxNum 5 and 7 stars held, 5 mod 3 is 2,
    /// so the total is 10 + 20 + 7 = 37.
    /// </summary>
    public static int GetTotalStarEarn() {
        List<PVPArenaBoxInfo> boxDataList = null;
        PVPDataManager.instance.pvpArenaBoxInfos.TryGetValue(PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint), out boxDataList);
        int currentCost = UserProfile.current.gameInfo.arenaBoxStatusInfo.boxNum % boxDataList.Count;
        
        int starsToBeConsumed = 0;
        for (int i=0; i<currentCost; i++) {
            starsToBeConsumed += boxDataList[i].cost;
        }
        starsToBeConsumed += UserProfile.current.gameInfo.pvpStar;
        return starsToBeConsumed;
    }

    /// <summary>
    /// The chain continues in OnFinishGetLevelUpReward, which waits for the mail attachments before
    /// the reward box is shown.
    /// </summary>
    public void GetLevelUpReward() {      
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetLevelUpReward());
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        PVPProxyManager.instance.onFinishGetLevelUpReward += OnFinishGetLevelUpReward;
    }

    /// <summary>
    /// Name of one player's entry inside the defense record JSON, formed as serverId_id.
    /// </summary>
    private static string GetRecordHead(string playfabID) { 
        string head = NetAPI.gameApiClient.serverId + "_" + playfabID;
        return head;
    }

    /// <summary>
    /// Stores the times of all given defense results as one pipe-separated string under this
    /// player's entry and writes the table as JSON. The table is built new on each call, so the
    /// stored JSON holds only the entry passed last.
    /// </summary>
    public static void SaveDefenseRecords(Dictionary<int, AiPVPBattleResultInfo> defenseInfos, string id = "fas") {
        string head = GetRecordHead(id);
        string record = string.Empty;
        Hashtable hash = new Hashtable();
        hash[head] = new Hashtable();

        foreach(var info in defenseInfos) {
            // Times 100, 250 and 300 give 100|250|300 once the trailing pipe is trimmed. No
            // results give an empty string.
            record += info.Value.gameInfo.time.ToString() + "|";
        }
        record = record.TrimEnd(new char[] {'|' });
        hash[head] = record;

        string result = URL_JSON.JsonEncode(hash);
        PlayerPrefs.SetString(TournamentController.FILE_DEFENSE_RECORD, result);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the defense results whose time is not in the saved list for this entry, that is, the
    /// ones not reported yet. With 100|250 saved and results at 100, 250 and 400, only the result
    /// at 400 comes back. With no saved key or entry, every result counts as new.
    /// </summary>
    public static List<AiPVPBattleResultInfo> GetDefenseRecord(Dictionary<int, AiPVPBattleResultInfo> defenseInfos, string id = "fas") {
        string head = GetRecordHead(id);
        List<AiPVPBattleResultInfo> result = new List<AiPVPBattleResultInfo>();

        string record = null;
        if (PlayerPrefs.HasKey(TournamentController.FILE_DEFENSE_RECORD)) { 
            string encodedString = PlayerPrefs.GetString(TournamentController.FILE_DEFENSE_RECORD);
            Hashtable hash = URL_JSON.JsonDecode(encodedString) as Hashtable;
            if (hash.ContainsKey(head)) {
                record = hash[head] as string;
            }
        }
        
        List<string> times = new List<string>();
        if (!string.IsNullOrEmpty(record)) {
            string[] replayID = record.Split('|');
            for (int i=0; i<replayID.Length; i++) {
                times.Add(replayID[i]);
            }
        }

        foreach (var info in defenseInfos) {
            if (!times.Contains(info.Value.gameInfo.time.ToString())) {
                result.Add(info.Value);
            }
        }
        return result;
    }
    
    /// <summary>
    /// Gems needed to open a box now: minutes left divided by the configured factor (10 when
    /// absent), rounded up. 25 minutes with factor 10 costs 3 gems; 0 minutes costs 0.
    /// </summary>
    public static int GetOpenNowGemCost(int minLeft) {
        int cost = 10;
        if (!GameConfig.TryGetValue("BATTLEBOX_TIMECOST_FACTOR", ref cost)) {
            cost = 10;
        }
        int needGems = (int)Mathf.CeilToInt((float)minLeft/cost);
        return needGems;
    }

    public void TutorialAddStar(int starNum) {
        // The callback receives the new box number, marks the tutorial star step as done and
        // refreshes the box progress on the main page.
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunTutorialAddStar(starNum, (int ret) => { 
            TutorialActions.isArenaStarAdded = true;
            uiSceneTournament.uiLayoutPVPMainPage.RefreshBoxProcess(ret);
            Debugger.Log("cur box num:" + ret);
        }));
    }

    #region battle result and reward displaying
    // Game Result
    private void OnGameFinished(GameResult result) {
        // Handles the end of a battle. It unsubscribes first so it runs once per battle, even
        // though ForceQuitBattle can also call it. It caps the star gain, settles the result,
        // builds both reward lists, shows or skips the result menu, starts the upload and the rate
        // status sync, and generates the key reward pool.
        BattleManager.Instance.onGameFinished -= OnGameFinished;
        DobbleInBattle.instance.uidobbleInBattle.ClearDobbleAndSkill();

        UISceneTournament.isFromPVPResult = true;

        isFinishUpLoadBattleResult = false;

        curBattleStarEarn = result.starCount;

        List<PVPArenaBoxInfo> boxDataList = null;
        PVPDataManager.instance.pvpArenaBoxInfos.TryGetValue(PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint), out boxDataList);
        // The same box cycle index as in GetIsBoxOpenable: boxNum modulo the number of boxes in
        // the player's arena.
        int currentBoxNumber = curBoxStatusInfo.boxNum % boxDataList.Count;

        // Stars count only when no box timer is running and the current box is not already paid
        // for, and the gain is capped at the shortfall. With cost 10, 8 held and 3 earned, the
        // actual gain is 2; with cost 10, 5 held and 3 earned, it is 3.
        if (curBoxStatusInfo.nextPickTime > TimeManager.instance.serverStampMillisecondsBySystem) {
            //寶箱時間還沒結束
            curActualBattleStarEarn = 0;
        }
        else if (UserProfile.current.gameInfo.pvpStar >= boxDataList[currentBoxNumber].cost) {
            //水晶已經夠多了
            curActualBattleStarEarn = 0;
        }
        else if (boxDataList[currentBoxNumber].cost - UserProfile.current.gameInfo.pvpStar < curBattleStarEarn) {
            //獲得星星大於所需星星數
            curActualBattleStarEarn = boxDataList[currentBoxNumber].cost - UserProfile.current.gameInfo.pvpStar;
        }
        else {
            curActualBattleStarEarn = curBattleStarEarn;
        }

        Debugger.Log("<color=green>[TournamentController]Start OnGameFinish</color>");

        // Must run after the battle so the AI controller's final score is available. The stored
        // defender info is updated in place.
        _curDefenderAiPlayerInfo = GetRivalAIPVPplayerInfo();      
        Debugger.Log("<color=green>[TournamentController]Get rival ai player info success</color>");
        _curAiPVPPlayerGameInfo = GetAIPVPPlayerGameInfo();
        Debugger.Log("<color=green>[TournamentController]Get ai player game info success</color>");

        // Replaces the 0 set at battle start with the real total, or with -1 after a forced quit.
        _curAttackerAiPVPPlayerInfo.score = result.gameScoreResult.totalScore;

        LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

        //剛進遊戲self tie的問題
        bool checkTutorial = false;
        // While the first star box tutorial is still incomplete, a score of 0 is raised to the
        // defender's score plus one, so that battle always ends as a win.
        int tutorialID = -1;
        if (GameConfig.TryGetValue("tutorial_id_for_1st_arena_gacha_box_open", ref tutorialID)) {
            if (!TutorialProgressRecorder.IsTutorialCompleted(tutorialID)) {
                checkTutorial = true;
            }
        }
        if (checkTutorial) {
            if (_curAttackerAiPVPPlayerInfo.score == 0) {
                _curAttackerAiPVPPlayerInfo.score = _curDefenderAiPlayerInfo.score + 1;
            }
        }

        AiPVPBattleResultInfo info = new AiPVPBattleResultInfo();
        info.attackerInfo = _curAttackerAiPVPPlayerInfo;
        info.defenderInfo = _curDefenderAiPlayerInfo;
        info.defenderAiInfo = _curDefenderAiBattleInfo;
        // Mode and theme ids are passed as strings. curThemeData must be set by this point because
        // it is read directly.
        info.gameInfo = new AiPVPGameInfo { modeId = curBattleData.id.ToString(), themeId = curThemeData.id.ToString(), challengeType = challengeType };

        _curResultType = UIDialogDuelResult.EResult.Draw;
        UIDialogDuelResult.EResult opponentResult = UIDialogDuelResult.EResult.Draw;
        isGetArenaStar = false;
        // Higher score wins. On equal scores the higher duel point wins, and only equal duel
        // points give a draw. For example, scores 12 and 12 with duel points 300 and 280 are a
        // win.
        if (_curAttackerAiPVPPlayerInfo.score > _curDefenderAiPlayerInfo.score) {
            _curResultType = UIDialogDuelResult.EResult.Win;
            opponentResult = UIDialogDuelResult.EResult.Lose;
        }
        else if (_curAttackerAiPVPPlayerInfo.score < _curDefenderAiPlayerInfo.score) {
            _curResultType = UIDialogDuelResult.EResult.Lose;
            opponentResult = UIDialogDuelResult.EResult.Win;
        }
        else if (_curAttackerAiPVPPlayerInfo.duelPoint > _curDefenderAiPlayerInfo.duelPoint) {
            _curResultType = UIDialogDuelResult.EResult.Win;
            opponentResult = UIDialogDuelResult.EResult.Lose;
        }
        else if (_curAttackerAiPVPPlayerInfo.duelPoint < _curDefenderAiPlayerInfo.duelPoint) {
            _curResultType = UIDialogDuelResult.EResult.Lose;
            opponentResult = UIDialogDuelResult.EResult.Win;
        }
        else {
            _curResultType = UIDialogDuelResult.EResult.Draw;
            opponentResult = UIDialogDuelResult.EResult.Draw;
        }

        _curPlayerRewards.Clear();
        _curOpponentRewards.Clear();

        // Keys collected are read back from the KEY goal set up in StartBattleProcess. Without
        // such a goal the count is 0.
        if (BattleManager.Instance.battleData.extraGoalDic.ContainsKey(EExtraGoal.KEY)) {
            curKeyEarn = ((GoalData)(BattleManager.Instance.battleData.extraGoalDic[EExtraGoal.KEY])).currentCount;
        }
        else {
            curKeyEarn = 0;
        }

        ItemInfo reward0 = new ItemInfo();
        reward0.id = "DuelPoint";
        reward0.type = ItemType.DuelPoint;
        // Duel point, experience and gold rewards come from PVPFomula based on the result. The
        // duel point reward also depends on both players' duel points.
        reward0.count = PVPFomula.GetArenaDuelPointReward(_curAttackerAiPVPPlayerInfo.duelPoint, _curDefenderAiPlayerInfo.duelPoint, _curResultType, true);
        _curPlayerRewards.Add(reward0);

        ItemInfo reward1 = new ItemInfo();
        reward1.id = "Experience";
        reward1.type = ItemType.Experience;
        reward1.count = PVPFomula.GetArenaEXPReward(_curResultType, true);
        _curPlayerRewards.Add(reward1);

        ItemInfo reward2 = new ItemInfo();
        reward2.id = "SC";
        reward2.type = ItemType.Gold;
        reward2.count = PVPFomula.GetArenaGoldReward(curArenaInfo.arenaId, _curResultType, true);
        // After a loss each collected key turns into keyToGold gold. With 3 keys and keyToGold 20,
        // the gold reward grows by 60.
        if (_curResultType == UIDialogDuelResult.EResult.Lose && curKeyEarn > 0) {
            reward2.count += BoxRewardPoolConfig.keyToGold * curKeyEarn;
        }
        _curPlayerRewards.Add(reward2);

        ItemInfo reward3 = new ItemInfo();
        reward3.id = "DobbleStar";
        reward3.type = ItemType.PVPStar;
        // Uses the capped star gain from above, not the raw star count of the battle.
        reward3.count = curActualBattleStarEarn;
        _curPlayerRewards.Add(reward3);

        info.rewards = _curPlayerRewards;

        // Opponent rewards are all zero and follow the same four-slot layout as the player's list
        // sent with the upload.
        ItemInfo reward0b = new ItemInfo();
        reward0b.id = "DuelPoint";
        reward0b.type = ItemType.DuelPoint;
        reward0b.count = 0;
        _curOpponentRewards.Add(reward0b);

        ItemInfo reward1b = new ItemInfo();
        reward1b.id = "Experience";
        reward1b.type = ItemType.Experience;
        reward1b.count = 0;
        _curOpponentRewards.Add(reward1b);

        ItemInfo reward2b = new ItemInfo();
        reward2b.id = "SC";
        reward2b.type = ItemType.Gold;
        int opponentArenaIndex = PVPDataManager.instance.GetArenaByDuelPoint(_curDefenderAiPlayerInfo.duelPoint);
        reward2b.count = 0;
        _curOpponentRewards.Add(reward2b);

        ItemInfo reward3b = new ItemInfo();
        reward3b.id = "DobbleStar";
        reward3b.type = ItemType.PVPStar;
        reward3b.count = 0;
        _curOpponentRewards.Add(reward3b);

        // The result menu opens after a normal finish, and also after a forced quit when the game
        // mode is AI_PVP. Otherwise the battle session closes and the arena loads straight away.
        if (!isForceQuitBattle || BattleManager.Instance.gameMode == EGameMode.AI_PVP) {
            UIDuelGameResultMenu.instance.ShowGameResultMenu(info);
            UIDuelGameResultMenu.instance.onClickOk = OnClickOkDuelResult;
            UIDuelGameResultMenu.instance.onClickRematch = OnClickRematchDuelResult;
        }
        else {
            GameManager.instance.battleSession.SetActive(false);
            StartCoroutine(StartLoadingToMainPage());
        }

        // Builds a debug line with each reward's id and the profile total expected after it, for
        // example DuelPoint:320 for 300 held and 20 won.
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < _curPlayerRewards.Count; i++) {
            int expectData = 0;
            switch (_curPlayerRewards[i].type) {
                case ItemType.Unknown:
                    break;
                case ItemType.Gold:
                    expectData = UserProfile.current.gameInfo.gold + _curPlayerRewards[i].count;
                    break;
                case ItemType.Experience:
                    expectData = UserProfile.current.gameInfo.experience + _curPlayerRewards[i].count;
                    break;
                case ItemType.DuelPoint:
                    expectData = UserProfile.current.gameInfo.duelpoint + _curPlayerRewards[i].count;
                    break;
                case ItemType.PVPStar:
                    expectData = UserProfile.current.gameInfo.pvpStar + _curPlayerRewards[i].count;
                    break;
                default:
                    break;
            }
            sb.Append(_curPlayerRewards[i].id + ":");
            sb.Append(expectData + " ");
        }

        Debugger.Log("<color=green>[Tournament]expect info:" + sb + "</color>");

        // Records the duel point and arena before the upload so analytics can compare them with
        // the values after it.
        AnalyticsLogger.instance.lastDuelPoint = UserProfile.current.gameInfo.duelpoint;
        AnalyticsLogger.instance.lastArenaId = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);

        // The reply arrives in OnFinishUploadBattleResult, which has been subscribed since Awake.
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunUpLoadBattleResult(_curPlayerRewards, _curOpponentRewards,
                                                                                               _curAttackerAiPVPPlayerInfo,
                                                                                               _curAiPVPPlayerGameInfo, 
                                                                                               _curDefenderAiPlayerInfo,
                                                                                               _curDefenderAiBattleInfo,
                                                                                               curBattleData.id.ToString(),
                                                                                               curThemeData.id.ToString(),
                                                                                               string.Empty,
                                                                                               challengeType));

        Debugger.Log("<color=green>[TournamentController]Start Upload PVP Result</color>");

        // Rate status is kept only for the running app version. The first battle on a new version
        // clears the old entries before adding a fresh counter.
        Dictionary<string, RateStatusInfo> rateStatusInfos = UserProfile.current.gameInfo.rateStatusInfos;        
        RateStatusInfo rateStatus;
        if (!rateStatusInfos.TryGetValue(Application.version, out rateStatus)) {
            rateStatus = new RateStatusInfo();
            rateStatusInfos.Clear();
            rateStatusInfos.Add(Application.version, rateStatus);
        }
        // Counts wins toward the rating prompt, then uploads the whole rate status dictionary.
        if (result.isWin) {
            rateStatus.ratePVPWinCounter++;
        }
        PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunUpLoadRateStatusInfo(UserProfile.current.gameInfo.rateStatusInfos));
        
        // Generates this battle's key reward pool and top reward list for the player's arena, with
        // 1 top reward and 3 normal rewards unless config gives other values.
        int levelIndex = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
        int rewardTop = 1;
        int rewardNormal = 3;
        GameConfig.TryGetValue("Key_rewards_top_max", ref rewardTop);  
        GameConfig.TryGetValue("Key_rewards_normal", ref rewardNormal);
        BoxRewardPoolConfig.TryGenerateRewardBox(levelIndex, rewardTop, rewardNormal, out RewardSystemController.instance.rewardPool, 
            out RewardSystemController.instance.topRewardList);

        int keyComboSum = 0;
        int totalKeys = 0;
        float averageCombo = 0; 
        foreach (var val in result.gameplayComboStorage) {
            totalKeys += val.Value;
            keyComboSum += val.Key * val.Value;
        }
        averageCombo = totalKeys == 0 ? 0 : keyComboSum / totalKeys;
    }

    /// <summary>
    /// After a win or a draw, opens the key reward box dialog with the collected key count and
    /// wires its buttons. After a loss, goes straight back to the arena.
    /// </summary>
    void OnClickOkDuelResult() {
        Debugger.Log("Result Click Ok");
        AudioManager.Instance.PlayBGM("m_menu", 1f, true, true);
        if (_curResultType != UIDialogDuelResult.EResult.Lose) {
            UIManager.instance.Open("UIDialogBoxOpening", curKeyEarn);
            UIManager.instance.GetUIComponent<UIDialogBoxOpening>("UIDialogBoxOpening").OnClickOk = OnClickBoxOpenOk;
            UIManager.instance.GetUIComponent<UIDialogBoxOpening>("UIDialogBoxOpening").OnClickWatchAD = RewardSystemController.instance.OnClickWatchAD;
            UIManager.instance.GetUIComponent<UIDialogBoxOpening>("UIDialogBoxOpening").OnClickBuy = RewardSystemController.instance.OnClickBuyKey;
            UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.KEY_REWARD;
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        }
        else {
            OnClickBoxOpenOk();
        }
    }
    
    /// <summary>
    /// Closes the box dialog only after a win, then resumes resource update tasks, hides the battle
    /// session and starts the arena loading.
    /// </summary>
    void OnClickBoxOpenOk() {
        Debugger.Log("Result Click Ok");
        if (_curResultType == UIDialogDuelResult.EResult.Win) {
            UIManager.instance.Close("UIDialogBoxOpening");
        }
        ResourceManager.instance.ResumeUpdateTasks();
        GameManager.instance.battleSession.SetActive(false);

        StartCoroutine(StartLoadingToMainPage());
    }

    /// <summary>
    /// Shows the arena scene and its loading layout, waits for isFinish, logs the measured sync
    /// time, and restores the page and screen type that match the challenge type.
    /// </summary>
    IEnumerator StartLoadingToMainPage() {
        uiSceneTournament.uiLayoutArenaLoading.isFinish = false;
        UIManager.instance.GetUIComponent<UIBase>("UISceneTournament").Show();
        UIManager.instance.Open("UIFixedPlayerInfo");
        uiSceneTournament.uiLayoutArenaLoading.gameObject.SetActive(true);

        while (!uiSceneTournament.uiLayoutArenaLoading.isFinish) {
            yield return null;
        }
        double totalSec = MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutArenaLoading.watch.Elapsed.TotalSeconds;
        Debugger.Log(string.Format("<color=yellow>[Track]From Battle to Arena sever sync time {0:F2} seconds</color>", totalSec));
        AnalyticsLogger.instance.LogLoadingTime(AnalyticsLogger.EScreenType.BATTLE_SCENE, AnalyticsLogger.EScreenType.ARENA, AnalyticsLogger.ELoadingType.server_sync, totalSec);

        if (challengeType == ChallengeType.NomarlBattle) {
            uiSceneTournament.uiLayoutPVPMainPage.gameObject.SetActive(true);
            UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA;                       
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BUTTON);  
        }
        else if (challengeType == ChallengeType.Defend) {
            UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA_REVENGE;     
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BUTTON);           
        }
    }

    /// <summary>
    /// A rematch needs at least 1 energy unless unlimited energy time is active (time left other
    /// than -1); otherwise the buy energy dialog opens. It spends the configured energy per match,
    /// 1 by default, then reuses the revenge path against the same defender, so the rematch runs as
    /// a Defend challenge.
    /// </summary>
    void OnClickRematchDuelResult() {
        Debugger.Log("Result Click Rematch");

        if (UserProfileManager.instance.energy < 1 && EnergyManager.instance.GetUnlimtedEnergyTimeLeft() == -1) {
            UIDialogBuyEnergy.ShowDialog();
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);
            return;
        }

        int consumedAmount = 1;
        GameConfig.TryGetValue("EnergyCostPerMatch", ref consumedAmount);
        EnergyManager.instance.UseEnergy(consumedAmount);

        UIManager.instance.GetUIComponent<UIBase>("UISceneTournament").Show();
        uiSceneTournament.uiLayoutPVPRecordPage.gameObject.SetActive(true);
        UIDuelGameResultMenu.instance.DestryDialog();

        StartRevengebattle(_curDefenderAiPlayerInfo);
    }
    #endregion

    #region PVP RUN PROCESS
    /// <summary>
    /// Applies the gold and experience values from the reply, saves the profile, and only then sets
    /// the finished flag that callers wait on.
    /// </summary>
    void OnFinishAdReward (int curGoldNum, int curExp) {  
        PVPProxyManager.instance.onFinishGetAdReward -= OnFinishAdReward;
        UserProfileManager.instance.UpdateExperience(curExp);
        UserProfileManager.instance.UpdateGold(curGoldNum);
        UserProfileManager.instance.Save();
        isFinishGetADReward = true;
        Debugger.Log(string.Format("<color=green>get AD reward update userprofile</color>", curGoldNum, curExp));
    }
    /// <summary>
    /// After a paid skip, updates gold, counts the skip, shows the cost of the next one and starts
    /// a new match search.
    /// </summary>
    void OnFinishSkip(int count, int gold, ErrorCode e) {
        UserProfileManager.instance.UpdateGold(gold);
        UserProfile.current.gameInfo.skippedPlayerCount++;
        int cost = GetSkipCost();
        uiSceneTournament.uiLayoutPVPMainPage.RefreshSkipCost(cost);
        StartPVPMatching();
    }

    /// <summary>
    /// Revenge path: stores the defender's AI battle data and starts the battle immediately. The
    /// rival info set by StartRevengebattle is kept, not replaced by the reply.
    /// </summary>
    void OnFinishGetAiBattleInfo(AiPVPPlayerInfo aiPlayerInfo, AiBattleInfo aiBattleInfo, ErrorCode e) {
        PVPProxyManager.instance.onFinishGetAiBattleInfo -= OnFinishGetAiBattleInfo;
        LoadingManager.instance.HideLoading();
        _curDefenderAiBattleInfo = aiBattleInfo;
        Startbattle(curDefenderAiBattleInfo);
    }

    /// <summary>
    /// Applies gold when the reply carries a value, and sets the skip count from the reply or
    /// resets it to 0 when there is none. It then stores the opponent id and fetches that
    /// opponent's AI data.
    /// </summary>
    void OnFinishPVPMatching(string id, int? count, int? gold, ErrorCode e) {
        isFinishDuel = false;
        PVPProxyManager.instance.onFinishPVPMatch -= OnFinishPVPMatching;
        if (gold.HasValue) {
            UserProfileManager.instance.UpdateGold(gold.Value);
            UserProfileManager.instance.Save();
        }
        if (count.HasValue) {
            UserProfile.current.gameInfo.skippedPlayerCount = count.Value;
            uiSceneTournament.uiLayoutPVPMainPage.RefreshSkipCost(GetSkipCost());
        }
        else {
            UserProfile.current.gameInfo.skippedPlayerCount = 0;
            uiSceneTournament.uiLayoutPVPMainPage.RefreshSkipCost(GetSkipCost());
        }

        Debugger.Log("match opponet:" + id);

        UserProfile.current.gameInfo.currentOpponentId = id;

        StartGetPlayerAIInfo(id);
    }

    /// <summary>
    /// Matching path: keeps both opponent infos and shows the opponent without starting a battle.
    /// Loading is hidden only when the battle result fetch has also finished and the reward
    /// tutorial flag allows it. OnFinishGetBattleResult checks the mirror condition, so whichever
    /// reply comes second hides it.
    /// </summary>
    void OnFinishGetAiBattleInfoNew(AiPVPPlayerInfo aiPlayerInfo, AiBattleInfo aiBattleInfo, ErrorCode e) {
        PVPProxyManager.instance.onFinishGetAiBattleInfo -= OnFinishGetAiBattleInfoNew;
        uiSceneTournament.uiLayoutPVPMainPage.SetIsMatching(false);
        if (isFinishGetPVPBattleResult && TutorialActions.isRewardBack) {
            LoadingManager.instance.HideBlock();
            LoadingManager.instance.HideLoading();
        }
        _curDefenderAiPlayerInfo = aiPlayerInfo;
        _curDefenderAiBattleInfo = aiBattleInfo;
        uiSceneTournament.uiLayoutPVPMainPage.Init(_curDefenderAiPlayerInfo);
        isFinishGetAIInfo = true;
    }

    /// <summary>
    /// Applies a fresh server snapshot: profile values, star box status, earned box slots and
    /// defense history. preStarNum and preBoxStatusInfo keep the values from before this update.
    /// </summary>
    void OnFinishGetBattleResult(UserDataTemplate userDataTemplate, 
                                 AiPVPArenaBoxStatusInfo boxStatus, 
                                 Dictionary<int, AiPVPBattleResultInfo> attackinfos, 
                                 Dictionary<int, AiPVPBattleResultInfo> defenseInfos, 
                                 Dictionary<int, ArenaBoxEarnBoxStatusInfo> pvpbattleBoxstatus, 
                                 int pvpBattleBoxRecord,
                                 ErrorCode e) {
        
        PVPProxyManager.instance.onFinishGetBattleResult -= OnFinishGetBattleResult;
        if (isFinishGetAIInfo && TutorialActions.isRewardBack) {
            LoadingManager.instance.HideBlock();
            LoadingManager.instance.HideLoading();
        }

        preStarNum = UserProfile.current.gameInfo.pvpStar;
        this.userDataTemplate = userDataTemplate;

        preBoxStatusInfo = curBoxStatusInfo;
        curBoxStatusInfo = boxStatus;

        List<AiPVPBattleResultInfo> attackList = new List<AiPVPBattleResultInfo>(attackinfos.Values);
        List<AiPVPBattleResultInfo> defenseList = new List<AiPVPBattleResultInfo>(defenseInfos.Values);

        uiSceneTournament.uiLayoutPVPMainPage.InitArenaBoxInfo();

        // When returning from a battle the box progress is not refreshed here; otherwise the page
        // shows the new star count and box status.
        if (!UISceneTournament.isFromPVPResult) {
            uiSceneTournament.uiLayoutPVPMainPage.RefreshBoxProcess(userDataTemplate.pvpStar, boxStatus);
        }

        curBoxEarnStatusInfo = pvpbattleBoxstatus;
        curBattleBoxRecord = pvpBattleBoxRecord;

        uiSceneTournament.uiLayoutPVPBoxEarn.boxStatusInfoDic = curBoxEarnStatusInfo;

        RefreshBoxStatus();
        // Reversed so the record page lists the dictionary's last entries first.
        defenseList.Reverse();
        uiSceneTournament.uiLayoutPVPRecordPage.RefreshDefenseList(defenseList);

        AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.TrophyChange, userDataTemplate.duelPoint);

        isFinishGetPVPBattleResult = true;
        //顯示被打結果
        List<AiPVPBattleResultInfo> resultToBeShowed = null; 
        // Defense results not reported yet. SaveDefenseRecords at the end marks every current one
        // as seen, so each result is reported once.
        resultToBeShowed = GetDefenseRecord(defenseInfos, UserProfile.current.account.id);

        if (resultToBeShowed != null && resultToBeShowed.Count > 0) {
            uiSceneTournament.uiLayoutPVPMainPage.ShowDefenseHint(true);       
            
            int playerWinCount = 0;
            int playerLoseCount = 0;
            int playerWinDobblePoints = 0;
            int playerLoseDobblePoints = 0;

            for (int i=0; i< resultToBeShowed.Count; i++) {
                // Seen from the player as defender: a higher defender score is a defense win and
                // its duel point rewards are summed. Losses add absolute values, so -15 counts as
                // 15. Equal scores count as neither.
                if (resultToBeShowed[i].defenderInfo.score > resultToBeShowed[i].attackerInfo.score) {
                    playerWinCount++;
                    for (int j = 0; j < resultToBeShowed[i].rewards.Count; j++) {
                        if (resultToBeShowed[i].rewards[j].type == ItemType.DuelPoint) {
                            playerWinDobblePoints += resultToBeShowed[i].rewards[j].count;
                        }
                    }
                }
                else if (resultToBeShowed[i].defenderInfo.score < resultToBeShowed[i].attackerInfo.score) {
                    playerLoseCount++;
                    for (int j = 0; j < resultToBeShowed[i].rewards.Count; j++) {
                        if (resultToBeShowed[i].rewards[j].type == ItemType.DuelPoint) {
                            playerLoseDobblePoints += Mathf.Abs(resultToBeShowed[i].rewards[j].count);
                        }
                    }
                }
            }

            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.Defense, resultToBeShowed.Count);
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.DefenseLose, playerLoseCount);
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.DefenseWon, playerWinCount);
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.DefenseTrophiesLose, playerLoseDobblePoints);
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.DefenseTrophiesWon, playerWinDobblePoints);
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.ArenaChange, 1);


            AnalyticsLogger.instance.StartCoroutine(AnalyticsLogger.instance.StartSyncLtdHeader());
        }
        AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.TrophyChange, userDataTemplate.duelPoint);
        SaveDefenseRecords(defenseInfos, UserProfile.current.account.id);
    }
    #endregion

    /// <summary>
    /// Runs the arena entry sequence one step at a time: a key reward notice for older players, new
    /// unlocks, the level-up or arena change dialog, missions and tutorials, then either the rename
    /// tutorial, the free box notice or special offers. Each step waits by polling dialog state
    /// every frame.
    /// </summary>
    public IEnumerator StartInitArena() {
        TutorialConditions.isCloseArenaPopup = false;

        Debugger.Log("[Tournament]Init arena");

        // Captured at the start and passed to CheckSpecialOffer at the end.
        bool isFromPVPResult = UISceneTournament.isFromPVPResult;

        PVPArenaInfo arenaInfo = null;
        PVPDataManager.instance.pvpAreaInfos.TryGetValue
            (PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint), out arenaInfo);
        uiSceneTournament.uiLayoutPVPMainPage.Init(arenaInfo);
        uiSceneTournament.uiLayoutPVPMainPage.Init(_curBattleData);

        // Shown to players who finished tutorials 12 and 9 but not the key reward tutorial.
        // Closing the reward grants the configured gems (100 by default), uploads the tutorial
        // status and opens four help images.
        if (!RewardSystemController.instance.isFinishKeyRewardTutorial &&
            TutorialProgressRecorder.IsTutorialCompleted(12) && 
            TutorialProgressRecorder.IsTutorialCompleted(9)) {

            bool isCloseMessage = false;
            string title = LocalizationManager.Get("LOC_KEYREWARDS_ACTIVEPLAYER_NOTICE_TITLE");
            string message = LocalizationManager.Get("LOC_KEYREWARDS_ACTIVEPLAYER_NOTICE_MSG");

            TournamentController.instance.uiSceneTournament.uiDialogPVPMessage.Init(title, message, 
                LocalizationManager.Get("LOC_OPEN"),
            () => {
                UIDialogGetReward reward = (UIDialogGetReward)MonoSingleton<UIManager>.instance.Open("UIDialogGetReward");
                int addgem = 100;
                GameConfig.TryGetValue("gem_keyreward_tut_for_old_player", ref addgem);
                string s_content = string.Format("{0}", string.Format(LocalizationManager.Get("LOC_GETGEMS"), addgem));
                reward.SetContent(s_content);
                reward.onClickClose += () => {
                    LoadingManager.instance.ShowLoading();
                    LoadingManager.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                    PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetGem(addgem, (int s) => {
                        LoadingManager.instance.HideLoading();
                        Debugger.Log("<color=green>get gem reward success</color>");
                    }));
                                
                    PVPProxyManager.instance.UploadKeyTutorialStatus(true);
                    List<Sprite> tutorials = new List<Sprite>();
			        for (int i=0; i<4; i++) {
				        Sprite tutorial = ResourceManager.instance.GetAsset<Sprite>(string.Format("pvp_key_reward_help_{0}", i+1)); 
				        tutorials.Add(tutorial);
			        }
        	        MonoSingleton<UIManager>.instance.Open("UIDialogKeyRewardHelp", tutorials);
                    isCloseMessage = true;
                };
            });

            // Waits until the close handler has run and the help dialog is no longer open.
            while (!isCloseMessage || UIManager.instance.IsOpen("UIDialogKeyRewardHelp")) {
                yield return null;
            }
        }

        if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0) {
            UIManager.instance.Open("UIDialogNewUnlocked");
        }

        // A separate wait, so it also holds when the dialog was already open before this point.
        while (UIManager.instance.IsOpen("UIDialogNewUnlocked")) {
            yield return null;
        }

        // Both flags start false. The branch below either shows the level-up dialog or marks it
        // closed and runs InitArenaInfo, which sets the arena dialog flag.
        isArenaChangePopupClosed = false;
        isLevelUpPopupClosed = false;
        
        if (UserProfile.current.gameInfo.level > UserProfile.current.gameInfo.levelRewardRecord) {
            ShowLevelUpDialog();
        }
        else {
            isLevelUpPopupClosed = true;
            InitArenaInfo();
        }

        // With a level-up pending, InitArenaInfo runs later from OpenBoxReward once every level is
        // claimed, and that is what lets this loop end.
        while (!isArenaChangePopupClosed || !isLevelUpPopupClosed) {
            yield return null;
        }

        TutorialConditions.isCloseArenaPopup = true;

        dailyMissionNotifyMsg.Clear();
        // Reports the current arena id to the reach-arena mission.
        DailyMissonController.instance.UpdateMission(EMissionType.reach_x_arena, DailyMissonController.ECompareType.ParaXGreater, arenaInfo.arenaId, "-1", 1, dailyMissionNotifyMsg, true);
        uiControlTaskMessage.SetDailyMission(dailyMissionNotifyMsg);
        TutorialManager.instance.OnTrigger(typeof(PlayerReachLevelTutorialTrigger), UserProfile.current.gameInfo.level);

        uiSceneTournament.uiLayoutPVPMainPage._uiFooter.CheckTutorialTrigger();
        EventDispatcher.Instance.DispatchEvent("MainMenuHintUpdate", null);

        Debugger.Log("[Tutorial][@@@@@@@Trigger changename]");
        // Players without a user name and with more than 100 duel points get the rename tutorial
        // instead of the free box and offer checks.
        if (string.IsNullOrEmpty(LoginManager.instance.accountInfo.userName) && UserProfile.current.gameInfo.duelpoint > 100) {
            TutorialConditions.IsOfferFinishPopup = false;
            TutorialManager.instance.OnTrigger(typeof(PlayerNeedToChangeUserName), null);
            TutorialConditions.IsOfferFinishPopup = true;
        }
        else {
            yield return null;
            yield return null;

            // The free box notice and special offers are only considered when no tutorial is
            // running.
            if (!TutorialManager.instance.IsInTutorial) {
                int hasCheckNotification = PlayerPrefs.GetInt(TournamentController.beginCheckFreeBoxKey);

                // The free box notice needs the check flag, enough battles, a free box left and an
                // ad available. Showing it resets both the flag and the battle count.
                if (hasCheckNotification > 0 && 
                    PlayerPrefs.GetInt(battleTimesKey) >= requiredBattleTimes &&
                    ShopDataManager.instance.shopCardBoxData.freeBoxAvailableNum > 0 && 
                    ShopDataManager.instance.IsFreeBoxAdAvailable()){
                    
                    PlayerPrefs.SetInt(TournamentController.beginCheckFreeBoxKey, 0);
                    PlayerPrefs.SetInt(battleTimesKey, 0);

                    UIManager.instance.Open("DialogFreeBoxNotice");
                }
                else {
                    yield return StartCoroutine(CheckSpecialOffer(isFromPVPResult));
                }
            }
            // Shows the task panel after the offer checks, which may have waited for prompts to
            // close.
            MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
        }
        if (TutorialManager.instance.IsInTutorial) {
            TutorialConditions.IsOfferFinishPopup = true;
        }
    }

    public void QuitArena() {
        // Drops pending mission messages when leaving the arena.
        dailyMissionNotifyMsg.Clear();
    }

    /// <summary>
    /// Outside a return from PVP it only updates the trigger. After a battle the trigger state is
    /// read before the update, and if it fired, each store activity marked for the arena is shown
    /// in order, waiting for each prompt to be destroyed before showing the next.
    /// </summary>
    IEnumerator CheckSpecialOffer (bool isFromPVPResult) {
        if (!isFromPVPResult) {
            ShopSpecialOfferTrigger.Update();
            yield break;
        }

        bool isTriggered = ShopSpecialOfferTrigger.IsTriggered();

        ShopSpecialOfferTrigger.Update();

        /**以下是要顯示的dialog*/
        if (!isTriggered) {
            yield break;
        }

        // Nothing is shown when IAP is not initialized or the player has no store activities.
        if (!IAPManager.instance.IsInitialized() || UserProfile.current.gameInfo.listStoreActivities.Count == 0) {
            yield break;
        }

        Dictionary<string, ShopActivityItem> shopActivityDic = ShopDataManager.instance.ShopActivityDic;
        List<string> listStoreActivities = UserProfile.current.gameInfo.listStoreActivities;

        GameManager.instance.promptIndex = -1;

        for (int index = 0; index < listStoreActivities.Count; index++) {
            string id = listStoreActivities[index];
            ShopActivityItem activityItem;
            // Activities missing from the shop data or not marked for the arena are skipped. BOX
            // activities show no prompt.
            if (!shopActivityDic.TryGetValue(id, out activityItem) || !activityItem.isShowAtArena) {
                continue;
            }

            UIDialogShopPrompt dialog = null;
            switch (activityItem.activityItemType) {
                case ShopActivityItem.EActivityItemType.PACK:
                    if (ShopDataManager.instance.PackDisplayList.Exists(o => o.id == activityItem.id)) {
                        dialog = ShowPackPrompt(activityItem);
                        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU,
                              AnalyticsLogger.EScreenType.SALE_POPUP_PACK,
                              AnalyticsLogger.ENavActionType.BOOT_GAME);                    
                    }
                    break;

                case ShopActivityItem.EActivityItemType.BOX:
                    break;

                case ShopActivityItem.EActivityItemType.GEM_ADD_NUM:
                    dialog = ShowGemPrompt(activityItem);
                    AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU,
                          AnalyticsLogger.EScreenType.SALE_POPUP_GEM,
                          AnalyticsLogger.ENavActionType.BOOT_GAME);
                    break;

                case ShopActivityItem.EActivityItemType.GEM_REDUCE_PRI:
                    dialog = ShowGemPrompt(activityItem);
                    break;

                case ShopActivityItem.EActivityItemType.GOLD:
                    dialog = ShowGoldPrompt(activityItem);
                    AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU,
                                AnalyticsLogger.EScreenType.SALE_POPUP_GOLD,
                                AnalyticsLogger.ENavActionType.BOOT_GAME);
                    break;
            }

            if (dialog == null) {
                continue;
            }

            GameObject go = dialog.gameObject;
            // go compares equal to null once Unity destroys the dialog object, which ends the
            // wait.
            while (go != null) {
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// Returns null when the pack has no XML data, so the caller moves on to the next activity.
    /// </summary>
    UIDialogShopPrompt ShowPackPrompt(ShopActivityItem packActivityItem) {
        ShopPackData packData;
        if (!ShopDataManager.instance.PackXmlDic.TryGetValue(packActivityItem.id, out packData)) {
            return null;
        }
        
        UIDialogShopPrompt uiShopPrompt = (UIDialogShopPrompt)UIManager.instance.Open("UIDialogShopPrompt");
        uiShopPrompt.ShowPrompt(ShopActivityItem.EActivityItemType.PACK, null, null);
        uiShopPrompt._specialPanel.InitSpecialPanel(packData, packActivityItem);
        return uiShopPrompt;
    }

    /// <summary>
    /// The title comes from the shop's current gem activity, not from the item passed in. Both gem
    /// activity types are shown as GEM_ADD_NUM.
    /// </summary>
    UIDialogShopPrompt ShowGemPrompt(ShopActivityItem activityItem) {
        List<ShopItem> displayList = ShopDataManager.instance.GemDisplayList;
        if (displayList.Count == 0) {
            return null;
        }
        
        ShopActivityItem titleAiTem = ShopDataManager.instance._currentGemActivityItem;
        string gemTitleStr = LocalizationManager.Get(titleAiTem.titleLOC);

        return ShowPromptDialop(ShopActivityItem.EActivityItemType.GEM_ADD_NUM, gemTitleStr, displayList);
    }

    /// <summary>
    /// The title comes from the shop's current gold activity. An empty display list shows nothing
    /// and returns null.
    /// </summary>
    UIDialogShopPrompt ShowGoldPrompt(ShopActivityItem activityItem) {
        List<ShopItem> displayList = ShopDataManager.instance.GoldDisplayList;
        if (displayList.Count == 0) {
            return null;
        }

        ShopActivityItem titleAiTem = ShopDataManager.instance._currentGoldActivityItem;
        string goldTitleStr = LocalizationManager.Get(titleAiTem.titleLOC);

        return ShowPromptDialop(ShopActivityItem.EActivityItemType.GOLD, goldTitleStr, displayList);
    }

    /// <summary>
    /// Opens the shared prompt dialog and returns it so the caller can wait for it to close.
    /// </summary>
    UIDialogShopPrompt ShowPromptDialop(ShopActivityItem.EActivityItemType type, string titleStr, List<ShopItem> shopItemList) {
        UIDialogShopPrompt uiShopPrompt = (UIDialogShopPrompt)UIManager.instance.Open("UIDialogShopPrompt");
        uiShopPrompt.ShowPrompt(type, titleStr, shopItemList);
        return uiShopPrompt;
    }

    #region Arena Box job
    /// <summary>
    /// Runs after the result upload; an error code is only logged and the flow continues. It resets
    /// skips, updates the box slot snapshots, missions, Gold Rush messages and analytics, then
    /// starts the next match search and battle result fetch.
    /// </summary>
    void OnFinishUploadBattleResult(int boxRecord, Dictionary<int, ArenaBoxEarnBoxStatusInfo> pvpBattleBoxStatus, Dictionary<string, GoldRushEventStatusInfo> goldRushStatus, ErrorCode errocode) {
        
        LoadingManager.instance.HideLoading();

        isFinishDuel = true;
        
        if (errocode != ErrorCode.None) {
            Debugger.Log("[Tournament]UploadBattleResult Error" + errocode.ToString());
        }

        bool prevVelue = GetIsBoxOpenable();
        UserProfile.current.gameInfo.skippedPlayerCount = 0;
        int cost = GetSkipCost();
        uiSceneTournament.uiLayoutPVPMainPage.RefreshSkipCost(cost);

        // The pre values keep the slots and record from before this battle, for the comparison in
        // GetEarnBoxNum below.
        preBattleBoxRecord = curBattleBoxRecord;
        preBoxEarnStatusInfo = curBoxEarnStatusInfo;
        curBoxEarnStatusInfo = pvpBattleBoxStatus;

        dailyMissionNotifyMsg.Clear();
        if (curAttackerDobbleInfos != null && curAttackerDobbleInfos.Count > 0) {
            DailyMissonController.instance.UpdateUsedDobbleMission(curAttackerDobbleInfos[0].id, dailyMissionNotifyMsg);
        }

        // Win missions: the duel point reward counts toward trophies. Star missions count every
        // threshold met, so 3 stars update the 1, 2 and 3 star missions.
        if (_curResultType == UIDialogDuelResult.EResult.Win) {
            for (int i = 0; i < _curPlayerRewards.Count; i++) {
                if (_curPlayerRewards[i].type == ItemType.DuelPoint) {
                    DailyMissonController.instance.UpdateMission(EMissionType.win_x_trophies, DailyMissonController.ECompareType.None, 0, "-1", _curPlayerRewards[i].count, dailyMissionNotifyMsg);
                    break;
                }
            }
            if (curBattleStarEarn == 1) {
                DailyMissonController.instance.UpdateMission(EMissionType.win_x_times_with_y_stars, DailyMissonController.ECompareType.None, 0, "1", 1, dailyMissionNotifyMsg);
            }
            else if (curBattleStarEarn == 2) {
                DailyMissonController.instance.UpdateMission(EMissionType.win_x_times_with_y_stars, DailyMissonController.ECompareType.None, 0, "1", 1, dailyMissionNotifyMsg);
                DailyMissonController.instance.UpdateMission(EMissionType.win_x_times_with_y_stars, DailyMissonController.ECompareType.None, 0, "2", 1, dailyMissionNotifyMsg);
            }
            else if (curBattleStarEarn == 3) {
                DailyMissonController.instance.UpdateMission(EMissionType.win_x_times_with_y_stars, DailyMissonController.ECompareType.None, 0, "1", 1, dailyMissionNotifyMsg);
                DailyMissonController.instance.UpdateMission(EMissionType.win_x_times_with_y_stars, DailyMissonController.ECompareType.None, 0, "2", 1, dailyMissionNotifyMsg);
                DailyMissonController.instance.UpdateMission(EMissionType.win_x_times_with_y_stars, DailyMissonController.ECompareType.None, 0, "3", 1, dailyMissionNotifyMsg);
            }

            // A newly filled slot counts toward the box mission. The template index is the next
            // record while records remain, otherwise the configured loop start, or 6 when that is
            // not set.
            if (GetEarnBoxNum(curBoxEarnStatusInfo) > GetEarnBoxNum(preBoxEarnStatusInfo)) {
                int index = 0;
                if (curBattleBoxRecord < PVPDataManager.instance.arenaBoxsTemplate.Count) {
                    index = curBattleBoxRecord + 1;
                }
                else if (!GameConfig.TryGetValue("arena_battle_box_loop_from", ref index)) {
                    index = 6;
                }
                PVPBattleBoxTemplate template = PVPDataManager.instance.GetArenaBattleBoxTemplate(index);
                DailyMissonController.instance.UpdateMission(EMissionType.win_x_boxes_in_arena,
                    DailyMissonController.ECompareType.None, 0, "-1", 1, dailyMissionNotifyMsg);
            }
        }

        // Gold Rush messages need an active event, the event unlock level and status in the reply.
        bool goldRushIsOn = !(MonoSingleton<GoldRushEventController>.instance.GREventInfo == null);
        bool levelNotEnough = UserProfile.current.gameInfo.level < GameConfig.GetValue<int>("event_unlock_at_player_level");
        if (goldRushStatus != null && !levelNotEnough && goldRushIsOn) {
            curGoldRushStatusInfo = goldRushStatus;

            GoldRushEventStatusInfo curGRstatus = null;
            if (goldRushStatus.TryGetValue(GoldRushEventController.instance.GREventInfo.id, out curGRstatus)) {
                Debugger.Log("[GOLD RUSH]event status round:" + curGRstatus.currentRound);
                curGRStatusInfo = curGRstatus;
            }

            if (curGRstatus != null) {
                // Rounds are numbered from 1, hence the -1. The new round is compared with the
                // stored one. An unfinished task whose progress changed and whose reward is not
                // taken gets a message. An already finished task marks its slot complete while the
                // round reward is unclaimed.
                GoldRushEventRoundStatusInfo status_round = curGRstatus.rounds[curGRstatus.currentRound - 1];
                GoldRushEventRoundStatusInfo status_round_pre = GoldRushEventController.instance.GRStatusInfo.rounds[GoldRushEventController.instance.GRStatusInfo.currentRound - 1];
                // Three task slots. Task numbers start at 1, so task 2 maps to index 1.
                List<bool> completeTask = new List<bool>(3) { false, false, false };

                List<int> taskPregressList = new List<int>();
                for (int i = 0; i < status_round.tasks.Count; i++) {
                    if (!status_round_pre.tasks[i].finished) {
                        if ((status_round.tasks[i].progress != status_round_pre.tasks[i].progress) && (!status_round.tasks[i].gotReward)) {
                            taskPregressList.Add(status_round.tasks[i].task);
                        }
                    }
                    else {
                        if (!status_round_pre.gotReward)
                            completeTask[status_round_pre.tasks[i].task - 1] = true;
                    }
                }

                List<string> eventMessageList = new List<string>();
                string infoMessage = string.Empty;
                foreach (var index in taskPregressList) {
                    GoldRushEventTaskTemplateInfo TemplateInfo = GoldRushEventController.instance.GREventInfo.rounds[curGRstatus.currentRound - 1].tasks.Find((s) => { return s.task == index; });
                    string actionType_display = string.Format("LOC_GOLDRUSH_NAME_{0}", (int)TemplateInfo.action);
                    string pregressInfo = string.Empty;
                    // Grand slam tasks compare progress with the number in actionParam; all other
                    // tasks compare with goal. Progress 4 of goal 5 gives a progress message; 5
                    // gives a completion message and turns on the hint.
                    if (TemplateInfo.action == EGoldRushEventTaskAction.WinArenaGranSlam) {
                        if (status_round.tasks[index-1].progress >= int.Parse(TemplateInfo.actionParam)) {
                            completeTask[index - 1] = true;
                            pregressInfo = string.Format(LocalizationManager.Get("LOC_GOLDRUSH_COMPLETE"), LocalizationManager.Get(actionType_display));
                            UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushTask, true);
                        }
                        else {
                            pregressInfo = string.Format(LocalizationManager.Get("LOC_GOLDRUSH_PROGRESS"),
                                                    LocalizationManager.Get(actionType_display),
                                                    status_round.tasks[index - 1].progress,
                                                    TemplateInfo.actionParam);
                        }
                    }
                    else {
                        if (status_round.tasks[index-1].progress >= TemplateInfo.goal) {
                            completeTask[index-1] = true;
                            pregressInfo = string.Format(LocalizationManager.Get("LOC_GOLDRUSH_COMPLETE"), LocalizationManager.Get(actionType_display));
                            UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushTask, true);
                        }
                        else {
                            string goal = string.Empty;
                            if (TemplateInfo.action == EGoldRushEventTaskAction.WinArenaVSDobble) {
                                goal = TemplateInfo.goal.ToString();
                            }
                            else {
                                goal = TemplateInfo.goal.ToString();
                            }

                            pregressInfo = string.Format(LocalizationManager.Get("LOC_GOLDRUSH_PROGRESS"),
                                                    LocalizationManager.Get(actionType_display),
                                                    status_round.tasks[index-1].progress,
                                                    goal);
                        }
                    }
                    eventMessageList.Add(pregressInfo);
                }
                // The all-complete messages are added only when all three slots are complete.
                if (!completeTask.Contains(false)) {
                    eventMessageList.Add(LocalizationManager.Get("LOC_GOLDRUSH_ALLCOMPLETE"));
                    eventMessageList.Add(LocalizationManager.Get("LOC_GOLDRUSH_ALLCOMPLETEBUTTON"));
                }
                if (eventMessageList.Count > 0) {
                    uiControlTaskMessage.SetMessage(eventMessageList);
                }
            }                
        }

        // Marks the upload as done before chaining the next match and result fetch.
        isFinishUpLoadBattleResult = true;
        StartPVPMatching();
        StartGetPVPBattleResult();

        //update key statistics
        bool winState = false;
        bool isDraw = false;
        // Same concatenated time format as the battle start transaction id.
        string tx_id = "pvp_battle_end_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
        // Only gold and experience rewards are logged as drops here.
        foreach (var itemInfo in _curPlayerRewards) {
            if (itemInfo.type == ItemType.Gold || itemInfo.type == ItemType.Experience) {
                AnalyticsLogger.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.MATCH_ARENA_STOP, AnalyticsLogger.EItemFrom.REWARD,
                    AnalyticsLogger.EItemTo.INVENTORY, AnalyticsLogger.instance.lastMatchSessionId, null, ItemTypeUtilty.GetItemUni(itemInfo.id), false, ItemTypeUtilty.GetItemUni(itemInfo.id), ItemTypeUtilty.GetItemType(itemInfo.id).ToString()
                    , itemInfo.count, tx_id, string.Empty);
            }
        }

        AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.Attack, 1);
        AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.ArenaScoreChange, _curAttackerAiPVPPlayerInfo.score);
        // A win extends the streak and updates the win missions. A loss resets the streak and logs
        // the gold from keys. A draw leaves the streak unchanged.
        if (_curResultType == UIDialogDuelResult.EResult.Win) {
            winState = true;
            UserProfile.current.gameInfo.pvpWinStreak++;
            DailyMissonController.instance.UpdateMission(EMissionType.win_x_times_in_row, DailyMissonController.ECompareType.ParaXGreater, UserProfile.current.gameInfo.pvpWinStreak, "-1", 1, dailyMissionNotifyMsg);
            if (challengeType == ChallengeType.Defend) {
                DailyMissonController.instance.UpdateMission(EMissionType.play_x_revenge_matches, DailyMissonController.ECompareType.None, 0, "-1", 1, dailyMissionNotifyMsg);
            }
            DailyMissonController.instance.UpdateMission(EMissionType.win_x_arena_matches, DailyMissonController.ECompareType.None, 0, "-1", 1, dailyMissionNotifyMsg);
            if (curAttackerDobbleInfos != null && curAttackerDobbleInfos.Count > 0) {
                DailyMissonController.instance.UpdateMission(EMissionType.win_x_time_with_y_dobble, DailyMissonController.ECompareType.None, 0, curAttackerDobbleInfos[0].id, 1, dailyMissionNotifyMsg);
            }
            if (_curAttackerPowerInfos != null) {
                for (int i = 0; i < _curAttackerPowerInfos.Count; i++) {
                    DailyMissonController.instance.UpdateMission(EMissionType.win_x_time_with_y_bonus, DailyMissonController.ECompareType.None, 0, _curAttackerPowerInfos[i].id, 1, dailyMissionNotifyMsg);
                }
            }
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.AttackWon, 1);
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.AttackTrophiesWon, UIDuelGameResultMenu.instance.duelpointChange);
            if (curBattleStarEarn >= 3) {
                AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.WinWithThreeStar, 1);
            }
        }
        else if (_curResultType == UIDialogDuelResult.EResult.Lose) {
            UserProfile.current.gameInfo.pvpWinStreak = 0;
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.AttackLose, 1);
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.AttackTrophiesLose, Mathf.Abs(UIDuelGameResultMenu.instance.duelpointChange));
            if (curKeyEarn > 0) {
                AnalyticsLogger.EContext context = AnalyticsLogger.EContext.KEY_REWARD;
                AnalyticsLogger.instance.LogGetUseDrop("player", true, context, AnalyticsLogger.EItemFrom.REWARD,
                        AnalyticsLogger.EItemTo.INVENTORY, AnalyticsLogger.instance.lastMatchSessionId, null, ItemTypeUtilty.GetItemUni("SC"), false, 
                        ItemTypeUtilty.GetItemUni("SC"), ItemTypeUtilty.GetItemType("SC").ToString()
                    , BoxRewardPoolConfig.keyToGold*curKeyEarn, tx_id, "key");                
            }
        }
        else {
            isDraw = true;
        }

        if (challengeType == ChallengeType.Defend) {
            AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.Revenge, 1);
        }

        // Mission updates from tracked play data are added before the status upload, so this batch
        // includes them.
        DailyMissonController.instance.UpdateTrackInfoMission(BattleManager.Instance.trackCollectionInfo, dailyMissionNotifyMsg);
        DailyMissonController.instance.UploadStatus();
        uiControlTaskMessage.SetDailyMission(dailyMissionNotifyMsg);
        AnalyticsLogger.MatchStopStatisticsLog matchStopPara = new AnalyticsLogger.MatchStopStatisticsLog();
        matchStopPara.MatchSessionId                = AnalyticsLogger.instance.lastMatchSessionId;
        matchStopPara.MapId                         = "Arena_" + GetArenaName(curArenaInfo.arenaId);
        matchStopPara.EndReason                     = isDraw ? AnalyticsLogger.EEndMatchReason.DRAW : (winState ? AnalyticsLogger.EEndMatchReason.WIN : AnalyticsLogger.EEndMatchReason.LOSE);
        matchStopPara.IsOnline                      = true;
        matchStopPara.Mode                          = AnalyticsLogger.instance.GetMatchType(BattleManager.Instance.battleData);
        matchStopPara.IsRevenge                     = challengeType == ChallengeType.Defend ? true : false;
        matchStopPara.StarsEarned                   = curActualBattleStarEarn;

        string key_comboInfo = string.Empty;
        int count = 0;
        // Joins key combo values, for example Combo3_Combo5 for two keys unlocked at combos 3 and
        // 5.
        foreach (var item in RewardSystemController.instance.keyToCombo) {
            if (count == 0) {
                key_comboInfo = string.Format("Combo{0}", item.Value);
            }
            else if (count > 0) {
                key_comboInfo += string.Format("_Combo{0}", item.Value);                         
            }
            count++;
        }
        matchStopPara.Key_Unlock_Condition           = key_comboInfo;
        matchStopPara.key_Count                     = curKeyEarn;
        // Only the first three top rewards are logged, each as id_count.
        for (int i = 0; i < RewardSystemController.instance.topRewardList.Count; i++) {
            string reward_message = string.Format("{0}_{1}", RewardSystemController.instance.topRewardList[i].id, RewardSystemController.instance.topRewardList[i].count);
            if (i == 0) {
                matchStopPara.best_Reward_1 = reward_message;
            }
            else if (i == 1) {
                matchStopPara.best_Reward_2 = reward_message;
            }
            else if (i == 2) {
                matchStopPara.best_Reward_3 = reward_message;
            }
        }
        // The match stop event is held back until the battle tracking data is ready.
        StartCoroutine(WaitForDataToBeReady(matchStopPara));
    }

    /// <summary>
    /// Polls until BattleManager reports its data ready, then logs match stop. Before tutorial 9 is
    /// completed the event is sent only when config enables it. The in-battle dobble objects are
    /// destroyed last.
    /// </summary>
    IEnumerator WaitForDataToBeReady(AnalyticsLogger.MatchStopStatisticsLog matchStopPara) {
        while (!BattleManager.Instance.IsDataReady) { yield return null; }
        TrackCollectionInfo trackInfo = BattleManager.Instance.trackCollectionInfo;
        matchStopPara.SetCollectionInfo(trackInfo);
        if (TutorialProgressRecorder.IsTutorialCompleted(9)) {
            // 如果已經教積分賽過集點器，才收集
            AnalyticsLogger.instance.LogMatchStopEvent(matchStopPara);
        }
        else {
            bool isSendMatchStop = false;
            GameConfig.TryGetValue("send_match_stop_event_for_1st_pvp", ref isSendMatchStop);
            if (isSendMatchStop) {
                AnalyticsLogger.instance.LogMatchStopEvent(matchStopPara);
            }
        }

        AnalyticsLogger.instance.StartCoroutine(AnalyticsLogger.instance.StartSyncLtdHeader());
        DobbleInBattle.instance.DestroyDobbleInBattle();
    }

    private void OnFinishOpenArenaBox(int curStarNum, AiPVPArenaBoxStatusInfo boxInfo, MailInfo mailInfo, ErrorCode e) {
        // Stores the mail and waits for its attachments through OnFinishGetMailAttachment, with
        // curBoxType set to PVPBox so OpenBoxReward shows the star box. The star count and box
        // status are updated immediately, and each attachment is logged.
        arenMailInfo = mailInfo;
        PVPProxyManager.instance.onFinishOpenArenaBox -= OnFinishOpenArenaBox;
        PVPProxyManager.instance.onFinishGetMailAttachment += OnFinishGetMailAttachment;
        UserProfile.current.gameInfo.pvpStar = curStarNum;
        curBoxStatusInfo = boxInfo;
        UIHintController.instance.SetHint(UIHintController.EArenaHint.ArenaStarBox, false);
        RefreshBoxStatus();

        Debugger.Log("PVP Start Num:" + curStarNum);
        uiSceneTournament.uiLayoutPVPMainPage.RefreshBoxProcess(curStarNum, boxInfo);
        curBoxType = UISceneOpenBox.EBoxType.PVPBox;

        AnalyticsLogger.EContext context = AnalyticsLogger.EContext.GACHA_ARENA_STAR;
        AnalyticsLogger.instance.LogGachaAction(AnalyticsLogger.EGachaAction.OPEN, string.Empty, context, AnalyticsLogger.EGachaSource.PVP_STAR_BOX);
        string tx_id_box = "pvp_star_box_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
        foreach (var item in mailInfo.attachements) {
            AnalyticsLogger.instance.LogGetUseDrop("player", true, context, AnalyticsLogger.EItemFrom.REWARD,
                    AnalyticsLogger.EItemTo.INVENTORY, null, null, ItemTypeUtilty.GetItemUni(item.id), false, ItemTypeUtilty.GetItemUni(item.id), ItemTypeUtilty.GetItemType(item.id).ToString()
                    , item.count, tx_id_box, string.Empty);
        }
    }

    private void OnFinishGetLevelUpReward(int level, MailInfo mailInfo) {
        // Records the claimed level and adds 10 reward energy. It sets curBoxType so the
        // attachments open as a level-up box, schedules the delayed analytics, and reports the
        // level-up mission.
        levelupMailInfo = mailInfo;
        PVPProxyManager.instance.onFinishGetLevelUpReward -= OnFinishGetLevelUpReward;
        PVPProxyManager.instance.onFinishGetMailAttachment += OnFinishGetMailAttachment;
        UserProfile.current.gameInfo.levelRewardRecord = level;
        EnergyManager.instance.AddRewardEnergy(10, false);
        curBoxType = UISceneOpenBox.EBoxType.PlayerLevelUpBox;
        StartCoroutine(FinishGetLevelUpRewardTrackProcess(mailInfo));

        List<string> message = new List<string>();
        DailyMissonController.instance.UpdateMission(EMissionType.player_level_up_x_time, DailyMissonController.ECompareType.None, 0, "-1", 1, message, true);
        TournamentController.instance.uiControlTaskMessage.SetDailyMission(message);
        TournamentController.instance.uiControlTaskMessage.OnShow();
    }

    /// <summary>
    /// Delays the gacha and drop logs by two real-time seconds and a few frames, and spaces each
    /// item log two frames apart.
    /// </summary>
    IEnumerator FinishGetLevelUpRewardTrackProcess(MailInfo mailInfo) {
        yield return new WaitForSecondsRealtime(2);
        yield return null;
        yield return null;
        AnalyticsLogger.instance.LogGachaAction(AnalyticsLogger.EGachaAction.OPEN, "0", AnalyticsLogger.EContext.LEVEL_UP, AnalyticsLogger.EGachaSource.PLAYER_LEVELUP);
        AnalyticsLogger.EContext analyticsContext = AnalyticsLogger.EContext.LEVEL_UP;
        string tx_id_box = "level_up_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
        foreach (var item in mailInfo.attachements) {
            yield return null;
            yield return null;
            AnalyticsLogger.instance.LogGetUseDrop("player", true, analyticsContext, AnalyticsLogger.EItemFrom.REWARD,
                    AnalyticsLogger.EItemTo.INVENTORY, null, null, ItemTypeUtilty.GetItemUni(item.id), false, ItemTypeUtilty.GetItemUni(item.id), ItemTypeUtilty.GetItemType(item.id).ToString()
                    , item.count, tx_id_box, string.Empty);
        }
    }

    /// <summary>
    /// Shared by both reward paths. curBoxType, set earlier, decides what OpenBoxReward shows.
    /// </summary>
    private void OnFinishGetMailAttachment(List<ItemInfo> items, List<InventoryItem> inventoryItems) {
        PVPProxyManager.instance.onFinishGetMailAttachment -= OnFinishGetMailAttachment;
        LoadingManager.instance.HideLoading();
        StartCoroutine(StartUpdateUserProfile(items, inventoryItems));        
    }

    void OnDobbleUnlocked(EventBase eb) {
        // Duplicates are ignored so each unlocked dobble appears once in the new unlock dialog.
        if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue)) {
            UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
        }
    }

    void OnPowerUnlocked(EventBase eb) {
        // Same for powers: each unlocked power is listed once.
        if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue)) {
            UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
        }
    }

    IEnumerator StartUpdateUserProfile(List<ItemInfo> items, List<InventoryItem> inventoryItems) {
        
        // Listens for unlock events only around the profile update, so unlocks fired while the
        // items are applied are collected. The listeners are removed one frame later.
        EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
        EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);

        UserProfileManager.instance.UpdateItems(items);
        UserProfileManager.instance.UpdateInventory(inventoryItems);
        UserProfileManager.instance.Save();

        StartCoroutine(OpenBoxReward());

        yield return null;

        EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
        EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);
    }

    IEnumerator OpenBoxReward() {
        // Level-up box: hides the level-up dialog, shows the rewards and waits until the box scene
        // is gone. It then either shows the next level-up or continues to InitArenaInfo.
        if (curBoxType == UISceneOpenBox.EBoxType.PlayerLevelUpBox) {
            uiSceneTournament.uiDialogLevelUp.gameObject.SetActive(false);
            UISceneOpenBox uiOpenBox = (UISceneOpenBox)UIManager.instance.Open("UISceneOpenBox");
            uiOpenBox.BoxType = UISceneOpenBox.EBoxType.PlayerLevelUpBox;
            uiOpenBox.Init(levelupMailInfo.attachements, UIControlBox.EBoxType.Normal);
            UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX;                
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA,
                                                AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX,
                                                AnalyticsLogger.ENavActionType.NA);
            while (uiOpenBox != null) {
                yield return null;
            }
            if (UserProfile.current.gameInfo.level > UserProfile.current.gameInfo.levelRewardRecord) {
                ShowLevelUpDialog();
            }
            else {
                isLevelUpPopupClosed = true;
                InitArenaInfo();
            }
        }
        else if (curBoxType == UISceneOpenBox.EBoxType.PVPBox) {
            // Star box: shows the rewards without waiting for the box scene to close.
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA,
                                                AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX,
                                                AnalyticsLogger.ENavActionType.NA);
            UISceneOpenBox uiOpenBox = (UISceneOpenBox)UIManager.instance.Open("UISceneOpenBox");
            uiOpenBox.BoxType = UISceneOpenBox.EBoxType.PVPBox;
            uiOpenBox.Init(arenMailInfo.attachements, UIControlBox.EBoxType.Normal);
        }
    }
    #endregion
}
