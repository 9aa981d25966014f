/*
 * Shows one chapter's levels as a vertical list and starts a battle for the chosen level. Awake
 * builds the footer. Each enable picks the chapter's progress record, builds the level items on
 * the first enable only, and lays them out. It then tweens the container to a target level, and an
 * unlocked target gets selected automatically. Selecting a level collapses the previous item,
 * expands the new one and reflows every item on each tween step before the footer is filled. The
 * static fields keep the chapter, the level and the go-to-latest choice from one opening to the
 * next.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIControlLevelPage : UIBase
{
	private const string footerPrefabs = "Prefabs/UIFixedFooter"; 
    /// <summary>
    /// Space kept for the rule description above the first item, so item 0 sits at -(180 + 12*5) =
    /// -240.
    /// </summary>
    private float _descItemHeigh = 180;

    /// <summary>
    /// Collapsed item height; a selected item tweens between this and _itemHeightMax.
    /// </summary>
    private float _itemHeight = 178;
    private float _itemHeightMax = 530;
    private float _paddingY = 12;

    [Header("Chapter Info")]
    [SerializeField]
    Image _imgCheapterTitleBg;
    [SerializeField]
    Text _txtCheapterNum;
    [SerializeField]
    Text _txtCheapterName;

    [Header("Level List")]
    [SerializeField]
    RectTransform _levelItemContainer;
    [SerializeField]
    ScrollRect _levelItemScrollRect;
    [SerializeField]
    CanvasGroup _scrollRectGroup;

    /// <summary>
    /// When true, each enable shows the chapter and level from the player's progress; when false,
    /// it uses _currentChapterIndex and _currentLevelIndex kept from earlier.
    /// </summary>
    public static bool _isGoToLatestLevel = true;
    public static int _currentChapterIndex = 0;
    /// <summary>
    /// One-based: ScrollToIndex reads item index-1.
    /// </summary>
    public static int _currentLevelIndex = 1;

    [HideInInspector]
    public UIControlFooter _footer;

    SpriteSet _chapterTitleBgSpriteSet;

    /// <summary>
    /// Cleared when a selection tween starts and set again when the expand tween completes.
    /// </summary>
    public static bool _isAvailableClick = true;

    /// <summary>
    /// Kept across enables, so PrepareCurrentProgressInfo can compare a newly found locked record
    /// with the previous choice.
    /// </summary>
    PVEProgressInfo _currentProgressInfo;

    GameObject levelDescInst;

    /// <summary>
    /// Built once, with the item count of the chapter current at that time; later enables reuse
    /// these objects and fill them with battleList[i].
    /// </summary>
    List<GameObject> _levelItemList;

    UIControlLevelItem _previousLevelItem;

    UIControlLevelItem _currentLevelItem;

    int _itemCount;

    float _tempIndex;

    /// <summary>
    /// Set only when ScrollToIndex's tween finishes and cleared on disable, so back and escape do
    /// nothing while the list is still sliding in.
    /// </summary>
    bool _isAvailable = false;

    void Awake()
    {
        _chapterTitleBgSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>("ChapterBgSpriteSet");

        GameObject footerPrefab = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(footerPrefabs);
        var footer = Instantiate<GameObject>(footerPrefab); 
        // Passing false for worldPositionStays keeps the footer's prefab layout under this page.
        footer.GetComponent<RectTransform>().SetParent(gameObject.transform, false);
        _footer = footer.GetComponent<UIControlFooter>();
    }

    void Start()
    {
        // Subscribed in Start, after Awake has created the footer.
        _footer.OnClickOK += OnClickFight;
        _footer.OnClickReturn += OnClickReturn;
    }

    protected override void OnEnable()
    {
        base.OnEnable(); 

        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.LEVEL_SELECT;
        MonoSingleton<UIManager>.instance.Open("UIFixedPlayerInfo", null);

        UIControlFooter.isDobbleDisplayNow = true;
        _footer.FightBtnRefresh(false);

        // Must run before CreateLevelItems, because the item count comes from the progress record
        // this chooses.
        InitChapterTitle();

        if (_levelItemList == null)
        {
            CreateLevelItems();
        }

        InitLevelList();

        LevelListIn();

        // Runs each time the page opens, after the list is set up.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        _isAvailable = false;
    }

    public override void ScenePaused()
    {
        base.ScenePaused();
        Hide();
    }

    public override void SceneResume()
    {
        base.SceneResume();
        Show();
    }

    protected override void OnEscape()
    {
        // Back is ignored until the list tween has ended and while the footer is locked.
        if (_isAvailable && !_footer.isLocked)
        {
            OnClickReturn();
        }
    }

    void InitChapterTitle()
    {
        // Stays disabled until ScrollToIndex or a selection tween re-enables it.
        _levelItemScrollRect.enabled = false;

        PrepareCurrentProgressInfo();

        if (_isGoToLatestLevel)
        {
            _currentChapterIndex = _currentProgressInfo.chapter;
        }
        else
        {
            // Looks for any progress record in the requested chapter; if none matches, the record
            // PrepareCurrentProgressInfo picked stays.
            if (_currentChapterIndex != _currentProgressInfo.chapter)
            {
                foreach (var pair in UserProfile.current.gameInfo.pveProgressInfos)
                {
                    var tempProgress = pair.Value;
                    if(_currentChapterIndex == tempProgress.chapter)
                    {
                        _currentProgressInfo = tempProgress;
                        break;
                    }
                }
            }
        }
            
        _imgCheapterTitleBg.sprite = _chapterTitleBgSpriteSet[_currentProgressInfo.chapter.ToString()];
        _txtCheapterNum.text = _currentProgressInfo.chapter.ToString();

        List<List<BattleData>> chapterList = PVEDataManager.instance.chapterList;
        // Chapters are one-based here: chapter 3 reads chapterList[2], and the name comes from its
        // first battle.
        _txtCheapterName.text = LocalizationManager.Get(chapterList[_currentChapterIndex-1][0].chapterName);

        _footer.ShowSelectMark(false, true, 0);
    }

    void PrepareCurrentProgressInfo()
    {
        // Walks the records in the dictionary's order. Each unlocked record in the current chapter
        // becomes current, so the last one seen wins. The first locked record ends the walk.
        foreach (var pair in UserProfile.current.gameInfo.pveProgressInfos)
        {
            PVEProgressInfo tempProgress = pair.Value;
            if (_currentChapterIndex == tempProgress.chapter)
            {
                if (tempProgress.locked)
                {
                    // A locked record is used only when nothing was chosen before.
                    if (_currentProgressInfo == null)
                    {
                        _currentProgressInfo = tempProgress;
                    }
                    else if (_currentProgressInfo.starRecord > 0)
                    {
                        // A locked record can still replace an earlier choice that has stars, if
                        // the player's level allows it.
                        UpdateProgressByLevel(tempProgress);
                    }

                    break;
                }
                else
                {
                    _currentProgressInfo = tempProgress;
                }
            }
        }
    }

    void UpdateProgressByLevel(PVEProgressInfo tempProgress)
    {
        // Compares the player's level with needPlayerLever of the battle GetNextMission returns.
        // On success it sets locked to false on the stored record itself and makes that record
        // current.
        BattleData nextBattleData = PVEDataManager.instance.GetNextMission(tempProgress.missionId);
        if (UserProfile.current.gameInfo.level >= nextBattleData.needPlayerLever)
        {
            tempProgress.locked = false;
            _currentProgressInfo = tempProgress;
        }
    }

    void OnResetLevelSelectPage()
    {
        InitChapterTitle();
        InitLevelList();
        // Scrolls to the first level.
        ScrollToIndex(1);
    }

    void CreateLevelItems()
    {
        _itemCount = PVEDataManager.instance.chapterList[_currentProgressInfo.chapter-1].Count;

        // Container height fits every collapsed item plus one expanded item and a margin, e.g. 10
        // items give 10*(178+12)+530+150 = 2580.
        _levelItemContainer.sizeDelta = new Vector2(0, _itemCount * ( _itemHeight + _paddingY)+_itemHeightMax+150);

        GameObject levelDescPrefabs = Resources.Load<GameObject>("UIControlLevelDesc");
        levelDescInst = Instantiate(levelDescPrefabs) as GameObject;
        levelDescInst.name = "UIControlLevelDesc";
        levelDescInst.transform.SetParent(_levelItemContainer);
        // Places the description block 48 units below the top of the container.
        levelDescInst.transform.localPosition = new Vector3(0, -_paddingY * 4f, 0f);
        // SetParent keeps world position, so the scale is reset to one afterwards.
        levelDescInst.transform.localScale = Vector3.one;

        _levelItemList = new List<GameObject>();
        GameObject prefab = Resources.Load<GameObject>("UIControlLevelItem");
        UIControlLevelItem levelItem = null;
        for (int i = 0; i < _itemCount; i++)
        {
            levelItem = Instantiate(prefab).GetComponent<UIControlLevelItem>();

            levelItem.gameObject.name = string.Format("Level {0}",i+1);
            levelItem.transform.SetParent(_levelItemContainer);
            levelItem.transform.localScale = Vector3.one;
            // A click on an item runs the same selection path that ScrollToIndex uses.
            levelItem.OnClick += OnClickMissionItem;

            _levelItemList.Add(levelItem.gameObject);
        }
    }

    void InitLevelList()
    {
        // Clears the selection so the next click doesn't collapse an item from the earlier layout.
        _previousLevelItem = _currentLevelItem = null;

        List<BattleData> battleList = PVEDataManager.instance.chapterList[_currentProgressInfo.chapter-1];
        string description = LocalizationManager.Get(battleList[0].ruleDescription);
        levelDescInst.GetComponent<UIControlLevelDesc>().InitDesc(description);

        for(int i=0;i<_levelItemList.Count;i++)
        {
            var item = _levelItemList[i];
            BattleData battleData = battleList[i];

            UIControlLevelItem controlItem = item.GetComponent<UIControlLevelItem>();

            controlItem._selected = false;
            controlItem.DisplayExpandContent(false);
            // Every item starts collapsed at _itemHeight.
            controlItem._itemBgRecTransform.sizeDelta = new Vector2(controlItem._itemBgRecTransform.sizeDelta.x, _itemHeight);

            // Stacks items from the top: item 0 at -240, and item 1 at -240-178-12 = -430.
            float posY = (i == 0) ? (-_descItemHeigh- _paddingY*5) : 
                _levelItemList[i-1].transform.localPosition.y - controlItem._itemBgRecTransform.sizeDelta.y - _paddingY;
            controlItem.transform.localPosition = new Vector3(0, posY, 0);
            controlItem.data = battleData;

        }

        //load progress
        GameInfo gameInfo = UserProfile.current.gameInfo;
        // Applies locks and stars only after every item has its battle data.
        RefreshLevelListWithProgress(gameInfo.pveProgressInfos);

        float posX = _levelItemList[0].GetComponent<UIControlLevelItem>()._itemBgRecTransform.sizeDelta.x / 2.0f;
        // Raises the container by its own height, so ScrollToIndex's tween slides the list in from
        // that position.
        _levelItemContainer.gameObject.transform.localPosition = new Vector3(posX, _levelItemContainer.sizeDelta.y, 0);
    }

    void RefreshLevelListWithProgress(Dictionary<int, PVEProgressInfo> infos)
    {
        if (infos != null)
        {
            for (int i = 0; i < _levelItemList.Count; i++)
            {
                UIControlLevelItem item = _levelItemList[i].GetComponent<UIControlLevelItem>();
                // Inactive items and items without data keep their current lock and star state.
                if (!item.gameObject.activeSelf) continue;

                BattleData data = item.data;
                if (data == null) continue;

                PVEProgressInfo progressInfo = null;
                if (infos.TryGetValue(data.missionId, out progressInfo))
                {
                    item.locked = progressInfo.locked;
                    item.star = progressInfo.star;
                }
                else
                {
                    // A mission with no progress record is shown unlocked with zero stars.
                    item.locked = false;
                    item.star = 0;
                }

                item.UpdateReward();
            }
        }
    }

    void LevelListIn()
    {
        if (_isGoToLatestLevel)
        {
            // The progress record's level is used as a one-based item index.
            int index = _currentProgressInfo.level;
            ScrollToIndex(index);
        }
        else
        {
            int index = _currentLevelIndex;
            ScrollToIndex(index);
        }

        AudioManager.Instance.PlaySFX("SFX_CHANGECHAPTER_DOWN");
    }

    void LevelListOut()
    {
        // Tweens back to the raised position used at setup, then disables scrolling and sends the
        // chapter number with SwitchToChapter.
        LeanTween.moveLocalY(_levelItemContainer.gameObject, (_levelItemContainer.sizeDelta.y), 0.3f)
            .setEase(LeanTweenType.easeInBack)
            .setOnComplete(()=> { _levelItemScrollRect.enabled = false;
                EventDispatcher.Instance.DispatchEvent("SwitchToChapter", _currentProgressInfo.chapter);
            });

        AudioManager.Instance.PlaySFX("SFX_CHANGECHAPTER_UP");
    }

    void ScrollToIndex(int index)
    {
        // Stored in the static field, so a later opening without go-to-latest returns here.
        _currentLevelIndex = index;

        float moveY;
        if (index < 3)
        {
            moveY = 0;
        }
        else
        {
            // Levels 1 and 2 need no offset. Level 5 gives (5-3)*(178+12)+178*2 = 736, which moves
            // the container up by that much.
            moveY = (index-1 - 2) * (_itemHeight + _paddingY) + _itemHeight*2;
        }

        // Index must be in 1.._levelItemList.Count.
        UIControlLevelItem targetItem = _levelItemList[index - 1].GetComponent<UIControlLevelItem>();

        LeanTween.moveLocalY(_levelItemContainer.gameObject, (moveY), 0.3f)
            .setEase(LeanTweenType.easeOutBack)
            .setDelay(0.2f)
            .setOnComplete(() =>
            {
                // An unlocked target is selected, and its expand tween re-enables scrolling. A
                // locked target only re-enables scrolling and keeps the fight button off.
                if (!targetItem.locked)
                {
                    OnClickMissionItem(targetItem);
                }
                else
                {
                    _levelItemScrollRect.enabled = true;
                    _footer.FightBtnRefresh(false);
                }
                _isAvailable = true;
            });    
    }

    void OnUpdateScroll(float currentValue)
    {
        _levelItemScrollRect.verticalNormalizedPosition = currentValue;
    }

    public void OnClickMissionItem(UIControlLevelItem item)
    {
        if (item == null) return;

        _isAvailableClick = false;

        AudioManager.Instance.PlaySFX("SFX_Button");

        // The previous item collapses while the new one expands; both tweens last 0.3 seconds.
        _previousLevelItem = _currentLevelItem;
        _currentLevelItem = item;
        _currentLevelItem._selected = true;

        if (_previousLevelItem != null)
        {
            _previousLevelItem._selected = false;
            _previousLevelItem.DisplayExpandContent(false);

            LeanTween.value(_previousLevelItem.gameObject, _itemHeightMax, _itemHeight, 0.3f)
                .setOnUpdate(OnUpdatePreviousItem)
                .setOnComplete(()=>{
                    // The previous item's background is hidden only after it has shrunk back to
                    // 178.
                    _previousLevelItem._itemBgRecTransform.gameObject.SetActive(false);
                });
        }

        // Shown before the expand so the growth is visible.
        _currentLevelItem._itemBgRecTransform.gameObject.SetActive(true);
        LeanTween.value(_currentLevelItem.gameObject, _itemHeight, _itemHeightMax, 0.3f)
            .setOnUpdate(OnUpdateLayout)
            .setOnComplete(() =>
            {
                // When the expand ends, clicks and scrolling come back. The fight button is
                // enabled only for an unlocked level, and the footer gets that level's data.
                _isAvailableClick = true;
                _levelItemScrollRect.enabled = true;
                if (_currentLevelItem == null)
                    return;
                _currentLevelItem.DisplayExpandContent(true);
                _footer.FightBtnRefresh(!_currentLevelItem.locked);
                _footer.Init(_currentLevelItem.data);
            });
    }

    void OnUpdatePreviousItem(float currentHeight)
    {
        // Only resizes; OnUpdateLayout, running in step, moves the items.
        _previousLevelItem._itemBgRecTransform.sizeDelta = new Vector2(_previousLevelItem._itemBgRecTransform.sizeDelta.x, currentHeight);

    }

    void OnUpdateLayout(float currentHeight)
    {
        if (_currentLevelItem == null)
            return;

        _currentLevelItem._itemBgRecTransform.sizeDelta = new Vector2(_currentLevelItem._itemBgRecTransform.sizeDelta.x, currentHeight);
        // Each item is placed below the one before it by that item's current height plus 12, so
        // the items under an item that grows or shrinks move with it.
        for (int i = 0; i < _itemCount; i++)
        {
            float posY = (i == 0) ? (-_descItemHeigh - _paddingY * 5) : 
                _levelItemList[i - 1].transform.localPosition.y - _levelItemList[i-1].GetComponent<UIControlLevelItem>()._itemBgRecTransform.sizeDelta.y - _paddingY;
            _levelItemList[i].transform.localPosition = new Vector3(0, posY, 0);
        }
    }

    void OnClickFight()
    {
        // Needs a selected item, which the expand tween set.
        BattleManager.Instance.battleData = _currentLevelItem.data;
        _currentLevelIndex = _currentLevelItem.data.level;

        StartCoroutine(ClickStartAnalyticsLogger(_currentLevelItem.data));
        // The analytics coroutine waits one frame before logging, and the battle starts in this
        // frame.
        StartCoroutine(ClickStartProcess(_currentLevelItem.data));
    }

    void OnClickReturn()
    {
        // Ignored until ScrollToIndex's tween has finished.
        if (!_isAvailable) return;

        AudioManager.Instance.PlaySFX("SFX_Back");
        Debug.Log("OnClickBack");

        MonoSingleton<UIManager>.instance.CloseTop();

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.LEVEL_SELECT, AnalyticsLogger.EScreenType.ADVENTURES, AnalyticsLogger.ENavActionType.CLICK_BACK, AnalyticsLogger.EScreenContextType.NA
             , AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
    }

    IEnumerator ClickStartAnalyticsLogger(BattleData battleData)
    {
        yield return null;

        AnalyticsLogger.EMatchType matchMode = MonoSingleton<AnalyticsLogger>.instance.GetMatchType(battleData);
        // Percent fields are scaled by 100 and truncated to int.
        MonoSingleton<AnalyticsLogger>.instance.LogMatchStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("MatchStart"), MonoSingleton<AnalyticsLogger>.instance.GetMatchType(battleData).ToString().ToLower() + "_" + battleData.level.ToString()
            , 1, 0, AnalyticsLogger.ELaunchMatchMethod.PVE_MAP_SELECT, true, matchMode, (int)(battleData.percentHave2Matchable * 100), (int)(battleData.percentDuplicateWhenSwitch * 100)
            , (int)(battleData.percentRefillForDuplication * 100), battleData.poolSize, battleData.upCardSymbolNum, battleData.difficultAngleMin, battleData.difficultAngleMax, (int)(battleData.difficultSizeMin * 100), (int)(battleData.difficultSizeMax * 100)
            , UserProfileManager.instance.energy, battleData.cost, "not_applicable", "not_applicable", false);

        // The transaction id joins the account id with hour, minute, second and millisecond and no
        // separators.
        var tx_id_box = "start_pve_battle_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;

        MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.MATCH_CHALLENGE_START, AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.GAME
            , MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId, null, "energy", false, "energy", "energy", (float)battleData.cost, tx_id_box, string.Empty);
    }

    IEnumerator ClickStartProcess(BattleData battleData)
    {
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.BATTLE_SCENE;

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.LEVEL_SELECT, AnalyticsLogger.EScreenType.BATTLE_SCENE, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA
                , AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);

        MonoSingleton<DobbleInBattle>.instance.InitDobbleInBattle();
        MonoSingleton<DobbleInBattle>.instance.SetDobbleInBattleWithChoice();
        MonoSingleton<DobbleInBattle>.instance.SetBossInBattle(_currentLevelItem.data);
        MonoSingleton<GameManager>.instance.battleSession.SetActive(true);

        // A time limit with aiPveSimDuelpoint above zero starts AI_PVP, and a time limit alone
        // starts TIME_CHALLENGE. Otherwise a step limit starts STEP_BY_STEP; with neither, no game
        // starts.
        if (battleData.limitationTime > 0)
        {
            if (battleData.aiPveSimDuelpoint > 0)
            {
                BattleManager.Instance.StartGame(EGameMode.AI_PVP, EBattleType.PVE_MISSION);
            }
            else
            {
                BattleManager.Instance.StartGame(EGameMode.TIME_CHALLENGE, EBattleType.PVE_MISSION);
            }
        }
        else if(battleData.limitationStep > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.STEP_BY_STEP, EBattleType.PVE_MISSION);
        }

        // Waits one frame before hiding UISceneLevelPage.
        yield return null;

        MonoSingleton<UIManager>.instance.GetUIComponent<UIBase>("UISceneLevelPage").Hide();
    }

    public bool CheckEnergy()
    {
        // The buy dialog opens only when energy is below the level's cost and
        // GetUnlimtedEnergyTimeLeft returns -1; in that case the method returns false.
        if (UserProfile.current.gameInfo.energy < _currentLevelItem.data.cost && MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() == -1)
        {
            UIDialogBuyEnergy.ShowDialog();
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.LEVEL_SELECT, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA
                , AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
            return false;
        }
        return true;
    }
}
