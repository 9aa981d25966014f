using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The gold rush event screen (form "UISceneEventGoldRush"): the current round's tasks, its box, the time left.
public class UISceneEventGoldRush : UIBase
{
    public UILayoutArenaLoading uiLayoutGoldRushLoading;

    [SerializeField]
    private GameObject _taskCellPrefab;
    [SerializeField]
    private RectTransform _rtfTasks;
    [SerializeField]
    private Text _txtRound;
    [SerializeField]
    private Text _txtRemainTime;
    [SerializeField]
    private Button _btnBox;
    [SerializeField]
    private GameObject _goFinished;
    [SerializeField]
    private Button _btnBack;

    private List<UIControlGoldRushTaskCell> _taskCells = new List<UIControlGoldRushTaskCell>();
    private GoldRushEventRoundStatusInfo _roundStatus;
    private long _endStamp;

    void Awake()
    {
        _btnBox.onClick.AddListener(OnClickBox);
        _btnBack.onClick.AddListener(OnClickBack);
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        MonoSingleton<UIManager>.instance.Open("UIFixedPlayerInfo");
        _btnBox.interactable = false;
        uiLayoutGoldRushLoading.isFinish = false;
        StartCoroutine(WaitLoading());
    }

    protected override void OnEscape()
    {
        OnClickBack();
    }

    // The loading layout shows the transition when it is done; the screen is then shown.
    private IEnumerator WaitLoading()
    {
        while (!uiLayoutGoldRushLoading.isFinish)
        {
            yield return null;
        }
        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    void Update()
    {
        _txtRemainTime.text = TimeManager.instance.CDFormatStr((int)System.Math.Min(int.MaxValue, _endStamp - TimeManager.instance.serverStampSeconds));
    }

    public void SetEventIsFinish(bool isFinish)
    {
        _goFinished.SetActive(isFinish);
    }

    public void InitGoldRush(GoldRushEventRoundTemplateInfo roundInfo, GoldRushEventRoundStatusInfo roundStatus, int roundCount)
    {
        _roundStatus = roundStatus;
        _txtRound.text = string.Format(LocalizationManager.Get("LOC_GOLDRUSH_ROUND"), roundInfo.round, roundCount);
        while (_taskCells.Count < roundInfo.tasks.Count)
        {
            GameObject cell = Instantiate(_taskCellPrefab);
            cell.transform.SetParent(_rtfTasks, false);
            _taskCells.Add(cell.GetComponent<UIControlGoldRushTaskCell>());
        }
        for (int i = 0; i < _taskCells.Count; i++)
        {
            _taskCells[i].gameObject.SetActive(i < roundInfo.tasks.Count);
            if (i < roundInfo.tasks.Count)
            {
                _taskCells[i].taskInfo = roundInfo.tasks[i];
                _taskCells[i].taskStatus = i < roundStatus.tasks.Count ? roundStatus.tasks[i] : null;
            }
        }
        _btnBox.interactable = roundStatus.finished && !roundStatus.gotReward;
    }

    public void InitRemainTime(long remainSeconds)
    {
        _endStamp = TimeManager.instance.serverStampSeconds + remainSeconds;
    }

    private void OnClickBox()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        _btnBox.interactable = false;
        MonoSingleton<GoldRushEventController>.instance.StartGetRoundReward(MonoSingleton<GoldRushEventController>.instance.GREventInfo.id, _roundStatus.round);
    }

    private void OnClickBack()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.Close(this);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.EVENT;
    }
}
