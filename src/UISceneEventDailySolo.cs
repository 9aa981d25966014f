using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

// The daily solo event screen (form "UISceneEventDailySolo"): the time slot's battle, its reward ranks with the
// scores to beat, the player's place, the last battle's result; an ended slot's reward opens its dialog.
public class UISceneEventDailySolo : UIBase
{
    public static bool isFromMainMenu;

    [SerializeField]
    private Text _txtEventName;
    [SerializeField]
    private Text _txtDescription;
    [SerializeField]
    private Text _txtDay;
    [SerializeField]
    private Text _txtRank;
    [SerializeField]
    private Text _txtBestScore;
    [SerializeField]
    private GameObject _rewardItemPrefab;
    [SerializeField]
    private RectTransform _rtfRewards;
    [SerializeField]
    private GameObject _goResult;
    [SerializeField]
    private Text _txtScore;
    [SerializeField]
    private Text _txtResult;
    [SerializeField]
    private Button _btnPlay;
    [SerializeField]
    private Button _btnBack;

    private List<UIControlDailySoloRewardItem> _rewardItems = new List<UIControlDailySoloRewardItem>();
    private DailySoloTemplateInfo _soloInfo;

    void Awake()
    {
        _btnPlay.onClick.AddListener(OnClickPlay);
        _btnBack.onClick.AddListener(OnClickBack);
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        MonoSingleton<UIManager>.instance.Open("UIFixedPlayerInfo");
        _goResult.SetActive(false);
        EventDataManager.instance.TryGetDailySoloMission(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out _soloInfo);
        _btnPlay.interactable = _soloInfo != null;
        if (_soloInfo != null)
        {
            _txtEventName.text = LocalizationManager.Get(_soloInfo.displayName);
            _txtDescription.text = LocalizationManager.Get(_soloInfo.description);
            _txtDay.text = LocalizationManager.Get(_soloInfo.dayTitle);
        }
        StartCoroutine(RefreshProc());
    }

    protected override void OnEscape()
    {
        OnClickBack();
    }

    private IEnumerator RefreshProc()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        yield return StartCoroutine(MonoSingleton<DailySoloEventController>.instance.StartRefreshInfo());
        MonoSingleton<LoadingManager>.instance.HideLoading();
        RefreshRanks();
        ShowReward();
    }

    // Each reward rank with its score to beat; the player's mark on the range they stand in.
    private void RefreshRanks()
    {
        UserEventRankInfo mine = MonoSingleton<DailySoloEventController>.instance.userRankInfo;
        _txtRank.text = mine != null ? mine.rank.ToString() : "-";
        _txtBestScore.text = string.Format("{0:n0} " + LocalizationManager.Get("LOC_PTS"), mine != null ? mine.score : 0);
        DailySoloRewardTemplateInfo rewardInfo;
        if (!EventDataManager.instance.TryGetDailySoloRewardInfo(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out rewardInfo))
        {
            return;
        }
        int preRank = 0;
        for (int i = 0; i < rewardInfo.ranks.Count; i++)
        {
            if (_rewardItems.Count <= i)
            {
                GameObject go = Instantiate(_rewardItemPrefab);
                go.transform.SetParent(_rtfRewards, false);
                _rewardItems.Add(go.GetComponent<UIControlDailySoloRewardItem>());
            }
            _rewardItems[i].Init(rewardInfo.ranks[i]);
            _rewardItems[i].InitUserSit(mine != null && mine.rank > preRank && mine.rank <= rewardInfo.ranks[i]);
            preRank = rewardInfo.ranks[i];
        }
    }

    // An ended slot's reward mail not collected yet: its dialog, by the rank and slot the mail names.
    private void ShowReward()
    {
        foreach (MailInfo mail in UserProfile.current.gameInfo.mailInfos.Values)
        {
            if (mail.type != 8 || mail.picked)
            {
                continue;
            }
            JsonData content = JsonMapper.ToObject(mail.content);
            int rank = int.Parse((string)content["RankIndex"]);
            int slot = int.Parse((string)content["SoloID"]);
            DailySoloTemplateInfo soloInfo;
            List<ItemInfo> rewards;
            if (!EventDataManager.instance.TryGetDailySoloMission(slot, out soloInfo) || !EventDataManager.instance.TryGetDailSoloRewardItems(slot, rank, out rewards))
            {
                continue;
            }
            UIDialogDailySoloReward dialog = (UIDialogDailySoloReward)MonoSingleton<UIManager>.instance.Open("UIDialogDailySoloReward");
            bool isBox;
            dialog.Init(rank, soloInfo.displayName, rewards, out isBox);
            dialog.InitMailInfo(mail);
            return;
        }
    }

    // Back from a daily solo battle: the screen again, with the battle's score and result, and the new ranks.
    public void ShowResult(GameDailySoloResult result)
    {
        MonoSingleton<GameManager>.instance.battleSession.SetActive(false);
        Show();
        MonoSingleton<UIManager>.instance.Open("UIFixedPlayerInfo");
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.EVENT_DAILYSOLO;
        _goResult.SetActive(true);
        _txtScore.text = string.Format("{0:n0} " + LocalizationManager.Get("LOC_PTS"), result.gameScoreResult.totalScore);
        _txtResult.text = string.Format(LocalizationManager.Get(result.ResultDialogue), result.GetScoreToBeat, result.GetBestScore);
        RefreshRanks();
    }

    // The slot's battle, started as a level's is: the player's dobble and powers, then the mode its limits name.
    private void OnClickPlay()
    {
        BattleData battleData;
        if (!EventDataManager.instance.TryGetBattleData(_soloInfo.battleId, out battleData))
        {
            return;
        }
        AudioManager.Instance.PlaySFX("SFX_Button");
        _goResult.SetActive(false);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.BATTLE_SCENE;
        BattleManager.Instance.battleData = battleData;
        MonoSingleton<DobbleInBattle>.instance.InitDobbleInBattle();
        MonoSingleton<DobbleInBattle>.instance.SetDobbleInBattleWithChoice();
        MonoSingleton<DobbleInBattle>.instance.SetBossInBattle(battleData);
        MonoSingleton<GameManager>.instance.battleSession.SetActive(true);
        BattleManager.Instance.StartGame(battleData.limitationTime > 0 ? EGameMode.TIME_CHALLENGE : EGameMode.STEP_BY_STEP, EBattleType.EVENT_DAILY_SOLO);
        Hide();
    }

    private void OnClickBack()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.Close(this);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
    }
}
