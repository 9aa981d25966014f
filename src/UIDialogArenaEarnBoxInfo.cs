/*
 * Dialog for one earned arena box. It shows the box's icon, name and rewards, plus one of four
 * button layouts for the box's state. In the countdown layout it ticks the remaining unlock time
 * down and recomputes the gem cost of opening immediately, and at zero it switches to the open
 * layout. Each button press reports its type and, for open-now, the gem cost through onResult.
 * Refresh must run before InitLayout, because the layouts read _boxTemplate. SetRemainTime should
 * run before the countdown layout, which starts from remainTimeSec.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDialogArenaEarnBoxInfo : UIBase {

	/// <summary>
	/// OPEN_BOX is 0, so it cannot be found by a bit test. UNLOCK is 2, ACCELERATE 4 and OPEN_NOW
	/// 8; the countdown layout is ACCELERATE|OPEN_NOW = 12.
	/// </summary>
	[System.Flags]
	public enum EArenaBoxBtnType {
		OPEN_BOX = 0,
        UNLOCK = 1 << 1,
        ACCELERATE = 1 << 2,
        OPEN_NOW = 1 << 3,
	}

	/// <summary>
	/// The int is the gem cost for OPEN_NOW and 0 for the other types. Each button turns itself
	/// non-interactable before calling, so repeat presses are ignored. In this class only
	/// InitLayout sets the accelerate button's interactable state again.
	/// </summary>
	public Callback<EArenaBoxBtnType, int> onResult;

	[SerializeField] private RectTransform _rtfBg;
	[SerializeField] private RectTransform _rtfContentbg;
	[SerializeField] private RectTransform _rtfCDCountDown;
	[SerializeField] private Image _imgBox;
	[SerializeField] private List<Text> _txtTitleNameList;
	[SerializeField] private List<Text> _txtGoldNumList;
	[SerializeField] private List<Text> _txtCardNumList;
	[SerializeField] private Button _btnClose;
	[SerializeField] private Text _txtCDLeft;
	[SerializeField] private Text _txtOpenNowHint;

	[SerializeField] private Button _btnUnlock;
	[SerializeField] private Text _txtUnlockTimeLeft;

    [SerializeField] private Button _btnAccelerate;
    [SerializeField] private Text _txtAcceleTime;

    [SerializeField] private Button _btnOpenNow;
    [SerializeField] private Text _txtOpenNowGemCost;
    [SerializeField] private Image _imgGemIcon;

    [SerializeField] private Button _btnOpenBox;

    private ArenaBoxEarnBoxStatusInfo _boxInfo;
    private PVPBattleBoxTemplate _boxTemplate;

    private EArenaBoxBtnType curLayoutType;

    /// <summary>
    /// Seconds left on the countdown. Update subtracts frame time from it, and OnApplicationPause
    /// resyncs it from server time.
    /// </summary>
    private float remainTimeSec;
    private int gemCost;

    private string LOC_UNLOCK_IN;
    private string LOC_TIME_HOUR;
    private string LOC_TIME_MIN;
    private string LOC_TIME_SEC;

    private bool _isAdAvailable = false;
    private long _nextAdLeftTime = -1;
    /// <summary>
    /// Starts at 0, so the first counting frame refreshes the text at once; after that it refreshes
    /// once per second.
    /// </summary>
    private float updateRate;
    private int BATTLEBOX_TIMECOST_FACTOR = 10;
    /// <summary>
    /// Makes UpdateTime call OnCoolDownComplete only once.
    /// </summary>
    private bool isTriggerComplete;
    private bool isOpenning;

    public ArenaBoxEarnBoxStatusInfo boxInfo { get { return _boxInfo; } set { _boxInfo = value; } }
    /// <summary>
    /// The setter also switches the accelerate button's pointer listener on only when no ad is
    /// available. A press on the disabled button then shows the hint from OnClickWatchVideo.
    /// </summary>
    private bool isAdavilable {
        get { return _isAdAvailable;}
        set {
            _isAdAvailable = value;
            InputListener inputListener = InputListener.Get(_btnAccelerate.gameObject);
            inputListener.enabled = !_isAdAvailable;
        }
    }

    void Awake(){
        // The value is read by ref; if the config has no entry, it falls back to 10.
        if (!GameConfig.TryGetValue<int>("BATTLEBOX_TIMECOST_FACTOR", ref BATTLEBOX_TIMECOST_FACTOR)) {
            BATTLEBOX_TIMECOST_FACTOR = 10;
        }

        // The localized strings are cached once, before any layout uses them.
        LOC_UNLOCK_IN = LocalizationManager.Get("LOC_ARENABOX_UNLOCKTIME");
        LOC_TIME_HOUR = LocalizationManager.Get("LOC_TIME_HOUR");
        LOC_TIME_MIN = LocalizationManager.Get("LOC_TIME_MIN");
        LOC_TIME_SEC = LocalizationManager.Get("LOC_TIME_SEC");
    }

    // Use this for initialization
    void Start () {
		_btnClose.onClick.AddListener(OnClickClose);
		// Each handler does nothing while onResult is unset.
		_btnUnlock.onClick.AddListener(delegate {
			if (onResult != null) {
				_btnUnlock.interactable = false;
				onResult(EArenaBoxBtnType.UNLOCK, 0);
			}
		});
		_btnAccelerate.onClick.AddListener(delegate{
			if(onResult != null) {
				_btnAccelerate.interactable = false;
				onResult(EArenaBoxBtnType.ACCELERATE, 0);
			}
		});
		_btnOpenNow.onClick.AddListener(delegate{
			if(onResult != null) {
				_btnOpenNow.interactable = false;
				onResult(EArenaBoxBtnType.OPEN_NOW, gemCost);
			}
		});
		_btnOpenBox.onClick.AddListener(delegate{
			if(onResult != null) {
				_btnOpenBox.interactable = false;
				onResult(EArenaBoxBtnType.OPEN_BOX, 0);
			}
		});

        InputListener watchVideoInput = InputListener.Get(_btnAccelerate.gameObject);
        watchVideoInput.onPointerClick += OnClickWatchVideo;
	}

    /// <summary>
    /// Time drops every frame, but the text and cost refresh only when updateRate goes negative,
    /// which is about once per second.
    /// </summary>
    void Update() {
        if (isOpenning) {
            updateRate -= Time.deltaTime;
            remainTimeSec -= Time.deltaTime;
            if (updateRate < 0) {
                updateRate = 1;
                UpdateTime();
            }
        }
    }

    /// <summary>
    /// Gem cost is charged per started minute, e.g. 61 s gives CeilToInt(1.02) = 2 minutes. This
    /// applies only in layouts that include OPEN_NOW. Once the time runs out, the layout switches
    /// to OPEN_BOX a single time.
    /// </summary>
    void UpdateTime() {
        if (remainTimeSec > 0) {
            _txtCDLeft.text = LOC_UNLOCK_IN + TimeManager.instance.CDFormatStr((int)remainTimeSec);
            if ((curLayoutType & EArenaBoxBtnType.OPEN_NOW) != 0) {
                int costMinute = Mathf.CeilToInt(remainTimeSec / 60);
                gemCost = TournamentController.GetOpenNowGemCost(costMinute);
                _txtOpenNowGemCost.text = gemCost.ToString();
            }
        }
        else if (!isTriggerComplete) {
            OnCoolDownComplete();
            isTriggerComplete = true;
        }
    }

    /// <summary>
    /// Update does not run during a pause, so on resume the remaining time is recomputed from
    /// server time and truncated to whole seconds. Example: 90500 ms left gives 90 s. If nothing is
    /// left, the box completes at once.
    /// </summary>
    public void OnApplicationPause(bool pause) {
        if (!pause) {
            if ((curLayoutType & EArenaBoxBtnType.OPEN_NOW) != 0) {
                if (isOpenning) {
                    remainTimeSec = (int)((_boxInfo.nextPickTime - TimeManager.instance.serverStampMillisecondsBySystem) / 1000);
                    if (remainTimeSec <= 0) {
                        OnCoolDownComplete();
                    }
                }
            }
        }
    }

    protected override void OnEnable() {
		base.OnEnable();
	}

	protected override void OnDisable() {
		base.OnDisable();
        
    }

	protected override void OnEscape() {
		OnClickClose();
	}

	public void SetRemainTime(int sec) {
        remainTimeSec = sec;
    }

	/// <summary>
	/// Each branch compares e as a whole value. A value that matches no branch only changes
	/// curLayoutType. UNLOCK shows the full cooldown, with the template cd in minutes: cd 30 shows
	/// 1800 s.
	/// </summary>
	public void InitLayout(EArenaBoxBtnType e, bool isAccelerate = false) {
        isOpenning = false;
        curLayoutType = e;
        if (e == EArenaBoxBtnType.UNLOCK) {
			_txtOpenNowHint.gameObject.SetActive(false);
            _rtfContentbg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 280);
            _rtfBg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 864);

			_rtfCDCountDown.gameObject.SetActive(false);
			_btnOpenBox.gameObject.SetActive(false);
			_btnAccelerate.gameObject.SetActive(false);
			_btnOpenNow.gameObject.SetActive(false);
			_btnUnlock.gameObject.SetActive(true);
			_txtUnlockTimeLeft.text = TimeManager.instance.CDFormatStr((int)(_boxTemplate.cd * 60));
		}
		else if (e == EArenaBoxBtnType.OPEN_NOW) {
			_txtOpenNowHint.gameObject.SetActive(true);
            _rtfContentbg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 294);
            _rtfBg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 888);

            _btnOpenBox.gameObject.SetActive(false);
			_btnAccelerate.gameObject.SetActive(false);
			_btnOpenNow.gameObject.SetActive(true);
			_btnUnlock.gameObject.SetActive(false);

            // Here the cost uses the template cd truncated to whole minutes, not the live
            // remaining time.
            int minute = (int)_boxTemplate.cd;
            gemCost = TournamentController.GetOpenNowGemCost(minute);
            _txtOpenNowGemCost.text = gemCost.ToString();
			_txtOpenNowHint.text = LocalizationManager.Get("LOC_ARENABOX_ANOTHERBOX");
		}
		else if (e == (EArenaBoxBtnType.ACCELERATE | EArenaBoxBtnType.OPEN_NOW)) {
            // Counting is enabled, so Update now ticks this layout.
            isOpenning = true;
            _rtfBg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 942);
            _rtfContentbg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 354);
            _rtfCDCountDown.gameObject.SetActive(true);
			_txtOpenNowHint.gameObject.SetActive(false);

			// Animates the countdown from remaining + 3600 down to the remaining time over 1.5 s,
			// to show an hour being taken off. Example: 5400.7 s left tweens from 9000 down to
			// 5400. Update keeps subtracting during the tween, but the tween's OnUpdate overwrites
			// the value each frame. The buttons and the cost are set only when the tween
			// completes.
			if (isAccelerate) {
                int to = (int)remainTimeSec;
                remainTimeSec = to + 3600;
                Debugger.Log("to = " + to);
                LeanTween.value(gameObject, remainTimeSec, to, 1.5f).setOnUpdate((float currentTime) => {
                    remainTimeSec = (int)currentTime;
                    _txtCDLeft.text = LOC_UNLOCK_IN + TimeManager.instance.CDFormatStr((int)remainTimeSec);   
                }).setOnComplete(() => {
                    UpdateTime();   

                    _btnOpenBox.gameObject.SetActive(false);
                    _btnAccelerate.gameObject.SetActive(true);

                    bool isAvailable = IsBattleAdAvailable();
                    // The button's interactable state and its fallback pointer listener both
                    // follow ad availability.
                    _btnAccelerate.interactable = isAvailable;
                    isAdavilable = isAvailable;

                    _btnOpenNow.gameObject.SetActive(true);
                    _btnUnlock.gameObject.SetActive(false);

                    // Same per-started-minute rounding as in UpdateTime.
                    int costMin = Mathf.CeilToInt(remainTimeSec / 60);
                    gemCost = TournamentController.GetOpenNowGemCost(costMin);
                    _txtOpenNowGemCost.text = gemCost.ToString();
                    _txtAcceleTime.text = string.Format(LocalizationManager.Get(LOC_TIME_HOUR), 1);
                });
            }else {
                UpdateTime();
                _btnOpenBox.gameObject.SetActive(false);
                _btnAccelerate.gameObject.SetActive(true);

                bool isAvailable = IsBattleAdAvailable();
                _btnAccelerate.interactable = isAvailable;
                isAdavilable = isAvailable;

                _btnOpenNow.gameObject.SetActive(true);
                _btnUnlock.gameObject.SetActive(false);

                int costMin = Mathf.CeilToInt(remainTimeSec / 60);
                gemCost = TournamentController.GetOpenNowGemCost(costMin);
                _txtOpenNowGemCost.text = gemCost.ToString();
                _txtAcceleTime.text = string.Format(LocalizationManager.Get(LOC_TIME_HOUR), 1);
            }
		}
		else if (e == EArenaBoxBtnType.OPEN_BOX){
            // Only the open button is shown; the countdown and the hint are hidden.
            _rtfBg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 864);
            _rtfContentbg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 280);
            _rtfCDCountDown.gameObject.SetActive(false);
			_txtOpenNowHint.gameObject.SetActive(false);
			_btnAccelerate.gameObject.SetActive(false);
			_btnOpenNow.gameObject.SetActive(false);
			_btnUnlock.gameObject.SetActive(false);
			_btnOpenBox.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Returns true only when the speed-up video ad is ready and tutorial BATTLE_ELEVEN is
	/// completed. It also stores the ad's next available time. If the ad is not ready, the ad
	/// manager's denial reason is logged. If the ad is ready but the tutorial is unfinished, a
	/// logic reason is logged instead.
	/// </summary>
	public bool IsBattleAdAvailable() {
        AdvertisementCheckStatus adStatus = null;
        bool ret = AdvertisementManager.instance.IsAdReady("speedUpBattleBoxVideo", out adStatus);
        _nextAdLeftTime = adStatus.nextAvailableLeftTime;
        bool isTutorialElevenFinished = TutorialProgressRecorder.IsTutorialCompleted(TutorialID.BATTLE_ELEVEN);
        //analytics
        if (!ret) {
            //denied
            AnalyticsLogger.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId("speedUpBattleBoxVideo"), AnalyticsLogger.GetAdsDeniedReason(adStatus.deniedReason));
        }
        else {
            AnalyticsLogger.AdsDeniedLogicReason logicReason = AnalyticsLogger.AdsDeniedLogicReason.NA;
            if (!isTutorialElevenFinished) {
                logicReason = AnalyticsLogger.AdsDeniedLogicReason.TUTORIAL_ELEVEN_NOT_FINISHED;
            }

            if (logicReason != AnalyticsLogger.AdsDeniedLogicReason.NA) {
                AnalyticsLogger.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId("speedUpBattleBoxVideo"), AnalyticsLogger.AdsDeniedReason.NA, logicReason);
            }
        }
        Debugger.Log(string.Format("<color=green>IsAdReady = {0}, DeniedReason = {1}, isTutorialElevenFinished = {2}</color>", ret, adStatus.deniedReason.ToString(), isTutorialElevenFinished));
        return ret && isTutorialElevenFinished;
    }

	/// <summary>
	/// Uses the same chapter scan as the box-info dialog. Only the first gold and card rows are
	/// filled. If no chapter qualifies or the template is missing, the method returns and leaves
	/// the texts as they were.
	/// </summary>
	private void Init(string itemId) {
		int missionChapter = -1; //set to -1 first, in case of lacking.
		for (int j = 0; j < PVEDataManager.instance.chapterList.Count; j++) {
			List<BattleData> chapter = PVEDataManager.instance.chapterList[j];
			if (chapter == null || chapter.Count == 0){
				continue;
			}
			int missionId = chapter[0].missionId;
			PVEProgressInfo info = null;
			if (!UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(missionId, out info)) {
				continue;
			}
			if(info.locked) {
				break;
			}
			missionChapter = j + 1;
		}
		if (missionChapter <= 0) {
			return;
		}
		RewardBoxTemplateInfo templateInfo;
		if (!GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(itemId, out templateInfo)) {
			return;
		}
		if (templateInfo.minGold == templateInfo.maxGold) {
			_txtGoldNumList[0].text = string.Format("{0}", string.Format("{0:n0}", templateInfo.minGold));
		} else {
			_txtGoldNumList[0].text = string.Format("{0}-{1}", string.Format("{0:n0}", templateInfo.minGold), string.Format("{0:n0}", templateInfo.maxGold));
		}
		if (templateInfo.dropItemNum == 0) {
			_txtCardNumList[0].gameObject.SetActive(false);
		} else {
			_txtCardNumList[0].text = templateInfo.dropItemNum.ToString();
		}		
	}

	/// <summary>
	/// Stores the status and loads the box template, which later layouts read. The reward id is
	/// resolved from the template's box id and the arena. If the reward's icon is not found, the
	/// common big box sprite is used.
	/// </summary>
	public void Refresh(ArenaBoxEarnBoxStatusInfo statusInfo) {
		_boxInfo = statusInfo;
        _boxTemplate = PVPDataManager.instance.GetArenaBattleBoxTemplate(statusInfo.boxIndex);

        Sprite sprite = null;
        string boxID = ShopDataManager.instance.GetBoxID(_boxTemplate.boxID, statusInfo.arenID);
        Init(boxID);
        string icon = GamePlayDataManager.instance.rewardBoxInfos[boxID].icon;
        if (!RewardItemUtil.instance.CommonRewardIcon.TryGet(icon, out sprite)) {
            Debug.LogWarning("not find icon:" + icon);
            sprite = RewardItemUtil.instance.CommonRewardIcon["common_big_Box"];
        }
        _imgBox.sprite = sprite;
        _txtTitleNameList[0].text = LocalizationManager.Get(_boxTemplate.name);        
    }

    private void OnClickClose() {
        // Sets the top screen to ARENA before closing through UIManager, so the screen tracking
        // shows the arena again.
        UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA;
        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_BATTLE_BOX_INFO, AnalyticsLogger.EScreenType.ARENA, AnalyticsLogger.ENavActionType.NA);

        AudioManager.Instance.PlaySFX("SFX_Back");
		UIManager.instance.Close(this);
    }

    private void OnCoolDownComplete() {
        // Reached from UpdateTime and OnApplicationPause. It stops the countdown and shows the
        // open-box layout.
        isOpenning = false;
        InitLayout(EArenaBoxBtnType.OPEN_BOX, false);
    }

    private void OnClickWatchVideo(object sender, PointerEventData data) {
        // The hint is shown for 1 unit of show_time when the accelerate button is pressed with no
        // ad available.
        GlobalUIHint.instance.ShowTextHint(LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"), show_time:1);
    }
}
