/*
 * Shows the arena leaderboard. On each enable it waits for RankManager to load, then builds one
 * row per player from the top list and from the list around the current user. The two lists arrive
 * through RankManager events subscribed in Start, and their handlers store the lists and set flags
 * that InitProcess polls before it chooses which rows to show. After the rows are built, one
 * grouped request fills in icons and names and hides the loading overlay. The current user's row
 * is cloned twice into the view, and Update shows a clone pinned to the top or bottom edge when
 * the real row scrolls out of sight. OnDisable destroys all rows and clones, so the next enable
 * starts from empty lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogRanking : UIBase
{
    const string DIALOG_DUEL_REWARDINFO = "UIDialogDuelRewardInfo";
    /// <summary>
    /// Resources name of the row prefab loaded in Awake and cloned by CreateRankCell.
    /// </summary>
    const string RANK_DUEL_CELL = "UIControlRankingCell";
    /// <summary>
    /// Name passed to UIManager.Open when a row's profile is clicked; the returned dialog is cast
    /// to UIDialogProfile.
    /// </summary>
    const string DIALOG_PLAYER_PROFILE = "UIDialogProfile";

    [SerializeField]
    private Button _btnClose;
    [SerializeField]
    private RectTransform _rtfEllipsisCell;
    [SerializeField]
    private RectTransform _rtfBottomEllipsisCell;
    [SerializeField]
    private RectTransform _rtfContentView;
    [SerializeField]
    private RectTransform _rtfCellContent;

    private GameObject _goDuelRankCell;
    /// <summary>
    /// Top-of-board entries, replaced wholesale by OnFinishGetGoldRankPlayers; shown rows are
    /// always taken from its start.
    /// </summary>
    private List<UserLadderInfo> _curDuelTopListInfos = new List<UserLadderInfo>();
    /// <summary>
    /// Entries around the current user; replaced only when the event delivers a non-empty list, so
    /// an empty reply keeps the previous contents.
    /// </summary>
    private List<UserLadderInfo> _curDuelArroudUserInfos = new List<UserLadderInfo>();
    /// <summary>
    /// Row components in display order. AddUIRankList indexes it with the same i as its input list,
    /// so it must be empty before rows are added, which Clear ensures on disable.
    /// </summary>
    private List<UIControlDuelRankCell> _curUIControlCells = new List<UIControlDuelRankCell>();

    /// <summary>
    /// Current user's entry, set by the around-user event or found in the top list; it decides
    /// whether the upper ellipsis shows.
    /// </summary>
    private UserLadderInfo _curUserInfo;
    /// <summary>
    /// Layout of the current user's real row, which Update uses to test whether it has scrolled out
    /// of view.
    /// </summary>
    private RectTransform _rtfcurUserUI;
    /// <summary>
    /// Clones of the current user's row, anchored to the view's top and bottom edges and shown by
    /// Update when the real row leaves the view.
    /// </summary>
    private GameObject _goTopUserCell;
    private GameObject _goBottomUserCell;

    /// <summary>
    /// Set by the event handlers and reset on each enable; InitProcess waits until both are true.
    /// </summary>
    private bool isFinishGetGoldRank = false;
    private bool isFinishGetArroundUserRank = false;

    #region life cycle
    private void Awake()
    {
        _goDuelRankCell = Resources.Load<GameObject>(RANK_DUEL_CELL);
    }

    // Use this for initialization
    void Start () {
        _btnClose.onClick.AddListener(OnBtnCloseClicked);

        // Handlers are attached once per object here; InitProcess only moves past its wait after
        // these handlers have set both flags.
        MonoSingleton<RankManager>.instance.onFinishGetGoldRankPlayers += OnFinishGetGoldRankPlayers;
        MonoSingleton<RankManager>.instance.onFinishGetArroundUserPlayers += OnFinishGetArroundUserPlayers;
    }

    void Update()
    {
        if (_rtfcurUserUI != null && _goTopUserCell != null && _goBottomUserCell != null)
        {
            // The row's position in view space is the content offset plus the row offset. For
            // example, content at 300 and a row at -250 sum to 50, which is above a view y of 0,
            // so the top clone appears.
            if (_rtfCellContent.anchoredPosition.y + _rtfcurUserUI.anchoredPosition.y > _rtfContentView.anchoredPosition.y)
            {
                _goTopUserCell.SetActive(true);
            }
            else if (_rtfCellContent.anchoredPosition.y + _rtfcurUserUI.anchoredPosition.y < _rtfContentView.anchoredPosition.y -
                   _rtfContentView.rect.height + _rtfcurUserUI.sizeDelta.y)
            {
                // Reached when that sum drops below the view's bottom edge plus one row height.
                // With a view height of 800 and a row height of 100, the threshold is view y -
                // 700.
                _goBottomUserCell.SetActive(true);
            }
            else
            {
                // The row lies inside the visible band, so neither pinned clone is needed.
                _goTopUserCell.SetActive(false);
                _goBottomUserCell.SetActive(false);
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Both ellipsis markers start hidden; InitProcess sets their visibility once the rows
        // exist.
        _rtfEllipsisCell.gameObject.SetActive(false);
        _rtfBottomEllipsisCell.gameObject.SetActive(false);
        // Cleared before InitProcess starts, so it waits for fresh event results and not for those
        // of an earlier opening.
        isFinishGetGoldRank = false;
        isFinishGetArroundUserRank = false;

        StartCoroutine(InitProcess());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Destroying the rows here keeps AddUIRankList's index alignment valid for the next
        // enable.
        Clear();
    }

    protected override void OnEscape()
    {
        OnBtnCloseClicked();
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        // Records the leaderboard as the current analytics screen; OnBtnCloseClicked switches it
        // back to ARENA.
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA_LEADERBOARD;
    }

    public override void Close()
    {
   
        base.Close();
    }
    #endregion

    IEnumerator InitProcess()
    {
        //hide unneeded and get data
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_RANKDATA"));
        // RankManager loads in its own coroutine; this one polls that state every frame, then
        // polls the two event flags.
        StartCoroutine(MonoSingleton<RankManager>.instance.InitData());
        while (MonoSingleton<RankManager>.instance.dataState != EDataState.READY_TO_SHOW)
            yield return null;

        // Wait for Check Finish Get LeaderBoards(gold and duel)
        while (!isFinishGetGoldRank || !isFinishGetArroundUserRank)
        {
            yield return null;
        }
        List<UserLadderInfo> tempDuelUserInfos = new List<UserLadderInfo>();
        // Default used when the user is missing from the around list. With it, the first test
        // below is false while ARROUND_USER_NUM/2 is non-negative, so the top list is used.
        int userRank = RankManager.INITNUM;
        if (_curDuelArroudUserInfos != null && _curDuelArroudUserInfos.Count > 0)
        {
            //get myself
            int userIndex0 = -1;
            if ((userIndex0 = _curDuelArroudUserInfos.FindIndex(s => s.userId == UserProfile.current.account.id)) != -1)
            {
                userRank = _curDuelArroudUserInfos[userIndex0].rank;
            }
        }

        int userIndex = -1;
        // Handles users far down the board. With INITNUM 10 and ARROUND_USER_NUM 20, rank 25 gives
        // 25 - 10 = 15 > 10, so the first 10 top entries are shown, followed by the around-user
        // list.
        if (userRank - RankManager.ARROUND_USER_NUM / 2 > RankManager.INITNUM)
        {
            int itemCount = Mathf.Min(RankManager.INITNUM, _curDuelTopListInfos.Count);
            tempDuelUserInfos.AddRange(_curDuelTopListInfos.GetRange(0, itemCount));
            tempDuelUserInfos.AddRange(_curDuelArroudUserInfos);
        }
        else
        {
            // Users near the top are looked up in the top list itself.
            if ((userIndex = _curDuelTopListInfos.FindIndex(s => s.userId == UserProfile.current.account.id)) != -1)
            {
                _curUserInfo = _curDuelTopListInfos[userIndex];

                // Shows rows down to half the window below the user, at least INITNUM rows, capped
                // by the list length. With 10 and 20 and rank 15, that is 15 + 10 = 25 rows, or
                // fewer if the list is shorter.
                int itemCount = Mathf.Max(_curUserInfo.rank + RankManager.ARROUND_USER_NUM / 2, RankManager.INITNUM);
                itemCount = Mathf.Min(itemCount, _curDuelTopListInfos.Count);
                tempDuelUserInfos.AddRange(_curDuelTopListInfos.GetRange(0, itemCount));
            }
            else if (_curDuelTopListInfos.Count < RankManager.INITNUM + RankManager.ARROUND_USER_NUM + 1)
            {
                // User absent from a short top list: only the first INITNUM rows are shown. If the
                // top list is longer than the limit, no rows are added.
                int itemCount = Mathf.Min(RankManager.INITNUM, _curDuelTopListInfos.Count);
                tempDuelUserInfos.AddRange(_curDuelTopListInfos.GetRange(0, itemCount));
            }
        }

        //add to dialog
        AddUIRankList(tempDuelUserInfos);

        //process of ellipsis cell
        if (_curUserInfo != null)
            _rtfEllipsisCell.gameObject.SetActive(_curUserInfo.rank > RankManager.INITNUM + RankManager.ARROUND_USER_NUM / 2 + 1);
        // The upper marker shows only for ranks above INITNUM + ARROUND_USER_NUM/2 + 1, which is
        // 21 with 10 and 20. It is repositioned after the rows have been created.
        _rtfEllipsisCell.SetSiblingIndex(RankManager.INITNUM + 1);
        // The lower marker appears when at least INITNUM rows are listed and is moved below every
        // row.
        _rtfBottomEllipsisCell.gameObject.SetActive(tempDuelUserInfos.Count >= RankManager.INITNUM);
        _rtfBottomEllipsisCell.SetAsLastSibling();

        StartCoroutine(StartLoadDetailInfo(tempDuelUserInfos));
    }

    private void AddUIRankList(List<UserLadderInfo> infoList)
    {
        // A null list is treated as empty.
        int count = infoList == null ? 0 : infoList.Count;
        for (int i = 0; i < count; i++)
        {
            _curUIControlCells.Add(CreateRankCell());
            _curUIControlCells[i].info = infoList[i];
            _curUIControlCells[i].onClickProfile = OnClickProfile;

            // The player's own row gets the highlight and two clones. If the id appears more than
            // once, the later match overwrites the stored clone fields.
            if (infoList[i].userId == UserProfile.current.account.id)
            {
                _curUIControlCells[i].SetOwnCellBG();
                _rtfcurUserUI = _curUIControlCells[i].GetComponent<RectTransform>();

                // Top clone: parented to the view, anchored to its top-left corner, placed at half
                // the view width and at the view's y, and hidden until Update needs it.
                _goTopUserCell = Instantiate(_rtfcurUserUI.gameObject) as GameObject;
                _goTopUserCell.transform.SetParent(_rtfContentView.transform);
                _goTopUserCell.transform.localScale = Vector3.one;
                _goTopUserCell.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 1.0f);
                _goTopUserCell.GetComponent<RectTransform>().anchorMax = new Vector2(0.0f, 1.0f);
                _goTopUserCell.GetComponent<RectTransform>().localPosition = new Vector3(
                    _rtfContentView.anchoredPosition.x + _rtfContentView.rect.width / 2.0f,
                   _rtfContentView.anchoredPosition.y,
                   0);
                _goTopUserCell.GetComponent<UIControlDuelRankCell>().info = infoList[i];
                _goTopUserCell.GetComponent<UIControlDuelRankCell>().SetOwnCellBG();
                _goTopUserCell.GetComponent<UIControlDuelRankCell>().onClickProfile = OnClickProfile;
                _goTopUserCell.SetActive(false);

                // Bottom clone: anchored bottom-left and lowered by the view height minus one row
                // height, so it sits on the view's lower edge.
                _goBottomUserCell = Instantiate(_rtfcurUserUI.gameObject) as GameObject;
                _goBottomUserCell.transform.SetParent(_rtfContentView.transform);
                _goBottomUserCell.transform.localScale = Vector3.one;
                _goBottomUserCell.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 0.0f);
                _goBottomUserCell.GetComponent<RectTransform>().anchorMax = new Vector2(0.0f, 0.0f);
                _goBottomUserCell.GetComponent<RectTransform>().localPosition = new Vector3(
                    _rtfContentView.anchoredPosition.x + _rtfContentView.rect.width / 2.0f,
                    _rtfContentView.anchoredPosition.y - _rtfContentView.rect.height + _rtfcurUserUI.rect.height,
                    0);
                _goBottomUserCell.GetComponent<UIControlDuelRankCell>().info = infoList[i];
                _goBottomUserCell.GetComponent<UIControlDuelRankCell>().SetOwnCellBG();
                _goBottomUserCell.GetComponent<UIControlDuelRankCell>().onClickProfile = OnClickProfile;
                _goBottomUserCell.SetActive(false);
            }
        }
    }

    private UIControlDuelRankCell CreateRankCell()
    {
        GameObject item = null;
        UIControlDuelRankCell rankCell = null;

        item = Instantiate(_goDuelRankCell);
        // The name carries the row's index, the list count before this row is added; for example,
        // the third row is named "UIControlRankingCell 2".
        item.name = string.Format("UIControlRankingCell {0}", _curUIControlCells.Count);

        rankCell = item.GetComponent<UIControlDuelRankCell>();
        // Passing false for worldPositionStays keeps the prefab's local layout under the content
        // container.
        rankCell.gameObject.transform.SetParent(_rtfCellContent.transform, false);
        rankCell.InitDefault();

        item.gameObject.SetActive(true);
        return rankCell;
    }

    IEnumerator StartLoadDetailInfo(List<UserLadderInfo> infoList)
    {

        //update icon and name
        List<string> playfabIDs = new List<string>();
        foreach (UserLadderInfo info in infoList)
        {
            playfabIDs.Add(info.userId);
        }
        // One grouped request covers every listed user. The callback hides the loading overlay
        // shown by InitProcess and matches each reply to its row by user id, ignoring ids with no
        // row.
        MonoSingleton<UserPortraitManager>.instance.GetSimlifiedPlayerInfoByGroup(delegate (List<SimplifiedPlayerInfo> infos)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            foreach (SimplifiedPlayerInfo info in infos)
            {
                int cellIndex = _curUIControlCells.FindIndex(s => s.info.userId == info.id);
                if (cellIndex != -1)
                {
                    _curUIControlCells[cellIndex].SetIconAndName(info);
                    // The pinned clones show the same player, so they get the same icon and name.
                    if (info.id == UserProfile.current.account.id)
                    {
                        _goTopUserCell.GetComponent<UIControlDuelRankCell>().SetIconAndName(info);
                        _goBottomUserCell.GetComponent<UIControlDuelRankCell>().SetIconAndName(info);
                    }
                }
            }
        }, playfabIDs);
        // Nothing is awaited here; the work finishes in the callback.
        yield break;
    }

    private void Clear()
    {
        // Destroys every row and both clones, then empties the data lists so the next InitProcess
        // starts from empty state.
        foreach (UIControlDuelRankCell cell in _curUIControlCells)
        {
            Destroy(cell.gameObject);
        }
        Destroy(_goTopUserCell);
        Destroy(_goBottomUserCell);
        _goTopUserCell = null;
        _goBottomUserCell = null;
        _curUIControlCells.Clear();
        _curDuelTopListInfos.Clear();
        _curDuelArroudUserInfos.Clear();
    }

    #region UI Button Handler

    public void OnBtnCloseClicked()
    {
        // Restores the arena as the analytics screen and logs the close from leaderboard to arena
        // before closing the top dialog.
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA_LEADERBOARD, AnalyticsLogger.EScreenType.ARENA, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
        MonoSingleton<UIManager>.instance.CloseTop();
    }

    private void OnClickProfile(UserLadderInfo info)
    {
        Debugger.Log("[rank]-------PlayfabID:" + info.userId);
        // Opens the profile dialog, logs the navigation, then passes the clicked entry to Init.
        UIDialogProfile dialog = (UIDialogProfile)MonoSingleton<UIManager>.instance.Open(DIALOG_PLAYER_PROFILE);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA_LEADERBOARD,
            AnalyticsLogger.EScreenType.DIALOG_PROFILE, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        dialog.Init(info);
    }
    #endregion

    #region UI Event Handler
    void OnFinishGetGoldRankPlayers(List<UserLadderInfo> resultInfos)
    {
        isFinishGetGoldRank = true;
        Debug.Log("[rank]--------------" + resultInfos.Count);
        // Keeps a reference to the event's list rather than a copy.
        _curDuelTopListInfos = resultInfos;
    }

    void OnFinishGetArroundUserPlayers(UserLadderInfo userInfo,List<UserLadderInfo> resultInfos)
    {
        isFinishGetArroundUserRank = true;
        // A null user or an empty result leaves the earlier values in place.
        if (userInfo != null)
        {
            _curUserInfo = userInfo;
        }

        if (resultInfos != null && resultInfos.Count > 0)
        {
            Debug.Log("[rank]--------------" + resultInfos.Count);
            _curDuelArroudUserInfos = resultInfos;
        }
    }
    #endregion

}
