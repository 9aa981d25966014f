/*
 * Drives the PVP arena main page: it fills theme art, arena titles, unlocked character portraits
 * and duel-point text from an arena record, wires buttons that open rankings, daily missions,
 * match records, the arena list and a paid skip-match flow, and starts battles through the shared
 * footer and the fight button. OnEnable and OnDisable pair their subscriptions on the footer, the
 * treasure box control and the event dispatcher, so the handlers are attached only while the page
 * is active. LoadAsset should run before Init(PVPArenaInfo); if it has not, the theme title and
 * decoration sprites are logged as missing and skipped. A fight press goes through
 * OnClickStartBattle, which first runs any hook installed by SetHasPreCall, then checks and spends
 * energy with a flying animation, and finally calls OnClickOK to hand off to the tournament
 * controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using PlayerInfo = AiPVPPlayerInfo;

public class UILayoutPVPMainPage : UIBase
{
    /// <summary>
    /// Filled at the end of Init(PVPArenaInfo) with the arena's combo requirement from
    /// BoxRewardPoolConfig.
    /// </summary>
    [SerializeField] private Text _txtComboNeed;

    [SerializeField] private Image _imgTitleBg;
    [SerializeField] private Image _imgThemeBg;
    [SerializeField] private Image _imgThemeItemBg;
    [SerializeField] private Image _imgThemeDecorate;
    [SerializeField] private List<Image> _imgRopeList;
    [SerializeField] private Text _txtArenaDuelPoint;//庫存決鬥點
    [SerializeField] private GameObject _goDefenseHint;
    /// <summary>
    /// Init(PVPArenaInfo) sets its spacing to 140 when the rank button is hidden and to 80 when it
    /// is shown, so the remaining buttons spread out to fill the row.
    /// </summary>
    [SerializeField] private HorizontalLayoutGroup _hlgButtons;
    [SerializeField] private Button _btnRecord;
    [SerializeField] private Button _btnRank;
    [SerializeField] private Button _btnDailyMission;
    [SerializeField] private Text _txtDuelPoint;
    [SerializeField] private GameObject _goDailyMissionHint;
    [SerializeField] private Button _btnAreanInfo;
    [SerializeField] private UIControlTournamentBox _uiBox;
    [SerializeField] private UIControlPVPPlayerInfo _uiPVPPlayerInfo;
    public RectTransform _rtfStar;
    [SerializeField] private RectTransform _rtfPlayerInfo;//配對中會隱藏
    [SerializeField] private RectTransform _rtfMatching;//配對中畫面
    [SerializeField] private Text _txtMatching;//配對中標題
    /// <summary>
    /// Start appends combo first and classic second, so index 0 is combo and index 1 is classic.
    /// </summary>
    [SerializeField] private Dropdown _dropdownSelectMode;
    /// <summary>
    /// ClickSelectTheme reads this control's value and adds 1 to get the theme id.
    /// </summary>
    [SerializeField] private UIDropdownSelectTheme _dropdownSelectTheme;
    [SerializeField] private Text _txtArenaName;
    [SerializeField] private Button _btnSkip;
    [SerializeField] private Text _txtSkipCost;

    /// <summary>
    /// Filled by LoadAsset; InitThemeData looks entries up by the theme id as a string.
    /// </summary>
    [HideInInspector] public SpriteSet _chapterTitleBgSpriteSet;
    /// <summary>
    /// Filled by LoadAsset; Init(PVPArenaInfo) indexes it by arenaId - 1, so arena 1 uses entry 0.
    /// </summary>
    [HideInInspector] public SpriteSet _spThemeDecorete;

    /// <summary>
    /// Six outline colors indexed by arenaId - 1, so arena ids are expected in 1 to 6 here: arena 1
    /// gets the first color and arena 6 the last.
    /// </summary>
    [HeaderAttribute("Apr.1 New match page")]
    private Color32[] COLOR_ARENA_NAME = new Color32[]
    {
        new Color32(12,  75,  20, 255), //#0C4B14
        new Color32(80,  61,  40, 255), //#503D28
        new Color32(120,  18,  18, 255), //#781212
        new Color32(50,  66, 100, 255), //#324264
        new Color32(57, 108, 131, 255), //#396C83
        new Color32(112,  74, 107, 255) //#704A6B
    };

    private const string SP_PVP_THEME_TITLE = "PVPThemeTitle";
    private const string SP_PVP_THEME_DECORATE = "PVPThemeBanner";
    private const string DIALOG_PLAYER_PROFILE = "UIDialogProfile";
    private const string UI_CONTROL_TOURNAMENT_BATTLE_CELL = "UIControlTournamentBattleCell";
    /// <summary>
    /// These are not const because Start overwrites each key with its localized text; after that,
    /// ClickSelectMode compares dropdown option text against these display strings, not against the
    /// keys.
    /// </summary>
    private string LOC_PVP_CLASSIC = "LOC_PVP_RULENAME_4";
    private string LOC_PVP_COMBO = "LOC_PVP_RULENAME_1";
    private string LOC_MODE = "LOC_MODE";
    private string LOC_THEME = "LOC_THEME";
    enum EUnlockPlace
    {
        LEFT,
        MID,
        RIGHT
    }

    /// <summary>
    /// Anchored position given to both the left and right portraits in the two-portrait
    /// arrangement.
    /// </summary>
    private readonly Vector2 POS_TWO_DOBBLE = new Vector2(0f, -54f);
    /// <summary>
    /// The left and right three-portrait positions mirror each other on x (46 and -46) at the same
    /// height.
    /// </summary>
    private readonly Vector2 POS_THREE_DOBBLE_LEFT = new Vector2(46f, -45f);
    private readonly Vector2 POS_THREE_DOBBLE_RIGHT = new Vector2(-46f, -45f);

    /// <summary>
    /// Both rotations are zero vectors, so side portraits end up unrotated in the three-portrait
    /// arrangement just as in the two-portrait one.
    /// </summary>
    private readonly Vector3 ROT_THREE_DOBBLE_LEFT = new Vector3(0f, 0f, 0f);
    private readonly Vector3 ROT_THREE_DOBBLE_RIGHT = new Vector3(0f, 0f, 0f);

    [SerializeField] private RectTransform _rtfLayoutArena;
    [SerializeField] private RectTransform _rtfLayoutTwoDobble;
    [SerializeField] private RectTransform _rtfLayoutThreeDobble;
    [SerializeField] private Image _imgArenaDecorate;
    [SerializeField] private Text _txtArenaIndex;
    [SerializeField] private Text _txtArenaName0;
    [SerializeField] private RectTransform _rtfDobbleRoot;
    [SerializeField] private List<Image> _imgUnlockDobbles;
    [SerializeField] private List<Image> _imgUnlockDobblesNew;
    [SerializeField] private List<Image> _imgUnlockDobbleBg;
    [SerializeField] private Image _imgContentbg;
    [SerializeField] private GameObject _flyingEnergy;
    /// <summary>
    /// End point of the flying energy animation in OnClickStartBattle.
    /// </summary>
    [SerializeField] private RectTransform _imgEnergyOnBtnOk;
    [SerializeField] private Text _txtEnergyCost;
    [SerializeField] private Button _btnFight;
    /// <summary>
    /// Assigned from outside; it has to be set before OnEnable, since OnEnable dereferences it at
    /// once.
    /// </summary>
    [HideInInspector] public UIControlFooter _uiFooter;

    /// <summary>
    /// While non-null, OnClickStartBattle runs this instead of starting a battle; SetHasPreCall
    /// installs or clears it.
    /// </summary>
    public Callback OnPreFight;// 配對完，按下確認鈕時

    /// <summary>
    /// Loads the two sprite sets by asset name; the code that reads them logs and skips them if
    /// they are still null.
    /// </summary>
    public void LoadAsset()
    {
        _chapterTitleBgSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(SP_PVP_THEME_TITLE, true);
        _spThemeDecorete = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(SP_PVP_THEME_DECORATE, true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The footer object is handed to the tournament scene before its events are attached
        // below.
        MonoSingleton<TournamentController>.instance.uiSceneTournament.SetFooter(_uiFooter.gameObject);
        _uiFooter.FightBtnRefresh(true);
        // Each += here is matched by a -= in OnDisable, so enabling the page again does not stack
        // duplicate handlers.
        _uiFooter.OnClickReturn += OnClickReturn;
        _uiFooter.OnClickOK += OnClickOK;

        _uiBox.onClickTreasureBox += OnClickTreasureBox;

        // Keeps the daily mission hint in step with "MainMenuHintUpdate" events while the page is
        // active.
        EventDispatcher.Instance.RegistEventListener("MainMenuHintUpdate", HintUpdate);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _uiFooter.OnClickReturn -= OnClickReturn;
        _uiFooter.OnClickOK -= OnClickOK;
        // Clears the whole delegate rather than removing one handler, so any other handler on it
        // is dropped too.
        _uiFooter.OnDeleClickOk = null;
        _uiBox.onClickTreasureBox -= OnClickTreasureBox;

        EventDispatcher.Instance.RemoveEventListener("MainMenuHintUpdate", HintUpdate);
    }

    /// <summary>
    /// Back or escape acts like the return button unless the footer is locked.
    /// </summary>
    protected override void OnEscape()
    {
        if (!_uiFooter.isLocked)
            OnClickReturn();
    }

    // Use this for initialization
    private void Start()
    {
        // Start runs once per component, so the dropdown options and button listeners below are
        // added only once.
        _imgThemeDecorate.gameObject.SetActive(false);

        // From here on these fields hold display text; ClickSelectMode depends on this having run.
        LOC_PVP_CLASSIC = LocalizationManager.Get(LOC_PVP_CLASSIC);
        LOC_PVP_COMBO = LocalizationManager.Get(LOC_PVP_COMBO);
        LOC_MODE = LocalizationManager.Get(LOC_MODE);
        LOC_THEME = LocalizationManager.Get(LOC_THEME);

        _btnRank.onClick.AddListener(OnClickRankBoard);
        _btnDailyMission.onClick.AddListener(OnClickDailyMission);
        _btnSkip.onClick.AddListener(OnClickSkip);
        _btnRecord.onClick.AddListener(OnClickRecord);
        _btnAreanInfo.onClick.AddListener(OnClickArenaInfo);

        // The skip cost comes from the static TournamentController.GetSkipCost, the same value
        // OnClickSkip checks gold against.
        RefreshSkipCost(TournamentController.GetSkipCost());

        // Combo is added first so that value 0 means combo, matching the Combo mode that
        // Init(PVPArenaInfo) sets.
        Dropdown.OptionData od1 = new Dropdown.OptionData();
        od1.text = LOC_PVP_COMBO;
        Dropdown.OptionData od2 = new Dropdown.OptionData();
        od2.text = LOC_PVP_CLASSIC;
        _dropdownSelectMode.options.Add(od1);
        _dropdownSelectMode.options.Add(od2);
        _dropdownSelectMode.onValueChanged.AddListener(ClickSelectMode);
        _dropdownSelectMode.value = 0;
        // The caption is copied from the selected option directly, since assigning the value it
        // already has does not refresh the caption in Unity's Dropdown.
        _dropdownSelectMode.captionText.text = _dropdownSelectMode.options[_dropdownSelectMode.value].text;

        // The arena widgets stay hidden until Init(PVPArenaInfo) fills them and switches them on.
        _rtfDobbleRoot.gameObject.SetActive(false);
        _txtArenaIndex.gameObject.SetActive(false);
        _txtArenaName0.gameObject.SetActive(false);
        _imgArenaDecorate.gameObject.SetActive(false);
        _rtfLayoutArena.gameObject.SetActive(false);

        // Tapping the content background opens the arena list, just as the arena info button does.
        InputListener.Get(_imgContentbg.gameObject).onPointerClick += (object obj, UnityEngine.EventSystems.PointerEventData eventdata) =>
          {
              OnClickArenaInfo();
          };

        // Each press starts a new coroutine; OnClickStartBattle itself decides whether a battle
        // starts, a hook runs or the buy-energy dialog opens.
        _btnFight.onClick.AddListener(() =>
        {
            StartCoroutine(OnClickStartBattle());
        });
    }

    private void HintUpdate(EventBase eb)
    {
        // Shows the daily mission hint dot when UIHintController reports the DailyMisson arena
        // hint as set.
        _goDailyMissionHint.SetActive(UIHintController.instance.getHintArenaState(UIHintController.EArenaHint.DailyMisson));
    }

    public void ShowDefenseHint(bool isShow)
    {
        _goDefenseHint.SetActive(isShow);
    }

    public void Init(PlayerInfo playerInfo)
    {
        _uiPVPPlayerInfo.Init(playerInfo);
    }

    /// <summary>
    /// Shows the battle's energy cost, passes the data to the footer and makes the fight button
    /// pressable again.
    /// </summary>
    public void Init(BattleData data)
    {
        _uiFooter.Init(data);
        _txtEnergyCost.text = data.cost.ToString();
        _btnFight.interactable = true;
    }

    /// <summary>
    /// Fills the page for one arena: duel points, rank button, theme art, unlocked portraits,
    /// titles with outline colors and combo text, and resets the battle data to Combo mode for this
    /// arena.
    /// </summary>
    public void Init(PVPArenaInfo arenaInfo)
    {
        _txtDuelPoint.text = string.Format("{0:n0}", UserProfile.current.gameInfo.duelpoint);
        // Defaults to 2 unless the config key overrides it. The check uses the best duel point
        // ever reached, not the current one: with a threshold of 2 and a best score that maps to
        // arena 1, the rank button is hidden and the spacing becomes 140.
        int area = 2;
        GameConfig.TryGetValue<int>("show_leaderboard_when_reach_area", ref area);
        int arenaID = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.bestDuelPoint);
        if (arenaID < area)
        {
            _btnRank.gameObject.SetActive(false);
            _hlgButtons.spacing = 140;
        }
        else
        {
            _btnRank.gameObject.SetActive(true);
            _hlgButtons.spacing = 80;
        }

        // 佈景相關
        PVPThemeData themeData = PVPDataManager.instance.GetThemeInfoByID(arenaInfo.arenaId);
        InitThemeData(themeData);

        // Only unlock ids whose type is Dobble are kept, in their original order; that order
        // decides which portrait slot each one gets.
        List<string> itemIds = arenaInfo.unLockItemIDs;
        List<string> dobbleIds = new List<string>();

        for (int i = 0; i < itemIds.Count; ++i)
        {
            ItemType type = ItemTypeUtilty.GetType(itemIds[i]);
            if (type == ItemType.Dobble)
                dobbleIds.Add(itemIds[i]);
        }
        RefreshDobbleLayout(dobbleIds);
        Sprite themeDecorateSprite = null;

        if (_spThemeDecorete == null)
        {
            Debugger.Log("<color=red>_spThemeDecorete is null</color>");
        }
        else
        {
            // arenaId - 1 turns the 1-based arena id into a 0-based set index.
            themeDecorateSprite = _spThemeDecorete[arenaInfo.arenaId - 1];
        }


        // Without a sprite the decoration keeps its current state, which Start leaves hidden.
        if (themeDecorateSprite != null)
        {
            _imgThemeDecorate.gameObject.SetActive(true);
            _imgThemeDecorate.sprite = themeDecorateSprite;
            _imgArenaDecorate.sprite = themeDecorateSprite;
        }

        _txtArenaName.text = LocalizationManager.Get(arenaInfo.name);
        _txtArenaName0.text = LocalizationManager.Get(arenaInfo.titleName).ToUpper();
        // Appends the arena number after the localized label, so arena 3 reads as the label
        // followed by " 3".
        _txtArenaIndex.text = string.Format(LocalizationManager.Get("LOC_ARENA") + " {0}", arenaInfo.arenaId);


        //TextOutLine

        _txtArenaName0.GetComponent<Outline>().effectColor = COLOR_ARENA_NAME[arenaInfo.arenaId - 1];
        _txtArenaIndex.GetComponent<Outline>().effectColor = COLOR_ARENA_NAME[arenaInfo.arenaId - 1];

        // Resets the mode to Combo whenever an arena is loaded; the mode dropdown is not changed
        // here.
        MonoSingleton<TournamentController>.instance.SetBattleData(TournamentController.EBattleMode.Combo, arenaInfo);
        _txtArenaIndex.gameObject.SetActive(true);
        _txtArenaName0.gameObject.SetActive(true);
        _imgArenaDecorate.gameObject.SetActive(true);
        _rtfLayoutArena.gameObject.SetActive(true);

        // The combo need fills the {0} placeholder inside the localized text, and " = 1" is
        // appended after it.
        _txtComboNeed.text = string.Format(LocalizationManager.Get("LOC_KEYREWARDS_COMBO") + " = 1", BoxRewardPoolConfig.GetComboNeed(arenaInfo.arenaId));
    }

    /// <summary>
    /// Looks up the box list for the arena of the current duel point, not the best one; when
    /// TryGetValue finds no entry it leaves null, and null is what the box control receives.
    /// </summary>
    public void InitArenaBoxInfo()
    {
        List<PVPArenaBoxInfo> arenaBoxInfos = null; ;
        PVPDataManager.instance.pvpArenaBoxInfos.TryGetValue(PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint), out arenaBoxInfos);
        _uiBox.pvpArenaBoxInfo = arenaBoxInfos;
    }

    /// <summary>
    /// Maps a character id to its standing icon through the property's icon index; the id has to be
    /// present in dobbleCharacterDictionary.
    /// </summary>
    private Sprite GetSpriteByDobbleID(string id)
    {
        DobbleCharacterProperty property = null;
        MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(id, out property);
        return MonoSingleton<RewardItemUtil>.instance.StandDobbleIcon[property.icon];
    }

    /// <summary>
    /// Uses three slots: index 0 is left, 1 is middle and 2 is right. With one id only the middle
    /// slot shows, at width 727. With two, left and right show at 342.8 each. With three or more,
    /// the first three ids go left, right and middle at widths 211.4, 211.4 and 256, and any extra
    /// ids are ignored. An empty list changes nothing, so the root keeps whatever state it had
    /// before.
    /// </summary>
    private void RefreshDobbleLayout(List<string> unlocks)
    {
        if (unlocks.Count > 0)
        {
            _rtfDobbleRoot.gameObject.SetActive(true);

            if (unlocks.Count == 1)
            {
                // Every non-empty case uses the three-slot layout and hides the two-portrait one.
                _rtfLayoutTwoDobble.gameObject.SetActive(false); // tat layout 2 dobbble
                _rtfLayoutThreeDobble.gameObject.SetActive(true); // mo layout 3 dobble

                _imgUnlockDobblesNew[0].transform.parent.gameObject.SetActive(false); // tat layout 2 dobble ben trai
                _imgUnlockDobblesNew[2].transform.parent.gameObject.SetActive(false); // tat layout 2 dobble ben phai

                _imgUnlockDobblesNew[1].transform.parent.gameObject.SetActive(true); // mo layout 1 dobble vo tri giua
                _imgUnlockDobblesNew[1].transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 727f);
                _imgUnlockDobblesNew[1].sprite = GetSpriteByDobbleID(unlocks[0]);

                // Each slot's background is loaded by the character's loadingBG asset name.
                Sprite s1 = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[unlocks[0]].loadingBG, true);
                _imgUnlockDobbleBg[1].sprite = s1;

        }
        else if (unlocks.Count == 2)
        {
                _rtfLayoutTwoDobble.gameObject.SetActive(false);
                _rtfLayoutThreeDobble.gameObject.SetActive(true);

                _imgUnlockDobblesNew[0].transform.parent.gameObject.SetActive(true);
                _imgUnlockDobblesNew[2].transform.parent.gameObject.SetActive(true);
                _imgUnlockDobblesNew[1].transform.parent.gameObject.SetActive(false);

                _imgUnlockDobblesNew[0].transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 342.8f);
                _imgUnlockDobblesNew[2].transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 342.8f);

                _imgUnlockDobblesNew[0].sprite = GetSpriteByDobbleID(unlocks[0]);
                _imgUnlockDobblesNew[2].sprite = GetSpriteByDobbleID(unlocks[1]);

                // Positions and rotations are set again here because the three-portrait case moves
                // the same images elsewhere; without this, those values would carry over from an
                // earlier layout.
                _imgUnlockDobblesNew[0].rectTransform.anchoredPosition = POS_TWO_DOBBLE;
                _imgUnlockDobblesNew[2].rectTransform.anchoredPosition = POS_TWO_DOBBLE;

                _imgUnlockDobblesNew[0].rectTransform.localEulerAngles = Vector3.zero;
                _imgUnlockDobblesNew[2].rectTransform.localEulerAngles = Vector3.zero;

                Sprite s1 = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[unlocks[0]].loadingBG, true);
                Sprite s2 = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[unlocks[1]].loadingBG, true);
 
                _imgUnlockDobbleBg[0].sprite = s1;
                _imgUnlockDobbleBg[2].sprite = s2;
            }
            else if (unlocks.Count >= 3)
            {
                _rtfLayoutTwoDobble.gameObject.SetActive(false); // tat layout 2 dobbble
                _rtfLayoutThreeDobble.gameObject.SetActive(true); // mo layout 3 dobble

                _imgUnlockDobblesNew[0].transform.parent.gameObject.SetActive(true); // bat layout 2 dobble ben trai
                _imgUnlockDobblesNew[2].transform.parent.gameObject.SetActive(true); // bat layout 2 dobble ben phai
                _imgUnlockDobblesNew[1].transform.parent.gameObject.SetActive(true); // bat layout 1 dobble vo tri giua

                // The side slots together with the middle slot add up to a width of 678.8 (211.4 +
                // 211.4 + 256).
                _imgUnlockDobblesNew[0].transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 211.4f);
                _imgUnlockDobblesNew[2].transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 211.4f);
                _imgUnlockDobblesNew[1].transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 256f);

                _imgUnlockDobblesNew[0].sprite = GetSpriteByDobbleID(unlocks[0]);
                _imgUnlockDobblesNew[2].sprite = GetSpriteByDobbleID(unlocks[1]);
                // The third id goes to the middle slot, while the first two take the sides.
                _imgUnlockDobblesNew[1].sprite = GetSpriteByDobbleID(unlocks[2]);

                _imgUnlockDobblesNew[0].rectTransform.anchoredPosition = POS_THREE_DOBBLE_LEFT;
                _imgUnlockDobblesNew[2].rectTransform.anchoredPosition = POS_THREE_DOBBLE_RIGHT;

                _imgUnlockDobblesNew[0].rectTransform.localEulerAngles = ROT_THREE_DOBBLE_LEFT;
                _imgUnlockDobblesNew[2].rectTransform.localEulerAngles = ROT_THREE_DOBBLE_RIGHT;

                // The backgrounds follow the same mapping as the portraits: ids 0 and 1 go to the
                // sides, id 2 to the middle.
                Sprite s1 = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[unlocks[0]].loadingBG, true);
                Sprite s2 = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[unlocks[1]].loadingBG, true);
                Sprite s3 = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[unlocks[2]].loadingBG, true);

                _imgUnlockDobbleBg[0].sprite = s1;
                _imgUnlockDobbleBg[2].sprite = s2;
                _imgUnlockDobbleBg[1].sprite = s3;

            }
        }
    }

    /// <summary>
    /// Sets the title background from the sprite set keyed by theme id and the page background from
    /// the theme's inGameBG asset; the title is skipped with a log when LoadAsset has not run.
    /// </summary>
    private void InitThemeData(PVPThemeData themeData)
    {
        if (_chapterTitleBgSpriteSet == null)
        {
            Debugger.Log("<color=red>PVPThemeTitleBg is null</color>");
        }
        else
        {
            _imgTitleBg.sprite = _chapterTitleBgSpriteSet[themeData.id.ToString()];
        }

        Sprite bg = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(themeData.inGameBG, true);
        _imgThemeBg.sprite = bg;
    }

    /// <summary>
    /// Passes the star count and box status on to the treasure box control.
    /// </summary>
    public void RefreshBoxProcess(int starNum, AiPVPArenaBoxStatusInfo rewardBoxStatus)
    {
        _uiBox.Init(starNum, rewardBoxStatus);
    }

    public void RefreshBoxProcess(int starNum)
    {
        _uiBox.Init(starNum);
    }

    public void RefreshFooter()
    {
        _uiFooter.InitDobbleAndPower();
    }

    public void RefreshSkipCost(int cost)
    {
        _txtSkipCost.text = cost.ToString();
    }

    /// <summary>
    /// Exactly one of the two panels is visible: the matching panel while matching, the player info
    /// otherwise.
    /// </summary>
    public void SetIsMatching(bool isMatching)
    {
        _rtfMatching.gameObject.SetActive(isMatching);
        _rtfPlayerInfo.gameObject.SetActive(!isMatching);
    }

    /// <summary>
    /// Installs a one-shot hook for the next fight press. The hook always clears OnPreFight before
    /// restarting OnClickStartBattle; without that, the restarted coroutine would call the hook
    /// again and loop. When the slot tip is due, the restart waits for the dialog's confirm action.
    /// </summary>
    public void SetHasPreCall(bool isPreBattle)
    {
        if (isPreBattle)
        {
            OnPreFight = () =>
            {
                if (ArenaBoxSlotFullTipsShowRecords.shouldShowTips)
                {
                    string _title = string.Empty;
                    string _content = string.Empty;

                    // The no-slot text is used when the controller reports the no-slot trigger,
                    // and the box-full text otherwise.
                    if (MonoSingleton<TournamentController>.instance.GetIsTriggerNoSlot())
                    {
                        _title = LocalizationManager.Get("LOC_ARENABOX_NOSLOT_TITLE");
                        _content = LocalizationManager.Get("LOC_ARENABOX_NOSLOT_DES");
                    }
                    else
                    {
                        _title = LocalizationManager.Get("LOC_DUEL_ARENABOX_FULL_TITLE");
                        _content = LocalizationManager.Get("LOC_DUEL_ARENABOX_FULL");
                    }

                    // The tip is recorded before the dialog opens, whether or not the player
                    // confirms.
                    ArenaBoxSlotFullTipsShowRecords.Record();

                    MonoSingleton<TournamentController>.instance.uiSceneTournament.uiDialogPVPMessage.Init(
                             _title,
                             _content,
                                 LocalizationManager.Get("LOC_MAINMENU_PLAY"), null,
                                 () =>
                                 {
                                     OnPreFight = null;
                                     StartCoroutine(OnClickStartBattle());
                                 }
                              );

                }
                else
                {
                    OnPreFight = null;
                    StartCoroutine(OnClickStartBattle());
                }
            };
        }
        else
        {
            OnPreFight = null;
        }
    }

    /// <summary>
    /// At the start of the star animation the box shows the previous star count and box status held
    /// by the controller.
    /// </summary>
    public void OnStarAnimationStart()
    {
        RefreshBoxProcess(MonoSingleton<TournamentController>.instance.preStarNum, MonoSingleton<TournamentController>.instance.preBoxStatusInfo);
    }

    /// <summary>
    /// At the end it shows the profile's current pvpStar and the current box status.
    /// </summary>
    public void OnStarAnimationEnd()
    {
        RefreshBoxProcess(UserProfile.current.gameInfo.pvpStar, MonoSingleton<TournamentController>.instance.curBoxStatusInfo);
    }

    /// <summary>
    /// 選擇所選擇的PVP模式，併且初始化
    /// </summary>
    private void ClickSelectMode(int index)
    {
        // Compares option text with the localized names, which works only after Start has
        // localized them; the first name that matches decides the mode.
        if (_dropdownSelectMode.options[index].text == LOC_PVP_CLASSIC)
        {
            MonoSingleton<TournamentController>.instance.SetBattleData(TournamentController.EBattleMode.Classic, MonoSingleton<TournamentController>.instance.curArenaInfo);
            Debugger.Log("select classic mode");
        }
        else if (_dropdownSelectMode.options[index].text == LOC_PVP_COMBO)
        {
            MonoSingleton<TournamentController>.instance.SetBattleData(TournamentController.EBattleMode.Combo, MonoSingleton<TournamentController>.instance.curArenaInfo);
            Debugger.Log("select combo mode");
        }
    }

    private void ClickSelectTheme(int index)
    {
        Debugger.Log("select theme:" + index);
        // Uses the dropdown's value rather than the index argument; the + 1 maps value 0 to theme
        // id 1.
        MonoSingleton<TournamentController>.instance.SetThemeData(_dropdownSelectTheme.value + 1);
    }

    private void OnClickArenaInfo()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        List<string> tags = new List<string>()
        {
               "charactersmallicondisable"
        };

        // When the "charactersmallicondisable" tagged files are not loaded yet, a download dialog
        // opens and the method returns without showing the arena list, so the player has to tap
        // again once the download is done.
        if (!MonoSingleton<ResourceManager>.instance.IsTagedFileLoaded(tags))
        {
            UIDialogDownloadProgress uiDialogDownloadProgress = (UIDialogDownloadProgress)MonoSingleton<UIManager>.instance.Open("UIDialogDownloadProgress");
            uiDialogDownloadProgress.GetResourceFilesWithTags(tags);
            return;
        }

        // Unlock state is refreshed before the arena list is shown, so it opens with current data.
        MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutPVPArena.RefreshArenaUnlock();

        MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutPVPArena.gameObject.SetActive(true);

        // log analytic
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
           AnalyticsLogger.EScreenType.ARENA,
           AnalyticsLogger.EScreenType.ARENA_LIST,
           AnalyticsLogger.ENavActionType.CLICK_BUTTON,
           AnalyticsLogger.EScreenContextType.NA,
           AnalyticsLogger.EScreenSubScreen.NA);
    }

    private void OnClickRecord()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // This page is hidden before the record page is shown.
        gameObject.SetActive(false);
        MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutPVPRecordPage.gameObject.SetActive(true);

        // log analytic
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
           AnalyticsLogger.EScreenType.ARENA,
           AnalyticsLogger.EScreenType.ARENA_REVENGE,
           AnalyticsLogger.ENavActionType.CLICK_BUTTON,
           AnalyticsLogger.EScreenContextType.NA,
           AnalyticsLogger.EScreenSubScreen.NA);
    }

    /// <summary>
    /// Gold is only checked here, not deducted; if the arena is known, the mode is reset to Combo
    /// before matching starts.
    /// </summary>
    private void OnClickSkip()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        if (UserProfile.current.gameInfo.gold < TournamentController.GetSkipCost())
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGOLD"));
            return;
        }

        if (MonoSingleton<TournamentController>.instance.curArenaInfo != null)
        {
            MonoSingleton<TournamentController>.instance.SetBattleData(TournamentController.EBattleMode.Combo, MonoSingleton<TournamentController>.instance.curArenaInfo);
        }

        MonoSingleton<TournamentController>.instance.StartPVPMatching();
    }

    private void OnClickRankBoard()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        MonoSingleton<UIManager>.instance.Open("UIDialogRanking");

        // log analytic
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
           AnalyticsLogger.EScreenType.ARENA,
           AnalyticsLogger.EScreenType.ARENA_LEADERBOARD,
           AnalyticsLogger.ENavActionType.CLICK_BUTTON,
           AnalyticsLogger.EScreenContextType.NA,
           AnalyticsLogger.EScreenSubScreen.NA);
    }

    private void OnClickDailyMission()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        // The dialog is opened first, then the mission status is initialized.
        MonoSingleton<UIManager>.instance.Open("UIDialogdailyMissions");
        MonoSingleton<DailyMissonController>.instance.InitStatus();

        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DAILY_QUEST;
        // log analytic
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU,
            AnalyticsLogger.EScreenType.DAILY_QUEST,
            AnalyticsLogger.ENavActionType.CLICK_BUTTON,
            AnalyticsLogger.EScreenContextType.NA,
            AnalyticsLogger.EScreenSubScreen.NA);
    }

    private void OnClickTreasureBox()
    {
        MonoSingleton<TournamentController>.instance.StartOpenArenaBox();
    }

    private void OnClickDefenseSetting()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        MonoSingleton<EquipDefendDobbleController>.instance.ShowUIEquipDefendDobble();
    }

    /// <summary>
    /// Reached from the footer's OK button and at the end of OnClickStartBattle.
    /// </summary>
    private void OnClickOK()
    {
        MonoSingleton<TournamentController>.instance.StartNormalbattle();
    }

    /// <summary>
    /// Plays the back sound, closes the top UI, logs the navigation, marks the main menu as the top
    /// screen and then tells the controller to leave the arena.
    /// </summary>
    private void OnClickReturn()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.CloseTop();
        /// log analytic
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA,
        AnalyticsLogger.EScreenType.MAIN_MENU,
        AnalyticsLogger.ENavActionType.CLICK_BACK,
        AnalyticsLogger.EScreenContextType.NA,
        AnalyticsLogger.EScreenSubScreen.NA);

        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;

        MonoSingleton<TournamentController>.instance.QuitArena();
    }

    /// <summary>
    /// Runs the steps in order: a pending hook replaces this press; low energy without unlimited
    /// energy opens the buy dialog; otherwise the energy is spent or the unlimited-energy mission
    /// is reported, and the battle starts.
    /// </summary>
    private IEnumerator OnClickStartBattle()
    {
        AudioManager.Instance.PlaySFX("SFX_ENTER");

        if (OnPreFight != null)
        {
            OnPreFight();
            yield break;
        }

        // A time-left of -1 is treated here as no unlimited energy: only then is the cost checked
        // against the player's energy, and only then is energy spent below.
        if (UserProfile.current.gameInfo.energy < MonoSingleton<TournamentController>.instance.curBattleData.cost && MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() == -1)
        {
            UIDialogBuyEnergy.ShowDialog();
            yield break;
        }

        if (MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() == -1)
        {
            // Input is blocked during the animation; HideBlock below runs on both paths.
            MonoSingleton<LoadingManager>.instance.ShowBlock();

            Vector3 startPosition = MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo").EnergyPanel.GetComponent<RectTransform>().position;
            Vector3 endPosition = _imgEnergyOnBtnOk.position;
            // The flying energy copy is parented to this page and moves from the player info
            // energy panel to the icon on the fight button.
            GameObject flyingEnergy = Instantiate(_flyingEnergy);
            flyingEnergy.transform.SetParent(gameObject.transform);
            UIFlyingEnergy uiFlyingEnergy = flyingEnergy.GetComponent<UIFlyingEnergy>();

            if (uiFlyingEnergy != null)
                uiFlyingEnergy.Flying(startPosition, endPosition, -MonoSingleton<TournamentController>.instance.curBattleData.cost, 1.5f);

            yield return new WaitForSeconds(1.0f);
            MonoSingleton<EnergyManager>.instance.UseEnergy(MonoSingleton<TournamentController>.instance.curBattleData.cost);
            yield return new WaitForSeconds(0.5f);

        }
        else
        {
            // With unlimited energy nothing is deducted; instead a use_x_energy mission update is
            // reported and its messages are shown in the task message control.
            List<string> dailyMissionMessages = new List<string>();
            MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.use_x_energy, DailyMissonController.ECompareType.None, 0, "-1", 1, dailyMissionMessages, true);
            MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(dailyMissionMessages);
            MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
        }
        _btnFight.interactable = true;
        MonoSingleton<LoadingManager>.instance.HideBlock();
        // Hands off to StartNormalbattle through the same path as the footer's OK button.
        OnClickOK();
    }
}
