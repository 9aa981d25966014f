/*
 * Builds and refreshes the daily missions dialog. Init makes one cell per mission, fills the
 * reward slots with their progress thresholds, sets the progress bar and starts the reset
 * countdown, which Update then refreshes once a second. The missionStatus setter later reuses
 * those cells and that reward list, so it needs Init to have run first. Clicking a reward icon
 * asks the mission controller for that reward only when its threshold is met and it is the next
 * one in order. Over destroys the cells.
 */
using UnityEngine;
using Dobble;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;

public class UIDialogDailyMissions : UIBase
{
    public const string UI_MISSION_CELL = "UIControlMissionCell";

    /// <summary>
    /// Values from 0 up to 0.05 are shown as 0.05 so a sliver stays visible. This includes
    /// negatives; for example 1 of 40 missions gives 0.025 and is shown as 0.05. Exactly 0 hides
    /// the fill, and anything above 1 is shown full.
    /// </summary>
    public float progress
    {
        set
        {
            _sliProgressBar.value = value;
            if (value == 0)
                _sliProgressBar.fillRect.gameObject.SetActive(false);
            else if (value <= 0.05f)
            {
                _sliProgressBar.fillRect.gameObject.SetActive(true);
                _sliProgressBar.value = 0.05f;
            }
            else if (value > 1f)
            {
                _sliProgressBar.fillRect.gameObject.SetActive(true);
                _sliProgressBar.value = 1f;
            }
            else
            {
                _sliProgressBar.fillRect.gameObject.SetActive(true);
                _sliProgressBar.value = value;
            }
        }
    }

    /// <summary>
    /// Item1 is the progress needed for the reward and is shown as text; Item2 is the reward item.
    /// Entries past the last reward slot are ignored, and null leaves the slots unchanged.
    /// </summary>
    public List<Tuple<int, ItemInfo>> missionProgressRewardInfo
    {
        set
        {
            _missionProgressRewardInfo = value;
            if (_missionProgressRewardInfo != null)
                for (int i = 0; i < _missionProgressRewardInfo.Count; i++)
                {
                    if (i < _uiMissionRewardItems.Count)
                    {
                        _uiMissionRewardItems[i].txtMissProgress.text = _missionProgressRewardInfo[i].Item1.ToString();

                        _uiMissionRewardItems[i].imgIcon.sprite = MonoSingleton<DailyMissonController>.instance.GetIcon(_missionProgressRewardInfo[i].Item2);
                        // Box icons are drawn at 179, except the one box id drawn at 144; any
                        // other item type is drawn at 110.
                        if (_missionProgressRewardInfo[i].Item2.type == ItemType.Box)
                        {
                            if (_missionProgressRewardInfo[i].Item2.id == "Bx_Arena_Gold")
                                _uiMissionRewardItems[i].imgIcon.rectTransform.sizeDelta = new Vector2(144, 144);
                            else
                                _uiMissionRewardItems[i].imgIcon.rectTransform.sizeDelta = new Vector2(179, 179);
                        }
                        else
                        {
                            _uiMissionRewardItems[i].imgIcon.rectTransform.sizeDelta = new Vector2(110, 110);
                        }


                        _uiMissionRewardItems[i].txtAmount.text = _missionProgressRewardInfo[i].Item2.count.ToString();
                    }
                }
        }
    }

    public DailyMissionsStatus missionStatus
    {
        set
        {
            _missionStatus = value;
            // The mission count sets the fill, for example progress 3 with 5 missions gives 0.6.
            var progressReward = DailyMissionConfig.GetMissionRewardList (_missionStatus.arenaID);
            progress = (float)_missionStatus.progress / (float)_missionStatus.missions.Count;
            // Each existing cell looks up its own missionID in the new status, so cells keep their
            // order and no cells are added or removed here.
            for (int i = 0; i < uiMissionCells.Count; i++)
            {
                string missionID = uiMissionCells[i].missionStatus.missionID;
                uiMissionCells[i].missionStatus = _missionStatus.missions[missionID];
            }
            for (int i = 0; i < _uiMissionRewardItems.Count; i++)
            {
                // rewardRecord counts the rewards already claimed. With rewardRecord 1, slot 0 is
                // drawn as claimed, with a check mark, green threshold text, a gray icon and
                // bubbles, and no pulsing.
                if (_missionStatus.rewardRecord > i)
                {
                    _uiMissionRewardItems[i].imgCheckMark.gameObject.SetActive(true);
                    _uiMissionRewardItems[i].txtMissProgress.color = new Color32(141, 253, 29, 255);
                    _uiMissionRewardItems[i].imgIcon.color = Color.gray;
                    for(int j = 0; j < _uiMissionRewardItems[i].imgBubbles.Count; j++)
                    {
                        _uiMissionRewardItems[i].imgBubbles[j].color = Color.gray;
                    }
                    _uiMissionRewardItems[i].imgIcon.GetComponent<AutoScalePingPong>().isPingPong = false;
                    _uiMissionRewardItems[i].imgIcon.material = null;
                }
                else
                {
                    _uiMissionRewardItems[i].imgCheckMark.gameObject.SetActive(false);
                    _uiMissionRewardItems[i].txtMissProgress.color = Color.white;
                    _uiMissionRewardItems[i].imgIcon.color = Color.white;
                    for (int j = 0; j < _uiMissionRewardItems[i].imgBubbles.Count; j++)
                    {
                        _uiMissionRewardItems[i].imgBubbles[j].color = Color.white;
                    }
                    // An unclaimed slot whose threshold is reached turns on pulsing for the slot
                    // at index rewardRecord. One not yet reached gets the gray material and no
                    // pulse.
                    if (_missionStatus.progress >= _missionProgressRewardInfo[i].Item1)
                    {
                        _uiMissionRewardItems[_missionStatus.rewardRecord].imgIcon.GetComponent<AutoScalePingPong>().isPingPong = true;
                        _uiMissionRewardItems[i].imgIcon.material = null;
                    }
                    else
                    {
                        _uiMissionRewardItems[i].imgIcon.GetComponent<AutoScalePingPong>().isPingPong = false;
                        _uiMissionRewardItems[i].imgIcon.material = _mtGray;
                    }
                }
            }
        }
    }
    public GameObject flyingItem;

    [SerializeField]
    private Image _imgMissionDobble;
    [SerializeField]
    private Image _imgTopBg;
    [SerializeField]
    private Image _imgTopGradientBg;
    [SerializeField]
    private Image _imgBarBg;
    [SerializeField]
    private Slider _sliProgressBar;
    [SerializeField]
    private List<UIMissionRewardItem> _uiMissionRewardItems;
    [SerializeField]
    private Text _txtResetTimeRemain;
    [SerializeField]
    private RectTransform _rtfContentRoot;
    [SerializeField]
    private Button _btnClose;
    
    [SerializeField]
    private Material _mtGray;

    private List<Tuple<int, ItemInfo>> _missionProgressRewardInfo;
    private DailyMissionsStatus _missionStatus;

    /// <summary>
    /// Localized prefix for the countdown text, loaded in Init.
    /// </summary>
    string LOC_RESET_IN = string.Empty;
    /// <summary>
    /// Keeps Update from writing the countdown before Init has loaded the prefix.
    /// </summary>
    bool isInitialized = false;

    /// <summary>
    /// Cells made by Init and destroyed by Over.
    /// </summary>
    private List<UIControlMissionCell> uiMissionCells = new List<UIControlMissionCell>();

    public void Init(DailyMissionsStatus missionStatus)
    {
        foreach (var kvp in missionStatus.missions)
        {
            // The cell prefab is loaded from Resources by name on each pass of the loop.
            GameObject go = Resources.Load<GameObject>(UI_MISSION_CELL);
            UIControlMissionCell missionCell = GameObject.Instantiate(go).GetComponent<UIControlMissionCell>();
            // Passing false keeps the prefab's local layout instead of its world position. Each
            // cell is added last, so cells appear in the order the missions are enumerated.
            missionCell.GetComponent<RectTransform>().SetParent(_rtfContentRoot, false);
            missionCell.GetComponent<RectTransform>().SetAsLastSibling();
            missionCell.transform.localPosition = Vector3.zero;
            missionCell.missionStatus = kvp.Value;
            uiMissionCells.Add(missionCell);
        }
        // Assigning through the property also fills the reward slots' text, icons and amounts.
        missionProgressRewardInfo = DailyMissionConfig.GetMissionRewardList (missionStatus.arenaID);
        progress = (float)missionStatus.progress / (float)missionStatus.missions.Count;

        LOC_RESET_IN = LocalizationManager.Get("LOC_DM_RESET_IN");
        // The countdown is written at once so the text isn't blank until the first Update tick.
        _txtResetTimeRemain.text = LOC_RESET_IN + TimeManager.instance.CDFormatStr(MonoSingleton<DailyMissonController>.instance.GetRemainTime());
        isInitialized = true;
    }
    

    /// <summary>
    /// Only the cells are removed; isInitialized and the reward data stay set.
    /// </summary>
    public void Over()
    {
        for (int i = 0; i < uiMissionCells.Count; i++)
        {
            Destroy(uiMissionCells[i].gameObject);
        }
        uiMissionCells.Clear();
    }

    private void Start()
    {
        _btnClose.onClick.AddListener(OnClickClose);

        _imgMissionDobble.sprite = MonoSingleton<RewardItemUtil>.instance.dailyMissionIcon["dailymissions_dobble"];
        _imgTopBg.sprite = MonoSingleton<RewardItemUtil>.instance.dailyMissionIcon["dailymissions_frame"];
        _imgTopGradientBg.sprite = MonoSingleton<RewardItemUtil>.instance.dailyMissionIcon["dailymissions_frame"];
        _imgBarBg.sprite = MonoSingleton<RewardItemUtil>.instance.dailyMissionIcon["dailymissions_bg"];

        // Each handler is given a fixed constant rather than the loop variable, so every icon
        // reports its own index. Only the first three slots get a click handler.
        for (int i = 0; i < _uiMissionRewardItems.Count; i++)
        {
            if (i == 0)
            {
                InputListener.Get(_uiMissionRewardItems[i].imgIcon.gameObject).onPointerClick += (o,data) => OnClickGlobalReward(0);
            }
            else if (i == 1)
            {
                InputListener.Get(_uiMissionRewardItems[i].imgIcon.gameObject).onPointerClick += (o,data) => OnClickGlobalReward(1);
            }
            else if (i == 2)
            {
                InputListener.Get(_uiMissionRewardItems[i].imgIcon.gameObject).onPointerClick += (o,data) => OnClickGlobalReward(2);
            }
        }

    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnEscape()
    {
        OnClickClose();
    }

    /// <summary>
    /// Counts down in seconds; starting at 0 makes the first Update after Init refresh the text at
    /// once, then again every second.
    /// </summary>
    float updateRate = 0;
    void Update()
    {
        if(!isInitialized) return;
        updateRate -= Time.deltaTime;
        if(updateRate < 0)
        {
            _txtResetTimeRemain.text = LOC_RESET_IN + TimeManager.instance.CDFormatStr(MonoSingleton<DailyMissonController>.instance.GetRemainTime());
            updateRate = 1;
        }
    }

    /// <summary>
    /// The close is logged with the arena as the destination screen when the tournament scene is
    /// open, otherwise with the main menu. The hint update event is then sent.
    /// </summary>
    void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.Close(this, null);
        if (MonoSingleton<UIManager>.instance.IsOpen("UISceneTournament"))
            MonoSingleton<AnalyticsLogger>.instance.LogScreen (
                AnalyticsLogger.EScreenType.DAILY_QUEST,
                AnalyticsLogger.EScreenType.ARENA,
                AnalyticsLogger.ENavActionType.CLICK_CLOSE,
                AnalyticsLogger.EScreenContextType.NA,
                AnalyticsLogger.EScreenSubScreen.NA);
        else
            MonoSingleton<AnalyticsLogger>.instance.LogScreen (
                AnalyticsLogger.EScreenType.DAILY_QUEST,
                AnalyticsLogger.EScreenType.MAIN_MENU,
                AnalyticsLogger.ENavActionType.CLICK_CLOSE,
                AnalyticsLogger.EScreenContextType.NA,
                AnalyticsLogger.EScreenSubScreen.NA);

        EventDispatcher.Instance.DispatchEvent("MainMenuHintUpdate");
    }


    void OnClickGlobalReward(int id)
    {
        Debug.Log("[DailyMission] Click progress reward:" + id);
        // Rewards are claimed in order. For example, with rewardRecord 1, a threshold of 6 and
        // progress 7, clicking slot 1 claims it, while slot 2 is ignored.
        if (_missionStatus.progress >= _missionProgressRewardInfo[id].Item1 && _missionStatus.rewardRecord == id)
        {
            MonoSingleton<DailyMissonController>.instance.GetProgressReward(id);
        }
    }

    public Vector3 GetRewardPosition(int index)
    {
        // World-space position of the reward icon; index must be within the reward slots.
        Vector3 pos = _uiMissionRewardItems[index].imgIcon.transform.position;
        return pos;
    }

    /// <summary>
    /// Serializable so the list of reward slots can be filled in the Inspector.
    /// </summary>
    [Serializable]
    public class UIMissionRewardItem
    {
        public List<Image> imgBubbles;
        public Image imgCheckMark;
        public GameObject goItem;
        public Image imgIcon;
        public RectTransform rftIcon;
        public Text txtMissProgress;
        public Text txtAmount;
    }
}
