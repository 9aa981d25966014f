/*
 * Runs a screen where keys are spent to open boxes. The caller passes a key count as userData, and
 * each key opens one of the box cells. An opened box draws an item: a fixed tutorial list during
 * the tutorial, otherwise a random drop from the reward pool. Each item is recorded with the
 * reward controller, gold, gem and energy are granted at once, and a matching top-reward cell is
 * flagged as got. Refresh turns the key count, opened-box list and grant counter into button
 * states and panels, so each state change ends there. Watching an ad or buying with gems only
 * raises callbacks; keys arrive when outside code calls AddKeys or SetKeys.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;

public class UIDialogBoxOpening : UIBase {

    /// <summary>
    /// Total number of boxes on the board; AddKeys and Refresh both trim key grants so that opened
    /// boxes plus keys never go past it.
    /// </summary>
    private const int BOX_NUM = 9;
    /// <summary>
    /// Cap on extra-key grants: each AddKeys call raises m_GetCount, and once it reaches 2 the gem
    /// and video buttons stay disabled.
    /// </summary>
    private const int MAX_BUY_KEY_TIME = 2;

    /// <summary>
    /// Raised by the OK button and by escape; during the tutorial it fires only after the tutorial
    /// reward coroutine finishes.
    /// </summary>
    public Callback OnClickOk;
    public Callback OnClickWatchAD;
    /// <summary>
    /// Receives the current gem price, which Refresh switches to the second-tier cost after the
    /// first grant.
    /// </summary>
    public Callback<int> OnClickBuy;
    [SerializeField]
    private Image _imgBg;
    [SerializeField]
    private Text _txtGold;
    [SerializeField]
    private Text _txtGem;
    [SerializeField]
    private Image _imgDobble;
    [SerializeField]
    private List<UIControlBoxOpenCell> rewardList = new List<UIControlBoxOpenCell>();
    
    [SerializeField]
    private Text _txtKeyNum;
    [SerializeField]
    private RectTransform _rtfTopRewardRoot;
    [SerializeField]
    private GameObject _goRewardBoxCell;
    [SerializeField]
    private RectTransform _rtfRewardBoxRoot;
    [SerializeField]
    private Button _btnOK;
    [SerializeField]
    private RectTransform _rtfKeyContent;
    [SerializeField]
    private RectTransform _rtfGetMoreKeyContent;
    [SerializeField]
    private Text _txtGetKey;
    [SerializeField]
    private Button _btnWatchVideo;
    [SerializeField]
    private Button _btnGemBuyKey;
    [SerializeField]
    private Text _txtGemCost;

    /// <summary>
    /// Set from the ad status each time IsGetKeyAdAvailable runs.
    /// </summary>
    private long _nextAdLeftTime = -1;

    private bool _isAdAvailable = false;
    /// <summary>
    /// Setting this also toggles the InputListener on the video button: the listener is enabled
    /// only while the ad is unavailable, so clicks on the disabled button reach the pointer handler
    /// that shows the no-ad hint.
    /// </summary>
    private bool isAdavilable
    {
        get
        {
            return _isAdAvailable;

        }
        set
        {
            _isAdAvailable = value;
            InputListener listener = InputListener.Get(_btnWatchVideo.gameObject);
            listener.enabled = !_isAdAvailable;
        }
    }
    /// <summary>
    /// Starts false and is filled one second after Init by a delayed call; until then Refresh keeps
    /// the video button disabled.
    /// </summary>
    private bool isAdReady;
    private int _keyNum;
    /// <summary>
    /// Once set by the video button it stays set for the session, keeping that button disabled and
    /// the gem price at the first tier.
    /// </summary>
    private bool isHaveWatchedAD;
    /// <summary>
    /// Number of AddKeys calls, compared against MAX_BUY_KEY_TIME.
    /// </summary>
    private int m_GetCount;

    private int _gemCost;

    List<UIControlTopRewardCell> topRewardCellList = new List<UIControlTopRewardCell>();
    /// <summary>
    /// Indices of opened boxes in opening order; its count is the number opened and selects the
    /// tutorial reward.
    /// </summary>
    List<int> boxOpenedList = new List<int>();
    private List<BoxRewardPoolConfig.DropBoxItemStatusInfo> m_rewardPool;
    private void Start()
    {
        _btnOK.onClick.AddListener(OnClickOK);
        _btnWatchVideo.onClick.AddListener(OnClickWatchVideo);
        _btnGemBuyKey.onClick.AddListener(OnClickGemBuyKey);

        // Second click route on the same object; whether it fires is controlled through
        // isAdavilable.
        InputListener listener = InputListener.Get(_btnWatchVideo.gameObject);
        listener.onPointerClick += OnClickWatchVideo;
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        RefreshPlayerInfo();
        // Keeps the gold and gem labels current while the dialog is visible; OnDisable removes
        // both listeners.
        EventDispatcher.Instance.RegistEventListener("GoldChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RegistEventListener("GemChanged", RefreshPlayerInfo);
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        EventDispatcher.Instance.RemoveEventListener("GoldChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RemoveEventListener("GemChanged", RefreshPlayerInfo);

    }

    protected override void OnEscape()
    {
        OnClickOK();
    }

    public override void OnDepthChanged()
    {
        base.OnDepthChanged();
        if (MonoSingleton<UIManager>.instance.curGroup != EGroup.SHOP)
        {
            MonoSingleton<UIManager>.instance.Close("UIFixedPlayerInfo");
        }
    }

    public override void Pause()
    {
        base.Pause();
        Hide();
    }

    public override void Resume()
    {
        base.Resume();
        Show();
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.KEY_REWARD;
    }

    /// <summary>
    /// The reward controller is reset and initialised before the key-count Init reads its
    /// rewardPool and topRewardList; userData must be a boxed int key count.
    /// </summary>
    protected override void Init(object userData)
    {
        MonoSingleton<RewardSystemController>.instance.Reset();
        MonoSingleton<RewardSystemController>.instance.Init();
        _imgBg.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>("pvp_bg_reward");
        base.Init(userData);
        for (int i = 0;i< rewardList.Count; ++i)
        {
            // Each box icon gets a click handler that finds the cell whose icon's InputListener is
            // the sender, then opens that index.
            InputListener.Get(rewardList[i].imgBoxIcon.gameObject).onPointerClick += delegate (object o, PointerEventData p) {
                int index = rewardList.FindIndex((UIControlBoxOpenCell s) => {
                    return s.imgBoxIcon.GetComponent<InputListener>().Equals(o);
                });
                OnClickBox(index);
            }; 
        }
        Init((int)userData);
        // Shows the first attacker's icon when the tournament list is non-empty; a null or empty
        // list leaves the image as it was.
        var tournamentKits = MonoSingleton<TournamentController>.instance.curAttackerDobbleInfos;
        if (tournamentKits != null && tournamentKits.Count > 0)
        {
            string id = tournamentKits[0].id;
            Sprite res = MonoSingleton<RewardItemUtil>.instance.CardIcon[MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[id].icon];
            if (res != null)
            {
                _imgDobble.gameObject.SetActive(true);
                _imgDobble.sprite = res;
            }
            else
            {
                _imgDobble.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resets the per-session state; Refresh runs here with m_GetCount at 0, so the gem price is
    /// set to the first tier just after.
    /// </summary>
    private void Init( int keyNums)
    {
        _keyNum = keyNums;

        boxOpenedList.Clear();
        topRewardCellList.Clear();
        isHaveWatchedAD = false;
        m_GetCount = 0;
        for (int i = 0; i < rewardList.Count; i++)
        {
            rewardList[i].Init(i);
        }

        Refresh();
        m_rewardPool = MonoSingleton<RewardSystemController>.instance.rewardPool;
        _txtGemCost.text = BoxRewardPoolConfig.gemCost.ToString();
        _gemCost = BoxRewardPoolConfig.gemCost;

        // Below player level 3, each DobbleCard entry in the pool is rewritten in place to the
        // same card id.
        if (UserProfile.current.gameInfo.level < 3)
        {
            foreach (var item in m_rewardPool)
            {
                if (item.item.type == ItemType.DobbleCard)
                {
                    item.item.id = "DobbleCard_1";
                }
            }
        }

        // In the tutorial the top-reward display becomes a fixed list: three DobbleCard_1 and one
        // PowerCard_1. The boxes then draw from tutorialRewardList in OnClickBox.
        if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            List<ItemInfo> tutorialRewardPool = new List<ItemInfo>();
            ItemInfo getDobble = new ItemInfo();
            getDobble.id = "DobbleCard_1";
            getDobble.type = ItemType.DobbleCard;
            getDobble.count = 3;
            tutorialRewardPool.Add(getDobble);

            ItemInfo getPower = new ItemInfo();
            getPower.id = "PowerCard_1";
            getPower.type = ItemType.PowerCard;
            getPower.count = 1;
            tutorialRewardPool.Add(getPower);
            MonoSingleton<RewardSystemController>.instance.topRewardList = tutorialRewardPool;
        }

        MonoSingleton<RewardSystemController>.instance.EarnKeyNum = _keyNum;
        // Sorts descending by count: negating CompareTo flips the order, so counts 1, 3, 2 become
        // 3, 2, 1.
        MonoSingleton<RewardSystemController>.instance.topRewardList.Sort(
            (ItemInfo x, ItemInfo y) => {  //排序
          return - x.count.CompareTo(y.count);
                }
        );
        // Spacing is set for two or three rows; other counts keep the layout's current spacing.
        if (MonoSingleton<RewardSystemController>.instance.topRewardList.Count == 2)
        {
            _rtfTopRewardRoot.GetComponent<VerticalLayoutGroup>().spacing = 38;
        }
        else if(MonoSingleton<RewardSystemController>.instance.topRewardList.Count == 3)
        {
            _rtfTopRewardRoot.GetComponent<VerticalLayoutGroup>().spacing = 7.44f;
        }
        for (int i = 0; i < MonoSingleton<RewardSystemController>.instance.topRewardList.Count; i++)
        {
            // One cell per top reward is loaded from Resources and parented without keeping its
            // world position.
            GameObject cell = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("UIControlTopRewardCell"));
            cell.transform.SetParent(_rtfTopRewardRoot, false);
            UIControlTopRewardCell cellComponment = cell.GetComponent<UIControlTopRewardCell>();
            cellComponment.SetData(MonoSingleton<RewardSystemController>.instance.topRewardList[i]);
            topRewardCellList.Add(cellComponment);
        }

        // Ad availability is checked one second later and sets both the button and the listener
        // toggle; a later Refresh recomputes interactable from isAdReady.
        LeanTween.delayedCall(1f, () => {
            isAdReady = IsGetKeyAdAvailable();
            _btnWatchVideo.interactable = isAdReady;
            isAdavilable = isAdReady;
        });
    }

    public int GetCurBoxOpenedOrder()
    {
        return boxOpenedList.Count;
    }

    /// <summary>
    /// Index of the last opened box, or -1 before any box is opened.
    /// </summary>
    public int GetCurOpenIndexID()
    {
        if (boxOpenedList.Count > 0)
        {
            return boxOpenedList[boxOpenedList.Count - 1];
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Counts as one grant even when trimmed; the grant is cut to the boxes still closed. Example:
    /// 7 opened, num 3, so 7+3 is at least 9 and num becomes 2.
    /// </summary>
    public void AddKeys(int num)
    {
        m_GetCount++;
        if (boxOpenedList.Count + num >= BOX_NUM)
        {
            num = BOX_NUM - boxOpenedList.Count;
        }
        _keyNum += num;
        Refresh();
    }

    /// <summary>
    /// Overwrites the count without touching m_GetCount, so the buy and ad limits are unaffected.
    /// </summary>
    public void SetKeys(int num)
    {
        _keyNum = num;
        Refresh();
    }

    private void Refresh()
    {
        _txtKeyNum.text = _keyNum.ToString();
        _btnGemBuyKey.interactable = m_GetCount < MAX_BUY_KEY_TIME;
        // The video button needs three things: no ad watched yet, the grant cap not reached, and a
        // passed delayed ad check.
        _btnWatchVideo.interactable = !isHaveWatchedAD && m_GetCount < MAX_BUY_KEY_TIME && isAdReady;
        // After exactly one grant with no ad watched, the gem price moves to the second tier. If
        // the ad was watched first, the price stays at the first tier.
        if (!isHaveWatchedAD && m_GetCount == 1)
        {
            _txtGemCost.text = BoxRewardPoolConfig.secondGemCost.ToString();
            _gemCost = BoxRewardPoolConfig.secondGemCost;
        }
        // With all boxes open only OK is enabled; the panels and shaking keep their last state.
        if (boxOpenedList.Count >= BOX_NUM)
        {
            _btnOK.interactable = true;
        }
        else
        {
            // Keys in hand: OK stays locked until the keys run out, and the boxes shake.
            if (_keyNum > 0)
            {
                _rtfKeyContent.gameObject.SetActive(true);
                _rtfGetMoreKeyContent.gameObject.SetActive(false);
                _btnOK.interactable = false;
                for (int i = 0; i < rewardList.Count; i++)
                {
                    rewardList[i].ResumeShake();
                }
            }
            else
            {
                // No keys but grants remain: the get-more panel offers addKeysByAD keys, capped at
                // the closed boxes, so with 8 opened at most 1 is offered.
                if (m_GetCount < MAX_BUY_KEY_TIME)
                {
                    _btnOK.interactable = true;
                    _rtfKeyContent.gameObject.SetActive(false);
                    _rtfGetMoreKeyContent.gameObject.SetActive(true);
                    int getMoreKeyNum = BOX_NUM - boxOpenedList.Count >= BoxRewardPoolConfig.addKeysByAD ? BoxRewardPoolConfig.addKeysByAD : BOX_NUM - boxOpenedList.Count;
                    _txtGetKey.text = string.Format(LocalizationManager.Get("LOC_KEYREWARDS_GET_MORE"), getMoreKeyNum);
                }
                else
                {
                    _rtfKeyContent.gameObject.SetActive(true);
                    _rtfGetMoreKeyContent.gameObject.SetActive(false);
                    _btnOK.interactable = true;
                }
                // The boxes stop shaking whenever no key is left.
                for (int i = 0; i < rewardList.Count; i++)
                {
                    rewardList[i].PauseShake();
                }
              
            }
        }
    }

    /// <summary>
    /// The default parameter lets it serve both as an event listener and as a direct call; n0 adds
    /// thousands separators.
    /// </summary>
    public void RefreshPlayerInfo(EventBase eb = null)
    {
        GameInfo gameInfo = UserProfile.current.gameInfo;
        _txtGold.text = string.Format("{0:n0}", gameInfo.gold);
        _txtGem.text = string.Format("{0:n0}", gameInfo.gem);
    }

    private void OnClickBox(int index)
    {
        Debug.Log("Click Box:" + index);
        // Clicking an opened box costs nothing; otherwise one key buys one draw.
        if (boxOpenedList.Contains(index))
        {
            Debug.Log("Box:" + index + "have been opened");
            return;
        }
        if (_keyNum > 0)
		{
			--_keyNum;
			boxOpenedList.Add(index);

			ItemInfo currentItem = null;
			if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
			{				
				// Tutorial draws follow opening order, not which box was clicked: the nth opened
				// box gets tutorialRewardList[n-1].
				ItemInfo tutorialItem = MonoSingleton<RewardSystemController>.instance.tutorialRewardList[boxOpenedList.Count - 1];
				currentItem = tutorialItem;
				AudioManager.Instance.PlaySFX("SFX_GREAT");
			}
			else
			{
				BoxRewardPoolConfig.DropBoxItemStatusInfo item = BoxRewardPoolConfig.RandomDrop(m_rewardPool);
				currentItem = item.item;
				// A top-quality draw lights the halo and plays the great sound; other draws clear
				// the halo.
				if (item.quality == BoxRewardPoolConfig.EItemQuality.Top)
				{
					rewardList[index].goHaloVfx.SetActive(true);
					AudioManager.Instance.PlaySFX("SFX_GREAT");
				}
				else
				{
					rewardList[index].goHaloVfx.SetActive(false);
					AudioManager.Instance.PlaySFX("SFX_BoxOpen");
				}
			}
			rewardList[index].SetItem(currentItem);
			rewardList[index].OpenBox();

			// Each item goes to the reward controller. In this method, gold and gem are also
			// applied to the profile and energy to the energy manager.
			MonoSingleton<RewardSystemController>.instance.AddReward(currentItem);

			if (currentItem.type == ItemType.Gold || currentItem.type == ItemType.Gem)
			{
				UserProfileManager.instance.ModifyItem(currentItem);
			}				
			else if (currentItem.type == ItemType.Energy)
			{				
				MonoSingleton<EnergyManager>.instance.AddRewardEnergy(currentItem.count);
			}

			// Marks only the first not-yet-got top cell with the same id and count, so duplicate
			// entries are ticked off one per matching draw.
			for (int i = 0; i < topRewardCellList.Count; i++)
			{
				if (topRewardCellList[i].itemInfo.id == currentItem.id
					&& topRewardCellList[i].itemInfo.count == currentItem.count
					&& !topRewardCellList[i].isGot)
				{
					topRewardCellList[i].isGot = true;

					break;
				}
			}

			Refresh();
		}
        else  //keys 已经获取完
        {
            // With no key left, the hint depends on whether more keys can still be granted.
            if (m_GetCount < MAX_BUY_KEY_TIME)
            {
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_KEYREWARDS_OPEN_MORE"));
            }
            else
            {
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_KEYREWARDS_NOMORE_KEYS"));
            }
        }
    }
    
    /// <summary>
    /// Shows the same key hint as OnClickBox after a 1.5-second wait.
    /// </summary>
    IEnumerator StartWaitForShowHint()
    {
        yield return new WaitForSeconds(1.5f);
        if (m_GetCount < MAX_BUY_KEY_TIME)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_KEYREWARDS_OPEN_MORE"));
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_KEYREWARDS_NOMORE_KEYS"));
        }
    }

    private void OnClickOK()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok");
        // In the tutorial, OnClickOk waits for GetTutorialReward, which runs as a coroutine on the
        // reward controller.
        if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            MonoSingleton<RewardSystemController>.instance.StartCoroutine(MonoSingleton<RewardSystemController>.instance.GetTutorialReward(() => {
                Debug.Log("[KEY_REWARD]Success get box reward");
                if (OnClickOk != null)
                {
                    OnClickOk();
                }
            }));
        }
        else
        {
            if (OnClickOk != null)
            {
                OnClickOk();
            }
        }
    }

    /// <summary>
    /// Marks the ad as used right after the callback and adds no keys itself.
    /// </summary>
    private void OnClickWatchVideo()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        if (OnClickWatchAD != null)
        {
            OnClickWatchAD();
        }
        isHaveWatchedAD = true;
        Refresh();
    }

    /// <summary>
    /// Passes the current price to the caller; this method deducts no gems and adds no keys, so
    /// Refresh only reapplies the state.
    /// </summary>
    private void OnClickGemBuyKey()
    {
        // UI音效
        AudioManager.Instance.PlaySFX("SFX_Button");
        if (OnClickBuy != null)
        {
            OnClickBuy(_gemCost);
        }
        Refresh();
    }

    /// <summary>
    /// Pointer route that runs while the listener is enabled, which is while the ad is unavailable.
    /// </summary>
    private void OnClickWatchVideo(object sender, PointerEventData data)
    {
        MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"));
    }

    /// <summary>
    /// Asks the ad system and logs a denial, from either the ad system or unfinished tutorial 11.
    /// It reports ready only when both allow it, and it expects IsAdReady to fill status.
    /// </summary>
    public bool IsGetKeyAdAvailable()
    {
        AdvertisementCheckStatus status = null;
        bool adReady = MonoSingleton<AdvertisementManager>.instance.IsAdReady("getMoreKeyVideo", out status);
        _nextAdLeftTime = status.nextAvailableLeftTime;

        bool isTutorialElevenCompleted = TutorialProgressRecorder.IsTutorialCompleted(11);

        if (!adReady)
        {            
            MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO,
                AnalyticsLogger.GetAdsContexId("getMoreKeyVideo"),
                AnalyticsLogger.GetAdsDeniedReason(status.deniedReason),
                AnalyticsLogger.AdsDeniedLogicReason.NA);
        }
        else
        {
            // When the ad is ready but tutorial 11 is not done, the denial is logged with a logic
            // reason instead of an ad-system reason.
            var deniedReason = AnalyticsLogger.AdsDeniedLogicReason.NA;
            if (!isTutorialElevenCompleted)
                deniedReason = AnalyticsLogger.AdsDeniedLogicReason.TUTORIAL_ELEVEN_NOT_FINISHED;

            if (deniedReason != AnalyticsLogger.AdsDeniedLogicReason.NA)
            {
                MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO,
                    AnalyticsLogger.GetAdsContexId("getMoreKeyVideo"),
                    AnalyticsLogger.AdsDeniedReason.NA,
                    deniedReason);
            }
        }

        // Debug 日志
        Debugger.Log(string.Format("<color=green>IsAdReady = {0}, DeniedReason = {1}, isTutorialElevenFinished = {2}</color>",
            adReady, status.deniedReason.ToString(), isTutorialElevenCompleted));

        return adReady && isTutorialElevenCompleted;
    }
    
}
