/*
 * Drives one level node on the level map. Assigning data fills the node from a BattleData: level
 * number, ropes, unlock text, theme sprites, goals and first-clear drop prompts. The locked and
 * star setters and UpdateReward read _battleData and the player's saved progress, so data must be
 * assigned first. A press records whether the surrounding list is scrolling fast, and the
 * following click raises OnClick only for a still press. DisplayExpandContent opens or closes the
 * detail panel and hooks its fight button, which passes a point beside the button to the page
 * footer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UIControlLevelItem : MonoBehaviour,IPointerDownHandler, IPointerClickHandler
{
    private readonly string MISSION_SPRITE_SET = "PVPThemeBg";
    private readonly string ROPE_SPRITE_SET = "LevelRopeSpriteSet";
    private readonly string CARD_ICON = "CardIcon";
    private readonly string POWER_ICON = "PowerIcon";
    private readonly string THEME_ITEM = "ThemeItemBg";
    private readonly string level_btn_normal = "LevelSelect_btn_mission";
    private readonly string level_btn_disable = "LevelSelect_btn_mission_disable";
    private readonly string level_btn_boss_disable = "LevelSelect_btn_mission_boss_disable";
    private readonly string _scoreGoal = "LOC_GOAL1_TEXT";
    private readonly string _itemGoal = "LOC_GOAL2_TEXT";
    private readonly string _comboGoal = "LOC_GOAL3_TEXT";

    /// <summary>
    /// 是否是关卡地图
    /// </summary>
    [HideInInspector]
    public bool _selected;
    /// <summary>
    /// 是否可点击
    /// </summary>
    private bool _locked;

    private int _star;


    /// <summary>
    /// 关卡属性
    /// </summary>
    private BattleData _battleData;

    #region Icon
    /// <summary>
    /// 图片集合
    /// </summary>
    private SpriteSet _MissionSpriteSet;
    private SpriteSet _RopeSpriteSet;
    private SpriteSet _characterIcon;
    private SpriteSet _powerIcon;
    private SpriteSet _themeItemSet;
    #endregion

    #region  控件

    /// <summary>
    /// 绳子
    /// </summary>
    [SerializeField] private Image _imgLeftRope;
    [SerializeField] private Image _imgRightRope;
    /// <summary>
    /// 节点
    /// </summary>
    [SerializeField] private Image _imgBg;
    /// <summary>
    /// 完成状态
    /// </summary>
    [SerializeField] private Image _imgComplete;
    /// <summary>
    /// grey
    /// </summary>
    [SerializeField] private Image _imgMask;
    /// <summary>
    /// 关卡数
    /// </summary>
    [SerializeField] private Text _txtLevelNum;
    /// <summary>
    /// 解锁描述
    /// </summary>
    [SerializeField] private Text _txtUnlockDesc;

    [SerializeField] private Image _imgTheme;
    [SerializeField] private GameObject _ExpandContent;
    [SerializeField] private Text _txtPTS;
    [SerializeField] private Text _txtGold;
    [SerializeField] private GameObject _Goal2GO;
    [SerializeField] private Image _imgGoalType;
    [SerializeField] private Text _txtGoalCount;
    [SerializeField] private GameObject _goDropPrompt;
    [SerializeField] private Image _imgDrop;
    [SerializeField] private GameObject _goHCPrompt;
    [SerializeField] private Text _txtHCCount;
    [SerializeField] private GameObject _flyingEnergy;
    [SerializeField] private Button _btnFight;
    #endregion
    /// <summary>
    /// Background of the expanded state; it is hidden whenever new data is assigned and shown by
    /// DisplayExpandContent(true).
    /// </summary>
    public UnityEngine.RectTransform _itemBgRecTransform;
    /// <summary>
    /// Set on each pointer down from the list's scroll speed; a click is handled only while this is
    /// true.
    /// </summary>
    private bool isExpendClick = false;
    private const float flyingTime = 1.5f;
    #region 属性

    /// <summary>
    /// 是否被锁住
    /// </summary>
    public bool locked
    {
        get { return _locked; }
        set
        {
            _locked = value;
            // A locked node is always greyed by the mask. The unlock text shows only when the
            // player's level is below the level's needPlayerLever: with a requirement of 8, player
            // level 5 shows it and player level 10 does not.
            if (_locked)
            {
                _imgMask.gameObject.SetActive(true);
                if (UserProfile.current.gameInfo.level >= _battleData.needPlayerLever)
                {
                    _txtUnlockDesc.gameObject.SetActive(false);
                }
                else
                {
                    _txtUnlockDesc.gameObject.SetActive(true);
                }
            }
            else
            {
                _imgMask.gameObject.SetActive(false);
                _txtUnlockDesc.gameObject.SetActive(false);
            }


        }
    }

    /// <summary>
    /// 获得的星星数
    /// </summary>
    public int star
    {
        get
        {
            return _star;
        }
        set
        {
            // The stored value does not drive the display. The complete mark follows the saved
            // starRecord for this mission, and with no saved progress entry the mark is left as it
            // was.
            _star = value;
            PVEProgressInfo info = null;
            if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue (_battleData.missionId, out info)) {
                if (info.starRecord > 0) {
                    _imgComplete.gameObject.SetActive (true);
                } else {
                    _imgComplete.gameObject.SetActive (false);
                }
            }

        }
    }
    public BattleData data
    {
        get
        {
            return _battleData;

        }
        set
        {
            _battleData = value;
            _txtLevelNum.text = _battleData.level.ToString();
            // Hiding the expanded background makes a reused node start collapsed.
            _itemBgRecTransform.gameObject.SetActive(false);
            _battleData = value;
            // The Init calls read _battleData, so it must be assigned first; InitDobbleDropPrompt
            // reads it through the data getter.
            InitRope();
            InitNeedLevel();
            InitTheme();
            InitGoals();
            InitDobbleDropPrompt();
        }
    }
    public void DisplayExpandContent(bool isDisplay)
    {
        if (isDisplay)
        {
            // Each call with true adds one more OnClickFight listener and each call with false
            // removes one, so the fight button fires once per click only when opens and closes
            // alternate.
            _ExpandContent.SetActive(true);
            _itemBgRecTransform.gameObject.SetActive(true);
            _btnFight.onClick.AddListener(OnClickFight);
        }
        else
            {
            _ExpandContent.SetActive(false);
            _btnFight.onClick.RemoveListener(OnClickFight);
        }
    }

    #endregion

    #region 回调方法
    public event Callback<UIControlLevelItem> OnClick;
    #endregion

    #region unity回调
    void Awake()
    {
        _MissionSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(MISSION_SPRITE_SET);
        _RopeSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(ROPE_SPRITE_SET);

        _characterIcon = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(CARD_ICON);

        _powerIcon = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(POWER_ICON);

        _themeItemSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(THEME_ITEM);
    }
    #endregion

    #region  方法
    public void OnPointerDown(PointerEventData eventData)//Always triggered
    {
        // The VTracer is looked up three parents above this node, so the node must sit at exactly
        // that depth under the scrolling object.
        VTracer g_VTRACER = this.transform.parent.parent.parent.GetComponent<VTracer>();
        Debug.Log("============"+g_VTRACER.v.y);
        // A vertical speed above 2 in either direction counts as scrolling: a v.y of -3.5 disables
        // the coming click, while 1.2 allows it.
        if (Mathf.Abs(g_VTRACER.v.y) > 2)
            isExpendClick = false;
        else
            isExpendClick = true;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isExpendClick)
            return;
        // OnClick fires only when the press was still, a subscriber exists, the node is unselected
        // and unlocked, and UIControlLevelPage currently allows clicks.
        if (OnClick != null && !_selected && !_locked && UIControlLevelPage._isAvailableClick)
        {
            // _selected is set before the event is raised, so later clicks on this node are
            // ignored until something outside resets it.
            _selected = true;
            OnClick(this);
        }
    }

    private void OnClickFight()
    {
        AudioManager.Instance.PlaySFX("SFX_ENTER");
        UIControlLevelPage uiControlLevelPage =  MonoSingleton<UIManager>.instance.GetUIComponentInChild<UIControlLevelPage>("UISceneLevelPage");
         // The target point is the fight button's world position moved 0.25 right and 0.25 down,
         // with z unchanged.
         Vector3 tmpDestineToGo = new Vector3(_btnFight.gameObject.transform.position.x+ 0.25f, _btnFight.gameObject.transform.position.y- 0.25f, _btnFight.gameObject.transform.position.z);
        MonoSingleton<UIManager>.instance.GetUIComponent<UIControlLevelPage>("UISceneLevelPage")._footer.ExecutePVEFightBtn(tmpDestineToGo);
    }

    private void InitRope()
    {
        string strRopeMode = "rope-";
        // Adding an int to a string concatenates them, so both ropes use the sprite named
        // "rope-2".
        _imgLeftRope.sprite = _RopeSpriteSet[strRopeMode + 2];
        _imgRightRope.sprite = _RopeSpriteSet[strRopeMode + 2];
    }

    void InitNeedLevel()
    {
        string tmp = LocalizationManager.Get("LOC_UNLOCKCONDITION");
        // The {0} placeholder in the localized template receives the required player level.
        _txtUnlockDesc.text = string.Format(tmp, _battleData.needPlayerLever);
    }

    void InitTheme()
    {
        // Only the part after the last '_' of the theme names the sprites: "x_3" gives "3", so the
        // node uses "pve_theme3" and the theme icon uses "pvp_theme3_btn_nomal". A theme with no
        // '_' is used whole.
        string []themes = _battleData.theme.Split('_');
        string theme = themes[themes.Length - 1];
        string str1 = "pve_theme";
        _imgBg.sprite = _MissionSpriteSet[str1 + theme];
        // The mask reuses the node sprite, so the greyed overlay has the same shape as the node.
        _imgMask.sprite = _imgBg.sprite;

        string str2 = "pvp_theme";
        string str3 = "_btn_nomal";
        _imgTheme.sprite = _themeItemSet[str2 + theme + str3];
    }

    void InitDobbleDropPrompt()
    {
        // Both prompts start hidden and stay hidden once the mission has a saved starRecord above
        // 0, so drops are advertised only before the first clear.
        _goDropPrompt.SetActive(false);
        _goHCPrompt.SetActive(false);
        PVEProgressInfo currentPVEProgressInfo = null;
        if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(data.missionId, out currentPVEProgressInfo) && currentPVEProgressInfo.starRecord > 0)
        {
            return;
        }
        Dictionary<string, Tuple<int,int>> levelRewards;
        if (PVEDataManager.instance.missionRewardInfos.TryGetValue(data.missionId, out levelRewards))
        {
            foreach (KeyValuePair<string, Tuple<int,int>> pair in levelRewards)
            {
                // Reward keys are matched by substring, checked in the order DobbleCard,
                // PowerCard, HC. Each card that is shown overwrites _imgDrop, so with several
                // cards not yet activated the last one enumerated is displayed.
                if (pair.Key.Contains("DobbleCard"))
                {
                    // These dictionary indexers throw if the card or the character is not
                    // registered.
                    string dobbleID = GamePlayDataManager.instance.dobbleCardInfos[pair.Key].dobbleId;
                    DobbleCharacterProperty dobbleInfo = MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[dobbleID];
                    Sprite dobbleIcon = _characterIcon[dobbleInfo.icon];
                    // The character prompt appears only when the icon is found and the character
                    // is not yet activated, and it is sized 80 by 95.
                    if (dobbleIcon != null && !dobbleInfo.isActivated)
                    {
                        _goDropPrompt.SetActive(true);
                        _imgDrop.sprite = dobbleIcon;
                        _imgDrop.rectTransform.sizeDelta = new Vector2(80f, 95f);
                    }
                }
                else if (pair.Key.Contains("PowerCard"))
                {
                    string powerID = GamePlayDataManager.instance.powerCardInfos[pair.Key].powerId;
                    int powerSkillID = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[powerID];
                    // The power icon is looked up by the power's skill ID at level 1, and its
                    // prompt is sized 80 by 80.
                    Skill_ID_Level tmp = new Skill_ID_Level(powerSkillID, 1);
                    Sprite powerIcon = _powerIcon[MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary[tmp].icon];
                    DobbleSkillProperty dsp;
                    MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(tmp, out dsp);
                    if (powerIcon != null && !dsp.isActivated)
                    {
                        _goDropPrompt.SetActive(true);
                        _imgDrop.sprite = powerIcon;
                        _imgDrop.rectTransform.sizeDelta = new Vector2(80f, 80f);
                    }
                }
                else if (pair.Key.Contains("HC"))
                {
                    Tuple<int,int> hcValue = pair.Value;
                    // The HC prompt shows Item1 only when it is above 0.
                    if (hcValue.Item1 > 0)
                    {
                        _goHCPrompt.SetActive(true);
                        _txtHCCount.text = hcValue.Item1.ToString();
                    }
                }

            }
        }
    }

    void InitGoals()
    {
            // A positive oneStarScore shows a points target instead of the extra goals. For
            // example, 12500 is written as "12,500" followed by the localized points word, with
            // the separator set by the current culture.
            if (_battleData.oneStarScore > 0)
        {
            _txtPTS.gameObject.SetActive(true);
            _txtPTS.text = string.Format("{0:n0}", _battleData.oneStarScore) + " " + LocalizationManager.Get("LOC_PTS");
            _Goal2GO.SetActive(false);
        }
        else
        {
            _txtPTS.gameObject.SetActive(false);

            // Otherwise the goal panel is shown. ITEM and COMBO goals share one icon and one
            // count, so with several goals the last one enumerated is shown, and other goal kinds
            // are only logged.
            Dictionary<EExtraGoal, Object> goalics = _battleData.extraGoalDic;
            _Goal2GO.SetActive(true);
            SpriteSet hudSpriteSet = Resources.Load<SpriteSet>("HUD");
            foreach (KeyValuePair<EExtraGoal, Object> kvp in goalics)
            {
                switch (kvp.Key)
                {
                    case EExtraGoal.ITEM:
                        {
                            var tmp = kvp.Value as GoalData;
                            _imgGoalType.sprite = hudSpriteSet[tmp.icon];
                            _txtGoalCount.text = tmp.goalCount.ToString();
                            break;
                        }
                    case EExtraGoal.COMBO:
                        {
                            var tmp = kvp.Value as GoalData;
                            _imgGoalType.sprite = hudSpriteSet[tmp.icon];
                            _txtGoalCount.text = tmp.goalCount.ToString();
                            break;
                        }
                    default:
                        {
                            Debug.Log("No this kind of extra goal!!!");
                            break;
                        }
                }
            }
        }
    }

    //need to update when finish the level;
    public void UpdateReward()
    {
        Dictionary<string, Tuple<int,int>> levelRewards;
        if (PVEDataManager.instance.missionRewardInfos.TryGetValue(data.missionId, out levelRewards))
        {
            foreach (KeyValuePair<string, Tuple<int,int>> pair in levelRewards)
            {
                // For a reward whose key contains "SC", the gold text shows Item2 once the mission
                // has a saved starRecord above 0 and Item1 before that. With no saved progress
                // entry the text is not changed.
                if (pair.Key.Contains("SC"))
                {
                    Tuple<int,int> scValue = pair.Value;
                    PVEProgressInfo info = null;
                    if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(data.missionId, out info)) {
                        if (info.starRecord > 0) {
                            _txtGold.text = scValue.Item2.ToString ();
                        } else {
                            _txtGold.text = scValue.Item1.ToString ();
                        }
                    }
                    
                }
            }
        }
    }

    #endregion

}
