/*
 * Runs one battle from start to finish for the scene. StartGame resets score, fury, the in-battle
 * characters and the tracking record, then calls StartGameMode to build the game-mode object with
 * its card controllers. It then chooses either the PVP trick managers or the single trick manager,
 * and the _isUseNewTrick flag set there makes Update, pause, resume, finish and force-quit act on
 * that same set. The end is triggered by the static DobbleGameMode.onGameModeFinished event, which
 * starts the FinishGame coroutine: it winds the subsystems down, plays the time-up and last-hurrah
 * sequences, decides win and star rank, logs analytics and raises onGameFinished. ForceQuitGame
 * instead tears everything down at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Awake overwrites the static reference with whichever copy wakes, so a second BattleManager in
/// the scene would replace the first as Instance.
/// </summary>
public class BattleManager : MonoBehaviour
{
    #region == Event ==
    /// <summary>
    /// Raised near the end of FinishGame and FinishGameWith with the filled GameResult. Awake
    /// subscribes BattleStatusRecorder to it, so it normally has at least one listener.
    /// </summary>
    public delegate void OnGameFinished(GameResult gameResult);
    public event OnGameFinished onGameFinished;
    /// <summary>
    /// Raised by ForceQuitGame after every subsystem has been stopped and the story destroyed, but
    /// before the score board is cleared.
    /// </summary>
    public delegate void OnGameForceQuit();
    public event OnGameForceQuit onGameForceQuit;
    /// <summary>
    /// Raised by StartGame after StartGameMode has created the game-mode object, but before the
    /// trick managers are chosen and started.
    /// </summary>
    public delegate void OnGameStarted();
    public event OnGameStarted onGameStarted;
    #endregion == Event ==

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. The Instance getter only searches the scene while
    /// this is null.
    /// </summary>
    private static BattleManager instance;

    /// <summary>
    /// Only checks the cached field and never searches, so it reports false before Awake has run,
    /// even when a BattleManager exists in the scene.
    /// </summary>
    public static bool IsActive
    {
        get
        {
            if (instance != null)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Lazily resolves the singleton. When nothing is cached it searches the loaded scene, caches a
    /// hit, and on a miss logs an error and returns null, so callers before Awake can still receive
    /// null.
    /// </summary>
    public static BattleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(BattleManager)) as BattleManager;
                if (instance == null)
                {
                    Debug.LogError("can't find BattleManager");
                }
            }
            return instance;
        }
    }

    protected BattleManager()
    {
    }

    /// <summary>
    /// StartGameMode clears this. FinishGame sets it true once the tracking scores and character
    /// stats have been filled, just before analytics logging and onGameFinished.
    /// </summary>
    public bool IsDataReady;
    public bool TimeStop;
    public bool AiStop;
    public enum EGameState
    {
        NOTSTART,
        INGAME,
        PAUSING,
        COMPLETE
    }

    /// <summary>
    /// Moves NOTSTART to INGAME in StartGame, to PAUSING in PauseGame, back to the saved state in
    /// ResumeGame, to COMPLETE when finishing, and to NOTSTART in ForceQuitGame.
    /// </summary>
    public EGameState gameState { get; private set; }

    /// <summary>
    /// Overwritten by StartGame. FinishGame reads it to skip the finish text in AI_PVP matches.
    /// </summary>
    public EGameMode gameMode;

    [HideInInspector]
    public CardStateController cardStateController;
    public ScoreManager scoreManager;
    [HideInInspector]
    public BattleData battleData;

    /// <summary>
    /// 当前游戏模式的实例
    /// </summary>
    public DobbleGameMode currentGameModeEntity { get; private set; }
    /// <summary>
    /// 当前游戏模块里的卡牌控制器引用，快捷访问符
    /// </summary>
    [HideInInspector]
    public CardController cardController
    {
        // Returns null until a game mode exists. Which of this and cardControllerClassic is
        // non-null depends on battleData.isClassic when StartGameMode ran.
        get
        {
            if (currentGameModeEntity != null)
                return currentGameModeEntity.cardController;
            else
                return null;
        }
    }
    [HideInInspector]
    public CardControllerClassic cardControllerClassic
    {
        get
        {
            if (currentGameModeEntity != null)
                return currentGameModeEntity.cardControllerClassic;
            else
                return null;
        }
    }

    /// <summary>
    /// Fetched in Awake with GetComponent on this same GameObject, so the fury controller must sit
    /// beside BattleManager.
    /// </summary>
    [HideInInspector]
    public FuryModeController furyModeController;

    [SerializeField]
    public TrickManager trickManager;
    public TrickManagerPVP trickManagerPVP;
    public TrickManagerPVPOpponent trickManagerPVPOpponent;
    [SerializeField]
    private DobbleInBattle dobbleInBattle;
    /// <summary>
    /// While either this or isGamble is true, Update skips the trick-system update. Fury, the
    /// in-battle characters and the AI keep running. Both flags are toggled only by the Enter/Quit
    /// methods below.
    /// </summary>
    private bool isBulletTime = false;
    private bool isGamble = false;
    [SerializeField]
    private SpriteRenderer BattleBG;
    public GameObject cardContainer;
    public GameObject symbolPool;
    [SerializeField]
    private StoryDataManager storyDataManager;
    [SerializeField]
    private UIStoryDisplay uiStoryDisplayPrefab;
    [SerializeField]
    private BattleStartCountdown battleStartCountdown;

    public GameObject scoreVFX;

    [SerializeField]
    private Transform VFXContainer;
    [SerializeField]
    private GameObject LightningVFX;
    [SerializeField]
    private GameObject LightningStartPointVFX;
    [SerializeField]
    private GameObject LightningEndPointVFX;
    [HideInInspector]
    public List<Vector3> PosListA = new List<Vector3>();
    public List<Vector3> PosListB = new List<Vector3>();

    public GameObject FuryVFXGroup;

    [HideInInspector]
    public GameResult gameResult;

    [HideInInspector]
    public SpriteSet symbolSpriteSet;

    public bool IsInHurrah = false;

    public AIController aiController;

    /// <summary>
    /// Default for the inspector. StartGame overwrites it, and FinishGame branches on it for star
    /// ranking, analytics and the PVP milestone event.
    /// </summary>
    public EBattleType battleType = EBattleType.PVE_MISSION;

    public TrackCollectionInfo trackCollectionInfo;

    /// <summary>
    /// Latched by Update the first frame the remaining time drops to combackTimeSec, so the score
    /// snapshot is taken once per match. StartGame resets it.
    /// </summary>
    public bool isComeBackTrigger;
    public float enterForzenSkillTimeStamp;

    /// <summary>
    /// These score snapshots are taken when the comeback window opens. FinishGame subtracts them
    /// from the final totals. For example, a player at 1200 at the trigger who ends on 1500 records
    /// a comeback score of 300.
    /// </summary>
    private int preComebackAiScore;
    private int preComebackPlayerScore;
    public bool isMulti;


    /// <summary>
    /// Chosen in StartGame. It is true only for AI_PVP, non-classic boards whose symbolStart is
    /// zero or more, and selects the PVP trick managers over trickManager everywhere else in this
    /// class.
    /// </summary>
    bool _isUseNewTrick;

    public DobbleSkill CurrentPlayerSkill;
    public DobbleSkill CurrentAiSkill;

    public float para = 0.4f;

    /// <summary>
    /// Handle kept by GameModeFinished so ForceQuitGame can stop a finish sequence that is still
    /// running.
    /// </summary>
    Coroutine finishGameCoroutine;

    public SpriteRenderer GetBattleBG()
    {
        return BattleBG;
    }

    #region 生命周期部分

    void Awake()
    {
        // Registering here, rather than relying on the lazy getter, lets other objects reach
        // Instance from their own Start.
        instance = this;
        isBulletTime = false;
        Debugger.Log("<color=red>Battle Manager Awake</color>");
        gameState = EGameState.NOTSTART;
        // DobbleGameMode.onGameModeFinished is static, so it outlives this object. OnDestroy
        // removes the handler so a destroyed manager stops receiving finish calls.
        DobbleGameMode.onGameModeFinished += this.GameModeFinished;

        furyModeController = gameObject.GetComponent<FuryModeController>();

        // These are this object's own instance events, so the recorder's subscriptions go away
        // with the object and need no removal.
        onGameStarted += BattleStatusRecorder.OnGameStarted;
        onGameFinished += BattleStatusRecorder.OnGameFinished;
    }

    void OnDestroy()
    {
        instance = null;
        Debugger.Log("<color=red>Battle Manager Destory</color>");
        // Pairs with the subscription in Awake.
        DobbleGameMode.onGameModeFinished -= this.GameModeFinished;
    }

    /// <summary>
    /// 允许以秒为单位自定义comeback播放时间
    /// </summary>
	float combackTimeSec;



    /// <summary>
    /// Does nothing unless a game-mode object exists and is PLAYING, so countdowns, pauses and the
    /// finish sequence do not advance fury, tricks, characters or the AI.
    /// </summary>
    void Update()
    {
        if (currentGameModeEntity != null && currentGameModeEntity.gameModeState == DobbleGameMode.EGameModeState.PLAYING)
        {
            furyModeController.UpdateFuryMode();
            if (!isGamble && !isBulletTime)
            {
                // Updates the same manager set that StartGame activated. Each PVP manager is
                // null-checked because either one may never have been created.
                if (_isUseNewTrick)
                {
                    if(trickManagerPVP != null)
                    {
                        trickManagerPVP.UpdateTrickSystem();
                    }
                    if (trickManagerPVPOpponent != null)
                    {
                        trickManagerPVPOpponent.UpdateTrickSystem();
                    }
                }
                else
                {
                    trickManager.UpdateTrickSystem();
                }
            }

            if (dobbleInBattle != null)
                dobbleInBattle.UpdateDobbleInBattle();

            if (aiController != null)
                aiController.UpdateAiController();

            // Comeback window check. With combackTimeSec at 10, the first frame LeftTime reaches
            // 9.98 takes both score snapshots and sets the latch.
            if(currentGameModeEntity.timeCountDowner.LeftTime <= combackTimeSec && !isComeBackTrigger)
            {
                preComebackAiScore = scoreManager.GetAiTotalScore();
                preComebackPlayerScore = scoreManager.GetTotalScore();
                isComeBackTrigger = true;
            }
        }
    }

    #endregion 生命周期部分

    #region 公共接口

    /// <summary>
    /// The 1.1 second delay uses WaitForSeconds, so it runs on scaled time and stalls while
    /// Time.timeScale is 0.
    /// </summary>
    public void DelayStartGame(EGameMode gameMode, EBattleType type)
    {
        StartCoroutine(StartGameEnum(gameMode, type));
    }

    IEnumerator StartGameEnum(EGameMode gameMode, EBattleType type)
    {
        yield return new WaitForSeconds(1.1f);
        StartGame(gameMode, type);
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    /// <param name="gameMode"></param>
    public void StartGame(EGameMode gameMode, EBattleType type)
    {
        // combackTimeSec feeds both the comeback trigger in Update and the tracked comeback
        // duration. A missing key is only logged, and the match still starts.
        if (!GameConfig.TryGetValue<float>("come_back_seconds",ref combackTimeSec))
        {
            Debug.LogError("come_back_seconds not config");
        }

        // The play UI and the card container are shown here and hidden again by FinishGame or
        // ForceQuitGame.
        UIManagerForBattle.Instance.uiGamePlayControl.gameObject.SetActive(true);
        cardContainer.gameObject.SetActive(true);
        gameState = EGameState.INGAME;
        this.gameMode = gameMode;
        battleType = type;

        // Scales the theme background to the camera height. unitsPerPixel is Screen.height ×
        // 0.005, so Screen.height cancels and ratio = 200 × orthographicSize ÷ sprite height. An
        // orthographic size of 5 with a 1000 px tall sprite gives a scale of 1.
        Sprite sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(battleData.theme);
        BattleBG.sprite = sprite;
        if (sprite != null)
        {
            float unitsPerPixel = Screen.height * 0.005f;
            float ratio = (float)Screen.height / sprite.rect.height * (Camera.main.orthographicSize / unitsPerPixel);
            BattleBG.transform.localScale = new Vector3(ratio, ratio, 1);
        }

        // DestroyImmediate removes symbols left from a previous match in this frame, before the
        // new mode creates its cards with the same tag.
        GameObject[] symbols = GameObject.FindGameObjectsWithTag("symbol");
        foreach (GameObject symbol in symbols)
        {
            DestroyImmediate(symbol);
        }


        if (gameResult != null)
            gameResult = null;
        // Each match gets a fresh GameResult, which GetGameResult later fills in FinishGame or
        // FinishGameWith.
        gameResult = new GameResult();
        isComeBackTrigger = false;
        enterForzenSkillTimeStamp = 0;
        // The in-battle characters must be started before the loop below, which reads
        // dobbleInBattleList.
        scoreManager.InitScoreManager();

        furyModeController.StartFuryMode();

        dobbleInBattle.StartDobbleInBattle();

        trackCollectionInfo = new TrackCollectionInfo();
        trackCollectionInfo.comeback_duration = combackTimeSec;

        // For the first player character, every passive skill with id 2002 adds its first power
        // parameter, parsed with the invariant culture, to both the bonus and the comeback
        // duration. A comeback of 10 with a parameter of "5" is tracked as 15.
        if (dobbleInBattle.dobbleInBattleList.Count > 0)
        {
            DobbleCharacter dobble = dobbleInBattle.dobbleInBattleList[0];
            foreach(DobbleSkill skill in dobble.equipedSkill)
            {
                if(skill.CurrSkillType == DobbleSkill.ESkillType.PASSIVE && skill.SkillProperty.id == 2002)
                {
                    trackCollectionInfo.timeBonusDuration = Convert.ToSingle(skill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
                    trackCollectionInfo.comeback_duration += trackCollectionInfo.timeBonusDuration;
                }
            }
        }

        // Must run before _isUseNewTrick is computed, because that reads the game-mode object
        // created here.
        StartGameMode(gameMode);

        if (onGameStarted != null)
        {
            onGameStarted();
        }

        _isUseNewTrick = (Instance.currentGameModeEntity.currentGameMode == EGameMode.AI_PVP 
            && !battleData.isClassic
            && battleData.symbolStart >= 0);
        if (_isUseNewTrick)
        {
            // The minimum character level for the PVP trick system comes from config and is stored
            // on the static field shared by both PVP managers.
            TrickManagerPVP.TRICK_LIMIT_MIN_LEVEL = GameConfig.GetValue<int>("dobble_level_unlock_trick");
            trickManager.gameObject.SetActive(false);
            // When the player character meets the level, the prefab is loaded and instantiated
            // once. Both PVP managers come from that one object, and later matches reuse them.
            if (dobbleInBattle.dobbleInBattleList.Count > 0 && dobbleInBattle.dobbleInBattleList[0].property.level >= TrickManagerPVP.TRICK_LIMIT_MIN_LEVEL)
            {
                if (trickManagerPVP == null)
                {
                    UnityEngine.Object prefab = Resources.Load("TrickManagerPVP");
                    GameObject go = Instantiate(prefab) as GameObject;
                    trickManagerPVP = go.GetComponent<TrickManagerPVP>();
                    trickManagerPVPOpponent = go.GetComponent<TrickManagerPVPOpponent>();
                }

                trickManagerPVP.gameObject.SetActive(true);
                trickManagerPVP.trickState = TrickManager.ETrickSystemState.FREE;
                trickManagerPVP.InitTrickSystem();
                trickManagerPVP.StartTrickSystem();
                
                // The opponent's trick system starts only when the opponent character also meets
                // the level.
                if (dobbleInBattle.oppoDobbleInBattleList.Count > 0 && dobbleInBattle.oppoDobbleInBattleList[0].property.level >= TrickManagerPVP.TRICK_LIMIT_MIN_LEVEL)
                {
                    trickManagerPVPOpponent.gameObject.SetActive(true);
                    trickManagerPVPOpponent.trickState = TrickManager.ETrickSystemState.FREE;
                    trickManagerPVPOpponent.InitTrickSystem(true);
                    trickManagerPVPOpponent.StartTrickSystem();
                }
            }
            else if(dobbleInBattle.oppoDobbleInBattleList.Count > 0)
            {
                // When the player is below the level, a daily solo event still starts the
                // opponent's trick system whatever the opponent's level. The player manager is
                // initialised with true but never started.
                if(battleType == EBattleType.EVENT_DAILY_SOLO)
                {
                    if (trickManagerPVPOpponent == null)
                    {
                        UnityEngine.Object prefab = Resources.Load("TrickManagerPVP");
                        GameObject go = Instantiate(prefab) as GameObject;
                        trickManagerPVP = go.GetComponent<TrickManagerPVP>();
                        trickManagerPVPOpponent = go.GetComponent<TrickManagerPVPOpponent>();
                    }

                    trickManagerPVPOpponent.gameObject.SetActive(true);
                    trickManagerPVP.trickState = TrickManager.ETrickSystemState.FREE;
                    trickManagerPVP.InitTrickSystem(true);
                    trickManagerPVPOpponent.trickState = TrickManager.ETrickSystemState.FREE;
                    trickManagerPVPOpponent.InitTrickSystem(true);
                    trickManagerPVPOpponent.StartTrickSystem();             
                }
                else if (dobbleInBattle.oppoDobbleInBattleList[0].property.level >= TrickManagerPVP.TRICK_LIMIT_MIN_LEVEL)
                {
                    // Other battle types start the opponent's system only when the opponent
                    // character meets the level.
                    if (trickManagerPVPOpponent == null)
                    {
                        UnityEngine.Object prefab = Resources.Load("TrickManagerPVP");
                        GameObject go = Instantiate(prefab) as GameObject;
                        trickManagerPVP = go.GetComponent<TrickManagerPVP>();
                        trickManagerPVPOpponent = go.GetComponent<TrickManagerPVPOpponent>();
                    }

                    trickManagerPVPOpponent.gameObject.SetActive(true);
                    trickManagerPVP.trickState = TrickManager.ETrickSystemState.FREE;
                    trickManagerPVP.InitTrickSystem(true);
                    trickManagerPVPOpponent.trickState = TrickManager.ETrickSystemState.FREE;
                    trickManagerPVPOpponent.InitTrickSystem(true);
                    trickManagerPVPOpponent.StartTrickSystem();
                }
            }
        }
        else
        {
            // In the classic path any PVP manager from an earlier match is hidden, and the single
            // trick manager is initialised and started.
            if(trickManagerPVP != null)
            {
                trickManagerPVP.gameObject.SetActive(false);
            }
            trickManager.gameObject.SetActive(true);
            trickManager.InitTrickSystem();
            trickManager.StartTrickSystem();
        }

        // Resets time scale that an earlier pause, time-up or last-hurrah slowdown may have left
        // below 1.
        Time.timeScale = 1;
    }

#endregion 公共接口

    #region 内部方法

    /// <summary>
    /// 创造循环状态信息，并设置卡牌控制器，卡牌控制器直接挂在循环状态信息entity上
    /// </summary>
    /// <param name="gameMode"></param>
    void StartGameMode(EGameMode gameMode)
    {
        // Tears down the previous match's game-mode object before building a new one, so only one
        // is current.
        if (currentGameModeEntity != null)
        {
            currentGameModeEntity.DestroyGameMode();
        }

        CardController card = null;
        CardControllerClassic classicCard = null;

        // Reset here so observers see the data as not ready until FinishGame fills it.
        IsDataReady = false;
        // Each mode builds a fresh GameObject named after the mode and attaches the mode, a
        // card-state controller and one card controller. FinishGameWith later finds
        // "GameMode(TimeChallenge)" by this exact name.
        switch (gameMode)
        {
            case EGameMode.TIME_CHALLENGE:
                GameObject timeChallengeGMEntity = new GameObject("GameMode(TimeChallenge)");
                currentGameModeEntity = timeChallengeGMEntity.AddComponent<DobbleGameModeTimeChallenge>() as DobbleGameMode;
                cardStateController = timeChallengeGMEntity.AddComponent<CardStateController>() as CardStateController;
                if (battleData.isClassic)
                {
                    classicCard = timeChallengeGMEntity.AddComponent<CardControllerClassic>() as CardControllerClassic;
                }
                else
                {
                    card = timeChallengeGMEntity.AddComponent<CardController>() as CardController;
                }
                break;
            case EGameMode.STEP_BY_STEP:
                GameObject stepByStepGMEntity = new GameObject("GameMode(StepByStep)");
                currentGameModeEntity = stepByStepGMEntity.AddComponent<DobbleGameModeStepByStep>();
                cardStateController = stepByStepGMEntity.AddComponent<CardStateController>() as CardStateController;
                if (battleData.isClassic)
                {
                    classicCard = stepByStepGMEntity.AddComponent<CardControllerClassic>() as CardControllerClassic;
                }
                else
                {
                    card = stepByStepGMEntity.AddComponent<CardController>() as CardController;
                }
                break;
            // AI_PVP uses the AI-specific subclasses of the state and card controllers and starts
            // the AI. Fury is destroyed for these matches.
            case EGameMode.AI_PVP:
                GameObject aiPVPGMEntityGO = new GameObject("GameMode(AI_PVP)");
                currentGameModeEntity = aiPVPGMEntityGO.AddComponent<DobbleGameModeAiPVP>() as DobbleGameMode;
                cardStateController = aiPVPGMEntityGO.AddComponent<CardStateControllerAiPVP_2>() as CardStateController;
                if (battleData.isClassic)
                {
                    classicCard = aiPVPGMEntityGO.AddComponent<CardControllerClassicAiPVP_2>() as CardControllerClassic;
                }
                else
                {
                    card = aiPVPGMEntityGO.AddComponent<CardControllerAiPVP_2>() as CardController;
                }
                if (battleType == EBattleType.PVE_MISSION)
                {
                    // PVE missions first give the AI its battle data, then every AI_PVP match
                    // initialises and starts the controller.
                    aiController.InitPVEAiBattleInfo(battleData);
                }
                aiController.InitAiController();
                aiController.StartAiController();
                furyModeController.DestroyFuryMode();
                // Clearing this means an AI_PVP match never enters the last-hurrah branch of
                // FinishGame.
                battleData.hasLastHurrah = false;
                // The AI's tracked play time is the match limit plus the first power parameter of
                // each skill with id 2002 on the first opponent character, mirroring the player
                // total computed at the end of this method.
                trackCollectionInfo.aiGameplayTime += battleData.limitationTime;

                if (dobbleInBattle.oppoDobbleInBattleList.Count > 0)
                {                    
                    for (int i = 0; i< dobbleInBattle.oppoDobbleInBattleList[0].equipedSkill.Count; i++)
                    {
                        if(dobbleInBattle.oppoDobbleInBattleList[0].equipedSkill[i].SkillProperty.id == 2002)
                        {
                            trackCollectionInfo.aiGameplayTime += Convert.ToSingle(dobbleInBattle.oppoDobbleInBattleList[0].equipedSkill[i].SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
                break;
            default:
                Debug.LogError("wrong game mode! " + gameMode);
                break;
        }

        // Exactly one of card and classicCard is non-null for the three known modes, depending on
        // battleData.isClassic.
        currentGameModeEntity.SetCardController(card, classicCard);
        // A story overlay is created only when the battle has an intro or outro. It sits under the
        // UI root at sibling index 6 and stays hidden until the story controller shows it.
        if (battleData.intro != null || battleData.outro != null)
        {
            UIStoryDisplay story = GameObject.Instantiate<UIStoryDisplay>(uiStoryDisplayPrefab);
            story.transform.SetParent(MonoSingleton<UIManager>.instance.uiManagerRoot.transform, false);
            story.transform.SetSiblingIndex(6);
            story.transform.localPosition = Vector3.zero;
            story.transform.localScale = Vector3.one;
            story.gameObject.SetActive(false);
            currentGameModeEntity.InitStoryController(battleData, storyDataManager, story);
        }

        // The countdown is optional. When it is absent the mode starts without it.
        if (battleStartCountdown != null)
            currentGameModeEntity.SetBattleStartCountdown(battleStartCountdown);
        currentGameModeEntity.StartGameMode();

        // The player's tracked play time is the limit plus the same skill-2002 bonus. A 60 s limit
        // with a parameter of "5" records 65.
        trackCollectionInfo.playerGameplayTime += battleData.limitationTime;

        if (dobbleInBattle.dobbleInBattleList.Count > 0)
        {
            for (int i = 0; i < dobbleInBattle.dobbleInBattleList[0].equipedSkill.Count; i++)
            {
                if (dobbleInBattle.dobbleInBattleList[0].equipedSkill[i].SkillProperty.id == 2002)
                {
                    trackCollectionInfo.playerGameplayTime += Convert.ToSingle(dobbleInBattle.dobbleInBattleList[0].equipedSkill[i].SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }

    /// <summary>
    /// Ends a normal match over several frames. The caller is GameModeFinished, which keeps the
    /// coroutine handle so ForceQuitGame can interrupt it.
    /// </summary>
    public IEnumerator FinishGame(bool isFinishByTimeOut)
    {
        // Elapsed time is the limit minus what is left. With 60 and 12.4 it is 47.6, and the int
        // cast adds 47 to the session total.
        float timeInGameplay = Instance.battleData.limitationTime - Instance.currentGameModeEntity.timeCountDowner.LeftTime;
        MonoSingleton<AnalyticsLogger>.instance.headerProperties.evolvingHeader.time_session_gameplay += (int)timeInGameplay;

        // Waits until skill effects in progress finish before changing state, so they are not cut
        // off by the teardown below.
        while (dobbleInBattle.IsSkillEffectProcess())
            yield return null;

        gameState = EGameState.COMPLETE;

        // Input is disabled for the rest of the sequence.
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

        aiController.StopAiChargeTop();

        // Destroys the same trick managers that StartGame activated, chosen by the same flag.
        if (_isUseNewTrick)
        {
            if(trickManagerPVP != null)
            {
                trickManagerPVP.DestroyTrickSystem();
            }
            if (trickManagerPVPOpponent != null)
            {
                trickManagerPVPOpponent.DestroyTrickSystem();
            }
        }
        else
        {
            trickManager.DestroyTrickSystem();
        }

        // The single-frame yields spread teardown of characters and fury across frames.
        yield return null;
        dobbleInBattle.StopDobbleInBattle();
        yield return null;
        furyModeController.DestroyFuryMode();
        yield return null;

        float lastHurrahSpeedRate = 0f;
        // This rate stays 0 when the config key is absent.
        BattleConfigs.TryGetValue<float>("LastHurrahSpeedRate", ref lastHurrahSpeedRate);

        // On timeout, outside tutorials, time is slowed to the hurrah rate while the time-up text
        // shows. WaitForSeconds runs on scaled time, so with a rate of 0.5 and fade and duration
        // totalling 2 s the real wait is about 4 s.
        if (isFinishByTimeOut)
        {
            if (!MonoSingleton<TutorialManager>.instance.IsInTutorial)
            {
                Time.timeScale = lastHurrahSpeedRate;

                float timeUpFadeIn = 0; BattleConfigs.TryGetValue<float>("TimeUpTextFadeIn", ref timeUpFadeIn);
                float timeUpDuration = 0; BattleConfigs.TryGetValue<float>("TimeUpTextDuration", ref timeUpDuration);
                float timeUpFadeOut = 0; BattleConfigs.TryGetValue<float>("TimeUpTextFadeOut", ref timeUpFadeOut);
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_TIMEUP"), Color.red,
                                                timeUpDuration, 1, GlobalUIHint.EHintTextPos.CENTER, timeUpFadeIn, timeUpFadeOut, true, true, 72);
                AudioManager.Instance.PlaySFX("SFX_TIMEUP", 1);
                yield return new WaitForSeconds(timeUpFadeIn + timeUpDuration + timeUpFadeOut);
            }
        }
        else
        {
            // A non-timeout finish waits the same text duration. The finish text itself is skipped
            // in AI_PVP matches.
            float timeUpFadeIn = 0; BattleConfigs.TryGetValue<float>("TimeUpTextFadeIn", ref timeUpFadeIn);
            float timeUpDuration = 0; BattleConfigs.TryGetValue<float>("TimeUpTextDuration", ref timeUpDuration);
            float timeUpFadeOut = 0; BattleConfigs.TryGetValue<float>("TimeUpTextFadeOut", ref timeUpFadeOut);
            if (gameMode != EGameMode.AI_PVP)
            {
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_GAMEFINISH"), Color.red, timeUpDuration, 1,
                    GlobalUIHint.EHintTextPos.CENTER, timeUpFadeIn, timeUpFadeOut, true, true, 72);
            }
            
            Debugger.Log("<color=yellow>FinishGame</color>");
            yield return new WaitForSeconds(timeUpFadeIn + timeUpDuration + timeUpFadeOut);
        }

        // Pending final-cast skills fire here, followed by a fixed two-second wait on scaled time.
        if (dobbleInBattle.finalCastSkill.Count != 0)
        {
            dobbleInBattle.FinalCastSkill();
            yield return new WaitForSeconds(2);
        }

        //如果有最后的冲刺。。。
        if (battleData.hasLastHurrah)
        {
            // The last-hurrah sequence runs at the configured speed rate: it shows its text, then
            // triggers one automatic elimination.
            Time.timeScale = lastHurrahSpeedRate;
            float lastHurrahTextFadeIn = 0; BattleConfigs.TryGetValue<float>("LastHurrahTextFadeIn", ref lastHurrahTextFadeIn);
            float lastHurrahTextDuration = 0; BattleConfigs.TryGetValue<float>("LastHurrahTextDuration", ref lastHurrahTextDuration);
            float lastHurrahTextFadeOut = 0; BattleConfigs.TryGetValue<float>("LastHurrahTextFadeOut", ref lastHurrahTextFadeOut);
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FINALPUSH"), new Color(0, 1, 0.6f),
                                              lastHurrahTextDuration, 1, GlobalUIHint.EHintTextPos.CENTER, lastHurrahTextFadeIn, lastHurrahTextFadeOut, true, true, 72);
            yield return new WaitForSeconds(lastHurrahTextFadeIn + lastHurrahTextDuration + lastHurrahTextFadeOut);
            IsInHurrah = true;
            UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.CreateVFX();
            int leftRefreshTimes = UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.GetRefreshTimes();
            bool isLastAutoElinimate = false;
            // The flag is read before ReduceRefreshTimes, so it is true only when no refreshes
            // were left going in.
            if (leftRefreshTimes == 0)
            {
                isLastAutoElinimate = true;
            }
            UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.ReduceRefreshTimes();
            // Classic and symbol boards use different elimination calls, matching the card
            // controller chosen in StartGameMode.
            if (Instance.battleData.isClassic)
            {
                AutoEliminateCalculator.Instance.AutoEliminateSymbolInClassicMode(isLastAutoElinimate);
            }
            else
            {
                AutoEliminateCalculator.Instance.AutoEliminateSymbol(isLastAutoElinimate);
            }
            //等待最后一次冲刺
            while (Instance.IsInHurrah)
            {
                // Polls once per frame until IsInHurrah is cleared, which happens outside this
                // class or in ForceQuitGame.
                yield return 0;
            }

            Time.timeScale = 1;
            yield return new WaitForSeconds(1.2f);
            UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.DestroyVfx();
            Debugger.Log("<color=yellow>Finish Last Hurrah!</color>");
        }

        // Restores normal speed on every path, whether or not a last hurrah ran.
        Time.timeScale = 1;

        // The whole result block runs only while onGameFinished has a listener. Awake always adds
        // one.
        if (onGameFinished != null)
        {
            // The mode fills the result from its own state before the win and rank rules below are
            // applied.
            gameResult = currentGameModeEntity.GetGameResult(gameResult);
            //add PVP counting adjust evnet
            switch (battleType)
            {
                // In PVE missions, AI_PVP wins by out-scoring the AI and other modes by the star
                // and goal rule. The star rank comes only from the thresholds, so a lost AI match
                // can still earn stars. With thresholds 1000/2000/3000, a score of 2500 ranks
                // TWOSTAR.
                case EBattleType.PVE_MISSION:
                    bool isWin;
                    if (currentGameModeEntity.currentGameMode == EGameMode.AI_PVP)
                    {
                        isWin = CheckWinOrLose_AiPVP(gameResult);
                        gameResult.isWin = isWin;
                    }
                    else
                    {
                        isWin = CheckWinOrLose(gameResult);
                        gameResult.isWin = isWin;
                    }

                    if (gameResult.gameScoreResult.totalScore >= Instance.battleData.threeStarScore)
                    {
                        gameResult.rankLevel = StarRank.ERankLevel.THREESTAR;
                    }
                    else if (gameResult.gameScoreResult.totalScore >= Instance.battleData.twoStarScore)
                    {
                        gameResult.rankLevel = StarRank.ERankLevel.TWOSTAR;
                    }
                    else if (gameResult.gameScoreResult.totalScore >= Instance.battleData.oneStarScore)
                    {
                        gameResult.rankLevel = StarRank.ERankLevel.ONESTAR;
                    }
                    else
                    {
                        gameResult.rankLevel = StarRank.ERankLevel.NOSTAR;
                    }
                    break;
                // On duels, the attack count is looked up in a milestone table, and an exact match
                // sends the analytics SDK event for that token. A count of 5 sends; a count of 6
                // sends nothing.
                case EBattleType.PVP_DUEL:
                    Dictionary<int, string> pvpCountEvent = new Dictionary<int, string>
                    {
                        {1, "dgtdx0"},
                        {2, "28cg56"},
                        {5, "69lyiv"},
                        {10, "gva6v6"},
                        {20, "7i2lzi"},
                        {50, "j65k6h"},
                        {100, "qvumvp"},
                        {150, "ak27sd"},
                        {200, "qn39qk"},
                        {250, "9s4k8y"}
                    };

                    // This count is read from the analytics header, not counted here.
                    int PVPCount = MonoSingleton<AnalyticsLogger>.instance.headerProperties.staticHeader.attackCountLtd;
                    if (pvpCountEvent.ContainsKey(PVPCount))
                    {
                        Debugger.Log("send pvp:" + PVPCount);
                        com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(pvpCountEvent[PVPCount]);
                        com.adjust.sdk.Adjust.trackEvent(adjustEvent);
                    }
                    break;
            }
            // Comeback scores are final totals minus the snapshots Update took when the comeback
            // window opened.
            trackCollectionInfo.playerScore = scoreManager.GetTotalScore();
            trackCollectionInfo.aiScore = scoreManager.GetAiTotalScore();
            trackCollectionInfo.playerComebackScore = scoreManager.GetTotalScore() - preComebackPlayerScore;
            trackCollectionInfo.aiComebackScore = scoreManager.GetAiTotalScore() - preComebackAiScore;
            // The player's stars and attack come from the equipped character in the user profile,
            // looked up at its current level.
            string equipDobbleID = UserProfile.current.gameInfo.powerEquipedInfos.dobble;
            DobbleCharacterProperty characterProperty = MonoSingleton<DobbleDataManager>.instance.GetCharacterProperty(equipDobbleID);
            if(characterProperty != null)
            {
                DobbleSkillProperty skillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, (int)characterProperty.level);
                if (skillProperty != null)
                {
                    trackCollectionInfo.playerDobbleStars = skillProperty.dobbleStar;
                    trackCollectionInfo.playerDobbleAttack = skillProperty.attackPower;
                }
            }


            // The opponent's values come from the first in-battle opponent and are left untouched
            // when there is none.
            if (dobbleInBattle.oppoDobbleInBattleList.Count > 0)
            {
                DobbleCharacterProperty aiCharacterProperty = dobbleInBattle.oppoDobbleInBattleList[0].property;
                if(aiCharacterProperty != null)
                {
                    DobbleSkillProperty aiSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(aiCharacterProperty.powerUpID, (int)aiCharacterProperty.level);
                    if(aiSkillProperty != null)
                    {
                        trackCollectionInfo.aiDobbleStars = aiSkillProperty.dobbleStar;
                        trackCollectionInfo.aiDobbleAttack = aiSkillProperty.attackPower;
                    }
                }
            }

            IsDataReady = true;

            DailySoloTemplateInfo dailyinfo = null;
            // The mission lookup runs before the battle-type check, for every battle type. Logging
            // happens only for daily solo events and PVE missions, with stars fixed at 0.
            if (EventDataManager.instance.TryGetDailySoloMission(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out dailyinfo) && battleType == EBattleType.EVENT_DAILY_SOLO)
            {
                var para = new AnalyticsLogger.MatchStopStatisticsLog();
                para.MatchSessionId = MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId;
                para.MapId = "event_daily_solo";
                para.EndReason = gameResult.isWin ? AnalyticsLogger.EEndMatchReason.COMPLETE : AnalyticsLogger.EEndMatchReason.FAIL;
                para.IsOnline = true;
                para.Mode = MonoSingleton<AnalyticsLogger>.instance.GetMatchType(instance.battleData);
                para.IsRevenge = false;
                //get stars
                para.StarsEarned = 0;

                //track info num
                TrackCollectionInfo trackInfo = Instance.trackCollectionInfo;
                // This is the same object as the trackCollectionInfo field, so zeroing
                // comeback_duration here changes the stored record too.
                trackInfo.comeback_duration = 0;
                para.SetCollectionInfo(trackInfo);
                MonoSingleton<AnalyticsLogger>.instance.LogMatchStopEvent(para);
            }
            else
            if (battleType == EBattleType.PVE_MISSION)
            {
                // The PVE map id is the lower-cased match type, an underscore, and
                // battleData.level.
                var para = new AnalyticsLogger.MatchStopStatisticsLog();
                para.MatchSessionId = MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId;
                para.MapId = MonoSingleton<AnalyticsLogger>.instance.GetMatchType(instance.battleData).ToString().ToLower() + "_" + instance.battleData.level;
                para.EndReason = gameResult.isWin ? AnalyticsLogger.EEndMatchReason.COMPLETE : AnalyticsLogger.EEndMatchReason.FAIL;
                para.IsOnline = true;
                para.Mode = MonoSingleton<AnalyticsLogger>.instance.GetMatchType(instance.battleData);

                 
                //track info num
                TrackCollectionInfo trackInfo = Instance.trackCollectionInfo;
                trackInfo.comeback_duration = 0;
                para.SetCollectionInfo(trackInfo);

                //get stars
                para.IsRevenge = false;
                para.StarsEarned = 0;
                MonoSingleton<AnalyticsLogger>.instance.LogMatchStopEvent(para);
            }

            // Listeners receive the finished result before the AI is destroyed.
            onGameFinished(gameResult);
            aiController.DestroyAiController();
            yield return null;

            

            if (gameResult.isWin)
            {

            }
            else//lose
            {
                Debugger.Log("<color=red>lose</color>");
                // On a loss, the story controller is destroyed so no outro plays.
                if (currentGameModeEntity.storyController != null)
                {
                    currentGameModeEntity.storyController.DestroyStory();
                }
            }

            yield return 0;
        }

        int comboCount = 0;
        int comboAverage = 0;
        int comboStep = 0;
        // gameplayComboStorage maps combo length to how often it happened. The integer-divided
        // weighted mean of {2:3, 5:1} is 11 ÷ 4 = 2, and an empty map gives 0.
        foreach (KeyValuePair<int, int> count in gameResult.gameplayComboStorage)
        {
            comboStep += count.Value;
            comboCount += count.Key * count.Value;
        }
        comboAverage = comboStep == 0 ? 0 : comboCount / comboStep;

        // Hides the board and play UI shown by StartGame.
        cardContainer.gameObject.SetActive(false);
        UIManagerForBattle.Instance.uiGamePlayControl.gameObject.SetActive(false);
    }

    public void PauseGame()
    {
        // Time stops only when pausing from INGAME. Pausing during COMPLETE or NOTSTART keeps time
        // running and only records the state.
        if (gameState == EGameState.INGAME)
        {
            Time.timeScale = 0;
        }
        // Saved so ResumeGame can return to whatever state was current, not always INGAME.
        _lastState = gameState;
        gameState = EGameState.PAUSING;

        AudioManager.Instance.OnPause(true);

        furyModeController.PauseFuryMode();

        if (_isUseNewTrick)
        {
            if (trickManagerPVP != null)
            {
                trickManagerPVP.PauseTrickSystem();
            }
            if (trickManagerPVPOpponent != null)
            {
                trickManagerPVPOpponent.PauseTrickSystem();
            }
        }
        else
        {
            trickManager.PauseTrickSystem();
        }

        dobbleInBattle.PauseDobbleInBattle();
    }

    public void ResumeGame()
    {
        // Time restarts only when the state is PAUSING. Audio, fury, tricks and characters resume
        // regardless.
        if (gameState == EGameState.PAUSING)
        {
            Time.timeScale = 1;
        }

        AudioManager.Instance.OnPause(false);

        gameState = _lastState;

        furyModeController.ResumeFuryMode();

        if (_isUseNewTrick)
        {
            if (trickManagerPVP != null)
            {
                trickManagerPVP.ResumeTrickSystem();
            }
            if (trickManagerPVPOpponent != null)
            {
                trickManagerPVPOpponent.ResumeTrickSystem();
            }
        }
        else
        {
            trickManager.ResumeTrickSystem();
        }

        dobbleInBattle.ResumeDobbleInBattle();
    }
    /// <summary>
    /// 无条件立即结束游戏
    /// </summary>
    public void ForceQuitGame(bool isQuitBySkipTutorial = false)
    {
        // Leaving from a paused game must undo timeScale 0, or the next scene would stay frozen.
        if (gameState == EGameState.PAUSING)//适用于手动回到主页
        {
            Time.timeScale = 1;
        }
        gameState = EGameState.NOTSTART;
        cardContainer.gameObject.SetActive(false);
        UIManagerForBattle.Instance.uiGamePlayControl.gameObject.SetActive(false);
        MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.ClearDobbleAndSkill();


        // Stopping the finish coroutine and clearing IsInHurrah ends any running finish or
        // last-hurrah wait before the mode is torn down.
        if (finishGameCoroutine != null)
        {
            StopCoroutine(finishGameCoroutine);
            finishGameCoroutine = null;
        }
        IsInHurrah = false;

        // The mode's coroutines are stopped before FinishGameMode(false) runs, so none of them
        // resume mid-teardown.
        currentGameModeEntity.StopAllCoroutines();
        currentGameModeEntity.FinishGameMode(false);
        currentGameModeEntity.FinishGameUIConfig();

        cardStateController.StopAllCoroutines();

        aiController.DestroyAiController();

        // When quitting because the tutorial was skipped, the fury controller is left alone.
        if (!isQuitBySkipTutorial)
        {
            furyModeController.ForceQuitGame();
        }

        if (_isUseNewTrick)
        {
            if (trickManagerPVP != null)
            {
                trickManagerPVP.ForceQuitGame();
            }
            if (trickManagerPVPOpponent != null)
            {
                trickManagerPVPOpponent.ForceQuitGame();
            }
        }
        else
        {
            trickManager.ForceQuitGame();
        }
        dobbleInBattle.ForceQuitGame();

        if (battleStartCountdown != null)
        {
            battleStartCountdown.Stop();
            battleStartCountdown.Setting();
        }

        // Only the card controller matching the board type is non-null, so at most one of these
        // runs.
        if (cardController != null)
            cardController.DestroyHintVFX();
        if (cardControllerClassic != null)
            cardControllerClassic.DestroyHintVFX();

        //Destroy story
        if (currentGameModeEntity.storyController != null)
        {
            currentGameModeEntity.storyController.DestroyStory();
        }

        if (onGameForceQuit != null)
        {
            onGameForceQuit();
        }

        //清空得分板
        UISymbolComboScoreGroup symbolComboScoreGroup = scoreManager.GetSymbolComboScoreGroup();
        // Clears the combo score widgets so the next match starts from a blank board.
        symbolComboScoreGroup.ResetAllUISymbolComboScores();
    }

    void GameModeFinished(bool isFinishByTimeOut)
    {
        // StartCoroutine cannot run on an inactive object, so a finish signal arriving while
        // hidden is ignored.
        if (!gameObject.activeInHierarchy)
            return;

        finishGameCoroutine = StartCoroutine(FinishGame(isFinishByTimeOut));
    }

    /// <summary>
    /// 检查是否达成时间模式和步数模式的胜利条件
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    public bool CheckWinOrLose(GameResult result)
    {
        bool isWin;
        Debugger.Log(string.Format("********totalScore = {0}, oneStarScore = {1}",
                            result.gameScoreResult.totalScore, battleData.oneStarScore));
        // A win needs at least the one-star score and every extra goal met.
        if (result.gameScoreResult.totalScore >= battleData.oneStarScore
        && CheckExtraGoal(battleData.extraGoalDic, result))
        {
            isWin = true;
        }
        else
        {
            isWin = false;
        }
        return isWin;
    }

    /// <summary>
    /// 检查是否达成AiPVP的胜利条件
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    protected bool CheckWinOrLose_AiPVP(GameResult result)
    {
        bool isWin;
        // Ties go to the player: 800 against 800 counts as a win.
        if (result.gameScoreResult.totalScore >= result.gameScoreResult.aiTotalScore)
        {
            isWin = true;
        }
        else
        {
            isWin = false;
        }
        return isWin;
    }

    bool CheckExtraGoal(Dictionary<EExtraGoal, UnityEngine.Object> extraGoalDic, GameResult result)
    {
        // An empty goal dictionary passes. ITEM goals are not checked, and the first unmet COMBO
        // goal returns false at once, leaving later goals unvisited.
        bool isWin = true;
        foreach (KeyValuePair<EExtraGoal, UnityEngine.Object> extraGoal in extraGoalDic)
        {
            switch (extraGoal.Key)
            {
                case EExtraGoal.ITEM:
                    break;
                case EExtraGoal.COMBO:
                    GoalData combo = extraGoal.Value as GoalData;
                    // This writes the combo progress into itemCount as it stands.
                    result.itemCount = combo.currentCount;
                    Debugger.Log(string.Format("********result.itemCount = {0}", result.itemCount));
                    if (!combo.isAchieved)
                    {
                        isWin = false;
                        return isWin;
                    }
                    break;
                default:
                    Debugger.Log("No this kind of extra goal!!!");
                    break;
            }
        }
        return isWin;
    }

    public void GenerateLightning(List<GameObject> eliminateSymbolList)
    {
        // The first symbol is the hub, and a bolt is drawn from it to each other symbol. The list
        // must have at least one element; a single symbol gets only the start point.
        Vector3 startPos = eliminateSymbolList[0].transform.position;
        //start point vfx
        GenerateLightningPointVFX(startPos, true);

        for (int i = 1; i < eliminateSymbolList.Count; i++)
        {
            Vector3 targetPos = eliminateSymbolList[i].transform.position;
            GenerateLightningVFX(startPos, targetPos);
            //end point vfx
            GenerateLightningPointVFX(targetPos, false);
        }

    }

    /// <summary>
    /// Spawns a start or end marker from its prefab under the VFX container, at the given world
    /// position.
    /// </summary>
    void GenerateLightningPointVFX(Vector3 Pos, bool isStartPos)
    {
        GameObject pointVFXGO;
        string vfxName;
        if (isStartPos)
        {
            pointVFXGO = Instance.LightningStartPointVFX;
            vfxName = "StartPoint";
        }
        else
        {
            pointVFXGO = Instance.LightningEndPointVFX;
            vfxName = "EndPoint";
        }
        GameObject pointVFX = GameObject.Instantiate(pointVFXGO);
        pointVFX.name = vfxName;
        pointVFX.transform.SetParent(VFXContainer.transform);
        pointVFX.transform.position = Pos;

        Renderer re = pointVFX.GetComponentInChildren<Renderer>();
        // The marker renders on the "UpperVFX" layer so it draws above the board. It is destroyed
        // after lightningDuration.
        re.sortingLayerName = "UpperVFX";
        Destroy(pointVFX, lightningDuration);
    }

    /// <summary>
    /// Lifetime in seconds of every bolt and marker spawned here.
    /// </summary>
    float lightningDuration = 1;
    void GenerateLightningVFX(Vector3 startPos, Vector3 targetPos)
    {
        float deltaY = targetPos.y - startPos.y;
        float deltaX = targetPos.x - startPos.x;
        // The angle is converted to degrees and offset by 90, so the prefab's forward axis points
        // at the target. A target directly right gives 90 and one directly above gives 180.
        float abgle = Mathf.Atan2(deltaY, deltaX) * 180 / 3.1415926f + 90;
        float distance = Vector3.Distance(startPos, targetPos);

        GameObject LineRendererObj = GameObject.Instantiate(Instance.LightningVFX);
        LineRendererObj.name = "LightningVFX";
        LineRendererObj.transform.SetParent(VFXContainer.transform);
        LineRendererObj.transform.position = startPos;
        LineRendererObj.transform.Rotate(new Vector3(0, 0, 1), abgle);

        var renderers = LineRendererObj.GetComponentsInChildren<Renderer>();
        foreach (Renderer re in renderers)
        {
            re.sortingLayerName = "UpperVFX";
        }

        var psList = LineRendererObj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < psList.Length; i++)
        {
            var renderer = psList[i].GetComponent<ParticleSystemRenderer>();
            // Particle stretch grows with distance. At distance 2, the first system gets 340 and
            // the others 340 × 350 ÷ 550 ≈ 216.4.
            float height = distance * 170;
            renderer.velocityScale = (i == 0) ? height : height * 350 / 550;
        }

        Destroy(LineRendererObj, lightningDuration);
    }

    public void EnterBulletTime()
    {
        // This and the Gamble methods only toggle the flags that Update checks before updating
        // tricks.
        isBulletTime = true;
    }

    public void QuitBulletTime()
    {
        isBulletTime = false;
    }

    public void EnterGamble()
    {
        isGamble = true;
    }

    public void QuitGamble()
    {
        isGamble = false;
    }

    /// <summary>
    /// Ends the match at once with a chosen outcome. A stars value of 0 applies the real win rule.
    /// Values 1 to 3 force a win, set the rank and set the score to that threshold. Any other value
    /// keeps the mode's result. Only trickManager is destroyed here, not the PVP managers.
    /// </summary>
    public IEnumerator FinishGameWith(int stars)
    {
        Debugger.Log("<color=red>game finished</color>");
        gameState = EGameState.COMPLETE;

        aiController.DestroyAiController();

        trickManager.DestroyTrickSystem();
        dobbleInBattle.StopDobbleInBattle();
        furyModeController.DestroyFuryMode();
        // Menu music starts before the result is computed.
        AudioManager.Instance.PlayBGM("m_menu", 1);

        // The time-challenge object is found by the name given in StartGameMode, and its countdown
        // speed is set to 0 so the clock stops.
        GameObject go = GameObject.Find("GameMode(TimeChallenge)");
        if (go != null)
        {
            TimeCountDowner timeCount = go.GetComponent<TimeCountDowner>();
            if (timeCount != null)
            {
                timeCount.SetCustomSpeed(0);
            }
        }

        gameResult = currentGameModeEntity.GetGameResult(gameResult);
        if (stars == 0)
        {
            gameResult.isWin = CheckWinOrLose(gameResult);
        }
        else if (stars == 1)
        {
            gameResult.isWin = true;
            gameResult.rankLevel = StarRank.ERankLevel.ONESTAR;
            gameResult.gameScoreResult.totalScore = battleData.oneStarScore;
            FakeGoalCheck();
        }
        else if (stars == 2)
        {
            gameResult.isWin = true;
            gameResult.rankLevel = StarRank.ERankLevel.TWOSTAR;
            gameResult.gameScoreResult.totalScore = battleData.twoStarScore;
            FakeGoalCheck();
        }
        else if (stars == 3)
        {
            gameResult.isWin = true;
            gameResult.rankLevel = StarRank.ERankLevel.THREESTAR;
            gameResult.gameScoreResult.totalScore = battleData.threeStarScore;
            FakeGoalCheck();
        }
        if (onGameFinished != null)
        {
            onGameFinished(gameResult);
        }
        yield return null;

        if (gameResult.isWin)
        {
        }
        else//lose
        {
            Debugger.Log("<color=red>lose</color>");
            AudioManager.Instance.PlaySFX("SFX_Lose", 1);
            if (currentGameModeEntity.storyController != null)
            {
                currentGameModeEntity.storyController.DestroyStory();
            }
        }
    }

    private void FakeGoalCheck()
    {
        // Marks every ITEM and COMBO goal as reached by setting its current count to the target
        // and copying that into the result. This changes the goal objects held in battleData.
        if (battleData.extraGoalDic.Count > 0)
        {
            foreach (KeyValuePair<EExtraGoal, UnityEngine.Object> extraGoal in battleData.extraGoalDic)
            {
                switch (extraGoal.Key)
                {
                    case EExtraGoal.ITEM:
                        GoalData item = extraGoal.Value as GoalData;
                        item.currentCount = item.goalCount;
                        gameResult.itemCount = item.goalCount;
                        break;
                    case EExtraGoal.COMBO:
                        GoalData combo = extraGoal.Value as GoalData;
                        combo.currentCount = combo.goalCount;
                        gameResult.combCount = combo.goalCount;
                        break;
                    default:
                        Debugger.Log("No this kind of extra goal!!!");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Written by PauseGame and restored by ResumeGame.
    /// </summary>
    EGameState _lastState;

    void OnApplicationFocus(bool focus)
    {
        // Losing focus shows the battle mask unless the match is COMPLETE, and regaining focus
        // always hides it.
        if (focus)
        {
            UIManagerForBattle.Instance.maskVisible = false;
        }
        else
        {
            if (gameState != EGameState.COMPLETE)
                UIManagerForBattle.Instance.maskVisible = true;
        }
    }

    #endregion 内部方法
}
