/*
 * Builds and animates the result dialog shown after an arena duel. Setting aiBattleInfo reads the
 * battle record and the tournament controller's current state. It settles win, lose or draw from
 * score and then duel points, and fills the player and rival panels, reward texts and character
 * and power icons. Appear then runs ShowDialog, a coroutine that reveals the panels, stars, score
 * count-up, effects, reward slots and buttons in timed steps, so aiBattleInfo must be set before
 * Appear. Button clicks go to the owner through the callbacks, and RefreshWatchAdRewardUI animates
 * the doubled rewards afterwards. RateMe decides, from stored per-version rate status, whether to
 * show a rate prompt after a win.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using Dobble.Net;

/// <summary>
/// Dialog component that also receives pointer clicks on its own area, which set the skip flag read
/// by InterruptableWaitForSeconds.
/// </summary>
public class UIDialogDuelResult : UIBase, IPointerClickHandler
{
    /// <summary>
    /// Asset keys passed to ResourceManager by the lazy dobbleSpriteSet and powerSpriteSet
    /// properties below.
    /// </summary>
    private const string SP_SET_CHARACTER_SMALL_ICON = "CharacterSmallIcon";
    private const string SP_SET_POWER_ICON = "PowerIcon";

    /// <summary>
    /// Result from the local player's side; SetDuelResult keeps rivalResult as the mirror of
    /// curResult, with Draw mirrored to Draw.
    /// </summary>
    public enum EResult
    {
        Draw = 0,
        Win = 1,
        Lose = 2,
    }

    /// <summary>
    /// Invoked by OnClickOk, and through it by the escape key, with this dialog as the argument;
    /// nothing happens when no handler is assigned.
    /// </summary>
    public Callback<UIDialogDuelResult> onClickOk;
    public event Callback<UIDialogDuelResult> onClickRematch;
    /// <summary>
    /// Receives the base gold reward and either the base exp reward or zero, depending on
    /// isDoubleExp, when the watch-video button's onClick fires.
    /// </summary>
    public Callback<int, int> onClickWatchAd;  // gold, exp

    /// <summary>
    /// Opened by RateMe when the player picks the rate option; it stays empty unless other code
    /// assigns it.
    /// </summary>
    public static string sAppRateUrl = string.Empty;

    [Header("LayoutPlayerInfo")]
    [SerializeField]
    private GameObject _goVFXwin;
    [SerializeField]
    private GameObject _goVFXlose;
    [SerializeField]
    private RectTransform rtfPlayerInfo;
    [SerializeField]
    public Image _imgPlayerPortrait;
    [SerializeField]
    public Text _txtPlayerName;
    [SerializeField]
    public Text _txtPlayerAchievment;
    [SerializeField]
    private Image _imgPlayerLevelBg;
    [SerializeField]
    public Text _txtPlayerLevel;
    [SerializeField]
    public Text _txtPlayerScore;
    [SerializeField, Space(5)]
    public RectTransform rtfRivalInfo;
    [SerializeField]
    public Image _imgRivalPortrait;
    [SerializeField]
    public Text _txtRivalName;
    [SerializeField]
    public Text _txtRivalAchievment;
    [SerializeField]
    private Image _imgRivalLevelBg;
    [SerializeField]
    public Text _txtRivalLevel;
    [SerializeField]
    public Text _txtRivalScore;

    [SerializeField]
    private Image _imgOwnDobble; //擁有的多寶頭像
    [SerializeField]
    private Text _txtOwnDobbleLevel; //擁有的多寶等級
    [SerializeField]
    private GameObject _gameObjOwnDobbleLevel; //擁有的多寶等級背景
    /// <summary>
    /// The power loops in the aiBattleInfo setter index these lists as 0 and 1, so each needs at
    /// least two entries.
    /// </summary>
    [SerializeField]
    private List<Image> _imgOwnSkills; //我方的兩個技能
    [SerializeField]
    private List<Text> _txtOwnSkillLevels;  //兩個技能的等級
    [SerializeField]
    private List<GameObject> _gameObjOwnSkillLevels;  //兩個技能的等級背景

    [SerializeField]
    private Image _imgRivalDobble; //對手多寶頭像
    [SerializeField]
    private Text _txtRivalDobbleLevel; //對手多寶等級
    [SerializeField]
    private GameObject _gameObjRivalDobbleLevel; //對手多寶等級背景
    [SerializeField]
    private List<Image> _imgRivalSkills; //對手兩個技能
    [SerializeField]
    private List<Text> _txtRivalSkillLevels; //對手兩個技能等級
    [SerializeField]
    private List<GameObject> _gameObjRivalSkillLevels; //兩個技能的等級背景

    [SerializeField, Space(10), Header("LayoutReward")]
    private List<RectTransform> _rtfStarList;
    [SerializeField]
    private List<GameObject> rankStarVFXs;

    [SerializeField]
    public RectTransform _rtfReward;
    [SerializeField]
    public Text _txtDuelPointReward;
    [SerializeField]
    private Text _txtRivalDPReward;
    [SerializeField]
    public Text _txtGoldReward;
    [SerializeField]
    public Text _txtExpReward;
    [SerializeField]
    public Text _txtKeyReward;
    [SerializeField]
    private Text _txtBoxFull;

    [Header("LayoutOthers")]
    [SerializeField]
    private RectTransform _rtfPlayer;
    [SerializeField]
    private RectTransform _rtfRival;
    [SerializeField]
    private RectTransform _rtfVS;
    [SerializeField]
    private RectTransform _rtfRewardTitle;
    /// <summary>
    /// Reward slots by position: 0 is experience, 1 the battle box, 3 a star reward, 4 keys, and
    /// any other index is always shown; ShowDialog lays out only the active slots.
    /// </summary>
    [SerializeField]
    private List<RectTransform> _rtfRewardList;
    [SerializeField]
    private RectTransform _rtfWinTitlePanel;
    [SerializeField]
    private Text _txtResultTitle;
    [SerializeField]
    private RectTransform _rtfTitle;
    [SerializeField]
    private RectTransform _rtfBgContent;
    [SerializeField]
    private RectTransform _rtfTopPanel;
    public HUDControlPVPCharacterResult _playerDobbleCharacter;
    public HUDControlPVPCharacterResult _rivalDobbleCharacter;
    
    [SerializeField, Space(10)]
    public Button _btnWatchVedio;
    [SerializeField]
    public Button _btnRematch;
    [SerializeField]
    public Button _btnOk;
    
    [SerializeField, Header("Sprite")]
    private Sprite _spLoseDobbleLevelBg;
    [SerializeField]
    private Material _mtGray;

    /// <summary>
    /// Defaults that the aiBattleInfo setter overwrites with the real battle values before the
    /// dialog is shown.
    /// </summary>
    private EResult curResult = EResult.Win;
    private EResult rivalResult = EResult.Lose;
    private int _rivalScore = 1000;
    private int _playerScore = 1000;
    private int _rivalDuelPoint = 50;
    private int _playerDuelPoint = 50;
    private int _playerDPChange = 20;
    private int _rivalDPChange = 20;
    private string _rivalDobbleId = String.Empty;
    /// <summary>
    /// Set by any click on the dialog; only InterruptableWaitForSeconds reads it.
    /// </summary>
    private bool userSkipFlag;
    private float PANEL_TOP_HEIGHT = 1000f;
    private float PANEL_HEIGHT = 1460f;

    /// <summary>
    /// Base rewards from the battle; JumpRewardNumber doubles them on screen, and OnClickWatchVedio
    /// passes them to the owner.
    /// </summary>
    private int _expReward;   // 經驗獎勵
    private int _goldReward;  // 金幣獎勵
    /// <summary>
    /// Set back to false at the end of ShowDialog; the owner sets it through hasPlayedAd once an ad
    /// has been watched.
    /// </summary>
    private bool _hasPlayedAd;
    /// <summary>
    /// True only for a win with an ready ad and both tutorials finished; this decides whether the
    /// watch button or the hint listener handles taps.
    /// </summary>
    private bool _isAdAvailable;
    private bool _isBattleBoxFull; //當局的Arena寶箱是否滿了
    private int _curBattleBoxIndex;//當局的Arena寶箱index
    private int _earnKeyCount;//當局獲得的Key數目
    private int _curArena;
    /// <summary>
    /// JumpNumber sets this to 15 before each use, so this initial value is not what the count-up
    /// uses.
    /// </summary>
    private int _jumpNum = 25;

    /// <summary>
    /// When true, the setter leaves the dobble and power lists null and ShowDialog skips the
    /// character animations.
    /// </summary>
    private bool _isClassic = true;
    /// <summary>
    /// Seconds until the next video ad, copied from the ad status in IsPvpAdAvailable; -1 means no
    /// wait is known, and OnClickWatchVideo turns a positive value into whole hours.
    /// </summary>
    private long _nextAdLeftTime = -1;
    /// <summary>
    /// Derived in Awake from config: false when the gold-only flag is set or missing, true only
    /// when the config gives false.
    /// </summary>
    private bool isDoubleExp = true;
    /// <summary>
    /// Animation tuning read by ShowDialog: the title overshoot time, the delay between stars and
    /// the star overshoot scale.
    /// </summary>
    public float titlePopupTime = 0.2f;
    public float starPopupinterval = 0.4f;
    public Vector3 startPopupScale = new Vector3(1.5f, 1.5f, 1.5f);

    public float _expandSpeed = 8000f;

    /// <summary>
    /// Text and outline colors applied by SetDuelResult; the losing side gets the LOSE set, and a
    /// draw gives both sides the WIN set.
    /// </summary>
    private Color32 COLOR_LOSE = new Color32(251, 127, 105, 255);
    private Color32 COLOR_WIN = new Color32(255, 226, 146, 255);
    private Color32 COLOR_FRAME_LOSE = new Color32(110, 50, 76, 255);
    private Color32 COLOR_FRAME_WIN = new Color32(66, 87, 121, 255);
    private Color32 COLOR_TEXT_LOSE = new Color32(254, 203, 203, 255);
    private Color32 COLOR_TEXT_WIN = new Color32(228, 253, 255, 255);

    private SpriteSet _dobbleSpriteSet;
    /// <summary>
    /// Loads the sprite set on first access and caches it, so the resource lookup runs only once
    /// per dialog instance.
    /// </summary>
    private SpriteSet dobbleSpriteSet
    {
        get
        {
            if (_dobbleSpriteSet == null)
            {
                _dobbleSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(SP_SET_CHARACTER_SMALL_ICON);
            }
            return _dobbleSpriteSet;
        }
    }

    private SpriteSet _powerSpriteSet;
    /// <summary>
    /// Same lazy caching as dobbleSpriteSet, for power icons keyed by skill icon name.
    /// </summary>
    private SpriteSet powerSpriteSet
    {
        get
        {
            if (_powerSpriteSet == null)
            {
                _powerSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(SP_SET_POWER_ICON);
            }
            return _powerSpriteSet;
        }
    }

    private AiPVPBattleResultInfo _aiBattleInfo;

    /// <summary>
    /// Exposed so the owner can record that the reward ad was watched; OnClickWatchVideo then shows
    /// the no-more-ads hint.
    /// </summary>
    public bool hasPlayedAd
    {
        get
        {
            return _hasPlayedAd;
        }
        set
        {
            _hasPlayedAd = value;
        }
    }

    /// <summary>
    /// Wires the three buttons and keeps the watch button non-interactable until ShowDialog checks
    /// ad availability. The config default is true, so a missing key means gold-only rewards:
    /// isDoubleExp false and the plain double-rewards label.
    /// </summary>
    void Awake()
    {
        _btnRematch.onClick.AddListener(OnClickRematch);
        _btnOk.onClick.AddListener(OnClickOk);
        _btnWatchVedio.onClick.AddListener(OnClickWatchVedio);
        _btnWatchVedio.interactable = false;
        bool sConfig = true;
        GameConfig.TryGetValue<bool>("pvp_video_ad_add_gold_only", ref sConfig);
        isDoubleExp = !sConfig;
        _btnWatchVedio.transform.GetComponentInChildren<LocalText>().text = isDoubleExp ? LocalizationManager.Get("LOC_DOUBLEREWARDS_ARENA") : LocalizationManager.Get("LOC_DOUBLEREWARDS");
    }

    /// <summary>
    /// Returns true only when the tournament video ad is ready and both tutorial 11 and the arena
    /// tutorial are done; it also stores the ad wait time. Denials go to analytics: the ad system's
    /// reason when no ad is ready, otherwise the first unfinished tutorial, with tutorial 11
    /// checked before the arena one.
    /// </summary>
    private bool IsPvpAdAvailable()
    {
        AdvertisementCheckStatus status = null;
        var adAvailable = MonoSingleton<AdvertisementManager>.instance.IsAdReady("tournamentVideo", out status);
        // Reads the status filled in by IsAdReady, and reads it whether or not an ad is ready, so
        // the wait time is refreshed on every check.
        _nextAdLeftTime =  status.nextAvailableLeftTime;
        var isTutorialElevenFinished = TutorialProgressRecorder.IsTutorialCompleted(11);
        var isTutorialArenaFinished = BattleStatusRecorder.isArenaTutorialFinished;

        //Analytics for not able to AD
        if (adAvailable == false)
            MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId("tournamentVideo"), AnalyticsLogger.GetAdsDeniedReason(status.deniedReason), AnalyticsLogger.AdsDeniedLogicReason.NA);
        else
        {
            AnalyticsLogger.AdsDeniedLogicReason logicReason = AnalyticsLogger.AdsDeniedLogicReason.NA;
            if (isTutorialElevenFinished == false)
                logicReason = AnalyticsLogger.AdsDeniedLogicReason.TUTORIAL_ELEVEN_NOT_FINISHED;
            else if (isTutorialArenaFinished == false)
                logicReason = AnalyticsLogger.AdsDeniedLogicReason.TUTORIAL_ARENA_NOT_FINISHED;

            if (logicReason != AnalyticsLogger.AdsDeniedLogicReason.NA)
                MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId("tournamentVideo"), AnalyticsLogger.AdsDeniedReason.NA, logicReason);
        }
        Debugger.Log(string.Format("<color=green>IsAdReady = {0}, DeniedReason = {1}, isTutorialElevenFinished = {2}, isTutorialArenaFinished = {3}</color>", adAvailable, status.deniedReason.ToString(), isTutorialElevenFinished, isTutorialArenaFinished));
        return adAvailable && isTutorialElevenFinished && isTutorialArenaFinished;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// The back key acts like OK only once ShowDialog has shown the OK button and it is
    /// interactable, so escape cannot dismiss the dialog mid-animation.
    /// </summary>
    protected override void OnEscape()
    {
        if (_btnOk.isActiveAndEnabled && _btnOk.interactable)
        {
            OnClickOk();
        }
    }

    /// <summary>
    /// Assigning a battle record fills the whole dialog; assigning null just clears the stored
    /// record and changes nothing on screen.
    /// </summary>
    public AiPVPBattleResultInfo aiBattleInfo
    {
        get
        {
            return _aiBattleInfo;
        }
        set
        {
            _aiBattleInfo = value;
            if (_aiBattleInfo == null)
            {
                return;
            }
            int _curModeId = -1;
            int.TryParse(_aiBattleInfo.gameInfo.modeId, out _curModeId);

            // Box, key, arena and classic-mode values are copied from the tournament controller
            // when the record is set, while ShowDialog later reads the star count from the
            // controller directly.
            BattleData battleData = TournamentController.instance.curBattleData;

            _isBattleBoxFull = TournamentController.instance.GetIsEarnBoxFull();
            _curBattleBoxIndex = TournamentController.instance.curBattleBoxRecord;
            _isClassic = battleData.isClassic;
            _earnKeyCount = TournamentController.instance.curKeyEarn;
            _curArena = TournamentController.instance.curArenaInfo.arenaId;

            AiPVPPlayerInfo ownInfo = null;
            AiPVPPlayerInfo opponentInfo = null;
            // The local player's side is found by matching the current account id against the
            // attacker first, then the defender.
            if (_aiBattleInfo.attackerInfo.userId == UserProfile.current.account.id)
            {
                ownInfo = _aiBattleInfo.attackerInfo;
                opponentInfo = _aiBattleInfo.defenderInfo;
            }
            else if (_aiBattleInfo.defenderInfo.userId == UserProfile.current.account.id)
            {
                ownInfo = _aiBattleInfo.defenderInfo;
                opponentInfo = _aiBattleInfo.attackerInfo;
            }

            _rivalDuelPoint = opponentInfo.duelPoint;
            _rivalScore = opponentInfo.score;
            string _rivalName = opponentInfo.nickName;
            int _rivalLevel = opponentInfo.level;

            _playerDuelPoint = ownInfo.duelPoint;
            _playerScore = ownInfo.score;
            int _playerLevel = ownInfo.level;

            List<DobbleInfo> ownDobbles = null;
            List<PowerInfo> ownPowers = null;
            List<DobbleInfo> rivalDobbles = null;
            List<PowerInfo> rivalPowers = null;
            if (!_isClassic)
            {
                ownDobbles = ownInfo.dobbles;
                ownPowers = ownInfo.powers;
                rivalDobbles = opponentInfo.dobbles;
                rivalPowers = opponentInfo.powers;
            }

            bool isValidAI = _rivalScore >= 0 && _playerScore >= 0;
            // Higher score wins; on equal score the higher duel point total wins, and only equal
            // score and duel points give a draw. Example: scores 1200 and 1200 with duel points 60
            // and 55 give Win. This runs before the rewards below because the gold and rival duel
            // point formulas read curResult and rivalResult.
            if (_playerScore > _rivalScore)
            {
                SetDuelResult(EResult.Win);
            }
            else if (_playerScore < _rivalScore)
            {
                SetDuelResult(EResult.Lose);
            }
            else if (_playerScore == _rivalScore) // resolve draw
            {
                if (_playerDuelPoint > _rivalDuelPoint)
                {
                    SetDuelResult(EResult.Win);
                }
                else if (_playerDuelPoint < _rivalDuelPoint)
                {
                    SetDuelResult(EResult.Lose);
                }
                else
                {
                    SetDuelResult(EResult.Draw);
                }
            }

            _txtKeyReward.text = _earnKeyCount.ToString();

            //set text
            _txtPlayerName.text = UserProfile.current.userInfo.nickname;
            // Falls back to the default portrait when the icon asset lookup returns null.
            _imgPlayerPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId) ??
                MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
            _txtPlayerAchievment.text = _playerDuelPoint.ToString();
            _txtPlayerLevel.text = _playerLevel.ToString();
            // n0 formatting adds group separators with no decimals, so 12345 shows as 12,345 under
            // an English culture.
            _txtPlayerScore.text = string.Format("{0:n0}", _playerScore);

            _txtRivalName.text = _rivalName;
            _txtRivalAchievment.text = _rivalDuelPoint.ToString();
            _txtRivalScore.text = string.Format("{0:n0}", _rivalScore);
            _txtRivalLevel.text = _rivalLevel.ToString();

            int _rewardDP = 0;
            // Each reward type only fills its text if that text is wired; the gold amount comes
            // from PVPFomula for the arena and result, and the gold entry's own count is not read.
            foreach (var reward in _aiBattleInfo.rewards)
            {
                if (reward.type == ItemType.Gold && _txtGoldReward != null)
                {
                    _txtGoldReward.text = PVPFomula.GetArenaGoldReward(_curArena, curResult, true).ToString();
                    _goldReward = PVPFomula.GetArenaGoldReward(_curArena, curResult, true);
                }
                if (reward.type == ItemType.DuelPoint && _txtDuelPointReward != null)
                {
                    _rewardDP = reward.count;
                    _playerDPChange = 0;
                    // Clamps the change so the total never goes below zero: with 10 duel points
                    // and a reward of -25 the change becomes -10. The value is also handed to
                    // UIDuelGameResultMenu.
                    if (_playerDuelPoint + reward.count < 0)
                    {
                        _playerDPChange = 0 - _playerDuelPoint;
                    }
                    else
                    {
                        _playerDPChange = reward.count;
                    }
                    MonoSingleton<UIDuelGameResultMenu>.instance.duelpointChange = _playerDPChange;
                    // A zero change is shown as "-0", and positive changes get an explicit plus
                    // sign.
                    if (_playerDPChange == 0)
                    {
                        _txtDuelPointReward.text = "-0";
                    }
                    else
                    {
                        _txtDuelPointReward.text = _playerDPChange > 0 ? "+" + _playerDPChange : _playerDPChange.ToString();
                    }
                }
                if (reward.type == ItemType.Experience && _txtExpReward != null)
                {
                    _txtExpReward.text = reward.count.ToString();
                    _expReward = reward.count;
                }
            }

            // The rival's change is computed locally from the formula using the mirrored
            // rivalResult and clamped the same way, so a rival at 5 points facing a -20 change
            // shows -5.
            if (_txtRivalDPReward != null)
            {
                _rivalDPChange = PVPFomula.GetArenaDuelPointReward(_rivalDuelPoint, _playerDuelPoint, rivalResult, false);
                if (_rivalDuelPoint + _rivalDPChange < 0)
                {
                    _rivalDPChange = 0 - _rivalDuelPoint;
                }
                if (_rivalDPChange > 0)
                {
                    _txtRivalDPReward.text = "+" + _rivalDPChange;
                }
                else if (_rivalDPChange < 0)
                {
                    _txtRivalDPReward.text = _rivalDPChange.ToString();
                }
                else if (_rivalDPChange == 0)
                {
                    // Concatenating "-" with zero yields "-0", matching the player's zero display.
                    _txtRivalDPReward.text = "-" + _rivalDPChange;
                }
            }

            // Only the first dobble in the list is shown; if its id is not in the character
            // dictionary the image and level are left as they were.
            if (ownDobbles != null && ownDobbles.Count > 0)
            {
                string ownDobbleId = ownDobbles[0].id;
                DobbleCharacterProperty ownDobbleChar = null;
                if(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(ownDobbleId, out ownDobbleChar))
                {
                    _gameObjOwnDobbleLevel.gameObject.SetActive(true);
                    _imgOwnDobble.sprite = dobbleSpriteSet[ownDobbleChar.icon];
                    _txtOwnDobbleLevel.text = ownDobbles[0].level.ToString();
                }
            }
            else
            {
                _imgOwnDobble.gameObject.SetActive(false);
                _gameObjOwnDobbleLevel.gameObject.SetActive(false);
            }
            if(ownPowers != null)
            {
                // Two slots are filled from the power list. Each power id maps to a skill id, the
                // icon comes from that skill's level-1 power-up entry, and the level text shows
                // the player's actual power level; slots past the list's end are hidden.
                for(int i = 0; i < 2; i++)
                {
                    if(i < ownPowers.Count)
                    {
                        int skillId = 0;
                        MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary.TryGetValue(ownPowers[i].id, out skillId);
                        DobbleSkillProperty skillProperty = null;
                        if(MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(new Skill_ID_Level(skillId, 1), out skillProperty))
                        {
                            _gameObjOwnSkillLevels[i].gameObject.SetActive(true);
                            _imgOwnSkills[i].sprite = powerSpriteSet[skillProperty.icon];
                            _txtOwnSkillLevels[i].text = ownPowers[i].level.ToString();
                        }
                    }
                    else
                    {
                        _imgOwnSkills[i].gameObject.SetActive(false);
                        _gameObjOwnSkillLevels[i].gameObject.SetActive(false);
                    }
                }
            }
            if(rivalDobbles != null && rivalDobbles.Count > 0)
            {
                // Kept so ShowDialog can look up the rival character again for its animation.
                _rivalDobbleId = rivalDobbles[0].id;
                DobbleCharacterProperty oppoDobbleChar = null;
                if(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(_rivalDobbleId, out oppoDobbleChar))
                {
                    _imgRivalDobble.sprite = dobbleSpriteSet[oppoDobbleChar.icon];
                    if(rivalDobbles != null)
                    {
                        _gameObjRivalDobbleLevel.gameObject.SetActive(true);
                        _txtRivalDobbleLevel.text = rivalDobbles[0].level.ToString();
                    }
                }
            }
            else
            {
                _imgRivalDobble.gameObject.SetActive(false);
                _gameObjRivalDobbleLevel.gameObject.SetActive(false);
            }
            if(rivalPowers != null)
            {
                // Same two-slot fill as the player's powers, except that a slot past the list's
                // end hides only its level badge and keeps its icon visible.
                for(int i = 0; i < 2; i++)
                {
                    if( i < rivalPowers.Count)
                    {
                        int skillId = 0;
                        MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary.TryGetValue(rivalPowers[i].id, out skillId);
                        DobbleSkillProperty skillProperty = null;
                        if(MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(new Skill_ID_Level(skillId, 1), out skillProperty))
                        {
                            _imgRivalSkills[i].sprite = powerSpriteSet[skillProperty.icon];
                            _gameObjRivalSkillLevels[i].gameObject.SetActive(true);
                            _txtRivalSkillLevels[i].text = rivalPowers[i].level.ToString();
                        }
                    }
                    else
                    {
                        _gameObjRivalSkillLevels[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the result, sets the mirrored rival result and restyles both name and score texts,
    /// giving the loser's level badge the lose background sprite. Each case reads Outline and
    /// Shadow components from the texts, so those components must exist on them.
    /// </summary>
    public void SetDuelResult(EResult result)
    {
        curResult = result;
        switch (result)
        {
            case EResult.Win:
                rivalResult = EResult.Lose;
                _imgRivalLevelBg.sprite = _spLoseDobbleLevelBg;
                _txtPlayerScore.color = COLOR_TEXT_WIN;
                _txtPlayerScore.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtPlayerScore.GetComponent<Shadow>().effectColor = COLOR_FRAME_WIN;
                _txtPlayerName.color = COLOR_TEXT_WIN;
                _txtPlayerName.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtPlayerName.GetComponent<Shadow>().effectColor = COLOR_FRAME_WIN;
                _txtOwnDobbleLevel.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtRivalScore.color = COLOR_TEXT_LOSE;
                _txtRivalScore.GetComponent<Outline>().effectColor = COLOR_FRAME_LOSE;
                _txtRivalScore.GetComponent<Shadow>().effectColor = COLOR_FRAME_LOSE;
                _txtRivalName.color = COLOR_TEXT_LOSE;
                _txtRivalName.GetComponent<Outline>().effectColor = COLOR_FRAME_LOSE;
                _txtRivalName.GetComponent<Shadow>().effectColor = COLOR_FRAME_LOSE;
                _txtRivalDobbleLevel.GetComponent<Outline>().effectColor = COLOR_FRAME_LOSE;
                _txtResultTitle.text = LocalizationManager.Get("LOC_VICTORY");
                break;
            case EResult.Lose:
                rivalResult = EResult.Win;
                _imgPlayerLevelBg.sprite = _spLoseDobbleLevelBg;
                _txtPlayerScore.color = COLOR_TEXT_LOSE;
                _txtPlayerScore.GetComponent<Outline>().effectColor = COLOR_FRAME_LOSE;
                _txtPlayerScore.GetComponent<Shadow>().effectColor = COLOR_FRAME_LOSE;
                _txtPlayerName.color = COLOR_TEXT_LOSE;
                _txtPlayerName.GetComponent<Outline>().effectColor = COLOR_FRAME_LOSE;
                _txtPlayerName.GetComponent<Shadow>().effectColor = COLOR_FRAME_LOSE;
                _txtOwnDobbleLevel.GetComponent<Outline>().effectColor = COLOR_FRAME_LOSE;
                _txtRivalScore.color = COLOR_TEXT_WIN;
                _txtRivalScore.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtRivalScore.GetComponent<Shadow>().effectColor = COLOR_FRAME_WIN;
                _txtRivalName.color = COLOR_TEXT_WIN;
                _txtRivalName.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtRivalName.GetComponent<Shadow>().effectColor = COLOR_FRAME_WIN;
                _txtRivalDobbleLevel.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtResultTitle.text = LocalizationManager.Get("LOC_DEFEAT");
                break;
            case EResult.Draw:
                rivalResult = EResult.Draw;
                _txtPlayerScore.color = COLOR_TEXT_WIN;
                _txtPlayerScore.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtPlayerScore.GetComponent<Shadow>().effectColor = COLOR_FRAME_WIN;
                _txtPlayerName.color = COLOR_TEXT_WIN;
                _txtPlayerName.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtPlayerName.GetComponent<Shadow>().effectColor = COLOR_FRAME_WIN;
                _txtOwnDobbleLevel.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtRivalScore.color = COLOR_TEXT_WIN;
                _txtRivalScore.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtRivalScore.GetComponent<Shadow>().effectColor = COLOR_FRAME_WIN;
                _txtRivalName.color = COLOR_TEXT_WIN;
                _txtRivalName.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtRivalName.GetComponent<Shadow>().effectColor = COLOR_FRAME_WIN;
                _txtRivalDobbleLevel.GetComponent<Outline>().effectColor = COLOR_FRAME_WIN;
                _txtResultTitle.text = LocalizationManager.Get("LOC_DRAW");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Called by the owner after the ad reward is granted; it only animates the numbers and does
    /// not change _goldReward or _expReward.
    /// </summary>
    public void RefreshWatchAdRewardUI()
    {
        StartCoroutine(JumpRewardNumber());
    }

    /// <summary>
    /// Counts the reward texts up in six steps 0.05 s apart, then sets the exact final values. Each
    /// step is a sixth of the base, at least 1, capped at the target. Example: gold 100 gives step
    /// 16, shown as 100, 116, 132, 148, 164, 180 and then 200. When exp is not doubled its target
    /// equals the base, so every step is capped and it stays put.
    /// </summary>
    private IEnumerator JumpRewardNumber()
    {
        int JumpNum = 6;
        int targetGold = _goldReward * 2;
        int targetExp = isDoubleExp ? _expReward * 2 : _expReward;
        int internalGold = (_goldReward / JumpNum) > 0 ? _goldReward / JumpNum : 1;
        int internalExp = (_expReward / JumpNum) > 0 ? _expReward / JumpNum : 1;

        for (int i = 0; i < JumpNum; i++)
        {
            int curGoldNum = (_goldReward + internalGold * i) > targetGold ? targetGold : (_goldReward + internalGold * i);
            int curExpNum = (_expReward + internalExp * i) > targetExp ? targetExp : (_expReward + internalExp * i);
            _txtGoldReward.text = curGoldNum.ToString();
            _txtExpReward.text = curExpNum.ToString();
            yield return new WaitForSeconds(0.05f);
        }

        _txtGoldReward.text = string.Format("{0}", targetGold);
        _txtExpReward.text = string.Format("{0}", targetExp);
    }

    /// <summary>
    /// Starts the end-of-match music and the reveal sequence; aiBattleInfo must already be set so
    /// the sequence uses the real result and rewards.
    /// </summary>
    public void Appear()
    {
        AudioManager.Instance.PlayBGM("m_ingame_end", 1f, true, true);
        StartCoroutine(ShowDialog());
    }

    /// <summary>
    /// Reveals the dialog in stages: background, title and both player panels, VS badge and
    /// characters, stars, score count-up, win or lose effects, reward slots, buttons, and on a loss
    /// with keys the key-to-gold swap.
    /// </summary>
    private IEnumerator ShowDialog()
    {
        _btnWatchVedio.interactable = false;
        _rtfTopPanel.gameObject.SetActive(false);
        _rtfPlayer.gameObject.SetActive(false);
        _rtfRival.gameObject.SetActive(false);
        _rtfVS.gameObject.SetActive(false);
        _rtfRewardTitle.gameObject.SetActive(false);

        for (var i = 0; i < _rtfRewardList.Count; i++)
        {
            _rtfRewardList[i].gameObject.SetActive(false);
        }

        for (var i = 0; i < _rtfStarList.Count; i++)
        {
            _rtfStarList[i].transform.localScale = new Vector3(0f, 0f, 1f);
            _rtfStarList[i].gameObject.SetActive(false);
        }

        _btnWatchVedio.gameObject.SetActive(false);
        _btnOk.gameObject.SetActive(false);
        _txtDuelPointReward.transform.gameObject.SetActive(false);
        _txtRivalDPReward.transform.gameObject.SetActive(false);
        _txtPlayerScore.gameObject.SetActive(false);
        _txtRivalScore.gameObject.SetActive(false);

        // Starting the title at zero scale lets the three chained tweens below grow it from
        // nothing.
        _rtfTitle.localScale = Vector3.zero;

        _rtfTopPanel.gameObject.SetActive(true);
        _rtfBgContent.gameObject.SetActive(true);

        PopupRectTransform(_rtfBgContent);

        yield return new WaitForSeconds(0.3f);

        // Overshoots to 1.2 over titlePopupTime, then settles to 0.9 and 1.0; each delay is the
        // sum of the earlier durations so the tweens run one after another.
        LeanTween.scale(_rtfTitle.gameObject, Vector3.one * 1.2f, titlePopupTime);
        LeanTween.scale(_rtfTitle.gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.15f).setDelay(titlePopupTime);
        LeanTween.scale(_rtfTitle.gameObject, new Vector3(1f, 1f, 1f), 0.1f).setDelay(titlePopupTime + 0.15f);

        // A draw plays no result sound.
        if (curResult == EResult.Win)
        {
            AudioManager.Instance.PlaySFX("SFX_Win", 1, false);
        }
        else if (curResult == EResult.Lose)
        {
            AudioManager.Instance.PlaySFX("SFX_Lose", 1, false);
        }

        _rtfPlayer.gameObject.SetActive(true);
        PopupRectTransform(_rtfPlayer);
        _rtfRival.gameObject.SetActive(true);
        PopupRectTransform(_rtfRival);

        yield return new WaitForSeconds(0.5f);

        _rtfVS.gameObject.SetActive(true);
        // The VS badge starts at 4.1 times its size and fully transparent, then shrinks to normal
        // size while fading in.
        _rtfVS.gameObject.transform.localScale = new Vector3(4.1f, 4.1f, 4.1f);
        LeanTween.scale(_rtfVS.gameObject, Vector3.one, 0.4f).setEase(LeanTweenType.easeInQuart);
        _rtfVS.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        LeanTween.alpha(_rtfVS, 1f, 0.3f);

        // In non-classic mode the rival's character comes from the stored dobble id and the
        // player's from the first in-battle dobble; either can stay null if its lookup fails. The
        // second InitPlay argument is true only for the winning side, and the third is true only
        // for the rival view.
        if (!_isClassic)
        {
            DobbleCharacterProperty rivalCharacterProperty = null;
            MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(_rivalDobbleId, out rivalCharacterProperty);
            DobbleCharacterProperty playerCharacterProperty = null;
            if (MonoSingleton<DobbleInBattle>.instance.dobbleInBattleList != null && MonoSingleton<DobbleInBattle>.instance.dobbleInBattleList.Count > 0)
            {
                playerCharacterProperty = MonoSingleton<DobbleInBattle>.instance.dobbleInBattleList[0].property;
            }
            if (curResult == EResult.Win)
            {
                _playerDobbleCharacter.InitPlay(playerCharacterProperty, true, false);
                _rivalDobbleCharacter.InitPlay(rivalCharacterProperty, false, true);
            }
            else if (curResult == EResult.Lose)
            {
                _playerDobbleCharacter.InitPlay(playerCharacterProperty, false, false);
                _rivalDobbleCharacter.InitPlay(rivalCharacterProperty, true, true);
            }
            else if (curResult == EResult.Draw)
            {
                _playerDobbleCharacter.InitPlay(playerCharacterProperty, false, false);
                _rivalDobbleCharacter.InitPlay(rivalCharacterProperty, false, true);
            }
        }

        yield return new WaitForSeconds(0.8f);

        // Pops one star per star earned, each with the same overshoot as the title, a particle
        // burst and a numbered sound. The first star plays "SFX_Goal_Progress_01", the second
        // "SFX_Goal_Progress_02", and so on.
        for (var i = 0; i < TournamentController.instance.curBattleStarEarn; i++)
        {
            _rtfStarList[i].gameObject.SetActive(true);
            LeanTween.scale(_rtfStarList[i].gameObject, startPopupScale, 0.2f);
            LeanTween.scale(_rtfStarList[i].gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.15f).setDelay(0.2f);
            LeanTween.scale(_rtfStarList[i].gameObject, new Vector3(1f, 1f, 1f), 0.1f).setDelay(0.35f);
            rankStarVFXs[i].SetActive(true);
            rankStarVFXs[i].GetComponent<ParticleSystem>().Play(true);
            AudioManager.Instance.PlaySFX("SFX_Goal_Progress_0" + (i + 1));
            yield return new WaitForSeconds(starPopupinterval);
        }

        _txtPlayerScore.gameObject.SetActive(true);
        _txtRivalScore.gameObject.SetActive(true);

        // Waits for the score count-up to finish before showing the result effects.
        yield return StartCoroutine(JumpNumber(_playerScore, _rivalScore));
        bool win = false;
        if (curResult == EResult.Win)
        {
            win = true;
            // Both effects move under the character views at their shared position; moving the
            // lose effect to the first sibling draws it behind the character's other UI children.
            _goVFXwin.transform.parent = _playerDobbleCharacter.transform;
            _goVFXwin.transform.localPosition = HUDControlPVPCharacterResult._characterPos;
            _goVFXlose.transform.parent = _rivalDobbleCharacter.transform;
            _goVFXlose.transform.localPosition = HUDControlPVPCharacterResult._characterPos;
            _goVFXwin.gameObject.SetActive(true);
            _goVFXwin.GetComponent<ParticleSystem>().Play(true);
            _goVFXlose.gameObject.SetActive(true);
            _goVFXlose.GetComponent<RectTransform>().SetAsFirstSibling();
            if (!_isClassic)
            {
                _playerDobbleCharacter.PlayWin();
                _rivalDobbleCharacter.PlayLose();
            }
        }
        else if (curResult == EResult.Lose)
        {
            _goVFXwin.transform.parent = _rivalDobbleCharacter.transform;
            _goVFXwin.transform.localPosition = HUDControlPVPCharacterResult._characterPos;
            _goVFXlose.transform.SetParent( _playerDobbleCharacter.transform );
            _goVFXlose.transform.localPosition = HUDControlPVPCharacterResult._characterPos;
            _goVFXwin.gameObject.SetActive(true);
            _goVFXwin.GetComponent<ParticleSystem>().Play(true);
            _goVFXlose.gameObject.SetActive(true);
            _goVFXlose.GetComponent<RectTransform>().SetAsFirstSibling();
            if (!_isClassic)
            {
                _playerDobbleCharacter.PlayLose();
                _rivalDobbleCharacter.PlayWin();
            }
        }
        else if (curResult == EResult.Draw)
        {
            if (!_isClassic)
            {
                _playerDobbleCharacter.PlayIdle2();
                _rivalDobbleCharacter.PlayIdle2();
            }
            _goVFXwin.gameObject.SetActive(false);
            _goVFXlose.gameObject.SetActive(false);
        }

        // Clears the stored wait time and the watched flag before IsPvpAdAvailable refreshes the
        // wait time; the ad offer exists only for a win.
        _nextAdLeftTime = -1;
        _hasPlayedAd = false;
        _isAdAvailable = win && IsPvpAdAvailable();
        _btnWatchVedio.interactable = _isAdAvailable;

        // The InputListener on the watch button is enabled only when no ad is offered, so tapping
        // the greyed button shows a hint through OnClickWatchVideo instead of doing nothing.
        InputListener listener = InputListener.Get(_btnWatchVedio.gameObject);
        listener.onPointerClick += OnClickWatchVideo;
        listener.enabled = !_isAdAvailable;

        _txtDuelPointReward.transform.gameObject.SetActive(true);
        _rtfRewardTitle.gameObject.SetActive(true);
        PopupRectTransform(_rtfRewardTitle);

        bool isShowStarReward = false;
        // The experience slot is shown only while the player is below the maximum level.
        bool isShowExpReward = GamePlayDataManager.instance.GetLevelByExp(UserProfile.current.gameInfo.experience) < GamePlayDataManager.instance.GetMaxLevel();
        List<int> activeList = new List<int>(); //当前活跃窗口第几位
        for (int i = 0; i < _rtfRewardList.Count; i++)
        {
            if (i == 0)
            {
                if (isShowExpReward)
                    activeList.Add(i);
            }
            else if (i == 1)//reward
            {
                if (curResult == EResult.Win)
                {
                    // On a win the slot previews the next battle box. Below the template count the
                    // next index is the current one plus 1; past the end it loops to the
                    // configured index, or 6 if that key is missing.
                    int nextBoxIndex = 0;
                    if (_curBattleBoxIndex < PVPDataManager.instance.arenaBoxsTemplate.Count)
                    {
                        nextBoxIndex = _curBattleBoxIndex + 1;
                    }
                    else
                    {
                        if (!GameConfig.TryGetValue<int>("arena_battle_box_loop_from", ref nextBoxIndex))
                        {
                            nextBoxIndex = 6;
                        }
                    }
                    PVPBattleBoxTemplate template = PVPDataManager.instance.GetArenaBattleBoxTemplate(nextBoxIndex);
                    string icon = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(template.boxID)].icon;
                    Sprite sp = null;
                    // Falls back to the generic big box icon when the box's icon name is not in
                    // the common reward icon set.
                    if (!MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon.TryGet(icon, out sp))
                    {
                        Debug.LogWarning("not find icon:" + icon);
                        sp = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon["common_big_Box"];
                    }
                    _rtfRewardList[i].transform.FindChild("Image").GetComponent<Image>().sprite = sp;
                    // When the box slots are full the icon is greyed with the gray material and
                    // the full-slot text is shown; otherwise the default material is restored.
                    if (_isBattleBoxFull)
                    {
                        _txtBoxFull.gameObject.SetActive(true);
                        _txtBoxFull.text = LocalizationManager.Get("LOC_BOXSLOTFILLED");
                        _rtfRewardList[i].transform.FindChild("Image").GetComponent<Image>().material = _mtGray;
                    }
                    else
                    {
                        _txtBoxFull.gameObject.SetActive(false);
                        _rtfRewardList[i].transform.FindChild("Image").GetComponent<Image>().material = null;
                    }
                    activeList.Add(i);
                }
            }
            else if (i == 3)
            {
                if (isShowStarReward)
                {
                    activeList.Add(i);
                }
            }
            else if (i == 4)
            {
                if (_earnKeyCount > 0)
                {
                    activeList.Add(i);
                }
            }
            else
            {
                activeList.Add(i);
            }

        }
        int activeCount = activeList.Count;
        int indexReward = 0;
        // The panel is 654 wide for exactly two active slots and 958 otherwise.
        float rewardPanelWidth = FOUR_REWARD_PANEL_WIDTH;
        if (activeCount == 2)
        {
            rewardPanelWidth = TWO_REWARD_PANEL_WIDTH;
        }
        else
        {
            rewardPanelWidth = FOUR_REWARD_PANEL_WIDTH;
        }

        for (int i = 0; i < _rtfRewardList.Count; i++)
        {
            if (activeList.Contains(i))
            {
                // Places slot k at the center of the k-th of n equal cells across the panel.
                // Example: three slots in 958 give cells of about 319.3, so the x positions are
                // about -319.3, 0 and 319.3.
                float x = (-rewardPanelWidth / 2) + (rewardPanelWidth / (2 * activeCount)) + (rewardPanelWidth * indexReward / activeCount);
                _rtfRewardList[i].anchoredPosition = new Vector2(x, 0);
                _rtfRewardList[i].gameObject.SetActive(true);
                PopupRectTransform(_rtfRewardList[i]);
                yield return new WaitForSeconds(0.1f);
                indexReward++;
            }
        }

        yield return new WaitForSeconds(0.1f);

        RectTransform rtfBtnLayout = _btnWatchVedio.transform.parent.GetComponent<RectTransform>();
        // On a win or draw the watch button and OK split the button row at quarter widths with a
        // 5-unit gap each side of center; on a loss OK is centered alone. On a draw the watch
        // button is visible but not interactable, since no ad is offered.
        if (curResult == EResult.Win || curResult == EResult.Draw)
        {
            _btnWatchVedio.gameObject.SetActive(true);
            _btnWatchVedio.GetComponent<RectTransform>().anchoredPosition = new Vector2(-rtfBtnLayout.rect.width / 4 - 5f, 0);
            _btnOk.GetComponent<RectTransform>().anchoredPosition = new Vector2(rtfBtnLayout.rect.width / 4 + 5f, 0);
            PopupRectTransform(_btnWatchVedio.gameObject.GetComponent<RectTransform>());
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            _btnWatchVedio.gameObject.SetActive(false);
            _btnOk.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }

        _btnOk.gameObject.SetActive(true);
        PopupRectTransform(_btnOk.gameObject.GetComponent<RectTransform>());

        // The rest runs only when the player lost but still earned keys; every other case ends
        // here.
        if (!(_earnKeyCount > 0 && curResult == EResult.Lose))
        {
            yield break;
        }

        // Shrinks the key slot, swaps in the gold icon, resizes and moves it, shows keyToGold
        // times the earned keys, then grows the slot back. With 3 keys the text becomes three
        // times keyToGold.
        LeanTween.scale(_rtfRewardList[4], new Vector3(0, 0, 1), 0.8f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            Transform icon = _rtfRewardList[4].transform.FindChild("Image");
            if (icon != null)
            {
                RectTransform rt = icon.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(227, 227);
                rt.anchoredPosition = new Vector2(0, 40);
                rt.GetComponent<Image>().sprite = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon["common_icon_monery_160"];
                _txtKeyReward.text = (BoxRewardPoolConfig.keyToGold * _earnKeyCount).ToString();
                LeanTween.scale(_rtfRewardList[4], new Vector3(1, 1, 1), 0.8f).setEase(LeanTweenType.easeOutBack);
            }
        });
    }

    /// <summary>
    /// Waits the given seconds of scaled game time but stops at the first frame after a dialog
    /// click; nothing in this class resets userSkipFlag, so once it is set any later wait ends at
    /// its first check.
    /// </summary>
    private IEnumerator InterruptableWaitForSeconds(float seconds)
    {
        var timeOnStart = Time.time;
        while (Time.time - timeOnStart < seconds)
        {
            if (userSkipFlag)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Can not watch ad again if modified
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    void OnClickWatchVideo(object sender, PointerEventData data)
    {
        Debug.Log("OnClickWatchVideo");

        if (_isAdAvailable && _hasPlayedAd)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"));
            return;
        }

        if (_nextAdLeftTime > 0)
        {
            var timeSpan = TimeSpan.FromSeconds(_nextAdLeftTime);
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_ADS_DISABLE_WITH_TIME"), Mathf.CeilToInt((float)timeSpan.TotalHours)));
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"));
        }
    }


    private IEnumerator JumpNumber(int playerScore, int rivalScore)
    {
        // A score of -1 is counted up as 0.
        if (playerScore == -1)
        {
            playerScore = 0;
        }

        _jumpNum = 15;
        int playerScoreLength = playerScore.ToString().Length;
        int rivalScoreLength = rivalScore.ToString().Length;
        // Integer steps of a fifteenth of each score; the last step shows 14 times the step before
        // the exact value replaces it. Example: 1000 gives step 66, so the count runs 0 to 924 and
        // then 1,000.
        int playerinternalNum = playerScore / _jumpNum;
        int rivalInternalNum = rivalScore / _jumpNum;
        _txtPlayerScore.fontSize = 48;
        _txtRivalScore.fontSize = 48;
        for (int j = 0; j < _jumpNum; j++)
        {
            _txtPlayerScore.text = string.Format("<size=48>{0:n0}</size>", playerinternalNum * j);
            _txtRivalScore.text = string.Format("<size=48>{0:n0}</size>", rivalInternalNum * j);
            yield return new WaitForSeconds(0.02f);
        }

        // The final text has no size tag, so the font size tweens below set its size: up from 48
        // to 75 with a back ease, then down to 63.
        _txtPlayerScore.text = string.Format("{0:n0}", playerScore);
        _txtRivalScore.text = string.Format("{0:n0}", rivalScore);
        LeanTween.value(gameObject, delta =>
        {
            _txtPlayerScore.fontSize = (int)delta;
            _txtRivalScore.fontSize = (int)delta;
        }, 48, 75, 0.6f).setEase(LeanTweenType.easeInOutBack)
        .setOnComplete(() =>
        {
            LeanTween.value(gameObject, delta =>
            {
                _txtPlayerScore.fontSize = (int)delta;
                _txtRivalScore.fontSize = (int)delta;
            }, 75, 63, 0.3f).setEase(LeanTweenType.easeOutSine);
        });
    }

    /// <summary>
    /// Shows each duel point change, waits one second, then moves it from the change text into the
    /// total in up to 20 steps of the change divided by 20 and rounded up. Example: +25 gives step
    /// 2, so the total climbs by 2 for 13 steps before the final total adds the whole 25; waits run
    /// only while either side is still moving.
    /// </summary>
    private IEnumerator JumpDuelPointNum(int playerDP, int rivalDP)
    {
        int jumpNum = 20;
        int playerinternalNum = (int)Math.Ceiling((float)playerDP / (float)jumpNum);
        int rivalInternalNum = (int)Math.Ceiling((float)rivalDP / (float)jumpNum);
        _txtDuelPointReward.text = string.Format("{0}{1:n0}", playerDP > 0 ? "+" : string.Empty, playerDP);
        _txtRivalDPReward.text = string.Format("{0}{1:n0}", rivalDP > 0 ? "+" : string.Empty, rivalDP);
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < jumpNum; i++)
        {
            bool isPlayerDPJumping = Mathf.Abs(playerDP) > Mathf.Abs(playerinternalNum * i);
            bool isRivalDpJumping = Mathf.Abs(rivalDP) > Mathf.Abs(rivalInternalNum * i);

            if (isPlayerDPJumping)
            {
                _txtDuelPointReward.text = string.Format("{0}{1:n0}", playerDP > 0 ? "+" : string.Empty, playerDP - (playerinternalNum * i));
                _txtPlayerAchievment.text = (_playerDuelPoint + playerinternalNum * i).ToString();
            }

            if (isRivalDpJumping)
            {
                _txtRivalDPReward.text = string.Format("{0}{1:n0}", rivalDP > 0 ? "+" : string.Empty, rivalDP - (rivalInternalNum * i));
                _txtRivalAchievment.text = (_rivalDuelPoint + rivalInternalNum * i).ToString();
            }

            if (isPlayerDPJumping || isRivalDpJumping)
                yield return new WaitForSeconds(0.05f);
        }

        // Afterwards both change texts are hidden and zeroed, and the totals show the exact old
        // total plus the change.
        _txtDuelPointReward.gameObject.SetActive(false);
        _txtRivalDPReward.gameObject.SetActive(false);

        _txtDuelPointReward.text = string.Format("{0:n0}", 0);
        _txtRivalDPReward.text = string.Format("{0:n0}", 0);

        _txtPlayerAchievment.text = (_playerDuelPoint + playerDP).ToString();
        _txtRivalAchievment.text = (_rivalDuelPoint + rivalDP).ToString();
    }

    /// <summary>
    /// Shared reveal effect: starts at half scale, eases to full size in 0.4 s and plays the popup
    /// sound.
    /// </summary>
    private static void PopupRectTransform(RectTransform rectTransform)
    {
        rectTransform.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        LeanTween.scale(rectTransform, new Vector3(1f, 1f, 1f), 0.4f).setEase(LeanTweenType.easeInQuart);
        AudioManager.Instance.PlaySFX("SFX_POPUP");
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        userSkipFlag = true;
    }

    /// <summary>
    /// Plays the button sound, then raises the rematch event only when something has subscribed.
    /// </summary>
    private void OnClickRematch()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        if (onClickRematch != null)
        {
            onClickRematch(this);
        }
    }

    /// <summary>
    /// Uses the back sound but raises the same onClickOk callback as the OK button.
    /// </summary>
    private void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        if (onClickOk != null)
        {
            onClickOk(this);
        }
    }

    private void OnClickOk()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok");
        if (onClickOk != null)
        {
            onClickOk(this);
        }
    }

    /// <summary>
    /// The watch button's click handler, which only runs when the button is interactable. The owner
    /// receives the base rewards and does the ad handling; the sound plays after the callback
    /// returns.
    /// </summary>
    private void OnClickWatchVedio()
    {
        if(onClickWatchAd != null)
        {
            onClickWatchAd(_goldReward, isDoubleExp ? _expReward : 0);
        }
        AudioManager.Instance.PlaySFX("SFX_Ok");
    }

    /// <summary>
    /// Widths of the reward row used by ShowDialog's slot layout: two slots use the narrower one
    /// and any other count uses the wider.
    /// </summary>
    public const int FOUR_REWARD_PANEL_WIDTH = 958;
    public const int TWO_REWARD_PANEL_WIDTH = 654;

    #region Rate-Function

    /// <summary>
    /// Set once RateMe gets past the already-rated check, whether or not the prompt is then shown.
    /// </summary>
    private bool _isRateCalled = false;
    public bool isRateCalled
    {
        get { return _isRateCalled; }
    }

    /// <summary>
    /// return if rate me has called
    /// </summary>
    /// <returns></returns>
    public bool RateMe()
    {
        RateStatusInfo rateStatus;
        if (_playerScore <= _rivalScore)
            return false;

        var rateStatusDic = UserProfile.current.gameInfo.rateStatusInfos;

        // Rate status is stored per app version. With no entry for the running version, a new one
        // with one win is made and replaces the entries of all other versions. The new dictionary
        // is then uploaded through PVPProxyManager; an existing entry's counter is not changed
        // here.
        if (!rateStatusDic.TryGetValue(Application.version, out rateStatus))
        {
            rateStatus = new RateStatusInfo();
            // update pvp win count
            if (_playerScore > _rivalScore)
                rateStatus.ratePVPWinCounter++;
            rateStatusDic.Clear();
            rateStatusDic.Add(Application.version, rateStatus);
            MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.RunUpLoadRateStatusInfo(rateStatusDic));
        }

        if (rateStatus.hasRatedGame == true)
            return false;

        _isRateCalled = true;

        int showRateAtFirst = GameConfig.GetValue<int>("rate_app_pvp_1st_time");
        int showRateRepeat = GameConfig.GetValue<int>("rate_app_pvp_repeat");
        var theFirstTimeWin = rateStatus.ratePVPWinCounter == showRateAtFirst;

        // Shows the prompt when the win counter equals the first-time value, or when the wins past
        // it are a multiple of the repeat value. Example: first 1 and repeat 3 give prompts at 1,
        // 4 and 7.
        if (theFirstTimeWin || (rateStatus.ratePVPWinCounter > 0 && (rateStatus.ratePVPWinCounter - showRateAtFirst) % showRateRepeat == 0))
        {
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_DUEL_WIN, theFirstTimeWin ? AnalyticsLogger.EScreenType.DIALOG_RATEME1 : AnalyticsLogger.EScreenType.DIALOG_RATEME2, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
          
                UIDialogRateMe.Show(LocalizationManager.Get("LOC_RATE_TITLE1"),
                    theFirstTimeWin ? LocalizationManager.Get("LOC_RATE_TEXT1") : LocalizationManager.Get("LOC_RATE_TEXT2"),
                    LocalizationManager.Get("LOC_RATE_NOTHANKS"), LocalizationManager.Get("LOC_RATE_RATE5STAR"), LocalizationManager.Get("LOC_LATER")).onResult = (btn) =>
                    {
                        // "No thanks" and the rate option both mark the game as rated, so the
                        // prompt never returns for this version, and sync the flag; "later" only
                        // logs and leaves the status as it was.
                        if (btn == MBButton.Option1) // no thanks
                        {
                            MonoSingleton<AnalyticsLogger>.instance.LogScreen(theFirstTimeWin ? AnalyticsLogger.EScreenType.DIALOG_RATEME1 : AnalyticsLogger.EScreenType.DIALOG_RATEME2, AnalyticsLogger.EScreenType.DIALOG_PVE_WIN, AnalyticsLogger.ENavActionType.CLICK_RATE_NO_BUTTON);
                            rateStatus.hasRatedGame = true;
                            StartCoroutine(SyncRateFlagCoroutine());
                            
                        }
                        else if (btn == MBButton.Option2) //Rate 5 starts
                        {
                            MonoSingleton<AnalyticsLogger>.instance.LogScreen(theFirstTimeWin ? AnalyticsLogger.EScreenType.DIALOG_RATEME1 : AnalyticsLogger.EScreenType.DIALOG_RATEME2, AnalyticsLogger.EScreenType.APP_STORE_PAGE, AnalyticsLogger.ENavActionType.CLICK_RATE_YES_BUTTON);
                            rateStatus.hasRatedGame = true;
                            StartCoroutine(SyncRateFlagCoroutine());
                            Application.OpenURL(sAppRateUrl);
                        }
                        else if (btn == MBButton.Option3) // Later
                        {
                            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.FEEDBACK_POPUP, AnalyticsLogger.EScreenType.DIALOG_PVE_WIN, AnalyticsLogger.ENavActionType.CLICK_RATE_LATER_BUTTON);
                        }
                    };

                return true;
            
        }

        return false;
    }

    /// <summary>
    /// Uploads the whole stored rate status dictionary and logs the outcome; the local flag stays
    /// set even when the upload fails. It runs on this component, so deactivating the dialog's
    /// GameObject stops the upload coroutine.
    /// </summary>
    IEnumerator SyncRateFlagCoroutine()
    {
        Debug.Log("UpLoad RateStatusInfo");
        var param = new UploadRateStatusesParameter();
        param.statuses = UserProfile.current.gameInfo.rateStatusInfos;
        var uploadRateStatus = MonoSingleton<NetworkManager>.instance.SendMessage<IUploadRateStatusesAPI, UploadRateStatusesParameter, UploadRateStatusesResult>(param);
        yield return StartCoroutine(uploadRateStatus);

        if (uploadRateStatus.hasError)
        {
            Debugger.Log(string.Format("<color=red>UploadRateStatuses failed with error {0}!</color>", uploadRateStatus.error.message));
            yield break;
        }

        Debugger.Log("<color=green>UploadRateStatuses success!</color>");
    }

    #endregion
}
