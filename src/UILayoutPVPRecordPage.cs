/*
 * Shows the PVP duel record page: one list of battle cells for attack records and one for defense
 * records, plus a shared footer that starts a revenge battle or returns to the main PVP page. Both
 * refresh methods reuse existing cells, creating or destroying only the difference, and rebind
 * each cell to its record. Selecting a cell stores its attacker as the rival and loads its battle
 * into the footer, and OK then starts a revenge battle against that attacker. With no defense
 * records a placeholder character model and empty-state panel replace the rope graphic, and a
 * DisplayDobbleInFooter event can toggle them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILayoutPVPRecordPage : UIBase
{
    private UIControlTournamentBattleCell curSelectBattleCell;
    private UIControlTournamentBattleCell PreSelectBattleCell;
    private const string UI_CONTROL_TOURNAMENT_BATTLE_CELL = "UIControlTournamentBattleCell";
    [SerializeField]
    private RectTransform _rtfAttackerContent;
    [SerializeField]
    private RectTransform _rtfDefenseContent;
    [SerializeField]
    private GameObject _goRope;
    [SerializeField]
    private GameObject _goDefaultNoDuelRecord;
    public UIControlFooter _uiFooter;
    /// <summary>
    /// Static flag, reset to false on every enable.
    /// </summary>
    public static bool isItemExpanded = false;

    private List<UIControlTournamentBattleCell> _uiAttackerBattleList = new List<UIControlTournamentBattleCell>();
    private List<UIControlTournamentBattleCell> _uiDefenseBattleList = new List<UIControlTournamentBattleCell>();
    
    GameObject _dobbleGO;
    /// <summary>
    /// Whether the last RefreshDefenseList call got at least one record; gates the empty-state
    /// visuals.
    /// </summary>
    bool _hasRecord;

    public Callback OnPreFight;
    public bool isTriggerPrePrompt = false;
    /// <summary>
    /// Attacker user id of the clicked cell; empty until a cell is clicked, and OnClickOK starts a
    /// battle only once it is set.
    /// </summary>
    string _rivalID = string.Empty;

    private void Awake()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        EventDispatcher.Instance.RegistEventListener("DisplayDobbleInFooter", DisplayDobbleInFooter);
        MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutPVPMainPage.ShowDefenseHint(false);
        UIHintController.instance.SetHint(UIHintController.EArenaHint.Defense, false);
        MonoSingleton<TournamentController>.instance.uiSceneTournament.SetFooter(_uiFooter.gameObject);
        isItemExpanded = false;
        _uiFooter.gameObject.SetActive(true);
        _uiFooter.FightBtnRefresh(false);
        // Handlers added here are removed in OnDisable with new delegates for the same methods,
        // which match by target and method, so repeated enable and disable cycles do not stack
        // subscriptions.
        _uiFooter.OnClickReturn += new Callback(OnClickReturn);
        _uiFooter.OnClickOK += new Callback(OnClickOK);
        _uiFooter.Init(MonoSingleton<TournamentController>.instance.curBattleData);

        // Now Attacker and Defenser are in the same list, should show attack or not before defend
        UIControlTournamentBattleCell defenseBattle = _uiDefenseBattleList.Find(s => s.pvpBattleResultInfo.gameInfo.challengeType == ChallengeType.NomarlBattle);
        // The first defense cell whose challenge type is NomarlBattle moves to sibling index 1 in
        // its parent and the defense tutorial is triggered; with no such cell nothing changes.
        if (_uiDefenseBattleList.Count > 0 && defenseBattle != null)
        {
            defenseBattle.transform.SetSiblingIndex(1);
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(EnterPVPDefenseTutorialTrigger));
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventDispatcher.Instance.RemoveEventListener("DisplayDobbleInFooter", DisplayDobbleInFooter);
        _uiFooter.OnClickReturn -= new Callback(OnClickReturn);
        _uiFooter.OnClickOK -= new Callback(OnClickOK);
        _uiFooter.OnDeleClickOk = null;
    }

    protected override void OnEscape()
    {
        // Escape acts as the return button unless the footer is locked.
        if (!_uiFooter.isLocked)
        {
            OnClickReturn();
        }
    }

    private void DisplayDobbleInFooter(EventBase eb)
    {
        // An event value of 0 means off; any other integer means on.
        bool isToggleOn = ((int)eb.eventValue == 0) ? false : true;
        if (_dobbleGO != null)
        {
            if (isToggleOn)
            {
                // Turning on reshows the empty-state panel only when no record exists, the top
                // screen is the arena or the buy-energy dialog, and the profile level equals
                // levelRewardRecord; turning off always hides it. Neither happens until HasRecord
                // has created the placeholder model.
                if (MonoSingleton<UIManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.ARENA ||
                    MonoSingleton<UIManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY)
                {
                    if (UserProfile.current.gameInfo.level == UserProfile.current.gameInfo.levelRewardRecord)
                    {
                        _goDefaultNoDuelRecord.SetActive(!_hasRecord && true);
                    }
                }
            }
            else
            {
                _goDefaultNoDuelRecord.SetActive(false);
            }
        }
         
    }

    public void RefreshAttackerList(List<AiPVPBattleResultInfo> infoList)
    { 
        // A null list counts as empty, so every cell is destroyed.
        int curCount = infoList == null ? 0 : infoList.Count;
        //Remove extra cell
        if (_uiAttackerBattleList.Count > curCount)
        {
            // Trailing cells are destroyed and then dropped from the pool in one range; with 5
            // cells and 3 records, indices 3 and 4 are destroyed and RemoveRange(3, 2) runs.
            for (int i = curCount; i < _uiAttackerBattleList.Count; ++i)
            {
                GameObject.Destroy(_uiAttackerBattleList[i].gameObject);
            }
            _uiAttackerBattleList.RemoveRange(curCount, _uiAttackerBattleList.Count - curCount);
        }
        else if (_uiAttackerBattleList.Count < curCount)
        {
            for (int i = _uiAttackerBattleList.Count; i < curCount; ++i)
            {
                _uiAttackerBattleList.Add(CreateBattleCell(_rtfAttackerContent));
            }
        }

        //Update Cell Content
        for (int i = 0; i < curCount; ++i)
        {
            // Every reused or new cell is rebound and its selected state cleared, so a cell's
            // highlight does not survive a refresh.
            _uiAttackerBattleList[i].pvpBattleResultInfo = infoList[i];
            _uiAttackerBattleList[i].onClick = new Callback<UIControlTournamentBattleCell>(OnClickRecordCell);
            _uiAttackerBattleList[i].isSelect = false;
        }

    }

    public void RefreshDefenseList(List<AiPVPBattleResultInfo> infoList)
    {
        // Now Attacker and Defenser are in the same list, Duel for display
        HasRecord(!(infoList == null || infoList.Count == 0));


        int curCount = infoList == null ? 0 : infoList.Count;
        //(Delete)Remove extra cell
        if (_uiDefenseBattleList.Count > curCount)
        {
            for (int i = curCount; i < _uiDefenseBattleList.Count; ++i)
            {
                GameObject.Destroy(_uiDefenseBattleList[i].gameObject);
            }
            _uiDefenseBattleList.RemoveRange(curCount, _uiDefenseBattleList.Count - curCount);
        }
        else if (_uiDefenseBattleList.Count < curCount)
        {
            for (int i = _uiDefenseBattleList.Count; i < curCount; ++i)
            {
                _uiDefenseBattleList.Add(CreateBattleCell(_rtfDefenseContent));
            }
        }

        //(Modify)Update Cell Content
        List<string> ids = new List<string>();
        for (int i = 0; i < curCount; ++i)
        {
            ids.Add(infoList[i].attackerInfo.userId);
            _uiDefenseBattleList[i].pvpBattleResultInfo = infoList[i];
            _uiDefenseBattleList[i].onClick = new Callback<UIControlTournamentBattleCell>(OnClickRecordCell);
            _uiDefenseBattleList[i].isSelect = false;
            // Each defense cell's fight button routes to OnClickOK and is enabled only for
            // NomarlBattle records.
            _uiDefenseBattleList[i].onClickFight = new Callback(OnClickOK);

            _uiDefenseBattleList[i].SetFightBtnEnable(infoList[i].gameInfo.challengeType == ChallengeType.NomarlBattle);
        }

        // Attacker ids go out in one batched request; when the answer arrives, each info updates
        // the first cell whose attacker id matches, so an attacker in several records updates only
        // the first such cell, with level derived from the returned experience.
        MonoSingleton<UserPortraitManager>.instance.GetSimlifiedPlayerInfoByGroup(
            (List<SimplifiedPlayerInfo> infos) =>
            {
                foreach (var info in infos)
                {
                    // HideLoading runs once per returned info, and not at all for an empty result.
                    MonoSingleton<LoadingManager>.instance.HideLoading();

                    int index = _uiDefenseBattleList.FindIndex(s => s.pvpBattleResultInfo.attackerInfo.userId == info.id);
                    if (index != -1)
                    {
                        _uiDefenseBattleList[index].duelPoint = info.duelPoint;
                        _uiDefenseBattleList[index].level = GamePlayDataManager.instance.GetLevelByExp(info.exp);
                    }
                }
            }, ids);
    }

    private void HasRecord(bool has)
    {
        _hasRecord = has;
        // With no records the placeholder is shown if it exists, otherwise created once from the
        // "Dobble_1_ArtAsset" asset; if the asset is not found it stays null.
        if (!has)
        {
            if (_dobbleGO != null)
            {
                _dobbleGO.SetActive(!has);
            }
            else
            {
                UnityEngine.Object prefab = MonoSingleton<ResourceManager>.instance.GetAsset<UnityEngine.Object>("Dobble_1_ArtAsset");
                if (prefab != null)
                {
                    _dobbleGO = Instantiate(prefab) as GameObject;
                    _dobbleGO.transform.SetParent(_goDefaultNoDuelRecord.transform);
                    _dobbleGO.transform.localPosition = new Vector3(-25f, -578f, 0f);
                    // Scale is 210 on x and y, while z keeps only the sign of the prefab's z
                    // scale.
                    _dobbleGO.transform.localScale = new Vector3(210f, 210f, Mathf.Sign(_dobbleGO.transform.localScale.z));
                    _dobbleGO.GetComponentInChildren<Puppet2D_GlobalControl>().flip = false;
                }
            }
        }
        else
        {
            if (_dobbleGO != null)
            {
                _dobbleGO.SetActive(false);
            }
        }

        // Empty-state panel and rope are always opposite; the rope shows only when records exist.
        _goDefaultNoDuelRecord.SetActive(!has);

        _goRope.SetActive(has);
    }

    public void SetEmptyInfoVisible(bool isShow)
    {
        if (_dobbleGO != null)
        {
            // Placeholder and panel show only when there are no records and the caller asks for
            // them.
            _dobbleGO.SetActive(!_hasRecord && isShow);
        }
        _goDefaultNoDuelRecord.SetActive(!_hasRecord && isShow);
    }

    private UIControlTournamentBattleCell CreateBattleCell(RectTransform rtfParent)
    {
        GameObject cell = null;
        UIControlTournamentBattleCell com = null;
        // The prefab is loaded from Resources on each call; SetParent with worldPositionStays
        // false keeps the prefab's local layout under the content.
        GameObject prefab = Resources.Load<GameObject>(UI_CONTROL_TOURNAMENT_BATTLE_CELL);
        cell = GameObject.Instantiate<GameObject>(prefab);
        com = cell.GetComponent<UIControlTournamentBattleCell>();

        com.GetComponent<RectTransform>().SetParent(rtfParent, false);
        cell.GetComponent<UIControlTournamentBattleCell>().onClickReview = new Callback<AiPVPBattleResultInfo>(OnClickCellReview);
        cell.gameObject.SetActive(true);
        return com;
    }

    // For ScrollView List
    private void OnClickRecordCell(UIControlTournamentBattleCell curCell)
    {
        // The clicked record's attacker becomes the rival used by OnClickOK.
        _rivalID = curCell.pvpBattleResultInfo.attackerInfo.userId;

        // The previous cell is kept only to clear its highlight; clicking the same cell twice
        // deselects and then reselects it, leaving it selected.
        PreSelectBattleCell = curSelectBattleCell;
        curSelectBattleCell = curCell;

        if (PreSelectBattleCell != null)
        {
            PreSelectBattleCell.isSelect = false;
        }

        curSelectBattleCell.isSelect = true;
        curCell.SetEnergyCost(curCell.battleData.cost);

        BattleData curBattle = curCell.battleData;
        // Replaces the battle data the footer got from the controller in OnEnable.
        _uiFooter.Init(curBattle);
    }

    private void OnClickCellReview(AiPVPBattleResultInfo resultInfo)
    {
        Debug.Log("Click Review");
    }

    public void SetHasPreCall(bool isPreBattle)
    {
        isTriggerPrePrompt = isPreBattle;
    }

    private void OnClickOK()
    {
        // Needs a cell selected beforehand, since curSelectBattleCell is read directly; its battle
        // data and theme become the controller's current battle.
        BattleData curBattle = curSelectBattleCell.battleData;
        MonoSingleton<TournamentController>.instance.curBattleData = curBattle;
        MonoSingleton<TournamentController>.instance.SetThemeData(curSelectBattleCell.themeID);

        // Starts the battle and logs navigation only when a cell click has stored a rival id.
        if (!string.IsNullOrEmpty(_rivalID))
        {
            MonoSingleton<TournamentController>.instance.StartRevengebattle(curSelectBattleCell.pvpBattleResultInfo.attackerInfo);

            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA_REVENGE,
                                                              AnalyticsLogger.EScreenType.BATTLE_SCENE,
                                                              AnalyticsLogger.ENavActionType.CLICK_BUTTON,
                                                              AnalyticsLogger.EScreenContextType.NA,
                                                              AnalyticsLogger.EScreenSubScreen.NA);
        }
    }

    private void OnClickReturn()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        // Deactivating this page runs OnDisable, which unhooks the footer handlers before the main
        // PVP page is shown.
        gameObject.SetActive(false);

        MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutPVPMainPage.gameObject.SetActive(true);

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA_REVENGE,
                                                          AnalyticsLogger.EScreenType.ARENA,
                                                          AnalyticsLogger.ENavActionType.CLICK_BACK,
                                                          AnalyticsLogger.EScreenContextType.NA,
                                                          AnalyticsLogger.EScreenSubScreen.NA);
    }
}
